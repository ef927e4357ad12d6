/*
 * Makes a character a respawning practice target for the player. A sight trigger reports when the
 * player comes near, which registers or unregisters the dummy as an enemy in the player's combat
 * controller and records whether the player is in sight. On death the dummy drops out of targeting
 * by layer and tag and plays its death animation. After m_resurectDelay seconds it returns to its
 * start pose, layer and tag, heals to full, and registers again if the player is still in sight.
 * Status effects show only through animator parameters and speed.
 */
using UnityEngine;
using System.Collections;

namespace Beldavik.Tests
{
    public class TrainingDummy : MonoBehaviour, IStatusEffectHandler
    {
        [SerializeField]
        private Animator m_animator = null;

        [SerializeField]
        private Character m_character = null;

        [SerializeField]
        private Renderer m_renderer = null;

        [SerializeField]
        private Material m_normalMaterial = null;

        [SerializeField]
        private Material m_combatMaterial = null;

        [SerializeField]
        private float m_resurectDelay = 0f;

        private Character m_playerCharacter;
        private CombatController m_playerCombatController;
        /// <summary>
        /// Captured in Awake so each resurrection puts the dummy back where the scene placed it.
        /// </summary>
        private Vector3 m_startPosition;
        private Quaternion m_startRotation;
        /// <summary>
        /// Kept through death so Resurect knows whether to register the dummy again.
        /// </summary>
        private bool m_isPlayerInSight;

        private void Awake()
        {
            PlayerController player = PlayerController.GetInstance();
            m_startPosition = transform.position;
            m_startRotation = transform.rotation;
            m_isPlayerInSight = false;
            m_playerCombatController = player.GetComponent<CombatController>();
            m_playerCharacter = player.GetComponent<Character>();
            m_character.HealthDepleted += (Character obj) => { OnDead(); };
        }

        public void OnPlayerInSight()
        {
            m_isPlayerInSight = true;
            m_playerCombatController.OnRegisterEnemy(m_character);
        }

        public void OnPlayerOutOfSight()
        {
            m_isPlayerInSight = false;
            m_playerCombatController.OnUnregisterEnemy(m_character);
        }

        /// <summary>
        /// Switches between the combat and normal materials to mark whether the dummy is the
        /// player's current target.
        /// </summary>
        private void OnIsPlayerTarget()
        {
            m_renderer.sharedMaterial = m_combatMaterial;
        }

        private void OnIsNotPlayerTarget()
        {
            m_renderer.sharedMaterial = m_normalMaterial;
        }

        private void OnDead()
        {
            gameObject.layer = LayerMask.NameToLayer("Default");
            gameObject.tag = "Untagged";
            m_animator.SetTrigger("Die");
            // Resetting the material clears the target highlight, since the dead dummy is
            // unregistered right after.
            m_renderer.sharedMaterial = m_normalMaterial;
            m_playerCombatController.OnUnregisterEnemy(m_character);
            StartCoroutine(Resurect());
        }

        private IEnumerator Resurect()
        {
            yield return new WaitForSeconds(m_resurectDelay);
            gameObject.layer = LayerMask.NameToLayer("Enemy");
            gameObject.tag = "Enemy";
            // KnockDown is cleared here because OnKnockDownEnd leaves it set while health is zero.
            m_animator.SetBool("KnockDown", false);
            m_animator.SetTrigger("Resurect");
            transform.position = m_startPosition;
            transform.rotation = m_startRotation;
            Character character = GetComponent<Character>();
            // Healing by MaxHealth restores full health from whatever value remains.
            character.Heal(character.Stats.MaxHealth);
            if (m_isPlayerInSight)
            {
                m_playerCombatController.OnRegisterEnemy(m_character);
            }
        }

        public bool OnStunBegin(Character attacker)
        {
            m_animator.SetBool("IsStunned", true);
            return true;
        }

        public void OnStunEnd()
        {
            m_animator.SetBool("IsStunned", false);
        }

        public bool OnSlowDownBegin(Character attacker, int percentage)
        {
            // Example: a 30 percent slow gives speed 0.7, and any value of 100 or above freezes
            // the animator at 0.
            m_animator.speed = Mathf.Clamp(100f - percentage, 0f, 100f) / 100f;
            return true;
        }

        public void OnSlowDownEnd()
        {
            m_animator.speed = 1f;
        }

        public bool OnKnockDownBegin(Character attacker, Vector3 awayFrom)
        {
            m_animator.SetBool("KnockDown", true);
            return true;
        }

        public void OnKnockDownEnd()
        {
            if (m_character.Health > 0)
            {
                m_animator.SetBool("KnockDown", false);
            }
        }

        [ContextMenu("Damage Player")]
        private void DamagePlayer()
        {
            if (Application.isPlaying && m_playerCharacter != null)
            {
                // Deals a quarter of the player's maximum health using integer division, for
                // example 25 of 100.
                m_playerCharacter.TakeDamage(m_character, m_playerCharacter.Stats.MaxHealth / 4);
            }
        }

        [ContextMenu("Commit Suicide")]
        private void CommitSuicide()
        {
            if (Application.isPlaying)
            {
                // Deals damage equal to MaxHealth, with no attacker.
                m_character.TakeDamage(null, m_character.Stats.MaxHealth);
            }
        }
    }
}
