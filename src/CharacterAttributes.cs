/*
 * Holds a character's six base attributes as fields Unity can serialize. The MinValue attributes
 * give floors of 1 for strength, magic, dexterity and defence and 0 for vitality and recovery. The
 * property setters clamp only at 0.
 */
using UnityEngine;

[System.Serializable]
public class CharacterAttributes {
    /// <summary>
    /// Because the setters clamp at 0, code can set Strength, Magic, Dexterity or Defence to 0,
    /// below the floor of 1 declared here.
    /// </summary>
    [SerializeField] [MinValue(0)] int m_vitality;
    [SerializeField] [MinValue(0)] int m_recovery;
    [SerializeField] [MinValue(1)] int m_strength = 1;
    [SerializeField] [MinValue(1)] int m_magic = 1;
    [SerializeField] [MinValue(1)] int m_dexterity = 1;
    [SerializeField] [MinValue(1)] int m_defence = 1;

    public CharacterAttributes() {
        m_strength = 1;
        m_magic = 1;
        m_defence = 1;
        m_dexterity = 1;
        m_vitality = 0;
        m_recovery = 0;
    }

    /// <summary>
    /// Copies all six values, so the new object can change without affecting source. source must
    /// not be null.
    /// </summary>
    public CharacterAttributes(CharacterAttributes source) {
        m_strength = source.m_strength;
        m_magic = source.m_magic;
        m_defence = source.m_defence;
        m_dexterity = source.m_dexterity;
        m_vitality = source.m_vitality;
        m_recovery = source.m_recovery;
    }

    public int Strength { 
        get { return m_strength; }
        // Negative input is clamped, so setting -5 stores 0. The other setters do the same.
        set { m_strength = Mathf.Max(value, 0); }
    }
    public int Magic { 
        get { return m_magic; }
        set { m_magic = Mathf.Max(value, 0); }
    }
    public int Dexterity { 
        get { return m_dexterity; }
        set { m_dexterity = Mathf.Max(value, 0); }
    }
    public int Defence { 
        get { return m_defence; }
        set { m_defence = Mathf.Max(value, 0); }
    }
    public int Vitality { 
        get { return m_vitality; }
        set { m_vitality = Mathf.Max(value, 0); }
    }
    public int Recovery { 
        get { return m_recovery; }
        set { m_recovery = Mathf.Max(value, 0); }
    }
}
