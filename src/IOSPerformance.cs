using UnityEngine;

/// <summary>
/// IOS performance. Can be used to deactivate insane stuff, if the iPhone version is too bad. How to use: assign this component to a GameObject in the scene and assign the Generation that should be deactivated. Register this GameObject also in the configuration prefab.
/// </summary>
public class IOSPerformance : MonoBehaviour
{
	/// <summary>
	/// Lists the device generations on which this object is switched off; it is only data here.
	/// </summary>
	public iPhoneGeneration[] itsDeactivatedOnGeneration = new iPhoneGeneration[0];
}
