/*
 * Opens the credits through the game controller.
 */
using UnityEngine;

public class ButtonMenuCredits : ButtonBase
{
	public override void OnClick ()
	{
		base.OnClick ();
		
		KGFAccessor.GetObject<BFGameController>().OpenCredits();
	}
}
