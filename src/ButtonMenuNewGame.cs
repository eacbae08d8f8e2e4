/*
 * Starts a new game through the game controller.
 */
using UnityEngine;

public class ButtonMenuNewGame : ButtonBase
{
	public override void OnClick ()
	{
		base.OnClick ();
		
		KGFAccessor.GetObject<BFGameController>().NewGame();
	}
}
