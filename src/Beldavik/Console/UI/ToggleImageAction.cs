/*
 * Shows or hides one target Image, either flipping its current state or setting it from a bool.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Beldavik.Console.UI
{
    /// <summary>
    /// イメージを切り替えるアクション
    /// </summary>
    public class ToggleImageAction : MonoBehaviour
    {
        [SerializeField]
        private Image m_targetImage;

        [SerializeField]
        private bool m_invert;

        /// <summary>
        /// ターゲットのImageの表示を切り替える
        /// </summary>
        public void ToggleImage()
        {
            m_targetImage.enabled = !m_targetImage.enabled;
        }
        
        /// <summary>
        /// ターゲットのImageの表示を切り替える
        /// </summary>
		public void SetImageEnabled(bool enabled)
		{
			// m_invert affects only this method: with it set, SetImageEnabled(true) hides the
			// image; ToggleImage ignores it.
			m_targetImage.enabled = m_invert ? !enabled : enabled;
		}
    }
}
