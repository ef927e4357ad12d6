using System.Collections.Generic;
using UnityEngine;
using Beldavik.Saving;

/// <summary>
/// Keeps the player's fetch quest trackers; they are saved along with the player.
/// </summary>
public class FetchQuestTrackingSystem : MonoBehaviour
{
    private List<FetchQuestTracker> m_trackers = new List<FetchQuestTracker>();

    public FetchQuestTrackingSystemSaveData Save()
    {
        return new FetchQuestTrackingSystemSaveData() { trackers = new List<FetchQuestTracker>(m_trackers) };
    }

    /// <summary>
    /// Null save data (nothing saved) leaves the trackers as they are.
    /// </summary>
    public void Load(FetchQuestTrackingSystemSaveData saveData)
    {
        if (saveData != null)
        {
            m_trackers = saveData.trackers ?? new List<FetchQuestTracker>();
        }
    }
}
