/*
 * Acts as a pickup. Contact with a trigger collects it: any instant-use item is applied, any add
 * count is given to the inventory, and coins are collected scaled by the multiplier. The object
 * then deactivates itself.
 */
using UnityEngine;

public class BFItem : MonoBehaviour {
	public string				itsInventoryInstantUseID = string.Empty;
	public int					itsInventoryInstantUseCount;
	public string				itsInventoryAddID = string.Empty;
	public int					itsInventoryAddCount;
	public int					itsCoinsChange;
	public bool					itsDisplayInRunMode = true;
	public BFInventory.MagnetType		itsMagnetType = BFInventory.MagnetType.None;
	public bool					itsNeedsFightTutorialsFinished = false;
	public bool					itsNeedsMainTutorialsFinished = false;

	void OnTriggerEnter ( Collider theColliderOther )
	{
		Collect ();
	}
	
	public void Collect()
	{
		KGFDebug.Log ("Collected item:" + this.name);
		BFInventory inventory = KGFAccessor.GetObject<BFInventory>();
		if (inventory != null)
		{
			if (itsInventoryInstantUseCount != 0)
			{
				inventory.UseItem ( itsInventoryInstantUseID, itsInventoryInstantUseCount, false );
			}
			if ( itsInventoryAddCount != 0 )
			{
				inventory.AddItem ( itsInventoryAddID, itsInventoryAddCount );
			}
			if ( itsCoinsChange != 0 )
			{
				// With both doublers owned, a pickup of 5 coins adds 20.
				inventory.CollectCoins ( itsCoinsChange * inventory.GetCoinMultiplier() );
			}
		}
		this.gameObject.SetActive(false);
	}
}
