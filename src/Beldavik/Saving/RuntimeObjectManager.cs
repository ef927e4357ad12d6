/*
 * Creates a prefab instance through a SceneDataCollector and falls back to a plain Instantiate
 * when none can be found. Standalone scenes use the assigned collector, while streamed scenes ask
 * the major Streamer for the scene split at a position and use the collector on that split's scene
 * object. The manager is registered with SaveSystem from Awake to OnDestroy.
 */
using UnityEngine;
using Beldavik.SceneManagement;

namespace Beldavik.Saving
{
    public class RuntimeObjectManager : MonoBehaviour
    {
        [SerializeField]
        private SceneType m_sceneType;

        [SerializeField]
        private SceneDataCollector m_collector;

        [SerializeField]
        private Streamer m_majorStreamer;

        private void Awake()
        {
            SaveSystem.Register(this);
        }

        private void OnDestroy()
        {
            SaveSystem.Unregister(this);
        }

        //---
        public GameObject InstantiateRuntimeObject(GameObject prefab)
        {
            if(m_sceneType == SceneType.Standalone && m_collector != null)
            {
                return m_collector.InstantiateRuntimeObject(prefab);
            }
            else if(m_sceneType == SceneType.Streamed && m_majorStreamer != null)
            {
                // Without a position, the split at the world origin is used.
                SceneSplit sceneSplit = m_majorStreamer.GetSceneSplitAtPosition(Vector3.zero);
                // A missing split, scene object or collector falls through to the plain
                // Instantiate below.
                if (sceneSplit != null && sceneSplit.sceneGo != null)
                {
                    SceneDataCollector collector = sceneSplit.sceneGo.GetComponent<SceneDataCollector>();
                    if (collector != null)
                    {
                        return collector.InstantiateRuntimeObject(prefab);
                    }
                }
            }

            // Fallback
            return GameObject.Instantiate(prefab);
        }

        public GameObject InstantiateRuntimeObject(GameObject prefab, Vector3 position, Quaternion rotation)
        {
            GameObject go = null;

            // In a standalone scene the position does not affect which collector is used.
            if (m_sceneType == SceneType.Standalone && m_collector != null)
            {
                go = m_collector.InstantiateRuntimeObject(prefab);
            }
            else if (m_sceneType == SceneType.Streamed && m_majorStreamer != null)
            {
                // Here the split is chosen by the target position, so the object goes to the
                // collector of the area it will stand in.
                SceneSplit sceneSplit = m_majorStreamer.GetSceneSplitAtPosition(position);
                if (sceneSplit != null && sceneSplit.sceneGo != null)
                {
                    SceneDataCollector collector = sceneSplit.sceneGo.GetComponent<SceneDataCollector>();
                    if (collector != null)
                    {
                        go = collector.InstantiateRuntimeObject(prefab);
                    }
                }
            }
            
            // Covers every path that left go null, including a collector that returned null.
            if(go == null)
            {
                go = GameObject.Instantiate(prefab);
            }

            // Position and rotation are applied after creation on every path, so collector-made
            // and fallback objects end up in the same place.
            go.transform.position = position;
            go.transform.rotation = rotation;

            return go;
        }
    }
}
