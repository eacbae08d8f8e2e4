using System.Collections;
using System.Globalization;
using UnityEngine;

/// <summary>
/// Holds the game mode, the options and the run timers, and drives the story, arcade, death and
/// level-end flows. Static state is reset in KGFAwake, so a rebuilt scene starts clean.
/// </summary>
public class BFGameController : KGFObject
{
    public enum GameMode
    {
        None, Main, MenuPlay, MenuPlayStory, MenuMore, Credits, Settings, NewGameQuestion, Intro, Map,
        Cutscene, PreGame, PreIngameCountdown, InGame, Tutorial, MenuPause, Shop, ShopInfo, ShopMoney, SaveQuestion,
        CutsceneEnemyDeath, CutsceneLevelEnd, Summary, Outro, Dying, Dead, DeadArcadeReanimate, DeadArcade, Screenshot,
        PleaseWait, MessagePostOK, MessagePostNotOK, MissingInternet, DailyCoins, AndroidPlayCenterQuestion,
        ArcadeModeInfo, BillingNotReady, BillingNotSupported
    }

    public enum BFOption
    {
        LeftHandMode,
        Tutorials
    }

    public static KGFDelegate EventGameModeChanged = new KGFDelegate();
    public static BFLevel.ArcadeModeType itsArcadeModeType;

    private static GameMode itsGameMode;
    private static bool itsArcadeMode;
    private static bool itsCombatMode;
    private static float itsGameTime;
    private static float itsGameStartTime;
    private static int itsCurrentWorldID;

    /// <summary>
    /// Prefabs in story order; each holds the tiles and, in itsScenario, the level text.
    /// </summary>
    public BFWorld[] itsWorlds = new BFWorld[0];
    public KGFOrbitCamSettings itsOrbitCamSettingsDefault;
    public KGFOrbitCamSettings itsOrbitCamSettingsCombatNear;
    public KGFOrbitCamSettings itsOrbitCamSettingsCombatFar;
    public float itsDyingTime = 2f;
    /// <summary>
    /// Even, as the random level needs it; long enough to count as endless and for the arcade
    /// distance achievements (over 50,000 m at 60 m a tile).
    /// </summary>
    public int itsArcadeModeTileCount = 1000;
    public int itsArcadeModeTilesPerLevel = 10;

    private BFWorld itsWorld;
    private bool itsGameIsRunning;
    private bool itsLevelFinished;
    private KGFOrbitCamSettings itsManualCam;
    private bool itsCombatModeFar;
    private bool itsCombatModeCamera;
    private int itsArcadeModeLevel;
    private string itsCharacterDefault;

    // The story save point, written by SaveStory and used by ContinueGame.
    private bool itsSavePointUsed;
    private BFLevel.LevelCoords itsSaveCoords;
    private int itsSavePath;
    private float itsSavePercent;
    private int itsSaveTileIndex;
    private float itsSaveDistance;
    private float itsSaveEnemyWorld;
    private int itsSaveEnemyCount;
    private float itsSaveGameTime;
    private float itsGameTimeAll;

    protected override void KGFAwake()
    {
        itsGameMode = GameMode.None;
        itsArcadeMode = false;
        itsArcadeModeType = BFLevel.ArcadeModeType.Mix;
        itsCombatMode = false;
        itsGameTime = 0;
        itsGameStartTime = 0;
        itsCurrentWorldID = 0;
        EventGameModeChanged = new KGFDelegate();
        BFSavePoint.itsSavePointCurrent = null;
        BFSavePoint.itsWorldSavePointsBefore = 0;
    }

    void Start()
    {
        // The character is still untouched here, so its data serves to reset it for a new game.
        itsCharacterDefault = KGFAccessor.GetObject<BFCharacter>().Serialize();
        KGFAccessor.GetObject<BFSimulator>().EventLevelFinished += OnLevelFinished;
        BFAchievements.Init();
    }

    void Update()
    {
        if (itsGameMode == GameMode.InGame)
        {
            itsGameTime += Time.deltaTime;
        }
        if (itsCombatModeCamera != itsCombatMode)
        {
            itsCombatModeCamera = itsCombatMode;
            UpdateCamera();
        }
        // A new arcade level raises the run speed.
        if (itsArcadeMode && GetArcadeModeLevel() != itsArcadeModeLevel)
        {
            itsArcadeModeLevel = GetArcadeModeLevel();
            BFSimulator aSimulator = KGFAccessor.GetObject<BFSimulator>();
            aSimulator.ResetSpeed();
            aSimulator.SetSimulatorMode(aSimulator.GetSimulatorMode());
        }
    }

    public static GameMode GetGameMode()
    {
        return itsGameMode;
    }

    public static void SetGameMode(GameMode theMode)
    {
        itsGameMode = theMode;
        EventGameModeChanged.Trigger(null);
    }

    public static bool GetOptionBool(BFOption theOption, bool theDefault = false)
    {
        return PlayerPrefs.GetInt("Option" + theOption, theDefault ? 1 : 0) == 1;
    }

    public static void SetOption(BFOption theOption, bool theValue)
    {
        PlayerPrefs.SetInt("Option" + theOption, theValue ? 1 : 0);
    }

    public static bool GetArcadeMode()
    {
        return itsArcadeMode;
    }

    public static bool GetCombatMode()
    {
        return itsCombatMode;
    }

    public static void SetCombatMode(bool theCombat)
    {
        bool aChanged = itsCombatMode != theCombat;
        itsCombatMode = theCombat;
        // Entering and leaving a fight chooses the music again.
        if (aChanged && KGFAccessor.GetObject<BFGUI>() != null)
        {
            KGFAccessor.GetObject<BFGUI>().UpdateMusic();
        }
    }

    public static float GetGameTime()
    {
        return itsGameTime;
    }

    public static float GetGameStartTime()
    {
        return itsGameStartTime;
    }

    public static void ResetGameStartTime()
    {
        itsGameStartTime = itsGameTime;
    }

    public static int GetCurrentWorldID()
    {
        return itsCurrentWorldID;
    }

    public string GetCurrentWorldName()
    {
        return itsWorlds[itsCurrentWorldID].name;
    }

    public float GetDistance()
    {
        return KGFAccessor.GetObject<BFSimulator>().GetCurrentDistance();
    }

    public bool GetGameIsRunning()
    {
        return itsGameIsRunning;
    }

    public int GetArcadeModeLevel()
    {
        return KGFAccessor.GetObject<BFSimulator>().GetCurrentTileIndex() / itsArcadeModeTilesPerLevel;
    }

    /// <summary>
    /// Asks first when a story save would be lost.
    /// </summary>
    public void NewGame()
    {
        if (KGFAccessor.GetObject<BFSerializer>().GetHasSaveGame())
        {
            SetGameMode(GameMode.NewGameQuestion);
        }
        else
        {
            NewGameYes();
        }
    }

    public void NewGameYes()
    {
        StopGame();
        KGFAccessor.GetObject<BFSerializer>().DeleteSaveGame();
        KGFAccessor.GetObject<BFInventory>().Reset();
        KGFAccessor.GetObject<BFCharacter>().DeSerialize(itsCharacterDefault);
        KGFAccessor.GetObject<BFSimulatorEnemies>().ResetStats();
        itsCurrentWorldID = 0;
        BFSavePoint.itsWorldSavePointsBefore = 0;
        itsSavePointUsed = false;
        itsGameTimeAll = 0;
        CollectDailyCoins();
        SetGameMode(GameMode.Intro);
    }

    public void IntroFinished()
    {
        StartCoroutine(ShowMap());
    }

    /// <summary>
    /// Starts the current world at its first tile; the start tile's BFIngameCutsceneStart plays in
    /// Cutscene mode and then sets InGame.
    /// </summary>
    public void MapFinished()
    {
        LoadWorld(itsCurrentWorldID);
        BFSimulator aSimulator = KGFAccessor.GetObject<BFSimulator>();
        aSimulator.LoadLevel(itsWorlds[itsCurrentWorldID].itsScenario.text, aSimulator.GetLevel().GetFirstTilePosition());
        itsGameTime = 0;
        StartRun();
        SetGameMode(GameMode.Cutscene);
    }

    /// <summary>
    /// Also the continue button of the story death screen. Coins are only restored from the save
    /// while no game is running, so a run keeps what it collected.
    /// </summary>
    public void ContinueGame()
    {
        KGFAccessor.GetObject<BFSerializer>().LoadStory();
        CollectDailyCoins();
        if (!itsSavePointUsed)
        {
            MapFinished();
            return;
        }
        LoadWorld(itsCurrentWorldID);
        BFSimulator aSimulator = KGFAccessor.GetObject<BFSimulator>();
        aSimulator.LoadLevel(itsWorlds[itsCurrentWorldID].itsScenario.text, itsSaveCoords);
        aSimulator.SetCurrentPosition(itsSavePath, itsSavePercent, itsSaveTileIndex, itsSaveDistance, itsSaveEnemyWorld, itsSaveEnemyCount);
        itsGameTime = itsSaveGameTime;
        StartRun();
        SetGameMode(GameMode.PreGame);
    }

    /// <summary>
    /// Restores the arcade save when there is one, else starts with a fresh inventory and character.
    /// </summary>
    public void ArcadeMode()
    {
        StopGame();
        itsArcadeMode = true;
        BFSerializer aSerializer = KGFAccessor.GetObject<BFSerializer>();
        if (aSerializer.GetHasSaveGameArcade())
        {
            aSerializer.LoadArcade();
        }
        else
        {
            KGFAccessor.GetObject<BFInventory>().Reset();
            KGFAccessor.GetObject<BFCharacter>().DeSerialize(itsCharacterDefault);
        }
        // Arcade runs on the first world's tiles.
        LoadWorld(0);
        KGFAccessor.GetObject<BFSimulator>().GenerateRandom(itsArcadeModeTileCount, itsArcadeModeType, 0);
        itsArcadeModeLevel = 0;
        itsGameTime = 0;
        StartRun();
        SetGameMode(GameMode.PreGame);
    }

    public void PauseGame()
    {
        KGFAccessor.GetObject<BFSimulator>().SetSimulatorMode(BFSimulator.SimulatorMode.Pause);
        SetGameMode(GameMode.MenuPause);
    }

    public void OpenShop()
    {
        KGFAccessor.GetObject<BFSimulator>().SetSimulatorMode(BFSimulator.SimulatorMode.Pause);
        SetGameMode(GameMode.Shop);
    }

    public void OpenCredits()
    {
        SetGameMode(GameMode.Credits);
    }

    /// <summary>
    /// The daily coins screen's OK button.
    /// </summary>
    public void CloseDailyCoins()
    {
        SetGameMode(BFGUIDailyCoins.itsNextGameMode);
    }

    public void StopGame()
    {
        itsGameIsRunning = false;
        itsArcadeMode = false;
        KGFAccessor.GetObject<BFSimulator>().Clear();
        UnloadWorld();
    }

    public void Die(bool theFollower)
    {
        // A trap exit can report the same death twice.
        if (itsGameMode == GameMode.Dying)
        {
            return;
        }
        SetGameMode(GameMode.Dying);
        if (theFollower)
        {
            EnemyFollower aFollower = KGFAccessor.GetObject<EnemyFollower>();
            aFollower.Arise();
            aFollower.Attack();
        }
        StartCoroutine(ShowDeathScreen());
    }

    private IEnumerator ShowDeathScreen()
    {
        yield return new WaitForSeconds(itsDyingTime);
        SetGameMode(itsArcadeMode ? GameMode.DeadArcadeReanimate : GameMode.Dead);
    }

    /// <summary>
    /// The revive screen's Yes button relays here after BFGUIDeadArcadeReanimate.Pay.
    /// </summary>
    public void Reanimate()
    {
        KGFAccessor.GetObject<BFSimulator>().ResetToLastTileStart();
        ResetPursuer();
        UpdateCamera();
        SetGameMode(GameMode.PreIngameCountdown);
    }

    public static void UseSavePoint()
    {
        BFGameController aController = KGFAccessor.GetObject<BFGameController>();
        BFSimulator aSimulator = KGFAccessor.GetObject<BFSimulator>();
        aController.itsSavePointUsed = aSimulator.GetCurrentPlayerPoint(out aController.itsSaveCoords, out aController.itsSavePath, out aController.itsSavePercent);
        aController.itsSaveTileIndex = aSimulator.GetCurrentTileIndex();
        aController.itsSaveDistance = aSimulator.GetCurrentDistance();
        aController.itsSaveEnemyWorld = aSimulator.GetEnemyWorld();
        aController.itsSaveEnemyCount = aSimulator.GetEnemyCount();
        aController.itsSaveGameTime = itsGameTime;
        BFSavePoint.itsWorldSavePointsBefore++;
    }

    private void OnLevelFinished(object theSender, System.EventArgs theArgs)
    {
        LevelFinished();
    }

    public void LevelFinished()
    {
        if (itsLevelFinished)
        {
            return;
        }
        itsLevelFinished = true;
        itsGameTimeAll += itsGameTime;
        BFAchievements.FinishedLevel(itsCurrentWorldID, (int)itsGameTime, BFSavePoint.itsWorldSavePointsBefore);
        SetGameMode(GameMode.Summary);
    }

    /// <summary>
    /// The story is saved at the start of the next world, so continuing starts there.
    /// </summary>
    public void MoveToNextWorld()
    {
        StopGame();
        if (itsCurrentWorldID + 1 >= itsWorlds.Length)
        {
            SetGameMode(GameMode.Outro);
            return;
        }
        itsCurrentWorldID++;
        BFSavePoint.itsWorldSavePointsBefore = 0;
        itsSavePointUsed = false;
        KGFAccessor.GetObject<BFSerializer>().SaveStory();
        StartCoroutine(ShowMap());
    }

    /// <summary>
    /// No loading screen comes before the map here, so its end is raised for the map to animate its
    /// path to the current point once the GUI has shown it.
    /// </summary>
    private IEnumerator ShowMap()
    {
        SetGameMode(GameMode.Map);
        yield return new WaitForEndOfFrame();
        KGFAccessor.GetObject<BFGUI>().SetLoadingMode(false, false);
    }

    public void OutroFinished()
    {
        BFAchievements.FinishedGame((int)itsGameTimeAll);
        SetGameMode(GameMode.Main);
    }

    public void SetManualCam(KGFOrbitCamSettings theSettings)
    {
        itsManualCam = theSettings;
        UpdateCamera();
    }

    public void SetCombatModeFar(bool theFar)
    {
        itsCombatModeFar = theFar;
        UpdateCamera();
    }

    private void UpdateCamera()
    {
        if (itsManualCam != null)
        {
            itsManualCam.Apply();
        }
        else if (itsCombatMode)
        {
            (itsCombatModeFar ? itsOrbitCamSettingsCombatFar : itsOrbitCamSettingsCombatNear).Apply();
        }
        else
        {
            itsOrbitCamSettingsDefault.Apply();
        }
    }

    /// <summary>
    /// Order: world, save points before in this world, save point used, its tile x and y, path,
    /// percent, tile index, distance, pursuer, enemy count, game time there, time of finished worlds.
    /// </summary>
    public string Serialize()
    {
        CultureInfo aCulture = CultureInfo.InvariantCulture;
        return string.Join(";", new string[] {
            "" + itsCurrentWorldID, "" + BFSavePoint.itsWorldSavePointsBefore, "" + itsSavePointUsed,
            "" + itsSaveCoords.x, "" + itsSaveCoords.y, "" + itsSavePath, itsSavePercent.ToString("R", aCulture),
            "" + itsSaveTileIndex, itsSaveDistance.ToString("R", aCulture), itsSaveEnemyWorld.ToString("R", aCulture),
            "" + itsSaveEnemyCount, itsSaveGameTime.ToString("R", aCulture), itsGameTimeAll.ToString("R", aCulture) });
    }

    public void DeSerialize(string theData)
    {
        CultureInfo aCulture = CultureInfo.InvariantCulture;
        string[] aData = theData.Split(';');
        itsCurrentWorldID = int.Parse(aData[0]);
        BFSavePoint.itsWorldSavePointsBefore = int.Parse(aData[1]);
        itsSavePointUsed = bool.Parse(aData[2]);
        itsSaveCoords = new BFLevel.LevelCoords(int.Parse(aData[3]), int.Parse(aData[4]));
        itsSavePath = int.Parse(aData[5]);
        itsSavePercent = float.Parse(aData[6], aCulture);
        itsSaveTileIndex = int.Parse(aData[7]);
        itsSaveDistance = float.Parse(aData[8], aCulture);
        itsSaveEnemyWorld = float.Parse(aData[9], aCulture);
        itsSaveEnemyCount = int.Parse(aData[10]);
        itsSaveGameTime = float.Parse(aData[11], aCulture);
        itsGameTimeAll = float.Parse(aData[12], aCulture);
    }

    /// <summary>
    /// The world clone registers as the current BFWorld (music, fog); its tiles come from the prefab.
    /// </summary>
    private void LoadWorld(int theWorldID)
    {
        UnloadWorld();
        GameObject aWorld = (GameObject)Instantiate(itsWorlds[theWorldID].gameObject);
        aWorld.SetActive(true);
        itsWorld = aWorld.GetComponent<BFWorld>();
        GetComponent<BFSkyBoxes>().SetSkyBox(itsWorld.itsSkyBox);
        KGFAccessor.GetObject<BFSimulator>().SetWorld(itsWorlds[theWorldID]);
    }

    private void UnloadWorld()
    {
        if (itsWorld != null)
        {
            itsWorld.Unload();
            Destroy(itsWorld.gameObject);
            itsWorld = null;
        }
    }

    /// <summary>
    /// Common start of a run once the level is placed: full health, fresh enemies, default camera,
    /// paused until the cutscene or the pre-game screen starts play.
    /// </summary>
    private void StartRun()
    {
        BFCharacter aCharacter = KGFAccessor.GetObject<BFCharacter>();
        aCharacter.SetHealthToMax();
        aCharacter.SetStaminaToMax();
        aCharacter.ResetMaterial();
        ResetPursuer();
        KGFAccessor.GetObject<BFSimulatorEnemies>().ResetAllEnemies();
        BFSimulator aSimulator = KGFAccessor.GetObject<BFSimulator>();
        aSimulator.ResetSpeed();
        aSimulator.SetSimulatorMode(BFSimulator.SimulatorMode.Pause);
        itsManualCam = null;
        UpdateCamera();
        itsLevelFinished = false;
        itsGameIsRunning = true;
        ResetGameStartTime();
    }

    /// <summary>
    /// After a catch the zombies go down and the runner's material stops fading.
    /// </summary>
    private void ResetPursuer()
    {
        EnemyFollower aFollower = KGFAccessor.GetObject<EnemyFollower>();
        iTween.Stop(aFollower.gameObject);
        aFollower.Reset();
    }

    private void CollectDailyCoins()
    {
        KGFAccessor.GetObject<BFInventory>().CollectCoins(BFGUIDailyCoins.GetCoinsToAdd());
        BFGUIDailyCoins.ResetCoinsToAdd();
    }
}
