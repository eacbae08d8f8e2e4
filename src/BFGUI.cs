/*
 * Drives the game's UI from the current BFGameController game mode: menus, HUD bars, minimap,
 * inventory slots, music, cutscene objects and short screen effects. Start attaches handlers to
 * the character, enemy simulator, inventory, cutscenes and game mode events, then InitializeGUI
 * brings the menus up and switches to Main. A mode change only sets itsUpdateMenu, and LateUpdate
 * then calls UpdateMenuForMode once, which toggles menus by mode, refreshes music and health bars
 * and repaints the panel. Update handles Escape navigation every frame, feeds the simulator's
 * progress into the minimap while in game, and refills the inventory slots.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class BFGUI : KGFObject
{
    /// <summary>
    /// Indexed by the integer value of BFGameController.GameMode in UpdateMenuForMode, so its order
    /// must follow the enum; entries may be null, and one GameObject may sit under several modes.
    /// </summary>
    public GameObject[] itsMenus = new GameObject[0];

    public const string itsMusicCombat = "music_combat";
    public string itsMusicExhausted    = "music_exhausted";

    public Cutscene itsCutSceneIntro;
    public Cutscene itsCutSceneOutro;

    public GameObject itsMenuIngame;
    public GameObject itsMenuIngameLeftHand;
    public GameObject itsMenuMinimap;
    public GameObject itsMenuLoading;
    public GameObject itsMenuInventory;
    public UISprite itsBackBlood;
    public UITexture itsBackBloodTexture;
    public Texture2D[] itsBloodTextures;

    public UICheckbox itsCheckboxTutorials;
    public UICheckbox itsCheckboxLeftHand;

    public GameObject itsHUDSelf;
    public UISprite itsHealthBarForeground;
    public UISprite itsHealthBarBackground;
    public UISprite itsHealthBarOverlay;
    public UISprite itsStaminaBarForeground;
    public UISprite itsStaminaBarBackground;
    public UISprite itsStaminBarOverlay;
    public UISprite itsHealthBarOtherForeground;
    public UISprite itsHealthBarOtherBackground;
    public UISprite itsHealthBarOtherOverlay;
    public GameObject itsBarStamina;
    /// <summary>
    /// Sprite names picked by maximum value minus 2 for maxima from 2 to 8, so seven entries cover
    /// that range; a maximum of 5 picks index 3.
    /// </summary>
    public string[] itsBarTextures2;
    public GameObject itsGOHealthOther;

    public BFGUITutorial itsTutorial;

    public UITexture itsMapTexture;
    public Texture2D[] itsMaps;
    public UILabel itsMapTitle;

    public UIPanel itsPanel;

    public BFInventory        itsInventory;
    private BFCharacter       itsCharacter;
    public BFSimulator        itsSimulator;
    private BFSimulatorEnemies itsSimulatorEnemies;

    /// <summary>
    /// Pool of five display copies built in Start; UpdateInventoryState reuses them every frame
    /// instead of creating new ones.
    /// </summary>
    private List<BFInventoryItemDisplay> itsListInventoryItems = new List<BFInventoryItemDisplay>();

    /// <summary>
    /// Starts true so the first ToggleSpeed outside combat switches the character to walking.
    /// The simulator keeps the runner walking while it is false.
    /// </summary>
    public bool itsModeFast = true;
    /// <summary>
    /// Set by the game mode event and cleared in LateUpdate, so several mode changes within one
    /// frame cause a single menu rebuild.
    /// </summary>
    private bool itsUpdateMenu = false;

    public BFInventoryItemDisplay itsOriginalInventoryItem;
    public Transform              itsInventoryItemDisplayParent;

    public Transform itsMinimapChar;
    public Transform itsMinimapEnemy;
    public Transform itsMinimapBackground;

    /// <summary>
    /// Progress fractions along the level, where 1 puts a marker at the right end of the bar; see
    /// UpdateMinimap.
    /// </summary>
    private float itsMinimapPosChar = 0;
    private float itsMinimapPosEnemy = 0;
    public int itsMinimapWidth = 200;

    public UIRoot itsRoot;

    public UILabel       itsLabelCoins;
    public GameObject[]  itsGODeactivateOnLoading;
    public BFGUIDailyCoins itsDailyCoins;

    public UISprite[]           itsSpritesProgress;
    public CombatHintAnimation  itsAnimationUp;
    public CombatHintAnimation  itsAnimationDown;

    public KGFDelegate          EventLoadingFinished = new KGFDelegate();

    public void SetPositionMapPositions(float thePos, float thePosEnemy)
    {
        itsMinimapPosChar = thePos;
        itsMinimapPosEnemy = thePosEnemy;
        UpdateMinimap();
    }

    /// <summary>
    /// Maps a fraction to x = -10 - (1 - fraction) * width, so with width 200 a fraction of 1 gives
    /// -10, 0.5 gives -110 and 0 gives -210. The background bar is scaled to the same width, and
    /// the enemy marker shows only once the simulator reports that the enemy has started.
    /// </summary>
    private void UpdateMinimap()
    {
        itsMinimapBackground.localScale = new Vector3(itsMinimapWidth, 9, 1);
        itsMinimapChar.localPosition = new Vector3(-10 - (1 - itsMinimapPosChar)* itsMinimapWidth, itsMinimapChar.localPosition.y, 0);
        itsMinimapEnemy.gameObject.SetActive(itsSimulator.itsEnemyStarted);
        itsMinimapEnemy.localPosition = new Vector3(-10 - (1 - itsMinimapPosEnemy)* itsMinimapWidth, itsMinimapEnemy.localPosition.y, 0);
    }

    void Start()
    {
        // Clones the template five times under the display parent, resetting position and scale
        // after reparenting so each copy starts at the parent's origin.
        for (int i = 0; i < 5; i++)
        {
            BFInventoryItemDisplay aItem = ((GameObject)(Instantiate(itsOriginalInventoryItem.gameObject))).GetComponent<BFInventoryItemDisplay>();
            aItem.transform.parent = itsInventoryItemDisplayParent;
            aItem.transform.localPosition = Vector3.zero;
            aItem.transform.localScale = Vector3.one;
            itsListInventoryItems.Add(aItem);
        }

        itsTutorial.Init();
        // Passing true includes inactive children, so labels in menus not yet shown also get white
        // text with a black 3-unit outline.
        foreach (UILabel aLabel in GetComponentsInChildren<UILabel>(true))
        {
            aLabel.color = Color.white;
            aLabel.effectStyle = UILabel.Effect.Outline;
            aLabel.effectDistance = Vector2.one * 3;
            aLabel.effectColor = Color.black;
        }

        // These subscriptions are how cutscene ends, mode changes, health changes and coin changes
        // reach this class.
        itsCutSceneIntro.EventFinished += OnCutSceneIntroFinished;
        itsCutSceneOutro.EventFinished += OnCutSceneOutroFinished;
        BFGameController.EventGameModeChanged += OnGameModeChanged;

        itsCharacter = KGFAccessor.GetObject<BFCharacter>();
        itsCharacter.EventHealthChange += OnCharacterHealthChanged;

        itsSimulatorEnemies = KGFAccessor.GetObject<BFSimulatorEnemies>();
        itsSimulatorEnemies.EventEnemyHealthChanged += OnEnemyHealthChanged;

        itsInventory.EventCoinsChanged += OnCoinsChanged;
        // Fills the coin label once here because OnCoinsChanged only runs on later changes.
        itsLabelCoins.text = "" + itsInventory.GetCoins();

        UpdateHealthBars();

        StartCoroutine(InitializeGUI());
    }

    void Update()
    {
        // Escape works as a back button: it pauses in game, quits from Main, and otherwise steps
        // back to a parent menu; modes not listed ignore it.
        if (Input.GetKeyUp(KeyCode.Escape))
        {
            switch (BFGameController.GetGameMode())
            {
                case BFGameController.GameMode.InGame:
                    KGFAccessor.GetObject<BFGameController>().PauseGame();
                    break;
                case BFGameController.GameMode.Main:
                    Application.Quit();
                    break;
                case BFGameController.GameMode.Settings:
                    BFGameController.SetGameMode(ButtonSettingsOK.itsGameModePrevious);
                    break;
                case BFGameController.GameMode.MenuPlay:
                case BFGameController.GameMode.MenuMore:
                    BFGameController.SetGameMode(BFGameController.GameMode.Main);
                    break;
                case BFGameController.GameMode.Credits:
                    BFGameController.SetGameMode(BFGameController.GameMode.MenuMore);
                    break;
                case BFGameController.GameMode.Shop:
                    // itsGameModeAfterClose is nullable; when it has no value, Escape leaves the
                    // shop open.
                    if (BFInventory.itsGameModeAfterClose != null)
                    {
                        BFGameController.SetGameMode(BFInventory.itsGameModeAfterClose.Value);
                    }
                    break;
                case BFGameController.GameMode.ShopMoney:
                    BFGameController.SetGameMode(BFGameController.GameMode.Shop);
                    break;
            }
        }

        // Minimap positions are pulled from the simulator only while playing; in other modes the
        // markers keep their last place.
        if (BFGameController.GetGameMode() == BFGameController.GameMode.InGame)
        {
            SetPositionMapPositions(itsSimulator.GetCurrentWorldPercent(), itsSimulator.GetEnemyWorldPercent());
        }

        UpdateInventoryState();
    }

    private void UpdateInventoryState()
    {
        // The slot column is visible only in InGame, but the slots below are still filled in every
        // mode.
        itsInventoryItemDisplayParent.gameObject.SetActive(BFGameController.GetGameMode() == BFGameController.GameMode.InGame);

        // Places the column 50 units in from the left edge, or from the right edge in left-hand
        // mode, and 110 units above the bottom, in the root's manualHeight units. With
        // manualHeight 720 on a 16:9 screen, x = ±(640 - 50) = ±590 and y = -(360 - 110) = -250.
        float aResolution = (float)Screen.width / Screen.height;
        if (BFGameController.GetOptionBool(BFGameController.BFOption.LeftHandMode))
        {
            itsInventoryItemDisplayParent.transform.localPosition = new Vector3(itsRoot.manualHeight * aResolution / 2 - 50, -(itsRoot.manualHeight / 2 - 60 - 50), 0);
        }
        else
        {
            itsInventoryItemDisplayParent.transform.localPosition = new Vector3(-(itsRoot.manualHeight * aResolution / 2 - 50), -(itsRoot.manualHeight / 2 - 60 - 50), 0);
        }

        int i = 0;
        // Items whose display state is off or whose count is zero are skipped. Each shown item
        // takes the next slot, stacked 90 units upward, so the third shown item sits at y = 180.
        foreach (BFInventory.InventoryItem aItem in itsInventory.itsItems)
        {
            if (!aItem.itsDisplayState)
                continue;
            if (aItem.itsCount == 0)
                continue;

            // A count exactly equal to float.Epsilon makes the slot pulse through
            // KGFUtility.PingPong; any other count shows it fully opaque.
            if (aItem.itsCount == float.Epsilon)
            {
                itsListInventoryItems[i].SetAlpha(1 - KGFUtility.PingPong(Time.time, 0.5f, 0, 0, 0.3f));
            }
            else
            {
                itsListInventoryItems[i].SetAlpha(1);
            }
            itsListInventoryItems[i].gameObject.SetActive(true);
            itsListInventoryItems[i].transform.localPosition = new Vector3(0, 90 * i, 0);
            itsListInventoryItems[i].SetTexture(aItem.itsIcon);
            itsListInventoryItems[i].SetPercent(aItem.itsCount);
            i++;
        }

        // Slots left over after the shown items are hidden, so icons from an earlier frame do not
        // linger.
        for (int j = i; j < itsListInventoryItems.Count; j++)
        {
            itsListInventoryItems[j].gameObject.SetActive(false);
        }
    }

    void LateUpdate()
    {
        if (itsUpdateMenu)
        {
            UpdateMenuForMode();
            itsUpdateMenu = false;
        }
    }

    private void OnCoinsChanged (object theSender, System.EventArgs theArgs)
    {
        itsLabelCoins.text = "" + itsInventory.GetCoins();
    }

    /// <summary>
    /// A true theActive hides every object in itsGODeactivateOnLoading, and false shows them again;
    /// the loading screen is set separately by theDisplayLoadingScreen. EventLoadingFinished fires
    /// on every call where theActive is false.
    /// </summary>
    public void SetLoadingMode (bool theActive, bool theDisplayLoadingScreen)
    {
        for (int i = 0; i < itsGODeactivateOnLoading.Length; i++)
        {
            itsGODeactivateOnLoading[i].SetActive(!theActive);
        }
        itsMenuLoading.SetActive(theDisplayLoadingScreen);
        if (!theActive)
        {
            EventLoadingFinished.Trigger(this);
        }
    }

    /// <summary>
    /// Only the tutorial state is saved by this class, and DeSerialize hands the same string back
    /// to it.
    /// </summary>
    public string Serialize()
    {
        return itsTutorial.Serialize();
    }
    public void   DeSerialize (string theData)
    {
        itsTutorial.Deserialize(theData);
    }

    private void OnCutSceneIntroFinished(object theSender, System.EventArgs theArgs)
    {
        KGFAccessor.GetObject<BFGameController>().IntroFinished();
    }

    private void OnCutSceneOutroFinished(object theSender, System.EventArgs theArgs)
    {
        KGFAccessor.GetObject<BFGameController>().OutroFinished();
    }
    
    private void OnCharacterHealthChanged(object theSender, System.EventArgs theArgs)
    {
        UpdateHealthBars();
    }

    /// <summary>
    /// Bars are sized by scale. With health 3 of maximum 5, the foreground is 30 * 3 = 90 wide, the
    /// overlay 150 and the background 5 * 30 + 10 = 160, and the overlay sprite is
    /// itsBarTextures2[3]. Maxima outside 2 to 8 keep the previous sprite name.
    /// </summary>
    private void UpdateHealthBars()
    {
        // Start looks up the character; before that happens, calls such as UpdateHUD do nothing.
        if (itsCharacter == null)
            return;

        float aBarWidth = 30;
        float aBarBorder = 10;

        if (itsCharacter.GetHealthMax() >= 2 && itsCharacter.GetHealthMax() <= 8)
        {
            itsHealthBarOverlay.spriteName = itsBarTextures2[itsCharacter.GetHealthMax() - 2];
        }

        itsHealthBarForeground.transform.localScale = new Vector3(aBarWidth * itsCharacter.GetHealth(), 14, 1);
        itsHealthBarBackground.transform.localScale = new Vector3(itsCharacter.GetHealthMax() * aBarWidth + aBarBorder, 30, 1);
        itsHealthBarOverlay.transform.localScale = new Vector3(itsCharacter.GetHealthMax() * aBarWidth, 15, 1);

        if (itsCharacter.GetStaminaMax() >= 2 && itsCharacter.GetStaminaMax() <= 8)
        {
            itsStaminBarOverlay.spriteName = itsBarTextures2[itsCharacter.GetStaminaMax() - 2];
        }

        itsStaminaBarForeground.transform.localScale = new Vector3(aBarWidth * itsCharacter.GetStamina(), 14, 1);
        itsStaminaBarBackground.transform.localScale = new Vector3(itsCharacter.GetStaminaMax() * aBarWidth + aBarBorder, 30, 1);
        itsStaminBarOverlay.transform.localScale = new Vector3(itsCharacter.GetStaminaMax() * aBarWidth, 15, 1);

        // The enemy bar appears only while an enemy has health left and the mode is InGame, and it
        // uses the same sizing as the player bars.
        if (itsSimulatorEnemies.GetHealthEnemy() > 0 && BFGameController.GetGameMode() == BFGameController.GameMode.InGame)
        {
            itsGOHealthOther.SetActive(true);
            
            if (itsSimulatorEnemies.GetMaxHealthEnemy() >= 2 && itsSimulatorEnemies.GetMaxHealthEnemy() <= 8)
            {
                itsHealthBarOtherOverlay.spriteName = itsBarTextures2[itsSimulatorEnemies.GetMaxHealthEnemy() - 2];
            }
            itsHealthBarOtherForeground.transform.localScale = new Vector3(aBarWidth * itsSimulatorEnemies.GetHealthEnemy(), 14, 1);
            itsHealthBarOtherBackground.transform.localScale = new Vector3(itsSimulatorEnemies.GetMaxHealthEnemy() * aBarWidth + aBarBorder, 30, 1);
            itsHealthBarOtherOverlay.transform.localScale = new Vector3(itsSimulatorEnemies.GetMaxHealthEnemy() * aBarWidth, 15, 1);
        }
        else
        {
            itsGOHealthOther.SetActive(false);
        }
    }

    private void OnEnemyHealthChanged(object theSender, System.EventArgs theArgs)
    {
        UpdateHealthBars();
    }

    private void OnGameModeChanged(object theSender, System.EventArgs theArgs)
    {
        // Defers the menu rebuild to LateUpdate instead of doing it inside the event.
        itsUpdateMenu = true;
    }

    /// <summary>
    /// Every assigned menu is activated first so its components run their Unity start-up, and after
    /// three frame ends the mode is set to Main; the next LateUpdate rebuild hides the menus not
    /// meant for Main. The loading screen stays up for one more frame end, and only then does the
    /// daily-coin check run, with Main stored as the mode to follow it.
    /// </summary>
    IEnumerator InitializeGUI()
    {
        itsMenuLoading.SetActive(true);

        for (int i = 0; i < itsMenus.Length; i++)
        {
            if (itsMenus[i] != null)
            {
                itsMenus[i].SetActive(true);
            }
        }
        yield return new WaitForEndOfFrame();

        yield return new WaitForEndOfFrame();

        yield return new WaitForEndOfFrame();

        BFGameController.SetGameMode(BFGameController.GameMode.Main);

        yield return new WaitForEndOfFrame();

        itsMenuLoading.SetActive(false);

        BFGUIDailyCoins.itsNextGameMode = BFGameController.GameMode.Main;
        itsDailyCoins.CheckDailyCoins();
    }

    /// <summary>
    /// Mode None leaves every menu as it is. The new mode's menu is turned on before the loop, and
    /// the loop skips any entry holding the same object, so a menu shared by several modes stays
    /// on.
    /// </summary>
    private void UpdateMenuForMode()
    {
        BFGameController.GameMode aNewMode = BFGameController.GetGameMode();
        if (aNewMode == BFGameController.GameMode.None)
            return;

        if (itsMenus[(int)aNewMode] != null)
        {
            itsMenus[(int)aNewMode].SetActive(true);
        }

        for (int i = 0; i < itsMenus.Length; i++)
        {
            if (itsMenus[i] != null && (int)aNewMode != i && itsMenus[i] != itsMenus[(int)aNewMode])
            {
                itsMenus[i].SetActive(false);
            }
        }

        // The HUD shows in InGame, Shop and Screenshot. The in-game controls use the left- or
        // right-handed layout from the option, and both checkboxes are synced to the stored
        // options on every rebuild.
        itsHUDSelf.SetActive(aNewMode == BFGameController.GameMode.InGame || aNewMode == BFGameController.GameMode.Shop || aNewMode == BFGameController.GameMode.Screenshot);
        itsMenuMinimap.SetActive(aNewMode == BFGameController.GameMode.InGame);

        bool aLeftHandMode = BFGameController.GetOptionBool(BFGameController.BFOption.LeftHandMode);
        itsCheckboxLeftHand.isChecked = aLeftHandMode;
        itsCheckboxTutorials.isChecked = BFGameController.GetOptionBool(BFGameController.BFOption.Tutorials, true);
        itsMenuIngame.SetActive(aNewMode == BFGameController.GameMode.InGame && !aLeftHandMode);
        itsMenuIngameLeftHand.SetActive(aNewMode == BFGameController.GameMode.InGame && aLeftHandMode);

        itsMenuInventory.SetActive(aNewMode == BFGameController.GameMode.Shop);

        itsCutSceneIntro.gameObject.SetActive(aNewMode == BFGameController.GameMode.Intro);
        itsCutSceneOutro.gameObject.SetActive(aNewMode == BFGameController.GameMode.Outro);

        // World IDs past the end of itsMaps keep the previous map texture, while the title is
        // always updated.
        if (BFGameController.GetCurrentWorldID() < itsMaps.Length)
        {
            itsMapTexture.mainTexture = itsMaps[BFGameController.GetCurrentWorldID()];
        }
        itsMapTitle.text = KGFAccessor.GetObject<BFGameController>().GetCurrentWorldName();

        UpdateMusic();

        UpdateHealthBars();

        itsPanel.Refresh();
    }

    /// <summary>
    /// In InGame, zero stamina takes priority over combat, and combat takes priority over the
    /// world's own track. Intro and Outro restart their cutscenes instead of changing the music,
    /// the death track is reset before it plays, and modes not listed keep whatever is playing.
    /// </summary>
    public void UpdateMusic ()
    {
        switch (BFGameController.GetGameMode())
        {
            case BFGameController.GameMode.InGame:
                if (KGFAccessor.GetObject<BFCharacter>().GetStamina() == 0)
                {
                    KGFAccessor.GetObject<KGFSoundManager>().PlayMusic(itsMusicExhausted);
                }
                else if (BFGameController.GetCombatMode())
                {
                    KGFAccessor.GetObject<KGFSoundManager>().PlayMusic(itsMusicCombat);
                }
                else
                {
                    KGFAccessor.GetObject<KGFSoundManager>().PlayMusic(KGFAccessor.GetObject<BFWorld>().itsMusic);
                }
                break;
            case BFGameController.GameMode.Cutscene:
                KGFAccessor.GetObject<KGFSoundManager>().PlayMusic(KGFAccessor.GetObject<BFWorld>().itsMusic);
                break;
            case BFGameController.GameMode.CutsceneLevelEnd:
                KGFAccessor.GetObject<KGFSoundManager>().PlayMusic("music_victory");
                break;
            case BFGameController.GameMode.Intro:
                itsCutSceneIntro.Reset();
                break;
            case BFGameController.GameMode.Outro:
                itsCutSceneOutro.Reset();
                break;
            case BFGameController.GameMode.Dying:
                KGFAccessor.GetObject<KGFSoundManager>().Reset("music_death");
                KGFAccessor.GetObject<KGFSoundManager>().PlayMusic("music_death");
                break;
            case BFGameController.GameMode.Main:
            case BFGameController.GameMode.MenuPause:
                KGFAccessor.GetObject<KGFSoundManager>().PlayMusic("music_main");
                break;
        }
    }

    /// <summary>
    /// Switches to Screenshot mode, which the menu rebuild treats as a HUD-showing mode, and
    /// remembers the previous mode so the coroutine can restore it.
    /// </summary>
    public void TakeScreenshot (System.Action<Texture2D> theCompletionHandler)
    {
        BFGameController.GameMode aMode = BFGameController.GetGameMode();
        BFGameController.SetGameMode(BFGameController.GameMode.Screenshot);
        StartCoroutine(TakeScreenshotCoroutine(theCompletionHandler, aMode));
    }

    private IEnumerator TakeScreenshotCoroutine (System.Action<Texture2D> theCompletionHandler, BFGameController.GameMode theOldGameMode)
    {
        // ReadPixels must run after rendering finishes, so the capture waits for the end of the
        // frame. The full-screen texture without mipmaps goes to the caller before the old mode is
        // restored.
        yield return new WaitForEndOfFrame();
        Texture2D aTexture = new Texture2D(Screen.width, Screen.height, TextureFormat.RGB24, false);
        aTexture.ReadPixels(new Rect(0, 0, Screen.width, Screen.height), 0, 0);
        aTexture.Apply();
        theCompletionHandler(aTexture);
        BFGameController.SetGameMode(theOldGameMode);
    }

	/// <summary>
	/// Acts only in InGame. During combat the button aborts the fight and leaves itsModeFast
	/// unchanged; otherwise it flips between run and walk.
	/// </summary>
	public void ToggleSpeed()
    {
        BFGameController.GameMode aMode = BFGameController.GetGameMode();
        if (aMode == BFGameController.GameMode.InGame)
        {
            if (BFGameController.GetCombatMode())
            {
                KGFAccessor.GetObject<BFSimulatorEnemies>().AbortCombat();
            }
            else
            {
                BFSimulator aSimulator = KGFAccessor.GetObject<BFSimulator>();
                itsModeFast = !itsModeFast;
                aSimulator.SetModeCharacter(itsModeFast ? BFSimulator.MovementType.Run : BFSimulator.MovementType.Walk);
            }
        }
    }

    public void OnMusicChange(float theValue)
    {
        KGFAccessor.GetObject<KGFSoundManager>().SetVolume(KGFSoundManager.KGFAudioType.Music, theValue);
    }
    public void OnSFXChange(float theValue)
    {
        KGFAccessor.GetObject<KGFSoundManager>().SetVolume(KGFSoundManager.KGFAudioType.SFX, theValue);
    }

    public void Blood()
    {
        StartCoroutine(BloodCoroutine());
    }

    /// <summary>
    /// Shows a random blood texture at full alpha and flashes the overlay sprite from 0 to 1 to 0
    /// to 1 in 0.2-second steps. It then fades both to zero over 0.2 seconds and hides them after
    /// 0.25. Random.Range with int bounds excludes the upper bound, so any index of
    /// itsBloodTextures can be picked.
    /// </summary>
    private IEnumerator BloodCoroutine()
    {
        itsBackBloodTexture.alpha = 1;
        itsBackBloodTexture.mainTexture = itsBloodTextures[Random.Range(0, itsBloodTextures.Length)];
        itsBackBloodTexture.gameObject.SetActive(true);
        itsBackBlood.alpha = 0;
        itsBackBlood.gameObject.SetActive(true);
        // iTween calls BloodUpdate and Blood2Update by their names, so those method names must
        // match these strings.
        iTween.ValueTo(gameObject, iTween.Hash("from" ,0, "to",1, "time", 0.2f, "onupdate", "BloodUpdate"));
        yield return new WaitForSeconds(0.2f);
        iTween.ValueTo(gameObject, iTween.Hash("from" ,1, "to" ,0, "time", 0.2f, "onupdate", "BloodUpdate"));
        yield return new WaitForSeconds(0.2f);
        iTween.ValueTo(gameObject, iTween.Hash("from" ,0, "to",1, "time", 0.2f, "onupdate", "BloodUpdate"));
        yield return new WaitForSeconds(0.2f);
        iTween.ValueTo(gameObject, iTween.Hash("from" ,1, "to" ,0, "time", 0.2f, "onupdate", "BloodUpdate"));
        iTween.ValueTo(gameObject, iTween.Hash("from" ,1, "to" ,0, "time", 0.2f, "onupdate", "Blood2Update"));
        yield return new WaitForSeconds(0.25f);
        itsBackBlood.gameObject.SetActive(false);
        itsBackBloodTexture.gameObject.SetActive(false);
    }

    private void BloodUpdate(float theValue)
    {
        itsBackBlood.alpha = theValue;
    }

    private void Blood2Update(float theValue)
    {
        itsBackBloodTexture.alpha = theValue;
    }

    public void UpdateHUD ()
    {
        UpdateHealthBars();
    }

    /// <summary>
    /// Applies the same fill fraction to every progress sprite and repaints the panel.
    /// </summary>
    public void SetLoadingProgress (float theProgress)
    {
        foreach (UISprite aSpriteProgress in itsSpritesProgress)
        {
            aSpriteProgress.fillAmount = theProgress;
            itsPanel.Refresh();
        }
    }

    /// <summary>
    /// The attack and evade hints exclude each other: starting one stops the other, and a start is
    /// ignored while its own sprite is already enabled, so repeated calls do not restart the
    /// animation.
    /// </summary>
    public void CombatInfoAttack(bool theStart)
    {
        if (theStart)
        {
            if (!itsAnimationUp.itsSprite.enabled)
            {
                itsAnimationDown.StopAnimation();

                itsAnimationUp.StartAnimation();
            }
        }
        else
        {
            itsAnimationUp.StopAnimation();
        }
    }

    /// <summary>
    /// Reports whether the evade hint is showing by reading its sprite's enabled flag.
    /// </summary>
    public bool GetCombatInfoEvadeActive()
    {
        return itsAnimationDown.itsSprite.enabled;
    }

    public void CombatInfoEvade(bool theStart)
    {
        if (theStart)
        {
            if (!itsAnimationDown.itsSprite.enabled)
            {
                itsAnimationUp.StopAnimation();
                itsAnimationDown.StartAnimation();
            }
        }
        else
        {
            itsAnimationDown.StopAnimation();
        }
    }
}
