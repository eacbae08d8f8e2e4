/*
 * Opens the play menu and, every few clicks, shows the Android review prompt. A persisted click
 * count and threshold control this. The player's answer to the prompt sets the next threshold, and
 * a flag makes sure only prompts raised here change it.
 */
using UnityEngine;
using System;

public class ButtonMenuPlay : ButtonBase 
{
	private const string itsKey = "AskForReviewCount";
	private const string itsKeyMax = "AskForReviewCountMax";
	/// <summary>
	/// Set when this button shows the prompt. The answer handlers act only while it is set, and
	/// each one clears it.
	/// </summary>
	private bool itsWaitingForAnswer;

	private void OnEnable()
	{
		// Subscribes on each enable. No matching unsubscribe appears here.
		EtceteraAndroidManager.askForReviewDontAskAgainEvent += AndroidAskForReviewDontAskAgainEvent;
		EtceteraAndroidManager.askForReviewRemindMeLaterEvent += AndroidAskForReviewRemindMeLaterEvent;
		EtceteraAndroidManager.askForReviewWillOpenMarketEvent += AndroidAskForReviewWillOpenMarketEvent;
	}

	public override void OnClick ()
	{
		base.OnClick ();
		BFGameController.SetGameMode(BFGameController.GameMode.MenuPlay);
		AskForReviewCheck();
	}

	private void AskForReviewCheck()
	{
		// Worked example: a stored count of 9 and the default maximum of 10 give 10 >= 10, so the
		// prompt shows and 0 is saved. Otherwise the incremented count is saved.
		int aCount = PlayerPrefs.GetInt(itsKey, 0) + 1;
		int aCountMax = PlayerPrefs.GetInt(itsKeyMax, 10);
		if (aCount >= aCountMax)
		{
			itsWaitingForAnswer = true;
			aCount = 0;
			EtceteraAndroid.resetAskForReview();
			EtceteraAndroid.askForReviewNow( "Vote", "Pleasae rate this game", false );
		}

		PlayerPrefs.SetInt(itsKey, aCount);
	}

	/// <summary>
	/// Handles an alert button by name, case-insensitively: "ok" raises the threshold to 100,
	/// "cancel" sets it to 10, and any other name leaves it unchanged.
	/// </summary>
	private void IOSAlertButtonClickedEvent(string theButtonName)
	{
		if (itsWaitingForAnswer)
		{
			itsWaitingForAnswer = false;
			theButtonName = theButtonName.ToLower();

			if (theButtonName.Contains("ok"))
			{
				PlayerPrefs.SetInt(itsKeyMax, 100);
			}
			else if (theButtonName.Contains("cancel"))
			{
				PlayerPrefs.SetInt(itsKeyMax, 10);
			}
		}
	}

	/// <summary>
	/// Opening the market raises the threshold to 100 clicks.
	/// </summary>
	private void AndroidAskForReviewWillOpenMarketEvent()
	{
		if (itsWaitingForAnswer)
		{
			itsWaitingForAnswer = false;
			PlayerPrefs.SetInt(itsKeyMax, 100);
		}
	}

	/// <summary>
	/// "Remind me later" keeps the threshold at 10 clicks.
	/// </summary>
	private void AndroidAskForReviewRemindMeLaterEvent()
	{
		if (itsWaitingForAnswer)
		{
			itsWaitingForAnswer = false;
			PlayerPrefs.SetInt(itsKeyMax, 10);
		}
	}

	/// <summary>
	/// "Don't ask again" sets the threshold to 30 clicks.
	/// </summary>
	private void AndroidAskForReviewDontAskAgainEvent()
	{
		if (itsWaitingForAnswer)
		{
			itsWaitingForAnswer = false;
			PlayerPrefs.SetInt(itsKeyMax, 30);
		}
	}
}
