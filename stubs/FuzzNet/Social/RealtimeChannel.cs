// Stand-in for the game server client library's realtime channels: a channel joins the clients of a
// match or lobby, and relays each message a client sends to the others (in this process, through
// the server stand-in).
using System;
using System.Collections.Generic;

namespace FuzzNetClient.RealtimeChannel.Server.Channel
{
	/// <summary>
	/// A message received on a channel: the object the sender sent (a copy of it).
	/// </summary>
	public class ClientMessageContainer
	{
		public string SenderIdentifier;
		public FuzzNetClientSerialisable Message;
	}

	/// <summary>
	/// A client joined or left the channel (also told for this client).
	/// </summary>
	public class ClientListChange
	{
		public string ClientIdentifier;
	}
}

namespace FuzzNetClient.RealtimeChannel.RealtimeChannel
{
	using FuzzNetClient.RealtimeChannel.Server.Channel;

	public class RealtimeChannel
	{
		public class ChannelInfo
		{
			public string ChannelIdentifier;
			/// <summary>
			/// Seconds between the channel's keep-alive messages.
			/// </summary>
			public float Heartbeat = 5f;
		}

		private Action<ClientMessageContainer> m_MessageCallback;

		internal string m_ClientIdentifier;

		public ChannelInfo Info = new ChannelInfo();

		public bool Connected { get; internal set; }

		/// <summary>
		/// Connected and still carrying messages.
		/// </summary>
		public bool Stable
		{
			get { return Connected; }
		}

		public event Action<ClientListChange> OnOtherClientConnect;

		public event Action<ClientListChange> OnOtherClientDisconnect;

		public void SetMessageCallback(Action<ClientMessageContainer> pCallback)
		{
			m_MessageCallback = pCallback;
		}

		/// <summary>
		/// Sends the object to every other client on the channel.
		/// </summary>
		public void SendData(FuzzNetClientSerialisable pMessage)
		{
			if (Connected)
			{
				FuzzServer.Server.Current.Relay(Info.ChannelIdentifier, m_ClientIdentifier, pMessage);
			}
		}

		internal void Receive(ClientMessageContainer pMessage)
		{
			if (m_MessageCallback != null)
			{
				m_MessageCallback(pMessage);
			}
		}

		internal void ClientsChanged(string pClientIdentifier, bool pJoined)
		{
			Action<ClientListChange> lEvent = pJoined ? OnOtherClientConnect : OnOtherClientDisconnect;
			if (lEvent != null)
			{
				lEvent(new ClientListChange { ClientIdentifier = pClientIdentifier });
			}
		}
	}
}

namespace FuzzNetClient.RealtimeChannel.RealtimeChannelManager
{
	public class RealtimeChannelManager
	{
		public static RealtimeChannelManager Instance
		{
			get { return FuzzNetterManager.Instance.m_ChannelManager; }
		}

		/// <summary>
		/// Joins this client to the channel and calls back with it in the next frame (null when the
		/// server cannot be reached).
		/// </summary>
		public void GetChannelConnection(string pChannelIdentifier, Action<RealtimeChannel.RealtimeChannel> pCallback)
		{
			FuzzNetterManager.Instance.Later(delegate
			{
				pCallback(FuzzServer.Server.Current.Online ? FuzzServer.Server.Current.Connect(pChannelIdentifier, AnonymousIdentifierManager.AnonymousIdentifier) : null);
			});
		}

		public void CloseChannel(RealtimeChannel.RealtimeChannel pChannel)
		{
			FuzzServer.Server.Current.Disconnect(pChannel);
		}
	}
}
