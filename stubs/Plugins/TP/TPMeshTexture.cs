// Stand-in for TPMeshTexture / TPMeshTextureEx of the TexturePacker mesh-sprite toolkit: holds the atlas and texture
// (frame) name; nothing is drawn here, so UpdateView does nothing.
using UnityEngine;

public class TPMeshTexture : MonoBehaviour
{
    public string atlas;        // atlas resource path, e.g. "ch01_t01/.../atl_s_1"
    public string texture;      // frame name in the atlas, e.g. "Powerup_1.png"

    public void UpdateView() { }
}

public class TPMeshTextureEx : TPMeshTexture { }
