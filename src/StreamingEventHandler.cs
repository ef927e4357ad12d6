/*
 * Passes the load and pre-unload events of the SceneSplitManager on this object's root on as
 * SendMessage calls. Any component on this GameObject can react by defining OnSplitSceneLoaded or
 * OnSplitSceneWillBeUnloaded.
 */
using UnityEngine;

public class StreamingEventHandler : MonoBehaviour
{
    private SceneSplitManager m_sceneSplitManager;

    private void Awake()
    {
        m_sceneSplitManager = transform.root.GetComponent<SceneSplitManager>();
        // No subscription is made when this component sits on the manager's own object. OnDestroy
        // repeats the same test, so it removes exactly what Awake added.
        if(m_sceneSplitManager != null && m_sceneSplitManager.gameObject != gameObject)
        {
            m_sceneSplitManager.Loaded += HandleLoadedEvent;
            m_sceneSplitManager.WillBeUnloaded += HandleWillBeUnloadedEvent;
        }
    }

    private void OnDestroy()
    {
        if(m_sceneSplitManager != null && m_sceneSplitManager.gameObject != gameObject)
        {
            m_sceneSplitManager.Loaded -= HandleLoadedEvent;
            m_sceneSplitManager.WillBeUnloaded -= HandleWillBeUnloadedEvent;
        }
    }

    private void HandleLoadedEvent()
    {
        // DontRequireReceiver keeps Unity from raising an error when no component defines the
        // method.
        SendMessage("OnSplitSceneLoaded", SendMessageOptions.DontRequireReceiver);
    }

    private void HandleWillBeUnloadedEvent()
    {
        SendMessage("OnSplitSceneWillBeUnloaded", SendMessageOptions.DontRequireReceiver);
    }
}
