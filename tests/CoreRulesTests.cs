/*
 * Checks the shared game rules on characters and components built in code. These cover damage
 * intake with life on hit, the stats sheet from RPGUtils.CalculateStats, the standard damage
 * formula with armor, resistances, blocking and criticals, faction relations, the item database,
 * and the paged item container with its save data. TestCharacter clamps health to its MaxHealth
 * and reports no buffs, so results depend only on the fields a test sets. AddAwake sets private
 * fields by reflection on an inactive object and then activates it, so Awake runs with those
 * values in place. Item tests first load the database from the Data/item_database resource,
 * because later lookups go through ItemDatabase's static members.
 */
using System.Collections.Generic;
using System.Reflection;
using Beldavik.Saving;
using UnityEngine;
using Xunit;

/// <summary>
/// The shared rules: damage intake, the stats sheet, the damage formulas, factions, item lookup
/// and the paged item container.
/// </summary>
public class CoreRulesTests : EngineTest
{
    /// <summary>A plain character: health within MaxHealth, no buffs of its own.</summary>
    public class TestCharacter : Character
    {
        /// <summary>
        /// These public fields let each test set stats, faction and the reduction cap directly. The
        /// overrides below only read them.
        /// </summary>
        public CharacterStats stats = new CharacterStats();
        public Faction faction;
        public int maxDamageReduction = 75;
        int m_health;

        public override ICharacterStats Stats => stats;
        public override Faction Faction => faction;
        /// <summary>
        /// Every set is clamped to 0 through MaxHealth, so overkill stops at 0 and healing stops at
        /// the maximum. MaxHealth must therefore be set before Health, as NewCharacter does.
        /// </summary>
        public override int Health { get => m_health; set => m_health = Mathf.Clamp(value, 0, stats.MaxHealth); }
        public override int Energy { get; set; }
        public override int MaxDamageReduction => maxDamageReduction;
        public override int BuffCount => 0;
        protected override void TakeDamage(int amount) { Health -= amount; }
        public override void Heal(int amount) { Health += amount; }
        public override void ConsumeEnergy(int amount) { Energy -= amount; }
        public override void RestoreEnergy(int amount) { Energy += amount; }
        public override void AddBuff(Buff buff) { }
        public override void RemoveBuff(Buff buff) { }
        public override void RemoveBuff(int index) { }
        public override Buff GetBuff(int index) => null;
    }

    /// <summary>Adds armor and notes the armor it found when applied.</summary>
    class ArmorNotingBuff : Buff
    {
        /// <summary>
        /// Records Armor before adding 7, which shows at what point in the stats calculation buffs
        /// are applied.
        /// </summary>
        public int armorSeen;
        public override void Apply(CharacterStats characterStats) { armorSeen = characterStats.Armor; characterStats.Armor += 7; }
        public override void Remove(CharacterStats characterStats) { characterStats.Armor -= 7; }
    }

    static TestCharacter NewCharacter(Faction faction = Faction.Player, int maxHealth = 500)
    {
        var character = new GameObject(faction.ToString()).AddComponent<TestCharacter>();
        character.faction = faction;
        character.stats.MaxHealth = maxHealth;
        character.Health = maxHealth;
        return character;
    }

    /// <summary>
    /// GetField searches the runtime type's own instance fields and inherited public ones. A name
    /// it cannot find returns null, and SetValue on that null throws.
    /// </summary>
    static void Set(object target, string field, object value) =>
        target.GetType().GetField(field, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic).SetValue(target, value);

    /// <summary>Fields set before Awake, as a scene sets them.</summary>
    static T AddAwake<T>(string name, params (string field, object value)[] fields) where T : Component
    {
        var go = new GameObject(name);
        // Unity calls Awake when an inactive object becomes active, so the fields set in between
        // are already in place when Awake reads them.
        go.SetActive(false);
        T component = go.AddComponent<T>();
        foreach (var (field, value) in fields) Set(component, field, value);
        go.SetActive(true);
        return component;
    }

    static ItemDatabase ItemDatabaseFromData() =>
        AddAwake<ItemDatabase>("ItemDatabase", ("m_databaseAsset", Resources.Load<ItemDatabaseAsset>("Data/item_database")));

    static ItemContainer Container(int pages, int slotsPerPage)
    {
        var list = new List<ItemContainer.Page>();
        for (int p = 0; p < pages; p++)
        {
            var page = new ItemContainer.Page { items = new ItemStack[slotsPerPage] };
            // An id of -1 marks an empty slot. The container's load and destroy results below are
            // read against this value.
            for (int s = 0; s < slotsPerPage; s++) page.items[s].id = -1;
            list.Add(page);
        }
        return AddAwake<ItemContainer>("Chest", ("m_maxSlotsPerPage", slotsPerPage), ("m_pages", list));
    }

    /// <summary>
    /// Only direction and canBeBlocked are set. Every other field of AttackHitInfo keeps its
    /// default.
    /// </summary>
    static AttackHitInfo Hit(AttackDirection direction, bool canBeBlocked = true) =>
        new AttackHitInfo { direction = direction, canBeBlocked = canBeBlocked };

    #region Character

    [Fact]
    public void DamageHealsTheAttackerByLifeOnHitBeforeDamageTakenAndKillDrainsSilently()
    {
        TestCharacter defender = NewCharacter(Faction.Bandit, 100);
        TestCharacter attacker = NewCharacter(Faction.Player, 100);
        attacker.Health = 50;
        attacker.stats.LifeOnHit = 5;
        var reports = new List<(Character attacker, int amount, int attackerHealth)>();
        defender.DamageTaken += (a, amount) => reports.Add((a, amount, attacker.Health));

        // The first hit of 30 reports -30 with the attacker already at 55, which is 50 plus 5 life
        // on hit. The second hit of 200 finds only 70 health left, so it reports -70 with the
        // attacker at 60. The event therefore carries the health actually lost, as a negative
        // number, and life on hit is paid before it fires.
        defender.TakeDamage(attacker, 30);
        defender.TakeDamage(attacker, 200);

        Assert.Equal(new[] { (attacker as Character, -30, 55), (attacker, -70, 60) }, reports);
        Assert.Equal(0, defender.Health);

        TestCharacter victim = NewCharacter(Faction.Bandit, 100);
        victim.DamageTaken += (a, amount) => reports.Add((a, amount, 0));
        // Kill empties health without raising DamageTaken, so the list keeps only the two earlier
        // reports.
        victim.Kill();
        Assert.Equal(0, victim.Health);
        Assert.Equal(2, reports.Count);
    }

    #endregion

    #region Stats

    [Fact]
    public void CalculateStatsBuildsTheSheetFromAttributesLevelBuffsAndGear()
    {
        ItemDatabaseFromData();
        var attributes = new CharacterAttributes { Strength = 10, Magic = 4, Defence = 4, Dexterity = 7, Vitality = 3, Recovery = 2 };
        var buff = new ArmorNotingBuff();
        var stats = new CharacterStats();
        EquipableItem sword = ItemDatabase.GetEquipable(1), tunic = ItemDatabase.GetEquipable(4), shield = ItemDatabase.GetEquipable(6);

        // Both runs must leave the same values, so each call rebuilds the sheet rather than adding
        // to it. The buff sees Armor 25 and the final armor is 25+7+10+5, so buffs apply before
        // the last 10 and 5 are added.
        for (int i = 0; i < 2; i++)
            RPGUtils.CalculateStats(stats, attributes, 5, 100, 50, 5, 50, new List<Buff> { buff }, sword, null, tunic, shield);

        Assert.Equal(25, buff.armorSeen);
        Assert.Equal(15, stats.AttackPower);
        Assert.Equal(9, stats.SpellPower);
        Assert.Equal(25 + 7 + 10 + 5, stats.Armor);
        Assert.Equal(45, stats.MagicResistance);
        Assert.Equal(230, stats.MaxHealth);
        Assert.Equal(115, stats.MaxEnergy);
        Assert.Equal(4, stats.HealthRegenRate);
        Assert.Equal(4, stats.EnergyRegenRate);
        Assert.Equal(8, stats.CriticalChance);
        Assert.Equal(53, stats.CriticalDamage);
        Assert.Equal((8, 12), (stats.PhysicalDamage.min, stats.PhysicalDamage.max));
        // Without a shield the next test gets a block reduction of 10, so the shield here adds 40.
        Assert.Equal(10 + 40, stats.BlockReduction);
        Assert.Equal(1f, stats.DamageMultiplier);
    }

    [Fact]
    public void CalculateStatsTakesTheDamageRangeOfTheLastWeaponAndGivesAtLeastOneCriticalPoint()
    {
        ItemDatabaseFromData();
        var stats = new CharacterStats();
        var attributes = new CharacterAttributes { Dexterity = 0 };

        // This overload takes a list of weapons, with the sword first and the fists last, and
        // accepts null buffs. Dexterity 0 still gives 1 critical chance and 1 critical damage.
        RPGUtils.CalculateStats(stats, attributes, 1, 100, 50, 0, 0, null, new List<EquipableItem> { ItemDatabase.GetEquipable(1), ItemDatabase.FistsItem });

        Assert.Equal((1, 3), (stats.PhysicalDamage.min, stats.PhysicalDamage.max));
        Assert.Equal(10, stats.BlockReduction);
        Assert.Equal(1, stats.CriticalChance);
        Assert.Equal(1, stats.CriticalDamage);
    }

    #endregion

    #region Damage

    /// <summary>50 physical against 20% and 10 fire against 50%, doubled: 90.</summary>
    static (TestCharacter attacker, TestCharacter defender) Duel()
    {
        TestCharacter attacker = NewCharacter(Faction.Player);
        attacker.stats.PhysicalDamage = new IntRange { min = 20, max = 20 };
        attacker.stats.AttackPower = 15;
        attacker.stats.FireDamage = 10;
        attacker.stats.DamageMultiplier = 2f;
        TestCharacter defender = NewCharacter(Faction.Bandit);
        defender.stats.Armor = 125;
        defender.stats.MagicResistance = 125;
        defender.stats.FireResistance = 30;
        return (attacker, defender);
    }

    [Fact]
    public void StandardDamageReducesEachPartMultipliesAndRollsCriticals()
    {
        var (attacker, defender) = Duel();

        // Worked: 40 physical plus 5 fire gives 45, times 2 gives 90, and that is taken off 500
        // health for 410. Forcing a critical with CriticalDamage 50 adds half: 135, leaving 275.
        // The damage is both returned and applied to the defender.
        RPGUtils.CalculateStandardDamage(defender, attacker, Hit(AttackDirection.Front), out int damage, out bool critical);
        Assert.Equal((90, false), (damage, critical));
        Assert.Equal(410, defender.Health);

        attacker.stats.CriticalChance = 100;
        attacker.stats.CriticalDamage = 50;
        RPGUtils.CalculateStandardDamage(defender, attacker, Hit(AttackDirection.Front), out damage, out critical);
        Assert.Equal((135, true), (damage, critical));
        Assert.Equal(275, defender.Health);
    }

    [Fact]
    public void BlockingStopsOnlyBlockableHitsFromTheFrontOrFlank()
    {
        var (attacker, defender) = Duel();
        defender.IsBlocking = true;
        defender.stats.BlockReduction = 50;
        var results = new List<int>();

        // BlockReduction 50 halves 90 to 45 only for blockable hits from the front or flank. A
        // back hit or an unblockable front hit takes the full 90, as does any hit once IsBlocking
        // is off.
        foreach (AttackHitInfo hit in new[] { Hit(AttackDirection.Front), Hit(AttackDirection.Flank), Hit(AttackDirection.Back), Hit(AttackDirection.Front, canBeBlocked: false) })
        {
            RPGUtils.CalculateStandardDamage(defender, attacker, hit, out int damage, out _);
            results.Add(damage);
        }
        defender.IsBlocking = false;
        RPGUtils.CalculateStandardDamage(defender, attacker, Hit(AttackDirection.Front), out int unblocked, out _);

        Assert.Equal(new[] { 45, 45, 90, 90 }, results);
        Assert.Equal(90, unblocked);
    }

    [Fact]
    public void ReductionIsAtLeastOnePercentAtMostTheMaximumAndDamageAtLeastOneBeforeTheMultiplier()
    {
        TestCharacter attacker = NewCharacter(Faction.Player);
        attacker.stats.PhysicalDamage = new IntRange { min = 100, max = 100 };
        TestCharacter bare = NewCharacter(Faction.Bandit);
        TestCharacter armored = NewCharacter(Faction.Bandit);
        armored.stats.Armor = 10000;
        armored.maxDamageReduction = 50;

        // Back hits keep blocking out of the results. With no armor, the minimum 1% reduction
        // still turns 100 into 99. Armor 10000 is capped at maxDamageReduction 50, giving 50.
        RPGUtils.CalculateStandardDamage(bare, attacker, Hit(AttackDirection.Back), out int againstBare, out _);
        RPGUtils.CalculateStandardDamage(armored, attacker, Hit(AttackDirection.Back), out int againstArmored, out _);
        attacker.stats.PhysicalDamage = new IntRange();
        attacker.stats.DamageMultiplier = 3f;
        // An empty damage range is raised to 1 before the multiplier of 3 applies, giving 3.
        RPGUtils.CalculateStandardDamage(bare, attacker, Hit(AttackDirection.Back), out int weakest, out _);

        Assert.Equal(99, againstBare);
        Assert.Equal(50, againstArmored);
        Assert.Equal(3, weakest);
    }

    [Fact]
    public void OverrideDamageUsesOnlyTheNamedTypeAndElement()
    {
        var (attacker, defender) = Duel();
        attacker.stats.DamageMultiplier = 1f;

        // Only the named magical type and fire element count here; the attacker's physical range,
        // attack power and own fire stat are ignored. 40 fire against the 50% fire reduction from
        // the Duel summary gives 20 at multiplier 1.
        RPGUtils.CalculateStandardDamage(defender, attacker, Hit(AttackDirection.Front), AttackType.Magical, 0, ElementalDamage.Fire, 40, out int damage, out _);

        Assert.Equal(20, damage);
    }

    #endregion

    #region Factions

    [Fact]
    public void FactionChecksFollowTheDataFile()
    {
        TestCharacter player = NewCharacter(Faction.Player), companion = NewCharacter(Faction.Companion);
        TestCharacter bandit = NewCharacter(Faction.Bandit), otherBandit = NewCharacter(Faction.Bandit), deer = NewCharacter(Faction.Prey);

        // Enemy checks hold both ways, same-faction characters are allies, and prey is neutral to
        // the player yet may still be damaged. An ally cannot be damaged, and a null character
        // makes both checks false.
        Assert.True(RPGUtils.AreCharactersEnemies(player, bandit));
        Assert.True(RPGUtils.AreCharactersEnemies(bandit, player));
        Assert.True(RPGUtils.AreCharactersAllies(player, companion));
        Assert.True(RPGUtils.AreCharactersAllies(bandit, otherBandit));
        Assert.True(RPGUtils.AreCharactersNeutral(player, deer));
        Assert.False(RPGUtils.AreCharactersNeutral(player, bandit));
        Assert.True(FactionUtils.IsPrey(deer.Faction));

        Assert.True(RPGUtils.IsAllowedToDoDamage(player, bandit));
        Assert.True(RPGUtils.IsAllowedToDoDamage(player, deer));
        Assert.False(RPGUtils.IsAllowedToDoDamage(player, companion));
        Assert.False(RPGUtils.IsAllowedToDoDamage(player, null));
        Assert.False(RPGUtils.AreCharactersEnemies(null, bandit));
    }

    #endregion

    #region Items

    [Fact]
    public void ItemDatabaseHandsOutSharedDefinitionsFromTheDataFileReadyToUse()
    {
        ItemDatabaseFromData();

        Assert.True(ItemDatabase.FistsItem.IsFists);
        Assert.Equal("Health Potion", ItemDatabase.HealthPotionItem.displayName);
        Assert.Equal(50, ItemDatabase.EnergyPotionItem.energy);
        // Assert.Same shows the lookup returns the same instance as HealthPotionItem, so
        // definitions are shared and not copied. Id 99 exists in neither list.
        Assert.Same(ItemDatabase.HealthPotionItem, ItemDatabase.GetUsable(ItemDatabase.HealthPotionItemID));
        Assert.Equal(-6f, ItemDatabase.HealthPotionItem.LastUseTime);
        Assert.True(ItemDatabase.GetEquipable(6).IsShield);
        Assert.Null(ItemDatabase.GetUsable(99));
        Assert.False(ItemDatabase.HasEquipable(99));
        Assert.True(ItemDatabase.HasUsable(4));
    }

    [Fact]
    public void ItemDatabaseKeepsTheFirstOfRepeatedIdsAndTheFirstDatabase()
    {
        var asset = ScriptableObject.CreateInstance<ItemDatabaseAsset>();
        asset.usableItems = new List<UsableItem> { new UsableItem { id = 3, name = "first" }, new UsableItem { id = 3, name = "second" } };
        asset.equipableItems = new List<EquipableItem> { new EquipableItem { id = 3, name = "first" }, new EquipableItem { id = 3, name = "second" } };
        AddAwake<ItemDatabase>("ItemDatabase", ("m_databaseAsset", asset));

        ItemDatabase second = AddAwake<ItemDatabase>("ItemDatabase 2", ("m_databaseAsset", Resources.Load<ItemDatabaseAsset>("Data/item_database")));
        // One frame is enough for the second database to be destroyed. Unity's overloaded ==
        // reports a destroyed object as equal to null, and lookups keep the first database's data,
        // including the first entry for id 3.
        Frames(1);

        Assert.Equal("first", ItemDatabase.GetUsable(3).name);
        Assert.Equal("first", ItemDatabase.GetEquipable(3).name);
        Assert.True(second == null);
    }

    [Fact]
    public void ContainerStacksSpillsSwapsAndEmpties()
    {
        ItemDatabaseFromData();
        ItemContainer chest = Container(2, 2);
        var changes = new List<(ItemType, int, int, int)>();
        chest.SlotChanged += (type, id, page, slot) => changes.Add((type, id, page, slot));

        // With 2 pages of 2 slots, 20 of usable 0 fills slot (0,0) to 15 and puts 5 in (0,1),
        // leaving nothing over. The equipable takes (1,0). Then 23 of usable 1 puts 15 in (1,1)
        // and returns the 8 that do not fit, so the chest is full. Each filled slot raises one
        // SlotChanged event.
        Assert.Equal(0, chest.AddUsableItem(0, 20));
        Assert.True(chest.AddEquipableItem(1));
        Assert.Equal(8, chest.AddUsableItem(1, 23));
        Assert.True(chest.IsFull);
        Assert.False(chest.AddEquipableItem(2));
        Assert.Equal((15, 5), (chest.Pages[0].items[0].stackSize, chest.Pages[0].items[1].stackSize));
        Assert.Equal((ItemType.Equipable, 1, 1), (chest.Pages[1].items[0].itemType, chest.Pages[1].items[0].id, chest.Pages[1].items[0].stackSize));
        Assert.Equal(new[] { (ItemType.Usable, 0, 0, 0), (ItemType.Usable, 0, 0, 1), (ItemType.Equipable, 1, 1, 0), (ItemType.Usable, 1, 1, 1) }, changes);

        // Three more of usable 0 top up the partial stack in (0,1), 5 to 8, because (0,0) is
        // already at 15.
        Assert.Equal(0, chest.AddUsableItem(0, 3));
        Assert.Equal(8, chest.Pages[0].items[1].stackSize);
        // After the swap, page 1 holds the usable stack of 15 in slot 0 and the equipable in slot
        // 1.
        chest.SwapSlots(ItemType.Equipable, 1, 0, 1);
        Assert.Equal((1, 15), (chest.Pages[1].items[0].id, chest.Pages[1].items[0].stackSize));
        Assert.Equal((ItemType.Equipable, 1), (chest.Pages[1].items[1].itemType, chest.Pages[1].items[1].id));

        changes.Clear();
        // Slot (1,1) now holds an equipable, so destroying it as a usable changes nothing and
        // raises no event.
        chest.DestroyItem(ItemType.Usable, 1, 1);
        Assert.Equal(1, chest.Pages[1].items[1].id);
        chest.DestroyItem(ItemType.Equipable, 1, 1);
        chest.DestroyItem(ItemType.Usable, 1, 0);
        chest.DestroyItem(ItemType.Usable, 0, 0);
        // Destroying an emptied slot again changes nothing.
        chest.DestroyItem(ItemType.Usable, 0, 0);
        Assert.False(chest.IsEmpty);
        Assert.False(chest.IsFull);
        chest.DestroyItem(ItemType.Usable, 0, 1);
        Assert.True(chest.IsEmpty);
        Assert.Equal((ItemType.Usable, -1, 0, 1), changes[changes.Count - 1]);
        // Four events remain: three empties before the repeat destroy and the final empty of
        // (0,1). The mismatched and repeated calls raised none.
        Assert.Equal(4, changes.Count);
    }

    [Fact]
    public void ContainerSavesSlotsByPageTimesSizePlusSlotAndLoadsThemBack()
    {
        ItemDatabaseFromData();
        ItemContainer chest = Container(2, 3);
        chest.AddEquipableItem(ItemDatabase.GetEquipable(4), 1, 2);
        chest.AddUsableItem(ItemDatabase.GetUsable(2), 4, 0, 1);

        // Slots are saved flat at page times slot count plus slot. With 3 slots per page, page 1
        // slot 2 lands at 5 and page 0 slot 1 at 1, six entries in all.
        var saved = (ItemContainerSaveData)chest.Save(SavePass.Active);

        Assert.Equal(SavePass.Active, saved.savePass);
        Assert.Equal((2, 2, 6), (saved.pageCount, saved.occupiedSlots, saved.items.Length));
        Assert.Equal((ItemType.Equipable, 4), (saved.items[1 * 3 + 2].itemType, saved.items[1 * 3 + 2].id));
        Assert.Equal((2, 4), (saved.items[1].id, saved.items[1].stackSize));

        ItemContainer other = Container(1, 3);
        other.AddUsableItem(0, 45);
        // Raising pageCount to 3 makes the load grow the container to 3 pages. The loaded data
        // replaces the stack of 45 that was there, so (0,0) reads -1, and the extra page starts
        // empty.
        saved.pageCount = 3;
        other.Load(saved);

        Assert.Equal(3, other.Pages.Count);
        Assert.Equal((2, 4), (other.Pages[0].items[1].id, other.Pages[0].items[1].stackSize));
        Assert.Equal(4, other.Pages[1].items[2].id);
        Assert.Equal(-1, other.Pages[2].items[0].id);
        Assert.Equal(-1, other.Pages[0].items[0].id);
        Assert.False(other.IsFull);
    }

    #endregion
}
