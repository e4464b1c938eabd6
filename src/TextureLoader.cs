/*
 * Picks a texture quality folder from the screen width. On Awake it loads the player's body-part
 * textures from that folder in Resources into the materials of the matching children of
 * Player_Prefab. SetTextureFolderLocation must run first, since the load paths are built from
 * folderLocation.
 */
using UnityEngine;

public class TextureLoader : MonoBehaviour {
    /// <summary>
    /// Starts as the low folder and is replaced in Awake.
    /// </summary>
    private string folderLocation = "Graphics/GamePlayTextures_low";
    void Awake()
    {        
        SetTextureFolderLocation();
        ApllyTextures();
    }

    private void SetTextureFolderLocation()
    {
        // Below 800 px wide uses low, 800 to 1499 uses medium and 1500 or more uses high, so a
        // 1280-wide screen loads from the _med folder.
        if (Screen.width < 800)
        {
            folderLocation = "Graphics/GamePlayTextures_low";
        }
        else if (Screen.width >= 800 && Screen.width < 1500)
        {
            folderLocation = "Graphics/GamePlayTextures_med";
        }
        else
        {
            folderLocation = "Graphics/GamePlayTextures_hig";
        }
    }

    private void ApllyTextures()
    {
        
        GameObject player = GameObject.Find("Player_Prefab");


        // Assigning through sharedMaterial changes the material itself, so every renderer using
        // that material shows the new texture; each child path must exist under Player_Prefab.
        player.transform.FindChild("woods").renderer.sharedMaterial.mainTexture = Resources.Load(folderLocation + "/Player/caveman_wood") as Texture2D;
        player.transform.FindChild("Player/Body").renderer.sharedMaterial.mainTexture = Resources.Load(folderLocation + "/Player/caveman_body") as Texture2D;
        player.transform.FindChild("Player/Body/Arm").renderer.sharedMaterial.mainTexture = Resources.Load(folderLocation + "/Player/caveman_arm_upper") as Texture2D;
        player.transform.FindChild("Player/Body/Arm/Hand").renderer.sharedMaterial.mainTexture = Resources.Load(folderLocation + "/Player/caveman_hand") as Texture2D;
        player.transform.FindChild("Player/Body/Head").renderer.sharedMaterial.mainTexture = Resources.Load(folderLocation + "/Player/caveman_head") as Texture2D;
        player.transform.FindChild("Player/Shooter/Shoter_Object").renderer.sharedMaterial.mainTexture = Resources.Load(folderLocation + "/Player/caveman_emiter") as Texture2D;
        // Both wheels take the same caveman_wheel texture.
        player.transform.FindChild("Player/circle_1/Shoter_Object_01").renderer.sharedMaterial.mainTexture = Resources.Load(folderLocation + "/Player/caveman_wheel") as Texture2D;
        player.transform.FindChild("Player/circle_2/Shoter_Object_02").renderer.sharedMaterial.mainTexture = Resources.Load(folderLocation + "/Player/caveman_wheel") as Texture2D;
        player.transform.FindChild("Player/L-Leg").renderer.sharedMaterial.mainTexture = Resources.Load(folderLocation + "/Player/caveman_leg_right") as Texture2D;
        player.transform.FindChild("Player/R-Leg").renderer.sharedMaterial.mainTexture = Resources.Load(folderLocation + "/Player/caveman_leg_right") as Texture2D;
       
    }
}
