// Stand-in for Master Audio's manager (DarkTonic): plays sound groups by name, keeps the buses'
// volumes and switches the music playlist. No device is rebuilt: a played sound is a variation's
// AudioSource holding the clip, the place and the volume, and it ends after the clip's length.
using System.Collections.Generic;
using UnityEngine;

namespace DarkTonic.MasterAudio
{
    /// <summary>
    /// The scene's audio manager. The sound groups are the MasterAudioGroup objects in the scene,
    /// wherever they are (dynamic ones too); the buses are listed here.
    /// </summary>
    public class MasterAudio : MonoBehaviour
    {
        /// <summary>
        /// Stand-in API: the buses, as the scene sets them.
        /// </summary>
        public List<GroupBus> groupBuses = new List<GroupBus>();

        /// <summary>
        /// Plays a free variation of the group without a place (2D). Null for an unknown group; the
        /// two options every caller leaves false are ignored.
        /// </summary>
        public static PlaySoundResult PlaySound(string groupName, float volumePercentage = 1f, float? pitch = null, float delay = 0f, string variationName = null, bool option1 = false, bool option2 = false)
        {
            return Play(groupName, volumePercentage, pitch, delay, variationName, null, null);
        }

        /// <summary>
        /// Plays a free variation of the group at a point.
        /// </summary>
        public static PlaySoundResult PlaySound3DAtVector3(string groupName, Vector3 position, float volumePercentage, float? pitch, float delay, string variationName)
        {
            return Play(groupName, volumePercentage, pitch, delay, variationName, position, null);
        }

        /// <summary>
        /// Plays a free variation of the group that moves with the source until it ends.
        /// </summary>
        public static PlaySoundResult PlaySound3DFollowTransform(string groupName, Transform source)
        {
            return Play(groupName, 1f, null, 0f, null, source.position, source);
        }

        /// <summary>
        /// Plays a free variation of the group at the source, following it if attachToSource, and
        /// tells only whether it played.
        /// </summary>
        public static bool PlaySound3DAndForget(string groupName, Transform source, bool attachToSource, float volumePercentage, float? pitch, float delay, string variationName)
        {
            PlaySoundResult result = Play(groupName, volumePercentage, pitch, delay, variationName, source.position, attachToSource ? source : null);
            return result != null && result.SoundPlayed;
        }

        /// <summary>
        /// Sets a bus's volume; sounds playing in its groups follow at once.
        /// </summary>
        public static void SetBusVolumeByName(string busName, float volume)
        {
            GroupBus bus = FindBus(busName);
            if (bus == null)
            {
                Debug.LogError("MasterAudio: no bus named '" + busName + "'.");
                return;
            }
            bus.volume = volume;
            foreach (SoundGroupVariation variation in FindObjectsOfType<SoundGroupVariation>())
            {
                variation.RefreshVolume();
            }
        }

        /// <summary>
        /// Switches the scene's playlist controller to the named playlist. There are no songs here, so
        /// the switch happens at once whatever playFirstClip says.
        /// </summary>
        public static void ChangePlaylistByName(string playlistName, bool playFirstClip)
        {
            PlaylistController controller = FindObjectOfType<PlaylistController>();
            if (controller == null)
            {
                Debug.LogError("MasterAudio: no playlist controller in the scene.");
                return;
            }
            controller.playlistName = playlistName;
        }

        /// <summary>
        /// The volume of a bus by name; 1 for no bus or an unknown one.
        /// </summary>
        internal static float BusVolume(string busName)
        {
            GroupBus bus = string.IsNullOrEmpty(busName) ? null : FindBus(busName);
            return bus == null ? 1f : bus.volume;
        }

        private static GroupBus FindBus(string busName)
        {
            MasterAudio manager = FindObjectOfType<MasterAudio>();
            return manager == null ? null : manager.groupBuses.Find(b => b.busName == busName);
        }

        private static PlaySoundResult Play(string groupName, float volumePercentage, float? pitch, float delay, string variationName, Vector3? position, Transform follow)
        {
            if (string.IsNullOrEmpty(groupName))
            {
                return null;
            }
            MasterAudioGroup group = System.Array.Find(FindObjectsOfType<MasterAudioGroup>(), g => g.name == groupName);
            if (group == null)
            {
                Debug.LogWarning("MasterAudio: no sound group named '" + groupName + "'.");
                return null;
            }
            SoundGroupVariation variation = group.FreeVariation(variationName);
            if (variation != null)
            {
                variation.Play(volumePercentage, pitch, delay, position, follow);
            }
            return new PlaySoundResult(variation);
        }
    }
}
