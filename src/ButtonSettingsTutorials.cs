using UnityEngine;

/// <summary>
/// Toggles the tutorials option, whose default when unset is true.
/// </summary>
public class ButtonSettingsTutorials : ButtonBase 
{
	public override void OnClick ()
	{
		base.OnClick ();
		BFGameController.SetOption(BFGameController.BFOption.Tutorials, !BFGameController.GetOptionBool(BFGameController.BFOption.Tutorials, true));
	}
}
