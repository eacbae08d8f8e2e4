using UnityEngine;
using System.Collections;

/// <summary>
/// Rotate a Gameobject relative.
/// </summary>
public class rotate : MonoBehaviour
{
	/// <summary>
	/// The rotation.
	/// </summary>
	public Vector3 itsRotation = Vector3.one;
	
	/// <summary>
	/// The rotation time.
	/// </summary>
	public float itsRotationTime = 5.0f;

	Transform itsTransform;
	
	/// <summary>
	/// Start this instance.
	/// </summary>
	void Start ()
	{
		itsTransform = transform;
	}
	
	/// <summary>
	/// Update this instance.
	/// </summary>
	void Update ()
	{
		// itsRotation is the angle in degrees turned every itsRotationTime seconds; (360,0,0) with
		// 5 seconds is 72 degrees per second on x. A time of zero divides by zero.
		itsTransform.Rotate (itsRotation * Time.deltaTime / itsRotationTime);
	}
	
	/// <summary>
	/// Reset this instance.
	/// </summary>
	public void Reset ()
	{
		// Sets world angles, not local ones, to zero.
		transform.eulerAngles = Vector3.zero;
	}
	
	/// <summary>
	/// Runs once.
	/// </summary>
	public void RunOnce ()
	{
		Reset ();
		enabled = true;
		// With the default values, one run turns by exactly itsRotation before the component
		// disables itself; frame timing can change this a little.
		StartCoroutine (Rotator ());	
	}
	
	/// <summary>
	/// Stops after the specified seconds.
	/// </summary>
	IEnumerator Rotator ()
	{
		yield return new WaitForSeconds (itsRotationTime);
		enabled = false;
	}
}
