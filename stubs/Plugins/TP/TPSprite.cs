// Stand-in for TPSprite / TPSpriteEx of the TexturePacker mesh-sprite toolkit: a list of frame (texture) names, one
// of them shown; showFrame also puts the frame on the TPMeshTexture of the same object when there is one.
using System.Collections.Generic;
using UnityEngine;

public class TPSprite : MonoBehaviour
{
    public List<string> frames = new List<string>();

    public void showFrame(int index)
    {
        if (index < 0 || index >= frames.Count) return;
        TPMeshTexture mesh = GetComponent<TPMeshTexture>();
        if (mesh == null) return;
        mesh.texture = frames[index];
        mesh.UpdateView();
    }
}

public class TPSpriteEx : TPSprite { }
