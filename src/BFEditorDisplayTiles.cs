/*
 * Builds the editor's view of a level: one instantiated tile prefab per tile, plus a line renderer
 * for each of that tile's paths. SetWorld supplies the prefab set with itsTileUnknown appended,
 * and SetLevel hooks the level's add, change and remove events. OnTileAddedAndChanged rebuilds a
 * position from scratch using the level's type, variation, rotation and mirroring, then writes the
 * new BFTile back into the level with SetTileInfo. OnTileRemove tears a position down. Start
 * creates the "tiles" and "paths" roots that the toggles and new objects rely on.
 */
using UnityEngine;
using System.Collections.Generic;

/**
 *	BFEditorDisplayTiles
 *	
 *	Displaying all Tiles and manipulate them via mouse
 */

public class BFEditorDisplayTiles : KGFObject
{
	/// <summary>
	/// Material for all path lines.
	/// </summary>
	public Material itsMaterialLR;
    
	/**
	 * Info Array
	 */
	private BFTile[] itsTiles;
	/// <summary>
	/// Appended to the prefab list by SetWorld so it can be found by type and variation like any
	/// world tile.
	/// </summary>
	public BFTile itsTileUnknown;
    
	/**
	 * Level holding only Index values
	 */
	private BFLevel itsLevel;
    
	/**
	 * Root GameObject
	 */
	private Transform itsParentTiles;
	/// <summary>
	/// Paths sit under their own root so SetActivePaths can hide them apart from the tiles.
	/// </summary>
	private Transform itsParentPaths;

	public string itsLayerEditorName = "Editor";

	/// <summary>
	/// Line renderers made for each tile position, kept so a rebuild or removal can destroy them.
	/// </summary>
	private Dictionary<BFLevel.LevelCoords, List<LineRenderer>> itsListLR = new Dictionary<BFLevel.LevelCoords, List<LineRenderer>>();

	private void Start()
    {
		itsParentPaths = new GameObject("paths").transform;
		itsParentPaths.parent = transform;
		itsParentTiles = new GameObject("tiles").transform;
		itsParentTiles.parent = transform;
    }

	/**
	 * Set Active State for Tiles
	 */
	public void SetActiveTiles(bool theActive)
	{
		itsParentTiles.gameObject.SetActive(theActive);
	}

	public void SetActivePaths(bool theActive)
	{
		itsParentPaths.gameObject.SetActive(theActive);
	}
    


	/**
	 * Set Level
	 */
	public void SetLevel(BFLevel theLevel)
	{
		// Old handlers come off before the old level's tiles are torn down by direct OnTileRemove
		// calls.
		if (itsLevel != null)
		{
			itsLevel.EventTileAdded -= OnTileAddedAndChanged;
			itsLevel.EventTileRemove -= OnTileRemove;
			itsLevel.EventTileChanged -= OnTileAddedAndChanged;
			// The old level's tiles and paths go with it.
			foreach (BFLevel.LevelCoords aPos in itsLevel.GetAllTiles())
			{
				OnTileRemove(itsLevel, new BFLevel.TileChangeEventArgs(aPos));
			}
		}

		itsLevel = theLevel;

		// Tiles already in the new level aren't drawn here; only later events build them. Add and
		// change share one handler because both rebuild the position.
		itsLevel.EventTileAdded += OnTileAddedAndChanged;
		itsLevel.EventTileRemove += OnTileRemove;
		itsLevel.EventTileChanged += OnTileAddedAndChanged;
    }

	/**
	 * Get Tle via ID
	 */
	public BFTile[] GetTilePrefabsByID(BFLevel.TileType theType)
	{
		List<BFTile> ret = new List<BFTile>();
		// Needs SetWorld to have filled itsTiles first.
		foreach(BFTile tile in itsTiles){
			if (tile.itsType == theType){
				ret.Add(tile);
			}
        }
		// All matches share theType, so the sort orders them by variation.
		ret.Sort(TileComparer);

		return ret.ToArray();
	}

	/**
	 * Get Tle via ID
	 */
	private BFTile GetTilePrefabByID(BFLevel.TileType theType, int theVariation)
	{
		// Returns the first prefab matching both type and variation, or null if none does.
		foreach(BFTile tile in itsTiles){
			if (tile.itsType == theType && tile.itsVariation == theVariation){
				return tile;
			}
        }
	
        return null;
    }

    private int TileComparer(BFTile theTile1, BFTile theTile2)
    {
		// Orders by type, then variation: (A,2) and (A,0) sort as (A,0), (A,2).
		int ret = theTile1.itsType.CompareTo(theTile2.itsType);
		
		if (ret == 0){
			return theTile1.itsVariation.CompareTo(theTile2.itsVariation);
		}
		return ret;
    }

    private void OnTileAddedAndChanged(object theSender, System.EventArgs theArgs)
    {
		BFLevel.TileChangeEventArgs Args = (BFLevel.TileChangeEventArgs)theArgs;

		// Old line renderers are destroyed, and the list is emptied but kept for reuse.
		if (itsListLR.ContainsKey(Args.itsPosition)){
			foreach(LineRenderer aLR in itsListLR[Args.itsPosition]){
				Destroy(aLR.gameObject);
			}
			itsListLR[Args.itsPosition].Clear();
		}

		// The tile object currently registered for this position is destroyed before a new one is
		// made.
		BFTile oldObject = (BFTile)itsLevel.GetTileInfo(Args.itsPosition);
		if (oldObject != null){
			Destroy(oldObject.gameObject);
		}

		BFLevel.TileType type = itsLevel.GetTileType(Args.itsPosition);
		int variation = itsLevel.GetTileVariation(Args.itsPosition);
		bool random = itsLevel.GetTileRandom(Args.itsPosition);
		BFTile prefab = null;

		// A random tile gets no prefab and falls through to the empty branch.
		if (random){
			prefab = null;
		} else {
			prefab = GetTilePrefabByID(type, variation);
		}

		if (prefab != null)
        {
			GameObject tile = (GameObject)GameObject.Instantiate(prefab.gameObject);
			ParticleSystem[] pss = tile.GetComponentsInChildren<ParticleSystem>();
			foreach(ParticleSystem ps in pss){
				// Particle emission is switched off so the tile's effects don't emit in this view.
				ps.enableEmission = false;
			}
			// Level x/y map to world x/z with a half-tile offset; for example, (2,3) goes to (2.5,
			// 0, 3.5).
			tile.transform.position = new Vector3(Args.itsPosition.x, 0, Args.itsPosition.y) + new Vector3(0.5f, 0f, 0.5f);
			tile.transform.eulerAngles = new Vector3(0, itsLevel.GetTileRotation(Args.itsPosition), 0);
			if (itsLevel.GetTileMirrored(Args.itsPosition)){
				// A negative x scale mirrors the model; the magnitude is the same in both
				// branches.
				tile.transform.localScale = new Vector3(-0.0166666675f, 0.0166666675f, 0.0166666675f);
			} else {
				tile.transform.localScale = new Vector3(0.0166666675f, 0.0166666675f, 0.0166666675f);
			}
			tile.transform.parent = itsParentTiles;
		
			BFTile info = tile.GetComponent<BFTile>();
			// The level now refers to this instance, which is the object the next rebuild or
			// removal destroys.
			itsLevel.SetTileInfo(Args.itsPosition, info);

			if (!itsListLR.ContainsKey(Args.itsPosition)){
				itsListLR[Args.itsPosition] = new List<LineRenderer>();
			}

			// Runs after position, rotation and scale are set, because AddLR reads the path
			// points' world positions.
			for (int i = 0; i < info.itsPaths.Length; i++){
				itsListLR[Args.itsPosition].Add(AddLR(info.itsPaths[i].itsPoints, itsParentPaths));
			}
			
			KGFUtility.SetLayerRecursively(tile, itsLayerEditorName);

			Light[] lights = tile.GetComponentsInChildren<Light>();
			foreach(Light l in lights){
				l.enabled = false;
			}
		} else {
			// With no prefab, the position keeps no tile object and its variation is reset to 0.
			itsLevel.SetTileInfo(Args.itsPosition, null);

			if (itsLevel.GetTileVariation(Args.itsPosition) != 0){
				itsLevel.SetTileVariation(Args.itsPosition, 0);
			}
		}
    }

	private void OnTileRemove(object theSender, System.EventArgs theArgs)
	{
		BFLevel.TileChangeEventArgs Args = (BFLevel.TileChangeEventArgs)theArgs;

		BFTile oldObject = (BFTile)itsLevel.GetTileInfo(Args.itsPosition);
		if (oldObject != null){
			Destroy(oldObject.gameObject);
		}

		// The list in itsListLR stays, emptied, for a later rebuild.
		if (itsListLR.ContainsKey(Args.itsPosition)){
			foreach(LineRenderer aLR in itsListLR[Args.itsPosition]){
				Destroy(aLR.gameObject);
			}
			itsListLR[Args.itsPosition].Clear();
		}
	}

	/// <summary>
	/// Reads each transform's world position at this moment, then draws from those points.
	/// </summary>
	private LineRenderer AddLR(Transform[] thePath, Transform theParent){
		Vector3[] path = new Vector3[thePath.Length];

		for(int i = 0; i < thePath.Length; i++){
			path[i] = thePath[i].position;
		}
		
		return AddLR(path, theParent);
	}

	private LineRenderer AddLR(Vector3[] thePath, Transform theParent){

		// Replaces thePath with a Catmull-Rom smoothed version; 10 is passed to KGFSplineUtil.
		KGFSplineUtil.CatmullRomEasy(thePath, out thePath, 10);

		GameObject goLR = new GameObject("LR");
		
		LineRenderer lR = goLR.AddComponent<LineRenderer>();
		
		lR.castShadows = false;
		lR.receiveShadows = false;
		lR.SetWidth( 0.25f, 0.25f );
		
		lR.material = itsMaterialLR;

		lR.SetVertexCount(thePath.Length);
		for ( int i = 0; i < thePath.Length; ++i ) {
			// Every point is set to height 0.5, so all lines lie in one flat plane whatever the
			// path's own heights.
			thePath[i].y = 0.5f;
			lR.SetPosition(i, thePath[i]);
		}
		
		KGFUtility.SetLayerRecursively(goLR, itsLayerEditorName);
		
		goLR.transform.parent = theParent;
		return lR;
	}

	public void SetWorld(BFWorld theWorld)
	{
		// This is a copy, so appending itsTileUnknown leaves theWorld.itsTiles unchanged.
		List<BFTile> newList = new List<BFTile>(theWorld.itsTiles);
		newList.Add(itsTileUnknown);
		itsTiles = newList.ToArray();
	}

	

}
