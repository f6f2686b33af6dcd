/*
 * Displays a pop-up for one unlocked achievement at a time. Show ignores calls while a pop-up is
 * playing; otherwise it fills in the upper-cased title and the icon and fires the show trigger.
 * Animation events play the sound and trigger hide. The "SetFinished" event clears isPlaying, so
 * NotificationsManager can show the next one.
 */
using UnityEngine;
using UnityEngine.UI;
using Lantavik.ZombieGame;

namespace Lantavik.ZombieGame{
	public class NewAchievementNotification : MonoBehaviour{
		
		//Public atributes
		public Image icon;
		public Text title;

		[Header("Do not set ----------------------")]
		public GameManager gameManager;
		public bool isPlaying;
		public AchievementItem achievementItem;

		protected Animator animator;

		//Unity methods
		void Awake(){
			gameManager = GameManager.instance;
		}
		void Start(){
			SetProperties();
			animator = GetComponent<Animator>();
		}

		//Public methods
		protected void SetProperties(){
			// The fields stay unchanged when no achievement is set, as in Start before any Show.
			if(achievementItem != null){
				title.text = achievementItem.title.ToUpper();
				icon.sprite = achievementItem.icon;
			}
		}
		protected void SetAchievementItem(AchievementItem achItem){
			achievementItem = achItem;
			SetProperties();
		}
		public bool IsAvailable(){
			return !isPlaying;
		}
		public void Show(AchievementItem achItem){
			if(!isPlaying){
				isPlaying = true;
				SetAchievementItem(achItem);
				animator.SetTrigger("show");
			}
		}
		public void AnimationEvent(string eventName){
			if(eventName.Equals("PlayAchievementSound")){
				gameManager.audioManager.PlaySound("newAchievement");
			}
			if(eventName.Equals("SetFinished")){
				isPlaying = false;
			}
			if(eventName.Equals("Hide")){
				animator.SetTrigger("hide");
			}
		}
		//OnGUI
		public void OnClick(){
			// A click only starts the hide animation; isPlaying stays set until the "SetFinished"
			// event.
			animator.SetTrigger("hide");
		}
	}
}
