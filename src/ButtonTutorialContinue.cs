/*
 * Closes the tutorial and resumes play.
 */
using UnityEngine;

public class ButtonTutorialContinue : ButtonBase
{

	public override void OnClick ()
	{
		base.OnClick ();

		BFGameController.SetGameMode(BFGameController.GameMode.InGame);
	}
}
