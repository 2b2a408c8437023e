// Stand-in for Photon PUN 1 (PhotonNetwork): one local player, no network; rooms kept in this process, callbacks sent to MonoBehaviours on the next frame.
using System;
using System.Collections.Generic;
using ExitGames.Client.Photon;
using UnityEngine;

public enum ConnectionState { Disconnected, Connecting, Connected, Disconnecting, InitializingApplication }
public enum PhotonTargets { All, Others, MasterClient, AllBuffered, OthersBuffered, AllViaServer, AllBufferedViaServer }

public class ServerSettings
{
	public enum HostingOption { NotSet, PhotonCloud, SelfHosted }
	public HostingOption HostType;
	public string ServerAddress = "";
}

public static class PhotonNetwork
{
	public const int MAX_VIEW_IDS = 1000;
	public static readonly ServerSettings PhotonServerSettings = new ServerSettings();
	static readonly PhotonPlayer s_player = new PhotonPlayer();
	public static int sendRate = 20;
	public static int sendRateOnSerialize = 10;
	public static float BackgroundTimeout = 60f;
	// While false, pending callbacks wait (local RPCs still run at once).
	public static bool isMessageQueueRunning = true;

	static bool s_offline, s_connected, s_connecting;
	static TypedLobby s_lobby;
	static Room s_room;
	static readonly List<Room> s_rooms = new List<Room>();   // rooms created in this process ("on the server")
	static readonly HashSet<int> s_viewIds = new HashSet<int>();
	static int s_lastSceneId, s_lastPlayerId;
	static readonly List<KeyValuePair<int, Action>> s_queue = new List<KeyValuePair<int, Action>>();
	static PhotonHandler s_handler;

	public static PhotonPlayer player { get { return s_player; } }
	public static string playerName { get { return s_player.NickName; } set { s_player.NickName = value; } }
	public static bool connected { get { return s_offline || s_connected; } }
	public static ConnectionState connectionState
	{
		get { return connected ? ConnectionState.Connected : s_connecting ? ConnectionState.Connecting : ConnectionState.Disconnected; }
	}
	public static bool insideLobby { get { return s_lobby != null; } }
	public static bool inRoom { get { return s_room != null; } }
	public static Room room { get { return s_room; } }
	public static PhotonPlayer[] playerList { get { return s_room == null ? new PhotonPlayer[0] : new[] { s_player }; } }
	public static PhotonPlayer[] otherPlayers { get { return new PhotonPlayer[0]; } }
	/// <summary>
	/// This is a local clock, not the server time that PUN shares among the players in a room.
	/// </summary>
	public static double time { get { return Time.s_unscaled; } }
	// No network: no round trip.
	public static int GetPing() { return 0; }

	public static bool offlineMode
	{
		get { return s_offline; }
		set
		{
			if (value == s_offline) return;
			if (value && connected) { Debug.LogError("Can't start OFFLINE mode while connected!"); return; }
			Handler();
			s_offline = value;
			s_room = null;
			s_player.ID = -1;
		}
	}

	// Connects and joins the default lobby (autoJoinLobby).
	public static bool ConnectUsingSettings(string gameVersion)
	{
		// gameVersion is ignored here, whereas PUN uses it so that only clients of the same
		// version meet.
		if (s_connected || s_connecting) { Debug.LogWarning("ConnectUsingSettings() failed. Can only connect while in state 'Disconnected'."); return false; }
		s_offline = false;
		s_room = null;
		s_connecting = true;
		Later(false, () =>
		{
			s_connecting = false;
			s_connected = true;
			s_lobby = TypedLobby.Default;
			Deliver("OnConnectedToPhoton", null);
			Deliver("OnJoinedLobby", null);
		});
		return true;
	}

	public static void Disconnect()
	{
		bool now = s_offline, was = connected || s_connecting;
		s_queue.Clear();
		s_offline = s_connected = s_connecting = false;
		s_room = null;
		s_lobby = null;
		s_player.ID = -1;
		if (was) Later(now, () => Deliver("OnDisconnectedFromPhoton", null));
	}

	public static bool CreateRoom(string roomName) { return CreateRoom(roomName, null, null); }
	public static bool CreateRoom(string roomName, RoomOptions roomOptions, TypedLobby typedLobby)
	{
		if (!Ready("CreateRoom")) return false;
		var room = new Room(roomName ?? Guid.NewGuid().ToString(), roomOptions, typedLobby ?? s_lobby ?? TypedLobby.Default);
		if (s_offline) { Enter(room, true); return true; }
		Later(false, () =>
		{
			if (s_rooms.Exists(r => r.Name == room.Name)) { Deliver("OnPhotonCreateRoomFailed", new object[] { (short)32766, "A game with the specified id already exist." }); return; }
			s_rooms.Add(room);
			Enter(room, true);
		});
		return true;
	}

	public static bool JoinRoom(string roomName)
	{
		if (!Ready("JoinRoom")) return false;
		if (string.IsNullOrEmpty(roomName)) { Debug.LogError("JoinRoom failed. A roomname is required."); return false; }
		if (s_offline) { Enter(new Room(roomName, null, null), false); return true; }
		Later(false, () =>
		{
			var room = s_rooms.Find(r => r.Name == roomName);
			if (room == null) Deliver("OnPhotonJoinRoomFailed", new object[] { (short)32758, "Game does not exist" });
			else if (!room.IsOpen) Deliver("OnPhotonJoinRoomFailed", new object[] { (short)32764, "Game closed" });
			else Enter(room, false);
		});
		return true;
	}

	public static bool JoinRandomRoom(Hashtable expectedCustomRoomProperties, byte expectedMaxPlayers)
	{
		return JoinRandomRoom(expectedCustomRoomProperties, expectedMaxPlayers, MatchmakingMode.FillRoom, null, null);
	}
	// The SQL filter of an SqlLobby is not evaluated; expected properties are matched against the lobby-listed ones.
	public static bool JoinRandomRoom(Hashtable expectedCustomRoomProperties, byte expectedMaxPlayers, MatchmakingMode matchingType, TypedLobby typedLobby, string sqlLobbyFilter)
	{
		if (!Ready("JoinRandomRoom")) return false;
		if (s_offline) { Enter(new Room("offline room", null, null), false); return true; }
		var lobby = typedLobby ?? s_lobby ?? TypedLobby.Default;
		Later(false, () =>
		{
			var room = s_rooms.Find(r => r.IsOpen && r.IsVisible && r.m_lobby.Same(lobby)
				&& (expectedMaxPlayers == 0 || r.MaxPlayers == expectedMaxPlayers) && Matches(r, expectedCustomRoomProperties));
			if (room == null) Deliver("OnPhotonRandomJoinFailed", new object[] { (short)32760, "No match found" });
			else Enter(room, false);
		});
		return true;
	}

	static bool Matches(Room r, Hashtable expected)
	{
		if (expected == null) return true;
		foreach (var kv in expected)
			if (Array.IndexOf(r.m_lobbyProps, kv.Key as string) < 0 || !Equals(r.CustomProperties[kv.Key], kv.Value)) return false;
		return true;
	}

	static bool Ready(string op)
	{
		if (s_room != null || (!s_offline && !s_connected))
		{
			Debug.LogError(op + " failed. Client is not on Master Server or not yet ready to call operations. Wait for callback: OnJoinedLobby or OnConnectedToMaster.");
			return false;
		}
		return true;
	}

	// Inside a room the client is out of the lobby; an offline room always gives actor number 1.
	static void Enter(Room room, bool created)
	{
		s_room = room;
		s_lobby = null;
		s_player.ID = s_offline ? 1 : ++room.m_lastActor;
		if (created) Deliver("OnCreatedRoom", null);
		Deliver("OnJoinedRoom", null);
	}

	// Back on the master server the client joins the default lobby again.
	public static bool LeaveRoom()
	{
		if (s_room == null) { Debug.LogWarning("PhotonNetwork.room is null. You don't have to call LeaveRoom() when you're not in one."); return false; }
		s_room = null;
		bool now = s_offline;
		Later(now, () =>
		{
			s_player.ID = -1;
			Deliver("OnLeftRoom", null);
			if (now) return;
			s_lobby = TypedLobby.Default;
			Deliver("OnJoinedLobby", null);
		});
		return true;
	}

	public static RoomInfo[] GetRoomList()
	{
		if (s_lobby == null) return new RoomInfo[0];
		return s_rooms.FindAll(r => r.IsVisible && r.m_lobby.Same(s_lobby)).ToArray();
	}

	// The master client may close a player's connection; here only the local player can be reached, who then leaves the room.
	public static bool CloseConnection(PhotonPlayer kickPlayer)
	{
		if (kickPlayer == null) { Debug.LogError("CloseConnection: No such player connected!"); return false; }
		if (kickPlayer == s_player && s_room != null) LeaveRoom();
		return true;
	}

	// Removes what the player made through PhotonNetwork.Instantiate and its buffered RPCs: this stand-in keeps neither.
	public static void DestroyPlayerObjects(PhotonPlayer targetPlayer)
	{
		if (targetPlayer == null) Debug.LogError("DestroyPlayerObjects() failed, cause parameter 'targetPlayer' was null.");
	}

	public static int AllocateViewID() { return Allocate(s_player.ID, ref s_lastPlayerId); }
	public static int AllocateSceneViewID() { return Allocate(0, ref s_lastSceneId); }
	public static void UnAllocateViewID(int viewID) { s_viewIds.Remove(viewID); }

	static int Allocate(int owner, ref int last)
	{
		for (int n = 1; n < MAX_VIEW_IDS; n++)
		{
			last = last % (MAX_VIEW_IDS - 1) + 1;
			int id = owner * MAX_VIEW_IDS + last;
			if (s_viewIds.Add(id)) return id;
		}
		throw new Exception("AllocateViewID() failed. User " + owner + " is out of viewIDs. It seems all available are in use.");
	}

	// Callbacks: at once in offline mode, else on the next frame, as a network reply would come.
	internal static void Send(string method, object arg) { Later(s_offline, () => Deliver(method, arg)); }

	static void Later(bool now, Action a)
	{
		Handler();
		if (now) a();
		else s_queue.Add(new KeyValuePair<int, Action>(Time.frameCount, a));
	}

	// PUN's message to every active MonoBehaviour's GameObject.
	static void Deliver(string method, object arg)
	{
		var seen = new HashSet<GameObject>();
		foreach (UnityEngine.MonoBehaviour b in UnityEngine.Object.FindObjectsOfType(typeof(UnityEngine.MonoBehaviour)))
			if (seen.Add(b.gameObject)) b.gameObject.SendMessage(method, arg, SendMessageOptions.DontRequireReceiver);
	}

	static void Handler()
	{
		if (s_handler != null) return;
		var go = new GameObject("PhotonMono");
		go.hideFlags = HideFlags.HideInHierarchy;
		UnityEngine.Object.DontDestroyOnLoad(go);
		s_handler = go.AddComponent<PhotonHandler>();
	}

	internal static void Dispatch()
	{
		// Only entries queued on an earlier frame run, so a callback never fires in the frame of
		// its call.
		while (isMessageQueueRunning && s_queue.Count > 0 && s_queue[0].Key < Time.frameCount)
		{
			var a = s_queue[0].Value;
			s_queue.RemoveAt(0);
			a();
		}
	}

	// The handler goes only when every object goes (the application ends): the session ends with it.
	internal static void Shutdown(PhotonHandler handler)
	{
		if (!ReferenceEquals(handler, s_handler)) return;
		s_handler = null;
		s_queue.Clear();
		s_offline = s_connected = s_connecting = false;
		s_room = null;
		s_lobby = null;
		s_rooms.Clear();
		s_viewIds.Clear();
		s_lastSceneId = s_lastPlayerId = 0;
		s_player.ID = -1;
		s_player.CustomProperties.Clear();
		isMessageQueueRunning = true;
	}
}

sealed class PhotonHandler : UnityEngine.MonoBehaviour
{
	void Update() { PhotonNetwork.Dispatch(); }
	void OnDestroy() { PhotonNetwork.Shutdown(this); }
}
