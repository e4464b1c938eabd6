using System.Collections.Generic;
using UnityEngine;

// Picks the graphics tier ("Low", "Med"...) whose minimum screen size, graphics memory and dpi the
// device meets.
public class DeviceSupportInfo : MonoBehaviour {
	
	public static string GraphicPrefix;
	
	private List<(int width, int height, string prefix, int minMemory, int minDpi)> _tiers = new List<(int, int, string, int, int)>();
	
	public void AddResolution(int width, int height, string prefix, int minMemory, int minDpi)
	{
		_tiers.Add((width, height, prefix, minMemory, minDpi));
	}
	
	// Tiers are added lowest first; the last one met wins. Sizes are compared in either orientation.
	public void Check()
	{
		int longSide = Mathf.Max(Screen.width, Screen.height);
		int shortSide = Mathf.Min(Screen.width, Screen.height);
		foreach(var tier in _tiers){
			if(longSide >= Mathf.Max(tier.width, tier.height) && shortSide >= Mathf.Min(tier.width, tier.height)
				&& SystemInfo.graphicsMemorySize >= tier.minMemory && Screen.dpi >= tier.minDpi){
				GraphicPrefix = tier.prefix;
			}
		}
	}
}
