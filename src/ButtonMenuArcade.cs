/*
 * Starts an arcade mode if it has been purchased, otherwise shows billing status or purchase info.
 */
using UnityEngine;

public class ButtonMenuArcade : ButtonBase
{
	public BFLevel.ArcadeModeType itsType;
	/// <summary>
	/// Product ID for this single mode. The second ID unlocks all arcade modes.
	/// </summary>
	public string itsCheckPurchasedID = string.Empty;
	public string itsCheckPurchasedIDAll = "mode_arcade";

	public override void OnClick ()
	{
		// The mode type is stored before any check, so the info screen and later purchases can see
		// which mode was chosen.
		BFGameController.itsArcadeModeType = itsType;

		BFInventory inv = KGFAccessor.GetObject<BFInventory>();
		if (inv == null)
		{
			return;
		}

		// Billing support, then the purchase list, are checked before ownership, because ownership
		// can't be read without them.
		if (!inv.GetIsBillingSupported())
		{
			BFGameController.SetGameMode(BFGameController.GameMode.BillingNotSupported);
			return;
		}

		if (!inv.GetHasListOfPurchases())
		{
			BFGameController.SetGameMode(BFGameController.GameMode.BillingNotReady);
			return;
		}

		// Either the mode's own product or the all-modes product unlocks play.
		if (inv.GetIsPurchased(itsCheckPurchasedID) || inv.GetIsPurchased(itsCheckPurchasedIDAll))
		{
			KGFAccessor.GetObject<BFGameController>().ArcadeMode();
			return;
		}

		BFGameController.SetGameMode(BFGameController.GameMode.ArcadeModeInfo);
	}
}
