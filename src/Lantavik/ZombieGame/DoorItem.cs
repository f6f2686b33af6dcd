/*
 * Plays a door open-and-close animation on click. Through animation events it plays the door sound
 * and invokes the configured callback. isPlaying blocks new clicks until the "closeDoor" event
 * resets it. isOpened keeps the callback and the sound from running once the door is closing.
 */
using UnityEngine;
using Lantavik.ZombieGame;
using TMPro;
using UnityEngine.Events;

namespace Lantavik.ZombieGame{
	public class DoorItem : MonoBehaviour{
		public UnityEvent callback;

		public string doorSound = "door1";
		
		[Header("DO NOT SET")]
		public bool isPlaying;

		public GameManager gameManager;
		public Animator animator;
		public bool isOpened;

		//Unity methods
		void Start(){
			gameManager = GameManager.instance;
			animator = GetComponent<Animator>();
		}
		void Update(){
		}

		//OnGUI
		public void OnClick(){
			OpenDoor();
		}

		//Private methods
		void OpenDoor(){
			if(!isPlaying){
				isPlaying = true;
				// A click during an open cycle does nothing until closeDoor clears isPlaying.
				animator.SetTrigger("openDoor");
				isOpened = true;
			}
		}

		//Animation event
		public void AnimationEvent (string eventName) {
			// The animator is stepped forward by one frame's time before its state is read. Events
			// are handled only while layer 0's current state plays at speed 1.
			animator.Update(Time.deltaTime);
			if(animator.GetCurrentAnimatorStateInfo(0).speed == 1){
				if(eventName.Equals("callbackCall")){
					if(isOpened && callback != null)
						callback.Invoke();
				}
				if(eventName.Equals("playSound")){
					if(isOpened)
						gameManager.audioManager.PlaySound(doorSound);
				}
				if(eventName.Equals("closeDoor")){
					isPlaying = false;
					animator.SetTrigger("closeDoor");
					isOpened = false;
				}
			}
		}
	}
}
