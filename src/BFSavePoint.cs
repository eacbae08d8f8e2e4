/*
 * Entering this save point's trigger makes it the current save point and raises the save question
 * during play, except on the first tile.
 */
using UnityEngine;

public class BFSavePoint : MonoBehaviour {
	
	public static BFSavePoint itsSavePointCurrent;
	
	public int itsPrice = 1000;
	public int itsPriceIncrease = 100;
	
	public static int itsWorldSavePointsBefore = 0;
	
	public int  GetPrice()
	{
		// For example, with the defaults and 2 earlier save points, 1000 + 100 × 2 = 1200.
		return itsPrice + itsPriceIncrease * itsWorldSavePointsBefore;
	}
	
	void OnTriggerEnter(Collider theOther)
	{
		if (KGFAccessor.GetObject<BFSimulator>().GetIsFirstTile())
			return;
		itsSavePointCurrent = this;
		if (BFGameController.GetGameMode() == BFGameController.GameMode.InGame)
		{
			BFGameController.SetGameMode( BFGameController.GameMode.SaveQuestion);
		}
	}
}
