/*
 * Keeps one persistent audio object whose sound on/off flag is stored in PlayerPrefs as 1 or 0 and
 * gates every play request. Awake registers the first instance, loads the flag and keeps the
 * object across scene loads, while later copies destroy themselves. The static methods all go
 * through Instance, so an instance must have run Awake before any of them is called.
 */
using System.Collections.Generic;
using UnityEngine;

public class AudioManager : MonoBehaviour
{
    // Only instance
    private const string AUDIO_ON_OFF_KEY = "AUDIO_ON_OFF_KEY";
    public static AudioManager Instance;

    // List log all playing source of bg music
    public List<AudioSource> listPlayingBGMSource = new List<AudioSource>();
    public bool isSoundOn;

    private void Awake()
    {
        if (AudioManager.Instance == null)
        {
            AudioManager.Instance = this;
            LoadSoundSetting();
            DontDestroyOnLoad(gameObject);
        }
        else
        {
            DestroyImmediate(this.gameObject);
        }
    }

    private void LoadSoundSetting()
    {
        // A missing key defaults to 1, so sound starts on for a new player.
        Instance.isSoundOn = PlayerPrefs.GetInt(AUDIO_ON_OFF_KEY, 1) == 1;
    }

    public static void TurnOnSound()
    {
        Instance.isSoundOn = true;
        PlayerPrefs.SetInt(AUDIO_ON_OFF_KEY, 1);
        PlayerPrefs.Save();
    }

    public static void TurnOffSound()
    {
        Instance.isSoundOn = false;
        PlayerPrefs.SetInt(AUDIO_ON_OFF_KEY, 0);
        PlayerPrefs.Save();
    }

    public static void PlaySound(AudioSource source, AudioClip clip, bool isOneShot = true)
    {
        Instance.DoPlaySound(source, clip, isOneShot);
    }

    private void DoPlaySound(AudioSource source, AudioClip clip, bool isOneShot = true)
    {
        // With sound off the call returns without touching the source, so a source that is already
        // playing keeps playing.
        if (!this.isSoundOn) 
            return;

        if (isOneShot)
        {
            source.PlayOneShot(clip);
        }
        else
        {
            // A non-one-shot play replaces the source's clip and always loops, whatever the clip
            // is.
            source.clip = clip;
            source.loop = true;
            source.Play();
        }
    }

    public static void PlaySound(AudioSource source, bool isLoop = false)
    {
        Instance.DoPlaySound(source, isLoop);
    }

    private void DoPlaySound(AudioSource source, bool isLoop = false)
    {
        if (!this.isSoundOn) 
            return;
        // Unlike the clip overload, looping here follows isLoop, and the source's assigned clip is
        // played.
        source.loop = isLoop;
        source.Play();
    }
}
