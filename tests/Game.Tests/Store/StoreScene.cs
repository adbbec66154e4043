using System;
using FuzzNetClient.FuzzServer;
using FuzzNetClient.Store.Core;
using UnityEngine;

/// <summary>
/// Test helper standing in for the scene around the store: the game controller (its boot and
/// frame work switched off), the global and static configurations, the message queue, the UI root
/// with its fade and wait panels, message dialog and need-more popups, the billing platform, and
/// the store catalogue handed to the game as its store-data callback does.
/// </summary>
public static class StoreScene
{
	public static Transform Build(params StoreFront[] pFronts)
	{
		EngineLoop.Reset();

		GameObject lGame = new GameObject("GameController");
		lGame.SetActive(false);
		lGame.AddComponent<MoonBug>();
		lGame.AddComponent<GameController>();
		lGame.SetActive(true);
		lGame.GetComponent<GameController>().enabled = false;

		new GameObject("GlobalConfig").AddComponent<HTR2GlobalConfig>();
		new GameObject("StaticConfig").AddComponent<HTR2StaticConfig>();
		// The main menu's message space; a test adds the message types it queues there.
		SceneBuilder.Add<MessageScreens.MessageManager>("MessageManager", null, m => m.m_MsgSpaceData = new[] { new MessageScreens.MessageManager.MessageSpaceData { m_SpaceName = "MainMenu", m_MaxMessagesPerSpace = 5 } });
		new GameObject("PromoOfferController").AddComponent<PromoOfferController>();

		Transform lRoot = new GameObject("UIRoot").transform;
		Transform lFade = SceneBuilder.Child(lRoot, "Fade");
		lFade.gameObject.AddComponent<UIPanel>();
		lFade.gameObject.AddComponent<TweenAlpha>();
		Transform lWait = SceneBuilder.Child(lRoot, "Wait");
		lWait.gameObject.AddComponent<UIPanel>();
		SceneBuilder.Child(lWait, "BackButton");
		UI lUI = SceneBuilder.Add<UI>("UI", lRoot);
		lUI.enabled = false;
		SceneBuilder.Child(lRoot, "ManagedLabel MessageTitle").gameObject.AddComponent<UILabel>();
		SceneBuilder.Child(lRoot, "ManagedLabel MessageMessage").gameObject.AddComponent<UILabel>();
		Screen<Message>(new GameObject("Message"), lRoot);
		NeedMorePopup<NeedMoreCoinsPopup>(lRoot);
		NeedMorePopup<NeedMoreTicketsPopup>(lRoot);

		new GameObject("InAppPurchaseManager").AddComponent<InAppPurchaseManager>();
		GameController.Instance.OnStoreDataCacheManagerReady(new GetStoreFrontsResponse { StoreFronts = pFronts });
		EngineLoop.Step(3);
		return lRoot;
	}

	/// <summary>
	/// The server publishes a new global configuration with these values (JSON), and the game
	/// fetches it.
	/// </summary>
	public static void PublishConfig(string pKey, string pJson)
	{
		System.Collections.Generic.Dictionary<string, object> lConfig = Server.Current.GenericConfiguration;
		lConfig["$timestamp"] = (long)lConfig["$timestamp"] + 1;
		lConfig[pKey] = MiniJSON.Json.Deserialize(pJson);
		HTR2GlobalConfig.Instance.UpdateGlobalConfig();
		EngineLoop.Step(3);
	}

	/// <summary>
	/// A screen of the UI, with no camera position of its own.
	/// </summary>
	public static T Screen<T>(GameObject pObject, Transform pRoot, Action<T> pWire = null) where T : UIScreenBase
	{
		pObject.transform.SetParent(pRoot, false);
		T lScreen = SceneBuilder.Add<T>(pObject, pWire);
		SceneBuilder.Set(lScreen, "m_CameraPosition", null);
		return lScreen;
	}

	static void NeedMorePopup<T>(Transform pRoot) where T : UIScreenBase
	{
		GameObject lPopup = new GameObject(typeof(T).Name);
		PriceRewardLabel lPrice = SceneBuilder.Add<PriceRewardLabel>("Price", lPopup.transform);
		Screen<T>(lPopup, pRoot, p => SceneBuilder.Set(p, "m_PackPriceLabel", lPrice));
	}
}
