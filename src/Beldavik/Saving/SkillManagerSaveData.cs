/*
 * A single list holds the state of every saved skill. Each entry carries its player class, so the
 * skills of all classes share that list; rank and id are ints and cooldown is a float.
 */
using System.Collections.Generic;
using ProtoBuf;

namespace Beldavik.Saving
{
    [System.Serializable][ProtoContract]
    public class SkillManagerSaveData
    {
        [System.Serializable][ProtoContract]
        public class SkillState
        {
            [ProtoMember(1)]
            public PlayerClassType playerClass;

            [ProtoMember(2)]
            public int id;

            [ProtoMember(3)]
            public int rank;

            [ProtoMember(4)]
            public float cooldown;
        }

        [ProtoMember(1)]
        public List<SkillState> skills = new List<SkillState>();
    }
}
