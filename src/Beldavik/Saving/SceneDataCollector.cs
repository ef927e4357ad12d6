using System.Collections.Generic;
using UnityEngine;

namespace Beldavik.Saving
{
    /// <summary>
    /// Collects the state of one scene under its ID: the scene's own objects through the Runtime
    /// Data Collector beside it, and the objects spawned into the scene during play, which are
    /// spawned again from their resources when the scene is restored.
    /// </summary>
    [RequireComponent(typeof(RuntimeDataCollector))]
    public class SceneDataCollector : MonoBehaviour, ISaveDataCollector
    {
        [SerializeField]
        private string m_id;

        private List<RuntimeDataCollector> m_runtimeObjects = new List<RuntimeDataCollector>();

        public string ID
        {
            get { return m_id; }
            set { m_id = value; }
        }

        #region Unity Messages

        private void Awake()
        {
            SaveSystem.Register(this);
        }

        private void OnDestroy()
        {
            SaveSystem.Unregister(this);
        }

        #endregion

        #region Public Interface

        /// <summary>
        /// Spawns the prefab into this scene (below this object). A prefab with a Runtime Data
        /// Collector is saved with the scene from now on.
        /// </summary>
        public GameObject InstantiateRuntimeObject(GameObject prefab)
        {
            GameObject go = Instantiate(prefab, transform);
            RuntimeDataCollector runtimeObject = go.GetComponent<RuntimeDataCollector>();
            if (runtimeObject != null)
            {
                m_runtimeObjects.Add(runtimeObject);
                runtimeObject.Destroyed += HandleRuntimeObjectDestroyed;
            }
            return go;
        }

        /// <see cref="ISaveDataCollector.Collect(SaveState, SavePass)"/>
        public void Collect(SaveState saveState, SavePass savePass)
        {
            SceneStorage storage = new SceneStorage();
            storage.sceneObjects = GetComponent<RuntimeDataCollector>().Collect(savePass);
            foreach (RuntimeDataCollector runtimeObject in m_runtimeObjects)
            {
                storage.runtimeObjectResources.Add(runtimeObject.ResourceID);
                storage.runtimeObjects.Add(runtimeObject.Collect(savePass));
            }
            saveState.sceneStorages[m_id] = storage;
        }

        /// <see cref="ISaveDataCollector.Restore(SaveState)"/>
        public void Restore(SaveState saveState)
        {
            SceneStorage storage;
            if (!saveState.sceneStorages.TryGetValue(m_id, out storage))
            {
                return;
            }

            GetComponent<RuntimeDataCollector>().Restore(storage.sceneObjects);
            for (int i = 0; i < storage.runtimeObjectResources.Count; ++i)
            {
                GameObject prefab = Resources.Load<GameObject>(storage.runtimeObjectResources[i]);
                if (prefab != null)
                {
                    InstantiateRuntimeObject(prefab).GetComponent<RuntimeDataCollector>().Restore(storage.runtimeObjects[i]);
                }
            }
        }

        #endregion

        private void HandleRuntimeObjectDestroyed(RuntimeDataCollector runtimeObject)
        {
            m_runtimeObjects.Remove(runtimeObject);
        }
    }
}
