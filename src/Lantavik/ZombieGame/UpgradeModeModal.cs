/*
 * Shows an upgrade offer for one tile piece and pauses game time while it is open. Open looks up
 * the next piece from the game config and stays closed if there is none. Otherwise it fills in the
 * sprites and price, then shows either the upgrade button or a not-enough-coins state backed by
 * two real-time polling coroutines. The opening flag covers the open animation until OpenCompleted
 * sets isOpen. ReOpen rebuilds the modal in place when the coin balance rises. DoUpgrade and
 * DoGetCoins hand their actions to GamePlayStrategy and the ads service.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace Lantavik.ZombieGame
{
    public class UpgradeModeModal : MonoBehaviour
    {
        [Header("Debug --------")]

        [Header("Settings --------")]

        [Header("References --------")]
        public RectTransform container;
        public RectTransform overlay;
        public Image avatar1;
        public Image avatar2;
        public Text coins;
        public Animator animator;

        public GameObject upgradePieceButton;
        public GameObject notEnoughCoins;
        public GameObject getCoinsButton;
        public GameObject earnCoinsButton;

        [Header("Do not set --------")]
        public GamePlayStrategy gamePlayStrategy;
        public UpgradeModePanel upgradePanel;
        public bool initialized;
        public bool awake;

        /// <summary>
        /// Saved by Open for ReOpen and DoUpgrade, and cleared by Close.
        /// </summary>
        public TileItem currentTile;
        public TilePieceItem currentPieceItem;

        public bool isOpen;
        public float prevTimeScale;

        /// <summary>
        /// Captured in Awake, before the container and overlay are hidden.
        /// </summary>
        public Vector3 originalScale;
        public Vector3 originalPosition;
        public Color originalOverlayColor;

        /// <summary>
        /// Balance saved at Open. CheckCoinsAmountCoroutine compares the live balance against it to
        /// detect a top-up.
        /// </summary>
        public int currentPlayerCoins;
        public int currentRequiredCoins;
        public TilePieceItemScriptableObject nextPiece;

        /// <summary>
        /// True from Open until OpenCompleted, which blocks a second Open while the open animation
        /// plays.
        /// </summary>
        public bool opening;

        public void Awake()
        {
            awake = true;

            originalScale = container.localScale;
            originalPosition = container.localPosition;
            originalOverlayColor = overlay.GetComponent<Image>().color;

            // initially not shown
            container.gameObject.SetActive(false);
            overlay.gameObject.SetActive(false);
        }

        public void InitializeGame(GamePlayStrategy gamePlayStrategy, UpgradeModePanel upgradeModePanel)
        {
            if (!awake) Awake();

            this.gamePlayStrategy = gamePlayStrategy;
            upgradePanel = upgradeModePanel;
            initialized = true;

            Close();
        }

        public void ReOpen()
        {
            if (initialized && isOpen)
            {
                // Clearing both flags and restoring time scale lets Open pass its guards and save
                // the real scale again; without this, Open would store the frozen 0 as
                // prevTimeScale.
                isOpen = false;
                opening = false;

                Time.timeScale = prevTimeScale;

                // With triggerAnimator false, Open calls OpenCompleted at once, so the modal
                // refreshes without replaying its animation.
                Open(currentTile, currentPieceItem, false);
            }
        }
        public void Open(TileItem tileItem, TilePieceItem currentPieceItem, bool triggerAnimator = true)
        {
            if (initialized && !isOpen && !opening)
            {
                // Stopping by name only works because these coroutines are always started with
                // the string overload. A call while open or opening keeps the running polls.
                StopCoroutine("CheckGetCoinsCoroutine");
                StopCoroutine("CheckCoinsAmountCoroutine");

                // Looked up by the current piece's value. A null result means there is no next
                // piece, and the modal does not open.
                nextPiece = GameManager.instance.gameConfig.GetNextTilePieceItemForValue(currentPieceItem.settings.value);

                if (nextPiece != null)
                {
                    opening = true;

                    prevTimeScale = Time.timeScale;
                    Time.timeScale = 0f;

                    currentTile = tileItem;
                    this.currentPieceItem = currentPieceItem;
                    currentRequiredCoins = currentPieceItem.settings.upgradeRequiredCoins;
                    currentPlayerCoins = GameManager.instance.gamePlayerPrefs.playerCoins;

                    // text
                    coins.text = currentRequiredCoins.ToString();

                    // The last sprite in each piece's array is used as its avatar.
                    avatar1.sprite = currentPieceItem.settings.sprites[currentPieceItem.settings.sprites.Length - 1];
                    avatar2.sprite = nextPiece.sprites[nextPiece.sprites.Length - 1];

                    // buttons
                    upgradePieceButton.SetActive(false);
                    notEnoughCoins.SetActive(false);
                    getCoinsButton.SetActive(false);
                    earnCoinsButton.SetActive(false);

                    // With 120 coins and a price of 100 the upgrade button shows; with 80 coins
                    // the not-enough state shows and both polls start.
                    if (GameManager.instance.gamePlayerPrefs.playerCoins >= currentRequiredCoins)
                    {
                        upgradePieceButton.SetActive(true);
                    }
                    else
                    {
                        notEnoughCoins.SetActive(true);

                        StartCoroutine("CheckGetCoinsCoroutine");
                        StartCoroutine("CheckCoinsAmountCoroutine");
                    }

                    // When animated, isOpen stays false until OpenCompleted is called; in the
                    // meantime both polls keep looping on the opening flag.
                    if (triggerAnimator)
                    {
                        animator.ResetTrigger("Close");
                        animator.SetTrigger("Open");
                    }
                    else
                    {
                        OpenCompleted();
                    }
                }
            }
        }

        private IEnumerator CheckCoinsAmountCoroutine()
        {
            // Polls every 0.25 s of real time, because timeScale is 0 while the modal is open.
            // Once the balance exceeds the value saved at Open, it waits 0.5 s and calls ReOpen,
            // which shows the upgrade button if the new balance covers the price. ReOpen only acts
            // once isOpen is set.
            while (isOpen || opening)
            {
                if (currentPlayerCoins < GameManager.instance.gamePlayerPrefs.playerCoins)
                {
                    yield return new WaitForSecondsRealtime(0.5f);
                    ReOpen();
                    break;
                }

                yield return new WaitForSecondsRealtime(0.25f);
            }

            yield return null; // just in case
        }

        private IEnumerator CheckGetCoinsCoroutine()
        {
            // Both coin buttons start hidden; then, every 0.25 s of real time, exactly one is
            // shown depending on whether the coins panel currently offers coins.
            getCoinsButton.SetActive(false);
            earnCoinsButton.SetActive(false);
            while (isOpen || opening)
            {
                if (gamePlayStrategy.playerCoinsPanel.getCoinsAvailable)
                {
                    getCoinsButton.SetActive(true);
                    earnCoinsButton.SetActive(false);
                }
                else
                {
                    getCoinsButton.SetActive(false);
                    earnCoinsButton.SetActive(true);
                }

                yield return new WaitForSecondsRealtime(0.25f);
            }

            yield return null; // just in case
        }

        public void OpenCompleted()
        {
            isOpen = true;
            opening = false;
        }

        public void Close()
        {
            if (initialized && isOpen)
            {
                // CheckCoinsAmountCoroutine is not stopped here; it exits at its next check, since
                // its loop needs isOpen or opening.
                StopCoroutine("CheckGetCoinsCoroutine");

                isOpen = false;
                opening = false;

                currentTile = null;
                this.currentPieceItem = null;

                animator.ResetTrigger("Open");
                animator.SetTrigger("Close");

                Time.timeScale = prevTimeScale;
            }
        }

        public void DoUpgrade()
        {
            if (initialized && isOpen)
            {
                // The upgrade is applied before Close, because Close nulls currentTile and
                // currentPieceItem.
                gamePlayStrategy.DoPieceUpgrade(currentTile, currentPieceItem, nextPiece, currentRequiredCoins);

                Close();
            }
        }

        public void DoGetCoins()
        {
            if (initialized && isOpen)
            {
                // Stopping before restarting leaves one instance of each poll running; the
                // restarted CheckGetCoinsCoroutine first hides both coin buttons again.
                StopCoroutine("CheckGetCoinsCoroutine");
                StopCoroutine("CheckCoinsAmountCoroutine");

                // If no rewarded video is available, no ad is shown and only the polls restart.
                if (Ads.IsRewardedVideoAvailable())
                {
                    Ads.ShowRewardedVideoAd(OnAddCoinsVideoToUserOK);
                }

                StartCoroutine("CheckGetCoinsCoroutine");
                StartCoroutine("CheckCoinsAmountCoroutine");
            }
        }

        /// <summary>
        /// Callback if watch ad reward
        /// </summary>
        protected void OnAddCoinsVideoToUserOK()
        {
            // The raised balance is picked up by CheckCoinsAmountCoroutine, which then reopens the
            // modal.
            gamePlayStrategy.playerCoinsPanel.DoAddMoreCoins();
        }
    }
}
