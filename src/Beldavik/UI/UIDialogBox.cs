/*
 * Shows a message box over the menus: Open sets the text and activates the box, and the OK button,
 * wired once in Awake, deactivates it again.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Beldavik.UI
{
    /// <summary>
    /// A message box over the menus, closed by its OK button.
    /// </summary>
    public class UIDialogBox : MonoBehaviour
    {
        public enum ButtonLayout
        {
            OK
        }

        [SerializeField] private Text m_message;
        [SerializeField] private Button m_okButton;

        private void Awake()
        {
            // Added in Awake, so opening the box again does not add a second listener.
            m_okButton.onClick.AddListener(Close);
        }

        public void Open(string message, ButtonLayout buttonLayout)
        {
            m_message.text = message;
            gameObject.SetActive(true);
        }

        private void Close()
        {
            gameObject.SetActive(false);
        }
    }
}
