using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using ExitGames.Client.Photon;

namespace TALDELOR
{
	public static class CLHSNetwork
	{
		/// <summary>
		/// How many times a web request is tried before it counts as failed.
		/// </summary>
		public static int		s_NumTry = 1;
		/// <summary>
		/// Web requests in flight; screens hold their input while it is above 0.
		/// </summary>
		public static int		s_NumWWWCalls = 0;

		/// <summary>
		/// The setting naming the game's server (e.g. http://127.0.0.1:8123); when set, it takes the
		/// place of the scheme and host of every web request's URL.
		/// </summary>
		public const string		c_ServerSetting = "GAME_SERVER";

		public class CWWWPostResult
		{
			/// <summary>
			/// The reply's text; empty (never null) when the request failed.
			/// </summary>
			public string	m_ResultStr = string.Empty;
		}

		public static string ApplyServerSetting( string url )
		{
			string server = Environment.GetEnvironmentVariable( c_ServerSetting );
			if( string.IsNullOrEmpty( server ) )
			{
				return url;
			}

			Uri uri;
			if( !Uri.TryCreate( url, UriKind.Absolute, out uri ) )
			{
				return url;
			}
			return server.TrimEnd( '/' ) + uri.PathAndQuery;
		}
	}

	/// <summary>
	/// A player known to the network manager: its user index and, while in the room, its network
	/// (actor) id.
	/// </summary>
	public class CLHSNetworkPlayerBase
	{
		public long		m_UserIndex = 0;
		public int		m_NetworkID = -1;
	}

	/// <summary>
	/// The game's connection: the Photon room of a match or of the store, the players in it, the
	/// packets, and the HTTP requests (WWWPost) of the stores and the ranking. One instance, set
	/// as s_Singleton by its constructor.
	/// </summary>
	public abstract class CLHSNetworkPlayerManagerBase
	{
		public static CLHSSingleton< CLHSNetworkPlayerManagerBase >	s_Singleton = new CLHSSingleton< CLHSNetworkPlayerManagerBase >();

		public static MonoBehaviour		s_MasterGameBehavior = null;

		public static long				s_MyUserIndex = 0;
		public static long				s_MySessionID = 0;

		/// <summary>
		/// Where the last match room was (kept in the save data so a dropped match can be
		/// rejoined); empty when there is none.
		/// </summary>
		public static string			s_LastConnectedMasterServerIP = string.Empty;
		public static string			s_LastConnectedGameServerIPPort = string.Empty;
		public static string			s_LastConnectedRoomName = string.Empty;

		/// <summary>
		/// The room the client is in now; empty when in none.
		/// </summary>
		public static string			s_RoomName = string.Empty;
		/// <summary>
		/// True from joining a room until Disconnect.
		/// </summary>
		public static bool				s_InRoom = false;

		public static string _RoomName
		{
			get
			{
				return s_RoomName;
			}
		}

		/// <summary>
		/// In Photon's offline room the local player is actor 1.
		/// </summary>
		public const int				c_OfflinePlayerID = 1;

		public CLHSNetworkPlayerBase				m_MasterPlayer = null;
		public CLHSNetworkPlayerBase				m_MyPlayer = null;
		public List< CLHSNetworkPlayerBase >		m_Players = new List< CLHSNetworkPlayerBase >();

		protected List< CLHSNetworkPlayerBase >		m_ActivePlayers = new List< CLHSNetworkPlayerBase >();
		protected string							m_ServerAddress = string.Empty;
		protected int								m_ServerPort = 0;
		protected bool								m_StoreMode = false;
		protected int								m_MyNetworkID = -1;

		public CLHSNetworkPlayerManagerBase()
		{
			s_Singleton.Set( this );
		}

		// ========================================================================
		//  Statics
		// ========================================================================
		/// <summary>
		/// Leaves the room and forgets its players.
		/// </summary>
		public static void Disconnect()
		{
			s_InRoom = false;
			s_RoomName = string.Empty;

			CLHSNetworkPlayerManagerBase manager = s_Singleton.m_Value;
			if( manager != null )
			{
				manager.Update();
			}
		}

		public static void ResetLastConnectedInfos()
		{
			s_LastConnectedMasterServerIP = string.Empty;
			s_LastConnectedGameServerIPPort = string.Empty;
			s_LastConnectedRoomName = string.Empty;
		}

		/// <summary>
		/// Back to no account: user index, session, last room and players are dropped.
		/// </summary>
		public static void ResetNetworkData()
		{
			s_MyUserIndex = 0;
			s_MySessionID = 0;
			s_InRoom = false;
			s_RoomName = string.Empty;
			ResetLastConnectedInfos();

			CLHSNetworkPlayerManagerBase manager = s_Singleton.m_Value;
			if( manager != null )
			{
				manager.m_ActivePlayers.Clear();
				manager.m_Players.Clear();
				manager.m_MyPlayer = null;
				manager.m_MasterPlayer = null;
			}
		}

		/// <summary>
		/// Sends a packet (operation code and parameters) to the game server for the player.
		/// Photon runs offline here: there is no game server, the packet is dropped and false
		/// returned.
		/// </summary>
		public static bool SendPacket( CLHSNetworkPlayerBase player, int code, Dictionary< byte, object > parameters )
		{
			CLHSErrorManager.ShowMessage( CLHSErrorManager.EType.MSG_DEBUG, "Packet {0} not sent: no game server offline.", code );
			return false;
		}

		// ========================================================================
		//  Connection
		// ========================================================================
		/// <summary>
		/// Connects to the master server, then SelectRoom picks the room. Offline Photon counts as
		/// connected to its own master, so SelectRoom follows at once; otherwise no master can be
		/// reached and the connection fails. storemode: a store room, not kept as the last
		/// connected room.
		/// </summary>
		public void ConnectServer( string address, int port, string userid, string nickname, bool storemode )
		{
			m_ServerAddress = address;
			m_ServerPort = port;
			m_StoreMode = storemode;

			AttachCallbacks();

			if( PhotonNetwork.connected )
			{
				SelectRoom();
				return;
			}

			OnFailedToConnectToPhoton( DisconnectCause.ExceptionOnConnect );
		}

		/// <summary>
		/// Photon tells MonoBehaviours of its events; a relay on the master behaviour's object
		/// passes them to this manager.
		/// </summary>
		private void AttachCallbacks()
		{
			if( s_MasterGameBehavior == null )
			{
				return;
			}
			if( s_MasterGameBehavior.gameObject.GetComponent< CLHSNetworkCallbackRelay >() == null )
			{
				s_MasterGameBehavior.gameObject.AddComponent< CLHSNetworkCallbackRelay >();
			}
		}

		/// <summary>
		/// Drops the active players once the client is out of a room.
		/// </summary>
		public void Update()
		{
			if( s_InRoom )
			{
				return;
			}
			foreach( CLHSNetworkPlayerBase player in m_ActivePlayers.ToArray() )
			{
				PlayerIsRemoved( player );
			}
		}

		// ========================================================================
		//  Players
		// ========================================================================
		public CLHSNetworkPlayerBase GetPlayer( long userindex )
		{
			foreach( CLHSNetworkPlayerBase player in m_Players )
			{
				if( player.m_UserIndex == userindex )
				{
					return player;
				}
			}
			return null;
		}

		public CLHSNetworkPlayerBase GetActivePlayerWithNetworkID( int networkid )
		{
			foreach( CLHSNetworkPlayerBase player in m_ActivePlayers )
			{
				if( player.m_NetworkID == networkid )
				{
					return player;
				}
			}
			return null;
		}

		/// <summary>
		/// The player is in the room with the network id: the one with this client's id is
		/// m_MyPlayer, the one with the lowest id (the first in) is m_MasterPlayer.
		/// </summary>
		public void AddActivePlayer( CLHSNetworkPlayerBase player, int networkid )
		{
			player.m_NetworkID = networkid;
			if( !m_ActivePlayers.Contains( player ) )
			{
				m_ActivePlayers.Add( player );
			}
			if( networkid == m_MyNetworkID )
			{
				m_MyPlayer = player;
			}
			ComputeMasterPlayer();
		}

		/// <summary>
		/// Forgets the players that are not in the room.
		/// </summary>
		public void ClearAllInactivePlayers()
		{
			m_Players.RemoveAll( delegate( CLHSNetworkPlayerBase player ) { return !m_ActivePlayers.Contains( player ); } );
		}

		public virtual void PlayerIsRemoved( CLHSNetworkPlayerBase player )
		{
			m_ActivePlayers.Remove( player );
			player.m_NetworkID = -1;
			if( m_MyPlayer == player )
			{
				m_MyPlayer = null;
			}
			ComputeMasterPlayer();
		}

		private void ComputeMasterPlayer()
		{
			m_MasterPlayer = null;
			foreach( CLHSNetworkPlayerBase player in m_ActivePlayers )
			{
				if( m_MasterPlayer == null || player.m_NetworkID < m_MasterPlayer.m_NetworkID )
				{
					m_MasterPlayer = player;
				}
			}
		}

		// ========================================================================
		//  Room and Photon events
		// ========================================================================
		/// <summary>
		/// Connected to the master server: join or create the room wanted.
		/// </summary>
		protected abstract void SelectRoom();

		/// <summary>
		/// Sends this client's data to a player who came into the room.
		/// </summary>
		protected abstract void SendMyData( PhotonPlayer player );

		/// <summary>
		/// The server switched another player's automatic control on or off.
		/// </summary>
		protected abstract void AutoOnOffReceived( CLHSNetworkPlayerBase otherplayer, bool onoff );

		/// <summary>
		/// In a room: for a match its server is kept as the last connected one; a newly joined
		/// room starts with no known players. Photon's offline room has no name to keep.
		/// </summary>
		protected virtual void RoomJoined( bool newlyjoined )
		{
			s_InRoom = true;
			m_MyNetworkID = c_OfflinePlayerID;

			if( newlyjoined )
			{
				m_ActivePlayers.Clear();
				m_MyPlayer = null;
				m_MasterPlayer = null;
			}

			if( !m_StoreMode )
			{
				s_LastConnectedMasterServerIP = m_ServerAddress;
				s_LastConnectedGameServerIPPort = string.Format( "{0}:{1}", m_ServerAddress, m_ServerPort );
				if( !string.IsNullOrEmpty( s_RoomName ) )
				{
					s_LastConnectedRoomName = s_RoomName;
				}
			}
		}

		protected virtual void OnJoinedRoom()
		{
			RoomJoined( true );
		}

		/// <summary>
		/// No open room matched: a new one is made.
		/// </summary>
		protected virtual void OnPhotonRandomJoinFailed()
		{
			PhotonNetwork.CreateRoom( null, true, true, 2, null, null );
		}

		/// <summary>
		/// The room could not be joined (it is gone): it is no longer the last room.
		/// </summary>
		public virtual void OnPhotonJoinRoomFailed()
		{
			ResetLastConnectedInfos();
		}

		protected virtual void OnPhotonPlayerDisconnected( PhotonPlayer player )
		{
			CLHSNetworkPlayerBase left = GetActivePlayerWithNetworkID( player.ID );
			if( left != null )
			{
				PlayerIsRemoved( left );
			}
		}

		/// <summary>
		/// A packet from the server that the game did not handle. Returns true when handled.
		/// </summary>
		public virtual bool ProcessCustomResponse( OperationResponse operationResponse )
		{
			CLHSErrorManager.ShowMessage( CLHSErrorManager.EType.MSG_WARNING, "Unhandled packet {0}.", operationResponse.OperationCode );
			return false;
		}

		public virtual void OnFailedToConnectToPhoton( DisconnectCause cause )
		{
			CLHSErrorManager.ShowMessage( CLHSErrorManager.EType.MSG_ERROR, "Connect to {0} failed: {1}", m_ServerAddress, cause );
			s_InRoom = false;
			s_RoomName = string.Empty;
			Update();
		}

		public virtual void OnConnectionFail( DisconnectCause cause )
		{
			CLHSErrorManager.ShowMessage( CLHSErrorManager.EType.MSG_ERROR, "Connection failed: {0}", cause );
			s_InRoom = false;
			s_RoomName = string.Empty;
			Update();
		}

		public virtual void OnCustomAuthenticationFailed( string msg )
		{
			CLHSErrorManager.ShowMessage( CLHSErrorManager.EType.MSG_ERROR, "Authentication failed: {0}", msg );
		}

		// ========================================================================
		//  HTTP
		// ========================================================================
		/// <summary>
		/// POSTs the form fields of post (name=value pairs joined by '&amp;', values URL-escaped)
		/// to url with the engine's WWW, trying CLHSNetwork.s_NumTry times, counted in
		/// s_NumWWWCalls while in flight. The reply's text goes to result.m_ResultStr (empty on
		/// failure). The server setting replaces the URL's scheme and host.
		/// </summary>
		public IEnumerator WWWPost( CLHSNetwork.CWWWPostResult result, string url, string post )
		{
			result.m_ResultStr = string.Empty;

			string target = CLHSNetwork.ApplyServerSetting( url );
			WWWForm form = new WWWForm();
			if( !string.IsNullOrEmpty( post ) )
			{
				foreach( string pair in post.Split( '&' ) )
				{
					if( pair.Length == 0 )
					{
						continue;
					}
					int eq = pair.IndexOf( '=' );
					string key = ( eq < 0 ) ? pair : pair.Substring( 0, eq );
					string value = ( eq < 0 ) ? string.Empty : pair.Substring( eq + 1 );
					form.AddField( System.Net.WebUtility.UrlDecode( key ), System.Net.WebUtility.UrlDecode( value ) );
				}
			}

			CLHSNetwork.s_NumWWWCalls++;
			try
			{
				int numtry = Math.Max( 1, CLHSNetwork.s_NumTry );
				for( int i = 0 ; i < numtry ; ++i )
				{
					WWW www = new WWW( target, form );
					yield return www;

					if( string.IsNullOrEmpty( www.error ) )
					{
						result.m_ResultStr = www.text ?? string.Empty;
						yield break;
					}

					CLHSErrorManager.ShowMessage( CLHSErrorManager.EType.MSG_ERROR, "WWWPost {0} failed: {1}", url, www.error );
				}
			}
			finally
			{
				CLHSNetwork.s_NumWWWCalls--;
			}
		}

		// ========================================================================
		//  Photon callbacks
		// ========================================================================
		/// <summary>
		/// Receives Photon's messages to MonoBehaviours and gives them to the network manager.
		/// </summary>
		public class CLHSNetworkCallbackRelay : MonoBehaviour
		{
			private static CLHSNetworkPlayerManagerBase Manager
			{
				get
				{
					return s_Singleton.m_Value;
				}
			}

			public void OnJoinedRoom()
			{
				if( Manager != null ) Manager.OnJoinedRoom();
			}
		}
	}
}
