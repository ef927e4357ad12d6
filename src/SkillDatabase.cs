using UnityEngine;

/// <summary>
/// The skills of all classes, found by class and id. Each skill starts at its first rank when it
/// starts unlocked, else locked.
/// </summary>
public class SkillDatabase : MonoBehaviour
{
    [SerializeField] private Skill[] m_skills;

    private static SkillDatabase s_instance;

    private void Awake()
    {
        s_instance = this;
        foreach (Skill skill in m_skills)
        {
            skill.Initialize();
        }
    }

    private void OnDestroy()
    {
        if (s_instance == this)
        {
            s_instance = null;
        }
    }

    public static Skill[] Skills
    {
        get { return s_instance != null ? s_instance.m_skills : new Skill[0]; }
    }

    public static Skill GetSkill(PlayerClassType playerClass, int id)
    {
        if (s_instance == null)
        {
            return null;
        }
        foreach (Skill skill in s_instance.m_skills)
        {
            if (skill.PlayerClass == playerClass && skill.ID == id)
            {
                return skill;
            }
        }
        return null;
    }
}
