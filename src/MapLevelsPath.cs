/*
 * Draws the dotted trail between level nodes named "Level N" under this object. ShowPath clears
 * old dots and places all dots at once for each consecutive pair from fromLevel to toLevel.
 * UnlockPath draws one segment dot by dot in a coroutine and activates the target node. Dots are
 * copies of pathElement parented here, and ClearPath finds them by the "(Clone)" suffix
 * Instantiate gives. _maxLevel records the last level reached and tells showLevel which node to
 * activate.
 */
using UnityEngine;

public class MapLevelsPath : MonoBehaviour {
	public GameObject pathElement;
	public string assetRoot = "Graphics";
	public string assetPath = "Map";
	public string assetName = "dot";
	public float spaceThreshold = 0.06f;

	private int _maxLevel = 0;

	/// <summary>
	/// Fails at once without a pathElement, since every dot and the ClearPath name check need it.
	/// </summary>
	private void Awake() {
		if (pathElement == null) {
			throw new UnityException("Element path needed");
		}
		var pathTexture = Resources.Load(assetRoot + "/" + DeviceSupportInfo.GraphicPrefix + "/" + assetPath + "/" + assetName, typeof(Texture2D)) as Texture2D;
		_maxLevel = 1;
	}

	private System.Collections.IEnumerator animateDots(Vector3 startPosition, Vector3 endPosition, float time) {
		Vector3 difference = endPosition - startPosition;
		// Count is segment length over spaceThreshold, rounded up: 0.3 units at 0.06 gives 5 dots
		// at t = 0, 0.2, 0.4, 0.6, 0.8, each after waiting time/5, so the whole segment takes
		// about time seconds.
		var dotNumber = Mathf.CeilToInt(difference.magnitude / spaceThreshold);
		for (int i = 0; i < dotNumber; ++i) {
			var nextDot = Instantiate(pathElement) as GameObject;
			nextDot.transform.parent = gameObject.transform;
			nextDot.transform.localPosition = Vector3.Lerp(startPosition, endPosition, 1f / dotNumber * i);
			yield return new WaitForSeconds(time / dotNumber);
		}
	}

	private void showLevel() {
		// Throws if no child named for _maxLevel exists.
		gameObject.transform.FindChild ("Level " + _maxLevel).gameObject.SetActive (true);
	}

	/// <summary>
	/// Dots at once along the path from node "Level fromLevel" to node "Level toLevel".
	/// </summary>
	public void ShowPath(int fromLevel, int toLevel) {
		ClearPath();
		// Pairs with a missing node are skipped without error; ShowPath(1, 1) draws nothing but
		// still clears.
		for (int level = fromLevel; level < toLevel; ++level) {
			Transform start = gameObject.transform.FindChild("Level " + level);
			Transform end = gameObject.transform.FindChild("Level " + (level + 1));
			if (start && end) {
				addDots(start.localPosition, end.localPosition);
			}
		}
		_maxLevel = toLevel;
	}

	/// <summary>
	/// Shows node "Level level" and draws the dots to it from the previous node over time seconds.
	/// </summary>
	public void UnlockPath(int level, float time) {
		// Set first so showLevel activates this level's node.
		_maxLevel = level;
		Transform start = gameObject.transform.FindChild("Level " + (level - 1));
		Transform end = gameObject.transform.FindChild("Level " + level);
		if (start && end) {
			StartCoroutine(animateDots(start.localPosition, end.localPosition, time));
		}
		showLevel();
	}

	private void addDots(Vector3 startPosition, Vector3 endPosition) {
		var dotNumber = Mathf.CeilToInt((endPosition - startPosition).magnitude / spaceThreshold);
		for (int i = 0; i < dotNumber; ++i) {
			var dot = Instantiate(pathElement) as GameObject;
			dot.transform.parent = gameObject.transform;
			dot.transform.localPosition = Vector3.Lerp(startPosition, endPosition, 1f / dotNumber * i);
		}
	}

	/// <summary>
	/// Stops a running unlock animation and removes every dot (the copies of pathElement).
	/// </summary>
	public void ClearPath() {
		// Stopping coroutines first keeps a running unlock animation from adding dots after the
		// clear.
		StopAllCoroutines();
		foreach (Transform child in gameObject.transform) {
			// Destroy is deferred to the end of the frame, so removing children while iterating
			// them does not disturb the loop.
			if (child.name == pathElement.name + "(Clone)") {
				Destroy(child.gameObject);
			}
		}
	}
}
