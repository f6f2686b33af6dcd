/*
 * Registers one builder per scene name with SceneManager. Each builder assembles its scene in
 * code: it creates objects through the Build helpers, adds the game's components and assigns their
 * fields and button listeners by hand. Boot builds one GameManager object that carries config,
 * prefs, achievements, audio, vibration and ads as components, with the settings, achievements and
 * leaderboard menus, the notification popup and the loader as its children, and a separate Boot
 * object. MainMenuScene builds the door panel, the coins panel, the video modal and the chest.
 * Several objects point at each other, so the build order inside a builder decides which
 * references can be filled at all.
 */
using System;
using System.IO;
using System.Linq;
using Lantavik.ZombieGame;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

namespace Host
{
    /// <summary>
    /// The scenes, built as Unity would load them from the scene files: plain objects, blank
    /// sprites, references wired by hand.
    /// </summary>
    public static partial class Scenes
    {
        /// <summary>
        /// Game and GameSurvival share BuildGame and differ only in its flag; the lambdas delay
        /// that call until the builder itself is run.
        /// </summary>
        public static void Register()
        {
            SceneManager.RegisterBuilder("Boot", BuildBoot);
            SceneManager.RegisterBuilder("MainMenuScene", BuildMainMenu);
            SceneManager.RegisterBuilder("Game", () => BuildGame(false));
            SceneManager.RegisterBuilder("GameSurvival", () => BuildGame(true));
            SceneManager.RegisterBuilder("Animation2D", BuildAnimation2D);
        }

        /// <summary>
        /// A file on this machine that the connectivity check reads.
        /// </summary>
        public static string ConnectionUrl => new Uri(Path.Combine(AppContext.BaseDirectory, "crossdomain.xml")).AbsoluteUri;

        // ---- Boot -------------------------------------------------------------------------

        static void BuildBoot()
        {
            // Every manager here is a component on this one object, and the menus below become its
            // children, so they all sit under a single root.
            GameObject root = Build.Obj("GameManager");
            GameManager gameManager = root.AddComponent<GameManager>();
            // Points the connectivity check at the local file from ConnectionUrl, which Uri turns
            // into an absolute file URI.
            gameManager.checkConnectionUrl = ConnectionUrl;
            GameConfig config = root.AddComponent<GameConfig>();
            config.tilePieceItems = Tiers();
            config.sceneryItems = new[] { Scenery() };
            root.AddComponent<GamePlayerPrefs>();
            root.AddComponent<AchievementsManager>().availableAchievements = Achievements();
            AudioManager audio = root.AddComponent<AudioManager>();
            // Each name becomes a half-second, non-looping clip of the same name. These names
            // match the sound strings set further down (switch_on and switch_off, chest_open and
            // chest_close, coin1 to coin6), so each of those strings has a clip behind it.
            audio.soundClips = new[]
            {
                "button", "stone1", "stone2", "stone3", "door1", "modalOpen", "newAchievement", "heartbeat_systole",
                "heartbeat_diastole", "coin1", "coin2", "coin3", "coin4", "coin5", "coin6", "chest_open", "chest_close",
                "switch_on", "switch_off", "piece_spawn", "piece_upgrade", "streak_unlock", "streak_collect"
            }.Select(name => Sound(name, 0.5f, false)).ToArray();
            // Only the 90 s dungeon_music loops; the two 8 s loss tracks play once.
            audio.themeClips = new[]
            {
                Sound("dungeon_music", 90f, true), Sound("music_loose_best", 8f, false), Sound("music_loose_nobest", 8f, false)
            };
            root.AddComponent<VibrationManager>();
            root.AddComponent<Ads>();
            // Templates that the menus are handed as prefabs (the achievement item and the
            // leaderboard row) are kept under this child rather than among the visible menus.
            Transform prefabs = Build.Obj("Prefabs", root.transform, false).transform;

            // AchievementsMenu and LeaderboardMenu both need the prefabs transform, so it has to
            // exist before these calls.
            SettingsMenu(root.transform);
            Build.Obj("LeaderboardsManager", root.transform).AddComponent<LeaderboardsManager>();
            AchievementsMenu(root.transform, prefabs);
            LeaderboardMenu(root.transform, prefabs);

            GameObject notifications = Build.Obj("NotificationsManager", root.transform);
            GameObject popup = Build.Ui("NewAchievementNotification", notifications.transform);
            // Timeline of the popup's show clip: the achievement sound at 0.2 s, Hide at 2.5 s,
            // SetFinished at 3 s.
            Build.UnscaledAnimator(popup,
                ("show", "AnimationEvent", "PlayAchievementSound", 0.2f),
                ("show", "AnimationEvent", "Hide", 2.5f),
                ("show", "AnimationEvent", "SetFinished", 3f));
            // The icon and title are built as children of the popup, and the manager on the parent
            // object gets a reference to this component.
            NewAchievementNotification notification = popup.AddComponent<NewAchievementNotification>();
            notification.icon = Build.Image("NotificationIcon", popup.transform);
            notification.title = Build.Label("NotificationTitle", popup.transform);
            notifications.AddComponent<NotificationsManager>().newAchievementNotification = notification;

            // Everything visible in the loader sits under its content child, which is handed to
            // Loader as a single reference.
            GameObject loaderObject = Build.Ui("Loader", root.transform);
            Build.UnscaledAnimator(loaderObject);
            Loader loader = loaderObject.AddComponent<Loader>();
            loader.content = Build.Ui("LoaderContent", loaderObject.transform);
            // Black at 0.8 alpha dims the screen behind the loading text.
            Build.Image("LoaderBackground", loader.content.transform).gameObject.AddComponent<SetImageColor>().color = new Color(0f, 0f, 0f, 0.8f);
            Build.Label("LoaderText", loader.content.transform, "LOADING...");
            GameObject loaderZombie = Build.Ui("LoaderZombie", loader.content.transform);
            Build.UnscaledAnimator(loaderZombie);
            loaderZombie.AddComponent<AnimatorUpdate>();

            GameObject boot = Build.Obj("Boot");
            // BootScene gets the splash label's object, not the label component.
            boot.AddComponent<BootScene>().enableGameObjectOnStart = Build.Label("BootSplash", boot.transform, "UNDEAD MERGE").gameObject;
        }

        static AudioManagerClip Sound(string name, float seconds, bool loop)
        {
            return new AudioManagerClip { name = name, clip = Build.Clip(name, seconds), loop = loop };
        }

        /// <summary>
        /// Eleven tiers 2..2048, spawn requirements ascending, the first three in the opening
        /// spawn, the last one not upgradeable.
        /// </summary>
        static TilePieceItemScriptableObject[] Tiers()
        {
            // The two arrays are parallel, and the length of required (11) sets the number of
            // tiers. The final upgrade cost of 0 goes with the last tier, which is marked not
            // upgradeable.
            int[] required = { 0, 100, 400, 1000, 2500, 6000, 15000, 40000, 100000, 250000, 600000 };
            int[] upgradeCoins = { 10, 15, 20, 30, 40, 60, 80, 100, 150, 200, 0 };
            var tiers = new TilePieceItemScriptableObject[required.Length];
            for (int i = 0; i < tiers.Length; i++)
            {
                // Doubling from 2: i = 0 gives 2, i = 3 gives 16, i = 10 gives 2048.
                int value = 2 << i;
                TilePieceItemScriptableObject tier = Build.Asset<TilePieceItemScriptableObject>("Tier" + value);
                tier.value = value;
                tier.spawnRequiredScore = required[i];
                // Only the tiers with values 2, 4 and 8 count as available in the opening spawn.
                tier.availableInBoot = i < 3;
                tier.upgradeRequiredCoins = upgradeCoins[i];
                tier.isUpgradeable = i < tiers.Length - 1;
                // Sprite names are built from the tier value, e.g. for 16: zombie16_00 to
                // zombie16_03, plus zombie16_move_00 and zombie16_move_01 for the end of a move.
                tier.sprites = Enumerable.Range(0, 4).Select(f => Build.Sprite($"zombie{value}_{f:00}")).ToArray();
                tier.spritesEndMove = Enumerable.Range(0, 2).Select(f => Build.Sprite($"zombie{value}_move_{f:00}")).ToArray();
                tiers[i] = tier;
            }
            return tiers;
        }

        static SceneryScriptableObject Scenery()
        {
            // The three tile sprites and the ghost sprite all come from one Crypt scenery asset,
            // which is the only scenery in the config.
            SceneryScriptableObject scenery = Build.Asset<SceneryScriptableObject>("Crypt");
            scenery.tilePieceItemSprites = new[] { Build.Sprite("crypt_tile_a"), Build.Sprite("crypt_tile_b"), Build.Sprite("crypt_tile_c") };
            scenery.tileGhostSprite = Build.Sprite("crypt_tile_ghost");
            return scenery;
        }

        static AchievementItem[] Achievements()
        {
            // Positions run 1 to 5. The spider avatar's threshold of 16 is the value of the fourth
            // tier. Hoarder is the only entry built disabled and the only one that uses the strict
            // more condition.
            return new[]
            {
                Achievement("coins-50", "playerCoins", AchievementItem.Condition.more_eq, 50, 1, "Grave robber", "Hold 50 coins"),
                Achievement("avatar-spider", "playerBestUnlockedAvatar", AchievementItem.Condition.more_eq, 16, 2, "Spider", "Raise the 16 zombie"),
                Achievement("best-normal-500", "playerBestPointsNormal", AchievementItem.Condition.more_eq, 500, 3, "Gravedigger", "Score 500 in a normal round"),
                Achievement("best-survival-200", "playerBestPointsSurvival", AchievementItem.Condition.more_eq, 200, 4, "Survivor", "Score 200 in a survival round"),
                Achievement("hoarder", "playerCoins", AchievementItem.Condition.more, 100000, 5, "Hoarder", "Hold a fortune", false),
            };
        }

        /// <summary>
        /// The uid is used both as the asset name and as the stem of the three sprite names, e.g.
        /// coins-50_icon, coins-50_locked, coins-50_coffin.
        /// </summary>
        static AchievementItem Achievement(string uid, string stat, AchievementItem.Condition condition, int value, int position, string title, string description, bool enabled = true)
        {
            AchievementItem item = Build.Asset<AchievementItem>(uid);
            item.uid = uid;
            item.stat = stat;
            item.condition = condition;
            item.value = value;
            item.position = position;
            item.title = title;
            item.description = description;
            item.enabled = enabled;
            item.icon = Build.Sprite(uid + "_icon");
            item.iconLocked = Build.Sprite(uid + "_locked");
            item.coffinIcon = Build.Sprite(uid + "_coffin");
            return item;
        }

        static void SettingsMenu(Transform parent)
        {
            GameObject menu = Build.Ui("Settings", parent);
            // Settings passes its whole menu transform to ModalCurves.Scale, whereas the
            // achievements and leaderboard menus pass only their content child.
            ModalCurves.Scale(Build.UnscaledAnimator(menu), menu.transform, "hide", "show");
            Settings settings = menu.AddComponent<Settings>();
            // The music, sound and vibration switches are built alike by Switch below, differing
            // only in name.
            settings.musicSwitch = Switch("MusicSwitch", menu.transform);
            settings.soundSwitch = Switch("SoundSwitch", menu.transform);
            settings.vibrationSwitch = Switch("VibrationSwitch", menu.transform);
            settings.vibrationImage = Build.Image("VibrationImage", menu.transform, "vibration").gameObject;
            Build.Button("SettingsClose", menu.transform, settings.OnCloseClick);
        }

        /// <summary>
        /// Names its children after the switch, e.g. MusicSwitchButton, MusicSwitchOn and
        /// MusicSwitchOff. Its two sound names match clips registered in Boot.
        /// </summary>
        static Switch Switch(string name, Transform parent)
        {
            GameObject go = Build.Ui(name, parent);
            Switch toggle = go.AddComponent<Switch>();
            Build.Button(name + "Button", go.transform, null);
            toggle.onImage = Build.Image(name + "On", go.transform, "switch_on").gameObject;
            toggle.offImage = Build.Image(name + "Off", go.transform, "switch_off").gameObject;
            toggle.switchOnSound = "switch_on";
            toggle.switchOffSound = "switch_off";
            return toggle;
        }

        static void AchievementsMenu(Transform parent, Transform prefabs)
        {
            // The item template is built first, so that its button can be wired to its own
            // AchievementVisualItem before the menu is given the template.
            GameObject item = Build.Ui("AchievementItem", prefabs);
            AchievementVisualItem visual = item.AddComponent<AchievementVisualItem>();
            visual.gapImage = Build.Image("Gap", item.transform, "wall_gap");
            visual.coffinImage = Build.Image("Coffin", item.transform);
            item.AddComponent<Image>();
            item.AddComponent<Button>().onClick.AddPersistentListener(visual.OnClick);

            GameObject menuObject = Build.Ui("AchievementsMenu", parent);
            Build.UnscaledAnimator(menuObject);
            AchievementsMenu menu = menuObject.AddComponent<AchievementsMenu>();
            menu.content = Build.Ui("AchievementsContent", menuObject.transform);
            // The result of UnscaledAnimator was not kept at the line above, so the animator is
            // fetched back from the object.
            ModalCurves.Scale(menuObject.GetComponent<Animator>(), menu.content.transform, "hide", "show");
            menu.visualAchievementsParent = Build.Ui("AchievementsWall", menu.content.transform).transform;
            menu.sceneryFG = Build.Image("AchievementsForeground", menu.content.transform, "crypt_foreground").gameObject;
            menu.visualAchievementPrefab = item;

            // The display lives inside the menu content and is reached through
            // menu.achievementDisplay. Its own content child holds the icon and the two labels.
            GameObject displayObject = Build.Ui("AchievementDisplay", menu.content.transform);
            AchievementDisplay display = displayObject.AddComponent<AchievementDisplay>();
            display.content = Build.Ui("AchievementDisplayContent", displayObject.transform);
            display.icon = Build.Image("AchievementIcon", display.content.transform);
            display.title = Build.Label("AchievementTitle", display.content.transform);
            display.description = Build.Label("AchievementDescription", display.content.transform);
            display.textLocked = "Locked";
            menu.achievementDisplay = display;
            Build.Button("AchievementsClose", menu.content.transform, menu.OnCloseClick);
        }

        static void LeaderboardMenu(Transform parent, Transform prefabs)
        {
            GameObject menuObject = Build.Ui("LeaderboardMenu", parent);
            // The show clip fires the active event at 0.3 s.
            Build.UnscaledAnimator(menuObject, ("show", "AnimationEvent", "active", 0.3f));
            LeaderboardMenu menu = menuObject.AddComponent<LeaderboardMenu>();
            menu.content = Build.Ui("LeaderboardContent", menuObject.transform);
            ModalCurves.Scale(menuObject.GetComponent<Animator>(), menu.content.transform, "hide", "show");
            // One TopRow under prefabs serves as the row template. The current-user rows for each
            // mode are built directly in the content, with the top-list parents in between.
            menu.topPositionTextPrefab = TopRow("TopRow", prefabs).gameObject;
            menu.topPositionsParentNormal = Build.Ui("TopNormal", menu.content.transform).transform;
            menu.currentUserNormal = TopRow("MyRankNormal", menu.content.transform);
            menu.topPositionsParentSurvival = Build.Ui("TopSurvival", menu.content.transform).transform;
            menu.currentUserSurvival = TopRow("MyRankSurvival", menu.content.transform);
            menu.buttonNormal = Build.Button("TabNormal", menu.content.transform, menu.OnNormalClick).gameObject;
            menu.buttonSurvival = Build.Button("TabSurvival", menu.content.transform, menu.OnSurvivalClick).gameObject;
            // The Leaders child gets its own unscaled animator, separate from the one on the menu
            // object.
            menu.animatorLeaders = Build.UnscaledAnimator(Build.Ui("Leaders", menu.content.transform));
            Build.Button("LeaderboardClose", menu.content.transform, menu.OnCloseClick);
        }

        static UserTopPosition TopRow(string name, Transform parent)
        {
            GameObject row = Build.Ui(name, parent);
            UserTopPosition position = row.AddComponent<UserTopPosition>();
            position.userPosition = Build.Label(name + "Position", row.transform);
            position.userName = Build.Label(name + "Name", row.transform);
            position.userPoints = Build.Label(name + "Points", row.transform);
            // Every row gets both mode colours, green-ish for normal and red-ish for survival.
            position.normalModeColor = new Color(0.6f, 0.9f, 0.4f);
            position.survivalModeColor = new Color(0.9f, 0.3f, 0.3f);
            return position;
        }

        // ---- MainMenuScene ----------------------------------------------------------------

        static void BuildMainMenu()
        {
            // The template holder is built with no parent, so it sits at the top of the scene
            // rather than under the menu.
            Transform prefabs = Build.Obj("MenuPrefabs", null, false).transform;
            GameObject root = Build.Ui("MainMenu");
            // The root animator is kept because the chest is given it later as canvasMainAnimator.
            Animator menuAnimator = Build.Animator(root);
            MainMenuScene menu = root.AddComponent<MainMenuScene>();
            // The transforms are nested move, then zoom, then doors, so the doors go wherever the
            // two panel transforms take them.
            menu.mainMenuPanelMoveTransform = (RectTransform)Build.Ui("MenuPanelMove", root.transform).transform;
            menu.mainMenuPanelZoomTransform = (RectTransform)Build.Ui("MenuPanelZoom", menu.mainMenuPanelMoveTransform).transform;
            Transform doors = menu.mainMenuPanelZoomTransform;
            // Top row: the normal and survival doors at x = -2 and 2, y = 1. Bottom row: settings,
            // achievements and leaderboard at x = -2, 0 and 2, y = -1.
            menu.doorPlayNormalTransform = Door("DoorNormal", doors, new Vector3(-2, 1), menu.OnClickGameNormal);
            menu.doorPlaySurvivalTransform = Door("DoorSurvival", doors, new Vector3(2, 1), menu.OnClickGameSurvival);
            menu.doorSettingsTransform = Door("DoorSettings", doors, new Vector3(-2, -1), menu.OnClickSettings);
            menu.doorAchievementsTransform = Door("DoorAchievements", doors, new Vector3(0, -1), menu.OnClickAchievements);
            menu.doorLeadersTransform = Door("DoorLeaderboard", doors, new Vector3(2, -1), menu.OnClickLeaderBoard);
            menu.logo3D = Build.Image("Logo3D", root.transform, "logo").gameObject;

            // The modal and the coins panel refer to each other. The modal object is created
            // before CoinsPanel, which stores it, and it is filled in by VideoModal afterwards,
            // once the panel exists.
            GameObject modalObject = Build.Ui("ModalVideo", root.transform);
            ModalVideo modal = modalObject.AddComponent<ModalVideo>();
            menu.panelCoins = CoinsPanel(root.transform, prefabs, modal);
            VideoModal(modal, menu.panelCoins);

            GameObject chestObject = Build.Ui("Chest", root.transform);
            chestObject.AddComponent<Image>();
            // The open clip plays its sound at 0.1 s and calls addCoins at 0.5 s. The close clip
            // plays its sound at 0.1 s and calls closed at 0.5 s.
            Build.Animator(chestObject,
                ("openChest", "AnimationEvent", "playSoundOpen", 0.1f),
                ("openChest", "AnimationEvent", "addCoins", 0.5f),
                ("closeChest", "AnimationEvent", "playSoundClose", 0.1f),
                ("closeChest", "AnimationEvent", "closed", 0.5f));
            ChestReward chest = chestObject.AddComponent<ChestReward>();
            chestObject.AddComponent<Button>().onClick.AddPersistentListener(chest.OnClick);
            chest.canvasMainAnimator = menuAnimator;
            chest.timeRemainingText = Build.Label("ChestTime", chestObject.transform);
            // The label starts as the format text +{0}; the reward is formatted into it.
            chest.coinsRewardText = Build.Label("ChestCoins", chestObject.transform, "+{0}");
            chest.panelCoins = menu.panelCoins;
            chest.chestObject = Build.Image("ChestObject", chestObject.transform, "chest").gameObject;
            chest.soundOpenChest = "chest_open";
            chest.soundCloseChest = "chest_close";
        }

        /// <summary>
        /// The sprite name is the lowercased object name, e.g. doornormal. A click goes to
        /// DoorItem.OnClick, and the menu action passed in as onOpen is kept on item.callback.
        /// </summary>
        static RectTransform Door(string name, Transform parent, Vector3 position, UnityAction onOpen)
        {
            GameObject door = Build.Ui(name, parent);
            door.transform.localPosition = position;
            door.AddComponent<Image>().sprite = Build.Sprite(name.ToLowerInvariant());
            door.AddComponent<AlphaButton>();
            Button button = door.AddComponent<Button>();
            // The openDoor clip calls playSound at 0.2 s, callbackCall at 0.4 s and closeDoor at
            // 0.8 s.
            Build.Animator(door,
                ("openDoor", "AnimationEvent", "playSound", 0.2f),
                ("openDoor", "AnimationEvent", "callbackCall", 0.4f),
                ("openDoor", "AnimationEvent", "closeDoor", 0.8f));
            DoorItem item = door.AddComponent<DoorItem>();
            button.onClick.AddPersistentListener(item.OnClick);
            // A fresh UnityEvent is assigned before the menu action is added to it.
            item.callback = new UnityEvent();
            item.callback.AddPersistentListener(onOpen);
            return (RectTransform)door.transform;
        }

        /// <summary>
        /// The coins panel with its flying-coin prefab; shared by the menu and the game scenes.
        /// </summary>
        public static PlayerCoinsPanel CoinsPanel(Transform parent, Transform prefabs, ModalVideo modal)
        {
            // The coin template is built under the given prefabs transform. Its image, multi-coin
            // image and amount label all sit in one container child, which is handed to the
            // component.
            GameObject coin = Build.Ui("Coin", prefabs);
            coin.AddComponent<CanvasGroup>();
            PlayerCoinsPanelCoin coinItem = coin.AddComponent<PlayerCoinsPanelCoin>();
            coinItem.container = (RectTransform)Build.Ui("CoinContainer", coin.transform).transform;
            coinItem.coinImage = Build.Image("CoinImage", coinItem.container, "coin");
            coinItem.multiCoinImage = Build.Image("MultiCoin", coinItem.container, "coins").gameObject;
            coinItem.coinText = Build.Label("CoinAmount", coinItem.container);

            GameObject panelObject = Build.Ui("CoinsPanel", parent);
            // The panel sits at y = 4 within its parent.
            panelObject.transform.localPosition = new Vector3(0, 4);
            Build.UnscaledAnimator(panelObject, ("open", "AnimationEvent", "close", 0.3f));
            PlayerCoinsPanel panel = panelObject.AddComponent<PlayerCoinsPanel>();
            panel.coinsText = Build.Label("CoinsText", panelObject.transform, "0");
            panel.coinPrefab = coinItem;
            panel.coinsContainer = Build.Ui("CoinsTarget", panelObject.transform).transform;
            // The default coin origin is a sibling of the panel under the same parent, not a child
            // of the panel.
            panel.coinsOriginDefaultTransform = Build.Ui("CoinsOrigin", parent).transform;
            panel.getMoreCoins = Build.Button("GetMoreCoins", panelObject.transform, panel.DoGetMoreCoins).gameObject;
            panel.modalVideo = modal;
            // The six names are the coin1 to coin6 clips registered in Boot.
            panel.coinSoundNames = new[] { "coin1", "coin2", "coin3", "coin4", "coin5", "coin6" };
            return panel;
        }

        /// <summary>
        /// Fills a modal whose object already exists and links it back to the panel. The popup
        /// offers two alternatives: a watch-video button and a web block with the two store
        /// buttons. onShow and onHide start as empty events.
        /// </summary>
        public static void VideoModal(ModalVideo modal, PlayerCoinsPanel panel)
        {
            Transform parent = modal.transform;
            modal.panelCoins = panel;
            modal.bgImage = Build.Image("ModalBackground", parent).gameObject;
            modal.popupRect = (RectTransform)Build.Ui("ModalPopup", parent).transform;
            modal.videoCoinsText = Build.Label("VideoCoins", modal.popupRect, "+{0} COINS");
            modal.contentMobile = Build.Button("WatchVideo", modal.popupRect, modal.OnGetCoinsVideoClick).gameObject;
            modal.contentWeb = Build.Ui("ModalWeb", modal.popupRect);
            Build.Button("PlayStore", modal.contentWeb.transform, modal.OnPlayStoreClick);
            Build.Button("AppStore", modal.contentWeb.transform, modal.OnAppStoreClick);
            Build.Button("ModalClose", modal.popupRect, modal.CloseModal);
            modal.onShow = new UnityEvent();
            modal.onHide = new UnityEvent();
        }
    }
}
