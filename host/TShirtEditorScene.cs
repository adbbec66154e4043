using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The TShirtEditor scene's root objects (the host's --scene TShirtEditor): the shirt editor with
/// its inspector values (the flag grid in its scroll view with the centring, the flag prefab, an
/// input with its slider for rotation, scale and the U and V offsets, the post-processor, the
/// outfits and characters it cycles, the yes/no dialog and a button for each of its handlers), the
/// country popup with the flags bundle it shares (FrontEndScreens.Flags), the shirt layouts' data
/// manager, and the character manager and player that show the character. Every root is built
/// asleep and woken at the end, as in RaceTrackScene. Art is blank.
/// </summary>
public static class TShirtEditorScene
{
	public const string kName = "TShirtEditor";

	/// <summary>The fields of the editor's inputs, with the handler each one's submit calls.</summary>
	static readonly string[,] kInputs =
	{
		{ "rotationField", "InputEvent_RotationChanged" }, { "scale", "InputEvent_ScaleChanged" }, { "uOffset", "InputEvent_UChanged" }, { "vOffset", "InputEvent_VChanged" },
	};

	public static void Create()
	{
		GameObject lUIRoot = Root("UI Root");
		GameObject lData = Root("TShirtDataManager");
		SceneObjects.Add<TShirtDataManager>(lData);
		GameObject lCharacters = Root("CharacterManager_Welrovio");
		RaceTrackScene.CharacterManager(lCharacters);
		GameObject lPlayer = Root("Player");
		Transform lHugoRoot = SceneObjects.Child(lPlayer.transform, "HugoRoot");
		Transform lHugo = SceneObjects.Child(lHugoRoot, "Hugo");
		// The editor only poses the character through the player; its Start leaves the game controller unset in the editor, so it runs no frames here.
		SceneObjects.Add<PlayerController>(lPlayer, "m_HugoTransformRoot", lHugoRoot, "m_HugoTransform", lHugo, "m_HugoMidPoint", SceneObjects.Child(lPlayer.transform, "MidPoint"),
			"m_HugoAnimationTransform", SceneObjects.Child(lHugo, "HugoAnimation"), "m_HugoCollisionTransform", SceneObjects.Child(lPlayer.transform, "Collision")).enabled = false;
		// The country names' text: the static configuration comes through the game controller's server connection, which this scene has not, so it is held unstarted.
		GameObject lConfig = Root("HTR2StaticConfig");
		SceneObjects.Add<HTR2StaticConfig>(lConfig).enabled = false;
		GameObject lBall = Root("Ball");
		RaceTrackScene.Ball(lBall.transform);
		FrontEndScreens.Flags(lUIRoot.transform);
		CreateEditor(lUIRoot.transform);
		foreach (GameObject lRoot in new[] { lData, lCharacters, lPlayer, lConfig, lBall, lUIRoot })
		{
			lRoot.SetActive(true);
		}
	}

	static GameObject Root(string pName)
	{
		GameObject lRoot = new GameObject(pName);
		lRoot.SetActive(false);
		return lRoot;
	}

	static void CreateEditor(Transform pRoot)
	{
		Transform lEditor = SceneObjects.Child(pRoot, "TShirtEditor");
		UIPanel lPanel = SceneObjects.Add<UIPanel>("Flags", lEditor);
		UIScrollView lScroll = SceneObjects.Add<UIScrollView>(lPanel.gameObject, "movement", UIScrollView.Movement.Horizontal);
		UIGrid lGrid = SceneObjects.Add<UIGrid>("Grid", lPanel.transform);
		Transform lDialog = SceneObjects.Child(lEditor, "Dialog");
		// Each input in its row beside its slider, which its handler finds through the row.
		List<object> lValues = new List<object>();
		for (int i = 0; i < kInputs.GetLength(0); i++)
		{
			Transform lRow = SceneObjects.Child(lEditor, kInputs[i, 0]);
			SceneObjects.Add<UISlider>("Slider", lRow);
			lValues.Add(kInputs[i, 0]);
			lValues.Add(SceneObjects.Add<UIInput>("Input", lRow));
		}
		lValues.AddRange(new object[] { "flagGrid", lGrid, "flagPrefab", FrontEndScreens.Row("FlagButton", typeof(UITexture), typeof(UIButton)),
			"m_ScrollPanel", lPanel, "m_ScrollView", lScroll, "m_centerOnChild", SceneObjects.Add<UICenterOnChild>(lGrid.gameObject),
			"postProcessor", SceneObjects.Add<TShirtPostProcess>("PostProcess", lEditor), "outfitNames", new[] { "Kit_Home", "Kit_Away" },
			"validCharacters", new[] { RaceTrackScene.kCharacter }, "dialog", lDialog.gameObject, "title", SceneObjects.Add<UILabel>("Title", lDialog),
			"message", SceneObjects.Add<UILabel>("Message", lDialog) });
		TShirtEditorController lController = SceneObjects.Add<TShirtEditorController>(lEditor.gameObject, lValues.ToArray());
		for (int i = 0; i < kInputs.GetLength(0); i++)
		{
			lEditor.Find(kInputs[i, 0] + "/Input").GetComponent<UIInput>().onSubmit.Add(new EventDelegate(lController, kInputs[i, 1]));
		}
		foreach (string lHandler in new[] { "RotateCharacter", "SwitchCharacter", "SwitchOutfit", "SaveAsDefault", "SaveAs", "ClearOverride" })
		{
			SceneObjects.Button(lHandler, lEditor, lController, "ButtonEvent_" + lHandler);
		}
		SceneObjects.Button("Yes", lDialog, lController, "ButtonEvent_YesPressed");
		SceneObjects.Button("No", lDialog, lController, "ButtonEvent_NoPressed");
		lDialog.gameObject.SetActive(false);
	}
}
