/*
 * Turns this object every frame to face the main camera, whose transform is cached once in Start.
 */
using UnityEngine;

public class BFLookat : MonoBehaviour
{
	private Transform itsTransform;
	private Transform itsCameraTransform;
	
	void Start()
	{
		itsTransform = transform;
		itsCameraTransform = Camera.main.transform;
	}
	
	
	void Update ()
	{
		if (itsCameraTransform != null)
		{
			itsTransform.LookAt( itsCameraTransform );
		}
	}
}
