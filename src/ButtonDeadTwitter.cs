/*
 * Shares a screenshot to Twitter and pays out coins. A click saves the current game mode, shows a
 * wait screen and asks for a screenshot. The screenshot is encoded as PNG and the Twitter login
 * dialog opens. A successful login posts the image. The plugin's finish or fail event then logs
 * out and switches to a success or failure message. Each outcome handler clears the saved mode, so
 * a new share can start.
 */
using UnityEngine;

public class ButtonDeadTwitter : ButtonBase
{
	private byte[] itsTextureBytes;
	/// <summary>
	/// Game mode that was active when the share started. Non-null means a share is still running.
	/// </summary>
	private BFGameController.GameMode? itsGameMode;
	
	// Use this for initialization
	void Start ()
	{
		string consumerKey     = "YOUR_TWITTER_CONSUMER_KEY";
		string consumerSecret  = "YOUR_TWITTER_CONSUMER_SECRET";

		// Handlers are added on every Start and removed when the button is destroyed.
		TwitterManager.loginSucceededEvent += loginSucceeded;
		TwitterManager.loginFailedEvent += OnLoginFailed;
		TwitterManager.requestDidFailEvent += OnRequestFailed;
		TwitterManager.requestDidFinishEvent += OnRequestFinished;
		
		// initialize the plugin
		TwitterAndroid.init( consumerKey, consumerSecret );
	}

	void OnDestroy ()
	{
		TwitterManager.loginSucceededEvent -= loginSucceeded;
		TwitterManager.loginFailedEvent -= OnLoginFailed;
		TwitterManager.requestDidFailEvent -= OnRequestFailed;
		TwitterManager.requestDidFinishEvent -= OnRequestFinished;
	}

	/// <summary>
	/// Runs when the post completes. The session is closed and the message screen's continue target
	/// is set to the saved mode before the success screen is shown.
	/// </summary>
	private void OnRequestFinished(object theResult)
	{
		KGFDebug.Log("Request finished OK");
		Logout();

		if (itsGameMode != null)
		{
			BFGUIMessagePostButton.itsGameModeContinue = itsGameMode.Value;
		}

		BFGameController.SetGameMode(BFGameController.GameMode.MessagePostOK);
		itsGameMode = null;
	}

	private void OnRequestFailed(string theName)
	{
		Debug.LogError("Request failed");
		Logout();

		if (itsGameMode != null)
		{
			BFGUIMessagePostButton.itsGameModeContinue = itsGameMode.Value;
		}

		BFGameController.SetGameMode(BFGameController.GameMode.MessagePostNotOK);
		itsGameMode = null;
	}

	/// <summary>
	/// A failed login skips the message screen and goes straight back to the saved mode.
	/// </summary>
	private void OnLoginFailed(string theName)
	{
		Debug.LogError("Login failed");

		if (itsGameMode != null)
		{
			BFGameController.SetGameMode(itsGameMode.Value);
		}

		itsGameMode = null;
	}

	public override void OnClick ()
	{
		// Offline: records the current mode so the missing-internet OK button can return to it.
		if (Application.internetReachability == NetworkReachability.NotReachable)
		{
			ButtonMissingInternetOK.itsLastGameMode = BFGameController.GetGameMode();
			BFGameController.SetGameMode(BFGameController.GameMode.MissingInternet);
			return;
		}
		// Clicks are ignored while an earlier share is still pending.
		if (itsGameMode == null)
		{
			itsGameMode = BFGameController.GetGameMode();
			BFGameController.SetGameMode(BFGameController.GameMode.PleaseWait);
			KGFAccessor.GetObject<BFGUI>().TakeScreenshot(OnScreenShotComplete);
		}
	}

	private void OnScreenShotComplete(Texture2D theTexture)
	{
		KGFDebug.Log("Screenshot taken");
		itsTextureBytes = theTexture.EncodeToPNG();
		TwitterAndroid.showLoginDialog();
	}

	private void loginSucceeded( string username )
	{
		KGFDebug.Log("Successfully logged in to Twitter");
		// Posts only once a screenshot has been encoded, and only if the plugin reports an active
		// session.
		if (itsTextureBytes != null)
		{
			if (!TwitterAndroid.isLoggedIn())
			{
				return;
			}
			TwitterAndroid.postStatusUpdate("Another senseless death of me in BlackFist", itsTextureBytes);
			// The 100 coins are granted as soon as the post is sent, before its outcome is known.
			KGFAccessor.GetObject<BFInventory>().CollectCoins(100);
		}
	}

	private void Logout()
	{
		KGFDebug.Log("Logout()");
		TwitterAndroid.logout();
	}
}
