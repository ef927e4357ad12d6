/*
 * Manages the player's three classes (warrior, ranger, mage), of which one at a time is the active
 * class. It loads which classes are unlocked, builds and parents each class's avatar, and switches
 * the active class under a set of guards. On a switch it shows the new model and notifies
 * listeners by SendMessage and the ClassChanged event. It also shares level-up attribute points
 * with every class and saves or loads unlock flags. InitializeClasses should finish before class
 * changes or buff updates rely on models and the character controller.
 */
using System;
using System.Collections;
using DarkTonic.MasterAudio;
using Beldavik;
using Beldavik.Saving;
using TeamUtility.IO;
using UMA.CharacterSystem;
using UnityEngine;
using UnityEngine.Events;

public class PlayerClassManager : MonoBehaviour
{
    public event Action<PlayerClass> ClassChanged;
    
    /// <summary>
    /// Only read when Application.isEditor is true, so builds ignore it; when set, it ORs ranger
    /// and mage to unlocked in Awake (but not in Load).
    /// </summary>
    [SerializeField] private bool m_unlockAllClassesInEditor = true;

    [SerializeField] private PlayerClass m_warrior;

    [SerializeField] private PlayerClass m_ranger;

    [SerializeField] private PlayerClass m_mage;

    [SerializeField] private string m_changeClassSoundGroup;

    [SerializeField] private ParticleSystem m_changeClassEffect;
    
    private PlayerController m_playerController;
    
    private PlayerCharacter m_playerCharacter;

    private PlayerClass m_currentClass;

    private CharacterController m_characterController;

    /// <summary>
    /// The warrior is unlocked from the start, which is why UnlockPlayerClass has no warrior case
    /// and Save stores no warrior flag.
    /// </summary>
    public bool IsWarriorUnlocked
    {
        get { return true; }
    }

    public bool IsRangerUnlocked { get; private set; }

    public bool IsMageUnlocked { get; private set; }

    public PlayerClass CurrentClass
    {
        get { return m_currentClass; }
    }

    public PlayerClass Warrior
    {
        get { return m_warrior; }
    }

    public PlayerClass Ranger
    {
        get { return m_ranger; }
    }

    public PlayerClass Mage
    {
        get { return m_mage; }
    }

    private void Awake()
    {
        m_playerController = GetComponent<PlayerController>();
        m_playerCharacter = GetComponent<PlayerCharacter>();
        m_playerCharacter.LeveledUp += HandleLevelUpEvent;
        
        // Unlock state is the OR of the cloud flag, keyed as "Player." plus the class type name,
        // and the editor override; either source alone unlocks the class.
        IsRangerUnlocked = SaveSystem.CloudStorage.GetBool(string.Format("Player.{0}", PlayerClassType.Ranger), false);
        IsRangerUnlocked = IsRangerUnlocked || (Application.isEditor ? m_unlockAllClassesInEditor : false);
        IsMageUnlocked = SaveSystem.CloudStorage.GetBool(string.Format("Player.{0}", PlayerClassType.Mage), false);
        IsMageUnlocked = IsMageUnlocked || (Application.isEditor ? m_unlockAllClassesInEditor : false);
    }

    private void Update()
    {
        // Buffs tick only for the active class and only once the controller reports full
        // initialization; before the first class change nothing ticks.
        if (m_playerController.IsFullyInitialized)
        {
            if (m_currentClass != null)
            {
                m_currentClass.UpdateBuffs();
            }
        }
    }

    /// <summary>
    /// The returned task completes from the coroutine, so callers must wait on it rather than
    /// assume models exist when this returns.
    /// </summary>
    public AsyncTask InitializeClasses()
    {
        AsyncTask initTask = new AsyncTask();
        StartCoroutine(InitializeClassesAsync(initTask));
        return initTask;
    }
    
    private IEnumerator InitializeClassesAsync(AsyncTask initTask)
    {
        var character = GetComponent<PlayerCharacter>();
        // The character controller is only assigned here, and ChangeClassInternal's idle check
        // reads it once a class is active, so this must run first.
        m_characterController = GetComponent<CharacterController>();

        m_warrior.Initialize(character);
        m_ranger.Initialize(character);
        m_mage.Initialize(character);
        
        PlayerAvatarUtils.GenerateAvatar(m_warrior);
        PlayerAvatarUtils.GenerateAvatar(m_ranger);
        PlayerAvatarUtils.GenerateAvatar(m_mage);

        m_warrior.model.transform.root.SetParent(transform, false);
        m_ranger.model.transform.root.SetParent(transform, false);
        m_mage.model.transform.root.SetParent(transform, false);
        
        // Avatar generation completes over later frames; polling once per frame until no UMA data
        // is dirty keeps models from being toggled while they are still being built.
        while (IsAnyAvatarDirty())
        {
            yield return null;
        }
        
        // If no class has been chosen yet, all three models end up hidden; the first ChangeClass
        // then shows the chosen one.
        m_warrior.model.SetActive(m_currentClass == m_warrior);
        m_ranger.model.SetActive(m_currentClass == m_ranger);
        m_mage.model.SetActive(m_currentClass == m_mage);

        initTask.Finish();
    }

    public void InitializeSkills(int skillSlots)
    {
        // Each class gets its own fresh array of the same length, replacing any skills it held.
        m_warrior.skills = new Skill[skillSlots];
        m_ranger.skills = new Skill[skillSlots];
        m_mage.skills = new Skill[skillSlots];
    }

    public void ReviveDeadClasses()
    {
        if (m_warrior.IsDead)
        {
            m_warrior.Revive();
        }

        if (m_ranger.IsDead)
        {
            m_ranger.Revive();
        }

        if (m_mage.IsDead)
        {
            m_mage.Revive();
        }
    }

    public PlayerClass GetPlayerClass(PlayerClassType type)
    {
        if (type == PlayerClassType.Warrior)
        {
            return m_warrior;
        }
        else if (type == PlayerClassType.Ranger)
        {
            return m_ranger;
        }
        // Any type that is neither warrior nor ranger falls through to the mage.
        return m_mage;
    }

    /// <summary>
    /// Looks forward in the cycle Warrior, Ranger, Mage, Warrior, trying the next class first and
    /// then the one after it, skipping locked or dead ones. Example: from Ranger with the mage
    /// dead, the warrior is returned. The current class itself is never returned, so null means no
    /// other class is usable.
    /// </summary>
    public PlayerClass GetNextAlivePlayerClass(PlayerClassType currentClassType)
    {
        if (currentClassType == PlayerClassType.Warrior)
        {
            if (IsRangerUnlocked && !m_ranger.IsDead)
            {
                return m_ranger;
            }
            else if (IsMageUnlocked && !m_mage.IsDead)
            {
                return m_mage;
            }
        }
        else if (currentClassType == PlayerClassType.Ranger)
        {
            if (IsMageUnlocked && !m_mage.IsDead)
            {
                return m_mage;
            }
            else if (IsWarriorUnlocked && !m_warrior.IsDead)
            {
                return m_warrior;
            }
        }
        else if (currentClassType == PlayerClassType.Mage)
        {
            if (IsWarriorUnlocked && !m_warrior.IsDead)
            {
                return m_warrior;
            }
            else if (IsRangerUnlocked && !m_ranger.IsDead)
            {
                return m_ranger;
            }
        }
        return null;
    }
    
    /// <summary>
    /// Reads m_currentClass.Type, so a class must already be active. Skips the idle requirement, so
    /// it can switch while moving or airborne, but still plays the effect.
    /// </summary>
    public bool ChangeToNextLivingClass()
    {
        PlayerClass nextClass = GetNextAlivePlayerClass(m_currentClass.Type);
        if (nextClass == null)
        {
            return false;
        }

        return ChangeClassInternal(nextClass, false, true);
    }

    public bool CycleClass()
    {
        // A null from GetNextAlivePlayerClass is rejected by ChangeClassInternal, which returns
        // false.
        return ChangeClassInternal(GetNextAlivePlayerClass(m_currentClass.Type), true, true);
    }

    public bool ChangeClass(PlayerClassType type)
    {
        return ChangeClassInternal(GetPlayerClass(type), true, true);
    }

    public bool ChangeClass(PlayerClass playerClass)
    {
        return ChangeClassInternal(playerClass, true, true);
    }

    private bool ChangeClassInternal(PlayerClass playerClass, bool requireIdleState, bool playEffectAndSound)
    {
        // With no active class or no idle requirement this is true at once; otherwise the player
        // must be touching ground below and both movement axes must be approximately zero.
        bool isInIdleState = m_currentClass == null || !requireIdleState || 
                             ((m_characterController.collisionFlags & CollisionFlags.Below) != 0 &&
                              Mathf.Approximately(InputManager.GetAxis("Horizontal"), 0f) &&
                              Mathf.Approximately(InputManager.GetAxis("Vertical"), 0f));

        bool isSwimming = PlayerController.GetInstance().IsSwimming;
        bool isRiding = PlayerController.GetInstance().IsRiding;

        bool isSameClass = m_currentClass != null && playerClass != null && playerClass.Type == m_currentClass.Type;

        // Any one of these rejects the change with no side effects: no class, locked, dead, not
        // idle, riding, swimming, or the same type as the active class.
        if (playerClass == null ||
            !IsPlayerClassUnlocked(playerClass.Type) || 
            playerClass.IsDead ||
            !isInIdleState ||
            isRiding ||
            isSameClass || isSwimming)
        {
            return false;
        }

        // Listeners get this message while the old class is still active, before its model is
        // hidden.
        SendMessage("OnPlayerClassWillChange", SendMessageOptions.DontRequireReceiver);

        if (m_currentClass != null)
        {
            m_currentClass.model.SetActive(false);
        }

        var prevClass = m_currentClass;
        
        m_currentClass = playerClass;
        m_currentClass.model.SetActive(true);
        
        PlayerCharacter playerCharacter = GetComponent<PlayerCharacter>();
        playerCharacter.SetPlayerClass(m_currentClass);

        // The first assignment, when no class was active, is silent; only real switches play the
        // particle effect and sound group.
        if (prevClass != null && playEffectAndSound)
        {
            m_changeClassEffect.Play();
            MasterAudio.PlaySound(m_changeClassSoundGroup);
        }
        
        // Sent after the character has the new class, so receivers of this and of ClassChanged see
        // the updated state.
        SendMessage("OnPlayerClassChanged", SendMessageOptions.DontRequireReceiver);

        if (ClassChanged != null)
        {
            ClassChanged(m_currentClass);
        }

        PlayerIKController ikController = GetComponent<PlayerIKController>();
        // Foot IK is set up for the new class only when it is enabled on the IK controller.
        if (ikController.m_enableFootIK)
        {
            ikController.ConfigureFootIK(playerClass);
        }

        return true;
    }

    public bool IsPlayerClassUnlocked(PlayerClassType playerClass)
    {
        switch (playerClass)
        {
            case PlayerClassType.Warrior:
                return IsWarriorUnlocked;
            case PlayerClassType.Ranger:
                return IsRangerUnlocked;
            case PlayerClassType.Mage:
                return IsMageUnlocked;
            default:
                return false;
        }
    }

    /// <summary>
    /// Only raises flags; nothing here locks a class again, and the new flag is held in memory
    /// until Save.
    /// </summary>
    public void UnlockPlayerClass(PlayerClassType playerClass)
    {
        switch (playerClass)
        {
            case PlayerClassType.Ranger:
                IsRangerUnlocked = true;
                break;
            case PlayerClassType.Mage:
                IsMageUnlocked = true;
                break;
        }
    }
    
    /// <summary>
    /// Every class, not just the active one, gains the level's attribute points and recalculates
    /// stats, so switching later shows levelled stats.
    /// </summary>
    private void HandleLevelUpEvent(ILevelingCharacter character)
    {
        m_warrior.AttributePoints += character.AttributePointsPerLevel;
        m_warrior.CalculateStats(m_playerCharacter);
        
        m_ranger.AttributePoints += character.AttributePointsPerLevel;
        m_ranger.CalculateStats(m_playerCharacter);
        
        m_mage.AttributePoints += character.AttributePointsPerLevel;
        m_mage.CalculateStats(m_playerCharacter);
    }

    public bool IsAnyAvatarDirty()
    {
        // A class without a dynamic avatar counts as clean, so it never holds up the wait in
        // InitializeClassesAsync.
        bool warriorDirty = m_warrior.umaDynamicAvatar != null && m_warrior.umaDynamicAvatar.umaData.dirty;
        bool rangerDirty = m_ranger.umaDynamicAvatar != null && m_ranger.umaDynamicAvatar.umaData.dirty;
        bool mageDirty = m_mage.umaDynamicAvatar != null && m_mage.umaDynamicAvatar.umaData.dirty;

        return warriorDirty || rangerDirty || mageDirty;
    }

    public void ForEachClass(UnityAction<PlayerClass> action)
    {
        action(m_warrior);
        action(m_ranger);
        action(m_mage);
    }

    public PlayerClassManagerSaveData Save()
    {
        return new PlayerClassManagerSaveData()
        {
            isMageClassUnlocked = IsMageUnlocked,
            isRangerClassUnlocked = IsRangerUnlocked
        };
    }

    /// <summary>
    /// A null save leaves current flags as they are; otherwise each flag is the OR of the cloud
    /// flag and the saved flag, so a save can add unlocks but not remove a cloud unlock.
    /// </summary>
    public void Load(PlayerClassManagerSaveData saveData)
    {
        if (saveData != null)
        {
            IsRangerUnlocked = SaveSystem.CloudStorage.GetBool(string.Format("Player.{0}", PlayerClassType.Ranger), false);
            IsRangerUnlocked = IsRangerUnlocked || saveData.isRangerClassUnlocked;
            IsMageUnlocked = SaveSystem.CloudStorage.GetBool(string.Format("Player.{0}", PlayerClassType.Mage), false);
            IsMageUnlocked = IsMageUnlocked || saveData.isMageClassUnlocked;
        }
    }
}
