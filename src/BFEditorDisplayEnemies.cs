/*
 * Shows an icon above each level tile that carries an enemy, and lets the editor cycle a tile's
 * enemy by clicking. BFLevel events drive AddEnemy and RemoveEnemy. The click methods only write
 * to the level through SetTileEnemy and leave icon updates to those events. Icons are copies of
 * the itsEnemyIcons prefabs, chosen by itsID and kept per coordinate in itsInstances. SetLevel
 * must be called before any click method.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class BFEditorDisplayEnemies : MonoBehaviour
{
    BFLevel itsLevel;
    
    public BFEditorEnemyIcon[] itsEnemyIcons = new BFEditorEnemyIcon[0];

    public string itsLayerEditor = "Editor";
    
    public float itsHeight = 3.0f;
    public float itsScale = 0.1f;
    
    Dictionary<BFLevel.LevelCoords, Tile> itsInstances = new Dictionary<BFLevel.LevelCoords, Tile>();
    
    List<string> itsEnemyNames = new List<string>();

    /// <summary>
    /// Index 0 is the empty name, meaning no enemy, so cycling passes through it. Icons A and B
    /// give ["", A, B].
    /// </summary>
    void Start()
    {
        itsEnemyNames.Add("");
        for(int i = 0; i < itsEnemyIcons.Length; i++)
        {
            itsEnemyNames.Add(itsEnemyIcons[i].itsID);
        }
    }
    
    public void SetLevel(BFLevel theLevel)
    {
        if(itsLevel != null)
        {
            itsLevel.EventEnemyAdded -= OnEnemyAdded;
            itsLevel.EventEnemyChanged -= OnEnemyChanged;
            itsLevel.EventEnemyRemove -= OnEnemyRemove;
            // The old level's enemy icons go with it.
            foreach (BFLevel.LevelCoords aPos in itsLevel.GetAllTiles())
            {
                RemoveEnemy(aPos);
            }
        }
        
        itsLevel = theLevel;
        
        itsLevel.EventEnemyAdded += OnEnemyAdded;
        itsLevel.EventEnemyChanged += OnEnemyChanged;
        itsLevel.EventEnemyRemove += OnEnemyRemove;
    }
    
    /// <summary>
    /// Linear search by itsID. It returns null when no icon has the ID.
    /// </summary>
    BFEditorEnemyIcon GetEnemyByID(string theID)
    {
        for (int i = 0; i < itsEnemyIcons.Length; i++)
        {
            if (itsEnemyIcons[i].itsID == theID)
            {
                return itsEnemyIcons[i];
            }
        }

        return null;
    }
    
    void OnEnemyAdded(object theSender, EventArgs theArgs)
    {
        BFLevel.EnemyChangeEventArgs aEnemyChangeArgs = (BFLevel.EnemyChangeEventArgs)theArgs;
        AddEnemy(aEnemyChangeArgs.itsPosition, aEnemyChangeArgs.itsNewID);
    }
    /// <summary>
    /// The old icon is removed first. Without that, AddEnemy sees an existing icon and clears the
    /// enemy instead of replacing it.
    /// </summary>
    void OnEnemyChanged(object theSender, EventArgs theArgs)
    {
        BFLevel.EnemyChangeEventArgs aEnemyChangeArgs = (BFLevel.EnemyChangeEventArgs)theArgs;
        
        RemoveEnemy(aEnemyChangeArgs.itsPosition);
        AddEnemy(aEnemyChangeArgs.itsPosition, aEnemyChangeArgs.itsNewID);
   
    }
    void OnEnemyRemove(object theSender, EventArgs theArgs)
    {
        BFLevel.EnemyChangeEventArgs aEnemyChangeArgs = (BFLevel.EnemyChangeEventArgs)theArgs;
        RemoveEnemy(aEnemyChangeArgs.itsPosition);
    }
    
    /// <summary>
    /// Returns a fresh copy of the matching prefab's GameObject, or logs an error and returns null
    /// when no icon has the ID.
    /// </summary>
    BFEditorEnemyIcon CreateInstance(string theEnemyID)
    {
        BFEditorEnemyIcon aPrefab = GetEnemyByID(theEnemyID);
        if(aPrefab != null)
        {
            GameObject aGO = (GameObject)Instantiate(aPrefab.gameObject);
            return aGO.GetComponent<BFEditorEnemyIcon>();
        }
        
        Debug.LogError(string.Format("could not find enemy with id '{0}'", theEnemyID));
        return null;
    }
    
    /// <summary>
    /// The tile info is cast to BFTile, so the level must hold BFTile objects.
    /// </summary>
    void AddEnemy(BFLevel.LevelCoords thePosition, string theEnemyID)
    {
        BFTile aTile = (BFTile)itsLevel.GetTileInfo(thePosition);

        // The per-position record is created on first use and kept after its icon is destroyed.
        if(itsInstances.ContainsKey(thePosition) == false)
        {
            itsInstances[thePosition] = new Tile();
        }
        Tile aTileData = itsInstances[thePosition];
        
        // A tile shows at most one icon, placed at enemy position 0. With an icon already present
        // or no such position, the enemy is cleared in the level instead.
        if(aTileData.itsEnemy == null && aTile.GetHasEnemyPosition(0))
        {
            BFEditorEnemyIcon aInstance = CreateInstance(theEnemyID);
            
            if(aInstance != null)
            {
                Transform aEnemyTrans = aTile.GetEnemyPosition(0);
            
                Vector3 aPos = aEnemyTrans.position;
                // The tile's enemy spot supplies x and z, while the height is fixed at itsHeight,
                // so all icons float at one level.
                aPos.y = itsHeight;
                aInstance.transform.parent = transform;
                aInstance.transform.position = aPos;
                aInstance.transform.localScale = Vector3.one * itsScale;
                aInstance.gameObject.SetActive(true);

                KGFUtility.SetLayerRecursively (aInstance.gameObject, itsLayerEditor);
                
                aTileData.itsEnemy = aInstance;
            }
            else
            {
                // With no matching prefab, the level's enemy is cleared, so the level does not
                // keep an enemy that has no icon.
                itsLevel.SetTileEnemy(thePosition, string.Empty);
            }
        }
        else
        {
            itsLevel.SetTileEnemy(thePosition, string.Empty);
        }
    }
    
    /// <summary>
    /// Does nothing for unknown positions. It destroys only the icon and keeps the record.
    /// </summary>
    void RemoveEnemy(BFLevel.LevelCoords thePosition)
    {
        if(itsInstances.ContainsKey(thePosition))
        {
            Tile aTileData = itsInstances[thePosition];
            if (aTileData.itsEnemy != null)
            {
                Destroy(aTileData.itsEnemy.gameObject);
                aTileData.itsEnemy = null;
            }
        }
    }
    
    /// <summary>
    /// Unknown names map to 0, the empty slot, so the next click picks the first icon.
    /// </summary>
    int GetEnemyNameIndex(string theName)
    {
        for(int i = 0; i < itsEnemyNames.Count; i++)
        {
            if(theName == itsEnemyNames[i])
            {
                return i;
            }
        }
        return 0;
    }
    
    public void ClickOnTileAdd(BFLevel.LevelCoords thePosition)
    {
        if(itsLevel.HasTile(thePosition))
        {
            int aIndex = GetEnemyNameIndex(itsLevel.GetTileEnemy(thePosition, 0));
            
            // With two icons the count is 3. From B (index 2), (2+1)%3 gives 0, so the third click
            // clears the enemy.
            aIndex = (aIndex + 1) % itsEnemyNames.Count;
            
            itsLevel.SetTileEnemy(thePosition, itsEnemyNames[aIndex]);
        }
    }
    
    public void ClickOnTileRemove(BFLevel.LevelCoords thePosition)
    {
        if(itsLevel.HasTile(thePosition))
        {
            itsLevel.SetTileEnemy(thePosition, string.Empty);
        }
    }
    
    /// <summary>
    /// True only for an existing tile that has enemy position 0, the spot AddEnemy uses.
    /// </summary>
    public bool GetClickPossible(BFLevel.LevelCoords thePosition)
    {
        if(itsLevel.HasTile(thePosition))
        {
            BFTile aTile = (BFTile)itsLevel.GetTileInfo(thePosition);
            return aTile.GetHasEnemyPosition(0);
        }
        
        return false;
    }
    
    /// <summary>
    /// Per-coordinate holder for the icon shown there. It is null when none is shown.
    /// </summary>
    class Tile
    {
        public BFEditorEnemyIcon itsEnemy;
    }
}
