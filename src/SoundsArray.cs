using UnityEngine;

/// <summary>
/// Sound effects switch: isMute is read before every effect is played.
/// </summary>
public class SoundsArray : MonoBehaviour
{
	public static bool isMute;

	public void EnableAllSounds()
	{
		isMute = false;
	}

	public void DisableAllSounds()
	{
		isMute = true;
	}
}
