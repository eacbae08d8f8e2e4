/*
 * Wraps one AudioSource on this GameObject, adding one if it is missing, and plays, stops or
 * pauses it. Looping clips fade with iTween, while one-shots change at once. The fade level 0..1
 * in itsValueCurrent is multiplied by itsMaxVolume, the volume of the item's audio category, to
 * give the real volume. A non-empty itsID marks the item as taken, and Stop, Reset and Update
 * clear it so the manager can hand the item out again.
 */
using UnityEngine;

public class AudioSourcePoolItem : MonoBehaviour
{
    public KGFSoundManager.KGFAudioType    itsType;
    private float                          itsValueCurrent;
    private float                          itsMaxVolume    = 1f;
    private float                          itsFadeTime     = 0.5f;

    public string                          itsID           = string.Empty;

    void Awake()
    {
        Init();
    }

    public void Init()
    {
        if (audio == null)
            gameObject.AddComponent<AudioSource>();      
    }

    public void Play()
    {
        Play(audio.clip, audio.loop);
    }

    public void Play(AudioClip theClip, bool theLoop)
    {
        if (audio.clip != theClip)
            audio.clip = theClip;

        if (audio.loop != theLoop)
            audio.loop = theLoop;

        // Reapplies the current fade level so a newly set max volume takes effect before any fade
        // starts.
        VolumeUpdate(itsValueCurrent);

        // Kills any running fade, so an earlier fade-out cannot fire OnStopped or OnPaused after
        // this call.
        iTween.Stop(gameObject);

        if (theLoop == true)
            iTween.ValueTo(gameObject, iTween.Hash("from", itsValueCurrent, "to", 1, "time", itsFadeTime, "onupdate", "VolumeUpdate"));
        else
            VolumeUpdate(1f);

        // A clip that is already playing is not restarted; only its volume changes.
        if(audio.isPlaying == false)
            audio.Play();
    }

    public void Stop()
    {
        // The ID is cleared at once, even while a loop is still fading out, so the manager may
        // reuse the item before it goes silent.
        itsID           = string.Empty;

        iTween.Stop(gameObject);

        if (audio.loop == true)
            iTween.ValueTo(gameObject, iTween.Hash("from", itsValueCurrent, "to", 0, "time", itsFadeTime, "onupdate", "VolumeUpdate", "oncomplete", "OnStopped"));
        else
            OnStopped();
    }

    public void Pause()
    {
        iTween.Stop(gameObject);

        if(audio.loop == true)
            iTween.ValueTo(gameObject, iTween.Hash("from", itsValueCurrent, "to", 0, "time", itsFadeTime, "onupdate", "VolumeUpdate", "oncomplete", "OnPaused"));
        else
            OnPaused();
    }

    public bool IsPlaying()
    {
        return audio.isPlaying;
    }

    private void OnStopped()
    {
        audio.Stop();
    }

    private void OnPaused()
    {
        audio.Pause();
    }

    private void VolumeUpdate(float theVolume)
    {
        itsValueCurrent     = theVolume;
        // Example: fade level 0.5 with max volume 0.8 gives an AudioSource volume of 0.4.
        audio.volume        = theVolume * itsMaxVolume;
    }

    public void SetMaxVolume(float theVolume)
    {
        itsMaxVolume        = theVolume;
        audio.volume        = itsValueCurrent * itsMaxVolume;
    }

    public void Reset()
    {
        itsID               = string.Empty;
        audio.Stop();
        audio.clip          = null;
    }

    void Update()
    {
        // reset id to allow using this again

        if (IsPlaying() == false && audio.loop == false)
            itsID = string.Empty;
    }
}
