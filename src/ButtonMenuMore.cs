/*
 * Switches to the "more" menu.
 */
using UnityEngine;

public class ButtonMenuMore : ButtonBase 
{
	public override void OnClick ()
	{
		base.OnClick ();
		BFGameController.SetGameMode(BFGameController.GameMode.MenuMore);
	}
}
