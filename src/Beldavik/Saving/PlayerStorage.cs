/*
 * The player's part of a SaveState as a protobuf contract. Each ProtoMember number is the field's
 * tag in the written data, so the numbers must stay fixed for existing saves to read back.
 */
using UnityEngine;
using ProtoBuf;

namespace Beldavik.Saving
{
    /// <summary>
    /// The player's state: level, camera, inventory, skills, classes and gem shop, and in the
    /// Active pass where the player stands and what it is doing.
    /// </summary>
    [System.Serializable][ProtoContract]
    public class PlayerStorage
    {
        /// <summary>
        /// Stored with the data, so whoever reads this storage can see which pass filled it.
        /// </summary>
        [ProtoMember(1)]
        public SavePass savePass;

        [ProtoMember(2)]
        public PlayerClassType startClass;

        [ProtoMember(3)]
        public int level;

        [ProtoMember(4)]
        public int experience;

        [ProtoMember(5)]
        public SimpleRpgCameraSaveData mainCameraSaveData;

        [ProtoMember(6)]
        public InventorySaveData inventorySaveData;

        [ProtoMember(7)]
        public SkillManagerSaveData skillSaveData;

        [ProtoMember(8)]
        public PlayerClassManagerSaveData playerClassManagerSaveData;

        /// <summary>
        /// Each of the three classes has its own PlayerClassSaveData under its own tag.
        /// </summary>
        [ProtoMember(9)]
        public PlayerClassSaveData warriorSaveData;

        [ProtoMember(10)]
        public PlayerClassSaveData rangerSaveData;

        [ProtoMember(11)]
        public PlayerClassSaveData mageSaveData;

        [ProtoMember(12)]
        public GlobalItemShopSaveData globalItemShopSaveData;

        [ProtoMember(13)]
        public Vector3 position;

        [ProtoMember(14)]
        public Quaternion rotation;

        [ProtoMember(15)]
        public bool isInCombatStance;

        [ProtoMember(16)]
        public bool isRiding;

        [ProtoMember(17)]
        public PlayerSwimmingSaveData swimSaveData;

        [ProtoMember(18)]
        public Vector3 worldMoverSaveData;
    }
}
