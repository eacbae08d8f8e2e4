/*
 * Keeps a sliding window of up to itsPreload tiles along a BFLevel path and reports tiles added,
 * removed or made current through events. Each tile stores its level coordinates plus a
 * player-space position and rotation built up from the turns taken so far. RefillLevel extends the
 * window until it is full, the level ends, or a branch has no decision yet; SetDecision on that
 * tile lets filling resume. MoveNext advances the current tile and signals the level's end after
 * the last tile, while RemoveLast drops the oldest tile unless it is current.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class BFSimulatorLevel : IBFSimulatorLevel
{
	#region Public

	private class Tile
	{
		public BFLevel.LevelCoords itsCoordsOrig;
		public BFLevel.LevelCoords itsCorrdsPlayer;
		public BFLevel.TileType itsType;
		public float itsRotation;
		public int itsVariation;
		public bool itsMirrored;
		public LinkDirection? itsDecision;
		public System.Object itsData;
	}

	public class TileEventArgs : EventArgs
	{
		public readonly BFLevel.LevelCoords itsPositionLevel;
		public readonly BFLevel.LevelCoords itsPositionPlayer;
		public readonly BFLevel.TileType itsType;
		public readonly int itsVariation;
		public readonly float itsRot;
		public readonly bool itsMirrored;

		public TileEventArgs(BFLevel.LevelCoords thePositionLevel, BFLevel.LevelCoords thePositionPlayer, BFLevel.TileType theType, float theRot, int theVariation, bool theMirrored)
		{
			itsPositionLevel = thePositionLevel;
			itsPositionPlayer = thePositionPlayer;
			itsType = theType;
			itsRot = theRot;
			itsVariation = theVariation;
			itsMirrored = theMirrored;
		}
	}

	public BFSimulatorLevel(int thePreload)
	{
		itsTiles = new List<Tile>();
		itsPreload = thePreload;

		// itsLevel is initialised by its field initializer before this body runs, so the call is
		// valid. The window stays empty until a Deserialize, SetTileCurrent or GenerateRandom call
		// fills it.
		itsPointCurrentLevel = itsLevel.GetFirstTilePosition();
		itsPointCurrentPlayer = BFLevel.LevelCoords.zero;
		itsCurrentRot = 0;
	}

	public event Action<System.Object, EventArgs> EventTileCurrentChanged
	{
		add
		{
			_EventTileCurrentChanged += value;
		}

		remove
		{
			_EventTileCurrentChanged -= value;
		}
	}

	public event Action<System.Object, EventArgs> EventTileAdded
	{
		add
		{
			_EventTileAdded += value;
		}

		remove
		{
			_EventTileAdded -= value;
		}
	}

	public event Action<System.Object, EventArgs> EventTileRemoved
	{
		add
		{
			_EventTileRemoved += value;
		}

		remove
		{
			_EventTileRemoved -= value;
		}
	}

	public event Action<System.Object, EventArgs> EventLevelFinished
	{
		add
		{
			_EventLevelFinished += value;
		}

		remove
		{
			_EventLevelFinished -= value;
		}
	}

	/// <summary>
	/// The handler goes to both this class's delegate, fired by GenerateRandom, and BFLevel's
	/// loaded event, so it runs for either kind of load.
	/// </summary>
	public event Action<System.Object, EventArgs> EventLoaded
	{
		add
		{
			_EventLevelLoaded += value;
			itsLevel.EventLoaded += value;
		}

		remove
		{
			_EventLevelLoaded -= value;
			itsLevel.EventLoaded -= value;
		}
	}

	public void Deserialize(string theLevel, BFLevel.LevelCoords theStartPoint)
	{
		itsLevel.Clear();
		itsLevel.Deserialize(theLevel);

		itsPointCurrentLevel = theStartPoint;
		RefillLevel();
	}

	public void Deserialize(string theLevel)
	{
		itsLevel.Clear();
		itsLevel.Deserialize(theLevel);

		itsPointCurrentLevel = itsLevel.GetFirstTilePosition();
		RefillLevel();
	}

	/// <summary>
	/// Clear fires a removed event for every tile and resets the player position and rotation. The
	/// rebuilt window then starts at the given coordinates, and its first tile becomes current.
	/// </summary>
	public void SetTileCurrent(BFLevel.LevelCoords theTileCurrentCoords)
	{
		Clear();
		itsPointCurrentLevel = theTileCurrentCoords;
		RefillLevel();
	}

	/// <summary>
	/// Drops the oldest tile at index 0 and refills the window. The current tile is kept, so the
	/// current tile always stays inside the window.
	/// </summary>
	public void RemoveLast()
	{
		if (itsTiles.Count > 0)
		{
			if (itsTileCurrent.HasValue)
			{
				if (itsTileCurrent.Value == itsTiles[0].itsCoordsOrig)
				{
					KGFDebug.Log("do not remove current tile");
					return;
				}
			}

			KGFDebug.Log("Removed tile:" + itsTiles[0].itsCoordsOrig);
			OnTileRemoved(new TileEventArgs(itsTiles[0].itsCoordsOrig, itsTiles[0].itsCorrdsPlayer, itsTiles[0].itsType, itsTiles[0].itsRotation, itsTiles[0].itsVariation, itsTiles[0].itsMirrored));
			itsTiles.RemoveAt(0);
		}

		RefillLevel();
	}

	/// <summary>
	/// Removed events fire before the list is emptied, so handlers still see every tile.
	/// itsPointCurrentLevel is not reset.
	/// </summary>
	public void Clear()
	{
		itsPointCurrentPlayer = BFLevel.LevelCoords.zero;
		itsCurrentRot = 0;
		for (int i = 0; i < itsTiles.Count; i++)
		{
			OnTileRemoved(new TileEventArgs(itsTiles[i].itsCoordsOrig, itsTiles[i].itsCorrdsPlayer, itsTiles[i].itsType,itsTiles[i].itsRotation, itsTiles[i].itsVariation, itsTiles[i].itsMirrored));
		}

		itsTiles.Clear();

		itsTileCurrent = null;
	}

	public System.Object GetData(BFLevel.LevelCoords theCoords)
	{
		Tile aTile = GetTile(theCoords);

		if (aTile != null)
		{
			return aTile.itsData;
		}

		return null;
	}

	public void SetData(BFLevel.LevelCoords theCoords, System.Object theData)
	{
		Tile aTile = GetTile(theCoords);

		if (aTile != null)
		{
			aTile.itsData = theData;
		}
	}

	/// <summary>
	/// AddTile reads the decision from the last tile when the path branches, so refilling can
	/// continue past a branch that stopped it.
	/// </summary>
	public void SetDecision(BFLevel.LevelCoords theCoords, LinkDirection theDir)
	{
		Tile aTile = GetTile(theCoords);

		if (aTile != null)
		{
			KGFDebug.Log("SetDecision:" + theDir);
			aTile.itsDecision = theDir;
			RefillLevel();
		}
	}

	/// <summary>
	/// Moves to the following tile in the window. Past the last tile, the current tile is cleared
	/// and the finished event fires. If the current tile is no longer in the window, it is cleared
	/// without any event.
	/// </summary>
	public void MoveNext()
	{
		if (itsTileCurrent == null)
		{
			return;
		}

		for (int i = 0; i < itsTiles.Count; i++)
		{
			if (itsTiles[i].itsCoordsOrig == itsTileCurrent.Value)
			{
				if (i + 1 < itsTiles.Count)
				{
					Tile aTile = itsTiles[i + 1];
					itsTileCurrent = aTile.itsCoordsOrig;
					OnTileCurrentChanged(new TileEventArgs(aTile.itsCoordsOrig, aTile.itsCorrdsPlayer, aTile.itsType, aTile.itsRotation, aTile.itsVariation, aTile.itsMirrored));
				}
				else
				{
					itsTileCurrent = null;
					OnLevelFinished();
				}

				return;
			}
		}

		itsTileCurrent = null;
	}

	public string GetTileEnemies(BFLevel.LevelCoords theCoords)
	{
		return itsLevel.GetTileEnemy(theCoords, 0);
	}

	public int GetMaxLevel()
	{
		return itsLevel.GetMaxLevel();
	}

	public BFLevel.LevelCoords GetFirstTilePosition()
	{
		return itsLevel.GetFirstTilePosition();
	}

	public BFLevel GetBaseLevel()
	{
		return itsLevel;
	}

	#endregion

	#region Private

	private BFLevel itsLevel = new BFLevel();
	private KGFDelegate _EventTileCurrentChanged = new KGFDelegate();
	private KGFDelegate _EventTileAdded = new KGFDelegate();
	private KGFDelegate _EventTileRemoved = new KGFDelegate();
	private KGFDelegate _EventLevelFinished = new KGFDelegate();
	private KGFDelegate _EventLevelLoaded = new KGFDelegate();

	private List<Tile> itsTiles;
	private int itsPreload;
	private BFLevel.LevelCoords itsPointCurrentLevel;
	private BFLevel.LevelCoords itsPointCurrentPlayer;
	private float itsCurrentRot;
	private BFLevel.LevelCoords? itsTileCurrent;

	/// <summary>
	/// Linear search of the window; returns null for coordinates outside it.
	/// </summary>
	private Tile GetTile(BFLevel.LevelCoords theCoords)
	{
		foreach (Tile aTile in itsTiles)
		{
			if (aTile.itsCoordsOrig == theCoords)
			{
				return aTile;
			}
		}

		return null;
	}

	private void RefillLevel()
	{
		while (itsTiles.Count < itsPreload)
		{
			if (!AddTile())
			{
				break;
			}
		}
	}

	/// <summary>
	/// Turn angle in degrees for each link direction; unknown values log an error and count as
	/// straight.
	/// </summary>
	private float LinkDirToAlpha(LinkDirection theDir)
	{
		switch (theDir)
		{
			case LinkDirection.Forward:
				return 0;

			case LinkDirection.Left:
				return -90;

			case LinkDirection.Right:
				return 90;

			default:
				Debug.LogError("Wrong link direction to next tile!");
				return 0;
		}
	}

	/// <summary>
	/// Appends one tile and returns whether it did. The first tile is placed at
	/// itsPointCurrentLevel without looking up any links. Later tiles follow the single next link,
	/// or at a branch the last tile's decision. A missing decision, or one that matches no link,
	/// returns false.
	/// </summary>
	private bool AddTile()
	{
		BFLevel.TileNext aTileNextFinal = null;

		if (itsTiles.Count > 0)
		{
			// itsPointCurrentLevel always holds the last added tile, so the lookup continues from
			// the end of the window.
			BFLevel.TileNext[] aTileNext = itsLevel.GetNextTiles(itsPointCurrentLevel);

			if (aTileNext.Length == 0)
			{
				KGFDebug.Log("could not extend level because level end");
				return false;
			}
			else if (aTileNext.Length == 1)
			{
				aTileNextFinal = aTileNext[0];
			}
			else if (itsTiles.Count > 0)
			{
				Tile aTile = itsTiles[itsTiles.Count - 1];
				if (aTile.itsDecision.HasValue)
				{
					foreach (BFLevel.TileNext aTileNextValue in aTileNext)
					{
						if (aTileNextValue.itsLinkDirection == aTile.itsDecision.Value)
						{
							aTileNextFinal = aTileNextValue;
							break;
						}
					}
				}
				else
				{
					KGFDebug.Log("no decision yet");
					return false;
				}
			}
			else
			{
				Debug.LogError("not enough tiles yet");
			}
		}
		else
		{
			AddTileInternal();
			return true;
		}

		if (aTileNextFinal != null)
		{
			itsPointCurrentLevel = aTileNextFinal.itsTileNext;
			itsCurrentRot += LinkDirToAlpha(aTileNextFinal.itsLinkDirection);
			// Player position moves one step along the rotated up vector: (0,1,0) at 0 degrees,
			// and (1,0,0) after one right turn to 90 degrees.
			itsPointCurrentPlayer += new BFLevel.LevelCoords(Quaternion.AngleAxis(-itsCurrentRot, Vector3.forward) * Vector3.up);

			AddTileInternal();

			return true;
		}

		return false;
	}

	/// <summary>
	/// Copies the level's data for the current point into a new tile and fires TileAdded. When no
	/// tile is current, the new one becomes current.
	/// </summary>
	private void AddTileInternal()
	{
		Tile aTile = new Tile();
		aTile.itsCoordsOrig = itsPointCurrentLevel;
		aTile.itsCorrdsPlayer = itsPointCurrentPlayer;
		aTile.itsRotation = itsCurrentRot;
		aTile.itsVariation = itsLevel.GetTileVariation(aTile.itsCoordsOrig);
		aTile.itsType = itsLevel.GetTileType(aTile.itsCoordsOrig);
		aTile.itsMirrored = itsLevel.GetTileMirrored(aTile.itsCoordsOrig);

		itsTiles.Add(aTile);
		OnTileAdded(new TileEventArgs(aTile.itsCoordsOrig, aTile.itsCorrdsPlayer, aTile.itsType, aTile.itsRotation, aTile.itsVariation, aTile.itsMirrored));

		if (!itsTileCurrent.HasValue)
		{
			itsTileCurrent = aTile.itsCoordsOrig;
			OnTileCurrentChanged(new TileEventArgs(aTile.itsCoordsOrig, aTile.itsCorrdsPlayer, aTile.itsType, aTile.itsRotation, aTile.itsVariation, aTile.itsMirrored));
		}
	}

	private void OnTileCurrentChanged(TileEventArgs theArgs)
	{
		_EventTileCurrentChanged.Trigger(this, theArgs);
	}

	private void OnTileAdded(TileEventArgs theArgs)
	{
		_EventTileAdded.Trigger(this, theArgs);
	}

	private void OnTileRemoved(TileEventArgs theArgs)
	{
		_EventTileRemoved.Trigger(this, theArgs);
	}

	private void OnLevelFinished()
	{
		_EventLevelFinished.Trigger(this);
	}

	private void OnLevelLoaded()
	{
		_EventLevelLoaded.Trigger(this);
	}

	public void GenerateRandom(int theCount, int[] theCountStraightVariations, int theVariationCombatNear, int theVariationCombatFar, string[] theEnemiesNear, string[] theEnemiesFar, BFLevel.ArcadeModeType theType)
	{
		itsLevel.GenerateRandom(theCount, theCountStraightVariations, theVariationCombatNear, theVariationCombatFar, theEnemiesNear, theEnemiesFar, theType);

		itsPointCurrentLevel = itsLevel.GetFirstTilePosition();
		// The loaded event fires before any tile is added, so listeners such as the item planner
		// run before TileAdded events.
		OnLevelLoaded();

		RefillLevel();
	}

	#endregion
}
