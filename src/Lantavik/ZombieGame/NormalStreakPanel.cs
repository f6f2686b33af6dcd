/*
 * Shows a streak bar with coin milestones. Each StreakIncrement adds one to the streak, and
 * UpdateUI unlocks each mark whose threshold is reached and sets the fill targets. StreakReset
 * pays out the coins of the last unlocked mark in list order, relocks the marks and zeroes the
 * streak. InitializeGame rebuilds one mark per entry in streakLevels, spread evenly across the
 * container, and must finish before any reset can pay out. Reaching the final mark schedules a
 * reset one second later, and EndGame resets any streak still in progress. Update eases the
 * displayed fills toward their targets every frame.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using LeChuckAPI;
using LeChuckAPI.Api;

namespace Lantavik.ZombieGame
{
    public class NormalStreakPanel : MonoBehaviour {
        
        [Header("Settings --------")]
        public List<int> streakLevels;
        public List<int> streakCoinsPerLevel;

        [Header("References --------")]
        public Text currentStreakCoinsText;
        public Text currentStreakDebugText;
        public RectTransform coinsOriginTransform;
        public NormalStreakPanelMark markPrefab;
        public RectTransform marksContainer;
        public Image barFill;
        public Image barFillUnlocked;
        public Image barFillUnlocked2;
        
        [Header("Debug --------")]
        public bool debugMode;
        /// <summary>
        /// Setting this in the Inspector adds one to the streak on the next frame, and Update
        /// clears it again.
        /// </summary>
        public bool debugIncrement;
        public int currentAmount;
        public int currentCoins;
        public float fillPercent;
        public float fillPercentUnlocked;        
        
        public float barFillSpeedIncrement = 2f;
        public float barFillSpeedDecrement = 5f;

        /// <summary>
        /// Target fill for a full streak, so a full bar stops short of the end.
        /// </summary>
        public float maxPercent = 0.97f;

        public string soundCollect = string.Empty;
        
        public GamePlayStrategy gamePlayStrategy;
        public GameManager gameManager;
        [Header("Do not set --------")]
        public List<NormalStreakPanelMark> marks = new List<NormalStreakPanelMark>();
        
        public Animator animator;
        private bool initialized = false;

        public void InitializeGame(GamePlayStrategy gamePlayStrategy) {

            // Cleared first so the StreakReset below does not pay out from the previous game's
            // marks before they are destroyed. It only zeroes the counters.
            this.initialized = false;

            if(debugMode) {
                for(int i = 0; i < streakLevels.Count; i++) {
                    streakLevels[i] = (i + 1) * 2;
                }
            }            
            
            this.gamePlayStrategy = gamePlayStrategy;
            this.gameManager = gamePlayStrategy.gamePlayManager.gameManager;

            animator = GetComponent<Animator>();
            barFill.fillAmount = 0f;
            barFillUnlocked.fillAmount = 0f;

            StreakReset();            

            // Old marks are destroyed and the list is replaced, so initializing again does not
            // stack marks.
            foreach(NormalStreakPanelMark mark in marks) {
                Object.Destroy(mark.gameObject);
            }
            marks = new List<NormalStreakPanelMark>();

            // The prefab stays hidden and serves only as the template for position and anchors.
            markPrefab.gameObject.SetActive(false);
            RectTransform markPrefabRectTransform = markPrefab.GetComponent<RectTransform>();

            for(int i = 0; i < streakLevels.Count; i++) {
                NormalStreakPanelMark mark = Object.Instantiate(markPrefab);
                marks.Add(mark);
                mark.transform.SetParent(marksContainer, false);
                mark.Initialize(this, streakLevels[i], streakCoinsPerLevel[i]);
                mark.gameObject.SetActive(true);

                RectTransform markRectTransform = mark.GetComponent<RectTransform>();
                markRectTransform.position = markPrefabRectTransform.position;
                markRectTransform.anchoredPosition = markPrefabRectTransform.anchoredPosition;
                
                // Anchors each mark at (i + 1) / count across the container. For example, four
                // levels place marks at 0.25, 0.5, 0.75 and 1.0. The vertical anchors are copied
                // from the prefab.
                markRectTransform.anchorMin = new Vector2(1f / streakLevels.Count * (i + 1), markPrefab.GetComponent<RectTransform>().anchorMin.y);
                markRectTransform.anchorMax = new Vector2(markRectTransform.anchorMin.x, markPrefab.GetComponent<RectTransform>().anchorMax.y);
            }

            initialized = true;
        }

        public void InitializeGamePost() {

        }

        public void StartGame() {
            
        }

        public void StartGameReady() {
            
        }

        public void StartGameGO() {
            
        }

        public void EndGame() {
            // Resets only a streak in progress, which pays out any unlocked mark.
            if(currentAmount > 0) {
                StreakReset();
            }
        }

        public void EndGamePost() {            

        }

        /// <summary>
        /// Returns true when there are no marks.
        /// </summary>
        public bool AreAllUnlocked() {

            bool areAllUnlocked = true;
            foreach(NormalStreakPanelMark mark in marks) {
                if(mark.unlocked == false) {
                    areAllUnlocked = false;
                }
            }
            return areAllUnlocked;                                    
        }

        public void StreakIncrement(int amount = 1) {
            
            // A full streak still waiting for its delayed reset is paid out first, so this
            // increment starts a fresh streak.
            if(AreAllUnlocked()) {
                StreakReset();
            }
            
            currentAmount++;
            UpdateUI();

            // The delay uses scaled time, and any earlier StreakReset stops this coroutine.
            if(AreAllUnlocked()) {                
                StartCoroutine("StreakResetCoroutine");
            }
        }

        private System.Collections.IEnumerator StreakResetCoroutine() {
            yield return new WaitForSeconds(1f);
            StreakReset();
        }

        public void StreakReset() {
            StopCoroutine("StreakResetCoroutine");

            // A payout needs both a streak in progress and initialized marks. Otherwise only the
            // counters and fills are zeroed.
            if(currentAmount > 0 && initialized) {

                int coins = 0;

                // coins ends up holding the value of the last unlocked mark, not a sum. For
                // example, with marks worth 5, 10 and 20 and the first two unlocked, 10 coins are
                // paid.
                foreach(NormalStreakPanelMark mark in marks) {
                    if(mark.unlocked) {
                        coins = mark.coins;
                        mark.Lock();
                    }
                }

                if(coins > 0) {

                    animator.SetTrigger("collect");
                    
                    if(gamePlayStrategy.playerCoinsPanel != null) {
                        gamePlayStrategy.playerCoinsPanel.SetCoinsOriginTransform(coinsOriginTransform);
                        if(coins <= 24) {
                            gamePlayStrategy.playerCoinsPanel.SetLerpValue(0.1f);
                        }                        
                    }

                    // Coins go straight into the prefs. The API stat is sent only when the API is
                    // ready, and its result is ignored.
                    gamePlayStrategy.gameManager.gamePlayerPrefs.playerCoins += coins;

                    if(gameManager.IsLechuckApiReady()) {
                        gameManager.lechuck.api.putStat(put => {}, gameManager.gameConfig.lechuckStatTotalEarnedCoins, coins, true);
                    }

                    // Sound and vibration play only when a collect sound is configured.
                    if(soundCollect.Length > 0) {
                        GameManager.instance.audioManager.PlaySoundOneShot(soundCollect);
                        GameManager.instance.vibrationManager.Vibrate();
                    }
                }
            }

            currentAmount = 0;
            fillPercent = 0f;
            fillPercentUnlocked = 0f;

            UpdateUI();
        }

        public void UpdateUI() {

            // Floors the streak to a whole percent of the last threshold, then scales by
            // maxPercent. For example, a streak of 3 against 8 gives floor(37.5) / 100 = 0.37,
            // times 0.97, which is about 0.359. streakLevels must not be empty.
            fillPercent = Mathf.Floor(((float)currentAmount / (float)streakLevels[streakLevels.Count - 1]) * 100f) / 100f * maxPercent;

            currentStreakDebugText.text = currentAmount.ToString() + " " + fillPercent.ToString() + "% ";     

            foreach(NormalStreakPanelMark mark in marks) {
                // Marks are only unlocked here and only locked by StreakReset. fillPercentUnlocked
                // moves to the current fill only when a mark unlocks, so the second bar advances
                // in milestone steps.
                if(mark.unlocked == false && mark.amount <= currentAmount) {
                    mark.Unlock();
                    fillPercentUnlocked = fillPercent;
                }
            }

            int oldCurrentCoins = currentCoins;

            // currentCoins becomes the largest coin value among unlocked marks, and coinsIncrement
            // fires only when that value rises.
            currentCoins = 0;
            foreach(NormalStreakPanelMark mark in marks) {
                if(mark.unlocked && mark.coins > currentCoins) {
                    currentCoins = mark.coins;
                }
            }

            if(animator != null && isActiveAndEnabled) {
                animator.SetInteger("currentCoins", currentCoins);
                animator.SetInteger("currentAmount", currentAmount);

                if(oldCurrentCoins < currentCoins) {
                    animator.SetTrigger("coinsIncrement");
                }
            }            
        }

        public void UpdateStreakCoinsText() {
            currentStreakCoinsText.text = currentCoins.ToString();
        }

        public void Update() {

            if(debugIncrement) {
                debugIncrement = false;
                StreakIncrement();
            }

            // Each fill moves toward its target with Lerp, at speed times deltaTime. With the
            // defaults the main bar grows at 2 and shrinks at 5, and the unlocked bar grows at 1
            // and shrinks at 10. The second unlocked image copies the first.
            if(fillPercent > barFill.fillAmount) {
                barFill.fillAmount = Mathf.Lerp(barFill.fillAmount, fillPercent, barFillSpeedIncrement * Time.deltaTime);
            }
            if(fillPercent < barFill.fillAmount) {
                barFill.fillAmount = Mathf.Lerp(barFill.fillAmount, fillPercent, barFillSpeedDecrement * Time.deltaTime);
            }
            if(fillPercentUnlocked > barFillUnlocked.fillAmount) {
                barFillUnlocked.fillAmount = Mathf.Lerp(barFillUnlocked.fillAmount, fillPercentUnlocked, barFillSpeedIncrement * .5f * Time.deltaTime);
            }
            if(fillPercentUnlocked < barFillUnlocked.fillAmount) {
                barFillUnlocked.fillAmount = Mathf.Lerp(barFillUnlocked.fillAmount, fillPercentUnlocked, barFillSpeedDecrement * 2f * Time.deltaTime);
            }

            barFillUnlocked2.fillAmount = barFillUnlocked.fillAmount;
        }
    }
}
