using UnityEngine;

/**
 *	Editor Knob.
 *	Holds information about its direction and which tile parst it belongs to.
 */

public class BFEditorKnob : MonoBehaviour
{
    //	public events
	public KGFDelegate EventClick = new KGFDelegate();

	public BFLevel.LevelCoords itsLevelCoords;
	public BFEditorDisplayKnobs.Direction itsDirection;

	/// <summary>
	/// Fires only when the mouse is released over the same collider it was pressed on.
	/// </summary>
	private void OnMouseUpAsButton(){
		EventClick.Trigger(this);
	}
}
