using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Test helper standing in for the interface part of the RaceTrack scene: the UI root with its Fade
/// panel and the screens a test adds, the GameController with its MoonBug, the configurations (the
/// static one with the server's document cached as the game keeps it), the adverts, the message
/// manager and the Message popup. The UI, the GameController and the configurations wake (Awake) but
/// are not started, so neither the boot, the downloads nor the HUD run.
/// </summary>
public static class UIScene
{
	public static Transform Root;

	public static UI Build()
	{
		EngineLoop.Reset();
		Root = new GameObject("UI Root").transform;
		GameObject lGame = new GameObject("GameController");
		SceneBuilder.Add<MoonBug>(lGame);
		SceneBuilder.Add<GameController>(lGame).enabled = false;
		SceneBuilder.Add<HTR2StaticConfig>("StaticConfig").enabled = false;
		SceneBuilder.Add<HTR2GlobalConfig>("GlobalConfig").enabled = false;
		SceneBuilder.Add<MiderelAdverts>("Adverts");
		SingletonMonoBehaviour<User>.Instance.SetSetting("static_staticConfigCache", Resources.Load<TextAsset>("FuzzServer/StaticConfiguration").text);

		Transform lUI = SceneBuilder.Child(Root, "UI");
		Transform lFade = Panel(lUI, "Fade").transform;
		SceneBuilder.Add<TweenAlpha>("Fade Tween", lFade).enabled = false;
		SceneBuilder.Add<UISprite>("ManagedSprite Fade", lFade);
		UI lInstance = SceneBuilder.Add<UI>(lUI.gameObject);
		lInstance.enabled = false;
		// The menus' interstitial message, switched off, in the submenus' message space.
		SceneBuilder.Add<MessageScreens.MessageManager>("MessageManager", null, pManager =>
		{
			pManager.MessagePriorities = new List<MessageScreens.MessageManager.MessageTypeData> { new MessageScreens.MessageManager.MessageTypeData { typeName = "Interstitial", disabled = true } };
			pManager.m_MsgSpaceData = new[] { new MessageScreens.MessageManager.MessageSpaceData { m_SpaceName = SubMenuInterstitialMessage.MESSAGE_SPACE_NAME } };
		});

		Transform lPanel = RaceTrackScene.MessageButtons(Screen<Message>("Message"));
		SceneBuilder.Add<UILabel>("ManagedLabel MessageTitle", lPanel);
		SceneBuilder.Add<UILabel>("ManagedLabel MessageMessage", lPanel);
		return lInstance;
	}

	/// <summary>
	/// A screen under the UI root with its panel, pPanel, as a child; pWire sets it up before Awake.
	/// The screen has no camera position of its own, so showing it leaves the camera alone. A screen
	/// that the scene keeps hidden (pActive false) wakes only when it is first shown.
	/// </summary>
	public static T Screen<T>(string pPanel, Action<T> pWire = null, bool pActive = true) where T : UIScreenBase
	{
		Transform lObject = SceneBuilder.Child(Root, typeof(T).Name);
		lObject.gameObject.SetActive(pActive);
		Panel(lObject, pPanel).gameObject.SetActive(false);
		return StoreScene.Screen(lObject.gameObject, Root, pWire);
	}

	public static UIPanel Panel(Transform pParent, string pName)
	{
		return SceneBuilder.Add<UIPanel>(pName, pParent);
	}

	/// <summary>
	/// Clicks the button as NGUI does when it is touched.
	/// </summary>
	public static void Click(UIButton pButton)
	{
		pButton.SendMessage("OnClick");
	}

	/// <summary>
	/// Clicks the shown message's button of the name (Tick, Cross, Facebook or Close), as a player answers it.
	/// </summary>
	public static void Answer(string pButton)
	{
		Click(Array.Find(Message.Instance.GetComponentsInChildren<UIButton>(), b => b.name == pButton));
	}
}
