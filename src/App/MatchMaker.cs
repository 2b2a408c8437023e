using System;
using UnityEngine;
using Hashtable = ExitGames.Client.Photon.Hashtable;

namespace App
{
	/// <summary>
	/// Makes or joins the Photon room a battle is played in, for the battle menus: an offline room
	/// for the solo battle and the tutorial, and for training a room in the free-battle lobby made
	/// with a random numeric id (room_id_digits) or joined by that id. The stage goes into the
	/// room's "StageNo" property, which PUNManager reads in the battle.
	/// </summary>
	public class MatchMaker : PhotonSystemManager
	{
		private const string OFFLINE_ROOM = "OfflineRoom";
		private const byte TRAINING_MAX_PLAYERS = 4;

		private string m_StageIndex = string.Empty;
		private string m_RoomName = string.Empty;
		private bool m_IsJoinError = false;
		private bool m_IsSetFinish = false;
		private bool m_IsStartJoinRoom = false;

		/// <summary>Connecting, creating or joining failed (or the room was lost).</summary>
		public bool IsJoinError { get { return m_IsJoinError; } }
		/// <summary>The training room is made or joined.</summary>
		public bool IsSetFinish { get { return m_IsSetFinish; } }
		/// <summary>A room is being entered (the menu can no longer be cancelled).</summary>
		public bool IsStartJoinRoom { get { return m_IsStartJoinRoom; } }
		/// <summary>The room's name (the training room id).</summary>
		public string GetRoomName { get { return m_RoomName; } }
		/// <summary>The stage of the room.</summary>
		public string GetStageIndex
		{
			get
			{
				if (null != nowRoom && null != nowRoom.CustomProperties && nowRoom.CustomProperties.ContainsKey("StageNo"))
				{
					return (string)nowRoom.CustomProperties["StageNo"];
				}
				return m_StageIndex;
			}
		}

		private RoomOptions Options(byte maxPlayers)
		{
			return new RoomOptions
			{
				MaxPlayers = maxPlayers,
				IsOpen = true,
				IsVisible = true,
				CustomRoomProperties = new Hashtable { { "StageNo", m_StageIndex }, { "BS", (int)NetworkDefine.BattleState.InMatching } },
				CustomRoomPropertiesForLobby = new string[] { "StageNo" },
			};
		}

		//==============================================================
		// offline
		//==============================================================

		/// <summary>The solo battle's room: offline, on the stage given.</summary>
		public void CreateOfflineRoom(string stageIndex)
		{
			CreateLocalRoom(stageIndex);
		}

		/// <summary>The tutorial's room: offline, on the stage given.</summary>
		public void CreateTutorialRoom(string stageIndex)
		{
			CreateLocalRoom(stageIndex);
		}

		private void CreateLocalRoom(string stageIndex)
		{
			m_StageIndex = stageIndex;
			m_RoomName = OFFLINE_ROOM;
			m_IsJoinError = false;
			m_IsStartJoinRoom = true;
			if (IsConnected && !PhotonNetwork.offlineMode)
			{
				PhotonNetwork.Disconnect();
			}
			PhotonNetwork.offlineMode = true;
			CreateRoom(OFFLINE_ROOM, Options(1), null, code => { m_IsJoinError = true; });
		}

		//==============================================================
		// training
		//==============================================================

		/// <summary>Connects to Photon for a training room on the stage given; IsJoinedLobby tells when it is there.</summary>
		public void InitBattleTraining(string stageIndex)
		{
			m_StageIndex = stageIndex;
			m_IsJoinError = false;
			m_IsSetFinish = false;
			m_IsStartJoinRoom = false;
			PhotonNetwork.offlineMode = false;
			if (!IsDisconnected)
			{
				return;
			}
			if (!ConnectUsingSettings(Settings.Alias.MatchingVersion))
			{
				m_IsJoinError = true;
			}
		}

		/// <summary>Makes a training room with a new random id (room_id_digits digits).</summary>
		public void CreateTrainingRoom()
		{
			int digits = 6;
			MstBattleRule rule = Zenlavan.MasterDataManager.Instance.GetAccessObject<MstBattleRule>(null);
			if (null != rule && null != rule.GetBattleRuleInfo("room_id_digits"))
			{
				digits = Mathf.Max(1, rule.GetBattleRuleInfo("room_id_digits").iParam);
			}
			System.Text.StringBuilder id = new System.Text.StringBuilder();
			for (int i = 0; i < digits; i++)
			{
				id.Append(UnityEngine.Random.Range(0, 10));
			}
			m_RoomName = id.ToString();
			m_IsSetFinish = false;
			m_IsStartJoinRoom = true;
			CreateFreeBattleLobbyRoom(m_RoomName, Options(TRAINING_MAX_PLAYERS), Settings.Alias.MatchingVersion,
				null,
				code => { m_IsJoinError = true; },
				() => { m_IsSetFinish = true; });
		}

		/// <summary>Joins the training room with this id.</summary>
		public void JoinBattleTraining(string roomId)
		{
			m_RoomName = roomId;
			m_IsSetFinish = false;
			m_IsStartJoinRoom = true;
			JoinRoom(roomId, () => { m_IsSetFinish = true; }, () => { m_IsJoinError = true; });
		}

		/// <summary>The host starts the training battle: the room closes and its state becomes Idle, which every member sees.</summary>
		public void BattleTrainingStart()
		{
			if (null == nowRoom || !isMaster)
			{
				return;
			}
			nowRoom.IsOpen = false;
			nowRoom.SetCustomProperties(new Hashtable { { "BS", (int)NetworkDefine.BattleState.Idle } });
		}

		/// <summary>Leaves the training room.</summary>
		public void BattleTrainingCancel()
		{
			m_IsSetFinish = false;
			m_IsStartJoinRoom = false;
			if (IsJoinedRoom)
			{
				LeaveRoom();
			}
		}

		/// <summary>The room goes to battle: nobody more can join it.</summary>
		public void GoBattle()
		{
			if (null != nowRoom && isMaster)
			{
				nowRoom.IsOpen = false;
				nowRoom.IsVisible = false;
			}
		}

		//==============================================================
		// photon events
		//==============================================================

		public override void OnDisconnectedPhoton()
		{
			if (m_IsStartJoinRoom && !PhotonNetwork.offlineMode)
			{
				m_IsJoinError = true;
			}
		}

		public override void OnFailedConnectPhoton()
		{
			m_IsJoinError = true;
		}

		public override void OnConnectionFailed()
		{
			m_IsJoinError = true;
		}

		public override void OnFailedJoinRoom()
		{
			m_IsJoinError = true;
		}
	}
}
