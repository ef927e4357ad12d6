/*
 * Records the local scale at Awake and sets the scale to that value times a random factor between
 * m_minScale and m_maxScale, so repeated calls do not compound; a start scale of 2 with a factor
 * of 0.5 gives 1.
 */
using UnityEngine;
using UnityEngine.Serialization;

namespace MagicalFX {
    public class FX_RandomScale : MonoBehaviour {
        [SerializeField]
        [FormerlySerializedAs("ScaleMin")]
        private float m_minScale;
        private Vector3 m_startScale;
        [SerializeField]
        [FormerlySerializedAs("ScaleMax")]
        private float m_maxScale = 1f;

        void Awake()
        {
            m_startScale = transform.localScale;
            AssignRandomScale();
        }
        
        public void AssignRandomScale() {
            float randSize = Random.Range(m_minScale, m_maxScale);
            transform.localScale = m_startScale * randSize;
        }
    }
}
