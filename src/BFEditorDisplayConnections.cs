/*
 * Draws editor line renderers for manual links between level tiles and keeps them in step with a
 * BFLevel through its events. An added link builds a curved line, a cleared link destroys the
 * matching one, and a removed tile destroys every line touching it. Each line is stored with its
 * source coordinate, source link direction and target coordinate, so an event can find it again.
 * SetLevel must run before any of this, and it detaches the previous level's handlers.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class BFEditorDisplayConnections : MonoBehaviour
{
    public Material itsMaterialLR;
    
    /// <summary>
    /// Pairs the GameObject to destroy with the key (from, direction, to) that a cleared-link event
    /// is matched against.
    /// </summary>
    class Connection
    {
        public readonly BFLevel.LevelCoords itsFrom;
        public readonly BFLevel.LevelCoords itsTo;
        public readonly GameObject itsGO;
        public readonly LinkDirection itsDirFrom;
        
        public Connection(GameObject theGO, BFLevel.LevelCoords theFrom, LinkDirection theDirFrom, BFLevel.LevelCoords theTo)
        {
            itsFrom = theFrom;
            itsTo = theTo;
            itsGO = theGO;
            itsDirFrom = theDirFrom;
        }
    }
    
    List<Connection> itsConnections = new List<Connection>();
    
    /// <summary>
    /// Yaw offset in degrees added to the source tile's rotation. For example, a tile turned 90
    /// with a Left link exits at 0. Directions not listed give 0.
    /// </summary>
    float GetLinkDirToRot(LinkDirection theDir)
    {
        switch(theDir)
        {
            case LinkDirection.Forward:
                return 0;
            case LinkDirection.Left:
                return -90;
            case LinkDirection.Right:
                return 90;
            case LinkDirection.Input:
                return 180;
        }
        return 0;
    }
    
    BFLevel itsLevel;
    
    public string itsLayerEditorName = "Editor";
    
    /// <summary>
    /// Handlers are taken off the old level first, so it no longer adds or removes lines here.
    /// </summary>
    public void SetLevel(BFLevel theLevel)
    {
        if(itsLevel != null)
        {
            itsLevel.EventTileRemove -= OnTileRemove;
            itsLevel.EventManualLinkAdded -= OnManualLinkAdded;
            itsLevel.EventManualLinkCleared -= OnManualLinkCleared;
            // The old level's lines go with it.
            foreach (BFLevel.LevelCoords aPos in itsLevel.GetAllTiles())
            {
                RemoveConnections(aPos);
            }
        }
        
        itsLevel = theLevel;
        
        itsLevel.EventTileRemove += OnTileRemove;
        itsLevel.EventManualLinkAdded += OnManualLinkAdded;
        itsLevel.EventManualLinkCleared += OnManualLinkCleared;
    }
    
    /// <summary>
    /// The cast expects the level to send LinkEventArgs with this event.
    /// </summary>
    void OnManualLinkAdded(object theSender, EventArgs theArgs)
    {
        BFLevel.LinkEventArgs aLinkArgs = (BFLevel.LinkEventArgs)theArgs;
        AddConnection(aLinkArgs.itsFrom, aLinkArgs.itsDirFrom, aLinkArgs.itsTo);
    }
    
    void OnManualLinkCleared(object theSender, EventArgs theArgs)
    {
        BFLevel.LinkEventArgs aLinkArgs = (BFLevel.LinkEventArgs)theArgs;
        RemoveConnection(aLinkArgs.itsFrom, aLinkArgs.itsDirFrom, aLinkArgs.itsTo);
    }
    
    void OnTileRemove(object theSender, EventArgs theArgs)
    {
        BFLevel.TileChangeEventArgs aTileChangeArgs = (BFLevel.TileChangeEventArgs)theArgs;
        RemoveConnections(aTileChangeArgs.itsPosition);
    }
    
    void AddConnection(BFLevel.LevelCoords thePositionFrom, LinkDirection theDirFrom, BFLevel.LevelCoords thePositionTo)
    {
        float aRotationFrom = itsLevel.GetTileRotation(thePositionFrom);
        // Unit forward (0,0,1) is turned about Y by tile rotation plus link offset, then halved to
        // reach from tile centre to edge. Rotation 0 with Right gives (0.5,0,0).
        Vector3 aDirFrom = Quaternion.AngleAxis(aRotationFrom + GetLinkDirToRot(theDirFrom), new Vector3(0, 1, 0)) * new Vector3(0, 0, 1) / 2;
        
  
        float aRotationTo = itsLevel.GetTileRotation(thePositionTo);
        // The target uses only its own rotation, and the point is subtracted below, so the line
        // ends half a unit behind the target's centre, opposite its facing.
        Vector3 aDirTo = Quaternion.AngleAxis(aRotationTo, new Vector3(0, 1, 0)) * new Vector3(0, 0, 1) / 2;
        
        // Unit direction from source to target in world space. It pulls the inner control points
        // toward each other.
        Vector3 aDelta = (BFLevel.LevelToWorld(thePositionTo - thePositionFrom)).normalized;
        
        List<Vector3> aPoints = new List<Vector3>();
        // Four control points: the source exit edge, one more half unit along the exit plus a step
        // toward the target, the mirror of that near the target, and the target entry edge. The
        // (0.5,0,0.5) offset centres on the tile, and the y of 2 lifts the line above it.
        aPoints.Add(BFLevel.LevelToWorld(thePositionFrom) + new Vector3(0.5f, 0, 0.5f) + new Vector3(0, 2, 0) + aDirFrom);
        aPoints.Add(BFLevel.LevelToWorld(thePositionFrom) + new Vector3(0.5f, 0, 0.5f) + new Vector3(0, 2, 0) + aDirFrom * 2 + aDelta);
        aPoints.Add(BFLevel.LevelToWorld(thePositionTo) + new Vector3(0.5f, 0, 0.5f) + new Vector3(0, 2, 0) - aDirTo * 2 - aDelta);
        aPoints.Add(BFLevel.LevelToWorld(thePositionTo) + new Vector3(0.5f, 0, 0.5f) + new Vector3(0, 2, 0) - aDirTo);
        
        Vector3[] aPointsSmooth = aPoints.ToArray();
        // The four points are smoothed into a Catmull-Rom curve, which becomes the line's
        // vertices.
        KGFSplineUtil.CatmullRomEasy(aPoints.ToArray(), out aPointsSmooth, 20);
        
        GameObject aLRGO = new GameObject("Connection");
        LineRenderer aLR = aLRGO.AddComponent<LineRenderer>();
        aLR.SetVertexCount(aPointsSmooth.Length);
        for (int i = 0; i < aPointsSmooth.Length; i++)
        {
            aLR.SetPosition(i, aPointsSmooth[i]);
        }
        aLR.SetWidth(0.1f, 0.1f);
        
        aLR.material = itsMaterialLR;
		
        aLR.castShadows = false;
        aLR.receiveShadows = false;
        // Parenting under this object keeps every line grouped under the display.
        aLR.transform.parent = transform;
 
        KGFUtility.SetLayerRecursively (aLR.gameObject, itsLayerEditorName);
        
        itsConnections.Add(new Connection(aLRGO, thePositionFrom, theDirFrom, thePositionTo));
    }
    
    /// <summary>
    /// Scans from the end and destroys only the first match. If the same link was added twice, the
    /// other copies stay.
    /// </summary>
    void RemoveConnection(BFLevel.LevelCoords theFrom, LinkDirection theDirFrom, BFLevel.LevelCoords theTo)
    {
        for(int i = itsConnections.Count - 1; i >= 0; i--)
        {
            Connection aC = itsConnections[i];
            if(aC.itsFrom == theFrom && aC.itsTo == theTo && aC.itsDirFrom == theDirFrom)
            {
                Destroy(aC.itsGO);
                itsConnections.RemoveAt(i);
                break;
            }
        }
    }
    
    /// <summary>
    /// Walks backward so RemoveAt does not shift unvisited entries. It destroys every line with the
    /// tile at either end.
    /// </summary>
    void RemoveConnections(BFLevel.LevelCoords theParticipant)
    {
        for(int i = itsConnections.Count - 1; i >= 0; i--)
        {
            Connection aC = itsConnections[i];
            if(aC.itsFrom == theParticipant || aC.itsTo == theParticipant)
            {
                Destroy(aC.itsGO);
                itsConnections.RemoveAt(i);
            }
        }
    }
}
