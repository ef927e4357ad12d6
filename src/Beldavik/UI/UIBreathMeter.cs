using UnityEngine;
using UnityEngine.UI;

namespace Beldavik.UI
{
    /// <summary>
    /// The air left while swimming under water, as a filled bar.
    /// </summary>
    public class UIBreathMeter : MonoBehaviour
    {
        [SerializeField] private Image m_fill;

        public void Show()
        {
            gameObject.SetActive(true);
        }

        public void Hide()
        {
            gameObject.SetActive(false);
        }

        public void SetFillAmount(float amount)
        {
            m_fill.fillAmount = Mathf.Clamp01(amount);
        }
    }
}
