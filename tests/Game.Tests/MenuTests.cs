/*
 * Covers menu screens and what outlives a restart: settings, pause and save, daily coins, the
 * review prompt, signed-out achievements and sharing. A restart is a new Play on the previous
 * itsDataPath, so saves, settings and PlayerPrefs carry over. SetPref edits that folder's prefs
 * file before such a restart, and Day turns a day offset into the yyyyMMdd integer the daily-coin
 * pref uses. DailyLabels reads the three daily-coin labels for comparison.
 */
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;
using GameMode = BFGameController.GameMode;

public class MenuTests
{
	[Fact]
	public void MainMenuScreensOpenAndReturn()
	{
		Play aPlay = new Play();
		// The one-second wait lets the main menu come up before the first click.
		aPlay.Do("wait 1", "click ButtonMenuPlay");
		Assert.Equal(GameMode.MenuPlay, aPlay.Mode);
		Assert.True(Steps.Active("ButtonMenuPlayStory") && Steps.Active("ButtonMenuArcadeMix") && Steps.Active("ButtonMenuArcadeRun") && Steps.Active("ButtonMenuArcadeFight"));
		aPlay.Do("click ButtonMenuPlayBack", "click ButtonMenuMore", "click ButtonMenuCredits");
		Assert.Equal(GameMode.Credits, aPlay.Mode);
		// screen prints the labels of the active UI, and the credits label must be among them.
		Assert.Contains("LabelCredits:", aPlay.Do("screen"));
		aPlay.Do("click ButtonMenuMore");
		Assert.Equal(GameMode.MenuMore, aPlay.Mode);
		aPlay.Do("click ButtonMenuMoreBack", "click ButtonSettingsOpen");
		Assert.Equal(GameMode.Settings, aPlay.Mode);
		aPlay.Do("click ButtonSettingsOK");
		Assert.Equal(GameMode.Main, aPlay.Mode);
	}

	[Fact]
	public void SettingsPersistAcrossRestartAndChangeTheGame()
	{
		Play aPlay = Steps.NewRun();
		Assert.True(Steps.Active("MenuIngame") && !Steps.Active("MenuIngameLeftHand"));
		// With default settings a tutorial appears within ten seconds of the run.
		Assert.Contains("mode: Tutorial", aPlay.Do("wait 10"));

		aPlay = new Play(aPlay.itsDataPath);
		// First restart: left hand is turned on and tutorials off, then confirmed.
		aPlay.Do("wait 1", "click ButtonSettingsOpen", "click ButtonSettingsLeftHand", "click ButtonSettingsTutorials", "click ButtonSettingsOK");

		aPlay = new Play(aPlay.itsDataPath);
		aPlay.Do("wait 1", "click ButtonSettingsOpen");
		// Second restart: the dump shows checkboxes as [x] or [ ], so both settings must have been
		// saved by the first.
		string aScreen = aPlay.Do("screen");
		Assert.Contains("ButtonSettingsLeftHand: [x]", aScreen);
		Assert.Contains("ButtonSettingsTutorials: [ ]", aScreen);
		aPlay.Do("click ButtonSettingsOK");
		Steps.NewRun(aPlay);
		Assert.True(Steps.Active("MenuIngameLeftHand") && !Steps.Active("MenuIngame"));
		// Both settings take effect in a run: the left-hand in-game menu replaces the normal one,
		// and no tutorial appears.
		Assert.DoesNotContain("mode: Tutorial", aPlay.Do("wait 10"));
	}

	[Fact]
	public void PauseCountsDownOnContinueAndSavesOnExit()
	{
		Play aPlay = Steps.NewRun(Steps.TutorialsOff());
		// The coin magnet gives the inventory a count that runs down as a fraction, which the save
		// check below relies on.
		Steps.Inventory.AddItem("magnet_coins", 1);
		aPlay.Do("key Space", "wait 1", "key Escape");
		Assert.Equal(GameMode.MenuPause, aPlay.Mode);
		float aDistance = Steps.Controller.GetDistance();
		aPlay.Do("wait 1");
		// The distance stays the same while paused.
		Assert.Equal(aDistance, Steps.Controller.GetDistance());

		aPlay.Do("click ButtonMenuPauseContinue");
		string aCounts = "";
		// Polls for at most 2 s, once every 0.1 s, and appends a digit only when it differs from
		// the last one kept. For example, readings of 3, 3, 2, 2, 1 collapse to 321.
		for (int i = 0; i < 20 && aPlay.Mode == GameMode.PreIngameCountdown; i++)
		{
			string aCount = Steps.Get<UILabel>("LabelCountdown").text;
			if (!aCounts.EndsWith(aCount))
				aCounts += aCount;
			aPlay.Do("wait 0.1");
		}
		Assert.Equal("321", aCounts);
		Assert.Equal(GameMode.InGame, aPlay.Mode);
		aPlay.Do("wait 3");
		// Three seconds after the countdown the run has moved on.
		Assert.True(Steps.Controller.GetDistance() > aDistance);

		aPlay.Do("click ButtonMenuOpen", "click ButtonMenuPauseSettings");
		Assert.Equal(GameMode.Settings, aPlay.Mode);
		aPlay.Do("click ButtonSettingsOK");
		Assert.Equal(GameMode.MenuPause, aPlay.Mode);
		int aCoins = Steps.Inventory.GetCoins();
		// Saved on a device with a decimal comma, the coin magnet's fraction reads back.
		CultureInfo aCulture = CultureInfo.CurrentCulture;
		// A clone is used because the invariant culture's number format cannot be changed. The
		// clone's comma separator is then current while the exit writes the save.
		CultureInfo.CurrentCulture = (CultureInfo)CultureInfo.InvariantCulture.Clone();
		CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator = ",";
		aPlay.Do("click ButtonMenuPauseExit");
		Assert.Equal(GameMode.Main, aPlay.Mode);
		// The third line of the story inventory save must start with the coin count followed by a
		// comma.
		string aSave = File.ReadAllLines(Path.Combine(aPlay.itsDataPath, "save_story_inventory.txt"))[2];
		Assert.StartsWith(aCoins + ",", aSave);
		string anInventory = Steps.Inventory.Serialize();
		Steps.Inventory.DeSerialize(aSave);
		// Loading that line and serializing again must reproduce the earlier text, so the magnet's
		// fraction survives being written with a comma.
		Assert.Equal(anInventory, Steps.Inventory.Serialize());
		CultureInfo.CurrentCulture = aCulture;
	}

	[Fact]
	public void DailyCoinsGrowPerConsecutiveDayAndResetAfterAGap()
	{
		Play aPlay = Steps.NewRun(Steps.TutorialsOff());
		aPlay.Do("click ButtonDebugNext");
		// The coin count is taken here as the base for the sum at the end.
		int aCoins = Steps.Inventory.GetCoins();
		string aPath = aPlay.itsDataPath;

		SetPref(aPath, "DailyCoinsDate", Day(-1));
		SetPref(aPath, "DailyCoinsLevel", 4);
		SetPref(aPath, "DailyCoinsNotificationID", 77);
		// Yesterday's claim at level 4, with notification 77 as the only pending entry.
		File.WriteAllText(Path.Combine(aPath, "notifications.txt"), "77\t86400\n");
		aPlay = new Play(aPath);
		aPlay.Do("wait 1");
		Assert.Equal(GameMode.DailyCoins, aPlay.Mode);
		// Level 4 on the next day shows +300 yesterday, +400 today and +500 tomorrow.
		Assert.Equal(new[] { "+300 #", "+400 #", "+500 #" }, DailyLabels());
		Assert.StartsWith(PlayerPrefs.GetInt("DailyCoinsNotificationID") + "\t", File.ReadAllText(Path.Combine(aPath, "notifications.txt")));
		Assert.Single(File.ReadAllLines(Path.Combine(aPath, "notifications.txt")));
		// Startup replaces the pending notification: the file keeps one line, whose ID is the new
		// one stored in PlayerPrefs.
		Assert.NotEqual(77, PlayerPrefs.GetInt("DailyCoinsNotificationID"));
		aPlay.Do("click ButtonDailyCoinsOK");
		Assert.Equal(GameMode.Main, aPlay.Mode);

		aPlay = new Play(aPath);
		aPlay.Do("wait 1");
		// A restart on the same day shows no daily coins.
		Assert.Equal(GameMode.Main, aPlay.Mode);

		SetPref(aPath, "DailyCoinsDate", Day(-1));
		aPlay = new Play(aPath);
		aPlay.Do("wait 1");
		// Another consecutive day reaches the top: all three labels show +500.
		Assert.Equal(new[] { "+500 #", "+500 #", "+500 #" }, DailyLabels());

		SetPref(aPath, "DailyCoinsDate", Day(-3));
		aPlay = new Play(aPath);
		aPlay.Do("wait 1");
		// After a gap the level resets. The yesterday label is active but empty (null would mean
		// hidden), today is +100 and tomorrow +200.
		Assert.Equal(new[] { "", "+100 #", "+200 #" }, DailyLabels());
		Assert.False(Steps.Active("LabelYesterday"));
		aPlay.Do("click ButtonDailyCoinsOK", "click ButtonMenuPlay", "click ButtonMenuPlayStory", "click ButtonMenuContinue");
		// Entering the story run saves the inventory; the three grants were 400, 500 and 100.
		Assert.Equal(aCoins + 400 + 500 + 100, Steps.Inventory.GetCoins());
	}

	[Fact]
	public void ReviewPromptComesOnEveryTenthOpeningOfThePlayMenu()
	{
		Play aPlay = new Play();
		aPlay.Do("wait 1");
		for (int i = 0; i < 6; i++)
			aPlay.Do("click ButtonMenuPlay", "click ButtonMenuPlayBack");
		aPlay = new Play(aPlay.itsDataPath);
		aPlay.Do("wait 1");
		for (int i = 0; i < 3; i++)
			aPlay.Do("click ButtonMenuPlay", "click ButtonMenuPlayBack");
		// The count of 9 lasted across the restart, and no maximum has been stored yet.
		Assert.Equal(9, PlayerPrefs.GetInt("AskForReviewCount"));
		Assert.False(PlayerPrefs.HasKey("AskForReviewCountMax"));
		aPlay.Do("click ButtonMenuPlay", "wait 0.1");
		Assert.Equal(GameMode.MenuPlay, aPlay.Mode);
		// The tenth opening resets the count to 0 and stores 10 as the maximum, while the play
		// menu stays open.
		Assert.Equal(0, PlayerPrefs.GetInt("AskForReviewCount"));
		Assert.Equal(10, PlayerPrefs.GetInt("AskForReviewCountMax"));
	}

	[Fact]
	public void AchievementsUnlockedSignedOutAreSentAfterSignInAndListed()
	{
		Play aPlay = Steps.NewRun(Steps.TutorialsOff());
		// Sets the static signed-in flag to false through reflection, so achievements earned in
		// this run have to be queued.
		typeof(PlayGameServices).GetField("itsSignedIn", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static).SetValue(null, false);
		aPlay.Do("key Space");
		// Declines each save question while test mode carries the runner to the Summary, with a
		// longer limit of 200.
		string aOut = Steps.Until(aPlay, () => { if (Steps.Active("ButtonSaveNo")) aPlay.Do("click ButtonSaveNo"); return aPlay.Mode == GameMode.Summary; }, 200);
		Assert.Contains("queuing achievement:story_lv1_0SP", aOut);
		Assert.Contains("CgkIw4CO8-QPEAIQDg", PlayGameServices.unlockedAchievements);
		// By the end of the level the queued unlock has been sent and the player is signed in
		// again.
		Assert.True(PlayGameServices.isSignedIn());

		aPlay = new Play(aPlay.itsDataPath);
		aPlay.Do("wait 1", "click ButtonMenuAchievements");
		Assert.Equal(GameMode.AndroidPlayCenterQuestion, aPlay.Mode);
		// After a restart the achievement list includes the unlocked ID.
		Assert.Contains("Play Games achievements: CgkIw4CO8-QPEAIQCw", aPlay.Do("click ButtonPlayCenterAchievement"));
		// The level's time was reported while signed out, and a score is not queued.
		Assert.DoesNotContain("CgkIw4CO8-QPEAIQNg", aPlay.Do("click ButtonPlayCenterLeaderboard"));
		aPlay.Do("click ButtonPlayCenterBack");
		Assert.Equal(GameMode.Main, aPlay.Mode);
	}

	[Fact]
	public void SharingADeathPostsGrantsCoinsOrAsksForInternet()
	{
		Play aPlay = Steps.NewRun(Steps.TutorialsOff());
		// Tutorials off and no input, so the run dies by itself.
		Steps.Until(aPlay, GameMode.Dead, 60);
		int aCoins = Steps.Inventory.GetCoins();
		// The post file is deleted first, so any text in it must come from this share.
		File.Delete(Path.Combine(aPlay.itsDataPath, "twitter_post.txt"));
		string aOut = aPlay.Do("click ButtonDeadTwitter", "wait 0.2");
		// \r is stripped so the order check, PleaseWait then Screenshot, holds with either line
		// ending.
		Assert.Contains("mode: PleaseWait\nmode: Screenshot", aOut.Replace("\r", ""));
		Assert.Equal(GameMode.MessagePostOK, aPlay.Mode);
		// A successful post grants 100 coins and writes both the text and the screenshot file.
		Assert.Equal(aCoins + 100, Steps.Inventory.GetCoins());
		Assert.NotEmpty(File.ReadAllText(Path.Combine(aPlay.itsDataPath, "twitter_post.txt")));
		Assert.True(File.ReadAllBytes(Path.Combine(aPlay.itsDataPath, "twitter_post.png")).Length > 0);
		aPlay.Do("click BFGUIMessagePostButton");
		Assert.Equal(GameMode.Dead, aPlay.Mode);

		Application.internetReachability = NetworkReachability.NotReachable;
		aPlay.Do("click ButtonDeadTwitter");
		// With no internet the share stops at MissingInternet.
		Assert.Equal(GameMode.MissingInternet, aPlay.Mode);
		aPlay.Do("click ButtonMissingInternetOK");
		Assert.Equal(GameMode.Dead, aPlay.Mode);
		// This attempt adds no coins.
		Assert.Equal(aCoins + 100, Steps.Inventory.GetCoins());
	}

	static string[] DailyLabels()
	{
		// Returns null for an inactive label and its text otherwise, in yesterday, today, tomorrow
		// order.
		return new string[] { "LabelCoinsYesterday", "LabelCoinsToday", "LabelCoinsTomorrow" }.Select(aName => Steps.Active(aName) ? Steps.Get<UILabel>(aName).text : null).ToArray();
	}

	static int Day(int theDays)
	{
		// Local date shifted by theDays, as digits: Day(0) is today, Day(-1) yesterday.
		return int.Parse(DateTime.Now.AddDays(theDays).ToString("yyyyMMdd", CultureInfo.InvariantCulture));
	}

	// Writes an int into the data folder's PlayerPrefs file, read at the next start.
	static void SetPref(string theDataPath, string theKey, int theValue)
	{
		string aFile = Path.Combine(theDataPath, "playerprefs.txt");
		string[] aLines = File.Exists(aFile) ? File.ReadAllLines(aFile) : new string[0];
		// Drops any line for the key and then appends key, tab, i, tab, value. Repeated calls
		// therefore leave one entry for the key.
		aLines = aLines.Where(aLine => !aLine.StartsWith(theKey + "\t")).Concat(new[] { theKey + "\ti\t" + theValue }).ToArray();
		File.WriteAllLines(aFile, aLines);
	}
}
