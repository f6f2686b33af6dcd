/*
 * Sends play, pause and resume requests by name to the Animation2D components on this GameObject,
 * which are collected once in Awake.
 */
using UnityEngine;

[AddComponentMenu("Animation2D/Manager")]
public class Animation2DManager : MonoBehaviour
{

    /// <summary>
    /// Filled once in Awake, so Animation2D components added later are never reached.
    /// </summary>
    Animation2D[] animations;

    void Awake()
    {
        animations = GetComponents<Animation2D>();
    }

    public void Play(string animationName, bool reverse = false, bool loop = false, bool restart = false)
    {
        // Every component whose name matches gets the call. A name that matches nothing does
        // nothing.
        foreach (Animation2D anim in animations)
        {
            if (anim.animationName == animationName)
            {
                anim.Play(reverse, loop, restart);
            }
        }
    }

    public void Pause(string animationName)
    {
        foreach (Animation2D anim in animations)
        {
            if (anim.animationName == animationName)
            {
                anim.Pause();
            }
        }
    }

    public void Resume(string animationName)
    {
        foreach (Animation2D anim in animations)
        {
            if (anim.animationName == animationName)
            {
                anim.Resume();
            }
        }
    }

    public bool isPlaying(string animationName)
    {
        // Only the first match's state is returned. If no component matches, the result is false.
        foreach (Animation2D anim in animations)
        {
            if (anim.animationName == animationName)
            {
                return anim.isPlaying;
            }
        }

        return false;
    }
}
