using UnityEngine;

/// <summary>
/// The combat state of a non-player character. The first enemy registered becomes the target and
/// starts combat; when the target leaves, another enemy is chosen at random, and combat ends when
/// the last enemy leaves.
/// </summary>
public class AICombatController : CombatController
{
    /// <summary>
    /// Set while the character searches for an opponent it lost or only felt.
    /// </summary>
    public bool IsAlerted { get; set; }

    /// <summary>
    /// A dead or already registered enemy is refused.
    /// </summary>
    public override bool OnRegisterEnemy(Character enemy)
    {
        if (enemy.Health <= 0 || m_enemies.Contains(enemy))
        {
            return false;
        }

        m_enemies.Add(enemy);

        // The target is set before combat starts, so the CombatStarted handlers see the opponent.
        if (m_currentTarget == null)
        {
            CurrentTarget = enemy;
        }

        if (!m_isInCombat)
        {
            m_isInCombat = true;
            RaiseCombatStartedEvent();
        }

        return true;
    }

    public override bool OnUnregisterEnemy(Character enemy)
    {
        if (!m_enemies.Remove(enemy))
        {
            return false;
        }

        if (m_currentTarget == enemy)
        {
            CurrentTarget = ChooseRandomEnemy();
        }

        if (m_enemies.Count == 0 && m_isInCombat)
        {
            m_isInCombat = false;
            RaiseCombatEndedEvent();
        }

        return true;
    }
}
