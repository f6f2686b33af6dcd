/*
 * Pauses gameplay by setting Time.timeScale to 0 while its content is shown, and back to 1 when it
 * is hidden. Settings, achievements and the leaderboard open with a close callback that calls Show
 * again, so closing them pauses once more. InitializeGame must run before the leaderboard button
 * is used, because that button reads the game mode from the stored gameplay manager.
 */
using RSG;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using UnityEngine.Events;
using TMPro;

namespace Lantavik.ZombieGame{
	public class PauseMenu : MonoBehaviour{
		//Public atributes
		public GameObject content;

		[Header("DO NOT SET")]
		public GameManager gameManager;
		public GamePlayManager gameplayManager;

		//Unity methods
		void Start(){
			gameManager = GameManager.instance;
			Hide();
		}
		
		//Public methods
		public void InitializeGame(GamePlayManager gameplayManager){
			this.gameplayManager = gameplayManager;
		}
		public void Show(){
			Time.timeScale = 0f;
			content.SetActive(true);
		}
		public void Hide(){
			Time.timeScale = 1f;
			content.SetActive(false);
		}

		//OnGUI
		public void OnCloseClick(){
			gameManager.audioManager.PlaySoundButton();
			Hide();
		}
		public void OnMenuClick(){
			gameManager.audioManager.PlaySoundButton();
			Hide();
			// Hide has already restored the time scale before the game restarts and the loader
			// loads the main menu scene.
			GamePlayManager.instance.RestartGame();
			Loader.instance.Show("MainMenuScene");
        }
		public void OnSettingsClick(){
			gameManager.audioManager.PlaySoundButton();
			gameManager.settings.Show(() => { Show(); });
		}
		public void OnAchievementsClick(){
			gameManager.audioManager.PlaySoundButton();
			gameManager.achievementsMenu.Show(() => { Show(); });
		}
		public void OnLeaderboardClick(){
			gameManager.audioManager.PlaySoundButton();
			// The leaderboard opens on the normal list only when the current strategy is Normal.
			gameManager.leaderboardMenu.Show(() => { Show(); }, gameplayManager.strategy.strategyType == GamePlayStrategy.GamePlayStrategyType.Normal);
		}
		public void OnEndGameClick(){
			gameManager.audioManager.PlaySoundButton();
            Hide();
			GamePlayManager.instance.EndGame();
		}
	}
}
