using System.Collections.Generic;
using ProtoBuf;

namespace Beldavik.Saving
{
    /// <summary>
    /// The state of one scene: its own objects, and the objects spawned into it during play (the
    /// resource each is spawned from and its state, at the same index).
    /// </summary>
    [System.Serializable][ProtoContract]
    public class SceneStorage
    {
        [ProtoMember(1)]
        public RuntimeStorage sceneObjects;

        [ProtoMember(2)]
        public List<string> runtimeObjectResources = new List<string>();

        [ProtoMember(3)]
        public List<RuntimeStorage> runtimeObjects = new List<RuntimeStorage>();
    }
}
