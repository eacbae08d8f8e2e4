/*
 * Leaves the pause menu and resumes play at normal speed after a countdown.
 */
using UnityEngine;

public class ButtonMenuPauseContinue : ButtonBase
{
	public override void OnClick ()
	{
		base.OnClick ();
		// The speed is reset and play mode set before the countdown starts.
		KGFAccessor.GetObject<BFSimulator>().ResetSpeed();
		KGFAccessor.GetObject<BFSimulator>().SetSimulatorMode(BFSimulator.SimulatorMode.Play);
		BFGameController.SetGameMode(BFGameController.GameMode.PreIngameCountdown);
	}
}
