using UnityEngine;

/// <summary>
/// A button drawn by two child objects, one per state.
/// </summary>
public class StateButton : MonoBehaviour
{
	public GameObject stateNormal;
	public GameObject stateHighlighted;
}
