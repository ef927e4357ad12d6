using UnityEngine;

/// <summary>
/// A bullet the action camera can follow.
/// </summary>
public interface AS_IBullet
{
	GameObject gameObject { get; }
	Transform transform { get; }
}
