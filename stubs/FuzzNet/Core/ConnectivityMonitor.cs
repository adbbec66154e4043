// Stand-in for the game server client library's connectivity monitor: it checks once a second
// (unscaled) whether the server stand-in can be reached and tells its listeners when the
// connection comes up or goes down.
using System;
using UnityEngine;

namespace FuzzNetClient
{
	public class ConnectivityMonitor
	{
		private const float CHECK_INTERVAL = 1f;

		private readonly BasicFuzzNetter m_FuzzNetter;

		private float m_NextCheck = -1f;

		public event Action<BasicFuzzNetter> OnConnectionUp;

		public event Action<BasicFuzzNetter> OnConnectionDown;

		/// <summary>
		/// The monitor of the signed-in connection.
		/// </summary>
		public static ConnectivityMonitor Primary
		{
			get { return FuzzNetterManager.Instance.m_Monitor; }
		}

		/// <summary>
		/// False until the first check has found the server.
		/// </summary>
		public bool CurrentlyOnline { get; private set; }

		internal ConnectivityMonitor(BasicFuzzNetter pFuzzNetter)
		{
			m_FuzzNetter = pFuzzNetter;
		}

		internal void Check(FuzzServer.Server pServer)
		{
			if (m_NextCheck < 0f)
			{
				m_NextCheck = Time.realtimeSinceStartup + CHECK_INTERVAL;
			}
			if (Time.realtimeSinceStartup < m_NextCheck)
			{
				return;
			}
			m_NextCheck = Time.realtimeSinceStartup + CHECK_INTERVAL;
			if (pServer.Online == CurrentlyOnline)
			{
				return;
			}
			CurrentlyOnline = pServer.Online;
			Action<BasicFuzzNetter> lEvent = CurrentlyOnline ? OnConnectionUp : OnConnectionDown;
			if (lEvent != null)
			{
				lEvent(m_FuzzNetter);
			}
		}

		/// <summary>
		/// Decides whether the offline indicator shows: while the monitor is offline and the game is
		/// in a place where the indicator may show.
		/// </summary>
		public class IndicatorController
		{
			private readonly ConnectivityMonitor m_Monitor;

			private bool m_InsideDisplayableZone;

			private bool m_Showing;

			public event Action<bool> OnDisplayStatusChange;

			public IndicatorController(ConnectivityMonitor pMonitor)
			{
				m_Monitor = pMonitor;
				m_Monitor.OnConnectionUp += delegate { Refresh(); };
				m_Monitor.OnConnectionDown += delegate { Refresh(); };
			}

			public bool IsInsideDisplayableZone
			{
				get { return m_InsideDisplayableZone; }
				set
				{
					m_InsideDisplayableZone = value;
					Refresh();
				}
			}

			private void Refresh()
			{
				bool lShow = m_InsideDisplayableZone && !m_Monitor.CurrentlyOnline;
				if (lShow != m_Showing)
				{
					m_Showing = lShow;
					if (OnDisplayStatusChange != null)
					{
						OnDisplayStatusChange(lShow);
					}
				}
			}
		}
	}
}
