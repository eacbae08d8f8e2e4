/*
 * Plays a sprite-sheet animation once on a plane by moving the texture offset across a grid of
 * cells. Play shows the renderer and restarts timing, and Stop hides it and resets the offset.
 */
using UnityEngine;

public class BFSpriteAnimator : MonoBehaviour 
{
	public int itsXResolution = 4;
	public int itsYResolution = 4;
	public int itsElements = 8;
	
	public GameObject itsPlane;
	
	public float itsDuration;
	
	private float itsStartTime;
	private bool itsIsPlaying;
	
	private MeshRenderer itsMeshRenderer;
	
	void Start()
	{
		itsMeshRenderer = itsPlane.GetComponentInChildren<MeshRenderer>();
		itsMeshRenderer.enabled = false;
		
		float lSizeX = 1f / itsXResolution ;
		float lSizeY = 1f / itsYResolution ;
		itsMeshRenderer.material.SetTextureScale("_MainTex", new Vector2(lSizeX, lSizeY));
	}
	
	void Update()
	{
		if (itsIsPlaying)
		{
			float lTime = Time.time - itsStartTime;
			float lProgress = lTime / itsDuration;
			itsMeshRenderer.material.SetTextureOffset("_MainTex", GetUVs(lProgress));
			
			// The frame for progress 1 is set, then hidden by Stop in the same frame.
			if (lProgress >= 1.0f)
			{
				Stop();
			}
		}
	}
	
	private Vector2 GetUVs(float theProgress)
	{
		// With a 4x4 grid, 8 elements and progress 0.7, element 5 gives column 1 and row 1, which
		// is an offset of (0.25, 0.25).
		int lElement = (int)(itsElements * theProgress);
		
		int lX = (int)Mathf.Repeat(lElement, itsXResolution);
		int lY = (int)( (float)lElement / (float)itsXResolution );
		
		float lOffsetX = 1f / itsXResolution * lX;
		float lOffsetY = 1f / itsYResolution * lY;
		
		return new Vector2(lOffsetX, lOffsetY);
	}
	
	public void Play()
	{
		itsIsPlaying = true;
		itsMeshRenderer.enabled = true;
		itsStartTime = Time.time;
	}
	
	public void Stop()
	{
		itsIsPlaying = false;
		itsMeshRenderer.enabled = false;
		itsMeshRenderer.material.SetTextureOffset("_MainTex", new Vector2(0,0));
	}
}
