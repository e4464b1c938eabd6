/*
 * Extends SingleSprite by setting the mesh UVs to the atlas region named spriteName once the base
 * texture loads.
 */
using UnityEngine;

public class AtlasSprite : SingleSprite
{
    public string spriteName;

    public override void Apply()
    {
        base.Apply();
        Singleton<AtlasManager>.Instance.ApplySprite(CreatePath(assetName), spriteName, gameObject.GetComponent<MeshFilter>().mesh);
    }
}
