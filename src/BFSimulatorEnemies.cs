/*
 * Manages the pool of enemies placed on level tiles and runs one-on-one combat between the main
 * character and a single enemy. Start clones each prefab in itsEnemies into a hidden pool, and
 * AddEnemies shows a pooled enemy on a tile by its ID. SetEnemy starts a fight by subscribing to
 * the enemy's events and facing both sides toward each other; Update then runs CheckAI, which
 * picks the enemy's attack or evade. Hits from near attacks and projectiles go through
 * AfterHitCheckEnemy or AfterHitCheckMain, which end the fight through DeferedCombatWon or
 * StopCombat. The near and far win counts switch off slow-motion tutorial hints outside arcade
 * mode and are saved by Serialize.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Collections;
using System;


public class BFSimulatorEnemies : KGFObject 
{
	/// <summary>
	/// Spawned at the enemy's position when a kill shot lands.
	/// </summary>
	public GameObject itsOneHitKillEffect;

	/// <summary>
	/// Each prefab is cloned once into itsEnemyPool. GetEnemyByID returns the first pooled match,
	/// so placing an ID that is already on another tile moves that same instance.
	/// </summary>
	public BFEnemy[] itsEnemies = new BFEnemy[0];
	public List<BFEnemy> itsEnemyPool = new List<BFEnemy> ();
	/// <summary>
	/// Maps tile coordinates to the pooled enemy shown there. RemoveEnemies uses it to hide that
	/// enemy.
	/// </summary>
	private Dictionary<BFLevel.LevelCoords,BFEnemy> itsEnemiesInstances = new Dictionary<BFLevel.LevelCoords,BFEnemy>();
	private BFSimulatorLevel itsLevel;
	public BFInventory itsInventory;
	
	public KGFDelegate EventEnemyHealthChanged = new KGFDelegate();
	public KGFDelegate EventCombatEndOK = new KGFDelegate();
	public KGFDelegate EventCombatEndDead = new KGFDelegate();

	/// <summary>
	/// Counts consecutive attack and evade choices in CheckAI, capping each streak at three.
	/// SetEnemy resets both counters.
	/// </summary>
	private int itsNumberOfAttacks;
	private int itsNumberOfEvades;

	private BFEnemy itsEnemyCombatCurrent = null;
	/// <summary>
	/// Set once a fight is decided. It blocks input, AI and further hit handling until the next
	/// SetEnemy.
	/// </summary>
	private bool itsCombatFinished = false;
	
	public GameObject itsEnemyPosition;
	public KGFOrbitCamSettings itsKGFOrbitCamSettingsCombatDeadEnemy;

	/// <summary>
	/// True while the evade hint is shown after an enemy attack or shot. It suppresses the
	/// far-combat attack hint, and EvadeSelf clears it.
	/// </summary>
	private bool itsEvadeNeeded = false;
	private float itsCombatStartTime;

	/// <summary>
	/// Target facings. While a side is attacking, Update stops recomputing its target, so that side
	/// keeps turning toward its facing from when the attack began.
	/// </summary>
	private Quaternion itsCharRotDest;
	private Quaternion itsEnemyRotDest;

	public GameObject itsCameraShake;

	private int itsCombatWonNear = 0;
	private int itsCombatWonFar = 0;
	/// <summary>
	/// One slot per arcade mode, indexed by the enum cast to int. Only arcade wins add to it, and
	/// Serialize does not save it.
	/// </summary>
	private int[] itsCombatByArcadeMode = new int[3];

	public void SetLevel(BFSimulatorLevel theLevel)
	{
		itsLevel = theLevel;
	}

	private void Start()
	{
		// The damage and shot handlers return early when no enemy is in combat.
		KGFAccessor.GetObject<BFCharacter>().EventDamage += OnEventMainCharDamage;
		KGFAccessor.GetObject<BFCharacter>().EventShot += OnEventMainCharShot;
		KGFAccessor.GetObject<BFCharacter>().EventProjectileHit += OnCharProjectileHit;
		PreloadCache();
	}

	private void Update()
	{
		// CheckAI runs first, so an attack chosen this frame already sets the enemy's target
		// facing before the rotation step.
		CheckAI();
		if(itsEnemyCombatCurrent != null)
		{
			BFCharacter aSelf = KGFAccessor.GetObject<BFCharacter>();
			// Places the shake object halfway between the fighters, raised one unit. With the
			// character at (0,0,0) and the enemy at (4,0,2), it goes to (2,1,1).
			itsCameraShake.transform.position = aSelf.transform.position + (itsEnemyCombatCurrent.transform.position - aSelf.transform.position) / 2f + new Vector3(0,1,0);
			if(itsEnemyCombatCurrent.GetActiveAction() != BFActionType.Attack)
			{
				UpdateRotEnemyDest();
			}
			if(aSelf.GetActiveAction() != BFActionType.Attack)
			{
				UpdateRotCharDest();
			}
			// Turns both fighters at 300 degrees per second, which is 5 degrees per frame at 60
			// fps.
			UpdateRealCharRot(false);
		}
	}

	public void AddEnemies(BFLevel.LevelCoords theCoords,BFTile theTile)
	{
		string aID = itsLevel.GetTileEnemies(theCoords);
		
		// An empty ID means the tile has no enemy.
		if(aID != string.Empty )
		{
			// Only spawn point 0 is used, and only the tile's first BFTileEnemy entry receives the
			// run-time enemy.
			Transform aEnemyPosition = theTile.GetEnemyPosition(0);
			if(aEnemyPosition != null)
			{
				BFEnemy aEnemy = AddEnemy(aID,aEnemyPosition,transform,theTile.transform.rotation);
				if(aEnemy != null)
				{
					if(theTile.itsEnemies != null)
					{
						if(0 < theTile.itsEnemies.Length )
						{
							theTile.itsEnemies[0].SetRunTimeInfo(aEnemy);
						}
						else
						{
							Debug.LogError("no enemy spawnpoints on tile: " +theTile.gameObject.name + " assigned");
						}
					}	
					else
					{
						Debug.LogError("no enemy spawnpoints on tile: " + theTile.gameObject.name);	
					}
					// The instance is recorded even when the tile has no BFTileEnemy entries, so
					// RemoveEnemies can still hide it. A second enemy at the same coordinates
					// replaces the first entry.
					itsEnemiesInstances[theCoords] = aEnemy;	
				}			
			}
		}
	}
	
	public void RemoveEnemies(BFLevel.LevelCoords theCoords)
	{
		if(itsEnemiesInstances.ContainsKey(theCoords))
		{
			itsEnemiesInstances[theCoords].Hide();
			itsEnemiesInstances.Remove(theCoords);
		}
	}

	public void Clear()
	{
		// Hides every pooled enemy, including any that are not in the map.
		itsEnemiesInstances.Clear();
		foreach(BFEnemy aEnemy in itsEnemyPool)
		{
			aEnemy.Hide();
		}
	}

	private void PreloadCache()
	{
		for(int i = 0; i < itsEnemies.Length; i++)
		{
			// Each clone is parented under this object and stays hidden until AddEnemy shows it.
			BFEnemy aEnemy = ((GameObject) GameObject.Instantiate(itsEnemies[i].gameObject)).GetComponent<BFEnemy>();
			aEnemy.transform.parent = transform;
			aEnemy.Hide();
			itsEnemyPool.Add(aEnemy);
		}
	}

	private BFEnemy GetEnemyByID(string theID)
	{
		for(int i = 0; i < itsEnemyPool.Count; i++)
		{
			// Linear search that returns the first pooled enemy with this ID. If there is none, it
			// returns null, and AddEnemies then places nothing.
			if(itsEnemyPool[i].itsID == theID )
			{
				return itsEnemyPool[i];
			}
		}
		return null;
	}
	
	private BFEnemy AddEnemy(string theEnemyID,Transform theLocation,Transform theParent,Quaternion theRotation)
	{
		BFEnemy aEnemy = GetEnemyByID(theEnemyID);
		if(aEnemy!=null && theLocation!=null)
		{
			aEnemy.transform.position = theLocation.position ;
			aEnemy.transform.rotation = theRotation;
			// Placement sets position, rotation and scale, so nothing is kept from the enemy's
			// earlier tile.
			aEnemy.transform.localScale = Vector3.one;
			aEnemy.Show();
			return aEnemy;
		}
		return null;
	}

	public void AbortCombat()
	{
		BFCharacter aSelf = KGFAccessor.GetObject<BFCharacter>();
		// Random.value lies in 0..1, so itsAbortPercentLoose acts as a probability. A value of 0.3
		// gives a 30% chance of the penalty.
		float aRand = UnityEngine.Random.value;
		Debug.LogWarning("DICE:" + aRand + "<" + itsEnemyCombatCurrent.itsAbortPercentLoose );
		if(aRand < itsEnemyCombatCurrent.itsAbortPercentLoose)
		{
			// This health value is added as given. The max-health flag then leaves exactly 1
			// point: at health 7, the call is ChangeHealth(-6). The life flag drops health to 0.
			aSelf.ChangeHealth(itsEnemyCombatCurrent.itsAbortLooseHealth);
			if(itsEnemyCombatCurrent.itsAbortLooseMaxHealth)
			{	//1 hit kills you
				aSelf.ChangeHealth(-aSelf.GetHealth() + 1);
			}
			if(itsEnemyCombatCurrent.itsAbortLooseLife)
			{	//death hit
				aSelf.ChangeHealth(-aSelf.GetHealth());
			}
			
			// Stamina is subtracted, so a positive setting reduces stamina. The max-stamina flag
			// then sets it to 1.
			aSelf.ChangeStamina(-itsEnemyCombatCurrent.itsAbortLooseStamina);
			if(itsEnemyCombatCurrent.itsAbortLooseMaxStamina)
			{
				aSelf.SetStamina(1);
			}			
		}
		
		// Surviving the penalty counts as a won fight in StopCombat, while dying fires the dead
		// event.
		if(aSelf.GetHealth() > 0)
		{
			StopCombat(true);	
		}
		else
		{
			StopCombat(false);
		}
	}

	/// <summary>
	/// Maps the inventory's best weapon level for the current combat distance to a weapon type.
	/// Levels other than 0 to 2 (near) or 0 to 1 (far) log an error and return Sword.
	/// </summary>
	private CurrentWeaponType GetCurrentWeapon()
	{
		if(itsEnemyCombatCurrent.itsCombatDistance == BFEnemy.CombatDistance.Near )
		{
			switch(itsInventory.GetMaxWeaponNear())
			{
				case 0:
					return CurrentWeaponType.Sword;
				case 1:
					return CurrentWeaponType.Mace;
				case 2:
					return CurrentWeaponType.Chopper;
			}
		}
		else
		{
			switch(itsInventory.GetMaxWeaponLongrange())
			{
				case 0:
					return CurrentWeaponType.Bow;
				case 1:
					return CurrentWeaponType.StrongBow;				
			}
		}
		Debug.LogError("Did not get valid current weapon");
		return CurrentWeaponType.Sword;
	}
	
	public void StopCombat(bool theOK)
	{
		// Works even with no current enemy: the win counters are skipped, but the GUI reset,
		// time-scale reset and end event still happen.
		KGFAccessor.GetObject<BFGUI>().CombatInfoAttack(false);
		KGFAccessor.GetObject<BFGUI>().CombatInfoEvade(false);
		
		Time.timeScale = 1;
		if(itsEnemyCombatCurrent!= null)
		{
			if(theOK)
			{
				if(itsEnemyCombatCurrent.itsCombatDistance == BFEnemy.CombatDistance.Near )
				{
					itsCombatWonNear++;
				}
				if(itsEnemyCombatCurrent.itsCombatDistance == BFEnemy.CombatDistance.Far )
				{
					itsCombatWonFar++;
				}
				if(BFGameController.GetArcadeMode())
				{
					// Increments the count for the current arcade mode. Only the Mix and Fight
					// modes report that running count to achievements.
					itsCombatByArcadeMode[(int)BFGameController.itsArcadeModeType]++;
					switch(BFGameController.itsArcadeModeType)
					{
						case BFLevel.ArcadeModeType.Mix:
							BFAchievements.ArcadeMixKilledEnemy(itsCombatByArcadeMode[(int)BFGameController.itsArcadeModeType]);
						break;
						case BFLevel.ArcadeModeType.Fight:
							BFAchievements.ArcadeFightKilledEnemy(itsCombatByArcadeMode[(int)BFGameController.itsArcadeModeType]);
						break;
					}
				}
			}
			
			UnSetEnemy();
		}
		if(theOK)
		{
			EventCombatEndOK.Trigger(this);
			// After a win, the character goes back to all weapons equipped, replacing the sword or
			// bow chosen in SetEnemy.
			KGFAccessor.GetObject<BFCharacter>().SetWeaponEquiped(BFCharacter.eWeaponEquiped.eAll);
		}
		else
		{
			EventCombatEndDead.Trigger(this);
		}
		Transform aSelfTransform = KGFAccessor.GetObject<BFCharacter>().transform;
		// Clears the local rotation left over from turning toward the enemy.
		aSelfTransform.transform.localEulerAngles = Vector3.zero;
	}

	public void PressKey(KeyCode theKey)
	{
		// Input is ignored once the fight is decided, including during the death cutscene.
		if(itsCombatFinished)
		{
			return;
		}
		// Down arrow evades and up arrow attacks. Other keys do nothing.
		switch(theKey)
		{
			case KeyCode.DownArrow:
				EvadeSelf();
			break;
			case KeyCode.UpArrow:
				AttackSelf();
			break;
		}
	}

	public void AttackSelf()
	{
		BFCharacter aSelf = KGFAccessor.GetObject<BFCharacter>();
		// An attack starts only from no active action. It targets the enemy's current position ID,
		// and OnEventMainCharDamage compares against that ID when damage is applied.
		if(aSelf.itsActiveAction == BFActionType.None )
		{
			aSelf.itsAttackPositionIDCurrent = itsEnemyCombatCurrent.itsPositionIDCurrent;
			aSelf.Attack(itsInventory.HasKillShot());
			UpdateRotCharDest();
			// Leaves any slow-motion hint running at normal speed.
			Time.timeScale = 1; 
			KGFAccessor.GetObject<BFGUI>().CombatInfoAttack(false);
		}
	}

	public void EvadeSelf()
	{
		BFCharacter aSelf = KGFAccessor.GetObject<BFCharacter>();
		// Evading is accepted even while the character is attacking.
		if(aSelf.itsActiveAction == BFActionType.None || aSelf.itsActiveAction == BFActionType.Attack )
		{
			aSelf.Evade();
			Time.timeScale = 1;
			KGFAccessor.GetObject<BFGUI>().CombatInfoEvade(false);
			itsEvadeNeeded = false;
		}
	}

	private void AttackEnemy()
	{
		BFCharacter aSelf = KGFAccessor.GetObject<BFCharacter>();
		// The enemy aims at the character's position ID at the moment the attack starts.
		// OnEnemyDamage hits only if the character is still on that ID and is not evading.
		itsEnemyCombatCurrent.itsAttackPositionIDCurrent = aSelf.GetCurrentPositionID();
		itsEnemyCombatCurrent.Attack();
		UpdateRotEnemyDest();
		
		if(!BFGameController.GetArcadeMode())
		{
			// Until one near fight is won outside arcade mode, every enemy attack slows time to
			// 0.3 and shows the evade hint. EvadeSelf or a landed hit restores normal speed.
			if(itsCombatWonNear < 1 && 	itsEnemyCombatCurrent.itsCombatDistance == BFEnemy.CombatDistance.Near )
			{
				Time.timeScale = 0.3f;
				KGFAccessor.GetObject<BFGUI>().CombatInfoEvade(true);
				itsEvadeNeeded = true;
			}
		}
	}

	private void EvadeEnemy()
	{
		itsEnemyCombatCurrent.Evade();
	}

	public void SetEnemy(BFTileEnemy theEnemy)
	{
		Debug.LogWarning("SetEnemy()");
		BFCharacter aSelf = KGFAccessor.GetObject<BFCharacter>();
		aSelf.ResetRepresentation();
		if(theEnemy.GetEnemy().itsDisplayWeaponInfo)
		{
			// Because && binds tighter than ||, this reads as near with weapon level 0, or far
			// with weapon level 0.
			if((theEnemy.GetEnemy().itsCombatDistance == BFEnemy.CombatDistance.Near && KGFAccessor.GetObject<BFInventory>().GetMaxWeaponNear()==0) ||
			   theEnemy.GetEnemy().itsCombatDistance == BFEnemy.CombatDistance.Far && KGFAccessor.GetObject<BFInventory>().GetMaxWeaponLongrange()==0 )
			{
				KGFAccessor.GetObject<BFGUI>().itsTutorial.ShowTutorialScreen(0,string.Empty,"Strong Enemy!\nBuy a better weapon in the shop!",
					new string[]{ "mace","bow_advanced" },null,BFGUITutorial.TutorialFixedAnimation.None,false,3,false,true);
			}
		}
		itsCombatFinished = false;
		itsEnemyCombatCurrent = theEnemy.GetEnemy();
		// Subscribes before triggering the health event, so listeners already see this enemy
		// through GetHealthEnemy.
		itsEnemyCombatCurrent.EventDamage += OnEnemyDamage;
		itsEnemyCombatCurrent.EventShot += OnEnemyShot;
		itsEnemyCombatCurrent.EventProjectileHit += OnEnemyProjectileHit;
		KGFAccessor.GetObject<BFGameController>().SetCombatModeFar(itsEnemyCombatCurrent.itsCombatDistance==BFEnemy.CombatDistance.Far );
		EventEnemyHealthChanged.Trigger(this);

		UpdateRotCharDest();
		UpdateRotEnemyDest();
		// Snaps both fighters to face each other instantly at the start of the fight.
		UpdateRealCharRot(true);

		// The combat positions are computed after the snap, so they lie across the line between
		// the fighters. The character is offset 1 unit each side and the enemy 1.5 units. Facing
		// +z from the origin, the character's positions are (-1,0,0) and (1,0,0).
		aSelf.SetCombatPositions(new Vector3[]{aSelf.transform.position - aSelf.transform.right,aSelf.transform.position + aSelf.transform.right});
		itsEnemyCombatCurrent.SetCombatPositions(new Vector3[]{itsEnemyCombatCurrent.transform.position - aSelf.transform.right*1.5f,itsEnemyCombatCurrent.transform.position + aSelf.transform.right*1.5f});

		aSelf.itsPositionIDCurrent = aSelf.GetCurrentPositionID();
		if(theEnemy.GetEnemy().itsCombatDistance == BFEnemy.CombatDistance.Near )
		{
			aSelf.SetWeaponEquiped(BFCharacter.eWeaponEquiped.eSword);
		}
		else
		{
			aSelf.SetWeaponEquiped(BFCharacter.eWeaponEquiped.eBow);
		}
		// Within the first second after this start time, CheckAI uses a ratio of 0, which always
		// takes the evade branch. The enemy therefore evades up to three times before it is forced
		// to attack.
		itsNumberOfAttacks = 0;
		itsNumberOfEvades = 0;
		itsCombatStartTime = BFGameController.GetGameTime();
	}

	private IEnumerator WaitPreCombat()
	{
		// Waits one second of scaled time, then switches back to normal play mode.
		yield return new WaitForSeconds(1);
		BFGameController.SetGameMode(BFGameController.GameMode.InGame);
	}

	private void UnSetEnemy()
	{
		Debug.LogWarning("UnsetEnemy()");
		Time.timeScale = 1;
		if(itsEnemyCombatCurrent!=null)
		{
			// Unsubscribing keeps a pooled enemy reused in a later fight from calling these
			// handlers again for each earlier subscription.
			itsEnemyCombatCurrent.EventDamage -= OnEnemyDamage;
			itsEnemyCombatCurrent.EventShot -= OnEnemyShot;
			itsEnemyCombatCurrent.EventProjectileHit -= OnEnemyProjectileHit;
			itsEnemyCombatCurrent=null;
		}
	}

	private void UpdateRotCharDest()
	{
		Transform aSelfTransform = KGFAccessor.GetObject<BFCharacter>().transform;
		// LookRotation uses the full difference vector, so a height difference between the
		// fighters tilts the facing.
		itsCharRotDest = Quaternion.LookRotation(itsEnemyCombatCurrent.transform.position - aSelfTransform.position);
	}

	private void UpdateRotEnemyDest()
	{
		Transform aSelfTransform = KGFAccessor.GetObject<BFCharacter>().transform;
		itsEnemyRotDest = Quaternion.LookRotation(aSelfTransform.position - itsEnemyCombatCurrent.transform.position);
	}

	private void UpdateRealCharRot(bool theInstant)
	{
		Transform aSelfTransform = KGFAccessor.GetObject<BFCharacter>().transform;
		if(theInstant)
		{
			aSelfTransform.transform.rotation = itsCharRotDest;
			itsEnemyCombatCurrent.transform.rotation = itsEnemyRotDest;
		}
		else
		{
			float aRotateSpeed = 300f;
			aSelfTransform.transform.rotation = Quaternion.RotateTowards(aSelfTransform.rotation,itsCharRotDest, aRotateSpeed * Time.deltaTime);
			itsEnemyCombatCurrent.transform.rotation = Quaternion.RotateTowards(itsEnemyCombatCurrent.transform.rotation,itsEnemyRotDest, aRotateSpeed * Time.deltaTime);
			
		}
	}

	private void OnEnemyShot(object theSender,EventArgs theArgs)
	{
		if(itsEnemyCombatCurrent==null)
		{
			return;
		}
		BFCharacter aSelf = KGFAccessor.GetObject<BFCharacter>();
		// Enemy shots fly at the character's long-range destination without following it, and are
		// never kill-at-once.
		ShootLongRange(itsEnemyCombatCurrent.GetWeapon(),aSelf.GetLongRangeDestination(),false,false,false);
		if(!BFGameController.GetArcadeMode())
		{
			// This is the far-combat counterpart of the near hint: slow motion and the evade hint
			// until one far fight has been won.
			if(itsCombatWonFar < 1 && itsEnemyCombatCurrent.itsCombatDistance == BFEnemy.CombatDistance.Far )
			{
				Time.timeScale = 0.3f;
				KGFAccessor.GetObject<BFGUI>().CombatInfoEvade(true);
				itsEvadeNeeded = true;
			}
		}
	}

	private void OnEventMainCharShot(object theSender,EventArgs theArgs)
	{
		if(itsEnemyCombatCurrent==null)
		{
			return;
		}
		BFCharacter aSelf = KGFAccessor.GetObject<BFCharacter>();
		// The character's shots follow the enemy's destination. The kill-shot flag and the
		// kill-at-once flag both come from HasKillShot.
		ShootLongRange(aSelf.GetWeapon(),itsEnemyCombatCurrent.GetLongRangeDestination(),true,itsInventory.HasKillShot(),itsInventory.HasKillShot());
	}
	
	private void OnCharProjectileHit(object theSender,EventArgs theArgs)
	{
		// This is raised by the character's projectile-hit event, so the projectile has struck the
		// character.
		BFProjectileDestination.HitEventArgs aHitArgs = (BFProjectileDestination.HitEventArgs) theArgs;
		BFProjectile aProjectile = aHitArgs.itsProjectile;
		AfterHitCheckMain(aProjectile.itsWeapon);
	}
	

	private void OnEnemyProjectileHit(object theSender,EventArgs theArgs)
	{
		BFProjectileDestination.HitEventArgs aHitArgs = (BFProjectileDestination.HitEventArgs) theArgs;
		BFProjectile aProjectile = aHitArgs.itsProjectile;
		// This is raised by the enemy's event, so the projectile has struck the enemy, and it
		// carries the kill-at-once flag set at launch.
		AfterHitCheckEnemy(aProjectile.itsWeapon,aProjectile.itsKillAtOnce);
	}
		
	private void AfterHitCheckEnemy(BFWeapon theWeapon,bool theKillInstantly)
	{
		if(itsCombatFinished)
		{
			return;	
		}
		if(theKillInstantly)
		{
			// A kill shot applies a flat -10 instead of weapon damage and uses up one kill shot.
			itsEnemyCombatCurrent.ChangeHealth(-10); //skull!
			itsInventory.UseKillShot();
			Debug.LogError("INSTANTIATE SKULL");
			Instantiate(itsOneHitKillEffect,itsEnemyCombatCurrent.transform.position,itsEnemyCombatCurrent.transform.rotation);
			KGFAccessor.GetObject<KGFSoundManager>().PlaySFX("one_hit_kill");
		}
		else
		{
			itsEnemyCombatCurrent.ChangeHealth(-1*theWeapon.itsDamage);
		}
		itsEnemyCombatCurrent.ShowHitEffect(theWeapon);
		EventEnemyHealthChanged.Trigger(this);
		// On zero health, the fight is marked finished before anything else, so further hits and
		// input are ignored. DeferedCombatWon ends the fight five seconds later.
		if(itsEnemyCombatCurrent.GetHealth() == 0 )
		{
			itsCombatFinished = true;
			itsEnemyPosition.transform.position = itsEnemyCombatCurrent.transform.position;
			itsEnemyCombatCurrent.Death();	
			StartCoroutine(DeferedCombatWon());
		}
		else
		{
			itsEnemyCombatCurrent.Hit();	
		}
	}
	
	private void AfterHitCheckMain(BFWeapon theWeapon)
	{
		if(itsCombatFinished)
		{
			return;	
		}
		BFCharacter aSelf = KGFAccessor.GetObject<BFCharacter>();
		// An active shield blocks the whole hit: no health, stamina or time-scale change.
		if(aSelf.GetShieldActive()==false)
		{
			Time.timeScale = 1;
			KGFAccessor.GetObject<BFGUI>().Blood();
			aSelf.ChangeHealth(-1*theWeapon.itsDamage);
			aSelf.ChangeStamina(-1*theWeapon.itsDamageStamina);
			aSelf.ShowHitEffect(theWeapon);
			if(aSelf.GetHealth() == 0 )
			{
				aSelf.Death(BFCharacter.DeathType.Combat);	
				// itsCombatFinished stays true after StopCombat, until the next SetEnemy clears
				// it.
				itsCombatFinished = true;
				StopCombat(false);
			}
			else
			{
				aSelf.Hit();
				Handheld.Vibrate();
				KGFAccessor.GetObject<BFSimulator>().ShakeCamera();
			}
		}
	}

	private void OnEventMainCharDamage(object theSender, EventArgs theArgs)
	{
		if(itsEnemyCombatCurrent==null)
		{
			return;
		}
		BFCharacter aSelf = KGFAccessor.GetObject<BFCharacter>();
		// Precedence makes this (enemy at the attacked position and not evading) or kill shot, so
		// a kill shot hits regardless of position or evasion. Only near fights deal damage here;
		// far damage comes from projectile hits.
		if( itsEnemyCombatCurrent.itsPositionIDCurrent == aSelf.itsAttackPositionIDCurrent && itsEnemyCombatCurrent.GetActiveAction() != BFActionType.Evade ||	
			itsInventory.HasKillShot())
		{
			if(itsEnemyCombatCurrent.itsCombatDistance == BFEnemy.CombatDistance.Near )
			{
				AfterHitCheckEnemy(aSelf.GetWeapon(),itsInventory.HasKillShot());
			}
		}
	}

	private IEnumerator DeferedCombatWon()
	{
		KGFAccessor.GetObject<BFGUI>().CombatInfoAttack(false);
		KGFAccessor.GetObject<BFGUI>().CombatInfoEvade(false);
		// Time scale is restored first, so the five-second wait below is five real seconds.
		// CheckAI stays idle in the cutscene mode.
		Time.timeScale = 1;
		BFCharacter aSelf = KGFAccessor.GetObject<BFCharacter>();
		aSelf.Idle();
		BFGameController.SetGameMode(BFGameController.GameMode.CutsceneEnemyDeath);
		itsKGFOrbitCamSettingsCombatDeadEnemy.Apply();
		yield return new WaitForSeconds(5);
		StopCombat(true);
	}

	private void ShootLongRange(
		BFWeapon theWeapon,
		Transform theDestination,
		bool theMainChar, bool theFollow,bool theKillAtOnce)
	{
		// A weapon without a long-range prefab fires nothing.
		if(theWeapon.itsPrefabLongRange==null)
		{
			return;
		}
		GameObject aArrow = (GameObject)GameObject.Instantiate(theWeapon.itsPrefabLongRange);
		aArrow.transform.position = theWeapon.itsTransformLongRangeStart.position;
		aArrow.transform.LookAt(theDestination.position,Vector3.up);
		BFProjectile aProjectile = aArrow.AddComponent<BFProjectile>();
		aProjectile.itsWeapon = theWeapon;
		aProjectile.itsFromMainChar = theMainChar;
		aProjectile.itsVelocity = theWeapon.itsLongRangeVelocity;
		// The direction is normalized from the weapon's start point to the destination. With
		// follow set, the destination transform is also stored.
		aProjectile.itsDirection = (theDestination.position - theWeapon.itsTransformLongRangeStart.position).normalized;
		if(theFollow)
		{
			aProjectile.itsDestinationFixed = theDestination;
		}
		aProjectile.itsKillAtOnce = theKillAtOnce;
	}


	private void OnEnemyDamage(object theSender,EventArgs theArgs)
	{
		if(itsEnemyCombatCurrent==null)
		{
			return;
		}
		BFCharacter aSelf = KGFAccessor.GetObject<BFCharacter>();
		KGFDebug.Log("DamageSelf: current=" + aSelf.itsPositionIDCurrent + "  hit to="+itsEnemyCombatCurrent.itsAttackPositionIDCurrent);
		// A near enemy attack hits only a character that is not evading and stands on the position
		// the enemy aimed at.
		if(aSelf.GetActiveAction() != BFActionType.Evade && aSelf.itsPositionIDCurrent == itsEnemyCombatCurrent.itsAttackPositionIDCurrent)
		{
			if(itsEnemyCombatCurrent.itsCombatDistance == BFEnemy.CombatDistance.Near )
			{
				AfterHitCheckMain(itsEnemyCombatCurrent.GetWeapon());
			}
		}
	}

	private void CheckAI()
	{
		if(BFGameController.GetGameMode() != BFGameController.GameMode.InGame)
		{
			return;
		}
		if(itsCombatFinished)
		{
			return;	
		}
		if(itsEnemyCombatCurrent == null)
		{
			return;	//might happen in tutorial
		}
		BFCharacter aSelf = KGFAccessor.GetObject<BFCharacter>();
		
		if(!BFGameController.GetArcadeMode())
		{
			// Near tutorial: the attack hint shows while the enemy attacks a position the idle
			// character is not on.
			if(	itsCombatWonNear < 1 && itsEnemyCombatCurrent.itsCombatDistance == BFEnemy.CombatDistance.Near && 
				aSelf.itsActiveAction == BFActionType.None &&
				itsEnemyCombatCurrent.GetActiveAction() == BFActionType.Attack &&
				aSelf.itsPositionIDCurrent != itsEnemyCombatCurrent.itsAttackPositionIDCurrent)
			{
				KGFAccessor.GetObject<BFGUI>().CombatInfoAttack(true);
			}
			if(itsCombatWonFar < 1 && itsEnemyCombatCurrent.itsCombatDistance == BFEnemy.CombatDistance.Far && !itsEvadeNeeded )
			{
				KGFAccessor.GetObject<BFGUI>().CombatInfoAttack(true);
			}
		}
		
		if(itsEnemyCombatCurrent.GetIsIdle()==false ) //only change behave when idle
		{
			return;	
		}


		// aRatio is the chance of taking the attack branch. It is 85% when the character is idle,
		// 50% after the character's attack has dealt damage, 10% before it has, and 40% in other
		// actions.
		float aRatio = 1;
		if(BFGameController.GetGameTime() < itsCombatStartTime + 1.0f )
		{
			aRatio = 0;
		}
		else if(aSelf.itsActiveAction == BFActionType.None)
		{
			aRatio = 0.85f;
		}
		else if(aSelf.itsActiveAction == BFActionType.Attack && aSelf.GetDamageOnAttackAlreadyDone())
		{
			aRatio = 0.5f;
		}
		else if(aSelf.itsActiveAction == BFActionType.Attack && !aSelf.GetDamageOnAttackAlreadyDone())
		{
			aRatio = 0.1f;
		}
		else
		{
			aRatio = 0.4f;
		}
		KGFDebug.Log("ratio:" + aRatio);
		if(UnityEngine.Random.value < aRatio )
		{
			// Streaks are capped at three: a fourth attack choice evades instead and resets the
			// attack counter. The two counters are independent, so an evade choice does not reset
			// the attack count.
			if(itsNumberOfAttacks < 3 )
			{
				AttackEnemy();
				itsNumberOfAttacks++;
			}
			else
			{
				EvadeEnemy();
				itsNumberOfAttacks = 0;
			}
		}
		else
		{
			if(itsNumberOfEvades < 3 )
			{
				EvadeEnemy();
				itsNumberOfEvades ++;
			}
			else
			{
				AttackEnemy();
				itsNumberOfEvades = 0;
			}
		}
	}

	public int GetMaxHealthEnemy()
	{
		// Returns 0 with no enemy in combat. GetHealthEnemy does the same.
		if(itsEnemyCombatCurrent != null )
		{
			return itsEnemyCombatCurrent.itsHealthMax;
		}
		return 0;
	}

	public int GetHealthEnemy()
	{
		if(itsEnemyCombatCurrent != null )
		{
			return itsEnemyCombatCurrent.GetHealth();
		}
		return 0;
	}

	/// <summary>
	/// Zeroes only the win statistics and leaves the pool and any running fight untouched.
	/// </summary>
	public void ResetStats()
	{
		itsCombatWonNear = 0;
		itsCombatWonFar = 0;
		for(int i = 0; i < itsCombatByArcadeMode.Length; i++)
		{
			itsCombatByArcadeMode[i] = 0;
		}
	}

	public void ResetAllEnemies()
	{
		// Unsets the current enemy before resetting each pooled enemy. itsCombatFinished is not
		// changed.
		UnSetEnemy();
		foreach(BFEnemy aEnemy in itsEnemyPool)
		{
			aEnemy.Reset();
		}
	}

	public string Serialize()
	{
		// Writes near then far, for example "2;1". DeSerialize reads them back in the same order.
		// Arcade counts are not included.
		return String.Format("{0};{1}",itsCombatWonNear,itsCombatWonFar); 
	}

	public void DeSerialize(string theData)
	{
		string[] aData = theData.Split(';');
		itsCombatWonNear = int.Parse(aData[0]);
		itsCombatWonFar = int.Parse(aData[1]);
	}

	public bool GetIsTutorialsFinished()
	{
		// Both counts must be above zero. The same counts switch off the slow-motion hints for
		// each distance separately.
		return itsCombatWonFar>0 && itsCombatWonNear>0;
	}

	/// <summary>
	/// The weapon types GetCurrentWeapon can return for near and far combat.
	/// </summary>
	private enum CurrentWeaponType
	{
		Sword,
		Mace,
		Chopper,
		Bow,
		StrongBow
	}
}
