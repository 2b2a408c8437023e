/*
 * Caches the PUNManager that sits on the GameObject named "PUN" in static fields and answers
 * connection, master and team-mode questions through it. Setup searches only once per cycle, and
 * CleanUp clears the cache so the next GetPUN searches again.
 */
using UnityEngine;

namespace App
{
    /// <summary>
    /// オンライン管理クラスから呼び出られるシステムを組むための管理ユティリティ
    /// </summary>
    public class PUNUtil
    {
        public static GameObject punObj = null;
        public static PUNManager punMng = null;

        public static bool initialized = false;
        /// <summary>
        /// Marks itself initialized even when no "PUN" object is found, so GetPUN keeps returning
        /// null until CleanUp runs.
        /// </summary>
        public static void Setup()
        {
            if (initialized)
            {
                return;
            }
            punObj = GameObject.Find("PUN");
            if (punObj != null)
            {
                punMng = punObj.GetComponent<PUNManager>();
            }
            initialized = true;
        }
        public static void CleanUp()
        {
            initialized = false;
            punObj = null;
            punMng = null;
        }

        public static PUNManager GetPUN()
        {
            if (!initialized)
            {
                Setup();
            }
            return punMng;
        }

        /// <summary>
        /// Online only when the manager exists, offline mode is off, and the manager is both
        /// connected and in a room.
        /// </summary>
        public static bool IsOnline()
        {
            if (GetPUN() == null)
            {
                return false;
            }
            if (PhotonNetwork.offlineMode)
            {
                return false;
            }
            if (!punMng.IsConnected)
            {
                return false;
            }
            if (!punMng.IsJoinedRoom)
            {
                return false;
            }
            return true;
        }

        public static bool IsMaster()
        {
            if (GetPUN() == null)
            {
                return false;
            }
            return punMng.isMaster;
        }

        /// <summary>
        /// Compares the room's "GM" property with the team game mode; false when offline or outside
        /// a room.
        /// </summary>
        public static bool IsTeamMach()
        {
            if (PhotonNetwork.offlineMode)
            {
                return false;
            }

            if (PhotonNetwork.room == null)
            {
                return false;
            }

            return (int)PhotonNetwork.room.CustomProperties["GM"] == (int)NetworkDefine.GameMode.Team;
        }
    }
}
