using System.Collections.Generic;
using UnityEngine;
using Xunit;
using GameMode = BFGameController.GameMode;

// The run: track, lanes, turns, pursuer, traps, death, items and the HUD, played through the main scene.
public class RunTests
{
	const string LaneSound = "PLAY NEW:sfx_johnhunt_roll_leftright";

	static int CountActive(string thePrefix)
	{
		return Frame.GetAllObjects().FindAll(aGO => aGO.activeInHierarchy && aGO.name.StartsWith(thePrefix)).Count;
	}

	[Fact]
	public void RunnerStreamsTilesWhileTheMinimapAndDistanceAdvance()
	{
		Play aPlay = Story.NewRun();
		float aDistance = Story.Controller.GetDistance();
		Vector3 aRunner = Story.Runner.transform.position;
		float aMinimap = Story.Find("MinimapChar").transform.localPosition.x;
		string aOut = aPlay.Do("wait 4");
		Assert.Contains("Tile current changed :[LevelCoords X=0, Y=1]/Straight", aOut);
		Assert.Contains("Removed tile:", aOut);
		Assert.True(Story.Controller.GetDistance() >= aDistance + 60);
		Assert.True(Vector3.Distance(aRunner, Story.Runner.transform.position) > 50);
		Assert.True(Story.Find("MinimapChar").transform.localPosition.x > aMinimap);
	}

	// World 1's third tile: a block on the middle lane, in a zone that allows only the left and middle lanes.
	[Fact]
	public void LaneChangesStayWithinTheLanesTheZoneAllows()
	{
		Play aPlay = Story.ToWorld(1);
		Story.UntilTile(aPlay, 2, 0.1f);
		Assert.Equal(BFChangeAllowedSideways.AllowedSidewaysType.LeftMiddle, BFChangeAllowedSideways.itsAllowedSideWaysAll);
		Assert.DoesNotContain(LaneSound, aPlay.Do("key D"));
		Story.UntilTile(aPlay, 2, 0.6f);
		Assert.Equal(GameMode.Dying, aPlay.Mode);

		aPlay = Story.ToWorld(1);
		Story.UntilTile(aPlay, 2, 0.1f);
		Assert.Contains(LaneSound, aPlay.Do("swipe Left"));
		Assert.DoesNotContain(LaneSound, aPlay.Do("key A"));
		Story.UntilTile(aPlay, 3);
		Assert.Equal(GameMode.InGame, aPlay.Mode);
		Assert.Equal(BFChangeAllowedSideways.AllowedSidewaysType.All, BFChangeAllowedSideways.itsAllowedSideWaysAll);
	}

	[Fact]
	public void AtAJunctionTheChosenTurnIsTakenAndWalkingTakesTheAutomaticOne()
	{
		Play aPlay = Story.NewRun();
		aPlay.Do("wait 7", "key UpArrow", "wait 6", "key DownArrow", "wait 3");
		Assert.Equal(GameMode.Tutorial, aPlay.Mode);
		string aOut = aPlay.Do("key RightArrow");
		Assert.Equal(GameMode.Tutorial, aPlay.Mode);
		aOut += aPlay.Do("key LeftArrow") + Story.UntilTile(aPlay, 6);
		Assert.Contains("SetDecision:Left", aOut);
		Assert.Contains("Tile current changed :[LevelCoords X=-1, Y=5]/Straight", aOut);

		aPlay = Story.TutorialsOff();
		Story.NewRun(aPlay);
		Story.UntilTile(aPlay, 2, 0.35f);
		aPlay.Do("key UpArrow");
		Story.UntilTile(aPlay, 4, 0.35f);
		aPlay.Do("key DownArrow");
		Story.UntilTile(aPlay, 5, 0.3f);
		Assert.Equal(GameMode.InGame, aPlay.Mode);
		Story.Runner.SetStamina(0);
		aOut = Story.UntilTile(aPlay, 6);
		Assert.Contains("SetDecision:Left", aOut);
		Assert.Equal(GameMode.InGame, aPlay.Mode);
	}

	[Fact]
	public void JumpTrapKillsWhenNotAnsweredAndTheDeathScreenShowsTimeAndMeters()
	{
		Play aPlay = Story.NewRun(Story.TutorialsOff());
		string aOut = Story.Until(aPlay, () => aPlay.Mode != GameMode.InGame);
		Assert.Equal(GameMode.Dying, aPlay.Mode);
		Assert.Contains("Trap Enter:Body/TrapInstantDeathForwardFall/InstantDeathForwardFall", aOut);
		aPlay.Do("wait 2.5");
		Assert.Equal(GameMode.Dead, aPlay.Mode);
		string aScreen = aPlay.Do("screen");
		int aTime = (int)BFGameController.GetGameTime();
		Assert.Contains(string.Format("LabelTime: {0:00}:{1:00}", aTime / 60, aTime % 60), aScreen);
		Assert.Contains("LabelDistance: 180 meters", aScreen);
		// No save point used yet: continue starts the world again.
		aPlay.Do("click ButtonMenuContinue");
		Assert.Equal(GameMode.Cutscene, aPlay.Mode);
		Assert.Equal(0, Story.Simulator.GetCurrentTileIndex());
	}

	[Fact]
	public void SlideTrapIsSurvivedWhenAnsweredAndKillsWhenNot()
	{
		Play aPlay = Story.NewRun();
		aPlay.Do("wait 7", "key UpArrow", "wait 6");
		Assert.Equal("Swipe DOWN to slide.", Story.Find("LabelTutorialText").GetComponent<UILabel>().text);
		string aOut = aPlay.Do("key DownArrow") + Story.UntilTile(aPlay, 5);
		Assert.Contains("Trap Exit:Body/TrapSlide/Slide", aOut);
		Assert.DoesNotContain("Log: Die", aOut);
		Assert.Equal(GameMode.InGame, aPlay.Mode);

		aPlay = Story.NewRun(Story.TutorialsOff());
		Story.UntilTile(aPlay, 2, 0.35f);
		aPlay.Do("key UpArrow");
		aOut = Story.UntilTile(aPlay, 4, 0.6f);
		Assert.Contains("Trap Exit:Body/TrapSlide/Slide\nLog: Die", aOut);
		Assert.Equal(GameMode.Dying, aPlay.Mode);
	}

	[Fact]
	public void InstantDeathTrapsDoNotKillWithAutopilot()
	{
		Play aPlay = Story.ToWorld(1);
		Story.Inventory.AddItem("autopilot", 1);
		string aOut = Story.UntilTile(aPlay, 3);
		Assert.Contains("Trap Enter:Body/TrapInstantDeathBackward/InstantDeathBackward", aOut);
		Assert.Equal(GameMode.InGame, aPlay.Mode);
	}

	// Autopilot answers the jump, the slide and the turn itself; its HUD slot counts down meanwhile.
	[Fact]
	public void AutopilotPressesTheKeysItselfWhileItsHudSlotCountsDown()
	{
		Play aPlay = Story.NewRun(Story.TutorialsOff());
		Story.Inventory.AddItem("autopilot", 1);
		aPlay.Do("wait 0.1");
		UISprite aFill = Story.Find("Fill").GetComponent<UISprite>();
		float aPercent = aFill.fillAmount;
		string aOut = Story.UntilTile(aPlay, 6);
		Assert.Contains("SetDecision:Left", aOut);
		Assert.Equal(GameMode.InGame, aPlay.Mode);
		Assert.True(aFill.fillAmount < aPercent - 0.2f);
		Assert.Equal("autopilot", aFill.transform.parent.GetComponent<BFInventoryItemDisplay>().itsSpriteIcon.spriteName);
	}

	[Fact]
	public void PursuerStartsHalfASecondAfterTheStartAndKillsWhenItCatchesUp()
	{
		Play aPlay = new Play();
		aPlay.Do(Story.ToRun[0], Story.ToRun[1], Story.ToRun[2], Story.ToRun[3], Story.ToRun[4]);
		Story.Until(aPlay, () => aPlay.Mode == GameMode.InGame);
		aPlay.Do("wait 0.4");
		Assert.False(Story.Simulator.itsEnemyStarted);
		string aOut = aPlay.Do("wait 0.2");
		Assert.Contains("Enemy started :0.5", aOut);
		Assert.True(Story.Find("MinimapEnemy") != null);
		// The pursuer is put where the runner is.
		Story.Simulator.itsEnemyWorld = Story.Simulator.GetCurrentTileIndex() + Story.Simulator.GetCurrentPercent() + 0.01f;
		aPlay.Do("wait 0.5");
		Assert.Equal(GameMode.Dying, aPlay.Mode);
	}

	[Fact]
	public void SpaceTogglesTestModeThatMakesTheRunnerImmune()
	{
		Play aPlay = Story.NewRun(Story.TutorialsOff());
		aPlay.Do("key Space");
		Assert.True(Story.Simulator.itsTestMode);
		Story.UntilTile(aPlay, 4);
		Assert.Equal(GameMode.InGame, aPlay.Mode);
		aPlay.Do("key Space");
		Assert.False(Story.Simulator.itsTestMode);
		Story.UntilTile(aPlay, 4, 0.6f);
		Assert.Equal(GameMode.Dying, aPlay.Mode);
	}

	// World 2's second tile: a slow area over a force-walk zone; world 1's obstacle tile ends in a force-run zone.
	[Fact]
	public void SlowAreaHoldsWalkingAndForceZonesKillInTheOtherMode()
	{
		Play aPlay = Story.ToWorld(2);
		string aOut = Story.UntilTile(aPlay, 1, 0.45f);
		Assert.Contains("Trap Enter:Body/TrapForceWalk/ForceWalk", aOut);
		Assert.Equal(BFSimulator.MovementType.Walk, GetMovement());
		Assert.Equal(3, Story.Runner.GetStamina());
		aOut = Story.UntilTile(aPlay, 2);
		Assert.Equal(GameMode.InGame, aPlay.Mode);
		Assert.Equal(BFSimulator.MovementType.Run, GetMovement());

		aPlay = Story.ToWorld(2);
		Story.UntilTile(aPlay, 1, 0.45f);
		Story.Simulator.SetMaxWalkMode(false);
		aPlay.Do("wait 0.5");
		Assert.Equal(GameMode.Dying, aPlay.Mode);

		aPlay = Story.ToWorld(1);
		Story.UntilTile(aPlay, 2, 0.1f);
		aPlay.Do("swipe Left");
		Story.UntilTile(aPlay, 2, 0.6f);
		Story.Runner.SetStamina(0);
		aOut = Story.UntilTile(aPlay, 3);
		Assert.Contains("Trap Enter:Body/TrapForceRun/ForceRun", aOut);
		Assert.Equal(GameMode.Dying, aPlay.Mode);
	}

	static BFSimulator.MovementType GetMovement()
	{
		return (BFSimulator.MovementType)typeof(BFSimulator).GetField("itsMovementType", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).GetValue(Story.Simulator);
	}

	// Coins lie on the tiles (tile-distributed), potions across the world (world-distributed).
	[Fact]
	public void ItemsOfBothDistributionsArePlacedAndCollectedOnContact()
	{
		Play aPlay = Story.NewRun();
		Story.Inventory.AddItem("coin_doubler_big", 1);
		int aCoins = Story.Inventory.GetCoins();
		string aOut = aPlay.Do(Story.ToSave);
		Assert.Contains("Collected item:potion_stamina(Clone)", aOut);
		int aCollected = aOut.Split("Collected item:coin(Clone)").Length - 1;
		Assert.True(aCollected > 3);
		Assert.Equal(aCoins + 20 * aCollected, Story.Inventory.GetCoins());
	}

	[Fact]
	public void CoinMagnetPullsInCoinsFromOtherLanes()
	{
		Play aPlay = Story.NewRun();
		aPlay.Do(Story.ToSave);
		int aCoins = Story.Inventory.GetCoins();

		aPlay = Story.NewRun();
		Story.Inventory.AddItem("magnet_coins", 1);
		aPlay.Do(Story.ToSave);
		Assert.True(Story.Inventory.GetCoins() > aCoins, Story.Inventory.GetCoins() + " <= " + aCoins);
	}

	// The shop's restore asks the store again, so an unlock bought elsewhere comes back.
	[Fact]
	public void ShopRestoreBringsBackABoughtUnlock()
	{
		Steps.ClearPurchases();
		Play aPlay = Story.NewRun();
		GoogleIAB.RecordPurchaseForTest("mode_arcade_run");
		aPlay.Do("click ButtonIngameInventory");
		Assert.Equal(GameMode.Shop, aPlay.Mode);
		Assert.False(Story.Inventory.GetIsPurchased("mode_arcade_run"));
		aPlay.Do("click ButtonInventoryRestore", "wait 0.1");
		Steps.ClearPurchases();
		Assert.True(Story.Inventory.GetIsPurchased("mode_arcade_run"));
	}

	// In the endless run arcade mode (immune in test mode), fight items are not shown.
	[Fact]
	public void RunArcadePlacesABestItemEveryTenthTileAndHidesFightItems()
	{
		Steps.ClearPurchases();
		GoogleIAB.RecordPurchaseForTest("mode_arcade_run");
		Play aPlay = Story.TutorialsOff();
		aPlay.Do("click ButtonMenuPlay", "click ButtonMenuArcadeRun", "click ButtonPreGameContinue", "key Space");
		Steps.ClearPurchases();
		Assert.False(Story.Inventory.GetIsItemDisplayed("weapon_mace"));
		Assert.True(Story.Inventory.GetIsItemDisplayed("potion_health"));
		string aOut = Story.UntilTile(aPlay, 9);
		Assert.DoesNotContain("best_", aOut);
		Assert.Equal(0, CountActive("best_"));
		// From the 10th tile on, the next added tile with a best-item space gets one.
		Story.Until(aPlay, () => CountActive("best_") > 0 || Story.Simulator.GetCurrentTileIndex() > 25, 80);
		Assert.Equal(1, CountActive("best_"));
	}

	// A sound's pool item may last have played the other type (effects); a later music must still get the music volume.
	[Fact]
	public void MusicVolumeSetInTheSettingsAppliesToMusicStartedLater()
	{
		Play aPlay = new Play();
		aPlay.Do("wait 2", "click ButtonSettingsOpen");
		Story.Find("SliderMusic").GetComponent<UISlider>().sliderValue = 0.3f;
		aPlay.Do("click ButtonSettingsOK");
		Story.NewRun(aPlay);
		AudioSourcePoolItem aMusic = Frame.GetAllObjects().ConvertAll(aGO => aGO.GetComponent<AudioSourcePoolItem>()).Find(anItem => anItem != null && anItem.itsID == "music_world0");
		Assert.Equal(0.3f, aMusic.audio.volume, 3);
	}
}
