/*
 * Runs the main menu, where each door button zooms the menu panel toward that door with DOTween
 * and then opens the chosen screen. The isPlaying flag is set when a zoom starts and cleared only
 * when the zoom-out move tween finishes, so clicks during a zoom are ignored. Game modes load
 * their scene when the zoom-in ends, while settings, achievements and leaderboard open their menu
 * partway through it and zoom back out when that menu closes. On start the scene plays an intro or
 * idle animator trigger depending on gameManager.firstLoad, reports a game-start stat if the API
 * is ready, and starts the main music.
 */
using DG.Tweening;
using LeChuckAPI.Api;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace Lantavik.ZombieGame
{
    public class MainMenuScene : MonoBehaviour
    {
        [Header("References")]

        public RectTransform doorPlayNormalTransform;
        public RectTransform doorPlaySurvivalTransform;
        public RectTransform doorSettingsTransform;
        public RectTransform doorAchievementsTransform;
        public RectTransform doorLeadersTransform;

        public RectTransform mainMenuPanelMoveTransform;
        public RectTransform mainMenuPanelZoomTransform;
        /// <summary>
        /// Captured in Start and used as the ZoomOut target, so the panel must be at rest when the
        /// scene starts.
        /// </summary>
        private Vector3 mainMenuPanelOriginalPosition;
        private Vector3 mainMenuPanelOriginalScale;

        public PlayerCoinsPanel panelCoins;

        public GameObject logo3D;

        [Header("DO NOT SET")]

        public GameManager gameManager;

        Animator animator;

        UnityAction onZoomInComplete;

        /// <summary>
        /// True from the start of ZoomIn until the ZoomOut move tween completes; it gates every
        /// click handler and both zoom methods.
        /// </summary>
        public bool isPlaying = false;

        ChestReward chest;

        /// <summary>
        /// Reassigned by each ZoomIn and ZoomOut; the callbacks hang on the move tween, not on the
        /// scale tween.
        /// </summary>
        Tween zoomTween;
        Tween zoomScaleTween;

        private void Awake()
        {
            gameManager = GameManager.instance;

            animator = GetComponent<Animator>();

            chest = GetComponentInChildren<ChestReward>();
        }

        private void Start()
        {
            mainMenuPanelOriginalPosition = mainMenuPanelMoveTransform.position;
            mainMenuPanelOriginalScale = mainMenuPanelZoomTransform.localScale;

            // The coins panel raises onClose from its "close" animation event, and the chest
            // closes at that point.
            panelCoins.onClose += () =>
            {
                CloseRewardChest();
            };

            // Cleared here, so the "start" intro trigger plays only on the first menu load and
            // later loads use "startIdle".
            if (gameManager.firstLoad)
            {
                gameManager.firstLoad = false;
                animator.SetTrigger("start");
            }
            else
            {
                animator.SetTrigger("startIdle");
            }

            if (gameManager.IsLechuckApiReady())
            {
                // Adds 1 to the game-start stat; the result callback is empty.
                gameManager.lechuck.api.putStat((put) =>
                {
                }, gameManager.gameConfig.lechuckStatGameStart, 1);
            }

            gameManager.PlayMainMusic();
        }

        /// <summary>
        /// Public handlers for the door buttons; ZoomIn repeats the isPlaying check, so nothing
        /// starts twice.
        /// </summary>
        public void OnClickGameNormal()
        {
            if (!isPlaying)
            {
                CallbackClickGameNormal();
            }
        }

        private void CallbackClickGameNormal()
        {
            // No early callback: the scene loads only after the full one-second zoom-in.
            ZoomIn(doorPlayNormalTransform, null, ShowGameNormal);
        }

        public void OnClickGameSurvival()
        {
            if (!isPlaying)
            {
                CallbackClickGameSurvival();
            }
        }

        private void CallbackClickGameSurvival()
        {
            ZoomIn(doorPlaySurvivalTransform, null, ShowGameSurvival);
        }

        public void OnClickSettings()
        {
            if (!isPlaying)
            {
                CallbackClickSettings();
            }
        }

        private void CallbackClickSettings()
        {
            // The menu appears 20% into the zoom, and DoGoBack is passed so closing it zooms the
            // panel back.
            ZoomIn(doorSettingsTransform, ShowSettings);
        }

        public void OnClickAchievements()
        {
            if (!isPlaying)
            {
                CallbackClickAchievements();
            }
        }

        private void CallbackClickAchievements()
        {
            ZoomIn(doorAchievementsTransform, ShowAchievements);
        }

        public void OnClickLeaderBoard()
        {
            if (!isPlaying)
            {
                CallbackClickLeaderboard();
            }
        }

        private void CallbackClickLeaderboard()
        {
            ZoomIn(doorLeadersTransform, ShowLeaderboard);
        }

        private void ShowGameNormal()
        {
            Loader.instance.Show("Game");
        }

        private void ShowGameSurvival()
        {
            Loader.instance.Show("GameSurvival");
        }

        private void ShowSettings()
        {
            gameManager.settings.Show(DoGoBack);
        }

        private void ShowAchievements()
        {
            gameManager.achievementsMenu.Show(DoGoBack);
        }

        private void ShowLeaderboard()
        {
            gameManager.leaderboardMenu.Show(() =>
            {
                DoGoBack();
            }, true);
        }

        private void DoGoBack()
        {
            ZoomOut();
        }

        /// <summary>
        /// The first callback fires once, 0.2 s into the one-second zoom; the second fires at the
        /// end, right after the zoom-out starts.
        /// </summary>
        private void ZoomIn(RectTransform toPosition, UnityAction onZoomInAlmostComplete = null, UnityAction onZoomInComplete = null)
        {
            if (!isPlaying)
            {
                logo3D.SetActive(false);

                // The offset is the door's position negated and tripled to match the threefold
                // scale below, e.g. a door at (2,1,0) moves the panel to (-6,-3,0).
                var targetPosition = -toPosition.position * 3;

                isPlaying = true;

                // Captured by the OnUpdate closure so the early callback runs only once per zoom.
                var onZoomInAlmostCompleteTriggered = false;

                zoomTween = mainMenuPanelMoveTransform.DOMove(targetPosition, 1);
                zoomScaleTween = mainMenuPanelZoomTransform.DOScale(Vector3.one * 3, 1);
                zoomTween.OnUpdate(() =>
                {
                    // Tween.position is elapsed seconds; with a duration of 1, 0.2 means one fifth
                    // of the way.
                    if (zoomTween.position >= 0.2 && !onZoomInAlmostCompleteTriggered)
                    {
                        onZoomInAlmostCompleteTriggered = true;

                        if (onZoomInAlmostComplete != null)
                        {
                            onZoomInAlmostComplete.Invoke();
                        }
                    }
                });
                zoomTween.OnComplete(() =>
                {
                    // The zoom-out starts before the completion callback, so a scene load begins
                    // while the panel is already heading back.
                    ZoomOut();

                    if (onZoomInComplete != null)
                    {
                        onZoomInComplete.Invoke();
                    }
                });
            }
        }

        private void ZoomOut()
        {
            // Does nothing unless a zoom is in progress; the flag and the logo are restored only
            // when the move back ends.
            if (isPlaying)
            {
                zoomTween = mainMenuPanelMoveTransform.DOMove(mainMenuPanelOriginalPosition, 1);
                zoomScaleTween = mainMenuPanelZoomTransform.DOScale(mainMenuPanelOriginalScale, 1);

                zoomTween.OnComplete(() =>
                {
                    isPlaying = false;
                    logo3D.SetActive(true);
                });
            }
        }

        #region Animations

        public void AnimationEvent(string eventName)
        {
        }

        private void ClosePanelBottom()
        {
            animator.SetTrigger("hidePanelBottom");
        }

        #endregion

        private void CloseRewardChest()
        {
            // The close trigger is sent only if the chest reports that it added coins.
            if (chest.coinsAdded)
            {
                var chestAnimator = chest.GetComponent<Animator>();
                chestAnimator.SetTrigger("closeChest");
            }
        }
    }
}
