// Stand-in for PigeonCoopToolkit's TrailRenderer_Base: a trail left behind a moving object (nothing is drawn here).
using System.Collections.Generic;
using UnityEngine;

namespace PigeonCoopToolkit.Effects.Trails
{
    /// <summary>
    /// While Emit is on, the object's position is added to the trail every frame; each point
    /// lasts m_lifetime seconds.
    /// </summary>
    public class TrailRenderer_Base : MonoBehaviour
    {
        public bool Emit = true;

        [SerializeField] private float m_lifetime = 0.5f;

        private readonly List<KeyValuePair<Vector3, float>> m_points = new List<KeyValuePair<Vector3, float>>();

        private void LateUpdate()
        {
            m_points.RemoveAll(point => Time.time - point.Value > m_lifetime);
            if (Emit)
            {
                m_points.Add(new KeyValuePair<Vector3, float>(transform.position, Time.time));
            }
        }
    }
}
