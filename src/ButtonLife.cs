/*
 * Click handler that only runs the base button behaviour.
 */
using UnityEngine;

public class ButtonLife : ButtonBase
{
	public override void OnClick ()
	{
		base.OnClick ();

	}
}
