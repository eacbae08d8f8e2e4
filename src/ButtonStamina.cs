/*
 * Click handler that only runs the base button behaviour.
 */
using UnityEngine;

public class ButtonStamina : ButtonBase
{
	public override void OnClick ()
	{
		base.OnClick ();

	}
}
