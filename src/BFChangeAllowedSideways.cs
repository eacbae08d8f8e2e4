/*
 * Entering the trigger copies this instance's setting into a static field shared by all instances,
 * so the latest trigger entered wins.
 */
using UnityEngine;

public class BFChangeAllowedSideways : MonoBehaviour
{
	public enum AllowedSidewaysType
	{
		All,
		LeftMiddle,
		MiddleRight,
		Left,
		Middle,
		Right
	}
	
	static public AllowedSidewaysType itsAllowedSideWaysAll = AllowedSidewaysType.All;
	
	public AllowedSidewaysType itsAllowedSideWays;
	
	void OnTriggerEnter(Collider theOther)
	{
		itsAllowedSideWaysAll = itsAllowedSideWays;
	}
}
