/*
 * Passes a Player-tagged collider entering or leaving this trigger on to two Inspector events and
 * ignores all other colliders. It keeps no state, so each repeated entry fires the enter event
 * again.
 */
using UnityEngine;
using UnityEngine.Events;

namespace Beldavik.Tests
{
    public class TrainingDummySight : MonoBehaviour
    {
        public UnityEvent m_onSightEnter;

        public UnityEvent m_onSightExit;

        private void OnTriggerEnter(Collider other)
        {
            if (other.tag == "Player")
            {
                m_onSightEnter.Invoke();
            }
        }

        private void OnTriggerExit(Collider other)
        {
            if (other.tag == "Player")
            {
                m_onSightExit.Invoke();
            }
        }
    }
}
