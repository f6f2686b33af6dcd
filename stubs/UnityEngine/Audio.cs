// Stand-in for Unity's audio: AudioClip (a name and a length), AudioSource and AudioListener. No
// sound is made; each play prints one line ("[audio] play NAME") and a source stays playing until
// its clip's length has passed (unscaled time) unless it loops.
using System.Collections.Generic;
using UnityEngine.Audio;

namespace UnityEngine
{
    /// <summary>
    /// A shared list of playing sources is advanced each engine tick on unscaled time; a source
    /// leaves it when destroyed, when its clip ends unless looping, or on Stop.
    /// </summary>
    public class AudioClip : Object
    {
        public float length { get; private set; }

        public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream)
        {
            return new AudioClip { name = name, length = (float)lengthSamples / frequency };
        }
    }

    public class AudioSource : Behaviour
    {
        static readonly List<AudioSource> playing = new List<AudioSource>();

        public AudioClip clip;
        public float volume = 1f;
        public float pitch = 1f;
        public bool loop;
        public bool playOnAwake = true;
        public AudioMixerGroup outputAudioMixerGroup;

        [System.NonSerialized] float elapsed;
        [System.NonSerialized] bool isPlayingNow;

        static AudioSource()
        {
            Engine.Ticked += (dt, unscaledDt) =>
            {
                foreach (AudioSource source in playing.ToArray())
                {
                    // Pitch is ignored, whereas in Unity a higher pitch ends the clip sooner.
                    source.elapsed += unscaledDt;
                    if (source.m_Destroyed || (!source.loop && source.elapsed >= source.clip.length))
                    {
                        source.isPlayingNow = false;
                        playing.Remove(source);
                    }
                }
            };
            Engine.Resetting += () => playing.Clear();
        }

        public bool isPlaying => isPlayingNow;

        public void Play()
        {
            if (clip == null)
            {
                return;
            }
            Engine.Print("[audio] play " + clip.name);
            elapsed = 0;
            isPlayingNow = true;
            if (!playing.Contains(this))
            {
                playing.Add(this);
            }
        }

        public void PlayOneShot(AudioClip oneShot, float volumeScale = 1f)
        {
            if (oneShot != null)
            {
                Engine.Print("[audio] play " + oneShot.name);
            }
        }

        public void Stop()
        {
            if (isPlayingNow)
            {
                Engine.Print("[audio] stop " + clip.name);
            }
            isPlayingNow = false;
            playing.Remove(this);
        }
    }

    public static class AudioListener
    {
        public static float volume { get; set; } = 1f;
    }
}

namespace UnityEngine.Audio
{
    public class AudioMixerGroup : Object
    {
    }
}
