/*
 * A deprecated walk-over gold pickup. It logs an error on start but still works, adding a random
 * amount to the touching player's Inventory and then destroying itself.
 */
using UnityEngine;
using UnityEngine.Serialization;
using Beldavik.UI;

public class LootGold : MonoBehaviour
{
    /// <summary>
    /// FormerlySerializedAs keeps values that were saved under the old field names.
    /// </summary>
    [SerializeField, FormerlySerializedAs("autoDestroy")]
    private bool m_autoDestroy;
    [MinValue(1), SerializeField, FormerlySerializedAs("minGold")]
    private int m_minGold = 10;
    [MinValue(1), SerializeField, FormerlySerializedAs("maxGold")]
    private int m_maxGold = 50;
    [MinValue(1), SerializeField, FormerlySerializedAs("lifeSpan")]
    private float m_lifeSpan = 30.0f;
    
    private void Start()
    {
        Debug.LogError("LootItem script has been deprecated. Please use the new PickupGold script.", gameObject);
        
        if (m_autoDestroy)
        {
            // With auto-destroy on, an uncollected pickup disappears after m_lifeSpan seconds.
            Destroy(gameObject, m_lifeSpan);
        }
    }
    
    private void OnTriggerEnter(Collider other)
    {
        if (other.gameObject.tag == "Player")
        {
            Inventory playerInventory = other.GetComponent<Inventory>();
            if (playerInventory != null)
            {
                // The amount can reach m_maxGold because integer Random.Range excludes its upper
                // bound.
                int gold = Random.Range(m_minGold, m_maxGold + 1);
                playerInventory.AddGold(gold);
                
                UIInterface.Instance.PushNotification("+{0} Gold", gold);

                Destroy(gameObject); 
            }
        }
    }
}
