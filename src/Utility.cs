using UnityEngine;

/// <summary>
/// Small helpers for the combat and gizmo code in the global namespace. Code inside the Beldavik
/// namespaces sees Beldavik.Utility under the same name instead.
/// </summary>
public static class Utility
{
    /// <summary>
    /// Where the attacker stands, seen from the defender: Front within 60 degrees of its forward,
    /// Back within 60 degrees of its back, Flank in between. Height is ignored.
    /// </summary>
    // The 60 degree split is a guess, the same one the dragon's hit reaction uses.
    public static AttackDirection FindAttackDirection(Transform attacker, Transform defender)
    {
        Vector3 toAttacker = attacker.position - defender.position;
        toAttacker.y = 0;
        Vector3 forward = defender.forward;
        forward.y = 0;
        float dot = Vector3.Dot(forward.normalized, toAttacker.normalized);

        if (dot >= 0.5f)
            return AttackDirection.Front;
        if (dot <= -0.5f)
            return AttackDirection.Back;
        return AttackDirection.Flank;
    }

    /// <summary>
    /// Both ends count as inside.
    /// </summary>
    public static bool WithinRange(float value, float min, float max)
    {
        return value >= min && value <= max;
    }

    /// <summary>
    /// Draws a ray from position along direction with two head strokes at its tip.
    /// </summary>
    public static void GizmoDrawArrow(Vector3 position, Vector3 direction, Color color, float arrowHeadLength, float arrowHeadAngle)
    {
        Gizmos.color = color;
        Gizmos.DrawRay(position, direction);

        Quaternion look = Quaternion.LookRotation(direction);
        Vector3 right = look * Quaternion.Euler(0, 180 + arrowHeadAngle, 0) * Vector3.forward;
        Vector3 left = look * Quaternion.Euler(0, 180 - arrowHeadAngle, 0) * Vector3.forward;
        Gizmos.DrawRay(position + direction, right * arrowHeadLength);
        Gizmos.DrawRay(position + direction, left * arrowHeadLength);
    }
}
