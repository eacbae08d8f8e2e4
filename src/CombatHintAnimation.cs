using UnityEngine;

/// <summary>
/// Attack or evade hint: while shown, the sprite fades from opaque to clear every itsDuration
/// seconds.
/// </summary>
public class CombatHintAnimation : MonoBehaviour
{
	public UISprite itsSprite;
	public float itsDuration = 0.5f;

	private float itsStartTime;

	void Update ()
	{
		if (itsSprite.enabled)
		{
			itsSprite.alpha = 1f - Mathf.Repeat((Time.time - itsStartTime) / itsDuration, 1f);
		}
	}

	public void StartAnimation ()
	{
		itsStartTime = Time.time;
		itsSprite.alpha = 1f;
		itsSprite.enabled = true;
	}

	public void StopAnimation ()
	{
		itsSprite.enabled = false;
	}
}
