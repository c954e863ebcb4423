// Stand-in for Photon Unity Networking (ExitGames.Client.Photon and PhotonNetwork): offline behaviour only, no network.
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;

namespace ExitGames.Client.Photon
{
	public enum ConnectionProtocol
	{
		Udp,
		Tcp,
	}

	public class OperationResponse
	{
		public byte OperationCode;
		public Dictionary<byte, object> Parameters = new Dictionary<byte, object>();
	}
}

public enum DisconnectCause
{
	ExceptionOnConnect,
	SecurityExceptionOnConnect,
	TimeoutDisconnect,
	Exception,
	DisconnectByServer,
	DisconnectByServerUserLimit,
	DisconnectByServerLogic,
	MaxCcuReached,
	InvalidRegion,
}

public class PhotonPlayer
{
	public int ID;
}

public class NetworkingPeer
{
	public ExitGames.Client.Photon.ConnectionProtocol UsedProtocol = ExitGames.Client.Photon.ConnectionProtocol.Udp;
}

/// <summary>
/// Only the offline mode works: it counts as connected, and joining or creating a room makes a local
/// room at once and tells every MonoBehaviour (OnCreatedRoom, OnJoinedRoom), as PUN does offline.
/// Online, nothing connects: the room calls fail.
/// </summary>
public static partial class PhotonNetwork
{
	public static NetworkingPeer networkingPeer = new NetworkingPeer();
	public static bool offlineMode;

	public static bool connected
	{
		get { return offlineMode; }
	}

	public static bool JoinRoom(string roomName)
	{
		return OfflineJoin(false);
	}

	public static bool JoinRandomRoom(System.Collections.Hashtable expectedCustomRoomProperties, byte expectedMaxPlayers)
	{
		return OfflineJoin(false);
	}

	public static bool CreateRoom(string roomName, bool isVisible, bool isOpen, int maxPlayers, System.Collections.Hashtable customRoomProperties, string[] propsToListInLobby)
	{
		return OfflineJoin(true);
	}

	private static bool OfflineJoin(bool create)
	{
		if (!offlineMode)
		{
			Debug.LogError("PhotonNetwork: not connected, no room can be joined.");
			return false;
		}
		if (create)
		{
			SendMonoMessage("OnCreatedRoom");
		}
		SendMonoMessage("OnJoinedRoom");
		return true;
	}

	private static void SendMonoMessage(string method)
	{
		HashSet<GameObject> done = new HashSet<GameObject>();
		foreach (Object o in Object.FindObjectsOfType(typeof(MonoBehaviour)))
		{
			MonoBehaviour mb = (MonoBehaviour)o;
			if (!done.Add(mb.gameObject))
			{
				continue;
			}
			foreach (MonoBehaviour c in mb.gameObject.GetComponents<MonoBehaviour>())
			{
				MethodInfo mi = c.GetType().GetMethod(method, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, System.Type.EmptyTypes, null);
				if (mi != null)
				{
					mi.Invoke(c, null);
				}
			}
		}
	}
}
