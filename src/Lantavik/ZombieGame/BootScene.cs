/*
 * On start, hides a chosen object; one second later it shows that object again and asks Loader to
 * show the main menu scene.
 */
using UnityEngine;

namespace Lantavik.ZombieGame
{
public class BootScene : MonoBehaviour
{
    public GameObject enableGameObjectOnStart;

    void Start()
    {
        if(enableGameObjectOnStart != null)
        {
            enableGameObjectOnStart.SetActive(false);
        }

        // Invoke finds the method by its name string, so renaming StartMainMenu makes the delayed
        // call do nothing.
        Invoke("StartMainMenu", 1);
    }

    void Update()
    {

    }

    void StartMainMenu()
    {
        if (enableGameObjectOnStart != null)
        {
            enableGameObjectOnStart.SetActive(true);
        }

        Loader.instance.Show("MainMenuScene");
    }
}
}
