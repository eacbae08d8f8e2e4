using System;
using UnityEngine;

/// <summary>
/// Joins the editor displays: hands them the level and the world, and turns their clicks into
/// level edits.
/// </summary>
public class BFEditor : MonoBehaviour
{
    public BFWorld itsWorld;
    public BFEditorDisplayTiles itsDisplayTiles;
    public BFEditorDisplayKnobs itsDisplayKnobs;
    public BFEditorDisplayConnections itsDisplayConnections;
    public BFEditorDisplayEnemies itsDisplayEnemies;
    public BFEditorDisplayStartIndicator itsDisplayStartIndicator;
    public BFEditorDisplayMouse itsDisplayMouse;
    
    BFLevel itsLevel = new BFLevel();
    
    /// <summary>
    /// The extra Z gives ScreenToWorldPoint a depth ten units in front of the camera, as in
    /// BFEditorCamera.
    /// </summary>
    Vector3 itsScreenToWorldPointOffset = new Vector3(0, 0, 10);
    
    void Awake()
    {
        itsDisplayTiles.SetWorld(itsWorld);
        itsDisplayTiles.SetLevel(itsLevel);
        itsDisplayKnobs.SetLevel(itsLevel);
        itsDisplayConnections.SetLevel(itsLevel);
        itsDisplayEnemies.SetLevel(itsLevel);
        itsDisplayStartIndicator.SetLevel(itsLevel);
        itsDisplayStartIndicator.ShowStartIndicator(true);
        
        itsDisplayKnobs.EventKnobClick += OnKnobClick;
        itsDisplayMouse.EventMouseClick += OnMouseClick;
    }
    
    public BFLevel GetLevel()
    {
        return itsLevel;
    }
    
    /// <summary>
    /// An empty save gives a level holding only the start tile.
    /// </summary>
    public void Load(string theSave)
    {
        itsLevel.Deserialize(theSave);
        itsLevel.AddTile(itsLevel.GetFirstTilePosition());
    }
    
    public string Save()
    {
        return itsLevel.Serialize();
    }
    
    void OnKnobClick(object theSender, EventArgs theArgs)
    {
        BFEditorDisplayKnobs.KnobEventArgs aKnobArgs = (BFEditorDisplayKnobs.KnobEventArgs)theArgs;
        BFLevel.LevelCoords aPos = aKnobArgs.itsPosition;
        switch(aKnobArgs.itsDir)
        {
            case BFEditorDisplayKnobs.Direction.North:
                aPos = new BFLevel.LevelCoords(aPos.x, aPos.y + 1);
                break;
            case BFEditorDisplayKnobs.Direction.East:
                aPos = new BFLevel.LevelCoords(aPos.x + 1, aPos.y);
                break;
            case BFEditorDisplayKnobs.Direction.South:
                aPos = new BFLevel.LevelCoords(aPos.x, aPos.y - 1);
                break;
            case BFEditorDisplayKnobs.Direction.West:
                aPos = new BFLevel.LevelCoords(aPos.x - 1, aPos.y);
                break;
        }
        itsLevel.AddTile(aPos);
    }
    
    void OnMouseClick(object theSender, EventArgs theArgs)
    {
        Vector3 aP = Camera.main.ScreenToWorldPoint(Input.mousePosition + itsScreenToWorldPointOffset);
        // Tile centres sit at +0.5 in X and Z, so the shift makes the rounding pick the tile under the mouse.
        BFLevel.LevelCoords aPos = BFLevel.WorldToLevel(aP - new Vector3(0.5f, 0, 0.5f));
        if(itsDisplayEnemies.GetClickPossible(aPos))
        {
            itsDisplayEnemies.ClickOnTileAdd(aPos);
        }
    }
}
