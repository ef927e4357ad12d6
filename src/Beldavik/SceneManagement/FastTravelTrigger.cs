/*
 * Unlocks the configured fast travel point when a collider tagged Player enters this trigger. The
 * call does nothing when no FastTravelDatabase is active.
 */
using UnityEngine;

namespace Beldavik.SceneManagement
{
    public class FastTravelTrigger : MonoBehaviour
    {
        [SerializeField]
        private int m_fastTravelPointID;

        private void OnTriggerEnter(Collider other)
        {
            if(other.tag == "Player")
            {
                FastTravelDatabase.UnlockFastTravelPoint(m_fastTravelPointID);
            }
        }
    }
}
