using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Keeps copies of a template for reuse. GetObject hands out a freed copy or a new one; a copy
/// comes back to the pool when it raises Expired.
/// </summary>
public class Pool<T> where T : Component, IPoolable<T>
{
	private GameObject m_template;
	private Stack<T> m_freeObjects = new Stack<T>();
	private List<T> m_activeObjects = new List<T>();

	public Pool(GameObject template)
	{
		m_template = template;
	}

	/// <summary>
	/// True while any copy is handed out and not yet back.
	/// </summary>
	public bool AnyActiveObjects { get { return m_activeObjects.Count > 0; } }

	public T GetObject()
	{
		T obj = null;
		// Copies destroyed while in the pool (by a scene load, for example) are dropped.
		while (obj == null && m_freeObjects.Count > 0)
		{
			obj = m_freeObjects.Pop();
		}

		if (obj == null)
		{
			obj = Object.Instantiate(m_template).GetComponent<T>();
			obj.Expired += FreeObject;
			obj.OnPooledInstanceCreated();
		}

		m_activeObjects.Add(obj);
		obj.OnPooledInstanceRestored();
		return obj;
	}

	/// <summary>
	/// Destroys every copy, in the pool or handed out.
	/// </summary>
	public void Dispose()
	{
		while (m_freeObjects.Count > 0)
		{
			DestroyObject(m_freeObjects.Pop());
		}
		foreach (T obj in m_activeObjects)
		{
			DestroyObject(obj);
		}
		m_activeObjects.Clear();
	}

	private void FreeObject(T obj)
	{
		// A copy expiring again while already back is ignored.
		if (!m_activeObjects.Remove(obj))
		{
			return;
		}

		obj.OnPooledInstanceFreed();
		m_freeObjects.Push(obj);
	}

	private void DestroyObject(T obj)
	{
		obj.Expired -= FreeObject;
		if (obj != null)
		{
			Object.Destroy(obj.gameObject);
		}
	}
}
