// Stand-in for the EasyTouch gesture plugin: the start program's swipe command raises a whole swipe.
using UnityEngine;

public class EasyTouch : MonoBehaviour
{
	public delegate void SwipeHandler(Gesture gesture);

	public enum SwipeType { None, Left, Right, Up, Down, Other }

	public static event SwipeHandler On_Swipe;
	public static event SwipeHandler On_SwipeEnd;

	// Raises On_Swipe then On_SwipeEnd with one gesture of that direction.
	public static void Swipe(SwipeType theType)
	{
		Gesture aGesture = new Gesture();
		aGesture.swipe = theType;
		MobilePluginCallbacks.Raise(On_Swipe, aHandler => aHandler(aGesture));
		MobilePluginCallbacks.Raise(On_SwipeEnd, aHandler => aHandler(aGesture));
	}
}

public class Gesture
{
	public EasyTouch.SwipeType swipe;
}
