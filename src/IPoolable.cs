using UnityEngine.Events;

/// <summary>
/// An object a Pool hands out and takes back: the pool calls these as an instance is created,
/// handed out again and taken back, and takes it back when it raises Expired.
/// </summary>
public interface IPoolable<T>
{
	event UnityAction<T> Expired;

	void OnPooledInstanceCreated();

	void OnPooledInstanceRestored();

	void OnPooledInstanceFreed();
}
