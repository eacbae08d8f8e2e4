/*
 * Drives an endless-runner style level: it moves the player along spline paths tile by tile,
 * handles lane changes, jumps, rolls and turn decisions, and runs a pursuer that kills the player
 * when it catches up. A BFSimulatorLevel owns the tile layout and raises events; the handlers here
 * take pooled tile objects, place them at world positions and hand each tile to the enemy and item
 * simulators. Each frame Update advances lane offset and path progress, reads keys, checks active
 * traps, smooths speed and moves the pursuer. Traps report through TrapEnter and TrapExit, and
 * every death path ends in Die.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class BFSimulator : KGFObject
{
   /// <summary>
   /// Per-difficulty lists of enemy IDs for near and far combat; GenerateRandom picks an entry by
   /// level modulo 4.
   /// </summary>
   [Serializable]
	 public class EnemiesByLevel
   {
     public string[] itsEnemiesNear = new string[]{};
     public string[] itsEnemiesFar = new string[]{};
   }


   /// <summary>
   /// World units per level coordinate: tile positions are LevelToWorld times this, and itsDistance
   /// grows by this much each time the current tile changes.
   /// </summary>
   private const float itsTileSize = 60f;
  /// <summary>
  /// Passed to the BFSimulatorLevel constructor at field initialisation.
  /// </summary>
  public const int itsMaxPreload = 3;

  /// <summary>
  /// Instances created per prefab by PrefillInstanceList, except Start and End tiles which always
  /// get just one.
  /// </summary>
  public int itsPreInstantiateOfType = 2;
  /// <summary>
  /// Toggled by Space in Press; while set, Die returns at once, EnemyEnter starts no combat and
  /// TrapEnter presses the matching key itself.
  /// </summary>
  public int itsCurrentTileID = 1;
  public Camera itsCameraPlay;
  public bool itsTestMode;
  public BFTile[] itsTilePrefabs;
  public Transform itsTransformCharacter;
  public Transform itsTransformCameraRootDefault;
  public Transform itsTranformUpVector;
  public Transform itsTransformCameraLookAt;
  /// <summary>
  /// Actual movement speed, smoothed towards itsSpeedTarget by UpdateCharacterSpeed and read as
  /// world units per second along the path by WalkContinue.
  /// </summary>
  public float itsSpeedCurrent;
  private float itsSpeedTarget;
  public float itsSpeedChangeTime = 1f;
  public float itsSpeedRun = 0.4f;
  public float itsSpeedWalk = 0.15f;
  /// <summary>
  /// Base values that ResetSpeed copies back into itsSpeedRun and itsSpeedWalk.
  /// </summary>
  public float itsSpeedRunDefault;
  public float itsSpeedWalkDefault;
  private float itsSpeedChangeVelocity;
  /// <summary>
  /// Ratio of average to local path length, used by WalkContinue to keep movement even on unevenly
  /// spaced splines.
  /// </summary>
  private float itsSpeedPercentDistortion;
  /// <summary>
  /// Pool members currently placed in the level; GetUnusedTile treats any pooled tile not in this
  /// list as free.
  /// </summary>
  private List<BFTile> itsListTilesInUse = new List<BFTile>();

  /// <summary>
  /// Links a placed tile to its level coordinates and to the turn the player chose on it;
  /// itsTurnChoice stays null until a turn key is accepted or TrapExit picks one.
  /// </summary>
  private class BFTileInstance
  {
    public BFLevel.LevelCoords itsLevelCoords = BFLevel.LevelCoords.zero;
    public BFTile itsTile;
    public LinkDirection? itsTurnChoice;

    public BFTileInstance(BFTile theInstance, BFLevel.LevelCoords theLevelCoords)
    {
      this.itsTile = theInstance;
      this.itsLevelCoords = theLevelCoords;
    }
  }


  public enum SimulatorMode
  {
    Empty,
    Pause,
    Play
  }

  public enum MovementType
  {
    Run,
    Walk,
    Sneak,
    Combat
  }

  /// <summary>
  /// Values are the signed lane offset used by GetAddVector and UpdateSideWalk, so Left is +1 and
  /// Right is -1; PressKeyDefault steps lanes by adding or subtracting 1.
  /// </summary>
  public enum SideWayType
  {
    Left = 1,
    Middle = 0,
    Right = -1,
  }

  public BFInventory itsInventory;
  /// <summary>
  /// World positions of the path the player follows now; itsLastPathList keeps the one before it so
  /// the pursuer can be drawn on the previous path.
  /// </summary>
  private Vector3[] itsCurrentPathList;
  private Vector3[] itsLastPathList;
  private float itsCurrentPathLength;
  /// <summary>
  /// Progress along itsCurrentPathList, kept in 0..1; reaching 1 moves the player to the next tile.
  /// </summary>
  private float itsCurrentPercent;
  private float itsCurrentCameraPercent;
  /// <summary>
  /// Assigned only by OnTileCurrentChanged and cleared by Reset, so methods that dereference it
  /// need a level loaded first.
  /// </summary>
  private BFTileInstance itsTileCurrent;
  private int itsCurrentPathIndex;
  public int itsCurrentTileIndex;
  public float itsDistance;
  /// <summary>
  /// Every tile object instantiated for the pool, used or not; Clear destroys them all.
  /// </summary>
  private List<BFTile> itsListAllTileInstances = new List<BFTile>();
  public BFCharacter itsCharacter;
  public BFSimulatorEnemies itsSimulatorEnemies;
  public BFSimulatorItems itsSimulatorItems;
  public BFGUI itsGUI;

  public KGFSoundManager itsSoundManager;
  public string itsSoundAccelerate = "char_accelerate";
  public string itsSoundDecelerate = "char_decelerate";
  public string itsSoundLeftRight = "sfx_johnhunt_roll_leftright";

  /// <summary>
  /// The level model; its events are bound in Start, so it must not be replaced after Start runs.
  /// </summary>
  private BFSimulatorLevel itsLevel = new BFSimulatorLevel(itsMaxPreload);
  private SimulatorMode itsSimulatorMode;
  /// <summary>
  /// Polled with GetKeyDown in InputCheck; WASD are mapped to arrow keys in Press.
  /// </summary>
  private KeyCode[] itsKeysToCheck = {
		KeyCode.LeftArrow,
		KeyCode.RightArrow,
		KeyCode.UpArrow,
		KeyCode.DownArrow,
		KeyCode.Space,
		KeyCode.W,
		KeyCode.A,
		KeyCode.S,
		KeyCode.D
	};

  public int itsTileIndexMaxTutorial = 10;

  /// <summary>
  /// Set when an attempt to place best items failed, so the next added tile tries again even if the
  /// tile index is not a multiple of 10.
  /// </summary>
  private bool itsRememberBestItemPlacement;
  /// <summary>
  /// Tile index of the last successful best-item placement, which stops a second placement while
  /// the player is still on that index.
  /// </summary>
  private int itsRememberLastBestItemPlacement;
  private BFLevel.LevelCoords itsStartPoint;
  private bool itsAutopilotActiveSave;
  private GameObject itsGOFloorCollider;
  /// <summary>
  /// Per-tile flag so the half-way cleanup in WalkContinue runs once per tile; it is cleared when
  /// the next tile starts.
  /// </summary>
  private bool itsCleanupDone;
  /// <summary>
  /// Current lateral offset in lane units between -1 and 1, moved towards itsSideWalkDistanceDest
  /// by UpdateSideWalk.
  /// </summary>
  private float itsSideWalkDistance;
  private SideWayType itsSideWalkDistanceDest;
  private float itsSideWalkChangeSpeed = 5f;
  /// <summary>
  /// Roll angle in degrees applied around z to the camera root, the character and the up-vector
  /// transform.
  /// </summary>
  private float itsUpAngle;
  private float itsUpAngleDest;
  private float itsUpAngleSpeed;
  private float itsUpAngleTime = 0.2f;
  public BFTrap itsTrapActive;
  private bool itsDeferedJump;
  private bool itsDeferedSlide;
  private bool itsDeadOnPathEnd;
  private int itsEnemyCount;
  public Transform itsTransformEnemy;
  private Vector3[] itsEnemyFirstPath;
  public bool itsEnemyStarted;
  /// <summary>
  /// Pursuer position measured in tiles, on the same scale as itsCurrentTileIndex;
  /// GetEnemyWorldPercent divides it by the level length.
  /// </summary>
  public float itsEnemyWorld;
  private float itsEnemySpeed;
  public rotate itsRotateDefaultDeath;
  private MovementType itsMovementType = MovementType.Walk;
  /// <summary>
  /// Set through SetMaxWalkMode; while true UpdateCharacterSpeed keeps the character walking.
  /// </summary>
  private bool itsMaxModeWalk;
  private bool itsSideWayChangeAllowed = true;


  /// <summary>
  /// Position of the last tile removed from the level, where ResetToLastTileStart places a Start
  /// tile after a respawn.
  /// </summary>
  private Vector3 itsLastTilePos;
  private BFTile itsTileStart;

  public EnemiesByLevel[] itsEnemiesByLevel = new EnemiesByLevel[4];

  public KGFDelegate EventLevelFinished = new KGFDelegate();

  private void Start()
  {
    // Binding must happen before any level is loaded, since LoadLevel and GenerateRandom rely on
    // OnTileCurrentChanged having set itsTileCurrent.
    this.itsLevel.EventTileAdded += this.OnTileAdded;
    this.itsLevel.EventTileRemoved += this.OnTileRemoved;
    this.itsLevel.EventTileCurrentChanged += this.OnTileCurrentChanged;
    this.itsLevel.EventLevelFinished += this.OnLevelFinished;

    this.itsSimulatorItems.SetLevel(this.itsLevel);
    this.itsSimulatorEnemies.SetLevel(this.itsLevel);
    this.itsSimulatorEnemies.EventCombatEndOK += this.OnCombatEndOK;
    this.itsSimulatorEnemies.EventCombatEndDead += this.OnCombatEndDead;
  }

  private void Update()
  {
    // Lane offset and path progress advance before input is read, so a key press this frame
    // affects movement from the next frame.
    if (BFGameController.GetGameMode() == BFGameController.GameMode.InGame)
    {
      this.UpdateSideWalk();
      this.WalkContinue();
    }

    this.InputCheck();
    if (BFGameController.GetGameMode() == BFGameController.GameMode.InGame)
    {
      this.UpdateTrap();
      this.UpdateCharacterSpeed();
      this.UpdateEnemy();
    }

    // The pursuer is hidden in pause and shop; UpdateEnemyPosition turns it back on when it is in
    // range.
    if ((BFGameController.GetGameMode() == BFGameController.GameMode.MenuPause || BFGameController.GetGameMode() == BFGameController.GameMode.Shop))
    {
      itsTransformEnemy.gameObject.SetActive(false);
    }
    
    CheckForEnemyStart();
  }

  private void CheckForEnemyStart()
  {
    if (BFGameController.GetGameMode() == BFGameController.GameMode.InGame)
    {
        // In the Fight arcade mode the pursuer never starts.
        if (BFGameController.GetArcadeMode() && BFGameController.itsArcadeModeType == BFLevel.ArcadeModeType.Fight) {
          return;
        }

      // The pursuer starts half a second after the game start time; ResetToLastTileStart resets
      // that time, so after a respawn it waits again.
      if (!this.itsEnemyStarted && BFGameController.GetGameTime() > BFGameController.GetGameStartTime() + 0.5f)
      {
        KGFDebug.Log("Enemy started :" + BFGameController.GetGameTime() + "//" + BFGameController.GetGameStartTime());
        this.StartEnemy();
      }
    }
  }

  private void OnCombatEndOK(object theSender, EventArgs theArgs)
  {
    BFGameController.SetGameMode(BFGameController.GameMode.InGame);
    this.SetModeCharacter(MovementType.Run);
  }

  private void OnCombatEndDead(object theSender, EventArgs theArgs)
  {
    this.Die(0f, true);
  }

  /// <summary>
  /// Places a newly added level tile: takes a pooled instance, records it under its level
  /// coordinates, lets enemies and items populate it, and updates arcade achievements.
  /// </summary>
  private void OnTileAdded(object theSender, EventArgs theArgs)
  {
    BFSimulatorLevel.TileEventArgs eventArgs = (BFSimulatorLevel.TileEventArgs) theArgs;
    // Level coordinates are scaled by itsTileSize to world units; a variation below zero makes
    // AddTile choose one at random.
    BFTile tile = this.AddTile(eventArgs.itsType, eventArgs.itsVariation, true, BFLevel.LevelToWorld(eventArgs.itsPositionPlayer) * itsTileSize, eventArgs.itsRot, eventArgs.itsMirrored);
    this.itsListTilesInUse.Add(tile);
    BFTileInstance instance = new BFTileInstance(tile, eventArgs.itsPositionLevel);
    this.itsLevel.SetData(eventArgs.itsPositionLevel, instance);
    this.itsSimulatorEnemies.AddEnemies(eventArgs.itsPositionLevel, tile);
    this.itsSimulatorItems.AddItems(eventArgs.itsPositionLevel, tile);

    // Best items are tried when the player's tile index is a multiple of 10, or again after a
    // failed try. Example: at index 10 a successful placement stores 10, so tiles added while
    // still at 10 get none; a failure sets the retry flag for the next added tile. At the start
    // both index and stored value are 0, so no best items appear on tile 0.
    if (GetCurrentTileIndex() != itsRememberLastBestItemPlacement)
    {
      if (GetCurrentTileIndex() % 10 == 0 || itsRememberBestItemPlacement)
      {
        itsRememberBestItemPlacement = false;

        if (!itsSimulatorItems.AddBestItems(eventArgs.itsPositionLevel, tile))
        {
          itsRememberBestItemPlacement = true;
        }
        else
        {
          itsRememberLastBestItemPlacement = GetCurrentTileIndex();
        }
      }
    }

    // Coin and distance achievements are reported for the active arcade type each time a tile is
    // added.
    if (BFGameController.GetArcadeMode())
    {
      if (BFGameController.itsArcadeModeType == BFLevel.ArcadeModeType.Mix)
        {
          BFAchievements.ArcadeMixCollectCoins((int) itsInventory.GetCoinsCollectedAll());

          int maxDistance = (int) KGFAccessor.GetObject<BFGameController>().GetDistance();
          BFAchievements.ArcadeMixDistance(maxDistance);
        }
        else if (BFGameController.itsArcadeModeType == BFLevel.ArcadeModeType.Fight)
        {
          BFAchievements.ArcadeFightCollectCoins((int) itsInventory.GetCoinsCollectedAll());

          int maxDistance = (int) KGFAccessor.GetObject<BFGameController>().GetDistance();
          BFAchievements.ArcadeFightDistance(maxDistance);
        }
        else if (BFGameController.itsArcadeModeType == BFLevel.ArcadeModeType.Run)
        {
          BFAchievements.ArcadeRunCollectCoins((int) itsInventory.GetCoinsCollectedAll());

          int maxDistance = (int) KGFAccessor.GetObject<BFGameController>().GetDistance();
          BFAchievements.ArcadeRunDistance(maxDistance);
        }
    }

  }

  /// <summary>
  /// Returns a tile to the pool: its position is remembered for respawns, it is reset and hidden,
  /// and it leaves the in-use list so GetUnusedTile can hand it out again.
  /// </summary>
  private void OnTileRemoved(object theSender, EventArgs theArgs)
  {
    BFSimulatorLevel.TileEventArgs eventArgs = (BFSimulatorLevel.TileEventArgs) theArgs;
    BFTileInstance data = (BFTileInstance) this.itsLevel.GetData(eventArgs.itsPositionLevel);
    if (data != null)
    {
      this.itsLastTilePos = data.itsTile.transform.position;
        data.itsTile.Reset();
        data.itsTile.Hide();
        this.itsListTilesInUse.Remove(data.itsTile);
        this.itsSimulatorEnemies.RemoveEnemies(eventArgs.itsPositionLevel);
        this.itsSimulatorItems.RemoveItems(eventArgs.itsPositionLevel);
    }
    else
    {
      Debug.LogError("could not find data for tile with coords=" + eventArgs.itsPositionLevel);
    }
  }

  /// <summary>
  /// Switches the player onto the new current tile, always starting on its first path with index 0.
  /// </summary>
  private void OnTileCurrentChanged(object theSender, EventArgs theArgs)
  {
    BFSimulatorLevel.TileEventArgs eventArgs = (BFSimulatorLevel.TileEventArgs) theArgs;
    KGFDebug.Log("Tile current changed :" + eventArgs.itsPositionPlayer + "/" + eventArgs.itsType);
    this.itsTileCurrent = (BFTileInstance) this.itsLevel.GetData(eventArgs.itsPositionLevel);
    this.itsCurrentPathIndex = 0;
    this.CachePlayerPath(this.itsTileCurrent.itsTile.itsPaths[0].itsPoints, false);
    // itsDistance counts one tile length per change, independent of the path actually walked.
    this.itsDistance += itsTileSize;
    this.itsInventory.TileMovedToNext();

    if (BFGameController.GetGameMode() == BFGameController.GameMode.InGame && BFGameController.GetArcadeMode())
    {
      // Arcade progress is saved on every tile change during play.
      KGFAccessor.GetObject<BFSerializer>().SaveArcade();
    }
  }

  private void OnLevelFinished(object theSender, EventArgs theArgs)
  {
    // Reaching the end of the level only counts as finishing when the current tile is an End tile;
    // otherwise the player is put at the path end and killed.
    if ((this.itsTileCurrent != null) && (this.itsTileCurrent.itsTile.itsType == BFLevel.TileType.End))
    {
      this.EventLevelFinished.Trigger(this);
      this.SetSimulatorMode(SimulatorMode.Pause);
    }
    else
    {
      this.itsCurrentPercent = 1f;
      this.UpdateCurrentCharacterPosition();
      this.Die(0f, true);
    }
  }

  public void SetSimulatorMode(SimulatorMode theMode)
  {
    this.itsSimulatorMode = theMode;
    this.UpdateCharacter();
  }

  /// <summary>
  /// Restores default speeds; in arcade mode the run speed grows by 5 for every four arcade levels.
  /// Example: level 9 gives 9 / 4 = 2, so run speed is the default plus 10.
  /// </summary>
  public void ResetSpeed()
  {
    this.itsSpeedRun = this.itsSpeedRunDefault;
    this.itsSpeedWalk = this.itsSpeedWalkDefault;

    if (BFGameController.GetArcadeMode())
    {
      int level = KGFAccessor.GetObject<BFGameController>().GetArcadeModeLevel() / 4;
      this.itsSpeedRun = this.itsSpeedRunDefault + (5 * level);
    }
  }

  public SimulatorMode GetSimulatorMode()
  {
    return this.itsSimulatorMode;
  }

	/// <summary>
	/// Clear and PrefillInstanceList must run before Deserialize so tile events find a fresh pool;
	/// afterwards itsTileCurrent must be set, or the path cache below fails.
	/// </summary>
	public void LoadLevel(string theLevel, BFLevel.LevelCoords theStartPoint)
  {
    this.Clear();
    this.PrefillInstanceList();
    this.itsStartPoint = theStartPoint;
    this.itsLevel.Deserialize(theLevel, theStartPoint);
    this.itsCurrentPathIndex = 0;
    this.CachePlayerPath(this.itsTileCurrent.itsTile.itsPaths[0].itsPoints, false);
    // Only when starting at the level's first tile does the pursuer get the first path to run
    // along; otherwise it is placed relative to the player.
    if (theStartPoint == this.itsLevel.GetFirstTilePosition())
    {
      this.itsEnemyFirstPath = this.itsCurrentPathList;
    }
    else
    {
      this.itsEnemyFirstPath = null;
    }
    this.SetModeCharacter(MovementType.Run);
    this.UpdateCurrentCharacterPosition();
  }

  /// <summary>
  /// Also tells the game controller whether combat mode is on, which InputCheck reads.
  /// </summary>
  public void SetModeCharacter(MovementType theType)
  {
    this.itsMovementType = theType;
    this.UpdateCharacter();
    BFGameController.SetCombatMode(this.itsMovementType == MovementType.Combat);
  }

  /// <summary>
  /// Destroys every pooled tile, not just hidden ones, so the pool is rebuilt by
  /// PrefillInstanceList on the next load.
  /// </summary>
  public void Clear()
  {
    this.itsSimulatorEnemies.Clear();
    this.itsLevel.Clear();
    this.Reset();
    foreach (BFTile tile in this.itsListAllTileInstances)
    {
      UnityEngine.Object.Destroy(tile.gameObject);
    }

    this.itsListAllTileInstances.Clear();
    this.itsListTilesInUse.Clear();
    this.itsSimulatorMode = SimulatorMode.Empty;
  }

  /// <summary>
  /// Runs each in-game frame: handles autopilot toggling, switches between Run and Walk from
  /// stamina and walk settings, and eases the speed towards its target.
  /// </summary>
  private void UpdateCharacterSpeed()
  {
    if (this.itsInventory != null)
    {
      bool autoPilot = this.itsInventory.GetIsAutoPilot();
      if (autoPilot != this.itsAutopilotActiveSave)
      {
        this.itsAutopilotActiveSave = autoPilot;
        // When autopilot turns off, speed and SmoothDamp velocity drop to zero so the character
        // accelerates again from standstill.
        if (!this.itsAutopilotActiveSave)
        {
          this.itsSpeedCurrent = (this.itsSpeedChangeVelocity = 0f);
        }
      }
    }
    // Zero stamina, forced walk or walking chosen with the speed button switches Run to Walk.
    // Otherwise any stamina left switches Walk back to Run. Combat is left alone in both cases.
    if ((this.itsCharacter.GetStamina() == 0f) || (this.itsMaxModeWalk) || (this.itsGUI && !this.itsGUI.itsModeFast))
    {
      if (this.itsMovementType == MovementType.Run)
      {
        if (BFGameController.GetGameMode() == BFGameController.GameMode.InGame)
        {
          itsSoundManager.PlaySFX(itsSoundDecelerate);
        }

        this.SetModeCharacter(MovementType.Walk);
        if (this.itsGUI)
        {
          // The exhausted music is only started when switching to walk, and only if a GUI is
          // assigned.
          this.itsSoundManager.Reset(this.itsGUI.itsMusicExhausted);
          this.itsGUI.UpdateMusic();
        }
      }
    }
    else if (((this.itsCharacter.GetStamina() > 0f) && (this.itsMovementType == MovementType.Walk)) && (! this.itsMaxModeWalk))
    {
      if (BFGameController.GetGameMode() == BFGameController.GameMode.InGame)
      {
        this.itsSoundManager.PlaySFX(this.itsSoundAccelerate);
      }

      this.SetModeCharacter(MovementType.Run);
      if (this.itsGUI)
      {
        this.itsGUI.UpdateMusic();
      }
    }
    // SmoothDamp reaches the target over about itsSpeedChangeTime seconds; the new speed is pushed
    // to the character only while it still changes.
    if (this.itsSpeedCurrent != this.itsSpeedTarget)
    {
      this.itsSpeedCurrent = Mathf.SmoothDamp(this.itsSpeedCurrent, this.itsSpeedTarget, ref this.itsSpeedChangeVelocity, this.itsSpeedChangeTime);
      this.itsCharacter.SetVelocity(this.itsSpeedCurrent);
    }
  }

  /// <summary>
  /// Picks animation and target speed from the simulator mode and movement type; outside Play the
  /// character idles and both speeds are zeroed so it stops at once.
  /// </summary>
  private void UpdateCharacter()
  {
    if (this.itsSimulatorMode == SimulatorMode.Play)
    {
      if (this.itsMovementType == MovementType.Walk)
      {
        this.itsCharacter.Walk();
        this.itsSpeedTarget = this.itsSpeedWalk;
      }
      else if (this.itsMovementType == MovementType.Run)
      {
        this.itsCharacter.Run();
        this.itsSpeedTarget = this.itsSpeedRun;
      }
      else if (this.itsMovementType == MovementType.Combat)
      {
        this.itsCharacter.Idle();
        this.itsSpeedTarget = 0f;
        this.itsSpeedCurrent = 0f;	// added because char stopped for a second. looked odd.
      }
    }
    else
    {
      this.itsCharacter.Idle();
      this.itsSpeedCurrent = 0f;
      this.itsSpeedTarget = 0f;
    }
  }

  /// <summary>
  /// While autopilot drives the game, keys are ignored, except in combat, where the controller's
  /// combat flag lets them through.
  /// </summary>
  private void InputCheck()
  {
    if (BFGameController.GetGameMode() == BFGameController.GameMode.InGame && !BFGameController.GetCombatMode())
    {
      if (this.itsInventory != null && this.itsInventory.GetIsAutoPilot())
      {
        return;
      }
    }
    for (int i = 0; i < itsKeysToCheck.Length; i++)
    {
      if (Input.GetKeyDown(itsKeysToCheck[i]))
      {
        this.Press(itsKeysToCheck[i]);
      }
    }
  }

  /// <summary>
  /// Used in test mode to answer a trap automatically; a TurnLeftRight trap is always taken to the
  /// left.
  /// </summary>
  private void PressCorrectKey()
  {
    if (this.itsTrapActive.itsType == BFTrap.TrapType.TurnLeft || this.itsTrapActive.itsType == BFTrap.TrapType.TurnLeftRight)
    {
      this.Press(KeyCode.LeftArrow);
    }
    else if (this.itsTrapActive.itsType == BFTrap.TrapType.TurnRight)
    {
      this.Press(KeyCode.RightArrow);
    }
    else if (this.itsTrapActive.itsType == BFTrap.TrapType.Jump)
    {
      this.Press(KeyCode.UpArrow);
    }
    else if (this.itsTrapActive.itsType == BFTrap.TrapType.Slide)
    {
      this.Press(KeyCode.DownArrow);
    }
  }

  /// <summary>
  /// Routes a key by game mode: tutorial screens get it in Tutorial mode, and in game it goes to
  /// combat, or to the active trap, falling back to lane change, jump or roll if the trap did not
  /// accept it.
  /// </summary>
  public void Press(KeyCode theKey)
  {
    if (theKey == KeyCode.W)
    {
      theKey = KeyCode.UpArrow;
    }
    if (theKey == KeyCode.A)
    {
      theKey = KeyCode.LeftArrow;
    }
    if (theKey == KeyCode.S)
    {
      theKey = KeyCode.DownArrow;
    }
    if (theKey == KeyCode.D)
    {
      theKey = KeyCode.RightArrow;
    }
    if (theKey == KeyCode.Space)
    {
      this.itsTestMode = !this.itsTestMode;
    }
    if (BFGameController.GetGameMode() == BFGameController.GameMode.Tutorial)
    {
      this.itsGUI.itsTutorial.PressKey(theKey);
    }
    if (BFGameController.GetGameMode() == BFGameController.GameMode.InGame)
    {
      if (this.itsMovementType == MovementType.Combat)
      {
        this.itsSimulatorEnemies.PressKey(theKey);
      }
      else if (!PressKeyTrap(theKey))
      {
        this.PressKeyDefault(theKey);
      }
    }
  }

  /// <summary>
  /// Returns true only when the key answers the active trap; that clears itsTrapActive, so TrapExit
  /// no longer treats it as unanswered. Any other key returns false and falls through to
  /// PressKeyDefault.
  /// </summary>
  private bool PressKeyTrap(KeyCode theKey)
  {
    if (this.itsTrapActive == null)
    {
      return false;
    }

    switch (theKey)
    {
      case KeyCode.LeftArrow:
        if (this.itsTrapActive.itsType == BFTrap.TrapType.TurnLeft || this.itsTrapActive.itsType == BFTrap.TrapType.TurnLeftRight)
        {
          // The turn is stored in the level and on the tile instance; TrapExit reads the tile's
          // choice to switch paths.
          this.itsLevel.SetDecision(this.itsTileCurrent.itsLevelCoords, LinkDirection.Left);
          this.itsTileCurrent.itsTurnChoice = LinkDirection.Left;
          this.itsTrapActive = null;
          this.itsSoundManager.PlaySFX(this.itsSoundLeftRight);
          return true;
        }
        break;
      case KeyCode.RightArrow:
        if (this.itsTrapActive.itsType == BFTrap.TrapType.TurnRight || this.itsTrapActive.itsType == BFTrap.TrapType.TurnLeftRight)
				{
					this.itsLevel.SetDecision(this.itsTileCurrent.itsLevelCoords, LinkDirection.Right);
					this.itsTileCurrent.itsTurnChoice = LinkDirection.Right;
					this.itsTrapActive = null;
					this.itsSoundManager.PlaySFX(this.itsSoundLeftRight);
					return true;
				}
				break;
			case KeyCode.UpArrow:
				if( this.itsTrapActive.itsType == BFTrap.TrapType.Jump )
				{
					// A jump trap is only cleared while running; in walk mode the jump is refused
					// and the trap stays active.
					if( this.itsMovementType == MovementType.Run )
            {
              this.itsCharacter.Jump();
              this.itsTrapActive = null;
              return true;
            }
            Debug.LogWarning("could not jump because walk mode active");
          }
          else
          {
            Debug.LogWarning("wrong trap -> not jumping");
          }
          break;
        case KeyCode.DownArrow:
          if (this.itsTrapActive.itsType == BFTrap.TrapType.Slide)
				{
					this.itsCharacter.Roll();
					this.itsTrapActive = null;
					return true;
				}
				
				Debug.LogWarning("wrong trap -> not sliding");
				break;
		}
		return false;
	}

  private void Die(float theDirectionThrow, bool theAddFloor)
  {
    this.Die(theDirectionThrow, theAddFloor, false);
  }

  /// <summary>
  /// Turns the character into a ragdoll, throws or pushes it, stops all movement and reports the
  /// death to the controller and character. theDirectionThrow scales the push along the character's
  /// forward axis; negative values push backwards.
  /// </summary>
  private void Die(float theDirectionThrow, bool theAddFloor, bool theFollower)
  {
    if (this.itsTestMode)
    {
      return;
    }

    KGFDebug.Log("Die");

    // A flat 30 by 30 collider at the character's feet gives the ragdoll ground to land on; Reset
    // and ResetToLastTileStart destroy it.
    if (theAddFloor)
    {
      this.itsGOFloorCollider = new GameObject("FloorCollider");
      this.itsGOFloorCollider.transform.position = this.itsTransformCharacter.position;
      BoxCollider collider = this.itsGOFloorCollider.AddComponent<BoxCollider>();
      collider.size = new Vector3(30f, 0.1f, 30f);
    }
    
    this.itsCharacter.SetRagDollMode(true);
    // Being caught by the pursuer uses a strong push (120 per unit of direction); other deaths
    // with a non-zero direction get a rotating velocity of 12 per unit instead.
    if (theFollower)
    {
      this.itsCharacter.PushDir(this.itsCharacter.transform.forward * 120f * theDirectionThrow);
    }
    else if (theDirectionThrow != 0f)
    {
      this.itsCharacter.SetVelocityRotate(this.itsCharacter.transform.forward * 12f * theDirectionThrow);
    }
    
    this.itsSpeedCurrent = 0f;
    this.itsSpeedTarget = 0f;
    KGFAccessor.GetObject<BFGameController>().Die(theFollower);
    KGFAccessor.GetObject<BFCharacter>().Death(BFCharacter.DeathType.Fall);
  }

  /// <summary>
  /// Returns per-run state to its start values: lane middle, no roll, zero distance and tile index,
  /// pursuer hidden and stopped, character at the origin and out of ragdoll mode.
  /// </summary>
  public void Reset()
  {
    this.itsRememberBestItemPlacement = false;
    this.itsRememberLastBestItemPlacement = 0;
    this.itsUpAngleDest = (this.itsUpAngle = 0f);
    this.itsMaxModeWalk = false;
    this.itsDistance = 0f;
    this.itsEnemyFirstPath = null;
    if (this.itsTransformEnemy != null)
    {
      this.itsTransformEnemy.gameObject.SetActive(false);
    }

    this.itsEnemyStarted = false;
    this.itsEnemyWorld = 0f;
    this.itsCurrentTileIndex = 0;
    this.itsDeadOnPathEnd = false;
    this.itsSideWalkDistanceDest = SideWayType.Middle;
    this.itsSideWalkDistance = (int) this.itsSideWalkDistanceDest;
    if (this.itsGOFloorCollider != null)
    {
      UnityEngine.Object.Destroy(this.itsGOFloorCollider);
    }

    this.SetModeCharacter(MovementType.Run);
    this.itsCharacter.SetRagDollMode(false);
    this.itsCurrentPercent = 0f;
    this.itsTileCurrent = null;
    this.itsTransformCharacter.localEulerAngles = Vector3.zero;
    this.itsTransformCharacter.position = Vector3.zero;
    this.ProhibitSideWayChange(false);
    // The global sideways rule is reset to All, so every lane can be chosen again.
    BFChangeAllowedSideways.itsAllowedSideWaysAll = BFChangeAllowedSideways.AllowedSidewaysType.All;
  }

  /// <summary>
  /// Random.Range with integers excludes the upper bound, so every prefab of the type can be
  /// chosen; an empty result would have no index to read.
  /// </summary>
  private int GetRandomVariation(BFLevel.TileType theTileType)
  {
    BFTile[] arrayOfType = this.GetTilePrefabsByType(theTileType);
    return arrayOfType[UnityEngine.Random.Range(0, arrayOfType.Length)].itsVariation;
  }

  private BFTile[] GetTilePrefabsByType(BFLevel.TileType theTileType)
  {
    List<BFTile> list = new List<BFTile>();
    for (int i = 0; i < this.itsTilePrefabs.Length; i++)
    {
      if (this.itsTilePrefabs[i].itsType == theTileType)
      {
        list.Add(this.itsTilePrefabs[i]);
      }
    }
    return list.ToArray();
  }

  /// <summary>
  /// Returns the first prefab matching both type and variation, or null after logging an error.
  /// </summary>
  private BFTile GetTilePrefabByType(BFLevel.TileType theTileType, int theVariation)
  {
    for (int i = 0; i < this.itsTilePrefabs.Length; i++)
    {
      if ((this.itsTilePrefabs[i].itsType == theTileType) && (this.itsTilePrefabs[i].itsVariation == theVariation))
      {
        return this.itsTilePrefabs[i];
      }
    }
    Debug.LogError("Cannot get tile with theTileType: " + theTileType + " theVariation: " + theVariation);
    return null;
  }

  /// <summary>
  /// Linear search over the pool for a matching instance not in use; null means a new instance is
  /// needed.
  /// </summary>
  private BFTile GetUnusedTile(BFLevel.TileType theTileType, int theVariation)
  {
    for (int i = 0; i < this.itsListAllTileInstances.Count; i++)
    {
      BFTile tile = this.itsListAllTileInstances[i];
      if ((tile.itsType == theTileType) && (tile.itsVariation == theVariation) && (! this.itsListTilesInUse.Contains(tile)))
      {
        return tile;
      }
    }
    return null;
  }

  /// <summary>
  /// Gets a tile from the pool or instantiates its prefab, then places, rotates around y, shows and
  /// mirrors it. New instances are parented to this object and added to the pool list.
  /// </summary>
  private BFTile AddTile(BFLevel.TileType theTileType, int theVariation, bool theAnimated, Vector3 the3DCoords, float theRot, bool theMirrored)
  {
    if (theVariation < 0)
    {
      theVariation = this.GetRandomVariation(theTileType);
    }
    BFTile unusedTile = this.GetUnusedTile(theTileType, theVariation);
    if (unusedTile == null)
    {
      BFTile tilePrefabByType = this.GetTilePrefabByType(theTileType, theVariation);
      if (tilePrefabByType != null)
      {
        GameObject tileObject = (GameObject) UnityEngine.Object.Instantiate(tilePrefabByType.gameObject);
				BFTile tile = tileObject.GetComponent<BFTile>();
				tile.transform.parent = base.transform;
				this.itsListAllTileInstances.Add(tile);
				unusedTile = tile;
			}
			else
			{
				Debug.LogError("could not find prefab of type:" + theTileType );
			}
		}
		if (unusedTile != null)
		{
			unusedTile.transform.position = the3DCoords;
			unusedTile.transform.eulerAngles = new Vector3(0f, theRot, 0f);
			unusedTile.Show();
		}
		unusedTile.itsMirrored = theMirrored;
		// Mirroring flips the tile on its local x axis; the flag is also kept on the tile for
		// ResetToLastTileStart.
		if (theMirrored)
		{
			unusedTile.transform.localScale = new Vector3(-1f, 1f, 1f);
		}
		else
		{
			unusedTile.transform.localScale = new Vector3(1f, 1f, 1f);
		}
		return unusedTile;
	}

	/// <summary>
	/// Copies the path points' world positions into an array and stores its spline length. With
	/// theAddCharPos the path starts at the character's current position, so switching paths
	/// mid-tile does not make it jump.
	/// </summary>
	private void CachePlayerPath(IEnumerable<Transform> thePath, bool theAddCharPos)
	{
		List<Vector3> list = new List<Vector3>();
		if (theAddCharPos)
		{
			list.Add(this.itsTransformCharacter.position);
		}
		foreach (Transform point in thePath)
		{
			list.Add(point.position);
		}
		// The previous array is kept for UpdateEnemyPosition, which draws the pursuer on the old
		// path while it is still behind the current path start.
		this.itsLastPathList = this.itsCurrentPathList;
		this.itsCurrentPathList = list.ToArray();
		this.itsCurrentPathLength = iTween.PathLength(this.itsCurrentPathList) ;
	}

  public float GetCurrentSpeed()
  {
    // Autopilot moves the player 1.7 times faster than the smoothed speed.
    if (this.itsInventory.GetIsAutoPilot())
    {
      return (this.itsSpeedCurrent * 1.7f);
    }
    return this.itsSpeedCurrent;
  }

  /// <summary>
  /// Advances the player along the current path and handles tile ends; it returns early when not in
  /// game, when stopped, with no current tile, or in combat.
  /// </summary>
  private void WalkContinue()
  {
    if (BFGameController.GetGameMode() != BFGameController.GameMode.InGame)
    {
      return;
    }
    if (this.itsSpeedCurrent == 0f)
    {
      return;
    }
    if (this.itsTileCurrent == null)
    {
      return;
    }
    if (this.itsMovementType == MovementType.Combat)
    {
      return;
    }
    if (this.itsTileCurrent != null)
    {
      if (this.itsCurrentPercent < 1f)
      {
        // This samples the chord over the next 1% of the spline. If the spline is locally shorter
        // than its average, averageLength/chordLength exceeds 1 and progress speeds up. The factor is only
        // refreshed while below 1, so the last value is kept at the end.
        float chordLength = Vector3.Distance(iTween.PointOnPath(this.itsCurrentPathList, this.itsCurrentPercent), iTween.PointOnPath(this.itsCurrentPathList, this.itsCurrentPercent + 0.01f));
        float averageLength = this.itsCurrentPathLength * 0.01f;
        this.itsSpeedPercentDistortion = averageLength / chordLength;
      }
      // Speed is world units per second, so dividing by the path length gives a fraction. Example:
      // speed 12, path length 60 and a 0.02 s frame give 0.004, then scaled by the distortion
      // factor.
      float step = (Time.deltaTime * this.GetCurrentSpeed()) / this.itsCurrentPathLength;
      this.itsCurrentPercent = Mathf.Clamp(this.itsCurrentPercent + step * this.itsSpeedPercentDistortion, 0f, 1f);
    }
    // Once past the middle of a tile the oldest level tile is removed and a Start tile shown by a
    // respawn is hidden again.
    if ((this.itsCurrentPercent > 0.5f) && (! this.itsCleanupDone))
    {
      this.itsCleanupDone = true;
      this.itsLevel.RemoveLast();
      if ((this.itsTileStart != null) )
      {
        this.itsTileStart.Hide();
        this.itsTileStart.Reset();
      }
    }
    if (this.itsCurrentPercent == 1f)
    {
      if (this.itsDeadOnPathEnd)
      {
        this.Die(-0.5f, true);
      }
      else
      {
        // On reaching the path end, progress and the cleanup flag reset and the level moves on;
        // the tile index counts tiles passed.
        this.itsCurrentPercent = 0f;
        this.itsCleanupDone = false;
        this.itsLevel.MoveNext();
        this.itsCurrentTileIndex++;

        // The tutorial end screen is shown when the tile index reaches itsTileIndexMaxTutorial, 10
        // by default.
        if (itsCurrentTileIndex == itsTileIndexMaxTutorial)
        {
          this.itsGUI.itsTutorial.ShowTutorialScreen(100, String.Empty, "This is the end of tutorials", null, null, BFGUITutorial.TutorialFixedAnimation.None, false, 3, true, false);
        }
      }
    }
    this.UpdateCurrentCharacterPosition();
  }

  /// <summary>
  /// Handles keys no trap took: arrows move the lane target one step within Left..Right, Up jumps
  /// and Down rolls. Lane changes are ignored while ProhibitSideWayChange(true) is in effect.
  /// </summary>
  private void PressKeyDefault(KeyCode theKey)
  {
    if (! itsSideWayChangeAllowed)
    {
      return;
    }
    SideWayType? sideWay = null;
    switch (theKey)
    {
      case KeyCode.RightArrow:
        // RightArrow lowers the signed lane value. Example: from Middle (0) it gives Right (-1);
        // at Right no new lane is produced.
        if (this.itsSideWalkDistanceDest != SideWayType.Right) {
          sideWay = (SideWayType)((int)this.itsSideWalkDistanceDest - 1);
        }
        break;
      case KeyCode.LeftArrow:
        if (this.itsSideWalkDistanceDest != SideWayType.Left) {
          sideWay = (SideWayType)((int)this.itsSideWalkDistanceDest + 1);
        }
        break;
      case KeyCode.UpArrow:
        this.itsCharacter.Jump();
        break;
      case KeyCode.DownArrow:
        this.itsCharacter.Roll();
        break;
    }
    if (sideWay.HasValue)
    {
      // The target lane is accepted only when the global sideways rule allows it. "All" allows
      // every lane here.
      if (sideWay == SideWayType.Left)
      {
          if ((BFChangeAllowedSideways.itsAllowedSideWaysAll == BFChangeAllowedSideways.AllowedSidewaysType.All) ||
            (BFChangeAllowedSideways.itsAllowedSideWaysAll == BFChangeAllowedSideways.AllowedSidewaysType.Left)  ||
            (BFChangeAllowedSideways.itsAllowedSideWaysAll == BFChangeAllowedSideways.AllowedSidewaysType.LeftMiddle))
          {
            this.itsSideWalkDistanceDest = sideWay.Value;
            this.itsSoundManager.PlaySFX(this.itsSoundLeftRight);
          }
      }
      if (sideWay == SideWayType.Middle)
      {
        if ((BFChangeAllowedSideways.itsAllowedSideWaysAll == BFChangeAllowedSideways.AllowedSidewaysType.All)   ||
          (BFChangeAllowedSideways.itsAllowedSideWaysAll == BFChangeAllowedSideways.AllowedSidewaysType.Middle) ||
          (BFChangeAllowedSideways.itsAllowedSideWaysAll == BFChangeAllowedSideways.AllowedSidewaysType.LeftMiddle) ||
          (BFChangeAllowedSideways.itsAllowedSideWaysAll == BFChangeAllowedSideways.AllowedSidewaysType.MiddleRight))
        {
          this.itsSideWalkDistanceDest = sideWay.Value;
          this.itsSoundManager.PlaySFX(this.itsSoundLeftRight);
        }
      }
      if (sideWay == SideWayType.Right)
      {
        if ((BFChangeAllowedSideways.itsAllowedSideWaysAll == BFChangeAllowedSideways.AllowedSidewaysType.All)  ||
            (BFChangeAllowedSideways.itsAllowedSideWaysAll == BFChangeAllowedSideways.AllowedSidewaysType.Right) ||
            (BFChangeAllowedSideways.itsAllowedSideWaysAll == BFChangeAllowedSideways.AllowedSidewaysType.MiddleRight))
        {
          this.itsSideWalkDistanceDest = sideWay.Value;
          this.itsSoundManager.PlaySFX(this.itsSoundLeftRight);
        }
      }
    }
  }

  /// <summary>
  /// Moves the lateral offset towards the target lane at itsSideWalkChangeSpeed lane units per
  /// second, so one lane step at the default 5 takes about 0.2 s, and snaps it once within 0.1.
  /// </summary>
  private void UpdateSideWalk()
  {
    this.itsSideWalkDistance = Mathf.MoveTowards(this.itsSideWalkDistance, (float) this.itsSideWalkDistanceDest, (this.itsSideWalkChangeSpeed * Time.deltaTime));
    if (Math.Abs((int) this.itsSideWalkDistanceDest - this.itsSideWalkDistance) < 0.1f)
		{
			this.itsSideWalkDistance = (int) this.itsSideWalkDistanceDest;
		}
		// The roll target leans 10 degrees into the side lanes and 15 degrees during combat, with
		// its sign set by the evade position.
		if (this.itsMovementType == MovementType.Combat)
		{
			if (this.itsCharacter.GetEvadePositionID() == 0)
			{
				this.itsUpAngleDest = 15f;
			}
			else
			{
				this.itsUpAngleDest = -15f;
			}
		}
		else if (this.itsSideWalkDistanceDest == SideWayType.Left)
		{
			this.itsUpAngleDest = -10f;
		}
		else if (this.itsSideWalkDistanceDest == SideWayType.Right)
		{
			this.itsUpAngleDest = 10f;
		}
    else
    {
      this.itsUpAngleDest = 0f;
    }
    // The roll eases towards its target over about itsUpAngleTime seconds.
    this.itsUpAngle = Mathf.SmoothDamp(this.itsUpAngle, this.itsUpAngleDest, ref this.itsUpAngleSpeed, this.itsUpAngleTime);
    if (this.itsTranformUpVector != null)
    {
      this.itsTranformUpVector.localRotation = Quaternion.Euler(0f, 0f, this.itsUpAngle);
    }
  }

  /// <summary>
  /// Returns the sideways offset for the current lane: the path direction crossed with world up
  /// gives a horizontal perpendicular, scaled by the lane value and the tile's maximum side
  /// distance. With a forward path, positive lane values offset to the left.
  /// </summary>
  private Vector3 GetAddVector(Vector3 thePoint1, Vector3 thePoint2)
  {
    Vector3 dir = thePoint2 - thePoint1;
    Vector3 normalized = Vector3.Cross(dir, Vector3.up).normalized;
    return normalized * this.itsSideWalkDistance * BFTile.itsSideWayMaxDistance;
  }

  public void ProhibitSideWayChange(bool theProhibited)
  {
    this.itsSideWayChangeAllowed = ! theProhibited;
  }

  /// <summary>
  /// Places camera root, camera look-at target and character for the current path percent: the
  /// camera follows the path centre line while the character sits at the centre plus its lane
  /// offset.
  /// </summary>
  private void UpdateCurrentCharacterPosition()
  {
    if (this.itsTileCurrent != null)
    {
      Vector3 playerPos = iTween.PointOnPath(this.itsCurrentPathList, this.itsCurrentPercent);
        
      Vector3 playerLookAt;
      // A direction needs a second point; near the end of the path the point 0.1 behind is used
      // instead of 0.1 ahead.
      if (this.itsCurrentPercent + 0.1f > 1f)
      {
        Vector3 pointBehind = iTween.PointOnPath(this.itsCurrentPathList, this.itsCurrentPercent - 0.1f);
        playerLookAt = playerPos + this.GetAddVector(pointBehind, playerPos);
      }
      else
      {
        Vector3 pointAhead = iTween.PointOnPath(this.itsCurrentPathList, this.itsCurrentPercent + 0.1f);
        playerLookAt = playerPos + this.GetAddVector(playerPos, pointAhead);
      }
      // LookAt runs before the positions are updated, so both objects face from their old to their
      // new position; when stopped the two match, so this is skipped.
      if (this.itsSpeedCurrent > 0f)
      {
        this.itsTransformCharacter.LookAt(playerLookAt);
        this.itsTransformCameraRootDefault.LookAt(playerPos);
      }
      this.itsTransformCameraRootDefault.position = playerPos;
      this.itsTransformCharacter.position = playerLookAt;
      // The look-at target keeps its own height and only follows the path horizontally.
      float y = this.itsTransformCameraLookAt.position.y;
      this.itsTransformCameraLookAt.position = new Vector3(playerPos.x, y, playerPos.z);
      Vector3 euler = this.itsTransformCameraRootDefault.eulerAngles;
      euler.z = this.itsUpAngle;
      this.itsTransformCameraRootDefault.eulerAngles = euler;
      euler = this.itsTransformCharacter.eulerAngles;
      euler.z = this.itsUpAngle;
      this.itsTransformCharacter.eulerAngles = euler;
      // When stopped and not near the path end, both face the path point 0.1 ahead; GetAddVector
      // with two equal points gives a zero offset, so that point itself is the target.
      if (this.itsSpeedCurrent == 0f && this.itsCurrentPercent + 0.1f < 1f)
      {
        Vector3 frontPos = iTween.PointOnPath(this.itsCurrentPathList, this.itsCurrentPercent + 0.1f);
        playerLookAt = frontPos + this.GetAddVector(frontPos, frontPos);
        this.itsTransformCharacter.LookAt(playerLookAt);
        this.itsTransformCameraRootDefault.LookAt(frontPos);
      }

    }
  }

  /// <summary>
  /// Places and shows or hides the pursuer. It is hidden in combat, and either runs along the first
  /// path at level start or is drawn relative to the player when less than one tile behind.
  /// </summary>
  private void UpdateEnemyPosition()
  {
    if (this.itsTileCurrent != null && this.itsEnemyStarted)
    {
      bool active = true;
      if (this.itsMovementType == MovementType.Combat)
      {
        active = false;
      }
      float tileFraction = 1f / this.itsLevel.GetMaxLevel();
      if (this.itsEnemyFirstPath == null)
      {
        // Both positions are fractions of the whole level, and tileFraction is the fraction one
        // tile covers. The pursuer is only drawn when it is less than one tile behind. Example:
        // with 100 tiles, a gap of 0.005 is half a tile, so it is placed at percent minus 0.5.
        float dist = GetCurrentWorldPercent() - GetEnemyWorldPercent();
        if (dist < tileFraction)
        {
          float percent = this.itsCurrentPercent - dist / tileFraction;
          // A negative percent means the pursuer is still on the previous path, so it is placed at
          // 1 plus that value on the last path. Example: percent -0.3 places it at 0.7 on
          // itsLastPathList.
          if (percent < 0f)
          {
            // If the previous path starts at the same point as the current one, the pursuer is
            // hidden instead.
            if (this.itsLastPathList[0] == this.itsCurrentPathList[0])
            {
              active = false;
            }
            else
            {
              if (this.itsTransformEnemy != null)
              {
                this.itsTransformEnemy.position = iTween.PointOnPath(this.itsLastPathList, 1f + percent);
              }
            }
          }
          else if (this.itsTransformEnemy != null)
          {
            this.itsTransformEnemy.position = iTween.PointOnPath(this.itsCurrentPathList, percent);
          }
        }
        else
        {
          active = false;
        }
      }
      else
      {
        // Dividing the pursuer's level fraction by one tile's fraction gives its position in
        // tiles, here used as progress along the first path until it passes 1.
        float firstPathPercent = GetEnemyWorldPercent() / tileFraction;
        if (firstPathPercent < 1f)
        {
          if (this.itsTransformEnemy != null)
          {
            this.itsTransformEnemy.position = iTween.PointOnPath(this.itsEnemyFirstPath, firstPathPercent);
          }
        }
        else
        {
          this.itsEnemyFirstPath = null;
          active = false;
        }
      }
      // SetActive is only called when the state differs from the current one.
      if ((this.itsTransformEnemy != null) && (this.itsTransformEnemy.gameObject.activeSelf != active))
      {
        this.itsTransformEnemy.gameObject.SetActive(active);
      }
    }
  }

  /// <summary>
  /// Returns false with zeroed outputs when no tile is current; otherwise reports tile coordinates,
  /// path index and path percent.
  /// </summary>
  public bool GetCurrentPlayerPoint(out BFLevel.LevelCoords theCoords, out int thePathIndex, out float thePathPercent)
  {
    theCoords = BFLevel.LevelCoords.zero;
    thePathIndex = 0;
    thePathPercent = 0f;
    if (this.itsTileCurrent != null)
    {
      theCoords = this.itsTileCurrent.itsLevelCoords;
      thePathIndex = this.itsCurrentPathIndex;
      thePathPercent = this.itsCurrentPercent;
      return true;
    }
    return false;
  }

  /// <summary>
  /// Records the trap as active and returns true if it killed the player. The instant-death types
  /// kill unless autopilot is on, each with its own throw direction and floor setting; other types
  /// wait for a key or for TrapExit.
  /// </summary>
  public bool TrapEnter(BFTrap theTrap)
  {
    bool died = false;
    this.itsTrapActive = theTrap;
    if ((theTrap.itsType == BFTrap.TrapType.InstantDeathBackward) || (theTrap.itsType == BFTrap.TrapType.InstantDeathForwardFall) || (theTrap.itsType == BFTrap.TrapType.InstantDeath) || (theTrap.itsType == BFTrap.TrapType.InstantDeathBackwardFall))
    {
      if (!this.itsInventory.GetIsAutoPilot())
      {
        if (theTrap.itsType == BFTrap.TrapType.InstantDeathBackward)
        {
          this.Die(-0.5f, true);
          this.ShakeCamera();
        }
        else if (theTrap.itsType == BFTrap.TrapType.InstantDeathForwardFall)
        {
          this.Die(0.5f, false);
        }
        else if (theTrap.itsType == BFTrap.TrapType.InstantDeathBackwardFall)
        {
          this.Die(-0.5f, false);
        }
        else
        {
          this.Die(0f, true);
        }
        died = true;
      }
    }
    else if (this.itsTestMode)
    {
      this.PressCorrectKey();
    }
    return died;
  }

  /// <summary>
  /// Resolves a trap when the player leaves it: turns switch to the chosen path, and an unanswered
  /// Slide trap kills. Returns true on death and false without a current tile.
  /// </summary>
  public bool TrapExit(BFTrap theTrap)
  {
    bool died = false;
    if (this.itsTileCurrent == null)
    {
      return false;
    }
    if (((theTrap.itsType == BFTrap.TrapType.TurnLeft) || (theTrap.itsType == BFTrap.TrapType.TurnLeftRight)) || (theTrap.itsType == BFTrap.TrapType.TurnRight))
    {
      // A walking player who has not chosen a turn is turned automatically: right for TurnRight,
      // left for TurnLeft and TurnLeftRight.
      if (!this.itsTileCurrent.itsTurnChoice.HasValue && (this.itsMovementType == MovementType.Walk))
      {
        if (theTrap.itsType == BFTrap.TrapType.TurnRight)
        {
          this.itsTileCurrent.itsTurnChoice = LinkDirection.Right;
        }
        else
        {
          this.itsTileCurrent.itsTurnChoice = LinkDirection.Left;
        }
        this.itsLevel.SetDecision(this.itsTileCurrent.itsLevelCoords, this.itsTileCurrent.itsTurnChoice.Value);
      }
      // The turn path is cached starting at the character's position and progress restarts at 0,
      // so the move continues smoothly onto the new path.
      if (this.itsTileCurrent.itsTurnChoice.HasValue)
			{
				this.itsCurrentPercent = 0f;
				BFTile.Path path = this.itsTileCurrent.itsTile.GetPath(this.itsTileCurrent.itsTurnChoice.Value);
				this.itsCurrentPathIndex = this.itsTileCurrent.itsTile.GetPathIndex(this.itsTileCurrent.itsTurnChoice.Value);
				this.CachePlayerPath(path.itsPoints, true);
			}
		}
		if (theTrap.itsType == BFTrap.TrapType.Jump)
		{
			this.itsDeferedJump = false;
		}
		if (theTrap.itsType == BFTrap.TrapType.Slide)
		{
			if (this.itsDeferedSlide)
			{
				this.itsCharacter.Roll();
			}
			this.itsDeferedSlide = false;
		}
		// Any trap still active here was not answered by a key; only a Slide trap kills, and the
		// active trap is cleared in all cases.
		if (this.itsTrapActive != null)
		{
			if (this.itsTrapActive.itsType == BFTrap.TrapType.Slide)
			{
				this.Die(1f, this.itsTrapActive.itsType != BFTrap.TrapType.Jump);
				died = true;
			}
			this.itsTrapActive = null;
		}
		return died;
	}

	/// <summary>
	/// While moving, ForceRun and ForceWalk traps kill the player for any movement type other than
	/// the one required, checked every in-game frame.
	/// </summary>
	private void UpdateTrap()
	{
		if (this.itsTrapActive == null)
		{
			return;
		}
		if (this.itsSpeedCurrent == 0f)
		{
			return;
		}
		if (this.itsTrapActive.itsType == BFTrap.TrapType.ForceRun && this.itsMovementType != MovementType.Run)
		{
			this.Die(1f, true);
		}
		else if (this.itsTrapActive.itsType == BFTrap.TrapType.ForceWalk && this.itsMovementType != MovementType.Walk)
		{
			this.Die(1f, true);
		}
	}

	/// <summary>
	/// Replaces the prefab set used by pooling and level generation, and passes the world on to the
	/// item simulator.
	/// </summary>
	public void SetWorld(BFWorld theWorld)
	{
		this.itsTilePrefabs = theWorld.itsTiles;
		this.itsSimulatorItems.SetWorld(theWorld);
	}

	/// <summary>
	/// Fills the pool with hidden instances: itsPreInstantiateOfType per prefab, one only for Start
	/// and End. Example: five prefabs including one Start and one End with the default 2 give 3 * 2
	/// + 1 + 1 = 8 instances.
	/// </summary>
	private void PrefillInstanceList()
	{
		for (int i = 0; i < this.itsTilePrefabs.Length; i++)
		{
			for (int j = 0; j < this.itsPreInstantiateOfType; j++)
			{
				if (this.itsTilePrefabs[i].itsType != BFLevel.TileType.Start || j <= 0)
				{
					if (this.itsTilePrefabs[i].itsType != BFLevel.TileType.End || j <= 0)
					{
						GameObject tileObject = (GameObject) UnityEngine.Object.Instantiate(this.itsTilePrefabs[i].gameObject);
						BFTile tile = tileObject.GetComponent<BFTile>();
						tile.transform.parent = base.transform;
						this.itsListAllTileInstances.Add(tile);
						tile.Hide();
					}
				}
			}
		}
	}

	/// <summary>
	/// Starts combat with an enemy: combat music and mode, lane back to the middle, and the attack
	/// tutorial for the first two encounters when tutorials are on. In test mode the enemy is
	/// ignored.
	/// </summary>
	public void EnemyEnter(BFTileEnemy theEnemy)
	{
        if (!this.itsTestMode)
        {
            itsSoundManager.Reset("music_combat");
            this.SetModeCharacter(MovementType.Combat);
            this.itsSimulatorEnemies.SetEnemy(theEnemy);
            this.itsSideWalkDistanceDest = SideWayType.Middle;
            this.itsCharacter.ResetRepresentation();
            if (this.itsEnemyCount < 2)
            {
                if (BFGameController.GetOptionBool(BFGameController.BFOption.Tutorials, true))
                {
                    this.itsGUI.itsTutorial.ShowTutorialScreen(0, string.Empty, "Swipe up to attack.\nSwipe down to evade.\n\nAttack now!", new string[] {}, new KeyCode[] {KeyCode.UpArrow}, BFGUITutorial.TutorialFixedAnimation.HandUpDown, false, 3, true, false);
                }
            }
            this.itsEnemyCount++;
        }
    }

    /// <summary>
    /// Needs a current tile; there is no null check here, unlike GetCurrentPlayerPoint.
    /// </summary>
    public BFLevel.LevelCoords GetCurrentPosition()
    {
      return this.itsTileCurrent.itsLevelCoords;
    }

    public int GetEnemyCount()
    {
      return this.itsEnemyCount;
    }

    public int GetCurrentPath()
    {
      return this.itsCurrentPathIndex;
    }

    public float GetCurrentPercent()
    {
      return this.itsCurrentPercent;
    }

    public int GetCurrentTileIndex()
    {
      return this.itsCurrentTileIndex;
    }

    public float GetCurrentDistance()
    {
      return this.itsDistance;
    }

    /// <summary>
    /// Restores a saved player position on the current tile, which must already be set. The pursuer
    /// is placed one tile behind the saved index, never below 0.
    /// </summary>
    public void SetCurrentPosition(int theSavedPathID, float theSavedPercent, int theTileIndex, float theDistance, float theEnemyWorld, int theEnemyCount)
    {
      this.itsCurrentPathIndex = theSavedPathID;
      this.itsCurrentPercent = theSavedPercent;
      this.itsCurrentTileIndex = theTileIndex;
      this.itsDistance = theDistance;
      this.itsEnemyWorld = Mathf.Clamp(itsCurrentTileIndex - 1, 0, 10000);
      this.itsEnemyCount = theEnemyCount;
      this.CachePlayerPath(this.itsTileCurrent.itsTile.itsPaths[this.itsCurrentPathIndex].itsPoints, false);
      this.UpdateCurrentCharacterPosition();
      this.UpdateSideWalk();
    }

    /// <summary>
    /// Progress through the whole level as a fraction. On tiles with more than one path, path 0
    /// covers the first half and a turn path the second. Example: tile 4, path 1, percent 0.5, 100
    /// tiles gives (4 + 0.25 + 0.5) / 100 = 0.0475.
    /// </summary>
    public float GetCurrentWorldPercent()
    {
      if (this.itsTileCurrent.itsTile.itsPaths.Length > 1)
      {
        if (this.itsCurrentPathIndex == 0)
        {
          return (this.itsCurrentTileIndex + this.itsCurrentPercent / 2f) / this.itsLevel.GetMaxLevel();
        }
        return (this.itsCurrentTileIndex + this.itsCurrentPercent / 2f + 0.5f) / this.itsLevel.GetMaxLevel();
      }
      return (this.itsCurrentTileIndex + this.itsCurrentPercent) / this.itsLevel.GetMaxLevel();
    }

    /// <summary>
    /// Moves the pursuer each in-game frame and kills the player when it catches up. Its speed is
    /// in tiles per second: 0.25 normally, 0.1 within 5 units of the character.
    /// </summary>
    private void UpdateEnemy()
    {
      if (this.itsTransformEnemy == null)
      {
        return;
      }
      float distance = Vector3.Distance(this.itsTransformEnemy.position, this.itsCharacter.GetTransform().position);
      // During combat close to the pursuer, its position is held a quarter tile behind the
      // player's tile index and not advanced.
      if (this.itsMovementType == MovementType.Combat && distance < 18f)
      {
        this.itsEnemyWorld = itsCurrentTileIndex - 0.25f;
        if (this.itsEnemyWorld < 0f)
        {
          this.itsEnemyWorld = 0f;
        }
        return;
      }
      if (distance < 5f)
      {
        this.itsEnemySpeed = 0.1f;
      }
      else
      {
        this.itsEnemySpeed = 0.25f;
      }
      if (this.itsEnemyStarted && BFGameController.GetGameMode() == BFGameController.GameMode.InGame)
      {
        this.itsEnemyWorld += this.itsEnemySpeed * Time.deltaTime;
        // The pursuer is never more than two tiles behind the player. Example: at tile 7 it is
        // pulled up to at least 5, so at 0.25 tiles per second it closes that gap in 8 seconds if
        // the player stands still.
        if (this.itsEnemyWorld < itsCurrentTileIndex - 2)
        {
          this.itsEnemyWorld = itsCurrentTileIndex - 2;
        }
        this.UpdateEnemyPosition();
        // Catching the player ends any combat without success, then kills with the follower push
        // and plays the death rotation.
        if (this.GetCurrentWorldPercent() <= this.GetEnemyWorldPercent())
        {
          if (this.itsMovementType == MovementType.Combat)
          {
            this.itsSimulatorEnemies.StopCombat(true);
          }
          this.Die(0f, true, true);
          this.itsRotateDefaultDeath.RunOnce();
        }
      }
    }

    public float GetEnemyWorld()
    {
      return this.itsEnemyWorld;
    }

    public float GetEnemyWorldPercent()
    {
      return this.itsEnemyWorld / this.itsLevel.GetMaxLevel();
    }

    private void StartEnemy()
    {
      this.itsEnemyStarted = true;
    }

    public void SetMaxWalkMode(bool theValue)
    {
      this.itsMaxModeWalk = theValue;
      this.UpdateCharacterSpeed();
    }

    public void ShakeCamera()
    {
      KGFAccessor.GetObject<KGFOrbitCam>().ShakeSimple(0.5f, 4f, 0.5f);
    }

    public BFSimulatorLevel GetLevel()
    {
      return this.itsLevel;
    }

    /// <summary>
    /// Counts as the first tile when no tile is current yet or the current one is the start point.
    /// </summary>
    public bool GetIsFirstTile()
    {
      if (this.itsTileCurrent == null)
      {
        return true;
      }
      return (this.itsTileCurrent.itsLevelCoords == this.itsStartPoint);
    }

    /// <summary>
    /// Variations of a type whose extra info is None; special combat variations are left out and
    /// passed to generation separately.
    /// </summary>
    private int[] GetTileVariations(BFLevel.TileType theType)
    {
      List<int> list = new List<int>();
      BFTile[] tilePrefabsByType = this.GetTilePrefabsByType(theType);
      for (int i = 0; i < tilePrefabsByType.Length; i++)
      {
        BFTile tile = tilePrefabsByType[i];
        if (tile.itsExtraInfo == BFTile.TileExtraInfo.None)
        {
          list.Add(tile.itsVariation);
        }
      }
      return list.ToArray();
    }

    /// <summary>
    /// Returns the variation of the first prefab with the given extra info, or 0 when none has it.
    /// </summary>
    private int GetTileVariationByExtraInfo(BFLevel.TileType theType, BFTile.TileExtraInfo theExtraInfo)
    {
      BFTile[] tilePrefabsByType = this.GetTilePrefabsByType(theType);
      for (int i = 0; i < tilePrefabsByType.Length; i++)
      {
        BFTile tile = tilePrefabsByType[i];
        if (tile.itsExtraInfo == theExtraInfo)
        {
          return tile.itsVariation;
        }
      }
      return 0;
    }

    /// <summary>
    /// IDs of every known enemy with the given combat distance, used for the Fight arcade mode.
    /// </summary>
    private string[] GetEnemiesByType(BFEnemy.CombatDistance theType)
    {
      List<string> list = new List<string>();
      foreach (BFEnemy enemy in this.itsSimulatorEnemies.itsEnemies)
      {
        if (enemy.itsCombatDistance == theType)
        {
          list.Add(enemy.itsID);
        }
      }
      return list.ToArray();
    }

    /// <summary>
    /// Builds a random level of theCount tiles. The Fight arcade mode draws from all enemies split
    /// by combat distance; other modes use itsEnemiesByLevel[theLevel % 4], so level 6 uses entry
    /// 2.
    /// </summary>
    public void GenerateRandom(int theCount, BFLevel.ArcadeModeType theType, int theLevel)
    {
      this.Clear();
      this.PrefillInstanceList();

      if (BFGameController.GetArcadeMode())
      {
        if (BFGameController.itsArcadeModeType == BFLevel.ArcadeModeType.Fight)
        {
          itsLevel.GenerateRandom(
            theCount,
            this.GetTileVariations(BFLevel.TileType.Straight),
            this.GetTileVariationByExtraInfo(BFLevel.TileType.Straight, BFTile.TileExtraInfo.CombatNear),
            this.GetTileVariationByExtraInfo(BFLevel.TileType.Straight, BFTile.TileExtraInfo.CombatFar),
            this.GetEnemiesByType(BFEnemy.CombatDistance.Near),
            this.GetEnemiesByType(BFEnemy.CombatDistance.Far),
            theType
          );
        }
        else
        {
          itsLevel.GenerateRandom(
            theCount,
            this.GetTileVariations(BFLevel.TileType.Straight),
            this.GetTileVariationByExtraInfo(BFLevel.TileType.Straight, BFTile.TileExtraInfo.CombatNear),
            this.GetTileVariationByExtraInfo(BFLevel.TileType.Straight, BFTile.TileExtraInfo.CombatFar),
            this.itsEnemiesByLevel[theLevel % 4].itsEnemiesNear,
            this.itsEnemiesByLevel[theLevel % 4].itsEnemiesFar,
            theType
          );
        }
      }
      else
      {
        itsLevel.GenerateRandom(
          theCount,
          this.GetTileVariations(BFLevel.TileType.Straight),
          this.GetTileVariationByExtraInfo(BFLevel.TileType.Straight, BFTile.TileExtraInfo.CombatNear),
          this.GetTileVariationByExtraInfo(BFLevel.TileType.Straight, BFTile.TileExtraInfo.CombatFar),
          this.itsEnemiesByLevel[theLevel % 4].itsEnemiesNear,
          this.itsEnemiesByLevel[theLevel % 4].itsEnemiesFar,
          theType
        );
      }

      // Random levels always start at their first tile, so the pursuer runs along the first path.
      this.itsStartPoint = this.itsLevel.GetFirstTilePosition();
      this.itsCurrentPathIndex = 0;
      this.CachePlayerPath(this.itsTileCurrent.itsTile.itsPaths[0].itsPoints, false);

      this.itsEnemyFirstPath = this.itsCurrentPathList;

      this.SetModeCharacter(MovementType.Run);
      this.UpdateCurrentCharacterPosition();
    }

    private static SideWayType MirrorSideway(SideWayType theType)
    {
      if (theType == SideWayType.Left)
      {
        return SideWayType.Right;
      }
      
      if (theType == SideWayType.Right)
      {
        return SideWayType.Left;
      }

      return theType;
    }

    /// <summary>
    /// Respawns on the current tile after a death: restores health, stamina and look, picks the
    /// tile's respawn lane (mirrored for mirrored tiles), restarts the pursuer one tile behind and
    /// resets traps and enemies.
    /// </summary>
    public void ResetToLastTileStart()
    {
      if (this.itsGOFloorCollider != null)
      {
        UnityEngine.Object.Destroy(this.itsGOFloorCollider);
      }

      KGFAccessor.GetObject<BFCharacter>().SetHealthToMax();
      KGFAccessor.GetObject<BFCharacter>().SetStaminaToMax();
      KGFAccessor.GetObject<BFCharacter>().ResetMaterial();
      BFChangeAllowedSideways.itsAllowedSideWaysAll = BFChangeAllowedSideways.AllowedSidewaysType.All;

      if (this.itsTileCurrent.itsTile.itsMirrored)
      {
        this.itsSideWalkDistanceDest = MirrorSideway(this.itsTileCurrent.itsTile.itsSideWayOnRespawn);
      }
      else
      {
        this.itsSideWalkDistanceDest = this.itsTileCurrent.itsTile.itsSideWayOnRespawn;
      }

      this.itsSideWalkDistance = (int) this.itsSideWalkDistanceDest;
      this.itsEnemyStarted = false;
      this.itsEnemyWorld = Mathf.Clamp(itsCurrentTileIndex - 1, 0, 10000);
      // Resetting the start time makes CheckForEnemyStart wait half a second before the pursuer
      // moves again.
      BFGameController.ResetGameStartTime();
      
      foreach (BFTrap trap in GetComponentsInChildren<BFTrap>())
      {
        trap.Reset();
      }

      foreach (BFTileEnemy enemy in GetComponentsInChildren<BFTileEnemy>())
      {
        enemy.Reset();
      }
      itsSimulatorEnemies.ResetAllEnemies();
      
      this.itsTrapActive = null;
      this.SetModeCharacter(MovementType.Run);
      // Progress restarts slightly into the path rather than at its very start.
      this.itsCurrentPercent = 0.05f;
      this.itsCharacter.SetRagDollMode(false);
      this.UpdateCurrentCharacterPosition();
      this.UpdateCharacter();
      this.UpdateCharacterSpeed();
      // If the previous tile was already removed, a Start tile is shown at its last position with
      // the current tile's rotation so there is ground behind the player; WalkContinue hides it
      // again halfway through the tile.
      if (this.itsCleanupDone)
      {
        if (this.itsTileStart == null)
        {
          this.itsTileStart = this.GetUnusedTile(BFLevel.TileType.Start, 0);
        }
        this.itsTileStart.transform.position = this.itsLastTilePos;
        this.itsTileStart.transform.eulerAngles = this.itsTileCurrent.itsTile.transform.eulerAngles;
        this.itsTileStart.Show();
      }
      this.ResetCamera();
    }

    /// <summary>
    /// Puts the camera look-at target back 2 units above its parent, undoing any height change.
    /// </summary>
    public void ResetCamera()
    {
      this.itsTransformCameraLookAt.localPosition = new Vector3(0f, 2f, 0f);
    }
}
