/*
 * Sets the TextMesh to "v." plus the stored bundle version when a VersionInfoStorage is assigned
 * with displayInRelease on; otherwise it clears the text. It then destroys this component, so the
 * check runs once per object.
 */
using UnityEngine;

/// <summary>
/// Attach to TextMesh to display version info from storage // VersionInfoStorage.
/// </summary>
[RequireComponent (typeof(TextMesh))]
[ExecuteInEditMode]
public class VersionInfo : MonoBehaviour
{
	public VersionInfoStorage versionInfoStorage;

	void Awake()
	{
		if(versionInfoStorage && versionInfoStorage.displayInRelease)
		{
			DisplayVersion();
		}
		else
		{
			HideVersion();
		}

		Destroy(this);
	}
	
	void DisplayVersion()
	{
		SetText("v."+versionInfoStorage.bundleVersionString);
	}

	void HideVersion()
	{
		SetText(string.Empty);
	}
	
	void SetText(string text)
	{
		TextMesh textMesh = GetComponent<TextMesh>();
		if(textMesh)
		{
			textMesh.text = text;
		}
	}
}
