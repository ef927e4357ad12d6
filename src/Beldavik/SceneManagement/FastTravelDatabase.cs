/*
 * Manages a scene's fast travel state from a FastTravelDatabaseAsset. On Awake, the single
 * instance resets each point to its start state and builds a lookup by ID. Static functions route
 * unlocking, group queries and saving through that instance. Save writes the IDs of unlocked
 * points into the SaveState, and Load unlocks the points named there. The static calls do nothing
 * when there is no instance or no database.
 */
using System.Collections.Generic;
using System.Linq;
using Beldavik.Saving;
using UnityEngine;

namespace Beldavik.SceneManagement
{
    public class FastTravelDatabase : MonoBehaviour
    {
        [SerializeField]
        private FastTravelDatabaseAsset m_database;

        /// <summary>
        /// Maps point ID to point. When two points share an ID, only the first one in the list is
        /// entered.
        /// </summary>
        private Dictionary<int, FastTravelPoint> m_fastTravelLookup;

        private static FastTravelDatabase m_instance;

        #region Unity Messages

        private void Awake()
        {
            if(m_instance == null)
            {
                m_instance = this;
                m_fastTravelLookup = new Dictionary<int, FastTravelPoint>();

                for(int i = 0; i < m_database.fastTravelPoints.Count; ++i)
                {
                    // Initialize sets the runtime unlock flag from the point's start value,
                    // because that flag is not stored in the asset.
                    m_database.fastTravelPoints[i].Initialize();

                    if(!m_fastTravelLookup.ContainsKey(m_database.fastTravelPoints[i].ID))
                    {
                        m_fastTravelLookup.Add(m_database.fastTravelPoints[i].ID, m_database.fastTravelPoints[i]);
                    }
                }
            }
            else
            {
                // Only this component is destroyed, and the existing instance keeps serving the
                // static calls.
                Destroy(this);
            }
        }

        private void OnDestroy()
        {
            // Only the live instance clears the static field, so destroying a rejected duplicate
            // leaves the instance in place.
            if(m_instance == this)
            {
                m_instance = null;
            }
        }

        #endregion

        #region Private Functions

        private void SaveInternal(SaveState saveState)
        {
            FastTravelSaveData fastTravelData = new FastTravelSaveData();
            // A new list each time replaces whatever the SaveState held from an earlier save.
            fastTravelData.unlockedFastTravelPoints = new List<int>();

            for(int i = 0; i < m_database.fastTravelPoints.Count; ++i)
            {
                if(m_database.fastTravelPoints[i].IsUnlocked)
                {
                    fastTravelData.unlockedFastTravelPoints.Add(m_database.fastTravelPoints[i].ID);
                }
            }

            saveState.fastTravelSaveData = fastTravelData;
        }
        
        private void LoadInternal(SaveState saveState)
        {
            if(saveState != null && saveState.fastTravelSaveData != null)
            {
                List<int> unlocked = saveState.fastTravelSaveData.unlockedFastTravelPoints;

                for(int i = 0; i < unlocked.Count; ++i)
                {
                    FastTravelPoint fastTravelPoint = null;
                    // IDs with no matching point are skipped. Points not in the list keep their
                    // current state, because Load only unlocks.
                    if(m_fastTravelLookup.TryGetValue(unlocked[i], out fastTravelPoint))
                    {
                        fastTravelPoint.IsUnlocked = true;
                    }
                }
            }
        }

        private void UnlockFastTravelPointInternal(int id)
        {
            FastTravelPoint fastTravelPoint = null;
            if(m_fastTravelLookup.TryGetValue(id, out fastTravelPoint))
            {
                fastTravelPoint.IsUnlocked = true;
            }
        }

        #endregion

        #region Static Functions

        public static IEnumerable<FastTravelPoint> GetFastTravelPointsByGroup(int groupID)
        {
            // A negative group ID returns an empty sequence.
            if(m_instance == null || m_instance.m_database == null || groupID < 0)
            {
                return Enumerable.Empty<FastTravelPoint>();
            }

            // Where is lazy, so the filter runs over the database list when the result is
            // enumerated, duplicate IDs included.
            return m_instance.m_database.fastTravelPoints.Where(ftp => ftp.GroupID == groupID);
        }

        public static void UnlockFastTravelPoint(int id)
        {
            if(m_instance != null && m_instance.m_database != null)
            {
                m_instance.UnlockFastTravelPointInternal(id);
            }
        }

        public static void Save(SaveState saveState)
        {
            if(m_instance != null && m_instance.m_database != null)
            {
                m_instance.SaveInternal(saveState);
            }
        }

        public static void Load(SaveState saveState)
        {
            if(m_instance != null && m_instance.m_database != null)
            {
                m_instance.LoadInternal(saveState);
            }
        }

        #endregion
    }
}
