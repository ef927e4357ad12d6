/*
 * Forwards the opened and closed animation events to the linked Chest, which may sit on another
 * object than the Animator. With no chest assigned, both events do nothing.
 */
using UnityEngine;

/// <summary>
/// Helps chests invokes animation events
/// </summary>
public class ChestAnimEventHelper : MonoBehaviour
{
    [SerializeField]
    private Chest m_chest;
    
    private void OnChestOpened()
    {
        if (m_chest != null)
        {
            m_chest.OnChestOpened();
        }
    }
    
    private void OnChestClosed()
    {
        if (m_chest != null)
        {
            m_chest.OnChestClosed();
        }
    }
    
}
