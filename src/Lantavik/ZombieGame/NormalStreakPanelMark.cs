/*
 * One milestone on the streak bar. It holds the threshold and coin value the panel assigns, and an
 * unlocked flag that the panel reads to decide unlocking and payout. The flag is mirrored to the
 * Animator's unlocked bool.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

namespace Lantavik.ZombieGame
{
    public class NormalStreakPanelMark : MonoBehaviour {

        [Header("References --------")]
        public Text text;
        public Image line;

        [Header("Do not set --------")]
        public NormalStreakPanel normalStreakPanel;
        public int amount;
        public int coins;
        public bool unlocked;
        private Tween currentTween;

        [Header("Settings --------")]
        public string unlockSound = string.Empty;        

        public void Initialize(NormalStreakPanel normalStreakPanel, int amount, int coins) {
            this.normalStreakPanel = normalStreakPanel;            
            this.amount = amount;
            this.coins = coins;

            unlocked = false;
            text.text = coins.ToString();
        }

        public void Unlock() {
            if(unlocked == false) {                
                this.unlocked = true;
                                
                // On unlock, a running tween is completed and killed, but only for marks worth
                // coins.
                if(coins > 0 && currentTween != null && currentTween.IsPlaying()) {
                    currentTween.Kill(true);
                }                

                if(unlockSound.Length > 0) {
                    GameManager.instance.audioManager.PlaySoundOneShot(unlockSound);
                }                
            } 

            // The Animator bool is set on every call, even when the state has not changed, which
            // keeps the view in step with the flag.
            GetComponent<Animator>().SetBool("unlocked", true);
        }

        public void Lock() {
            if(unlocked == true) {                
                this.unlocked = false;
            }

            GetComponent<Animator>().SetBool("unlocked", false);
        }
    }
}
