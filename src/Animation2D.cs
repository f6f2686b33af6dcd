// Sprite-frame animation: steps through a list of sprites on this object's SpriteRenderer (or UI Image).
using System;
using UnityEngine;
using UnityEngine.UI;

[AddComponentMenu("Animation2D/Animation")]
public class Animation2D : MonoBehaviour
{

    public string animationName;
    public Sprite[] frames;
    public float framesPerSecond = 12;

    /// <summary>
    /// Index in frames of the frame shown now.
    /// </summary>
    [NonSerialized]
    public int currentFrame;

    [NonSerialized]
    public bool isPlaying;

    [NonSerialized]
    bool reverse;
    [NonSerialized]
    bool loop;
    [NonSerialized]
    bool paused;
    // Time gathered towards the next frame step.
    [NonSerialized]
    float timer;

    [NonSerialized]
    SpriteRenderer spriteRenderer;
    [NonSerialized]
    Image image;

    /// <summary>
    /// Starts playing. restart starts from the first frame (the last when reversed); otherwise
    /// the run goes on from the current frame. Without frames nothing plays.
    /// </summary>
    public void Play(bool reverse, bool loop, bool restart)
    {
        this.reverse = reverse;
        this.loop = loop;
        paused = false;

        if (!HasFrames())
        {
            isPlaying = false;
            return;
        }

        if (restart)
        {
            currentFrame = reverse ? frames.Length - 1 : 0;
            timer = 0;
        }
        else
        {
            ClampFrame();
        }

        isPlaying = true;
        ShowFrame();
    }

    /// <summary>
    /// Stops on the current frame. Resume goes on from there.
    /// </summary>
    public void Pause()
    {
        if (isPlaying)
        {
            isPlaying = false;
            paused = true;
        }
    }

    /// <summary>
    /// Continues a paused run in the same direction and loop mode. Does nothing unless paused.
    /// </summary>
    public void Resume()
    {
        if (!paused)
        {
            return;
        }

        paused = false;

        if (!HasFrames())
        {
            return;
        }

        ClampFrame();
        isPlaying = true;
        ShowFrame();
    }

    void Update()
    {
        if (!isPlaying)
        {
            return;
        }

        if (!HasFrames())
        {
            isPlaying = false;
            return;
        }

        if (framesPerSecond <= 0)
        {
            return;
        }

        ClampFrame();

        float frameTime = 1f / framesPerSecond;
        int startFrame = currentFrame;
        timer += Time.deltaTime;

        // The small tolerance keeps float sums of frame times (e.g. five 1/60 s frames at 12 fps)
        // from lagging a frame behind.
        while (timer + 0.00001f >= frameTime)
        {
            timer -= frameTime;

            int next = currentFrame + (reverse ? -1 : 1);
            if (next < 0 || next >= frames.Length)
            {
                if (!loop)
                {
                    // A single run ends on its last frame (the first when reversed).
                    isPlaying = false;
                    timer = 0;
                    break;
                }

                next = reverse ? frames.Length - 1 : 0;
            }

            currentFrame = next;
        }

        if (currentFrame != startFrame)
        {
            ShowFrame();
        }
    }

    bool HasFrames()
    {
        return frames != null && frames.Length > 0;
    }

    void ClampFrame()
    {
        if (currentFrame < 0)
        {
            currentFrame = 0;
        }
        else if (currentFrame >= frames.Length)
        {
            currentFrame = frames.Length - 1;
        }
    }

    void ShowFrame()
    {
        if (!HasFrames())
        {
            return;
        }

        Sprite sprite = frames[currentFrame];

        if (spriteRenderer == null)
        {
            spriteRenderer = GetComponent<SpriteRenderer>();
        }
        if (spriteRenderer != null)
        {
            spriteRenderer.sprite = sprite;
            return;
        }

        if (image == null)
        {
            image = GetComponent<Image>();
        }
        if (image != null)
        {
            image.sprite = sprite;
        }
    }
}
