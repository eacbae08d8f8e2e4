using System.Text.RegularExpressions;
using UnityEngine;
using Xunit;
using GameMode = BFGameController.GameMode;

public class ArcadeTests
{
	static BFSimulator Simulator
	{
		get { return KGFAccessor.GetObject<BFSimulator>(); }
	}

	static void StartArcade(Play thePlay, string theType)
	{
		thePlay.Do("click ButtonMenuPlay", "click ButtonMenuArcade" + theType);
		Assert.Equal(GameMode.PreGame, thePlay.Mode);
		thePlay.Do("click ButtonPreGameContinue");
		Assert.Equal(GameMode.InGame, thePlay.Mode);
	}

	[Fact]
	public void ArcadeButtonsShowTheModeInfoUnlessItsPurchaseIsRecorded()
	{
		Steps.ClearPurchases();
		GoogleIAB.RecordPurchaseForTest("mode_arcade_run");
		Play aPlay = new Play();
		aPlay.Do("wait 1", "click ButtonMenuPlay");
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
		BFInventory aInventory = KGFAccessor.GetObject<BFInventory>();
		typeof(BFInventory).GetField("itsGoolgePurchaseList", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).SetValue(aInventory, null);
		aPlay.Do("click ButtonMenuArcadeRun");
		Assert.Equal(GameMode.BillingNotReady, aPlay.Mode);
		aPlay.Do("click ButtonMenuPlayStoryBack");
		typeof(BFInventory).GetField("itsBillingSupported", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).SetValue(aInventory, false);
		aPlay.Do("click ButtonMenuArcadeRun");
		Assert.Equal(GameMode.BillingNotSupported, aPlay.Mode);
		aPlay.Do("click ButtonMenuPlayStoryBack");
		aInventory.Restore();
		typeof(BFInventory).GetField("itsBillingSupported", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).SetValue(aInventory, true);

		aPlay.Do("click ButtonMenuArcadeRun");
		Assert.Equal(GameMode.PreGame, aPlay.Mode);
		Assert.True(BFGameController.GetArcadeMode());
	}

	[Fact]
	public void MixRunsWithThePursuerAndFightWithEnemiesButNoPursuer()
	{
		Steps.ClearPurchases();
		GoogleIAB.RecordPurchaseForTest("mode_arcade");
		Play aPlay = new Play();
		Steps.TutorialsOff(aPlay);
		foreach (string aType in new[] { "Mix", "Fight" })
		{
			StartArcade(aPlay, aType);
			string aOut = aPlay.Do("key Space", "wait 10");
			Assert.Equal(aType == "Mix", Simulator.itsEnemyStarted);
			Assert.Equal(aType == "Fight", aOut.Contains("Start combat mode with :"));
			aPlay.Do("key Space", "key Escape", "click ButtonMenuPauseExit");
		}
	}

	[Fact]
	public void ArcadeRunHasNoEnemiesSpeedsUpEvery4LevelsSavesEachTileAndReports()
	{
		Steps.ClearPurchases();
		GoogleIAB.RecordPurchaseForTest("mode_arcade");
		PlayGameServices.unlockedAchievements.Clear();
		PlayGameServices.submittedScores.Clear();
		Play aPlay = new Play();
		Steps.TutorialsOff(aPlay);
		StartArcade(aPlay, "Run");
		aPlay.Do("key Space");
		float aSpeed = Simulator.itsSpeedRun;
		string aOut = "";
		while (Simulator.GetCurrentTileIndex() < 40)
		{
			aOut += aPlay.Do("wait 5");
			Assert.True(Simulator.GetCurrentTileIndex() >= 40 || Simulator.itsSpeedRun == aSpeed);
		}
		aOut += aPlay.Do("wait 0.1");
		Assert.Equal(aSpeed + 5, Simulator.itsSpeedRun);
		Assert.DoesNotContain("Start combat mode with :", aOut);
		Assert.Equal(GameMode.InGame, aPlay.Mode);
		int aTile = Simulator.GetCurrentTileIndex();
		Assert.InRange(Regex.Matches(aOut, "save_arcade.txt / ").Count, aTile - 1, aTile);
		Assert.Contains("CgkIw4CO8-QPEAIQMA", PlayGameServices.unlockedAchievements);
		Assert.Contains(PlayGameServices.submittedScores, aScore => aScore.StartsWith("CgkIw4CO8-QPEAIQBQ "));
	}

	[Fact]
	public void ArcadeDeathOffersThePaidReviveThenTheDeathScreenAndTheSaveReloads()
	{
		Steps.ClearPurchases();
		GoogleIAB.RecordPurchaseForTest("mode_arcade");
		Play aPlay = new Play();
		Steps.TutorialsOff(aPlay);
		StartArcade(aPlay, "Mix");
		Steps.WaitFor(aPlay, GameMode.DeadArcadeReanimate, 60);
		Assert.True(Steps.Active("ButtonReanimateOK") && Steps.Active("ButtonReanimateBuy") && !Steps.Active("ButtonReanimateYes"));
		Assert.Equal("YOU NEED 5000 COINS TO CONTINUE.", Steps.Get<UILabel>("LabelInfo").text);
		aPlay.Do("wait 4.9");
		Assert.True(Steps.Active("LabelCountdown1"));
		Assert.Equal(GameMode.DeadArcadeReanimate, aPlay.Mode);
		aPlay.Do("wait 0.2");
		Assert.Equal(GameMode.DeadArcade, aPlay.Mode);
		aPlay.Do("click ButtonMenuPauseExit");

		StartArcade(aPlay, "Mix");
		KGFAccessor.GetObject<BFInventory>().SetCoins(5200);
		Steps.WaitFor(aPlay, GameMode.DeadArcadeReanimate, 60);
		int aTile = Simulator.GetCurrentTileIndex();
		aPlay.Do("click ButtonReanimateYes");
		Assert.Equal(GameMode.PreIngameCountdown, aPlay.Mode);
		Assert.Equal(200, KGFAccessor.GetObject<BFInventory>().GetCoins());
		Steps.WaitFor(aPlay, GameMode.InGame, 2);
		Assert.Equal(aTile, Simulator.GetCurrentTileIndex());
		aPlay.Do("wait 1", "key Escape", "click ButtonMenuPauseExit");
		int aCoins = KGFAccessor.GetObject<BFInventory>().GetCoins();

		aPlay = new Play(aPlay.itsDataPath);
		aPlay.Do("wait 1");
		StartArcade(aPlay, "Mix");
		Assert.Equal(aCoins, KGFAccessor.GetObject<BFInventory>().GetCoins());
	}
}
