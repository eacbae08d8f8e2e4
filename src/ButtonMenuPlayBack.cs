/*
 * Returns from the play menu to the main menu.
 */
using UnityEngine;

public class ButtonMenuPlayBack : ButtonBase 
{
	public override void OnClick ()
	{
		BFGameController.SetGameMode(BFGameController.GameMode.Main);
	}
}
