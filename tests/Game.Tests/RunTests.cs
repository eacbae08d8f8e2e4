/*
 * Plays runs through the main scene and checks the log lines, modes and simulator state that
 * result. It covers tiles, lanes, turns, the pursuer, traps, death, items and the HUD. Runs start
 * from Steps.NewRun, Steps.ToWorld or Steps.Arcade and move forward with UntilTile, which takes a
 * tile index and an optional point within that tile. Two helpers support the checks: CountActive
 * counts spawned objects by name prefix, and GetMovement reads the simulator's private movement
 * type through reflection.
 */
using UnityEngine;
using Xunit;
using GameMode = BFGameController.GameMode;

// The run: track, lanes, turns, pursuer, traps, death, items and the HUD, played through the main scene.
public class RunTests
{
	/// <summary>
	/// The lane-change sound's line in the output, used to tell whether a lane change went through.
	/// </summary>
	static string LaneSound { get { return "PLAY NEW:" + Steps.Simulator.itsSoundLeftRight; } }

	static int CountActive(string thePrefix)
	{
		return Frame.GetAllObjects().FindAll(aGO => aGO.activeInHierarchy && aGO.name.StartsWith(thePrefix)).Count;
	}

	[Fact]
	public void RunnerStreamsTilesWhileTheMinimapAndDistanceAdvance()
	{
		Play aPlay = Steps.NewRun();
		float aDistance = Steps.Controller.GetDistance();
		Vector3 aRunner = Steps.Runner.transform.position;
		float aMinimap = Steps.Find("MinimapChar").transform.localPosition.x;
		string aOut = aPlay.Do("wait 4");
		Assert.Contains("Tile current changed :[LevelCoords X=0, Y=1]/Straight", aOut);
		Assert.Contains("Removed tile:", aOut);
		// Four seconds must cover at least 60 of distance and more than 50 world units, and must
		// add one tile and remove another.
		Assert.True(Steps.Controller.GetDistance() >= aDistance + 60);
		Assert.True(Vector3.Distance(aRunner, Steps.Runner.transform.position) > 50);
		Assert.True(Steps.Find("MinimapChar").transform.localPosition.x > aMinimap);
	}

	// World 1's third tile: a block on the middle lane, in a zone that allows only the left and middle lanes.
	[Fact]
	public void LaneChangesStayWithinTheLanesTheZoneAllows()
	{
		Play aPlay = Steps.ToWorld(1);
		Steps.UntilTile(aPlay, 2, 0.1f);
		Assert.Equal(BFChangeAllowedSideways.AllowedSidewaysType.LeftMiddle, BFChangeAllowedSideways.itsAllowedSideWaysAll);
		// Early in the third tile the right key is refused, since no lane sound plays.
		Assert.DoesNotContain(LaneSound, aPlay.Do("key D"));
		Steps.UntilTile(aPlay, 2, 0.6f);
		// The runner stays in the middle lane and hits the block by 0.6 of the tile.
		Assert.Equal(GameMode.Dying, aPlay.Mode);

		aPlay = Steps.ToWorld(1);
		Steps.UntilTile(aPlay, 2, 0.1f);
		Assert.Contains(LaneSound, aPlay.Do("swipe Left"));
		// The left lane is the zone's edge, so a further left key is refused.
		Assert.DoesNotContain(LaneSound, aPlay.Do("key A"));
		Steps.UntilTile(aPlay, 3);
		Assert.Equal(GameMode.InGame, aPlay.Mode);
		// On the next tile the zone's restriction is lifted back to All.
		Assert.Equal(BFChangeAllowedSideways.AllowedSidewaysType.All, BFChangeAllowedSideways.itsAllowedSideWaysAll);
	}

	[Fact]
	public void AtAJunctionTheChosenTurnIsTakenAndWalkingTakesTheAutomaticOne()
	{
		Play aPlay = Steps.NewRun();
		// Answers the jump and slide hints; the junction hint that follows keeps the mode at
		// Tutorial.
		aPlay.Do("wait 7", "key UpArrow", "wait 6", "key DownArrow", "wait 3");
		Assert.Equal(GameMode.Tutorial, aPlay.Mode);
		string aOut = aPlay.Do("key RightArrow");
		// Right is not accepted here: the mode stays Tutorial.
		Assert.Equal(GameMode.Tutorial, aPlay.Mode);
		aOut += aPlay.Do("key LeftArrow") + Steps.UntilTile(aPlay, 6);
		Assert.Contains("SetDecision:Left", aOut);
		// Left answers the hint, and the runner takes the left branch onto tile X=-1, Y=5.
		Assert.Contains("Tile current changed :[LevelCoords X=-1, Y=5]/Straight", aOut);

		aPlay = Steps.TutorialsOff();
		Steps.NewRun(aPlay);
		Steps.UntilTile(aPlay, 2, 0.35f);
		aPlay.Do("key UpArrow");
		Steps.UntilTile(aPlay, 4, 0.35f);
		aPlay.Do("key DownArrow");
		// Jump and slide are answered by hand at their trap positions, so the runner reaches the
		// junction tile alive.
		Steps.UntilTile(aPlay, 5, 0.3f);
		Assert.Equal(GameMode.InGame, aPlay.Mode);
		Steps.Runner.SetStamina(0);
		aOut = Steps.UntilTile(aPlay, 6);
		// With stamina 0 and no key pressed, the junction still picks Left by itself.
		Assert.Contains("SetDecision:Left", aOut);
		Assert.Equal(GameMode.InGame, aPlay.Mode);
	}

	[Fact]
	public void JumpTrapKillsWhenNotAnsweredAndTheDeathScreenShowsTimeAndMeters()
	{
		Play aPlay = Steps.NewRun(Steps.TutorialsOff());
		// No input at all, so the first trap ends the run.
		string aOut = Steps.Until(aPlay, () => aPlay.Mode != GameMode.InGame);
		Assert.Equal(GameMode.Dying, aPlay.Mode);
		Assert.Contains("Trap Enter:Body/TrapInstantDeathForwardFall/InstantDeathForwardFall", aOut);
		aPlay.Do("wait 2.5");
		Assert.Equal(GameMode.Dead, aPlay.Mode);
		string aScreen = aPlay.Do("screen");
		int aTime = (int)BFGameController.GetGameTime();
		// The time is shown as mm:ss of the game time: for example, 75 s gives 01:15.
		Assert.Contains(string.Format("LabelTime: {0:00}:{1:00}", aTime / 60, aTime % 60), aScreen);
		// The distance at death is 180 meters.
		Assert.Contains("LabelDistance: 180 meters", aScreen);
		// No save point used yet: continue starts the world again.
		aPlay.Do("click ButtonMenuContinue");
		Assert.Equal(GameMode.Cutscene, aPlay.Mode);
		Assert.Equal(0, Steps.Simulator.GetCurrentTileIndex());
	}

	[Fact]
	public void SlideTrapIsSurvivedWhenAnsweredAndKillsWhenNot()
	{
		Play aPlay = Steps.NewRun();
		aPlay.Do("wait 7", "key UpArrow", "wait 6");
		// Waits through the jump hint, answers it and arrives at the slide hint.
		Assert.Equal("Swipe DOWN to slide.", Steps.Get<UILabel>("LabelTutorialText").text);
		string aOut = aPlay.Do("key DownArrow") + Steps.UntilTile(aPlay, 5);
		Assert.Contains("Trap Exit:Body/TrapSlide/Slide", aOut);
		Assert.DoesNotContain("Log: Die", aOut);
		Assert.Equal(GameMode.InGame, aPlay.Mode);

		aPlay = Steps.NewRun(Steps.TutorialsOff());
		Steps.UntilTile(aPlay, 2, 0.35f);
		aPlay.Do("key UpArrow");
		aOut = Steps.UntilTile(aPlay, 4, 0.6f);
		// Without the slide, the trap's exit log is followed directly by the death log.
		Assert.Contains("Trap Exit:Body/TrapSlide/Slide\nLog: Die", aOut);
		Assert.Equal(GameMode.Dying, aPlay.Mode);
	}

	[Fact]
	public void InstantDeathTrapsDoNotKillWithAutopilot()
	{
		Play aPlay = Steps.ToWorld(1);
		// Autopilot is added before the runner reaches the instant-death trap on tile 3.
		Steps.Inventory.AddItem("autopilot", 1);
		string aOut = Steps.UntilTile(aPlay, 3);
		Assert.Contains("Trap Enter:Body/TrapInstantDeathBackward/InstantDeathBackward", aOut);
		Assert.Equal(GameMode.InGame, aPlay.Mode);
	}

	// Autopilot answers the jump, the slide and the turn itself; its HUD slot counts down meanwhile.
	[Fact]
	public void AutopilotPressesTheKeysItselfWhileItsHudSlotCountsDown()
	{
		Play aPlay = Steps.NewRun(Steps.TutorialsOff());
		Steps.Inventory.AddItem("autopilot", 1);
		aPlay.Do("wait 0.1");
		UISprite aFill = Steps.Get<UISprite>("Fill");
		float aPercent = aFill.fillAmount;
		string aOut = Steps.UntilTile(aPlay, 6);
		Assert.Contains("SetDecision:Left", aOut);
		Assert.Equal(GameMode.InGame, aPlay.Mode);
		Assert.True(aFill.fillAmount < aPercent - 0.2f);
		// The drained Fill sprite's parent slot shows the autopilot icon, so it is that item's
		// timer.
		Assert.Equal("autopilot", aFill.transform.parent.GetComponent<BFInventoryItemDisplay>().itsSpriteIcon.spriteName);
	}

	[Fact]
	public void PursuerStartsHalfASecondAfterTheStartAndKillsWhenItCatchesUp()
	{
		Play aPlay = new Play();
		aPlay.Do(Steps.ToRun[0], Steps.ToRun[1], Steps.ToRun[2], Steps.ToRun[3], Steps.ToRun[4]);
		// Waits for InGame so the timings below count from the run start.
		Steps.Until(aPlay, GameMode.InGame);
		aPlay.Do("wait 0.4");
		Assert.False(Steps.Simulator.itsEnemyStarted);
		string aOut = aPlay.Do("wait 0.2");
		// Not started at 0.4 s; by 0.6 s the log reports a start at 0.5.
		Assert.Contains("Enemy started :0.5", aOut);
		Assert.True(Steps.Find("MinimapEnemy") != null);
		// The pursuer is put where the runner is.
		Steps.Simulator.itsEnemyWorld = Steps.Simulator.GetCurrentTileIndex() + Steps.Simulator.GetCurrentPercent() + 0.01f;
		// Half a second after being put at the runner, the pursuer has caught up.
		aPlay.Do("wait 0.5");
		Assert.Equal(GameMode.Dying, aPlay.Mode);
	}

	[Fact]
	public void SpaceTogglesTestModeThatMakesTheRunnerImmune()
	{
		Play aPlay = Steps.NewRun(Steps.TutorialsOff());
		aPlay.Do("key Space");
		Assert.True(Steps.Simulator.itsTestMode);
		Steps.UntilTile(aPlay, 4);
		// Test mode carries the runner unharmed through the early traps up to tile 4.
		Assert.Equal(GameMode.InGame, aPlay.Mode);
		aPlay.Do("key Space");
		Assert.False(Steps.Simulator.itsTestMode);
		Steps.UntilTile(aPlay, 4, 0.6f);
		// With test mode off, the same run dies in tile 4.
		Assert.Equal(GameMode.Dying, aPlay.Mode);
	}

	// World 2's second tile: a slow area over a force-walk zone; world 1's obstacle tile ends in a force-run zone.
	[Fact]
	public void SlowAreaHoldsWalkingAndForceZonesKillInTheOtherMode()
	{
		Play aPlay = Steps.ToWorld(2);
		string aOut = Steps.UntilTile(aPlay, 1, 0.45f);
		Assert.Contains("Trap Enter:Body/TrapForceWalk/ForceWalk", aOut);
		Assert.Equal(BFSimulator.MovementType.Walk, GetMovement());
		// In the slow area the runner walks yet keeps a stamina of 3.
		Assert.Equal(3, Steps.Runner.GetStamina());
		aOut = Steps.UntilTile(aPlay, 2);
		Assert.Equal(GameMode.InGame, aPlay.Mode);
		// On the next tile it runs again.
		Assert.Equal(BFSimulator.MovementType.Run, GetMovement());

		// Walking chosen with the speed button holds when the slow area ends; running again dies in the zone.
		aPlay = Steps.ToWorld(2);
		Steps.UntilTile(aPlay, 1, 0.45f);
		aPlay.Do("click ButtonSpeed");
		Steps.Simulator.SetMaxWalkMode(false);
		aPlay.Do("wait 0.5");
		Assert.Equal(BFSimulator.MovementType.Walk, GetMovement());
		// Running inside the force-walk zone kills.
		aPlay.Do("click ButtonSpeed", "wait 0.5");
		Assert.Equal(GameMode.Dying, aPlay.Mode);

		aPlay = Steps.ToWorld(1);
		Steps.UntilTile(aPlay, 2, 0.1f);
		aPlay.Do("swipe Left");
		Steps.UntilTile(aPlay, 2, 0.6f);
		// Stamina 0 makes the runner walk into the force-run zone at the end of the tile, which
		// kills.
		Steps.Runner.SetStamina(0);
		aOut = Steps.UntilTile(aPlay, 3);
		Assert.Contains("Trap Enter:Body/TrapForceRun/ForceRun", aOut);
		Assert.Equal(GameMode.Dying, aPlay.Mode);
	}

	static BFSimulator.MovementType GetMovement()
	{
		return (BFSimulator.MovementType)typeof(BFSimulator).GetField("itsMovementType", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).GetValue(Steps.Simulator);
	}

	// Coins lie on the tiles (tile-distributed), potions across the world (world-distributed).
	[Fact]
	public void ItemsOfBothDistributionsArePlacedAndCollectedOnContact()
	{
		Play aPlay = Steps.NewRun();
		Steps.Inventory.AddItem("coin_doubler_big", 1);
		int aCoins = Steps.Inventory.GetCoins();
		string aOut = aPlay.Do(Steps.ToSave);
		Assert.Contains("Collected item:potion_stamina(Clone)", aOut);
		// Counts coin pickups by splitting the output: n matches give n + 1 parts.
		int aCollected = aOut.Split("Collected item:coin(Clone)").Length - 1;
		Assert.True(aCollected > 3);
		// With the big coin doubler each coin adds 20.
		Assert.Equal(aCoins + 20 * aCollected, Steps.Inventory.GetCoins());
	}

	[Fact]
	public void CoinMagnetPullsInCoinsFromOtherLanes()
	{
		Play aPlay = Steps.NewRun();
		aPlay.Do(Steps.ToSave);
		int aCoins = Steps.Inventory.GetCoins();

		aPlay = Steps.NewRun();
		Steps.Inventory.AddItem("magnet_coins", 1);
		aPlay.Do(Steps.ToSave);
		// Each Play resets the random seed to 1, so both runs lay out the same coins. Only the
		// magnet differs between the baseline and this run.
		Assert.True(Steps.Inventory.GetCoins() > aCoins, Steps.Inventory.GetCoins() + " <= " + aCoins);
	}

	// In the endless run arcade mode (immune in test mode), fight items are not shown.
	[Fact]
	public void RunArcadePlacesABestItemEveryTenthTileAndHidesFightItems()
	{
		Play aPlay = Steps.Arcade("mode_arcade_run", "Run");
		aPlay.Do("key Space");
		BFSimulatorItems anItems = Steps.Simulator.itsSimulatorItems;
		// Cuts the best-item list to its first entry, so the second appearance must be that same
		// item again.
		anItems.itsItemsBest = new BFItem[] { anItems.itsItemsBest[0] };
		Assert.False(Steps.Inventory.GetIsItemDisplayed("weapon_mace"));
		Assert.True(Steps.Inventory.GetIsItemDisplayed("potion_health"));
		string aOut = Steps.UntilTile(aPlay, 9);
		Assert.DoesNotContain("best_", aOut);
		// No best item appears through tile 9.
		Assert.Equal(0, CountActive("best_"));
		// From the 10th tile on, the next added tile with a best-item space gets one.
		Steps.Until(aPlay, () => CountActive("best_") > 0 || Steps.Simulator.GetCurrentTileIndex() > 25, 80);
		Assert.Equal(1, CountActive("best_"));
		// The only best item comes again from the 20th tile on.
		GameObject aFirst = Frame.GetAllObjects().Find(aGO => aGO.activeInHierarchy && aGO.name.StartsWith("best_"));
		System.Func<bool> aSecond = () => Frame.GetAllObjects().Exists(aGO => aGO.activeInHierarchy && aGO.name.StartsWith("best_") && aGO != aFirst);
		Steps.Until(aPlay, () => aSecond() || Steps.Simulator.GetCurrentTileIndex() > 35, 80);
		// Another best object appears while the first is still active.
		Assert.True(aSecond());
	}
}
