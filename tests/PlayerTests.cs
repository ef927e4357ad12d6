/*
 * Exercises the World scene's player through its managers: XP and levels, class switching and its
 * refusals, buffs, timed item effects, skills and slots, inventory and gear, the interact target,
 * breath and drowning, combat entry and exit, blocking, and death handing over to another class.
 * Helper components record the messages the player sends and count interactions, and Enemy builds
 * a bandit test character. Time advances through Frames, Seconds or Host.Run, and input through
 * Input.SetPressed.
 */
using System.Collections.Generic;
using Beldavik.Saving;
using UnityEngine;
using Xunit;

/// <summary>
/// The player as the World scene builds it: levels, classes, buffs, skills, inventory,
/// interaction, breath under water and combat state.
/// </summary>
public class PlayerTests : WorldTest
{
    /// <summary>
    /// Max and current health are set to the same value, so the enemy starts at full health.
    /// </summary>
    static CoreRulesTests.TestCharacter Enemy(int health = 100)
    {
        var enemy = new GameObject("enemy").AddComponent<CoreRulesTests.TestCharacter>();
        enemy.faction = Faction.Bandit;
        enemy.stats.MaxHealth = health;
        enemy.Health = health;
        return enemy;
    }

    /// <summary>
    /// Its methods have no direct callers. They are reached by message name from the player or a
    /// class model, and each one appends a tag in call order, so tests can check both which
    /// messages arrived and their order.
    /// </summary>
    class MessageLog : MonoBehaviour
    {
        public readonly List<string> messages = new List<string>();
        void OnPlayerClassWillChange() => messages.Add("will change");
        void OnPlayerClassChanged() => messages.Add("changed");
        void OnPlayerEnterCombat() => messages.Add("enter combat");
        void OnPlayerExitCombat() => messages.Add("exit combat");
        void OnCharacterEnterWater() => messages.Add("enter water");
        void OnCharacterExitWater() => messages.Add("exit water");
    }

    /// <summary>
    /// A minimal interactable that counts its Interact calls, so a test can check that one press
    /// fires exactly once.
    /// </summary>
    class Lever : MonoBehaviour, IIntractableItem
    {
        public int uses;
        public void Interact() => uses++;
    }

    [Fact]
    public void GainingXPLevelsUpAtTheThresholdsAndGivesPointsToAllClasses()
    {
        PlayerCharacter character = Player.Character;
        // 303 XP stays at level 1, and the 304th point reaches level 2. Adding 616 brings the
        // total to 920, which is level 3. Two level-ups give every class 2 ×
        // AttributePointsPerLevel points, and the next threshold is the formula's value for level
        // 4.
        character.GainXP(303);
        Assert.Equal(1, character.Level);
        character.GainXP(1);
        Assert.Equal(2, character.Level);
        character.GainXP(920 - 304);
        Assert.Equal(3, character.Level);
        Player.ClassManager.ForEachClass(c => Assert.Equal(2 * character.AttributePointsPerLevel, c.AttributePoints));
        Assert.Equal(RPGUtils.FORMULA_LevelUpExperience(4), character.NextLevelExperience);
    }

    [Fact]
    public void SwitchingClassIsRefusedWhenLockedDeadOrTheSame()
    {
        PlayerClassManager classes = Player.ClassManager;
        var log = Player.gameObject.AddComponent<MessageLog>();
        PlayerClass changedTo = null;
        classes.ClassChanged += c => changedTo = c;

        // The Ranger is still locked and the Warrior is already current, so both switches are
        // refused.
        Assert.False(classes.ChangeClass(PlayerClassType.Ranger));
        Assert.False(classes.ChangeClass(PlayerClassType.Warrior));

        classes.UnlockPlayerClass(PlayerClassType.Ranger);
        classes.Ranger.Health = 0;
        // A class at zero health is refused. Reviving sets it to a quarter of its max health,
        // using integer division.
        Assert.False(classes.ChangeClass(PlayerClassType.Ranger));
        classes.ReviveDeadClasses();
        Assert.Equal(classes.Ranger.Stats.MaxHealth / 4, classes.Ranger.Health);

        Assert.True(classes.ChangeClass(PlayerClassType.Ranger));
        Assert.Same(classes.Ranger, Player.CurrentClass);
        Assert.Same(classes.Ranger, changedTo);
        // A successful switch sends the will-change message before the changed message, hides the
        // old class's model and copies the new class's health into the shared character.
        Assert.Equal(new[] { "will change", "changed" }, log.messages);
        Assert.False(classes.Warrior.model.activeSelf);
        Assert.Equal(classes.Ranger.Health, Player.Character.Health);
    }

    [Fact]
    public void SwitchingClassIsRefusedWhileSwimming()
    {
        Player.ClassManager.UnlockPlayerClass(PlayerClassType.Mage);
        var water = new GameObject("water").AddComponent<WaterVolume>();
        // Entering the volume directly, without any trigger, sets IsSwimming. The switch is
        // refused until the player leaves the water.
        Player.OnWaterVolumeEnter(water);
        Assert.True(Player.IsSwimming);
        Assert.False(Player.ClassManager.ChangeClass(PlayerClassType.Mage));
        Player.OnWaterVolumeExit(water);
        Assert.True(Player.ClassManager.ChangeClass(PlayerClassType.Mage));
    }

    [Fact]
    public void ABuffChangesTheStatsWhileActiveAndEndsAfterItsDuration()
    {
        PlayerClass warrior = Player.CurrentClass;
        int attackPower = warrior.Stats.AttackPower;
        // The 2 s buff raises attack power by 10 at once. At 1.5 s it is still counted; at 2.5 s
        // it has ended and the stat is back to its original value.
        warrior.AddBuff(new PowerBuff(ItemDatabase.GetUsable(2), 2f) { AttackPower = 10 });
        Assert.Equal(attackPower + 10, warrior.Stats.AttackPower);
        Seconds(1.5f);
        Assert.Equal(1, warrior.BuffCount);
        Seconds(1f);
        Assert.Equal(0, warrior.BuffCount);
        Assert.Equal(attackPower, warrior.Stats.AttackPower);
    }

    [Fact]
    public void DoubleGoldAndDoubleXPItemsDoubleWhatIsGainedForAnHour()
    {
        Player.Inventory.AddUsableItem(6, 1);
        Player.Inventory.AddUsableItem(7, 1);
        // After being added, the two items sit in usable slots 0 and 1. With both used, 100 gold
        // and 100 XP each count as 200.
        Assert.True(Player.Inventory.UseItem(PlayerClassType.Warrior, 0, 0));
        Assert.True(Player.Inventory.UseItem(PlayerClassType.Warrior, 0, 1));
        Player.Inventory.AddGold(100);
        Player.Character.GainXP(100);
        Assert.Equal((200, 200), (Player.Inventory.Gold, Player.Character.Experience));

        // An hour in one-second frames and fixed steps.
        Time.fixedDeltaTime = 1f;
        // The run goes just past 3600 s, so both effects have expired and later gains are no
        // longer doubled: 200 + 100 = 300.
        Host.Run(3601f, 1f);
        Player.Inventory.AddGold(100);
        Player.Character.GainXP(100);
        Assert.Equal((300, 300), (Player.Inventory.Gold, Player.Character.Experience));
    }

    [Fact]
    public void SkillsUnlockByLevelEquipIntoSlotsAndUseEnergyAndCooldown()
    {
        Skill smash = SkillDatabase.GetSkill(PlayerClassType.Warrior, 0);
        // At the start, the first warrior skill can't rank up. Gaining the formula's XP for level
        // 3 makes UnlockNextRank possible, which moves the skill to rank index 1.
        Assert.False(smash.CanUnlockNextRank(Player.Character));
        Player.Character.GainXP(RPGUtils.FORMULA_LevelUpExperience(3));
        smash.UnlockNextRank(Player.Character);
        Assert.Equal(1, smash.CurrentRankIndex);

        // Skill 1 is refused, and so is slot index SKILL_SLOT_COUNT, one past the last slot. Slot
        // 2 accepts skill 0.
        Assert.False(Player.SkillManager.EquipSkill(PlayerClassType.Warrior, 1, 0));
        Assert.False(Player.SkillManager.EquipSkill(PlayerClassType.Warrior, 0, PlayerController.SKILL_SLOT_COUNT));
        Assert.True(Player.SkillManager.EquipSkill(PlayerClassType.Warrior, 0, 2));
        Assert.Same(smash, Player.CurrentClass.skills[2]);

        int energy = Player.Character.Energy;
        // Slot index 2 answers the Skill3 input. One frame of pressing casts it for 25 energy. A
        // direct Use during the cooldown returns null, and after 4.1 s it returns a value again.
        Input.SetPressed("Skill3", true);
        Frames(1);
        Input.SetPressed("Skill3", false);
        Assert.Equal(energy - 25, Player.Character.Energy);
        Assert.Same(smash, Player.CurrentClass.castingSkill);
        Assert.Null(smash.Use(Player.Character));
        Seconds(4.1f);
        Assert.NotNull(smash.Use(Player.Character));
    }

    [Fact]
    public void InventoryStacksEquipsIntoClassSlotsAndUsesPotions()
    {
        Inventory inventory = Player.Inventory;
        // All twenty of item 0 fit, leaving 0 over. Slot 0 holds 15 and slot 1 holds the other 5.
        Assert.Equal(0, inventory.AddUsableItem(0, 20));
        Assert.Equal(15, inventory.GetSlotStackSize(ItemType.Usable, 0, 0));
        Assert.Equal(5, inventory.GetSlotStackSize(ItemType.Usable, 0, 1));

        PlayerClass warrior = Player.CurrentClass;
        // The warrior starts with weapon 1. Unequipping it moves it to equipable slot (0, 3) and
        // clears the weapon and its models. Equipping it again from that slot empties the slot and
        // makes the weapon's max physical damage the class's.
        Assert.True(inventory.UnequipItem(PlayerClassType.Warrior, PlayerEquipSlotType.Weapon, 0, 3));
        Assert.Null(warrior.weapon);
        Assert.Empty(warrior.weaponModels);
        Assert.Equal(1, inventory.GetSlotID(ItemType.Equipable, 0, 3));
        Assert.True(inventory.EquipItem(PlayerClassType.Warrior, PlayerEquipSlotType.Weapon, 0, 3));
        Assert.Equal(1, warrior.weapon.id);
        Assert.True(inventory.IsSlotEmpty(ItemType.Equipable, 0, 3));
        Assert.Equal(warrior.weapon.physicalDamage.max, warrior.Stats.PhysicalDamage.max);
        // The first weapon model is parented under an object named "back".
        Assert.Equal("back", warrior.weaponModels[0].parent.name);

        // The damage comes first so the potion has room to heal. It must add exactly 50 and use up
        // one of the 5 in slot 1.
        Player.Character.TakeDamage(null, 60);
        int health = Player.Character.Health;
        Assert.True(inventory.UseItem(PlayerClassType.Warrior, 0, 1));
        Assert.Equal(health + 50, Player.Character.Health);
        Assert.Equal(4, inventory.GetSlotStackSize(ItemType.Usable, 0, 1));
        // A second use straight after is refused, although 4 remain in the slot.
        Assert.False(inventory.UseItem(PlayerClassType.Warrior, 0, 1));
    }

    [Fact]
    public void TheInteractButtonUsesTheRegisteredTarget()
    {
        var lever = new GameObject("lever").AddComponent<Lever>();
        // Only one target can be registered at a time, so a second one is refused while the first
        // holds.
        Assert.True(Player.RegisterInteractionTarget(lever));
        Assert.False(Player.RegisterInteractionTarget(new GameObject("other").AddComponent<Lever>()));
        Input.SetPressed("Interact", true);
        // The button is held for one frame and released for the next, and the lever must count
        // exactly one use.
        Frames(1);
        Input.SetPressed("Interact", false);
        Frames(1);
        Assert.Equal(1, lever.uses);
        Assert.True(Player.UnregisterInteractionTarget(lever));
        Assert.Null(Player.InteractionTarget);
    }

    [Fact]
    public void UnderWaterTheAirDrainsThenDrowningHurtsEverySecond()
    {
        var water = new GameObject("lake").AddComponent<WaterVolume>();
        Scenes.Set(water, "m_position", new Vector3(0, 5, 0));
        Scenes.Set(water, "m_size", new Vector3(20, 10, 20));
        // The volume at (0, 5, 0), sized 20 × 10 × 20, puts the player at the origin in water. Two
        // frames let the player notice it.
        Frames(2);
        Assert.True(Player.IsSwimming);
        Assert.InRange(Player.GetComponent<PlayerBreathController>().GetAirSupply(), 0.99f, 1f);

        int maxHealth = Player.Character.Stats.MaxHealth;
        // The air lasts about 20 s. There is no damage at 19 s, one hit of a tenth of max health
        // (integer division) by 21.5 s, and another each second after that; for example, 100 max
        // health gives 90, then 80.
        Seconds(19f);
        Assert.Equal(maxHealth, Player.Character.Health);
        Seconds(2.5f);
        Assert.Equal(maxHealth - maxHealth / 10, Player.Character.Health);
        Seconds(1f);
        Assert.Equal(maxHealth - 2 * (maxHealth / 10), Player.Character.Health);

        // An air potion ends the drowning, and the meter shows the air again.
        Player.GetComponent<PlayerBreathController>().RestoreAir(100);
        // In the 2 s after the restore there is no further damage, and the meter shows about a
        // tenth of the air drained.
        Seconds(2f);
        Assert.Equal(maxHealth - 2 * (maxHealth / 10), Player.Character.Health);
        Assert.InRange(GameObject.Find("Fill").GetComponent<UnityEngine.UI.Image>().fillAmount, 0.85f, 0.95f);
        // So does air set while drowning.
        Seconds(19f);
        // After 21 s since the restore, the air has run out again. Setting it to half stops the
        // damage over the next 2 s.
        Player.GetComponent<PlayerBreathController>().SetAirSupply(0.5f);
        int health = Player.Character.Health;
        Seconds(2f);
        Assert.Equal(health, Player.Character.Health);

        Player.transform.position = new Vector3(0, 20, 0);
        Frames(2);
        // Moving to y = 20 leaves the volume, which ends swimming.
        Assert.False(Player.IsSwimming);
    }

    [Fact]
    public void CombatStartsWithAnEnemyAndEndsFiveSecondsAfterTheLastLeaves()
    {
        var log = Player.gameObject.AddComponent<MessageLog>();
        PlayerCombatController combat = Player.CombatController;
        int targetChanges = 0;
        combat.TargetChanged += () => targetChanges++;
        var enemy = Enemy();
        // Registering the first enemy starts combat, makes that enemy the target and raises
        // TargetChanged once.
        Assert.True(combat.OnRegisterEnemy(enemy));
        Assert.True(combat.IsInCombat);
        Assert.Same(enemy, combat.CurrentTarget);
        Assert.Equal(1, targetChanges);

        Assert.True(combat.OnUnregisterEnemy(enemy));
        // Unregistering the last enemy does not end combat at once. The player is still in combat
        // at 4.5 s and out by 5.5 s, and the enter and exit messages each arrive once, in that
        // order.
        Seconds(4.5f);
        Assert.True(combat.IsInCombat);
        Seconds(1f);
        Assert.False(combat.IsInCombat);
        Assert.Equal(new[] { "enter combat", "exit combat" }, log.messages);
    }

    [Fact]
    public void HoldingBlockTakesTheBlockReductionOffAHitFromTheFront()
    {
        var enemy = Enemy();
        enemy.stats.PhysicalDamage = new IntRange { min = 40, max = 40 };
        var hit = new AttackHitInfo { canBeBlocked = true, direction = AttackDirection.Front };
        // The same front hit is computed before and during blocking. Fixing the enemy's damage
        // range at 40 makes the two results comparable.
        RPGUtils.CalculateStandardDamage(Player.Character, enemy, hit, out int unblocked, out bool _);

        Input.SetPressed("Block", true);
        Frames(1);
        Assert.True(Player.Character.IsBlocking);
        RPGUtils.CalculateStandardDamage(Player.Character, enemy, hit, out int blocked, out bool _);
        // Blocking scales the hit by (1 − BlockReduction / 100) and truncates; for example, 40
        // with a reduction of 25 gives 30.
        Assert.Equal((int)(unblocked * (1f - Player.Character.Stats.BlockReduction / 100f)), blocked);
        Assert.True(blocked < unblocked);

        Input.SetPressed("Block", false);
        Frames(1);
        Assert.False(Player.Character.IsBlocking);
    }

    [Fact]
    public void WhenTheWarriorDiesTheNextLivingClassTakesOver()
    {
        Player.ClassManager.UnlockPlayerClass(PlayerClassType.Ranger);
        // Damage equal to the current health kills the warrior. The unlocked ranger then takes
        // over, with its own health and a visible model.
        Player.Character.TakeDamage(Enemy(), Player.Character.Health);
        Assert.Same(Player.ClassManager.Ranger, Player.CurrentClass);
        Assert.Equal(Player.ClassManager.Ranger.Health, Player.Character.Health);
        Assert.True(Player.ClassManager.Ranger.model.activeSelf);
    }

    [Fact]
    public void SwimmingTellsTheClassModelsFootstepsToPlayTheWaterGroup()
    {
        // The recorder sits on the class model rather than the player, so the water messages must
        // reach the model itself.
        var log = Player.CurrentClass.model.AddComponent<MessageLog>();
        var water = new GameObject("water").AddComponent<WaterVolume>();
        Player.OnWaterVolumeEnter(water);
        Player.OnWaterVolumeExit(water);
        Assert.Equal(new[] { "enter water", "exit water" }, log.messages);
    }
}
