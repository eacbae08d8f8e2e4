using System.Globalization;
using System.Text.RegularExpressions;
using UnityEngine;
using Xunit;
using GameMode = BFGameController.GameMode;

// World 0's fights, after its save point: a near enemy, then a far one. Each starts with the attack hint (key up).
public class FightTests
{
	static BFSimulatorEnemies Enemies { get { return KGFAccessor.GetObject<BFSimulatorEnemies>(); } }

	// The enemy of the current fight.
	static BFEnemy Enemy()
	{
		return (BFEnemy)typeof(BFSimulatorEnemies).GetField("itsEnemyCombatCurrent", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).GetValue(Enemies);
	}

	// Attacks whenever the runner is free, until theCondition holds.
	static string AttackUntil(Play thePlay, System.Func<bool> theCondition)
	{
		return Story.Until(thePlay, () => { if (thePlay.Mode == GameMode.InGame && Story.Runner.GetActiveAction() == BFActionType.None) thePlay.Do("key UpArrow"); return theCondition(); });
	}

	// Saves at the save point and goes into the near fight, past its attack hint with one attack.
	static Play NearFight()
	{
		Play aPlay = Story.ToSaveQuestion();
		aPlay.Do("click ButtonSaveYes");
		Story.Until(aPlay, () => aPlay.Mode == GameMode.Tutorial);
		Assert.True(BFGameController.GetCombatMode());
		Assert.Equal(BFEnemy.CombatDistance.Near, Enemy().itsCombatDistance);
		aPlay.Do("key UpArrow");
		return aPlay;
	}

	// Wins the near fight and goes into the far one, past its attack hint.
	static Play FarFight()
	{
		Play aPlay = NearFight();
		AttackUntil(aPlay, () => aPlay.Mode == GameMode.CutsceneEnemyDeath);
		Story.Until(aPlay, () => aPlay.Mode == GameMode.Tutorial);
		Assert.Equal(BFEnemy.CombatDistance.Far, Enemy().itsCombatDistance);
		aPlay.Do("key UpArrow");
		return aPlay;
	}

	[Fact]
	public void LandedAttacksLowerTheEnemyBarAndAWinPlaysTheDeathCutsceneThenTheRunResumes()
	{
		Play aPlay = NearFight();
		Transform aBar = Story.Find("HealthBarOtherForeground").transform;
		float aWidth = aBar.localScale.x;
		AttackUntil(aPlay, () => Enemies.GetHealthEnemy() < Enemies.GetMaxHealthEnemy());
		aPlay.Do("wait 0.1");
		Assert.True(aBar.localScale.x < aWidth);
		BFEnemy anEnemy = Enemy();
		AttackUntil(aPlay, () => aPlay.Mode != GameMode.InGame);
		Assert.Equal(GameMode.CutsceneEnemyDeath, aPlay.Mode);
		Assert.Equal(0, anEnemy.GetHealth());
		string aOut = aPlay.Do("wait 5.1");
		Assert.Equal(GameMode.InGame, aPlay.Mode);
		Assert.False(BFGameController.GetCombatMode());
		Assert.Contains("RESUMED:music_world0", aOut);
		Assert.Equal("1;0", Enemies.Serialize());
		int aTile = Story.Simulator.GetCurrentTileIndex();
		Story.UntilTile(aPlay, aTile + 1);
	}

	[Fact]
	public void EnemyAttacksHurtUnlessEvaded()
	{
		Play aPlay = NearFight();
		int aHealth = Story.Runner.GetHealth();
		Story.Until(aPlay, () => Enemy().GetActiveAction() == BFActionType.Attack);
		// Until the first win an enemy attack runs slowed (0.3): 1.5 s is half-way to its hit.
		aPlay.Do("wait 1.5", "key DownArrow");
		Assert.Equal(BFActionType.Evade, Story.Runner.GetActiveAction());
		aPlay.Do("wait 0.5");
		Assert.Equal(aHealth, Story.Runner.GetHealth());
		Story.Until(aPlay, () => Story.Runner.GetHealth() < aHealth);
		Assert.Equal(aHealth - 1, Story.Runner.GetHealth());
	}

	[Fact]
	public void LosingAFightEndsAtTheDeathScreenAndContinueReturnsToTheSavePoint()
	{
		Play aPlay = NearFight();
		int aSavedTile = Story.Simulator.GetCurrentTileIndex() - 1;
		Story.Until(aPlay, () => aPlay.Mode == GameMode.Dying);
		Assert.Equal(0, Story.Runner.GetHealth());
		aPlay.Do("wait 2.5");
		Assert.Equal(GameMode.Dead, aPlay.Mode);
		aPlay.Do("click ButtonMenuContinue");
		Assert.Equal(GameMode.PreGame, aPlay.Mode);
		Assert.Equal(aSavedTile, Story.Simulator.GetCurrentTileIndex());
		Assert.Equal(Story.Runner.GetHealthMax(), Story.Runner.GetHealth());
		aPlay.Do("click ButtonPreGameContinue", "wait 1");
		Assert.Equal(GameMode.InGame, aPlay.Mode);
	}

	[Fact]
	public void KillShotKillsAtOnceAndIsUsedUp()
	{
		Play aPlay = Story.ToSaveQuestion();
		Story.Inventory.AddItem("one_hit_kill", 1);
		aPlay.Do("click ButtonSaveYes");
		Story.Until(aPlay, () => aPlay.Mode == GameMode.Tutorial);
		string aOut = aPlay.Do("key UpArrow", "wait 0.5");
		Assert.Contains("PLAY NEW:one_hit_kill", aOut);
		Assert.Equal(GameMode.CutsceneEnemyDeath, aPlay.Mode);
		Assert.False(Story.Inventory.HasKillShot());
	}

	[Fact]
	public void ShieldStopsProjectileDamage()
	{
		Play aPlay = FarFight();
		int aHealth = Story.Runner.GetHealth();
		aPlay.Do("wait 6");
		Assert.True(Story.Runner.GetHealth() < aHealth);

		aPlay = FarFight();
		Story.Inventory.AddItem("shield_big", 1);
		aHealth = Story.Runner.GetHealth();
		aPlay.Do("wait 6");
		Assert.Equal(aHealth, Story.Runner.GetHealth());
	}

	[Fact]
	public void SpeedButtonAbortsAFightWithTheEnemysPenalty()
	{
		Play aPlay = NearFight();
		aPlay.Do("wait 0.1");
		int aHealth = Story.Runner.GetHealth();
		int aStamina = Story.Runner.GetStamina();
		string aOut = aPlay.Do("click ButtonSpeed");
		Match aDice = Regex.Match(aOut, @"DICE:([0-9.E-]+)<0\.5");
		Assert.True(aDice.Success, aOut);
		bool aLost = float.Parse(aDice.Groups[1].Value, CultureInfo.InvariantCulture) < 0.5f;
		Assert.Equal(aLost ? aHealth - 1 : aHealth, Story.Runner.GetHealth());
		Assert.Equal(aLost ? aStamina - 1 : aStamina, Story.Runner.GetStamina());
		Assert.False(BFGameController.GetCombatMode());
		Assert.Equal(GameMode.InGame, aPlay.Mode);
		int aTile = Story.Simulator.GetCurrentTileIndex();
		Story.UntilTile(aPlay, aTile + 1);
		Assert.Equal(GameMode.InGame, aPlay.Mode);
	}
}
