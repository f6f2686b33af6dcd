/*
 * Runs one game round as a chain of steps: initialize, post-initialize, start, ready, GO, end and
 * post-end. Each step calls the matching strategy method and then invokes the matching delegate if
 * any listener is attached. The gameStarted and gameStartedGO flags track progress. Awake
 * publishes this component as the static instance and on the GameManager, so other components
 * reach it that way.
 */
using UnityEngine;

namespace Lantavik.ZombieGame {
	public class GamePlayManager : MonoBehaviour {
		public GamePlayStrategy strategy;
		public static GamePlayManager instance;
		// Debug
		[Header ("Debug  --------")]
		public bool debugTriggerEndGame;
		// References
		[Header("References --------")]
		public SceneryScriptableObject currentScenery;
		public PauseMenu pauseMenu;
		// Do not set
		[Header("Do not set --------")]
		public GameManager gameManager;
		public bool gameStarted;
		public bool gameStartedGO;
		public UnityEngine.Events.UnityAction<GamePlayManager> onInitializeGameEvents;
		public UnityEngine.Events.UnityAction<GamePlayManager> onInitializeGameOKEvents;
		public UnityEngine.Events.UnityAction<GamePlayManager> onStartGameEvents;
		public UnityEngine.Events.UnityAction<GamePlayManager> onStartGameReadyEvents;
		public UnityEngine.Events.UnityAction<GamePlayManager> onStartGameGOEvents;
		public UnityEngine.Events.UnityAction<GamePlayManager> onEndGameEvents;
		public UnityEngine.Events.UnityAction<GamePlayManager> onPostEndGameEvents;

		private void Awake() {
			this.gameManager = GameManager.instance;
			if (this.strategy == null) {
				gameManager.DebugError("Strategy not present in GamePlayManager");
			}
			// A previous instance is destroyed immediately, so only the newest manager stays
			// reachable.
			if (instance != null) {
				this.gameManager.DebugWarn("GamePlayManager instance already present on scene, destroying it...");
				DestroyImmediate(instance);
			}
			instance = this;
			this.gameManager.gameplayManager = this;
		}

		private void Start() {
			this.InitializeGame ();
		}

		private void Update () {
			// The inspector toggle clears itself, so each tick it is set ends the game only once.
			if (this.debugTriggerEndGame) {
				this.debugTriggerEndGame = false;
				this.EndGame ();
			}
		}

		private void InitializeGame () {
			this.InitializeScenery ();
			this.gameManager.PlayMainMusic ();
			this.gameManager.DebugLog ("Game State: InitializeGame");
			// Clearing both flags lets StartGame run again after a restart.
			this.gameStarted = false;
			this.gameStartedGO = false;
			// The strategy and pause menu get this manager before listeners are notified.
			this.strategy.InitializeGame (this);
			this.pauseMenu.InitializeGame (this);
			// A delegate with no subscribers is null, so each event call is guarded.
			if (this.onInitializeGameEvents != null) {
				this.onInitializeGameEvents (this);
			}
		}

		private void InitializeScenery () {
		}

		public void InitializeGamePost () {
			this.gameManager.DebugLog ("Game State: InitializeGamePost");
			this.strategy.InitializeGamePost ();
			if (this.onInitializeGameOKEvents != null) {
				this.onInitializeGameOKEvents (this);
			}
		}

		public void RestartGame () {
			this.InitializeGame ();
		}

		public void StartGame () {
			// Calling this a second time while already started only logs a warning.
			if (this.gameStarted == false) {
				this.gameManager.DebugLog ("Game State: StartGame");
				this.gameStarted = true;
				this.gameStartedGO = false;
				GameManager.instance.audioManager.PlaySoundButton ();
				this.strategy.StartGame ();
				if (this.onStartGameEvents != null) {
					this.onStartGameEvents (this);
				}
			} else {
				this.gameManager.DebugWarn ("Game already started, cannot be started");
			}
		}

		public void StartGameReady () {
			this.gameManager.DebugLog ("Game State: StartGameReady");
			// The promise is obtained before the ready listeners run, and the GO step waits until
			// it resolves.
			var promise = this.strategy.StartGameReady ();
			if (this.onStartGameReadyEvents != null) {
				this.onStartGameReadyEvents (this);
			}
			promise.Then (() => {
				this.StartGameGO ();
			});
		}

		public void StartGameGO () {
			// The flag is set first, so the strategy and GO listeners already see the GO state.
			this.gameStartedGO = true;
			this.gameManager.DebugLog ("Game State: StartGameGO");
			this.strategy.StartGameGO ();
			if (this.onStartGameGOEvents != null) {
				this.onStartGameGOEvents (this);
			}
		}

		public void EndGame () {
			// Ending is allowed only after StartGame, which keeps the end events from firing
			// twice.
			if (this.gameStarted) {
				this.gameStarted = false;
				this.gameStartedGO = false;
				this.strategy.EndGame ();
				if (this.onEndGameEvents != null) {
					this.onEndGameEvents (this);
				}
			} else {
				this.gameManager.DebugWarn ("Game not started, cannot be ended");
			}
		}

		public void EndGamePost () {
			this.strategy.EndGamePost ();
			if (this.onPostEndGameEvents != null) {
				this.onPostEndGameEvents (this);
			}
		}

		#region UI
		public void OpenPauseMenu () {
			this.gameManager.audioManager.PlaySoundButton ();
			this.pauseMenu.Show ();
		}

		/// <summary>
		/// The menu is hidden before the game reinitializes through RestartGame.
		/// </summary>
		protected void OnRestartClick () {
			this.gameManager.audioManager.PlaySoundButton ();
			this.pauseMenu.Hide ();
			this.RestartGame ();
		}
		#endregion
	}
}
