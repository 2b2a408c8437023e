// Stand-in for Photon PUN 1 (players, rooms, lobbies, options, stream, RPC attribute, Hashtable): plain data for one local player.
using System;
using System.Collections.Generic;
using ExitGames.Client.Photon;

namespace ExitGames.Client.Photon
{
	// Photon's Hashtable: a missing key reads as null.
	public class Hashtable : Dictionary<object, object>
	{
		public new object this[object key]
		{
			get { object v; TryGetValue(key, out v); return v; }
			set { base[key] = value; }
		}

		// Null values remove their keys, as Photon's property updates do.
		internal void Merge(Hashtable props)
		{
			// Keys of any type are merged here, while PUN's custom properties keep only string
			// keys.
			foreach (var kv in props)
				if (kv.Value == null) Remove(kv.Key);
				else base[kv.Key] = kv.Value;
		}
	}
}

namespace Photon
{
	public class MonoBehaviour : UnityEngine.MonoBehaviour { }
}

[AttributeUsage(AttributeTargets.Method)]
public class PunRPC : Attribute { }

public struct PhotonMessageInfo { }

public interface IPunObservable
{
	void OnPhotonSerializeView(PhotonStream stream, PhotonMessageInfo info);
}

// Values written with SendNext are read back in the same order with ReceiveNext.
public class PhotonStream
{
	readonly Queue<object> m_data = new Queue<object>();

	public PhotonStream(bool write) { isWriting = write; }
	public bool isWriting { get; private set; }
	public void SendNext(object obj) { m_data.Enqueue(obj); }
	public object ReceiveNext() { return m_data.Dequeue(); }
}

public enum LobbyType : byte { Default = 0, SqlLobby = 2 }
public enum MatchmakingMode : byte { FillRoom = 0 }

public class TypedLobby
{
	public static readonly TypedLobby Default = new TypedLobby("", LobbyType.Default);
	public string Name;
	public LobbyType Type;

	public TypedLobby(string name, LobbyType type) { Name = name ?? ""; Type = type; }
	internal bool Same(TypedLobby other)
	{
		return (Name == "" && other.Name == "") || (Name == other.Name && Type == other.Type);
	}
}

public class RoomOptions
{
	public byte MaxPlayers;
	public bool IsOpen = true;
	public bool IsVisible = true;
	public Hashtable CustomRoomProperties;
	public string[] CustomRoomPropertiesForLobby;
}

public class RoomInfo
{
	internal TypedLobby m_lobby;
	internal string[] m_lobbyProps;
	internal int m_lastActor;

	public string Name { get; protected set; }
	public int MaxPlayers { get; protected set; }
	public bool IsOpen { get; protected set; }
	public bool IsVisible { get; protected set; }
	public Hashtable CustomProperties { get; } = new Hashtable();
	// The local player is the only one who can be inside.
	public int PlayerCount { get { return PhotonNetwork.room == this ? 1 : 0; } }
}

public class Room : RoomInfo
{
	internal Room(string name, RoomOptions options, TypedLobby lobby)
	{
		options = options ?? new RoomOptions();
		Name = name;
		MaxPlayers = options.MaxPlayers;
		IsOpen = options.IsOpen;
		IsVisible = options.IsVisible;
		if (options.CustomRoomProperties != null) CustomProperties.Merge(options.CustomRoomProperties);
		m_lobbyProps = options.CustomRoomPropertiesForLobby ?? new string[0];
		m_lobby = lobby;
	}

	public new bool IsOpen { get { return base.IsOpen; } set { base.IsOpen = value; } }
	public new bool IsVisible { get { return base.IsVisible; } set { base.IsVisible = value; } }

	public bool SetCustomProperties(Hashtable propertiesToSet)
	{
		CustomProperties.Merge(propertiesToSet);
		if (PhotonNetwork.room == this) PhotonNetwork.Send("OnPhotonCustomRoomPropertiesChanged", propertiesToSet);
		return true;
	}
}

public class PhotonPlayer
{
	internal PhotonPlayer() { }

	public int ID { get; internal set; } = -1;
	public string NickName { get; set; } = "";
	public Hashtable CustomProperties { get; } = new Hashtable();
	// One local player: it is the master client.
	public bool IsMasterClient { get { return this == PhotonNetwork.player; } }

	public void SetCustomProperties(Hashtable propertiesToSet)
	{
		CustomProperties.Merge(propertiesToSet);
		if (PhotonNetwork.inRoom) PhotonNetwork.Send("OnPhotonPlayerPropertiesChanged", new object[] { this, propertiesToSet });
	}

	public override string ToString() { return "#" + ID.ToString("00") + " '" + NickName + "'"; }
}
