/*
 * Runs a timed reward chest. The countdown end time is kept in
 * gamePlayerPrefs.rewardChestCountdownEndTime. With no value stored, the chest starts ready;
 * otherwise Update counts down to that time every frame and calls HandleCountdownEnd once it has
 * passed. A ready chest shakes in a repeating tween, and a click plays the open animation.
 * Animation events then add and report the coins, play the sounds, and on "closed" restart the
 * countdown from now. Clicks are ignored while the countdown runs.
 */
using System;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;
using LeChuckAPI.Api;
using UnityEngine.Analytics;

namespace Lantavik.ZombieGame{
	public class ChestReward : MonoBehaviour{
		public Animator canvasMainAnimator;
		public int rewardCoins = 50;

		/// <summary>
		/// The countdown length is the sum of these three fields; the defaults give 5 hours.
		/// </summary>
		public int timeDiffHours = 5;
		public int timeDiffMin = 0;
		public int timeDiffSec = 0;

		public Text timeRemainingText;
		public Text coinsRewardText;

		public PlayerCoinsPanel panelCoins;
		public GameObject chestObject;

		public string soundOpenChest = string.Empty;
		public string soundCloseChest = string.Empty;

		public bool debug;
		public bool debugRestartCountdown;

		[Header("DO NOT SET")]
		public GameManager gameManager;
		public bool isCountdownActive;

		private Animator animator;
		private RectTransform myTransform;
		private Tween shakeTween;
		/// <summary>
		/// Set when the reward coins are added and cleared when the countdown restarts.
		/// </summary>
		public bool coinsAdded = false;

		//Unity methods
		void Awake(){
			gameManager = GameManager.instance;
			animator = GetComponent<Animator>();
			myTransform = GetComponent<RectTransform>();
		}
		void Start(){
			// The label's current text is used as the format string, so a {0} placeholder receives
			// rewardCoins; for example "+{0}" becomes "+50".
			coinsRewardText.text = string.Format(coinsRewardText.text, rewardCoins);
			if(!gameManager.gamePlayerPrefs.rewardChestCountdownEndTime.HasValue){
				HandleCountdownEnd();
			}else{
				isCountdownActive = true;

				Log("Countdown already in progress. Will end on: " + gameManager.gamePlayerPrefs.rewardChestCountdownEndTime.ToString());
			}
		}
		void Update(){
			if(debugRestartCountdown){
				debugRestartCountdown = false;
				RestartCountdown();
			}

			if(isCountdownActive){
				//Update countdown:
				DateTime rightNow = DateTime.Now;
				TimeSpan timeDiff = gameManager.gamePlayerPrefs.rewardChestCountdownEndTime.Value - rightNow;

				// A negative span means the stored end time is already in the past.
				if(timeDiff.Ticks < 0){
					//Countdown ended!
					HandleCountdownEnd();
				}else{
					// Whole days are added into the hour count so that long spans do not wrap: 1
					// day and 3 hours shows as 27.
					int hours = timeDiff.Hours + (timeDiff.Days*24);
					// Values under 10 get a leading zero, so 4 h 7 m 9 s shows as "04 : 07 : 09".
					string hoursText = hours > 9 ? hours.ToString() :  "0" + hours.ToString();

					string minutesText = timeDiff.Minutes > 9 ? timeDiff.Minutes.ToString() : "0"  + timeDiff.Minutes;
					string secondsText = timeDiff.Seconds > 9 ? timeDiff.Seconds.ToString() : "0"  + timeDiff.Seconds;

					timeRemainingText.text = hoursText + " : " + minutesText + " : " + secondsText;
				}
			}
		}

		//Private methods
		private void RestartCountdown(){
			// The new end time is the current local time plus the configured hours, minutes and
			// seconds.
			gameManager.gamePlayerPrefs.rewardChestCountdownEndTime = DateTime.Now.AddHours(timeDiffHours).AddMinutes(timeDiffMin).AddSeconds(timeDiffSec);
			isCountdownActive = true;
			coinsAdded = false;
			Log("Countdown restarted. New endTime is: " + gameManager.gamePlayerPrefs.rewardChestCountdownEndTime.ToString());
			
		}
		private void HandleCountdownEnd(){
			timeRemainingText.text = "00 : 00 : 00";

			Log("Countdown ended on " + DateTime.Now.ToString());
			isCountdownActive = false;

			OnCountdownEnded();
		}
		private void OnCountdownEnded(){
			animator.SetTrigger("countdownEnd");

			// The shake lasts 1 second after a 3-second delay. Restarting it on completion, delay
			// included, loops it until it is killed on claim.
			shakeTween = chestObject.transform.DOShakePosition(1, 5, 10, 5).SetDelay(3);
			shakeTween.OnComplete(()=>{
				shakeTween.Restart();
			});
		}

		//OnGUI
		public void OnClick(){
			if(isCountdownActive){
				return;
			}

			OnUserClaimReward();
		}
		private void OnUserClaimReward(){
			// Stops the idle shake loop before the open animation starts.
			shakeTween.Kill();		
			
			animator.SetTrigger("openChest");

			// Gives the coin panel this chest's transform as the point its coins start from.
			panelCoins.SetCoinsOriginTransform(myTransform);
		}
		public void AnimationEvent(string eventName){
			if(eventName.Equals("addCoins")){
				// Coins are added when the open animation reaches its "addCoins" event, not on the
				// click itself.
				gameManager.gamePlayerPrefs.playerCoins += rewardCoins;
                if (gameManager.IsLechuckApiReady())
                {
                    // The stat is sent only when the LeChuck API is ready, and its result callback
                    // is empty.
                    gameManager.lechuck.api.putStat(stat => {}, gameManager.gameConfig.lechuckStatTotalEarnedCoins, rewardCoins);
                }
                Analytics.CustomEvent("chestReward", new Dictionary<string, object> { { "coins", rewardCoins } });
				
				coinsAdded = true;
			}
			if(eventName.Equals("closed")){
				RestartCountdown();
			}
			if(eventName.Equals("playSoundOpen")){
				gameManager.audioManager.PlaySound(soundOpenChest);
			}
			if(eventName.Equals("playSoundClose")){
				gameManager.audioManager.PlaySound(soundCloseChest);
			}
		}
		//Logs
		private void Log(string msg){
			if(debug){
				Debug.Log(msg);
			}
		}
	}
}
