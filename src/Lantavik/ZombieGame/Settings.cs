/*
 * Binds the music, sound and vibration switches to the player's saved settings and to the audio
 * and vibration managers. Start wires each switch's on and off callbacks, sets its starting state
 * from gamePlayerPrefs and initializes it. While vibration is on, the vibration image shakes in a
 * loop, started at set-up or by SetVibrationOn and killed by SetVibrationOff. Show stores a close
 * callback that Hide runs after firing the hide trigger.
 */
using UnityEngine;
using Lantavik.ZombieGame;
using TMPro;
using UnityEngine.Events;
using DG.Tweening;

namespace Lantavik.ZombieGame{
	public class Settings : MonoBehaviour{
		public Switch musicSwitch;
		public Switch soundSwitch;
		public Switch vibrationSwitch;
		public GameObject vibrationImage;

		[Header("DO NOT SET")]
		public GameManager gameManager;

		private Animator animator;
		private UnityAction OnHideAction;
		private Tween shakeTween;

		void Awake(){
			gameManager = GameManager.instance;
			animator = GetComponent<Animator>();
		}

		void Start(){
			SetUpSwitches();
		}
		private void SetUpSwitches(){
			musicSwitch.onSwitchOn = SetMusicOn;
			musicSwitch.onSwitchOff = SetMusicOff;
			// The saved value sets the switch's starting position; the callbacks route later
			// toggles to the managers.
			musicSwitch.switchedOn = gameManager.gamePlayerPrefs.musicSetting;
			musicSwitch.Initialize();
			
			soundSwitch.onSwitchOn = SetSoundsOn;
			soundSwitch.onSwitchOff = SetSoundsOff;
			soundSwitch.switchedOn = gameManager.gamePlayerPrefs.soundsSetting;
			soundSwitch.Initialize();

			vibrationSwitch.gameObject.SetActive(true);
			vibrationSwitch.onSwitchOn = SetVibrationOn;
			vibrationSwitch.onSwitchOff = SetVibrationOff;
			vibrationSwitch.switchedOn = gameManager.gamePlayerPrefs.vibrationSetting;
			vibrationSwitch.Initialize();

			if(vibrationSwitch.switchedOn){
				// Shakes for 1 second after a 3-second delay on unscaled time. Restarting it on
				// completion repeats it until SetVibrationOff kills it.
				shakeTween = vibrationImage.transform.DOShakePosition(1, 5, 10, 5).SetDelay(3).SetUpdate(true);
				shakeTween.OnComplete(()=>{
					shakeTween.Restart();
				});
			}
		}
		//Music - switch callbacks
		private void SetMusicOn(){
			gameManager.audioManager.SetMusic(true);
		}
		private void SetMusicOff(){
			gameManager.audioManager.SetMusic(false);
		}
		//Sounds - switch callbacks
		private void SetSoundsOn(){
			gameManager.audioManager.SetSounds(true);
		}
		private void SetSoundsOff(){
			gameManager.audioManager.SetSounds(false);
		}
		//Vibration - switch callbacks
		private void SetVibrationOn(){
			gameManager.vibrationManager.SetVibration(true);

			// SetUpdate(true) runs the shake on unscaled time, so it also moves when turned on
			// from the pause menu.
			shakeTween = vibrationImage.transform.DOShakePosition(1, 5, 10, 5).SetDelay(3).SetUpdate(true);
			shakeTween.OnComplete(()=>{
				shakeTween.Restart();
			});
		}
		private void SetVibrationOff(){
			// Stops the shake loop before vibration is turned off.
			shakeTween.Kill();
			gameManager.vibrationManager.SetVibration(false);
		}

		//OnGUI
		public void OnCloseClick(){
			gameManager.audioManager.PlaySoundButton();
			Hide();
		}

        //Public methods
        public void Show(UnityAction OnHideAction = null){
			this.OnHideAction = OnHideAction;
			// The callback is kept until the next Show and runs on every Hide.
			animator.SetTrigger("show");
		}
		public void Hide(){
			animator.SetTrigger("hide");
			if (OnHideAction != null)
                OnHideAction();
		}

		public void AnimationEvent(string eventName){
		}
	}
}
