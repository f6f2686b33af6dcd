// Stand-in for Unity's SceneManager: scenes are builders the host registers by name. Loading one
// destroys every root object but those kept with DontDestroyOnLoad, runs the builder (objects are
// built inactive and wired, then activated), raises sceneLoaded, then the AsyncOperation is done.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.Events;

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode
    {
        Single,
        Additive
    }

    public struct Scene
    {
        public string name { get; internal set; }
    }

    public static class SceneManager
    {
        static readonly Dictionary<string, Action> builders = new Dictionary<string, Action>();
        static readonly List<(string name, AsyncOperation operation)> pending = new List<(string, AsyncOperation)>();
        static Scene active;

        public static event UnityAction<Scene, LoadSceneMode> sceneLoaded;

        /// <summary>
        /// Host: the code that builds a scene's objects, as Unity would load them from the scene
        /// file.
        /// </summary>
        public static void RegisterBuilder(string sceneName, Action build)
        {
            builders[sceneName] = build;
        }

        public static Scene GetActiveScene() => active;

        public static AsyncOperation LoadSceneAsync(string sceneName)
        {
            var operation = new AsyncOperation();
            pending.Add((sceneName, operation));
            return operation;
        }

        /// <summary>
        /// Loads at once (the host's first scene, or a test's).
        /// </summary>
        public static void LoadScene(string sceneName)
        {
            if (!builders.TryGetValue(sceneName, out Action build))
            {
                Debug.LogError("Scene '" + sceneName + "' couldn't be loaded: it is not in the build.");
                return;
            }
            foreach (GameObject root in Engine.Roots())
            {
                if (!root.m_Kept)
                {
                    Engine.DestroyNow(root);
                }
            }
            var before = new HashSet<GameObject>(Engine.Roots());
            active = new Scene { name = sceneName };
            Engine.Suspend();
            try
            {
                build();
            }
            finally
            {
                Engine.Resume(Engine.Roots().Where(r => !before.Contains(r)));
            }
            Scene scene = active;
            Engine.Run(() => sceneLoaded?.Invoke(scene, LoadSceneMode.Single), "sceneLoaded");
        }

        internal static void ProcessPending()
        {
            foreach (var load in pending.ToArray())
            {
                pending.Remove(load);
                LoadScene(load.name);
                load.operation.isDone = true;
            }
        }

        internal static void Reset()
        {
            pending.Clear();
            sceneLoaded = null;
            active = default;
        }
    }
}
