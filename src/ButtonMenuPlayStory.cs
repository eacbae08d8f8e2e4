/*
 * Opens the story menu when a save game exists, otherwise starts a new game directly.
 */
using UnityEngine;

public class ButtonMenuPlayStory : ButtonBase 
{
	public override void OnClick ()
	{
		base.OnClick ();

		BFSerializer serializer = KGFAccessor.GetObject<BFSerializer>();
		if (serializer.GetHasSaveGame())
		{
			BFGameController.SetGameMode(BFGameController.GameMode.MenuPlayStory);
		}
		else
		{
			KGFAccessor.GetObject<BFGameController>().NewGame();
		}
	}
}
