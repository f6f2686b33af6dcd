using System.Linq;
using Lantavik.ZombieGame;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Host
{
    public static partial class Scenes
    {
        /// <summary>
        /// "Game" and "GameSurvival": the gameplay object with its Animator and clip events, the
        /// 4x4 board (Tile00..Tile33, rows top to bottom, in child order) and its piece prefab,
        /// arrows, camera, streak bar, upgrade panel and modals, end panel, pause menu, coins panel
        /// and video modal; GameSurvival has the survival strategy, heart and clock.
        /// </summary>
        static void BuildGame(bool survival)
        {
            Transform prefabs = Build.Obj("GamePrefabs", null, false).transform;
            GameObject cameraObject = Build.Obj("MainCamera");
            cameraObject.tag = "MainCamera";
            cameraObject.transform.position = new Vector3(0, 0, -10);
            Camera camera = cameraObject.AddComponent<Camera>();
            cameraObject.AddComponent<CameraScaler>();

            GameObject root = Build.Obj("GamePlay");
            Build.Animator(root,
                ("InitializeGame", "EventGameInitialized", null, 0.1f),
                ("StartGame", "EventGameStarted", null, 0.3f),
                ("EndGame", "EventGameEnded", null, 0.5f));
            root.AddComponent<GamePlayContainerEvents>();
            GamePlayStrategy strategy = survival ? root.AddComponent<GamePlayStrategySurvival>() : root.AddComponent<GamePlayStrategy>();
            strategy.strategyType = survival ? GamePlayStrategy.GamePlayStrategyType.Survival : GamePlayStrategy.GamePlayStrategyType.Normal;
            strategy.gamePlayAnimator = root.GetComponent<Animator>();
            GamePlayManager manager = root.AddComponent<GamePlayManager>();
            manager.strategy = strategy;
            manager.currentScenery = (SceneryScriptableObject)Build.Assets["Crypt"];
            strategy.tileManager = Board(root.transform, prefabs);
            strategy.arrows = new[]
            {
                Arrow("ArrowTop", root.transform, new Vector3(0, 2.6f), Movement.Top()),
                Arrow("ArrowBottom", root.transform, new Vector3(0, -2.6f), Movement.Bottom()),
                Arrow("ArrowLeft", root.transform, new Vector3(-2.4f, 0), Movement.Left()),
                Arrow("ArrowRight", root.transform, new Vector3(2.4f, 0), Movement.Right())
            };
            strategy.normalSwipeManager = root.AddComponent<NormalSwipeManager>();
            strategy.normalCameraManager = cameraObject.AddComponent<NormalCameraManager>();
            strategy.normalCameraManager.camera = camera;

            Transform canvas = Build.Ui("GameCanvas").transform;
            strategy.scoreText = Build.Label("Score", canvas, "0");
            strategy.bestScoreText = Build.Label("BestScore", canvas, "0");
            Build.Button("Play", canvas, manager.StartGame);
            Build.Button("Pause", canvas, manager.OpenPauseMenu);
            strategy.normalStreakPanel = StreakPanel(canvas, prefabs);
            strategy.upgradeModePanel = UpgradePanel(canvas);
            strategy.upgradeEndGameModal = UpgradeEndGameModal(canvas);
            strategy.normalEndGamePanel = EndPanel(canvas);
            manager.pauseMenu = PauseMenu(canvas);

            ModalVideo modal = Build.Ui("ModalVideo", canvas).AddComponent<ModalVideo>();
            strategy.playerCoinsPanel = CoinsPanel(canvas, prefabs, modal);
            VideoModal(modal, strategy.playerCoinsPanel);
            if (strategy is GamePlayStrategySurvival survivalStrategy)
            {
                survivalStrategy.survivalHeart = Heart(canvas);
                survivalStrategy.survivalClock = Clock(canvas);
            }
        }

        static SurvivalHeart Heart(Transform parent)
        {
            GameObject go = Build.Ui("SurvivalHeart", parent);
            SurvivalHeart heart = go.AddComponent<SurvivalHeart>();
            heart.animator = Build.Animator(go,
                ("SurvivalHeartHeartbeat", "AnimationEvent", "systole", 0.05f),
                ("SurvivalHeartHeartbeat", "AnimationEvent", "diastole", 0.25f));
            heart.movementsAllowed = Build.Label("SurvivalMoves", go.transform, "0");
            return heart;
        }

        static SurvivalClock Clock(Transform parent)
        {
            GameObject go = Build.Ui("SurvivalClock", parent);
            SurvivalClock clock = go.AddComponent<SurvivalClock>();
            clock.pendulo = (RectTransform)Build.Image("ClockPendulum", go.transform, "clock_pendulum").transform;
            clock.barBG = Build.Image("ClockBarBackground", go.transform, "clock_bar_bg");
            clock.bar = Build.Image("ClockBar", go.transform, "clock_bar");
            clock.textAmount = Build.Label("ClockText", go.transform);
            return clock;
        }

        /// <summary>
        /// TileManager over 16 tiles 1.1 units apart, neighbours linked, and the piece prefab.
        /// </summary>
        static TileManager Board(Transform parent, Transform prefabs)
        {
            TileManager board = Build.Obj("Board", parent).AddComponent<TileManager>();
            board.tilesContainerTransform = Build.Obj("Tiles", board.transform).transform;
            board.movingPiecesContainerTransform = Build.Obj("MovingPieces", board.transform).transform;
            board.tilePieceItemPrefab = Piece(prefabs);
            var tiles = new TileItem[4, 4];
            for (int row = 0; row < 4; row++)
            {
                for (int column = 0; column < 4; column++)
                {
                    GameObject go = Build.Obj($"Tile{row}{column}", board.tilesContainerTransform);
                    go.transform.localPosition = new Vector3(-1.65f + 1.1f * column, 1.65f - 1.1f * row);
                    go.AddComponent<BoxCollider2D>();
                    TileItem tile = tiles[row, column] = go.AddComponent<TileItem>();
                    tile.tileBG = Build.Obj("TileBG", go.transform).AddComponent<SpriteRenderer>();
                    tile.currentPieceGameObject = Build.Obj("TilePiece", go.transform);
                }
            }
            for (int row = 0; row < 4; row++)
            {
                for (int column = 0; column < 4; column++)
                {
                    tiles[row, column].SetNeighbours(row > 0 ? tiles[row - 1, column] : null, row < 3 ? tiles[row + 1, column] : null,
                        column > 0 ? tiles[row, column - 1] : null, column < 3 ? tiles[row, column + 1] : null);
                }
            }
            return board;
        }

        static TilePieceItem Piece(Transform prefabs)
        {
            GameObject go = Build.Obj("Piece", prefabs);
            Build.Animator(go);
            TilePieceItem piece = go.AddComponent<TilePieceItem>();
            piece.floorTransform = Build.Obj("Floor", go.transform).transform;
            piece.floorSprite = piece.floorTransform.gameObject.AddComponent<SpriteRenderer>();
            piece.avatarTransform = Build.Obj("Avatar", go.transform).transform;
            piece.avatarSprite = piece.spriteRenderer = piece.avatarTransform.gameObject.AddComponent<SpriteRenderer>();
            (piece.spriteAnimationManager, piece.spriteAnimation, piece.spriteEndMoveAnimation) = Animations(piece.avatarTransform.gameObject);
            GameObject shadow = Build.Obj("Shadow", piece.avatarTransform);
            piece.spriteRenderer2 = shadow.AddComponent<SpriteRenderer>();
            (piece.spriteAnimationManager2, piece.spriteAnimation2, piece.spriteEndMoveAnimation2) = Animations(shadow);
            piece.smokeParticles = Build.Obj("Smoke", go.transform).AddComponent<ParticleSystem>();
            piece.smokeParticles2 = Build.Obj("Smoke2", go.transform).AddComponent<ParticleSystem>();
            piece.pointsTMPro = Build.Obj("Points", go.transform).AddComponent<TextMeshPro>();
            piece.soundSpawn = "piece_spawn";
            piece.soundUpgrade = "piece_upgrade";
            return piece;
        }

        static (Animation2DManager, Animation2D, Animation2D) Animations(GameObject go)
        {
            Animation2DManager manager = go.AddComponent<Animation2DManager>();
            Animation2D main = go.AddComponent<Animation2D>();
            main.animationName = "main";
            Animation2D endMove = go.AddComponent<Animation2D>();
            endMove.animationName = "endMove";
            return (manager, main, endMove);
        }

        static Arrow Arrow(string name, Transform parent, Vector3 position, Movement movement)
        {
            GameObject go = Build.Obj(name, parent);
            go.transform.localPosition = position;
            go.AddComponent<BoxCollider2D>();
            Arrow arrow = go.AddComponent<Arrow>();
            arrow.animator = Build.Animator(go);
            arrow.arrowSprite = Build.Obj(name + "Sprite", go.transform);
            arrow.arrowSprite.AddComponent<SpriteRenderer>().sprite = Build.Sprite("arrow");
            arrow.movement = movement;
            return arrow;
        }

        static NormalStreakPanel StreakPanel(Transform parent, Transform prefabs)
        {
            GameObject markObject = Build.Ui("StreakMark", prefabs);
            Build.Animator(markObject);
            NormalStreakPanelMark mark = markObject.AddComponent<NormalStreakPanelMark>();
            mark.text = Build.Label("MarkText", markObject.transform);
            mark.line = Build.Image("MarkLine", markObject.transform, "streak_line");
            mark.unlockSound = "streak_unlock";

            GameObject go = Build.Ui("StreakPanel", parent);
            Build.Animator(go, ("coinsIncrement", "UpdateStreakCoinsText", null, 0.2f), ("collect", "UpdateStreakCoinsText", null, 0.2f));
            NormalStreakPanel panel = go.AddComponent<NormalStreakPanel>();
            panel.streakLevels = new[] { 2, 4, 6, 8 }.ToList();
            panel.streakCoinsPerLevel = new[] { 5, 10, 20, 40 }.ToList();
            panel.currentStreakCoinsText = Build.Label("StreakCoins", go.transform, "0");
            panel.currentStreakDebugText = Build.Label("StreakDebug", go.transform);
            panel.coinsOriginTransform = (RectTransform)Build.Ui("StreakCoinsOrigin", go.transform).transform;
            panel.markPrefab = mark;
            panel.marksContainer = (RectTransform)Build.Ui("StreakMarks", go.transform).transform;
            panel.barFill = Build.Image("StreakBarFill", go.transform, "bar");
            panel.barFillUnlocked = Build.Image("StreakBarUnlocked", go.transform, "bar_unlocked");
            panel.barFillUnlocked2 = Build.Image("StreakBarUnlocked2", go.transform, "bar_unlocked");
            panel.soundCollect = "streak_collect";
            return panel;
        }

        static UpgradeModePanel UpgradePanel(Transform parent)
        {
            Button button = Build.Button("UpgradePanel", parent, null);
            Build.Animator(button.gameObject);
            UpgradeModePanel panel = button.gameObject.AddComponent<UpgradeModePanel>();
            button.onClick.AddPersistentListener(panel.OnClick);
            panel.container = (RectTransform)Build.Ui("UpgradePanelContainer", button.transform).transform;

            GameObject go = Build.Ui("UpgradeModal", parent);
            UpgradeModeModal modal = go.AddComponent<UpgradeModeModal>();
            modal.animator = Build.UnscaledAnimator(go, ("Open", "Shown", "True", 0f), ("Open", "OpenCompleted", null, 0.3f), ("Close", "Shown", "False", 0f));
            modal.overlay = (RectTransform)Build.Image("UpgradeOverlay", go.transform).transform;
            modal.container = (RectTransform)Build.Ui("UpgradeModalContainer", go.transform).transform;
            go.AddComponent<ModalCurves>().shown = new[] { modal.overlay.gameObject, modal.container.gameObject };
            modal.avatar1 = Build.Image("UpgradeAvatarFrom", modal.container);
            modal.avatar2 = Build.Image("UpgradeAvatarTo", modal.container);
            modal.coins = Build.Label("UpgradeCoins", modal.container);
            modal.upgradePieceButton = Build.Button("Upgrade", modal.container, modal.DoUpgrade).gameObject;
            modal.notEnoughCoins = Build.Label("NotEnoughCoins", modal.container, "NOT ENOUGH COINS").gameObject;
            modal.getCoinsButton = Build.Button("GetCoins", modal.container, modal.DoGetCoins).gameObject;
            modal.earnCoinsButton = Build.Button("EarnCoins", modal.container, modal.DoGetCoins).gameObject;
            Build.Button("UpgradeClose", modal.container, modal.Close);
            panel.upgradeModal = modal;
            return panel;
        }

        static UpgradeEndGameModal UpgradeEndGameModal(Transform parent)
        {
            GameObject go = Build.Ui("UpgradeEndGameModal", parent);
            UpgradeEndGameModal modal = go.AddComponent<UpgradeEndGameModal>();
            modal.animator = Build.UnscaledAnimator(go, ("Open", "Shown", "True", 0f), ("Close", "Shown", "False", 0f));
            modal.overlay = (RectTransform)Build.Image("UpgradeEndOverlay", go.transform).transform;
            modal.container = (RectTransform)Build.Ui("UpgradeEndContainer", go.transform).transform;
            go.AddComponent<ModalCurves>().shown = new[] { modal.overlay.gameObject, modal.container.gameObject };
            Build.Button("UpgradeEndUpgrade", modal.container, modal.DoUpgrade);
            Build.Button("UpgradeEndEnd", modal.container, modal.DoEndGame);
            return modal;
        }

        static NormalEndGame EndPanel(Transform parent)
        {
            GameObject go = Build.Ui("EndPanel", parent);
            NormalEndGame endGame = go.AddComponent<NormalEndGame>();
            endGame.animator = Build.Animator(go);
            ModalCurves.Scale(endGame.animator, go.transform, "Close", "ShowSubmit", "ShowSubmitted", "ShowMenu");
            endGame.playerScore1 = Build.Label("EndScore", go.transform);
            endGame.playerScore2 = Build.Label("EndScoreSubmit", go.transform);
            GameObject fieldObject = Build.Ui("NameField", go.transform);
            fieldObject.AddComponent<Image>();
            endGame.nameField = fieldObject.AddComponent<InputField>();
            endGame.nameField.placeholder = Build.Label("NamePlaceholder", fieldObject.transform, endGame.nameFieldDefaultText);
            endGame.nameField.onValueChanged.AddPersistentListener(endGame.DoFormSubmitNameChange);
            endGame.nameField.onEndEdit.AddPersistentListener(endGame.DoFormSubmitNameEnd);
            endGame.submitButton = Build.Button("Submit", go.transform, endGame.DoClickSubmitScore);
            Build.Button("Leaderboard", go.transform, endGame.DoClickLeaderboard);
            Build.Button("Restart", go.transform, endGame.DoClickReset);
            Build.Button("Home", go.transform, endGame.DoClickHome);
            return endGame;
        }

        static PauseMenu PauseMenu(Transform parent)
        {
            GameObject go = Build.Ui("PauseMenu", parent);
            PauseMenu menu = go.AddComponent<PauseMenu>();
            menu.content = Build.Ui("PauseContent", go.transform);
            Transform content = menu.content.transform;
            Build.Button("Resume", content, menu.OnCloseClick);
            Build.Button("PauseSettings", content, menu.OnSettingsClick);
            Build.Button("PauseAchievements", content, menu.OnAchievementsClick);
            Build.Button("PauseLeaderboard", content, menu.OnLeaderboardClick);
            Build.Button("End", content, menu.OnEndGameClick);
            Build.Button("Menu", content, menu.OnMenuClick);
            return menu;
        }
    }

    /// <summary>
    /// Stands in for the curves of the clips that show and hide a modal or a menu (the stand-in
    /// Animator only sends clip events): the clip event Shown("True"/"False") activates a modal's
    /// overlay and container (shown), or scales a menu's content (scaled) to full size or to zero,
    /// which keeps its components' life cycle as off-screen clips do. What they offer is left to
    /// the game's own code.
    /// </summary>
    public class ModalCurves : MonoBehaviour
    {
        public GameObject[] shown = new GameObject[0];
        public Transform[] scaled = new Transform[0];

        public void Shown(string active)
        {
            foreach (GameObject go in shown)
            {
                go.SetActive(active == "True");
            }
            foreach (Transform content in scaled)
            {
                content.localScale = active == "True" ? Vector3.one : Vector3.zero;
            }
        }

        /// <summary>
        /// The menu's content starts hidden, is shown by the show states and hidden by the hide state.
        /// </summary>
        public static void Scale(Animator animator, Transform content, string hide, params string[] show)
        {
            animator.gameObject.AddComponent<ModalCurves>().scaled = new[] { content };
            content.localScale = Vector3.zero;
            foreach (string state in show)
            {
                animator.runtimeAnimatorController.On(state, "Shown", "True");
            }
            animator.runtimeAnimatorController.On(hide, "Shown", "False");
        }
    }
}
