using System.IO;
using UnityEngine;
using Xunit;
using GameMode = BFGameController.GameMode;

// Steps of world 0 the story, run and fight tests share, timed for the fixed random seed. World 0: start, straight,
// jump, straight, slide, left turn, straight, save, near combat, far combat, items, end.
public static class Story
{
	// A new game from the main menu into world 0's run (InGame, first tile).
	public static readonly string[] ToRun = { "wait 2", "click ButtonMenuPlay", "click ButtonMenuPlayStory", "wait 9", "click ButtonMapOK", "wait 4" };
	// From there to the jump hint, answered; to the slide hint, answered; to the turn hint, answered; to the save question.
	public static readonly string[] ToSave = { "wait 7", "key UpArrow", "wait 6", "key DownArrow", "wait 3", "key LeftArrow", "wait 7" };
	// From the save question (saved) through both fights and the end of tutorials to the summary.
	public static readonly string[] ToSummary = { "click ButtonSaveYes", "wait 3",
		"key UpArrow", "wait 0.7", "key UpArrow", "wait 0.7", "key UpArrow", "wait 0.7", "key UpArrow", "wait 0.7", "key UpArrow", "wait 0.7", "key UpArrow", "wait 10",
		"key UpArrow", "wait 0.7", "key UpArrow", "wait 0.7", "key UpArrow", "wait 0.7", "key UpArrow", "wait 9",
		"click ButtonTutorialContinue", "wait 8" };

	public static Play NewRun(Play thePlay = null)
	{
		Play aPlay = thePlay ?? new Play();
		aPlay.Do(ToRun);
		Assert.Equal(GameMode.InGame, aPlay.Mode);
		return aPlay;
	}

	public static Play ToSaveQuestion(Play thePlay = null)
	{
		Play aPlay = NewRun(thePlay);
		aPlay.Do(ToSave);
		Assert.Equal(GameMode.SaveQuestion, aPlay.Mode);
		return aPlay;
	}

	// Turns the tutorials off in the settings, from the main menu.
	public static Play TutorialsOff(Play thePlay = null)
	{
		Play aPlay = thePlay ?? new Play();
		aPlay.Do("wait 2", "click ButtonSettingsOpen", "click ButtonSettingsTutorials", "click ButtonSettingsOK");
		Assert.False(BFGameController.GetOptionBool(BFGameController.BFOption.Tutorials, true));
		return aPlay;
	}

	// Runs the game in steps of 0.1 s until theCondition holds (at most theSeconds); returns what was printed.
	public static string Until(Play thePlay, System.Func<bool> theCondition, float theSeconds = 30)
	{
		System.Text.StringBuilder anOut = new System.Text.StringBuilder();
		for (int i = 0; i < theSeconds * 10 && !theCondition(); i++)
			anOut.Append(thePlay.Do("wait 0.1"));
		Assert.True(theCondition(), "not reached, " + thePlay.Mode + " on tile " + Simulator.GetCurrentTileIndex() + " at " + Simulator.GetCurrentPercent() + ": " + anOut);
		return anOut.ToString();
	}

	// Until the runner is on tile theIndex at least thePercent along it, or dies.
	public static string UntilTile(Play thePlay, int theIndex, float thePercent = 0)
	{
		return Until(thePlay, () => thePlay.Mode == GameMode.Dying || Simulator.GetCurrentTileIndex() > theIndex || Simulator.GetCurrentTileIndex() == theIndex && Simulator.GetCurrentPercent() >= thePercent);
	}

	// Skips to world theWorld with the debug button and starts its run.
	public static Play ToWorld(int theWorld, Play thePlay = null)
	{
		Play aPlay = NewRun(thePlay);
		for (int i = 0; i < theWorld; i++)
			aPlay.Do("click ButtonDebugNext", "click ButtonMapOK", "wait 4");
		Assert.Equal(theWorld, BFGameController.GetCurrentWorldID());
		Assert.Equal(GameMode.InGame, aPlay.Mode);
		return aPlay;
	}

	public static GameObject Find(string theName)
	{
		return Frame.GetAllObjects().Find(aGO => aGO.name == theName && aGO.activeInHierarchy);
	}

	public static BFSimulator Simulator { get { return KGFAccessor.GetObject<BFSimulator>(); } }
	public static BFCharacter Runner { get { return KGFAccessor.GetObject<BFCharacter>(); } }
	public static BFInventory Inventory { get { return KGFAccessor.GetObject<BFInventory>(); } }
	public static BFGameController Controller { get { return KGFAccessor.GetObject<BFGameController>(); } }
}

public class StoryTests
{
	[Fact]
	public void NewGamePlaysIntroThenMapThenStartCutsceneIntoTheRun()
	{
		Play aPlay = new Play();
		aPlay.Do("wait 2", "click ButtonMenuPlay", "click ButtonMenuPlayStory");
		Assert.Equal(GameMode.Intro, aPlay.Mode);
		Assert.Contains("LabelCutscene: THE CITY SLEEPS.", aPlay.Do("screen"));
		string aOut = aPlay.Do("wait 9");
		Assert.Equal(GameMode.Map, aPlay.Mode);
		Assert.Contains("Current world pos:0_0_0", aOut);
		Assert.Contains("LabelMapTitle: World0", aPlay.Do("screen"));
		aOut = aPlay.Do("click ButtonMapOK", "wait 1");
		Assert.Equal(GameMode.Cutscene, aPlay.Mode);
		Assert.Contains("Tile current changed :[LevelCoords X=0, Y=0]/Start", aOut);
		Assert.Contains("PLAY NEW:music_world0", aOut);
		aPlay.Do("wait 3");
		Assert.Equal(GameMode.InGame, aPlay.Mode);
		aPlay.Do("wait 3");
		Assert.Equal(1, Story.Simulator.GetCurrentTileIndex());
	}

	[Fact]
	public void NewGameWithASaveAsksFirstAndYesDeletesTheSave()
	{
		Play aPlay = Story.ToSaveQuestion();
		aPlay.Do("click ButtonSaveYes", "wait 1");
		aPlay = new Play(aPlay.itsDataPath);
		aPlay.Do("wait 2", "click ButtonMenuPlay", "click ButtonMenuPlayStory");
		Assert.Equal(GameMode.MenuPlayStory, aPlay.Mode);
		aPlay.Do("click ButtonMenuNewGame");
		Assert.Equal(GameMode.NewGameQuestion, aPlay.Mode);
		aPlay.Do("click ButtonNewGameQuestionNo");
		Assert.Equal(GameMode.Main, aPlay.Mode);
		Assert.True(File.Exists(Path.Combine(aPlay.itsDataPath, "save_story.txt")));
		aPlay.Do("click ButtonMenuPlay", "click ButtonMenuPlayStory", "click ButtonMenuNewGame", "click ButtonNewGameQuestionYes");
		Assert.Equal(GameMode.Intro, aPlay.Mode);
		Assert.False(KGFAccessor.GetObject<BFSerializer>().GetHasSaveGame());
		Assert.Equal(0, Story.Inventory.GetCoins());
	}

	[Fact]
	public void TutorialHintPausesTheRunUntilItsKeyAndShowsAtMostItsDisplayCount()
	{
		Play aPlay = Story.NewRun();
		for (int i = 0; i < 3; i++)
		{
			Story.Until(aPlay, () => aPlay.Mode == GameMode.Tutorial);
			Assert.Equal("Swipe UP to jump.", Story.Find("LabelTutorialText").GetComponent<UILabel>().text);
			float aPercent = Story.Simulator.GetCurrentPercent();
			aPlay.Do("wait 1", "key DownArrow");
			Assert.Equal(GameMode.Tutorial, aPlay.Mode);
			Assert.Equal(aPercent, Story.Simulator.GetCurrentPercent());
			string aOut = aPlay.Do("key UpArrow", "wait 2");
			Assert.Contains("Trap Exit Died=False", aOut);
			// Back to the menu and into a new game, which keeps the hint counts of this session.
			aPlay.Do("click ButtonMenuOpen", "click ButtonMenuPauseExit", "click ButtonMenuPlay", "click ButtonMenuPlayStory", "wait 9", "click ButtonMapOK");
		}
		string aFourth = Story.UntilTile(aPlay, 2, 0.4f);
		Assert.Contains("Trap Enter:Body/TrapJump/Jump", aFourth);
		Assert.DoesNotContain("mode: Tutorial", aFourth);
	}

	[Fact]
	public void SavePointYesSpendsItsPriceRefillsAndSavesAndTheNextCostsMore()
	{
		Play aPlay = Story.ToSaveQuestion();
		Assert.Contains("LabelPrice: 50", aPlay.Do("screen"));
		int aCoins = Story.Inventory.GetCoins();
		Assert.True(Story.Runner.GetStamina() < Story.Runner.GetStaminaMax());
		string aOut = aPlay.Do("click ButtonSaveYes");
		Assert.Equal(GameMode.InGame, aPlay.Mode);
		Assert.Equal(aCoins - 50, Story.Inventory.GetCoins());
		Assert.Equal(Story.Runner.GetStaminaMax(), Story.Runner.GetStamina());
		Assert.Contains("PLAY NEW:savepoint", aOut);
		Assert.Contains(aCoins - 50 + ",", File.ReadAllText(Path.Combine(aPlay.itsDataPath, "save_story_inventory.txt")));
		Assert.Equal(75, BFSavePoint.itsSavePointCurrent.GetPrice());
	}

	[Fact]
	public void SavePointNoGoesOnWithoutSaving()
	{
		Play aPlay = Story.ToSaveQuestion();
		int aCoins = Story.Inventory.GetCoins();
		aPlay.Do("click ButtonSaveNo", "wait 1");
		Assert.Equal(GameMode.InGame, aPlay.Mode);
		Assert.Equal(aCoins, Story.Inventory.GetCoins());
		Assert.False(KGFAccessor.GetObject<BFSerializer>().GetHasSaveGame());
	}

	// Without enough coins only the shop button (coin packs only) and no are offered; the shop returns to the question.
	[Fact]
	public void SavePointWithoutEnoughCoinsCannotSaveAndItsShopOffersCoinPacks()
	{
		Play aPlay = Story.NewRun();
		aPlay.Do(Story.ToSave[0], Story.ToSave[1], Story.ToSave[2], Story.ToSave[3], Story.ToSave[4], Story.ToSave[5]);
		Story.UntilTile(aPlay, 6);
		Story.Inventory.SpendCoins(Story.Inventory.GetCoins());
		Story.Until(aPlay, () => aPlay.Mode == GameMode.SaveQuestion);
		Assert.True(Story.Inventory.GetCoins() < 50, "coins " + Story.Inventory.GetCoins());
		Assert.Contains("no active object ButtonSaveYes", aPlay.Do("click ButtonSaveYes"));
		aPlay.Do("click ButtonSaveInventory");
		Assert.Equal(GameMode.Shop, aPlay.Mode);
		Assert.Null(Story.Find("ButtonInventoryCategoryWeapons"));
		Assert.NotNull(Story.Find("ButtonInventoryBuy_coins_small"));
		Assert.Null(Story.Find("ButtonInventoryBuy_weapon_mace"));
		aPlay.Do("click ButtonInventoryBack");
		Assert.Equal(GameMode.SaveQuestion, aPlay.Mode);
		Assert.False(KGFAccessor.GetObject<BFSerializer>().GetHasSaveGame());
	}

	[Fact]
	public void LevelEndShowsTheSummaryReportsTheLevelAndTheMapAnimatesToTheNextWorld()
	{
		Play aPlay = Story.ToSaveQuestion();
		string aOut = aPlay.Do(Story.ToSummary);
		// The end of tutorials showed at tile 10 (its continue button was there to click).
		Assert.DoesNotContain("no active object", aOut);
		Assert.True(KGFAccessor.GetObject<BFGUI>().itsTutorial.GetIsEndOfTutorialsReached());
		Assert.Contains("mode: CutsceneLevelEnd", aOut);
		Assert.Equal(GameMode.Summary, aPlay.Mode);
		Assert.Contains("UnlockAchievement 2:story_lv1_shorttime", aOut);
		Assert.Contains("UnlockAchievement 2:story_lv1_25SP", aOut);
		Assert.DoesNotContain("UnlockAchievement 2:story_lv1_0SP", aOut);
		Assert.Contains("score CgkIw4CO8-QPEAIQNg", File.ReadAllText(Path.Combine(aPlay.itsDataPath, "playgames.txt")));
		aOut = aPlay.Do("click ButtonSummaryOK", "wait 0.1");
		Assert.Equal(GameMode.Map, aPlay.Mode);
		Assert.Equal(1, BFGameController.GetCurrentWorldID());
		Assert.Contains("Current world pos:1_0_0", aOut);
		Assert.Matches(@"Anim:([0-9.]+)/(?!\1\n)[0-9.]+", aOut);
	}

	[Fact]
	public void FourthWorldEndsWithTheOutroThenTheMainMenuAndReportsTheGameScore()
	{
		Play aPlay = Story.ToWorld(3);
		Story.Until(aPlay, () => aPlay.Mode == GameMode.Tutorial);
		string aOut = aPlay.Do("key UpArrow") + Story.Until(aPlay, () => aPlay.Mode == GameMode.Summary);
		Assert.Contains("UnlockAchievement 2:story_lv4_0SP", aOut);
		aPlay.Do("click ButtonSummaryOK");
		Assert.Equal(GameMode.Outro, aPlay.Mode);
		Assert.Contains("LabelCutscene: THE HUNT IS OVER.", aPlay.Do("screen"));
		Story.Until(aPlay, () => aPlay.Mode == GameMode.Main);
		Assert.Contains("score CgkIw4CO8-QPEAIQOg", File.ReadAllText(Path.Combine(aPlay.itsDataPath, "playgames.txt")));
	}

	[Fact]
	public void ContinueAfterARestartResumesTheSavePointWithItsCoinsInventoryAndMaximums()
	{
		Play aPlay = Story.ToSaveQuestion();
		Story.Runner.SetHealthMax(5);
		aPlay.Do("click ButtonSaveYes");
		int aCoins = Story.Inventory.GetCoins();
		int aTile = Story.Simulator.GetCurrentTileIndex();
		string anInventory = Story.Inventory.Serialize();

		aPlay = new Play(aPlay.itsDataPath);
		aPlay.Do("wait 2", "click ButtonMenuPlay", "click ButtonMenuPlayStory", "click ButtonMenuContinue");
		Assert.Equal(GameMode.PreGame, aPlay.Mode);
		Assert.Equal(0, BFGameController.GetCurrentWorldID());
		Assert.Equal(aTile, Story.Simulator.GetCurrentTileIndex());
		Assert.Equal(aCoins, Story.Inventory.GetCoins());
		Assert.Equal(anInventory, Story.Inventory.Serialize());
		Assert.Equal(5, Story.Runner.GetHealthMax());
		aPlay.Do("click ButtonPreGameContinue");
		Story.Until(aPlay, () => BFGameController.GetCombatMode());
	}

	[Fact]
	public void ContinueAfterARestartStartsTheNextWorldWithItsCombatWinsAndTutorials()
	{
		Play aPlay = Story.ToSaveQuestion();
		aPlay.Do(Story.ToSummary);
		aPlay.Do("click ButtonSummaryOK");
		string aTutorials = KGFAccessor.GetObject<BFGUI>().Serialize();

		aPlay = new Play(aPlay.itsDataPath);
		aPlay.Do("wait 2", "click ButtonMenuPlay", "click ButtonMenuPlayStory", "click ButtonMenuContinue");
		Assert.Equal(GameMode.Cutscene, aPlay.Mode);
		Assert.Equal(1, BFGameController.GetCurrentWorldID());
		Assert.Equal("1;1", KGFAccessor.GetObject<BFSimulatorEnemies>().Serialize());
		Assert.Equal(aTutorials, KGFAccessor.GetObject<BFGUI>().Serialize());
		Assert.True(KGFAccessor.GetObject<BFGUI>().itsTutorial.GetIsEndOfTutorialsReached());
		Assert.Equal(70, Story.Inventory.GetCoins());
	}
}
