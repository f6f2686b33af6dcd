/*
 * Sends player scores to the App42 scoreboard service and fetches its top rankings, reporting
 * results through Unity callbacks. The SDK is initialized in Start. Each public method then builds
 * a fresh ScoreBoardService and hands it a UnitySubmitScoreCallBack. That callback casts the
 * response to a Game and passes it to onSuccess, or logs any exception and passes it to onError.
 */
using com.shephertz.app42.paas.sdk.csharp;
using com.shephertz.app42.paas.sdk.csharp.game;
using UnityEngine;
using UnityEngine.Events;

namespace Lantavik.ZombieGame
{
    public class LeaderboardsManager : MonoBehaviour
    {
        public bool debug;

        [HideInInspector] public GameManager gameManager;

        private void Awake()
        {
            gameManager = GameManager.instance;
        }

        private void Start()
        {
            App42API.Initialize("YOUR_APP42_API_KEY",
                "YOUR_APP42_SECRET_KEY");
        }

        public void SubmitPlayerScore(string gameName, Player player, PlayerScore playerScore,
            UnityEngine.Events.UnityAction<Game> onSuccess, UnityAction<System.Exception> onError)
        {
            ScoreBoardService scoreBoardService = App42API.BuildScoreBoardService();
            // Only the player's name and the numeric score are sent; gameName selects which
            // scoreboard receives them.
            scoreBoardService.SaveUserScore(gameName, player.GetName(), playerScore.score,
                new UnitySubmitScoreCallBack(onSuccess, onError));
        }

        public void LoadScoreboard(string gameName, UnityEngine.Events.UnityAction<Game> onSuccess,
            UnityAction<System.Exception> onError, int maxItems = 100)
        {
            ScoreBoardService scoreBoardService = App42API.BuildScoreBoardService();
            // The submit callback is reused here because the ranking result also arrives as a
            // Game; maxItems defaults to 100.
            scoreBoardService.GetTopNRankings(gameName, maxItems, new UnitySubmitScoreCallBack(onSuccess, onError));
        }

        public class UnitySubmitScoreCallBack : App42CallBack
        {
            UnityEngine.Events.UnityAction<Game> onSuccess;
            UnityAction<System.Exception> onError;

            public UnitySubmitScoreCallBack(UnityEngine.Events.UnityAction<Game> onSuccess,
                UnityAction<System.Exception> onError)
            {
                this.onSuccess = onSuccess;
                this.onError = onError;
            }

            public void OnSuccess(object response)
            {
                // A response of any other type makes this cast throw InvalidCastException before
                // onSuccess runs.
                Game game = (Game) response;
                onSuccess.Invoke(game);
            }

            public void OnException(System.Exception e)
            {
                // The exception is written to the App42 console log before the caller's handler
                // receives it.
                App42Log.Console("Exception : " + e);
                onError.Invoke(e);
            }
        }
    }
}
