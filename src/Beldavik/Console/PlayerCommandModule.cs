/*
 * Console commands under the name player that change the current player's state: class unlocks,
 * inventory, gold and gems, health, energy, experience, levels, attribute points, skills, the
 * current target and fast travel. Every command except setInfiniteAir first checks that a player
 * instance exists; if none does, it logs an error and returns. Commands that take a class name
 * resolve it through ParsePlayerClassType. Fast travel commands run ValidateFastTravel before
 * loading a scene, and every error goes to DebugConsole at error level.
 */
using UnityEngine;
using Beldavik.SceneManagement;
using Beldavik.Saving;

namespace Beldavik.Console
{
	public class PlayerCommandModule : LuaCommandModule
	{
		/// <summary>
		/// Fetched anew from GetInstance on every access, so it reflects whichever player is loaded
		/// when a command runs.
		/// </summary>
		private PlayerController PlayerController
		{
			get { return PlayerController.GetInstance(); }
		}

		public override string Name
		{
			get { return "player"; }
		}

		[LuaCommand("Toggles player infinite air when swimming.")]
		public void setInfiniteAir(bool enabled)
		{
			// Sets a static flag, so it needs no loaded player and skips the player check.
			PlayerBreathController.InfiniteAir = enabled;
		}

		[LuaCommand("Unlocks the ranger class.")]
		public void unlockRanger()
		{
			if (PlayerController == null)
			{
				MissingPlayerError();
				return;
			}

			PlayerController.ClassManager.UnlockPlayerClass(PlayerClassType.Ranger);
		}

		[LuaCommand("Unlocks the mage class.")]
		public void unlockMage()
		{
			if (PlayerController == null)
			{
				MissingPlayerError();
				return;
			}

			PlayerController.ClassManager.UnlockPlayerClass(PlayerClassType.Mage);
		}
			
		[LuaCommand("Adds items to player inventory.")]
		public void addUsableItemsToInventory(int itemID, int quantity)
		{
			if (PlayerController == null)
			{
				MissingPlayerError();
				return;
			}
			PlayerController.Inventory.AddUsableItem(itemID, quantity);
		}

		[LuaCommand("Adds items to player inventory.")]
		public void addEquipableItemsToInventory(int itemID, int quantity)
		{
			if (PlayerController == null)
			{
				MissingPlayerError();
				return;
			}
			PlayerController.Inventory.AddEquipableItem(itemID, quantity);
		}

		[LuaCommand("Gives the player some gold.")]
		public void addGold(int amount)
		{
			if (PlayerController == null)
			{
				MissingPlayerError();
				return;
			}
			PlayerController.Inventory.AddGold(amount);
			// The notified amount is floored at zero with Mathf.Max, while AddGold receives the
			// raw amount; 250 shows +250 Gold and -50 shows +0 Gold.
			Beldavik.UI.UIInterface.Instance.PushNotification("+{0} Gold", Mathf.Max(amount, 0));
		}

		[LuaCommand("Gives the player gems for the online shop.")]
		public void addGems(int amount)
		{
			if (PlayerController == null)
			{
				MissingPlayerError();
				return;
			}

			// Gems are changed through CurrencyService rather than the player's inventory, but the
			// player check still gates the call.
			CurrencyService.Gems += amount;
		}

		[LuaCommand("Restores player full health.")]
		public void heal()
		{
			if (PlayerController == null)
			{
				MissingPlayerError();
				return;
			}
			// Passes the full maximum health as the heal amount.
			PlayerController.Character.Heal(PlayerController.Character.Stats.MaxHealth);
		}

		[LuaCommand("Restores player full energy.")]
		public void restoreEnergy()
		{
			if (PlayerController == null)
			{
				MissingPlayerError();
				return;
			}
			PlayerController.Character.RestoreEnergy(PlayerController.Character.Stats.MaxEnergy);
		}

		[LuaCommand("Revives dead player classes.")]
		public void reviveDeadClasses()
		{
			if (PlayerController == null)
			{
				MissingPlayerError();
				return;
			}
			PlayerController.ClassManager.ReviveDeadClasses();
		}

		[LuaCommand("Gives the player some experience points.")]
		public void addExperience(int amount)
		{
			if (PlayerController == null)
			{
				MissingPlayerError();
				return;
			}
			PlayerController.Character.GainXP(amount);
		}

		[LuaCommand("Adds attribute points to the specified player class.")]
		public void addAttributePoints(string playerClassName, int amount)
		{
			if (PlayerController == null)
			{
				MissingPlayerError();
				return;
			}
			// An unrecognised class name yields null and the command then does nothing, without
			// logging an error.
			PlayerClassType? type = ParsePlayerClassType(playerClassName);
			if (type.HasValue)
			{
				PlayerClass playerClass = PlayerController.ClassManager.GetPlayerClass(type.Value);
				// Negative amounts are floored to zero, so this can only add points.
				playerClass.AttributePoints += Mathf.Max(amount, 0);
			}
		}

		[LuaCommand("Increased player level by one.")]
		public void levelUp()
		{
			if (PlayerController == null)
			{
				MissingPlayerError();
				return;
			}
			// Grants one point more than the remaining gap to the next level; with
			// NextLevelExperience 100 and Experience 80, GainXP receives 21.
			int xp = PlayerController.Character.NextLevelExperience - PlayerController.Character.Experience + 1;
			PlayerController.Character.GainXP(xp);
		}

		[LuaCommand("Increases player level by specified amount.")]
		public void increaseLevel(int amount)
		{
			if (PlayerController == null)
			{
				MissingPlayerError();
				return;
			}
			// A zero or negative amount gives a target at or below the current level, so the loop
			// body never runs.
			int targetLevel = PlayerController.Character.Level + amount;
			// Each pass grants just past the next threshold, as levelUp does, and the loop ends
			// only once Level reaches the target; from level 5 with amount 3 it runs until Level
			// is 8.
			while(PlayerController.Character.Level < targetLevel)
			{
				int xp = PlayerController.Character.NextLevelExperience - PlayerController.Character.Experience + 1;
				PlayerController.Character.GainXP(xp);
			}
		}

		[LuaCommand("Unlocks next rank of specified skill for specified player class.")]
		public void unlockNextSkillRank(string playerClassName, int skillID)
		{
			if (PlayerController == null)
			{
				MissingPlayerError();
				return;
			}
			PlayerClassType? playerClassType = ParsePlayerClassType(playerClassName);
			if (playerClassType.HasValue)
			{
				Skill skill = SkillDatabase.GetSkill(playerClassType.Value, skillID);
				// Checks run in order, each logging its own error: the skill exists, it has
				// another rank, and the character qualifies.
				if (skill == null)
				{
					SkillNotFoundError(skillID);
					return;
				}
				if (skill.NextRank == null)
				{
					SkillNoNextRankError();
					return;
				}
				// When the character fails CanUnlockNextRank, the error reports the level gap
				// using NextRankLevel.
				if (!skill.CanUnlockNextRank(PlayerController.Character))
				{
					SkillTooHighLevelError(skill);
					return;
				}
				skill.UnlockNextRank(PlayerController.Character);
			}
		}

		[LuaCommand("Equips player skill in specified slot.")]
		public void equipSkill(string playerClassName, int skillID, int slot)
		{
			if (PlayerController == null)
			{
				MissingPlayerError();
				return;
			}
			PlayerClassType? playerClassType = ParsePlayerClassType(playerClassName);
			if (playerClassType.HasValue)
			{
				Skill skill = SkillDatabase.GetSkill(playerClassType.Value, skillID);
				if (skill == null)
				{
					SkillNotFoundError(skillID);
					return;
				}
				// Only a skill that has a current rank, meaning it is already unlocked, may be
				// equipped.
				if (skill.CurrentRank == null)
				{
					SkillNotUnlockedError();
					return;
				}
				// Valid slots run from 0 to SKILL_SLOT_COUNT - 1; with a count of 4, slot 4 is
				// rejected.
				if (slot < 0 || slot >= PlayerController.SKILL_SLOT_COUNT)
				{
					SkillInvalidSlotError();
					return;
				}
				PlayerController.SkillManager.EquipSkill(playerClassType.Value, skillID, slot);
			}
		}

		[LuaCommand("Unequips player skill from specified slot.")]
		public void unequipSkill(string playerClassName, int slot)
		{
			if (PlayerController == null)
			{
				MissingPlayerError();
				return;
			}
			PlayerClassType? playerClassType = ParsePlayerClassType(playerClassName);
			if (playerClassType.HasValue)
			{
				if (slot < 0 || slot >= PlayerController.SKILL_SLOT_COUNT)
				{
					SkillInvalidSlotError();
					return;
				}
				PlayerController.SkillManager.UnequipSkill(playerClassType.Value, slot);
			}
		}

		[LuaCommand("Kills the targeted enemy.")]
		public void killTarget()
		{
			if (PlayerController == null)
			{
				MissingPlayerError();
				return;
			}
			if (PlayerController.CombatController.CurrentTarget == null)
			{
				MissingTargetError();
				return;
			}
			PlayerController.CombatController.CurrentTarget.Kill();
		}

		[LuaCommand("Fast travels to the specified map, at a specified spawn location.")]
		public void fastTravel(string mapName, string spawnPoint)
		{
			if (PlayerController == null)
			{
				MissingPlayerError();
				return;
			}
			// Validation runs after the player check because it reads the player's combat, riding
			// and fast travel state.
			if (!ValidateFastTravel())
				return;
			
			// The spawn point goes into temporary save state under DesiredSpawnLocation before the
			// load begins.
			SaveSystem.TempState.Set("DesiredSpawnLocation", spawnPoint);
			OnSceneLoading(SceneManager.LoadSceneAsync(mapName));
		}

		[LuaCommand("Fast travels to the specified map, at the default spawn location.")]
		public void fastTravel(string mapName)
		{
			if (PlayerController == null)
			{
				MissingPlayerError();
				return;
			}

			if (!ValidateFastTravel())
				return;

			// No spawn point is stored here, so any DesiredSpawnLocation already in temporary
			// state is left as it is.
			OnSceneLoading(SceneManager.LoadSceneAsync(mapName));
		}

		[LuaCommand("Fast travels to a different point on the current map.")]
		public void fastTravelLocal(string spawnPoint)
		{
			if (PlayerController == null)
			{
				MissingPlayerError();
				return;
			}

			if (!ValidateFastTravel())
				return;

			SaveSystem.TempState.Set("DesiredSpawnLocation", spawnPoint);
			// Reloads the active scene by name, with the spawn point stored as in the two-argument
			// fastTravel.
			OnSceneLoading(SceneManager.LoadSceneAsync(SceneManager.ActiveSceneName));
		}

		/// <summary>
		/// Attaches a handler that calls SaveSystem.PreserveData when the load operation raises
		/// AboutToStart. A null operation gets no handler and is ignored.
		/// </summary>
		void OnSceneLoading(ILoadingOperation operation)
		{
			if (operation != null)
			{
				operation.AboutToStart += obj =>
					{
						SaveSystem.PreserveData();
					};
			}
		}

		/// <summary>
		/// Compares case-insensitively against the enum names, so mage or MAGE both give Mage. Any
		/// other string, including null, gives null.
		/// </summary>
		private PlayerClassType? ParsePlayerClassType(string str)
		{
			if (string.Compare(str, PlayerClassType.Warrior.ToString(), true) == 0)
				return PlayerClassType.Warrior;
			else if (string.Compare(str, PlayerClassType.Ranger.ToString(), true) == 0)
				return PlayerClassType.Ranger;
			else if (string.Compare(str, PlayerClassType.Mage.ToString(), true) == 0)
				return PlayerClassType.Mage;
			else
				return null;
		}

		/// <summary>
		/// Checks combat, then riding, then the AllowFastTravel flag, and logs only the first
		/// failure before returning false.
		/// </summary>
		private bool ValidateFastTravel()
		{
			if (PlayerController.CombatController.IsInCombat)
			{
				DebugConsole.Log(LogLevel.Error, "You can't fast travel during combat!");
				return false;
			}
			if (PlayerController.IsRiding)
			{
				DebugConsole.Log(LogLevel.Error, "You can't fast travel while riding a mount!");
				return false;
			}
			if (!PlayerController.AllowFastTravel)
			{
				DebugConsole.Log(LogLevel.Error, "You can't fast travel from here!");
				return false;
			}
			return true;
		}

		private void MissingPlayerError()
		{
			DebugConsole.Log(LogLevel.Error, "Player is not loaded!");
		}

		private void MissingTargetError()
		{
			DebugConsole.Log(LogLevel.Error, "Player has no target!");
		}

		private void SkillNotFoundError(int skillID)
		{
			DebugConsole.LogFormat(LogLevel.Error, "Skill with ID '{0}' not found!", null, skillID);
		}

		private void SkillNoNextRankError()
		{
			DebugConsole.Log(LogLevel.Error, "Skill has no more ranks!");
		}

		private void SkillNotUnlockedError()
		{
			DebugConsole.Log(LogLevel.Error, "Skill is not unlocked!");
		}

		private void SkillInvalidSlotError()
		{
			// Shows the highest valid index, so a slot count of 4 prints [0, 3].
			DebugConsole.LogFormat(LogLevel.Error, "Skill slot must be in the [0, {0}] interval!", null, PlayerController.SKILL_SLOT_COUNT - 1);
		}

		private void SkillTooHighLevelError(Skill skill)
		{
			// Levels still needed: NextRankLevel 10 with player level 7 prints 3.
			DebugConsole.LogFormat(LogLevel.Error, "Player needs {0} more level(s) to unlock next skill rank!", null, skill.NextRankLevel - PlayerController.Character.Level);
		}
	}
}
