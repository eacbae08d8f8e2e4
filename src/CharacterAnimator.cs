using UnityEngine;

/// <summary>
/// Character animator. Helps to quick preview the character animations in the editor.
/// </summary>
public class CharacterAnimator : KGFObject, KGFIGui2D
{
	#region Fields

	/// <summary>
	/// The animation states of the character.
	/// </summary>
	private AnimationState[] itsAnimationStates;
	
	/// <summary>
	/// The index of the current active animation.
	/// </summary>
	private int itsActiveAnimationIndex;
	
	/// <summary>
	/// The active animation.
	/// </summary>
	private string itsActiveAnimation = string.Empty;
	
	/// <summary>
	/// The GUI skin.
	/// </summary>
	public GUISkin itsSkin;
	#endregion
	#region Methods
	
	
	/// <summary>
	/// Start this instance.
	/// </summary>
	void Start ()
	{
	    // Assumes the Animation component holds at least two clips, since index 1 is played below.
	    itsAnimationStates = new AnimationState[animation.GetClipCount ()];
		int i = 0;
		// The states are copied in the order the Animation component enumerates them, which sets
		// the prev/next order.
		foreach (AnimationState state in animation) {
			itsAnimationStates [i] = state;
			i++;
		}
		for (i =0; i < itsAnimationStates.Length; i++) {
			Debug.Log (itsAnimationStates [i].name);
		}
		
		// Starts on the second state, so the first click on "next animation" moves to index 2.
		PlayAnimationByName (itsAnimationStates [1].name);
		Debug.Log ("ACTIVE: " + itsActiveAnimation);
	}
	
	/// <summary>
	/// Update this instance.
	/// </summary>
	void Update ()
	{
		if (animation.GetClip (itsActiveAnimation) != null) {
			// CrossFade is called every frame with the same name; the 0.5 second fade applies when
			// the name changes.
			animation.CrossFade (itsActiveAnimation, 0.5f);
		}
	}
	
	/// <summary>
	/// Gets the index of the animation.
	/// </summary>
	/// <returns>
	/// The animation index.
	/// </returns>
	/// <param name='theAnimationName'>
	/// The AnimationName.
	/// </param>
	public int getAnimationIndex (string theAnimationName)
	{
		for (int i = 0; i < itsAnimationStates.Length; i++) {
			if (itsAnimationStates [i].name == theAnimationName) {
				return i;
			}
		}
		return -1;
	}
	
	/// <summary>
	/// Sets the play back speed by name.
	/// </summary>
	/// <param name='theAnimationName'>
	/// The animation Name.
	/// </param>
	/// <param name='thePlaybackSpeed'>
	/// The playback speed.
	/// </param>
	public void SetPlayBackSpeedByName (string theAnimationName, float thePlaybackSpeed)
	{
		int index = getAnimationIndex (theAnimationName);
		if (index != -1) {
			itsAnimationStates [index].speed = thePlaybackSpeed;
		}
	}
	
	/// <summary>
	/// Plays the animation by name.
	/// </summary>
	/// <param name='theAnimationName'>
	/// The animation name.
	/// </param>
	public void PlayAnimationByName (string theAnimationName)
	{
		// PlayAnimationByName only stops the clip and records the name; Update starts the
		// crossfade on the next frame.
		animation.Stop ();
		itsActiveAnimation = theAnimationName;
		// The GUI shows the state at the index, so the index follows a known name.
		int index = getAnimationIndex (theAnimationName);
		if (index != -1) {
			itsActiveAnimationIndex = index;
		}
	}
	
	/// <summary>
	/// Plays the animation by its index.
	/// </summary>
	/// <param name='theAnimationIndex'>
	/// The animation index.
	/// </param>
	public void PlayAnimationByIndex (int theAnimationIndex)
	{
		animation.Stop ();
		itsActiveAnimation = itsAnimationStates [theAnimationIndex].name;
	}
	
	/// <summary>
	/// Renders the GUI.
	/// </summary>
	public void RenderGUI ()
	{
		GUILayout.BeginArea (new Rect (0, 0, Screen.width, 64));
		GUILayout.BeginHorizontal (GUILayout.ExpandWidth (true));
		if (KGFGUIUtility.Button ("prev animation", KGFGUIUtility.eStyleButton.eButton, GUILayout.Height (64), GUILayout.ExpandWidth (true))) {
			// prev wraps from 0 to the last state; next wraps from the last to 0.
			itsActiveAnimationIndex--;
			if (itsActiveAnimationIndex < 0) {
				itsActiveAnimationIndex = itsAnimationStates.Length - 1;
			}
			PlayAnimationByIndex (itsActiveAnimationIndex);
		}
		// Runs on every GUI pass; PlayAnimationByName keeps the index on its state, so the name
		// stays.
		itsActiveAnimation = itsAnimationStates [itsActiveAnimationIndex].name;
		KGFGUIUtility.Label (itsActiveAnimation);
		
		if (KGFGUIUtility.Button ("next animation", KGFGUIUtility.eStyleButton.eButton, GUILayout.Height (64), GUILayout.ExpandWidth (true))) {
			itsActiveAnimationIndex++;
			if (itsActiveAnimationIndex >= itsAnimationStates.Length) {
				itsActiveAnimationIndex = 0;
			}
			PlayAnimationByIndex (itsActiveAnimationIndex);
		}
		
		GUILayout.EndHorizontal ();
		GUILayout.EndArea ();
	}
	
	/// <summary>
	/// Gets the layer.
	/// </summary>
	/// <returns>
	/// The layer.
	/// </returns>
	public int GetLayer ()
	{
		// Fixed layer for the 2D GUI draw order.
		return 1;
	}
	#endregion
}
