using ProtoBuf;

namespace Beldavik.Saving
{
    /// <summary>
    /// The state of one player class: attributes, health and energy, the id of the item in each
    /// equip slot (-1 for none), its buffs and the id of the skill in each slot (-1 for none).
    /// </summary>
    [System.Serializable][ProtoContract]
    public class PlayerClassSaveData
    {
        [ProtoMember(1)]
        public int strength;

        [ProtoMember(2)]
        public int magic;

        [ProtoMember(3)]
        public int dexterity;

        [ProtoMember(4)]
        public int defence;

        [ProtoMember(5)]
        public int vitality;

        [ProtoMember(6)]
        public int recovery;

        [ProtoMember(7)]
        public int health;

        [ProtoMember(8)]
        public int energy;

        [ProtoMember(9)]
        public int attributePoints;

        [ProtoMember(10)]
        public int weapon;

        [ProtoMember(11)]
        public int quickSwapWeapon;

        [ProtoMember(12)]
        public int torso;

        [ProtoMember(13)]
        public int helmet;

        [ProtoMember(14)]
        public int trousers;

        [ProtoMember(15)]
        public int boots;

        [ProtoMember(16)]
        public int gloves;

        [ProtoMember(17)]
        public int shoulders;

        [ProtoMember(18)]
        public int shield;

        [ProtoMember(19)]
        public int quiver;

        [ProtoMember(20)]
        public int necklace;

        [ProtoMember(21)]
        public int ring;

        [ProtoMember(22)]
        public int primaryUsable;

        [ProtoMember(23)]
        public int secondaryUsable;

        [ProtoMember(24)]
        public int mount;

        [ProtoMember(25)]
        public Buff[] buffs;

        [ProtoMember(26)]
        public int[] skills;
    }
}
