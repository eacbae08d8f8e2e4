/*
 * Draws a red sphere marking where the player starts or currently is in the editor, and holds the
 * chosen start tile. SetLevel must come first, since position updates query that level.
 * SetCurrentPlayerPoint stores a tile, path index and path fraction. UpdateStartIndicatorPosition
 * then puts the sphere on that tile's path, or at the start tile when the level has no tile there.
 * ChangeStartPoint moves both points and raises EventStartPositionChange.
 */
using UnityEngine;

/**
 *	BFEditorDisplayStartIndicator
 *	
 *	this class visualizes the start-point for the player.
 *	for that we create a gameobject thats always located above that tile that we specify.
 */

public class BFEditorDisplayStartIndicator : MonoBehaviour
{
    //=========================================================================
    //    Events / Delegates
    //=========================================================================
	//	public events
    public KGFDelegate EventStartPositionChange = new KGFDelegate();


    //=========================================================================
    //    Public fields/variables.
    //=========================================================================
	public string itsLayerEditorName = "Editor";


    //=========================================================================
    //    Non-Public fields/variables.
    //=========================================================================
	private int itsPathIndexCurrent;
	/// <summary>
	/// With itsPathIndexCurrent, picks the point on the current tile's path; the index must be
	/// valid for that tile's itsPaths.
	/// </summary>
	private float itsPathPercentCurrent;

    /** our own level-reference */
	private BFLevel itsLevel;

	/**we need a startpoint for our player*/
	private BFLevel.LevelCoords itsPlayerPointStart = new BFLevel.LevelCoords(0, 1);

	/**we need a currentpoint for our player*/
	private BFLevel.LevelCoords itsPlayerPointCurrent = BFLevel.LevelCoords.zero;

	/**indicator that shows us where the player will start the level*/
	GameObject itsIndicatorStart;

    //=========================================================================
    //	Methods
    //=========================================================================
	public void SetLevel(BFLevel theLevel){
		itsLevel = theLevel;
	}
	
	public BFLevel.LevelCoords GetStartPoint(){
		return itsPlayerPointStart;
	}

	public void SetCurrentPlayerPoint(BFLevel.LevelCoords aCoords, int aPathIndex, float aPathPercent){
		itsPlayerPointCurrent = aCoords;
		itsPathIndexCurrent = aPathIndex;
		itsPathPercentCurrent = aPathPercent;
		// The sphere moves only when this or another updating method is called; nothing here moves
		// it per frame.
		UpdateStartIndicatorPosition();
	}

	public void ShowStartIndicator(bool theShow){
		// Only one sphere exists at a time: showing twice does nothing, and hiding destroys it so
		// the next show builds it again.
		if (itsIndicatorStart == null && theShow){

			itsIndicatorStart = GameObject.CreatePrimitive(PrimitiveType.Sphere);
			Material NewMaterial = new Material(Shader.Find("Unlit/Texture Color"));
			NewMaterial.color = Color.red;
			itsIndicatorStart.renderer.material = NewMaterial;
			
			KGFUtility.SetLayerRecursively(itsIndicatorStart, itsLayerEditorName);
		
			UpdateStartIndicatorPosition();
		} else if (itsIndicatorStart != null && !theShow){
			Destroy(itsIndicatorStart);
			itsIndicatorStart = null;
		}
	}

	public void SetIndicatorMode(bool theUpdateCurrent){
		UpdateStartIndicatorPosition();
	}

	private void UpdateStartIndicatorPosition(){
		if (itsIndicatorStart != null){
			// On a tile, the sphere goes to the path point at itsPathPercentCurrent, and its scale
			// is an eighth of a PingPong value over Time.time plus 0.25, sampled only at this
			// call.
			if (itsLevel.HasTile(itsPlayerPointCurrent)){
				BFTile tileInfo = (BFTile)itsLevel.GetTileInfo(itsPlayerPointCurrent);
				Vector3 position = iTween.PointOnPath(tileInfo.itsPaths[itsPathIndexCurrent].itsPoints, itsPathPercentCurrent);
				
				itsIndicatorStart.transform.position = position;
				itsIndicatorStart.transform.localScale = Vector3.one * ((KGFUtility.PingPong(Time.time, 1, 0, 0, 0.2f) / 8f) + 0.25f);
			} else {
				// Off any tile, level x/y map to world x/z plus half a tile. Example: the default
				// start (0,1) gives (0.5, 0, 1.5) at scale 1.
				itsIndicatorStart.transform.position = new Vector3(itsPlayerPointStart.x, 0f, itsPlayerPointStart.y) + new Vector3(0.5f, 0f, 0.5f);
				itsIndicatorStart.transform.localScale = Vector3.one;
			}
		}
	}

	public void ChangeStartPoint(BFLevel.LevelCoords theCurrentPoint){
		// Only positions with a tile, or (0,0), are accepted; anything else is ignored and raises
		// no event.
		if (itsLevel.HasTile(theCurrentPoint) || theCurrentPoint == BFLevel.LevelCoords.zero){
			// Start and current become the same tile; path index and fraction keep their old
			// values.
			itsPlayerPointCurrent = itsPlayerPointStart = theCurrentPoint;

			UpdateStartIndicatorPosition();

			EventStartPositionChange.Trigger(this);
		}
	}
}
