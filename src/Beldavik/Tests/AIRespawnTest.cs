/*
 * Interactable switch that spawns one copy of each template enemy, then hides itself until every
 * spawned copy has died, after which it reappears for another round. Walking into its trigger
 * registers it as the player's interaction target; leaving or interacting unregisters it and hides
 * the prompt. m_activeInstances counts the spawned copies still alive.
 */
using UnityEngine;

using Beldavik.UI;

namespace Beldavik.Tests
{
    public class AIRespawnTest : MonoBehaviour, IIntractableItem
    {
        [SerializeField]
        private string m_title;

        [SerializeField]
        private GameObject[] m_templates;

        private PlayerController m_playerController;

        private UIInterface m_uiInterface;

        private int m_activeInstances;

        // Use this for initialization
        void Start()
        {
            m_playerController = PlayerController.GetInstance();
            m_uiInterface = UIInterface.Instance;
            m_activeInstances = 0;
        }
    
        public void Interact()
        {
            // Deactivating first stops this object's trigger callbacks while the spawned enemies
            // are alive.
            gameObject.SetActive(false);
            foreach (GameObject template in m_templates)
            {
                Spawn(template);
            }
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

        private void Spawn(GameObject template)
        {
            GameObject instance = Instantiate(template);
            // Copies take the template's pose and are activated explicitly, so templates can be
            // kept inactive in the scene.
            instance.transform.position = template.transform.position;
            instance.transform.rotation = template.transform.rotation;
            instance.SetActive(true);
            Character character = instance.GetComponent<Character>();
            character.HealthDepleted += HandleInstanceDead;
            ++m_activeInstances;
        }

        private void HandleInstanceDead(Character character)
        {
            // Unsubscribing makes sure each copy is counted down only once. Example: with two
            // templates the count goes 2, 1, 0, and only the second death reactivates the switch.
            character.HealthDepleted -= HandleInstanceDead;
            --m_activeInstances;
            if (m_activeInstances == 0)
            {
                gameObject.SetActive(true);
            }
        }
    }
}
