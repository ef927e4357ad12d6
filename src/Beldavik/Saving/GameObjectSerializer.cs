/*
 * Save builds one GameObjectStorage keyed by component, in two passes. First, the components on
 * this object that implement ISavableComponent save themselves; then each listed component goes to
 * the serializer registered for its exact type. Load walks the same two passes. The serializer
 * table is static, built by reflection on first use and shared by every instance.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Beldavik.Saving
{
    /// <summary>
    /// Saves the state of its object under its ID: that of every ISavableComponent on it, and that
    /// of each listed component through the IComponentSerializer made for its type.
    /// </summary>
    public class GameObjectSerializer : MonoBehaviour
    {
        [SerializeField]
        private string m_id;

        [SerializeField]
        private List<Component> m_customSerializedComponents;

        /// <summary>
        /// Maps a component type to one serializer instance; if two serializer classes name the
        /// same type, the one GetTypes returns later replaces the earlier.
        /// </summary>
        private static Dictionary<Type, IComponentSerializer> s_customSerializers;

        public string ID
        {
            get { return m_id; }
        }

        public GameObjectStorage Save(SavePass savePass)
        {
            GameObjectStorage storage = new GameObjectStorage();
            foreach (ISavableComponent component in GetComponents<ISavableComponent>())
            {
                ComponentStorage saveData = component.Save(savePass);
                // A null result puts no entry in the storage.
                if (saveData != null)
                {
                    // The cast holds because GetComponents only returns components; the component
                    // itself is the key Load looks up.
                    storage.Set((Component)component, saveData);
                }
            }

            foreach (Component component in m_customSerializedComponents)
            {
                // A listed component whose type has no serializer is skipped without notice.
                IComponentSerializer serializer = GetCustomSerializer(component);
                if (serializer != null)
                {
                    storage.Set(component, serializer.Save(component, savePass));
                }
            }
            return storage;
        }

        public void Load(GameObjectStorage storage)
        {
            foreach (ISavableComponent component in GetComponents<ISavableComponent>())
            {
                ComponentStorage saveData = storage.Get((Component)component);
                if (saveData != null)
                {
                    component.Load(saveData);
                }
            }

            foreach (Component component in m_customSerializedComponents)
            {
                IComponentSerializer serializer = GetCustomSerializer(component);
                ComponentStorage saveData = storage.Get(component);
                if (serializer != null && saveData != null)
                {
                    serializer.Load(component, saveData);
                }
            }
        }

        private void Reset()
        {
            // Unity calls Reset when the component is added or reset in the editor, so each reset
            // gives a new ID.
            m_id = Utility.GetUniqueID();
        }

        private static IComponentSerializer GetCustomSerializer(Component component)
        {
            if (s_customSerializers == null)
            {
                s_customSerializers = new Dictionary<Type, IComponentSerializer>();
                // Only this assembly is scanned; serializer classes in other assemblies are never
                // found.
                foreach (Type type in typeof(GameObjectSerializer).Assembly.GetTypes())
                {
                    CustomSerializerAttribute attribute = (CustomSerializerAttribute)Attribute.GetCustomAttribute(type, typeof(CustomSerializerAttribute));
                    if (attribute != null && typeof(IComponentSerializer).IsAssignableFrom(type))
                    {
                        // CreateInstance needs a public parameterless constructor on the
                        // serializer class.
                        s_customSerializers[attribute.ComponentType] = (IComponentSerializer)Activator.CreateInstance(type);
                    }
                }
            }

            IComponentSerializer serializer;
            // The lookup uses the exact runtime type, so a subclass of a registered type gets no
            // serializer; a miss leaves serializer null.
            s_customSerializers.TryGetValue(component.GetType(), out serializer);
            return serializer;
        }
    }
}
