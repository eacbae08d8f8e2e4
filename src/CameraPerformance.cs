using UnityEngine;

/// <summary>
/// Disables the event system of the camera to prevent performance issues in combination with the NGUI.
/// </summary>
public class CameraPerformance : MonoBehaviour
{
	/// <summary>
	/// Start this instance.
	/// </summary>
	void Start ()
	{
		// A mask of 0 turns off camera mouse events for all layers, so OnMouse callbacks on
		// objects in this camera's view stop working.
		camera.eventMask = 0;
	}
}
