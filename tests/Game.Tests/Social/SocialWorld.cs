using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using FuzzNetClient;
using FuzzNetClient.FuzzServer;
using UnityEngine;

/// <summary>
/// Test helper of the online-play tests: the program's start to its main menu (the host's scene)
/// and a click of a menu button; or, for the tests of parts the host does not hold, a stand-in
/// scene: the game controller, the player's settings, the interface root with its fade and wait
/// panels, and the screens and pages a test adds, each with blank placeholders in the serialized
/// slots the test leaves empty (the game's own components among them, filled the same way).
/// </summary>
public static class SocialWorld
{
	private static readonly Assembly s_Stubs = typeof(GameObject).Assembly;

	/// <summary>
	/// Where the screens and pages go: the interface root's parent (a run scene's own, when a test
	/// builds one).
	/// </summary>
	public static Transform Root { get; set; }

	/// <summary>
	/// A fresh engine and server; the game controller and the interface are there but not running
	/// (their frames drive the run, which these tests do not play).
	/// </summary>
	public static void Start(string pPrefsFolder = null)
	{
		if (pPrefsFolder == null)
		{
			EngineLoop.Reset();
		}
		else
		{
			EngineLoop.Reset(pPrefsFolder);
		}
		GameObject lController = new GameObject("GameController");
		lController.AddComponent<MoonBug>();
		lController.AddComponent<GameController>().enabled = false;
		new GameObject("User").AddComponent<User>();
		new GameObject("HTR2GlobalConfig").AddComponent<HTR2GlobalConfig>();
		new GameObject("HTR2StaticConfig").AddComponent<HTR2StaticConfig>();

		Root = new GameObject("UI Root").transform;
		GameObject lUi = new GameObject("UI");
		lUi.transform.SetParent(Root, false);
		Panel("Fade", lUi.transform).AddComponent<TweenAlpha>();
		Panel("Wait", lUi.transform);
		new GameObject("BackButton").transform.SetParent(lUi.transform.Find("Wait"), false);
		lUi.SetActive(false);
		lUi.AddComponent<UI>().enabled = false;
		lUi.SetActive(true);
		Dialog();
		Add<FacebookPictureHelper>("FacebookPictureHelper");
		EngineLoop.Step(3);
	}

	/// <summary>
	/// The program's start to its main menu (the host's scene), with the saves kept in pPrefs, if given.
	/// </summary>
	public static void Boot(string pPrefs = null)
	{
		GameControllerTests.Boot(pPrefs);
		Root = UI.Instance.transform.parent;
	}

	/// <summary>
	/// Clicks the main menu's button of the name and steps a few frames.
	/// </summary>
	public static void Click(string pButton)
	{
		UIScene.Click(UISingletonScreen<MainMenuScreen>.Instance.transform.Find("InnerMainMenu/" + pButton).GetComponent<UIButton>());
		EngineLoop.Step(4);
	}

	/// <summary>
	/// The message dialog, with the title and text labels that it finds by name.
	/// </summary>
	public static Message Dialog()
	{
		return Add<Message>("Message", m =>
		{
			new GameObject("ManagedLabel MessageTitle", typeof(UILabel)).transform.SetParent(m.transform, false);
			new GameObject("ManagedLabel MessageMessage", typeof(UILabel)).transform.SetParent(m.transform, false);
		});
	}

	/// <summary>
	/// The text of the message dialog.
	/// </summary>
	public static string DialogText
	{
		get { return UI.Instance.GetLabel("ManagedLabel MessageMessage").text; }
	}

	/// <summary>
	/// Fails with the messages when a script logged an error or threw.
	/// </summary>
	public static void NoErrors()
	{
		if (EngineLoop.Errors.Count > 0)
		{
			Xunit.Assert.Fail(string.Join("\n", EngineLoop.Errors));
		}
	}

	/// <summary>
	/// Fails with the messages when a script threw (on a run scene, whose data other parts of the
	/// game log as missing).
	/// </summary>
	public static void NoExceptions()
	{
		List<string> lExceptions = RunScene.Exceptions();
		if (lExceptions.Count > 0)
		{
			Xunit.Assert.Fail(string.Join("\n", lExceptions));
		}
	}

	/// <summary>
	/// The player's balance of the currency setting.
	/// </summary>
	public static int Balance(string pKey)
	{
		int lValue;
		User.Instance.GetSetting(pKey, out lValue);
		return lValue;
	}

	/// <summary>
	/// A registered account on the server (another player).
	/// </summary>
	public static Server.Player Player(string pIdentifier, int pGoals = 0, int pTrophies = 0)
	{
		Server.Player lPlayer = Server.Current.GetPlayer(pIdentifier);
		lPlayer.Registered = true;
		lPlayer.DisplayName = pIdentifier;
		lPlayer.Goals = pGoals;
		lPlayer.Trophies = pTrophies;
		return lPlayer;
	}

	/// <summary>
	/// The player signs in with Facebook (the stand-in's local identity) from the game's login.
	/// </summary>
	public static void LogIn()
	{
		FacebookLoginManager.Singleton.Login(GameController.Instance.fuzzNetter);
		EngineLoop.Step(3);
	}

	public static string Me
	{
		get { return AnonymousIdentifierManager.AnonymousIdentifier; }
	}

	/// <summary>
	/// A panel of the interface, shown or hidden by name.
	/// </summary>
	public static GameObject Panel(string pName, Transform pParent)
	{
		GameObject lPanel = new GameObject(pName);
		lPanel.transform.SetParent(pParent, false);
		lPanel.AddComponent<UIPanel>();
		return lPanel;
	}

	/// <summary>
	/// A component on a new object under the root, its empty slots filled, awake once wired.
	/// </summary>
	public static T Add<T>(string pName, Action<T> pWire = null) where T : Component
	{
		GameObject lObject = new GameObject(pName);
		lObject.transform.SetParent(Root, false);
		return Add(lObject, pWire);
	}

	public static T Add<T>(GameObject pObject, Action<T> pWire = null) where T : Component
	{
		bool lActive = pObject.activeSelf;
		pObject.SetActive(false);
		T lComponent = pObject.AddComponent<T>();
		if (pWire != null)
		{
			pWire(lComponent);
		}
		Fill(lComponent, 0);
		pObject.SetActive(lActive);
		return lComponent;
	}

	public static void Set(object pTarget, string pField, object pValue)
	{
		SceneBuilder.Set(pTarget, pField, pValue);
	}

	public static object Get(object pTarget, string pField)
	{
		return SceneBuilder.Get(pTarget, pField);
	}

	private static void Fill(object pTarget, int pDepth, Transform pHome = null)
	{
		Transform lHome = pTarget is Component ? ((Component)pTarget).transform : pHome;
		for (Type lType = pTarget.GetType(); lType != null && lType.Assembly != s_Stubs && lType != typeof(object); lType = lType.BaseType)
		{
			foreach (FieldInfo lField in lType.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
			{
				// A screen without a camera position leaves the camera where it is.
				if (lField.GetCustomAttribute<NonSerializedAttribute>() != null || lField.IsInitOnly || lField.IsLiteral || (!lField.IsPublic && lField.GetCustomAttribute<SerializeField>() == null) || lField.Name == "m_CameraPosition")
				{
					continue;
				}
				object lValue = lField.GetValue(pTarget);
				if (lValue == null || (lValue is UnityEngine.Object && (UnityEngine.Object)lValue == null))
				{
					lValue = Placeholder(lField.FieldType, lField.Name, lHome, pDepth);
					if (lValue != null)
					{
						lField.SetValue(pTarget, lValue);
					}
				}
			}
		}
	}

	private static object Placeholder(Type pType, string pName, Transform pHome, int pDepth)
	{
		if (pType == typeof(string) || pHome == null)
		{
			return null;
		}
		if (pType.IsArray)
		{
			return Array.CreateInstance(pType.GetElementType(), 0);
		}
		if (pType.IsGenericType && typeof(IList).IsAssignableFrom(pType))
		{
			return Activator.CreateInstance(pType);
		}
		if (pType == typeof(GameObject) || pType == typeof(Transform))
		{
			Transform lChild = new GameObject(pName).transform;
			lChild.SetParent(pHome, false);
			return pType == typeof(GameObject) ? (object)lChild.gameObject : lChild;
		}
		if (typeof(Component).IsAssignableFrom(pType) && pType.IsAbstract && pType.Assembly == s_Stubs)
		{
			// An abstract engine or interface type (a tweener): the first concrete kind of it.
			pType = Array.Find(s_Stubs.GetTypes(), lType => pType.IsAssignableFrom(lType) && !lType.IsAbstract) ?? pType;
		}
		if (typeof(Component).IsAssignableFrom(pType) && !pType.IsAbstract && !pType.IsGenericTypeDefinition && (pType.Assembly == s_Stubs || pDepth < 2))
		{
			GameObject lChild = new GameObject(pName);
			lChild.transform.SetParent(pHome, false);
			lChild.SetActive(false);
			Component lComponent = lChild.AddComponent(pType);
			Fill(lComponent, pDepth + 1);
			lChild.SetActive(true);
			return lComponent;
		}
		if (pType.GetConstructor(Type.EmptyTypes) == null || pType.IsAbstract)
		{
			return null;
		}
		if (typeof(UnityEngine.Object).IsAssignableFrom(pType))
		{
			UnityEngine.Object lAsset = (UnityEngine.Object)Activator.CreateInstance(pType);
			lAsset.name = pName;
			return lAsset;
		}
		if (pType.IsClass && pType.GetCustomAttribute<SerializableAttribute>() != null && !typeof(Delegate).IsAssignableFrom(pType))
		{
			object lValue = Activator.CreateInstance(pType);
			Fill(lValue, pDepth + 1, pHome);
			return lValue;
		}
		return null;
	}
}
