/*
 * One-time interactable trigger that activates the assigned AI root and disables itself when used.
 * Walking in registers it as the player's interaction target and shows its title; walking out or
 * interacting unregisters it and hides the prompt.
 */
using UnityEngine;

using Beldavik.UI;

namespace Beldavik.Tests
{
    public class AISelectionTest : MonoBehaviour, IIntractableItem
    {
        [SerializeField]
        private string m_title;

        [SerializeField]
        private GameObject m_aiRoot;

        private PlayerController m_playerController;

        private UIInterface m_uiInterface;

        // Use this for initialization
        void Start()
        {
            m_playerController = PlayerController.GetInstance();
            m_uiInterface = UIInterface.Instance;
        }
    
        public void Interact()
        {
            m_aiRoot.SetActive(true);
            gameObject.SetActive(false);
            // The prompt is hidden only when the unregister call reports success.
            if (m_playerController.UnregisterInteractionTarget(this))
            {
                m_uiInterface.HideInteractPrompt();
            }
        }

        public void OnTriggerEnter(Collider other)
        {
            if (other.tag == "Player" && m_playerController.CanInteract)
            {
                if (m_playerController.RegisterInteractionTarget(this))
                {
                    m_uiInterface.ShowInteractPrompt();
                    m_uiInterface.SetInteractMessage(m_title);
                }
            }
        }

        public void OnTriggerExit(Collider other)
        {
            if (other.tag == "Player" && m_playerController.UnregisterInteractionTarget(this))
            {
                m_uiInterface.HideInteractPrompt();
            }
        }
    }
}
