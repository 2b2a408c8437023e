/*
 * Wraps the static PhotonNetwork API for one client. Read-only properties mirror its connection,
 * lobby and room state, and request methods connect, disconnect, create, join or leave rooms. Each
 * create or join request stores the caller's delegates in one field per kind, replacing earlier
 * ones, and returns before the result arrives. Photon later calls the On... methods below by name;
 * each one logs, calls the matching virtual hook for subclasses, and then runs the stored
 * delegate. Room requests need an existing connection.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using App.Scene;
using Photon;
using UnityEngine;

namespace App
{
    public class PhotonSystemManager : Photon.MonoBehaviour
    {
        /// <summary>
        /// One slot per callback kind, shared by all the create and join methods. A second request
        /// made before the first answer overwrites these, so only the latest caller is told the
        /// result.
        /// </summary>
        private Action                    OnCreateRoomSuccess;
        private Action<int>               OnCreateRoomError;
        private Action                    OnJoinSuccess;
        private Action                    OnJoinError;
        /// <summary>
        /// Set only through SetMasterSwitchCallBack, and run after OnSwitchMaster whenever the
        /// master client changes.
        /// </summary>
        private Action                    OnMasterSwitch;
        public bool IsOfflineMode
        {
            get { return PhotonNetwork.offlineMode; }
        }

        public bool IsConnected
        {
            get { return PhotonNetwork.connected; }
        }

        public bool IsDisconnected
        {
            get { return PhotonNetwork.connectionState == ConnectionState.Disconnected; }
        }

        public bool IsJoinedRoom
        {
            get { return PhotonNetwork.inRoom; }
        }

        public bool IsJoinedLobby
        {
            get { return PhotonNetwork.insideLobby; }
        }

        public PhotonPlayer myPlayer
        {
            get { return PhotonNetwork.player; }
        }

        public PhotonPlayer[] roomPlayerList
        {
            get { return PhotonNetwork.playerList; }
        }

        /// <summary>
        /// This player's position among the room's players when they are ordered by ascending ID.
        /// Example: IDs 3, 1, 2 with own ID 2 sort to 1, 2, 3, which gives 1.
        /// </summary>
        public int roomPlayerListIndex
        {
            get
            {
                // Sorting a copy leaves PhotonNetwork.playerList in its own order.
                PhotonPlayer[] playerList = new PhotonPlayer[roomPlayerList.Length];
                roomPlayerList.CopyTo(playerList, 0);
                Array.Sort(playerList, (a, b) => a.ID - b.ID);
                int index = 0;
                // Needs myPlayer to be in the list; if it is absent, the index runs past the end
                // and the lookup throws.
                for (; playerList[index] != myPlayer; index++) ;
                return index;
            }
        }

        public PhotonPlayer[] roomOtherPlayers
        {
            get { return PhotonNetwork.otherPlayers; }
        }

        /// <summary>
        /// Null outside a room, so callers must check it before reading Name or properties.
        /// </summary>
        public Room nowRoom
        {
            get
            {
                if (!IsJoinedRoom)
                {
                    return null;
                }

                return PhotonNetwork.room;
            }
        }

        public RoomInfo[] RoomList
        {
            get { return PhotonNetwork.GetRoomList(); }
        }

        public bool isMaster
        {
            get { return PhotonNetwork.player.IsMasterClient; }
        }

        /// <summary>
        /// Returns -1 outside a room; otherwise returns this player's Photon ID.
        /// </summary>
        public int NetUniqueID
        {
            get
            {
                if (!IsJoinedRoom)
                {
                    return -1;
                }

                return PhotonNetwork.player.ID;
            }
        }


        /// <summary>
        /// Photonサーバーに繋げる,Pun会話できる
        /// </summary>
        /// <param name="gameVersion">matchmakingルールの条件です</param>
        public bool ConnectUsingSettings(string gameVersion)
        {
            // Only starts from the fully disconnected state; in any other connection state it
            // returns false without making an attempt.
            if (IsDisconnected == true)
            {
                AppDebug.Debug.Log("<color=green>Connect Photon</color>");
                return PhotonNetwork.ConnectUsingSettings(gameVersion);
            }

            return false;
        }

        /// <summary>
        /// Photonサーバーから切れる
        /// </summary>
        public void DisconnectPhoton()
        {
            if (IsConnected)
            {
                PhotonNetwork.Disconnect();
            }
        }

        /// <summary>
        /// Roomを作る
        /// </summary>
        /// <param name="roomName">Room名-obsolete</param>
        /// <param name="roomOptions">Roomが決めるStatus</param>
        public void CreateRoom(string roomName,
            RoomOptions roomOptions,
            Action cbSuccess = null,
            Action<int> cbError = null,
            Action cbJoin = null)
        {
            // Replaces the callbacks an earlier request left. cbJoin runs from OnJoinedRoom,
            // because creating a room also joins it.
            OnCreateRoomSuccess = cbSuccess;
            OnCreateRoomError   = cbError;
            OnJoinSuccess       = cbJoin;
            PhotonNetwork.CreateRoom(roomName, roomOptions, null);
            AppDebug.Debug.Log("<color=green>Create Room</color> name = " + roomName);
        }

        /// <summary>
        /// フリー対戦ロビーにRoomを作る　ロビー名＝バージョン情報
        /// </summary>
        /// <param name="roomName">Room名</param>
        /// <param name="roomOptions">Roomが決めるStatus</param>
        /// <param name="gameVersion">ゲームバージョン</param>
        public void CreateFreeBattleLobbyRoom(string roomName,
            RoomOptions roomOptions,
            string gameVersion,
            Action cbSuccess = null,
            Action<int> cbError = null,
            Action cbJoin = null)
        {
            OnCreateRoomSuccess = cbSuccess;
            OnCreateRoomError   = cbError;
            OnJoinSuccess       = cbJoin;
            // The lobby name carries the game version, so only clients that pass the same
            // gameVersion to JoinRandomMatchCustomLobby find this room; for example, "1.2" gives
            // the lobby "CmnBattleLobby1.2".
            TypedLobby tl = new TypedLobby("CmnBattleLobby" + gameVersion, LobbyType.Default);
            PhotonNetwork.CreateRoom(roomName, roomOptions, tl);
            AppDebug.Debug.Log("<color=green>Create Room</color> name = " + roomName);
        }

        /// <summary>
        /// 友達誘い挑戦ロビーにRoomを作る
        /// </summary>
        public void CreateSqlLobbyRoom(string roomName,
            RoomOptions roomOptions,
            string gameVersion,
            Action cbSuccess = null,
            Action<int> cbError = null)
        {
            // Unlike the other create methods, this one sets no join callback, so OnJoinedRoom
            // still runs whatever OnJoinSuccess an earlier request stored.
            OnCreateRoomSuccess = cbSuccess;
            OnCreateRoomError   = cbError;
            // SQL-typed lobby named by version; JoinRandomMatchSqlLobby with the same gameVersion
            // searches it using its sqlFilter.
            TypedLobby tl = new TypedLobby("SQLLobby" + gameVersion, LobbyType.SqlLobby);
            PhotonNetwork.CreateRoom(roomName, roomOptions, tl);
            AppDebug.Debug.Log("<color=green>Create Room</color> name = " + roomName);
        }


        /// <summary>
        /// criteriaの条件でRoomに入る
        /// </summary>
        /// <param name="roomName">クリテリア</param>
        public void JoinRoom(string roomName, Action cbJoinSuccess = null, Action cbJoinError = null)
        {
            // Both callbacks are replaced even when they are null, which clears earlier ones.
            OnJoinSuccess = cbJoinSuccess;
            OnJoinError   = cbJoinError;
            PhotonNetwork.JoinRoom(roomName);
            AppDebug.Debug.Log("<color=green>Join Room</color> name : " + roomName);
        }

        /// <summary>
        /// 参加できるゲームを適当に探して入る
        /// </summary>
        /// <param name="properties">ルームのプロパテイ条件</param>
        public void JoinRandomMatch(ExitGames.Client.Photon.Hashtable properties = null)
        {
            // Stores no callbacks, so the result runs the OnJoinSuccess or OnJoinError left by the
            // previous request. Passing 0 as the expected player count applies no room-size
            // filter.
            PhotonNetwork.JoinRandomRoom(properties, 0);
            AppDebug.Debug.Log("<color=green>Join Random Match</color>");
        }

        public bool JoinRandomMatchCustomLobby(string gameVersion,
            ExitGames.Client.Photon.Hashtable properties = null,
            Action cbJoinSuccess = null,
            Action cbJoinError = null)
        {
            // The return value tells only whether the request could be sent. The match result
            // comes later through OnJoinedRoom or OnPhotonRandomJoinFailed.
            OnJoinSuccess = cbJoinSuccess;
            OnJoinError   = cbJoinError;
            TypedLobby tl = new TypedLobby("CmnBattleLobby" + gameVersion, LobbyType.Default);
            AppDebug.Debug.Log("<color=green>Join Random Match</color>");
            return PhotonNetwork.JoinRandomRoom(properties, 0, MatchmakingMode.FillRoom, tl, null);
        }

        public bool JoinRandomMatchSqlLobby(string gameVersion,
            string sqlFilter,
            ExitGames.Client.Photon.Hashtable properties = null,
            Action cbJoinSuccess = null,
            Action cbJoinError = null)
        {
            OnJoinSuccess = cbJoinSuccess;
            OnJoinError   = cbJoinError;
            TypedLobby tl = new TypedLobby("SQLLobby" + gameVersion, LobbyType.SqlLobby);
            AppDebug.Debug.Log("<color=green>Join Random Match</color>");
            return PhotonNetwork.JoinRandomRoom(properties, 0, MatchmakingMode.FillRoom, tl, sqlFilter);
        }


        /// <summary>
        /// Roomから出る
        /// </summary>
        public virtual void LeaveRoom()
        {
            // The outcome arrives in OnLeftRoom, which forwards it to the OnLeftPhotonRoom hook.
            PhotonNetwork.LeaveRoom();
            AppDebug.Debug.Log("<color=green>Leave Room</color>");
        }

        /// <summary>
        /// プレイヤーを蹴飛ばす
        /// </summary>
        public void KickPlayer(PhotonPlayer player)
        {
            PhotonNetwork.CloseConnection(player);
            // Reads NickName after the request, so player must not be null.
            AppDebug.Debug.Log("<color=green>Kick Player : </color>" + player.NickName);
        }

        public void SetPhotonSendRate(int _sendRate)
        {
            // Both the send rate and the serialization rate get the same value; passing 20 sets
            // both to 20 per second.
            PhotonNetwork.sendRate            = _sendRate;
            PhotonNetwork.sendRateOnSerialize = _sendRate;
        }

        public void SetMasterSwitchCallBack(Action action)
        {
            // Replaces any earlier delegate; passing null stops the notification.
            OnMasterSwitch = action;
        }


        /// <summary>
        /// PhotonServerから切れた再度呼ばれる
        /// </summary>
        public virtual void OnDisconnectedPhoton()
        {
        }

        /// <summary>
        /// Photon Serverへの接続が失敗したときに呼ばれる
        /// </summary>
        public virtual void OnFailedConnectPhoton()
        {
        }

        /// <summary>
        /// ロビーに入った時に呼ばれる
        /// </summary>
        public virtual void OnJoinedPhotonLobby()
        {
        }

        /// <summary>
        /// 何かしらの原因でRoomから出た
        /// </summary>
        public virtual void OnLeftPhotonRoom()
        {
        }

        /// <summary>
        /// Roomに入れなかったとき
        /// </summary>
        public virtual void OnFailedJoinRoom()
        {
        }

        /// <summary>
        /// MasterClientが変わった時
        /// </summary>
        /// <param name="newMasterClient">新しLMasterClient</param>
        public virtual void OnSwitchMaster(PhotonPlayer newMasterClient)
        {
        }

        /// <summary>
        /// Internalで必ず呼ばれるわけではない
        /// </summary>
        public virtual void OnConnectionFailed()
        {
        }

        /// <summary>
        /// Photonの基本API
        /// </summary>
        private void OnConnectedToPhoton()
        {
            AppDebug.Debug.Log("<color=green>Connected To Photon</color>");
        }

        private void OnDisconnectedFromPhoton()
        {
            AppDebug.Debug.Log("<color=green>Disconnected From Photon</color>");
            // Forwards to the virtual hook, so subclasses can react without redefining Photon's
            // by-name callback.
            OnDisconnectedPhoton();
        }

        private void OnJoinedLobby()
        {
            AppDebug.Debug.Log("<color=green>Joined Lobby</color>");
            OnJoinedPhotonLobby();
        }

        private void OnLeftLobby()
        {
            AppDebug.Debug.Log("<color=green>Left Lobby</color>");
        }

        private void OnCreatedRoom()
        {
            AppDebug.Debug.Log("<color=green>Create Room</color> ");
            // Fires for the creator after a successful create, and OnJoinedRoom follows it.
            if (OnCreateRoomSuccess != null)
            {
                OnCreateRoomSuccess();
            }
        }

        private void OnJoinedRoom()
        {
            // Runs after both a plain join and a create; nowRoom is not null here because the
            // client is already in the room.
            AppDebug.Debug.Log("<color=green>Joine Room</color> : " + nowRoom.Name);
            if (OnJoinSuccess != null)
            {
                OnJoinSuccess();
            }
        }

        public void OnPhotonJoinRoomFailed(object[] codeAndMsg)
        {
            // On a direct join failure it logs the code and message, calls the OnFailedJoinRoom
            // hook, and then calls the stored error delegate.
            ErrorNotification("<color=green>Photon Join Room Failed</color> : ", codeAndMsg);
            OnFailedJoinRoom();

            if (OnJoinError != null)
            {
                OnJoinError();
            }
        }

        //ランダムに入るルームがない時
        public void OnPhotonRandomJoinFailed(object[] codeAndMsg)
        {
            // Unlike a direct join failure, this skips the OnFailedJoinRoom hook, so subclasses
            // learn of a random-join failure only through the stored delegate.
            ErrorNotification("<color=green>Photon Join Random Room Failed</color> : ", codeAndMsg);

            if (OnJoinError != null)
            {
                OnJoinError();
            }
        }

        public void OnPhotonCreateRoomFailed(object[] codeAndMsg)
        {
            ErrorNotification("<color=green>Photon Create Room Failed</color> : ", codeAndMsg);

            if (OnCreateRoomError != null)
            {
                // Hands the first element, the Photon error code, to the caller; an empty array
                // makes this index throw.
                OnCreateRoomError(Convert.ToInt32(codeAndMsg[0]));
            }
        }

        private void OnLeftRoom()
        {
            AppDebug.Debug.Log("<color=green>Left Room</color>");

            OnLeftPhotonRoom();
        }

        private void OnMasterClientSwitched(PhotonPlayer newMasterClient)
        {
            AppDebug.Debug.Log("<color=green>MasterClientSwitched</color> : " + newMasterClient.NickName);
            // Runs the subclass hook first, then the delegate from SetMasterSwitchCallBack.
            OnSwitchMaster(newMasterClient);

            if (OnMasterSwitch != null)
            {
                OnMasterSwitch();
            }

        }

        private void OnPhotonPlayerConnected(PhotonPlayer player)
        {
            AppDebug.Debug.Log("<color=green>Player Connected</color> : " + player);
        }

        private void OnPhotonPlayerDisconnected(PhotonPlayer otherPlayer)
        {
            AppDebug.Debug.Log("<color=green>Player Disconnected</color> : " + otherPlayer);
        }

        /// <summary>
        /// エラーのログを出す
        /// </summary>
        private void ErrorNotification(string str, object[] codeAndMsg = null)
        {
            string param = string.Empty;
            param += str;

            // With at least two elements, for example {1, "text"}, the line gets
            // "code=1:msg=text"; a null or shorter array logs only the prefix.
            if (codeAndMsg != null && codeAndMsg.Length >= 2)
            {
                param += ("code=" + codeAndMsg[0] + ":" + "msg=" + codeAndMsg[1]);
            }

            AppDebug.Debug.Log(param);
        }
    }
}
