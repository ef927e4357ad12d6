using System;
using System.Collections.Generic;

/// <summary>
/// Keeps objects of any kind for reuse: GetObject hands out a freed object or a new one from the
/// create function, FreeObject takes one back.
/// </summary>
public class GenericPool<T>
{
	private Func<T> m_createFunc;
	private Action<T> m_freeAction;
	// Guessed meaning of the third argument: called on a freed object as it is handed out again.
	private Action<T> m_restoreAction;
	private Stack<T> m_freeObjects = new Stack<T>();

	public GenericPool(Func<T> createFunc, Action<T> freeAction, Action<T> restoreAction)
	{
		m_createFunc = createFunc;
		m_freeAction = freeAction;
		m_restoreAction = restoreAction;
	}

	public T GetObject()
	{
		if (m_freeObjects.Count == 0)
		{
			return m_createFunc();
		}

		T obj = m_freeObjects.Pop();
		if (m_restoreAction != null)
		{
			m_restoreAction(obj);
		}
		return obj;
	}

	public void FreeObject(T obj)
	{
		if (m_freeAction != null)
		{
			m_freeAction(obj);
		}
		m_freeObjects.Push(obj);
	}
}
