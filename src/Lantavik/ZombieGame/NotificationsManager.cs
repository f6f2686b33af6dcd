/*
 * Queues the achievements that are unlocked with notify set and hands them to the single
 * notification pop-up one at a time, in unlock order. The subscription to the achievements manager
 * is made in Start, after Awake has created the queue.
 */
using System.Collections.Generic;
using UnityEngine;
using Lantavik.ZombieGame;
using UnityEngine.Events;

namespace Lantavik.ZombieGame{
	public class NotificationsManager : MonoBehaviour{
		public NewAchievementNotification newAchievementNotification;

		public bool triggerNotification;

		[Header("DO NOT SET")]
		public List<AchievementItem> achievementsQueue;
		public GameManager gameManager;

		void Awake(){
			gameManager = GameManager.instance;
			achievementsQueue = new List<AchievementItem>();
		}
		void Start(){
			gameManager.achievementsManager.onAchievementUnlocked += DisplayAchievementNotification;
		}

		//Public methods
		public void DisplayAchievementNotification(AchievementItem achievementItem, bool notify){
			// Unlocks with notify false are dropped without a pop-up.
			if(notify)
				achievementsQueue.Add(achievementItem);
		}
		public void ClearAchievements(){
			achievementsQueue.Clear();
		}

		//Update
		void Update(){
			// DEBUG
			if(triggerNotification){
				// This inspector toggle shows a fixed achievement once, bypassing the queue.
				triggerNotification = false;
				AchievementItem achievement = gameManager.achievementsManager.GetAchievementByUid("avatar-spider");
				newAchievementNotification.Show(achievement);
			}
			// DEBUG
			
			if(achievementsQueue.Count > 0 && newAchievementNotification.IsAvailable()){
				// At most one item leaves the queue per frame, and only when the pop-up is not
				// playing, so each item waits for the previous one's "SetFinished" event.
				AchievementItem firstAchievement = achievementsQueue[0];
				achievementsQueue.Remove(firstAchievement);
				newAchievementNotification.Show(firstAchievement);
			}
		}
	}
}
