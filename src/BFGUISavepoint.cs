using UnityEngine;

/// <summary>
/// Save question screen; shows the price of the save point that was reached, and the yes button
/// only when the coins cover it.
/// </summary>
public class BFGUISavepoint : KGFObject
{
	public UILabel itsLabelPrice;
	public GameObject itsButtonYes;
	public int itsMoneyNeeded;

	void OnEnable ()
	{
		// No save point is reached yet while BFGUI sets up its menus at start.
		if (BFSavePoint.itsSavePointCurrent != null)
		{
			itsMoneyNeeded = BFSavePoint.itsSavePointCurrent.GetPrice();
		}
		itsLabelPrice.text = "" + itsMoneyNeeded;
		itsButtonYes.SetActive(KGFAccessor.GetObject<BFInventory>().GetCoins() >= itsMoneyNeeded);
	}
}
