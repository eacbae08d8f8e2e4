/*
 * Saves at a savepoint: restores health and stamina, pays the savepoint price, saves the story,
 * plays a sound and resumes play.
 */
using UnityEngine;

public class ButtonSaveYes : ButtonBase
{
	public string itsSound = "savepoint";

	public override void OnClick ()
	{
		// Each optional component is checked before use, so a missing character, serializer or
		// sound manager only skips its step.
		if (KGFAccessor.GetObject<BFCharacter>())
		{
			KGFAccessor.GetObject<BFCharacter>().SetHealthToMax();
			KGFAccessor.GetObject<BFCharacter>().SetStaminaToMax();
		}

		BFInventory inv = KGFAccessor.GetObject<BFInventory>();
		// The price comes from the savepoint screen and is paid whether or not a save follows.
		inv.SpendCoins(KGFAccessor.GetObject<BFGUISavepoint>().itsMoneyNeeded);

		if (KGFAccessor.GetObject<BFSerializer>())
		{
			// The savepoint is marked as used before the story is saved.
			BFGameController.UseSavePoint();
			KGFAccessor.GetObject<BFSerializer>().SaveStory();
		}

		if (KGFAccessor.GetObject<KGFSoundManager>())
		{
			KGFAccessor.GetObject<KGFSoundManager>().PlaySFX(itsSound);
		}

		BFGameController.SetGameMode(BFGameController.GameMode.InGame);
	}
}
