/*
 * Draws an immediate-mode GUI that drives one named animation through the manager: play it
 * reversed once or looped, and pause or resume it.
 */
using UnityEngine;

public class Example : MonoBehaviour
{
    public Animation2DManager manager;
    public string name;

    void OnGUI()
    {
        if (GUILayout.Button("Play Animation Once"))
        {
            manager.Play(name, true, false, true);
        }

        if (GUILayout.Button("Play Animation Looped"))
        {
            manager.Play(name, true, true, true);
        }

        // Each frame shows either Pause or Resume, chosen by whether the manager reports the
        // animation as playing.
        if (manager.isPlaying(name))
        {
            if (GUILayout.Button("Pause"))
            {
                manager.Pause(name);
            }
        }
        else
        {
            if (GUILayout.Button("Resume"))
            {
                manager.Resume(name);
            }
        }

    }
}
