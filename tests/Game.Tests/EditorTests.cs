/*
 * Feeds command lines to an EditorSession with its output captured and checks what the editor
 * prints: tiles built from knob clicks, saves that reload unchanged, random-tile data surviving
 * serialization, enemy cycling, manual links and camera pan and zoom.
 */
using System;
using System.IO;
using Xunit;

public class EditorTests
{
	private static string Run(string theLevelFile, params string[] theLines)
	{
		StringWriter aOut = new StringWriter();
		// Console output goes into the same writer the session gets, so the returned text holds
		// whatever either path prints.
		Console.SetOut(aOut);
		EditorSession aSession = new EditorSession(aOut, theLevelFile);
		foreach (string aLine in theLines)
		{
			aSession.Execute(aLine);
		}
		return aOut.ToString();
	}

	[Fact]
	public void KnobClicksBuildATrackThatSavesAndReloads()
	{
		string aFile = Path.Combine(Play.NewDataPath(), "level.txt");
		string aOut = Run(aFile, "knob 0 1 North", "knob 0 2 West", "knob 0 1 North", "screen", "save");
		Assert.Contains("tile 0,1 Start rot 0 var 0 enemy - shown TileStart0(Clone) knobs East,South,West", aOut);
		Assert.Contains("tile 0,2 Left rot 0", aOut);
		Assert.Contains("tile -1,2 End rot -90", aOut);
		// The north knob of the start tile is gone once the tile has a neighbour there.
		Assert.Contains("no knob shown at 0,1 North", aOut);
		string aSaved = File.ReadAllText(aFile);

		string aReloaded = Run(aFile, "screen", "save");
		Assert.Contains("tiles: 3", aReloaded);
		// Loading and saving with no edits must give back the same file text.
		Assert.Equal(aSaved, File.ReadAllText(aFile));
	}

	[Fact]
	public void RandomTilesKeepTheirFlagThroughSaveAndLoadAndAPositionWithoutTileHasVariationZero()
	{
		BFLevel aLevel = new BFLevel();
		aLevel.Deserialize(File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "data", "world0.txt")));
		BFLevel.LevelCoords aPos = new BFLevel.LevelCoords(0, 2);
		aLevel.SetTileRandom(aPos, true);
		aLevel.SetRandomTilesBefore(aPos, 2);
		BFLevel aLoaded = new BFLevel();
		aLoaded.Deserialize(aLevel.Serialize());
		// A tile marked random reads back with variation -1, and its count of random tiles before
		// it stays 2.
		Assert.Equal(-1, aLoaded.GetTileVariation(aPos));
		Assert.Equal(2, aLoaded.GetRandomTilesBefore(aPos));
		Assert.Equal(0, aLoaded.GetTileVariation(new BFLevel.LevelCoords(50, 50)));
	}

	[Fact]
	public void ClickOnACombatTileCyclesItsEnemy()
	{
		string aFile = Path.Combine(Play.NewDataPath(), "level.txt");
		File.Copy(Path.Combine(AppContext.BaseDirectory, "data", "world0.txt"), aFile);
		string aOut = Run(aFile, "tile -3 6", "screen", "tile -3 6", "screen", "tile 0 2", "screen");
		// Each screen dump prints the count of 12 tiles, so splitting on it leaves the first,
		// second and third dumps at indexes 1 to 3.
		string[] aScreens = aOut.Split("tiles: 12");
		Assert.Contains("tile -3,6 Straight rot -90 var 6 enemy enemy_far", aScreens[1]);
		Assert.Contains("tile -3,6 Straight rot -90 var 6 enemy -", aScreens[2]);
		// A tile without an enemy slot takes no enemy.
		Assert.Contains("tile 0,2 Straight rot 0 var 0 enemy -", aScreens[3]);
	}

	[Fact]
	public void ManualLinksShowAsConnections()
	{
		string aFile = Path.Combine(Play.NewDataPath(), "level.txt");
		// Three tiles are written straight to the file; the 5 in the ninth field of the 0,2 line
		// shows up as a Forward link to 0,5, the only connection.
		File.WriteAllText(aFile, "0,1,0,0,0,0,0,0,0,0,False\n0,2,0,0,0,0,0,0,5,0,False\n0,5,0,0,0,0,0,0,0,0,False\n[ENEMIES]\n");
		string aOut = Run(aFile, "screen");
		Assert.Contains("link 0,2 Forward -> 0,5", aOut);
		Assert.Contains("connections: 1", aOut);
	}

	[Fact]
	public void EditorCameraPansAndZooms()
	{
		// A button-2 drag of 64 pixels on each axis pans the camera, and the scroll of 0.5 and
		// then 0 is followed by a wait of 1 before the screen is read.
		string aOut = Run(Path.Combine(Play.NewDataPath(), "level.txt"), "mouse 640 360", "button 2 down", "mouse 704 424", "button 2 up",
			"axis Mouse ScrollWheel 0.5", "axis Mouse ScrollWheel 0", "wait 1", "screen");
		Assert.Contains("camera: -1.28,-0.28 size 5", aOut);
	}
}
