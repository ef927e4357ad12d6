// Stand-in for World Streamer's SceneSplitManager: the root of a split scene, told when it is loaded and unloaded.
using UnityEngine;
using UnityEngine.Events;

/// <summary>
/// Sits on the root object of a split scene (all of the scene's objects are below it) and names
/// that scene. The Streamer raises Loaded once the scene is in, and WillBeUnloaded just before it
/// destroys it; the root's own components hear them as the messages OnSplitSceneLoaded and
/// OnSplitSceneWillBeUnloaded (StreamingEventHandler passes them on to objects below the root).
/// </summary>
public class SceneSplitManager : MonoBehaviour
{
    public string sceneName;

    public event UnityAction Loaded;
    public event UnityAction WillBeUnloaded;

    internal void RaiseLoaded()
    {
        if (Loaded != null)
        {
            Loaded();
        }
        SendMessage("OnSplitSceneLoaded", SendMessageOptions.DontRequireReceiver);
    }

    internal void RaiseWillBeUnloaded()
    {
        if (WillBeUnloaded != null)
        {
            WillBeUnloaded();
        }
        SendMessage("OnSplitSceneWillBeUnloaded", SendMessageOptions.DontRequireReceiver);
    }
}
