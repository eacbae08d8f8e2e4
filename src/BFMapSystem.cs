/*
 * Builds a world-map path from this object's child transforms. Children without a UISprite are
 * sorted by name: names ending "_0_0" become portal sprites, other "_0" endings become stars, and
 * every position feeds a Catmull-Rom curve. Two line renderers draw that curve. The red one gets a
 * z that grows along the path, and the plain one is slid along local z between values derived from
 * the last and current map point. On enable, sprites are marked visited up to the current world
 * and save point. Once BFGUI reports loading finished, the slide and a pulse on the current sprite
 * play.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using System.Linq;

public class BFMapSystem : MonoBehaviour
{
    public Material itsMaterial;
    public Material itsMaterialRed;
    
    public string itsNameStar;
    public string itsNamePortal;
    
    public string itsNameStarVisited;
    public string itsNamePortalVisited;
    
    public UIAtlas itsAtlas;
    
    public float itsLineWidth = 0.02f;
    
    List<Transform> itsListPortals = new List<Transform>();
    List<Transform> itsListStars = new List<Transform>();
    
    Transform[] itsTransforms;
    Vector3[] itsPoints;
    Vector3[] itsPointsSmooth;
    LineRenderer itsLR;
    LineRenderer itsLRRed;
    public Transform itsTransformBack;
    
    public float itsStepZ = 0.0001f;
    float itsStartZ = 0.1f;
    
    int itsLineHelpers = 25;
    
    Vector3 itsScaleTexture = new Vector3(30, 30, 0);
    Vector3 itsScaleTexturePortal = new Vector3(124, 108, 0) / 3;
    
    void Awake()
    {
        // GetComponentsInChildren includes this object's own transform, so it is removed. Sorting
        // is by string, so "10_0_0" comes before "2_0_0".
        List<Transform> aList = new List<Transform>(GetComponentsInChildren<Transform>());
        aList.Remove(transform);
        aList.Sort(SortByName);
        // Children that already carry a UISprite are left out of the path and the sprite lists.
        aList = new List<Transform>(FilterSprites(aList));
        
        itsTransforms = aList.ToArray();
        
        // FindSpecialPoints needs the sorted itsTransforms, and CreateSprites needs the lists it
        // fills.
        FindSpecialPoints();
        CreateSprites();
        
        itsPoints = TransformToVector3(itsTransforms);
        // The smoothed points are passed to SetSpline, which overwrites their z in place.
        KGFSplineUtil.CatmullRomEasy(itsPoints, out itsPointsSmooth, itsLineHelpers);
        SetSpline(itsPointsSmooth);
    }
    
    void Start()
    {
        // Subscribes in Start because the BFGUI object is looked up through KGFAccessor.
        KGFAccessor.GetObject<BFGUI>().EventLoadingFinished += OnLoadingFinished;
    }
    
    void OnLoadingFinished(object theSender, EventArgs theArgs)
    {
        // An inactive map skips the animation. OnEnable parks the line at the start value instead.
        if(gameObject.activeInHierarchy)
        {
            StartAnimation();
        }
    }
    
    float itsAnimationFrom;
    float itsAnimationTo;
    
    /// <summary>
    /// Unity calls OnEnable after Awake, so itsLR already exists. World 0 is passed as the last
    /// world, so the slide starts at "0_0_0".
    /// </summary>
    void OnEnable()
    {
        UpdateSprites(0, BFGameController.GetCurrentWorldID(), BFSavePoint.itsWorldSavePointsBefore);
        
        itsLR.transform.localPosition = new Vector3(0, 0, itsAnimationFrom);
    }
    
    /// <summary>
    /// Destroys the iTween components on all children, including inactive ones, so the looping
    /// pulse does not carry over to the next enable.
    /// </summary>
    void OnDisable()
    {
        foreach (var aAnimation in GetComponentsInChildren<iTween>(true))
        {
            Destroy(aAnimation);
        }
    }
    
    void StartAnimation()
    {
        KGFDebug.Log("Anim:" + itsAnimationFrom + "/" + itsAnimationTo);
        
        // Equal values mean nothing to slide, as at the very start of the game.
        if (itsAnimationFrom != itsAnimationTo)
        {
            itsLR.transform.localPosition = new Vector3(0, 0, itsAnimationFrom);
            
            iTween.MoveTo(itsLR.gameObject,
                iTween.Hash("position", new Vector3(0, 0, itsAnimationTo),
                "time", 1,
                "easetype", iTween.EaseType.linear,
                "islocal", true));
        }

        if (itsAnimatedGO != null)
        {
            // Scales to 1.3 times and back forever. UpdateSprites resets the scale on each enable,
            // so the growth does not add up.
            iTween.ScaleTo(itsAnimatedGO,
                iTween.Hash("scale", itsAnimatedGO.transform.localScale * 1.3f,
                "time", 1f,
                "looptype", iTween.LoopType.pingPong,
                "easetype", iTween.EaseType.linear));
        }
    }
    
    /// <summary>
    /// "_0_0" is tested first because those names also end in "_0".
    /// </summary>
    void FindSpecialPoints()
    {
        itsListPortals.Clear();
        itsListStars.Clear();
        
        for(int i = 0; i < itsTransforms.Length; i++)
        {
            Transform aT = itsTransforms[i];
            if(aT.name.EndsWith("_0_0"))
            {
                itsListPortals.Add(aT);
            }
            else if(aT.name.EndsWith("_0"))
            {
                itsListStars.Add(aT);
            }
        }
    }
    
    GameObject itsAnimatedGO;
    
    void UpdateSprites(int theWorldLast, int theWorld, int theSavePoint)
    {
        // Both values stay 0 when no name matches.
        itsAnimationFrom = itsAnimationTo = 0;
        
        string aStringLast = string.Format("{0}_0_0", theWorldLast);
        // World 2, save point 3 gives "2_3_0".
        string aString = string.Format("{0}_{1}_0", theWorld, theSavePoint);
        
        KGFDebug.Log("Current world pos:" + aString);
        
        bool aIsBehind = false;
        
        for(int i = 0; i < itsTransforms.Length; i++)
        {
            UISprite aSprite = itsTransforms[i].GetComponent<UISprite>();
            if(aSprite != null)
            {
                if(itsTransforms[i].name.EndsWith("_0_0"))
                {
                    aSprite.transform.localScale = itsScaleTexturePortal;
                    // aIsBehind turns true only after the current entry, so every sprite up to and
                    // including it gets a visited name, and the rest get plain names.
                    if(aIsBehind)
                    {
                        aSprite.spriteName = itsNamePortal;
                    }
                    else
                    {
                        aSprite.spriteName = itsNamePortalVisited;
                    }
                }
                else
                {
                    aSprite.transform.localScale = itsScaleTexture;
                    if(aIsBehind)
                    {
                        aSprite.spriteName = itsNameStar;
                    }
                    else
                    {
                        aSprite.spriteName = itsNameStarVisited;
                    }
                }
            }
            
            // Whole names are matched, so "1_0_0" does not also match "11_0_0".
            if(itsTransforms[i].name == aStringLast)
            {
                // The z step per control point is itsLineHelpers times the per-vertex step. Index
                // 4 gives 4*0.0001*25+0.1 = 0.11.
                itsAnimationFrom = i * itsStepZ * itsLineHelpers + itsStartZ;
            }
            if(itsTransforms[i].name == aString)
            {
                KGFDebug.Log("Found:" + itsTransforms[i].gameObject.name);
                itsAnimatedGO = itsTransforms[i].gameObject;
                aIsBehind = true;
                itsAnimationTo = i * itsStepZ * itsLineHelpers + itsStartZ;
            }
        }
        
        // World 0 at save point 0 has nothing to animate, so both values reset to 0.
        if(theWorld == 0 && theSavePoint == 0)
        {
            itsAnimationFrom = itsAnimationTo = 0;
        }
    }
    
    /// <summary>
    /// Adds sprites to the filtered children. Portals and stars use different names and scales.
    /// </summary>
    void CreateSprites()
    {
        for (int i = 0; i < itsListPortals.Count; i++)
        {
            UISprite aS = itsListPortals[i].gameObject.AddComponent<UISprite>();
            aS.atlas = itsAtlas;
            aS.spriteName = itsNamePortal;
            aS.transform.localScale = itsScaleTexturePortal;
        }

        for (int i = 0; i < itsListStars.Count; i++)
        {
            UISprite aS = itsListStars[i].gameObject.AddComponent<UISprite>();
            aS.atlas = itsAtlas;
            aS.spriteName = itsNameStar;
            aS.transform.localScale = itsScaleTexture;
        }
    }
    
    /// <summary>
    /// Local positions are used because both line renderers draw in local space as children at the
    /// origin.
    /// </summary>
    Vector3[] TransformToVector3(Transform[] theList)
    {
        List<Vector3> aListPos = new List<Vector3>();
        for (int i = 0; i < theList.Length; i++)
        {
            aListPos.Add(theList[i].localPosition);
        }
        return aListPos.ToArray();
    }
    
    /// <summary>
    /// The renderers are created once and reused on later calls.
    /// </summary>
    void SetSpline(Vector3[] thePoints)
    {
        if (itsLR == null)
        {
            itsLR = new GameObject("LR").AddComponent<LineRenderer>();
            itsLR.transform.parent = transform;
            itsLR.material = itsMaterial;
            itsLR.useWorldSpace = false;
            itsLR.transform.localPosition = Vector3.zero;
            itsLR.transform.localScale = Vector3.one;
            itsLR.gameObject.layer = gameObject.layer;
        }
        if (itsLRRed == null)
        {
            itsLRRed = new GameObject("LRRed").AddComponent<LineRenderer>();
            itsLRRed.transform.parent = transform;
            itsLRRed.material = itsMaterialRed;
            itsLRRed.useWorldSpace = false;
            itsLRRed.transform.localPosition = Vector3.zero;
            itsLRRed.transform.localScale = Vector3.one;
            itsLRRed.gameObject.layer = gameObject.layer;
        }

        itsLR.SetVertexCount(thePoints.Length);
        itsLR.SetWidth(itsLineWidth, itsLineWidth);
        
        itsLRRed.SetVertexCount(thePoints.Length);
        itsLRRed.SetWidth(itsLineWidth, itsLineWidth);
        

        for (int i = 0; i < thePoints.Length; i++)
        {
            // The plain line takes the point before its z is replaced. The red line then gets z =
            // i*itsStepZ + itsStartZ.
            itsLR.SetPosition(i, thePoints[i]);

            thePoints[i].z = (i * itsStepZ) + itsStartZ;
            itsLRRed.SetPosition(i, thePoints[i]);
        }

        // With 100 points, aMaxZ is 0.1+100*0.0001 = 0.11, and the backdrop sits at 0.22, beyond
        // every red vertex.
        float aMaxZ = itsStartZ + thePoints.Length * itsStepZ;
        itsTransformBack.localPosition = new Vector3(0, 0, aMaxZ * 2);
    }
    
    int SortByName(Transform theT1, Transform theT2)
    {
        return theT1.name.CompareTo(theT2.name);
    }
    
    /// <summary>
    /// Lazily yields only transforms without a UISprite, keeping their order.
    /// </summary>
    IEnumerable<Transform> FilterSprites(IEnumerable<Transform> theList)
    {
        foreach (Transform t in theList)
        {
            if(t.GetComponent<UISprite>() == null)
            {
                yield return t;
            }
        }
    }
}
