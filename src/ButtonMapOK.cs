/*
 * Reports to the game controller that the map is finished.
 */
using UnityEngine;

public class ButtonMapOK : ButtonBase
{
	public override void OnClick ()
	{
		base.OnClick ();

		KGFAccessor.GetObject<BFGameController>().MapFinished();
	}
}
