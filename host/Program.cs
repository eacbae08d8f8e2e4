using System;

// The start program: `editor LEVELFILE` opens the level editor scene, `tools` the developer tools scene, anything else the main scene.
// Commands are read from standard input, one a line, until the session ends or input runs out.
public static class Program
{
	public static void Main(string[] theArgs)
	{
		Func<string, bool> aExecute;
		if (theArgs.Length >= 2 && theArgs[0] == "editor")
		{
			aExecute = new EditorSession(Console.Out, theArgs[1]).Execute;
		}
		else if (theArgs.Length >= 1 && theArgs[0] == "tools")
		{
			aExecute = new ToolsSession(Console.Out).Execute;
		}
		else
		{
			aExecute = new GameSession(Console.Out).Execute;
		}
		string aLine;
		while ((aLine = Console.ReadLine()) != null)
		{
			try
			{
				if (!aExecute(aLine))
					break;
			}
			catch (Exception anException) when (anException is ArgumentException || anException is FormatException || anException is IndexOutOfRangeException)
			{
				// A mistyped name or number in a command is reported and the session goes on.
				Console.WriteLine("bad command: " + aLine);
			}
		}
	}
}
