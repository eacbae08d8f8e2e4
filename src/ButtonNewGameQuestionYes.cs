/*
 * Confirms the new-game question through the game controller.
 */
using UnityEngine;

public class ButtonNewGameQuestionYes : ButtonBase
{
	public override void OnClick ()
	{
		KGFAccessor.GetObject<BFGameController>().NewGameYes();
	}
}
