/*
 * Turns BFSimulator max-walk mode on when a collider enters this trigger and off when it exits.
 */
using UnityEngine;

public class BFAreaSlow : MonoBehaviour 
{
	void OnTriggerEnter(Collider theOther)
	{
		KGFAccessor.GetObject<BFSimulator>().SetMaxWalkMode(true);
	}
	
	void OnTriggerExit(Collider theOther)
	{
		KGFAccessor.GetObject<BFSimulator>().SetMaxWalkMode(false);
	}
}
