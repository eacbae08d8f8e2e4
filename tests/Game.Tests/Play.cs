using System;
using System.IO;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

// Runs typed commands on a fresh main scene, as the start program does, with its own data folder.
// The game's Debug output and the program's output both land in itsOut.
public class Play
{
	public StringWriter itsOut = new StringWriter();
	public GameSession itsSession;
	public string itsDataPath;

	public Play() : this(NewDataPath())
	{
	}

	// Reusing a data folder is a restart of the program with the saves and settings of the last run.
	public Play(string theDataPath)
	{
		itsDataPath = theDataPath;
		Environment.SetEnvironmentVariable("BF_DATA_PATH", theDataPath);
		Console.SetOut(itsOut);
		UnityEngine.Random.seed = 1;
		itsSession = new GameSession(itsOut);
	}

	public static string NewDataPath()
	{
		string aPath = Path.Combine(AppContext.BaseDirectory, "testdata", Guid.NewGuid().ToString("N"));
		Directory.CreateDirectory(aPath);
		return aPath;
	}

	// Runs the commands and returns what they printed.
	public string Do(params string[] theLines)
	{
		int aStart = itsOut.GetStringBuilder().Length;
		foreach (string aLine in theLines)
		{
			itsSession.Execute(aLine);
		}
		return itsOut.ToString().Substring(aStart);
	}

	public BFGameController.GameMode Mode
	{
		get { return BFGameController.GetGameMode(); }
	}
}
