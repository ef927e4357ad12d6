using UnityEngine;

/// <summary>
/// A projectile that flies to a point.
/// </summary>
public interface IBulletProjectile
{
    void SetDestination(Vector3 destination);
}
