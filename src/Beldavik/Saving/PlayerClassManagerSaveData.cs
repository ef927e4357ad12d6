/*
 * Whether the mage and ranger classes are unlocked; kept within PlayerStorage.
 */
using ProtoBuf;

namespace Beldavik.Saving
{
    [System.Serializable][ProtoContract]
    public class PlayerClassManagerSaveData
    {
        [ProtoMember(1)]
        public bool isMageClassUnlocked;

        [ProtoMember(2)]
        public bool isRangerClassUnlocked;
    }
}
