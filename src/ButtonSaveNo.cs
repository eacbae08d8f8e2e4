/*
 * Declines saving and resumes play.
 */
using UnityEngine;

public class ButtonSaveNo : ButtonBase
{
	public override void OnClick ()
	{
		BFGameController.SetGameMode(BFGameController.GameMode.InGame);
	}
}
