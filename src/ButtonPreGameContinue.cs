/*
 * Leaves the pre-game screen and sets the simulator to play.
 */
using UnityEngine;

public class ButtonPreGameContinue : ButtonBase
{
	public override void OnClick ()
	{
		base.OnClick ();
		// The game mode is switched before the simulator starts.
		BFGameController.SetGameMode(BFGameController.GameMode.InGame);
		KGFAccessor.GetObject<BFSimulator>().SetSimulatorMode(BFSimulator.SimulatorMode.Play);
	}
}
