/*
 * Tracks the enemies engaged with the player, picks a current target among them, and drives the
 * entry into and exit from combat. Registering a non-prey enemy or setting a target starts combat.
 * When the enemy list empties, a timer keeps combat active for m_combatExitTime seconds before
 * ending it. Player death ends combat immediately.
 */
using System.Linq;
using UnityEngine;

public class PlayerCombatController : CombatController
{
    [SerializeField] private float m_combatExitTime = 5f;
    
    private float m_timeWhenLostAllEnemies;

    public override Character CurrentTarget
    {
        get { return m_currentTarget; }
        // Ignores assigning the same value or a target whose health is zero or below; null is
        // always accepted. A new non-null target is registered as an enemy if needed, so
        // OnRegisterEnemy's own assignment does not recurse because the enemy is already in the
        // list.
        set
        {
            if (value != m_currentTarget && ((value == null || value.Health > 0) ))
            {
                m_currentTarget = value;
                if (m_currentTarget != null)
                {
                    if (!m_enemies.Contains(m_currentTarget))
                    {
                        OnRegisterEnemy(m_currentTarget);   
                    }

                    if (!m_isInCombat)
                    {
                        m_isInCombat = true;
                        SendMessage("OnPlayerEnterCombat", SendMessageOptions.DontRequireReceiver);
                        RaiseCombatStartedEvent();
                    }
                }

                RaiseTargetChangedEvent();
            }
        }
    }

    protected override void Awake()
    {
        base.Awake();
        
        m_timeWhenLostAllEnemies = 0f;
    }

    private void Update()
    {
        // Example: with the default 5 seconds, if the last enemy left at time 10, combat ends on
        // the first frame after time 15. A new enemy in between stops the exit because the count
        // is no longer zero.
        if (m_enemies.Count == 0 && m_isInCombat && TimeManager.time > m_timeWhenLostAllEnemies + m_combatExitTime)
        {
            m_isInCombat = false;
            CurrentTarget = null;
            SendMessage("OnPlayerExitCombat", SendMessageOptions.DontRequireReceiver);
            RaiseCombatEndedEvent();
        }
    }

    public override bool OnRegisterEnemy(Character enemy)
    {
        if (enemy.Health <= 0)
        {
            return false;
        }
        
        bool success = false;
        
        if (m_enemies.Count == 0)
        {
            success = true;
            m_enemies.Add(enemy);
            
            // A lone prey enemy is tracked but not targeted, so with no existing target it does
            // not start combat.
            if (!FactionUtils.IsPrey(enemy.Faction))
            {
                CurrentTarget = enemy;   
            }
        }
        else if (!m_enemies.Contains(enemy))
        {
            success = true;
            m_enemies.Add(enemy);
        }
        
        if (success && !m_isInCombat && CurrentTarget != null)
        {
            m_isInCombat = true;
            SendMessage("OnPlayerEnterCombat", SendMessageOptions.DontRequireReceiver);
            RaiseCombatStartedEvent();
        }

        return success;
    }

    public override bool OnUnregisterEnemy(Character enemy)
    {
        bool success = false;
        
        if (m_enemies.Count > 0 && m_enemies.Remove(enemy))
        {
            success = true;
            if (CurrentTarget == enemy)
            {
                // May set the target to null when only prey remain.
                CurrentTarget = ChooseRandomEnemy();
            }
            
            if (m_enemies.Count == 0)
            {
                // Starts the exit timer that Update checks.
                m_timeWhenLostAllEnemies = TimeManager.time;
            }
        }

        return success;
    }

    protected override Character ChooseRandomEnemy()
    {
        Character chosenTarget = null;
        if (m_enemies.Count > 0)
        {
            foreach (var enemy in m_enemies)
            {
                // Each non-prey enemy in list order has a 25% chance to be picked; if none is
                // picked, the first enemy is the fallback.
                if (!FactionUtils.IsPrey(enemy.Faction) && UnityEngine.Random.value < 0.25f)
                {
                    chosenTarget = enemy;
                    break;
                }
            }

            if (chosenTarget == null)
            {
                chosenTarget = m_enemies.First();
            }
        }

        // A prey fallback is dropped, so the result is null even if a later non-prey enemy exists.
        if (chosenTarget != null && FactionUtils.IsPrey(chosenTarget.Faction))
        {
            chosenTarget = null;
        }
        
        return chosenTarget;
    }
    
    /// <summary>
    /// Unlike the timed exit in Update, this ends combat at once and empties the enemy list.
    /// </summary>
    public void OnPlayerDeath()
    {
        m_isInCombat = false;
        CurrentTarget = null;
        m_enemies.Clear();
        SendMessage("OnPlayerExitCombat", SendMessageOptions.DontRequireReceiver);
        RaiseCombatEndedEvent();
    }
}
