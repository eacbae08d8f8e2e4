/*
 * Returns from the story menu to the play menu.
 */
using UnityEngine;

public class ButtonMenuPlayStoryBack : ButtonBase 
{
	public override void OnClick ()
	{
		base.OnClick ();
		BFGameController.SetGameMode(BFGameController.GameMode.MenuPlay);
	}
}
