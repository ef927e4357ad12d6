/*
 * Grants a fixed XP amount to the player's leveling component when this character's health reaches
 * zero from damage dealt by the player or a companion.
 */
using UnityEngine;

[RequireComponent(typeof(Character))]
public class DropXP : MonoBehaviour
{
    [SerializeField]
    private int m_amount;

    private Character m_character;

    private void Start()
    {
        m_character = GetComponent<Character>();
        m_character.DamageTaken += HandleDamageTaken;
    }

    void HandleDamageTaken(Character attacker, int amount)
    {
        // Damage with no attacker never awards XP.
        if (m_character.Health == 0 && attacker != null)
        {
            if (attacker.tag == "Player" || attacker.tag == "Companion")
            {
                PlayerController pCon = PlayerController.GetInstance();
                ILevelingCharacter levelingCharacter = pCon.GetComponent<ILevelingCharacter>();
                // Kills by a companion also credit the player's component.
                levelingCharacter.GainXP(m_amount);
            }
        }
    }
    
    private void OnValidate()
    {
        m_amount = Mathf.Max(m_amount, 0);
    }
}
