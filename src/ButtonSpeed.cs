/*
 * Toggles the game speed through the GUI.
 */
using UnityEngine;

public class ButtonSpeed : ButtonBase
{
	public override void OnClick ()
	{
		base.OnClick ();

		KGFAccessor.GetObject<BFGUI>().ToggleSpeed();
	}
}
