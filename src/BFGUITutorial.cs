using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Tutorial screen: shows a hint and pauses the run in Tutorial mode until a wait key is pressed
/// or, without wait keys, the continue button. Each id is shown at most its display count times.
/// </summary>
public class BFGUITutorial : MonoBehaviour
{
	public enum TutorialFixedAnimation
	{
		None,
		HandLeft,
		HandRight,
		HandLeftRight,
		HandUp,
		HandUpDown
	}

	/// <summary>
	/// The screen with this id tells that the tutorials are over.
	/// </summary>
	public const int itsIDEndOfTutorials = 100;

	public UILabel itsLabelTitle;
	public UILabel itsLabelText;
	public UISprite[] itsSprites = new UISprite[0];
	/// <summary>
	/// Indexed by TutorialFixedAnimation; the entry for None stays empty.
	/// </summary>
	public GameObject[] itsFixedAnimations = new GameObject[0];
	public GameObject itsButtonContinue;
	public GameObject itsButtonShop;
	public float itsAnimationDisplayTime = 2f;

	private KeyCode[] itsWaitKeys = new KeyCode[0];
	private Dictionary<int, int> itsDisplayCounts = new Dictionary<int, int>();
	private bool itsEndOfTutorialsReached;
	private float itsAnimationEndTime;

	public void Init ()
	{
		itsDisplayCounts.Clear();
		itsEndOfTutorialsReached = false;
		ShowFixedAnimation(TutorialFixedAnimation.None);
	}

	void Update ()
	{
		if (Time.time > itsAnimationEndTime)
		{
			ShowFixedAnimation(TutorialFixedAnimation.None);
		}
	}

	/// <summary>
	/// Only a running game is paused. theIsTutorial screens respect the Tutorials option; the others
	/// are hints that always show.
	/// </summary>
	public void ShowTutorialScreen (int theID, string theTitle, string theText, string[] theSpriteNames, KeyCode[] theWaitKeys, TutorialFixedAnimation theFixedAnimation, bool theAnimatedSprite, int theDisplayCount, bool theIsTutorial, bool theDisplayShopButton)
	{
		if (theID == itsIDEndOfTutorials)
		{
			itsEndOfTutorialsReached = true;
		}
		if (BFGameController.GetGameMode() != BFGameController.GameMode.InGame)
		{
			return;
		}
		if (theIsTutorial && !BFGameController.GetOptionBool(BFGameController.BFOption.Tutorials, true))
		{
			return;
		}
		int aCount;
		itsDisplayCounts.TryGetValue(theID, out aCount);
		if (aCount >= theDisplayCount)
		{
			return;
		}
		itsDisplayCounts[theID] = aCount + 1;

		itsLabelTitle.text = theTitle;
		itsLabelText.text = theText;
		for (int i = 0; i < itsSprites.Length; i++)
		{
			bool aUsed = theSpriteNames != null && i < theSpriteNames.Length;
			itsSprites[i].gameObject.SetActive(aUsed);
			if (aUsed)
			{
				itsSprites[i].spriteName = theSpriteNames[i];
			}
		}
		itsWaitKeys = theWaitKeys != null ? theWaitKeys : new KeyCode[0];
		itsButtonContinue.SetActive(itsWaitKeys.Length == 0);
		itsButtonShop.SetActive(theDisplayShopButton);
		ShowFixedAnimation(theFixedAnimation);
		itsAnimationEndTime = Time.time + itsAnimationDisplayTime;

		BFGameController.SetGameMode(BFGameController.GameMode.Tutorial);
	}

	/// <summary>
	/// A wait key returns to InGame; BFSimulator.Press then hands the same key to the run.
	/// </summary>
	public void PressKey (KeyCode theKey)
	{
		if (System.Array.IndexOf(itsWaitKeys, theKey) >= 0)
		{
			BFGameController.SetGameMode(BFGameController.GameMode.InGame);
		}
	}

	public bool GetIsEndOfTutorialsReached ()
	{
		return itsEndOfTutorialsReached;
	}

	private void ShowFixedAnimation (TutorialFixedAnimation theAnimation)
	{
		for (int i = 0; i < itsFixedAnimations.Length; i++)
		{
			if (itsFixedAnimations[i] != null)
			{
				itsFixedAnimations[i].SetActive(i == (int)theAnimation);
			}
		}
	}

	/// <summary>
	/// For example "True;-3:2;100:1": end of tutorials reached, then id:count pairs.
	/// </summary>
	public string Serialize ()
	{
		List<string> aList = new List<string>();
		aList.Add("" + itsEndOfTutorialsReached);
		foreach (KeyValuePair<int, int> aPair in itsDisplayCounts)
		{
			aList.Add(aPair.Key + ":" + aPair.Value);
		}
		return string.Join(";", aList.ToArray());
	}

	public void Deserialize (string theData)
	{
		string[] aData = theData.Split(';');
		itsEndOfTutorialsReached = bool.Parse(aData[0]);
		itsDisplayCounts.Clear();
		for (int i = 1; i < aData.Length; i++)
		{
			string[] aPair = aData[i].Split(':');
			itsDisplayCounts[int.Parse(aPair[0])] = int.Parse(aPair[1]);
		}
	}
}
