/*
 * Builds world 0's tiles, a placeholder tile for unreached squares, an overhead camera and the
 * editor with its displays, activates them together and loads the level file. Execute then turns
 * each text line into a simulated click on a knob, tile or start point, raw input, a wait, a save,
 * a text dump or quit. It steps Frame after each recognised command. Knobs and the mouse display
 * receive the same messages Unity sends on clicks, so the editor reacts as it would to a user.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using UnityEngine;

// The level editor scene built in code: a world's tile prefabs plus the unknown tile, the editor displays, the editor
// camera and BFEditor joining them. Typed commands: knob, tile, start, mouse, button, axis, wait, save, screen, quit.
public class EditorSession
{
	private TextWriter itsOut;
	private string itsLevelFile;
	private BFEditor itsEditor;
	private BFEditorDisplayMouse itsMouse;

	/// <summary>
	/// Objects are created inactive through MainScene.Top and activated only after every reference
	/// is set. Frame.Clear first discards any objects left from a scene built earlier in the
	/// process.
	/// </summary>
	public EditorSession(TextWriter theOut, string theLevelFile)
	{
		itsOut = theOut;
		itsLevelFile = theLevelFile;
		Frame.Clear();
		List<GameObject> aTop = new List<GameObject>();

		BFWorld aWorld = WorldScene.BuildWorld(0);
		BFTile aTileUnknown = BuildTileUnknown(aWorld.transform.parent.gameObject);

		GameObject aCameraGO = MainScene.Top(aTop, "EditorCamera");
		// The camera sits 20 units up, turned 90 degrees about x to look straight down.
		// WorldToScreen takes its orthographic size of 10 as half the view height.
		aCameraGO.transform.position = new Vector3(0.5f, 20f, 1.5f);
		aCameraGO.transform.rotation = Quaternion.Euler(90f, 0f, 0f);
		aCameraGO.AddComponent<Camera>().orthographicSize = 10f;
		aCameraGO.AddComponent<BFEditorCamera>();

		BFEditorDisplayTiles aTiles = MainScene.Top(aTop, "DisplayTiles").AddComponent<BFEditorDisplayTiles>();
		aTiles.itsTileUnknown = aTileUnknown;
		BFEditorDisplayEnemies anEnemies = MainScene.Top(aTop, "DisplayEnemies").AddComponent<BFEditorDisplayEnemies>();
		List<BFEditorEnemyIcon> anIcons = new List<BFEditorEnemyIcon>();
		foreach (string anID in WorldScene.GetEnemyIDs())
		{
			GameObject anIconGO = new GameObject("EnemyIcon_" + anID);
			anIconGO.SetActive(false);
			BFEditorEnemyIcon anIcon = anIconGO.AddComponent<BFEditorEnemyIcon>();
			anIcon.itsID = anID;
			anIcons.Add(anIcon);
		}
		anEnemies.itsEnemyIcons = anIcons.ToArray();

		itsMouse = MainScene.Top(aTop, "Mouse").AddComponent<BFEditorDisplayMouse>();
		itsEditor = MainScene.Top(aTop, "Editor").AddComponent<BFEditor>();
		itsEditor.itsWorld = aWorld;
		itsEditor.itsDisplayTiles = aTiles;
		itsEditor.itsDisplayKnobs = MainScene.Top(aTop, "DisplayKnobs").AddComponent<BFEditorDisplayKnobs>();
		itsEditor.itsDisplayConnections = MainScene.Top(aTop, "DisplayConnections").AddComponent<BFEditorDisplayConnections>();
		itsEditor.itsDisplayEnemies = anEnemies;
		itsEditor.itsDisplayStartIndicator = MainScene.Top(aTop, "DisplayStartIndicator").AddComponent<BFEditorDisplayStartIndicator>();
		itsEditor.itsDisplayMouse = itsMouse;

		foreach (GameObject aGO in aTop)
			aGO.SetActive(true);
		// One step before Load lets the new components start. A missing level file loads an empty
		// string, and the second step runs one frame with the level in place.
		Frame.Step();
		itsEditor.Load(File.Exists(itsLevelFile) ? File.ReadAllText(itsLevelFile) : string.Empty);
		Frame.Step();
	}

	// The tile the editor shows where the level's walk does not reach: type Unknown, one path across it, kept with
	// the world's tile prefabs.
	static BFTile BuildTileUnknown(GameObject theStore)
	{
		GameObject aGO = new GameObject("TileUnknown");
		aGO.transform.parent = theStore.transform;
		BFTile aTile = aGO.AddComponent<BFTile>();
		aTile.itsType = BFLevel.TileType.Unknown;
		aTile.itsPaths = new BFTile.Path[] { WorldScene.Path(aTile, LinkDirection.Forward, new Vector3(0f, 0f, -30f), new Vector3(0f, 0f, 30f)) };
		return aTile;
	}

	public bool Execute(string theLine)
	{
		// Blank lines and lines starting with # are skipped and keep the session going; only quit
		// returns false.
		string[] aParts = theLine.Trim().Split(new char[] { ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries);
		if (aParts.Length == 0 || aParts[0].StartsWith("#"))
			return true;
		switch (aParts[0])
		{
			case "knob":
				// knob X Y DIR, with DIR matched case-insensitively. OnMouseUpAsButton is Unity's
				// click message, and only knobs currently shown can be found.
				BFEditorKnob aKnob = FindKnob(Coords(aParts), (BFEditorDisplayKnobs.Direction)Enum.Parse(typeof(BFEditorDisplayKnobs.Direction), aParts[3], true));
				if (aKnob == null)
					itsOut.WriteLine("no knob shown at " + aParts[1] + "," + aParts[2] + " " + aParts[3]);
				else
					aKnob.gameObject.SendMessage("OnMouseUpAsButton");
				break;
			case "tile":
				BFLevel.LevelCoords aPos = Coords(aParts);
				// tile X Y moves the mouse to a point half a unit into the tile on x and z, then
				// sends OnMouseDown to the mouse display.
				Frame.Mouse(WorldToScreen(BFLevel.LevelToWorld(aPos) + new Vector3(0.5f, 0f, 0.5f)));
				itsMouse.gameObject.SendMessage("OnMouseDown");
				break;
			case "start":
				itsEditor.itsDisplayStartIndicator.ChangeStartPoint(Coords(aParts));
				break;
			case "mouse":
				Frame.Mouse(new Vector3(float.Parse(aParts[1], CultureInfo.InvariantCulture), float.Parse(aParts[2], CultureInfo.InvariantCulture), 0f));
				break;
			case "button":
				Frame.MouseButton(int.Parse(aParts[1]), aParts[2] == "down");
				break;
			case "axis":
				// Every word between the command and the last one is rejoined as the axis name, so
				// axis Foo Bar 0.5 sets axis Foo Bar to 0.5.
				Frame.Axis(string.Join(" ", aParts, 1, aParts.Length - 2), float.Parse(aParts[aParts.Length - 1], CultureInfo.InvariantCulture));
				break;
			case "wait":
				// This waits S seconds at 60 frames each. The loop steps one frame fewer, and the
				// step after the switch adds the last one, so wait 0.5 gives 30 frames in all. A
				// wait that rounds to 0 still steps once.
				for (int i = (int)Math.Round(double.Parse(aParts[1], CultureInfo.InvariantCulture) * 60); i > 1; i--)
					Frame.Step();
				break;
			case "save":
				File.WriteAllText(itsLevelFile, itsEditor.Save());
				itsOut.WriteLine("saved " + itsLevelFile);
				break;
			case "screen":
				PrintScreen();
				break;
			case "quit":
				return false;
			default:
				itsOut.WriteLine("unknown command: " + theLine);
				return true;
		}
		// Every recognised command except quit reaches this step, screen included; unknown
		// commands return before it.
		Frame.Step();
		return true;
	}

	static BFLevel.LevelCoords Coords(string[] theParts)
	{
		return new BFLevel.LevelCoords(int.Parse(theParts[1]), int.Parse(theParts[2]));
	}

	/// <summary>
	/// Returns the first shown knob that matches both position and direction, or null if none does.
	/// </summary>
	BFEditorKnob FindKnob(BFLevel.LevelCoords thePos, BFEditorDisplayKnobs.Direction theDir)
	{
		foreach (BFEditorKnob aKnob in Knobs())
		{
			if (aKnob.itsLevelCoords == thePos && aKnob.itsDirection == theDir)
				return aKnob;
		}
		return null;
	}

	// knobs shown (active in the hierarchy)
	static List<BFEditorKnob> Knobs()
	{
		List<BFEditorKnob> aList = new List<BFEditorKnob>();
		foreach (GameObject aGO in Frame.GetAllObjects())
		{
			BFEditorKnob aKnob = aGO.GetComponent<BFEditorKnob>();
			if (aKnob != null && aGO.activeInHierarchy)
				aList.Add(aKnob);
		}
		return aList;
	}

	// the mouse position that the editor camera's ScreenToWorldPoint maps onto thePoint's column
	static Vector3 WorldToScreen(Vector3 thePoint)
	{
		Camera aCamera = Camera.main;
		// Moves the point into the camera's own axes. With the camera at (0.5, 20, 1.5) looking
		// down, world (0.5, 0, 6.5) becomes local (0, 5, 20); the depth is then ignored.
		Vector3 aLocal = Quaternion.Inverse(aCamera.transform.rotation) * (thePoint - aCamera.transform.position);
		float aHalfHeight = aCamera.orthographicSize;
		float aHalfWidth = aHalfHeight * Screen.width / Screen.height;
		// Maps local x in [-halfWidth, halfWidth] and y in [-10, 10] onto the screen's pixels.
		// Local y 5 gives (5/10 + 1) / 2 = 0.75 of the height, and local x 0 the middle.
		return new Vector3((aLocal.x / aHalfWidth + 1f) / 2f * Screen.width, (aLocal.y / aHalfHeight + 1f) / 2f * Screen.height, 0f);
	}

	void PrintScreen()
	{
		BFLevel aLevel = itsEditor.GetLevel();
		List<BFEditorKnob> aKnobs = Knobs();
		BFLevel.LevelCoords[] aTiles = aLevel.GetAllTiles();
		itsOut.WriteLine("tiles: " + aTiles.Length);
		foreach (BFLevel.LevelCoords aPos in aTiles)
		{
			// The tile info is cast to BFTile so the name of the object showing it can be printed.
			// Only enemy slot 0 is reported, with - for none.
			BFTile aShown = (BFTile)aLevel.GetTileInfo(aPos);
			string anEnemy = aLevel.GetTileEnemy(aPos, 0);
			List<string> aSides = new List<string>();
			foreach (BFEditorKnob aKnob in aKnobs)
			{
				if (aKnob.itsLevelCoords == aPos)
					aSides.Add(aKnob.itsDirection.ToString());
			}
			itsOut.WriteLine(string.Format(CultureInfo.InvariantCulture, "tile {0},{1} {2} rot {3} var {4}{5} enemy {6} shown {7} knobs {8}",
				aPos.x, aPos.y, aLevel.GetTileType(aPos), aLevel.GetTileRotation(aPos), aLevel.GetTileVariation(aPos),
				aLevel.GetTileMirrored(aPos) ? " mirrored" : "", anEnemy == string.Empty ? "-" : anEnemy,
				aShown == null ? "-" : aShown.gameObject.name, aSides.Count == 0 ? "-" : string.Join(",", aSides.ToArray())));
		}
		// manual links come first in GetNextTiles, in direction order
		foreach (BFLevel.LevelCoords aPos in aTiles)
		{
			BFLevel.TileNext[] aNext = aLevel.GetNextTiles(aPos);
			// Counts the directions that have a manual link and prints that many leading entries.
			// Two manual links print aNext[0] and aNext[1], and automatic links after them are
			// left out.
			int aManual = 0;
			foreach (LinkDirection aDir in new LinkDirection[] { LinkDirection.Left, LinkDirection.Right, LinkDirection.Forward })
			{
				if (aLevel.GetHasLink(aPos, aDir))
					aManual++;
			}
			for (int i = 0; i < aManual; i++)
				itsOut.WriteLine("link " + aPos.x + "," + aPos.y + " " + aNext[i].itsLinkDirection + " -> " + aNext[i].itsTileNext.x + "," + aNext[i].itsTileNext.y);
		}
		int aLines = 0;
		foreach (Transform aChild in itsEditor.itsDisplayConnections.transform)
		{
			if (aChild.GetComponent<LineRenderer>() != null)
				aLines++;
		}
		itsOut.WriteLine("connections: " + aLines);
		List<string> anIcons = new List<string>();
		foreach (Transform aChild in itsEditor.itsDisplayEnemies.transform)
		{
			BFEditorEnemyIcon anIcon = aChild.GetComponent<BFEditorEnemyIcon>();
			if (anIcon != null)
				anIcons.Add(anIcon.itsID + " at " + Mathf.FloorToInt(aChild.position.x) + "," + Mathf.FloorToInt(aChild.position.z));
		}
		itsOut.WriteLine("enemy icons: " + (anIcons.Count == 0 ? "-" : string.Join(", ", anIcons.ToArray())));
		BFLevel.LevelCoords aStart = itsEditor.itsDisplayStartIndicator.GetStartPoint();
		itsOut.WriteLine("start: " + aStart.x + "," + aStart.y);
		Camera aCamera = Camera.main;
		itsOut.WriteLine(string.Format(CultureInfo.InvariantCulture, "camera: {0:0.##},{1:0.##} size {2:0.##}", aCamera.transform.position.x, aCamera.transform.position.z, aCamera.orthographicSize));
	}
}
