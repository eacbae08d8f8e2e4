/*
 * Each time the object is enabled, shows a 3, 2, 1 countdown on a label and then switches
 * BFGameController to InGame. Every frame, the current number shrinks and fades.
 */
using UnityEngine;
using System.Collections;

public class BFCountdownAnimation : MonoBehaviour 
{
	
	private const float itsIntervalTime = 0.5f;
	
	public UILabel itsLabelCountDown;
	
	private bool itsCountDownActive = false;	
	private float itsCountdownTimeStart;
	
	void OnEnable()
	{
		StartCoroutine(IngameCountDownCoroutine());
	}
	
	
	void OnDisable()
	{
		itsCountDownActive = false;
	}
	
	
	IEnumerator IngameCountDownCoroutine()
	{
		if(itsCountDownActive)
		{
			yield break;
		}
		
		itsCountDownActive = true;
		
		for(int i = 3; i > 0; --i)
		{
			itsLabelCountDown.text = "" + i;
			itsCountdownTimeStart = Time.realtimeSinceStartup;
			// WaitForSeconds counts scaled time and the wait is multiplied by timeScale. At
			// timeScale 1 each number lasts 0.5 s, so InGame starts after about 1.5 s.
			yield return new WaitForSeconds(Time.timeScale * itsIntervalTime);
		}
        BFGameController.SetGameMode(BFGameController.GameMode.InGame);

		itsCountDownActive = false;
	}
	
	void UpdateCountdown()
	{
		float lScreenSize = Screen.width / 2;
		if(Time.realtimeSinceStartup > itsCountdownTimeStart + itsIntervalTime)
		{
			itsLabelCountDown.transform.localScale = Vector3.one * lScreenSize;
			itsLabelCountDown.alpha = 1.0f;
		}
		else
		{
			// On a screen 1280 pixels wide, the scale runs from 700 when a number appears down to
			// 60 as alpha reaches 0. Once 0.5 real seconds have passed, the label sits at 640 and
			// is fully opaque.
			float lProcessSinceStartTime = Mathf.Clamp01((Time.realtimeSinceStartup - itsCountdownTimeStart) / itsIntervalTime);
			itsLabelCountDown.alpha = 1.0f - lProcessSinceStartTime;
			itsLabelCountDown.transform.localScale =  Vector3.one * 60.0f + (1.0f - lProcessSinceStartTime) * lScreenSize * Vector3.one;
		}
	}
	
	
	void Update()
	{
		UpdateCountdown();
	}
	
}
