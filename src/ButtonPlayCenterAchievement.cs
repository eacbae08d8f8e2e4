/*
 * Shows the Android achievements screen.
 */
using UnityEngine;

public class ButtonPlayCenterAchievement : ButtonBase 
{
	public override void OnClick ()
	{
		base.OnClick ();
		BFAchievements.DisplayAndroidAchievements();
	}
}
