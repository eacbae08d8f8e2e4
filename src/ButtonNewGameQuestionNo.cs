/*
 * Declines the new-game question and returns to the main menu.
 */
using UnityEngine;

public class ButtonNewGameQuestionNo : ButtonBase
{
	public override void OnClick ()
	{
		BFGameController.SetGameMode(BFGameController.GameMode.Main);
	}
}
