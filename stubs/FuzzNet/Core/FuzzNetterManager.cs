// Stand-in for the game server client library's connection manager: it owns the connections, the
// connectivity monitor and the in-process server stand-in, and answers the requests sent in one
// frame during the next. It lives on a GameObject of its own, kept across scene loads.
using UnityEngine;

namespace FuzzNetClient
{
	public class FuzzNetterManager : MonoBehaviour
	{
		private static FuzzNetterManager m_Instance;

		private AuthenticatedFuzzNetter m_Primary;

		internal FuzzServer.Server m_Server;

		internal ConnectivityMonitor m_Monitor;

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
					Object.DontDestroyOnLoad(lObject);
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
		}

		void Update()
		{
			m_Monitor.Check(m_Server);
			m_Primary.Process(m_Server);
		}
	}
}
