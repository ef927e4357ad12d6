/*
 * Lets the player pick up this object once. Entering the trigger while the player can interact and
 * the condition holds for the player's transform registers this object with the PlayerController
 * and shows a "Take" prompt. Interact fires the serialized harvest event, disables the collider
 * and unregisters the object, hiding the prompt only if unregistering succeeded. Leaving the
 * trigger also unregisters the object and hides the prompt. Start caches the controller and UI, so
 * it must run before these callbacks.
 */
using UnityEngine;
using UnityEngine.Events;
using Beldavik.UI;
using PixelCrushers.DialogueSystem;

namespace Beldavik.Tests
{
    [RequireComponent(typeof(Collider))]

    public class GameObjectPickup : MonoBehaviour, IIntractableItem
    {
        [SerializeField]
        private UnityEvent m_onHarvest; // Put script for when the item is harvested here (unity functions only)

        private PlayerController m_playerController;
        private UIInterface m_uiInterface;
        /// <summary>
        /// Once this is true, Interact and OnTriggerEnter do nothing, so the harvest event fires at
        /// most once.
        /// </summary>
        private bool m_harvested;


        public Condition condition;


        private void Start()
        {
            m_playerController = PlayerController.GetInstance();
            m_uiInterface = m_playerController.UI.GetComponentInChildren<UIInterface>();
            m_harvested = false;
        }

        public void Interact()
        {
            if (!m_harvested)
            {
                m_onHarvest.Invoke();
                m_harvested = true;
                GetComponent<Collider>().enabled = false;
                // The prompt is hidden only when this object was still the registered target, so
                // another item's prompt is left alone.
                if (m_playerController.UnregisterInteractionTarget(this))
                {
                    m_uiInterface.HideInteractPrompt();
                }
            }
        }



        private void OnTriggerEnter(Collider other)
        {
            if (other.tag == "Player" && m_playerController.CanInteract && !m_harvested)
            {
                if(condition.IsTrue(m_playerController.transform))
                {
                    if (m_playerController.RegisterInteractionTarget(this))
                    {
                        m_uiInterface.ShowInteractPrompt();
                        m_uiInterface.SetInteractMessage("Take");
                    }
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
