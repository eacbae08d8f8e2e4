/*
 * Keeps a grid-based track level as a dictionary of tiles keyed by integer coordinates, and works
 * out each tile's type and facing from its links instead of storing them. Every change that adds,
 * removes or relinks tiles runs UpdateLinks, a depth-first walk from (0,1). The walk follows auto
 * links to neighbouring tiles in the forward, left and right directions of the current heading,
 * and manual links where no neighbour exists; tiles it never reaches become Unknown. Callers learn
 * of changes through the public event fields, and Serialize and Deserialize move a level to and
 * from comma-separated text. GenerateRandom builds an arcade layout from scratch through the same
 * public setters.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;

/// <summary>
/// Shared state: itsTiles holds the grid, while itsListAlreadyDone and itsMaxLevel are rebuilt by
/// each UpdateLinks pass, so tile edits go through methods that end in that pass.
/// </summary>
public class BFLevel
{
    /// <summary>
    /// One outgoing step returned by GetNextTiles: the direction it leaves the source tile by, the
    /// target coordinates, and the source tile's random-tiles-before count, which the two-argument
    /// constructor leaves at 0.
    /// </summary>
    public class TileNext
    {
        public readonly LinkDirection itsLinkDirection;
        public readonly LevelCoords itsTileNext;
        public readonly int itsRandomTilesBefore = 0;

        public TileNext(LinkDirection theDir, LevelCoords thePosNext)
        {
            itsLinkDirection = theDir;
            itsTileNext = thePosNext;
        }
        public TileNext(LinkDirection theDir, LevelCoords thePosNext, int theRandomTilesBefore)
        {
            itsLinkDirection = theDir;
            itsTileNext = thePosNext;
            itsRandomTilesBefore = theRandomTilesBefore;
        }
    }

    /// <summary>
    /// Immutable integer grid position with value equality. LevelCoords.zero also marks an empty
    /// link slot and is the virtual entry key in GetNextTiles, so (0,0) cannot serve as a link
    /// target.
    /// </summary>
    public struct LevelCoords
    {
        public readonly int x;
        public readonly int y;

        public LevelCoords(int theX, int theY)
        {
            this.x = theX;
            this.y = theY;
        }
        /// <summary>
        /// Float inputs are rounded to the nearest integer, which absorbs small errors from rotated
        /// vectors, e.g. (0.9999999, -0.0000001) becomes (1, 0).
        /// </summary>
        public LevelCoords(float theX, float theY)
        {
            this.x = Mathf.RoundToInt(theX);
            this.y = Mathf.RoundToInt(theY);
        }
        public LevelCoords(Vector2 theVector)
        {
            this.x = Mathf.RoundToInt(theVector.x);
            this.y = Mathf.RoundToInt(theVector.y);
        }

        public static LevelCoords zero { get { return new LevelCoords(0, 0); } }

        public override string ToString()
        {
            return string.Format("[LevelCoords X={0}, Y={1}]", x, y);
        }

        /// <summary>
        /// Anything that is not a LevelCoords is unequal; otherwise the == operator decides.
        /// </summary>
        public override bool Equals(object obj)
        {
            if (!(obj is LevelCoords)) { return false; }
            return (LevelCoords)obj == this;
        }

        public override int GetHashCode()
        {
            // int.GetHashCode returns the value itself, and the products wrap on overflow in the
            // default unchecked context; (1, 0) hashes to 1000000007.
            int hash = 0;

            // 1000000007 and 1000000009 are two large prime numbers, so it's pretty likely
            // the hash will be unique for different X and Y combinations.
            hash += 1000000007 * x.GetHashCode();
            hash += 1000000009 * y.GetHashCode();

            return hash;
        }

        public static LevelCoords operator +(LevelCoords theCoords1, LevelCoords theCoords2)
        {
            return new LevelCoords(theCoords1.x + theCoords2.x, theCoords1.y + theCoords2.y);
        }

        public static LevelCoords operator -(LevelCoords theCoords1, LevelCoords theCoords2)
        {
            return new LevelCoords(theCoords1.x - theCoords2.x, theCoords1.y - theCoords2.y);
        }

        public static bool operator ==(LevelCoords lhs, LevelCoords rhs)
        {
            return lhs.x == rhs.x && lhs.y == rhs.y;
        }

        public static bool operator != (LevelCoords lhs, LevelCoords rhs)
        {
            return lhs.x != rhs.x || lhs.y != rhs.y;
        }
    }

    /// <summary>
    /// Unknown marks tiles the walk did not reach or whose link pattern matches no case in
    /// UpdateLinks; Crossing is not assigned anywhere in this class.
    /// </summary>
    public enum TileType { Unknown, Straight, Left, Right, Crossing, T, End, Start }

    /// <summary>
    /// Chooses how GenerateRandom places enemies: Run places none, Fight places one on every column
    /// after the first, Mix only on every fourth column.
    /// </summary>
    public enum ArcadeModeType { Mix, Run, Fight }

    public class TileChangeEventArgs : EventArgs
    {
        public readonly LevelCoords itsPosition;

        public TileChangeEventArgs(LevelCoords thePosition)
        {
            itsPosition = thePosition;
        }
    }

    /// <summary>
    /// itsNewID holds the enemy id after the change and is string.Empty for removals.
    /// </summary>
    public class EnemyChangeEventArgs : EventArgs
    {
        public readonly LevelCoords itsPosition;
        public readonly string itsNewID;

        public EnemyChangeEventArgs(LevelCoords thePosition, string theNewID)
        {
            itsPosition = thePosition;
            itsNewID = theNewID;
        }
    }

    /// <summary>
    /// Describes a manual link from a source tile and direction to a target tile and direction.
    /// </summary>
    public class LinkEventArgs : EventArgs
    {
        public readonly LevelCoords itsFrom, itsTo;
        public readonly LinkDirection itsDirFrom, itsDirTo;

        public LinkEventArgs(LevelCoords thePositionFrom, LinkDirection theDirectionFrom, LevelCoords thePositionTo, LinkDirection theDirectionTo)
        {
            itsFrom = thePositionFrom;
            itsTo = thePositionTo;
            itsDirFrom = theDirectionFrom;
            itsDirTo = theDirectionTo;
        }
    }

    /// <summary>
    /// Line that ends the tile section and starts the enemy section in the saved text.
    /// </summary>
    const string itsSeparatorEnemies = "[ENEMIES]";
    /// <summary>
    /// Deepest level reached by the last UpdateLinks pass, with the start tile at level 1.
    /// </summary>
    private int itsMaxLevel = 0;
    /// <summary>
    /// A position is part of the level exactly when it is a key here.
    /// </summary>
    private Dictionary<LevelCoords, Tile> itsTiles = new Dictionary<LevelCoords, Tile>();
    /// <summary>
    /// Visited set for the UpdateLinks walk; cleared at the start of every pass and then used to
    /// find tiles that were not reached.
    /// </summary>
    private HashSet<LevelCoords> itsListAlreadyDone = new HashSet<LevelCoords>();
    public KGFDelegate EventLoaded = new KGFDelegate();
    public KGFDelegate EventManualLinkAdded = new KGFDelegate();
    public KGFDelegate EventManualLinkCleared = new KGFDelegate();
    public KGFDelegate EventTileChanged = new KGFDelegate();
    public KGFDelegate EventTileAdded = new KGFDelegate();
    public KGFDelegate EventTileRemove = new KGFDelegate();
    public KGFDelegate EventEnemyChanged = new KGFDelegate();
    public KGFDelegate EventEnemyAdded = new KGFDelegate();
    public KGFDelegate EventEnemyRemove = new KGFDelegate();

    /// <summary>
    /// Per-position data. itsType and the auto link cache are recomputed by UpdateLinks, while
    /// variation, mirroring, random flags, manual links and enemy are set by callers;
    /// itsRuntimeInfo is an opaque caller slot and is not saved.
    /// </summary>
    private class Tile
    {
        public TileType itsType;
        public int itsVariation;
        public object itsRuntimeInfo;
        /// <summary>
        /// Facing in degrees about the vertical axis; 0 points along +y of the grid.
        /// </summary>
        public float itsRotation;
        public int itsRandomTilesBefore = 0;
        /// <summary>
        /// UpdateLinks leaves the type of random tiles alone so the type drawn by Randomize
        /// survives, though the pass over unreached tiles can still set it to Unknown.
        /// </summary>
        public bool itsRandom = false;
        public bool itsMirrored = false;
        public string itsEnemy = string.Empty; // id of enemy prefab

        /// <summary>
        /// Three slots indexed by the numeric value of Forward, Left and Right, with
        /// LevelCoords.zero meaning no link. Manual slots are set by callers; auto slots hold the
        /// neighbour found by UpdateLinks.
        /// </summary>
        public LevelCoords[] itsLinkManual = new LevelCoords[3], itsLinkAutoCache = new LevelCoords[3];

        /// <summary>
        /// A direction counts as linked when either its auto slot or its manual slot is filled.
        /// </summary>
        public bool GetLinked(LinkDirection theDirection)
        {
            return itsLinkAutoCache[(int)theDirection] != LevelCoords.zero || itsLinkManual[(int)theDirection] != LevelCoords.zero;
        }
    }

    /// <summary>
    /// Rebuilds the level as a two-row strip: each column x = 0, 2, 4, ... gets tiles at y = 1 and
    /// y = 2, so theCount = 6 gives three columns and six tiles. Each array drawn from must be
    /// non-empty, since Random.Range over an empty length yields index 0.
    /// </summary>
    public void GenerateRandom(int theCount, int[] theCountStraightVariations, int theVariationCombatNear, int theVariationCombatFar, string[] theEnemiesNear, string[] theEnemiesFar, ArcadeModeType theType)
    {
        const int width = 2;

        // Alternates near and far enemies in Fight mode, starting with near.
        int fightType = 0; // 0 = near, 1 = far

        // An odd count cannot fill whole columns, so it is logged and the level is left as it was,
        // without even the Clear.
        if (theCount % width != 0)
        {
            KGFDebug.LogError("theCount % " + width + " != 0");
            return;
        }

        Clear();

        // tiles
            
        LevelCoords lStart = GetFirstTilePosition();

        int lLength = theCount / width;

        for (int l = 0; l < lLength; l++)
        {
            for (int w = 0; w < width; w++)
            {
                AddTile(lStart + new LevelCoords(0, w));
            }
            // Columns are two apart on x, leaving odd x positions empty, so auto links never join
            // neighbouring columns and only the manual links below do.
            lStart = new LevelCoords(lStart.x + 2, lStart.y);
        }

        // variations

        lStart = GetFirstTilePosition();

        for (int l = 0; l < lLength; l++)
        {
            // The first column keeps its default variation; in later columns only the lower tile
            // at y = 1 gets a random straight variation and coin-flip mirroring.
            if (l > 0)
            {
                SetTileVariation(lStart + new LevelCoords(0, 0), theCountStraightVariations[UnityEngine.Random.Range(0, theCountStraightVariations.Length)]);
                SetTileMirrored(lStart + new LevelCoords(0, 0), UnityEngine.Random.value < 0.5f);
            }
            lStart = new LevelCoords(lStart.x + 2, lStart.y);
        }

        // links
        lStart = GetFirstTilePosition();

        // Each column's upper tile links into the next column's lower tile, so the loop stops one
        // column early.
        for (int l = 0; l < lLength - 1; l++)
        {
            // A draw below 0.4 links only Left, above 0.6 only Right, and from 0.4 to 0.6 both,
            // forming a fork; e.g. 0.5 passes both tests.
            float lDirKind = UnityEngine.Random.value;

            if (lDirKind < 0.6f)
            {
                // On the first link into a column the target is still Unknown, so the public
                // SetManualLink takes the override path and sets its rotation to 0; a second link
                // in the same column takes the plain path.
                SetManualLink(lStart + new LevelCoords(0, 1), LinkDirection.Left, lStart + new LevelCoords(2, 0), LinkDirection.Input);
            }
            if (lDirKind > 0.4f)
            {
                SetManualLink(lStart + new LevelCoords(0, 1), LinkDirection.Right, lStart + new LevelCoords(2, 0), LinkDirection.Input);
            }
            lStart = new LevelCoords(lStart.x + 2, lStart.y);
        }
        
        if (theType != ArcadeModeType.Run)
        {
            // enemies
            for (int l = 1; l < lLength; l++)
            {
                if (theType == ArcadeModeType.Mix)
                {
                    // In Mix mode only columns whose index is a multiple of 4 can get a fight,
                    // e.g. columns 4 and 8 of a 10-column level.
                    if (l < 2) continue;
                    if (l%4 != 0) continue;
                }

                float lEnemyKind = UnityEngine.Random.value;

                // Fights go on the lower tile of column l, at x = 2l and y = 1, and the combat
                // variation replaces the straight variation set earlier.
                LevelCoords lPos = GetFirstTilePosition() + new LevelCoords(l * 2, 0);

                if (theType == ArcadeModeType.Mix)
                {
                    // 40% near, 40% far, and the remaining 20% leave the column without an enemy.
                    if (lEnemyKind < 0.4f)
                    {
                        int lIndex = UnityEngine.Random.Range(0, theEnemiesNear.Length);
                        SetTileVariation(lPos, theVariationCombatNear);
                        SetTileEnemy(lPos, theEnemiesNear[lIndex]);
                    }
                    else if (lEnemyKind < 0.8f)
                    {
                        int lIndex = UnityEngine.Random.Range(0, theEnemiesFar.Length);
                        SetTileVariation(lPos, theVariationCombatFar);
                        SetTileEnemy(lPos, theEnemiesFar[lIndex]);
                    }
                }
                else
                {
                    if (fightType == 0)
                    {
                        int lIndex = UnityEngine.Random.Range(0, theEnemiesNear.Length);
                        SetTileVariation(lPos, theVariationCombatNear);
                        SetTileEnemy(lPos, theEnemiesNear[lIndex]);
                        fightType = 1;
                    }
                    else
                    {
                        int lIndex = UnityEngine.Random.Range(0, theEnemiesFar.Length);
                        SetTileVariation(lPos, theVariationCombatFar);
                        SetTileEnemy(lPos, theEnemiesFar[lIndex]);
                        fightType = 0;
                    }
                }
            }
        }
    }

    /// <summary>
    /// Requires the tile to exist, since the dictionary indexer throws otherwise. An empty new id
    /// fires a removal, an empty old id an add, and anything else a change; the same id fires
    /// nothing. Events fire before the field is written, so listeners still read the old id.
    /// </summary>
    public void SetTileEnemy(LevelCoords thePosition, string theEnemyID)
    {
        Tile lTile = itsTiles[thePosition];
        if (theEnemyID != lTile.itsEnemy)
        {
            if (theEnemyID == string.Empty)
            {
                OnEnemyRemove(new EnemyChangeEventArgs(thePosition, theEnemyID));
            }
            else if (lTile.itsEnemy == string.Empty)
            {
                OnEnemyAdd(new EnemyChangeEventArgs(thePosition, theEnemyID));
            }
            else
            {
                OnEnemyChanged(new EnemyChangeEventArgs(thePosition, theEnemyID));
            }
            lTile.itsEnemy = theEnemyID;
        }
    }

    public string GetTileEnemy(LevelCoords thePosition, int theIndex)
    {
        return itsTiles[thePosition].itsEnemy;
    }

    /// <summary>
    /// Keys are copied first because entries are removed inside the loop. A tile with an enemy
    /// fires the enemy removal before the tile removal; the closing UpdateLinks finds no start tile
    /// and leaves the max level at 0.
    /// </summary>
    public void Clear()
    {
        foreach (var lKey in new List<LevelCoords>(itsTiles.Keys))
        {
            if (itsTiles[lKey].itsEnemy != string.Empty)
            {
                OnEnemyRemove(new EnemyChangeEventArgs(lKey, string.Empty));
            }
            OnTileRemove(new TileChangeEventArgs(lKey));
            itsTiles.Remove(lKey);
        }
        UpdateLinks();
    }

    /// <summary>
    /// Returns a snapshot, so callers can add or remove tiles while looping over it.
    /// </summary>
    public LevelCoords[] GetAllTiles()
    {
        return (new List<LevelCoords>(itsTiles.Keys)).ToArray();
    }

    public float GetTileRotation(LevelCoords thePosition)
    {
        return itsTiles[thePosition].itsRotation;
    }

    /// <summary>
    /// Positions without a tile are ignored.
    /// </summary>
    public void SetTileInfo(LevelCoords thePosition, object theTileInfo)
    {
        if (itsTiles.ContainsKey(thePosition))
        {
            itsTiles[thePosition].itsRuntimeInfo = theTileInfo;
        }
    }

    /// <summary>
    /// A missing position is logged, and the dictionary indexer then throws.
    /// </summary>
    public object GetTileInfo(LevelCoords thePosition)
    {
        if (!itsTiles.ContainsKey(thePosition))
        {
            Debug.LogError("Not existant key :" + thePosition);
        }
        return itsTiles[thePosition].itsRuntimeInfo;
    }

    /// <summary>
    /// Duplicates are ignored. Links are recomputed before the add event, so listeners already see
    /// the new tile's type and rotation; a tile not reachable from (0,1) starts out Unknown.
    /// </summary>
    public void AddTile(LevelCoords thePosition)
    {
        if (!itsTiles.ContainsKey(thePosition))
        {
            itsTiles[thePosition] = new Tile();
            UpdateLinks();
            OnTileAdd(new TileChangeEventArgs(thePosition));
        }
    }

    /// <summary>
    /// Removal events fire while the tile is still in the dictionary, tile first and then enemy;
    /// the relink afterwards can turn tiles reachable only through this one into Unknown.
    /// </summary>
    public void RemoveTile(LevelCoords thePosition)
    {
        if (itsTiles.ContainsKey(thePosition))
        {
            OnTileRemove(new TileChangeEventArgs(thePosition));
            if (itsTiles[thePosition].itsEnemy != string.Empty)
            {
                OnEnemyRemove(new EnemyChangeEventArgs(thePosition, string.Empty));
            }
            itsTiles.Remove(thePosition);
            UpdateLinks();
        }
    }

    public bool HasTile(LevelCoords thePosition)
    {
        return itsTiles.ContainsKey(thePosition);
    }

    /// <summary>
    /// Requires the tile to exist. Only the flag changes here; the type is drawn later by
    /// Randomize.
    /// </summary>
    public void SetTileRandom(LevelCoords thePosition, bool theRandom)
    {
        itsTiles[thePosition].itsRandom = theRandom;
        OnTileChanged(new TileChangeEventArgs(thePosition));
    }

    public bool GetTileRandom(LevelCoords thePosition)
    {
        return HasTile(thePosition) ? itsTiles[thePosition].itsRandom : false;
    }

    /// <summary>
    /// Stored per tile, copied into each TileNext leaving it and saved, with no event fired.
    /// </summary>
    public void SetRandomTilesBefore(LevelCoords thePosition, int theRandomTiles)
    {
        itsTiles[thePosition].itsRandomTilesBefore = theRandomTiles;
    }

    public int GetRandomTilesBefore(LevelCoords thePosition)
    {
        return itsTiles[thePosition].itsRandomTilesBefore;
    }

    /// <summary>
    /// Orders a requested link so it runs from an output side into an input side. If exactly one
    /// tile is Unknown, the link goes from the known tile, with its direction, to the Unknown one
    /// and sets that tile's rotation; if both are known, exactly one side must be Input and the
    /// link runs from the other side into it, keeping rotations. Any other case returns false.
    /// </summary>
    public bool SetManualLink(LevelCoords thePosition1, LinkDirection theDir1, LevelCoords thePosition2, LinkDirection theDir2)
    {
        if (thePosition1 == thePosition2 && theDir1 == theDir2) return false;

        // autocorrect holes
        if (itsTiles.ContainsKey(thePosition1) && itsTiles.ContainsKey(thePosition2))
        {
            bool lUnknown1 = GetTileType(thePosition1) == TileType.Unknown;
            bool lUnknown2 = GetTileType(thePosition2) == TileType.Unknown;

            if (lUnknown1 && lUnknown2) return false;

            if (lUnknown1)
            {
                SetManualLink(thePosition2, theDir2, thePosition1, theDir1, true);
                return true;
            }
            if (lUnknown2)
            {
                SetManualLink(thePosition1, theDir1, thePosition2, theDir2, true);
                return true;
            }
            if (theDir1 == LinkDirection.Input && theDir2 != LinkDirection.Input)
            {
                SetManualLink(thePosition2, theDir2, thePosition1, theDir1, false);
                return true;
            }
            if (theDir1 != LinkDirection.Input && theDir2 == LinkDirection.Input)
            {
                SetManualLink(thePosition1, theDir1, thePosition2, theDir2, false);
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// Output directions are answered from the tile's own manual slot, while Input asks whether any
    /// tile's manual link points here; auto links are not counted.
    /// </summary>
    public bool GetHasLink(LevelCoords thePosition, LinkDirection theDir)
    {
        if (itsTiles.ContainsKey(thePosition))
        {
            if (theDir != LinkDirection.Input)
            {
                return itsTiles[thePosition].itsLinkManual[(int)theDir] != LevelCoords.zero;
            }
            else
            {
                LevelCoords lPosFrom;
                LinkDirection lDirFrom;
                return GetReceivesLinkFrom(thePosition, theDir, out lPosFrom, out lDirFrom);
            }
        }
        return false;
    }

    /// <summary>
    /// Clearing Input clears the first manual link found that targets this tile, so with several
    /// incoming links one call removes only one of them.
    /// </summary>
    public void ClearLink(LevelCoords thePosition, LinkDirection theDir)
    {
        if (itsTiles.ContainsKey(thePosition))
        {
            if (theDir != LinkDirection.Input)
            {
                // The old target is read before zeroing so the cleared event can report it; links
                // are recomputed before the event fires.
                LevelCoords lTo = itsTiles[thePosition].itsLinkManual[(int)theDir];
                itsTiles[thePosition].itsLinkManual[(int)theDir] = LevelCoords.zero;
                UpdateLinks();
                OnManualLinkClear(new LinkEventArgs(thePosition, theDir, lTo, LinkDirection.Input));
            }
            else
            {
                // find link to existing tile
                LevelCoords lPosFrom;
                LinkDirection lDirFrom;
                if (GetReceivesLinkFrom(thePosition, theDir, out lPosFrom, out lDirFrom))
                {
                    ClearLink(lPosFrom, lDirFrom);
                }
            }
        }
    }

    /// <summary>
    /// Positions without a tile are ignored; the change event fires even if the value is unchanged.
    /// </summary>
    public void SetTileVariation(LevelCoords thePosition, int theVariation)
    {
        if (itsTiles.ContainsKey(thePosition))
        {
            itsTiles[thePosition].itsVariation = theVariation;
            OnTileChanged(new TileChangeEventArgs(thePosition));
        }
    }

    /// <summary>
    /// Returns 0 for missing or Unknown tiles and -1 for random tiles; otherwise the stored value.
    /// </summary>
    public int GetTileVariation(LevelCoords thePosition)
    {
        if (!itsTiles.ContainsKey(thePosition) || GetTileType(thePosition) == TileType.Unknown)
        {
            return 0;
        }
        if (itsTiles.ContainsKey(thePosition))
        {
            if (itsTiles[thePosition].itsRandom)
            {
                return -1;
            }
            return itsTiles[thePosition].itsVariation;
        }
        return 0;
    }

    public void SetTileMirrored(LevelCoords thePos, bool theValue)
    {
        if (itsTiles.ContainsKey(thePos))
        {
            itsTiles[thePos].itsMirrored = theValue;
            OnTileChanged(new TileChangeEventArgs(thePos));
        }
    }

    /// <summary>
    /// Mirroring is reported only for Straight tiles; other types give false even with the flag
    /// set.
    /// </summary>
    public bool GetTileMirrored(LevelCoords thePos)
    {
        if (itsTiles.ContainsKey(thePos) && GetTileType(thePos) == TileType.Straight)
        {
            return itsTiles[thePos].itsMirrored;
        }
        return false;
    }

    /// <summary>
    /// Expects one tile per line as x,y,variation, then three link x,y pairs, then rotation,
    /// mirrored and, in later saves, random and random tiles before. Then comes the separator,
    /// then lines of x,y,enemy, where lines starting with # are skipped. The parse uses the
    /// current culture, as Serialize does. Malformed lines throw.
    /// </summary>
    public void Deserialize(string theSave)
    {
        // Clear fires removal events for the old level first; the new tiles are then written
        // straight into the dictionary, with no events until links are computed.
        Clear();

        using (StringReader reader = new StringReader(theSave))
        {
            while (true)
            {
                string lLine = reader.ReadLine();
                if (lLine == null) break;
                if (lLine == itsSeparatorEnemies) break;
                
                string[] split = lLine.Split(',');
                // Coordinates are parsed as floats and rounded to a grid cell, and a repeated
                // position overwrites the earlier line.
                LevelCoords pos = new LevelCoords(float.Parse(split[0]), float.Parse(split[1]));
                Tile t = new Tile();
                t.itsVariation = int.Parse(split[2]);
                t.itsLinkManual[0] = new LevelCoords(float.Parse(split[3]), float.Parse(split[4]));
                t.itsLinkManual[1] = new LevelCoords(float.Parse(split[5]), float.Parse(split[6]));
                t.itsLinkManual[2] = new LevelCoords(float.Parse(split[7]), float.Parse(split[8]));
                t.itsRotation = float.Parse(split[9]);
                t.itsMirrored = bool.Parse(split[10]);
                // Lines with 11 fields keep the Tile defaults of not random and 0 tiles before; a
                // line with exactly 12 fields also skips both.
                if (split.Length > 12)
                {
                    t.itsRandom = bool.Parse(split[11]);
                    t.itsRandomTilesBefore = int.Parse(split[12]);
                }

                itsTiles[pos] = t;
            }
            while (true)
            {
                string lLine = reader.ReadLine();
                if (lLine == null) break;
                // Lines starting with # are skipped only in the enemy section.
                if (lLine.Trim().StartsWith("#")) continue;

                string[] split = lLine.Split(',');
                LevelCoords pos = new LevelCoords(float.Parse(split[0]), float.Parse(split[1]));
                if (itsTiles.ContainsKey(pos))
                {
                    Tile lTile = itsTiles[pos];
                    lTile.itsEnemy = split[2];
                }
                else
                {
                    Debug.LogError("Enemy on coordinates without tile:" + pos);
                }
            }

            // A single link pass for the whole level runs before any add event, so listeners see
            // computed types; manual links to missing tiles are zeroed here when the walk reaches
            // their source.
            UpdateLinks();

            foreach (var lPos in itsTiles.Keys)
            {
                OnTileAdd(new TileChangeEventArgs(lPos));

                Tile lTile = itsTiles[lPos];
                if (lTile.itsEnemy != string.Empty)
                {
                    OnEnemyAdd(new EnemyChangeEventArgs(lPos, lTile.itsEnemy));
                }

                foreach (LinkDirection lDirFrom in Enum.GetValues(typeof(LinkDirection)))
                {
                    // Only directions with a slot in the three-entry manual array are reported; a
                    // direction numbered 3 or higher is skipped.
                    if ((int)lDirFrom >= lTile.itsLinkManual.Length) continue;
                    LevelCoords lLink = lTile.itsLinkManual[(int)lDirFrom];
                    if (lLink != LevelCoords.zero)
                    {
                        // The event carries the source direction in both direction fields, since
                        // tiles do not store the target's entry direction.
                        OnManualLinkCreated(new LinkEventArgs(lPos, lDirFrom, lLink, lDirFrom));
                    }
                }
            }

            KGFDebug.Log("Loaded from:" + theSave);
        }

        // Random tiles get their types only after the add events and Randomize fires no change
        // events, so listeners see the drawn random types only from EventLoaded on.
        Randomize();
        
        OnLevelLoaded();
    }

    /// <summary>
    /// Writes each tile as 13 comma-separated fields, then the separator line, then one x,y,enemy
    /// line per tile with an enemy. Type, auto links and runtime info are not written; Deserialize
    /// rebuilds types with UpdateLinks. For example, a plain tile at (2,1) with variation 3 and no
    /// links becomes 2,1,3,0,0,0,0,0,0,0,False,False,0.
    /// </summary>
    public string Serialize()
    {
        using (StringWriter writer = new StringWriter())
        {
            foreach (LevelCoords key in itsTiles.Keys)
            {
                writer.Write("" + key.x);
                writer.Write("," + key.y);
                Tile lTile = itsTiles[key];
                writer.Write("," + lTile.itsVariation);
                for (int i = 0; i < lTile.itsLinkManual.Length; i++)
                {
                    writer.Write("," + lTile.itsLinkManual[i].x);
                    writer.Write("," + lTile.itsLinkManual[i].y);
                }
                // Rotation and the flags use default ToString under the current culture; bools
                // come out as True or False, which bool.Parse reads back.
                writer.Write("," + lTile.itsRotation);
                writer.Write("," + lTile.itsMirrored);
                writer.Write("," + lTile.itsRandom);
                writer.Write("," + lTile.itsRandomTilesBefore);
                writer.WriteLine();
            }

            writer.WriteLine(itsSeparatorEnemies);

            foreach (LevelCoords key in itsTiles.Keys)
            {
                Tile lTile = itsTiles[key];
                if (lTile.itsEnemy != string.Empty)
                {
                    writer.Write("" + key.x);
                    writer.Write("," + key.y);
                    writer.Write("," + lTile.itsEnemy);
                    writer.WriteLine();
                }
            }
            return writer.ToString();
        }
    }

    /// <summary>
    /// Missing keys are logged, and the dictionary indexer then throws.
    /// </summary>
    public TileType GetTileType(LevelCoords theKey)
    {
        if (!itsTiles.ContainsKey(theKey))
        {
            Debug.LogError("Not existant key :" + theKey);
        }
        return itsTiles[theKey].itsType;
    }

    /// <summary>
    /// Gives each random tile Left, Right or Straight with chance 1/3 each, leaving rotation and
    /// links as they are and firing no events.
    /// </summary>
    public void Randomize()
    {
        KGFDebug.Log("Randomize()");
        foreach (Tile lTile in itsTiles.Values)
        {
            if (lTile.itsRandom)
            {
                KGFDebug.Log(" - found random");
                TileType[] lTilePool = new[] { TileType.Left, TileType.Right, TileType.Straight };
                TileType lNewType = lTilePool[UnityEngine.Random.Range(0, lTilePool.Length)];
                lTile.itsType = lNewType;
            }
        }
    }

    /// <summary>
    /// Fixed start of the walk; the parameterless UpdateLinks uses the same (0,1) directly, so both
    /// must change together.
    /// </summary>
    public LevelCoords GetFirstTilePosition()
    {
        return new LevelCoords(0, 1);
    }

    /// <summary>
    /// Key zero is a virtual entry before the level and returns one Forward step into (0,1). For a
    /// real tile manual links come before auto links, so a direction with both a manual link and a
    /// neighbour appears twice; unknown keys give an empty array.
    /// </summary>
    public TileNext[] GetNextTiles(LevelCoords theKey)
    {
        List<TileNext> lNextTiles = new List<TileNext>();
        if (theKey == LevelCoords.zero)
        {
            lNextTiles.Add(new TileNext(LinkDirection.Forward, new LevelCoords(0, 1)));
        }
        else if (itsTiles.ContainsKey(theKey))
        {
            Tile lTile = itsTiles[theKey];
            for (int i = 0; i < 3; i++)
            {
                if (lTile.itsLinkManual[i] != LevelCoords.zero)
                {
                    lNextTiles.Add(new TileNext((LinkDirection)i, lTile.itsLinkManual[i], lTile.itsRandomTilesBefore));
                }
            }
            for (int i = 0; i < 3; i++)
            {
                if (lTile.itsLinkAutoCache[i] != LevelCoords.zero)
                {
                    lNextTiles.Add(new TileNext((LinkDirection)i, lTile.itsLinkAutoCache[i], lTile.itsRandomTilesBefore));
                }
            }
        }
        return lNextTiles.ToArray();
    }

    /// <summary>
    /// Reflects the last UpdateLinks pass; a straight chain of five tiles from the start gives 5.
    /// </summary>
    public int GetMaxLevel()
    {
        return itsMaxLevel;
    }

    /// <summary>
    /// Writes the link into the source's manual slot. With theOverrideInput the target's rotation
    /// is set from its entry side, Forward 180, Left 90, Right -90, Input 0, and the walk reads
    /// this rotation when it enters the target through this manual link.
    /// </summary>
    private void SetManualLink(LevelCoords thePositionFrom, LinkDirection theDirectionFrom, LevelCoords thePositionTo, LinkDirection theDirectionTo, bool theOverrideInput)
    {
        KGFDebug.Log("Link:" +
            thePositionFrom + "/" + theDirectionFrom + " -> " +
            thePositionTo + "/" + theDirectionTo);

        if (itsTiles.ContainsKey(thePositionFrom) && itsTiles.ContainsKey(thePositionTo))
        {
            
            // Overwrites any earlier manual link from that side.
            itsTiles[thePositionFrom].itsLinkManual[(int)theDirectionFrom] = thePositionTo;
            if (theOverrideInput)
            {
                switch (theDirectionTo)
                {   
                    case LinkDirection.Forward:
                        itsTiles[thePositionTo].itsRotation = 180;
                        break;
                    case LinkDirection.Left:
                        itsTiles[thePositionTo].itsRotation = 90;
                        break;
                    case LinkDirection.Right:
                        itsTiles[thePositionTo].itsRotation = -90;
                        break;
                    case LinkDirection.Input:
                        itsTiles[thePositionTo].itsRotation = 0;
                        break;
                }
            }
            UpdateLinks();
            OnManualLinkCreated(new LinkEventArgs(thePositionFrom, theDirectionFrom, thePositionTo, theDirectionTo));
        }
        else
        {
            Debug.LogError("could not set manual link: non existent position " + thePositionFrom);
        }
    }

    /// <summary>
    /// Only Input is searched; other directions return false with the outputs left at zero and
    /// Forward. Every tile's manual slots are scanned and the first match in dictionary order is
    /// returned.
    /// </summary>
    private bool GetReceivesLinkFrom(LevelCoords thePositionTo, LinkDirection theDirTo, out LevelCoords thePosFrom, out LinkDirection theDirFrom)
    {
        thePosFrom = LevelCoords.zero;
        theDirFrom = LinkDirection.Forward;
        if (theDirTo == LinkDirection.Input)
        {
            foreach (var lPosFrom in itsTiles.Keys)
            {
                Tile lTile = itsTiles[lPosFrom];
                for (int i = 0; i < lTile.itsLinkManual.Length; i++)
                {
                    if (lTile.itsLinkManual[i] == thePositionTo)
                    {
                        thePosFrom = lPosFrom;
                        theDirFrom = (LinkDirection)i;
                        return true;
                    }
                }
            }
        }
        return false;
    }

    /// <summary>
    /// Rebuilds derived data in two steps: a depth-first walk from (0,1) at level 1 and heading 0
    /// marks reachable tiles, then every unmarked tile is set to Unknown with rotation 0 and
    /// reported as changed, even if it already was Unknown.
    /// </summary>
    private void UpdateLinks()
    {
        itsListAlreadyDone.Clear();
        itsMaxLevel = 0;
        LevelCoords lStart = new LevelCoords(0, 1);
        UpdateLinks(lStart, 0f, false, 1);

        // kill orphans
        foreach (LevelCoords lKey in itsTiles.Keys)
        {
            if (!itsListAlreadyDone.Contains(lKey))
            {
                itsTiles[lKey].itsType = TileType.Unknown;
                itsTiles[lKey].itsRotation = 0;
                OnTileChanged(new TileChangeEventArgs(lKey));
            }
        }
    }

    private Tile GetTile(LevelCoords thePosition)
    {
        return itsTiles[thePosition];
    }

    /// <summary>
    /// Visits one tile reached at depth theLevel by an edge with heading theDirectionAngle in
    /// degrees.
    /// </summary>
    private void UpdateLinks(LevelCoords thePosition, float theDirectionAngle, bool theLinkIsManual, int theLevel)
    {
        if (!HasTile(thePosition)) return;

        // Max level is raised before the visited check, so a second visit along a longer path
        // still counts.
        if (itsMaxLevel < theLevel)
        {
            itsMaxLevel = theLevel;
        }
        Tile lTile = GetTile(thePosition);
        Vector3 lUnitZ = new Vector3(0, 0, 1);

        // A tile entered through a manual link keeps its stored rotation and the walk continues
        // from it; a tile entered from a neighbour takes that edge's heading. This runs before the
        // visited check, so a later auto visit can overwrite a rotation without re-walking from
        // the tile.
        if (theLinkIsManual)
        {
            theDirectionAngle = lTile.itsRotation;
        }
        else
        {
            lTile.itsRotation = theDirectionAngle;
        }

        // The visited check stops cycles, so each tile's outgoing links are walked once per pass.
        if (itsListAlreadyDone.Contains(thePosition)) return;
        itsListAlreadyDone.Add(thePosition);
        // Left is -90 and right +90 because a positive turn of +z about +y points toward +x; at
        // heading 0, forward from (0,1) is (0,2), left is (-1,1) and right is (1,1).
        float[] lRots = { 0, -90, 90 }; // forward, left, right
        LinkDirection[] lLinkDirFrom = { LinkDirection.Forward, LinkDirection.Left, LinkDirection.Right };
        for (int i = 0; i < lRots.Length; i++)
        {
            float lAngle = lRots[i];
            LinkDirection lLinkSourceDirection = lLinkDirFrom[i];

            // The rotated unit vector is rounded to one grid step; at heading 90, forward becomes
            // (1,0) and left, at angle 0, becomes (0,1).
            LevelCoords lCoordRelative = WorldToLevel(Quaternion.
                AngleAxis(theDirectionAngle + lAngle, new Vector3(0, 1, 0)) * lUnitZ);
            // The auto slot is emptied first so a neighbour removed since the last pass no longer
            // counts.
            lTile.itsLinkAutoCache[(int)lLinkSourceDirection] = LevelCoords.zero;

            LevelCoords lPosNext = thePosition + lCoordRelative;
            // A neighbouring tile wins over a manual link in the same direction; the manual link
            // stays stored but is not followed.
            if (HasTile(lPosNext))
            {
                UpdateLinks(lPosNext, theDirectionAngle + lAngle, false, theLevel + 1);
                lTile.itsLinkAutoCache[(int)lLinkSourceDirection] = lPosNext;
            }
            else if (lTile.itsLinkManual[(int)lLinkSourceDirection] != LevelCoords.zero)
            {
                // A manual link whose target tile is gone is dropped with no cleared event.
                if (HasTile(lTile.itsLinkManual[(int)lLinkSourceDirection]))
                {
                    UpdateLinks(lTile.itsLinkManual[(int)lLinkSourceDirection], theDirectionAngle + lAngle, true, theLevel + 1);
                }
                else
                {
                    // kill link
                    lTile.itsLinkManual[(int)lLinkSourceDirection] = LevelCoords.zero;
                }
            }
        }
        // Left and right without forward give T, forward alone Straight, one side alone Left or
        // Right, and no link End; forward together with a side link stays Unknown.
        TileType lNewType = TileType.Unknown;

        if (!lTile.GetLinked(LinkDirection.Forward) && lTile.GetLinked(LinkDirection.Left) && lTile.GetLinked(LinkDirection.Right))
        {
            lNewType = TileType.T; // ---T---
        }
        else if (lTile.GetLinked(LinkDirection.Forward) && !lTile.GetLinked(LinkDirection.Left) && !lTile.GetLinked(LinkDirection.Right))
        {
            lNewType = TileType.Straight;
        }
        else if (!lTile.GetLinked(LinkDirection.Forward) && lTile.GetLinked(LinkDirection.Left) && !lTile.GetLinked(LinkDirection.Right))
        {
            lNewType = TileType.Left;
        }
        else if (!lTile.GetLinked(LinkDirection.Forward) && !lTile.GetLinked(LinkDirection.Left) && lTile.GetLinked(LinkDirection.Right))
        {
            lNewType = TileType.Right;
        }
        else if (!lTile.GetLinked(LinkDirection.Forward) && !lTile.GetLinked(LinkDirection.Left) && !lTile.GetLinked(LinkDirection.Right))
        {
            lNewType = TileType.End;
        }

        // The start position gets Start whatever its links, unless the tile is random and keeps
        // its drawn type.
        if (thePosition == GetFirstTilePosition())
        {
            lNewType = TileType.Start;
        }

        // The change event fires whenever the computed type differs, even for random tiles that
        // keep their type; if the kept type is Unknown the rotation is reset to 0.
        if (lTile.itsType != lNewType)
        {
            if (!lTile.itsRandom)
            {
                lTile.itsType = lNewType;
            }
            if (lTile.itsType == TileType.Unknown)
            {
                lTile.itsRotation = 0;
            }
            OnTileChanged(new TileChangeEventArgs(thePosition));
        }
    }

    /// <summary>
    /// Each On method raises its event with this level as sender.
    /// </summary>
    private void OnLevelLoaded()
    {
        EventLoaded.Trigger(this, EventArgs.Empty);
    }

    private void OnTileChanged(TileChangeEventArgs theArgs)
    {
        EventTileChanged.Trigger(this, theArgs);
    }

    private void OnTileAdd(TileChangeEventArgs theArgs)
    {
        EventTileAdded.Trigger(this, theArgs);
    }

    private void OnTileRemove(TileChangeEventArgs theArgs)
    {
        EventTileRemove.Trigger(this, theArgs);
    }

    private void OnEnemyChanged(EnemyChangeEventArgs theArgs)
    {
        EventEnemyChanged.Trigger(this, theArgs);
    }

    private void OnEnemyAdd(EnemyChangeEventArgs theArgs)
    {
        EventEnemyAdded.Trigger(this, theArgs);
    }

    private void OnEnemyRemove(EnemyChangeEventArgs theArgs)
    {
        EventEnemyRemove.Trigger(this, theArgs);
    }

    private void OnManualLinkCreated(LinkEventArgs theArgs)
    {
        EventManualLinkAdded.Trigger(this, theArgs);
    }

    private void OnManualLinkClear(LinkEventArgs theArgs)
    {
        EventManualLinkCleared.Trigger(this, theArgs);
    }

    /// <summary>
    /// Grid x maps to world x and grid y to world z; world y is dropped and the other two are
    /// rounded.
    /// </summary>
    public static LevelCoords WorldToLevel(Vector3 theV) { return new LevelCoords(theV.x, theV.z); }
    /// <summary>
    /// Places tiles on the world plane y = 0.
    /// </summary>
    public static Vector3 LevelToWorld(LevelCoords theV) { return new Vector3(theV.x, 0, theV.y); }
}
