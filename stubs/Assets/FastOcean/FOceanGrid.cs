// Stand-in for FastOcean's FOceanGrid: one ocean surface, its height and whether it is drawn (nothing is drawn here).
using UnityEngine;

namespace FastOcean
{
    /// <summary>
    /// An ocean surface at baseParam.oceanHeight, drawn while renderEnabled.
    /// </summary>
    public class FOceanGrid : MonoBehaviour
    {
        public bool renderEnabled = true;
        public FOceanGridParameters baseParam = new FOceanGridParameters();
    }
}
