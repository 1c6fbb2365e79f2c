// Stand-in for Unity's UnityEngine.SceneManagement: scenes are built by code that the player registers.
using System;
using System.Collections.Generic;
using UnityEngine.Events;

namespace UnityEngine.SceneManagement
{
    public struct Scene
    {
        public string name { get; internal set; }
    }

    public enum LoadSceneMode { Single }

    public static class SceneManager
    {
        public static Dictionary<string, Action> builders = new Dictionary<string, Action>();
        public static event UnityAction<Scene, LoadSceneMode> sceneLoaded;
        static Scene active;
        static string pending;

        public static Scene GetActiveScene() => active;

        // Takes effect at the end of the frame: the old scene's objects are destroyed, the new one is built
        public static void LoadScene(string sceneName) => pending = sceneName;

        internal static void Finish()
        {
            if (pending == null) return;
            string sceneName = pending;
            pending = null;
            if (!builders.TryGetValue(sceneName, out Action build))
            {
                Debug.Log("Scene '" + sceneName + "' couldn't be loaded because it has not been added to the build settings");
                return;
            }
            PlayerLoop.Clear();
            build();
            active = new Scene { name = sceneName };
            sceneLoaded?.Invoke(active, LoadSceneMode.Single);
        }
    }
}
