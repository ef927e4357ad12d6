/*
 * When the character's health is depleted, adds a random amount of gold to the player's inventory
 * and shows a notification.
 */
using UnityEngine;
using UnityEngine.Events;
using Beldavik.UI;

[RequireComponent(typeof(Character))]
public class DropGold : MonoBehaviour
{
    [SerializeField]
    private int m_minGold;
    [SerializeField]
    private int m_maxGold;
    
    private void Start()
    {
        var character = GetComponent<Character>();
        character.HealthDepleted += new UnityAction<Character>(this.HandleHealthDepleted);
    }

    void HandleHealthDepleted(Character character)
    {
        PlayerController pCon = PlayerController.GetInstance();
        Inventory inventory = pCon.GetComponent<Inventory>();
        // Integer Random.Range excludes its upper bound, so the added one makes m_maxGold
        // reachable: min 5 and max 10 give 5 to 10.
        int gold = Random.Range(m_minGold, m_maxGold + 1);
        inventory.AddGold(gold);
        
        UIInterface.Instance.PushNotification("+{0} Gold", gold);
    }

    private void OnValidate()
    {
        // An editor-side clamp that keeps both bounds at zero or above.
        m_minGold = Mathf.Max(m_minGold, 0);
        m_maxGold = Mathf.Max(m_maxGold, 0);
    }
}
