// Stand-in for Final IK's AimIK: the aim solver component; the game's AI sets how strongly it aims.
using UnityEngine;

namespace RootMotion.FinalIK
{
    /// <summary>
    /// Aims a bone chain; holds its solver.
    /// </summary>
    public class AimIK : MonoBehaviour
    {
        public IKSolverAim solver = new IKSolverAim();
    }
}
