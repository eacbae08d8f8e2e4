/*
 * Each physics step, moves the CharacterController on the x–z plane with SimpleMove, using the
 * input axes scaled by speed.
 */
using UnityEngine;

       public class MovementScript : MonoBehaviour
{
    private CharacterController cc;
    public float speed = 10.0f;

    private void Awake()
    {
        cc = GetComponent<CharacterController>();
    }

    private void FixedUpdate()
    {
        Vector3 movement = Vector3.zero;
        movement.x = Input.GetAxis("Horizontal") * speed;
        movement.z = Input.GetAxis("Vertical") * speed;

        cc.SimpleMove(movement);
    }
}
