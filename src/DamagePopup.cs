/*
 * Shows one floating damage number. Show sets the text and a colour chosen from the style bits,
 * then fires an animator trigger. When the animation ends it calls OnDamagePopupDone, which raises
 * Done so the owner can reuse the popup.
 */
using UnityEngine;

public class DamagePopup : MonoBehaviour
{
    /// <summary>
    /// Style bits are combined with |; Show never reads STYLE_DAMAGE, so any value without the
    /// other colour bits gets the plain damage colour.
    /// </summary>
    public const int STYLE_DAMAGE = 1 << 1;
    public const int STYLE_PLAYER = 1 << 2;
    public const int STYLE_POISON = 1 << 3;
    public const int STYLE_LIFE_STEAL = 1 << 4;
    public const int STYLE_CRITICAL = 1 << 5;

    /// <summary>
    /// Callback that notifies that the popup has finished showing. Must be invoked from the
    /// Unity animator at the end of the Show animation so that it can be reused later.
    /// </summary>
    public event System.Action<DamagePopup> Done;

    [SerializeField]
    private TextMesh m_textMesh;
    [SerializeField]
    private Animator m_animator;

    [SerializeField]
    private Color m_damageColor = Color.white;
    [SerializeField]
    private Color m_playerDamageColor = Color.red;
    [SerializeField]
    private Color m_poisonColor = Color.yellow;
    [SerializeField]
    private Color m_playerPoisonColor = Color.magenta;
    [SerializeField]
    private Color m_lifeStealColor = Color.green;

    public void Show(int damage, int style)
    {
        m_textMesh.text = damage.ToString();

        // Life steal outranks poison and player. For example, STYLE_POISON | STYLE_PLAYER, which
        // is 8 | 4 = 12, skips this branch and gets the player poison colour.
        if ((style & STYLE_LIFE_STEAL) != 0)
        {
            m_textMesh.color = m_lifeStealColor;
        }
        else if ((style & STYLE_POISON) != 0)
        {
            if ((style & STYLE_PLAYER) != 0)
            {
                m_textMesh.color = m_playerPoisonColor;
            }
            else
            {
                m_textMesh.color = m_poisonColor;
            }
        }
        else if ((style & STYLE_PLAYER) != 0)
        {
            m_textMesh.color = m_playerDamageColor;
        }
        else
        {
            m_textMesh.color = m_damageColor;
        }

        // The critical bit only picks the animation and never changes the colour.
        if ((style & STYLE_CRITICAL) != 0)
        {
            m_animator.SetTrigger("ShowCritical");
        }
        else
        {
            m_animator.SetTrigger("Show");
        }
    }

    private void OnDamagePopupDone()
    {
        if (Done != null)
        {
            Done(this);
        }
    }
}
