/*
 * Holds the player's coins and a configured array of items whose counts change through buying,
 * pickups, item use and a per-frame timer, and it raises EventCoinsChanged or
 * EventItemCountChanged when these change. KGFAwake caches the items that are looked up by fixed
 * IDs and builds the shop GUI entries. UpdateEntries then refreshes each entry on purchases,
 * filter changes and game-mode changes. Items with a shop ID are bought through GoogleIAB
 * callbacks, and the others are paid with coins. Serialize and DeSerialize carry the coin stats
 * and the counts of non-store items as one comma-separated string.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Globalization;

public class BFInventory : KGFObject
{
	public enum InventoryCategory
	{
		Weapons,
		Potions,
		GameModes,
		Shop,
	}
	public enum MagnetType
	{
		None,
		Coins,
		Potions,
	}
	
	public static BFGameController.GameMode? itsGameModeAfterClose = null;
	
	/// <summary>
	/// One configured item. itsCount is a float: it is a stock amount for ordinary items and a
	/// remaining 0..1 fraction for timed items. Items with itsCheckIfBought are owned according to
	/// the store query, so Reset, ResetNewGame, Serialize and DeSerialize all skip them.
	/// </summary>
	[Serializable]
	public class InventoryItem {
		public string 							itsID;
		public bool 							itsDisabled;
		public int								itsOrder;
		public float							itsCount;
		public int								itsCountDefault;
		public string							itsUseSound = string.Empty;
		public string							itsPickUpSound = string.Empty;
		public string							itsUpgradeID;
		public InventoryCategory				itsCategory;
		public string							itsShopID = string.Empty;
		public string							itsEquippedString = "EQUIPPED";
		public string 							itsDescription;
		public string 							itsHasSpriteOverlay = string.Empty;
		public int 								itsPrice;
		public string 							itsIcon;
		public int								itsCollected;
		public int								itsCollectedAll;
		public bool 							itsDisplayInRunArcadeMode = true;//default
		public bool 							itsInstantUseItem;
		public int								itsUseCoinsChange;
		public int								itsUseHealthMaxChange;
		public int								itsUseStaminaMaxChange;
		public int								itsUseHealthChange;
		public int								itsUseStaminaChange;
		public bool								itsUseHealthToMax;
		public bool								itsUseStaminaToMax;
		/// <summary>
		/// Seconds for itsCount to fall by 1.0 while in game and out of combat; for example, 20
		/// means a count of 1 reaches 0.5 after 10 seconds.
		/// </summary>
		public float							itsTimeDecreaseByOne;
		public bool 							itsResetOnNewGame;
		public bool								itsCheckIfBought;
		[HideInInspector]
		public BFInventoryGUIEntry				itsGUIEntry;
		public bool 							itsDisplayState;
		/// <summary>
		/// When set, an expiring timer parks the count at float.Epsilon, which still counts as
		/// owned (&gt; 0), until TileMovedToNext sets it to 0.
		/// </summary>
		public bool 							itsDecreaseWaitForTileChange;
	}
	
	public KGFDelegate	EventCoinsChanged = new KGFDelegate();
	public KGFDelegate	EventItemCountChanged = new KGFDelegate();
	public InventoryItem[]					itsItems;
	public UILabel 							itsLabelCurrentItemName;
	public UILabel 							itsLabelCurrentItemDesc;
	public int								itsCoins = 0;
	public int								itsCoinsCollected = 0;
	public int								itsCoinsCollectedAll = 0;
	public int								itsCoinsSpent = 0;
	public BFInventoryGUIEntry				itsEntryOriginal;
	public UIGrid 							itsEntryGrid;
	public UIButton							itsButtonInfoScreen;
	public string							itsSoundCoinsPickup = "coin_pickup";
	public string							itsSoundCoinsSpend = "coin_spend";
	/// <summary>
	/// Static shop filter shared by every UpdateEntries call; null shows all categories.
	/// </summary>
	static InventoryCategory?				itsCategory;
	public UIDraggablePanel					itsDragablePanel;
	public GameObject 						itsMenuInfo;
	public UILabel 							itsLabelInfo;
	
	bool										itsBillingSupported;
	/// <summary>
	/// Stays null until the inventory query succeeds, or until Restore finds no store items;
	/// GetHasListOfPurchases reports which of these has happened.
	/// </summary>
	List<GooglePurchase>						itsGoolgePurchaseList = null;
	
	List<string>							itsShields = new List<string>(new string[] { "shield_big" });
	InventoryItem[]							itsItemsShields;
	string 									ItsItemNameKillShot = "one_hit_kill";
	InventoryItem							itsItemKillShot;
	List<string>							itsAutoPilot = new List<string>(new string[] { "autopilot" });
	InventoryItem[]							itsItemsAutoPilot;
	List<string>							itsItemNamesMagnetCoins = new List<string>(new string[] { "magnet_coins" });
	InventoryItem[]							itsItemsMagnetCoins;
	List<string>							itsItemNamesMagnetPotions = new List<string>(new string[] { "magnet_potions" });
	InventoryItem[]							itsItemsMagnetPotions;
	/// <summary>
	/// KGFAwake caches these by index, so the order matters: index 0 is the item
	/// GetIsCoinMultiplierShortTerm checks.
	/// </summary>
	List<string>							itsItemNamesCoinMultiplier = new List<string>(new string[] { "coin_doubler_big", "coin_doubler_constant" });
	InventoryItem[]							itsItemsCoinMultiplier;

	/// <summary>
	/// Sets coins to 0 and restores default counts for non-store items. For each item it then
	/// replays every consumable bought through the store as many times as PlayerPrefs records under
	/// the item ID. The replay runs without consuming, so each one reapplies its effects; for
	/// example, a stored 2 applies itsUseCoinsChange twice, starting from zero coins.
	/// </summary>
	public void Reset()
	{
		ResetLevelStats();
		this.itsCoins = 0;
		itsCoinsCollectedAll = 0;
		for (int ii = 0; ii < itsItems.Length; ii++)
		{
			if ( itsItems[ii].itsCheckIfBought ) continue;
			itsItems[ii].itsCount = itsItems[ii].itsCountDefault;
			itsItems[ii].itsCollectedAll = 0;
			for (int jj = 0; jj < PlayerPrefs.GetInt (itsItems[ii].itsID, 0); jj++)
			{
				UseItem(itsItems[ii].itsID, 1, false);
			}
		}
		this.EventCoinsChanged.Trigger(this);
		this.EventItemCountChanged.Trigger(this);
	}
	
	/// <summary>
	/// Only zeroes the items flagged itsResetOnNewGame; coins and stats are kept.
	/// </summary>
	public void ResetNewGame()
	{
		for (int ii = 0; ii < itsItems.Length; ii++)
		{
			if ( itsItems[ii].itsCheckIfBought ) continue;
			if ( itsItems[ii].itsResetOnNewGame )
			{
				itsItems[ii].itsCount = 0;
			}
		}
		this.EventItemCountChanged.Trigger(this);
	}
	
	/// <summary>
	/// Clears the per-level counters only; itsCoinsCollectedAll and itsCollectedAll stay untouched.
	/// </summary>
	public void ResetLevelStats()
	{
		itsCoinsCollected = 0;
		itsCoinsSpent = 0;
		for (int ii = 0; ii < itsItems.Length; ii++)
		{
			itsItems[ii].itsCollected = 0;
		}
	}

	/// <summary>
	/// An unknown ID gives 0, after GetItem has logged an error.
	/// </summary>
	public int GetStatsByItem ( string theItemID )
	{
		InventoryItem theItem = GetItem (theItemID);
		if (theItem != null)
		{
			return theItem.itsCollected;
		}
		return 0;
	}

	public int GetStatsAllTimeByItem ( string theItemID )
	{
		InventoryItem theItem = GetItem (theItemID);
		if (theItem != null)
		{
			return theItem.itsCollectedAll;
		}
		return 0;
	}
	
	public int GetCoinsCollected()
	{
		return itsCoinsCollected;
	}
	
	public int GetCoinsCollectedAll()
	{
		return itsCoinsCollectedAll;
	}
	
	public int GetCoinsSpent()
	{
		return itsCoinsSpent;
	}
	
	/// <summary>
	/// Fills the cached item arrays that the Has/GetIs queries read, then builds the GUI entries,
	/// so both exist before Start calls UpdateEntries.
	/// </summary>
	protected override void KGFAwake()
	{
		itsItemsAutoPilot = new InventoryItem[] { 
			GetItem(itsAutoPilot[0])
		};

		itsItemsMagnetCoins = new InventoryItem[] { 
			GetItem(itsItemNamesMagnetCoins[0])
		};
		itsItemsMagnetPotions = new InventoryItem[] { 
			GetItem(itsItemNamesMagnetPotions[0])
		};

		itsItemsShields = new InventoryItem[] { 
			GetItem(itsShields[0])
		};
		
		itsItemKillShot = GetItem(ItsItemNameKillShot);
		
		itsItemsCoinMultiplier = new InventoryItem[] { 
			GetItem(itsItemNamesCoinMultiplier[0]),
			GetItem(itsItemNamesCoinMultiplier[1])
		};
		
		CreateEntries();
	}
	
	/// <summary>
	/// The filter is always stored, but it is applied at once only in Shop mode; otherwise the next
	/// OnGameModeChanged refresh picks it up.
	/// </summary>
	public static void SetFilter ( InventoryCategory? theCategory )
	{
		itsCategory = theCategory;
		if (BFGameController.GetGameMode() == BFGameController.GameMode.Shop)
		{
			KGFAccessor.GetObject<BFInventory>().UpdateEntries();
			KGFAccessor.GetObject<BFInventory>().itsDragablePanel.ResetPosition();
		}
	}

	/// <summary>
	/// Disabled items and items without an icon get no entry, and UpdateEntries skips them. Entries
	/// are named by array index, such as index 7 giving "Item07". The grid sorts by name, so for
	/// indices below 100 the shop order follows itsItems.
	/// </summary>
	void CreateEntries()
	{
		for (int ii = 0; ii < itsItems.Length; ii++)
		{
			InventoryItem item = itsItems[ii];
			if (string.IsNullOrEmpty(item.itsIcon)) continue;
			if (item.itsDisabled) continue;
			GameObject goEntry = (GameObject)GameObject.Instantiate(itsEntryOriginal.gameObject);
			BFInventoryGUIEntry entry = goEntry.GetComponent<BFInventoryGUIEntry>();
			entry.transform.parent = this.itsEntryGrid.transform;
			entry.transform.localScale = Vector3.one;
			entry.name = string.Format("Item{0:00}", ii);
			entry.gameObject.SetActive(true);
			entry.SetData(item);
			item.itsGUIEntry = entry;
		}
		this.itsEntryGrid.sorted = true;
		this.itsEntryGrid.Reposition();
	}

	/// <summary>
	/// Works out two flags per entry. The "equipped" flag replaces the buy button with the equipped
	/// label; "can be bought" controls whether the entry is shown at all. Each check can only clear
	/// its flag, so any single match is enough. For example, an item with itsUseHealthToMax shows
	/// as equipped while health equals its maximum.
	/// </summary>
	void UpdateEntries()
	{
		BFCharacter character = KGFAccessor.GetObject<BFCharacter>();
		for (int ii = 0; ii < itsItems.Length; ii++)
		{
			InventoryItem item = itsItems[ii];
			if (item.itsGUIEntry == null) continue;
			bool givenCanBeBought = true;
			bool givenNotEquipped = true;
			if (item.itsCount > 0)
			{
				givenNotEquipped = false;
			}
			// Items that raise a maximum show as equipped once that maximum equals 7.
			if (item.itsUseHealthMaxChange > 0 && character.GetHealthMax() == 7)
			{
				givenNotEquipped = false;
			}
			if (item.itsUseStaminaMaxChange > 0 && character.GetStaminaMax() == 7)
			{
				givenNotEquipped = false;
			}
			if (this.itsShields.Contains(item.itsID) && character.GetShieldActive())
			{
				givenNotEquipped = false;
			}
			if (this.itsAutoPilot.Contains(item.itsID) && GetIsAutoPilot())
			{
				givenNotEquipped = false;
			}
			if (this.itsItemNamesMagnetCoins.Contains(item.itsID) && GetIsMagnetCoins())
			{
				givenNotEquipped = false;
			}
			if (this.itsItemNamesMagnetPotions.Contains(item.itsID) && GetIsMagnetPotions())
			{
				givenNotEquipped = false;
			}
			if (this.itsItemNamesCoinMultiplier.Contains(item.itsID) && GetIsCoinMultiplierShortTerm())
			{
				givenNotEquipped = false;
			}
			if (item.itsUseHealthToMax && character.GetHealth () == character.GetHealthMax())
			{
				givenNotEquipped = false;
			}
			if (item.itsUseStaminaToMax && character.GetStamina () == character.GetStaminaMax())
			{
				givenNotEquipped = false;
			}
			// Once "mode_arcade" is owned, every item whose ID starts with it shows as equipped.
			if (GetItem ("mode_arcade").itsCount > 0 && item.itsID.StartsWith("mode_arcade"))
			{
				givenNotEquipped = false;
			}
			if (GetIsHigherVersionEquipped(item) == true)
			{
				givenCanBeBought = false;
			}
			if (!item.itsDisplayInRunArcadeMode && BFGameController.GetArcadeMode() && BFGameController.itsArcadeModeType == BFLevel.ArcadeModeType.Run)
			{
				givenCanBeBought = false;
			}
			// A null filter never hides anything; otherwise only items of the selected category
			// stay visible.
			if (itsCategory != null && itsCategory != item.itsCategory)
			{
				givenCanBeBought = false;
			}
			item.itsGUIEntry.SetEquipped(!givenNotEquipped, item.itsEquippedString);
			item.itsGUIEntry.gameObject.SetActive(givenCanBeBought);
		}
		this.itsEntryGrid.sorted = true;
		this.itsEntryGrid.Reposition();
		this.itsEntryGrid.repositionNow = true;
	}
	
	/// <summary>
	/// Follows the itsUpgradeID chain recursively until an ID is empty or unknown. It is true if
	/// any later item in the chain is owned; for example, in the chain a→b→c with c owned, both a
	/// and b are hidden.
	/// </summary>
	bool GetIsHigherVersionEquipped ( InventoryItem theItem )
	{
		if (!string.IsNullOrEmpty(theItem.itsUpgradeID))
		{
			InventoryItem upgradeItem = GetItem(theItem.itsUpgradeID);
			if (upgradeItem != null)
			{
				if (upgradeItem.itsCount > 0) return true;
				
				if ( GetIsHigherVersionEquipped(upgradeItem)) return true;
			}
		}
		return false;
	}

	/// <summary>
	/// Registers for mode changes before InitShop starts the store calls; the entries already exist
	/// from KGFAwake.
	/// </summary>
	void Start()
	{
		BFGameController.EventGameModeChanged += OnGameModeChanged;
		InitShop();
		UpdateEntries();
	}

	void OnGameModeChanged(object theSender, System.EventArgs theArgs)
	{
		UpdateEntries();
		if (itsDragablePanel.gameObject.activeInHierarchy)
		{
			itsDragablePanel.ResetPosition();
		}
	}

	/// <summary>
	/// Timers run only in InGame mode and outside combat, so effects freeze in menus and fights.
	/// </summary>
	void Update ()
	{
		if (BFGameController.GetGameMode () != BFGameController.GameMode.InGame) {
			return;
		}
		if (BFGameController.GetCombatMode ()) {
			return;
		}
		foreach (InventoryItem item in itsItems) {
			if (item.itsTimeDecreaseByOne > 0 && item.itsCount > 0) {
				// Clamp01 caps the count at 1; for example, a timed item with count 3, time 10 and
				// a frame of 0.02 s becomes 1 instead of 2.998.
				item.itsCount = Mathf.Clamp01(item.itsCount - Time.deltaTime / item.itsTimeDecreaseByOne);
				if (item.itsDecreaseWaitForTileChange && item.itsCount == 0) {
					item.itsCount = float.Epsilon;
				} else if (item.itsCount == 0)
				{
					// The event fires only when the item really reaches 0; a parked item announces
					// its expiry from TileMovedToNext instead.
					this.EventItemCountChanged.Trigger(this, EventArgs.Empty);
				}
			}
		}
	}
	
	/// <summary>
	/// The equality test works because Update stores float.Epsilon exactly.
	/// </summary>
	public void TileMovedToNext()
	{
		foreach (InventoryItem item in itsItems) {
			if (item.itsDecreaseWaitForTileChange && 
				item.itsCount == float.Epsilon) {
				item.itsCount = 0;
				this.EventItemCountChanged.Trigger(this, EventArgs.Empty);
			}
		}
	}

	/// <summary>
	/// Switches to the ShopInfo screen. Hiding the OK button keeps the screen up until a purchase
	/// callback shows a new message.
	/// </summary>
	void ShowInfo ( string theMessage, bool theDisplayOKButton )
	{
		itsLabelInfo.text = theMessage;
		BFGameController.SetGameMode(BFGameController.GameMode.ShopInfo);
		itsButtonInfoScreen.gameObject.SetActive(theDisplayOKButton);
	}

	/// <summary>
	/// Checks only the first item with a matching ID and returns false for unknown IDs without
	/// logging.
	/// </summary>
	public bool GetIsPurchased(string theID)
	{
		foreach (InventoryItem item in itsItems)
		{
			if (theID == item.itsID)
			{
				if (item.itsCount > 0)
				{
					return true;
				}
				break;
			}
		}
		return false;
	}
	
	public bool GetIsBillingSupported ()
	{
		return itsBillingSupported;
	}
	
	public bool GetHasListOfPurchases ()
	{
		return itsGoolgePurchaseList != null;
	}
	
	/// <summary>
	/// Handlers are attached before init and Restore, so that callbacks triggered by those calls
	/// are received.
	/// </summary>
	void InitShop()
	{
		GoogleIABManager.billingSupportedEvent += OnBillingSupportedEvent;
		GoogleIABManager.billingNotSupportedEvent += OnBillingNotSupportedEvent;
		GoogleIABManager.purchaseCompleteAwaitingVerificationEvent += OnPurchaseCompleteAwaitingVerificationEvent;
		GoogleIABManager.purchaseSucceededEvent += OnPurchaseSucceededEvent;
		GoogleIABManager.purchaseFailedEvent += OnPurchaseFailedEvent;
		GoogleIABManager.consumePurchaseSucceededEvent += OnConsumePurchaseSucceededEvent;
		GoogleIABManager.consumePurchaseFailedEvent += OnConsumePurchaseFailedEvent;
		GoogleIABManager.queryInventorySucceededEvent += GoogleIABManager_queryInventorySucceededEvent;

		// Set your public key
		string key = "YOUR_GOOGLE_PLAY_PUBLIC_KEY";
		GoogleIAB.init(key);
		
		Restore();
	}

	/// <summary>
	/// Store items found in the purchase list get count 1; the others keep their current count.
	/// </summary>
	void GoogleIABManager_queryInventorySucceededEvent ( List<GooglePurchase> thePurchaseList, List<GoogleSkuInfo> theProductInfos )
	{
		itsGoolgePurchaseList = thePurchaseList;
		foreach (InventoryItem item in itsItems)
		{
			if ( !item.itsCheckIfBought ) continue;
			foreach (GooglePurchase purchase in thePurchaseList)
			{
				if (purchase.productId == item.itsShopID)
				{
					item.itsCount = 1;
					break;
				}
			}
		}
	}
	
	/// <summary>
	/// The item ID is passed as the developer payload; it comes back in purchase.developerPayload,
	/// and the callbacks use it to find the item.
	/// </summary>
	void BuyItemInShop ( InventoryItem theItem )
	{
		if (itsBillingSupported)
		{
			GoogleIAB.purchaseProduct(theItem.itsShopID, theItem.itsID);
			ShowInfo("PURCHASE COULD TAKE SOME TIME TO COMPLETE", false);
		}
		else
		{
			ShowInfo("BILLING IS NOT SUPPORTED ON YOUR DEVICE", true);
		}
	}
	
	void OnBillingSupportedEvent()
	{
		KGFDebug.Log("billingSupportedEvent");
		itsBillingSupported = true;
	}
	
	void OnBillingNotSupportedEvent( string error )
	{
		KGFDebug.Log("billingNotSupportedEvent: " + error);
	}
	
	void OnPurchaseCompleteAwaitingVerificationEvent( string purchaseData, string signature )
	{
		KGFDebug.Log("purchaseCompleteAwaitingVerificationEvent. purchaseData: " + purchaseData + ", signature: " + signature);
	}
	
	/// <summary>
	/// Store-ownership items are marked owned at once. Other items are consumed first and granted
	/// only in OnConsumePurchaseSucceededEvent.
	/// </summary>
	void OnPurchaseSucceededEvent( GooglePurchase purchase ) 
	{
		KGFDebug.Log("purchaseSucceededEvent: " + purchase);
		InventoryItem item = GetItem(purchase.developerPayload);//ID for item
		if (item == null)
		{
			Debug.LogError("purchased unknown item");
			return;
		}
		if (item.itsCheckIfBought)
		{
			item.itsCount = 1;
			ShowInfo("PURCHASE OK", true);
		}
		else
		{
			GoogleIAB.consumeProduct(purchase.productId);
		}
	}
	
	void OnPurchaseFailedEvent( string error )
	{
		KGFDebug.Log("purchaseFailedEvent: " + error);
		ShowInfo("PURCHASE COULD NOT BE COMPLETED", true);
	}
	
	/// <summary>
	/// Records the purchase so that Reset can replay it, then applies the item's effects without
	/// changing its count.
	/// </summary>
	void OnConsumePurchaseSucceededEvent( GooglePurchase purchase )
	{
		KGFDebug.Log("consumePurchaseSucceededEvent: " + purchase);
		ShowInfo("PURCHASE OK", true);
		RememberBoughtConsumables(purchase.developerPayload);//ID for item
		UseItem(purchase.developerPayload, 1, false);
	}
	
	void OnConsumePurchaseFailedEvent( string error )
	{
		KGFDebug.Log("consumePurchaseFailedEvent: " + error);
		ShowInfo("PURCHASE/CONSUME NOT OK", true);
	}
	
	/// <summary>
	/// Returns the first item with this shop ID, or null.
	/// </summary>
	InventoryItem GetItemByShopID(string theID)
	{
		foreach (InventoryItem item in itsItems)
		{
			if (item.itsShopID == theID)
			{
				return item;
			}
		}
		return null;
	}

	/// <summary>
	/// There are three paths. A shop ID goes to the store. Enough coins uses the item instantly or
	/// adds one to its count, then spends the price; for example, 50 coins and a price of 30 leaves
	/// 20. Otherwise the game switches to ShopMoney. The entries are refreshed in every case.
	/// </summary>
	public void BuyItem ( string theItemID )
	{
		InventoryItem theItem = GetItem (theItemID);
		if (theItem == null)
		{
			return;
		}
		if (!string.IsNullOrEmpty(theItem.itsShopID))
		{
			BuyItemInShop (theItem);
		}
		else if (GetCoins () >= theItem.itsPrice)
		{
			if ( theItem.itsInstantUseItem )
			{
				UseItem(theItem.itsID, 1, false);
			}
			else
			{
				theItem.itsCount++;
				this.EventItemCountChanged.Trigger(this, EventArgs.Empty);
				KGFAccessor.GetObject<BFGUI>().UpdateHUD();
			}
			if (theItem.itsPrice > 0)
			{
				SpendCoins (theItem.itsPrice);
			}
		}
		else
		{
			BFGameController.SetGameMode(BFGameController.GameMode.ShopMoney);
		}
		UpdateEntries();
	}
	
	/// <summary>
	/// Linear search for the first matching ID; a miss logs an error and returns null.
	/// </summary>
	InventoryItem GetItem ( string theID )
	{
		foreach (InventoryItem item in itsItems)
		{
			if (item.itsID == theID)
			{
				return item;
			}
		}
		Debug.LogError ("could not find item with id:" + theID);
		return null;
	}
	
	/// <summary>
	/// theCount is added with no lower bound, so a negative value lowers the count.
	/// </summary>
	public void AddItem ( string theID, int theCount )
	{
		InventoryItem theItem = GetItem (theID);
		if (theItem != null)
		{
			theItem.itsCount += theCount;
			if (!string.IsNullOrEmpty(theItem.itsPickUpSound))
			{
				KGFAccessor.GetObject<KGFSoundManager>().PlaySFX(theItem.itsPickUpSound);
			}
			this.EventItemCountChanged.Trigger(this, EventArgs.Empty);
		}
	}
	
	/// <summary>
	/// Negative counts are rejected. With theConsume, nothing happens unless at least theCount is
	/// held. The effects below are applied once whatever theCount is, and only the stats scale with
	/// it; for example, UseItem(id, 3, false) heals once but adds 3 to itsCollected.
	/// </summary>
	public void UseItem ( string theID, int theCount, bool theConsume )
	{
		if (theCount < 0) return;
		InventoryItem theItem = GetItem (theID);
		if (theItem != null)
		{
			if ( theConsume )
			{
				if (theItem.itsCount < theCount)
				{
					return;
				}
				theItem.itsCount-= theCount;
				this.EventItemCountChanged.Trigger(this, EventArgs.Empty);
			}
			BFCharacter character = KGFAccessor.GetObject<BFCharacter>();
			if (theItem.itsUseCoinsChange != 0)
			{
				SetCoins( GetCoins() + theItem.itsUseCoinsChange );
			}
			if (theItem.itsUseHealthMaxChange != 0)
			{
				character.SetHealthMax( character.GetHealthMax() + theItem.itsUseHealthMaxChange );
			}
			if (theItem.itsUseStaminaMaxChange != 0)
			{
				character.SetStaminaMax( character.GetStaminaMax() + theItem.itsUseStaminaMaxChange );
			}
			if (theItem.itsUseHealthToMax)
			{
				character.SetHealthToMax ();
			}
			if (theItem.itsUseStaminaToMax)
			{
				character.SetStaminaToMax ();
			}
			// Health and stamina changes apply only when positive, whereas the coin and maximum
			// changes apply with either sign.
			if (theItem.itsUseHealthChange > 0)
			{
				character.ChangeHealth( theItem.itsUseHealthChange );
			}
			if (theItem.itsUseStaminaChange > 0)
			{
				character.ChangeStamina( theItem.itsUseStaminaChange );
			}
			if (!string.IsNullOrEmpty(theItem.itsUseSound))
			{
				KGFAccessor.GetObject<KGFSoundManager>().PlaySFX(theItem.itsUseSound);
			}
			theItem.itsCollected += theCount;
			theItem.itsCollectedAll += theCount;
		}
	}
	
	public int GetCoins ()
	{
		return itsCoins;
	}

	void TriggerSound ( bool theIncrease )
	{
		if (theIncrease)
		{
			if (!string.IsNullOrEmpty(itsSoundCoinsPickup))
			{
				KGFAccessor.GetObject<KGFSoundManager>().PlaySFX(itsSoundCoinsPickup);
			}
		}
		else if ( !theIncrease )
		{
			if (!string.IsNullOrEmpty(itsSoundCoinsSpend))
			{
				KGFAccessor.GetObject<KGFSoundManager>().PlaySFX(itsSoundCoinsSpend);
			}
		}
	}

	/// <summary>
	/// A sound plays only if the value changes, but the event fires on every call.
	/// </summary>
	public void SetCoins(int theCoins)
	{
		if (itsCoins != theCoins)
		{
			TriggerSound(theCoins > itsCoins);
		}
		itsCoins = theCoins;
		this.EventCoinsChanged.Trigger(this);
	}
	
	/// <summary>
	/// Negative amounts are ignored. A positive amount raises the level, current and lifetime
	/// totals together.
	/// </summary>
	public void CollectCoins(int theCoinsChange)
	{
		if (theCoinsChange < 0) return;
		if (theCoinsChange != 0)
		{
			TriggerSound(theCoinsChange > 0);
		}
		itsCoinsCollected += theCoinsChange;
		itsCoins += theCoinsChange;
		itsCoinsCollectedAll += theCoinsChange;
		this.EventCoinsChanged.Trigger(this);
	}
	
	/// <summary>
	/// A positive amount passes false to TriggerSound, which plays the spend sound. The balance is
	/// not checked here; BuyItem compares GetCoins with the price before calling.
	/// </summary>
	public void SpendCoins(int theCoinsChange)
	{
		if (theCoinsChange < 0) return;
		if (theCoinsChange != 0)
		{
			TriggerSound(theCoinsChange < 0);
		}
		itsCoinsSpent += theCoinsChange;
		itsCoins -= theCoinsChange;
		this.EventCoinsChanged.Trigger(this);
	}

	/// <summary>
	/// Keeps a running count in PlayerPrefs under the item ID, which Reset reads back.
	/// </summary>
	void RememberBoughtConsumables(string theID)
	{
		int count = PlayerPrefs.GetInt(theID, 0);
		count++;
		PlayerPrefs.SetInt(theID, count);
	}
	
	/// <summary>
	/// Returns the best owned tier: chopper gives 2, then mace gives 1, otherwise 0.
	/// </summary>
	public int GetMaxWeaponNear()
	{
		InventoryItem item = GetItem("weapon_chopper");
		if (item.itsCount > 0) return 2;
		item = GetItem("weapon_mace");
		if (item.itsCount > 0) return 1;
		return 0;
	}
	
	public int GetMaxWeaponLongrange()
	{
		InventoryItem item = GetItem("weapon_arrow_fire");
		if (item.itsCount > 0) return 1;
		return 0;
	}
	
	/// <summary>
	/// Produces "coins,collected,spent,collectedAll" followed by ",id=count=collected" for each
	/// non-store item, such as "120,30,10,500,potion=2=1". Invariant culture keeps the float's
	/// decimal point as '.', so it cannot clash with the ',' separator.
	/// </summary>
	public string Serialize()
	{
		string output = string.Format("{0},{1},{2},{3}", GetCoins(), itsCoinsCollected, itsCoinsSpent, this.itsCoinsCollectedAll);
		for(int ii = 0; ii < itsItems.Length; ii++)
		{
			if ( !itsItems[ii].itsCheckIfBought )
			{
				output += string.Format(CultureInfo.InvariantCulture, ",{0}={1}={2}", itsItems[ii].itsID, itsItems[ii].itsCount, itsItems[ii].itsCollected);
			}
		}
		return output;
	}
	
	/// <summary>
	/// Values are applied only while no game is running, but the count event fires either way.
	/// Fields 0–3 are the coin stats; after that, unknown IDs are ignored and store items are
	/// skipped, so the purchase query keeps deciding their ownership.
	/// </summary>
	public void DeSerialize(string theData)
	{
		if ( string.IsNullOrEmpty(theData) ) return;
		string[] bits = theData.Split( new char[] { ',' } );
		BFGameController gameController = KGFAccessor.GetObject<BFGameController>();
		if (!gameController.GetGameIsRunning() )
		{
			SetCoins(int.Parse(bits[0]));
			itsCoinsCollected = int.Parse(bits[1]);
			itsCoinsSpent = int.Parse(bits[2]);
			itsCoinsCollectedAll = int.Parse(bits[3]);
			for (int ii = 4; ii < bits.Length; ii++)
			{
				string[] bits1 = bits[ii].Split(new char[] { '=' } );
				InventoryItem item = GetItem(bits1[0]);
				if (item != null && !item.itsCheckIfBought)
				{
					item.itsCount = float.Parse(bits1[1], CultureInfo.InvariantCulture);
					item.itsCollected = int.Parse(bits1[2]);
				}
			}
		}
		this.EventItemCountChanged.Trigger(this, EventArgs.Empty);
	}
	
	/// <summary>
	/// The cached shield array holds one item, so only index 0 is valid.
	/// </summary>
	public bool HasShield(int theID)
	{
		return itsItemsShields[theID].itsCount > 0;
	}
	
	/// <summary>
	/// An owned kill shot also counts as a shield here.
	/// </summary>
	public bool HasShield()
	{
		return itsItemsShields[0].itsCount > 0 || itsItemKillShot.itsCount > 0;
	}
	
	public bool GetIsAutoPilot()
	{
		return itsItemsAutoPilot[0].itsCount > 0;
	}
	
	public bool GetIsMagnetCoins()
	{
		return itsItemsMagnetCoins[0].itsCount > 0;
	}
	
	public bool GetIsMagnetPotions()
	{
		return itsItemsMagnetPotions[0].itsCount > 0;
	}
	
	public bool HasKillShot()
	{
		return itsItemKillShot.itsCount > 0;
	}
	
	/// <summary>
	/// Clears the kill shot whatever count it held.
	/// </summary>
	public void UseKillShot()
	{
		itsItemKillShot.itsCount = 0;
		this.EventItemCountChanged.Trigger(this);
	}
	
	
	/// <summary>
	/// Both doublers give 4, either one gives 2, and none gives 1.
	/// </summary>
	public int GetCoinMultiplier()
	{
		if (itsItemsCoinMultiplier[0].itsCount > 0 && itsItemsCoinMultiplier[1].itsCount > 0)
		{
			return 4;
		}
		else if (itsItemsCoinMultiplier[0].itsCount > 0)
		{
			return 2;
		}
		else if (itsItemsCoinMultiplier[1].itsCount > 0)
		{
			return 2;
		}
		return 1;
	}
	
	bool GetIsCoinMultiplierShortTerm()
	{
		return itsItemsCoinMultiplier[0].itsCount > 0;
	}
	
	/// <summary>
	/// Queries the store for the shop IDs of ownership items. With none configured, it sets an
	/// empty list so that GetHasListOfPurchases is true at once.
	/// </summary>
	public void Restore()
	{
		List<string> itemIDs = new List<string>();
		foreach (InventoryItem item in itsItems)
		{
			if ( !item.itsCheckIfBought ) continue;
			itemIDs.Add(item.itsShopID);
		}
		if (itemIDs.Count > 0)
		{
			GoogleIAB.queryInventory(itemIDs.ToArray());
		}
		else
		{
			itsGoolgePurchaseList = new List<GooglePurchase>();
		}
	}

	/// <summary>
	/// Unknown IDs give false. Known items are hidden only when their flag is off and the arcade
	/// mode is Run.
	/// </summary>
	public bool GetIsItemDisplayed(string theID)
	{
		InventoryItem item = GetItem(theID);
		if (item != null)
		{
			if (!item.itsDisplayInRunArcadeMode)
			{
				if (BFGameController.GetArcadeMode() && BFGameController.itsArcadeModeType == BFLevel.ArcadeModeType.Run)
				{
					return false;
				}
				return true;
			}
			return true;
		}
		return false;
	}
}
