/*
 * Opens settings from the pause menu, so the settings OK button returns to pause.
 */
using UnityEngine;

public class ButtonMenuPauseSettings : ButtonBase
{
	public override void OnClick ()
	{
		base.OnClick ();

		ButtonSettingsOK.itsGameModePrevious = BFGameController.GameMode.MenuPause;
		BFGameController.SetGameMode(BFGameController.GameMode.Settings);
	}
}
