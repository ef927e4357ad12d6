using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Keeps copies of a template for reuse. GetObject hands out a freed copy or a new one; a copy
/// comes back to the pool when it raises Expired.
/// </summary>
public class Pool<T> where T : Component, IPoolable<T>
{
	private readonly GameObject m_template;
	private readonly Stack<T> m_freeObjects = new Stack<T>();
	private readonly List<T> m_activeObjects = new List<T>();
	private bool m_disposed;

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
	/// Destroys the copies in the pool now, and each copy still out when it comes back.
	/// </summary>
	public void Dispose()
	{
		m_disposed = true;
		while (m_freeObjects.Count > 0)
		{
			DestroyObject(m_freeObjects.Pop());
		}
	}

	private void FreeObject(T obj)
	{
		// A copy expiring again while already back is ignored.
		if (!m_activeObjects.Remove(obj))
		{
			return;
		}

		if (m_disposed)
		{
			DestroyObject(obj);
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
