/*
 * Steps through a list of CutsceneScreen objects, showing one element at a time and advancing
 * after a wait. Reset hides all screens and shows the first element. At the end of a screen,
 * iTween fades to black, the next screen is shown and the picture fades back in. The last screen
 * instead ends by raising EventFinished.
 */
using UnityEngine;
using System.Collections.Generic;

public class Cutscene : MonoBehaviour
{
	public List<CutsceneScreen> itsCURECutsceneScreens;
 	public float itsFadeTime = 0.3f;	
	public bool itsAutoContinue = true;
 	private int itsCurrentScreen = -1;
 	private int itsCurrentScreenElement = 0;
	public float itsWaitTimeSpeech = 1.0f;
	public float itsWaitTimeNoSpeech = 3.0f;
	private float itsLastClickTime = 0;
	private float itsClickWaitTime = 0;
	private float itsFadeAlpha = 0;
	public Texture2D itsTextureWhite;
	public Material itsMaterialFadePlane;
    public KGFDelegate EventFinished = new KGFDelegate();

	public void Reset()
	{
		itsCurrentScreen = -1;
		itsCurrentScreenElement = 0;
		foreach(CutsceneScreen lScreen in itsCURECutsceneScreens)
		{
			lScreen.Hide();
		}
		MoveToNextMainScreen();
	}

	
	void Update ()
	{
		itsLastClickTime += Time.deltaTime;
		// Advancing waits while the fade alpha is above zero, and it stops once itsCurrentScreen
		// reaches Count.
		if ( itsAutoContinue && itsCurrentScreen < itsCURECutsceneScreens.Count && ! GetFadeIsActive() && itsLastClickTime > itsClickWaitTime)
		{
			itsLastClickTime = 0;
			MoveToNextScreen();
		}
	}

	/// <summary>
	/// Reset must have run so that itsCurrentScreen is a valid index. With two screens of three
	/// elements, the third call on the first screen starts the fade, and on the last screen it
	/// finishes the cutscene.
	/// </summary>
	public void MoveToNextScreen()
	{
		itsCurrentScreenElement++;
		
		if (itsCurrentScreenElement == itsCURECutsceneScreens[itsCurrentScreen].GetElementCount())
		{
			if (itsCurrentScreen+1 < itsCURECutsceneScreens.Count)
			{
				StartFadeNext();
			}
			else
			{
				MoveToNextMainScreen();
			}
		}
		else 
		{
			ShowCurrentSubScreen();
		}
	}
	
	private void ShowCurrentSubScreen()
	{
		// fade in:
		itsCURECutsceneScreens[itsCurrentScreen].Show(itsCurrentScreenElement, itsFadeTime);
		itsClickWaitTime = itsWaitTimeNoSpeech;
		if ( itsCURECutsceneScreens[itsCurrentScreen].itsOverrideWaitTime > 0 ) 
		{
			itsClickWaitTime = itsCURECutsceneScreens[itsCurrentScreen].itsOverrideWaitTime;
		}
	}
	
	
	private void MoveToNextMainScreen()
	{
		if (itsCurrentScreen >= 0)
		{
			itsCURECutsceneScreens[itsCurrentScreen].Hide();
		}
		
		itsCurrentScreen++;
		itsCurrentScreenElement = 0;
		
		if (itsCurrentScreen == itsCURECutsceneScreens.Count)
		{
			OnFinished();
		}
		else 
		{
			ShowCurrentSubScreen();
		}
	}
	
	public void OnFinished()
	{
        EventFinished.Trigger(this);
	}
	
	
	private bool GetFadeIsActive()
	{
		return itsFadeAlpha > 0;
	}
	
	private void StartFadeNext()
	{
       KGFAccessor.GetObject<BFGUI>().SetLoadingMode(true, false);
		// The OnUpdate and OnComplete targets are named by string, so renaming SetFadeValue or the
		// completion methods breaks the fade.
		iTween.ValueTo( gameObject, iTween.Hash( "from", 0.0f, "to", 1.0f, "OnUpdate", "SetFadeValue", "OnComplete", "OnFadeOutCompleted", "time", itsFadeTime) );
	}
	
	private void FadeIn()
	{
		iTween.ValueTo( gameObject, iTween.Hash( "from", 1.0f, "to", 0.0f, "OnUpdate", "SetFadeValue", "OnComplete", "OnFadeInCompleted", "time", itsFadeTime) );
	}
	
	private void SetFadeValue(float theValue)
	{
		itsFadeAlpha = theValue;
		itsMaterialFadePlane.color = new Color( 0, 0, 0, theValue );
	}
	
	private void OnFadeOutCompleted()
	{
		MoveToNextMainScreen();
		FadeIn();
	}
	
	private void OnFadeInCompleted()
	{
       KGFAccessor.GetObject<BFGUI>().SetLoadingMode(false, false);
	}
}
