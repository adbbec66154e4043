// Stand-in for the game server client library's connection manager: it owns the connections, the
// connectivity monitor, the matchmaker and the in-process server stand-in; it answers the requests
// sent in one frame during the next. It lives on a GameObject of its own, kept across scene loads.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace FuzzNetClient
{
	public class FuzzNetterManager : MonoBehaviour
	{
		private static FuzzNetterManager m_Instance;

		private AuthenticatedFuzzNetter m_Primary;

		internal FuzzServer.Server m_Server;

		internal ConnectivityMonitor m_Monitor;

		internal Matchmaking.Matchmaker.Matchmaker m_Matchmaker;

		internal RealtimeChannel.RealtimeChannelManager.RealtimeChannelManager m_ChannelManager;

		private readonly List<Action> m_Later = new List<Action>();

		/// <summary>
		/// Which build's bundled data (Resources/PreCache/&lt;type&gt;/) the client reads.
		/// </summary>
		public string ClientBuildType = "Default";

		public static FuzzNetterManager Instance
		{
			get
			{
				if (m_Instance == null)
				{
					GameObject lObject = new GameObject("FuzzNetterManager");
					DontDestroyOnLoad(lObject);
					m_Instance = lObject.AddComponent<FuzzNetterManager>();
				}
				return m_Instance;
			}
		}

		/// <summary>
		/// The connection of that name; every name (null too) is this device's signed-in connection.
		/// </summary>
		public AuthenticatedFuzzNetter this[string pName]
		{
			get { return GetFuzzNetter(pName); }
		}

		public AuthenticatedFuzzNetter GetFuzzNetter(string pName)
		{
			return m_Primary;
		}

		void Awake()
		{
			m_Instance = this;
			m_Primary = new AuthenticatedFuzzNetter();
			m_Server = new FuzzServer.Server();
			m_Monitor = new ConnectivityMonitor(m_Primary);
			m_Matchmaker = new Matchmaking.Matchmaker.Matchmaker();
			m_ChannelManager = new RealtimeChannel.RealtimeChannelManager.RealtimeChannelManager();
		}

		/// <summary>
		/// Runs the action in the next frame (answers that do not go through a request).
		/// </summary>
		internal void Later(Action pAction)
		{
			m_Later.Add(pAction);
		}

		void Update()
		{
			m_Monitor.Check(m_Server);
			m_Primary.Process(m_Server);
			m_Matchmaker.Update();
			Action[] lLater = m_Later.ToArray();
			m_Later.Clear();
			foreach (Action lAction in lLater)
			{
				lAction();
			}
		}
	}
}
