/*
 * Tells the enemy simulator to evade the player.
 */
using UnityEngine;

public class ButtonEvade : ButtonBase
{
	public override void OnClick ()
	{
		base.OnClick ();
		KGFAccessor.GetObject<BFSimulatorEnemies>().EvadeSelf();
	}
}
