/*
 * Shows a value from -1 to 1 as a row of quads built as children of this object. Generate destroys
 * the existing children and creates a front quad and a back quad for each slot. Positive slots run
 * along +x from 0; negative slots run along -x from -itsItemDistance. Only the front renderers are
 * kept in the two lists. SetValue splits the value into a positive and a negative part and makes
 * the matching fronts opaque or partly transparent. SetValueMax changes the slot count and
 * rebuilds the row.
 */
using UnityEngine;
using System.Collections.Generic;

public class KGFIndicator : MonoBehaviour, KGFIValidator
{
    public Material   itsMaterialFront;
    public Material   itsMaterialBack;
    public Mesh       itsMeshPlane;

    public int          itsItemCount        = 5;
    public float        itsItemDistance     = 1f;
    public float        itsItemScale        = 0.1f;
    public bool         itsAllowNegativeValues = true;

    List<MeshRenderer> itsItemsPositive     = new List<MeshRenderer>();
    List<MeshRenderer> itsItemsNegative     = new List<MeshRenderer>();

    void Awake()
    {
        // The front queue is higher than the back queue, so fronts draw after and over the back
        // quads at the same spot.
        itsMaterialFront.renderQueue    = 4000;
        itsMaterialBack.renderQueue     = 3000;

        Generate();
    }

    void Generate()
    {
        itsItemsPositive.Clear();
        itsItemsNegative.Clear();

        // Destroy is deferred to the end of the frame, so the old children still exist while the
        // new ones are added.
        foreach(Transform t in transform)
        {
            GameObject.Destroy(t.gameObject);
        }

        for(int i = 0; i < itsItemCount; i++)
        {
            // create positive value item

            GameObject entryFront   = new GameObject("EntryFront" + i);
            entryFront.AddComponent<MeshRenderer>().material = itsMaterialFront;
            entryFront.AddComponent<MeshFilter>().mesh      = itsMeshPlane;
            entryFront.transform.parent                     = this.transform;
            // Slot i sits at x = i * itsItemDistance. With distance 1, slot 2 is at x = 2.
            entryFront.transform.localPosition              = new Vector3(i * itsItemDistance, 0, 0);
            entryFront.transform.localEulerAngles           = Vector3.zero;
            entryFront.transform.localScale                 = Vector3.one * itsItemScale;
            entryFront.GetComponent<MeshRenderer>().castShadows         = false;
            entryFront.GetComponent<MeshRenderer>().receiveShadows      = false;

            itsItemsPositive.Add(entryFront.GetComponent<MeshRenderer>());

            // The back quad stays at the same spot with the back material and is not stored, so
            // SetValue never changes it.
            GameObject entryBack    = new GameObject("EntryBack" + i);
            entryBack.AddComponent<MeshRenderer>().material = itsMaterialBack;
            entryBack.AddComponent<MeshFilter>().mesh       = itsMeshPlane;
            entryBack.transform.parent                      = this.transform;
            entryBack.transform.localPosition               = new Vector3(i * itsItemDistance, 0, 0);
            entryBack.transform.localEulerAngles            = Vector3.zero;
            entryBack.transform.localScale                  = Vector3.one * itsItemScale;
            entryBack.GetComponent<MeshRenderer>().castShadows          = false;
            entryBack.GetComponent<MeshRenderer>().receiveShadows       = false;
        }

        // When negatives are off, the negative list stays empty and SetValueInternal returns early
        // for it.
        if(itsAllowNegativeValues)
        {
            for(int i = 0; i < itsItemCount; i++)
            {
                // create negative value item

                GameObject entryFront = new GameObject("EntryFront_" + i);
                entryFront.AddComponent<MeshRenderer>().material    = itsMaterialFront;
                entryFront.AddComponent<MeshFilter>().mesh          = itsMeshPlane;
                entryFront.transform.parent                         = this.transform;
                // Negative slots start one step left of the origin: i = 0 is at x = -1 and i = 2
                // is at x = -3 (distance 1), so they never overlap positive slot 0.
                entryFront.transform.localPosition                  = new Vector3(-1 * (i + 1) * itsItemDistance, 0, 0);
                entryFront.transform.localEulerAngles               = Vector3.zero;
                entryFront.transform.localScale                     = Vector3.one * itsItemScale;
                entryFront.GetComponent<MeshRenderer>().castShadows         = false;
                entryFront.GetComponent<MeshRenderer>().receiveShadows      = false;

                itsItemsNegative.Add(entryFront.GetComponent<MeshRenderer>());

                GameObject entryBack = new GameObject("EntryBack_" + i);
                entryBack.AddComponent<MeshRenderer>().material     = itsMaterialBack;
                entryBack.AddComponent<MeshFilter>().mesh           = itsMeshPlane;
                entryBack.transform.parent                          = this.transform;
                entryBack.transform.localPosition                   = new Vector3(-1 * (i + 1) * itsItemDistance, 0, 0);
                entryBack.transform.localEulerAngles                = Vector3.zero;
                entryBack.transform.localScale                      = Vector3.one * itsItemScale;
                entryBack.GetComponent<MeshRenderer>().castShadows          = false;
                entryBack.GetComponent<MeshRenderer>().receiveShadows       = false;
            }
        }
    }

    public void SetValue(float theValue)
    {
        // Any negative input becomes 0, so only the positive row is shown.
        if(itsAllowNegativeValues == false)
            theValue = Mathf.Clamp(theValue, 0f, 1f);

        SetValueInternal(Mathf.Clamp(theValue, 0f, 1f), itsItemsPositive);
        // The value is split into two magnitudes. For example, -0.3 gives 0 to the positive row
        // and 0.3 to the negative row, and 0.6 gives 0.6 and 0.
        SetValueInternal(-1 * Mathf.Clamp(theValue, -1f, 0f), itsItemsNegative);
    }

    void SetValueInternal(float theValue, List<MeshRenderer> theItems)
    {
        // No items means nothing to draw, as when negatives are off or itsItemCount is 0.
        if(theItems.Count == 0)
            return;
      
        if(theValue >= 0)
        {
            // set item colors

            float valueSingle       = 1f / itsItemCount;
            // Example with 5 items and value 0.5: each item is worth 0.2, so 2 items are full, the
            // remainder is 0.1 and the fraction is 0.5. Items 0 and 1 use the front material, item
            // 2 gets alpha 0.5, and items 3 and 4 get alpha 0.
            int   valueSingleCount  = Mathf.FloorToInt(theValue / valueSingle);
            float valueSingleLeft   = theValue % valueSingle;

            int i;
            for (i = 0; i < valueSingleCount; i++)
            {
                // Full items take the shared front material with its own alpha. The items below it
                // use per-renderer instances with changed alpha.
                theItems[i].sharedMaterial = itsMaterialFront;
            }

            float fraction = valueSingleLeft / valueSingle;

            for(; i < itsItemCount; i++)
            {
                float   alpha   = 0f;

                // Only the first item past the full ones shows the partial fraction; the rest are
                // hidden.
                if(i == valueSingleCount)
                    alpha = fraction;

                Color col       = theItems[i].material.color;
                col.a           = alpha;
                theItems[i].material.color = col;
            }
        }
        else
        {
            // A negative value hides every item.
            for (int i = 0; i < itsItemCount; i++)
            {
                Color col           = theItems[i].material.color;
                col.a               = 0f;

                theItems[i].material.color = col;
            }
        }
    }

    public KGFMessageList Validate()
    {
        // Reports no problems, because the message list is always empty.
        return new KGFMessageList();
    }

    public void SetValueMax(int theMax)
    {
        itsItemCount = theMax;
        // The row is rebuilt, so the shown value is lost until SetValue is called again.
        Generate();
    }
}
