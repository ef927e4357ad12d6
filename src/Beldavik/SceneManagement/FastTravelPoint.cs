/*
 * Describes one fast travel destination: an ID, a group, a scene name, a spawn location name and a
 * map position. These values are set in Unity and are read-only at run time. The unlocked flag is
 * runtime state only: Initialize copies the start value into it, and FastTravelDatabase sets it on
 * unlock or load.
 */
using System;
using UnityEngine;

namespace Beldavik.SceneManagement
{
    [Serializable]
    public class FastTravelPoint
    {
        [SerializeField]
        private int m_id;

        [SerializeField]
        private int m_groupID;

        [SerializeField]
        private string m_sceneName;

        [SerializeField]
        private string m_spawnLocation;

        [SerializeField]
        private Vector2 m_positionOnMap;

        [SerializeField]
        private bool m_startUnlocked;

        /// <summary>
        /// Not marked SerializeField, so Unity does not store it, and it reads false until
        /// Initialize runs.
        /// </summary>
        private bool m_isUnlocked;

        public int ID
        {
            get { return m_id; }
        }

        public int GroupID
        {
            get { return m_groupID; }
        }

        public string SceneName
        {
            get { return m_sceneName; }
        }

        public string SpawnLocation
        {
            get { return m_spawnLocation; }
        }

        public Vector2 PositionOnMap
        {
            get { return m_positionOnMap; }
        }

        public bool IsUnlocked
        {
            get { return m_isUnlocked; }
            set { m_isUnlocked = value; }
        }

        public void Initialize()
        {
            m_isUnlocked = m_startUnlocked;
        }
    }
}
