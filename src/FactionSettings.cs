using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Which factions fight each other, loaded by RPGUtils from Resources "Data/faction_settings".
/// Characters of one faction are allies; a pair is listed once, in either order. Pairs listed
/// nowhere are neutral.
/// </summary>
[CreateAssetMenu(menuName = "PelroRa/Faction Settings")]
public class FactionSettings : ScriptableObject
{
    [System.Serializable]
    public class FactionPair
    {
        public Faction a;
        public Faction b;

        public bool Matches(Faction x, Faction y)
        {
            return (a == x && b == y) || (a == y && b == x);
        }
    }

    [SerializeField]
    private List<FactionPair> m_allies = new List<FactionPair>();
    [SerializeField]
    private List<FactionPair> m_enemies = new List<FactionPair>();

    public bool AreCharactersEnemies(Character a, Character b)
    {
        return m_enemies.Exists(pair => pair.Matches(a.Faction, b.Faction));
    }

    public bool AreCharactersAllies(Character a, Character b)
    {
        return a.Faction == b.Faction || m_allies.Exists(pair => pair.Matches(a.Faction, b.Faction));
    }

    public bool AreCharactersNeutral(Character a, Character b)
    {
        return !AreCharactersEnemies(a, b) && !AreCharactersAllies(a, b);
    }
}
