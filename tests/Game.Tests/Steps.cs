using System.Reflection;
using UnityEngine;
using Xunit;
using GameMode = BFGameController.GameMode;

// Steps a player takes, shared by the tests. The story steps are timed for the fixed random seed. World 0: start,
// straight, jump, straight, slide, left turn, straight, save, near combat, far combat, items, end.
public static class Steps
{
	// A new game from the main menu into world 0's run (InGame, first tile).
	public static readonly string[] ToRun = { "wait 2", "click ButtonMenuPlay", "click ButtonMenuPlayStory", "wait 9", "click ButtonMapOK", "wait 4" };
	// From there to the jump hint, answered; to the slide hint, answered; to the turn hint, answered; to the save question.
	public static readonly string[] ToSave = { "wait 7", "key UpArrow", "wait 6", "key DownArrow", "wait 3", "key LeftArrow", "wait 7" };
	// From the save question (saved) through both fights and the end of tutorials to the summary.
	public static readonly string[] ToSummary = { "click ButtonSaveYes", "wait 3",
		"key UpArrow", "wait 0.7", "key UpArrow", "wait 0.7", "key UpArrow", "wait 0.7", "key UpArrow", "wait 0.7", "key UpArrow", "wait 0.7", "key UpArrow", "wait 10",
		"key UpArrow", "wait 0.7", "key UpArrow", "wait 0.7", "key UpArrow", "wait 0.7", "key UpArrow", "wait 9",
		"click ButtonTutorialContinue", "wait 8" };

	// From the main menu into a new story game (there is no save).
	public static Play NewRun(Play thePlay = null)
	{
		Play aPlay = thePlay ?? new Play();
		aPlay.Do(ToRun);
		Assert.Equal(GameMode.InGame, aPlay.Mode);
		return aPlay;
	}

	public static Play ToSaveQuestion(Play thePlay = null)
	{
		Play aPlay = NewRun(thePlay);
		aPlay.Do(ToSave);
		Assert.Equal(GameMode.SaveQuestion, aPlay.Mode);
		return aPlay;
	}

	// Turns the tutorials off in the settings, from the main menu.
	public static Play TutorialsOff(Play thePlay = null)
	{
		Play aPlay = thePlay ?? new Play();
		aPlay.Do("wait 2", "click ButtonSettingsOpen", "click ButtonSettingsTutorials", "click ButtonSettingsOK");
		Assert.False(BFGameController.GetOptionBool(BFGameController.BFOption.Tutorials, true));
		return aPlay;
	}

	// With only theProduct's purchase recorded and the tutorials off; into theType's arcade run (Mix, Run, Fight) if given.
	public static Play Arcade(string theProduct, string theType = null)
	{
		ClearPurchases();
		GoogleIAB.RecordPurchaseForTest(theProduct);
		Play aPlay = TutorialsOff();
		if (theType != null)
			StartArcade(aPlay, theType);
		return aPlay;
	}

	// From the play menu's arcade button of theType (Mix, Run, Fight) into its run; the mode must be unlocked.
	public static void StartArcade(Play thePlay, string theType)
	{
		thePlay.Do("click ButtonMenuPlay", "click ButtonMenuArcade" + theType);
		Assert.Equal(GameMode.PreGame, thePlay.Mode);
		thePlay.Do("click ButtonPreGameContinue");
		Assert.Equal(GameMode.InGame, thePlay.Mode);
	}

	// Runs the game in steps of 0.1 s until theCondition holds (at most theSeconds); returns what was printed.
	public static string Until(Play thePlay, System.Func<bool> theCondition, float theSeconds = 30)
	{
		System.Text.StringBuilder anOut = new System.Text.StringBuilder();
		for (int i = 0; i < theSeconds * 10 && !theCondition(); i++)
			anOut.Append(thePlay.Do("wait 0.1"));
		Assert.True(theCondition(), "not reached, " + thePlay.Mode + " on tile " + Simulator.GetCurrentTileIndex() + " at " + Simulator.GetCurrentPercent() + ": " + anOut);
		return anOut.ToString();
	}

	public static string Until(Play thePlay, GameMode theMode, float theSeconds = 30)
	{
		return Until(thePlay, () => thePlay.Mode == theMode, theSeconds);
	}

	// Until the runner is on tile theIndex at least thePercent along it, or dies.
	public static string UntilTile(Play thePlay, int theIndex, float thePercent = 0)
	{
		return Until(thePlay, () => thePlay.Mode == GameMode.Dying || Simulator.GetCurrentTileIndex() > theIndex || Simulator.GetCurrentTileIndex() == theIndex && Simulator.GetCurrentPercent() >= thePercent);
	}

	// Skips to world theWorld with the debug button and starts its run.
	public static Play ToWorld(int theWorld, Play thePlay = null)
	{
		Play aPlay = NewRun(thePlay);
		for (int i = 0; i < theWorld; i++)
			aPlay.Do("click ButtonDebugNext", "click ButtonMapOK", "wait 4");
		Assert.Equal(theWorld, BFGameController.GetCurrentWorldID());
		Assert.Equal(GameMode.InGame, aPlay.Mode);
		return aPlay;
	}

	public static GameObject Find(string theName)
	{
		return Frame.GetAllObjects().Find(aGO => aGO.name == theName && aGO.activeInHierarchy);
	}

	public static bool Active(string theName)
	{
		return Find(theName) != null;
	}

	public static T Get<T>(string theName) where T : Component
	{
		return Find(theName).GetComponent<T>();
	}

	// The billing stand-in's purchase list lasts for the process; each test that records a purchase starts from none.
	public static void ClearPurchases()
	{
		System.Collections.IList aList = (System.Collections.IList)typeof(GoogleIAB).GetField("itsPurchases", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null);
		aList.Clear();
	}

	public static BFSimulator Simulator { get { return KGFAccessor.GetObject<BFSimulator>(); } }
	public static BFCharacter Runner { get { return KGFAccessor.GetObject<BFCharacter>(); } }
	public static BFInventory Inventory { get { return KGFAccessor.GetObject<BFInventory>(); } }
	public static BFGameController Controller { get { return KGFAccessor.GetObject<BFGameController>(); } }
}
