// Stand-in for RAIN AI's AI: the body, working memory, senses and custom elements that an AIRig runs.
using System;
using System.Collections.Generic;
using RAIN.BehaviorTrees;
using RAIN.Memory;
using RAIN.Perception.Sensors;
using UnityEngine;

namespace RAIN.Core
{
    /// <summary>
    /// One AI: its body, its working memory, its senses, its custom elements and its mind. Each tick
    /// senses first, then runs every element's Pre, then the mind; Post runs late in the frame. The
    /// elements are kept by type, so a copy made by Instantiate gets fresh elements of the same types.
    /// </summary>
    [Serializable]
    public class AI
    {
        [SerializeField] private GameObject m_body;
        [SerializeField] private WorkingMemory m_workingMemory = new WorkingMemory();
        [SerializeField] private List<RangeSensor> m_senses = new List<RangeSensor>();
        [SerializeField] private List<string> m_elementTypes = new List<string>();
        [SerializeField] private BehaviorTree m_mind = new BehaviorTree();

        [NonSerialized] private List<CustomAIElement> m_elements;
        [NonSerialized] private bool m_isInitialized;

        /// <summary>
        /// The game object this AI moves and acts for.
        /// </summary>
        public GameObject Body
        {
            get { return m_body; }
            set { m_body = value; }
        }

        public WorkingMemory WorkingMemory
        {
            get { return m_workingMemory; }
        }

        public IList<RangeSensor> Senses
        {
            get { return m_senses; }
        }

        /// <summary>
        /// The behaviour tree run on every tick after the elements' Pre.
        /// </summary>
        public BehaviorTree Mind
        {
            get { return m_mind; }
        }

        private List<CustomAIElement> Elements
        {
            get
            {
                if (m_elements == null)
                {
                    m_elements = new List<CustomAIElement>();
                    foreach (string typeName in m_elementTypes)
                    {
                        var element = (CustomAIElement)Activator.CreateInstance(Type.GetType(typeName, true));
                        element.AI = this;
                        m_elements.Add(element);
                    }
                }
                return m_elements;
            }
        }

        /// <summary>
        /// Stand-in API: adds an element of type T, as the rig's editor would. An element added
        /// after the AI has started is initialised at once.
        /// </summary>
        public T AddCustomElement<T>() where T : CustomAIElement, new()
        {
            List<CustomAIElement> elements = Elements;
            var element = new T();
            element.AI = this;
            elements.Add(element);
            m_elementTypes.Add(typeof(T).AssemblyQualifiedName);

            if (m_isInitialized)
            {
                element.AIInit();
            }
            return element;
        }

        /// <summary>
        /// The custom elements, in the order they were added.
        /// </summary>
        public IList<CustomAIElement> CustomElements
        {
            get { return Elements.AsReadOnly(); }
        }

        internal void AIInit()
        {
            m_isInitialized = true;
            foreach (CustomAIElement element in Elements.ToArray())
            {
                element.AIInit();
            }
        }

        internal void Pre()
        {
            foreach (RangeSensor sensor in m_senses)
            {
                sensor.Sense(this);
            }

            foreach (CustomAIElement element in Elements.ToArray())
            {
                element.Pre();
            }

            m_mind.Tick(this);
        }

        internal void Post()
        {
            foreach (CustomAIElement element in Elements.ToArray())
            {
                element.Post();
            }
        }
    }
}
