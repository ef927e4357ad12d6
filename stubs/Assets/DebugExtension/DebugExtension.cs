// Stand-in for the DebugExtension asset: debug shapes drawn as lines through Debug.DrawLine.
using UnityEngine;

/// <summary>
/// Draws debug shapes out of lines.
/// </summary>
public static class DebugExtension
{
    /// <summary>
    /// A capsule from start to end: a ring of the radius around each end and four lines along
    /// its side.
    /// </summary>
    public static void DebugCapsule(Vector3 start, Vector3 end, Color color, float radius, float duration, bool depthTest)
    {
        Vector3 axis = end - start;
        Vector3 up = axis.sqrMagnitude > 0f ? axis.normalized : Vector3.up;
        Vector3 side = Vector3.Cross(up, Mathf.Abs(up.y) < 0.9f ? Vector3.up : Vector3.right).normalized * radius;
        Vector3 front = Vector3.Cross(up, side).normalized * radius;

        const int segments = 16;
        for (int i = 0; i < segments; i++)
        {
            float a = i * 2f * Mathf.PI / segments;
            float b = (i + 1) * 2f * Mathf.PI / segments;
            Vector3 from = side * Mathf.Cos(a) + front * Mathf.Sin(a);
            Vector3 to = side * Mathf.Cos(b) + front * Mathf.Sin(b);
            Debug.DrawLine(start + from, start + to, color, duration, depthTest);
            Debug.DrawLine(end + from, end + to, color, duration, depthTest);
        }

        Debug.DrawLine(start + side, end + side, color, duration, depthTest);
        Debug.DrawLine(start - side, end - side, color, duration, depthTest);
        Debug.DrawLine(start + front, end + front, color, duration, depthTest);
        Debug.DrawLine(start - front, end - front, color, duration, depthTest);
    }
}
