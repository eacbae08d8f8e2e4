/*
 * Entering this trigger prohibits sideways changes on the BFSimulator, and leaving it allows them
 * again, but only when a simulator can be found.
 */
using UnityEngine;

public class BFProhibitSidewayChange : MonoBehaviour 
{	
	void OnTriggerEnter(Collider theOther)
	{
		if (KGFAccessor.GetObject<BFSimulator>())
		{
			KGFAccessor.GetObject<BFSimulator>().ProhibitSideWayChange( true );
		}
	}
	
	void OnTriggerExit(Collider theOther)
	{
		if (KGFAccessor.GetObject<BFSimulator>())
		{
			KGFAccessor.GetObject<BFSimulator>().ProhibitSideWayChange( false );
		}
	}
}
