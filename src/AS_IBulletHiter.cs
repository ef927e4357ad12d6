using UnityEngine;

/// <summary>
/// A target a bullet can hit; the action camera looks at its LookAtTarget.
/// </summary>
public interface AS_IBulletHiter
{
	GameObject LookAtTarget { get; }
}
