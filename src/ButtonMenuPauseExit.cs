/*
 * Saves progress for the current mode, stops the game and returns to the main menu.
 */
using UnityEngine;

public class ButtonMenuPauseExit : ButtonBase
{
	public override void OnClick ()
	{
		base.OnClick ();

		// Arcade and story modes save to different data, so the right save is chosen first.
		if (BFGameController.GetArcadeMode())
		{
			KGFAccessor.GetObject<BFSerializer>().SaveArcade();
		}
		else
		{
			KGFAccessor.GetObject<BFSerializer>().SaveStoryInventory();
		}

		KGFAccessor.GetObject<BFGameController>().StopGame();
		BFGameController.SetGameMode(BFGameController.GameMode.Main);
	}
}
