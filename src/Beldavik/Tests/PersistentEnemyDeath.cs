/*
 * Logs an error on Awake, with this object as context, saying the component is no longer
 * supported.
 */
using UnityEngine;

namespace Beldavik.Tests
{
    public class PersistentEnemyDeath : MonoBehaviour
    {
        private void Awake()
        {
            Debug.LogError("The component PersistentEnemyDeath is no longer supported", gameObject);
        }
    }
}
