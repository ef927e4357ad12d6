/*
 * One-time harvestable interactable. When the player walks into its trigger, it becomes the
 * interaction target with a Harvest prompt, and interacting fires the harvest event once. After
 * that, m_harvested and the disabled collider keep it from being offered again; nothing resets
 * them.
 */
using UnityEngine;
using UnityEngine.Events;

using Beldavik.UI;

namespace Beldavik.Tests
{
    [RequireComponent(typeof(Collider))]
    public class HealingPlant : MonoBehaviour, IIntractableItem
    {
        [SerializeField]
        private UnityEvent m_onHarvest;

        private PlayerController m_playerController;

        private UIInterface m_uiInterface;

        private bool m_harvested;

        // Use this for initialization
        void Start()
        {
            m_playerController = PlayerController.GetInstance();
            m_uiInterface = UIInterface.Instance;
            m_harvested = false;
        }
    
        public void Interact()
        {
            if (!m_harvested)
            {
                m_onHarvest.Invoke();
                m_harvested = true;
                // Disabling the collider stops further trigger callbacks, and the flag also guards
                // Interact if it is called again directly.
                GetComponent<Collider>().enabled = false;
                if (m_playerController.UnregisterInteractionTarget(this))
                {
                    m_uiInterface.HideInteractPrompt();
                }
            }
        }

        private void OnTriggerEnter(Collider other)
        {
            if (other.tag == "Player" && m_playerController.CanInteract)
            {
                // Checking the flag before registering keeps a harvested plant from becoming the
                // target.
                if (!m_harvested && m_playerController.RegisterInteractionTarget(this))
                {
                    m_uiInterface.ShowInteractPrompt();
                    m_uiInterface.SetInteractMessage("Harvest");
                }
            }
        }

        private void OnTriggerExit(Collider other)
        {
            if (other.tag == "Player" && m_playerController.UnregisterInteractionTarget(this))
            {
                m_uiInterface.HideInteractPrompt();
            }
        }
    }
}
