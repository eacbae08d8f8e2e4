/*
 * Pauses the game through the game controller.
 */
using UnityEngine;

public class ButtonMenuOpen : ButtonBase
{
	public override void OnClick ()
	{
		base.OnClick ();

		KGFAccessor.GetObject<BFGameController>().PauseGame();
		
	}
}
