/*
 * Filters the inventory to this button's category.
 */
using UnityEngine;

public class ButtonInventoryCategory : ButtonBase
{
	public BFInventory.InventoryCategory itsCategory;

	public override void OnClick ()
	{
		BFInventory.SetFilter(itsCategory);
	}
}
