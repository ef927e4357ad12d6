using UnityEngine;

/// <summary>
/// The places around a character from which melee attackers strike it, one attacker a place. The
/// slots lie evenly on a circle around the character, the first one north of it.
/// </summary>
public class AttackHarness : MonoBehaviour
{
    // Both values are a plain guess.
    [SerializeField] private int m_slotCount = 4;
    [SerializeField] private float m_radius = 1.5f;

    private bool[] m_isOccupied;

    private void Awake()
    {
        m_isOccupied = new bool[m_slotCount];
    }

    /// <summary>
    /// Takes the first free slot; slot is -1 when every slot is taken.
    /// </summary>
    public void OccupyAttackSlot(out int slot)
    {
        slot = System.Array.IndexOf(m_isOccupied, false);

        if (slot >= 0)
        {
            m_isOccupied[slot] = true;
        }
    }

    /// <summary>
    /// Frees the slot; -1, meaning none, is ignored.
    /// </summary>
    public void VacateAttackSlot(int slot)
    {
        if (slot >= 0 && slot < m_isOccupied.Length)
        {
            m_isOccupied[slot] = false;
        }
    }

    public Vector3 GetAttackSlotPosition(int slot)
    {
        return transform.position + Quaternion.Euler(0f, slot * 360f / m_slotCount, 0f) * Vector3.forward * m_radius;
    }
}
