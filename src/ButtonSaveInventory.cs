/*
 * Opens the shop filtered to shop items, with buttons hidden, and returns to the save question
 * when closed.
 */
using UnityEngine;

public class ButtonSaveInventory : ButtonBase
{
	public override void OnClick ()
	{
		BFGUIInventory.itsShowButtons = false;
		BFInventory.SetFilter(BFInventory.InventoryCategory.Shop);
		// The back button reads this to return to the save question instead of resuming play.
		BFInventory.itsGameModeAfterClose = BFGameController.GameMode.SaveQuestion;
		BFGameController.SetGameMode(BFGameController.GameMode.Shop);
	}
}
