// Stand-in for the Unity engine's GameObject: a named, tagged, layered holder of components in a hierarchy.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    /// <summary>
    /// Imitates Unity's GameObject, Component and Behaviour: each object keeps its components in
    /// its own list, and activation, enabling, adding components, messages and lookups by name or
    /// tag are handed on to Host.
    /// </summary>
    public enum SendMessageOptions { RequireReceiver, DontRequireReceiver }

    public sealed class GameObject : Object
    {
        [NonSerialized] internal readonly List<Component> m_components = new List<Component>();
        [NonSerialized] internal bool m_activeSelf = true;
        [NonSerialized] internal bool m_dontDestroyOnLoad;
        [NonSerialized] internal bool m_isPrefab;
        [NonSerialized] private Transform m_transform;

        public GameObject() : this("New Game Object") { }
        public GameObject(string name, params Type[] components)
        {
            this.name = name;
            m_transform = new Transform();
            m_transform.m_gameObject = this;
            m_components.Add(m_transform);
            Host.Register(this);
            foreach (Type t in components) AddComponent(t);
        }

        internal GameObject(string name, bool bare)
        {
            this.name = name;
        }

        internal void SetTransform(Transform t) { m_transform = t; }

        public Transform transform => m_transform;
        public string tag { get; set; } = "Untagged";
        public int layer { get; set; }
        public bool activeSelf => m_activeSelf;
        public bool activeInHierarchy => !m_destroyed && !m_isPrefab && m_activeSelf && (m_transform.parent == null || m_transform.parent.gameObject.activeInHierarchy);

        /// <summary>Stand-in API: keeps this object out of play as a prefab; its instances come out active.</summary>
        public GameObject AsPrefab()
        {
            m_isPrefab = true;
            Host.Unregister(this);
            return this;
        }

        public void SetActive(bool value)
        {
            if (m_activeSelf == value) return;
            var before = Host.ActiveBehaviours(this);
            m_activeSelf = value;
            Host.HierarchyActivationChanged(this, before);
        }

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));
        public Component AddComponent(Type type)
        {
            foreach (RequireComponent req in type.GetCustomAttributes<RequireComponent>(true))
                foreach (Type t in new[] { req.m_Type0, req.m_Type1, req.m_Type2 })
                    if (t != null && GetComponent(t) == null) AddComponent(t);
            var c = (Component)Activator.CreateInstance(type, true);
            c.m_gameObject = this;
            m_components.Add(c);
            Host.ComponentAdded(c);
            return c;
        }

        public T GetComponent<T>() => (T)(object)GetComponent(typeof(T));
        public Component GetComponent(Type type) => m_components.FirstOrDefault(c => !c.m_destroyed && type.IsInstanceOfType(c));
        public T[] GetComponents<T>() => m_components.Where(c => !c.m_destroyed && c is T).Cast<T>().ToArray();
        public T GetComponentInChildren<T>(bool includeInactive = false) => m_transform.GetComponentInChildren<T>(includeInactive);
        public T[] GetComponentsInChildren<T>(bool includeInactive = false) => m_transform.GetComponentsInChildren<T>(includeInactive);
        public T GetComponentInParent<T>() => m_transform.GetComponentInParent<T>();

        public void SendMessage(string method, object value = null, SendMessageOptions options = SendMessageOptions.RequireReceiver)
        {
            Host.SendMessage(this, method, value, options, value != null);
        }
        public void SendMessage(string method, SendMessageOptions options) => Host.SendMessage(this, method, null, options, false);
        public void BroadcastMessage(string method, object value = null, SendMessageOptions options = SendMessageOptions.RequireReceiver)
        {
            // Unity logs an error under RequireReceiver when nothing on the object handles the
            // method. This stub passes DontRequireReceiver for every object it reaches, so the
            // options argument never has an effect.
            Host.SendMessage(this, method, value, SendMessageOptions.DontRequireReceiver, value != null);
            foreach (Transform child in m_transform.Children.ToList())
                if (child.gameObject.activeInHierarchy)
                    child.gameObject.BroadcastMessage(method, value, options);
        }
        public void BroadcastMessage(string method, SendMessageOptions options) => BroadcastMessage(method, null, options);

        public static GameObject Find(string name)
        {
            if (name.Contains("/"))
            {
                string[] parts = name.TrimStart('/').Split(new[] { '/' }, 2);
                foreach (GameObject root in Host.LiveObjects().Where(g => g.transform.parent == null && g.name == parts[0] && g.activeInHierarchy))
                {
                    Transform t = root.transform.Find(parts[1]);
                    if (t != null && t.gameObject.activeInHierarchy) return t.gameObject;
                }
                return null;
            }
            return Host.LiveObjects().FirstOrDefault(g => g.name == name && g.activeInHierarchy);
        }
        public static GameObject FindGameObjectWithTag(string tag) => Host.LiveObjects().FirstOrDefault(g => g.tag == tag && g.activeInHierarchy);
    }

    public class Component : Object
    {
        [NonSerialized] internal GameObject m_gameObject;

        public GameObject gameObject => m_gameObject;
        public Transform transform => m_gameObject?.transform;
        public override string name { get => m_gameObject?.name; set { if (m_gameObject != null) m_gameObject.name = value; } }
        public string tag { get => m_gameObject.tag; set => m_gameObject.tag = value; }
        public bool CompareTag(string t) => m_gameObject.tag == t;

        public T GetComponent<T>() => m_gameObject.GetComponent<T>();
        public T[] GetComponents<T>() => m_gameObject.GetComponents<T>();
        public T GetComponentInChildren<T>(bool includeInactive = false) => m_gameObject.GetComponentInChildren<T>(includeInactive);
        public T[] GetComponentsInChildren<T>(bool includeInactive = false) => m_gameObject.GetComponentsInChildren<T>(includeInactive);
        public T GetComponentInParent<T>() => m_gameObject.GetComponentInParent<T>();

        public void SendMessage(string method, object value = null, SendMessageOptions options = SendMessageOptions.RequireReceiver) => m_gameObject.SendMessage(method, value, options);
        public void SendMessage(string method, SendMessageOptions options) => m_gameObject.SendMessage(method, options);
        public void BroadcastMessage(string method, SendMessageOptions options) => m_gameObject.BroadcastMessage(method, options);
    }

    public class Behaviour : Component
    {
        [NonSerialized] internal bool m_enabled = true;

        public bool enabled
        {
            get => m_enabled;
            set
            {
                if (m_enabled == value) return;
                bool wasActive = isActiveAndEnabled;
                m_enabled = value;
                Host.EnabledChanged(this, wasActive);
            }
        }
        public bool isActiveAndEnabled => m_enabled && !m_destroyed && m_gameObject != null && m_gameObject.activeInHierarchy;
    }
}
