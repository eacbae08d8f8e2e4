/*
 * Drives the game through Steps and Play command scripts to check arcade mode: where each arcade
 * button leads as purchase and billing state change, which type starts the pursuer or combat, how
 * Run speeds up and saves, and the coin revive after death and its persistence across a restart.
 */
using System.Text.RegularExpressions;
using Xunit;
using GameMode = BFGameController.GameMode;

public class ArcadeTests
{
	[Fact]
	public void ArcadeButtonsShowTheModeInfoUnlessItsPurchaseIsRecorded()
	{
		// Only mode_arcade_run is passed; Mix and Fight then open their info screens, while Run
		// reaches PreGame once billing is set right again.
		Play aPlay = Steps.Arcade("mode_arcade_run");
		aPlay.Do("click ButtonMenuPlay");
		foreach (string aType in new[] { "Mix", "Fight" })
		{
			aPlay.Do("click ButtonMenuArcade" + aType);
			Assert.Equal(GameMode.ArcadeModeInfo, aPlay.Mode);
			Assert.True(Steps.Active("LabelInfo" + aType));
			Assert.False(Steps.Active("LabelInfo" + (aType == "Mix" ? "Fight" : "Mix")) || Steps.Active("LabelInfoRun"));
			aPlay.Do("click ButtonMenuPlayStoryBack");
			Assert.Equal(GameMode.MenuPlay, aPlay.Mode);
		}
		// While the store's purchase list has not arrived, and where billing is missing, the billing screens come first.
		BFInventory aInventory = Steps.Inventory;
		typeof(BFInventory).GetField("itsGoolgePurchaseList", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).SetValue(aInventory, null);
		aPlay.Do("click ButtonMenuArcadeRun");
		Assert.Equal(GameMode.BillingNotReady, aPlay.Mode);
		aPlay.Do("click ButtonMenuPlayStoryBack");
		typeof(BFInventory).GetField("itsBillingSupported", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).SetValue(aInventory, false);
		aPlay.Do("click ButtonMenuArcadeRun");
		Assert.Equal(GameMode.BillingNotSupported, aPlay.Mode);
		aPlay.Do("click ButtonMenuPlayStoryBack");
		// With the inventory restored and billing supported again, the same click goes to PreGame
		// and arcade mode is on.
		aInventory.Restore();
		typeof(BFInventory).GetField("itsBillingSupported", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).SetValue(aInventory, true);

		aPlay.Do("click ButtonMenuArcadeRun");
		Assert.Equal(GameMode.PreGame, aPlay.Mode);
		Assert.True(BFGameController.GetArcadeMode());
	}

	[Fact]
	public void MixRunsWithThePursuerAndFightWithEnemiesButNoPursuer()
	{
		Play aPlay = Steps.Arcade("mode_arcade");
		foreach (string aType in new[] { "Mix", "Fight" })
		{
			Steps.StartArcade(aPlay, aType);
			string aOut = aPlay.Do("key Space", "wait 10");
			// Mix starts the pursuer and prints no combat line; Fight does the reverse.
			Assert.Equal(aType == "Mix", Steps.Simulator.itsEnemyStarted);
			Assert.Equal(aType == "Fight", aOut.Contains("Start combat mode with :"));
			aPlay.Do("key Space", "key Escape", "click ButtonMenuPauseExit");
		}
	}

	[Fact]
	public void ArcadeRunHasNoEnemiesSpeedsUpEvery4LevelsSavesEachTileAndReports()
	{
		Play aPlay = Steps.Arcade("mode_arcade", "Run");
		aPlay.Do("key Space");
		float aSpeed = Steps.Simulator.itsSpeedRun;
		string aOut = "";
		// Waits in steps of 5 until tile 40; before then the run speed must not change, and only
		// the step that crosses tile 40 may have raised it.
		while (Steps.Simulator.GetCurrentTileIndex() < 40)
		{
			aOut += aPlay.Do("wait 5");
			Assert.True(Steps.Simulator.GetCurrentTileIndex() >= 40 || Steps.Simulator.itsSpeedRun == aSpeed);
		}
		aOut += aPlay.Do("wait 0.1");
		// A short extra wait after tile 40 shows the speed raised by exactly 5.
		Assert.Equal(aSpeed + 5, Steps.Simulator.itsSpeedRun);
		Assert.DoesNotContain("Start combat mode with :", aOut);
		Assert.Equal(GameMode.InGame, aPlay.Mode);
		// The strip is long enough for the 50,000 m achievements.
		float aLength = Steps.Controller.GetDistance() / Steps.Simulator.GetCurrentWorldPercent();
		Assert.True(aLength > 50000, "length " + aLength);
		int aTile = Steps.Simulator.GetCurrentTileIndex();
		// One save line per tile passed; the current tile may or may not have saved yet, so either
		// tile-1 or tile lines pass.
		Assert.InRange(Regex.Matches(aOut, "save_arcade.txt / ").Count, aTile - 1, aTile);
		Assert.Contains("CgkIw4CO8-QPEAIQMA", PlayGameServices.unlockedAchievements);
		Assert.Contains(PlayGameServices.submittedScores, aScore => aScore.StartsWith("CgkIw4CO8-QPEAIQBQ "));
	}

	[Fact]
	public void ArcadeDeathOffersThePaidReviveThenTheDeathScreenAndTheSaveReloads()
	{
		Play aPlay = Steps.Arcade("mode_arcade", "Mix");
		Steps.Until(aPlay, GameMode.DeadArcadeReanimate, 60);
		// Short of coins, only OK and Buy show, not the Yes button that pays for the revive.
		Assert.True(Steps.Active("ButtonReanimateOK") && Steps.Active("ButtonReanimateBuy") && !Steps.Active("ButtonReanimateYes"));
		Assert.Equal("YOU NEED 5000 COINS TO CONTINUE.", Steps.Get<UILabel>("LabelInfo").text);
		// The offer lasts about five: at 4.9 the last countdown label shows and the mode holds,
		// and 0.2 later the mode is DeadArcade.
		aPlay.Do("wait 4.9");
		Assert.True(Steps.Active("LabelCountdown1"));
		Assert.Equal(GameMode.DeadArcadeReanimate, aPlay.Mode);
		aPlay.Do("wait 0.2");
		Assert.Equal(GameMode.DeadArcade, aPlay.Mode);
		aPlay.Do("click ButtonMenuPauseExit");

		Steps.StartArcade(aPlay, "Mix");
		// 5200 coins cover the 5000 revive, leaving the 200 checked after clicking Yes.
		Steps.Inventory.SetCoins(5200);
		Steps.Until(aPlay, GameMode.DeadArcadeReanimate, 60);
		int aTile = Steps.Simulator.GetCurrentTileIndex();
		aPlay.Do("click ButtonReanimateYes");
		Assert.Equal(GameMode.PreIngameCountdown, aPlay.Mode);
		Assert.Equal(200, Steps.Inventory.GetCoins());
		Steps.Until(aPlay, GameMode.InGame, 2);
		Assert.Equal(aTile, Steps.Simulator.GetCurrentTileIndex());
		aPlay.Do("wait 1", "key Escape", "click ButtonMenuPauseExit");
		int aCoins = Steps.Inventory.GetCoins();

		// A new Play on the same data path acts as a restart, so the coin count must come back
		// from the save.
		aPlay = new Play(aPlay.itsDataPath);
		aPlay.Do("wait 1");
		Steps.StartArcade(aPlay, "Mix");
		Assert.Equal(aCoins, Steps.Inventory.GetCoins());
	}
}
