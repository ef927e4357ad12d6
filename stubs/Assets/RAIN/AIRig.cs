// Stand-in for RAIN AI's AIRig: the component that holds an AI and runs it every frame.
using UnityEngine;

namespace RAIN.Core
{
    /// <summary>
    /// Runs its AI: the elements' AIInit once at Start, then every frame the senses and the
    /// elements' Pre in Update and their Post in LateUpdate. The body defaults to this object.
    /// </summary>
    public class AIRig : MonoBehaviour
    {
        [SerializeField] private AI m_ai = new AI();

        public AI AI
        {
            get { return m_ai; }
        }

        private void Awake()
        {
            if (m_ai.Body == null)
            {
                m_ai.Body = gameObject;
            }
        }

        private void Start()
        {
            m_ai.AIInit();
        }

        private void Update()
        {
            m_ai.Pre();
        }

        private void LateUpdate()
        {
            m_ai.Post();
        }
    }
}
