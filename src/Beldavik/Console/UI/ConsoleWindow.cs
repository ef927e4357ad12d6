using System.Text;
using UnityEngine;
using UnityEngine.UI;

namespace Beldavik.Console.UI
{
    /// <summary>
    /// The console's window: shown while the console is open, it lists the console's messages and
    /// runs the line submitted in its input field. An edit that ends by deselecting or disabling
    /// the field is not a submit.
    /// </summary>
    public class ConsoleWindow : MonoBehaviour
    {
        [SerializeField] private GameObject m_window;
        [SerializeField] private InputField m_inputField;
        [SerializeField] private Text m_messages;

        private int m_shownMessageCount;

        private void Awake()
        {
            m_inputField.onEndEdit.AddListener(HandleEndEdit);
        }

        private void Update()
        {
            m_window.SetActive(DebugConsole.IsOpen);
            if (DebugConsole.Messages.Count != m_shownMessageCount)
            {
                m_shownMessageCount = DebugConsole.Messages.Count;
                var text = new StringBuilder();
                foreach (LogMessage message in DebugConsole.Messages)
                {
                    text.AppendLine(message.Message);
                }
                m_messages.text = text.ToString();
            }
        }

        private void HandleEndEdit(string line)
        {
            if (m_inputField.IsDeselecting || m_inputField.IsBeingDisabled || string.IsNullOrEmpty(line))
            {
                return;
            }
            DebugConsole.Execute(line);
            m_inputField.text = string.Empty;
        }
    }
}
