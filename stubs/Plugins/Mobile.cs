// Stand-in for the mobile plugins (Google billing, Play Games, Twitter, notifications and review prompt): local answers, nothing is bought or sent.
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

// Answers that a device gives later arrive on the next frame, through this object's Update.
public class MobilePluginCallbacks : MonoBehaviour
{
	static MobilePluginCallbacks itsInstance;
	List<Action> itsPending = new List<Action>();

	public static void Later(Action theAction)
	{
		if (itsInstance == null)
		{
			itsInstance = new GameObject("MobilePluginCallbacks").AddComponent<MobilePluginCallbacks>();
		}
		itsInstance.itsPending.Add(theAction);
	}

	void Update()
	{
		Action[] aPending = itsPending.ToArray();
		itsPending.Clear();
		foreach (Action anAction in aPending)
		{
			anAction();
		}
	}

	// Static events outlive scenes: handlers of destroyed objects are skipped.
	public static void Raise<T>(T theEvent, Action<T> theCall) where T : Delegate
	{
		if (theEvent == null)
		{
			return;
		}
		foreach (Delegate aHandler in theEvent.GetInvocationList())
		{
			UnityEngine.Object aTarget = aHandler.Target as UnityEngine.Object;
			if (!ReferenceEquals(aTarget, null) && aTarget == null)
			{
				continue;
			}
			theCall((T)aHandler);
		}
	}

	public static string GetFilePath(string theName)
	{
		return Path.Combine(Application.persistentDataPath, theName);
	}
}

public class GooglePurchase
{
	public string productId { get; private set; }
	public string developerPayload { get; private set; }

	public GooglePurchase(string theProductId, string theDeveloperPayload)
	{
		productId = theProductId;
		developerPayload = theDeveloperPayload;
	}

	public override string ToString()
	{
		return productId;
	}
}

public class GoogleSkuInfo
{
}

// Billing is supported; the purchase list is empty unless a test recorded one; a purchase fails.
public static class GoogleIAB
{
	static List<GooglePurchase> itsPurchases = new List<GooglePurchase>();

	public static void RecordPurchaseForTest(string sku, string developerPayload = "")
	{
		itsPurchases.Add(new GooglePurchase(sku, developerPayload));
	}

	/// <summary>
	/// The public key is ignored and billingSupportedEvent is raised during this call rather than
	/// later, as the device would; a handler added after init misses it, and
	/// billingNotSupportedEvent is never raised.
	/// </summary>
	public static void init(string publicKey)
	{
		GoogleIABManager.RaiseBillingSupported();
	}

	/// <summary>
	/// The skus asked for are ignored: every recorded purchase is reported, the sku list is always
	/// empty, and the answer comes during the call, not on a later frame.
	/// </summary>
	public static void queryInventory(string[] skus)
	{
		GoogleIABManager.RaiseQueryInventorySucceeded(new List<GooglePurchase>(itsPurchases), new List<GoogleSkuInfo>());
	}

	public static void purchaseProduct(string sku, string developerPayload)
	{
		MobilePluginCallbacks.Later(() => GoogleIABManager.RaisePurchaseFailed("unpaid: no payment was made for " + sku));
	}

	public static void consumeProduct(string sku)
	{
		GooglePurchase aPurchase = itsPurchases.Find(aRecorded => aRecorded.productId == sku);
		if (aPurchase != null)
		{
			itsPurchases.Remove(aPurchase);
			MobilePluginCallbacks.Later(() => GoogleIABManager.RaiseConsumePurchaseSucceeded(aPurchase));
		}
		else
		{
			MobilePluginCallbacks.Later(() => GoogleIABManager.RaiseConsumePurchaseFailed("no purchase of " + sku));
		}
	}
}

public class GoogleIABManager : MonoBehaviour
{
	public static event Action billingSupportedEvent;
	public static event Action<string> billingNotSupportedEvent;
	public static event Action<List<GooglePurchase>, List<GoogleSkuInfo>> queryInventorySucceededEvent;
	/// <summary>
	/// purchaseCompleteAwaitingVerificationEvent and purchaseSucceededEvent are declared but never
	/// raised in this stub.
	/// </summary>
	public static event Action<string, string> purchaseCompleteAwaitingVerificationEvent;
	public static event Action<GooglePurchase> purchaseSucceededEvent;
	public static event Action<string> purchaseFailedEvent;
	public static event Action<GooglePurchase> consumePurchaseSucceededEvent;
	public static event Action<string> consumePurchaseFailedEvent;

	internal static void RaiseBillingSupported()
	{
		MobilePluginCallbacks.Raise(billingSupportedEvent, aHandler => aHandler());
	}

	internal static void RaiseQueryInventorySucceeded(List<GooglePurchase> thePurchases, List<GoogleSkuInfo> theSkus)
	{
		MobilePluginCallbacks.Raise(queryInventorySucceededEvent, aHandler => aHandler(thePurchases, theSkus));
	}

	internal static void RaisePurchaseFailed(string theError)
	{
		MobilePluginCallbacks.Raise(purchaseFailedEvent, aHandler => aHandler(theError));
	}

	internal static void RaiseConsumePurchaseSucceeded(GooglePurchase thePurchase)
	{
		MobilePluginCallbacks.Raise(consumePurchaseSucceededEvent, aHandler => aHandler(thePurchase));
	}

	internal static void RaiseConsumePurchaseFailed(string theError)
	{
		MobilePluginCallbacks.Raise(consumePurchaseFailedEvent, aHandler => aHandler(theError));
	}
}

// Signs in a local player; unlocks and scores are kept and appended to playgames.txt, read back on first use.
public static class PlayGameServices
{
	static List<string> itsAchievements;
	static List<string> itsScores;
	static string itsPath;
	static bool itsSignedIn;

	public static List<string> unlockedAchievements { get { Load(); return itsAchievements; } }
	public static List<string> submittedScores { get { Load(); return itsScores; } }

	// read on first use and again when the data folder changes
	static void Load()
	{
		string aPath = MobilePluginCallbacks.GetFilePath("playgames.txt");
		if (aPath == itsPath)
		{
			return;
		}
		itsPath = aPath;
		itsAchievements = new List<string>();
		itsScores = new List<string>();
		foreach (string aLine in File.Exists(aPath) ? File.ReadAllLines(aPath) : new string[0])
		{
			string[] aParts = aLine.Split(new char[] { ' ' }, 2);
			(aParts[0] == "achievement" ? itsAchievements : itsScores).Add(aParts[1]);
		}
	}

	/// <summary>
	/// Always succeeds on the next frame as "local player"; no sign-in screen is shown and
	/// authenticationFailedEvent is never raised.
	/// </summary>
	public static void authenticate()
	{
		MobilePluginCallbacks.Later(() =>
		{
			itsSignedIn = true;
			GPGManager.RaiseAuthenticationSucceeded("local player");
		});
	}

	public static bool isSignedIn()
	{
		return itsSignedIn;
	}

	/// <summary>
	/// showsCompletionNotification is ignored; no banner is shown.
	/// </summary>
	public static void unlockAchievement(string achievementId, bool showsCompletionNotification)
	{
		if (!unlockedAchievements.Contains(achievementId))
		{
			unlockedAchievements.Add(achievementId);
			File.AppendAllText(MobilePluginCallbacks.GetFilePath("playgames.txt"), "achievement " + achievementId + "\n");
		}
	}

	public static void submitScore(string leaderboardId, long score)
	{
		submittedScores.Add(leaderboardId + " " + score);
		File.AppendAllText(MobilePluginCallbacks.GetFilePath("playgames.txt"), "score " + leaderboardId + " " + score + "\n");
	}

	/// <summary>
	/// Writes the list to the log instead of opening an achievements screen; showLeaderboards does
	/// the same for scores.
	/// </summary>
	public static void showAchievements()
	{
		Debug.Log("Play Games achievements: " + string.Join(", ", unlockedAchievements));
	}

	public static void showLeaderboards()
	{
		Debug.Log("Play Games scores: " + string.Join(", ", submittedScores));
	}
}

public class GPGManager : MonoBehaviour
{
	public static event Action<string> authenticationSucceededEvent;
	public static event Action<string> authenticationFailedEvent;

	internal static void RaiseAuthenticationSucceeded(string thePlayer)
	{
		MobilePluginCallbacks.Raise(authenticationSucceededEvent, aHandler => aHandler(thePlayer));
	}
}

// Logs in a local account; a post is written to twitter_post.txt and twitter_post.png.
public static class TwitterAndroid
{
	static bool itsLoggedIn;

	/// <summary>
	/// The keys are ignored; there is no account to reach.
	/// </summary>
	public static void init(string consumerKey, string consumerSecret)
	{
	}

	public static void showLoginDialog()
	{
		MobilePluginCallbacks.Later(() =>
		{
			itsLoggedIn = true;
			TwitterManager.RaiseLoginSucceeded("local");
		});
	}

	public static bool isLoggedIn()
	{
		return itsLoggedIn;
	}

	public static void logout()
	{
		itsLoggedIn = false;
	}

	/// <summary>
	/// Nothing is posted: each call overwrites both files, and requestDidFinishEvent gets the
	/// status text instead of a server reply.
	/// </summary>
	public static void postStatusUpdate(string status, byte[] image)
	{
		File.WriteAllText(MobilePluginCallbacks.GetFilePath("twitter_post.txt"), status);
		File.WriteAllBytes(MobilePluginCallbacks.GetFilePath("twitter_post.png"), image);
		MobilePluginCallbacks.Later(() => TwitterManager.RaiseRequestDidFinish(status));
	}
}

public class TwitterManager : MonoBehaviour
{
	public static event Action<string> loginSucceededEvent;
	public static event Action<string> loginFailedEvent;
	public static event Action<object> requestDidFinishEvent;
	public static event Action<string> requestDidFailEvent;

	internal static void RaiseLoginSucceeded(string theUser)
	{
		MobilePluginCallbacks.Raise(loginSucceededEvent, aHandler => aHandler(theUser));
	}

	internal static void RaiseRequestDidFinish(object theResult)
	{
		MobilePluginCallbacks.Raise(requestDidFinishEvent, aHandler => aHandler(theResult));
	}
}

// Notifications are kept in notifications.txt, one a line: id, seconds and texts, tab-separated; a new id follows the
// highest one seen in the file. The review prompt answers "remind me later".
public static class EtceteraAndroid
{
	static List<int> itsScheduled;
	static string itsPath;
	static int itsLastNotificationId;

	public static List<int> scheduledNotifications { get { Load(); return itsScheduled; } }

	// read on first use and again when the data folder changes
	static string Load()
	{
		string aPath = MobilePluginCallbacks.GetFilePath("notifications.txt");
		if (aPath != itsPath)
		{
			itsPath = aPath;
			itsScheduled = new List<int>();
			itsLastNotificationId = 0;
			foreach (string aLine in File.Exists(aPath) ? File.ReadAllLines(aPath) : new string[0])
			{
				itsScheduled.Add(int.Parse(aLine.Split('\t')[0]));
				itsLastNotificationId = Math.Max(itsLastNotificationId, itsScheduled[itsScheduled.Count - 1]);
			}
		}
		return aPath;
	}

	/// <summary>
	/// Nothing is ever shown to the user when the time comes; the call only appends a line and
	/// returns the new id.
	/// </summary>
	public static int scheduleNotification(long secondsFromNow, string title, string subtitle, string tickerText, string extraData)
	{
		string aPath = Load();
		itsLastNotificationId++;
		itsScheduled.Add(itsLastNotificationId);
		File.AppendAllText(aPath, string.Join("\t", itsLastNotificationId, secondsFromNow, title, subtitle, tickerText, extraData) + "\n");
		return itsLastNotificationId;
	}

	public static void cancelNotification(int notificationId)
	{
		string aPath = Load();
		itsScheduled.Remove(notificationId);
		if (File.Exists(aPath))
		{
			File.WriteAllLines(aPath, Array.FindAll(File.ReadAllLines(aPath), aLine => aLine.Split('\t')[0] != notificationId.ToString()));
		}
	}

	public static void askForReviewNow(string title, string message, bool isAmazonAppStore)
	{
		MobilePluginCallbacks.Later(EtceteraAndroidManager.RaiseAskForReviewRemindMeLater);
	}

	public static void resetAskForReview()
	{
	}
}

public class EtceteraAndroidManager : MonoBehaviour
{
	public static event Action askForReviewWillOpenMarketEvent;
	public static event Action askForReviewRemindMeLaterEvent;
	public static event Action askForReviewDontAskAgainEvent;

	internal static void RaiseAskForReviewRemindMeLater()
	{
		MobilePluginCallbacks.Raise(askForReviewRemindMeLaterEvent, aHandler => aHandler());
	}
}
