/*
 * Opens the full shop from a tutorial, with buttons shown and no filter.
 */
using UnityEngine;

public class ButtonTutorialInventory : ButtonBase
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
