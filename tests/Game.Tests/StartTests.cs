/*
 * Checks that the loading screen hands over to the main menu and its music. Escape backs out one
 * menu level from each menu, the shop and the pause menu, and Execute returns false for it in the
 * main menu.
 */
using Xunit;
using GameMode = BFGameController.GameMode;

public class StartTests
{
	[Fact]
	public void LoadingScreenLeadsToMainMenu()
	{
		Play aPlay = new Play();
		Assert.True(Steps.Active("MenuLoading"));
		string aOut = aPlay.Do("wait 1");
		Assert.Contains("mode: Main", aOut);
		Assert.Equal(BFGameController.GameMode.Main, aPlay.Mode);
		Assert.False(Steps.Active("MenuLoading"));
		Assert.True(KGFAccessor.GetObject<KGFSoundManager>().IsPlaying("music_main"));
	}

	[Fact]
	public void EscapeBacksOutOneLevelAndQuitsFromTheMainMenu()
	{
		Play aPlay = new Play();
		aPlay.Do("wait 1");
		foreach (string aButton in new[] { "ButtonMenuPlay", "ButtonMenuMore", "ButtonSettingsOpen" })
		{
			// Each direct submenu of the main menu returns straight to Main.
			aPlay.Do("click " + aButton, "key Escape");
			Assert.Equal(GameMode.Main, aPlay.Mode);
		}
		// Credits sit under More, so Escape from them only goes back to More.
		aPlay.Do("click ButtonMenuMore", "click ButtonMenuCredits", "key Escape");
		Assert.Equal(GameMode.MenuMore, aPlay.Mode);
		aPlay.Do("key Escape");

		Steps.NewRun(Steps.TutorialsOff(aPlay));
		aPlay.Do("key Space");
		Steps.Until(aPlay, GameMode.SaveQuestion, 60);
		aPlay.Do("click ButtonSaveInventory", "key Escape");
		Assert.Equal(GameMode.SaveQuestion, aPlay.Mode);
		aPlay.Do("click ButtonSaveNo", "click ButtonIngameInventory", "click ButtonInventoryBuy_weapon_chopper");
		Assert.Equal(GameMode.ShopMoney, aPlay.Mode);
		// Escape leaves the money prompt for the shop but does nothing in the shop itself, which
		// only its Back button leaves.
		aPlay.Do("key Escape");
		Assert.Equal(GameMode.Shop, aPlay.Mode);
		aPlay.Do("key Escape");
		Assert.Equal(GameMode.Shop, aPlay.Mode);
		aPlay.Do("click ButtonInventoryBack");
		Steps.Until(aPlay, GameMode.InGame, 3);
		aPlay.Do("key Escape");
		Assert.Equal(GameMode.MenuPause, aPlay.Mode);
		aPlay.Do("click ButtonMenuPauseSettings", "key Escape");
		Assert.Equal(GameMode.MenuPause, aPlay.Mode);
		aPlay.Do("click ButtonMenuPauseExit");
		Assert.Equal(GameMode.Main, aPlay.Mode);
		Assert.False(aPlay.itsSession.Execute("key Escape"));
	}
}
