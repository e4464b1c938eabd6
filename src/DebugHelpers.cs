using UnityEngine;

/// <summary>
/// Helpers for log messages.
/// </summary>
public static class DebugHelpers
{
    /// <summary>
    /// The object's path from its root, e.g. "Map/Level 3/icon".
    /// </summary>
    public static string GetNameInHierarchy(GameObject go)
    {
        string path = go.name;
        for (Transform t = go.transform.parent; t != null; t = t.parent)
        {
            path = t.name + "/" + path;
        }
        return path;
    }
}
