using UnityEngine;

/// <summary>
/// OK button of the post result screens; returns to the mode the post was started from.
/// </summary>
public class BFGUIMessagePostButton : ButtonBase
{
	public static BFGameController.GameMode itsGameModeContinue = BFGameController.GameMode.Main;

	public override void OnClick ()
	{
		base.OnClick ();
		BFGameController.SetGameMode(itsGameModeContinue);
	}
}
