/*
 * Builds and animates the achievements screen. Show stores an optional callback, destroys the item
 * views left from an earlier opening and hides the detail display. It then creates one
 * AchievementVisualItem per achievement, in the order the achievements manager sorts them,
 * alternating walls, and fires the show trigger. Hide runs the stored callback before firing the
 * hide trigger, which is how the pause menu brings itself back.
 */
using RSG;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using UnityEngine.Events;
using TMPro;
using Lantavik.ZombieGame;

namespace Lantavik.ZombieGame{
	public class AchievementsMenu : MonoBehaviour{
		//Public atributes
		public GameObject content;
		public GameObject sceneryFG;
		public GameObject visualAchievementPrefab;
		public Transform visualAchievementsParent;
		public AchievementDisplay achievementDisplay;

		[Header("DO NOT SET")]
		public GameManager gameManager;
		
		private Animator animator;

		private UnityAction OnHideAction;
		
		void Awake(){
			gameManager = GameManager.instance;
			animator = GetComponent<Animator>();
		}

		//OnGUI
		public void Show(UnityAction OnHideAction = null){
			this.OnHideAction = OnHideAction;
			DoReset();
			SetAchievements();
			animator.SetTrigger("show");
		}
		public void Hide(){
			if (OnHideAction != null)
                OnHideAction();
			animator.SetTrigger("hide");
		}

		//Private methods
		private void DoReset(){
			// Inactive children are included (true), so hidden items from the previous opening are
			// destroyed too.
			AchievementVisualItem[] previousAchievements = GetComponentsInChildren<AchievementVisualItem>(true);
			if(previousAchievements.Length > 0){
				foreach(AchievementVisualItem item in previousAchievements){
					Destroy(item.gameObject);
				}
			}
			achievementDisplay.Hide();
		}
		private void SetAchievements(){
			AchievementItem[] achievements = gameManager.achievementsManager.GetAchievementsSorted();
			int i = 0;
			foreach(AchievementItem item in achievements){
				var visualAchievement = Instantiate(visualAchievementPrefab, new Vector3(visualAchievementsParent.position.x, visualAchievementsParent.position.y, 0), Quaternion.identity);
				visualAchievement.GetComponent<AchievementVisualItem>().SetAchievementItem(item);			
				// Even indexes go on the right wall and odd ones on the left: items 0, 2 and 4 go
				// right, items 1 and 3 go left.
				visualAchievement.GetComponent<AchievementVisualItem>().SetInWall(i%2 == 0);
				// worldPositionStays is false, so the prefab keeps its local layout under the
				// parent instead of its spawn position.
				visualAchievement.transform.SetParent(visualAchievementsParent, false);
				i++;
			}
			// The foreground is moved under the item parent once all items exist, keeping its
			// world position (true).
			sceneryFG.transform.SetParent(visualAchievementsParent, true);
		}

		//Public methods
		public void OnCloseClick(){
			achievementDisplay.Hide();
			gameManager.audioManager.PlaySoundButton();
			Hide();
		}
		public void AnimationEvent(string eventName){
		}
	}
}
