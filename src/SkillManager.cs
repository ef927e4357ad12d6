using Beldavik.Saving;
using UnityEngine;

/// <summary>
/// Puts unlocked skills into the classes' skill slots, ticks the skills' cooldowns and saves the
/// ranks reached.
/// </summary>
public class SkillManager : MonoBehaviour
{
    private PlayerClassManager m_classManager;

    private void Awake()
    {
        m_classManager = GetComponent<PlayerClassManager>();
    }

    private void Update()
    {
        foreach (Skill skill in SkillDatabase.Skills)
        {
            skill.Update();
        }
    }

    /// <summary>
    /// Puts the skill into the slot; a skill already in another slot of the class leaves it.
    /// Refused for an unknown or locked skill or a slot out of range.
    /// </summary>
    public bool EquipSkill(PlayerClassType playerClassType, int skillID, int slot)
    {
        PlayerClass playerClass = m_classManager.GetPlayerClass(playerClassType);
        Skill skill = SkillDatabase.GetSkill(playerClassType, skillID);
        if (skill == null || !skill.CanBeEquipped || slot < 0 || slot >= playerClass.skills.Length)
        {
            return false;
        }

        for (int i = 0; i < playerClass.skills.Length; i++)
        {
            if (playerClass.skills[i] == skill)
            {
                playerClass.skills[i] = null;
            }
        }
        playerClass.skills[slot] = skill;
        return true;
    }

    public void UnequipSkill(PlayerClassType playerClassType, int slot)
    {
        PlayerClass playerClass = m_classManager.GetPlayerClass(playerClassType);
        if (slot >= 0 && slot < playerClass.skills.Length)
        {
            playerClass.skills[slot] = null;
        }
    }

    /// <summary>
    /// Saves the rank and cooldown of every skill.
    /// </summary>
    public SkillManagerSaveData Save()
    {
        var saveData = new SkillManagerSaveData();
        foreach (Skill skill in SkillDatabase.Skills)
        {
            saveData.skills.Add(new SkillManagerSaveData.SkillState() { playerClass = skill.PlayerClass, id = skill.ID, rank = skill.CurrentRankIndex, cooldown = skill.Cooldown });
        }
        return saveData;
    }

    public void Load(SkillManagerSaveData saveData)
    {
        if (saveData == null)
        {
            return;
        }
        foreach (SkillManagerSaveData.SkillState state in saveData.skills)
        {
            SkillDatabase.GetSkill(state.playerClass, state.id)?.Initialize(state.rank, state.cooldown);
        }
    }
}
