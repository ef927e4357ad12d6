/*
 * Keeps one SceneManager as a static instance and offers static calls that load a scene either
 * directly or through a SceneLoader built from its prefab. PersistentDataManager is notified
 * before each load, and the debug console is locked while an asynchronous load runs.
 */
using UnityEngine;
using Beldavik.Console;
using UnityEngine.SceneManagement;
using PixelCrushers.DialogueSystem;

namespace Beldavik.SceneManagement
{
    public class SceneManager : MonoBehaviour
    {
        [SerializeField]
        private GameObject m_sceneLoaderPrefab;

        [SerializeField]
        private bool m_dontDestroyOnLoad;
        
        public static string ActiveSceneName
        {
            get
            {
                return UnityEngine.SceneManagement.SceneManager.GetActiveScene().name;
            }
        }

        private static SceneManager m_instance;
        
		/// <summary>
		/// A second instance destroys only this component, not its GameObject, and the first one
		/// stays registered.
		/// </summary>
		private void Awake()
        {
            if (m_instance != null)
            {
                Destroy(this);
            }
            else
            {
                m_instance = this;

                if (m_dontDestroyOnLoad)
                {
                    DontDestroyOnLoad(gameObject);
                }
            }
		}
        
		/// <summary>
		/// Clears the static slot only for the registered instance, so a rejected duplicate does
		/// not unregister it.
		/// </summary>
		private void OnDestroy()
        {
            if (m_instance == this)
            {
                m_instance = null;
            }
		}
        
		public static void LoadScene(string sceneName)
        {
            PersistentDataManager.LevelWillBeUnloaded();

            UnityEngine.SceneManagement.SceneManager.LoadScene(sceneName);
		}

		/// <summary>
		/// Needs a registered instance, because it reads that instance's loader prefab; the
		/// returned operation is null when the scene name is empty.
		/// </summary>
		public static ILoadingOperation LoadSceneAsync(string sceneName)
        {
            var loader = SceneLoader.Create(m_instance.m_sceneLoaderPrefab, sceneName);
            
            PersistentDataManager.LevelWillBeUnloaded();

            var loadingOp = loader.Load();
            OnSceneLoading(loadingOp);

			return loadingOp;
		}

		private static void OnSceneLoading(ILoadingOperation operation)
        {
			// Lock debug console when loading scene.
			if (operation != null)
            {
				// The console stays locked until the operation raises Finished. When Load
				// returns null, nothing is locked.
				DebugConsole.Lock(false);
				operation.Finished += (obj) => DebugConsole.Unlock();
			}
		}
	}
}
