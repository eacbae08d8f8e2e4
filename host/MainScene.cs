/*
 * Build returns the scene's top-level objects. It clears the previous frame and resets static
 * fields, then creates controller, serializer, sound manager, camera and input roots. It adds the
 * GUI and inventory, appends WorldScene's gameplay objects and links them both ways. Every
 * top-level object starts inactive through Top and is switched on only after all references and
 * the sound clip list are filled. The small helpers (Go, Add, Label, Sprite, Button, Screen)
 * create named children, and those names are what GameSession's click and screen commands look
 * for.
 */
using System.Collections.Generic;
using UnityEngine;
using GameMode = BFGameController.GameMode;

// The main scene as the engine's editor would have saved it, built in code: controller, serializer, sound,
// camera, inventory and the GUI with one screen per game mode. The gameplay objects come from WorldScene.
public static class MainScene
{
	/// <summary>
	/// Order matters: statics are reset before any component exists, the world is built after the
	/// GUI so each can be handed the other, and activation comes after all wiring.
	/// </summary>
	public static List<GameObject> Build()
	{
		Frame.Clear();
		ResetStatics();
		List<GameObject> aTop = new List<GameObject>();

		GameObject aControllerGO = Top(aTop, "GameController");
		BFGameController aController = aControllerGO.AddComponent<BFGameController>();
		aControllerGO.AddComponent<BFSkyBoxes>();
		Top(aTop, "Serializer").AddComponent<BFSerializer>();
		KGFSoundManager aSound = Top(aTop, "SoundManager").AddComponent<KGFSoundManager>();
		aSound.itsMinPoolSize = 24;
		GameObject aCamera = Top(aTop, "MainCamera");
		aCamera.AddComponent<Camera>();
		aCamera.AddComponent<KGFOrbitCam>();
		aCamera.AddComponent<CameraPerformance>();
		// Three orbit camera settings live as children of the camera, each held in its own
		// controller field.
		aController.itsOrbitCamSettingsDefault = Add<KGFOrbitCamSettings>(aCamera, "OrbitCamSettingsDefault");
		aController.itsOrbitCamSettingsCombatNear = Add<KGFOrbitCamSettings>(aCamera, "OrbitCamSettingsCombatNear");
		aController.itsOrbitCamSettingsCombatFar = Add<KGFOrbitCamSettings>(aCamera, "OrbitCamSettingsCombatFar");
		GameObject anInput = Top(aTop, "Input");
		anInput.AddComponent<EasyTouch>();
		anInput.AddComponent<BFSwipe>();

		GameObject aGUIGO = Top(aTop, "GUI");
		BFGUI aGUI = BuildGUI(aGUIGO, Top(aTop, "Inventory"), aControllerGO);
		BFInventory anInventory = aGUI.itsInventory;

		List<GameObject> aWorld = WorldScene.Build();
		aTop.AddRange(aWorld);
		// Find also searches inactive children, since nothing is active yet, and takes the first
		// match in list order.
		BFSimulator aSimulator = Find<BFSimulator>(aWorld);
		aGUI.itsSimulator = aSimulator;
		aSimulator.itsGUI = aGUI;
		aSimulator.itsInventory = anInventory;
		aSimulator.itsSoundManager = aSound;
		aSimulator.itsCameraPlay = aCamera.GetComponent<Camera>();
		Find<BFSimulatorEnemies>(aWorld).itsInventory = anInventory;
		Find<BFSimulatorItems>(aWorld).itsInventory = anInventory;
		// Every BFWorld below any world object, including inactive ones, joins the controller's
		// world list in search order.
		List<BFWorld> aWorlds = new List<BFWorld>();
		foreach (GameObject aGO in aWorld)
			aWorlds.AddRange(aGO.GetComponentsInChildren<BFWorld>(true));
		aController.itsWorlds = aWorlds.ToArray();

		// The clip IDs to register are fixed music and effect names and names read from the GUI,
		// inventory and simulator. Each world's music, each weapon's swing and attack sounds and
		// each item's use and pickup sounds are added below.
		List<string> aClips = new List<string> { "music_main", "music_death", BFGUI.itsMusicCombat, aGUI.itsMusicExhausted, "music_victory",
			anInventory.itsSoundCoinsPickup, anInventory.itsSoundCoinsSpend, "savepoint", "one_hit_kill",
			aSimulator.itsSoundAccelerate, aSimulator.itsSoundDecelerate, aSimulator.itsSoundLeftRight };
		foreach (BFWorld aBFWorld in aWorlds)
			aClips.Add(aBFWorld.itsMusic);
		BFCharacter aCharacter = Find<BFCharacter>(aWorld);
		List<BFWeapon> aWeapons = new List<BFWeapon>(aCharacter.itsWeaponsNear);
		aWeapons.AddRange(aCharacter.itsWeaponsLongRange);
		foreach (BFEnemy anEnemy in Find<BFSimulatorEnemies>(aWorld).itsEnemies)
			aWeapons.Add(anEnemy.itsWeapon);
		foreach (BFWeapon aWeapon in aWeapons)
			aClips.AddRange(new string[] { aWeapon.itsSoundSwing, aWeapon.itsSoundAttack });
		foreach (BFInventory.InventoryItem anItem in anInventory.itsItems)
		{
			aClips.Add(anItem.itsUseSound);
			aClips.Add(anItem.itsPickUpSound);
		}
		// Each non-empty ID is added once, with one clip of the same name. item_pickup is set on
		// all 21 items and potion_drink on two, yet each ends up registered a single time.
		foreach (string aClip in aClips)
		{
			if (!string.IsNullOrEmpty(aClip) && !aSound.itsClips.Exists(aC => aC.itsID == aClip))
				aSound.itsClips.Add(new KGFSoundManager.AudioClipID { itsID = aClip, itsClipNames = new string[] { aClip } });
		}

		// Components added to inactive objects start only when activated here, so they find every
		// reference set above.
		foreach (GameObject aGO in aTop)
			aGO.SetActive(true);

		// One buy button per shop entry, named after its item so `click` can reach each.
		foreach (BFInventory.InventoryItem anItem in anInventory.itsItems)
		{
			// Items without a GUI entry are skipped.
			if (anItem.itsGUIEntry != null)
				anItem.itsGUIEntry.itsButtonBuy.gameObject.name = "ButtonInventoryBuy_" + anItem.itsID;
		}
		return aTop;
	}

	// Static fields of scripts that a scene built earlier in the same process may have changed.
	static void ResetStatics()
	{
		// itsCategory is private, so it is cleared through reflection. If the field were renamed,
		// GetField would return null and this line would throw.
		BFInventory.itsGameModeAfterClose = null;
		typeof(BFInventory).GetField("itsCategory", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static).SetValue(null, null);
		BFGUIDailyCoins.itsNextGameMode = BFGameController.GameMode.Main;
		BFGUIInventory.itsShowButtons = true;
		BFGUIMessagePostButton.itsGameModeContinue = BFGameController.GameMode.Main;
		BFChangeAllowedSideways.itsAllowedSideWaysAll = BFChangeAllowedSideways.AllowedSidewaysType.All;
		BFTile.itsSideWayMaxDistance = 2;
		ButtonMissingInternetOK.itsLastGameMode = BFGameController.GameMode.None;
		ButtonPlayCenterBack.itsModeBack = BFGameController.GameMode.Main;
		ButtonSettingsOK.itsGameModePrevious = BFGameController.GameMode.Main;
		// A fresh KGFDelegate drops the handlers that objects of an earlier scene had added to the
		// volume event.
		KGFSoundManager.EventVolumeChanged = new KGFDelegate();
	}

	static BFGUI BuildGUI(GameObject theRoot, GameObject theInventory, GameObject theController)
	{
		// BFGUI, UIRoot and UIPanel share the GUI root, which also receives the sliders' change
		// messages set up below.
		BFGUI aGUI = theRoot.AddComponent<BFGUI>();
		aGUI.itsRoot = theRoot.AddComponent<UIRoot>();
		aGUI.itsPanel = theRoot.AddComponent<UIPanel>();
		UIAtlas anAtlas = Add<UIAtlas>(theRoot, "Atlas");
		// One slot per GameMode value, indexed by casting the mode to int, so every mode value
		// must be below the count of values. A mode given no screen below keeps a null slot.
		GameObject[] aMenus = aGUI.itsMenus = new GameObject[System.Enum.GetValues(typeof(GameMode)).Length];

		// The loading screen and its progress bar sit outside the mode array, in their own fields.
		aGUI.itsMenuLoading = Screen(theRoot, "MenuLoading", "LabelLoading", "LOADING...");
		aGUI.itsSpritesProgress = new UISprite[] { Sprite(aGUI.itsMenuLoading, "ProgressBar", "bar_progress") };
		aGUI.itsGODeactivateOnLoading = new GameObject[0];

		GameObject aMain = aMenus[(int)GameMode.Main] = Screen(theRoot, "MenuMain", "LabelTitle", "MAIN MENU");
		Button<ButtonMenuPlay>(aMain, "PLAY");
		Button<ButtonMenuMore>(aMain, "MORE");
		Button<ButtonSettingsOpen>(aMain, "SETTINGS");
		Button<ButtonMenuAchievements>(aMain, "ACHIEVEMENTS");
		BFLabelMultiplatform aControls = Label(aMain, "LabelControls", "").gameObject.AddComponent<BFLabelMultiplatform>();
		aControls.itsLabelDefault = "ARROW KEYS TO MOVE";
		aControls.itsLabelAndroid = "SWIPE TO MOVE";

		GameObject aPlay = aMenus[(int)GameMode.MenuPlay] = Screen(theRoot, "MenuPlay", "LabelTitle", "PLAY", "LabelArcade", "ARCADE");
		Button<ButtonMenuPlayStory>(aPlay, "STORY");
		// Each arcade button is named after its type, such as ButtonMenuArcadeRun, so each can be
		// clicked on its own.
		ArcadeButton(aPlay, BFLevel.ArcadeModeType.Mix, "MIX");
		ArcadeButton(aPlay, BFLevel.ArcadeModeType.Run, "RUN");
		ArcadeButton(aPlay, BFLevel.ArcadeModeType.Fight, "FIGHT");
		Button<ButtonMenuPlayBack>(aPlay, "BACK");

		GameObject aStory = aMenus[(int)GameMode.MenuPlayStory] = Screen(theRoot, "MenuPlayStory", "LabelTitle", "STORY");
		Button<ButtonMenuContinue>(aStory, "CONTINUE");
		Button<ButtonMenuNewGame>(aStory, "NEW GAME");
		Button<ButtonMenuPlayStoryBack>(aStory, "BACK");

		GameObject aMore = aMenus[(int)GameMode.MenuMore] = Screen(theRoot, "MenuMore", "LabelTitle", "MORE");
		Button<ButtonMenuCredits>(aMore, "CREDITS");
		ButtonWebLink aWeb = Button<ButtonWebLink>(aMore, "WEBSITE");
		aWeb.itsUrl = "http://www.example.com";
		// Both store buttons share a caption but get different names. BFShowOnIOS receives the iOS
		// one to show and the other to hide.
		ButtonWebLink aStore = Button<ButtonWebLink>(aMore, "RATE US", "ButtonWebLinkStore");
		aStore.itsUrl = "market://details?id=com.example.game";
		ButtonWebLink aStoreIOS = Button<ButtonWebLink>(aMore, "RATE US", "ButtonWebLinkStoreIOS");
		aStoreIOS.itsUrl = "itms-apps://itunes.example.com/app";
		BFShowOnIOS anIOS = aMore.AddComponent<BFShowOnIOS>();
		anIOS.itsGOShow = aStoreIOS.gameObject;
		anIOS.itsGOHide = aStore.gameObject;
		Button<ButtonMenuMoreBack>(aMore, "BACK");

		GameObject aCredits = aMenus[(int)GameMode.Credits] = Screen(theRoot, "MenuCredits", "LabelTitle", "CREDITS",
			"LabelCredits", "GAME DESIGN, CODE, ART AND MUSIC BY THE TEAM");
		Button<ButtonMenuMore>(aCredits, "BACK");

		GameObject aSettings = aMenus[(int)GameMode.Settings] = Screen(theRoot, "MenuSettings", "LabelTitle", "SETTINGS",
			"LabelMusic", "MUSIC", "LabelSFX", "EFFECTS");
		// Checkbox objects are named after their handler class, such as ButtonSettingsLeftHand,
		// and the GUI keeps the UICheckbox.
		aGUI.itsCheckboxLeftHand = Checkbox<ButtonSettingsLeftHand>(aSettings, "LEFT HAND MODE");
		aGUI.itsCheckboxTutorials = Checkbox<ButtonSettingsTutorials>(aSettings, "TUTORIALS");
		// The sliders report changes by calling OnMusicChange or OnSFXChange on the GUI root.
		Slider(aSettings, "SliderMusic", theRoot, "OnMusicChange");
		Slider(aSettings, "SliderSFX", theRoot, "OnSFXChange");
		Button<ButtonSettingsOK>(aSettings, "OK");

		GameObject aNewGame = aMenus[(int)GameMode.NewGameQuestion] = Screen(theRoot, "MenuNewGameQuestion",
			"LabelQuestion", "START A NEW GAME? YOUR SAVED PROGRESS WILL BE LOST.");
		Button<ButtonNewGameQuestionYes>(aNewGame, "YES");
		Button<ButtonNewGameQuestionNo>(aNewGame, "NO");

		// Each string array becomes one cutscene screen, and each string one element on it. The
		// intro has two screens of two lines each, the outro two screens of one line each.
		aGUI.itsCutSceneIntro = MakeCutscene(theRoot, "CutsceneIntro",
			new string[] { "THE CITY SLEEPS.", "SOMEONE IS HUNTING YOU." },
			new string[] { "RUN.", "FIGHT YOUR WAY OUT." });
		aGUI.itsCutSceneOutro = MakeCutscene(theRoot, "CutsceneOutro",
			new string[] { "THE HUNT IS OVER." },
			new string[] { "THE END." });

		GameObject aMap = aMenus[(int)GameMode.Map] = Screen(theRoot, "MenuMap");
		aGUI.itsMapTitle = Label(aMap, "LabelMapTitle", "WORLD");
		aGUI.itsMapTexture = Add<UITexture>(aMap, "MapTexture");
		// Four blank 512 by 512 textures fill the map list; BuildMap lays out markers for four
		// worlds as well.
		aGUI.itsMaps = new Texture2D[] { new Texture2D(512, 512), new Texture2D(512, 512), new Texture2D(512, 512), new Texture2D(512, 512) };
		BuildMap(aMap, anAtlas);
		Button<ButtonMapOK>(aMap, "GO");

		GameObject aPreGame = aMenus[(int)GameMode.PreGame] = Screen(theRoot, "MenuPreGame", "LabelTitle", "GET READY");
		Button<ButtonPreGameContinue>(aPreGame, "START");

		GameObject aCountdown = aMenus[(int)GameMode.PreIngameCountdown] = Screen(theRoot, "MenuCountdown");
		aCountdown.AddComponent<BFCountdownAnimation>().itsLabelCountDown = Label(aCountdown, "LabelCountdown", "3");

		GameObject aTutorial = aMenus[(int)GameMode.Tutorial] = Screen(theRoot, "MenuTutorial");
		BFGUITutorial aGUITutorial = aGUI.itsTutorial = aTutorial.AddComponent<BFGUITutorial>();
		aGUITutorial.itsLabelTitle = Label(aTutorial, "LabelTutorialTitle", "TUTORIAL");
		aGUITutorial.itsLabelText = Label(aTutorial, "LabelTutorialText", "");
		aGUITutorial.itsSprites = new UISprite[] { Sprite(aTutorial, "TutorialSprite0", ""), Sprite(aTutorial, "TutorialSprite1", "") };
		// Six animation slots, with the first left null and the other five holding hand sprites.
		aGUITutorial.itsFixedAnimations = new GameObject[] { null, Sprite(aTutorial, "HandLeft", "hand").gameObject, Sprite(aTutorial, "HandRight", "hand").gameObject,
			Sprite(aTutorial, "HandLeftRight", "hand").gameObject, Sprite(aTutorial, "HandUp", "hand").gameObject, Sprite(aTutorial, "HandUpDown", "hand").gameObject };
		aGUITutorial.itsButtonContinue = Button<ButtonTutorialContinue>(aTutorial, "CONTINUE").gameObject;
		aGUITutorial.itsButtonShop = Button<ButtonTutorialInventory>(aTutorial, "SHOP").gameObject;
		UICheckbox aShowTutorials = Add<UICheckbox>(aTutorial, "CheckboxTutorial");
		// CheckboxTutorial gets a reference to the UICheckbox on its own object.
		aShowTutorials.gameObject.AddComponent<CheckboxTutorial>().itsCheckBoxShowTutorials = aShowTutorials;
		Label(aShowTutorials.gameObject, "LabelCheckboxTutorial", "SHOW TUTORIALS");

		GameObject aPause = aMenus[(int)GameMode.MenuPause] = Screen(theRoot, "MenuPause", "LabelTitle", "PAUSE");
		Button<ButtonMenuPauseContinue>(aPause, "CONTINUE");
		Button<ButtonMenuPauseSettings>(aPause, "SETTINGS");
		Button<ButtonMenuPauseExit>(aPause, "EXIT");

		GameObject aShop = aMenus[(int)GameMode.Shop] = Screen(theRoot, "MenuShop", "LabelTitle", "SHOP");
		// Each category button is named after its category, such as
		// ButtonInventoryCategoryWeapons, and BFGUIInventory lists them in this order.
		aShop.AddComponent<BFGUIInventory>().itsButtons = new GameObject[] {
			CategoryButton(aShop, BFInventory.InventoryCategory.Weapons, "WEAPONS"), CategoryButton(aShop, BFInventory.InventoryCategory.Potions, "ITEMS"),
			CategoryButton(aShop, BFInventory.InventoryCategory.GameModes, "GAME MODES"), CategoryButton(aShop, BFInventory.InventoryCategory.Shop, "COINS") };
		Button<ButtonInventoryRestore>(aShop, "RESTORE PURCHASES");
		Button<ButtonInventoryBack>(aShop, "BACK");
		// The item list screen is not in the mode array. Its object goes to BuildInventory, which
		// puts the item name, description and scrolling grid under it.
		aGUI.itsMenuInventory = Screen(theRoot, "MenuInventoryList");

		GameObject aShopInfo = aMenus[(int)GameMode.ShopInfo] = Screen(theRoot, "MenuShopInfo");
		// The inventory component sits on its own top-level object from Build, not under the GUI
		// root.
		BFInventory anInventory = aGUI.itsInventory = BuildInventory(theInventory, aGUI.itsMenuInventory);
		anInventory.itsMenuInfo = aShopInfo;
		anInventory.itsLabelInfo = Label(aShopInfo, "LabelInfo", "");
		// The OK button carries ButtonInventoryInfoOK plus a UIButton, and the inventory keeps the
		// UIButton.
		anInventory.itsButtonInfoScreen = Button<ButtonInventoryInfoOK>(aShopInfo, "OK").gameObject.AddComponent<UIButton>();

		GameObject aShopMoney = aMenus[(int)GameMode.ShopMoney] = Screen(theRoot, "MenuShopMoney", "LabelInfo", "NOT ENOUGH COINS");
		Button<ButtonInventoryMoneyOK>(aShopMoney, "OK");

		GameObject aSave = aMenus[(int)GameMode.SaveQuestion] = Screen(theRoot, "MenuSaveQuestion", "LabelTitle", "SAVE POINT");
		// Only the save button is handed to BFGUISavepoint; NO and GET COINS act through their own
		// classes.
		BFGUISavepoint aSavepoint = aSave.AddComponent<BFGUISavepoint>();
		Label(aSave, "LabelQuestion", "SAVE YOUR PROGRESS HERE? PRICE IN COINS:");
		aSavepoint.itsLabelPrice = Label(aSave, "LabelPrice", "0");
		aSavepoint.itsButtonYes = Button<ButtonSaveYes>(aSave, "SAVE").gameObject;
		Button<ButtonSaveNo>(aSave, "NO");
		Button<ButtonSaveInventory>(aSave, "GET COINS");

		GameObject aSummary = aMenus[(int)GameMode.Summary] = Screen(theRoot, "MenuSummary", "LabelTitle", "LEVEL COMPLETE");
		Button<ButtonSummaryOK>(aSummary, "OK");

		GameObject aDead = aMenus[(int)GameMode.Dead] = Screen(theRoot, "MenuDead", "LabelTitle", "YOU DIED");
		BFGUIDead aGUIDead = aDead.AddComponent<BFGUIDead>();
		aGUIDead.itsLabelTime = Label(aDead, "LabelTime", "00:00");
		aGUIDead.itsLabelDistance = Label(aDead, "LabelDistance", "0 meters");
		// ButtonMenuContinue and ButtonMenuPauseExit appear here under the same names as on the
		// story and pause screens. GameSession's click takes the first active match, so the screen
		// that is active decides which one is hit.
		Button<ButtonMenuContinue>(aDead, "CONTINUE");
		Button<ButtonDeadTwitter>(aDead, "SHARE +100");
		Button<ButtonMenuPauseExit>(aDead, "MENU");

		GameObject aReanimate = aMenus[(int)GameMode.DeadArcadeReanimate] = Screen(theRoot, "MenuDeadArcadeReanimate", "LabelTitle", "YOU DIED");
		BuildReanimate(aReanimate, theController).itsInventory = anInventory;

		GameObject aDeadArcade = aMenus[(int)GameMode.DeadArcade] = Screen(theRoot, "MenuDeadArcade", "LabelTitle", "GAME OVER");
		BFGUIDeadArcade aGUIDeadArcade = aDeadArcade.AddComponent<BFGUIDeadArcade>();
		aGUIDeadArcade.itsLabelTime = Label(aDeadArcade, "LabelTime", "00:00");
		aGUIDeadArcade.itsLabelDistance = Label(aDeadArcade, "LabelDistance", "0 meters");
		Button<ButtonMenuPauseExit>(aDeadArcade, "MENU");

		aMenus[(int)GameMode.PleaseWait] = Screen(theRoot, "MenuPleaseWait", "LabelInfo", "PLEASE WAIT...");
		GameObject aPostOK = aMenus[(int)GameMode.MessagePostOK] = Screen(theRoot, "MenuMessagePostOK", "LabelInfo", "POSTED! YOU GET 100 COINS.");
		Button<BFGUIMessagePostButton>(aPostOK, "OK");
		GameObject aPostNotOK = aMenus[(int)GameMode.MessagePostNotOK] = Screen(theRoot, "MenuMessagePostNotOK", "LabelInfo", "POSTING FAILED.");
		Button<BFGUIMessagePostButton>(aPostNotOK, "OK");
		GameObject anInternet = aMenus[(int)GameMode.MissingInternet] = Screen(theRoot, "MenuMissingInternet", "LabelInfo", "NO INTERNET CONNECTION.");
		Button<ButtonMissingInternetOK>(anInternet, "OK");

		GameObject aDaily = aMenus[(int)GameMode.DailyCoins] = Screen(theRoot, "MenuDailyCoins", "LabelTitle", "DAILY REWARD",
			"LabelToday", "TODAY", "LabelTomorrow", "TOMORROW");
		BFGUIDailyCoins aDailyCoins = aGUI.itsDailyCoins = aDaily.AddComponent<BFGUIDailyCoins>();
		aDailyCoins.itsLabel1Text = Label(aDaily, "LabelYesterday", "YESTERDAY");
		aDailyCoins.itsLabel1 = Label(aDaily, "LabelCoinsYesterday", "");
		aDailyCoins.itsLabel2 = Label(aDaily, "LabelCoinsToday", "");
		aDailyCoins.itsLabel3 = Label(aDaily, "LabelCoinsTomorrow", "");
		// Through a UIButtonMessage, OK sends CloseDailyCoins to the controller object.
		Relay(aDaily, "ButtonDailyCoinsOK", "OK", theController, "CloseDailyCoins");

		GameObject aPlayCenter = aMenus[(int)GameMode.AndroidPlayCenterQuestion] = Screen(theRoot, "MenuPlayCenter", "LabelTitle", "PLAY GAMES");
		Button<ButtonPlayCenterAchievement>(aPlayCenter, "ACHIEVEMENTS");
		Button<ButtonPlayCenterLeaderboard>(aPlayCenter, "LEADERBOARDS");
		Button<ButtonPlayCenterBack>(aPlayCenter, "BACK");

		GameObject anArcadeInfo = aMenus[(int)GameMode.ArcadeModeInfo] = Screen(theRoot, "MenuArcadeModeInfo", "LabelTitle", "ARCADE");
		BFGUIArcadeModeInfo anInfo = anArcadeInfo.AddComponent<BFGUIArcadeModeInfo>();
		anInfo.itsGOMix = Label(anArcadeInfo, "LabelInfoMix", "MIX: RUN AND FIGHT ENDLESSLY. BUY IT IN THE SHOP.").gameObject;
		anInfo.itsGORun = Label(anArcadeInfo, "LabelInfoRun", "RUN: AN ENDLESS RUN WITHOUT ENEMIES. BUY IT IN THE SHOP.").gameObject;
		anInfo.itsGOFight = Label(anArcadeInfo, "LabelInfoFight", "FIGHT: ENDLESS FIGHTS, NO PURSUER. BUY IT IN THE SHOP.").gameObject;
		// The arcade info screen and both billing screens reuse ButtonMenuPlayStoryBack to leave.
		Button<ButtonMenuPlayStoryBack>(anArcadeInfo, "BACK");
		GameObject aNotReady = aMenus[(int)GameMode.BillingNotReady] = Screen(theRoot, "MenuBillingNotReady", "LabelInfo", "THE STORE IS NOT READY YET. PLEASE TRY AGAIN.");
		Button<ButtonMenuPlayStoryBack>(aNotReady, "OK");
		GameObject aNotSupported = aMenus[(int)GameMode.BillingNotSupported] = Screen(theRoot, "MenuBillingNotSupported", "LabelInfo", "BILLING IS NOT SUPPORTED ON YOUR DEVICE.");
		Button<ButtonMenuPlayStoryBack>(aNotSupported, "OK");

		// The HUD and two in-game button sets come after all mode screens. The two sets have the
		// same six buttons and differ only in object name and in the GUI field that holds them.
		BuildHUD(theRoot, aGUI);
		aGUI.itsMenuIngame = BuildIngameMenu(theRoot, "MenuIngame");
		aGUI.itsMenuIngameLeftHand = BuildIngameMenu(theRoot, "MenuIngameLeftHand");
		// The debug controls sit directly on the GUI root rather than on a screen, so they are
		// active whenever the GUI is.
		Button<ButtonDebugNext>(theRoot, "NEXT WORLD");
		Checkbox<ButtonDebugRun>(theRoot, "TEST MODE");
		return aGUI;
	}

	static void BuildHUD(GameObject theRoot, BFGUI theGUI)
	{
		// The health bar, stamina bar, second health bar and coin label go under the HUD screen.
		// The blood overlays, minimap, item display parent and combat hints hang from the GUI root
		// instead.
		GameObject aHUD = theGUI.itsHUDSelf = Screen(theRoot, "HUD");
		theGUI.itsHealthBarBackground = Sprite(aHUD, "HealthBarBackground", "bar_back");
		theGUI.itsHealthBarForeground = Sprite(aHUD, "HealthBarForeground", "bar_health");
		theGUI.itsHealthBarOverlay = Sprite(aHUD, "HealthBarOverlay", "bar_2");
		GameObject aStamina = theGUI.itsBarStamina = Go(aHUD, "BarStamina");
		theGUI.itsStaminaBarBackground = Sprite(aStamina, "StaminaBarBackground", "bar_back");
		theGUI.itsStaminaBarForeground = Sprite(aStamina, "StaminaBarForeground", "bar_stamina");
		theGUI.itsStaminBarOverlay = Sprite(aStamina, "StaminaBarOverlay", "bar_2");
		GameObject anOther = theGUI.itsGOHealthOther = Go(aHUD, "HealthOther");
		theGUI.itsHealthBarOtherBackground = Sprite(anOther, "HealthBarOtherBackground", "bar_back");
		theGUI.itsHealthBarOtherForeground = Sprite(anOther, "HealthBarOtherForeground", "bar_health");
		theGUI.itsHealthBarOtherOverlay = Sprite(anOther, "HealthBarOtherOverlay", "bar_2");
		// Seven overlay sprite names, bar_2 to bar_8; the overlay sprites above start on the first
		// of them.
		theGUI.itsBarTextures2 = new string[] { "bar_2", "bar_3", "bar_4", "bar_5", "bar_6", "bar_7", "bar_8" };
		theGUI.itsLabelCoins = Label(aHUD, "LabelCoins", "0");
		theGUI.itsBackBlood = Sprite(theRoot, "BackBlood", "blood_red");
		// Both blood overlays start hidden.
		theGUI.itsBackBlood.gameObject.SetActive(false);
		theGUI.itsBackBloodTexture = Add<UITexture>(theRoot, "BackBloodTexture");
		theGUI.itsBackBloodTexture.gameObject.SetActive(false);
		theGUI.itsBloodTextures = new Texture2D[] { new Texture2D(256, 256), new Texture2D(256, 256) };

		GameObject aMinimap = theGUI.itsMenuMinimap = Screen(theRoot, "Minimap");
		theGUI.itsMinimapBackground = Sprite(aMinimap, "MinimapBackground", "minimap_back").transform;
		theGUI.itsMinimapChar = Sprite(aMinimap, "MinimapChar", "minimap_char").transform;
		theGUI.itsMinimapEnemy = Sprite(aMinimap, "MinimapEnemy", "minimap_enemy").transform;

		theGUI.itsInventoryItemDisplayParent = Go(theRoot, "InventoryItems").transform;
		// The item display template gets an icon sprite and an item_fill sprite.
		theGUI.itsOriginalInventoryItem = BuildItemDisplay();

		theGUI.itsAnimationUp = BuildCombatHint(theRoot, "CombatHintUp", "hint_attack");
		theGUI.itsAnimationDown = BuildCombatHint(theRoot, "CombatHintDown", "hint_evade");
	}

	static GameObject CategoryButton(GameObject theShop, BFInventory.InventoryCategory theCategory, string theText)
	{
		// The name follows the category, so Weapons gives ButtonInventoryCategoryWeapons.
		ButtonInventoryCategory aButton = Button<ButtonInventoryCategory>(theShop, theText, "ButtonInventoryCategory" + theCategory);
		aButton.itsCategory = theCategory;
		return aButton.gameObject;
	}

	static BFInventoryItemDisplay BuildItemDisplay()
	{
		// Created inactive with no parent, outside every top-level object, so Build's activation
		// pass never turns it on.
		GameObject aGO = new GameObject("InventoryItemDisplay");
		aGO.SetActive(false);
		BFInventoryItemDisplay aDisplay = aGO.AddComponent<BFInventoryItemDisplay>();
		aDisplay.itsSpriteIcon = Sprite(aGO, "Icon", "");
		aDisplay.itsSpriteFill = Sprite(aGO, "Fill", "item_fill");
		return aDisplay;
	}

	static CombatHintAnimation BuildCombatHint(GameObject theRoot, string theName, string theSpriteName)
	{
		// The hint's sprite sits on the hint's own object and starts disabled.
		CombatHintAnimation aHint = Add<CombatHintAnimation>(theRoot, theName);
		aHint.itsSprite = aHint.gameObject.AddComponent<UISprite>();
		aHint.itsSprite.spriteName = theSpriteName;
		aHint.itsSprite.enabled = false;
		return aHint;
	}

	static GameObject BuildIngameMenu(GameObject theRoot, string theName)
	{
		GameObject aMenu = Screen(theRoot, theName);
		Button<ButtonSpeed>(aMenu, "RUN / WALK");
		Button<ButtonEvade>(aMenu, "EVADE");
		Button<ButtonMenuOpen>(aMenu, "II");
		Button<ButtonIngameInventory>(aMenu, "SHOP");
		Button<ButtonLife>(aMenu, "LIFE");
		Button<ButtonStamina>(aMenu, "STAMINA");
		return aMenu;
	}

	static void ArcadeButton(GameObject theParent, BFLevel.ArcadeModeType theType, string theText)
	{
		// Run gives the name ButtonMenuArcadeRun and the purchase ID mode_arcade_run, which is
		// also the ID of an inventory item.
		ButtonMenuArcade aButton = Button<ButtonMenuArcade>(theParent, theText, "ButtonMenuArcade" + theType);
		aButton.itsType = theType;
		aButton.itsCheckPurchasedID = "mode_arcade_" + theType.ToString().ToLower();
	}

	static void BuildMap(GameObject theParent, UIAtlas theAtlas)
	{
		// The map system gets the shared atlas, two transparent materials and the sprite names for
		// visited and unvisited stars and portals.
		GameObject aMapGO = Go(theParent, "MapSystem");
		BFMapSystem aMap = aMapGO.AddComponent<BFMapSystem>();
		aMap.itsAtlas = theAtlas;
		aMap.itsMaterial = new Material(Shader.Find("Unlit/Transparent"));
		aMap.itsMaterialRed = new Material(Shader.Find("Unlit/Transparent"));
		aMap.itsNameStar = "map_star";
		aMap.itsNameStarVisited = "map_star_visited";
		aMap.itsNamePortal = "map_portal";
		aMap.itsNamePortalVisited = "map_portal_visited";
		// Marker names give the path order: "<world>_0_0" is a world's portal, "<world>_<savepoint>_0" its stars.
		for (int aWorld = 0; aWorld < 4; aWorld++)
		{
			// Marker w_p_0 sits at x = -0.6 + 0.35w + 0.06p, with y 0.1 on odd points. 1_3_0 lands
			// at (-0.07, 0.1).
			for (int aPoint = 0; aPoint < 5; aPoint++)
				Go(aMapGO, aWorld + "_" + aPoint + "_0").transform.localPosition = new Vector3(-0.6f + aWorld * 0.35f + aPoint * 0.06f, (aPoint % 2) * 0.1f, 0);
		}
		// The background sprite is added after the markers, as the last child.
		aMap.itsTransformBack = Sprite(aMapGO, "MapBack", "map_back").transform;
	}

	static Cutscene MakeCutscene(GameObject theParent, string theName, params string[][] theScreens)
	{
		GameObject aGO = Go(theParent, theName);
		Cutscene aCutscene = aGO.AddComponent<Cutscene>();
		aCutscene.itsWaitTimeNoSpeech = 2f;
		aCutscene.itsTextureWhite = new Texture2D(4, 4);
		aCutscene.itsMaterialFadePlane = new Material(Shader.Find("Unlit/Transparent"));
		aCutscene.itsCURECutsceneScreens = new List<CutsceneScreen>();
		for (int i = 0; i < theScreens.Length; i++)
		{
			GameObject aScreenGO = Go(aGO, theName + "Screen" + i);
			CutsceneScreen aScreen = aScreenGO.AddComponent<CutsceneScreen>();
			aScreen.itsCURECutsceneScreenElements = new List<CutsceneScreen.CURECutsceneScreenElement>();
			// Each element gets its own material on a MeshRenderer, which the screen element
			// records, plus its text as a child label.
			for (int j = 0; j < theScreens[i].Length; j++)
			{
				GameObject anElement = Go(aScreenGO, "Element" + j);
				MeshRenderer aRenderer = anElement.AddComponent<MeshRenderer>();
				aRenderer.sharedMaterial = new Material(Shader.Find("Unlit/Transparent"));
				Label(anElement, "LabelCutscene", theScreens[i][j]);
				aScreen.itsCURECutsceneScreenElements.Add(new CutsceneScreen.CURECutsceneScreenElement { itsMeshRenderer = aRenderer });
			}
			aCutscene.itsCURECutsceneScreens.Add(aScreen);
		}
		// Shown only in its game mode: its Update needs Reset to have run first.
		aGO.SetActive(false);
		return aCutscene;
	}

	static BFGUIDeadArcadeReanimate BuildReanimate(GameObject theScreen, GameObject theController)
	{
		// The question and info texts keep a {0} placeholder for the coin amount.
		BFGUIDeadArcadeReanimate aReanimate = theScreen.AddComponent<BFGUIDeadArcadeReanimate>();
		aReanimate.itsLabelTime = Label(theScreen, "LabelTime", "00:00");
		aReanimate.itsLabelDistance = Label(theScreen, "LabelDistance", "0 meters");
		aReanimate.itsLabelQuestion = Label(theScreen, "LabelQuestion", "CONTINUE FOR {0} COINS?");
		aReanimate.itsLabelInfo = Label(theScreen, "LabelInfo", "YOU NEED {0} COINS TO CONTINUE.");
		// Yes pays, then the controller revives the runner.
		aReanimate.itsButtonYes = Relay(theScreen, "ButtonReanimateYes", "YES", theScreen, "Pay");
		// A second UIButtonMessage on the same button, added after the Pay one, calls Reanimate on
		// the controller.
		UIButtonMessage aRevive = aReanimate.itsButtonYes.gameObject.AddComponent<UIButtonMessage>();
		aRevive.target = theController;
		aRevive.functionName = "Reanimate";
		// No, OK and GET COINS are plain UIButtons without a message target;
		// BFGUIDeadArcadeReanimate holds them.
		aReanimate.itsButtonNo = Relay(theScreen, "ButtonReanimateNo", "NO", null, null);
		aReanimate.itsButtonOK = Relay(theScreen, "ButtonReanimateOK", "OK", null, null);
		aReanimate.itsButtonBuy = Relay(theScreen, "ButtonReanimateBuy", "GET COINS", null, null);
		aReanimate.itsSpriteCountdown = Sprite(theScreen, "SpriteCountdown", "countdown");
		aReanimate.itsLabelCountdown = new UILabel[5];
		for (int i = 0; i < 5; i++)
		{
			// Index i shows 5 - i, so slot 0 is LabelCountdown5 with text 5 and slot 4 is
			// LabelCountdown1 with text 1.
			aReanimate.itsLabelCountdown[i] = Label(theScreen, "LabelCountdown" + (5 - i), "" + (5 - i));
			aReanimate.itsLabelCountdown[i].gameObject.AddComponent<BFLabelCountdown>();
		}
		return aReanimate;
	}

	static UIButton Relay(GameObject theParent, string theName, string theText, GameObject theTarget, string theFunction)
	{
		// A plain UIButton named theName. With a null target, no message component is added.
		UIButton aButton = Button<UIButton>(theParent, theText, theName);
		if (theTarget != null)
		{
			UIButtonMessage aMessage = aButton.gameObject.AddComponent<UIButtonMessage>();
			aMessage.target = theTarget;
			aMessage.functionName = theFunction;
		}
		return aButton;
	}

	static BFInventory BuildInventory(GameObject theGO, GameObject theList)
	{
		// The list texts and a draggable panel with a grid go under the item list screen, and the
		// template entry below is kept as itsEntryOriginal.
		BFInventory anInventory = theGO.AddComponent<BFInventory>();
		anInventory.itsLabelCurrentItemName = Label(theList, "LabelItemName", "");
		anInventory.itsLabelCurrentItemDesc = Label(theList, "LabelItemDesc", "");
		anInventory.itsDragablePanel = Add<UIDraggablePanel>(theList, "DraggablePanel");
		anInventory.itsEntryGrid = Add<UIGrid>(anInventory.itsDragablePanel.gameObject, "Grid");

		GameObject anEntryGO = new GameObject("InventoryEntry");
		// The entry template is inactive and has no parent, so activating the scene leaves it off.
		anEntryGO.SetActive(false);
		BFInventoryGUIEntry anEntry = anEntryGO.AddComponent<BFInventoryGUIEntry>();
		anEntry.itsSpriteIcon = Sprite(anEntryGO, "Icon", "");
		anEntry.itsLabelDescription = Label(anEntryGO, "LabelDescription", "");
		anEntry.itsLabelPrice = Label(anEntryGO, "LabelPrice", "");
		anEntry.itsLabelEquipped = Label(anEntryGO, "LabelEquipped", "EQUIPPED");
		anEntry.itsSpriteDiscount = Sprite(anEntryGO, "Discount", "");
		anEntry.itsSpriteDiscount.gameObject.SetActive(false);
		// The buy button has ButtonInventoryBuy, pointing back to its entry, and a UIButton that
		// the entry keeps. Build later renames the buy button of each item's entry.
		ButtonInventoryBuy aBuy = Button<ButtonInventoryBuy>(anEntryGO, "BUY");
		aBuy.itsEntry = anEntry;
		anEntry.itsButtonBuy = aBuy.gameObject.AddComponent<UIButton>();
		anInventory.itsEntryOriginal = anEntry;

		// Short names for the four categories keep the item table to one line per item.
		const BFInventory.InventoryCategory W = BFInventory.InventoryCategory.Weapons, P = BFInventory.InventoryCategory.Potions,
			G = BFInventory.InventoryCategory.GameModes, S = BFInventory.InventoryCategory.Shop;
		// Items bought with game coins carry a price. Store items (constant coin doubler, arcade
		// modes, coin packs) cost 0 and get a shop ID through Bought or Coins.
		anInventory.itsItems = new BFInventory.InventoryItem[]
		{
			Item("weapon_mace", W, 300, "MACE: STRONGER HITS UP CLOSE", "mace", theItem => { theItem.itsUpgradeID = "weapon_chopper"; theItem.itsDisplayInRunArcadeMode = false; }),
			Item("weapon_chopper", W, 1500, "CHOPPER: THE STRONGEST HITS UP CLOSE", "chopper", theItem => theItem.itsDisplayInRunArcadeMode = false),
			Item("weapon_arrow_fire", W, 1000, "FIRE ARROWS: STRONGER HITS FROM AFAR", "bow_advanced", theItem => theItem.itsDisplayInRunArcadeMode = false),
			Item("shield_big", W, 250, "SHIELD: BLOCKS HITS IN A FIGHT", "shield", theItem => { theItem.itsDisplayState = true; theItem.itsDisplayInRunArcadeMode = false; }),
			Item("one_hit_kill", W, 400, "KILL SHOT: YOUR NEXT HIT KILLS", "one_hit_kill", theItem => theItem.itsDisplayInRunArcadeMode = false),
			Item("potion_health", P, 100, "HEALTH POTION: FULL HEALTH", "potion_health", theItem => { theItem.itsInstantUseItem = true; theItem.itsUseHealthToMax = true; theItem.itsUseSound = "potion_drink"; }),
			Item("potion_stamina", P, 100, "STAMINA POTION: FULL STAMINA", "potion_stamina", theItem => { theItem.itsInstantUseItem = true; theItem.itsUseStaminaToMax = true; theItem.itsUseSound = "potion_drink"; }),
			Item("health_upgrade", P, 1000, "+1 MAXIMUM HEALTH", "health_upgrade", theItem => { theItem.itsInstantUseItem = true; theItem.itsUseHealthMaxChange = 1; theItem.itsEquippedString = "MAXIMUM"; theItem.itsUseSound = "upgrade"; }),
			Item("stamina_upgrade", P, 1000, "+1 MAXIMUM STAMINA", "stamina_upgrade", theItem => { theItem.itsInstantUseItem = true; theItem.itsUseStaminaMaxChange = 1; theItem.itsEquippedString = "MAXIMUM"; theItem.itsUseSound = "upgrade"; }),
			Item("autopilot", P, 500, "AUTOPILOT: TAKES THE TURNS FOR YOU", "autopilot", theItem => { theItem.itsDisplayState = true; theItem.itsTimeDecreaseByOne = 20; theItem.itsDecreaseWaitForTileChange = true; }),
			Item("magnet_coins", P, 300, "COIN MAGNET", "magnet_coins", theItem => { theItem.itsDisplayState = true; theItem.itsTimeDecreaseByOne = 30; }),
			Item("magnet_potions", P, 300, "POTION MAGNET", "magnet_potions", theItem => { theItem.itsDisplayState = true; theItem.itsTimeDecreaseByOne = 30; }),
			Item("coin_doubler_big", P, 500, "DOUBLE COINS FOR A WHILE", "coin_doubler", theItem => { theItem.itsDisplayState = true; theItem.itsTimeDecreaseByOne = 60; }),
			Item("coin_doubler_constant", S, 0, "DOUBLE COINS FOREVER", "coin_doubler_constant", theItem => Bought(theItem, "coin_doubler_constant")),
			Item("mode_arcade", G, 0, "ALL ARCADE MODES", "mode_arcade", theItem => Bought(theItem, "mode_arcade")),
			Item("mode_arcade_mix", G, 0, "ARCADE MIX: RUN AND FIGHT", "mode_arcade_mix", theItem => Bought(theItem, "mode_arcade_mix")),
			Item("mode_arcade_run", G, 0, "ARCADE RUN: RUN ONLY", "mode_arcade_run", theItem => Bought(theItem, "mode_arcade_run")),
			Item("mode_arcade_fight", G, 0, "ARCADE FIGHT: FIGHT ONLY", "mode_arcade_fight", theItem => Bought(theItem, "mode_arcade_fight")),
			Item("coins_small", S, 0, "1000 COINS", "coins_small", theItem => Coins(theItem, 1000)),
			Item("coins_medium", S, 0, "5000 COINS", "coins_medium", theItem => Coins(theItem, 5000)),
			Item("coins_large", S, 0, "20000 COINS", "coins_large", theItem => { Coins(theItem, 20000); theItem.itsHasSpriteOverlay = "discount"; }),
		};
		return anInventory;
	}

	static BFInventory.InventoryItem Item(string theID, BFInventory.InventoryCategory theCategory, int thePrice, string theDescription, string theIcon, System.Action<BFInventory.InventoryItem> theSetup)
	{
		// Defaults come first and theSetup second. Every item starts reset on a new game with the
		// item_pickup sound, and the setup may override either, as Bought and Coins do for the
		// reset flag.
		BFInventory.InventoryItem anItem = new BFInventory.InventoryItem();
		anItem.itsID = theID;
		anItem.itsCategory = theCategory;
		anItem.itsPrice = thePrice;
		anItem.itsDescription = theDescription;
		anItem.itsIcon = theIcon;
		anItem.itsResetOnNewGame = true;
		anItem.itsPickUpSound = "item_pickup";
		theSetup(anItem);
		return anItem;
	}

	// Real-money items: unlocks that the store's purchase list holds.
	static void Bought(BFInventory.InventoryItem theItem, string theShopID)
	{
		// The shop ID is passed separately, but in every call above it equals the item's own ID.
		theItem.itsShopID = theShopID;
		theItem.itsCheckIfBought = true;
		theItem.itsResetOnNewGame = false;
	}

	// Real-money coin packs: consumed on purchase, remembered in PlayerPrefs.
	static void Coins(BFInventory.InventoryItem theItem, int theCoins)
	{
		// The shop ID is the item's own ID; coins_medium, for example, adds 5000 coins.
		theItem.itsShopID = theItem.itsID;
		theItem.itsUseCoinsChange = theCoins;
		theItem.itsResetOnNewGame = false;
	}

	static T Find<T>(List<GameObject> theObjects) where T : Component
	{
		// Searches top-level objects in list order, each together with its inactive children, and
		// returns the first hit or null.
		foreach (GameObject aGO in theObjects)
		{
			T[] aComponents = aGO.GetComponentsInChildren<T>(true);
			if (aComponents.Length > 0)
				return aComponents[0];
		}
		return null;
	}

	internal static GameObject Top(List<GameObject> theTop, string theName)
	{
		// The caller must activate every object in theTop once its wiring is done, as Build and
		// EditorSession do.
		GameObject aGO = new GameObject(theName);
		aGO.SetActive(false);
		theTop.Add(aGO);
		return aGO;
	}

	static GameObject Go(GameObject theParent, string theName)
	{
		// Children are created active but stay inactive in the hierarchy while their top-level
		// ancestor is off.
		GameObject aGO = new GameObject(theName);
		aGO.transform.parent = theParent.transform;
		return aGO;
	}

	static T Add<T>(GameObject theParent, string theName) where T : Component
	{
		return Go(theParent, theName).AddComponent<T>();
	}

	// A screen starts inactive; BFGUI shows it in its game mode. theLabels: name, text, name, text...
	static GameObject Screen(GameObject theParent, string theName, params string[] theLabels)
	{
		// Labels come in name and text pairs. A trailing name without text is ignored because i +
		// 1 must stay in range, so three strings make one label.
		GameObject aScreen = Go(theParent, theName);
		for (int i = 0; i + 1 < theLabels.Length; i += 2)
			Label(aScreen, theLabels[i], theLabels[i + 1]);
		aScreen.SetActive(false);
		return aScreen;
	}

	static UILabel Label(GameObject theParent, string theName, string theText)
	{
		UILabel aLabel = Add<UILabel>(theParent, theName);
		aLabel.text = theText;
		return aLabel;
	}

	static UISprite Sprite(GameObject theParent, string theName, string theSpriteName)
	{
		UISprite aSprite = Add<UISprite>(theParent, theName);
		aSprite.spriteName = theSpriteName;
		return aSprite;
	}

	// A button object named like its class (or theName), with its caption as a child label.
	static T Button<T>(GameObject theParent, string theText, string theName = null) where T : Component
	{
		// The default name is the component's type, so several screens can hold buttons with the
		// same name. The label name drops every Button from it: ButtonMenuPlay gives
		// LabelMenuPlay, and BFGUIMessagePostButton gives LabelBFGUIMessagePost.
		T aButton = Add<T>(theParent, theName ?? typeof(T).Name);
		Label(aButton.gameObject, "Label" + aButton.name.Replace("Button", ""), theText);
		return aButton;
	}

	static UICheckbox Checkbox<T>(GameObject theParent, string theText) where T : Component
	{
		// The object holds the UICheckbox and T and is named after T; its label follows the same
		// naming rule as Button.
		UICheckbox aCheckbox = Add<UICheckbox>(theParent, typeof(T).Name);
		aCheckbox.gameObject.AddComponent<T>();
		Label(aCheckbox.gameObject, "Label" + typeof(T).Name.Replace("Button", ""), theText);
		return aCheckbox;
	}

	static void Slider(GameObject theParent, string theName, GameObject theReceiver, string theFunction)
	{
		UISlider aSlider = Add<UISlider>(theParent, theName);
		// NGUI's UISlider calls theFunction on theReceiver when its value changes.
		aSlider.eventReceiver = theReceiver;
		aSlider.functionName = theFunction;
	}
}
