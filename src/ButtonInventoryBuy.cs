/*
 * Buys the inventory entry linked to this button.
 */
using UnityEngine;

public class ButtonInventoryBuy : ButtonBase
{
	public BFInventoryGUIEntry itsEntry;

	public override void OnClick ()
	{
		itsEntry.Buy();
	}
}
