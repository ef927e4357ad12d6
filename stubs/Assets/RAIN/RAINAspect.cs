// Stand-in for RAIN AI's aspects: what an entity offers to be sensed as (for example "character").
using System;
using RAIN.Entities;
using UnityEngine;

namespace RAIN.Entities.Aspects
{
    /// <summary>
    /// One way an entity can be sensed, by name. It sits where the entity's form is.
    /// </summary>
    [Serializable]
    public class RAINAspect
    {
        [SerializeField] private string m_aspectName;

        [NonSerialized] private Entity m_entity;

        public RAINAspect()
        {
        }

        public RAINAspect(string aspectName)
        {
            m_aspectName = aspectName;
        }

        public string AspectName
        {
            get { return m_aspectName; }
        }

        /// <summary>
        /// The entity that has this aspect; set when the aspect is added to it.
        /// </summary>
        public Entity Entity
        {
            get { return m_entity; }
            internal set { m_entity = value; }
        }

        public Vector3 Position
        {
            get { return m_entity.Form.transform.position; }
        }
    }
}
