using UnityEngine;

/// <summary>
/// One frame of a TexturePacker atlas as AtlasManager keeps it: position and size as fractions of
/// the atlas size.
/// </summary>
public class TextureInfo
{
    public string atlasName;
    public Vector2 position;
    public Vector2 size;
    public bool rotated;
    public bool trimmed;
}
