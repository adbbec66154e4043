/*
 * Builds a run scene whose first character has a FaceSkin outfit category, eye and mouth texture
 * names and eight segment materials. It also adds a Tan face skin prefab with a red
 * CharacterSkinTint, and an EyesOpen texture, to Resources under the Tan path. Putting Tan on
 * through ChangeItem must raise no exception, give segment material 1 the Tan EyesOpen texture and
 * colour segment material 2 red.
 */
using System.IO;
using UnityEngine;
using Xunit;

/// <summary>
/// The game's character manager (CharacterManager_Welrovio): a face skin brings its own eyes and
/// mouth and tints the skin.
/// </summary>
public class FaceSkinTests
{
	[Fact]
	public void FaceSkinPutOnBringsItsEyesAndMouthAndTintsTheSkin()
	{
		// Kept so the eye material can be checked against this exact instance.
		Texture2D lEyes = new Texture2D(1, 1) { name = "EyesOpen" };
		RunScene.Create(s =>
		{
			CharacterManager lCharacters = CharacterManager.Instance;
			CharacterManager.CharacterData lHugo = ((CharacterManager.CharacterData[])SceneBuilder.Get(lCharacters, "m_CharacterList"))[0];
			lHugo.m_OutfitCategories = new[] { new CharacterManager.CharacterData.OutfitCategory { m_Category = "FaceSkin", m_Default = "Pale", m_Prefabs = new[] { "FaceSkin" } } };
			lHugo.m_EyeTextureNames = new[] { "EyesClosed", "EyesOpen" };
			lHugo.m_MouthTextureNames = new[] { "Mouth" };
			SceneBuilder.Child(lHugo.m_CharacterBase.transform, "Mesh");
			// Must match the Mesh child just added under the character base.
			lCharacters.m_MeshBone = "Mesh";
			lHugo.m_HatRender = SceneBuilder.Child(lHugo.m_CharacterBase.transform, "Hat").gameObject;
			lCharacters.m_SegmentMaterial = new Material[8];
			for (int i = 0; i < 8; i++)
			{
				lCharacters.m_SegmentMaterial[i] = new Material((Shader)null);
			}
			// Index 3 carries the face skin's material name; the other materials stay unnamed.
			lCharacters.m_SegmentMaterial[3].name = "Avatar_FaceSkin";
			lCharacters.m_AvatarTextures = new Texture[5];
			GameObject lSkin = EngineLoop.CreatePrefab("FaceSkin");
			lSkin.AddComponent<CharacterSkinTint>().m_Colour = Color.red;
			Resources.Add("Hugo/FaceSkin/Tan/FaceSkin", lSkin);
			Resources.Add("Hugo/FaceSkin/Tan/EyesOpen", lEyes);
		});
		EngineLoop.Step();
		// A file named after the Tan prefab's resource path is placed in persistentDataPath before
		// the item is changed.
		File.WriteAllBytes(Path.Combine(Application.persistentDataPath, "Hugo_FaceSkin_Tan_FaceSkin.png"), new byte[] { 0x89, (byte)'P', (byte)'N', (byte)'G', 13, 10, 26, 10, 0, 0, 0, 13, (byte)'I', (byte)'H', (byte)'D', (byte)'R', 0, 0, 0, 8, 0, 0, 0, 8 });

		CharacterManager.Instance.ChangeItem("FaceSkin", "Tan", true);
		EngineLoop.Step(2);

		Assert.True(RunScene.Exceptions().Count == 0, string.Join("\n", RunScene.Exceptions()));
		Assert.Same(lEyes, CharacterManager.Instance.m_SegmentMaterial[1].mainTexture);
		Assert.Equal(Color.red, CharacterManager.Instance.m_SegmentMaterial[2].color);
	}
}
