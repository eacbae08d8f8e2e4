/*
 * Holds the mesh-renderer elements of one cutscene screen and, when Cutscene asks, shows one of
 * them at a time. ExecuteInEditMode makes Start run in the editor too, where it spreads the
 * elements along z.
 */
using UnityEngine;
using System.Collections.Generic;

[ExecuteInEditMode]

public class CutsceneScreen : MonoBehaviour 
{
	public float itsOverrideWaitTime = 0.0f; // sec
	public AudioClip itsMusic;
	public List<CURECutsceneScreenElement> itsCURECutsceneScreenElements;
	public bool itsUseItween = true;

	/// <summary>
	/// Serializable so that lists of these pairs can be edited in the inspector. CutsceneScreen
	/// reads only itsMeshRenderer.
	/// </summary>
	[System.Serializable]
	public class CURECutsceneScreenElement
	{
		public MeshRenderer itsMeshRenderer;
		public AudioClip itsSpeech;
	}
	
	void Start()
	{
		for (int i = 0; i < itsCURECutsceneScreenElements.Count; i++)
		{
			Transform lTransform = itsCURECutsceneScreenElements[i].itsMeshRenderer.transform;
			Vector3 lPosition = lTransform.position;
			// Element i gets z = -0.01 * i, so element 2 sits at -0.02 and no two elements share a
			// depth.
			lPosition.z = i * -0.01f;
			lTransform.position = lPosition;
		}
	}

	public void Hide()
	{
		foreach(CURECutsceneScreenElement lCURECutsceneScreenElement in itsCURECutsceneScreenElements)
		{
			lCURECutsceneScreenElement.itsMeshRenderer.gameObject.SetActive(false);
		}
	}
	
	public void Hide(int theIndex)
	{
		itsCURECutsceneScreenElements[theIndex].itsMeshRenderer.gameObject.SetActive(false);
	}
	
	public void Show()
	{
		foreach(CURECutsceneScreenElement lCURECutsceneScreenElement in itsCURECutsceneScreenElements)
		{
			lCURECutsceneScreenElement.itsMeshRenderer.gameObject.SetActive(true);
		}
	}
	
	public void Show(int theIndex, float theFadeTime)
	{
		// Hiding all elements first leaves only the requested element active.
		Hide();
		
		itsCURECutsceneScreenElements[theIndex].itsMeshRenderer.gameObject.SetActive(true);
		if ( itsUseItween )
		{
			// The element starts fully transparent, then its color is tweened on this screen's
			// GameObject to opaque white over theFadeTime.
			itsCURECutsceneScreenElements[theIndex].itsMeshRenderer.material.color = new Color(1,1,1,0);
			iTween.ColorTo( gameObject , new Color(1,1,1,1), theFadeTime );
		}
	}
	
	public int GetElementCount()
	{
		return itsCURECutsceneScreenElements.Count;
	}
}
