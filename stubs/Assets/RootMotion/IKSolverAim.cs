// Stand-in for Final IK's aim solver: the weight with which the aim goal is reached (no bones are posed here).
using System;

namespace RootMotion.FinalIK
{
    /// <summary>
    /// The aim solver's settings. IKPositionWeight blends from no aim (0) to full aim (1).
    /// </summary>
    [Serializable]
    public class IKSolverAim
    {
        public float IKPositionWeight = 1f;
    }
}
