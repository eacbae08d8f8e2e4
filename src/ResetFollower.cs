/*
 * Turns emission back on for this object's particle system whenever it is enabled.
 */
using UnityEngine;

  public class ResetFollower : MonoBehaviour
{
    void OnEnable()
    {
        particleSystem.enableEmission = true;
    }
}
