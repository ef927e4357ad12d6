/*
 * Adds the configured gold to the player's inventory once, when this component starts.
 */
using UnityEngine;

namespace Beldavik.Tests
{
    public class AssignStartGoldToPlayer : MonoBehaviour
    {
        public int gold;
        
        private void Start()
        {
            PlayerController.GetInstance().GetComponent<Inventory>().AddGold(gold);
        }
    }
}
