/*
 * Builds the gameplay objects of the main scene in code and returns its top-level objects to the
 * caller. Build connects the simulator to the camera transforms, the runner, the pursuer, an enemy
 * table, hit effects and item prefabs, and gives it only the tiles of world 0. BuildWorld makes
 * each world inside its own inactive store, which Build moves under Prefabs, and reads the world's
 * scenario text from the data folder. The helpers nest: Trap and AutoPilot call Zone; Zone, Point
 * and Path call Go; and Tile gives every tile empty item arrays and a forward path that Turn and
 * Combat extend.
 */
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using TrapType = BFTrap.TrapType;

// The gameplay half of the main scene, built in code: the simulator and its transforms, the runner, the pursuer,
// enemies, items and the four worlds with their tile prefabs. Prefabs lie under inactive stores, so only their
// clones run. Tiles are 60 long, centred on their origin, and run along their local z.
public static class WorldScene
{
	/// <summary>
	/// Index 0 is the near enemy id and index 1 the far one; the same strings fill the per-level
	/// enemy table and name the enemy prefabs, so the two stay matched.
	/// </summary>
	static readonly string[] itsEnemyIDs = { "enemy_near", "enemy_far" };

	public static string[] GetEnemyIDs()
	{
		// Returns this array itself, not a copy.
		return itsEnemyIDs;
	}

	public static List<GameObject> Build()
	{
		List<GameObject> aTop = new List<GameObject>();
		GameObject aPrefabs = MainScene.Top(aTop, "Prefabs");
		GameObject aStore = Go(aPrefabs, "Store");
		// Deactivating the store keeps every prefab placed under it inactive in the hierarchy,
		// whatever the state of Prefabs.
		aStore.SetActive(false);

		BFSimulator aSimulator = MainScene.Top(aTop, "Simulator").AddComponent<BFSimulator>();
		// Each chained assignment sets the current speed and its default to the same value: run
		// 24, walk 12.
		aSimulator.itsSpeedRun = aSimulator.itsSpeedRunDefault = 24f;
		aSimulator.itsSpeedWalk = aSimulator.itsSpeedWalkDefault = 12f;
		aSimulator.itsSpeedChangeTime = 0.5f;
		// Every level gets the same table of one near enemy and one far enemy.
		for (int i = 0; i < aSimulator.itsEnemiesByLevel.Length; i++)
			aSimulator.itsEnemiesByLevel[i] = new BFSimulator.EnemiesByLevel { itsEnemiesNear = new string[] { itsEnemyIDs[0] }, itsEnemiesFar = new string[] { itsEnemyIDs[1] } };
		BFWorld[] aWorlds = new BFWorld[4];
		for (int i = 0; i < aWorlds.Length; i++)
		{
			aWorlds[i] = BuildWorld(i);
			// The world's parent is its own inactive store; moving that store under Prefabs keeps
			// the world and its tiles inactive.
			aWorlds[i].transform.parent.parent = aPrefabs.transform;
		}
		// Only world 0's tiles become the simulator's tile prefabs; the other worlds are built and
		// stored alongside.
		aSimulator.itsTilePrefabs = aWorlds[0].itsTiles;

		GameObject aCameraRoot = MainScene.Top(aTop, "CameraRoot");
		aSimulator.itsTransformCameraRootDefault = aCameraRoot.transform;
		aSimulator.itsTranformUpVector = Go(aCameraRoot, "UpVector").transform;
		// The look-at point sits 2 above the up-vector object, which is itself a child of the
		// camera root.
		aSimulator.itsTransformCameraLookAt = Go(aSimulator.itsTranformUpVector.gameObject, "CameraLookAt", new Vector3(0f, 2f, 0f)).transform;

		// The arrow prefab lies in the inactive store and is shared by both bow weapons and the
		// far enemy.
		GameObject anArrow = Go(aStore, "Arrow");
		Transform aSpine;
		BFCharacter aCharacter = BuildRunner(MainScene.Top(aTop, "Runner"), anArrow, out aSpine);
		aSimulator.itsCharacter = aCharacter;
		aSimulator.itsTransformCharacter = aCharacter.transform;
		MainScene.Top(aTop, "CameraFollow").AddComponent<AttachCamera>().target = aCharacter.transform;

		EnemyFollower aPursuer = MainScene.Top(aTop, "Pursuer").AddComponent<EnemyFollower>();
		aPursuer.itsZombie1 = Go(aPursuer.gameObject, "Zombie1", new Vector3(-1f, 0f, 0f));
		aPursuer.itsZombie2 = Go(aPursuer.gameObject, "Zombie2", new Vector3(1f, 0f, 0f));
		aPursuer.itsZombie1.AddComponent<Animation>();
		aPursuer.itsZombie2.AddComponent<Animation>();
		aPursuer.itsChar = aCharacter.transform;
		aPursuer.itsPlayerSpine = aSpine;
		// The Body's MeshRenderer is the only renderer BuildRunner adds; the true argument
		// includes inactive children in the search.
		aPursuer.itsMainCharMaterial = aCharacter.GetComponentsInChildren<Renderer>(true)[0].sharedMaterial;
		aSimulator.itsTransformEnemy = aPursuer.transform;
		// the pursuer's growl, a 3D sound that follows the effects volume
		AudioSource aGrowl = Go(aPursuer.gameObject, "Growl").AddComponent<AudioSource>();
		aGrowl.volume = 0.6f;
		aGrowl.loop = true;
		aGrowl.gameObject.AddComponent<KGFSound3D>().itsType = KGFSoundManager.KGFAudioType.SFX;

		rotate aRotator = MainScene.Top(aTop, "DeathRotator").AddComponent<rotate>();
		// A full turn about y; the component starts disabled.
		aRotator.itsRotation = new Vector3(0f, 360f, 0f);
		aRotator.enabled = false;
		aSimulator.itsRotateDefaultDeath = aRotator;

		GameObject anEnemiesGO = MainScene.Top(aTop, "SimulatorEnemies");
		BFSimulatorEnemies anEnemies = anEnemiesGO.AddComponent<BFSimulatorEnemies>();
		// The near enemy gets no arrow, so it fights near with a sword; the far one shoots the
		// stored arrow.
		anEnemies.itsEnemies = new BFEnemy[] { BuildEnemy(aStore, itsEnemyIDs[0], null), BuildEnemy(aStore, itsEnemyIDs[1], anArrow) };
		anEnemies.itsOneHitKillEffect = Effect(aStore, "OneHitKillEffect");
		anEnemies.itsEnemyPosition = Go(anEnemiesGO, "EnemyDeathPosition");
		anEnemies.itsCameraShake = Go(anEnemiesGO, "CameraShake");
		anEnemies.itsKGFOrbitCamSettingsCombatDeadEnemy = Go(anEnemiesGO, "OrbitCamSettingsEnemyDeath").AddComponent<KGFOrbitCamSettings>();
		aSimulator.itsSimulatorEnemies = anEnemies;

		// the sprite-sheet effect of a landed hit, the same for every weapon
		BFSpriteAnimator aHitEffect = MainScene.Top(aTop, "HitEffect").AddComponent<BFSpriteAnimator>();
		aHitEffect.itsPlane = Go(aHitEffect.gameObject, "Plane");
		aHitEffect.itsPlane.AddComponent<MeshRenderer>().sharedMaterial = new Material(Shader.Find("Particles/Additive"));
		aHitEffect.itsDuration = 0.5f;
		// Three near weapons, two long-range ones and one per enemy make seven weapons, all using
		// the one hit effect object.
		List<BFWeapon> aWeapons = new List<BFWeapon>(aCharacter.itsWeaponsNear);
		aWeapons.AddRange(aCharacter.itsWeaponsLongRange);
		foreach (BFEnemy anEnemy in anEnemies.itsEnemies)
			aWeapons.Add(anEnemy.itsWeapon);
		foreach (BFWeapon aWeapon in aWeapons)
			aWeapon.itsEffect = aHitEffect;

		BFSimulatorItems anItems = MainScene.Top(aTop, "SimulatorItems").AddComponent<BFSimulatorItems>();
		// The coin has no inventory id, so Item sets neither inventory field; its coin change is
		// 10, and its sprite child carries BFLookat.
		BFItem aCoin = Item(aStore, "coin", BFInventory.MagnetType.Coins, null, 0);
		aCoin.itsCoinsChange = 10;
		Go(aCoin.gameObject, "CoinSprite").AddComponent<BFLookat>();
		// Potions pass an add count of 0 and so are used at once; the best items pass 1 and are
		// added to the inventory once.
		anItems.itsItems = new BFItem[] { aCoin,
			Item(aStore, "potion_health", BFInventory.MagnetType.Potions, "potion_health", 0),
			Item(aStore, "potion_stamina", BFInventory.MagnetType.Potions, "potion_stamina", 0) };
		// Only the coin fills the rows of path items.
		anItems.itsItemsForPath = new BFItem[] { aCoin };
		BFItem aKillShot = Item(aStore, "best_one_hit_kill", BFInventory.MagnetType.None, "one_hit_kill", 1);
		aKillShot.itsNeedsFightTutorialsFinished = true;
		anItems.itsItemsBest = new BFItem[] { Item(aStore, "best_autopilot", BFInventory.MagnetType.None, "autopilot", 1),
			Item(aStore, "best_magnet_coins", BFInventory.MagnetType.None, "magnet_coins", 1), aKillShot };
		aSimulator.itsSimulatorItems = anItems;
		return aTop;
	}

	public static BFWorld BuildWorld(int theIndex)
	{
		GameObject aStore = new GameObject("World" + theIndex + "Prefabs");
		aStore.SetActive(false);
		BFWorld aWorld = Go(aStore, "World" + theIndex).AddComponent<BFWorld>();
		// Reads data/worldN.txt under the application's base directory; File.ReadAllText throws if
		// the file is missing.
		aWorld.itsScenario = new TextAsset(File.ReadAllText(System.IO.Path.Combine(AppContext.BaseDirectory, "data", "world" + theIndex + ".txt")));
		aWorld.itsScenario.name = "world" + theIndex;
		aWorld.itsMusic = "music_world" + theIndex;
		aWorld.itsFog = true;
		// Fog darkens and thickens with the index: world 0 is gray at density 0.01, world 2
		// halfway to black at 0.02, and world 3 three quarters of the way to black at 0.025.
		aWorld.itsFogColor = Color.Lerp(Color.gray, Color.black, theIndex / 4f);
		aWorld.itsFogDensity = 0.01f + 0.005f * theIndex;
		aWorld.itsSkyBox = Go(aWorld.gameObject, "SkyBox").AddComponent<KGFSkyBox>();
		aWorld.itsSkyBox.gameObject.SetActive(false);
		aWorld.itsSkyBoxMaterial = new Material(Shader.Find("Skybox/World" + theIndex));
		aWorld.itsGOAttachToCharacterNotJump = Effect(aWorld.gameObject, "WorldParticles");
		// Coins count 2 per tile and potions 1 per world; path coins count 0.5 per world.
		aWorld.itsItems = new BFWorld.RandomItem[] { RandomItem("coin", 2f, BFWorld.RandomItem.DistributeType.Tile),
			RandomItem("potion_health", 1f, BFWorld.RandomItem.DistributeType.World), RandomItem("potion_stamina", 1f, BFWorld.RandomItem.DistributeType.World) };
		aWorld.itsItemsForPath = new BFWorld.RandomItem[] { RandomItem("coin", 0.5f, BFWorld.RandomItem.DistributeType.World) };

		BFTile aStart = Tile(aStore, BFLevel.TileType.Start, 0, BFTile.TileExtraInfo.None);
		BFIngameCutsceneStart aCutStart = Go(aStart.gameObject, "CutsceneStart").AddComponent<BFIngameCutsceneStart>();
		aCutStart.itsOrbitCamSettings = Go(aCutStart.gameObject, "OrbitCamSettingsStart").AddComponent<KGFOrbitCamSettings>();
		aCutStart.itsRotator = Go(aCutStart.gameObject, "StartRotator");
		// The start rotator turns 90 degrees about y and starts inactive.
		aCutStart.itsRotator.AddComponent<rotate>().itsRotation = new Vector3(0f, 90f, 0f);
		aCutStart.itsRotator.SetActive(false);
		aCutStart.itsLookat = Go(aCutStart.gameObject, "StartLookAt").transform;

		BFTile anEnd = Tile(aStore, BFLevel.TileType.End, 0, BFTile.TileExtraInfo.None);
		// The end cutscene trigger spans z -1 to 1 at the tile's centre.
		BFIngameCutsceneEnd aCutEnd = Zone<BFIngameCutsceneEnd>(anEnd, "CutsceneEnd", -1f, 1f);
		aCutEnd.itsOrbitCamSettings = Go(aCutEnd.gameObject, "OrbitCamSettingsEnd").AddComponent<KGFOrbitCamSettings>();
		aCutEnd.itsCameraRoot = Go(aCutEnd.gameObject, "EndCameraRoot");
		aCutEnd.itsCameraRoot.SetActive(false);

		// plain: items on every lane, rows of path items on the middle and the left lane, one best-item space
		BFTile aPlain = Tile(aStore, BFLevel.TileType.Straight, 0, BFTile.TileExtraInfo.None);
		// Item spaces stand 1 above the ground at x -2, 0 or 2, with z from -20 to 20, inside the
		// tile's span of ±30.
		aPlain.itsItemSpaces = new Transform[] { Point(aPlain, "Item", 0f, -20f), Point(aPlain, "Item", -2f, -10f), Point(aPlain, "Item", 0f, 0f),
			Point(aPlain, "Item", 2f, 10f), Point(aPlain, "Item", 0f, 20f) };
		aPlain.itsItemSpacesBestItems = new Transform[] { Point(aPlain, "BestItem", 0f, 5f) };
		// Each row holds four items at z -15, -5, 5 and 15, at x 0 or x -2.
		aPlain.itsItemPaths = new BFTile.ItemPath[] { ItemPath(aPlain, 0f), ItemPath(aPlain, -2f) };

		// jump: the key window, then a pit the body must clear
		BFTile aJump = Tile(aStore, BFLevel.TileType.Straight, 1, BFTile.TileExtraInfo.None);
		// The jump window runs from z -14 to -2; the autopilot below presses UpArrow from z -10 to
		// -8, inside it.
		Trap(aJump, TrapType.Jump, -14f, -2f);
		// The pit box is 6 wide and spans y -1 to 0.5 and z 0 to 3.
		BFTrap aPit = Trap(aJump, TrapType.InstantDeathForwardFall, 0f, 3f, 6f, -1f, 1.5f);
		aPit.itsGODeathAnimation = Effect(aStore, "DeathAnimationFall");
		AutoPilot(aJump, KeyCode.UpArrow, -10f);

		BFTile aSlide = Tile(aStore, BFLevel.TileType.Straight, 2, BFTile.TileExtraInfo.None);
		Trap(aSlide, TrapType.Slide, -14f, -2f);
		// The slide hint triggers at z -13 to -12, just inside the slide window of -14 to -2; the
		// autopilot presses DownArrow from -10 to -8.
		BFTutorialScreen aSlideHint = Zone<BFTutorialScreen>(aSlide, "TutorialSlide", -13f, -12f);
		aSlideHint.itsID = -5;
		aSlideHint.itsTitle = string.Empty;
		aSlideHint.itsText = "Swipe DOWN to slide.";
		aSlideHint.itsSpriteNames = new string[] { "swipe_down" };
		aSlideHint.itsWaitKey = KeyCode.DownArrow;
		aSlideHint.itsDisplayCount = 3;
		aSlideHint.itsDisplayShopButton = true;
		AutoPilot(aSlide, KeyCode.DownArrow, -10f);
		Go(aSlide.gameObject, "Stamp", new Vector3(0f, 3f, -1f)).AddComponent<BFTrapStamp>();

		// an obstacle on the middle lane, passed on the left lane, then a force-run zone
		BFTile aBlock = Tile(aStore, BFLevel.TileType.Straight, 3, BFTile.TileExtraInfo.None);
		// Lanes narrow to left and middle at z -28 to -26, before the obstacle, and open again at
		// 8 to 10.
		Zone<BFChangeAllowedSideways>(aBlock, "LanesLeftMiddle", -28f, -26f).itsAllowedSideWays = BFChangeAllowedSideways.AllowedSidewaysType.LeftMiddle;
		// The obstacle is 1.6 wide, so it spans x -0.8 to 0.8; it is 3 high and lies at z 0 to 2.
		Trap(aBlock, TrapType.InstantDeathBackward, 0f, 2f, 1.6f, 0f, 3f);
		Zone<BFChangeAllowedSideways>(aBlock, "LanesAll", 8f, 10f).itsAllowedSideWays = BFChangeAllowedSideways.AllowedSidewaysType.All;
		Trap(aBlock, TrapType.ForceRun, 12f, 20f);

		// a slow area holding walking over a force-walk zone
		BFTile aSlow = Tile(aStore, BFLevel.TileType.Straight, 4, BFTile.TileExtraInfo.None);
		// The slow area spans z -26 to 10 and so covers the force-walk zone at -10 to 6.
		Zone<BFAreaSlow>(aSlow, "AreaSlow", -26f, 10f);
		Trap(aSlow, TrapType.ForceWalk, -10f, 6f);

		BFTile aSave = Tile(aStore, BFLevel.TileType.Straight, 5, BFTile.TileExtraInfo.Save);
		BFSavePoint aSavePoint = Zone<BFSavePoint>(aSave, "SavePoint", -1f, 1f);
		aSavePoint.itsPrice = 50;
		aSavePoint.itsPriceIncrease = 25;

		// Straight variations 0 to 7 are each used once; the T tile gets both a left and a right
		// turn path, and LeftArrow for its autopilot.
		aWorld.itsTiles = new BFTile[] { aStart, anEnd, aPlain, aJump, aSlide, aBlock, aSlow, aSave,
			Combat(aStore, 6, BFTile.TileExtraInfo.CombatNear, -10f, 4f), Combat(aStore, 7, BFTile.TileExtraInfo.CombatFar, -15f, 20f),
			Turn(aStore, BFLevel.TileType.Left, TrapType.TurnLeft, LinkDirection.Left),
			Turn(aStore, BFLevel.TileType.Right, TrapType.TurnRight, LinkDirection.Right),
			Turn(aStore, BFLevel.TileType.T, TrapType.TurnLeftRight, LinkDirection.Left, LinkDirection.Right) };
		return aWorld;
	}

	// The body child carries the collider that jump lifts and roll lowers, and the point projectiles aim at.
	static BFCharacter BuildRunner(GameObject theRunner, GameObject theArrow, out Transform theSpine)
	{
		theRunner.AddComponent<Rigidbody>();
		GameObject aBody = Go(theRunner, "Body");
		BoxCollider aBox = aBody.AddComponent<BoxCollider>();
		// The box spans y 0 to 2 above the runner's origin and is 0.8 wide and deep; the spine and
		// the projectile destination sit inside it at 1.2.
		aBox.center = new Vector3(0f, 1f, 0f);
		aBox.size = new Vector3(0.8f, 2f, 0.8f);
		aBody.AddComponent<Animation>();
		aBody.AddComponent<MeshRenderer>().sharedMaterial = new Material(Shader.Find("Diffuse"));
		theSpine = Go(aBody, "Spine", new Vector3(0f, 1.2f, 0f)).transform;
		BFCharacter aCharacter = theRunner.AddComponent<BFCharacter>();
		aCharacter.itsBodyCollider = aBox;
		aCharacter.itsLongRangeDestination = Go(aBody, "LongRangeDestination", new Vector3(0f, 1.2f, 0f)).AddComponent<BFProjectileDestination>().transform;
		aCharacter.itsGOSword = Go(aBody, "Sword");
		aCharacter.itsGOBow = Go(aBody, "Bow");
		// Arrows start 1.5 up and 0.5 forward on the bow.
		Transform aBowStart = Go(aCharacter.itsGOBow, "ArrowStart", new Vector3(0f, 1.5f, 0.5f)).transform;
		// Near weapons deal 1, 2 and 3; the two bow weapons deal 1 and 2 and share one arrow
		// prefab and start point.
		aCharacter.itsWeaponsNear = new BFWeapon[] { Weapon(1, "attack_sword", "sword", null, null), Weapon(2, "attack_mace", "sword", null, null), Weapon(3, "attack_chopper", "sword", null, null) };
		aCharacter.itsWeaponsLongRange = new BFWeapon[] { Weapon(1, "attack_bow", "bow", theArrow, aBowStart), Weapon(2, "attack_bow", "bow", theArrow, aBowStart) };
		return aCharacter;
	}

	// An enemy with theArrow shoots from afar; its attacks are slower than the runner's, so they can be evaded.
	static BFEnemy BuildEnemy(GameObject theStore, string theID, GameObject theArrow)
	{
		GameObject aGO = Go(theStore, theID);
		GameObject aBody = Go(aGO, "Body");
		aBody.AddComponent<Animation>();
		BFEnemy anEnemy = aGO.AddComponent<BFEnemy>();
		anEnemy.itsID = theID;
		// A null arrow decides both the combat distance and, below, whether the weapon uses the
		// sword or the bow sounds.
		anEnemy.itsCombatDistance = theArrow == null ? BFEnemy.CombatDistance.Near : BFEnemy.CombatDistance.Far;
		anEnemy.itsHealthMax = 2;
		anEnemy.itsBody = aBody.transform;
		anEnemy.itsLongRangeDestination = Go(aBody, "LongRangeDestination", new Vector3(0f, 1.2f, 0f)).AddComponent<BFProjectileDestination>().transform;
		// Every enemy gets an ArrowStart, though a near enemy's weapon has a null arrow prefab.
		anEnemy.itsWeapon = Weapon(1, "attack", theArrow == null ? "sword" : "bow", theArrow, Go(aBody, "ArrowStart", new Vector3(0f, 1.5f, 0f)).transform);
		// Compared with Weapon's defaults, attack, deferred damage and long-range start are all
		// 0.8 instead of 0.5, 0.3 and 0.3, preparation is 0.6 instead of 0.2, and arrow velocity
		// is 20 instead of 30.
		anEnemy.itsWeapon.itsTimeAttack = anEnemy.itsWeapon.itsDeferedDamageTime = anEnemy.itsWeapon.itsLongRangeStartTime = 0.8f;
		anEnemy.itsWeapon.itsTimePrepareAttackAfter = 0.6f;
		anEnemy.itsWeapon.itsLongRangeVelocity = 20f;
		anEnemy.itsAbortPercentLoose = 0.5f;
		anEnemy.itsAbortLooseHealth = -1;
		anEnemy.itsAbortLooseStamina = 1;
		return anEnemy;
	}

	static BFWeapon Weapon(int theDamage, string theAnimation, string theSound, GameObject theArrow, Transform theArrowStart)
	{
		BFWeapon aWeapon = new BFWeapon();
		aWeapon.itsDamage = theDamage;
		aWeapon.itsAnimationName = theAnimation;
		aWeapon.itsTimeAttack = 0.5f;
		aWeapon.itsDeferedDamageTime = 0.3f;
		aWeapon.itsLongRangeStartTime = 0.3f;
		aWeapon.itsTimePrepareAttackAfter = 0.2f;
		aWeapon.itsTimeEvad = 0.6f;
		// Sound names derive from theSound: sword gives sword_swing and sword_hit.
		aWeapon.itsSoundSwing = theSound + "_swing";
		aWeapon.itsSoundAttack = theSound + "_hit";
		aWeapon.itsPrefabLongRange = theArrow;
		aWeapon.itsTransformLongRangeStart = theArrowStart;
		aWeapon.itsLongRangeVelocity = 30f;
		return aWeapon;
	}

	// Each tile prefab has the forward path; turn tiles add their turn paths.
	static BFTile Tile(GameObject theStore, BFLevel.TileType theType, int theVariation, BFTile.TileExtraInfo theExtraInfo)
	{
		// An enum concatenates as its name, so tiles are named like TileStraight3 or TileLeft0.
		BFTile aTile = Go(theStore, "Tile" + theType + theVariation).AddComponent<BFTile>();
		aTile.itsType = theType;
		aTile.itsVariation = theVariation;
		aTile.itsExtraInfo = theExtraInfo;
		// Tiles that set no items are left with empty arrays, not null ones.
		aTile.itsItemSpaces = new Transform[0];
		aTile.itsItemSpacesBestItems = new Transform[0];
		aTile.itsItemPaths = new BFTile.ItemPath[0];
		// The forward path runs the tile's length from z -30 to 30, through -10 and 10.
		aTile.itsPaths = new BFTile.Path[] { Path(aTile, LinkDirection.Forward, new Vector3(0f, 0f, -30f), new Vector3(0f, 0f, -10f), new Vector3(0f, 0f, 10f), new Vector3(0f, 0f, 30f)) };
		return aTile;
	}

	// Without a turn the runner keeps the forward path into a fall; a turn path leaves towards the tile's side.
	static BFTile Turn(GameObject theStore, BFLevel.TileType theType, TrapType theTrap, params LinkDirection[] theDirs)
	{
		BFTile aTile = Tile(theStore, theType, 0, BFTile.TileExtraInfo.None);
		List<BFTile.Path> aPaths = new List<BFTile.Path>(aTile.itsPaths);
		foreach (LinkDirection aDir in theDirs)
		{
			// Left maps to -x; every other direction maps to +x.
			float aSide = aDir == LinkDirection.Left ? -1f : 1f;
			// A turn path starts 3 off centre and runs out to the tile's side at 30: left gives x
			// -3, -16.5 and -30.
			aPaths.Add(Path(aTile, aDir, new Vector3(3f * aSide, 0f, 0f), new Vector3(16.5f * aSide, 0f, 0f), new Vector3(30f * aSide, 0f, 0f)));
		}
		aTile.itsPaths = aPaths.ToArray();
		// The turn window is z -22 to -6 and the autopilot sits at -18 to -16 using the first
		// direction's key; there is no lane change from -6 to 2, then a fall trap at 6 to 12 on
		// the forward path.
		Trap(aTile, theTrap, -22f, -6f);
		AutoPilot(aTile, theDirs[0] == LinkDirection.Left ? KeyCode.LeftArrow : KeyCode.RightArrow, -18f);
		Zone<BFProhibitSidewayChange>(aTile, "NoLaneChange", -6f, 2f);
		Trap(aTile, TrapType.InstantDeathForwardFall, 6f, 12f);
		return aTile;
	}

	/// <summary>
	/// The enemy trigger sits at z theZ and the enemy stands theEnemyDistance further along: the
	/// near tile puts them at -10 and -6, the far tile at -15 and 5.
	/// </summary>
	static BFTile Combat(GameObject theStore, int theVariation, BFTile.TileExtraInfo theExtraInfo, float theZ, float theEnemyDistance)
	{
		BFTile aTile = Tile(theStore, BFLevel.TileType.Straight, theVariation, theExtraInfo);
		BFTileEnemy anEnemy = Go(aTile.gameObject, "TileEnemy", new Vector3(0f, 0f, theZ)).AddComponent<BFTileEnemy>();
		// The trigger keeps the BoxCollider's default size.
		anEnemy.gameObject.AddComponent<BoxCollider>().isTrigger = true;
		anEnemy.itsEnemyPosition = Go(anEnemy.gameObject, "EnemyPosition", new Vector3(0f, 0f, theEnemyDistance)).transform;
		aTile.itsEnemies = new BFTileEnemy[] { anEnemy };
		return aTile;
	}

	static BFTrap Trap(BFTile theTile, TrapType theType, float theFrom, float theTo, float theWidth = 6f, float theBottom = 0f, float theHeight = 3f)
	{
		// Trap objects are named by type, like TrapJump.
		BFTrap aTrap = Zone<BFTrap>(theTile, "Trap" + theType, theFrom, theTo, theWidth, theBottom, theHeight);
		aTrap.itsType = theType;
		return aTrap;
	}

	static void AutoPilot(BFTile theTile, KeyCode theKey, float theZ)
	{
		// The autopilot zone is 2 long and starts at theZ.
		Zone<BFAutoPilot>(theTile, "AutoPilot", theZ, theZ + 2f).itsKeyCode = theKey;
	}

	// A trigger box across the lanes from theFrom to theTo along the tile.
	static T Zone<T>(BFTile theTile, string theName, float theFrom, float theTo, float theWidth = 6f, float theBottom = 0f, float theHeight = 3f) where T : Component
	{
		// The box is centred between theFrom and theTo and half its height above theBottom:
		// Trap(-14, -2) gives a centre at y 1.5, z -8 and a size of 6 by 3 by 12.
		GameObject aGO = Go(theTile.gameObject, theName, new Vector3(0f, theBottom + theHeight / 2f, (theFrom + theTo) / 2f));
		BoxCollider aBox = aGO.AddComponent<BoxCollider>();
		aBox.size = new Vector3(theWidth, theHeight, theTo - theFrom);
		aBox.isTrigger = true;
		return aGO.AddComponent<T>();
	}

	internal static BFTile.Path Path(BFTile theTile, LinkDirection theDir, params Vector3[] thePoints)
	{
		BFTile.Path aPath = new BFTile.Path();
		aPath.itsDir = theDir;
		aPath.itsPoints = new Transform[thePoints.Length];
		for (int i = 0; i < thePoints.Length; i++)
			aPath.itsPoints[i] = Go(theTile.gameObject, "Path" + theDir + i, thePoints[i]).transform;
		return aPath;
	}

	static Transform Point(BFTile theTile, string theName, float theX, float theZ)
	{
		// Every item point stands 1 above the tile's origin.
		return Go(theTile.gameObject, theName, new Vector3(theX, 1f, theZ)).transform;
	}

	static BFTile.ItemPath ItemPath(BFTile theTile, float theX)
	{
		BFTile.ItemPath aPath = new BFTile.ItemPath();
		aPath.itsSpaces = new Transform[] { Point(theTile, "PathItem", theX, -15f), Point(theTile, "PathItem", theX, -5f), Point(theTile, "PathItem", theX, 5f), Point(theTile, "PathItem", theX, 15f) };
		return aPath;
	}

	static BFWorld.RandomItem RandomItem(string theID, float theCount, BFWorld.RandomItem.DistributeType theType)
	{
		BFWorld.RandomItem anItem = new BFWorld.RandomItem();
		anItem.itsID = theID;
		anItem.itsCount = theCount;
		anItem.itsDistributeType = theType;
		return anItem;
	}

	// Named after its id (the simulator finds items by name); theID is used at once, or added theAddCount times if set.
	static BFItem Item(GameObject theStore, string theName, BFInventory.MagnetType theMagnet, string theID, int theAddCount)
	{
		GameObject aGO = Go(theStore, theName);
		aGO.AddComponent<BoxCollider>().isTrigger = true;
		BFItem anItem = aGO.AddComponent<BFItem>();
		anItem.itsMagnetType = theMagnet;
		// A null theID sets no inventory field; with an id, a count of 0 means one use at once,
		// and any other count adds that many.
		if (theID != null && theAddCount == 0)
		{
			anItem.itsInventoryInstantUseID = theID;
			anItem.itsInventoryInstantUseCount = 1;
		}
		else if (theID != null)
		{
			anItem.itsInventoryAddID = theID;
			anItem.itsInventoryAddCount = theAddCount;
		}
		return anItem;
	}

	static GameObject Effect(GameObject theParent, string theName)
	{
		GameObject aGO = Go(theParent, theName);
		aGO.AddComponent<ParticleSystem>();
		return aGO;
	}

	static GameObject Go(GameObject theParent, string theName)
	{
		return Go(theParent, theName, Vector3.zero);
	}

	static GameObject Go(GameObject theParent, string theName, Vector3 theLocalPosition)
	{
		GameObject aGO = new GameObject(theName);
		// The parent is set first, so the local position is measured from the parent.
		aGO.transform.parent = theParent.transform;
		aGO.transform.localPosition = theLocalPosition;
		return aGO;
	}
}
