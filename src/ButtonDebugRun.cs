/*
 * Debug checkbox, visible only in the InGame mode, that toggles the simulator's test mode.
 */
using UnityEngine;
using System;

public class ButtonDebugRun : ButtonBase
{
	void Start()
	{
		// Syncs the checkbox with the current test mode, so its first click flips the real value.
		GetComponent<UICheckbox>().isChecked = KGFAccessor.GetObject<BFSimulator>().itsTestMode;

		BFGameController.EventGameModeChanged += OnGameModeChanged;
		UpdateVisibility();
	}

	private void OnGameModeChanged(object theSender, System.EventArgs theArgs)
	{
		UpdateVisibility();
	}

	private void UpdateVisibility()
	{
		gameObject.SetActive(BFGameController.GetGameMode() == BFGameController.GameMode.InGame);
	}

	public override void OnClick ()
	{
		base.OnClick ();

		KGFAccessor.GetObject<BFSimulator>().itsTestMode = !KGFAccessor.GetObject<BFSimulator>().itsTestMode;
	}
}
