using UnityEngine;

/// <summary>
/// One of a squad: the characters whose SquadMember names the same squad. A member calls the others
/// to help against an opponent and tells them to flee; each hears it as a message (see AICharacter).
/// </summary>
public class SquadMember : MonoBehaviour
{
    [SerializeField] private string m_squad;

    /// <summary>
    /// Sends OnAssistanceRequested with the opponent to the other active members.
    /// </summary>
    public void RequestAssistance(GameObject opponent)
    {
        SendToSquad("OnAssistanceRequested", opponent);
    }

    /// <summary>
    /// Sends OnFlee to the other active members.
    /// </summary>
    public void Flee()
    {
        SendToSquad("OnFlee", null);
    }

    private void SendToSquad(string message, GameObject opponent)
    {
        foreach (SquadMember member in FindObjectsOfType<SquadMember>())
        {
            if (member != this && member.m_squad == m_squad)
            {
                member.SendMessage(message, opponent, SendMessageOptions.DontRequireReceiver);
            }
        }
    }
}
