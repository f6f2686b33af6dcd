// Stand-in for the Facebook SDK for Unity (Facebook.Unity): FB.Init/IsInitialized/ActivateApp/
// LogAppEvent/IsLoggedIn and AccessToken. Nobody is ever logged in; app events print a line.
// IsInitialized is reset on Engine.Resetting.
using System;
using System.Collections.Generic;

namespace Facebook.Unity
{
    public static class FB
    {
        static FB()
        {
            UnityEngine.Engine.Resetting += () => IsInitialized = false;
        }

        public static bool IsInitialized { get; private set; }

        public static bool IsLoggedIn
        {
            get { return false; }
        }

        /// <summary>Marks the SDK initialized and calls onInitComplete at once.</summary>
        public static void Init(Action onInitComplete = null)
        {
            IsInitialized = true;
            if (onInitComplete != null)
            {
                onInitComplete();
            }
        }

        public static void ActivateApp()
        {
        }

        /// <summary>Prints "[fb] event NAME".</summary>
        public static void LogAppEvent(string logEvent, float? valueToSum = null,
            Dictionary<string, object> parameters = null)
        {
            UnityEngine.Engine.Print("[fb] event " + logEvent);
        }
    }

    /// <summary>A login's token; there is never one here.</summary>
    public class AccessToken
    {
        public static AccessToken CurrentAccessToken
        {
            get { return null; }
        }
    }
}
