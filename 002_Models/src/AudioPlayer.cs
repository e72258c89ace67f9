/*
 * Plays game sound through one lazily created object that survives scene loads and carries an
 * AudioListener and a single AudioSource shared by music and effects. Every static call goes
 * through Instance(), which builds that object on first use, and then calls a per-instance Local
 * method. Effects are PlayOneShot calls. A looped effect is replayed by a coroutine after each
 * clip length, steered by loopList (keep looping or stop) and loopChain (which request is newest).
 * Music is set as the source's own looping clip, gated by an on/off switch saved in Prefs.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class AudioPlayer : MonoBehaviour
{
    /// <summary>
    /// Sounds callers can ask for; LocalPlayBGM maps only IngameBG, and GetAudioClip maps the
    /// effects.
    /// </summary>
    public enum Clip
    {
        IngameBG,
        Hit,
        UfoDie,
        HumanShout,
        MessageWave,
        MessageWarning,
        Button,
        Sticker,
        FlashLightCharge,
        FlashLightShoot,
    }

    /// <summary>
    /// Shared by music and one-shot effects; set only in Instance().
    /// </summary>
    AudioSource audioSource;

    /// <summary>
    /// Per clip: true while a loop should keep going, false once StopSFX asked it to end, absent
    /// when the clip is not looping.
    /// </summary>
    Dictionary<Clip, bool> _loopList;
    Dictionary<Clip, bool> loopList
    {
        get
        {
            if (_loopList == null)
            {
                _loopList = new Dictionary<Clip, bool>();
            }
            return _loopList;
        }
    }

    /// <summary>
    /// The newest loop chain of each clip. A pending LoopPlaySFX of an older chain, one that was
    /// stopped before a new loop request, ends without replaying.
    /// </summary>
    Dictionary<Clip, int> loopChain = new Dictionary<Clip, int>();
    /// <summary>
    /// Gives each loop request a new number, which is stored in loopChain and carried by that
    /// request's coroutine.
    /// </summary>
    int loopChainCount;

    /// <summary>
    /// Maps a clip to a Resources path and a volume; a clip with no case leaves audioClip null and
    /// volume 0, so callers play nothing.
    /// </summary>
    void GetAudioClip(Clip clip, bool loop, out AudioClip audioClip, out float volume)
    {
        audioClip = null;
        volume = 0;

        switch (clip)
        {
            case Clip.Button:
                audioClip = ResourcesManager.Load<AudioClip>("Audio/SFX/button");
                volume = 0.8f;
                break;
            case Clip.Hit:
                audioClip = ResourcesManager.Load<AudioClip>("Audio/SFX/hit" + Random.Range(1, 2));
                volume = 0.4f;
                break;
            case Clip.UfoDie:
                audioClip = ResourcesManager.Load<AudioClip>("Audio/SFX/ufodie");
                volume = 1.0f;
                break;
            case Clip.HumanShout:
                // Integer Random.Range excludes its upper bound, so this picks shout1 to shout3.
                audioClip = ResourcesManager.Load<AudioClip>("Audio/SFX/shout" + Random.Range(1, 4));
                volume = 0.08f;
                break;
            case Clip.MessageWave:
                audioClip = ResourcesManager.Load<AudioClip>("Audio/SFX/wave");
                volume = 0.25f;
                break;

            case Clip.Sticker:
                audioClip = ResourcesManager.Load<AudioClip>("Audio/SFX/sticker");
                volume = 1.0f;
                break;
            case Clip.FlashLightCharge:
                audioClip = ResourcesManager.Load<AudioClip>("Audio/SFX/charging");
                volume = 0.40f;
                break;

            case Clip.FlashLightShoot:
                audioClip = ResourcesManager.Load<AudioClip>("Audio/SFX/flashlightshoot");
                volume = 0.80f;
                break;

            case Clip.MessageWarning:
                // A looping warning that is still looping gets no clip, so a second loop request
                // does not start a parallel loop. A stopped one may start again.
                if (loop)
                {
                    if (!loopList.ContainsKey(clip) || !loopList[clip])
                    {
                        audioClip = ResourcesManager.Load<AudioClip>("Audio/SFX/warning");
                    }
                }
                else
                {
                    audioClip = ResourcesManager.Load<AudioClip>("Audio/SFX/warning");
                }
                volume = 0.4f;
                break;
        }
    }

    /// <summary>
    /// Returns the clip length in seconds, or 0 when nothing played. A loop request plays once now,
    /// marks the clip as looping, stamps a new chain number and schedules the next play one clip
    /// length later.
    /// </summary>
    float LocalPlaySFX(Clip clip, bool loop = false)
    {
        float retVal = 0;
        AudioClip audioClip;
        float volume;
        GetAudioClip(clip, loop, out audioClip, out volume);

        if (audioClip != null)
        {
            audioSource.PlayOneShot(audioClip, volume);
            if (loop)
            {
                loopList[clip] = true;
                // Overwriting the number makes the coroutine of any earlier loop of this clip end
                // without replaying when its timer runs out.
                loopChain[clip] = ++loopChainCount;
                StartCoroutine(LoopPlaySFX(clip, audioClip.length, loopChainCount));
            }
            
            retVal = audioClip.length;
        }

        return retVal;
    }

    /// <summary>
    /// Example with a 2-second warning: a looped play at t=0 makes chain 1; at t=2 chain 1 is
    /// newest and its entry is still true, so the sound replays as chain 2. A StopSFX at t=1 sets
    /// the entry to false, so the check at t=2 ends the loop. A stop followed by a new loop request
    /// at t=1.5 makes chain 2, so chain 1's check at t=2 does nothing.
    /// </summary>
    IEnumerator LoopPlaySFX(Clip clip, float time, int chain)
    {
        yield return new WaitForSeconds(time);

        if (loopList.ContainsKey(clip) && loopChain[clip] == chain)
        {
            if (loopList[clip])
            {
                // The entry is removed before replaying because GetAudioClip gives MessageWarning
                // no clip while its entry is true, and the replay would otherwise find nothing to
                // play.
                loopList.Remove(clip);
                PlaySFX(clip, true);
            }
            else
            {
                // The loop has ended: drop its entry, so the clip reads as not looping.
                loopList.Remove(clip);
            }
        }
    }

    /// <summary>
    /// Plays a non-looping effect after delay seconds, using a coroutine.
    /// </summary>
    void LocalPlaySFX(Clip clip, float delay)
    {
        StartCoroutine(DelayPlaySFX(clip, delay));
    }

    IEnumerator DelayPlaySFX(Clip clip, float time)
    {
        yield return new WaitForSeconds(time);
        PlaySFX(clip);
    }

    /// <summary>
    /// Only flags the loop to end at its next scheduled replay; the sound already playing is not
    /// cut off.
    /// </summary>
    void LocalStopSFX(Clip clip)
    {
        if (loopList.ContainsKey(clip))
        {
            loopList[clip] = false;
        }
    }

    /// <summary>
    /// With every entry gone, each pending loop coroutine finds no entry and ends without
    /// replaying.
    /// </summary>
    void LocalStopAllSFX()
    {
        loopList.Clear();
    }

    /// <summary>
    /// Only IngameBG has a track; other clips do nothing. A clip that is already assigned is not
    /// restarted, so repeated calls keep the music going.
    /// </summary>
    void LocalPlayBGM(Clip clip)
    {
        AudioClip audioClip = null;

        switch (clip)
        {
            case Clip.IngameBG:
                audioClip = ResourcesManager.Load<AudioClip>("Audio/BGM/Another Lovely Day");
                break;
        }

        if (audioClip != null && audioClip != audioSource.clip)
        {
            audioSource.Stop();
            audioSource.clip = audioClip;
            audioSource.loop = true;
            audioSource.Play();
        }
    }

    /// <summary>
    /// Clearing the clip lets the next PlayBGM of the same track pass the clip check and start
    /// again.
    /// </summary>
    void LocalStopBGM()
    {
        audioSource.Stop();
        audioSource.clip = null;
    }

    /// <summary>
    /// Unlike the other static calls, this does not create the player, so it returns null before
    /// first use.
    /// </summary>
    static public GameObject GetGameObject()
    {
        if (instance != null)
        {
            return instance.gameObject;
        }

        return null;
    }

    private static AudioPlayer instance;
    /// <summary>
    /// Builds the player lazily; DontDestroyOnLoad keeps it, and so the music, across scene loads.
    /// </summary>
    static AudioPlayer Instance()
    {
        if (instance == null)
        {
            GameObject go = new GameObject("AudioPlayer");            
            instance = go.AddComponent<AudioPlayer>();
            go.AddComponent<AudioListener>();
            instance.audioSource = go.AddComponent<AudioSource>();
            DontDestroyOnLoad(go);
        }

        return instance;
    }

    static public void PlaySFX(Clip clip, bool loop = false)
    {
        AudioPlayer.Instance().LocalPlaySFX(clip, loop);
    }

    static public void PlaySFX(Clip clip, float delay)
    {
        AudioPlayer.Instance().LocalPlaySFX(clip, delay);
    }

    static public void StopSFX(Clip clip)
    {
        AudioPlayer.Instance().LocalStopSFX(clip);
    }

    static public void StopAllSFX()
    {
        AudioPlayer.Instance().LocalStopAllSFX();
    }

    /// <summary>
    /// Does nothing while the saved music switch is off.
    /// </summary>
    static public void PlayBGM(Clip clip)    
    {
        if (GetBGMSwitch())
        {
            AudioPlayer.Instance().LocalPlayBGM(clip);
        }
    }

    static public void StopBGM()
    {
        AudioPlayer.Instance().LocalStopBGM();
    }

    /// <summary>
    /// Defaults to on when the switch was never saved.
    /// </summary>
    static public bool GetBGMSwitch()
    {
        if (Prefs.HasKey(ResourcesManager.SaveKey.BGMonoff))
        {
            return Prefs.GetBool(ResourcesManager.SaveKey.BGMonoff);
        }

        return true;
    }

    /// <summary>
    /// Saves the switch first, then starts the clip or stops the music to match it.
    /// </summary>
    static public void SetBGMSwitch(bool onOff, Clip clip = Clip.IngameBG)
    {
        Prefs.SetBool(ResourcesManager.SaveKey.BGMonoff, onOff);
        Prefs.Save();

        if (onOff)
        {
            PlayBGM(clip);
        }
        else
        {
            StopBGM();
        }
    }
}
