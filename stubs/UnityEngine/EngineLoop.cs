// Part of the engine stand-in (no Unity counterpart): the scene and the frame loop. The host and the
// tests reset it, step frames and read what the game logged and which scenes it asked for.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public static class EngineLoop
	{
		internal enum Phase
		{
			FixedUpdate,
			Update,
			EndOfFrame
		}

		class InvokeEntry
		{
			public MonoBehaviour m_Owner;
			public string m_MethodName;
			public float m_Time;
			public float m_RepeatRate;
		}

		static readonly List<GameObject> s_Objects = new List<GameObject>();
		static readonly List<Coroutine> s_Coroutines = new List<Coroutine>();
		static readonly List<InvokeEntry> s_Invokes = new List<InvokeEntry>();
		static readonly List<KeyValuePair<Object, float>> s_Destroys = new List<KeyValuePair<Object, float>>();
		static string s_PendingScene;

		/// <summary>Every message the game logged (Debug.Log, LogWarning, LogError, LogException), in order.</summary>
		public static readonly List<string> Logs = new List<string>();

		/// <summary>The messages logged as errors or exceptions.</summary>
		public static readonly List<string> Errors = new List<string>();

		/// <summary>The scenes the game loaded (SceneManager.LoadScene), in order.</summary>
		public static readonly List<string> LoadedScenes = new List<string>();

		/// <summary>Called with a scene's name once the old scene is cleared, to create the new scene's root objects.</summary>
		public static Action<string> SceneLoader;

		/// <summary>Raised at the end of Reset, for stand-ins that keep state of their own to start afresh.</summary>
		public static event Action Resetting;

		/// <summary>Set when the game calls Application.Quit.</summary>
		public static bool QuitRequested { get; internal set; }

		/// <summary>The length of a frame: 1/Application.targetFrameRate, or 1/60 of a second when none is set.</summary>
		public static float FrameTime
		{
			get { return Application.targetFrameRate > 0 ? 1f / Application.targetFrameRate : 1f / 60f; }
		}

		/// <summary>
		/// Starts afresh: every object is gone (without messages), time is zero, input is released and
		/// PlayerPrefs are kept in pPrefsFolder (a fresh temporary folder when null).
		/// </summary>
		public static void Reset(string pPrefsFolder = null)
		{
			foreach (GameObject lObject in s_Objects)
			{
				lObject.m_Destroyed = true;
				foreach (Component lComponent in lObject.m_Components)
				{
					lComponent.m_Destroyed = true;
				}
			}
			s_Objects.Clear();
			s_Coroutines.Clear();
			s_Invokes.Clear();
			s_Destroys.Clear();
			s_PendingScene = null;
			Logs.Clear();
			Errors.Clear();
			LoadedScenes.Clear();
			SceneLoader = null;
			QuitRequested = false;
			SceneManagement.SceneManager.s_ActiveScene = "";
			Time.Reset();
			Input.Reset();
			Application.Reset();
			AndroidJavaObject.Calls.Clear();
			Physics.Reset();
			Social.Reset();
			Analytics.Analytics.Sent.Clear();
			Resources.Reset();
			Shader.Reset();
			if (pPrefsFolder == null)
			{
				pPrefsFolder = System.IO.Path.Combine(System.IO.Path.GetTempPath(), "prefs-" + Guid.NewGuid().ToString("N"));
			}
			PlayerPrefs.UseFolder(pPrefsFolder);
			Random.InitState(0);
			if (Resetting != null)
			{
				Resetting();
			}
		}

		/// <summary>A GameObject outside the scene, as a prefab is: no messages, not found; Instantiate gives a live copy, and children parented to it leave the scene too.</summary>
		public static GameObject CreatePrefab(string pName)
		{
			return new GameObject(pName, false);
		}

		/// <summary>Runs pFrames frames of FrameTime each.</summary>
		public static void Step(int pFrames = 1)
		{
			for (int i = 0; i < pFrames; i++)
			{
				RunFrame(FrameTime);
			}
		}

		/// <summary>Runs frames of FrameTime until pSeconds of real (unscaled) time have passed.</summary>
		public static void StepSeconds(float pSeconds)
		{
			double lEnd = Time.s_Realtime + pSeconds - 0.0001;
			while (Time.s_Realtime < lEnd)
			{
				RunFrame(FrameTime);
			}
		}

		/// <summary>One frame, in the engine's order: Start, FixedUpdate and physics, Update, Invoke, coroutines, LateUpdate, end of frame, destroys, scene load.</summary>
		public static void RunFrame(float pDeltaTime)
		{
			Time.BeginFrame(pDeltaTime);
			RunStarts();
			while (Time.timeScale > 0f && Time.s_FixedTime + Time.fixedDeltaTime <= Time.s_Time)
			{
				Time.s_FixedTime += Time.fixedDeltaTime;
				Time.s_InFixedStep = true;
				SendToAll("FixedUpdate", null, true);
				Physics.Simulate();
				ResumeCoroutines(Phase.FixedUpdate);
				Time.s_InFixedStep = false;
			}
			SendToAll("Update", null, true);
			RunInvokes();
			ResumeCoroutines(Phase.Update);
			SendToAll("LateUpdate", null, true);
			ResumeCoroutines(Phase.EndOfFrame);
			RunDestroys();
			RunSceneLoad();
			Input.EndFrame();
		}

		/// <summary>Sends a message (OnApplicationPause, OnApplicationQuit, ...) to every enabled script of the active objects.</summary>
		public static void SendToAll(string pMessage, object pValue = null)
		{
			SendToAll(pMessage, pValue, false);
		}

		static void SendToAll(string pMessage, object pValue, bool pStartedOnly)
		{
			List<Component> lTargets = new List<Component>();
			foreach (GameObject lObject in s_Objects)
			{
				if (!lObject.m_Destroyed && lObject.activeInHierarchy)
				{
					foreach (Component lComponent in lObject.m_Components)
					{
						if (lComponent is MonoBehaviour && lComponent.m_EnableSent && (lComponent.m_Started || !pStartedOnly) && Messages.Has(lComponent, pMessage))
						{
							lTargets.Add(lComponent);
						}
					}
				}
			}
			foreach (Component lComponent in lTargets)
			{
				if (!lComponent.m_Destroyed && lComponent.m_EnableSent)
				{
					Messages.Send(lComponent, pMessage, pValue);
				}
			}
		}

		static void RunStarts()
		{
			for (int lPass = 0; lPass < 100; lPass++)
			{
				List<Component> lPending = new List<Component>();
				foreach (GameObject lObject in s_Objects)
				{
					if (!lObject.m_Destroyed && lObject.activeInHierarchy)
					{
						foreach (Component lComponent in lObject.m_Components)
						{
							if (lComponent.m_EnableSent && !lComponent.m_Started)
							{
								lPending.Add(lComponent);
							}
						}
					}
				}
				if (lPending.Count == 0)
				{
					return;
				}
				foreach (Component lComponent in lPending)
				{
					if (!lComponent.m_Destroyed && lComponent.m_EnableSent && !lComponent.m_Started)
					{
						lComponent.m_Started = true;
						if (lComponent is MonoBehaviour)
						{
							Messages.Send(lComponent, "Start");
						}
					}
				}
			}
		}

		internal static void Register(GameObject pObject)
		{
			s_Objects.Add(pObject);
		}

		internal static void Unregister(GameObject pObject)
		{
			s_Objects.Remove(pObject);
		}

		internal static IEnumerable<GameObject> SceneObjects()
		{
			foreach (GameObject lObject in s_Objects.ToArray())
			{
				if (!lObject.m_Destroyed)
				{
					yield return lObject;
				}
			}
		}

		internal static IEnumerable<Object> FindAll(Type pType, bool pIncludeInactive)
		{
			foreach (GameObject lObject in SceneObjects())
			{
				if (!pIncludeInactive && !lObject.activeInHierarchy)
				{
					continue;
				}
				if (pType.IsInstanceOfType(lObject))
				{
					yield return lObject;
					continue;
				}
				foreach (Component lComponent in lObject.m_Components.ToArray())
				{
					if (!lComponent.m_Destroyed && pType.IsInstanceOfType(lComponent))
					{
						yield return lComponent;
					}
				}
			}
		}

		/// <summary>Sends Awake and OnEnable to the components of an object that has just become active, and to its children.</summary>
		internal static void Activate(GameObject pObject)
		{
			if (!pObject.IsLive)
			{
				return;
			}
			foreach (Component lComponent in pObject.m_Components.ToArray())
			{
				if (!pObject.IsLive)
				{
					return;
				}
				if (!lComponent.m_Destroyed)
				{
					Wake(lComponent);
				}
			}
			foreach (Transform lChild in pObject.transform.m_Children.ToArray())
			{
				Activate(lChild.gameObject);
			}
		}

		internal static void Wake(Component pComponent)
		{
			if (!pComponent.m_Awoken)
			{
				pComponent.m_Awoken = true;
				if (pComponent is MonoBehaviour)
				{
					Messages.Send(pComponent, "Awake");
				}
			}
			if (!pComponent.m_Destroyed && pComponent.IsEnabledSelf() && !pComponent.m_EnableSent && pComponent.gameObject.IsLive)
			{
				pComponent.m_EnableSent = true;
				if (pComponent is MonoBehaviour)
				{
					Messages.Send(pComponent, "OnEnable");
				}
			}
		}

		/// <summary>Sends OnDisable to the components of an object that has just become inactive, and stops their coroutines.</summary>
		internal static void Deactivate(GameObject pObject)
		{
			foreach (Component lComponent in pObject.m_Components.ToArray())
			{
				Disable(lComponent);
				if (lComponent is MonoBehaviour)
				{
					StopCoroutines((MonoBehaviour)lComponent, null);
				}
			}
			foreach (Transform lChild in pObject.transform.m_Children.ToArray())
			{
				Deactivate(lChild.gameObject);
			}
		}

		static void Disable(Component pComponent)
		{
			if (pComponent.m_EnableSent)
			{
				pComponent.m_EnableSent = false;
				if (pComponent is MonoBehaviour)
				{
					Messages.Send(pComponent, "OnDisable");
				}
			}
		}

		internal static void EnabledChanged(Behaviour pBehaviour)
		{
			if ((object)pBehaviour.m_GameObject == null)
			{
				return;
			}
			if (pBehaviour.m_Enabled)
			{
				if (pBehaviour.m_Awoken && pBehaviour.m_GameObject.IsLive)
				{
					Wake(pBehaviour);
				}
			}
			else
			{
				Disable(pBehaviour);
			}
		}

		internal static void ScheduleDestroy(Object pObject, float pTime)
		{
			s_Destroys.Add(new KeyValuePair<Object, float>(pObject, pTime));
		}

		static void RunDestroys()
		{
			List<KeyValuePair<Object, float>> lDue = s_Destroys.FindAll(p => p.Value <= Time.s_Time);
			s_Destroys.RemoveAll(p => p.Value <= Time.s_Time);
			foreach (KeyValuePair<Object, float> lPair in lDue)
			{
				if (!lPair.Key.m_Destroyed)
				{
					lPair.Key.DestroyNow();
				}
			}
			s_Objects.RemoveAll(o => o.m_Destroyed);
		}

		internal static void DestroyTree(GameObject pObject)
		{
			if (pObject.m_Destroyed)
			{
				return;
			}
			if (pObject.IsLive)
			{
				Deactivate(pObject);
			}
			List<GameObject> lTree = new List<GameObject>();
			CollectTree(pObject, lTree);
			foreach (GameObject lObject in lTree)
			{
				foreach (Component lComponent in lObject.m_Components.ToArray())
				{
					if (lComponent.m_Awoken && lComponent is MonoBehaviour && !lComponent.m_Destroyed)
					{
						Messages.Send(lComponent, "OnDestroy");
					}
				}
			}
			foreach (GameObject lObject in lTree)
			{
				foreach (Component lComponent in lObject.m_Components)
				{
					lComponent.m_Destroyed = true;
				}
				lObject.m_Destroyed = true;
			}
			Transform lParent = pObject.transform.parent;
			if ((object)lParent != null)
			{
				lParent.m_Children.Remove(pObject.transform);
			}
		}

		static void CollectTree(GameObject pObject, List<GameObject> pTree)
		{
			pTree.Add(pObject);
			foreach (Transform lChild in pObject.transform.m_Children)
			{
				CollectTree(lChild.gameObject, pTree);
			}
		}

		internal static void DestroyComponent(Component pComponent)
		{
			if (pComponent is Transform)
			{
				Debug.LogError("Destroying the transform component is not allowed.");
				return;
			}
			Disable(pComponent);
			if (pComponent is MonoBehaviour)
			{
				StopCoroutines((MonoBehaviour)pComponent, null);
				if (pComponent.m_Awoken)
				{
					Messages.Send(pComponent, "OnDestroy");
				}
			}
			pComponent.m_Destroyed = true;
			pComponent.m_GameObject.m_Components.Remove(pComponent);
		}

		internal static Coroutine StartCoroutine(MonoBehaviour pOwner, IEnumerator pRoutine, string pMethodName)
		{
			if (pRoutine == null)
			{
				throw new NullReferenceException("routine is null");
			}
			if (!pOwner.gameObject.IsLive)
			{
				Debug.LogError("Coroutine couldn't be started because the the game object '" + pOwner.name + "' is inactive!");
				return null;
			}
			Coroutine lCoroutine = new Coroutine(pOwner, pRoutine, pMethodName);
			lCoroutine.Advance();
			if (!lCoroutine.m_Done)
			{
				s_Coroutines.Add(lCoroutine);
			}
			return lCoroutine;
		}

		/// <summary>Stops the owner's coroutines that match: a Coroutine, the IEnumerator it was started with, a method name, or all when null.</summary>
		internal static void StopCoroutines(MonoBehaviour pOwner, object pWhich)
		{
			foreach (Coroutine lCoroutine in s_Coroutines)
			{
				if (lCoroutine.m_Owner == (object)pOwner && (pWhich == null || pWhich == (object)lCoroutine || pWhich == lCoroutine.m_Routine || (pWhich is string && (string)pWhich == lCoroutine.m_MethodName)))
				{
					lCoroutine.m_Done = true;
				}
			}
		}

		static void ResumeCoroutines(Phase pPhase)
		{
			foreach (Coroutine lCoroutine in s_Coroutines.ToArray())
			{
				if (lCoroutine.m_Owner.m_Destroyed)
				{
					lCoroutine.m_Done = true;
				}
				if (!lCoroutine.m_Done && lCoroutine.IsReady(pPhase))
				{
					lCoroutine.Advance();
				}
			}
			s_Coroutines.RemoveAll(c => c.m_Done);
		}

		internal static void AddInvoke(MonoBehaviour pOwner, string pMethodName, float pDelay, float pRepeatRate)
		{
			InvokeEntry lEntry = new InvokeEntry();
			lEntry.m_Owner = pOwner;
			lEntry.m_MethodName = pMethodName;
			lEntry.m_Time = Time.s_Time + pDelay;
			lEntry.m_RepeatRate = pRepeatRate;
			s_Invokes.Add(lEntry);
		}

		internal static void CancelInvoke(MonoBehaviour pOwner, string pMethodName)
		{
			s_Invokes.RemoveAll(e => e.m_Owner == (object)pOwner && (pMethodName == null || e.m_MethodName == pMethodName));
		}

		internal static bool IsInvoking(MonoBehaviour pOwner, string pMethodName)
		{
			return s_Invokes.Exists(e => e.m_Owner == (object)pOwner && (pMethodName == null || e.m_MethodName == pMethodName));
		}

		static void RunInvokes()
		{
			foreach (InvokeEntry lEntry in s_Invokes.ToArray())
			{
				if (lEntry.m_Owner.m_Destroyed)
				{
					s_Invokes.Remove(lEntry);
					continue;
				}
				if (lEntry.m_Time > Time.s_Time || !s_Invokes.Contains(lEntry))
				{
					continue;
				}
				if (lEntry.m_RepeatRate > 0f)
				{
					lEntry.m_Time += lEntry.m_RepeatRate;
				}
				else
				{
					s_Invokes.Remove(lEntry);
				}
				Messages.Send(lEntry.m_Owner, lEntry.m_MethodName);
			}
		}

		internal static void RequestScene(string pName)
		{
			s_PendingScene = pName;
		}

		static void RunSceneLoad()
		{
			string lName = s_PendingScene;
			if (lName == null)
			{
				return;
			}
			s_PendingScene = null;
			foreach (GameObject lObject in SceneObjects())
			{
				if ((object)lObject.transform.parent == null && !lObject.m_KeptOnLoad)
				{
					DestroyTree(lObject);
				}
			}
			s_Objects.RemoveAll(o => o.m_Destroyed);
			SceneManagement.SceneManager.s_ActiveScene = lName;
			LoadedScenes.Add(lName);
			if (SceneLoader != null)
			{
				SceneLoader(lName);
			}
		}

		internal static void AddLog(LogType pType, string pMessage)
		{
			Logs.Add(pMessage);
			if (pType == LogType.Error || pType == LogType.Exception || pType == LogType.Assert)
			{
				Errors.Add(pMessage);
			}
		}
	}
}
