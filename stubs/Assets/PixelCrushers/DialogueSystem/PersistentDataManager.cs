// Stand-in for the Dialogue System's PersistentDataManager: tells every object to keep or restore its state.
using UnityEngine;

namespace PixelCrushers.DialogueSystem
{
    /// <summary>
    /// Sends the persistent-data messages to every active object: OnRecordPersistentData (write
    /// your state into Lua), OnApplyPersistentData (read it back), OnLevelWillBeUnloaded. The Lua
    /// environment itself lives on across scenes.
    /// </summary>
    public static class PersistentDataManager
    {
        public static void Record()
        {
            SendToAll("OnRecordPersistentData");
        }

        public static void Apply()
        {
            SendToAll("OnApplyPersistentData");
        }

        public static void LevelWillBeUnloaded()
        {
            SendToAll("OnLevelWillBeUnloaded");
        }

        private static void SendToAll(string message)
        {
            foreach (GameObject go in Object.FindObjectsOfType<GameObject>())
                go.SendMessage(message, SendMessageOptions.DontRequireReceiver);
        }
    }
}
