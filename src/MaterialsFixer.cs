/*
 * Replaces a material's main texture with the same-named texture under Graphics/<device prefix>/
 * in Resources. For example, "logo" with prefix Med loads Graphics/Med/logo. If nothing loads, the
 * material is left as it was and debug builds log an error.
 */
using UnityEngine;

public class MaterialsFixer
{
	public static void FixMaterial(Material material)
    {
		if(material && material.mainTexture)
        {
			string assetName = material.mainTexture.name;
			string assetFullName = "Graphics/"+DeviceSupportInfo.GraphicPrefix+"/"+assetName;
			Texture texture = Resources.Load( assetFullName, typeof( Texture2D )) as Texture2D;
			if(texture)
            {
				material.mainTexture = texture;
			}
            else if(Debug.isDebugBuild)
            {
                Debug.LogError("Can't load texture at path '"+assetFullName+"' to change texture '"+assetName+"' in material '"+material.name+"'.");
			}
		}
	}
}
