using System.Text;
using UnityEngine;

namespace Beldavik.UI
{
    /// <summary>
    /// How items are written on the screens: the colours of their names and level lines, and the
    /// list of their stats.
    /// </summary>
    public static class UITextUtils
    {
        // The colours are a plain guess: red for what the character can't use, yellow for quest
        // items and keys, a colour per tier for gear.
        private static Color s_unusableColor = Color.red;
        private static Color s_questItemColor = Color.yellow;
        private static Color[] s_tierColors = { Color.white, new Color(0.2f, 0.5f, 1f), new Color(0.6f, 0.3f, 0.9f), new Color(1f, 0.5f, 0f) };

        /// <summary>
        /// Red while the character's level is below the item's.
        /// </summary>
        public static Color GetItemLevelColor(UsableItem item, int level)
        {
            return level >= item.requiredLevel ? Color.white : s_unusableColor;
        }

        public static Color GetItemLevelColor(EquipableItem item, PlayerClassType playerClass, int level)
        {
            return level >= item.requiredLevel ? Color.white : s_unusableColor;
        }

        /// <summary>
        /// Quest items and keys (what can't be sold) stand out.
        /// </summary>
        public static Color GetItemNameColor(UsableItem item)
        {
            return item.CanBeSold ? Color.white : s_questItemColor;
        }

        /// <summary>
        /// Red when the item is for another class.
        /// </summary>
        public static Color GetItemNameColor(EquipableItem item, PlayerClassType playerClass)
        {
            if (item.restrictByClass && item.requiredClass != playerClass)
            {
                return s_unusableColor;
            }
            return s_tierColors[Mathf.Clamp((int)item.tier, 0, s_tierColors.Length - 1)];
        }

        /// <summary>
        /// One line per effect, e.g. "+50 Health" and "Cooldown: 5 s".
        /// </summary>
        public static string RenderItemStats(UsableItem item)
        {
            var text = new StringBuilder();
            AddLine(text, item.health, "Health");
            AddLine(text, item.energy, "Energy");
            AddLine(text, item.buffAttackPower, "Attack Power");
            AddLine(text, item.buffSpellPower, "Spell Power");
            AddLine(text, item.buffArmor, "Armor");
            AddLine(text, item.buffMagicResistance, "Magic Resistance");
            AddLine(text, item.airRestore, "Air");
            if (item.type == UsableType.BuffPotion)
            {
                text.AppendLine(string.Format("Lasts {0} s", item.buffDuration));
            }
            if (item.HasCooldown)
            {
                text.AppendLine(string.Format("Cooldown: {0} s", item.cooldown));
            }
            return text.ToString().TrimEnd();
        }

        /// <summary>
        /// The damage ranges, then one line per stat the item gives, e.g. "+10 Armor".
        /// </summary>
        public static string RenderItemStats(EquipableItem item)
        {
            var text = new StringBuilder();
            if (item.physicalDamage.max > 0)
            {
                text.AppendLine(string.Format("Damage: {0}-{1}", item.physicalDamage.min, item.physicalDamage.max));
            }
            if (item.magicalDamage.max > 0)
            {
                text.AppendLine(string.Format("Magic Damage: {0}-{1}", item.magicalDamage.min, item.magicalDamage.max));
            }
            AddLine(text, item.attackPower, "Attack Power");
            AddLine(text, item.attackSpeed, "Attack Speed");
            AddLine(text, item.spellPower, "Spell Power");
            AddLine(text, item.armor, "Armor");
            AddLine(text, item.magicResistance, "Magic Resistance");
            AddLine(text, item.healthBonus, "Health");
            AddLine(text, item.energyBonus, "Energy");
            AddLine(text, item.healthRegeneration, "Health Regeneration");
            AddLine(text, item.energyRegeneration, "Energy Regeneration");
            AddLine(text, item.criticalChance, "% Critical Chance");
            AddLine(text, item.criticalDamage, "% Critical Damage");
            AddLine(text, item.blockReduction, "% Block");
            AddLine(text, item.lifeOnHit, "Life on Hit");
            AddLine(text, item.staggerChance, "% Stagger Chance");
            AddLine(text, item.fireDamage, "Fire Damage");
            AddLine(text, item.iceDamage, "Ice Damage");
            AddLine(text, item.earthDamage, "Earth Damage");
            AddLine(text, item.lightningDamage, "Lightning Damage");
            AddLine(text, item.fireResistance, "Fire Resistance");
            AddLine(text, item.iceResistance, "Ice Resistance");
            AddLine(text, item.earthResistance, "Earth Resistance");
            AddLine(text, item.lightningResistance, "Lightning Resistance");
            AddLine(text, item.stunResistance, "Stun Resistance");
            AddLine(text, item.staggerResistance, "Stagger Resistance");
            AddLine(text, item.poisonResistance, "Poison Resistance");
            return text.ToString().TrimEnd();
        }

        private static void AddLine(StringBuilder text, int value, string stat)
        {
            if (value != 0)
            {
                text.AppendLine(string.Format("{0:+0;-0} {1}", value, stat));
            }
        }
    }
}
