/*
 * Loads a texture from Resources and sets it as the renderer's main texture, choosing the path by
 * the device graphics prefix. Awake calls Apply when isAutoApply is set, and OnEnable calls it
 * regardless of that flag. wasApplied lets only the first call made with a non-empty prefix load
 * anything. Subclasses such as AtlasSprite extend Apply.
 */
using UnityEngine;

/// <summary>
/// Attached to 3D object. Set texture to 3D object.
/// By using 3D object we can suport every resolution.
/// </summary>
[RequireComponent (typeof(Renderer))]
public class SingleSprite : MonoBehaviour
{
    public string assetRoot = "Graphics";
    public string assetName = string.Empty;
    public bool isMultiResolutionSupport = true;
    public bool isAutoApply = true;
    protected Renderer _renderer;
    
    /// <summary>
    /// Unity message
    /// </summary>
    private void Awake()
    {
        _renderer = gameObject.renderer;

        if (_renderer == null)
        {
            Debug.LogError("Need renderer for object");
            return;
        }

        if (isAutoApply)
        {
            Apply();
        }
    }

    /// <summary>
    /// This is set only after a prefix is known, so a call made while the prefix is empty is
    /// retried by the next OnEnable or explicit Apply.
    /// </summary>
    private bool wasApplied;
    public virtual void Apply()
    {
        if(wasApplied)
        {
            return;
        }
        if(string.IsNullOrEmpty(DeviceSupportInfo.GraphicPrefix))
        {
            return;
        }
        wasApplied = true;
        string assetFullPath;
        TPMeshTexture spriteMeshTexture = gameObject.GetComponent<TPMeshTexture>();
        if(spriteMeshTexture)
        {
            // An atlas of "ch01_t01/x/atl_s_1" keeps only its first and last segments and becomes
            // "ch01_t01/<prefix>/atl_s_1". An atlas with no slash falls back to assetName.
            string[] atlasPath = spriteMeshTexture.atlas.Split('/');
            if(atlasPath.Length > 1)
            {
                string module = atlasPath[0]; // ch01_t01
                string fileName = atlasPath[atlasPath.Length - 1]; // atl_s_1
                assetFullPath = module + "/" + DeviceSupportInfo.GraphicPrefix + "/" + fileName;
            }else{
                assetFullPath = CreatePath(assetName);
            }

        } else {
            assetFullPath = CreatePath(assetName);
        }

        Texture2D texture;
        if(!string.IsNullOrEmpty(assetFullPath))
        {
            texture = Resources.Load(assetFullPath, typeof(Texture2D)) as Texture2D;
        }else{
            texture=null;
        }
        
        // try to find default path
        if(texture == null && spriteMeshTexture) {
             assetFullPath = CreatePath(assetName);
            texture = Resources.Load(assetFullPath, typeof(Texture2D)) as Texture2D;
        }
        
        if(texture != null)
        {
            if(_renderer.material != null)
            {
                _renderer.material.mainTexture = texture;
            }else{
                Debug.LogError("Object '"+_renderer.name+"' has not attached material!");
            }
        }
        else
        {
            if(Debug.isDebugBuild)
            {
                Debug.LogWarning("Can't get texture for '"+DeviceSupportInfo.GraphicPrefix+"' using path '"+assetFullPath+"'. Game object '"+DebugHelpers.GetNameInHierarchy(gameObject)+"'.");
            }
        }
    }
    
    private void OnEnable()
    {
        Apply();
    }
    
    /// <summary>
    /// Create path for resources. Default separator '/'.
    /// </summary>
    protected string CreatePath(string fileName)
    {
        // With default fields and prefix Med, CreatePath("bg") gives "Graphics/Med/bg". With
        // isMultiResolutionSupport off, it gives "Graphics/bg".
        string path = assetRoot;
        
        if (isMultiResolutionSupport && DeviceSupportInfo.GraphicPrefix != string.Empty)
        {
            path = path + "/" + DeviceSupportInfo.GraphicPrefix;
        }
        
        return path + "/" + fileName;
    }
}
