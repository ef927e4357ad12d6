// Stand-in for RAIN AI's NavigationTarget: a named place in the scene that an AI can move to.
using UnityEngine;

namespace RAIN.Navigation.Targets
{
    /// <summary>
    /// A place an AI can be sent to; its position is the object's.
    /// </summary>
    public class NavigationTarget : MonoBehaviour
    {
        public Vector3 Position
        {
            get { return transform.position; }
        }
    }
}
