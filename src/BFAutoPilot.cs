/*
 * While the game is in-game and autopilot is on in BFInventory, entering this trigger presses
 * itsKeyCode on BFSimulator once until Reset. On mirrored tiles the left and right arrows are
 * swapped.
 */
using UnityEngine;

public class BFAutoPilot : MonoBehaviour 
{
	public KeyCode itsKeyCode;
	
	[HideInInspector]
	public BFTile itsTile;
	
	private bool itsTriggered;
	
	void OnTriggerEnter(Collider theOther)
	{
		if (itsTriggered)
		{
			return;
		}
		// Returning here leaves itsTriggered false, so a later entry can still fire.
		if ( BFGameController.GetGameMode() != BFGameController.GameMode.InGame )
		{
			return;
		}
		
		if (KGFAccessor.GetObject<BFInventory>().GetIsAutoPilot())
		{
			if (itsTile.itsMirrored == true)
			{
				if (itsKeyCode == KeyCode.LeftArrow)
				{
					KGFAccessor.GetObject<BFSimulator>().Press(KeyCode.RightArrow);
				}
				else if(itsKeyCode == KeyCode.RightArrow)
				{
					KGFAccessor.GetObject<BFSimulator>().Press(KeyCode.LeftArrow);
				}
				else
				{
					KGFAccessor.GetObject<BFSimulator>().Press(itsKeyCode);
				}
			}
			else
			{
				KGFAccessor.GetObject<BFSimulator>().Press(itsKeyCode);
			}
			
			itsTriggered = true;
		}
	}
	
	public void Reset()
	{
		itsTriggered = false;
	}
}
