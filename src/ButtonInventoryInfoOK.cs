/*
 * Closes the info popup and returns to the shop.
 */
using UnityEngine;

public class ButtonInventoryInfoOK : ButtonBase
{
	public GameObject itsGOMenu;

	public override void OnClick ()
	{
		BFGameController.SetGameMode(BFGameController.GameMode.Shop);
	}
}
