/*
 * Loads a save game and its scene through a short-lived GameObject that survives the scene change.
 * Create makes the loader. Load restores the data with SaveSystem, starts the scene load and
 * returns a SaveGameLoadingOperation that reports progress. The scene load's events are forwarded
 * to that operation. When loading ends, the operation is finished and the loader object destroys
 * itself.
 */
using Beldavik.Saving;
using UnityEngine;

namespace Beldavik.SceneManagement
{
    public class SaveGameLoader : MonoBehaviour
    {
        #region Private Members

        private SaveGameLoadingOperation m_loadingTask;
        private SaveGame m_saveGame;

        #endregion

        #region Public Static Interface

        public static SaveGameLoader Create(SaveGame saveGame)
        {
            GameObject loaderObject = new GameObject("SaveGameLoader");
            SaveGameLoader loader = loaderObject.AddComponent<SaveGameLoader>();

            loader.m_saveGame = saveGame;
            loader.m_loadingTask = null;

            // Keeps the loader alive while the old scene unloads, because its handlers must run
            // after the new scene arrives.
            DontDestroyOnLoad(loaderObject);
            
            return loader;
        }

        #endregion

        #region Save Game Loading

        /// <summary>
        /// Starts loading a save game. Returns null on error.
        /// </summary>
        public ILoadingOperation Load()
        {
            // The scene load starts only if SaveSystem.Load succeeds, and either failure gives
            // null.
            ILoadingOperation op = SaveSystem.Load(m_saveGame) ? SceneManager.LoadSceneAsync(m_saveGame.SceneName) : null;

            if(op != null)
            {
                m_loadingTask = new SaveGameLoadingOperation(m_saveGame);

                op.Started += HandleSceneLoadingStarted;
                op.AboutToStart += HandleSceneLoadingAboutToStart;
                op.Finished += HandleSceneLoadingFinished;
                
                return m_loadingTask;
            }
            else
            {
                // On failure, the loader object is removed at once.
                Destroy(gameObject);
            }
            
            return null;
        }

        private void HandleSceneLoadingStarted(ILoadingOperation op)
        {
            m_loadingTask.OnStart();
        }

        private void HandleSceneLoadingAboutToStart(ILoadingOperation op)
        {
            m_loadingTask.OnAboutToStart();
        }

        private void HandleSceneLoadingFinished(ILoadingOperation op)
        {
            if(op.Success)
            {
                // For a streaming scene, the task finishes only after the spawner raises Spawned,
                // not when the scene load ends.
                if(m_saveGame.StreamingScene)
                {
                    StreamingPlayerSpawner spawner = FindObjectOfType<StreamingPlayerSpawner>();
                    spawner.Spawned += () => { OnFinishLoadingTask(true); Destroy(gameObject); };
                }
                else
                {
                    OnFinishLoadingTask(true);
                    Destroy(gameObject);
                }
            }
            else
            {
                OnFinishLoadingTask(false);
                Destroy(gameObject);
            }
        }

        private void OnFinishLoadingTask(bool success)
        {
            // The null check makes a second call do nothing, and clearing both fields drops the
            // save game reference.
            if(m_loadingTask != null)
            {
                m_loadingTask.OnFinish(success);
                m_loadingTask = null;
                m_saveGame = null;
            }
        }

        #endregion
    }
}
