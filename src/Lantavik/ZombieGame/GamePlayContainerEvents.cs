using UnityEngine;

namespace Lantavik.ZombieGame {
	public class GamePlayContainerEvents : MonoBehaviour {
		private GamePlayManager gamePlayManager;

		// Use this for initialization
		void Start () {
			// Read in Start, not Awake, so the manager's Awake has already set the instance.
			this.gamePlayManager = GamePlayManager.instance;
		}
		
		// Method EventGameInitialized
		public void EventGameInitialized () {
			// Called by scene animation events, each moving the round on one stage.
			this.gamePlayManager.InitializeGamePost ();
		}

		// Method EventGameStarted
		public void EventGameStarted () {
			this.gamePlayManager.StartGameReady ();
		}

		// Method EventGameEnded
		public void EventGameEnded () {
			this.gamePlayManager.EndGamePost ();
		}
	}
}
