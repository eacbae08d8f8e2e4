using UnityEngine;

/// <summary>
/// Closes settings and returns to whichever mode opened them.
/// </summary>
public class ButtonSettingsOK : ButtonBase 
{
	/// <summary>
	/// Set by each settings opener. Defaults to the main menu.
	/// </summary>
	public static BFGameController.GameMode itsGameModePrevious = BFGameController.GameMode.Main;

	public override void OnClick ()
	{
		base.OnClick ();
		BFGameController.SetGameMode(itsGameModePrevious);
	}
}
