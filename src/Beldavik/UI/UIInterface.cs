using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace Beldavik.UI
{
    /// <summary>
    /// The HUD: the interact prompt, notifications, the breath meter and the quest tracker.
    /// </summary>
    public class UIInterface : MonoBehaviour
    {
        [SerializeField] private GameObject m_content;
        [SerializeField] private GameObject m_interactPrompt;
        [SerializeField] private Text m_interactMessage;
        [SerializeField] private Text m_notifications;
        [SerializeField] private float m_notificationDuration = 3f;
        [SerializeField] private UIBreathMeter m_breathMeter;
        [SerializeField] private UIQuestTracker m_questTracker;

        private List<KeyValuePair<float, string>> m_shownNotifications = new List<KeyValuePair<float, string>>();

        /// <summary>
        /// The HUD in the scene, or null without one.
        /// </summary>
        public static UIInterface Instance { get; private set; }

        public UIBreathMeter BreathMeter
        {
            get { return m_breathMeter; }
        }

        public UIQuestTracker QuestTracker
        {
            get { return m_questTracker; }
        }

        /// <summary>
        /// Shows or hides the HUD's content; notifications keep counting down while hidden.
        /// </summary>
        public bool VisibleSelf
        {
            get { return m_content.activeSelf; }
            set { m_content.SetActive(value); }
        }

        private void Awake()
        {
            Instance = this;
            m_interactPrompt.SetActive(false);
            m_notifications.text = string.Empty;
        }

        private void OnDestroy()
        {
            if (Instance == this)
            {
                Instance = null;
            }
        }

        private void Update()
        {
            if (m_shownNotifications.RemoveAll(n => n.Key <= TimeManager.time) > 0)
            {
                RenderNotifications();
            }
        }

        public void ShowInteractPrompt()
        {
            m_interactPrompt.SetActive(true);
        }

        public void HideInteractPrompt()
        {
            m_interactPrompt.SetActive(false);
        }

        public void SetInteractMessage(string message)
        {
            m_interactMessage.text = message;
        }

        /// <summary>
        /// Shows the formatted message for a while, below the ones still shown.
        /// </summary>
        public void PushNotification(string format, params object[] args)
        {
            m_shownNotifications.Add(new KeyValuePair<float, string>(TimeManager.time + m_notificationDuration, string.Format(format, args)));
            RenderNotifications();
        }

        private void RenderNotifications()
        {
            m_notifications.text = string.Join("\n", m_shownNotifications.ConvertAll(n => n.Value));
        }
    }
}
