/*
 * Shows the normal and survival leaderboards in one panel and switches between them with buttons
 * and an animator. Show clears the old rows and requests both scoreboards from the leaderboards
 * manager. When a result arrives, that mode's list gets up to five top entries plus a row for the
 * current player. The two requests are independent, so either list can fill or stay empty on its
 * own. Hide fires the hide trigger and then runs the callback passed to Show.
 */
using RSG;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using UnityEngine.Events;
using TMPro;
using Lantavik.ZombieGame;
using com.shephertz.app42.paas.sdk.csharp.game;

namespace Lantavik.ZombieGame{
	public class LeaderboardMenu : MonoBehaviour{
		//Public atributes
		public GameObject content;
		
		/// <summary>
		/// Passed as the row limit for each scoreboard request. Only the first five rows are shown,
		/// but all loaded rows are searched for the player's rank.
		/// </summary>
		public int maxItemsToLoad = 1000;

		public UserTopPosition currentUserNormal;
		public Transform topPositionsParentNormal;

		public UserTopPosition currentUserSurvival;
		public Transform topPositionsParentSurvival;

		public GameObject topPositionTextPrefab;

		public GameObject buttonNormal;
		public GameObject buttonSurvival;

		public bool currentModeNormal = true;

		[Header("DO NOT SET")]
		public GameManager gameManager;
		public Animator animatorLeaders;

		private Animator animatorCanvas;

		private UnityAction OnHideAction;
		
		void Awake(){
			gameManager = GameManager.instance;
			animatorCanvas = GetComponent<Animator>();
		}

		void Start(){
			DoReset();
		}

		//OnGUI
		public void Show(UnityAction OnHideAction = null, bool startModeNormal = true){
			this.OnHideAction = OnHideAction;
			DoReset();
			SetTopPositions();
			animatorCanvas.SetTrigger("show");
			// The mode is stored after the show trigger fires; it is applied when the "active"
			// animation event calls ShowMode.
			currentModeNormal = startModeNormal;
		}
		public void Hide(){
			animatorCanvas.SetTrigger("hide");
			if (OnHideAction != null)
                OnHideAction();
		}

		//Private methods
		private void DoReset(){
			UserTopPosition[] normalPositions = topPositionsParentNormal.gameObject.GetComponentsInChildren<UserTopPosition>(true);
			if(normalPositions.Length > 0){
				foreach(UserTopPosition topPosition in normalPositions){
					Destroy(topPosition.gameObject);
				}
			}
			// Empty name and zero points make Initialize leave the player row blank until the
			// scores load.
			currentUserNormal.Initialize(string.Empty, string.Empty, 0, true);

			UserTopPosition[] survivalPositions = topPositionsParentSurvival.gameObject.GetComponentsInChildren<UserTopPosition>(true);
			if(survivalPositions.Length > 0){
				foreach(UserTopPosition topPosition in survivalPositions){
					Destroy(topPosition.gameObject);
				}
			}
			currentUserSurvival.Initialize(string.Empty, string.Empty, 0, false);
		}
		private void SetTopPositions(){
			// A failed request is only logged, so that mode keeps its cleared rows.
			gameManager.leaderboardsManager.LoadScoreboard(GameManager.instance.gameConfig.normalScoreboard,
			(Game game) => {
				//OnSuccess
				SetPositionsForMode(game.GetScoreList(), true);
			}, (Exception exception) => {
				//On error
				Debug.Log("Unable to load the scoreboard " + GameManager.instance.gameConfig.normalScoreboard);
			}, maxItemsToLoad);

			gameManager.leaderboardsManager.LoadScoreboard(GameManager.instance.gameConfig.survivalScoreboard, 
			(Game game) => {
				//OnSuccess
				SetPositionsForMode(game.GetScoreList(), false);
			}, (Exception exception) => {
				//On error
				Debug.Log("Unable to load the scoreboard " + GameManager.instance.gameConfig.survivalScoreboard);
			}, maxItemsToLoad);
		}
		private void SetPositionsForMode(IList<Game.Score> scoreList, bool normal = true){
			Transform positionsParent = normal ? topPositionsParentNormal : topPositionsParentSurvival;
			UserTopPosition userPosition = normal ? currentUserNormal : currentUserSurvival;
			// Ranks are 1-based, so rank i reads list index i-1, and the loop stops after rank 5.
			for(int i = 1; i <= scoreList.Count; i++){
				if(i > 5){ //Only load top 5
					break;
				}
				string uname = scoreList[i-1].GetUserName();
				double points = scoreList[i-1].GetValue();
				var visualPosition = Instantiate(topPositionTextPrefab, new Vector3(positionsParent.position.x, positionsParent.position.y, 0), Quaternion.identity);
				visualPosition.GetComponent<UserTopPosition>().Initialize(i.ToString(), uname.ToUpper(), points, normal);	
				visualPosition.transform.SetParent(positionsParent, false);
			}

			// The player is matched by exact user name. With no match, the position is one past
			// the last loaded entry with 0 points; for example, 37 loaded scores give 38, which
			// UserTopPosition then hides because the points are 0.
			Game.Score myScore = scoreList.FirstOrDefault(scoreItem => scoreItem.userName == gameManager.gamePlayerPrefs.player.name);
			string myPosition = (scoreList.Count + 1).ToString();
			string myName = gameManager.gamePlayerPrefs.player.name.ToUpper();
			double myPoints = 0;
			if(myScore != null){
				// The rank is the match's index in the list plus one.
				myPosition = (scoreList.IndexOf(myScore) + 1).ToString();
				myPoints = myScore.GetValue();
			}

			userPosition.Initialize(myPosition, myName, myPoints, normal);
		}

		public void OnCloseClick(){
			gameManager.audioManager.PlaySoundButton();
			Hide();
		}
		public void OnNormalClick(){
			// Clicking the mode that is already shown does nothing.
			if(!currentModeNormal){
				ShowMode(true);
			}
		}
		public void OnSurvivalClick(){
			if(currentModeNormal){
				ShowMode(false);
			}
		}
		private void ShowMode(bool normalMode = true){
			currentModeNormal = normalMode;
			animatorLeaders.SetTrigger(normalMode ? "showNormal" : "showSurvival");
			SetButtons();
		}
		private void SetButtons(){
			// Only the active mode's button shows its image.
			buttonNormal.GetComponent<Image>().enabled = currentModeNormal;
			buttonSurvival.GetComponent<Image>().enabled = !currentModeNormal;
		}

		public void AnimationEvent(string eventName){
			// The "active" event is acted on only while the leaders animator's layer 0 has no clip
			// playing.
			if(animatorLeaders.GetCurrentAnimatorClipInfoCount(0) == 0){
				if(eventName.Equals("active")){
					ShowMode(currentModeNormal);
				}
			}
		}
	}
}
