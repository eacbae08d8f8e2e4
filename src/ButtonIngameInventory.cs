/*
 * Opens the full shop with buttons shown, no filter and no return mode.
 */
using UnityEngine;

public class ButtonIngameInventory : ButtonBase
{
	public override void OnClick ()
	{
		base.OnClick ();
		BFGUIInventory.itsShowButtons = true;
		BFInventory.SetFilter(null);
		// A null return mode makes the back button resume play with a countdown.
		BFInventory.itsGameModeAfterClose = null;
		KGFAccessor.GetObject<BFGameController>().OpenShop();
	}
}
