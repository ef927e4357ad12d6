using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Shared stat, combat and faction formulas. Every reduction value here is a percentage, and every
/// damage value is a whole number truncated toward zero.
/// </summary>
public static class RPGUtils
{
    public const int START_LEVEL_UP_COST = 100;

    /// <summary>
    /// Cached across all callers. It stays null if the asset is missing, and then the load is
    /// retried on every access.
    /// </summary>
    private static FactionSettings m_factionSettings;

    /// <summary>
    /// Loaded lazily on first use, so the asset is only required once faction checks are made.
    /// </summary>
    private static FactionSettings FactionSettings
    {
        get
        {
            if (m_factionSettings == null)
            {
                // Load faction settings from Resources
                m_factionSettings = Resources.Load<FactionSettings>("Data/faction_settings");
            }
            return m_factionSettings;
        }
    }

    #region Stats

    /// <summary>
    /// Calculates the final stats using the arguements given.
    /// </summary>
    /// <param name="stats">A reference to the character's stats.</param>
    /// <param name="attributes">The character's current attribute values.</param>
    /// <param name="level">The current level of the character.</param>
    /// <param name="startHealth">The starting health of the character.</param>
    /// <param name="startEnergy">The starting energy of the character.</param>
    /// <param name="startCriticalChance">The starting critical chance of the character.</param>
    /// <param name="startCriticalDamage">The starting critical damage multiplier of the character.</param>
    /// <param name="buffs">An array of buffs to add to the final stats after the main stats are added.</param>
    /// <param name="equipment">The current equipment of the character that will add to the final stats.</param>
    public static void CalculateStats(CharacterStats stats, CharacterAttributes attributes, int level, int startHealth, int startEnergy, int startCriticalChance, int startCriticalDamage, List<Buff> buffs, params EquipableItem[] equipment)
    {
        // Reset first so that buffs and items add to a clean sheet; without it, repeated
        // recalculations would keep stacking bonuses.
        stats.Reset();

        // Order matters: core stats are assigned, then buffs are applied, then gear is added on
        // top. Buffs therefore see only the attribute-based values, not the gear bonuses.
        CalculateCoreStats(stats, attributes, level, startHealth, startEnergy, startCriticalChance, startCriticalDamage);

        // Add buffs
        if (buffs != null)
        {
            foreach (var buff in buffs)
                buff.Apply(stats);
        }

        // Add item stats
        foreach (var item in equipment)
        {
            // Empty equipment slots are passed as null and are skipped.
            if (item != null)
                ApplyItemStats(stats, item);
        }
    }

    /// <summary>
    /// Calculates the final stats using the arguements given.
    /// </summary>
    /// <param name="stats">A reference to the character's stats.</param>
    /// <param name="attributes">The character's current attribute values.</param>
    /// <param name="level">The current level of the character.</param>
    /// <param name="startHealth">The starting health of the character.</param>
    /// <param name="startEnergy">The starting energy of the character.</param>
    /// <param name="startCriticalChance">The starting critical chance of the character.</param>
    /// <param name="startCriticalDamage">The starting critical damage multiplier of the character.</param>
    /// <param name="buffs">An list of buffs to add to the final stats after the main stats are added.</param>
    /// <param name="equipment">The current equipment of the character that will add to the final stats.</param>
    public static void CalculateStats(CharacterStats stats, CharacterAttributes attributes, int level, int startHealth, int startEnergy, int startCriticalChance, int startCriticalDamage, List<Buff> buffs, List<EquipableItem> equipment)
    {
        // Same pipeline as the array overload, but a null equipment list is also allowed.
        stats.Reset();

        CalculateCoreStats(stats, attributes, level, startHealth, startEnergy, startCriticalChance, startCriticalDamage);

        // Add buffs
        if (buffs != null)
        {
            foreach (var buff in buffs)
                buff.Apply(stats);
        }

        // Add item stats
        if (equipment != null)
        {
            foreach (var item in equipment)
            {
                if (item != null)
                    ApplyItemStats(stats, item);
            }
        }
    }

    /// <summary>
    /// Calculates the core stats of a character based on the attributes given.
    /// </summary>
    /// <param name="stats">A reference to the character's stats.</param>
    /// <param name="attributes">The character's current attribute values.</param>
    /// <param name="level">The current level of the character.</param>
    /// <param name="startHealth">The starting health of the character.</param>
    /// <param name="startEnergy">The starting energy of the character.</param>
    /// <param name="startCriticalChance">The starting critical chance of the character.</param>
    /// <param name="startCriticalDamage">The starting critical damage multiplier of the character.</param>
    private static void CalculateCoreStats(CharacterStats stats, CharacterAttributes attributes, int level, int startHealth, int startEnergy, int startCriticalChance, int startCriticalDamage)
    {
        // Core stats are assigned rather than added, so this must run right after Reset. Example:
        // Strength 10 at level 5 gives AttackPower 15.
        stats.AttackPower = attributes.Strength + level;
        stats.SpellPower = attributes.Magic + level;
        stats.Armor = (attributes.Defence * 5) + level;
        // Defence 4 at level 5 gives Armor 25 and MagicResistance 45.
        stats.MagicResistance = (attributes.Defence * 5) + (level * 5);
        // Example: startHealth 100, Vitality 3, level 2 gives 100 + 30 + 40 = 170.
        stats.MaxHealth = startHealth + (attributes.Vitality * 10) + (level * 20);
        stats.MaxEnergy = startEnergy + (attributes.Vitality * 5) + (level * 10);
        stats.HealthRegenRate = attributes.Recovery * 2;
        stats.EnergyRegenRate = attributes.Recovery * 2;
        // Half of Dexterity, truncated, with a floor of 1. Dexterity 0 or 1 still gives +1, and
        // Dexterity 7 gives +3.
        stats.CriticalChance = startCriticalChance + Mathf.Max((int)(attributes.Dexterity * 0.5f), 1);
        stats.CriticalDamage = startCriticalDamage + Mathf.Max((int)(attributes.Dexterity * 0.5f), 1);
    }

    /// <summary>
    /// Applies the given item's stats to the character's stats.
    /// </summary>
    /// <param name="stats">A reference to the character's stats.</param>
    /// <param name="item">The item to add to the final stats.</param>
    private static void ApplyItemStats(CharacterStats stats, EquipableItem item)
    {
        // Weapon and fist damage ranges are assigned, not added. With several such items, the last
        // one in the equipment order decides the range.
        if (item.IsWeapon || item.IsFists)
        {
            stats.PhysicalDamage = item.physicalDamage;
            stats.MagicalDamage = item.magicalDamage;
        }

        // Add block reduction
        if (item.IsShield || item.IsWeapon)
            stats.BlockReduction += item.blockReduction;

        // Add elemental damage and resistance
        stats.FireDamage += item.fireDamage;
        // Everything from here on accumulates across all equipped items.
        stats.IceDamage += item.iceDamage;
        stats.EarthDamage += item.earthDamage;
        stats.LightningDamage += item.lightningDamage;
        stats.FireResistance += item.fireResistance;
        stats.IceResistance += item.iceResistance;
        stats.EarthResistance += item.earthResistance;
        stats.LightningResistance += item.lightningResistance;
        stats.StunResistance += item.stunResistance;
        stats.StaggerResistance += item.staggerResistance;
        stats.PoisonResistance += item.poisonResistance;

        // Add std stats
        stats.AttackPower += item.attackPower;
        stats.AttackSpeed += item.attackSpeed;
        stats.SpellPower += item.spellPower;
        stats.Armor += item.armor;
        stats.MagicResistance += item.magicResistance;
        stats.HealthRegenRate += item.healthRegeneration;
        stats.EnergyRegenRate += item.energyRegeneration;
        stats.LifeOnHit += item.lifeOnHit;
        stats.MaxHealth += item.healthBonus;
        stats.MaxEnergy += item.energyBonus;
        stats.CriticalDamage += item.criticalDamage;
        stats.CriticalChance += item.criticalChance;
        stats.StaggerChance += item.staggerChance;
    }

    #endregion

    #region Combat

    #region Damage

    /// <summary>
    /// Uses RPG damage calculatations and applies the damage to the defender
    /// </summary>
    /// <param name="defender">The character who will take the damage</param>
    /// <param name="attacker">The character inflicting the damage</param>
    /// <param name="hitInfo">Static information about the attack</param>
    /// <param name="finalDamage">The damage that was calculated and inflicted upon the defender</param>
    /// <param name="isCritical">Whether or not the attack was a critical hit</param>
    public static void CalculateStandardDamage(Character defender, Character attacker, AttackHitInfo hitInfo, out int finalDamage, out bool isCritical)
    {
        // Each damage type uses the attacker's current stats. Physical and magical values come
        // from the attacker's damage ranges through GetRandomValue.
        int pdamage = FORMULA_PhysicalDamage(attacker);
        int mdamage = FORMULA_MagicalDamage(attacker);
        int fdamage = FORMULA_ElementalDamage(attacker, ElementalDamage.Fire);
        int idamage = FORMULA_ElementalDamage(attacker, ElementalDamage.Ice);
        int edamage = FORMULA_ElementalDamage(attacker, ElementalDamage.Earth);
        int ldamage = FORMULA_ElementalDamage(attacker, ElementalDamage.Lightning);

        // Reductions are percentages, each at least 1 and at most the defender's
        // MaxDamageReduction.
        int preduction = FORMULA_PhysicalReduction(defender);
        int mreduction = FORMULA_MagicalReduction(defender);
        int freduction = FORMULA_ElementalReduction(defender, ElementalDamage.Fire);
        int ireduction = FORMULA_ElementalReduction(defender, ElementalDamage.Ice);
        int ereduction = FORMULA_ElementalReduction(defender, ElementalDamage.Earth);
        int lreduction = FORMULA_ElementalReduction(defender, ElementalDamage.Lightning);

        finalDamage = 0;

        //Add up physical damage types
        finalDamage += (int)Mathf.Max((pdamage) * ((100.0f - preduction) / 100.0f), 0);

        //Now add up magical damage types
        finalDamage += (int)Mathf.Max(mdamage * ((100.0f - mreduction) / 100.0f), 0);
        finalDamage += (int)Mathf.Max(fdamage * ((100.0f - freduction) / 100.0f), 0);
        finalDamage += (int)Mathf.Max(idamage * ((100.0f - ireduction) / 100.0f), 0);
        finalDamage += (int)Mathf.Max(edamage * ((100.0f - ereduction) / 100.0f), 0);
        finalDamage += (int)Mathf.Max(ldamage * ((100.0f - lreduction) / 100.0f), 0);
        // The minimum of 1 is applied before the multiplier and the critical roll. A
        // DamageMultiplier below 1 can still truncate the result to 0.
        finalDamage = Mathf.Max(finalDamage, 1);
        finalDamage = (int)(finalDamage * attacker.Stats.DamageMultiplier);
        // The critical bonus is added before blocking, so a block reduces the boosted value.
        isCritical = ApplyCriticalChance(attacker, ref finalDamage);

        // See if the defender is able to block
        if (defender.IsBlocking && hitInfo.canBeBlocked && (hitInfo.direction == AttackDirection.Front || hitInfo.direction == AttackDirection.Flank))
            finalDamage = (int)Mathf.Max(finalDamage - ((defender.Stats.BlockReduction / 100.0f) * finalDamage), 1.0f);

        defender.TakeDamage(attacker, finalDamage);
    }

    /// <summary>
    /// Uses RPG damage calculatations and applies the damage to the defender. This method skips the RNG portion of the physical and damage value calcuations and uses the override values instead.
    /// </summary>
    /// <param name="defender">The character who will take the damage</param>
    /// <param name="attacker">The character inflicting the damage</param>
    /// <param name="hitInfo">Static information about the attack</param>
    /// <param name="finalDamage">The damage that was calculated and inflicted upon the defender</param>
    /// <param name="isCritical">Whether or not the attack was a critical hit</param>
    public static void CalculateStandardDamage(Character defender, Character attacker, AttackHitInfo hitInfo, AttackType? attackType, int stdDamageOverride, ElementalDamage? element, int elemDamageOverride, out int finalDamage, out bool isCritical)
    {
        // Only the type named by attackType gets the override, and the weapon range is not used. A
        // null attackType and a null element leave every term at 0, and the result then falls back
        // to the minimum of 1.
        int pdamage = attackType.HasValue && attackType.Value == AttackType.Physical ? FORMULA_PhysicalDamage(attacker, stdDamageOverride) : 0;
        int mdamage = attackType.HasValue && attackType.Value == AttackType.Magical ? FORMULA_MagicalDamage(attacker, stdDamageOverride) : 0;
        // The override replaces the attacker's gear elemental damage entirely. Elements other than
        // the chosen one contribute nothing.
        int fdamage = element.HasValue && element.Value == ElementalDamage.Fire ? FORMULA_ElementalDamage(attacker, elemDamageOverride) : 0;
        int idamage = element.HasValue && element.Value == ElementalDamage.Ice ? FORMULA_ElementalDamage(attacker, elemDamageOverride) : 0;
        int edamage = element.HasValue && element.Value == ElementalDamage.Earth ? FORMULA_ElementalDamage(attacker, elemDamageOverride) : 0;
        int ldamage = element.HasValue && element.Value == ElementalDamage.Lightning ? FORMULA_ElementalDamage(attacker, elemDamageOverride) : 0;

        int preduction = FORMULA_PhysicalReduction(defender);
        int mreduction = FORMULA_MagicalReduction(defender);
        int freduction = FORMULA_ElementalReduction(defender, ElementalDamage.Fire);
        int ireduction = FORMULA_ElementalReduction(defender, ElementalDamage.Ice);
        int ereduction = FORMULA_ElementalReduction(defender, ElementalDamage.Earth);
        int lreduction = FORMULA_ElementalReduction(defender, ElementalDamage.Lightning);

        finalDamage = 0;

        //Add up physical damage types
        finalDamage += (int)Mathf.Max((pdamage) * ((100.0f - preduction) / 100.0f), 0);

        //Now add up magical damage types
        finalDamage += (int)Mathf.Max(mdamage * ((100.0f - mreduction) / 100.0f), 0);
        finalDamage += (int)Mathf.Max(fdamage * ((100.0f - freduction) / 100.0f), 0);
        finalDamage += (int)Mathf.Max(idamage * ((100.0f - ireduction) / 100.0f), 0);
        finalDamage += (int)Mathf.Max(edamage * ((100.0f - ereduction) / 100.0f), 0);
        finalDamage += (int)Mathf.Max(ldamage * ((100.0f - lreduction) / 100.0f), 0);
        finalDamage = Mathf.Max(finalDamage, 1);
        finalDamage = (int)(finalDamage * attacker.Stats.DamageMultiplier);
        isCritical = ApplyCriticalChance(attacker, ref finalDamage);

        // See if the defender is able to block
        if (defender.IsBlocking && hitInfo.canBeBlocked && (hitInfo.direction == AttackDirection.Front || hitInfo.direction == AttackDirection.Flank))
            finalDamage = (int)Mathf.Max(finalDamage - ((defender.Stats.BlockReduction / 100.0f) * finalDamage), 1.0f);

        defender.TakeDamage(attacker, finalDamage);
    }

    /// <summary>
    /// Uses RPG damage calculatations and applies the damage to the defender. This method adds the skill damage to the attacker's damage before calculating the RPG damage formulas.
    /// </summary>
    /// <param name="defender">The character who will take the damage</param>
    /// <param name="attacker">The character inflicting the damage</param>
    /// <param name="skillType">The skill's attack type</param>
    /// <param name="stdSkillDamage">The skill's base physical/magical value</param>
    /// <param name="skillElement">The skill's elemental type</param>
    /// <param name="elemSkillDamage">The skill's base elemental value</param>
    /// <param name="finalDamage">The damage that was calculated and inflicted upon the defender</param>
    /// <param name="isCritical">Whether or not the attack was a critical hit</param>
    public static void CalculateSkillDamage(Character defender, Character attacker, AttackType? skillType, int stdSkillDamage, ElementalDamage? skillElement, int elemSkillDamage, out int finalDamage, out bool isCritical)
    {
        // The attacker's normal damage of every type is still counted, and the skill's values are
        // added on top of the matching type.
        int pdamage = FORMULA_PhysicalDamage(attacker);
        int mdamage = FORMULA_MagicalDamage(attacker);
        int fdamage = FORMULA_ElementalDamage(attacker, ElementalDamage.Fire);
        int idamage = FORMULA_ElementalDamage(attacker, ElementalDamage.Ice);
        int edamage = FORMULA_ElementalDamage(attacker, ElementalDamage.Earth);
        int ldamage = FORMULA_ElementalDamage(attacker, ElementalDamage.Lightning);
        // Skill values are scaled by the same AttackPower or SpellPower as the attacker's own
        // damage.
        int rpdamage = skillType.HasValue && skillType.Value == AttackType.Physical ? FORMULA_PhysicalDamage(attacker, stdSkillDamage) : 0;
        int rmdamage = skillType.HasValue && skillType.Value == AttackType.Magical ? FORMULA_MagicalDamage(attacker, stdSkillDamage) : 0;
        int rfdamage = skillElement.HasValue && skillElement.Value == ElementalDamage.Fire ? FORMULA_ElementalDamage(attacker, elemSkillDamage) : 0;
        int ridamage = skillElement.HasValue && skillElement.Value == ElementalDamage.Ice ? FORMULA_ElementalDamage(attacker, elemSkillDamage) : 0;
        int redamage = skillElement.HasValue && skillElement.Value == ElementalDamage.Earth ? FORMULA_ElementalDamage(attacker, elemSkillDamage) : 0;
        int rldamage = skillElement.HasValue && skillElement.Value == ElementalDamage.Lightning ? FORMULA_ElementalDamage(attacker, elemSkillDamage) : 0;

        int preduction = FORMULA_PhysicalReduction(defender);
        int mreduction = FORMULA_MagicalReduction(defender);
        int freduction = FORMULA_ElementalReduction(defender, ElementalDamage.Fire);
        int ireduction = FORMULA_ElementalReduction(defender, ElementalDamage.Ice);
        int ereduction = FORMULA_ElementalReduction(defender, ElementalDamage.Earth);
        int lreduction = FORMULA_ElementalReduction(defender, ElementalDamage.Lightning);

        // Sums are formed before the reductions are applied, so each type is truncated once.
        pdamage += rpdamage;
        mdamage += rmdamage;
        fdamage += rfdamage;
        idamage += ridamage;
        edamage += redamage;
        ldamage += rldamage;

        finalDamage = 0;

        //Add up physical damage types
        finalDamage += (int)Mathf.Max((pdamage) * ((100.0f - preduction) / 100.0f), 0);

        //Now add up magical damage types
        finalDamage += (int)Mathf.Max(mdamage * ((100.0f - mreduction) / 100.0f), 0);
        finalDamage += (int)Mathf.Max(fdamage * ((100.0f - freduction) / 100.0f), 0);
        finalDamage += (int)Mathf.Max(idamage * ((100.0f - ireduction) / 100.0f), 0);
        finalDamage += (int)Mathf.Max(edamage * ((100.0f - ereduction) / 100.0f), 0);
        finalDamage += (int)Mathf.Max(ldamage * ((100.0f - lreduction) / 100.0f), 0);
        finalDamage = Mathf.Max(finalDamage, 1);
        finalDamage = (int)(finalDamage * attacker.Stats.DamageMultiplier);
        // Blocking is not checked on this path, so skill damage ignores defender.IsBlocking and
        // hit direction.
        isCritical = ApplyCriticalChance(attacker, ref finalDamage);

        defender.TakeDamage(attacker, finalDamage);
    }

    /// <summary>
    /// Reduces the given status effect damage by the defender's matching resistance and applies it to the defender.
    /// </summary>
    /// <param name="defender">The character who will take the damage</param>
    /// <param name="attacker">The character inflicting the damage</param>
    /// <param name="statusEffect">The status effect being applied</param>
    /// <param name="damage">The status effect damage before reduction</param>
    /// <param name="finalDamage">The damage that was calculated and inflicted upon the defender</param>
    public static void CalculateStatusEffectDamage(Character defender, Character attacker, StatusEffect statusEffect, int damage, out int finalDamage)
    {
        // The result is at least 1, so every status tick deals at least 1 damage.
        int reduction = FORMULA_StatusEffectReduction(defender, statusEffect);

        // Example: 40 damage against a 4% reduction gives 38.
        finalDamage = (int)(damage * ((100.0f - reduction) / 100.0f));
        finalDamage = Mathf.Max(finalDamage, 1);

        defender.TakeDamage(attacker, finalDamage);
    }

    /// <param name="attacker">The attacking character who will attempt to land a critical hit on the defender.</param>
    /// <param name="damage">The damage calculated as a result of the attack</param>
    /// <returns>Whether or not the attack landed a critcal hit</returns>
    private static bool ApplyCriticalChance(Character attacker, ref int damage)
    {
        // Check for a critical hit
        if (UnityEngine.Random.Range(0, 100) < attacker.Stats.CriticalChance)
        {
            // CriticalDamage is a percentage bonus. With 60 damage and CriticalDamage 50, the
            // result is 90.
            damage += (int)(damage * (attacker.Stats.CriticalDamage / 100.0f));
            return true;
        }

        return false;
    }

    /// <param name="character">The attacking character who's physical damage will be used to calculate a new physical damage value.</param>
    /// <returns>The calculated physical damage based on the character's weapon damage and physical damage.</returns>
    public static int FORMULA_PhysicalDamage(Character character)
    {
        int damage = GetCharacterDamage(character, AttackType.Physical);
        // Each point of AttackPower adds 10% of the base damage. Base 20 with AttackPower 15 gives
        // 20 + 30 = 50.
        return damage + (int)(damage * (character.Stats.AttackPower / 10.0f));
    }

    /// <summary>
    /// Uses a set damage value to calculate a new physical damage value with the attacking character's physical damage stat.
    /// </summary>
    /// <param name="character">The attacking character who's physical damage will be used in combination with the damage override to calculate a new physical damage value.</param>
    /// <param name="damageOverride">The physical damage value that will be used in combination with the attacking character's attack power to calculate a new physical damage value.</param>
    /// <returns>The calculated physical damage using the damage override.</returns>
    public static int FORMULA_PhysicalDamage(Character character, int damageOverride)
    {
        // Same scaling as the stat-based overload, applied to a fixed base instead of the weapon
        // range.
        return damageOverride + (int)(damageOverride * (character.Stats.AttackPower / 10.0f));
    }

    /// <summary>
    /// Uses a set damage value to calculate a new physical damage value with the attacking character's physical damage stat.
    /// </summary>
    /// <param name="attackPower">The attacking character's attack power that will be used in combination with the damage parameter to calculate a new physical damage value.</param>
    /// <param name="damage">The physical damage value that will be used in combination with the attack power parameter to calculate a new physical damage value.</param>
    /// <returns>The calculated physical damage using the damage parameter.</returns>
    public static int FORMULA_PhysicalDamage(int attackPower, int damage)
    {
        return damage + (int)(damage * (attackPower / 10.0f));
    }

    /// <param name="character">The defending character who's physical resistance stat will be used to calculate a new physical reduction value.</param>
    /// <returns>The calculated physical reduction value.</returns>
    public static int FORMULA_PhysicalReduction(Character character)
    {
        int resistance = GetCharacterResistance(character, AttackType.Physical);
        // Diminishing-returns curve: 100 armor gives 16%, 500 gives 50%, and it only approaches
        // 100% as armor grows. A resistance of -500 would divide by zero.
        int calculatedValue = (int)(resistance * 100.0f / (resistance + 500.0f));
        // Every defender gets at least 1% reduction, even with 0 armor.
        return Mathf.Clamp(calculatedValue, 1, character.MaxDamageReduction);
    }

    /// <summary>
    /// Uses a set physical resistance amount to calculate and clamp its value to the a new physical reduction value.
    /// </summary>
    /// <param name="resistance">The physical resistance value that will used to calculate a new physical reduction value.</param>
    /// <param name="maxDamageReduction">The character's maximum potential damage reduction that will be used to clamp the new physical reduction value.</param>
    /// <returns>The calculated physical reduction value using the resistance override.</returns>
    public static int FORMULA_PhysicalReduction(int resistance, int maxDamageReduction)
    {
        int calculatedValue = (int)(resistance * 100.0f / (resistance + 500.0f));
        return Mathf.Clamp(calculatedValue, 1, maxDamageReduction);
    }

    /// <param name="character">The attacking character who's magical damage will be used to calculate a new magical damage value.</param>
    /// <returns>The calculated magical damage based on the character's weapon damage and magical damage.</returns>
    public static int FORMULA_MagicalDamage(Character character)
    {
        int damage = GetCharacterDamage(character, AttackType.Magical);
        return damage + (int)(damage * (character.Stats.SpellPower / 10.0f));
    }

    /// <summary>
    /// Uses a set damage value to calculate a new magical damage value with the attacking character's magical damage stat.
    /// </summary>
    /// <param name="character">The attacking character who's magical damage will be used in combination with the damage override to calculate a new magical damage value.</param>
    /// <param name="damageOverride">The magical damage value that will be used in combination with the attacking character's spell power to calculate a new magical damage value.</param>
    /// <returns>The calculated magical damage using the damage override.</returns>
    public static int FORMULA_MagicalDamage(Character character, int damageOverride)
    {
        return damageOverride + (int)(damageOverride * (character.Stats.SpellPower / 10.0f));
    }

    /// <summary>
    /// Uses a set damage value to calculate a new magical damage value with the attacking character's magical damage stat.
    /// </summary>
    /// <param name="spellPower">The attacking character's spell power that will be used in combination with the damage parameter to calculate a new magical damage value.</param>
    /// <param name="damage">The magical damage value that will be used in combination with the spell power parameter to calculate a new magical damage value.</param>
    /// <returns>The calculated magical damage using the damage parameter.</returns>
    public static int FORMULA_MagicalDamage(int spellPower, int damage)
    {
        return damage + (int)(damage * (spellPower / 10.0f));
    }

    /// <param name="character">The defending character who's magical resistance stat will be used to calculate a new magical reduction value.</param>
    /// <returns>The calculated magical reduction value.</returns>
    public static int FORMULA_MagicalReduction(Character character)
    {
        int resistance = GetCharacterResistance(character, AttackType.Magical);
        // Same curve as physical reduction, driven by MagicResistance.
        int calculatedValue = (int)(resistance * 100.0f / (resistance + 500.0f));
        return Mathf.Clamp(calculatedValue, 1, character.MaxDamageReduction);
    }

    /// <summary>
    /// Uses a set magical resistance amount to calculate and clamp its value to the a new magical reduction value.
    /// </summary>
    /// <param name="resistance">The magical resistance value that will used to calculate a new magical reduction value.</param>
    /// <param name="maxDamageReduction">The character's maximum potential damage reduction that will be used to clamp the new magical reduction value.</param>
    /// <returns>The calculated magical reduction value using the resistance override.</returns>
    public static int FORMULA_MagicalReduction(int resistance, int maxDamageReduction)
    {
        int calculatedValue = (int)(resistance * 100.0f / (resistance + 500.0f));
        return Mathf.Clamp(calculatedValue, 1, maxDamageReduction);
    }

    /// <param name="character">The attacking character who's elemental damage will be used to calculate a new elemental damage value.</param>
    /// <param name="element">The specific elemental type to retrieve the damage value for.</param>
    /// <returns>The calculated elemental damage based on the character's weapon elemental damage and magical damage as well as the elemental type given.</returns>
    public static int FORMULA_ElementalDamage(Character character, ElementalDamage element)
    {
        int damage = GetCharacterDamage(character, element);
        // Elemental damage scales with SpellPower, just like magical damage.
        return damage + (int)(damage * (character.Stats.SpellPower / 10.0f));
    }

    /// <summary>
    /// Uses a set damage value to calculate a new elemental damage value with the attacking character's magical damage stat.
    /// </summary>
    /// <param name="character">The attacking character who's elemental damage will be used in combination with the damage override to calculate a new elemental damage value.</param>
    /// <param name="damageOverride">The elemental damage value that will be used in combination with the attacking character's spell power to calculate a new elemental damage value.</param>
    /// <returns>The calculated elemental damage using the damage override.</returns>
    public static int FORMULA_ElementalDamage(Character character, int damageOverride)
    {
        return damageOverride + (int)(damageOverride * (character.Stats.SpellPower / 10.0f));
    }

    /// <summary>
    /// Uses a set damage value to calculate a new elemental damage value with the attacking character's magical damage stat.
    /// </summary>
    /// <param name="spellPower">The attacking character's spell power that will be used in combination with the damage parameter to calculate a new elemental damage value.</param>
    /// <param name="damage">The elemental damage value that will be used in combination with the spell power parameter to calculate a new elemental damage value.</param>
    /// <returns>The calculated elemental damage using the damage parameter.</returns>
    public static int FORMULA_ElementalDamage(int spellPower, int damage)
    {
        return damage + (int)(damage * (spellPower / 10.0f));
    }

    /// <param name="character">The defending character who's elemental resistance stat will be used to calculate a new elemental reduction value.</param>
    /// <param name="element">The specific elemental type to retrieve the resistance value for.</param>
    /// <returns>The calculated elemental reduction value.</returns>
    public static int FORMULA_ElementalReduction(Character character, ElementalDamage element)
    {
        int resistance = GetCharacterResistance(character, element);
        // The raw elemental resistance is added as flat percentage points on top of the magical
        // reduction, without the curve. Fire resistance 10 plus a 16% magical reduction gives 26%.
        int calculatedValue = resistance + FORMULA_MagicalReduction(character);
        return Mathf.Clamp(calculatedValue, 1, character.MaxDamageReduction);
    }

    /// <param name="defender">The defending character who's respective elemental or poison resistance stat will be used to calculate a new reduction value based on the type of status effect being passed into the method.</param>
    /// <param name="effect">The specfic status effect type to retrieve the respective elemental or poison resistance value for.</param>
    public static int FORMULA_StatusEffectReduction(Character defender, StatusEffect effect)
    {
        // Effects not listed in the switch keep 0, which the clamp below turns into the minimum
        // reduction of 1.
        int resistance = 0;

        switch (effect)
        {
            case StatusEffect.Burning:
                // For elemental effects this value is already a clamped percentage, and it is
                // passed through the curve again below. For example, 26 becomes 4.
                resistance = FORMULA_ElementalReduction(defender, ElementalDamage.Fire);
                break;
            case StatusEffect.Frozen:
                resistance = FORMULA_ElementalReduction(defender, ElementalDamage.Ice);
                break;
            case StatusEffect.Shattered:
                resistance = FORMULA_ElementalReduction(defender, ElementalDamage.Earth);
                break;
            case StatusEffect.Shocked:
                resistance = FORMULA_ElementalReduction(defender, ElementalDamage.Lightning);
                break;
            case StatusEffect.Poisoned:
                resistance = defender.Stats.PoisonResistance;
                break;
            default:
                break;
        }

        // Same curve and clamp as armor. Poison resistance 100 gives 16%.
        int calculatedValue = (int)(resistance * 100.0f / (resistance + 500.0f));
        return Mathf.Clamp(calculatedValue, 1, defender.MaxDamageReduction);
    }

    /// <param name="level">The level which is used to calculate the experience requirement needed to reach the next level.</param>
    /// <returns>The calculated experience value required to reach the next level.</returns>
    public static int FORMULA_LevelUpExperience(int level)
    {
        // Recursive running total, with one call per level. Levels 1 and below need 0, level 2
        // needs 304, and level 3 needs 304 + 16 + 600 = 920.
        return level > 1 ? FORMULA_LevelUpExperience(level - 1) + (4 * (level - 1) * (level - 1) + (300 * (level - 1))) : 0;
    }

    private static int GetCharacterDamage(Character character, AttackType attackType)
    {
        // Any attack type other than Physical reads the magical damage range.
        if (attackType == AttackType.Physical)
            return character.Stats.PhysicalDamage.GetRandomValue();
        else
            return character.Stats.MagicalDamage.GetRandomValue();
    }

    private static int GetCharacterDamage(Character character, ElementalDamage element)
    {
        // Unlisted elements deal 0.
        switch (element)
        {
            case ElementalDamage.Fire:
                return character.Stats.FireDamage;
            case ElementalDamage.Ice:
                return character.Stats.IceDamage;
            case ElementalDamage.Earth:
                return character.Stats.EarthDamage;
            case ElementalDamage.Lightning:
                return character.Stats.LightningDamage;
            default:
                return 0;
        }
    }

    private static int GetCharacterResistance(Character character, AttackType attackType)
    {
        // Any attack type other than Physical reads MagicResistance.
        if (attackType == AttackType.Physical)
            return character.Stats.Armor;
        else
            return character.Stats.MagicResistance;
    }

    private static int GetCharacterResistance(Character character, ElementalDamage element)
    {
        switch (element)
        {
            case ElementalDamage.Fire:
                return character.Stats.FireResistance;
            case ElementalDamage.Ice:
                return character.Stats.IceResistance;
            case ElementalDamage.Earth:
                return character.Stats.EarthResistance;
            case ElementalDamage.Lightning:
                return character.Stats.LightningResistance;
            default:
                return 0;
        }
    }

    #endregion

    #region Factions

    /// <summary>
    /// Returns if one character is considered an enemy of another based on their character factions and the faction setting configuration.
    /// </summary>
    /// <param name="a">The first character to compare with</param>
    /// <param name="b">The second character to compare against</param>
    /// <returns>Whether or not the two characters are enemies</returns>
    public static bool AreCharactersEnemies(Character a, Character b)
    {
        // Each faction query returns false when the settings asset or either character is missing.
        if (FactionSettings != null && a != null && b != null)
            return FactionSettings.AreCharactersEnemies(a, b);

        return false;
    }

    /// <summary>
    /// Returns if one character is considered an ally of another based on their character factions and the faction setting configuration.
    /// </summary>
    /// <param name="a">The first character to compare with</param>
    /// <param name="b">The second character to compare against</param>
    /// <returns>Whether or not the two characters are allies</returns>
    public static bool AreCharactersAllies(Character a, Character b)
    {
        if (FactionSettings != null && a != null && b != null)
            return FactionSettings.AreCharactersAllies(a, b);

        return false;
    }

    /// <summary>
    /// Returns if one character is considered neutral of another based on their character factions and the faction setting configuration.
    /// </summary>
    /// <param name="a">The first character to compare with</param>
    /// <param name="b">The second character to compare against</param>
    /// <returns>Whether or not the two characters are neutral to each other</returns>
    public static bool AreCharactersNeutral(Character a, Character b)
    {
        if (FactionSettings != null && a != null && b != null)
            return FactionSettings.AreCharactersNeutral(a, b);

        return false;
    }

    /// <summary>
    /// Returns if one character can attack another
    /// </summary>
    /// <param name="attacker">The first character to compare with</param>
    /// <param name="defender">The second character to compare against</param>
    /// <returns>Whether or not the attacker can attack the defender</returns>
    public static bool IsAllowedToDoDamage(Character attacker, Character defender)
    {
        // Allies cannot damage each other, while enemies and neutrals can. Missing settings or
        // characters block all damage.
        if (FactionSettings != null && attacker != null && defender != null)
            return FactionSettings.AreCharactersEnemies(attacker, defender) || FactionSettings.AreCharactersNeutral(attacker, defender);

        return false;
    }

    #endregion

    #endregion
}
