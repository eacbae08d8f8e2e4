using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Represents a tutorial screen that can be added to a level. The action will be paused.
/// </summary>
public class BFTutorialScreen : MonoBehaviour
{
	/// <summary>
	/// The identifier that is displayed in the top right corner.
	/// </summary>
	public int itsID;
	
	/// <summary>
	/// The heading of the Tutorial.
	/// </summary>
	public string itsTitle = "TUTORIAL TITLE";
	
	/// <summary>
	/// The text of the Tutorial.
	/// </summary>
	public string itsText = "THIS IS A MULTILINE EXAMPLE. THIS IS A MULTILINE EXAMPLE. THIS IS A MULTILINE EXAMPLE";
	
	/// <summary>
	/// How often this Tutorial can be displayed.
	/// </summary>
	public int itsDisplayCount;
	
	/// <summary>
	/// The ground swipe.
	/// </summary>
	public string[] itsSpriteNames;
	
	/// <summary>
	/// The wait keys.
	/// </summary>
	public KeyCode[] itsWaitKeys = new KeyCode[0];

	/// <summary>
	/// The wait key.
	/// </summary>
	public KeyCode itsWaitKey;
	
	/// <summary>
	/// Determines whether the the sprites are animated (they are stored in sheets).
	/// </summary>
	public bool itsAnimatedSprite;
	
	/// <summary>
	/// The fixed animation.
	/// </summary>
	public BFGUITutorial.TutorialFixedAnimation itsFixedAnimation;
	
	/// <summary>
	/// The animation display time.
	/// </summary>
	public float itsAnimationDisplayTime = 2f;
	
	public bool itsDisplayShopButton;
	
	/// <summary>
	/// Raises the trigger enter event. Trigger the screen.
	/// </summary>
	/// <param name='theColliderOther'>
	/// The collider other.
	/// </param>
	void OnTriggerEnter (Collider theColliderOther)
	{
		BFGUI gui = KGFAccessor.GetObject<BFGUI> ();
		
		if (gui == null) {
			return;
		}
		
		
		List<KeyCode> waitKeys = new List<KeyCode> ();
		
		// KeyCode.None means no single wait key is set, so it is left out of the list.
		if (itsWaitKey != KeyCode.None) {
			waitKeys.Add (itsWaitKey);
		}
	
		// The single key comes first, followed by the array keys.
		waitKeys.AddRange (itsWaitKeys);
		// Set before the screen is shown so the new display time applies to this screen.
		gui.itsTutorial.itsAnimationDisplayTime = itsAnimationDisplayTime;
		// Zero or a negative display count falls back to a limit of 3.
		if (itsDisplayCount > 0) {
			gui.itsTutorial.ShowTutorialScreen (itsID, itsTitle, itsText, itsSpriteNames, waitKeys.ToArray (), itsFixedAnimation, itsAnimatedSprite, itsDisplayCount, true, itsDisplayShopButton);
		} else {
			gui.itsTutorial.ShowTutorialScreen (itsID, itsTitle, itsText, itsSpriteNames, waitKeys.ToArray (), itsFixedAnimation, itsAnimatedSprite, 3, true, itsDisplayShopButton);
		}
	}
}
