/*
 * Keeps the enemy list and current target, while subclasses decide in OnRegisterEnemy and
 * OnUnregisterEnemy how the list and m_isInCombat change and when to raise the combat events
 * through the protected helpers. The list is created in Awake, so EnemyCount, IsRegistered and
 * enumeration need Awake to have run first. Enumerating the controller walks the live list, so
 * registering or unregistering inside a foreach over it throws.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;

/// <summary>
/// The enemies a character is fighting and the one it targets. Registering an enemy is mirrored on
/// the enemy's own combat controller by the callers.
/// </summary>
public abstract class CombatController : MonoBehaviour, IEnumerable<Character>
{
    public event UnityAction CombatStarted;
    public event UnityAction CombatEnded;
    public event UnityAction TargetChanged;

    protected Character m_currentTarget;
    protected List<Character> m_enemies;
    protected bool m_isInCombat;

    public virtual Character CurrentTarget
    {
        get { return m_currentTarget; }
        set
        {
            // Assigning the current target again, null included, raises no event.
            if (value != m_currentTarget)
            {
                m_currentTarget = value;
                RaiseTargetChangedEvent();
            }
        }
    }

    public bool IsInCombat
    {
        get { return m_isInCombat; }
    }

    public int EnemyCount
    {
        get { return m_enemies.Count; }
    }

    protected virtual void Awake()
    {
        m_enemies = new List<Character>();
        m_isInCombat = false;
    }

    public bool IsRegistered(Character enemy)
    {
        return m_enemies.Contains(enemy);
    }

    public abstract bool OnRegisterEnemy(Character enemy);

    public abstract bool OnUnregisterEnemy(Character enemy);

    public void AssignRandomTarget()
    {
        CurrentTarget = ChooseRandomEnemy();
    }

    protected virtual Character ChooseRandomEnemy()
    {
        // The int overload of Random.Range excludes its maximum, so with 3 enemies the index is 0,
        // 1 or 2; with none the target is cleared to null.
        return m_enemies.Count > 0 ? m_enemies[Random.Range(0, m_enemies.Count)] : null;
    }

    public IEnumerator<Character> GetEnumerator()
    {
        return m_enemies.GetEnumerator();
    }

    IEnumerator IEnumerable.GetEnumerator()
    {
        return GetEnumerator();
    }

    protected void RaiseCombatStartedEvent()
    {
        if (CombatStarted != null)
        {
            CombatStarted();
        }
    }

    protected void RaiseCombatEndedEvent()
    {
        if (CombatEnded != null)
        {
            CombatEnded();
        }
    }

    protected void RaiseTargetChangedEvent()
    {
        if (TargetChanged != null)
        {
            TargetChanged();
        }
    }
}
