/*
 * Plays story mode along the shared Steps routes and checks each stage. The stages are the intro,
 * the map and the start cutscene, the new-game question over a save, tutorial hints that freeze
 * the run, save points and their rising price, the summary with its achievements and scores, the
 * outro and continuing after a restart. Tests that restart build a new Play on the earlier
 * itsDataPath, so the second session reads the files the first one wrote. Waits are in game
 * seconds and depend on the timing the step lists were made for.
 */
using System.IO;
using UnityEngine;
using Xunit;
using GameMode = BFGameController.GameMode;

public class StoryTests
{
	[Fact]
	public void NewGamePlaysIntroThenMapThenStartCutsceneIntoTheRun()
	{
		Play aPlay = new Play();
		aPlay.Do("wait 2", "click ButtonMenuPlay", "click ButtonMenuPlayStory");
		Assert.Equal(GameMode.Intro, aPlay.Mode);
		Assert.Contains("LabelCutscene: THE CITY SLEEPS.", aPlay.Do("screen"));
		// Nine seconds cover the whole intro, and the map opens at world 0's position.
		string aOut = aPlay.Do("wait 9");
		Assert.Equal(GameMode.Map, aPlay.Mode);
		Assert.Contains("Current world pos:0_0_0", aOut);
		Assert.Contains("LabelMapTitle: World0", aPlay.Do("screen"));
		// OK starts the start cutscene on tile 0 with world 0's music. The run begins 3 s later,
		// and after 3 s more the runner is on tile 1.
		aOut = aPlay.Do("click ButtonMapOK", "wait 1");
		Assert.Equal(GameMode.Cutscene, aPlay.Mode);
		Assert.Contains("Tile current changed :[LevelCoords X=0, Y=0]/Start", aOut);
		Assert.Contains("PLAY NEW:music_world0", aOut);
		aPlay.Do("wait 3");
		Assert.Equal(GameMode.InGame, aPlay.Mode);
		aPlay.Do("wait 3");
		Assert.Equal(1, Steps.Simulator.GetCurrentTileIndex());
	}

	[Fact]
	public void NewGameWithASaveAsksFirstAndYesDeletesTheSave()
	{
		Play aPlay = Steps.ToSaveQuestion();
		aPlay.Do("click ButtonSaveYes", "wait 1");
		// A new Play on the same data path behaves like a restart that finds the first session's
		// save.
		aPlay = new Play(aPlay.itsDataPath);
		aPlay.Do("wait 2", "click ButtonMenuPlay", "click ButtonMenuPlayStory");
		// With a save, Story opens a submenu instead of going straight to the intro.
		Assert.Equal(GameMode.MenuPlayStory, aPlay.Mode);
		aPlay.Do("click ButtonMenuNewGame");
		Assert.Equal(GameMode.NewGameQuestion, aPlay.Mode);
		aPlay.Do("click ButtonNewGameQuestionNo");
		Assert.Equal(GameMode.Main, aPlay.Mode);
		// Answering No leaves the save file in place.
		Assert.True(File.Exists(Path.Combine(aPlay.itsDataPath, "save_story.txt")));
		aPlay.Do("click ButtonMenuPlay", "click ButtonMenuPlayStory", "click ButtonMenuNewGame", "click ButtonNewGameQuestionYes");
		Assert.Equal(GameMode.Intro, aPlay.Mode);
		// Answering Yes removes the save and starts from zero coins.
		Assert.False(KGFAccessor.GetObject<BFSerializer>().GetHasSaveGame());
		Assert.Equal(0, Steps.Inventory.GetCoins());
	}

	[Fact]
	public void TutorialHintPausesTheRunUntilItsKeyAndShowsAtMostItsDisplayCount()
	{
		Play aPlay = Steps.NewRun();
		// The jump hint shows in three new games in a row within one session.
		for (int i = 0; i < 3; i++)
		{
			Steps.Until(aPlay, GameMode.Tutorial);
			Assert.Equal("Swipe UP to jump.", Steps.Get<UILabel>("LabelTutorialText").text);
			float aPercent = Steps.Simulator.GetCurrentPercent();
			aPlay.Do("wait 1", "key DownArrow");
			Assert.Equal(GameMode.Tutorial, aPlay.Mode);
			// While the hint is up, the run stands still: after a second and a wrong key, the
			// percent along the tile is unchanged.
			Assert.Equal(aPercent, Steps.Simulator.GetCurrentPercent());
			string aOut = aPlay.Do("key UpArrow", "wait 2");
			Assert.Contains("Trap Exit Died=False", aOut);
			// Back to the menu and into a new game, which keeps the hint counts of this session.
			aPlay.Do("click ButtonMenuOpen", "click ButtonMenuPauseExit", "click ButtonMenuPlay", "click ButtonMenuPlayStory", "wait 9", "click ButtonMapOK");
		}
		// In the fourth game the runner enters the jump trap at 0.4 of tile 2 without any Tutorial
		// mode showing.
		string aFourth = Steps.UntilTile(aPlay, 2, 0.4f);
		Assert.Contains("Trap Enter:Body/TrapJump/Jump", aFourth);
		Assert.DoesNotContain("mode: Tutorial", aFourth);
	}

	[Fact]
	public void SavePointYesSpendsItsPriceRefillsAndSavesAndTheNextCostsMore()
	{
		Play aPlay = Steps.ToSaveQuestion();
		// The first save point costs 50 coins.
		Assert.Contains("LabelPrice: 50", aPlay.Do("screen"));
		int aCoins = Steps.Inventory.GetCoins();
		// Stamina must be below its maximum here, or the refill could not be seen.
		Assert.True(Steps.Runner.GetStamina() < Steps.Runner.GetStaminaMax());
		string aOut = aPlay.Do("click ButtonSaveYes");
		Assert.Equal(GameMode.InGame, aPlay.Mode);
		Assert.Equal(aCoins - 50, Steps.Inventory.GetCoins());
		Assert.Equal(Steps.Runner.GetStaminaMax(), Steps.Runner.GetStamina());
		Assert.Contains("PLAY NEW:savepoint", aOut);
		// The inventory save holds the new coin count followed by a comma.
		Assert.Contains(aCoins - 50 + ",", File.ReadAllText(Path.Combine(aPlay.itsDataPath, "save_story_inventory.txt")));
		// After a save, the price rises from 50 to 75.
		Assert.Equal(75, BFSavePoint.itsSavePointCurrent.GetPrice());
	}

	[Fact]
	public void SavePointNoGoesOnWithoutSaving()
	{
		Play aPlay = Steps.ToSaveQuestion();
		int aCoins = Steps.Inventory.GetCoins();
		aPlay.Do("click ButtonSaveNo", "wait 1");
		Assert.Equal(GameMode.InGame, aPlay.Mode);
		Assert.Equal(aCoins, Steps.Inventory.GetCoins());
		Assert.False(KGFAccessor.GetObject<BFSerializer>().GetHasSaveGame());
	}

	// Without enough coins only the shop button (coin packs only) and no are offered; the shop returns to the question.
	[Fact]
	public void SavePointWithoutEnoughCoinsCannotSaveAndItsShopOffersCoinPacks()
	{
		Play aPlay = Steps.NewRun();
		// The first six ToSave steps answer all three hints but leave out the final wait, so the
		// coins can be spent before the save point.
		aPlay.Do(Steps.ToSave[0], Steps.ToSave[1], Steps.ToSave[2], Steps.ToSave[3], Steps.ToSave[4], Steps.ToSave[5]);
		Steps.UntilTile(aPlay, 6);
		Steps.Inventory.SpendCoins(Steps.Inventory.GetCoins());
		Steps.Until(aPlay, GameMode.SaveQuestion);
		// The check only needs the coins to be below the 50-coin price, not at zero.
		Assert.True(Steps.Inventory.GetCoins() < 50, "coins " + Steps.Inventory.GetCoins());
		// Yes is hidden, so Play reports that it cannot find the click target.
		Assert.Contains("no active object ButtonSaveYes", aPlay.Do("click ButtonSaveYes"));
		aPlay.Do("click ButtonSaveInventory");
		Assert.Equal(GameMode.Shop, aPlay.Mode);
		// The shop opened from the question shows no categories and only coin packs.
		Assert.Null(Steps.Find("ButtonInventoryCategoryWeapons"));
		Assert.NotNull(Steps.Find("ButtonInventoryBuy_coins_small"));
		Assert.Null(Steps.Find("ButtonInventoryBuy_weapon_mace"));
		aPlay.Do("click ButtonInventoryBack");
		Assert.Equal(GameMode.SaveQuestion, aPlay.Mode);
		Assert.False(KGFAccessor.GetObject<BFSerializer>().GetHasSaveGame());
	}

	[Fact]
	public void LevelEndShowsTheSummaryReportsTheLevelAndTheMapAnimatesToTheNextWorld()
	{
		Play aPlay = Steps.ToSaveQuestion();
		// Looked up whether active or not, since the effect is hidden until a hit lands.
		BFSpriteAnimator anEffect = Frame.GetAllObjects().Find(aGO => aGO.name == "HitEffect").GetComponent<BFSpriteAnimator>();
		CombatHintAnimation anEvade = KGFAccessor.GetObject<BFGUI>().itsAnimationDown;
		bool aShown = false, aBlinked = false;
		string aOut = "";
		foreach (string aLine in Steps.ToSummary)
		{
			string[] aParts = aLine.Split(' ');
			// Each wait is split into 0.1 s steps so that brief states can be sampled, for example
			// wait 3 becomes 30 steps. The invariant culture makes the number parse the same in
			// any locale.
			int aSteps = aParts[0] == "wait" ? (int)(float.Parse(aParts[1], System.Globalization.CultureInfo.InvariantCulture) * 10) : 1;
			for (int i = 0; i < aSteps; i++)
			{
				aOut += aPlay.Do(aParts[0] == "wait" ? "wait 0.1" : aLine);
				// The flags are ORed, so one sighting anywhere along the route is enough.
				aShown |= anEffect.itsPlane.GetComponent<MeshRenderer>().enabled;
				// A blink means visible with alpha strictly between 0.1 and 0.9.
				aBlinked |= anEvade.itsSprite.enabled && anEvade.itsSprite.alpha < 0.9f && anEvade.itsSprite.alpha > 0.1f;
			}
		}
		// A landed hit showed the weapon's effect, the evade hint blinked, and the music followed the fights.
		Assert.True(aShown && aBlinked);
		// By the summary, the hit effect is hidden again.
		Assert.False(anEffect.itsPlane.GetComponent<MeshRenderer>().enabled);
		Assert.Contains("PLAY NEW:music_combat", aOut);
		Assert.Contains("RESUMED:music_world0", aOut);
		Assert.Contains("PLAY NEW:music_victory", aOut);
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
		// The negative lookahead rejects an Anim line whose second number repeats the first, so
		// the map must really animate between two positions.
		Assert.Matches(@"Anim:([0-9.]+)/(?!\1\n)[0-9.]+", aOut);
	}

	[Fact]
	public void FourthWorldEndsWithTheOutroThenTheMainMenuAndReportsTheGameScore()
	{
		// World 3 is the fourth world and is reached with the debug button.
		Play aPlay = Steps.ToWorld(3);
		Steps.Until(aPlay, GameMode.Tutorial);
		// Up answers the first hint, then the run plays out to the summary.
		string aOut = aPlay.Do("key UpArrow") + Steps.Until(aPlay, GameMode.Summary);
		Assert.Contains("UnlockAchievement 2:story_lv4_0SP", aOut);
		aPlay.Do("click ButtonSummaryOK");
		Assert.Equal(GameMode.Outro, aPlay.Mode);
		Assert.Contains("LabelCutscene: THE HUNT IS OVER.", aPlay.Do("screen"));
		// 2.8 s later the outro shows its closing line, and it then returns to Main on its own.
		Assert.Contains("LabelCutscene: THE END.", aPlay.Do("wait 2.8", "screen"));
		Steps.Until(aPlay, GameMode.Main);
		Assert.Contains("score CgkIw4CO8-QPEAIQOg", File.ReadAllText(Path.Combine(aPlay.itsDataPath, "playgames.txt")));
	}

	[Fact]
	public void ContinueAfterARestartResumesTheSavePointWithItsCoinsInventoryAndMaximums()
	{
		Play aPlay = Steps.ToSaveQuestion();
		// A raised health maximum set before saving must survive the restart.
		Steps.Runner.SetHealthMax(5);
		aPlay.Do("click ButtonSaveYes");
		int aCoins = Steps.Inventory.GetCoins();
		int aTile = Steps.Simulator.GetCurrentTileIndex();
		string anInventory = Steps.Inventory.Serialize();

		aPlay = new Play(aPlay.itsDataPath);
		aPlay.Do("wait 2", "click ButtonMenuPlay", "click ButtonMenuPlayStory", "click ButtonMenuContinue");
		// Continue from a save point opens PreGame on the saved world and tile, with coins,
		// inventory and maximums restored.
		Assert.Equal(GameMode.PreGame, aPlay.Mode);
		Assert.Equal(0, BFGameController.GetCurrentWorldID());
		Assert.Equal(aTile, Steps.Simulator.GetCurrentTileIndex());
		Assert.Equal(aCoins, Steps.Inventory.GetCoins());
		Assert.Equal(anInventory, Steps.Inventory.Serialize());
		Assert.Equal(5, Steps.Runner.GetHealthMax());
		aPlay.Do("click ButtonPreGameContinue");
		// After PreGame, the run reaches the saved fight again.
		Steps.Until(aPlay, () => BFGameController.GetCombatMode());
	}

	[Fact]
	public void ContinueAfterARestartStartsTheNextWorldWithItsCombatWinsAndTutorials()
	{
		Play aPlay = Steps.ToSaveQuestion();
		// Accepting the summary moves the game to world 1, and the restart below continues from
		// there.
		aPlay.Do(Steps.ToSummary);
		aPlay.Do("click ButtonSummaryOK");
		string aTutorials = KGFAccessor.GetObject<BFGUI>().Serialize();

		aPlay = new Play(aPlay.itsDataPath);
		aPlay.Do("wait 2", "click ButtonMenuPlay", "click ButtonMenuPlayStory", "click ButtonMenuContinue");
		// Continue now starts world 1's cutscene. Combat wins, tutorial state and the 70 coins all
		// come from the end of world 0.
		Assert.Equal(GameMode.Cutscene, aPlay.Mode);
		Assert.Equal(1, BFGameController.GetCurrentWorldID());
		Assert.Equal("1;1", KGFAccessor.GetObject<BFSimulatorEnemies>().Serialize());
		Assert.Equal(aTutorials, KGFAccessor.GetObject<BFGUI>().Serialize());
		Assert.True(KGFAccessor.GetObject<BFGUI>().itsTutorial.GetIsEndOfTutorialsReached());
		Assert.Equal(70, Steps.Inventory.GetCoins());
	}
}
