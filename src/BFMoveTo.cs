/*
 * Moves this object from its starting position to a destination transform once that destination
 * comes within itsMinDistance of the start. When the move finishes, it collects the object through
 * a BFItem if one is attached.
 */
using UnityEngine;

public class BFMoveTo : MonoBehaviour
{
	public Transform itsTransformDestination;
	
	public float itsTime = 0.1f;
	public float itsMinDistance = 10.0f;
	
	private Vector3 itsPositionStart;
	private Transform itsTransform;
	private bool itsDistanceWasUnderMin;
	
	private float itsValue;
	
	// Use this for initialization
	void Start ()
	{
		itsTransform = transform;
		itsPositionStart = itsTransform.position;
	}
	
	// Update is called once per frame
	void Update ()
	{
		if (itsDistanceWasUnderMin)
		{
			// Rising by five per second, the blend reaches 1 after about 0.2 seconds. Lerp clamps
			// any value beyond that to the destination.
			itsValue += Time.deltaTime*5.0f;
			itsTransform.position = Vector3.Lerp( itsPositionStart, itsTransformDestination.position, itsValue);
			
			if (itsValue >= 1.0f)
			{
				if (GetComponent<BFItem>() != null)
				{
					GetComponent<BFItem>().Collect();
				}
			}
		}
		else
		if (Vector3.Distance(itsPositionStart,itsTransformDestination.position) < itsMinDistance)
		{
			itsDistanceWasUnderMin = true;
		}
	}
}
