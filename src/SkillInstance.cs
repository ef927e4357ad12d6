using UnityEngine;

/// <summary>
/// One use of a skill at a rank. A rank's template is cloned the first time the skill is used;
/// the clone is active for its duration after each use unless it is aborted.
/// </summary>
public class SkillInstance : ScriptableObject
{
    [SerializeField] private int m_rank;
    [SerializeField] private float m_duration;
    [SerializeField] private bool m_canBeAborted = true;

    private float m_activeUntil = float.NegativeInfinity;

    public int Rank
    {
        get { return m_rank; }
    }

    public bool IsActive
    {
        get { return TimeManager.time < m_activeUntil; }
    }

    public bool CanBeAborted
    {
        get { return m_canBeAborted; }
    }

    public SkillInstance Clone()
    {
        return Instantiate(this);
    }

    /// <summary>
    /// Copies this rank's data into another instance.
    /// </summary>
    public void CopyTo(SkillInstance instance)
    {
        instance.m_rank = m_rank;
        instance.m_duration = m_duration;
        instance.m_canBeAborted = m_canBeAborted;
    }

    public virtual void OnCreate()
    {
    }

    public virtual void OnAwake(Skill skill)
    {
        m_activeUntil = TimeManager.time + m_duration;
    }

    public void Abort()
    {
        m_activeUntil = float.NegativeInfinity;
    }
}
