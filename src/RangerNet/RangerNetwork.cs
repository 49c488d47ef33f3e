/*
 * Static front end for the networking layer: it holds the local user, the current room and the
 * master client's ID, and forwards requests to NetWorkSend.Instance. Every outgoing call checks
 * that NetWorkSend exists and that offline mode is off, so offline play runs the same game code
 * with no messages sent. Spawning and destroying act on the local scene first or last, as each
 * method needs, and then tell the server. Setting OffLine to true builds a one-player room locally
 * in place of a server room, so userID and playerName should be set before that.
 */
using System.Collections.Generic;
using UnityEngine;

namespace RangerNet
{
    public class RangerNetwork : MonoBehaviour
    {
        /// <summary>
        /// The local player's entry in the room. It is set by SetOffLine here and cleared by
        /// LeaveRoom.
        /// </summary>
        public static RangerPlayer player;
        public static RangerRoom room;
        public static string masterClientID;

        public static string userID;
        public static string playerName { get { return GlobalManager.getUserData().Name; } }
        /// <summary>
        /// Read through OffLine, whose setter builds the offline room. Methods in this class test
        /// the field directly.
        /// </summary>
        private static bool offLine;

        
        /// <summary>
        /// Always false in offline mode, even when a connection object exists.
        /// </summary>
        public static bool Connected
        {
            get
            {
                bool result = false;
                if (NetWorkSend.Instance != null && !RangerNetwork.offLine)
                {
                    result = NetWorkSend.Instance.Connected();
                }
                return result;
            }
        }
        
        public static bool OffLine
        {
            get
            {
                return offLine;
            }
            // Setting false only clears the flag. The offline room, player and master ID stay in
            // place until something replaces them.
            set
            {
                offLine = value;
                if (value)
                {
                    SetOffLine();
                }
            }
        }

        /// <summary>
        /// A plain string comparison. If userID and masterClientID are both null, or both empty
        /// after LeaveRoom, this also returns true.
        /// </summary>
        public static bool IsMasterClient
        {
            get
            {
                if (userID == masterClientID)
                {
                    return true;
                }
                return false;
            }
        }

        public static RangerPlayer Master
        {
            get { return RangerHandle.GetPlayer(masterClientID); }
        }

        /// <summary>
        /// Builds room 1 with the local user as its only player and as master client. In team mode
        /// that player is put on the red camp, and in other modes Camp keeps its default value.
        /// </summary>
        private static void SetOffLine()
        {
            RangerRoom offLineRoom = new RangerRoom();
            offLineRoom.ID = 1;
            offLineRoom.playerList = new List<RangerPlayer>();

            RangerPlayer offLinePlayer = new RangerPlayer();
            offLinePlayer.ID = userID;
            offLinePlayer.NickName = playerName;
            offLineRoom.playerList.Add(offLinePlayer);
            player = offLinePlayer;
            room = offLineRoom;
            masterClientID = userID;
            if (GlobalManager.modeCategory == ModeCategory.Team)
            {
                offLinePlayer.Camp = Camp.Red;
            }
        }

        /// <summary>
        /// Returns without changing anything when the device reports no internet. Otherwise it
        /// clears offline mode first, because the guard on the next call would skip the connect
        /// while offline.
        /// </summary>
        public static void Connect()
        {
            if (Application.internetReachability == NetworkReachability.NotReachable)
            {
                return;
            }

            
            RangerNetwork.OffLine = false;
            if (NetWorkSend.Instance != null && !RangerNetwork.offLine)
            {
                NetWorkSend.Instance.Connect();
            }
        }

        public static void DisConnect()
        {
            if (NetWorkSend.Instance != null && !RangerNetwork.offLine)
            {
                NetWorkSend.Instance.DisConnect();
            }
        }

        public static void LeaveQueue()
        {
            if (NetWorkSend.Instance != null && !RangerNetwork.offLine)
            {
                NetWorkSend.Instance.SendLeaveQueue();
            }
        }

        /// <summary>
        /// The queued spawn events are replayed only when online. Offline, the battle-scene flag is
        /// left unchanged.
        /// </summary>
        public static void JoinBattleScene()
        {
            if (NetWorkSend.Instance != null && !RangerNetwork.offLine)
            {
                RangerHandle.JoinBattleScence();
            }
        }

        /// <summary>
        /// The object is spawned locally before the request is sent. Its view IDs therefore come
        /// from the local player's counter, and the request carries only the name, position and
        /// category.
        /// </summary>
        public static GameObject Instantiate(string objName, Vector3 position)
        {             
            InstantiateEvent data = new InstantiateEvent();

            // 实例化
            data.UserID = userID;
            data.ObjectName = objName;
            data.Position = position;
            data.ViewCategory = ViewCategory.Player;
            GameObject obj = RangerHandle.Instantiate(data);
            
            // 发送同步实例化请求
            if (NetWorkSend.Instance != null && !RangerNetwork.offLine)
            {
                NetWorkSend.Instance.SendOpCustomInstantiate(objName, position, ViewCategory.Player);
            }

            return obj;
        }

        /// <summary>
        /// Same as Instantiate, but the object is tagged as a Scene view, so
        /// RangerHandle.RemovePlayer will not destroy it when the owner leaves.
        /// </summary>
        public static GameObject InstantiateSceneObject(string objName, Vector3 position)
        {
            InstantiateEvent data = new InstantiateEvent();

            // 实例化
            data.UserID = userID;
            data.ObjectName = objName;
            data.Position = position;
            data.ViewCategory = ViewCategory.Scene;
            GameObject obj = RangerHandle.Instantiate(data);
            
            // 发送同步实例化请求
            if (NetWorkSend.Instance != null && !RangerNetwork.offLine)
            {
                NetWorkSend.Instance.SendOpCustomInstantiate(objName, position, ViewCategory.Scene);
            }
            
            return obj;
        }

        /// <summary>
        /// The destroy message is sent while the view is still intact, and then the object is
        /// removed locally. Objects without a RangerView on the root are ignored.
        /// </summary>
        public static void Destory(GameObject obj)
        {
            if (obj != null)
            {
                RangerView view = obj.GetComponent<RangerView>();
                if (view != null)
                {
                    if (NetWorkSend.Instance != null && !RangerNetwork.offLine)
                    {
                        NetWorkSend.Instance.SendOpCustomDestory(view);
                    }
                    
                    RangerHandle.RangerDestroy(view);
                }
            }

        }

        /// <summary>
        /// Removes the object and unregisters its view without sending anything.
        /// </summary>
        public static void DestoryLocal(GameObject obj)
        {
            if (obj != null)
            {
                RangerView view = obj.GetComponent<RangerView>();
                if (view != null)
                {   
                    RangerHandle.RangerDestroy(view);
                }
            }
        }

        /// <summary>
        /// Local room state is cleared even when offline or not connected. The server is told only
        /// when online.
        /// </summary>
        public static void LeaveRoom()
        {
            player = null;
            room = null;
            masterClientID = string.Empty;
            RangerHandle.isInBattleScene = false;
            if (NetWorkSend.Instance != null && !RangerNetwork.offLine)
            {
                NetWorkSend.Instance.SendLeaveRoom();
            }
        }

        public static void SwitchMaster()
        {
            if (NetWorkSend.Instance != null && !RangerNetwork.offLine)
            {
                NetWorkSend.Instance.SendSwitchMaster();
            }
        }

        public static void StartBattle()
        {
            if (NetWorkSend.Instance != null && !RangerNetwork.offLine)
            {
                NetWorkSend.Instance.SendRoomToBattle();
            }
        }
        
        public static void JoinRoom(int roomID)
        {
            if (NetWorkSend.Instance != null && !RangerNetwork.offLine)
            {
                NetWorkSend.Instance.SendJoinRoom(roomID);
            }
        }

         /// <summary>
         /// Returns 0 offline or when no connection object exists.
         /// </summary>
         public static int GetPing()
        {
            int ping = 0;
            if (NetWorkSend.Instance != null && !RangerNetwork.offLine)
            {
                ping = NetWorkSend.Instance.GetPing();
            }
            return ping;
        }
         
        /// <summary>
        /// The rank value is passed through to the matchmaking request unchanged, and the same
        /// holds for the team and royale queues below.
        /// </summary>
        public static void SendQueueMelee(short rank)
        {
            if (NetWorkSend.Instance != null && !RangerNetwork.offLine)
            {
                NetWorkSend.Instance.SendQueueMelee(rank);
            }
        }
        
        public static void SendQueueTeam(short rank)
        {
            if (NetWorkSend.Instance != null && !RangerNetwork.offLine)
            {
                NetWorkSend.Instance.SendQueueTeam(rank);
            }
        }
        
        public static void SendQueueRoyale(short rank)
        {
            if (NetWorkSend.Instance != null && !RangerNetwork.offLine)
            {
                NetWorkSend.Instance.SendQueueRoyale(rank);
            }
        }

        /// <summary>
        /// Only sends the request; room and player fields are not set here.
        /// </summary>
        public static void SendCreateRoom()
        {
            if (NetWorkSend.Instance != null && !RangerNetwork.offLine)
            {
                NetWorkSend.Instance.SendCreateRoom();
            }
        }

        /// <summary>
        /// Sends the same request as JoinRoom.
        /// </summary>
        public static void SendJoinRoom(int roomID)
        {
            if (NetWorkSend.Instance != null && !RangerNetwork.offLine)
            {
                NetWorkSend.Instance.SendJoinRoom(roomID);
            }
        }
    }
}
