/*
 * Asset holding the version string VersionInfo shows and whether to show it.
 */
using UnityEngine;

public class VersionInfoStorage : ScriptableObject
{
	[HideInInspector]
	public string bundleVersionString;
	public bool displayInRelease;
}
