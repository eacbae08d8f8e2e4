using UnityEngine;

/// <summary>
/// Stamping part of a trap: moves up and down by itsHeight while enabled. BFTile switches it on
/// and off with the tile.
/// </summary>
public class BFTrapStamp : MonoBehaviour
{
	public float itsHeight = 2f;
	public float itsDuration = 1f;

	private Vector3 itsPositionStart;

	void Start ()
	{
		itsPositionStart = transform.localPosition;
	}

	void Update ()
	{
		transform.localPosition = itsPositionStart + Vector3.up * itsHeight * Mathf.PingPong(Time.time * 2f / itsDuration, 1f);
	}
}
