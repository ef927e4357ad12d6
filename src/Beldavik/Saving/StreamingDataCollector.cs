using UnityEngine;

namespace Beldavik.Saving
{
    /// <summary>
    /// A Scene Data Collector for saving data from a split scene. This thing
    /// preserves its own data so it can respawn in a new scene.
    /// </summary>
    public class StreamingDataCollector : SceneDataCollector
    {
        #region Private Functions

        private void OnSplitSceneWillBeUnloaded()
        {
            SaveSystem.PreserveData(this);
        }

        private void Reset()
        {
            ID = gameObject.name;
        }

        #endregion
    }
}
