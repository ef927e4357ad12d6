using System.Collections.Generic;

namespace Beldavik.Saving
{
    /// <summary>
    /// Named values (numbers, text, flags) kept outside a save game's state.
    /// </summary>
    [System.Serializable]
    public class DataStorage
    {
        private Dictionary<string, object> m_values = new Dictionary<string, object>();

        public bool Has(string key)
        {
            return m_values.ContainsKey(key);
        }

        /// <summary>
        /// The value under the key, or defaultValue when there is none or it is of another type.
        /// </summary>
        public T Get<T>(string key, T defaultValue)
        {
            object value;
            return m_values.TryGetValue(key, out value) && value is T ? (T)value : defaultValue;
        }

        public void Set<T>(string key, T value)
        {
            m_values[key] = value;
        }

        public void Delete(string key)
        {
            m_values.Remove(key);
        }
    }
}
