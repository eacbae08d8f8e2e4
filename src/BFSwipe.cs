/*
 * Turns EasyTouch swipes into arrow-key presses on BFSimulator, with at most one press per
 * gesture, because itsSwipeActive blocks further presses until the swipe ends. Swipes of type
 * Other are ignored. They are also ignored in-game outside combat while autopilot is on. Start
 * registers the handlers and OnDestroy removes them.
 */
using UnityEngine;

public class BFSwipe : MonoBehaviour
{
	private void Start()
	{
		EasyTouch.On_SwipeEnd += EasyTouch_On_SwipeEnd;
		EasyTouch.On_Swipe += EasyTouch_On_Swipe;
		itsInventory = KGFAccessor.GetObject<BFInventory>();
	}

	private void OnDestroy()
	{
		EasyTouch.On_SwipeEnd -= EasyTouch_On_SwipeEnd;
		EasyTouch.On_Swipe -= EasyTouch_On_Swipe;
	}

	private void EasyTouch_On_Swipe(Gesture theGesture)
	{
		if (BFGameController.GetGameMode() == BFGameController.GameMode.InGame && !BFGameController.GetCombatMode() && itsInventory.GetIsAutoPilot())
		{
			return;
		}

		if (theGesture.swipe == EasyTouch.SwipeType.Other)
		{
			return;
		}

		// On_Swipe keeps firing during one gesture, so this flag allows only the first direction
		// to press a key.
		if (itsSwipeActive)
		{
			return;
		}

		itsSwipeActive = true;

		BFSimulator aSim = KGFAccessor.GetObject<BFSimulator>();

		if (theGesture.swipe == EasyTouch.SwipeType.Left)
		{
			aSim.Press(KeyCode.LeftArrow);
		}

		if (theGesture.swipe == EasyTouch.SwipeType.Right)
		{
			aSim.Press(KeyCode.RightArrow);
		}

		if (theGesture.swipe == EasyTouch.SwipeType.Up)
		{
			aSim.Press(KeyCode.UpArrow);
		}

		if (theGesture.swipe == EasyTouch.SwipeType.Down)
		{
			aSim.Press(KeyCode.DownArrow);
		}
	}

	private void EasyTouch_On_SwipeEnd(Gesture theGesture)
	{
		itsSwipeActive = false;
	}

	private bool itsSwipeActive;
	private BFInventory itsInventory;
}
