// Stand-in for TPHelper of the TexturePacker mesh-sprite toolkit: switches the texture of the TPMeshTexture on the
// same object and shows it.
using UnityEngine;

public class TPHelper : MonoBehaviour
{
    public string currentTexture; // the last name given to OnTextureChange

    public void OnTextureChange(string textureName)
    {
        currentTexture = textureName;
        TPMeshTexture mesh = GetComponent<TPMeshTexture>();
        if (mesh == null) return;
        mesh.texture = textureName;
        mesh.UpdateView();
    }
}
