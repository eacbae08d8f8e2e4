/*
 * Continues the saved game through the game controller.
 */
using UnityEngine;

public class ButtonMenuContinue : ButtonBase
{
	public override void OnClick ()
	{
		base.OnClick ();

		KGFAccessor.GetObject<BFGameController>().ContinueGame();
	}
}
