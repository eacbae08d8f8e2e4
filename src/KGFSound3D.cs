/*
 * Scales this object's AudioSource by the manager's volume for its category, using the volume
 * found at Start as the base. It subscribes to the static volume event in Start and unsubscribes
 * in OnDestroy, which keeps destroyed objects off the shared list.
 */
using UnityEngine;

public class KGFSound3D : MonoBehaviour
{
    public KGFSoundManager.KGFAudioType itsType;

    float itsStartVolume = 1f;

    void Start()
    {
        itsStartVolume = audio.volume;

        KGFSoundManager.EventVolumeChanged += OnVolumeChanged;

        UpdateVolume();
    }

    void OnDestroy()
    {
        KGFSoundManager.EventVolumeChanged -= OnVolumeChanged;
    }

    void UpdateVolume()
    {
        KGFSoundManager soundManager = KGFAccessor.GetObject<KGFSoundManager>();

        if(soundManager != null)
        {
            float volume = soundManager.GetVolume(itsType);

            // Example: a start volume of 0.5 with a category volume of 0.4 gives 0.2.
            audio.volume = itsStartVolume * volume;
        }
    }

    void OnVolumeChanged(object theSender, System.EventArgs theArgs)
    {
        UpdateVolume();
    }
}
