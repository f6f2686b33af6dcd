/*
 * Shows the player's coin count and animates it toward the stored value in
 * gamePlayerPrefs.playerCoins. Two counters are kept. currentCoins is how much of the change the
 * coroutine has used up, and currentCoinsText is what the label shows. A rise spawns flying coins,
 * and the label grows only as each coin nears the counter; a fall changes the label at once. A
 * second coroutine polls rewarded-video availability and drives the "getMoreCoins" animator flag
 * and the modal offer. Origin and lerp overrides last for one catch-up run and then return to
 * their defaults.
 */
using System.Collections;
using LeChuckAPI.Api;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace Lantavik.ZombieGame
{
    public class PlayerCoinsPanel : MonoBehaviour
    {
        /// <summary>
        /// Share of the remaining gap used up per step; 0.33 turns a gap of 100 into steps of 33,
        /// then 22, and so on.
        /// </summary>
        public float defaultLerpValue = 0.33f;

        public float travelDuration = 0.75f;

        /// <summary>
        /// Coins granted per rewarded video; the modal also puts this number in its label.
        /// </summary>
        public int getMoreCoinsAmount = 50;

        [Header("References --------")]

        public Text coinsText;

        public PlayerCoinsPanelCoin coinPrefab;

        public Transform coinsContainer;

        public GameObject getMoreCoins;

        public ModalVideo modalVideo;

        [Header("Do not set --------")]

        public GameManager gameManager;

        /// <summary>
        /// Spawn point for new flying coins; SetCoinsOriginTransform with no argument resets it to
        /// coinsOriginDefaultTransform.
        /// </summary>
        public Transform coinsOriginTransform;

        public int currentCoins = 0;

        public int currentCoinsText = 0;

        public bool isUpdatingValue;

        public bool getCoinsAvailable;

        /// <summary>
        /// Replaced by defaultLerpValue in Start; SetLerpValue(null) resets it the same way.
        /// </summary>
        public float lerpValue = 0.4f;

        /// <summary>
        /// Start runs both from Unity and from every OnEnable, and this flag keeps the setup below
        /// to one run.
        /// </summary>
        private bool initialized;

        private Animator animator;

        public UnityAction onClose;

        public void SetCoinsOriginTransform(Transform value = null)
        {
            coinsOriginTransform = value == null ? coinsOriginDefaultTransform : value;
        }

        public void SetLerpValue(float? value)
        {
            lerpValue = value ?? defaultLerpValue;
        }

        /// <summary>
        /// Gets the Animator on every call, since OnEnable can run before Unity's own Start.
        /// </summary>
        public void Start()
        {
            animator = GetComponent<Animator>();

            if (!initialized)
            {
                gameManager = GameManager.instance;

                // Both counters begin at the stored balance, so the existing coins are shown
                // without animation.
                currentCoins = gameManager.gamePlayerPrefs.playerCoins;
                currentCoinsText = gameManager.gamePlayerPrefs.playerCoins;
                coinsText.text = currentCoinsText.ToString();

                SetCoinsOriginTransform();
                SetLerpValue(null);

                initialized = true;
            }
        }

        private void OnEnable()
        {
            Start();

            // Stops, then restarts both coroutines by name on every enable, so each runs as a
            // single instance.
            StopCoroutine("UpdateCoinsCoroutine");
            StartCoroutine("UpdateCoinsCoroutine");

            StopCoroutine("CheckGetCoinsAvailableCoroutine");
            StartCoroutine("CheckGetCoinsAvailableCoroutine");
        }

        #region Unity methods

        [Header("Debug --------")]

        public bool debugGiveCoins;

        public bool debugGive50Coins;

        public bool debugGive1Coin;

        /// <summary>
        /// Inspector toggles add coins to the stored balance; the update coroutine notices within
        /// its 0.5 s poll.
        /// </summary>
        private void Update()
        {
            if (debugGiveCoins)
            {
                debugGiveCoins = false;

                gameManager.gamePlayerPrefs.playerCoins += 1000;
            }

            if (debugGive50Coins)
            {
                debugGive50Coins = false;

                gameManager.gamePlayerPrefs.playerCoins += 50;
            }

            if (debugGive1Coin)
            {
                debugGive1Coin = false;

                gameManager.gamePlayerPrefs.playerCoins += 1;
            }
        }

        #endregion

        private IEnumerator CheckGetCoinsAvailableCoroutine()
        {
            getCoinsAvailable = false;

            // Waits one real second before the first check, then polls every 5 s while a video is
            // ready and every 1 s otherwise, requesting a load each time none is ready.
            yield return new WaitForSecondsRealtime(1f);

            while (true)
            {
                if (Ads.IsRewardedVideoAvailable())
                {
                    getCoinsAvailable = true;

                    animator.SetBool("getMoreCoins", true);

                    yield return new WaitForSecondsRealtime(5f);
                }
                else
                {
                    Ads.LoadRewardedVideoAd(null, false);

                    getCoinsAvailable = false;

                    animator.SetBool("getMoreCoins", false);

                    yield return new WaitForSecondsRealtime(1f);
                }
            }
        }

        private IEnumerator UpdateCoinsCoroutine()
        {
            while (true)
            {
                // The target is read once per outer pass, so a change made during a catch-up is
                // handled on the next pass.
                var targetCoins = gameManager.gamePlayerPrefs.playerCoins;
                var doReset = false;

                while (currentCoins != targetCoins)
                {
                    // Lerp from target toward current, rounded up: current 0, target 100, lerp
                    // 0.33 gives 100 − ceil(67) = 33; going down from 10 to 0 gives −4.
                    var amount = targetCoins - Mathf.CeilToInt(Mathf.Lerp(targetCoins, currentCoins, lerpValue));

                    // Small gaps round to zero, e.g. 2 × 0.33, so a minimum of ±1 keeps the loop
                    // moving toward the target.
                    if (amount == 0 && currentCoins < targetCoins) amount = 1;
                    if (amount == 0 && currentCoins > targetCoins) amount = -1;

                    currentCoins += amount;

                    if (amount > 0)
                    {
                        // Larger steps get lower coin type indices and longer real-time waits,
                        // e.g. amount 33 gives type 2 and 0.2 s.
                        if (amount >= 100)
                        {
                            InstantiateNewCoin(0, amount);
                            yield return new WaitForSecondsRealtime(0.4f);
                        }
                        else if (amount >= 50)
                        {
                            InstantiateNewCoin(1, amount);
                            yield return new WaitForSecondsRealtime(0.3f);
                        }
                        else if (amount >= 10)
                        {
                            InstantiateNewCoin(2, amount);
                            yield return new WaitForSecondsRealtime(0.2f);
                        }
                        else if (amount >= 5)
                        {
                            InstantiateNewCoin(3, amount);
                            yield return new WaitForSecondsRealtime(0.15f);
                        }
                        else if (amount >= 2)
                        {
                            InstantiateNewCoin(4, amount);
                            yield return new WaitForSecondsRealtime(0.12f);
                        }
                        else
                        {
                            InstantiateNewCoin(5, amount);
                            yield return new WaitForSecondsRealtime(0.08f);
                        }
                    }
                    else
                    {
                        // Decreases skip the coin animation and change the label at once.
                        currentCoinsText += amount;
                        coinsText.text = currentCoinsText.ToString();

                        yield return new WaitForSecondsRealtime(0.1f);
                    }

                    doReset = true;
                }

                // Resets the origin and lerp overrides only after a run that changed something, so
                // overrides set while idle apply to the next run.
                if (doReset)
                {
                    SetCoinsOriginTransform();
                    SetLerpValue(null);
                }

                yield return new WaitForSecondsRealtime(0.5f);
            }
        }

        [Header("Settings --------")]

        public Transform coinsOriginDefaultTransform;

        /// <summary>
        /// Indexed by coin type; types beyond the array length arrive without a sound.
        /// </summary>
        public string[] coinSoundNames;

        private PlayerCoinsPanelCoin InstantiateNewCoin(int type, int amount)
        {
            if (coinsOriginDefaultTransform == null)
                SetCoinsOriginTransform();

            var coin = Instantiate(coinPrefab);

            // Parented with worldPositionStays false, then placed in world space at the origin,
            // and sent to the container's position.
            coin.transform.SetParent(coinsContainer.transform, false);
            coin.transform.position = coinsOriginTransform.position;

            coin.Initialize(this, type, amount);
            coin.TravelTo(coinsContainer.transform.position, travelDuration, OnCoinAlmostArrive, OnCoinMidArrive, OnCoinArrive);

            return coin;
        }

        public void OnCoinMidArrive(PlayerCoinsPanelCoin coin)
        {
            // Both the mid and the almost callbacks send "open", so the animator gets this trigger
            // twice per coin.
            animator.SetTrigger("open");
        }

        public void OnCoinAlmostArrive(PlayerCoinsPanelCoin coin)
        {
            animator.SetTrigger("open");

            if (coinSoundNames.Length > coin.type)
            {
                var soundName = coinSoundNames[coin.type];
                gameManager.audioManager.PlaySound(soundName);
            }

            // The label grows by this coin's amount when the coin is 80% of the way there.
            currentCoinsText += coin.amount;
            coinsText.text = currentCoinsText.ToString();
        }

        public void OnCoinArrive(PlayerCoinsPanelCoin coin) { }

        public void UpdateCoins()
        {
            // Restarting cuts any wait in progress and begins a new pass with the current
            // settings.
            StopCoroutine("UpdateCoinsCoroutine");
            StartCoroutine("UpdateCoinsCoroutine");
        }

        public void UpdateCoins(float lerpValue)
        {
            SetLerpValue(lerpValue);
            UpdateCoins();
        }

        public void UpdateCoins(Transform originTransform, float lerpValue)
        {
            SetCoinsOriginTransform(originTransform);
            UpdateCoins(lerpValue);
        }

        public void DoGetMoreCoins()
        {
            // Opens the modal only while the polling coroutine reports that a video is available.
            if (getCoinsAvailable)
            {
                modalVideo.OpenModal();
            }
        }

        public void DoAddMoreCoins()
        {
            if (getCoinsAvailable)
            {
                // Cleared first so a second call cannot grant again; the polling coroutine sets it
                // again once another video is ready.
                getCoinsAvailable = false;

                animator.SetBool("getMoreCoins", false);

                gameManager.gamePlayerPrefs.playerCoins += getMoreCoinsAmount;
                if (gameManager.IsLechuckApiReady())
                {
                    // Adds the granted amount to the total-earned-coins stat; the result callback
                    // is empty.
                    gameManager.lechuck.api.putStat((put) =>
                    {
                    }, gameManager.gameConfig.lechuckStatTotalEarnedCoins, getMoreCoinsAmount);
                }

                UpdateCoins();
            }
        }

        #region Animations

        public void AnimationEvent(string eventName)
        {
            // Only the "close" event is handled; any other event name is ignored.
            if (eventName.Equals("close"))
            {
                if (onClose != null)
                {
                    onClose.Invoke();
                }
            }
        }

        #endregion
    }
}
