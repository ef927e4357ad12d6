// Stand-in for RAIN AI's working memory: the named values an AI's elements (and behaviour trees) share.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace RAIN.Memory
{
    /// <summary>
    /// Named values of any type. A key never set reads as the type's default. The values set
    /// before play (in a scene or prefab) are kept through Instantiate.
    /// </summary>
    [Serializable]
    public class WorkingMemory
    {
        [SerializeField] private List<string> m_keys = new List<string>();
        [SerializeField] private List<object> m_values = new List<object>();

        /// <summary>
        /// The value under the key, or default(T) when there is none or it is not a T.
        /// </summary>
        public T GetItem<T>(string key)
        {
            object value = GetItem(key);
            return value is T ? (T)value : default(T);
        }

        /// <summary>
        /// The value under the key, or null when there is none.
        /// </summary>
        public object GetItem(string key)
        {
            int index = m_keys.IndexOf(key);
            return index < 0 ? null : m_values[index];
        }

        public void SetItem<T>(string key, T value)
        {
            int index = m_keys.IndexOf(key);
            if (index < 0)
            {
                m_keys.Add(key);
                m_values.Add(value);
            }
            else
            {
                m_values[index] = value;
            }
        }
    }
}
