/*
 * Returns from the missing-internet screen to the mode the sender recorded.
 */
using UnityEngine;

public class ButtonMissingInternetOK : ButtonBase
{
	/// <summary>
	/// Set by the caller before switching to the missing-internet mode.
	/// </summary>
	public static BFGameController.GameMode itsLastGameMode;

	public override void OnClick ()
	{
		base.OnClick ();

		BFGameController.SetGameMode(itsLastGameMode);
	}
}
