using ProtoBuf;

namespace Beldavik.Saving
{
    /// <summary>
    /// The header of a save file: the save's name and the scene to load it in.
    /// </summary>
    [System.Serializable][ProtoContract]
    public class SaveGame
    {
        [ProtoMember(1)]
        public string Name { get; set; }

        [ProtoMember(2)]
        public string SceneName { get; set; }

        /// <summary>
        /// The scene is a streamed world, where a StreamingPlayerSpawner places the player.
        /// </summary>
        [ProtoMember(3)]
        public bool StreamingScene { get; set; }
    }
}
