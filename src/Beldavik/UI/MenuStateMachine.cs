using System.Collections.Generic;
using UnityEngine;

namespace Beldavik.UI
{
    /// <summary>
    /// The stack of open menu screens: the MenuStates under this object, found by their ID.
    /// </summary>
    public class MenuStateMachine : MonoBehaviour
    {
        private Stack<MenuState> m_openStates = new Stack<MenuState>();

        /// <summary>
        /// Opens the state with this ID on top of those already open.
        /// </summary>
        public void PushState(int id)
        {
            foreach (MenuState state in GetComponentsInChildren<MenuState>(true))
            {
                if (state.ID == id)
                {
                    m_openStates.Push(state);
                    state.OnEnter();
                    return;
                }
            }
            Debug.LogError("No menu state with ID " + id, this);
        }

        /// <summary>
        /// Closes the state opened last.
        /// </summary>
        public void PopState()
        {
            if (m_openStates.Count > 0)
            {
                m_openStates.Pop().OnExit();
            }
        }
    }
}
