/*
 * Forwards three parameterless public calls to the GamePlayManager singleton captured in Start,
 * triggering its post-initialize, ready-to-start and post-end steps.
 */
using UnityEngine;

namespace Lantavik.ZombieGame {
	public class GamePlayContainerEvents : MonoBehaviour {
		private GamePlayManager gamePlayManager;

		// Use this for initialization
		void Start () {
			this.gamePlayManager = GamePlayManager.instance;
		}
		
		public void EventGameInitialized () {
			this.gamePlayManager.InitializeGamePost ();
		}

		public void EventGameStarted () {
			this.gamePlayManager.StartGameReady ();
		}

		public void EventGameEnded () {
			this.gamePlayManager.EndGamePost ();
		}
	}
}
