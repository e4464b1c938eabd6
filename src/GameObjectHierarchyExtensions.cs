/*
 * Every helper walks a Transform's children recursively in child order, so a search returns the
 * first match in pre-order, while the visitor and the collider switch reach every descendant,
 * inactive ones included.
 */
using System;
using UnityEngine;

/// <summary>
/// Hierarchy helpers: depth-first search by name (the object itself first), re-parenting that keeps
/// the child's local pose, and switching every collider below an object.
/// </summary>
public static class GameObjectHierarchyExtensions
{
	public static Transform FindGameObjectByNameInHierarchy(this Transform transform, string name)
	{
		// The object's own name is checked before its children, so it wins over a descendant with
		// the same name; null means no match anywhere below.
		if (transform.name == name) {
			return transform;
		}
		foreach (Transform child in transform) {
			Transform found = child.FindGameObjectByNameInHierarchy(name);
			if (found != null) {
				return found;
			}
		}
		return null;
	}

	public static GameObject FindGameObjectByNameInHierarchy(this GameObject gameObject, string name)
	{
		Transform found = gameObject.transform.FindGameObjectByNameInHierarchy(name);
		return found != null ? found.gameObject : null;
	}

	public static void VisitGameObjectByNameInHierarchy(this GameObject gameObject, string name, Action<GameObject> visitor)
	{
		// Unlike the search, the walk does not stop at a match: the visitor runs for every match,
		// parent before children.
		if (gameObject.name == name) {
			visitor(gameObject);
		}
		foreach (Transform child in gameObject.transform) {
			child.gameObject.VisitGameObjectByNameInHierarchy(name, visitor);
		}
	}

	public static void ChangeParentWithoutChangingLocalTransformations(this Transform newParent, Transform child)
	{
		Vector3 localPosition = child.localPosition;
		Quaternion localRotation = child.localRotation;
		Vector3 localScale = child.localScale;
		// Setting parent keeps the world pose by changing the local values, so the saved local
		// values are written back afterwards.
		child.parent = newParent;
		child.localPosition = localPosition;
		child.localRotation = localRotation;
		child.localScale = localScale;
	}

	public static void SetCollidersEnabledInHierarchy(this Transform transform, bool enabled)
	{
		foreach (Collider collider in transform.GetComponents<Collider>()) {
			collider.enabled = enabled;
		}
		foreach (Transform child in transform) {
			child.SetCollidersEnabledInHierarchy(enabled);
		}
	}
}
