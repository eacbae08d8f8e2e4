/*
 * Returns from the "more" menu to the main menu.
 */
using UnityEngine;

public class ButtonMenuMoreBack : ButtonBase 
{
	public override void OnClick ()
	{
		base.OnClick ();
		BFGameController.SetGameMode(BFGameController.GameMode.Main);
	}
}
