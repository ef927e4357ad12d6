using UnityEngine;

/// <summary>
/// A part of a character that attacks can hit. The hit goes on to the character's root object as
/// the OnHit message.
/// </summary>
public class CharacterHitbox : MonoBehaviour
{
    [SerializeField] private Transform m_root;

    /// <summary>
    /// The object the character sits on; the top of the hierarchy when not set.
    /// </summary>
    public Transform Root
    {
        get { return m_root != null ? m_root : transform.root; }
    }

    public void OnHit(AttackHitInfo hitInfo)
    {
        Root.SendMessage("OnHit", hitInfo, SendMessageOptions.DontRequireReceiver);
    }
}
