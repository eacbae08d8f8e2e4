/*
 * Shows the Android leaderboard.
 */
using UnityEngine;

public class ButtonPlayCenterLeaderboard : ButtonBase 
{
	public override void OnClick ()
	{
		base.OnClick ();
		BFAchievements.DisplayAndroidLeaderboard();
	}
}
