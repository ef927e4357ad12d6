// Stand-in for UnityEngine.Events: UnityEvent with code-added listeners and scene-wired (persistent) ones.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine.Events
{
    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 arg0);
    public delegate void UnityAction<T0, T1>(T0 arg0, T1 arg1);

    /// <summary>A listener wired in a scene or prefab: a target object and a method name (kept through Instantiate).</summary>
    [Serializable]
    public class PersistentCall
    {
        public Object target;
        public string methodName;
    }

    [Serializable]
    public abstract class UnityEventBase
    {
        [SerializeField] private List<PersistentCall> m_PersistentCalls = new List<PersistentCall>();
        [NonSerialized] private List<Delegate> m_runtime;

        /// <summary>Stand-in API: wires a listener as a scene or prefab would (copied by Instantiate to the copy's target).</summary>
        public void AddPersistentListener(Object target, string methodName) =>
            m_PersistentCalls.Add(new PersistentCall { target = target, methodName = methodName });

        protected List<Delegate> Runtime => m_runtime ??= new List<Delegate>();

        protected void InvokeAll(params object[] args)
        {
            foreach (PersistentCall call in m_PersistentCalls.ToArray())
            {
                if (call.target == null) continue;
                MethodInfo m = null;
                for (Type t = call.target.GetType(); t != null && m == null; t = t.BaseType)
                    foreach (MethodInfo c in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                        if (c.Name == call.methodName && (c.GetParameters().Length == args.Length || c.GetParameters().Length == 0)) { m = c; break; }
                m?.Invoke(call.target, m.GetParameters().Length == 0 ? null : args);
            }
            foreach (Delegate d in Runtime.ToArray()) d.DynamicInvoke(args);
        }
    }

    [Serializable]
    public class UnityEvent : UnityEventBase
    {
        public void AddListener(UnityAction call) => Runtime.Add(call);
        public void Invoke() => InvokeAll();
    }

    [Serializable]
    public class UnityEvent<T0> : UnityEventBase
    {
        public void AddListener(UnityAction<T0> call) => Runtime.Add(call);
        public void Invoke(T0 arg0) => InvokeAll(arg0);
    }
}
