/*
 * Pans and zooms the camera with the mouse. While mouse button 2 is held, the world point under
 * the cursor is sampled each frame, and this object is moved by the opposite of how far that point
 * shifted, so the grabbed spot stays under the cursor. The scroll wheel changes a clamped target
 * orthographic size, which the main camera eases toward.
 */
using UnityEngine;

public class BFEditorCamera : MonoBehaviour
{
    bool itsDragMode;
    
    Camera itsCameraMain;
    
    int itsMouseButton = 2;
    
    Vector3 itsMouseDownPoint3D = Vector3.zero;
    
    Vector3 itsScreenToWorldPointOffset = new Vector3(0, 0, 10);
    
    float itsScrollSpeed = 10.0f;
    float itsScrollDest = 10.0f;
    
	void Start()
	{
        itsCameraMain = Camera.main;
	}
    
    void Update()
    {
        if(Input.GetMouseButtonDown(itsMouseButton))
        {
            itsDragMode = true;
            itsMouseDownPoint3D = itsCameraMain.ScreenToWorldPoint(Input.mousePosition + itsScreenToWorldPointOffset);
        }
        if(Input.GetMouseButtonUp(itsMouseButton))
        {
            itsDragMode = false;
            itsMouseDownPoint3D = Vector3.zero;
        }
        
        if(itsDragMode == true)
        {
            Vector3 aP = itsCameraMain.ScreenToWorldPoint(Input.mousePosition + itsScreenToWorldPointOffset);
            Vector3 aMove = (aP - itsMouseDownPoint3D);
            
            transform.position -= aMove;
            
            // The point is sampled again after the move, so next frame's delta counts only new
            // cursor motion.
            itsMouseDownPoint3D = itsCameraMain.ScreenToWorldPoint(Input.mousePosition + itsScreenToWorldPointOffset);
        }

        // Scroll axis 0.1 times speed 10 lowers the target by 1 (zooming in), kept within 1 to 50.
        itsScrollDest = Mathf.Clamp(itsScrollDest - Input.GetAxis("Mouse ScrollWheel") * itsScrollSpeed, 1f, 50f);
        // Eases toward the target at itsScrollSpeed size units per second.
        itsCameraMain.orthographicSize = Mathf.MoveTowards(itsCameraMain.orthographicSize, itsScrollDest, Time.deltaTime * itsScrollSpeed);
    }
}
