/*
 * Swaps the texture shown on a mouse model according to a MouseMode, and reports clicks on the
 * model. SetMouseMode writes one of four textures to the renderer's shared material, and
 * OnMouseDown raises EventMouseClick with this component as sender.
 */
using UnityEngine;

/**
 *	BFEditorDisplayMouse
 *	
 *	Class to change the texture of a mouse 3d model.
 */

public class BFEditorDisplayMouse : MonoBehaviour
{
    //=========================================================================
    //    Events / Delegates
    //=========================================================================
	//	public events
    public KGFDelegate EventMouseClick = new KGFDelegate();


    //=========================================================================
    //    Types
    //=========================================================================
	public enum MouseMode {
		Default,
		OK,
		Cycle,
		NOK,
	}


    //=========================================================================
    //    Public fields/variables.
    //=========================================================================
	public Texture2D itsMouseDefault;
	public Texture2D itsMouseOK;
	public Texture2D itsMouseNOK;
	public Texture2D itsMouseCycle;

    //=========================================================================
    //    Methods
    //=========================================================================
	public void SetMouseMode(MouseMode theMode){
		switch(theMode){
		case MouseMode.Default:
			this.renderer.sharedMaterial.mainTexture = itsMouseDefault;
			break;
		case MouseMode.OK:
			this.renderer.sharedMaterial.mainTexture = itsMouseOK;
			break;
		case MouseMode.NOK:
			this.renderer.sharedMaterial.mainTexture = itsMouseNOK;
			break;
		case MouseMode.Cycle:
			this.renderer.sharedMaterial.mainTexture = itsMouseCycle;
			break;
		}
	}

	/// <summary>
	/// Unity calls this when the mouse is pressed over this object's collider.
	/// </summary>
	private void OnMouseDown(){
		EventMouseClick.Trigger(this);
	}
}
