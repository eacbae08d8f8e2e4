/*
 * Releasing key 1 or key 2 plays music ID "1" or "2" through the sound manager, pausing the other
 * track so it can resume later.
 */
using UnityEngine;

public class SoundTest : MonoBehaviour 
{
	// Update is called once per frame
	void Update () 
    {
        if(Input.GetKeyUp(KeyCode.Alpha1))
        {
            KGFAccessor.GetObject<KGFSoundManager>().PlayMusic("1");
        }

        if (Input.GetKeyUp(KeyCode.Alpha2))
        {
            KGFAccessor.GetObject<KGFSoundManager>().PlayMusic("2");
        }
	}
}
