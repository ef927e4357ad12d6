/*
 * Sequencer command that changes to the scene named by its first parameter. It uses a LevelManager
 * found in the scene when there is one; otherwise it loads the scene directly, recording
 * persistent data before the change and applying it afterward. It finishes immediately in every
 * case.
 */
using PixelCrushers.DialogueSystem;
using UnityEngine;

namespace PixelCrushers.DialogueSystem.SequencerCommands
{
    public class SequencerCommandLoadLevel : SequencerCommand
    {
        public void Start()
        {
            string sceneName = GetParameter(0);
            if (string.IsNullOrEmpty(sceneName))
            {
                if (DialogueDebug.LogWarnings) Debug.LogWarning(string.Format("{0}: Sequencer: LoadLevel() level name is an empty string", new object[] { DialogueDebug.Prefix }));
            }
            else
            {
                if (DialogueDebug.LogInfo) Debug.Log(string.Format("{0}: Sequencer: LoadLevel({1})", new object[] { DialogueDebug.Prefix, sceneName }));
                // A null result here selects the fallback path that loads the scene directly.
                var levelManager = Object.FindObjectOfType<LevelManager>();
                if (levelManager != null)
                {
                    levelManager.LoadLevel(sceneName);
                }
                else
                {
                    // Without a LevelManager, current state is recorded and objects are told the
                    // level is unloading before the scene changes; the state is applied to the new
                    // scene once it has loaded.
                    PersistentDataManager.Record();
                    PersistentDataManager.LevelWillBeUnloaded();
                    // The handler is subscribed before LoadScene so that it sees the new scene's
                    // sceneLoaded event; because it is static, it needs no instance of this
                    // command to run.
                    UnityEngine.SceneManagement.SceneManager.sceneLoaded += ApplyOnLoad;
                    UnityEngine.SceneManagement.SceneManager.LoadScene(sceneName);
                }
            }
            Stop();
        }

        private static void ApplyOnLoad(UnityEngine.SceneManagement.Scene scene, UnityEngine.SceneManagement.LoadSceneMode mode)
        {
            // Unsubscribing first means the data is applied only once, for the first scene loaded
            // after the request, and not on later loads.
            UnityEngine.SceneManagement.SceneManager.sceneLoaded -= ApplyOnLoad;
            PersistentDataManager.Apply();
        }
    }

}
