using UnityEngine;

/// <summary>
/// Extra editor gizmo shapes.
/// </summary>
public static class GizmosExtension
{
    /// <summary>
    /// A line from "from" along "direction" with a two-stroke head of headSize at its end.
    /// </summary>
    public static void DrawArrow(Vector3 from, Vector3 direction, float headSize)
    {
        Vector3 to = from + direction;
        Gizmos.DrawLine(from, to);
        Vector3 back = -direction.normalized * headSize;
        Vector3 side = new Vector3(-back.y, back.x, 0f) * 0.5f;
        Gizmos.DrawLine(to, to + back + side);
        Gizmos.DrawLine(to, to + back - side);
    }
}
