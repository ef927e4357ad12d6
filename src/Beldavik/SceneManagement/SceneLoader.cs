/*
 * Runs a scene change behind a loading screen. A persistent loader spawns a loading-screen prefab
 * and synchronously loads a small loading-screen scene. From the sceneLoaded callback it then
 * starts an asynchronous load of the target scene and feeds that load's progress into a fill
 * image. Callers get a SceneLoadingOperation that raises AboutToStart, Started and Finished at
 * those stages and can be yielded on until the load ends. One sceneLoaded handler serves both
 * loads and tells them apart by scene name, and Cleanup unsubscribes it and destroys the loading
 * screen and the loader.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using PixelCrushers.DialogueSystem;

namespace Beldavik.SceneManagement
{
    public class SceneLoader : MonoBehaviour
    {
        [SerializeField]
        private GameObject m_loadingScreenPrefab;

        [SerializeField]
        private string m_loadingScreenScene;

        [SerializeField]
        private string m_loadingBarPath;

        [SerializeField]
        private string m_fallbackScene;

        /// <summary>
        /// Seconds the player's HUD, AI and control stay off after arrival, used only when no
        /// streaming spawn area exists.
        /// </summary>
        [SerializeField]
        private float m_turnOffDelay = 2.5f;

        private SceneLoadingOperation m_loadingTask = null;

        private GameObject m_loadingScreen = null;
        private Image m_loadingBar = null;

        private string m_sceneName = null;

        /// <summary>
        /// The prefab must carry a SceneLoader; marking the instance persistent keeps its
        /// coroutines alive across both scene loads it triggers.
        /// </summary>
        public static SceneLoader Create(GameObject prefab, string sceneName)
        {
            var instance = Instantiate(prefab);
            var loader = instance.GetComponent<SceneLoader>();

            instance.name = prefab.name;
            loader.m_sceneName = sceneName;
            loader.m_loadingTask = null;
            loader.m_loadingScreen = null;
            loader.m_loadingBar = null;

            DontDestroyOnLoad(instance);

            return loader;
        }

        /// <summary>
        /// When the scene name is null or empty, this logs an error, loads the fallback scene if
        /// one is set, destroys the loader and returns null, so callers must handle a null result.
        /// </summary>
        public ILoadingOperation Load()
        {
            if (!string.IsNullOrEmpty(m_sceneName))
            {
                m_loadingTask = new SceneLoadingOperation();
                StartCoroutine(OnBeginLoad());

                return m_loadingTask;
            }
            else
            {
                Debug.LogError("Scene name is not valid: " + m_sceneName);

                if (!string.IsNullOrEmpty(m_fallbackScene))
                {
                    UnityEngine.SceneManagement.SceneManager.LoadScene(m_fallbackScene);
                }

                Destroy(gameObject);
            }

            return null;
        }

        /// <summary>
        /// Runs for every scene load while subscribed, including the loading-screen scene, so the
        /// name test is what separates starting the target load from finishing it.
        /// </summary>
        private void HandleSceneLoaded(Scene scene, LoadSceneMode loadMode)
        {
            // When loading screen scene becomes active, begin async loading.
            // Else assume the target scene is loaded, complete loading task.
            if (scene.name == m_loadingScreenScene)
            {
                m_loadingTask.OnStart();
                StartCoroutine(OnLoadAsync());
            }
            else
            {
                StartCoroutine(OnSceneLoaded());
            }
        }

        /// <summary>
        /// The two single-frame waits let the loading screen spawn and render before AboutToStart
        /// listeners run, and give those listeners a frame before the blocking LoadScene call.
        /// </summary>
        private IEnumerator OnBeginLoad()
        {
            // Instantiate loading screen object
            m_loadingScreen = Instantiate(m_loadingScreenPrefab);
            m_loadingBar = m_loadingScreen.transform.Find(m_loadingBarPath).GetComponent<Image>();
            m_loadingBar.fillAmount = 0.0f;

            // Don't destroy when loading another scene
            DontDestroyOnLoad(m_loadingScreen);

            yield return null;

            m_loadingTask.OnAboutToStart();

            yield return null;

            // Found a pretty fool-proof way to hijack the synchronous loading process.
            // By hijacking the "SceneManager.LoadScene()" function instead of "Application.LoadLevel()", we can
            // gracefully wait until the loading screen has loaded before we begin loading the target scene.
            UnityEngine.SceneManagement.SceneManager.sceneLoaded += HandleSceneLoaded;
            // A single-mode load unloads the current scene; the loader and the loading screen
            // survive because both were marked DontDestroyOnLoad.
            UnityEngine.SceneManagement.SceneManager.LoadScene(m_loadingScreenScene);
        }

        private IEnumerator OnLoadAsync()
        {
            yield return null;

            // Required to refresh memory stack (so there won't be any leftovers).
            Resources.UnloadUnusedAssets();

            yield return null;

            var asyncOp = UnityEngine.SceneManagement.SceneManager.LoadSceneAsync(m_sceneName);

            // A null operation means the target load could not start, so the task finishes with
            // Success false. Cleanup unsubscribes before the fallback load, so the handler never
            // reacts to the fallback scene.
            if (asyncOp != null)
            {
                // Track progress in another coroutine.
                StartCoroutine(OnUpdateLoadingBar(asyncOp));
            }
            else
            {
                OnFinishLoadingTask(false);
                Cleanup();

                if (!string.IsNullOrEmpty(m_fallbackScene))
                {
                    UnityEngine.SceneManagement.SceneManager.LoadScene(m_fallbackScene);
                }
            }
        }

		/// <summary>
		/// Polls once per frame; the bar keeps the last progress value read before isDone turned
		/// true and is not forced to 1.
		/// </summary>
		private IEnumerator OnUpdateLoadingBar(AsyncOperation asyncOp)
        {
			while (!asyncOp.isDone)
            {
                m_loadingBar.fillAmount = asyncOp.progress;
				yield return null;
			}
		}

		/// <summary>
		/// Without a player controller the task finishes in the frame the target scene loaded.
		/// Otherwise it waits for initialization and, outside spawn areas, for m_turnOffDelay more
		/// seconds.
		/// </summary>
		private IEnumerator OnSceneLoaded()
        {
            var playerController = PlayerController.GetInstance();

            // Need to wait for player controller to finish its vows to become fully operational.
            if (playerController != null)
            {
                while (!playerController.IsFullyInitialized)
                {
                    yield return null;
                }

                // NOTE: Hacky way to hide character while cloud is
                //       appearing / disappearing! (only if we're not in a spawn-area)
                if (!StreamingPlayerSpawner.Exists)
                {
                    playerController.SetHUDVisibility(false);
                    playerController.SetAIVisibility(false);
                    playerController.SetControllable(false);

                    yield return new WaitForSeconds(m_turnOffDelay);

                    playerController.SetHUDVisibility(true);
                    playerController.SetAIVisibility(true);
                    playerController.SetControllable(true);
                }
            }

            OnFinishLoadingTask(success:true);
            Cleanup();
        }

        /// <summary>
        /// Removing the handler stops the static event from calling into a destroyed loader;
        /// destroying the GameObject also stops this loader's coroutines.
        /// </summary>
        private void Cleanup()
        {
            UnityEngine.SceneManagement.SceneManager.sceneLoaded -= HandleSceneLoaded;
            
            Destroy(m_loadingScreen);
            Destroy(gameObject);
        }

        private void OnFinishLoadingTask(bool success)
        {
            if (m_loadingTask != null)
            {
                m_loadingTask.OnFinish(success);
                m_loadingTask = null;
            }
        }
	}

    /// <summary>
    /// keepWaiting stays true until OnFinish runs, so a coroutine that yields this object resumes
    /// only when the whole load has ended.
    /// </summary>
    public class SceneLoadingOperation : CustomYieldInstruction, ILoadingOperation
    {
        public bool IsRunning { get; private set; }
        public bool Success { get; private set; }

        public override bool keepWaiting
        {
            get
            {
                return IsRunning;
            }
        }

        public SceneLoadingOperation()
        {
            IsRunning = true;
            Success = false;
        }

        public event UnityEngine.Events.UnityAction<ILoadingOperation> AboutToStart;
        public event UnityEngine.Events.UnityAction<ILoadingOperation> Started;
        public event UnityEngine.Events.UnityAction<ILoadingOperation> Finished;

        public void OnAboutToStart()
        {
            if (AboutToStart != null)
            {
                AboutToStart(this);
            }
        }

        public void OnStart()
        {
            if (Started != null)
            {
                Started(this);
            }
        }

        /// <summary>
        /// Only the first call sets Success and raises Finished; OnFinishLoadingTask also drops its
        /// reference after calling, so each load reports once.
        /// </summary>
        public void OnFinish(bool success)
        {
            if (IsRunning)
            {
                IsRunning = false;
                Success = success;

                if (Finished != null)
                {
                    Finished(this);
                }
            }
        }
    }
}
