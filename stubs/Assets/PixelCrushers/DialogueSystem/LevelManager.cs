// Stand-in for the Dialogue System's LevelManager: changes scene keeping persistent data.
using UnityEngine;
using UnityEngine.SceneManagement;

namespace PixelCrushers.DialogueSystem
{
    /// <summary>
    /// Loads a scene: records persistent data and warns the old scene's objects, then applies the
    /// data once the new scene is loaded.
    /// </summary>
    public class LevelManager : MonoBehaviour
    {
        public void LoadLevel(string levelName)
        {
            PersistentDataManager.Record();
            PersistentDataManager.LevelWillBeUnloaded();
            SceneManager.sceneLoaded += ApplyOnLoad;
            SceneManager.LoadScene(levelName);
        }

        private static void ApplyOnLoad(Scene scene, LoadSceneMode mode)
        {
            SceneManager.sceneLoaded -= ApplyOnLoad;
            PersistentDataManager.Apply();
        }
    }
}
