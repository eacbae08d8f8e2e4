/*
 * Enables KGFOrbitCam input while the right mouse button is held, using the component found on
 * this GameObject.
 */
using UnityEngine;

public class temp_camera_control : MonoBehaviour
{
	public KGFOrbitCam itsOrbitCam;
	
	void Start()
	{
		itsOrbitCam = GetComponent<KGFOrbitCam>();
	}
	
	void Update()
	{
		if ( Input.GetMouseButtonDown(1) )
		{
			itsOrbitCam.EnableInput(true);
		}
		else if (Input.GetMouseButtonUp(1) )
		{
			itsOrbitCam.EnableInput(false);
		}
	}
}
