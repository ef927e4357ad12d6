using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace Beldavik.UI
{
    /// <summary>
    /// The screen shown while a streamed world loads around the player: its bar shows the share of
    /// the streamers' scenes that are loaded. Once all are, it hides itself and raises Done.
    /// </summary>
    public class StreamingLoadingScreen : MonoBehaviour
    {
        public event UnityAction Done;

        [SerializeField]
        private Streamer[] m_streamers;

        [SerializeField]
        private Image m_fill;

        public void Show()
        {
            gameObject.SetActive(true);
        }

        private void Update()
        {
            float progress = 1.0f;
            foreach (Streamer streamer in m_streamers)
            {
                progress = Mathf.Min(progress, streamer.LoadingProgress);
            }
            m_fill.fillAmount = progress;

            if (progress >= 1.0f)
            {
                gameObject.SetActive(false);
                if (Done != null)
                {
                    Done();
                }
            }
        }
    }
}
