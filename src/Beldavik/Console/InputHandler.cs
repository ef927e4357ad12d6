/*
 * Shows or hides the debug console when it is allowed. Start wires the open and close buttons and
 * sets whether the open button is visible. Update toggles the console on the set key. Open and
 * Close both go through DebugConsole, and the open button stays hidden while the console is open.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Beldavik.Console
{
	public class InputHandler : MonoBehaviour
	{
		[SerializeField]
		private bool m_allowInReleaseBuild;

		[SerializeField]
		private KeyCode m_key;

		[SerializeField]
		private Button m_openConsoleButton;

		[SerializeField]
		private Button m_closeConsoleButton;

		/// <summary>
		/// Always in a development build; in a release build only when the serialized flag is set.
		/// </summary>
		private bool AllowUserToOpenConsole
		{
			get 
			{
				return Debug.isDebugBuild || m_allowInReleaseBuild;
			}
		}

		private void Start()
		{
			m_openConsoleButton.onClick.AddListener(HandleOpenConsoleButtonClicked);
			m_closeConsoleButton.onClick.AddListener(HandleCloseConsoleButtonClicked);
			m_openConsoleButton.gameObject.SetActive(AllowUserToOpenConsole);
		}

		private void HandleOpenConsoleButtonClicked()
		{
			if (!DebugConsole.IsOpen)
			{
				Open();
			}
		}

		private void HandleCloseConsoleButtonClicked()
		{
			if (DebugConsole.IsOpen)
			{
				Close();
			}
		}

		private void Update()
		{
			// The key toggles the console in both directions, while each button acts only in its
			// own direction.
			if (AllowUserToOpenConsole && TeamUtility.IO.InputManager.GetKeyDown(m_key))
			{
				if (DebugConsole.IsOpen)
				{
					Close();
				}
				else
				{
					Open();
				}
			}
		}

		private void Open()
		{
			DebugConsole.Open();
			m_openConsoleButton.gameObject.SetActive(false);
		}

		private void Close()
		{
			DebugConsole.Close();
			// The open button comes back only when opening is still allowed.
			m_openConsoleButton.gameObject.SetActive(AllowUserToOpenConsole);
		}

		private void Reset()
		{
			// Unity calls Reset when the component is added or reset in the editor, which gives
			// the key a default.
			m_key = KeyCode.BackQuote;
		}
	}
}
