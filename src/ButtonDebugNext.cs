/*
 * Debug button, shown only in the InGame mode, that jumps to the next world. The N key does the
 * same.
 */
using UnityEngine;

public class ButtonDebugNext : ButtonBase
{
	void Start()
	{
		BFGameController.EventGameModeChanged += OnGameModeChanged;
		UpdateVisibility();
	}

	private void OnGameModeChanged(object theSender, System.EventArgs theArgs)
	{
		UpdateVisibility();
	}

	private void UpdateVisibility()
	{
		// Runs at start and after every game mode change, so the button appears only during play.
		gameObject.SetActive(BFGameController.GetGameMode() == BFGameController.GameMode.InGame);
	}

	public override void OnClick ()
	{
		base.OnClick ();

		KGFAccessor.GetObject<BFGameController>().MoveToNextWorld();
	}
	
	void Update()
	{
		// Keyboard shortcut that works even when no click happens.
		if (Input.GetKeyDown(KeyCode.N))
		{
			KGFAccessor.GetObject<BFGameController>().MoveToNextWorld();
		}
	}
}
