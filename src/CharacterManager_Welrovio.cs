/*
 * Adds game-specific post-processing to the base character manager. Only a loaded prefab named
 * "FaceSkin" gets extra work: its eye and mouth textures are loaded by name, head meshes are
 * gathered, segment materials are tinted, and the face is reset. A newly created character passes
 * its OutfitItem to the player controller, and footstep sounds and forced face animation are
 * switched off.
 */
using UnityEngine;
using BrivaRo.FFBundleManager;
using System.IO;

public class CharacterManager_Welrovio : CharacterManager
{
    protected override void _ChangeItemPostProcess(AssetBundleLoadedArgs obj, string prefabName, int lIndex, GameObject lGo)
    {
        switch (prefabName)
        {
            case "FaceSkin":
                PostProcess_FaceSkin(obj, prefabName, lIndex, lGo);
                break;
                
            default:
                break;
        }
    }

    private void PostProcess_FaceSkin(AssetBundleLoadedArgs obj, string prefabName, int lIndex, GameObject lGo)
    {
        // The array is sized from the name list, so an entry stays null when neither the bundle
        // nor a cached file yields that texture.
        m_CurrentCharacter.m_EyeTexture = new Texture2D[m_CurrentCharacter.m_EyeTextureNames.Length];
        for (int i = 0; i < m_CurrentCharacter.m_EyeTextureNames.Length; i++)
        {
            // Load each eye texture from its asset bundle
            m_CurrentCharacter.m_EyeTexture[i] = LoadTextureFromAssetBundle(obj.bundleName, m_CurrentCharacter.m_EyeTextureNames[i]);
        }

        m_CurrentCharacter.m_MouthTexture = new Texture2D[m_CurrentCharacter.m_MouthTextureNames.Length];
        for (int i = 0; i < m_CurrentCharacter.m_MouthTextureNames.Length; i++)
        {
            // Load each mouth texture from its asset bundle
            m_CurrentCharacter.m_MouthTexture[i] = LoadTextureFromAssetBundle(obj.bundleName, m_CurrentCharacter.m_MouthTextureNames[i]);
        }

        // Head slots match the mouth texture count: with 3 mouth textures the children Head1,
        // Head2 and Head3 fill indexes 0 to 2, and a missing child leaves its slot null.
        if (m_CurrentCharacter.m_UpdatedFace == CharacterManager.eFaceRenderType.Mesh)
        {
            Transform newHead = m_MeshTransform.Find("FaceSkin");
            if (newHead != null)
            {
                // May or may not support swapping heads, depends on whether there are multiple heads in FaceSkin prefab
                m_HeadMeshes = new GameObject[m_CurrentCharacter.m_MouthTexture.Length];

                for (int i = 0; i < m_CurrentCharacter.m_MouthTexture.Length; i++)
                {
                    Transform t = newHead.Find(string.Format("Head{0}", (i + 1).ToString()));
                    if (t != null)
                    {
                        m_HeadMeshes[i] = t.gameObject;
                    }
                }
            }
        }

        // Without a CharacterSkinTint on the loaded object, both colours fall back to white.
        CharacterSkinTint lComponent = lGo.GetComponent<CharacterSkinTint>();

        // Go through the material array, lets us know which indexes allow recoloring
        for (int i = 1; i < m_SegmentMaterial.Length; i++)
        {
            // Index 0 is never recoloured because the loop starts at 1.
            m_SegmentMaterial[i].color = lComponent == null ? Color.white : lComponent.m_Colour;
            m_SegmentMaterial[i].SetColor("_ColorShade", lComponent == null ? Color.white : lComponent.m_ShadeColour);
        }


        // ResetFace runs last, after the textures and head meshes are in place.
        ResetFace();
    }

    private Texture2D LoadTextureFromAssetBundle(string bundleName, string textureName)
    {
        Texture2D tex = (Texture2D)AssetBundleManager.Instance.LoadAssetSync(bundleName, textureName, typeof(Texture2D));
        if (tex == null)
        {
            byte[] fileData;
            // Bundle "chars/hero" with texture "Eye1" maps to
            // persistentDataPath/chars_hero_Eye1.png. The slashes become underscores so the name
            // stays a single file in that folder.
            string lCustomPath = string.Format("{0}/{1}_{2}.png", Application.persistentDataPath, bundleName.Replace('/', '_'), textureName);

            if (File.Exists(lCustomPath))
            {
                fileData = File.ReadAllBytes(lCustomPath);
                // The 2x2 size is only a starting size, because LoadImage resizes the texture to
                // the decoded image.
                tex = new Texture2D(2, 2);
                tex.LoadImage(fileData);
            }
        }

        return tex;
    }

    protected override void CreateCharacterPostProcess(GameObject lGo)
    {
        OutfitItem lOutfitItem = lGo.GetComponent<OutfitItem>();
        if (lOutfitItem != null)
        {
            // The ball bone is set only when the created object carries an OutfitItem.
            PlayerController.Instance.SetBallBone(lOutfitItem);
        }
    }

    protected override bool ShouldDoFootstepSFX()
    {
        return false;
    }

    protected override bool ShouldForceFaceAnimation()
    {
        return false;
    }
}
