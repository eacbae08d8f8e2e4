/*
 * Toggles the left-hand option, whose default when unset is false.
 */
using UnityEngine;

public class ButtonSettingsLeftHand : ButtonBase 
{
	public override void OnClick ()
	{
		base.OnClick ();
		BFGameController.SetOption(BFGameController.BFOption.LeftHandMode, !BFGameController.GetOptionBool(BFGameController.BFOption.LeftHandMode, false));
	}
}
