/*
 * Wraps device vibration behind a player preference stored in GameManager's gamePlayerPrefs, with
 * logging that the debug flag can switch on.
 */
using UnityEngine;

namespace Lantavik.ZombieGame
{
    public class VibrationManager : MonoBehaviour
    {
        private GameManager gameManager;

        public bool debug;

        void Awake()
        {
            gameManager = GameManager.instance;
        }

        public void Initialize()
        {
            // Looks up the instance again, so a GameManager set after Awake is still picked up.
            gameManager = GameManager.instance;

            Log("Initialize vibration " + (gameManager.gamePlayerPrefs.vibrationSetting ? "enabled" : "disabled"));
        }

        public void Log(string msg)
        {
            if (debug)
            {
                // Each message carries the scaled game time to help order events.
                Debug.Log("VibrationManager: " + msg + " t" + Time.time);
            }
        }

        public void LogWarning(string msg)
        {
            // Warnings are logged regardless of the debug flag.
            Debug.LogWarning("VibrationManager: " + msg + " t" + Time.time);
        }

        /** SETTINGS **/

        public void SetVibration(bool vibrationOn)
        {
            // An unchanged value returns early, so nothing is logged or written.
            if (vibrationOn == gameManager.gamePlayerPrefs.vibrationSetting)
            {
                return;
            }

            Log("SetVibrationEnabled(" + (vibrationOn ? "true" : "false") + ")");

            gameManager.gamePlayerPrefs.vibrationSetting = vibrationOn;
        }


        public void Vibrate()
        {
            Log("Vibrate");

            // The call is logged even when the setting is off; Handheld.Vibrate runs only when it
            // is on.
            if (gameManager.gamePlayerPrefs.vibrationSetting)
            {
                Handheld.Vibrate();
            }
        }
    }
}
