/*
 * On Awake, and whenever AssignRandomRotation is called, rotates the object by a random angle
 * within ±m_rotation degrees per axis, relative to its current orientation rather than replacing
 * it.
 */
using UnityEngine;
using UnityEngine.Serialization;

namespace MagicalFX {
    public class FX_RandomRotation : MonoBehaviour {
        [FormerlySerializedAs("Rotation")]
        [SerializeField]
        private Vector3 m_rotation;

        void Awake() {
            AssignRandomRotation();
        }

        public void AssignRandomRotation() {
            Vector3 randRot = new Vector3(Random.Range(-m_rotation.x, m_rotation.x), Random.Range(-m_rotation.y, m_rotation.y), Random.Range(-m_rotation.z, m_rotation.z));
            transform.Rotate(randRot);
        }
    }
}
