// Stand-in for the App42 cloud SDK's entry points (com.shephertz.app42.paas.sdk.csharp):
// App42API (Initialize, BuildScoreBoardService), the App42CallBack interface and App42Log.
// Any keys are accepted; the scoreboard service is local and in memory (see ScoreBoardService.cs).
using System;
using com.shephertz.app42.paas.sdk.csharp.game;

namespace com.shephertz.app42.paas.sdk.csharp
{
    public static class App42API
    {
        /// <summary>Accepts any keys; nothing is checked or sent anywhere.</summary>
        public static void Initialize(string apiKey, string secretKey)
        {
        }

        public static ScoreBoardService BuildScoreBoardService()
        {
            return new ScoreBoardService();
        }
    }

    /// <summary>Receives a service's answer: OnSuccess with the response object, or OnException.</summary>
    public interface App42CallBack
    {
        void OnSuccess(object response);

        void OnException(Exception e);
    }

    public static class App42Log
    {
        public static void Console(string message)
        {
            UnityEngine.Debug.Log(message);
        }
    }
}
