// Stand-in for FastOcean's FOcean: the ocean object, whose children hold its grids (nothing is drawn here).
using UnityEngine;

namespace FastOcean
{
    /// <summary>
    /// The ocean; its FOceanGrid children are the surface.
    /// </summary>
    public class FOcean : MonoBehaviour
    {
    }
}
