/*
 * Checks that music follows the game mode and resumes where it paused, that effects and music take
 * their own slider volumes, and how cutscenes, the blood flash, the pursuer, the death rotator,
 * countdown labels, sky and camera behave over time. Most tests drive a Play session. The
 * tools-scene tests go through Tools, which points BF_DATA_PATH at a new data path and sends the
 * console to a writer before any command runs. Scene lookups go through KGFAccessor and
 * Frame.GetAllObjects, so the helpers see whatever scene the latest session built.
 */
using System;
using System.IO;
using UnityEngine;
using Xunit;
using GameMode = BFGameController.GameMode;

// Sound, cutscenes, the scene's helper components and the developer tools scene.
public class SoundAndToolsTests
{
	/// <summary>
	/// The manager is looked up again on every access, so it always belongs to the scene that is
	/// current.
	/// </summary>
	static KGFSoundManager Sound { get { return KGFAccessor.GetObject<KGFSoundManager>(); } }

	/// <summary>
	/// Matches by name alone, whether the object is active or not, unlike Steps.Find, which keeps
	/// only active objects.
	/// </summary>
	static GameObject Any(string theName)
	{
		return Frame.GetAllObjects().Find(aGO => aGO.name == theName);
	}

	/// <summary>
	/// Collects the pool items under the sound manager whose itsID is theID; two overlapping plays
	/// of one sound count as two items.
	/// </summary>
	static AudioSourcePoolItem[] Pool(string theID)
	{
		return Array.FindAll(Sound.GetComponentsInChildren<AudioSourcePoolItem>(), anItem => anItem.itsID == theID);
	}

	// Runs theLines in the tools scene (as `dotnet run --project host -- tools` does) and returns what was printed.
	static string Tools(params string[] theLines)
	{
		Environment.SetEnvironmentVariable("BF_DATA_PATH", Play.NewDataPath());
		StringWriter anOut = new StringWriter();
		// The console and the session write to the same writer, so the returned string holds every
		// printed line in order.
		Console.SetOut(anOut);
		ToolsSession aSession = new ToolsSession(anOut);
		foreach (string aLine in theLines)
			aSession.Execute(aLine);
		return anOut.ToString();
	}

	[Fact]
	public void MusicFollowsTheModeAndAPausedTrackResumes()
	{
		Play aPlay = new Play();
		aPlay.Do("wait 1");
		Assert.True(Sound.IsPlaying("music_main"));
		// Starting a run switches to world 0's track and stops the main theme.
		Steps.NewRun(aPlay);
		Assert.True(Sound.IsPlaying("music_world0"));
		Assert.False(Sound.IsPlaying("music_main"));
		// The RESUMED lines show that opening the pause menu brings the main theme back where it
		// stopped, and Continue does the same for the world track.
		Assert.Contains("RESUMED:music_main", aPlay.Do("click ButtonMenuOpen", "wait 1"));
		Assert.Contains("RESUMED:music_world0", aPlay.Do("click ButtonMenuPauseContinue", "wait 4"));
		// At zero stamina the world track gives way to the exhausted track the GUI names.
		Steps.Runner.SetStamina(0);
		aPlay.Do("wait 1");
		Assert.True(Sound.IsPlaying(KGFAccessor.GetObject<BFGUI>().itsMusicExhausted));
		Assert.False(Sound.IsPlaying("music_world0"));
		// Dying without being caught, unlike Die(true) in the pursuer test, switches to the death
		// track.
		Steps.Controller.Die(false);
		aPlay.Do("wait 1");
		Assert.True(Sound.IsPlaying("music_death"));
	}

	[Fact]
	public void EffectsOverlapOnFreePoolItemsAndVolumesPerTypeApply()
	{
		Play aPlay = new Play();
		aPlay.Do("wait 1", "click ButtonSettingsOpen");
		// The slider values are set directly, and that alone must change the volumes checked
		// below.
		Steps.Get<UISlider>("SliderSFX").sliderValue = 0.5f;
		Steps.Get<UISlider>("SliderMusic").sliderValue = 0.25f;
		// The second call must take a free pool item rather than cut off the first coin sound.
		Sound.PlaySFX("coin_pickup");
		Sound.PlaySFX("coin_pickup");
		aPlay.Do("wait 0.1");
		AudioSourcePoolItem[] aCoins = Pool("coin_pickup");
		Assert.Equal(2, aCoins.Length);
		Assert.All(aCoins, anItem => Assert.True(anItem.IsPlaying()));
		Assert.All(aCoins, anItem => Assert.Equal(0.5f, anItem.audio.volume, 3));
		// Music follows the music slider, not the effects slider.
		Assert.Equal(0.25f, Pool("music_main")[0].audio.volume, 3);
		// the pursuer's growl: authored 0.6, effects volume 0.5
		Assert.Equal(0.3f, Any("Growl").audio.volume, 3);
	}

	// A sound's pool item may last have played the other type (effects); a later music must still get the music volume.
	[Fact]
	public void MusicVolumeSetInTheSettingsAppliesToMusicStartedLater()
	{
		Play aPlay = new Play();
		aPlay.Do("wait 2", "click ButtonSettingsOpen");
		Steps.Get<UISlider>("SliderMusic").sliderValue = 0.3f;
		// World 0's music only starts after the settings close, so the stored slider value must be
		// applied when it starts.
		aPlay.Do("click ButtonSettingsOK");
		Steps.NewRun(aPlay);
		Assert.Equal(0.3f, Pool("music_world0")[0].audio.volume, 3);
	}

	[Fact]
	public void SoundTestKeysOneAndTwoSwitchTracks()
	{
		// Alpha1 plays track 1 and Alpha2 starts track 2 anew. Alpha1 then resumes track 1, which
		// leaves track 2 paused.
		string anOut = Tools("key Alpha1", "wait 1", "key Alpha2", "wait 1", "key Alpha1", "wait 1", "screen");
		Assert.Contains("PLAY NEW:2", anOut);
		Assert.Contains("RESUMED:1", anOut);
		Assert.Contains("sound 1: playing volume 1", anOut);
		Assert.Contains("sound 2: paused", anOut);
	}

	[Fact]
	public void IntroShowsElementsInTurnFadesAndReportsTheEnd()
	{
		Play aPlay = new Play();
		aPlay.Do("wait 2", "click ButtonMenuPlay", "click ButtonMenuPlayStory");
		Assert.Equal(GameMode.Intro, aPlay.Mode);
		// Right after Intro starts, only the first cutscene line is on screen.
		string aScreen = aPlay.Do("screen");
		Assert.Contains("THE CITY SLEEPS.", aScreen);
		Assert.DoesNotContain("SOMEONE IS HUNTING YOU.", aScreen);
		// At 2.1 s the second line has replaced the first.
		aScreen = aPlay.Do("wait 2.1", "screen");
		Assert.Contains("SOMEONE IS HUNTING YOU.", aScreen);
		Assert.DoesNotContain("THE CITY SLEEPS.", aScreen);
		Cutscene anIntro = KGFAccessor.GetObject<BFGUI>().itsCutSceneIntro;
		aPlay.Do("wait 2.1");
		// At 4.2 s the fade plane is partly opaque between two elements.
		Assert.True(anIntro.itsMaterialFadePlane.color.a > 0);
		// About 0.6 s later the fade is done (alpha 0), and the third line has replaced the
		// second.
		aScreen = aPlay.Do("wait 0.6", "screen");
		Assert.Equal(0, anIntro.itsMaterialFadePlane.color.a);
		Assert.Contains("RUN.", aScreen);
		Assert.DoesNotContain("SOMEONE IS HUNTING YOU.", aScreen);
		// The intro ends on its own and the game moves to the map.
		Assert.Contains("mode: Map", aPlay.Do("wait 5"));
	}

	[Fact]
	public void DebugButtonsShowOnlyInARun()
	{
		Play aPlay = new Play();
		// Outside a run the debug buttons are inactive, so Play reports that it cannot find the
		// click target.
		Assert.Contains("no active object ButtonDebugNext", aPlay.Do("wait 1", "click ButtonDebugNext"));
		Steps.NewRun(aPlay);
		aPlay.Do("click ButtonDebugRun");
		Assert.True(Steps.Simulator.itsTestMode);
		// With test mode on, N ends world 0: the map for world 1 shows, and both debug buttons are
		// gone outside the run.
		aPlay.Do("key N");
		Assert.Equal(GameMode.Map, aPlay.Mode);
		Assert.Equal(1, BFGameController.GetCurrentWorldID());
		Assert.Null(Steps.Find("ButtonDebugNext"));
		Assert.Null(Steps.Find("ButtonDebugRun"));
	}

	[Fact]
	public void BloodFlashesAndHides()
	{
		Play aPlay = Steps.NewRun();
		BFGUI aGUI = KGFAccessor.GetObject<BFGUI>();
		aGUI.Blood();
		// After 0.1 s the overlay is visible and not fully transparent. One second later the
		// overlay and its texture are both hidden again.
		aPlay.Do("wait 0.1");
		Assert.True(aGUI.itsBackBlood.gameObject.activeSelf);
		Assert.True(aGUI.itsBackBlood.alpha > 0);
		aPlay.Do("wait 1");
		Assert.False(aGUI.itsBackBlood.gameObject.activeSelf);
		Assert.False(aGUI.itsBackBloodTexture.gameObject.activeSelf);
	}

	[Fact]
	public void PursuerZombiesRiseAndAttackWhenItCatchesTheRunner()
	{
		Play aPlay = Steps.NewRun();
		aPlay.Do("wait 1");
		EnemyFollower aPursuer = KGFAccessor.GetObject<EnemyFollower>();
		Assert.True(aPursuer.gameObject.activeInHierarchy);
		Assert.False(aPursuer.itsZombie1.activeSelf);
		// what the simulator reports when the pursuer reaches the runner
		Steps.Controller.Die(true);
		aPlay.Do("wait 0.1");
		// Being caught activates both zombies and starts the first zombie's attack clip.
		Assert.True(aPursuer.itsZombie1.activeSelf && aPursuer.itsZombie2.activeSelf);
		Assert.True(aPursuer.itsZombie1.animation.IsPlaying("attack1"));
		aPlay.Do("wait 1");
		// A second later the main character's material has been tinted away from full red.
		Assert.True(aPursuer.itsMainCharMaterial.color.r < 1f);
		// After Continue, the zombies are hidden again and the tint is back to full red.
		aPlay.Do("wait 1.5", "click ButtonMenuContinue", "wait 3");
		Assert.False(aPursuer.itsZombie1.activeSelf);
		Assert.Equal(1f, aPursuer.itsMainCharMaterial.color.r);
	}

	[Fact]
	public void DeathRotatorTurnsOnceAndStops()
	{
		Play aPlay = Steps.NewRun();
		rotate aRotator = Any("DeathRotator").GetComponent<rotate>();
		aRotator.RunOnce();
		aPlay.Do("wait 2.5");
		// At 2.5 s the rotator has turned half a turn. Precision 0 compares whole degrees.
		Assert.Equal(180f, aRotator.transform.eulerAngles.y, 0);
		aPlay.Do("wait 3");
		// After one turn the component has disabled itself.
		Assert.False(aRotator.enabled);
	}

	[Fact]
	public void CountdownLabelsGrowFadeAndHide()
	{
		// The only purchase recorded is the arcade run mode, so its arcade run can start.
		Play aPlay = Steps.Arcade("mode_arcade_run", "Run");
		aPlay.Do("wait 4");
		Steps.Controller.Die(false);
		aPlay.Do("wait 2.1");
		Assert.Equal(GameMode.DeadArcadeReanimate, aPlay.Mode);
		// The countdown starts at 5; label 4 does not exist yet.
		GameObject aFive = Steps.Find("LabelCountdown5");
		Assert.Null(Steps.Find("LabelCountdown4"));
		aPlay.Do("wait 1");
		// A second later, 5 has grown past scale 150 and faded, and 4 has appeared. By 1.6 s, 5 is
		// hidden.
		Assert.True(aFive.transform.localScale.x > 150f);
		Assert.True(aFive.GetComponent<UILabel>().alpha < 1f);
		Assert.NotNull(Steps.Find("LabelCountdown4"));
		aPlay.Do("wait 0.6");
		Assert.False(aFive.activeSelf);
	}

	[Fact]
	public void SkyBoxFogAndParticlesFollowTheWorld()
	{
		Play aPlay = Steps.NewRun();
		Assert.Equal("Skybox/World0", RenderSettings.skybox.shader.name);
		Assert.Equal(0.01f, RenderSettings.fogDensity, 4);
		// The world particles are parented under CameraRoot, so they travel with the camera.
		Assert.Equal("CameraRoot", Steps.Find("WorldParticles").transform.parent.name);
		// Skipping to world 1 changes both the skybox shader and the fog density.
		aPlay.Do("click ButtonDebugNext", "click ButtonMapOK", "wait 4");
		Assert.Equal("Skybox/World1", RenderSettings.skybox.shader.name);
		Assert.Equal(0.015f, RenderSettings.fogDensity, 4);
		// Exactly one sky box exists, parented under the world 1 clone, so world 0's sky has not
		// stayed behind.
		KGFSkyBox aSky = Assert.Single(KGFAccessor.GetObjects<KGFSkyBox>());
		Assert.True(aSky.gameObject.activeInHierarchy);
		Assert.Equal("World1(Clone)", aSky.transform.parent.name);
	}

	[Fact]
	public void CameraFollowsLooksAtBillboardsAndSkipsMouseEvents()
	{
		Steps.NewRun();
		Vector3 aRunner = Steps.Runner.transform.position;
		// The follow point sits 5 up and 5 behind the runner, within 0.5 units.
		Assert.True(Vector3.Distance(aRunner + new Vector3(0f, 5f, -5f), Any("CameraFollow").transform.position) < 0.5f);
		Transform aCamera = Camera.main.transform;
		Transform aCoin = Frame.GetAllObjects().Find(aGO => aGO.name == "CoinSprite" && aGO.activeInHierarchy).transform;
		// A dot product above 0.99 means an active coin sprite faces the camera to within about 8
		// degrees.
		Assert.True(Vector3.Dot(aCoin.forward, (aCamera.position - aCoin.position).normalized) > 0.99f);
		// An eventMask of 0 means the main camera sends no mouse events to objects.
		Assert.Equal(0, Camera.main.eventMask);
	}

	[Fact]
	public void CharacterAnimatorStepsThroughClipsWithPrevAndNext()
	{
		string anOut = Tools("gui next animation", "screen", "gui prev animation", "gui prev animation", "gui prev animation", "screen");
		Assert.Contains("animation: run", anOut);
		// Cutting the output at the last mover line leaves the final screen's animation line at
		// its end.
		Assert.EndsWith("animation: death", anOut.Substring(0, anOut.LastIndexOf("mover")).Trim());
	}

	[Fact]
	public void MovementScriptMovesByTheAxesAndOrbitCamTakesInputWhileRightButtonHeld()
	{
		// Horizontal 1 holds for its own frame plus 60 waiting frames, and 61 × 10 / 60 gives
		// 10.17. Vertical -0.5 likewise gives -5.08.
		string anOut = Tools("screen", "axis Horizontal 1", "wait 1", "axis Horizontal 0", "axis Vertical -0.5", "wait 1", "axis Vertical 0", "screen",
			"button 1 down", "screen", "button 1 up", "screen");
		// Text before the first mover line that begins with 1 holds the opening screen, where
		// orbit input is off while no button is held.
		Assert.Contains("orbit cam input: off", anOut.Substring(0, anOut.IndexOf("mover: 1")));
		// 10 units a second: one frame per axis command, 60 per second of waiting
		Assert.Contains("mover: 10.17 0 -5.08", anOut);
		Assert.Contains("orbit cam input: on", anOut);
		// Releasing the button turns input off again; the last orbit line comes just before the
		// last indicator line.
		Assert.EndsWith("orbit cam input: off", anOut.Substring(0, anOut.LastIndexOf("indicator")).Trim());
	}

	[Fact]
	public void IndicatorShowsWhichItemsAreFull()
	{
		// With five items, 0.5 fills 0.5 × 5 = 2.5 of them. For -0.3 they all empty and 0.3 × 5 =
		// 1.5 of the underscored items fill.
		string anOut = Tools("indicator 0.5", "screen", "indicator -0.3", "screen");
		Assert.Contains("indicator: 0=1 1=1 2=0.5 3=0 4=0 _0=0 _1=0", anOut);
		Assert.Contains("indicator: 0=0 1=0 2=0 3=0 4=0 _0=1 _1=0.5 _2=0", anOut);
	}
}
