using UnityEngine;

namespace Beldavik.UI
{
    /// <summary>
    /// A screen of a menu, opened and closed by its MenuStateMachine. Its content is shown only while
    /// it is open; the state itself stays active, so it can open on input.
    /// </summary>
    public class MenuState : MonoBehaviour
    {
        [SerializeField] private int m_id;
        [SerializeField] private GameObject m_content;

        public int ID
        {
            get { return m_id; }
        }

        public bool IsOpen { get; private set; }

        public virtual void OnEnter()
        {
            IsOpen = true;
            m_content.SetActive(true);
        }

        public virtual void OnExit()
        {
            IsOpen = false;
            m_content.SetActive(false);
        }
    }
}
