// Stand-in for RAIN AI's EntityRig: the component that makes its game object a sensed Entity.
using UnityEngine;

namespace RAIN.Entities
{
    /// <summary>
    /// Holds the entity of its game object. The entity's form defaults to this object.
    /// </summary>
    public class EntityRig : MonoBehaviour
    {
        [SerializeField] private Entity m_entity = new Entity();

        public Entity Entity
        {
            get { return m_entity; }
        }

        private void Awake()
        {
            if (m_entity.Form == null)
            {
                m_entity.Form = gameObject;
            }

            m_entity.LinkAspects();
        }
    }
}
