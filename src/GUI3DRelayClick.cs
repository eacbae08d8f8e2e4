/*
 * Holds a target GameObject and three message names, which default to Unity's mouse callback
 * names.
 */
using UnityEngine;

public class GUI3DRelayClick : MonoBehaviour
{
	public GameObject itsRelayGameObject;
	public string itsMessageMouseUp		= "OnMouseUp";
	public string itsMessageMouseDown	= "OnMouseDown";
	public string itsMessageMouseUpAsButton	= "OnMouseUpAsButton";
}
