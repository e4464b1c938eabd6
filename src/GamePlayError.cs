/*
 * On Awake, stores this object's TextMesh in a static field.
 */
using UnityEngine;

public class GamePlayError : MonoBehaviour 
{
	public static TextMesh _error_Text;
	
	void Awake()
	{
		_error_Text = gameObject.GetComponent<TextMesh>();
	}
}
