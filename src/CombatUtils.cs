using UnityEngine;

/// <summary>
/// Creates and removes the effect players and projectile launchers that combat parts own.
/// </summary>
public static class CombatUtils
{
    /// <summary>
    /// An instance of the effect prefab, or null without a prefab.
    /// </summary>
    public static CombatVisualEffect InstantiateVisualEffect(GameObject effectPrefab)
    {
        return effectPrefab != null ? Object.Instantiate(effectPrefab).GetComponent<CombatVisualEffect>() : null;
    }

    public static void DestroyVisualEffect(CombatVisualEffect effect)
    {
        if (effect != null)
        {
            Object.Destroy(effect.gameObject);
        }
    }

    /// <summary>
    /// An instance of the launcher prefab, or null without a prefab.
    /// </summary>
    public static CombatProjectile InstantiateProjectile(GameObject projectilePrefab)
    {
        return projectilePrefab != null ? Object.Instantiate(projectilePrefab).GetComponent<CombatProjectile>() : null;
    }
}
