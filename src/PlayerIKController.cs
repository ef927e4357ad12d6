using UnityEngine;

/// <summary>
/// Places the feet of the current class's model on the ground with IK, when enabled.
/// </summary>
public class PlayerIKController : MonoBehaviour
{
    public bool m_enableFootIK = true;

    /// <summary>
    /// Points foot IK at the class's model. The engine stand-in solves no IK, so there is nothing
    /// to point here.
    /// </summary>
    public void ConfigureFootIK(PlayerClass playerClass)
    {
    }
}
