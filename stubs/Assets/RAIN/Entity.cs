// Stand-in for RAIN AI's Entity: a game object that can be sensed, through its aspects.
using System;
using System.Collections.Generic;
using RAIN.Entities.Aspects;
using UnityEngine;

namespace RAIN.Entities
{
    /// <summary>
    /// Something sensors can detect. Form is the game object it stands for; an inactive entity is
    /// not sensed.
    /// </summary>
    [Serializable]
    public class Entity
    {
        [SerializeField] private GameObject m_form;
        [SerializeField] private bool m_isActive = true;
        [SerializeField] private List<RAINAspect> m_aspects = new List<RAINAspect>();

        public GameObject Form
        {
            get { return m_form; }
            set { m_form = value; }
        }

        public bool IsActive
        {
            get { return m_isActive; }
            set { m_isActive = value; }
        }

        public IList<RAINAspect> Aspects
        {
            get { return m_aspects; }
        }

        /// <summary>
        /// Stand-in API: gives the entity an aspect, as the entity's editor would.
        /// </summary>
        public RAINAspect AddAspect(RAINAspect aspect)
        {
            aspect.Entity = this;
            m_aspects.Add(aspect);
            return aspect;
        }

        internal void LinkAspects()
        {
            foreach (RAINAspect aspect in m_aspects)
            {
                aspect.Entity = this;
            }
        }
    }
}
