/*
 * One entry in AudioManager's sound or theme list; the inspector supplies name, clip and levels,
 * and AudioManager fills isTheme and source at runtime.
 */
using System;
using UnityEngine;

namespace Lantavik.ZombieGame
{

[Serializable]
public class AudioManagerClip
{
    public string name;
    public bool loop;
    [HideInInspector]
    public bool isTheme;
    public AudioClip clip;
    [Range(0, 9)]
    public int channel;
    [Range(0f, 1f)]
    public float volume = 1f;
    [Range(0.1f, 3f)]
    public float pitch = 1f;

    [HideInInspector]
    public AudioSource source;

}
}
