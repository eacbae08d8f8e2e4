/*
 * Turns game results into achievement unlocks and leaderboard scores on PlayGameServices, and
 * opens its achievement and leaderboard screens. Init must run first so that queued unlocks are
 * sent once sign-in succeeds. The public result methods compare their inputs with fixed thresholds
 * and call the private UnlockAchievement and HighScore helpers with a pair of identifiers, and
 * only the first identifier of each pair is sent. Unlocks made while signed out wait in a static
 * queue until the authentication success event arrives, but scores made while signed out are not
 * kept.
 */
using System.Collections.Generic;
using UnityEngine;

public static class BFAchievements
{
	/// <summary>
	/// Identifiers unlocked while signed out, in call order. Duplicates are kept, and the list is
	/// emptied only after a successful authentication.
	/// </summary>
	private static List<string> itsQueueAchievementsAndroid = new List<string>();

	/// <summary>
	/// True while an authenticate request is outstanding, so UnlockAchievement does not start a
	/// second one. Either authentication event sets it back to false.
	/// </summary>
	private static bool itsGoogleAuthenticateStarted = false;
	
	/// <summary>
	/// Subscribes the handlers before calling authenticate so a fast result is not missed, then
	/// marks sign-in as in progress.
	/// </summary>
	public static void Init()
	{
		GPGManager.authenticationFailedEvent += GPGManager_authenticationFailedEvent;
		GPGManager.authenticationSucceededEvent += GPGManager_authenticationSucceededEvent;
		PlayGameServices.authenticate();
		itsGoogleAuthenticateStarted = true;
	}
	
	static void GPGManager_authenticationSucceededEvent (string theUser)
	{
		itsGoogleAuthenticateStarted = false;
		Debug.LogWarning("authenticate succeeded:" + theUser);
		
		// Sends every queued unlock now that the user is signed in, then empties the queue so a
		// later success does not send them again.
		for (int i = 0; i < itsQueueAchievementsAndroid.Count; i++)
		{
			PlayGameServices.unlockAchievement( itsQueueAchievementsAndroid[i], true );
		}
		
		itsQueueAchievementsAndroid.Clear();
	}

	/// <summary>
	/// Only the in-progress flag is cleared here. Queued unlocks stay, and the next
	/// UnlockAchievement call made while signed out starts a new attempt.
	/// </summary>
	static void GPGManager_authenticationFailedEvent (string theError)
	{
		itsGoogleAuthenticateStarted = false;
		Debug.LogError("authenticate failed:" + theError);
	}

	public static void Display()
	{
		PlayGameServices.showAchievements();
    }
	
	public static void DisplayAndroidLeaderboard()
	{
		PlayGameServices.showLeaderboards();
	}
	
	public static void DisplayAndroidAchievements()
	{
		PlayGameServices.showAchievements();
	}

	

	/// <summary>
	/// Unlocks theNameAndroid at once when signed in. Otherwise it queues it and starts
	/// authentication unless an attempt is already running. theNameIOS appears only in log
	/// messages.
	/// </summary>
	private static void UnlockAchievement(string theNameAndroid, string theNameIOS)
	{
		KGFDebug.Log("UnlockAchievement 1:" + theNameIOS );
		// An empty Android identifier is logged and dropped, and nothing is queued.
		if ( string.IsNullOrEmpty( theNameAndroid ) )
		{
			Debug.LogError("theNameAndroid == null");
			return;
		}
		
		if (PlayGameServices.isSignedIn())
		{
			KGFDebug.Log("UnlockAchievement 2:" + theNameIOS );
			PlayGameServices.unlockAchievement( theNameAndroid, true );
		}
		else
		{
			Debug.Log("queuing achievement:" + theNameIOS );
			itsQueueAchievementsAndroid.Add( theNameAndroid );
			
			if (!itsGoogleAuthenticateStarted)
			{
				itsGoogleAuthenticateStarted = true;
				PlayGameServices.authenticate();
			}
		}
	}

	 /// <summary>
	 /// Submits theValue only when signed in. A score reported while signed out is discarded rather
	 /// than queued.
	 /// </summary>
	 private static void HighScore(string theNameAndroid, string theNameIOS, long theValue)
    {
		if ( string.IsNullOrEmpty( theNameAndroid ) )
		{
			return;
		}
		
		if ( PlayGameServices.isSignedIn() )
		{
			PlayGameServices.submitScore( theNameAndroid, theValue );	
		}
    }
	
    /// <summary>
    /// Levels 0 to 3 each use their own identifiers, and any other level ID does nothing. The tiers
    /// stack: 400 seconds passes the 900 and 600 limits but not the 300 limit, so two time
    /// achievements unlock.
    /// </summary>
    public static void FinishedLevel(int theLevelID, int theSeconds, int theUsedSavePoints)
    {
		// The limits are 900, 600 and 300 seconds, compared with <=, so exactly 300 seconds still
		// earns the shortest tier.
		float lTimeLoooong 	= 15.0f * 60;
		float lTimeLong 	= 10.0f * 60;
		float lTimeShort	= 5.0f * 60;
		
		if (theLevelID == 0)		
		{
			if (theSeconds <= lTimeLoooong)	UnlockAchievement ("CgkIw4CO8-QPEAIQCw", "story_lv1_longtime");
			if (theSeconds <= lTimeLong)	UnlockAchievement ("CgkIw4CO8-QPEAIQCg", "story_lv1_midtime");
			if (theSeconds <= lTimeShort)	UnlockAchievement ("CgkIw4CO8-QPEAIQCQ", "story_lv1_shorttime");
			
			// Using 1 save point unlocks the <= 3 and <= 1 achievements but not the zero one.
			if (theUsedSavePoints <= 3)		UnlockAchievement ("CgkIw4CO8-QPEAIQDA", "story_lv1_50SP");			
			if (theUsedSavePoints <= 1)		UnlockAchievement ("CgkIw4CO8-QPEAIQDQ", "story_lv1_25SP");
			if (theUsedSavePoints == 0)		UnlockAchievement ("CgkIw4CO8-QPEAIQDg", "story_lv1_0SP");	
			
			// Seconds are multiplied by 1000 before submission, so 300 seconds is sent as 300000.
			HighScore ("CgkIw4CO8-QPEAIQNg", "best_story_time_lv1", theSeconds * 1000);
		}
		
		if (theLevelID == 1)
		{
			if (theSeconds <= lTimeLoooong)	UnlockAchievement ("CgkIw4CO8-QPEAIQDw", "story_lv2_longtime");
			if (theSeconds <= lTimeLong)	UnlockAchievement ("CgkIw4CO8-QPEAIQEA", "story_lv2_midtime");
			if (theSeconds <= lTimeShort)	UnlockAchievement ("CgkIw4CO8-QPEAIQEQ", "story_lv2_shorttime");
			
			if (theUsedSavePoints <= 3)		UnlockAchievement ("CgkIw4CO8-QPEAIQGA", "story_lv2_50SP");			
			if (theUsedSavePoints <= 1)		UnlockAchievement ("CgkIw4CO8-QPEAIQGQ", "story_lv2_25SP");
			if (theUsedSavePoints == 0)		UnlockAchievement ("CgkIw4CO8-QPEAIQGg", "story_lv2_0SP");	

			HighScore ("CgkIw4CO8-QPEAIQNw", "best_story_time_lv2", theSeconds * 1000);
		}
		
		if (theLevelID == 2)
		{
			if (theSeconds <= lTimeLoooong)	UnlockAchievement ("CgkIw4CO8-QPEAIQEg", "story_lv3_longtime");
			if (theSeconds <= lTimeLong)	UnlockAchievement ("CgkIw4CO8-QPEAIQEw", "story_lv3_midtime");
			if (theSeconds <= lTimeShort)	UnlockAchievement ("CgkIw4CO8-QPEAIQFA", "story_lv3_shorttime");
			
			if (theUsedSavePoints <= 3)		UnlockAchievement ("CgkIw4CO8-QPEAIQGw", "story_lv3_50SP");			
			if (theUsedSavePoints <= 1)		UnlockAchievement ("CgkIw4CO8-QPEAIQHA", "story_lv3_25SP");
			if (theUsedSavePoints == 0)		UnlockAchievement ("CgkIw4CO8-QPEAIQHQ", "story_lv3_0SP");	

			HighScore ("CgkIw4CO8-QPEAIQOA", "best_story_time_lv3", theSeconds * 1000);
		}
		
		if (theLevelID == 3)
		{
			if (theSeconds <= lTimeLoooong)	UnlockAchievement ("CgkIw4CO8-QPEAIQFQ", "story_lv4_longtime");
			if (theSeconds <= lTimeLong)	UnlockAchievement ("CgkIw4CO8-QPEAIQFg", "story_lv4_midtime");
			if (theSeconds <= lTimeShort)	UnlockAchievement ("CgkIw4CO8-QPEAIQFw", "story_lv4_shorttime");
			
			if (theUsedSavePoints <= 3)		UnlockAchievement ("CgkIw4CO8-QPEAIQHg", "story_lv4_50SP");			
			if (theUsedSavePoints <= 1)		UnlockAchievement ("CgkIw4CO8-QPEAIQHw", "story_lv4_25SP");
			if (theUsedSavePoints == 0)		UnlockAchievement ("CgkIw4CO8-QPEAIQIA", "story_lv4_0SP");	
			
			HighScore ("CgkIw4CO8-QPEAIQOQ", "best_story_time_lv4", theSeconds * 1000);
		}
	}
	
	public static void FinishedGame (int theSeconds)
	{
		HighScore ("CgkIw4CO8-QPEAIQOg", "best_story_time", theSeconds * 1000);
	}
	
	/// <summary>
	/// The checks use a strict &gt;, so exactly 100 kills unlocks only the low tier and 501 kills
	/// unlocks all three.
	/// </summary>
	public static void ArcadeMixKilledEnemy (int theCount)
	{
		if (theCount > 10)	UnlockAchievement ("CgkIw4CO8-QPEAIQLQ", "arcade_mix_fights_low");
		if (theCount > 100)	UnlockAchievement ("CgkIw4CO8-QPEAIQLg", "arcade_mix_fights_mid");
		if (theCount > 500)	UnlockAchievement ("CgkIw4CO8-QPEAIQLw", "arcade_mix_fights_high");
	}
	
	public static void ArcadeFightKilledEnemy (int theCount)
	{
		if (theCount > 10)	UnlockAchievement ("CgkIw4CO8-QPEAIQMw", "arcade_fight_fights_low");
		if (theCount > 100)	UnlockAchievement ("CgkIw4CO8-QPEAIQNA", "arcade_fight_fights_mid");
		if (theCount > 500)	UnlockAchievement ("CgkIw4CO8-QPEAIQNQ", "arcade_fight_fights_high");
	}
	
	/// <summary>
	/// Submits the count as a score on every call, then unlocks each tier it exceeds.
	/// </summary>
	public static void ArcadeMixCollectCoins (int theCount)
	{
		HighScore ("CgkIw4CO8-QPEAIQBA", "best_arcade_mix_coins", theCount);
		
		if (theCount > 2000)	UnlockAchievement ("CgkIw4CO8-QPEAIQIQ", "arcade_mix_coins_low");
		if (theCount > 10000)	UnlockAchievement ("CgkIw4CO8-QPEAIQIg", "arcade_mix_coins_mid");
		if (theCount > 50000)	UnlockAchievement ("CgkIw4CO8-QPEAIQIw", "arcade_mix_coins_high");	
	}
	
	public static void ArcadeFightCollectCoins (int theCount)
	{
		HighScore ("CgkIw4CO8-QPEAIQCA", "best_arcade_fight_coins", theCount);
		
		if (theCount > 2000)	UnlockAchievement ("CgkIw4CO8-QPEAIQJw", "arcade_fight_coins_low");
		if (theCount > 10000)	UnlockAchievement ("CgkIw4CO8-QPEAIQKA", "arcade_fight_coins_mid");
		if (theCount > 50000)	UnlockAchievement ("CgkIw4CO8-QPEAIQKQ", "arcade_fight_coins_high");
	}	
	
	public static void ArcadeRunCollectCoins (int theCount)
	{
		HighScore ("CgkIw4CO8-QPEAIQBg", "best_arcade_run_coins", theCount);
		
		if (theCount > 2000)	UnlockAchievement ("CgkIw4CO8-QPEAIQJA", "arcade_run_coins_low");
		if (theCount > 10000)	UnlockAchievement ("CgkIw4CO8-QPEAIQJQ", "arcade_run_coins_mid");
		if (theCount > 50000)	UnlockAchievement ("CgkIw4CO8-QPEAIQJg", "arcade_run_coins_high");
	}
	
	/// <summary>
	/// 10000 unlocks only the low tier, because the mid check is strict.
	/// </summary>
	public static void ArcadeMixDistance (int theCount)
	{
		HighScore ("CgkIw4CO8-QPEAIQAw", "best_arcade_mix_run", theCount);
		
		if (theCount > 1000)	UnlockAchievement ("CgkIw4CO8-QPEAIQKg", "arcade_mix_run_low");
		if (theCount > 10000)	UnlockAchievement ("CgkIw4CO8-QPEAIQKw", "arcade_mix_run_mid");
		if (theCount > 50000)	UnlockAchievement ("CgkIw4CO8-QPEAIQLA", "arcade_mix_run_high");
	}
	
	public static void ArcadeRunDistance (int theCount)
	{
		HighScore ("CgkIw4CO8-QPEAIQBQ", "best_arcade_run_run", theCount);
		
		if (theCount > 1000)	UnlockAchievement ("CgkIw4CO8-QPEAIQMA", "arcade_run_run_low");
		if (theCount > 10000)	UnlockAchievement ("CgkIw4CO8-QPEAIQMQ", "arcade_run_run_mid");
		if (theCount > 50000)	UnlockAchievement ("CgkIw4CO8-QPEAIQMg", "arcade_run_run_high");
	}
	
	public static void ArcadeFightDistance (int theCount)
	{
		HighScore ("CgkIw4CO8-QPEAIQBw", "best_arcade_fight_run", theCount);
	}
}
