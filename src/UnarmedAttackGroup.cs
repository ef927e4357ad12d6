/*
 * Groups several unarmed attack hitboxes behind one attack status, so a single attack ID can
 * switch on, switch off and set the attacker for all of them at once. Each call is passed on, in
 * list order, to every entry. The group keeps no collision state of its own.
 */
using UnityEngine;
using System.Collections.Generic;

public class UnarmedAttackGroup : UnarmedAttackStatus
{
    [SerializeField]
    private string m_id;

    [SerializeField]
    [UnityEngine.Serialization.FormerlySerializedAs("m_meleeTriggers")]
    private List<UnarmedAttackStatus> m_unarmedAttackTriggers = null;

    public override string ID
    {
        get
        {
            return m_id;
        }
    }

    public List<UnarmedAttackStatus> UnarmedAttackTriggers
    {
        get
        {
            return m_unarmedAttackTriggers;
        }
    }

    public override void SetAttacker(Character attacker)
    {
        foreach (UnarmedAttackStatus melee in m_unarmedAttackTriggers)
        {
            melee.SetAttacker(attacker);
        }
    }

    public override void OnEnableCollision()
    {
        foreach (UnarmedAttackStatus melee in m_unarmedAttackTriggers)
        {
            melee.OnEnableCollision();
        }
    }

    public override void OnDisableCollision()
    {
        foreach (UnarmedAttackStatus melee in m_unarmedAttackTriggers)
        {
            melee.OnDisableCollision();
        }
    }
}
