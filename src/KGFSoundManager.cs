/*
 * Plays audio clips by ID through a fixed pool of AudioSourcePoolItem children built in KGFAwake,
 * and keeps one volume per audio type. Play scans the pool first. Items of the same type and ID
 * may be resumed or refreshed, and other playing items of that type may be stopped or paused. If
 * nothing was resumed, a free item gets a random clip from the ID's entry. Clips are loaded from
 * Resources by name and cached. SetVolume updates the matching pool items and raises the static
 * EventVolumeChanged so KGFSound3D objects follow.
 */
using UnityEngine;
using System.Collections.Generic;

public class KGFSoundManager : KGFObject
{
    public enum KGFAudioType
    {
        SFX,
        Music,
        Speech
    }

    public enum ChangeOtherType
    {
        No,
        StopAllOthersOfType,
        PauseAllOthersOfType
    }

    [System.Serializable]
    public class AudioClipID
    {
        public string       itsID           = string.Empty;
        public string[]     itsClipNames;
        public bool         itsPreload;
    }

    /// <summary>
    /// Indexed by (int)KGFAudioType, with one slot per enum value. KGFAwake sets every slot to 1.
    /// </summary>
    float[]                         itsVolumes;
    
    List<AudioSourcePoolItem>       itsPool                 = new List<AudioSourcePoolItem>();
    /// <summary>
    /// The pool never grows after awake. When every item is busy, the lookup logs an error and the
    /// new sound is not played.
    /// </summary>
    public int                      itsMinPoolSize          = 10;

    public List<AudioClipID>        itsClips                = new List<AudioClipID>();

    Dictionary<string, AudioClip>   itsAudioClipCache       = new Dictionary<string, AudioClip>();      

    protected override void KGFAwake()
    {
        for (int i = 0; i < itsMinPoolSize; i++)
        {
            itsPool.Add(CreateAudioSource());      
        }

        // Array length follows the enum, so adding an audio type adds a volume slot.
        itsVolumes = new float[System.Enum.GetValues(typeof(KGFAudioType)).Length];

        for (int i = 0; i < itsVolumes.Length; i++)
            itsVolumes[i] = 1f;

        PreloadClips();
    }

    void PreloadClips()
    {
        for(int i = 0; i < itsClips.Count; i++)
        {
            if(itsClips[i].itsPreload == true)
            {
                foreach(string s in itsClips[i].itsClipNames)
                {
                    GetAudioClip(s);
                }
            }          
        }
    }

    AudioSourcePoolItem CreateAudioSource()
    {
        GameObject audioSource = new GameObject("AudioSource");
        audioSource.transform.parent = transform;

        AudioSourcePoolItem poolItem = audioSource.AddComponent<AudioSourcePoolItem>();

        poolItem.Init();

        return poolItem;
    }

    AudioSourcePoolItem GetUnusedAudioSource()
    {
        for(int i = 0; i < itsPool.Count; i++)
        {
            // Free means silent and without an ID. A paused music item keeps its ID and so stays
            // reserved.
            if (itsPool[i].IsPlaying() == false && string.IsNullOrEmpty(itsPool[i].itsID) == true)
                return itsPool[i];
        }

        KGFDebug.LogError("GetUnusedAudioSource() did not find unused audio source");
        return null;
    }

    AudioClip GetAudioClipByID(string theID)
    {
        string randomClipName = GetRandomClipNameByID(theID);

        // Empty comes back when the ID is unknown or its entry lists no clip names.
        if(randomClipName == string.Empty)
        {
            Debug.LogError("cannot get random clipname for id: " + theID);
            return null;
        }

        return GetAudioClip(randomClipName);
    }
    AudioClip GetAudioClip(string theClipName)
    {
        // check cache

        if (itsAudioClipCache.ContainsKey(theClipName))
            return itsAudioClipCache[theClipName];

        // load new audioclip and add to cache

        AudioClip clip = Resources.Load(theClipName) as AudioClip;

        if (clip == null)
        {
            Debug.LogError("could not load AudioClip: " + theClipName + " from Resources!");
            return null;
        }

        itsAudioClipCache.Add(theClipName, clip);

        // unload to free memory

        Resources.UnloadAsset(clip);

        KGFDebug.Log("Loaded audioclip: " + theClipName);

        return clip;
    }
    string GetRandomClipNameByID(string theID)
    {
        for (int i = 0; i < itsClips.Count; i++)
        {
            if (theID == itsClips[i].itsID)
            {
                if (itsClips[i].itsClipNames.Length > 0)
                {
                    // Random.Range with ints excludes the upper bound. With 3 names the index is
                    // 0, 1 or 2.
                    return itsClips[i].itsClipNames[Random.Range(0, itsClips[i].itsClipNames.Length)];
                }
                return string.Empty;
            }
        }

        KGFDebug.LogError("GetRandomClipNameByID() did not find clip with id:" + theID);
        return string.Empty;
    }

    public void SetVolume(KGFAudioType theType, float theVolume)
    {
        // Example: 1.5 is stored as 1 and -0.2 as 0.
        theVolume           = Mathf.Clamp(theVolume, 0f, 1f);

        itsVolumes[(int)theType] = theVolume;

        for (int i = 0; i < itsPool.Count; i++)
        {
            // Only items last given this type are changed. Items of other types keep their scale.
            if (itsPool[i].itsType == theType)
                itsPool[i].SetMaxVolume(theVolume);
        }

        EventVolumeChanged.Trigger(this);
    }

    public float GetVolume(KGFAudioType theType)
    {
        return itsVolumes[(int)theType];
    }

    public void Play(string theID, KGFAudioType theType, bool theLoop, ChangeOtherType theChangeOthers, bool theTryContinue, bool theCheckIfAlreadyRunning)
    {
        if (string.IsNullOrEmpty(theID))
            return;

        bool isContinueOrAlreadyRunning = false;

        for(int i = 0; i < itsPool.Count; i++)
        {
            if (itsPool[i].itsType == theType)
            {
                // Matches need the same ID and type; an item with the same ID under another type
                // counts as an "other" only if that type matches.
                if(itsPool[i].itsID == theID)
                {
                    // An item already playing this ID is not restarted. Its Play only reapplies
                    // the fade toward full volume.
                    if(itsPool[i].IsPlaying())
                    {
                        if (theCheckIfAlreadyRunning == true)
                        {
                            isContinueOrAlreadyRunning = true;
                            itsPool[i].Play();
                            KGFDebug.Log("FOUND PLAYING:" + theID);
                        }
                    }
                    else
                    {
                        // A paused item still holding this ID is resumed from where it stopped.
                        if (theTryContinue == true)
                        {
                            isContinueOrAlreadyRunning = true;
                            itsPool[i].Play();
                            KGFDebug.Log("RESUMED:" + theID);
                        }
                    }
                }
                else
                {
                    // Only other items of the same type that are playing are stopped or paused.
                    // Idle items are left alone.
                    if(itsPool[i].IsPlaying())
                    {
                        if (theChangeOthers == ChangeOtherType.StopAllOthersOfType)
                            itsPool[i].Stop();
                        else
                        if (theChangeOthers == ChangeOtherType.PauseAllOthersOfType)
                            itsPool[i].Pause();
                    }
                }
            }
        }

        AudioSourcePoolItem asource = GetUnusedAudioSource();


        if (asource != null || isContinueOrAlreadyRunning == true)
        {
            // A new source is started only when no existing item was resumed or refreshed.
            if(isContinueOrAlreadyRunning == false)
            {
                AudioClip clip = GetAudioClipByID(theID);

                asource.itsID = theID;
                asource.itsType = theType;
                // The type volume is set before Play so the first fade step already uses the right
                // scale.
                asource.SetMaxVolume(itsVolumes[(int)theType]);
                asource.Play(clip, theLoop);
                KGFDebug.Log("PLAY NEW:" + theID);
            }
           
        }

      
    }

    public void PlaySFX(string theID)
    {
        PlaySFX(theID, false);
    }

    public void PlaySFX(string theID, bool theLoop)
    {
        // SFX never affects other items and never resumes, so each call takes a new free item.
        Play(theID, KGFAudioType.SFX, theLoop, ChangeOtherType.No, false, false);
    }

    public void PlayMusic(string theID)
    {
        // Music loops, pauses other music and resumes a paused item with the same ID, so switching
        // between two tracks continues each where it left off.
        Play(theID, KGFAudioType.Music, true, ChangeOtherType.PauseAllOthersOfType, true, true);
    }

    public void PlaySpeech(string theID)
    {
        // Speech stops other speech and does not loop. A still-playing line with the same ID is
        // refreshed rather than doubled.
        Play(theID, KGFAudioType.Speech, false, ChangeOtherType.StopAllOthersOfType, false, true);
    }

    public bool IsPlaying(string theID)
    {
        for (int i = 0; i < itsPool.Count; i++)
        {
            if (itsPool[i].IsPlaying() && itsPool[i].itsID == theID)
                return true;
        }
        return false;
    }

    public void Stop(string theID)
    {
        for (int i = 0; i < itsPool.Count; i++)
        {
            if (itsPool[i].IsPlaying() && itsPool[i].itsID == theID)
                itsPool[i].Stop();
        }
    }

    public void Pause(string theID)
    {
        for (int i = 0; i < itsPool.Count; i++)
        {
            if (itsPool[i].IsPlaying() && itsPool[i].itsID == theID)
                itsPool[i].Pause();
        }
    }

    public void Reset(string theID)
    {
        for (int i = 0; i < itsPool.Count; i++)
        {
            // Only idle items holding the ID are freed. Reset also clears their clip.
            if (itsPool[i].IsPlaying() == false && itsPool[i].itsID == theID)
                itsPool[i].Reset();
        }
    }

    public void ResetAll()
    {
        for (int i = 0; i < itsPool.Count; i++)
        {
            // Frees every idle item, including paused music that would otherwise stay reserved.
            if (itsPool[i].IsPlaying() == false)
                itsPool[i].Reset();
        }
    }

    /// <summary>
    /// Static, so one event is shared by every manager and listener.
    /// </summary>
    public static KGFDelegate EventVolumeChanged = new KGFDelegate();
}
