// Stand-in for Master Audio's playlist controller (DarkTonic): the music player, found by name. No song
// is played; it keeps the playlist's name and the music volume.
using UnityEngine;

namespace DarkTonic.MasterAudio
{
    /// <summary>
    /// The music player of a scene, named after its GameObject.
    /// </summary>
    public class PlaylistController : MonoBehaviour
    {
        /// <summary>
        /// Stand-in API: the playlist playing, as the scene sets it; MasterAudio.ChangePlaylistByName changes it.
        /// </summary>
        public string playlistName;
        /// <summary>
        /// Stand-in API: the music volume, which FadeToVolume moves.
        /// </summary>
        public float playlistVolume = 1f;

        private float m_fadeTarget;
        private float m_fadeSpeed;

        /// <summary>
        /// The controller whose GameObject has the name, or null (with an error if asked).
        /// </summary>
        public static PlaylistController InstanceByName(string controllerName, bool errorIfNotFound)
        {
            PlaylistController found = System.Array.Find(FindObjectsOfType<PlaylistController>(), p => p.name == controllerName);
            if (found == null && errorIfNotFound)
            {
                Debug.LogError("MasterAudio: no playlist controller named '" + controllerName + "'.");
            }
            return found;
        }

        /// <summary>
        /// Moves the music volume to the target evenly over the fade time.
        /// </summary>
        public void FadeToVolume(float targetVolume, float fadeTime)
        {
            m_fadeTarget = targetVolume;
            if (fadeTime > 0f)
            {
                m_fadeSpeed = Mathf.Abs(targetVolume - playlistVolume) / fadeTime;
            }
            else
            {
                playlistVolume = targetVolume;
                m_fadeSpeed = 0f;
            }
        }

        private void Update()
        {
            if (m_fadeSpeed > 0f)
            {
                // Real time, so a fade started from a paused game still runs.
                playlistVolume = Mathf.MoveTowards(playlistVolume, m_fadeTarget, m_fadeSpeed * Time.unscaledDeltaTime);
                if (playlistVolume == m_fadeTarget)
                {
                    m_fadeSpeed = 0f;
                }
            }
        }
    }
}
