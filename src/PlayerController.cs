using System.Collections;
using UnityEngine;
using UnityEngine.Events;
using TeamUtility.IO;

/// <summary>
/// The hero: holds the player's character, inventory, classes, skills and combat state, starts
/// them up, hands the interact button to the current interaction target and the Attack and Block
/// buttons to the class model, keeps the weapons in hand while in the combat stance, hands over to
/// the next living class on death and tracks swimming. There is one player at a time.
/// </summary>
[RequireComponent(typeof(PlayerCharacter))]
[RequireComponent(typeof(PlayerClassManager))]
[RequireComponent(typeof(Inventory))]
[RequireComponent(typeof(SkillManager))]
[RequireComponent(typeof(PlayerCombatController))]
public class PlayerController : MonoBehaviour
{
    public const int SKILL_SLOT_COUNT = 4;

    /// <summary>
    /// Fast travel is refused while this is false (areas and scenes switch it).
    /// </summary>
    public static bool AllowFastTravel = true;

    private static PlayerController s_instance;

    /// <summary>
    /// An item a class starts the game with equipped.
    /// </summary>
    [System.Serializable]
    public class StartItem
    {
        public PlayerClassType playerClass;
        public PlayerEquipSlotType equipSlot;
        public int itemID;
    }

    public event UnityAction UnderwaterSwimStarted;
    public event UnityAction UnderwaterSwimEnded;

    [SerializeField] private GameObject m_camera;
    [SerializeField] private GameObject m_ui;
    [SerializeField] private GemShop m_gemItemShop;
    [SerializeField] private string m_interactButton = "Interact";
    [Tooltip("Height of the head above the player's position; the head under the water level means swimming under water.")]
    [SerializeField] private float m_headHeight = 1.6f;
    [SerializeField] private StartItem[] m_startItems = new StartItem[0];

    private IIntractableItem m_interactionTarget;
    private WaterVolume m_waterVolume;
    private bool m_isControllable = true;
    private bool m_isGravityEnabled = true;
    private bool m_isUnderwater;
    private float m_fallSpeed;

    public PlayerCharacter Character { get; private set; }
    public Inventory Inventory { get; private set; }
    public PlayerClassManager ClassManager { get; private set; }
    public SkillManager SkillManager { get; private set; }
    public PlayerCombatController CombatController { get; private set; }
    public GameObject Camera { get { return m_camera; } }
    public GameObject UI { get { return m_ui; } }
    public GemShop GemItemShop { get { return m_gemItemShop; } }
    public PlayerClass CurrentClass { get { return ClassManager.CurrentClass; } }
    public IIntractableItem InteractionTarget { get { return m_interactionTarget; } }

    public bool IsFullyInitialized { get; private set; }
    public bool IsInCombatStance { get; set; }
    public bool IsAutoAiming { get; private set; }
    public bool IsRiding { get; private set; }
    public bool IsSwimming { get { return m_waterVolume != null; } }
    public bool IsTakingLethalDamage { get; set; }

    /// <summary>
    /// The player can start an interaction only while in control, alive and swimming nowhere.
    /// </summary>
    public bool CanInteract
    {
        get { return IsFullyInitialized && m_isControllable && Character.Health > 0 && !IsSwimming; }
    }

    public static PlayerController GetInstance()
    {
        return s_instance;
    }

    public static GameObject GetGameObject()
    {
        return s_instance != null ? s_instance.gameObject : null;
    }

    private void Awake()
    {
        s_instance = this;
        Character = GetComponent<PlayerCharacter>();
        Inventory = GetComponent<Inventory>();
        ClassManager = GetComponent<PlayerClassManager>();
        SkillManager = GetComponent<SkillManager>();
        CombatController = GetComponent<PlayerCombatController>();
    }

    private IEnumerator Start()
    {
        ClassManager.InitializeSkills(SKILL_SLOT_COUNT);
        yield return ClassManager.InitializeClasses();
        foreach (StartItem startItem in m_startItems)
        {
            Inventory.EquipItem(startItem.playerClass, startItem.equipSlot, startItem.itemID);
        }
        ClassManager.ChangeClass(PlayerClassType.Warrior);
        IsFullyInitialized = true;
    }

    private void OnDestroy()
    {
        if (s_instance == this)
        {
            s_instance = null;
        }
    }

    private void Update()
    {
        if (m_interactionTarget != null && m_isControllable && InputManager.GetButtonDown(m_interactButton))
        {
            m_interactionTarget.Interact();
        }

        if (IsFullyInitialized && m_isControllable)
        {
            UseSkillButtons();
        }

        if (IsFullyInitialized)
        {
            UseCombatButtons();
        }

        Fall();

        UpdateUnderwaterState();
    }

    /// <summary>
    /// Returns true when the item became the target; an item can't take over another's place.
    /// </summary>
    public bool RegisterInteractionTarget(IIntractableItem item)
    {
        if (m_interactionTarget != null && !ReferenceEquals(m_interactionTarget, item) && !(m_interactionTarget as Object == null))
        {
            return false;
        }
        m_interactionTarget = item;
        return true;
    }

    /// <summary>
    /// Returns true when the item was the target.
    /// </summary>
    public bool UnregisterInteractionTarget(IIntractableItem item)
    {
        if (!ReferenceEquals(m_interactionTarget, item))
        {
            return false;
        }
        m_interactionTarget = null;
        return true;
    }

    public void SetControllable(bool controllable)
    {
        m_isControllable = controllable;
    }

    public void SetHUDVisibility(bool visible)
    {
        if (m_ui != null)
        {
            m_ui.SetActive(visible);
        }
    }

    /// <summary>
    /// Hides the player from the enemies' senses.
    /// </summary>
    public void SetAIVisibility(bool visible)
    {
        GetComponent<RAIN.Entities.EntityRig>().Entity.IsActive = visible;
    }

    public void SetGravityEnabled(bool enabled)
    {
        m_isGravityEnabled = enabled;
        m_fallSpeed = 0f;
    }

    /// <summary>
    /// Swimming starts: the class model's parts (its footsteps) hear OnCharacterEnterWater.
    /// </summary>
    public void OnWaterVolumeEnter(WaterVolume waterVolume)
    {
        if (m_waterVolume == null)
        {
            BroadcastMessage("OnCharacterEnterWater", SendMessageOptions.DontRequireReceiver);
        }
        m_waterVolume = waterVolume;
    }

    public void OnWaterVolumeExit(WaterVolume waterVolume)
    {
        if (m_waterVolume == waterVolume)
        {
            m_waterVolume = null;
            UpdateUnderwaterState();
            BroadcastMessage("OnCharacterExitWater", SendMessageOptions.DontRequireReceiver);
        }
    }

    /// <summary>
    /// The water volume the player swims in, by name, for a save.
    /// </summary>
    public Beldavik.Saving.PlayerSwimmingSaveData GetSwimmingSaveData()
    {
        return new Beldavik.Saving.PlayerSwimmingSaveData() { waterVolumeID = m_waterVolume.name };
    }

    /// <summary>
    /// Puts a loaded player back into the water volume it was swimming in.
    /// </summary>
    public void OnRestoreSwimState(Beldavik.Saving.PlayerSwimmingSaveData saveData)
    {
        GameObject waterVolume = GameObject.Find(saveData.waterVolumeID);
        if (waterVolume != null)
        {
            OnWaterVolumeEnter(waterVolume.GetComponent<WaterVolume>());
        }
    }

    /// <summary>
    /// Puts the player on the horse at once (a game loaded while riding).
    /// </summary>
    public void OnForceMountHorse(Horse horse)
    {
        transform.position = horse.transform.position;
        IsRiding = true;
    }

    /// <summary>
    /// Moves the class's weapon models into its hand sockets (the combat stance).
    /// </summary>
    public void MoveWeaponModelInHandSlot(PlayerClass playerClass)
    {
        if (playerClass.weapon != null)
        {
            WeaponSocket[] sockets = { playerClass.weapon.primaryHandSocket, playerClass.weapon.secondaryHandSocket };
            for (int i = 0; i < playerClass.weaponModels.Count && i < sockets.Length; i++)
            {
                PlayerEquipUtils.AttachToSocket(playerClass, playerClass.weaponModels[i], sockets[i]);
            }
        }
    }

    /// <summary>
    /// Moves the class's shield model into its hand socket (the combat stance).
    /// </summary>
    public void MoveShieldModelInHandSlot(PlayerClass playerClass)
    {
        if (playerClass.shield != null)
        {
            PlayerEquipUtils.AttachToSocket(playerClass, playerClass.shieldModel, playerClass.shield.primaryHandSocket);
        }
    }

    /// <summary>
    /// Puts the class's weapon and shield models back into their holster sockets.
    /// </summary>
    private static void MoveModelsInHolsterSlot(PlayerClass playerClass)
    {
        if (playerClass.weapon != null)
        {
            WeaponSocket[] sockets = { playerClass.weapon.primaryHolsterSocket, playerClass.weapon.secondaryHolsterSocket };
            for (int i = 0; i < playerClass.weaponModels.Count && i < sockets.Length; i++)
            {
                PlayerEquipUtils.AttachToSocket(playerClass, playerClass.weaponModels[i], sockets[i]);
            }
        }
        if (playerClass.shield != null)
        {
            PlayerEquipUtils.AttachToSocket(playerClass, playerClass.shieldModel, playerClass.shield.primaryHolsterSocket);
        }
    }

    /// <summary>
    /// Sent by PlayerCombatController: the weapons come into the hands.
    /// </summary>
    private void OnPlayerEnterCombat()
    {
        IsInCombatStance = true;
        MoveWeaponModelInHandSlot(CurrentClass);
        MoveShieldModelInHandSlot(CurrentClass);
    }

    /// <summary>
    /// Sent by PlayerCombatController: the weapons go back into their holsters.
    /// </summary>
    private void OnPlayerExitCombat()
    {
        IsInCombatStance = false;
        MoveModelsInHolsterSlot(CurrentClass);
    }

    /// <summary>
    /// Sent by PlayerClassManager: the leaving class puts its weapons away.
    /// </summary>
    private void OnPlayerClassWillChange()
    {
        if (CurrentClass != null)
        {
            MoveModelsInHolsterSlot(CurrentClass);
        }
    }

    /// <summary>
    /// Sent by PlayerClassManager: in the combat stance the new class holds its weapons.
    /// </summary>
    private void OnPlayerClassChanged()
    {
        if (IsInCombatStance)
        {
            MoveWeaponModelInHandSlot(CurrentClass);
            MoveShieldModelInHandSlot(CurrentClass);
        }
    }

    /// <summary>
    /// Sent by PlayerCharacter when the current class dies: the next living class takes over.
    /// </summary>
    private void OnPlayerDeath()
    {
        ClassManager.ChangeToNextLivingClass();
    }

    /// <summary>
    /// Gravity pulls the player down onto the ground; water holds a swimmer up.
    /// </summary>
    private void Fall()
    {
        CharacterController characterController = GetComponent<CharacterController>();
        if (!m_isGravityEnabled || IsSwimming || characterController == null)
        {
            return;
        }

        m_fallSpeed += Physics.gravity.y * TimeManager.deltaTime;
        if ((characterController.Move(Vector3.up * m_fallSpeed * TimeManager.deltaTime) & CollisionFlags.Below) != 0)
        {
            m_fallSpeed = 0f;
        }
    }

    /// <summary>
    /// The skill buttons ("Skill1"...) use the skill in the current class's slot.
    /// </summary>
    private void UseSkillButtons()
    {
        PlayerClass playerClass = CurrentClass;
        for (int slot = 0; slot < playerClass.skills.Length; slot++)
        {
            Skill skill = playerClass.skills[slot];
            if (skill != null && InputManager.GetButtonDown("Skill" + (slot + 1)))
            {
                SkillInstance instance = skill.Use(Character);
                if (instance != null)
                {
                    playerClass.castingSkill = skill;
                    playerClass.castingSkillInstance = instance;
                }
            }
        }
    }

    /// <summary>
    /// While in control, the Attack button starts an attack on the class model's animator (drawing
    /// the weapons first) and the held Block button keeps it blocking.
    /// </summary>
    private void UseCombatButtons()
    {
        Animator animator = CurrentClass.model.GetComponent<Animator>();
        animator.SetBool("IsBlocking", m_isControllable && InputManager.GetButton("Block"));
        if (m_isControllable && InputManager.GetButtonDown("Attack"))
        {
            if (!IsInCombatStance)
            {
                OnPlayerEnterCombat();
            }
            animator.SetBool("IsAttacking", true);
        }
    }

    private void UpdateUnderwaterState()
    {
        bool isUnderwater = m_waterVolume != null && transform.position.y + m_headHeight < m_waterVolume.WaterLevel;
        if (isUnderwater == m_isUnderwater)
        {
            return;
        }

        m_isUnderwater = isUnderwater;
        if (isUnderwater)
        {
            if (UnderwaterSwimStarted != null)
            {
                UnderwaterSwimStarted();
            }
        }
        else
        {
            if (UnderwaterSwimEnded != null)
            {
                UnderwaterSwimEnded();
            }
        }
    }
}
