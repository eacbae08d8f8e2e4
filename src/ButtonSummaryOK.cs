/*
 * Leaves the summary and moves on to the next world.
 */
using UnityEngine;

public class ButtonSummaryOK : ButtonBase 
{
	public override void OnClick ()
	{
		base.OnClick ();

		KGFAccessor.GetObject<BFGameController>().MoveToNextWorld();
	}
}
