/*
 * Drives one shop row: SetData fills the text, price and icon from an item and stores its ID,
 * SetEquipped swaps the buy button for the equipped label, and Buy passes the stored ID to the
 * inventory's BuyItem.
 */
using UnityEngine;

public class BFInventoryGUIEntry : MonoBehaviour
{
	public UISprite			itsSpriteIcon;
	public UILabel			itsLabelDescription;
	public UILabel			itsLabelPrice;
	public UIButton			itsButtonBuy;
	public UILabel			itsLabelEquipped;
	public UISprite			itsSpriteDiscount;
	string 					itsID;

	public void SetData ( BFInventory.InventoryItem theItem )
	{
		itsLabelDescription.text = theItem.itsDescription;
		// Coin-priced items show the price followed by " #", and store items show "BUY".
		if (theItem.itsShopID.Trim() == string.Empty)
		{
			itsLabelPrice.text = "" + theItem.itsPrice + " #";
		}
		else
		{
			itsLabelPrice.text = "BUY";
		}
		itsSpriteIcon.spriteName = theItem.itsIcon;
		itsID = theItem.itsID;
		if ( !string.IsNullOrEmpty(theItem.itsHasSpriteOverlay) )
		{
			itsSpriteDiscount.spriteName = theItem.itsHasSpriteOverlay;
			itsSpriteDiscount.gameObject.SetActive(true);
		}

	}

	public void SetEquipped(bool theEquipped, string theString)
	{
		itsLabelEquipped.gameObject.SetActive(theEquipped);
		itsButtonBuy.gameObject.SetActive(!theEquipped);
		itsLabelEquipped.text = theString;
	}

	public void ShowBuyButton(bool theShow)
	{
		itsButtonBuy.gameObject.SetActive(theShow);
	}

	public void Buy()
	{
		KGFAccessor.GetObject<BFInventory>().BuyItem(itsID);
	}
}
