/*
 * Loads sprite-atlas descriptions from JSON text assets in Resources and writes a named sprite's
 * region into a mesh's UV array. AddAtlas parses each atlas path once. It turns every frame's
 * pixel rectangle into fractions of the atlas size and stores them by frame name in one shared
 * table. ApplySprite calls AddAtlas first, so an atlas loads the first time it is used.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class AtlasManager : Singleton<AtlasManager>
{
    // Atlases
	private Dictionary<string, TextureInfo> _texturesDetails = new Dictionary<string, TextureInfo>();

    // All atlases aded to the system
	private Dictionary<string, bool> _atlasesDetails = new Dictionary<string, bool>();

	public void AddAtlas(string atlasPath)
	{
        // Repeat calls with an already-loaded path return at once, so each atlas adds its frames
        // only one time.
        if (!_atlasesDetails.ContainsKey(atlasPath))
        {
            // Load textures info
            String data = (Resources.Load(atlasPath, typeof(TextAsset)) as TextAsset).text;
            _atlasesDetails.Add(atlasPath, true);

            // Get frames section
            IDictionary textures = MiniJsonExtensions.hashtableFromJson(data);
            IDictionary frames = (IDictionary)textures["frames"];
            IDictionary meta = (IDictionary)textures["meta"];

            // Texture width and height
            var size = (IDictionary)meta["size"];
            // Pixel size of the whole texture; each frame's pixel values are divided by it below.
            float width = float.Parse(size["w"].ToString());
            float height = float.Parse(size["h"].ToString());

			foreach (System.Collections.DictionaryEntry iterator in frames)
            {
            	TextureInfo textureInfo = new TextureInfo();
                var frame = (IDictionary)(((IDictionary)iterator.Value)["frame"]);
				float x = float.Parse(frame["x"].ToString());
				float y = float.Parse(frame["y"].ToString());
				float w = float.Parse(frame["w"].ToString());
				float h = float.Parse(frame["h"].ToString());
                textureInfo.atlasName = atlasPath;
                // With a 1024x512 atlas, a frame at x=256, y=128, w=64, h=64 gives position (0.25,
                // 0.25) and size (0.0625, 0.125).
                textureInfo.position = new Vector2(x / width, y / height);
				textureInfo.size = new Vector2(w / width, h / height);
                textureInfo.rotated = (bool)(((IDictionary)iterator.Value)["rotated"]);
				textureInfo.trimmed = (bool)(((IDictionary)iterator.Value)["trimmed"]);
				// Frame names share one table across all atlases, so Dictionary.Add throws if two
				// loaded atlases contain the same frame name.
				_texturesDetails.Add(iterator.Key.ToString(), textureInfo);
			}

			// Clean up memory
			Resources.UnloadUnusedAssets();
		}
    }

	public void removeAtlas(string atlasPath)
	{

	}

	public void ApplySprite(string atlasPath, string spriteName, Mesh mesh)
	{
        AddAtlas(atlasPath);

		TextureInfo textureInfo;
		Vector2[] uv = new Vector2[4];
		
		if (_texturesDetails.TryGetValue(spriteName, out textureInfo))
        {
            // The y values are negated, and indices 0 to 3 hold top-left, top-right, bottom-left
            // and bottom-right. With position (0.25, 0.25) and size (0.0625, 0.125), uv[0] is
            // (0.25, -0.25) and uv[3] is (0.3125, -0.375).
            uv [0] = new Vector2(textureInfo.position.x, -textureInfo.position.y);
			uv [1] = new Vector2(textureInfo.position.x + textureInfo.size.x, -textureInfo.position.y);
            uv[3] = new Vector2(textureInfo.position.x + textureInfo.size.x, -(textureInfo.position.y + textureInfo.size.y));
            uv [2] = new Vector2(textureInfo.position.x, -(textureInfo.position.y + textureInfo.size.y));
			mesh.uv = uv;
		} else {
			throw new UnityException("Sprite with such name does not exist in current atlasses");
		}
	}

	/// <summary>
	/// Clearing both tables makes the next ApplySprite reload its atlas from Resources.
	/// </summary>
	public void ClearAll()
	{
		_texturesDetails.Clear();
		_atlasesDetails.Clear();
	}
}
