/*
 * Keeps four clickable sphere knobs, one per side, for each tile of the current level, and shows
 * only the knobs on sides with no neighbouring tile. SetLevel subscribes to the level's tile added
 * and removed events. OnTileAdded builds a Tile of knobs through CreateKnobs and CreateKnob, and
 * OnTileRemove destroys them. Both then rerun UpdateTile on the changed position and its four
 * neighbours. itsTiles is the shared record of which positions have knobs, and neighbour checks
 * read it rather than the level. A click on a knob's BFEditorKnob comes back through OnKnobClick
 * and is passed on as EventKnobClick with the knob's side, tile and world position.
 */
using UnityEngine;
using System.Collections.Generic;

/**
 *	BFEditorDisplayKnobs
 *	
 *	Shows clickable knobs on the free sides of every tile.
 */

public class BFEditorDisplayKnobs : MonoBehaviour
{
    //=========================================================================
    //    Types
    //=========================================================================
	public enum Direction {
		/// <summary>
		/// Values are used as indices into Tile.itsKnobs, so they must stay 0 to 3; CreateKnobs
		/// makes one knob per member.
		/// </summary>
		North = 0,
		East = 1,
		South = 2,
		West = 3,
	}

	/// <summary>
	/// Holds the four knobs of one tile, indexed by (int)Direction.
	/// </summary>
	private class Tile {
		public GameObject[] itsKnobs = new GameObject[4];
	}

	/// <summary>
	/// Sent with EventKnobClick: the clicked side, the tile it belongs to, and the knob's world
	/// position at click time.
	/// </summary>
	public class KnobEventArgs : System.EventArgs {
		public readonly Direction itsDir;
		public readonly BFLevel.LevelCoords itsPosition;
		public readonly Vector3 itsKnobPosition;

		public KnobEventArgs(Direction theDir, BFLevel.LevelCoords thePosition, Vector3 theKnobPosition){
			itsDir = theDir;
			itsPosition = thePosition;
			itsKnobPosition = theKnobPosition;
		}
	}

    //=========================================================================
    //    Public fields/variables.
    //=========================================================================
	//	public events
    public KGFDelegate EventKnobClick = new KGFDelegate();

    //=========================================================================
    //    Non-Public fields/variables.
    //=========================================================================
	private BFLevel itsLevel;
	/// <summary>
	/// Layer name given to every knob and its children.
	/// </summary>
	public string itsLayerEditorName = "Editor";
	/// <summary>
	/// Knobs sit this far above the LevelToWorld position; itsScaleDefault and itsScaleHover go to
	/// each knob's HoverScale, and half of itsTileSize is the knob's offset from the tile centre.
	/// </summary>
	public float itsHeight = 2f;
	public float itsScaleDefault = 0.2f;
	public float itsScaleHover = 0.4f;
	public float itsTileSize = 0.8f;
	//	private member variables
	private Dictionary<BFLevel.LevelCoords, Tile> itsTiles = new Dictionary<BFLevel.LevelCoords, Tile>();


    //=========================================================================
    //    Public methods.
    //=========================================================================
	public void SetLevel(BFLevel theLevel){
		// Unsubscribe first so the old level stops driving this display, then remove its knobs by
		// calling OnTileRemove directly for each of its tiles.
		if (itsLevel != null){
			itsLevel.EventTileAdded -= OnTileAdded;
			itsLevel.EventTileRemove -= OnTileRemove;
			// The old level's knobs go with it.
			foreach (BFLevel.LevelCoords aPos in itsLevel.GetAllTiles()){
				OnTileRemove(itsLevel, new BFLevel.TileChangeEventArgs(aPos));
			}
		}

		itsLevel = theLevel;
		
		// No knobs are made for tiles the new level already has; only later EventTileAdded calls
		// create them.
		itsLevel.EventTileAdded += OnTileAdded;
		itsLevel.EventTileRemove += OnTileRemove;
	}

	private void OnTileAdded(object theSender, System.EventArgs theArgs){
		BFLevel.TileChangeEventArgs Args = (BFLevel.TileChangeEventArgs)theArgs;
		// A position that already has knobs is ignored, so a repeated add event makes no second
		// set.
		if (!itsTiles.ContainsKey(Args.itsPosition)){
			itsTiles[Args.itsPosition] = CreateKnobs(Args.itsPosition);

			// Adding a tile hides the facing knob on each existing neighbour, as well as the sides
			// of this tile that touch them.
			UpdateTileNeighbours(Args.itsPosition);
		}
	}

	private void OnTileRemove(object theSender, System.EventArgs theArgs){
		BFLevel.TileChangeEventArgs Args = (BFLevel.TileChangeEventArgs)theArgs;
		// Destroy the knob's material as well as the knob, since CreateKnob makes a new Material
		// for each one.
		if (itsTiles.ContainsKey(Args.itsPosition)){
			foreach(GameObject Knob in itsTiles[Args.itsPosition].itsKnobs){
				Destroy(Knob.renderer.material);
				Destroy(Knob);
			}
			itsTiles.Remove(Args.itsPosition);

			// The removed position is no longer in itsTiles, so UpdateTile skips it, and its four
			// neighbours show their facing knobs again.
			UpdateTileNeighbours(Args.itsPosition);
		}
	}

	private void UpdateTile(BFLevel.LevelCoords thePos){
		if (itsTiles.ContainsKey(thePos)){
			// A knob is active only when no knob-bearing tile is next to it on that side. Example:
			// with tiles at (0,0) and (1,0), the East knob of (0,0) and the West knob of (1,0) are
			// hidden, and the other six are shown.
			itsTiles[thePos].itsKnobs[(int)Direction.East].SetActive(!itsTiles.ContainsKey(new BFLevel.LevelCoords(thePos.x+1, thePos.y)));
			itsTiles[thePos].itsKnobs[(int)Direction.West].SetActive(!itsTiles.ContainsKey(new BFLevel.LevelCoords(thePos.x-1, thePos.y)));
			itsTiles[thePos].itsKnobs[(int)Direction.North].SetActive(!itsTiles.ContainsKey(new BFLevel.LevelCoords(thePos.x, thePos.y+1)));
			itsTiles[thePos].itsKnobs[(int)Direction.South].SetActive(!itsTiles.ContainsKey(new BFLevel.LevelCoords(thePos.x, thePos.y-1)));
		}
	}

	/// <summary>
	/// Order doesn't matter; each call only reads itsTiles.
	/// </summary>
	private void UpdateTileNeighbours(BFLevel.LevelCoords thePos){
		UpdateTile(new BFLevel.LevelCoords(thePos.x, thePos.y));
		UpdateTile(new BFLevel.LevelCoords(thePos.x-1, thePos.y));
		UpdateTile(new BFLevel.LevelCoords(thePos.x, thePos.y-1));
		UpdateTile(new BFLevel.LevelCoords(thePos.x+1, thePos.y));
		UpdateTile(new BFLevel.LevelCoords(thePos.x, thePos.y+1));
	}

	/// <summary>
	/// Maps a side to a world offset: East/West along x, North/South along z, matching y+1 as North
	/// in UpdateTile.
	/// </summary>
	private Vector3 DirectionToVector3(Direction theDir, float theScale){
		switch (theDir){
		case Direction.East:
			return new Vector3(1,0,0) * theScale;
		case Direction.West:
			return new Vector3(-1,0,0) * theScale;
		case Direction.North:
			return new Vector3(0,0,1) * theScale;
		case Direction.South:
			return new Vector3(0,0,-1) * theScale;
		}

		return Vector3.zero;
	}

	private GameObject CreateKnob(BFLevel.LevelCoords theLevelCoord, Direction theDir, Color theColor){
		GameObject Ret = GameObject.CreatePrimitive(PrimitiveType.Sphere);
		Material NewMaterial = new Material(Shader.Find("Unlit/Texture Color"));
		NewMaterial.color = theColor;

		Ret.renderer.material = NewMaterial;
		Ret.transform.parent = this.transform;
		// Example: with itsTileSize 0.8 and itsHeight 2, an East knob lands at
		// LevelToWorld(coords) + (0.4 + 0.5, 2, 0.5), on the tile's east edge and above it.
		Ret.transform.position = BFLevel.LevelToWorld(theLevelCoord) + DirectionToVector3(theDir, (itsTileSize / 2f)) + new Vector3(0f, itsHeight, 0f) + new Vector3(0.5f, 0f, 0.5f);
		Ret.transform.localScale = Vector3.one;

		KGFUtility.SetLayerRecursively(Ret, itsLayerEditorName);


		BFEditorKnob EditorKnob = Ret.AddComponent<BFEditorKnob>();

		EditorKnob.itsDirection = theDir;
		EditorKnob.itsLevelCoords = theLevelCoord;

		// Every knob reports to this display's OnKnobClick.
		EditorKnob.EventClick += OnKnobClick;


		HoverScale Scale = Ret.AddComponent<HoverScale>();
		
		Scale.itsScaleDefault = Vector3.one * itsScaleDefault;
		Scale.itsScaleHover = Vector3.one * itsScaleHover;
		Scale.UpdateScale();
	
		return Ret;
	}

	private Tile CreateKnobs(BFLevel.LevelCoords theLevelCoord){
		Tile Ret = new Tile();
		// Enum.GetValues yields every Direction, and its int value picks the slot.
		foreach (Direction dir in System.Enum.GetValues(typeof(Direction))){
			Ret.itsKnobs[(int)dir] = CreateKnob(theLevelCoord, dir, Color.yellow);
		}

		return Ret;
	}

	private void OnKnobClick(object theSender, System.EventArgs theArgs){
		// The sender is the knob itself, as CreateKnob wires only BFEditorKnob events to this
		// handler.
		BFEditorKnob Knob = (BFEditorKnob)theSender;
		EventKnobClick.Trigger(this, new KnobEventArgs(Knob.itsDirection, Knob.itsLevelCoords, Knob.transform.position));
	}

	public void ShowKnobs(bool theShow){
		// Knobs are children of this object, so deactivating it hides them all at once, while the
		// level event handlers still keep itsTiles up to date.
		this.gameObject.SetActive(theShow);
	}
}
