/*
 * Each physics step, places this object at the target's position plus a world-space offset and
 * turns it to face the target.
 */
using UnityEngine;


   public class AttachCamera : MonoBehaviour
{
    private Transform myTransform;
    public Transform target;
    /// <summary>
    /// The default offset puts the object 5 units up and 5 toward negative z.
    /// </summary>
    public Vector3 offset = new Vector3(0, 5.0f, -5.0f);

    void Start()
    {
        myTransform = transform;
    }

    void FixedUpdate()
    {
        if (target != null)
        {
            myTransform.position = target.position + offset;

            myTransform.LookAt(target.position, Vector3.up);
        }
    }
}
