/*
 * A persistent singleton that gathers the game's manager components from its own object and
 * children. In Awake it initializes configuration, player prefs and the LeChuck API, and it keeps
 * a network flag current. Other classes reach it through the static instance, as FBAds does when
 * registering ads. A coroutine polls a URL and sets isNetworkConnected from whether the request
 * failed.
 */
using TMPro;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

namespace Lantavik.ZombieGame
{
    public class GameManager : MonoBehaviour
    {
        public static GameManager instance;

        [Header("DO NOT SET --------")]
        public bool isNetworkConnected;

        public GameConfig gameConfig;
        public GamePlayerPrefs gamePlayerPrefs;
        public AchievementsManager achievementsManager;
        public AudioManager audioManager;
        public VibrationManager vibrationManager;
        public LeaderboardsManager leaderboardsManager;
        public Settings settings;
        public AchievementsMenu achievementsMenu;
        public LeaderboardMenu leaderboardMenu;
        public GamePlayManager gameplayManager;

        [HideInInspector]
        public LeChuckAPI.LeChuckAPI lechuck;

        public string checkConnectionUrl = "https://www.connectivity-check.example/crossdomain.xml";
               

        public bool firstLoad = true;
        public bool firstInterstitial = true;

        private void Awake()
        {
            // A second manager destroys itself at once and returns before touching instance, so
            // the first manager and its references survive.
            if (GameManager.instance != null)
            {
                DebugLog("GameManager instance already present on scene, destroying ourselves...");
                DestroyImmediate(gameObject);
                return;
            }

            // Config, prefs, achievements, audio and vibration must sit on this object; settings,
            // leaderboards and the menus may sit on children. gameplayManager is not assigned
            // here.
            gameConfig = GetComponent<GameConfig>();
            gamePlayerPrefs = GetComponent<GamePlayerPrefs>();
            achievementsManager = GetComponent<AchievementsManager>();
            audioManager = GetComponent<AudioManager>();
            vibrationManager = GetComponent<VibrationManager>();
            settings = GetComponentInChildren<Settings>();
            leaderboardsManager = GetComponentInChildren<LeaderboardsManager>();
            achievementsMenu = GetComponentInChildren<AchievementsMenu>();
            leaderboardMenu = GetComponentInChildren<LeaderboardMenu>();
            instance = this;

            // Keeps the object alive across scene loads.
            DontDestroyOnLoad(instance);

            // gameConfig is initialized before LoadLechuckAPI, which reads its debugMode.
            gameConfig.Initialize(this);
            gamePlayerPrefs.Initialize(this);
            LoadLechuckAPI();
        }

        private void Start()
        {
            // Stopping the coroutine by name first keeps only one polling loop running.
            StopCoroutine("CheckInternetConnection");
            StartCoroutine("CheckInternetConnection");
        }

        public void DebugLog(string msg)
        {
            // Logs only when the config is present and debug mode is on; warnings and errors
            // always log.
            if(gameConfig != null)
                if (gameConfig.debugMode)
                    Debug.Log(msg);
        }

        public void DebugWarn(string msg)
        {
            Debug.LogWarning(msg);

        }

        public void DebugError(string msg)
        {
            Debug.LogError(msg);

        }

        public bool IsLechuckApiReady()
        {
            // The null check short-circuits, so api is never read before getInstance has run.
            return lechuck != null && lechuck.api.isReady();
        }

        public void LoadLechuckAPI()
        {
            // Repeated calls reuse the first instance and keep its settings.
            if (lechuck == null)
            {
                lechuck = LeChuckAPI.LeChuckAPI.getInstance();

                lechuck.api.getDemoUserInSimulationMode = false;

                if (gameConfig.debugMode)
                {
                    lechuck.api.debug = true;
                    lechuck.api.debugMethodCalls = true;
                    Debug.Log("Waiting for LeChuck API onReady event...");
                }
            }
        }

        IEnumerator CheckInternetConnection()
        {
            while (true)
            {
                float delayConnected = 60;
                float delayNotConnected = 3;

                WWW www = new WWW(checkConnectionUrl);
                yield return www;
                // Any non-empty error marks the network down; a request that completes without
                // error marks it up.
                if (www.error != null && www.error != string.Empty)
                {
                    isNetworkConnected = false;
                }
                else
                {
                    isNetworkConnected = true;
                }
                www.Dispose();

                // Realtime waits ignore Time.timeScale, so polling continues while the game is
                // paused: every 60 seconds when connected, every 3 when not.
                yield return new WaitForSecondsRealtime(isNetworkConnected ? delayConnected : delayNotConnected);
            }
        }

        public void PlayMainMusic()
        {
            audioManager.PlayThemeInChannel("dungeon_music", AudioManager.ChannelThemes.Dungeon);
        }
    }
}
