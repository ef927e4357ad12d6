/*
 * Gathers the player's state into a SaveState and applies it back on load, staying registered with
 * SaveSystem from Awake to OnDestroy. Start caches sibling components and the camera, and Collect
 * and Restore use those cached references. Collect builds a fresh PlayerStorage and also stores
 * horse and fetch-quest data on the SaveState; position, stance, riding, swimming and world-mover
 * data are added only on the Active pass. Restore passes the work to a coroutine that applies data
 * in a fixed order, waits for avatars to rebuild, then applies transform and stance, and sets
 * IsFullyLoaded last so callers can poll for completion.
 */
using Beldavik.SceneManagement;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Beldavik.Saving
{
	public class PlayerDataCollector : MonoBehaviour, ISaveDataCollector
	{
		/// <summary>
		/// Set false in Awake and true at the end of a restore or when there is nothing to restore;
		/// Restore does not reset it, so a second restore reports true while its coroutine is still
		/// running.
		/// </summary>
		public bool IsFullyLoaded { get; private set; }
		private PlayerController m_playerController;
		private PlayerCharacter m_playerCharacter;
		private PlayerClassManager m_classManager;
		private SkillManager m_skillManager;
		private Inventory m_inventory;
		private SimpleRpgCamera m_mainCamera;
		private FetchQuestTrackingSystem m_fetchQuestTrackingSystem;

		private void Awake()
		{
			// Paired with Unregister in OnDestroy so the save system holds this collector only
			// while the object exists.
			SaveSystem.Register(this);
			IsFullyLoaded = false;
		}

		private void Start()
		{
			m_playerController = GetComponent<PlayerController>();
			m_playerCharacter = GetComponent<PlayerCharacter>();
			m_classManager = GetComponent<PlayerClassManager>();
			m_skillManager = GetComponent<SkillManager>();
			m_inventory = GetComponent<Inventory>();
			m_fetchQuestTrackingSystem = GetComponent<FetchQuestTrackingSystem>();
			// The camera component sits on the controller's camera object rather than on this
			// GameObject, so this lookup needs m_playerController to be fetched first.
			m_mainCamera = m_playerController.Camera.GetComponent<SimpleRpgCamera>();
		}

		private void OnDestroy()
		{
			SaveSystem.Unregister(this);
		}
		
		/// <summary>
		/// Each call replaces playerStorage with a new object, so nothing from an earlier collect
		/// carries over; horse and fetch-quest data go on the SaveState itself, outside
		/// PlayerStorage.
		/// </summary>
		public void Collect(SaveState saveState, SavePass savePass)
		{
			// Collect global data that is stored along player data.
			HorseManager.Save(saveState);
			saveState.fetchQuestTrackingSaveData = m_fetchQuestTrackingSystem.Save();

			// Collect storage.
			saveState.playerStorage = new PlayerStorage();
			// Stored so RestoreAsync knows whether the position, stance, swim and world-mover
			// fields were filled.
			saveState.playerStorage.savePass = savePass;
			// The class that is current now; RestoreAsync switches back to it with ChangeClass
			// after all three classes are restored.
			saveState.playerStorage.startClass = m_playerController.CurrentClass.Type;
			saveState.playerStorage.level = m_playerCharacter.Level;
			saveState.playerStorage.experience = m_playerCharacter.Experience;
			saveState.playerStorage.mainCameraSaveData = m_mainCamera.Save(savePass);
			saveState.playerStorage.inventorySaveData = m_inventory.Save();
			saveState.playerStorage.skillSaveData = m_skillManager.Save();
			saveState.playerStorage.playerClassManagerSaveData = m_classManager.Save();
			// All three classes are saved on every call, not just the current one, so switching
			// class after a load keeps each class's gear and stats.
			saveState.playerStorage.warriorSaveData = CollectPlayerClass(m_classManager.Warrior);
			saveState.playerStorage.rangerSaveData = CollectPlayerClass(m_classManager.Ranger);
			saveState.playerStorage.mageSaveData = CollectPlayerClass(m_classManager.Mage);

			// The shop is optional; without one the shop field of the new PlayerStorage is left
			// unset.
			if(m_playerController.GemItemShop != null)
			{
				saveState.playerStorage.globalItemShopSaveData = m_playerController.GemItemShop.Save();
			}

			// Only the Active pass records where the player is and what they are doing; other
			// passes keep progression data alone.
			if (savePass == SavePass.Active)
			{
				saveState.playerStorage.position = transform.position;
				saveState.playerStorage.rotation = transform.rotation;
				saveState.playerStorage.isInCombatStance = m_playerController.IsInCombatStance;
				saveState.playerStorage.isRiding = m_playerController.IsRiding;

				// Swim data is stored only while swimming, so RestoreAsync treats a null
				// swimSaveData as not swimming.
				if(m_playerController.IsSwimming)
				{
					saveState.playerStorage.swimSaveData = m_playerController.GetSwimmingSaveData();
				}

				// The WorldMover may not exist in every scene, in which case its field is left
				// unset.
				WorldMover worldMover = WorldMover.GetInstance();
				if (worldMover != null)
				{
					saveState.playerStorage.worldMoverSaveData = worldMover.Save();
				}
			}
		}

		/// <summary>
		/// Restores data to associated collector objects.
		/// </summary>
		/// <param name="saveState"></param>
		public void Restore(SaveState saveState)
		{
			// A null playerStorage means there is no player data, so loading is marked complete at
			// once; otherwise completion waits for the coroutine.
			if (saveState.playerStorage != null)
			{
				StartCoroutine(RestoreAsync(saveState));
			}
			else
			{
				IsFullyLoaded = true;
			}
		}

		/// <summary>
		/// Order matters here: HorseManager.Load runs first so LoadedHorse is ready when riding is
		/// restored, inventory and skills are loaded before the per-class restores equip items and
		/// skills through them, and ChangeClass runs only after all three classes are filled in.
		/// Fetch-quest state is loaded after the Active-pass block, on every pass.
		/// </summary>
		private IEnumerator RestoreAsync(SaveState saveState)
		{
			// Local reference to save data for simpler code.
			PlayerStorage saveData = saveState.playerStorage;

			// ---
			HorseManager.Load(saveState);

			// ---
			m_playerCharacter.Level = saveData.level;
			m_playerCharacter.Experience = saveData.experience;

			// ---
			m_mainCamera.Load(saveData.mainCameraSaveData);

			// ---
			m_inventory.Load(saveData.inventorySaveData);

			// ---
			m_skillManager.Load(saveData.skillSaveData);

			// ---
			m_classManager.Load(saveData.playerClassManagerSaveData);

			// ---
			RestorePlayerClass(m_classManager.Warrior, saveData.warriorSaveData);
			RestorePlayerClass(m_classManager.Ranger, saveData.rangerSaveData);
			RestorePlayerClass(m_classManager.Mage, saveData.mageSaveData);

			// ---
			m_classManager.ChangeClass(saveData.startClass);
			
			
			// --
			if(m_playerController.GemItemShop != null)
			{
				// Reads the shop data through saveState.playerStorage, the same object as
				// saveData.
				m_playerController.GemItemShop.Load(saveState.playerStorage.globalItemShopSaveData);
			}

			// Wait until avatars have regenerated.
			do
			{
				// The do-while always yields at least one frame before checking, then keeps
				// yielding each frame while any class avatar is still flagged dirty.
				yield return null;
			} while (m_classManager.IsAnyAvatarDirty());

			// Load state only if data refer to active class.
			if (saveData.savePass == SavePass.Active)
			{
				// The player is placed 0.1 units above the saved point: a saved y of 12.0 becomes
				// 12.1.
				transform.position = saveData.position + Vector3.up * 0.1f;
				transform.rotation = saveData.rotation;

				// One frame passes after the move before riding, swimming or combat state is
				// applied.
				yield return null;

				// Load player into riding state if loaded horse is not null.
				if(saveData.isRiding && HorseManager.LoadedHorse != null)
				{
					// Riding takes precedence: with isRiding set and a loaded horse, swim and
					// combat data are skipped; if no horse loaded, the chain falls through to
					// swimming or combat.
					m_playerController.OnForceMountHorse(HorseManager.LoadedHorse);
				}
				// Load player into swimming state if saved data suggest so.
				else if(saveData.swimSaveData != null)
				{
					// swimSaveData is non-null only when Collect ran while the player was
					// swimming.
					m_playerController.OnRestoreSwimState(saveData.swimSaveData);
				}
				// Load player into combat state if saved data suggests so.
				else if(saveData.isInCombatStance)
                {
					// Very complicated and hard to track the exactly same mechanism of entering combat stance,
					// so we just let this instantly bring the player to combat stance.
					m_playerController.IsInCombatStance = saveData.isInCombatStance;
					// Weapon and shield models are moved into the hand slots of the class set by
					// ChangeClass above.
					m_playerController.MoveWeaponModelInHandSlot(m_playerController.CurrentClass);
					m_playerController.MoveShieldModelInHandSlot(m_playerController.CurrentClass);
					m_playerController.CurrentClass.controller.OnResetCombatState();
				}

				WorldMover worldMover = WorldMover.GetInstance();
				if(worldMover != null)
                {
					// Runs only on the Active pass, matching Collect, which saves WorldMover data
					// only then.
					worldMover.Load(saveData.worldMoverSaveData);
                }

			}

			// Restore other global state
			m_fetchQuestTrackingSystem.Load(saveState.fetchQuestTrackingSaveData);

			// clear temporary storages
			saveState.fetchQuestTrackingSaveData = null;
			// Clearing both fields releases the loaded data and makes a later Restore with the
			// same SaveState take the no-data branch.
			saveState.playerStorage = null;

			// -----------------------------------------------
			IsFullyLoaded = true;
		}

		/// <summary>
		/// Copies one class's attributes, health, energy and points, then each equip slot as the
		/// item id or -1 when empty, only the buffs whose CanBeSaved is true, and skill slots by ID
		/// with -1 for an empty slot. Example: skills holding a Skill with ID 7 and a null slot are
		/// saved as [7, -1].
		/// </summary>
		private PlayerClassSaveData CollectPlayerClass(PlayerClass playerClass)
		{
			PlayerClassSaveData saveData = new PlayerClassSaveData();

			saveData.strength = playerClass.Attributes.Strength;
			saveData.magic = playerClass.Attributes.Magic;
			saveData.dexterity = playerClass.Attributes.Dexterity;
			saveData.defence = playerClass.Attributes.Defence;
			saveData.vitality = playerClass.Attributes.Vitality;
			saveData.recovery = playerClass.Attributes.Recovery;
			saveData.health = playerClass.Health;
			saveData.energy = playerClass.Energy;
			saveData.attributePoints = playerClass.AttributePoints;

			// The -1 sentinel pairs with the ">= 0" checks in RestorePlayerClass, which skip
			// equipping those slots.
			saveData.weapon = playerClass.weapon != null ? playerClass.weapon.id : -1;
			saveData.quickSwapWeapon = playerClass.quickSwapWeapon != null ? playerClass.quickSwapWeapon.id : -1;
			saveData.torso = playerClass.torso != null ? playerClass.torso.id : -1;
			saveData.helmet = playerClass.helmet != null ? playerClass.helmet.id : -1;
			saveData.trousers = playerClass.trousers != null ? playerClass.trousers.id : -1;
			saveData.boots = playerClass.boots != null ? playerClass.boots.id : -1;
			saveData.gloves = playerClass.gloves != null ? playerClass.gloves.id : -1;
			saveData.shoulders = playerClass.shoulders != null ? playerClass.shoulders.id : -1;
			saveData.shield = playerClass.shield != null ? playerClass.shield.id : -1;
			saveData.quiver = playerClass.quiver != null ? playerClass.quiver.id : -1;
			saveData.necklace = playerClass.necklace != null ? playerClass.necklace.id : -1;
			saveData.ring = playerClass.ring != null ? playerClass.ring.id : -1;
			saveData.primaryUsable = playerClass.primaryUsable != null ? playerClass.primaryUsable.id : -1;
			saveData.secondaryUsable = playerClass.secondaryUsable != null ? playerClass.secondaryUsable.id : -1;
			saveData.mount = playerClass.mount != null ? playerClass.mount.id : -1;

			// ----
			List<Buff> buffs = new List<Buff>();
			for (int i = 0; i < playerClass.BuffCount; ++i)
			{
				Buff buff = playerClass.GetBuff(i);

				// Buffs that cannot be saved are dropped here and are gone after a load.
				if(buff.CanBeSaved)
				{
					buffs.Add(buff);
				}
			}
			saveData.buffs = buffs.ToArray();

			// ----
			if (saveData.skills == null || saveData.skills.Length != playerClass.skills.Length)
			{
				// The array is sized to the class's current number of skill slots so indices line
				// up when restored.
				saveData.skills = new int[playerClass.skills.Length];
			}

			for (int i = 0; i < saveData.skills.Length; ++i)
			{
				saveData.skills[i] = (playerClass.skills[i] != null) ? playerClass.skills[i].ID : -1;
			}

			// -----
			return saveData;
		}

		/// <summary>
		/// Reverses CollectPlayerClass: attributes and points first, then each slot with a
		/// non-negative id equipped through the inventory, buffs replaced, skills re-equipped by
		/// slot index, and the avatar regenerated before stats are recalculated and health and
		/// energy set.
		/// </summary>
		private void RestorePlayerClass(PlayerClass playerClass, PlayerClassSaveData saveData)
		{
			playerClass.Attributes.Strength = saveData.strength;
			playerClass.Attributes.Magic = saveData.magic;
			playerClass.Attributes.Dexterity = saveData.dexterity;
			playerClass.Attributes.Defence = saveData.defence;
			playerClass.Attributes.Vitality = saveData.vitality;
			playerClass.Attributes.Recovery = saveData.recovery;
			playerClass.AttributePoints = saveData.attributePoints;

			// ---
			if(saveData.weapon >= 0)
            {
				if( saveData.weapon != ItemDatabase.FistsItemID)    // skip this step when loading a default item.
					m_inventory.EquipItem(playerClass.Type, PlayerEquipSlotType.Weapon, saveData.weapon);
			}

			if (saveData.quickSwapWeapon >= 0)
				m_inventory.EquipItem(playerClass.Type, PlayerEquipSlotType.QuickSwapWeapon, saveData.quickSwapWeapon);
			if(saveData.torso >= 0)
				m_inventory.EquipItem(playerClass.Type, PlayerEquipSlotType.Torso, saveData.torso);
			if (saveData.helmet >= 0)
				m_inventory.EquipItem(playerClass.Type, PlayerEquipSlotType.Helmet, saveData.helmet);
			if (saveData.trousers >= 0)
				m_inventory.EquipItem(playerClass.Type, PlayerEquipSlotType.Trousers, saveData.trousers);
			if (saveData.boots >= 0)
				m_inventory.EquipItem(playerClass.Type, PlayerEquipSlotType.Boots, saveData.boots);
			if (saveData.gloves >= 0)
				m_inventory.EquipItem(playerClass.Type, PlayerEquipSlotType.Gloves, saveData.gloves);
			if (saveData.shoulders >= 0)
				m_inventory.EquipItem(playerClass.Type, PlayerEquipSlotType.Shoulders, saveData.shoulders);
			if (saveData.shield >= 0)
				m_inventory.EquipItem(playerClass.Type, PlayerEquipSlotType.Shield, saveData.shield);
			if (saveData.quiver >= 0)
				m_inventory.EquipItem(playerClass.Type, PlayerEquipSlotType.Quiver, saveData.quiver);
			if (saveData.necklace >= 0)
				m_inventory.EquipItem(playerClass.Type, PlayerEquipSlotType.Neckless, saveData.necklace);
			if (saveData.ring >= 0)
				m_inventory.EquipItem(playerClass.Type, PlayerEquipSlotType.Ring, saveData.ring);
			// Usable slots go through EquipUsableItem rather than EquipItem.
			if (saveData.primaryUsable >= 0)
				m_inventory.EquipUsableItem(playerClass.Type, PlayerEquipSlotType.PrimaryUsable, saveData.primaryUsable);
			if (saveData.secondaryUsable >= 0)
				m_inventory.EquipUsableItem(playerClass.Type, PlayerEquipSlotType.SecondaryUsable, saveData.secondaryUsable);
			if (saveData.mount >= 0)
				m_inventory.EquipUsableItem(playerClass.Type, PlayerEquipSlotType.Mount, saveData.mount);

			// ---- Load buffs.
			playerClass.ClearBuffs();
			// Buffs were cleared first so saved buffs replace rather than add to what the class
			// had; a null array leaves the class with none.
			if (saveData.buffs != null)
			{
				for (int i = 0; i < saveData.buffs.Length; ++i)
				{
					saveData.buffs[i].LoadCachedIcon();		// reload icon (this gets lost in serialization)
					playerClass.AddBuff(saveData.buffs[i]);
				}
			}

			// ---- Load skills
			playerClass.skills = new Skill[saveData.skills.Length];
			// The skills array is rebuilt at the saved length; slots with an ID are filled by
			// SkillManager.EquipSkill at index i and the rest are set to null.
			for (int i = 0; i < playerClass.skills.Length; ++i)
			{
				if (saveData.skills[i] >= 0)
				{
					m_skillManager.EquipSkill(playerClass.Type, saveData.skills[i], i);
				}
				else
				{
					playerClass.skills[i] = null;
				}
			}

			// ----
			PlayerAvatarUtils.GenerateAvatar(playerClass);

			// ---- Stats fit the restored level, gear and buffs before health and energy are clamped to them.
			playerClass.CalculateStats(m_playerCharacter);
			playerClass.Health = saveData.health;
			playerClass.Energy = saveData.energy;
		}
    }
}
