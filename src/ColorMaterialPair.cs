/*
 * Serializable pairs that let the inspector map an id or a name to a prefab or a material.
 */
using UnityEngine;

 
[System.Serializable]
public class IdPrefabPair
{
	public int id;
	public GameObject prefab;
}
 
[System.Serializable]
public class NameMaterialPair
{
	public string name;
	public Material material;
}

[System.Serializable]
public class NamePrefabPair
{
	public string name;
	public GameObject prefab;
}
