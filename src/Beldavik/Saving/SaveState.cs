using System.Collections.Generic;
using ProtoBuf;

namespace Beldavik.Saving
{
    /// <summary>
    /// The state of a game: the player's, the global state kept along with it, and that of each
    /// scene by its collector's ID.
    /// </summary>
    [System.Serializable][ProtoContract]
    public class SaveState
    {
        [ProtoMember(1)]
        public PlayerStorage playerStorage;

        [ProtoMember(2)]
        public FetchQuestTrackingSystemSaveData fetchQuestTrackingSaveData;

        [ProtoMember(3)]
        public FastTravelSaveData fastTravelSaveData;

        [ProtoMember(4)]
        public HorseSaveData horseSaveData;

        [ProtoMember(5)]
        public Dictionary<string, SceneStorage> sceneStorages = new Dictionary<string, SceneStorage>();
    }
}
