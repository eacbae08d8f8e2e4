using UnityEngine;

/// <summary>
/// Editor knob scaling: the default scale, the hover scale while the mouse is over the collider.
/// </summary>
public class HoverScale : MonoBehaviour
{
	public Vector3 itsScaleDefault = Vector3.one;
	public Vector3 itsScaleHover = Vector3.one;

	private bool itsHover;

	void OnMouseEnter ()
	{
		itsHover = true;
		UpdateScale();
	}

	void OnMouseExit ()
	{
		itsHover = false;
		UpdateScale();
	}

	public void UpdateScale ()
	{
		transform.localScale = itsHover ? itsScaleHover : itsScaleDefault;
	}
}
