/*
 * Closes the money popup and returns to the shop.
 */
using UnityEngine;

public class ButtonInventoryMoneyOK : ButtonBase
{
	public override void OnClick ()
	{
		BFGameController.SetGameMode(BFGameController.GameMode.Shop);
	}
}
