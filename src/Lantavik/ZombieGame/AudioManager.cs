/*
 * Creates one AudioSource per configured sound and theme clip on this GameObject, then plays them
 * by name according to the sound and music settings in gamePlayerPrefs. A theme can be tied to a
 * numbered channel, so starting another theme there first fades out the one that is playing.
 * Passing a null name just stops the channel. Awake creates the sources before Start runs
 * Initialize. The lookups return null for any entry whose source was never created. Overall volume
 * goes through AudioListener, which TempMute sets to 0 or 1.
 */
using UnityEngine;
using UnityEngine.Audio;
using System;
using System.Collections;
using System.Collections.Generic;

namespace Lantavik.ZombieGame
{
public class AudioManager : MonoBehaviour
{
    private GameManager gameManager;
    public bool debug = false;

    /// <summary>
    /// Theme channels; the main music and the end-of-round music share the Dungeon channel.
    /// </summary>
    public static class ChannelThemes
    {
        public const int Dungeon = 0;
    }

    public AudioManagerClip[] soundClips;
    public AudioManagerClip[] themeClips;

    void Awake()
    {
        gameManager = GameManager.instance;
        // Sources are created only when GameManager.instance exists, and only for entries with a
        // clip and a non-empty name. Other entries keep a null source, and GetSound and GetTheme
        // treat them as missing.
        if (gameManager != null)
        {
            foreach (AudioManagerClip sound in soundClips)
            {
                if (sound.clip != null && sound.name.Length > 0)
                {
                    sound.isTheme = false;
                    SetSound(sound);
                }
            }

            foreach (AudioManagerClip sound in themeClips)
            {
                if(sound.clip != null && sound.name.Length > 0)
                {
                    sound.isTheme = true;
                    SetSound(sound);
                }
            }
        }
    }

    void Start()
    {
        Initialize();
    }

    private void SetSound(AudioManagerClip sound)
    {
        // Each entry gets its own AudioSource, so different clips can sound together, while Play
        // on the same entry restarts it.
        sound.source = gameObject.AddComponent<AudioSource>();
        sound.source.clip = sound.clip;

        sound.source.volume = sound.volume;
        sound.source.pitch = sound.pitch;

        sound.source.playOnAwake = false;
        sound.source.loop = sound.loop;
    }

    public void TempMute(bool off)
    {
        // Volume returns to 1 only when unmuting with both sounds and music on; if either is off,
        // the listener stays at 0 after the mute ends.
        if (!off  && gameManager.gamePlayerPrefs.soundsSetting && gameManager.gamePlayerPrefs.musicSetting)
        {
            AudioListener.volume = 1f;
        }
        else
        {
            AudioListener.volume = 0f;
        }
    }

    public void Initialize()
    {
        Log("Initialize " + (gameManager.gamePlayerPrefs.soundsSetting ? "sounds active" : "sounds NOT active") + " / " + (gameManager.gamePlayerPrefs.musicSetting ? "music active" : "music NOT active"));
        SetVolume();
        OnStartFadeIn(2);
    }

    public void StopAll()
    {
        // Stops every AudioSource found in the loaded scenes, not only the ones created here.
        AudioSource[] allAudioSources = FindObjectsOfType<AudioSource>();
        foreach (AudioSource audioSource in allAudioSources)
        {
            audioSource.Stop();
        }
    }


    public void SetVolume()
    {
        AudioListener.volume = 1;
    }

    public void Log(string msg) {
        if (debug) {
            Debug.Log("AudioManager: " + msg + " t" + Time.time);
        }
    }

    public void LogWarning(string msg) {
            Debug.LogWarning("AudioManager: " + msg + " t" + Time.time);
    }

    public void SetSounds(bool active) {
        if(active == gameManager.gamePlayerPrefs.soundsSetting)
        {
            return;
        }
        // Only the stored setting changes; sounds already playing continue, and later PlaySound
        // calls read the new value.
        gameManager.gamePlayerPrefs.soundsSetting = active;
        Log("SetSounds(" + (active ? "true" : "false") + ")");
    }

    public void SetMusic(bool active) {
        if (active == gameManager.gamePlayerPrefs.musicSetting)
        {
            return;
        }
        gameManager.gamePlayerPrefs.musicSetting = active;
        // Turning music off stops every channel; turning it on asks GameManager to start the main
        // music.
        if (!gameManager.gamePlayerPrefs.musicSetting)
        {
            StopAllThemes();
        }else
        {
            GameManager.instance.PlayMainMusic();
        }
        Log("SetMusic(" + (active ? "true" : "false") + ")");
    }

    public AudioManagerClip GetSound(string soundName)
    {
        if (soundName == null || soundName.Length <= 0)
        {
            return null;
        }
        if(soundClips == null || soundClips.Length <= 0)
        {
            return null;
        }
        if (debug)
        {
            Log("Get sound " + soundName);
        }
        AudioManagerClip audioClip = Array.Find(soundClips, sound => sound.name == soundName);

        // An entry that matches by name but has no source counts as not found and logs a warning.
        if (audioClip != null && audioClip.source != null)
        {
            return audioClip;
        }
        LogWarning("Sound not found " + soundName);

        return null;
    }

    public AudioManagerClip GetTheme(string soundName)
    {
        if (soundName == null || soundName.Length <= 0)
        {
            return null;
        }
        if (themeClips == null || themeClips.Length <= 0)
        {
            return null;
        }

        if (debug)
        {
            Log("Get theme " + soundName);
        }

        AudioManagerClip audioClip = Array.Find(themeClips, sound => sound.name == soundName);

        if (audioClip != null && audioClip.source != null)
        {
            return audioClip;
        }

        LogWarning("Theme not found " + soundName);

        return null;
    }

    public AudioManagerClip GetThemePlayingInChannel(int channel)
    {
        if (themeClips == null || themeClips.Length <= 0)
        {
            return null;
        }
        // Returns the first theme in array order whose channel matches and whose source is
        // playing.
        AudioManagerClip audioClip = Array.Find(themeClips, sound => sound.channel == channel && sound.source != null && sound.source.isPlaying);

        if (audioClip != null && audioClip.source != null)
        {
            return audioClip;
        }

        return null;
    }


    public AudioManagerClip PlayTheme(string soundName)
    {
        AudioManagerClip clip = GetTheme(soundName);

        if (gameManager.gamePlayerPrefs.musicSetting && clip != null)
        {
            Log("Play theme " + soundName);
            // Stop before Play restarts the theme from the beginning even if it was already
            // playing.
            clip.source.Stop();
            clip.source.Play();
            return clip;
        }
        return null;
    }

    public void PlayThemeAndForget(string soundName)
    {
        this.PlayTheme(soundName);
    }

    public void StopTheme(string soundName)
    {
        AudioManagerClip clip = GetTheme(soundName);
        if (clip != null)
        {
            Log("Stop theme " + soundName);
            clip.source.Stop();
        }
    }

    /// <summary>
    /// If another theme is playing in the channel, it fades out and soundName starts afterwards. If
    /// the same theme is playing, nothing happens. If the channel is silent, soundName starts at
    /// once. For example, with "menu" on channel 0, asking for "game" fades "menu" and then plays
    /// "game".
    /// </summary>
    public void PlayThemeInChannel(string soundName, int channel = ChannelThemes.Dungeon)
    {
        AudioManagerClip clip = GetThemePlayingInChannel(channel);

        // stop current clip before continue
        if (clip != null && clip.name != soundName)
        {
            StartCoroutine(PlayThemeInChannelFadeCoroutine(soundName, channel, 0.1f));
        } else
        {
            if (soundName != null && soundName.Length > 0)
            {
                if (clip == null || clip.name != soundName)
                {
                    AudioManagerClip startedClip = PlayTheme(soundName);
                    if (startedClip != null)
                    {
                        // The entry's channel is overwritten, so a theme belongs to whichever
                        // channel it was last started in.
                        startedClip.channel = channel;
                    }
                }
            }
        }
    }

    IEnumerator PlayThemeInChannelFadeCoroutine(string soundName, int channel, float delay)
    {
        AudioManagerClip soundInChannel = GetThemePlayingInChannel(channel);
        float prevVolume = soundInChannel.source.volume;

        // Volume drops by 0.05 every delay seconds of real time; from 1 with delay 0.1 that is 20
        // steps, about 2 seconds, and it continues while timeScale is 0.
        while (soundInChannel.source.volume > 0)
        {
            soundInChannel.source.volume -= 0.05f;
            yield return new WaitForSecondsRealtime(delay);
        }
        soundInChannel.source.Stop();
        // The old volume is restored after stopping, so the next play of that theme starts at its
        // configured level.
        soundInChannel.source.volume = prevVolume;


        // A null name ends here with the channel left silent, which is how StopAllThemes clears
        // channels.
        if (soundName != null && soundName.Length > 0)
        {
            AudioManagerClip clip = this.PlayTheme(soundName);
            if(clip != null)
            {
                clip.channel = channel;
            }
        }

        yield return 0;
    }
    
    public void PlayAudioSource(AudioSource audioSource)
    {
        if(gameManager.gamePlayerPrefs.soundsSetting && audioSource != null)
        {
            audioSource.Play();
        }
    }

    public AudioSource PlaySound(string soundName, bool oneShot = false)
    {
        if(soundName == null || soundName == string.Empty)
        {
            return null;
        }
        AudioManagerClip audioClip = GetSound(soundName);
        if(audioClip == null)
        {
            Debug.LogWarning("Cannot play sound: '" + soundName + "'. Sound not found.");
        }
        if (gameManager.gamePlayerPrefs.soundsSetting && audioClip != null)
        {
            if (oneShot)
            {
                // PlayOneShot layers overlapping plays of the same clip instead of restarting it.
                audioClip.source.PlayOneShot(audioClip.source.clip);
            }
            else
            {
                audioClip.source.Play();
            }
            return audioClip.source;
        }
        return null;
    }

    public void PlaySoundOneShot(string soundName)
    {
        PlaySound(soundName, true);
    }

    IEnumerator PlaySoundCoroutine(string soundName, float delay)
    {
        // A real-time wait, so the delay still elapses while timeScale is 0.
        yield return new WaitForSecondsRealtime(delay);
        PlaySound(soundName);
    }

    public void PlaySoundDelayed(string soundName, float delay)
    {
        if (delay > 0)
        {
            StartCoroutine(PlaySoundCoroutine(soundName, delay));
        }
        else
        {
            PlaySound(soundName);
        }
    }

    public void StopAllThemes()
    {
        // Channels 0 to 9 match the Range on AudioManagerClip.channel; each playing theme fades
        // out in its own coroutine.
        PlayThemeInChannel(null, 0);
        PlayThemeInChannel(null, 1);
        PlayThemeInChannel(null, 2);
        PlayThemeInChannel(null, 3);
        PlayThemeInChannel(null, 4);
        PlayThemeInChannel(null, 5);
        PlayThemeInChannel(null, 6);
        PlayThemeInChannel(null, 7);
        PlayThemeInChannel(null, 8);
        PlayThemeInChannel(null, 9);
    }

    public void OnStartFadeIn(float duration)
    {
        SetVolume();
    }
    
    public void OnEndFadeIn()
    {
    }

    public void OnStartFadeOut(float duration)
    {
        
    }
    
    public void OnEndFadeOut()
    {
        
    }

    public void PlaySoundButton()
    {
        PlaySoundOneShot("button");
    }
}
}
