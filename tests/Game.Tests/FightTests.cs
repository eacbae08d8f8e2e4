/*
 * Drives world 0's two fights through the Play harness and the Steps helpers, then checks health,
 * mode, music, saves and items. NearFight answers the save question, waits for the fight's
 * Tutorial mode and presses up once to clear the hint. FarFight starts from NearFight and wins the
 * near fight first. Enemy reads the enemy simulator's private current-combat field, and
 * AttackUntil presses up only while the runner is in game and idle.
 */
using System.Globalization;
using System.Text.RegularExpressions;
using UnityEngine;
using Xunit;
using GameMode = BFGameController.GameMode;

// World 0's fights, after its save point: a near enemy, then a far one. Each starts with the attack hint (key up).
public class FightTests
{
	/// <summary>
	/// Fetched again on each access rather than cached, so it follows whichever Play is current.
	/// </summary>
	static BFSimulatorEnemies Enemies { get { return KGFAccessor.GetObject<BFSimulatorEnemies>(); } }

	// The enemy of the current fight.
	static BFEnemy Enemy()
	{
		// Reads the private field by name: if the field is renamed this still compiles, but
		// GetField returns null and the GetValue call then throws.
		return (BFEnemy)typeof(BFSimulatorEnemies).GetField("itsEnemyCombatCurrent", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).GetValue(Enemies);
	}

	// Attacks whenever the runner is free, until theCondition holds.
	static string AttackUntil(Play thePlay, System.Func<bool> theCondition)
	{
		// The lambda is Steps.Until's condition, and the attack key goes out first. Presses are
		// skipped during hints, cutscenes and an attack already running, which keeps the runner's
		// action state from being disturbed.
		return Steps.Until(thePlay, () => { if (thePlay.Mode == GameMode.InGame && Steps.Runner.GetActiveAction() == BFActionType.None) thePlay.Do("key UpArrow"); return theCondition(); });
	}

	// Saves at the save point and goes into the near fight, past its attack hint with one attack.
	static Play NearFight()
	{
		Play aPlay = Steps.ToSaveQuestion();
		aPlay.Do("click ButtonSaveYes");
		// The save is confirmed, and the first fight opens in Tutorial mode with its attack hint.
		// Combat mode and the Near distance then prove it is the near enemy.
		Steps.Until(aPlay, GameMode.Tutorial);
		Assert.True(BFGameController.GetCombatMode());
		Assert.Equal(BFEnemy.CombatDistance.Near, Enemy().itsCombatDistance);
		// This press answers the hint and is also the first attack.
		aPlay.Do("key UpArrow");
		return aPlay;
	}

	// Wins the near fight and goes into the far one, past its attack hint.
	static Play FarFight()
	{
		Play aPlay = NearFight();
		// Attacks until the near enemy's death cutscene, then waits for the far fight's hint.
		AttackUntil(aPlay, () => aPlay.Mode == GameMode.CutsceneEnemyDeath);
		Steps.Until(aPlay, GameMode.Tutorial);
		Assert.Equal(BFEnemy.CombatDistance.Far, Enemy().itsCombatDistance);
		aPlay.Do("key UpArrow");
		return aPlay;
	}

	[Fact]
	public void LandedAttacksLowerTheEnemyBarAndAWinPlaysTheDeathCutsceneThenTheRunResumes()
	{
		Play aPlay = NearFight();
		aPlay.Do("wait 0.5");
		Vector3 aToRunner = Steps.Runner.transform.position - Enemy().transform.position;
		// A dot product above 0.9 between the enemy's forward and the unit vector to the runner
		// means the enemy faces the runner within about 26 degrees.
		Assert.True(Vector3.Dot(Enemy().transform.forward, aToRunner.normalized) > 0.9f);
		Transform aBar = Steps.Find("HealthBarOtherForeground").transform;
		// The foreground's x scale is the bar's width at full health, read before any hit lands.
		float aWidth = aBar.localScale.x;
		AttackUntil(aPlay, () => Enemies.GetHealthEnemy() < Enemies.GetMaxHealthEnemy());
		// The short wait gives the bar time to show the lowered health before its width is
		// compared.
		aPlay.Do("wait 0.1");
		Assert.True(aBar.localScale.x < aWidth);
		// The enemy is held before the kill because Enemy() reads the current combat slot, which
		// the end of the fight may change.
		BFEnemy anEnemy = Enemy();
		AttackUntil(aPlay, () => aPlay.Mode != GameMode.InGame);
		Assert.Equal(GameMode.CutsceneEnemyDeath, aPlay.Mode);
		Assert.Equal(0, anEnemy.GetHealth());
		// 5.1 s covers the death cutscene. Its output must show the world music resumed, and the
		// enemy serialization must then equal the fixed string.
		string aOut = aPlay.Do("wait 5.1");
		Assert.Equal(GameMode.InGame, aPlay.Mode);
		Assert.False(BFGameController.GetCombatMode());
		Assert.Contains("RESUMED:music_world0", aOut);
		Assert.Equal("1;0", Enemies.Serialize());
		int aTile = Steps.Simulator.GetCurrentTileIndex();
		// After the win the run must move on by at least one tile.
		Steps.UntilTile(aPlay, aTile + 1);
	}

	[Fact]
	public void EnemyAttacksHurtUnlessEvaded()
	{
		Play aPlay = NearFight();
		int aHealth = Steps.Runner.GetHealth();
		// Waits for the enemy's attack to begin so the evade can be timed from it.
		Steps.Until(aPlay, () => Enemy().GetActiveAction() == BFActionType.Attack);
		// Until the first win an enemy attack runs slowed (0.3): 1.5 s is half-way to its hit.
		aPlay.Do("wait 1.5", "key DownArrow");
		Assert.Equal(BFActionType.Evade, Steps.Runner.GetActiveAction());
		aPlay.Do("wait 0.5");
		// Half a second into the evade the health is unchanged, so the evaded hit did no damage.
		Assert.Equal(aHealth, Steps.Runner.GetHealth());
		Steps.Until(aPlay, () => Steps.Runner.GetHealth() < aHealth);
		// A later attack that is not evaded costs exactly one point.
		Assert.Equal(aHealth - 1, Steps.Runner.GetHealth());
	}

	[Fact]
	public void LosingAFightEndsAtTheDeathScreenAndContinueReturnsToTheSavePoint()
	{
		Play aPlay = NearFight();
		// The save point is the tile just behind the fight's tile. No input follows, so the enemy
		// wins.
		int aSavedTile = Steps.Simulator.GetCurrentTileIndex() - 1;
		Steps.Until(aPlay, GameMode.Dying);
		Assert.Equal(0, Steps.Runner.GetHealth());
		// 2.5 s takes the mode from Dying to Dead.
		aPlay.Do("wait 2.5");
		Assert.Equal(GameMode.Dead, aPlay.Mode);
		aPlay.Do("click ButtonMenuContinue");
		Assert.Equal(GameMode.PreGame, aPlay.Mode);
		Assert.Equal(aSavedTile, Steps.Simulator.GetCurrentTileIndex());
		Assert.Equal(Steps.Runner.GetHealthMax(), Steps.Runner.GetHealth());
		aPlay.Do("click ButtonPreGameContinue", "wait 1");
		Assert.Equal(GameMode.InGame, aPlay.Mode);
	}

	[Fact]
	public void KillShotKillsAtOnceAndIsUsedUp()
	{
		Play aPlay = Steps.ToSaveQuestion();
		// The kill shot is added before saving, so it is already held when the fight opens. The
		// first attack then plays its sound and ends the fight within half a second.
		Steps.Inventory.AddItem("one_hit_kill", 1);
		aPlay.Do("click ButtonSaveYes");
		Steps.Until(aPlay, GameMode.Tutorial);
		string aOut = aPlay.Do("key UpArrow", "wait 0.5");
		Assert.Contains("PLAY NEW:one_hit_kill", aOut);
		Assert.Equal(GameMode.CutsceneEnemyDeath, aPlay.Mode);
		Assert.False(Steps.Inventory.HasKillShot());
	}

	[Fact]
	public void ShieldStopsProjectileDamage()
	{
		Play aPlay = FarFight();
		int aHealth = Steps.Runner.GetHealth();
		aPlay.Do("wait 6");
		// Far enemies hurt without any contact: six idle seconds cost health.
		Assert.True(Steps.Runner.GetHealth() < aHealth);

		// A fresh Play and a fresh far fight, this time with a big shield, so the second half
		// starts from the same state as the first.
		aPlay = FarFight();
		Steps.Inventory.AddItem("shield_big", 1);
		aHealth = Steps.Runner.GetHealth();
		aPlay.Do("wait 6");
		Assert.Equal(aHealth, Steps.Runner.GetHealth());
	}

	// With the tutorials off no hint changes the mode, and entering and leaving the fight still switch the music.
	[Fact]
	public void AFightWithoutItsHintSwitchesTheMusic()
	{
		Play aPlay = Steps.NewRun(Steps.TutorialsOff());
		aPlay.Do("key Space");
		// Space turns the simulator's test mode on, so the runner reaches the save question
		// without answering traps.
		Steps.Until(aPlay, GameMode.SaveQuestion, 60);
		aPlay.Do("click ButtonSaveNo", "key Space");
		// With tutorials off no hint appears, so the test waits for combat mode itself.
		Steps.Until(aPlay, () => BFGameController.GetCombatMode());
		KGFSoundManager aSound = KGFAccessor.GetObject<KGFSoundManager>();
		aPlay.Do("wait 1");
		Assert.True(aSound.IsPlaying("music_combat") && !aSound.IsPlaying("music_world0"));
		aPlay.Do("click ButtonSpeed", "wait 1");
		// Leaving the fight with the speed button picks the music by stamina: exhausted music at
		// 0, world music otherwise.
		Assert.True(aSound.IsPlaying(Steps.Runner.GetStamina() == 0 ? "music_exhausted" : "music_world0") && !aSound.IsPlaying("music_combat"));
	}

	[Fact]
	public void SpeedButtonAbortsAFightWithTheEnemysPenalty()
	{
		Play aPlay = NearFight();
		aPlay.Do("wait 0.1");
		int aHealth = Steps.Runner.GetHealth();
		int aStamina = Steps.Runner.GetStamina();
		string aOut = aPlay.Do("click ButtonSpeed");
		// The speed button prints a DICE line with the rolled number before the 0.5 threshold, for
		// example DICE:0.3<0.5.
		Match aDice = Regex.Match(aOut, @"DICE:([0-9.E-]+)<0\.5");
		Assert.True(aDice.Success, aOut);
		// Parsing with the invariant culture reads a decimal point or an exponent alike on any
		// machine. The example roll 0.3 counts as lost, so the runner pays one health and one
		// stamina; a roll of 0.5 or more costs nothing.
		bool aLost = float.Parse(aDice.Groups[1].Value, CultureInfo.InvariantCulture) < 0.5f;
		Assert.Equal(aLost ? aHealth - 1 : aHealth, Steps.Runner.GetHealth());
		Assert.Equal(aLost ? aStamina - 1 : aStamina, Steps.Runner.GetStamina());
		Assert.False(BFGameController.GetCombatMode());
		Assert.Equal(GameMode.InGame, aPlay.Mode);
		int aTile = Steps.Simulator.GetCurrentTileIndex();
		Steps.UntilTile(aPlay, aTile + 1);
		Assert.Equal(GameMode.InGame, aPlay.Mode);
	}
}
