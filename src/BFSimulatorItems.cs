/*
 * Spawns item objects onto level tiles and records them per tile coordinates so they can be
 * destroyed later. When the level's loaded event fires and itsFillAll is off, RefreshRandomLevel
 * builds a plan of item IDs per tile; AddItems later spawns from that plan, or, with itsFillAll
 * on, fills every space and path at random. Each spawned item gets a BFMoveTo aimed at the
 * character's long-range destination, and it is enabled only while the inventory reports the
 * matching magnet. That state is checked again whenever the inventory's item count changes.
 * SetWorld has to be called before the level loads, because the plan reads the world's tiles and
 * item lists.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class BFSimulatorItems : KGFObject
{
	#region Public

	/// <summary>
	/// Prefabs for single item spaces; AddItems picks from them in fill-all mode, and GetItemByID
	/// searches them first.
	/// </summary>
	public BFItem[] itsItems;
	/// <summary>
	/// Prefabs for item paths; one prefab is repeated on every space of a path.
	/// </summary>
	public BFItem[] itsItemsForPath;
	public BFItem[] itsItemsBest;
	public bool itsFillAll;

	public void SetLevel(BFSimulatorLevel theLevel)
	{
		itsLevel = theLevel;
		theLevel.EventLoaded += OnLevelLoaded;
	}

	/// <summary>
	/// Places one unlocked best item on a random best-item space of the tile. Returns false when
	/// there are no best prefabs, the tile has no best spaces, or none of the best items is
	/// unlocked.
	/// </summary>
	public bool AddBestItems(BFLevel.LevelCoords theCoords, BFTile theTile)
	{
		if (itsItemsBest.Length == 0)
		{
			return false;
		}

		if (theTile.itsItemSpacesBestItems.Length > 0)
		{
			// The shuffle makes index 0 a random space, so the item lands on a different space
			// each time.
			KGFUtility.Shuffle(theTile.itsItemSpacesBestItems);

			int r = 0;

			// Without an unlocked best item the tile gets none; a single one may repeat.
			int aCountUnlocked = 0;
			foreach (BFItem aBest in itsItemsBest)
			{
				if (GetIsBestItemUnlocked(aBest))
				{
					aCountUnlocked++;
				}
			}
			if (aCountUnlocked == 0)
			{
				return false;
			}

			// Loops until it picks a best item that is unlocked and differs from the previous
			// pick, unless it is the only unlocked one.
			for (;;)
			{
				// For example, with three unlocked items and a previous pick of 1, drawing 1 again
				// loops. With only one unlocked item that item is accepted even when it repeats.
				// itsLastBestItem starts at -1, so the first draw is never rejected as a repeat.
				r = UnityEngine.Random.Range(0, itsItemsBest.Length);

				if (!GetIsBestItemUnlocked(itsItemsBest[r]))
				{
					continue;
				}

				if (r != itsLastBestItem || aCountUnlocked == 1)
				{
					break;
				}
			}

			itsLastBestItem = r;

			BFItem aItem = AddItem(theTile.itsItemSpacesBestItems[0].position, itsItemsBest[r]);

			if (!itsItemsUsed.ContainsKey(theCoords))
			{
				itsItemsUsed[theCoords] = new List<BFItem>();
			}

			// Recording the item under theCoords lets RemoveItems destroy it together with the
			// tile's other items.
			itsItemsUsed[theCoords].Add(aItem);

			return true;
		}
		else
		{
			return false;
		}
	}

	/// <summary>
	/// Spaces and paths are shuffled first, so the i-th chosen or planned ID lands on a random
	/// slot. An empty itsItems returns before any path items are placed too.
	/// </summary>
	public void AddItems(BFLevel.LevelCoords theCoords, BFTile theTile)
	{
		if (itsItems.Length == 0)
		{
			return;
		}

		KGFUtility.Shuffle(theTile.itsItemSpaces);
		KGFUtility.Shuffle(theTile.itsItemPaths);

		if (itsFillAll)
		{
			for (int i = 0; i < theTile.itsItemSpaces.Length; i++)
			{
				BFItem aItem = AddItem(theTile.itsItemSpaces[i].position, itsItems[UnityEngine.Random.Range(0, itsItems.Length)]);

				if (!itsItemsUsed.ContainsKey(theCoords))
				{
					itsItemsUsed[theCoords] = new List<BFItem>();
				}

				itsItemsUsed[theCoords].Add(aItem);
			}

			if (itsItemsForPath.Length > 0)
			{
				for (int i = 0; i < theTile.itsItemPaths.Length; i++)
				{
					// One prefab is drawn per path, so all spaces of a path show the same item.
					BFItem aItemPath = itsItemsForPath[UnityEngine.Random.Range(0, itsItemsForPath.Length)];

					for (int j = 0; j < theTile.itsItemPaths[i].itsSpaces.Length; j++)
					{
						BFItem aItem = AddItem(theTile.itsItemPaths[i].itsSpaces[j].position, aItemPath);

						if (!itsItemsUsed.ContainsKey(theCoords))
						{
							itsItemsUsed[theCoords] = new List<BFItem>();
						}

						itsItemsUsed[theCoords].Add(aItem);
					}
				}
			}
		}
		else
		{
			if (itsPlacedItems.ContainsKey(theCoords))
			{
				// For example, a plan with 3 IDs for a tile with only 2 spaces logs the error and
				// returns, which also skips that tile's path items.
				if (itsPlacedItems[theCoords].Count > theTile.itsItemSpaces.Length)
				{
					Debug.LogError("Tile does not have enough spaces for placed items:" + theTile.name + "/" + itsPlacedItems[theCoords].Count + "/" + theTile.itsItemSpaces.Length);
					return;
				}

				for (int i = 0; i < itsPlacedItems[theCoords].Count; i++)
				{
					// An ID that matches no prefab gives null here, and AddItem then returns null;
					// RemoveItems skips null entries.
					BFItem aItem = AddItem(theTile.itsItemSpaces[i].position, GetItemByID(itsPlacedItems[theCoords][i]));

					if (!itsItemsUsed.ContainsKey(theCoords))
					{
						itsItemsUsed[theCoords] = new List<BFItem>();
					}

					itsItemsUsed[theCoords].Add(aItem);
				}
			}

			if (itsPlacedItemPaths.ContainsKey(theCoords))
			{
				if (itsPlacedItemPaths[theCoords].Count > theTile.itsItemPaths.Length)
				{
					Debug.LogError("Tile does not have enough paths for placed items:" + theTile.name + "/" + itsPlacedItemPaths[theCoords].Count + "/" + theTile.itsItemPaths.Length);
					return;
				}

				for (int i = 0; i < itsPlacedItemPaths[theCoords].Count; i++)
				{
					BFItem aItemPath = GetItemByID(itsPlacedItemPaths[theCoords][i]);
					BFTile.ItemPath aPath = theTile.itsItemPaths[i];

					for (int j = 0; j < aPath.itsSpaces.Length; j++)
					{
						Transform aSpace = aPath.itsSpaces[j];

						// A missing space transform is logged and skipped, so the rest of the path
						// still gets filled.
						if (aSpace == null)
						{
							Debug.LogError(theTile.name + " itsItemPath[" + i + "].itsSpaces[" + j + "] is null");
							continue;
						}

						BFItem aItem = AddItem(aSpace.position, aItemPath);

						if (!itsItemsUsed.ContainsKey(theCoords))
						{
							itsItemsUsed[theCoords] = new List<BFItem>();
						}

						itsItemsUsed[theCoords].Add(aItem);
					}
				}
			}
		}
	}

	/// <summary>
	/// Matches the GameObject name, searching space prefabs before path prefabs. The first match
	/// wins, and null is returned when nothing matches.
	/// </summary>
	private BFItem GetItemByID(string theID)
	{
		for (int i = 0; i < itsItems.Length; i++)
		{
			if (itsItems[i].name == theID)
			{
				return itsItems[i];
			}
		}

		for (int i = 0; i < itsItemsForPath.Length; i++)
		{
			if (itsItemsForPath[i].name == theID)
			{
				return itsItemsForPath[i];
			}
		}

		return null;
	}

	/// <summary>
	/// Spawns a copy at the position with no rotation and parents it under this object. The copy
	/// gets a BFMoveTo whose enabled state comes from the cached magnet flags. A null prefab spawns
	/// nothing and returns null.
	/// </summary>
	private BFItem AddItem(Vector3 thePosition, BFItem theItemOriginal)
	{
		if (theItemOriginal != null)
		{
			BFItem aItem = ((GameObject)Instantiate(theItemOriginal.gameObject, thePosition, Quaternion.identity)).GetComponent<BFItem>();
			aItem.transform.parent = transform;

			BFMoveTo aMoveTo = aItem.gameObject.AddComponent<BFMoveTo>();
			aMoveTo.itsTransformDestination = KGFAccessor.GetObject<BFCharacter>().GetLongRangeDestination();

			UpdateMoveToItem(aItem);

			return aItem;
		}

		return null;
	}

	/// <summary>
	/// Destroys every item spawned for the coordinates and drops the entry. Unknown coordinates are
	/// ignored.
	/// </summary>
	public void RemoveItems(BFLevel.LevelCoords theCoords)
	{
		if (itsItemsUsed.ContainsKey(theCoords))
		{
			foreach (BFItem aItem in itsItemsUsed[theCoords])
			{
				if (aItem != null && aItem.gameObject != null)
				{
					Destroy(aItem.gameObject);
				}
			}

			itsItemsUsed.Remove(theCoords);
		}
	}

	public void SetWorld(BFWorld theWorld)
	{
		itsWorld = theWorld;
	}

	#endregion

	#region Private

	private void Start()
	{
		// The count-changed hook is only set up when an inventory is assigned, so without one the
		// magnet states are never refreshed.
		if (itsInventory != null)
		{
			itsInventory.EventItemCountChanged += OnItemCountChanged;
		}

		// These lookups feed GetIsBestItemUnlocked, so AddBestItems depends on Start having run.
		itsSimulatorEnemies = KGFAccessor.GetObject<BFSimulatorEnemies>();
		itsGUI = KGFAccessor.GetObject<BFGUI>();
	}

	/// <summary>
	/// A best item may need the fight tutorials or the main tutorials finished first.
	/// </summary>
	private bool GetIsBestItemUnlocked(BFItem theItem)
	{
		if (theItem.itsNeedsFightTutorialsFinished && !itsSimulatorEnemies.GetIsTutorialsFinished())
		{
			return false;
		}
		// Gives false only when the item needs the main tutorials and the tutorial has not reached
		// its end.
		return !(theItem.itsNeedsMainTutorialsFinished && !itsGUI.itsTutorial.GetIsEndOfTutorialsReached());
	}

	/// <summary>
	/// Builds the plan in three passes. Tile-distributed items walk the candidate tiles from the
	/// end of the list; other space items go to random tiles; path items go to random tiles with
	/// path slots. A tile leaves its candidate list once its slots are full. itsPlacedItems and
	/// itsPlacedItemPaths are cleared first, so each load replaces the previous plan.
	/// </summary>
	private void RefreshRandomLevel()
	{
		Dictionary<string, int> aSpaces = new Dictionary<string, int>();
		Dictionary<string, int> aPaths = new Dictionary<string, int>();
		BFLevel aLevel = itsLevel.GetBaseLevel();

		List<BFLevel.LevelCoords> aSpacesForPlacedItems = new List<BFLevel.LevelCoords>();
		List<BFLevel.LevelCoords> aPathsForPlacedItems = new List<BFLevel.LevelCoords>();
		itsPlacedItems.Clear();
		itsPlacedItemPaths.Clear();

		foreach (BFTile aTile in itsWorld.itsTiles)
		{	
			// The type/variation key links a level tile to its prefab's slot counts. A later
			// prefab with the same key overwrites the earlier one.
			string aKey = string.Empty + aTile.itsType + "/" + aTile.itsVariation;
			aSpaces[aKey] = aTile.itsItemSpaces.Length;
			aPaths[aKey] = aTile.itsItemPaths.Length;
		}

		int aSpaceCount = 0;
		int aPathCount = 0;

		foreach (BFLevel.LevelCoords aCoords in aLevel.GetAllTiles())
		{
			BFLevel.TileType aType = aLevel.GetTileType(aCoords);
			int aVariation = aLevel.GetTileVariation(aCoords);
						
			string aKey = string.Empty + aType + "/" + aVariation;

			if (aSpaces.ContainsKey(aKey) && aSpaces[aKey] > 0)
			{
				// aSpaceCount totals the slots of the whole level; for example, 10 tiles with 3
				// spaces each give 30. Only tiles with at least one slot become candidates.
				aSpaceCount += aSpaces[aKey];
				aSpacesForPlacedItems.Add(aCoords);
			}

			if (aPaths.ContainsKey(aKey) && aPaths[aKey] > 0)
			{
				aPathCount += aPaths[aKey];
				aPathsForPlacedItems.Add(aCoords);
			}
		}

		KGFDebug.Log("Found spaces:" + aSpaceCount + "/" + aPathCount);

		foreach (BFWorld.RandomItem aItem in itsWorld.itsItems)
		{
			// In Run arcade mode, items not flagged itsDisplayInRunMode are left out of the plan.
			if (!GetItemByID(aItem.itsID).itsDisplayInRunMode && BFGameController.GetArcadeMode() && BFGameController.itsArcadeModeType == BFLevel.ArcadeModeType.Run)
			{
				continue;
			}

			float aCountLeft = 0;
			if (aItem.itsDistributeType == BFWorld.RandomItem.DistributeType.Tile)
			{
				for (int i = aSpacesForPlacedItems.Count - 1; i >= 0; i--)
				{
					// Fractional counts build up across tiles. For example, itsCount 0.5 skips the
					// first tile (0.5) and places one item on the next (1.0). itsCount 2.5 on
					// 3-space tiles places 2 and carries 0.5, then places 3 on the next tile.
					aCountLeft += aItem.itsCount;

					if (aCountLeft < 1)
					{
						continue;
					}
						
					BFLevel.LevelCoords aCoords = aSpacesForPlacedItems[i];
					BFLevel.TileType aType = aLevel.GetTileType(aCoords);
					int aVariation = aLevel.GetTileVariation(aCoords);

					string aKey = string.Empty + aType + "/" + aVariation;

					int aMax = aSpaces[aKey];

					if (!itsPlacedItems.ContainsKey(aCoords))
					{
						itsPlacedItems[aCoords] = new List<string>();
					}

					while (aCountLeft - 1 >= 0 && itsPlacedItems[aCoords].Count < aMax)
					{
						aCountLeft--;
						itsPlacedItems[aCoords].Add(aItem.itsID);
					}

					// Full tiles are removed from the candidates. Walking backwards keeps
					// RemoveAt(i) from skipping the next entry.
					if (itsPlacedItems[aCoords].Count >= aMax)
					{
						aSpacesForPlacedItems.RemoveAt(i);
					}
				}
			}
		}

		foreach (BFWorld.RandomItem aItem in itsWorld.itsItems)
		{
			if (!GetItemByID(aItem.itsID).itsDisplayInRunMode && BFGameController.GetArcadeMode() && BFGameController.itsArcadeModeType == BFLevel.ArcadeModeType.Run)
			{
				continue;
			}

			int aCount = 0;
			if (aItem.itsCount < 1)
			{
				// A count below 1 is a share of all the level's spaces, cut down to a whole
				// number: 0.1 of 30 gives 3, and 0.05 of 30 gives 1.
				aCount = (int)(aItem.itsCount * aSpaceCount);
			}
			else
			{
				aCount = (int)aItem.itsCount;
			}

			// Tile-distributed items were already placed in the first pass.
			if (aItem.itsDistributeType == BFWorld.RandomItem.DistributeType.Tile)
			{
				continue;
			}

			for (int i = 0; i < aCount; i++)
			{
				if (aSpacesForPlacedItems.Count == 0)
				{
					// Returning here also ends the path pass, but items already planned stay in
					// the plan.
					Debug.LogError("not enough tiles left to distribute items");
					return;
				}

				int j = UnityEngine.Random.Range(0, aSpacesForPlacedItems.Count);
				BFLevel.LevelCoords aCoords = aSpacesForPlacedItems[j];
				BFLevel.TileType aType = aLevel.GetTileType(aCoords);
				int aVariation = aLevel.GetTileVariation(aCoords);

				string aKey = string.Empty + aType + "/" + aVariation;

				if (!itsPlacedItems.ContainsKey(aCoords))
				{
					itsPlacedItems[aCoords] = new List<string>();
				}

				itsPlacedItems[aCoords].Add(aItem.itsID);

				// The tile leaves the candidates as soon as it is full, so no tile is planned
				// beyond its space count.
				if (itsPlacedItems[aCoords].Count >= aSpaces[aKey])
				{
					aSpacesForPlacedItems.RemoveAt(j);
				}
			}
		}

		// Path items have no Run-mode filter. Each planned ID takes a whole path, and shares are
		// counted against the total path count.
		foreach (BFWorld.RandomItem aItem in itsWorld.itsItemsForPath)
		{
			int aCount = 0;
			if (aItem.itsCount < 1)
			{
				aCount = (int)(aItem.itsCount * aPathCount);
			}
			else
			{
				aCount = (int)aItem.itsCount;
			}

			for (int i = 0; i < aCount; i++)
			{
				if (aPathsForPlacedItems.Count == 0)
				{
					Debug.LogError("not enough paths left to distribute items");
					return;
				}

				int j = UnityEngine.Random.Range(0, aPathsForPlacedItems.Count);
				BFLevel.LevelCoords aCoords = aPathsForPlacedItems[j];
				BFLevel.TileType aType = aLevel.GetTileType(aCoords);
				int aVariation = aLevel.GetTileVariation(aCoords);

				string aKey = string.Empty + aType + "/" + aVariation;

				if (!itsPlacedItemPaths.ContainsKey(aCoords))
				{
					itsPlacedItemPaths[aCoords] = new List<string>();
				}

				itsPlacedItemPaths[aCoords].Add(aItem.itsID);

				if (itsPlacedItemPaths[aCoords].Count >= aPaths[aKey])
				{
					aPathsForPlacedItems.RemoveAt(j);
				}
			}
		}
	}

	/// <summary>
	/// Spawned instances per tile coordinates; filled by the Add methods and emptied per tile by
	/// RemoveItems.
	/// </summary>
	private Dictionary<BFLevel.LevelCoords, List<BFItem>> itsItemsUsed = new Dictionary<BFLevel.LevelCoords, List<BFItem>>();
	private BFSimulatorLevel itsLevel;
	/// <summary>
	/// Index of the previous best pick; -1 means nothing has been picked yet.
	/// </summary>
	private int itsLastBestItem = -1;
	public BFInventory itsInventory;
	private BFSimulatorEnemies itsSimulatorEnemies;
	private BFGUI itsGUI;
	/// <summary>
	/// Planned item IDs per tile, in slot order, read by AddItems when itsFillAll is off.
	/// </summary>
	private Dictionary<BFLevel.LevelCoords, List<string>> itsPlacedItems = new Dictionary<BFLevel.LevelCoords, List<string>>();
	private Dictionary<BFLevel.LevelCoords, List<string>> itsPlacedItemPaths = new Dictionary<BFLevel.LevelCoords, List<string>>();

	private void OnItemCountChanged(System.Object theSender, EventArgs theArgs)
	{
		UpdateMoveTo();
	}

	private bool itsMagnetCoins;
	private bool itsMagnetPotions;

	/// <summary>
	/// Caches the magnet flags that UpdateMoveToItem reads, including for items spawned later.
	/// Until the first count change both flags stay false.
	/// </summary>
	private void UpdateMoveTo()
	{
		itsMagnetCoins = itsInventory.GetIsMagnetCoins();
		itsMagnetPotions = itsInventory.GetIsMagnetPotions();

		foreach (List<BFItem> aItems in itsItemsUsed.Values)
		{
			foreach (BFItem aItem in aItems)
			{
				UpdateMoveToItem(aItem);
			}
		}
	}

	/// <summary>
	/// BFMoveTo is enabled only when the item's magnet type is active; every other case disables
	/// it.
	/// </summary>
	private void UpdateMoveToItem(BFItem anItem)
	{
		BFMoveTo aMoveTo = anItem.GetComponent<BFMoveTo>();

		if (anItem.itsMagnetType == BFInventory.MagnetType.Coins && itsMagnetCoins)
		{
			aMoveTo.enabled = true;
		}
		else if (anItem.itsMagnetType == BFInventory.MagnetType.Potions && itsMagnetPotions)
		{
			aMoveTo.enabled = true;
		}
		else
		{
			aMoveTo.enabled = false;
		}
	}

	/// <summary>
	/// Fill-all mode chooses items while spawning, so it needs no plan.
	/// </summary>
	private void OnLevelLoaded(System.Object theSender, EventArgs theArgs)
	{
		if (!itsFillAll)
		{
			RefreshRandomLevel();
		}
	}

	private BFWorld itsWorld;
	#endregion
}
