using UnityEngine;

/// <summary>
/// Represents a trap that is placed on tiles.
/// </summary>
public class BFTrap : MonoBehaviour
{
	
	/// <summary>
	/// The orbit camera settings that should be applied on death.
	/// </summary>
	public KGFOrbitCamSettings itsKGFOrbitCamSettingsDied;
	
	/// <summary>
	/// The type this trap has [jump, turnLeft, turnRight, slide, forceWalk, forceRun, instantDeath].
	/// </summary>
	public enum TrapType
	{
		Jump = 0,
		TurnLeft = 1,
		TurnRight = 2,
		TurnLeftRight = 3,
		Slide = 4,
		ForceWalk = 5,
		ForceRun = 6,
		InstantDeathBackward = 7,
		InstantDeathForwardFall = 8,
		InstantDeath = 9,
	
		InstantDeathBackwardFall = 10,
	}
	
	/// <summary>
	/// The type of the tile.
	/// </summary>
	public TrapType itsType;
	
	/// <summary>
	/// Determines whether this trap has been entered once.
	/// </summary>
	bool itsTrapEntered;
	
	/// <summary>
	/// Determines whether this trap has been exited once.
	/// </summary>
	bool itsTrapExited;
	
	/// <summary>
	/// The death animation that will be spawned below the waypoint.
	/// </summary>
	public GameObject itsGODeathAnimation;
	
	/// <summary>
	/// The instance of the death animation.
	/// </summary>
	GameObject itsGODeathAnimationInstance;
	
	/// <summary>
	/// Raises the trigger enter event.
	/// </summary>
	/// <param name='theColliderOther'>
	/// The collider other.
	/// </param>
	void OnTriggerEnter (Collider theColliderOther)
	{
		// Triggers outside InGame are ignored and leave the trap armed.
		if (BFGameController.GetGameMode () != BFGameController.GameMode.InGame) {
			return;
		}
		
		// The trap acts only on the first enter after a reset, so a collider touching it twice
		// does not run the simulator twice.
		if (!itsTrapEntered) {
		
			// Turn and jump tutorials are shown only when a GUI is registered; the simulator call
			// below runs either way.
			if (KGFAccessor.GetObject<BFGUI> ()) {
				
								
				if (itsType == TrapType.TurnLeft) {
					KGFAccessor.GetObject<BFGUI> ().itsTutorial.ShowTutorialScreen (-3, string.Empty, "Swipe LEFT to go left at turns.", new string[]{"swipe_left"}, new KeyCode[]{KeyCode.LeftArrow}, BFGUITutorial.TutorialFixedAnimation.HandLeft, false, 3, true, false);
				}
				if (itsType == TrapType.TurnRight) {
					KGFAccessor.GetObject<BFGUI> ().itsTutorial.ShowTutorialScreen (-3, string.Empty, "Swipe RIGHT to go right at turns.", new string[]{"swipe_right"}, new KeyCode[]{KeyCode.RightArrow}, BFGUITutorial.TutorialFixedAnimation.HandRight, false, 3, true, false);
				}
				if (itsType == TrapType.TurnLeftRight) {
					KGFAccessor.GetObject<BFGUI> ().itsTutorial.ShowTutorialScreen (-3, string.Empty, "Swipe LEFT or RIGHT to turn.", new string[]{}, new KeyCode[]{KeyCode.LeftArrow, KeyCode.RightArrow}, BFGUITutorial.TutorialFixedAnimation.HandLeftRight, false, 3, true, false);
				}
				if (itsType == TrapType.Jump) {
					KGFAccessor.GetObject<BFGUI> ().itsTutorial.ShowTutorialScreen (-4, string.Empty, "Swipe UP to jump.", new string[]{"swipe_up"}, new KeyCode[]{KeyCode.UpArrow}, BFGUITutorial.TutorialFixedAnimation.HandUp, false, 3, true, false);
				}
				
			}
			
			
			KGFDebug.Log ("Trap Enter:" + theColliderOther.name + "/" + name + "/" + itsType);
			// A true result from TrapEnter spawns the death animation; unlike TrapExit, no death
			// camera settings are applied here.
			if (KGFAccessor.GetObject<BFSimulator> ().TrapEnter (this)) {
				InstantiateDeathAnimation ();
			}
			itsTrapEntered = true;
		}
	}
	
	/// <summary>
	/// Instantiates the death animation prefab (in itsGODeathAnimation).
	/// </summary>
	void InstantiateDeathAnimation ()
	{
		if (itsGODeathAnimation != null) {
			// The animation is parented to the character root with zero local offset, so it
			// follows the character.
			itsGODeathAnimationInstance = (GameObject)Instantiate (itsGODeathAnimation);
			itsGODeathAnimationInstance.transform.parent = KGFAccessor.GetObject<BFCharacter> ().GetRoot ();
			itsGODeathAnimationInstance.transform.localPosition = Vector3.zero;
		}
	}
	
	/// <summary>
	/// Raises the trigger exit event.
	/// </summary>
	/// <param name='theColliderOther'>
	/// The collider other.
	/// </param>
	void OnTriggerExit (Collider theColliderOther)
	{
		// The exit is handled once per reset, separately from the enter flag.
		if (!itsTrapExited) {
			
			KGFDebug.Log ("Trap Exit:" + theColliderOther.name + "/" + name + "/" + itsType);
			bool hasDied = KGFAccessor.GetObject<BFSimulator> ().TrapExit (this);
			KGFDebug.Log ("Trap Exit Died=" + hasDied);
			
			if (hasDied) {
				if (itsKGFOrbitCamSettingsDied != null) {
					itsKGFOrbitCamSettingsDied.Apply ();
				}
				InstantiateDeathAnimation ();
			}
			itsTrapExited = true;
		}
	}
	
	/// <summary>
	/// Reset this instance.
	/// </summary>
	public void Reset ()
	{
		itsTrapEntered = false;
		itsTrapExited = false;
		// Destroys the spawned death animation so the reused tile starts without it.
		if (itsGODeathAnimationInstance != null) {
			Destroy (itsGODeathAnimationInstance.gameObject);
		}
	}
}
