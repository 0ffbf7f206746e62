/*
 * Stand-in for the Unity engine's scene manager: one active scene by name. LoadScene takes effect
 * at the end of the engine's step: every object is destroyed, the scene of that name becomes the
 * active one and sceneLoaded lets the host build it again.
 */
using System;

namespace UnityEngine.SceneManagement
{
    public struct Scene
    {
        public string name;
    }

    public static class SceneManager
    {
        static Scene active;

        // Host side: called after a load, to build the scene again.
        public static Action<Scene> sceneLoaded;

        public static Scene GetActiveScene() => active;

        public static void LoadScene(string sceneName) => Engine.pendingScene = sceneName;

        internal static void Loaded(string sceneName)
        {
            active = new Scene { name = sceneName };
            sceneLoaded?.Invoke(active);
        }

        internal static void Reset()
        {
            active = new Scene { name = "Main" };
            sceneLoaded = null;
        }
    }
}
