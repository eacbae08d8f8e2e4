/*
 * Closes the inventory, either to a stored mode or back into play.
 */
using UnityEngine;

public class ButtonInventoryBack : ButtonBase
{
	public override void OnClick ()
	{
		base.OnClick ();
		// A stored return mode takes priority. Without one, the simulator is set to play at reset
		// speed before the countdown.
		if (BFInventory.itsGameModeAfterClose != null)
		{
			BFGameController.SetGameMode(BFInventory.itsGameModeAfterClose.Value);
		}
		else
		{
			KGFAccessor.GetObject<BFSimulator>().ResetSpeed();
			KGFAccessor.GetObject<BFSimulator>().SetSimulatorMode(BFSimulator.SimulatorMode.Play);
			BFGameController.SetGameMode(BFGameController.GameMode.PreIngameCountdown);
		}
	}
}
