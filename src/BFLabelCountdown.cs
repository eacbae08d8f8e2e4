/*
 * Each enable restarts a 1.5 s tween from 0 to 1 that scales the label from 100 to 200. It fades
 * the label out over the second half, then deactivates the object.
 */
using UnityEngine;

public class BFLabelCountdown : MonoBehaviour {
	UILabel itsLabel;
	void OnEnable ()
	{
		itsLabel = GetComponent<UILabel>();
		SetValue(0);
		iTween.Stop(this.gameObject);
		iTween.ValueTo(this.gameObject, iTween.Hash(
			"from", 0.0f,
			"to", 1.0f,
			"time", 1.5f,
			"onupdate", "SetValue"
			) );
	}

	void SetValue(float theValue)
	{
		// Alpha stays 1 up to 0.5, then falls; for example, a value of 0.75 gives an alpha of 0.5.
		itsLabel.alpha = 1f - Mathf.InverseLerp (0.5f, 1.0f, theValue);
		transform.localScale = Vector3.one * Mathf.Lerp(100f, 200f, theValue);
		if (theValue == 1.0f) gameObject.SetActive(false);
	}
}
