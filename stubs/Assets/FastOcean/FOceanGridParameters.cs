// Stand-in for FastOcean's grid parameters: the settings of one ocean surface that the game reads.
using System;

namespace FastOcean
{
    /// <summary>
    /// The surface's settings: the water level in world space.
    /// </summary>
    [Serializable]
    public class FOceanGridParameters
    {
        public float oceanHeight;
    }
}
