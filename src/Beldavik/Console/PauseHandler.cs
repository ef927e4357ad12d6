/*
 * Freezes the game while the debug console is open and restores it when the console closes. Start
 * registers the component with DebugConsole, and the two handlers mirror each other: pause saves
 * and zeroes Time.timeScale, turns off SimpleRpgCamera and player control, and hides the UI;
 * unpause reverses each step.
 */
using UnityEngine;

namespace Beldavik.Console
{
    /// <summary>
    /// ゲームのポーズ/アンポーズ処理を担います
    /// </summary>
	public class PauseHandler : MonoBehaviour, IPauseHandler
    {
        private float m_oldTimescale;
        
		private void Start()
        {
            Console.DebugConsole.PauseHandler = this;
        }

        /// <summary>
        /// Debug Consoleが押された時
        /// </summary>
        public void OnDebugConsolePause()
        {
            // Pause and unpause must alternate: the saved scale is restored in
            // OnDebugConsoleUnpause, and a second pause in a row would save 0 and keep the game
            // frozen after unpausing.
            m_oldTimescale = Time.timeScale;
            Time.timeScale = 0;
            PlayerController player = PlayerController.GetInstance();
            Beldavik.UI.UIInterface ui = Beldavik.UI.UIInterface.Instance;
            if (player != null) {
                SimpleRpgCamera cam = player.Camera.GetComponent<SimpleRpgCamera>();
                if (cam != null) {
                    cam.IsControllable = false;
                }
                player.SetControllable(false);
            }
            if (ui != null) {
                ui.VisibleSelf = false;
            }
        }

        /// <summary>
        /// Debug Consoleが閉じられた時
        /// </summary>
        public void OnDebugConsoleUnpause()
        {
            Time.timeScale = m_oldTimescale;
            PlayerController player = PlayerController.GetInstance();
            Beldavik.UI.UIInterface ui = Beldavik.UI.UIInterface.Instance;
            if (player != null) {
                SimpleRpgCamera cam = player.Camera.GetComponent<SimpleRpgCamera>();
                if (cam != null) {
                    cam.IsControllable = true;
                }
                player.SetControllable(true);
            }
            if (ui != null)
            {
                ui.VisibleSelf = true;
            }
        }
    }
}
