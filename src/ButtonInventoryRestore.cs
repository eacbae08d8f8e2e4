/*
 * Asks the inventory to restore its purchases.
 */
using UnityEngine;

public class ButtonInventoryRestore : ButtonBase
{
	public override void OnClick ()
	{
		base.OnClick ();

		KGFAccessor.GetObject<BFInventory>().Restore();
	}
}
