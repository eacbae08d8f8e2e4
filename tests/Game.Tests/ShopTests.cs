/*
 * Covers the shop: category filters, coin purchases and their effect on the runner, a real-money
 * purchase failing and being restored, and opening the shop from a tutorial. Listed and Equipped
 * find an item by ID in the inventory and read its shop entry; First throws if no item has the ID.
 * Equipped returns the label's text, or null when the label is hidden.
 */
using System.Linq;
using UnityEngine;
using Xunit;
using GameMode = BFGameController.GameMode;

public class ShopTests
{
	static bool Listed(string theID)
	{
		return Steps.Inventory.itsItems.First(anItem => anItem.itsID == theID).itsGUIEntry.gameObject.activeInHierarchy;
	}

	static string Equipped(string theID)
	{
		UILabel aLabel = Steps.Inventory.itsItems.First(anItem => anItem.itsID == theID).itsGUIEntry.itsLabelEquipped;
		return aLabel.gameObject.activeInHierarchy ? aLabel.text : null;
	}

	[Fact]
	public void ShopDuringARunFiltersBuysWithCoinsAndResumes()
	{
		Play aPlay = Steps.NewRun(Steps.TutorialsOff());
		// Space and seven seconds of running use up stamina, so the potion's refill can be seen
		// later.
		aPlay.Do("key Space", "wait 7");
		BFCharacter aCharacter = Steps.Runner;
		Assert.True(aCharacter.GetStamina() < aCharacter.GetStaminaMax());
		aPlay.Do("click ButtonIngameInventory");
		Assert.Equal(GameMode.Shop, aPlay.Mode);

		aPlay.Do("click ButtonInventoryCategoryWeapons");
		Assert.True(Listed("weapon_mace") && !Listed("potion_stamina") && !Listed("mode_arcade") && !Listed("coins_small"));
		aPlay.Do("click ButtonInventoryCategoryPotions");
		Assert.True(!Listed("weapon_mace") && Listed("potion_stamina") && Listed("magnet_coins"));

		Steps.Inventory.SetCoins(1000);
		aPlay.Do("click ButtonInventoryBuy_stamina_upgrade", "click ButtonInventoryBuy_potion_stamina");
		Assert.Equal(GameMode.ShopMoney, aPlay.Mode);
		Assert.Equal(0, Steps.Inventory.GetCoins());
		Assert.Equal(4, aCharacter.GetStaminaMax());
		// With 1000 coins the stamina upgrade takes every coin and raises the maximum to 4. The
		// potion then cannot be paid for, so the shop switches to ShopMoney and stamina stays
		// below 4.
		Assert.True(aCharacter.GetStamina() < 4);
		aPlay.Do("click ButtonInventoryMoneyOK");
		Assert.Equal(GameMode.Shop, aPlay.Mode);

		Steps.Inventory.SetCoins(10000);
		aPlay.Do("click ButtonInventoryBuy_potion_stamina", "click ButtonInventoryBuy_magnet_coins");
		// The potion refills stamina to the new maximum of 4.
		Assert.Equal(4, aCharacter.GetStamina());
		Assert.Equal("EQUIPPED", Equipped("potion_stamina"));
		for (int i = 0; i < 5; i++)
			aPlay.Do("click ButtonInventoryBuy_health_upgrade");
		Assert.Equal(7, aCharacter.GetHealthMax());
		// Five upgrade clicks take health to 7, where the entry shows MAXIMUM.
		Assert.Equal("MAXIMUM", Equipped("health_upgrade"));
		aPlay.Do("click ButtonInventoryCategoryWeapons", "click ButtonInventoryBuy_weapon_mace");
		Assert.Equal("EQUIPPED", Equipped("weapon_mace"));
		aPlay.Do("click ButtonInventoryBuy_weapon_chopper");
		// Buying the chopper hides the mace's entry.
		Assert.False(Listed("weapon_mace"));
		// The prices of the purchases after the top-up are subtracted from 10000.
		Assert.Equal(10000 - 100 - 300 - 4000 - 300 - 1500, Steps.Inventory.GetCoins());

		aPlay.Do("click ButtonInventoryBack");
		Steps.Until(aPlay, GameMode.InGame, 4);
		aPlay.Do("wait 6");
		// After resuming for six seconds, the magnet's count has run down to between 0.79 and
		// 0.81.
		Assert.InRange(Steps.Inventory.itsItems.First(anItem => anItem.itsID == "magnet_coins").itsCount, 0.79f, 0.81f);
	}

	// The restore asks the store again, so an unlock bought elsewhere comes back and the others stay locked.
	[Fact]
	public void RealMoneyPurchaseFailsUnpaidAndRestoreBringsBackOnlyABoughtUnlock()
	{
		// Purchases are cleared before and after, so recorded store purchases don't carry into
		// other tests.
		Steps.ClearPurchases();
		Play aPlay = Steps.NewRun(Steps.TutorialsOff());
		int aCoins = Steps.Inventory.GetCoins();
		aPlay.Do("click ButtonIngameInventory", "click ButtonInventoryCategoryShop", "click ButtonInventoryBuy_coins_small");
		Assert.Equal(GameMode.ShopInfo, aPlay.Mode);
		// Without a recorded purchase the coins pack fails with an info message and adds no coins.
		Assert.Equal("PURCHASE COULD NOT BE COMPLETED", Steps.Get<UILabel>("LabelInfo").text);
		aPlay.Do("click ButtonInventoryInfoOK");
		Assert.Equal(GameMode.Shop, aPlay.Mode);
		Assert.Equal(aCoins, Steps.Inventory.GetCoins());

		GoogleIAB.RecordPurchaseForTest("mode_arcade_run");
		// Recording a purchase alone does not unlock the mode; only the restore below asks the
		// store.
		Assert.False(Steps.Inventory.GetIsPurchased("mode_arcade_run"));
		aPlay.Do("click ButtonInventoryCategoryGameModes", "click ButtonInventoryRestore", "wait 0.1");
		Steps.ClearPurchases();
		Assert.True(Steps.Inventory.GetIsPurchased("mode_arcade_run"));
		Assert.True(Steps.Active("ButtonInventoryBuy_mode_arcade") && Steps.Active("ButtonInventoryBuy_mode_arcade_mix"));
		// The restore brings back only the recorded unlock; the other mode buttons stay available
		// to buy.
		Assert.False(Steps.Inventory.GetIsPurchased("mode_arcade"));
	}

	[Fact]
	public void ShopOpensFromATutorialAndBackResumesTheRun()
	{
		Play aPlay = Steps.NewRun();
		for (int i = 0; i < 60 && !Steps.Active("ButtonTutorialInventory"); i++)
			aPlay.Do(aPlay.Mode == GameMode.Tutorial ? "key UpArrow" : "wait 0.5");
		aPlay.Do("click ButtonTutorialInventory");
		Assert.Equal(GameMode.Shop, aPlay.Mode);
		Assert.True(Steps.Active("ButtonInventoryCategoryWeapons") && Listed("weapon_mace") && Listed("potion_stamina"));
		aPlay.Do("click ButtonInventoryBack");
		Steps.Until(aPlay, GameMode.InGame, 4);
	}
}
