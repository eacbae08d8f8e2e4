/*
 * Opens the play center question screen and remembers the current mode for its back button.
 */
using UnityEngine;

public class ButtonMenuAchievements : ButtonBase 
{
	public override void OnClick ()
	{
		base.OnClick ();
		ButtonPlayCenterBack.itsModeBack = BFGameController.GetGameMode();
		BFGameController.SetGameMode(BFGameController.GameMode.AndroidPlayCenterQuestion);
	}
}
