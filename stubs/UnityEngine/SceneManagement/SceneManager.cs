// Stand-in for UnityEngine.SceneManagement: scenes are builders the host registered by name.
using System;
using UnityEngine.Events;

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode { Single, Additive }

    public struct Scene
    {
        public string name { get; internal set; }
    }

    public static class SceneManager
    {
        static Scene s_active;
        public static event UnityAction<Scene, LoadSceneMode> sceneLoaded;
        public static event UnityAction<Scene> sceneUnloaded;
        public static event UnityAction<Scene, Scene> activeSceneChanged;

        public static Scene GetActiveScene() => s_active;

        public static void LoadScene(string name) => LoadScene(name, LoadSceneMode.Single);
        public static void LoadScene(string name, LoadSceneMode mode)
        {
            if (!Host.HasScene(name))
            {
                Debug.LogError($"Scene '{name}' couldn't be loaded because it has not been added to the build settings or the AssetBundle has not been loaded.");
                return;
            }
            Host.RequestScene(name, null, mode);
        }

        public static AsyncOperation LoadSceneAsync(string name) => LoadSceneAsync(name, LoadSceneMode.Single);
        public static AsyncOperation LoadSceneAsync(string name, LoadSceneMode mode)
        {
            if (!Host.HasScene(name))
            {
                Debug.LogError($"Scene '{name}' couldn't be loaded because it has not been added to the build settings or the AssetBundle has not been loaded.");
                return null;
            }
            var op = new AsyncOperation();
            Host.RequestScene(name, op, mode);
            return op;
        }

        internal static void SetActive(string name)
        {
            Scene old = s_active;
            if (old.name != null) sceneUnloaded?.Invoke(old);
            s_active = new Scene { name = name };
            activeSceneChanged?.Invoke(old, s_active);
        }

        internal static void RaiseLoaded(string name, LoadSceneMode mode) => sceneLoaded?.Invoke(mode == LoadSceneMode.Single ? s_active : new Scene { name = name }, mode);
        internal static void ResetState() { s_active = default; }
    }
}
