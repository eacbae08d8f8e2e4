using UnityEngine;

/// <summary>
/// Opens settings from the main menu, so OK returns there.
/// </summary>
public class ButtonSettingsOpen : ButtonBase 
{
	public override void OnClick ()
	{
		base.OnClick ();
		ButtonSettingsOK.itsGameModePrevious = BFGameController.GameMode.Main;
		BFGameController.SetGameMode(BFGameController.GameMode.Settings);
	}
}
