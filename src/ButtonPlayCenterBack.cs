/*
 * Returns from the play center screen to a mode the opener stored.
 */
using UnityEngine;

public class ButtonPlayCenterBack : ButtonBase 
{
	/// <summary>
	/// Defaults to the main menu until an opener overwrites it.
	/// </summary>
	public static BFGameController.GameMode itsModeBack = BFGameController.GameMode.Main;

	public override void OnClick ()
	{
		base.OnClick ();
		BFGameController.SetGameMode(itsModeBack);
	}
}
