/*
 * Keeps one long-lived client link to the game server and turns game actions into outgoing packets
 * and incoming packets into changes of shared state. Public Send* methods build a NetPacket with
 * fields in a fixed order and pass it to ForwardProxy. Start subscribes the OnMsg* handlers, which
 * read the same fields from a BinaryReader and update the static RangerNetwork and RangerHandle
 * state. Handlers then raise events by calling Unity's SendMessage with a RangerMesageEvent name,
 * which reaches every component on this GameObject. While a battle scene is active, Update sends
 * the local player's view state every SERIALIZE_INTERVAL seconds.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using LitJson;
using UnityEngine;
using UnityEngine.SceneManagement;
using RangerNet;

public class NetWorkSend : MonoBehaviour
{

    /// <summary>
    /// Minimum gap in seconds between two serialize packets sent from Update, so at most about five
    /// are sent per second.
    /// </summary>
    private const float SERIALIZE_INTERVAL = 0.2f;

    /// <summary>
    /// Static backing field for Instance. Awake assigns it, so if two copies exist the one whose
    /// Awake ran last wins.
    /// </summary>
    private static NetWorkSend _instance;
    public static NetWorkSend Instance
    {
        get { return _instance; }
        set { _instance = value; }
    }
    [SerializeField]
    private ServerProxyManager ForwardProxy;
    /// <summary>
    /// Holds the status short read first by most handlers. It is shared by all of them and
    /// overwritten by each message, so it only ever holds the latest code.
    /// </summary>
    private short errorCode;
    #region MonoBehaviour's methods
    private void Awake()
    {
        // Awake runs before any Start, so Instance is already set when other scripts start.
        _instance = this;
    }
    private void Start()
    {
        // Keeps this object, and with it the connection and the subscriptions below, alive across
        // the scene loads triggered by OnMsgGameStart.
        DontDestroyOnLoad(gameObject);
        // Each handler is tied to one message type and must read fields in exactly the order the
        // sender wrote them, or every later read is misaligned.
        ForwardProxy.Subscribe(UserMessage.JoinRoom, new Delegates.Message(OnMsgJoinRoom));
        ForwardProxy.Subscribe(UserMessage.LeaveRoom, new Delegates.Message(OnMsgLeaveRoom));
        ForwardProxy.Subscribe(UserMessage.OpCustom, new Delegates.Message(OnMsgOpCustom));
        ForwardProxy.Subscribe(UserMessage.Serialize, new Delegates.Message(OnMsgSerialize));
        ForwardProxy.Subscribe(UserMessage.GameStart, new Delegates.Message(OnMsgGameStart));
        ForwardProxy.Subscribe(UserMessage.NoticeMessage, new Delegates.Message(OnMsgNoticeMessage));
        ForwardProxy.Subscribe(UserMessage.SwitchMaster, new Delegates.Message(OnMsgSwitchMaster));
    }


    public void Connect()
    {
        print("connect!");
        // Close runs first every time. The Connected check below only calls OnConnectedForward
        // directly if the proxy still reports a connection after closing.
        ForwardProxy.Close();
        if (!ForwardProxy.Connected)
        {
            ForwardProxy.Initialize(GlobalManager.serverHost, 30001);
            // OnConnect is assigned before Open, so the callback is already in place when the
            // connection completes. The port is fixed, and only the host comes from GlobalManager.
            ForwardProxy.OnConnect = OnConnectedForward;
            ForwardProxy.Open();
            ForwardProxy.OnDisconnect = OnDisconnectForward;
        }
        else
        {
            OnConnectedForward();
        }
    }
    public void DisConnect()
    {
        ForwardProxy.Close();
    }
    private void OnDisconnectForward()
    {
        print("Disconnect!");
    }
    private void OnConnectedForward()
    {
        print("Connected!");
        // Unity's SendMessage calls the method named by the enum string on every component of this
        // GameObject. The same mechanism carries all the events raised below.
        SendMessage(RangerMesageEvent.OnConnect.ToString());
    }
    #endregion MonoBehaviour's methods
    #region Send methods
    public void SendCreateRoom()
    {
        print("Create  room!");
        // The body is userID then playerName, both pushed as UTF-16 through Encoding.Unicode.
        NetPacket pack = NetPacket.Create(UserMessage.CreateRoom);
        string userID = RangerNetwork.userID;
        string playerName = RangerNetwork.playerName;
        pack.Push(userID, Encoding.Unicode);
        pack.Push(playerName, Encoding.Unicode);
        ForwardProxy.Send(pack); //客户端发送创建房间  
    }
    public void SendJoinRoom(int roomID)
    {
        print("Join  room!");
        // The roomID int sits between the two strings here, unlike in SendCreateRoom. The reply is
        // read by OnMsgJoinRoom.
        NetPacket pack = NetPacket.Create(UserMessage.JoinRoom);
        string userID = RangerNetwork.userID;
        string playerName = RangerNetwork.playerName;
        pack.Push(userID, Encoding.Unicode);
        pack.Push(roomID);
        pack.Push(playerName, Encoding.Unicode);
        ForwardProxy.Send(pack); //客户端发送加入房间  
    }
    public void SendQueueMelee(short rank)
    {
        print("Join  Melee Queue!");
        // All three queue packets share the layout userID, playerName, a short, then rank.
        NetPacket pack = NetPacket.Create(UserMessage.QueueUp);
        string userID = RangerNetwork.userID;
        string playerName = RangerNetwork.playerName;
        pack.Push(userID, Encoding.Unicode);
        pack.Push(playerName, Encoding.Unicode);
        // This short is the only field that differs between the queue methods: 0 here, 3 in
        // SendQueueRoyale and 1 in SendQueueTeam.
        pack.Push((short)0);
        pack.Push(rank);
        ForwardProxy.Send(pack); //客户端发送加入队列  
    }

    public void SendQueueRoyale(short rank)
    {
        print("Join  Royale Queue!");
        NetPacket pack = NetPacket.Create(UserMessage.QueueUp);
        string userID = RangerNetwork.userID;
        string playerName = RangerNetwork.playerName;
        pack.Push(userID, Encoding.Unicode);
        pack.Push(playerName, Encoding.Unicode);
        pack.Push((short)3);
        pack.Push(rank);
        ForwardProxy.Send(pack); //客户端发送加入队列  
    }

    public void SendQueueTeam(short rank)
    {
        print("Join  Team Queue!");
        NetPacket pack = NetPacket.Create(UserMessage.QueueUp);
        string userID = RangerNetwork.userID;
        string playerName = RangerNetwork.playerName;
        pack.Push(userID, Encoding.Unicode);
        pack.Push(playerName, Encoding.Unicode);
        pack.Push((short)1);
        pack.Push(rank);
        ForwardProxy.Send(pack); //客户端发送加入队列  

    }
    public void SendLeaveQueue()
    {
        print("Send  leave Queue!");
        // The packet carries only its message type, as do those built in SendLeaveRoom and
        // SendSwitchMaster.
        NetPacket pack = NetPacket.Create(UserMessage.LeaveQueue);
        ForwardProxy.Send(pack); //客户端发送  离开队列
    }
    public void SendLeaveRoom()
    {
        print("Send  leave room!");
        NetPacket pack = NetPacket.Create(UserMessage.LeaveRoom);
        ForwardProxy.Send(pack); //客户端发送  离开房间
    }

    public void SendSwitchMaster()
    {
        print("Send  switch master!");
        NetPacket pack = NetPacket.Create(UserMessage.SwitchMaster);
        ForwardProxy.Send(pack); //客户端发送  转换房主
    }

    #region  OpCustom Event
    public void SendOpCustomInstantiate(string objName, Vector3 position, ViewCategory category)
    {
        print("Send OpCustom Instantiate!");
        NetPacket pack = NetPacket.Create(UserMessage.OpCustom);
        // OpCustomInstantiateEvent reads the same fields in this order, from the creator ID
        // through x, y and z.
        pack.Push((short)CustomTarget.Others);
        pack.Push((short)CustomEvent.Instantiate);//标识为实例化事件
        pack.Push(RangerNetwork.userID, Encoding.Unicode); //实例化者ID     
        pack.Push(objName, Encoding.Unicode);//实例化物名称
        pack.Push((short)category);//实例化物种类
        pack.Push(position.x);
        pack.Push(position.y);
        pack.Push(position.z);
        ForwardProxy.Send(pack); //客户端发送实例化消息
    }
    public void SendOpCustomRpc(RangerView view, string method, CustomTarget target, object param)
    {
        print("Send OpCustom Rpc!");
        NetPacket pack = NetPacket.Create(UserMessage.OpCustom);
        pack.Push((short)target);
        // The parameter block is length-prefixed. A null param, or one that serializes to zero
        // bytes, is sent as length 0, which tells OpCustomRpcEvent to skip ReadBytes. For example,
        // a param of 40 bytes pushes 40 and then the 40 bytes.
        pack.Push((short)CustomEvent.RPC);
        pack.Push(view.UserID, Encoding.Unicode); //发送者ID
        pack.Push(view.ID);//视图ID

        pack.Push(method, Encoding.Unicode);

        byte[] bt = null;
        if (param != null)
        {
            bt = GameUtility.ObjectToBytes(param);
            if (bt.Length > 0)
            {
                pack.Push(bt.Length);
                pack.Push(bt); //客户端发送RPC
            }
            else
            {
                // The literal 0 is an int, so it takes the same four bytes that the receiver's
                // ReadInt32 expects, just like bt.Length.
                pack.Push(0); //无参数 
            }
        }
        else
        {
            pack.Push(0); //无参数
        }

        ForwardProxy.Send(pack); //客户端发送RPC
    }
    public void SendOpCustomProperties(PropertiesChangedTarget target, Hashtable ht)
    {
        print("Send " + target.ToString() + " Properties change!");
        NetPacket pack = NetPacket.Create(UserMessage.OpCustom);
        pack.Push((short)CustomTarget.Others);
        pack.Push((short)CustomEvent.PropertiesChange);
        // After the target short, the player ID is written only for Player targets, matching the
        // switch in OpPropertiesChangedEvent. The serialized Hashtable follows with its length
        // first.
        pack.Push((short)target);//参数的类型,房间属性还是玩家属性
        if (target == PropertiesChangedTarget.Player)
        {
            pack.Push(RangerNetwork.userID, Encoding.Unicode); //玩家ID
        }
        byte[] bt = GameUtility.ObjectToBytes(ht);
        pack.Push(bt.Length);
        pack.Push(bt);
        ForwardProxy.Send(pack);
    }

    public void SendSerialize()
    {
        print("Send Serialize");

        // Without a local player or a view list, the method returns before building a packet, so
        // nothing is sent.
        if (RangerNetwork.player == null)
        {
            return;
        }


        List<RangerView> views = RangerNetwork.player.views;
        if (null == views)
        {
            return;
        }
        // Only views that have a component list and are active in the hierarchy are sent.
        List<RangerView> pviews = views.Where(a => { return a.components != null && a.gameObject.activeInHierarchy; }).ToList();


        NetPacket pack = NetPacket.Create(UserMessage.Serialize);
        pack.Push(RangerNetwork.userID, Encoding.Unicode); //发送者ID
        // The count goes out as a short, matching ReadInt16 in OnMsgSerialize.
        pack.Push((short)pviews.Count);
        foreach (RangerView view in pviews)
        {
            if (view == null || view.gameObject == null)
                continue;

            pack.Push(view.ID);
            // GetComponentsInChildren includes the root view and, by default, skips inactive
            // children. OnMsgSerialize walks the same subtree in the same way, so sender and
            // receiver must have matching hierarchies and component lists for the reads to line
            // up.
            RangerView[] childViews = view.transform.GetComponentsInChildren<RangerView>();
            foreach (RangerView item in childViews)
            {
                if (item.components == null)
                {
                    continue;
                }
                foreach (Component component in item.components)
                {
                    IRunObservable itf = component as IRunObservable;
                    if (itf == null)
                    {
                        continue;
                    }
                    // Each observable component appends its own state. Its matching
                    // OnRangerSerializeRead must read exactly what this pushes.
                    itf.OnRangerSerializePush(pack);
                }
            }
        }
        ForwardProxy.Send(pack, false);
    }
    public void SendOpCustomCampChange(RangerPlayer player)
    {
        print("Send Camp Change!");

        // A null player sends nothing. OnMsgJoinRoom can pass null when the joiner was not among
        // the received records.
        if (player == null)
        {
            return;
        }

        NetPacket pack = NetPacket.Create(UserMessage.OpCustom);
        pack.Push((short)CustomTarget.Others);
        pack.Push((short)CustomEvent.CampChange);//标识为营地改变
        pack.Push(player.ID, Encoding.Unicode);
        // A flag short follows. 1 means the sender is master client and may be followed by a count
        // and one (ID, camp) pair per room player. 0 means no list follows. OpCampChangeEvent
        // reads it the same way.
        pack.Push((short)player.Camp);
        if (RangerNetwork.IsMasterClient)
        {
            pack.Push((short)1);
            if (RangerNetwork.room != null && RangerNetwork.room.PlayerCount > 0)
            {
                pack.Push((short)RangerNetwork.room.PlayerCount);
                foreach (var item in RangerNetwork.room.playerList)
                {
                    pack.Push(item.ID, Encoding.Unicode);
                    pack.Push((short)item.Camp);
                }
            }
        }
        else
        {
            pack.Push((short)0);
        }
        ForwardProxy.Send(pack);
    }

    public void SendOpCustomDestory(RangerView view)
    {
        print("Send Custom Destory!");
        if (view != null)
        {
            NetPacket pack = NetPacket.Create(UserMessage.OpCustom);
            pack.Push((short)CustomTarget.Others);
            pack.Push((short)CustomEvent.Destory);//摧毁事件   
            // The creator ID and the view ID together let the receiver find the instance through
            // RangerHandle.GetView. A null view sends nothing.
            pack.Push(view.UserID, Encoding.Unicode);//创建者ID
            pack.Push(view.ID);//视图ID
            ForwardProxy.Send(pack);
        }
    }

    public void SendRoomToBattle()
    {
        print("Send Room To Battle!");
        NetPacket pack = NetPacket.Create(UserMessage.RoomToBattle);
        ForwardProxy.Send(pack);
    }

    #endregion OpCustom Event
    #endregion Send methods
    #region Receive methods
    private void OnMsgJoinRoom(System.IO.BinaryReader br)
    {
        print("Joined room!");
        // The message is a status short, then on Ok: roomID, the joiner's ID, the master's ID, a
        // player count and that many player records.
        errorCode = br.ReadInt16();
        print("errocr code:" + errorCode);
        if (errorCode == (short)ErrorCode.Ok)
        {
            int roomID = br.ReadInt32();//房间ID
            string userId = br.ReadUnicodeString();
            string masterClientID = br.ReadUnicodeString();
            short playerCount = br.ReadInt16();

            // When the joiner is this client, a fresh room is built from all the records.
            // Otherwise only the joiner's record is added to the existing room.
            if (userId == RangerNetwork.userID)
            {
                RangerRoom room = new RangerRoom();
                room.ID = roomID;
                room.playerList = new List<RangerPlayer>();

                RangerPlayer tempplayer;
                for (int i = 0; i < playerCount; i++)
                {
                    tempplayer = new RangerPlayer();
                    tempplayer.Read(br);
                    room.playerList.Add(tempplayer);
                    if (tempplayer.ID == userId)
                    {
                        // RangerNetwork.player is replaced only if a record carries this client's
                        // ID. Otherwise it keeps its earlier value.
                        RangerNetwork.player = tempplayer;
                    }
                }
                RangerNetwork.room = room;
                // masterClientID is stored before the IsMasterClient checks that follow.
                RangerNetwork.masterClientID = masterClientID;
                if (GlobalManager.modeCategory == ModeCategory.Custom)
                {
                    //最先创建的房间给个红营
                    if (RangerNetwork.IsMasterClient)
                    {
                        if (RangerNetwork.player != null)
                        {
                            RangerNetwork.player.Camp = Camp.Red;
                        }
                    }
                    SendMessage(RangerMesageEvent.OnJoinCustomRoom.ToString());
                }
            }
            else
            {
                // Every record is read so the joiner's entry can be picked out by ID. The other
                // records are discarded.
                List<RangerPlayer> playerList = new List<RangerPlayer>();
                for (int i = 0; i < playerCount; i++)
                {
                    RangerPlayer tempplayer = new RangerPlayer();
                    tempplayer.Read(br);
                    playerList.Add(tempplayer);
                }
                //加入的玩家信息
                RangerPlayer player = playerList.FirstOrDefault(a => { return a.ID == userId; });
                if (player != null)
                {
                    if (RangerNetwork.room != null && RangerNetwork.room.playerList != null)
                    {
                        RangerNetwork.room.playerList.Add(player);
                    }
                }

                if (GlobalManager.modeCategory == ModeCategory.Custom)
                {
                    if (RangerNetwork.IsMasterClient)
                    {
                        // Only the master reacts in Custom mode. It gives camps to players still
                        // at None, raises OnCampChanged locally for the joiner, broadcasts the
                        // whole room's camps, and then calls SetCustomProperties with the room's
                        // current properties.
                        DistributionCamp();
                        //营地改变
                        CampChangeMessage(userId);
                        SendOpCustomCampChange(player);//发送营地变化
                        if (RangerNetwork.room != null)
                        {
                            RangerNetwork.room.SetCustomProperties(RangerNetwork.room.CustomProperties, null);
                        }
                    }
                }

            }
        }
        else
        {
            //结果表示异常 提示加入出错
            SendMessage(RangerMesageEvent.OnJoinRoomError.ToString(), (ErrorCode)errorCode);
        }
    }
    /// <summary>
    /// Players with Camp.None get alternating camps in list order, starting with the side that has
    /// fewer members, or Red on a tie. For example, 2 Red, 1 Blue and three None gives Blue, Red,
    /// Blue, for totals of 3 and 3. The counts are taken once, before any assignment.
    /// </summary>
    private void DistributionCamp()
    {
        if (RangerNetwork.room != null && RangerNetwork.room.playerList != null && RangerNetwork.room.playerList.Count > 0)
        {
            var plist = RangerNetwork.room.playerList;
            int rCount = plist.Count(a => { return a.Camp == Camp.Red; });
            int bCount = plist.Count(a => { return a.Camp == Camp.Blue; });
            Camp ccur = rCount <= bCount ? Camp.Red : Camp.Blue;// 要分配的红蓝营
            var result = plist.Where(a => { return a.Camp == Camp.None; });
            foreach (var item in result)
            {
                item.Camp = ccur;
                ccur = ccur == Camp.Red ? Camp.Blue : Camp.Red;
            }
        }
    }
    private void OnMsgLeaveRoom(System.IO.BinaryReader br)
    {
        print("On msg level room!");
        errorCode = br.ReadInt16();
        if (errorCode == (short)(ErrorCode.Ok))
        {
            // The master ID is captured before it is overwritten, so the check at the end can tell
            // whether leaving changed the master.
            string masterClientBeforeLevel = RangerNetwork.masterClientID;
            string userId = br.ReadUnicodeString();//离开房间者的ID
            string masterId = br.ReadUnicodeString();//当前房主ID

            //先给房主赋值

            //给离开者的游戏对象数组赋值给房主
            RangerNetwork.masterClientID = masterId;
            RangerPlayer player = RangerHandle.GetPlayer(userId);
            RangerPlayer master = RangerHandle.GetPlayer(masterId);
            if (player != null)
            {
                List<RangerView> vlist = player.views;
                if (null != vlist && master != null && master.views != null)
                {
                    foreach (RangerView item in vlist)
                    {
                        // Only Scene-category views change owner: each gets a new ID from
                        // GetNextID for the master and joins the master's list. The leaver's other
                        // views stay in its list when RemovePlayer runs.
                        if (item.ViewCategory == ViewCategory.Scene)
                        {
                            item.ID = RangerHandle.GetNextID(masterId);
                            item.UserID = masterId;
                            master.views.Add(item);
                        }
                    }
                }




                //从播放器中移除玩家
                RangerHandle.RemovePlayer(userId);
            }
            // OnLevelRoom is raised with the leaver's ID even when that player was unknown
            // locally. OnMasterSwitch is raised only when the master ID actually changed.
            SendMessage(RangerMesageEvent.OnLevelRoom.ToString(), userId);
            if (masterClientBeforeLevel != RangerNetwork.masterClientID)
            {
                SendMessage(RangerMesageEvent.OnMasterSwitch.ToString());
            }
        }
    }

    private void OnMsgSwitchMaster(System.IO.BinaryReader br)
    {
        print("On msg switch master!");
        errorCode = br.ReadInt16();
        if (errorCode == (short)(ErrorCode.Ok))
        {
            string masterId = br.ReadUnicodeString();//房主ID
            // The old master ID is read before masterClientID is updated, so the former master can
            // still be looked up.
            string masterClientBeforeChange = RangerNetwork.masterClientID;
            //先给房主赋值
            RangerPlayer formerMaster = RangerHandle.GetPlayer(masterClientBeforeChange);
            RangerPlayer master = RangerHandle.GetPlayer(masterId);

            RangerNetwork.masterClientID = masterId;
            // Nothing moves and no event is raised unless the former master is known and differs
            // from the new one.
            if (formerMaster != null && masterClientBeforeChange != masterId)
            {
                List<RangerView> vlist = formerMaster.views;
                int xCount = vlist.Count;
                if (null != vlist && master != null && master.views != null)
                {
                    for (int i = 0; i < xCount; i++)
                    {
                        RangerView item = vlist[i];
                        // Scene views get an ID under the new master and are appended to its list,
                        // the same hand-over OnMsgLeaveRoom performs.
                        if (item.ViewCategory == ViewCategory.Scene)
                        {
                            item.ID = RangerHandle.GetNextID(masterId);
                            item.UserID = masterId;
                            master.views.Add(item);
                        }
                    }
                }
                //根据原房主ID给移除场景类View
                for (int i = vlist.Count - 1; i >= 0; i--)
                {
                    // The loop runs from the end, so Remove never shifts an index that has not
                    // been visited yet. It runs even when the new master was not found.
                    RangerView item = vlist[i];
                    if (item.ViewCategory == ViewCategory.Scene)
                    {
                        vlist.Remove(item);
                    }
                }
                SendMessage(RangerMesageEvent.OnMasterSwitch.ToString());
            }



        }
    }

    //得到自定义事件
    private void OnMsgOpCustom(System.IO.BinaryReader br)
    {
        print("on msg opcustom!");
        errorCode = br.ReadInt16();
        if (errorCode == (short)(ErrorCode.Ok))
        {
            // Each Op*Event method reads the rest of the packet in the order its Send counterpart
            // pushed it. Unknown event values are ignored without reading further.
            CustomEvent evt = (CustomEvent)br.ReadInt16();//事件类型
            switch (evt)
            {
                case CustomEvent.Instantiate:
                    OpCustomInstantiateEvent(br);
                    break;
                case CustomEvent.RPC:
                    OpCustomRpcEvent(br);
                    break;
                case CustomEvent.PropertiesChange:
                    OpPropertiesChangedEvent(br);
                    break;
                case CustomEvent.CampChange:
                    OpCampChangeEvent(br);
                    break;
                case CustomEvent.Destory:
                    OpCustomDestoryEvent(br);
                    break;
                default:
                    break;
            }
        }
    }
    private void OnMsgSerialize(System.IO.BinaryReader br)
    {
        print("on msg Serialize!");

        errorCode = br.ReadInt16();
        if (errorCode == (short)(ErrorCode.Ok))
        {
            // The message is the sender's ID, a short view count, then per view an int ID followed
            // by the observable data that SendSerialize wrote.
            string userID = br.ReadUnicodeString();
            int vCount = br.ReadInt16();
            // If the sender is not a known player with views, the whole packet is ignored.
            RangerPlayer player = RangerHandle.GetPlayer(userID);
            if (player != null && player.views != null)
            {
                for (int i = 0; i < vCount; i++)
                {
                    int viewId = br.ReadInt32();
                    RangerView view = RangerHandle.GetView(player, viewId);
                    if (view != null && view.transform != null)
                    {
                        // Walking the subtree in the same order as SendSerialize keeps each
                        // OnRangerSerializeRead on the bytes its peer pushed.
                        RangerView[] views = view.transform.GetComponentsInChildren<RangerView>();
                        foreach (RangerView item in views)
                        {
                            if (item.components != null)
                            {
                                foreach (Component component in item.components)
                                {
                                    IRunObservable itf = component as IRunObservable;
                                    if (itf == null)
                                    {
                                        continue;
                                    }
                                    itf.OnRangerSerializeRead(br);
                                }
                            }
                        }
                    }
                    else
                    {
                        // Its data has no length, so the views after it can't be found: they wait for the next packet.
                        break;
                    }
                }
            }
        }
    }

    private void OnMsgGameStart(System.IO.BinaryReader br)
    {
        // This handler reads no status code. UDP is activated before the scene load.
        ForwardProxy.ActivateUdp();
        print("msg game start ! ");
        // The mode set earlier in GlobalManager picks the scene. Custom goes to Loading instead of
        // a battle scene, and any mode not listed loads nothing.
        switch (GlobalManager.modeCategory)
        {
            case ModeCategory.Melee:
                SceneManager.LoadScene("Melee");
                break;
            case ModeCategory.Team:
                SceneManager.LoadScene("Team");
                break;
            case ModeCategory.Custom:
                SceneManager.LoadScene("Loading");
                break;
            case ModeCategory.Royale:
                SceneManager.LoadScene("Royale");
                break;
        }
    }
    private void OnMsgNoticeMessage(System.IO.BinaryReader br)
    {
        print("On msg notice Message");
        // The status and event shorts are read and printed. No state changes.
        errorCode = br.ReadInt16();
        print("error code:" + errorCode);
        short evt = br.ReadInt16();//事件类型
        print("notice message:" + evt);
    }
    #endregion receive methods
    #region OpCustom methods
    private void OpCustomInstantiateEvent(System.IO.BinaryReader br)
    {
        print("Op Custom Instantiate Event! ");
        string userID = br.ReadUnicodeString();//创建者ID
        string objName = br.ReadUnicodeString();//生成物件名称
        short category = br.ReadInt16();//生成物件种类
        float x = br.ReadSingle();
        float y = br.ReadSingle();
        float z = br.ReadSingle();
        Vector3 position = new Vector3(x, y, z);
        InstantiateEvent evt = new InstantiateEvent();
        evt.UserID = userID;
        evt.ObjectName = objName;
        evt.Position = position;
        evt.ViewCategory = (ViewCategory)category;
        // If the battle scene is already active, the object is created now. Otherwise the event is
        // added to RangerHandle.instantiateQueue instead of being applied.
        if (RangerHandle.isInBattleScene)
        {
            RangerHandle.Instantiate(evt);
        }
        else
        {
            RangerHandle.instantiateQueue.Add(evt);
        }
    }
    private void OpCustomRpcEvent(System.IO.BinaryReader br)
    {
        print("Op Custom Rpc Event! ");
        string userID = br.ReadUnicodeString(); //RPC的发送者ID
        int viewID = br.ReadInt32();//视图ID
        string rpc = br.ReadUnicodeString(); //RPC方法名称
        // A length of 0 leaves param null, so the method is called without an argument.
        int bytesLength = br.ReadInt32();
        object param = null;
        if (bytesLength > 0)
        {
            byte[] parameters = br.ReadBytes(bytesLength);//RPC参数
            param = GameUtility.BytesToObject(parameters);
        }
        // The view is located by sender and view ID. If no view is found, the RPC is dropped.
        RangerView view = RangerHandle.GetView(userID, viewID);
        if (view != null)
        {
            if (rpc == "ResetPlayerRPC")
            {
                // ResetPlayerRPC is the one RPC that reactivates its object first, so it passes
                // the activeInHierarchy check below even when the object was disabled.
                view.gameObject.SetActive(true);
            }
            //active including self and ancestors
            if (view.gameObject.activeInHierarchy)
            {
                if (param != null)
                {
                    // The cast requires the decoded object to be an object[]. The array goes to
                    // SendMessage as one argument, so the target method takes a single object[]
                    // parameter.
                    view.SendMessage(rpc, (object[])param);
                }
                else
                {
                    view.SendMessage(rpc);
                }
            }
        }
    }
    private void OpPropertiesChangedEvent(System.IO.BinaryReader br)
    {
        print("Op Properties  Event! ");
        Hashtable ht = new Hashtable();
        short ptc = br.ReadInt16();
        PropertiesChangedTarget pte = (PropertiesChangedTarget)ptc;
        switch (pte)
        {
            case PropertiesChangedTarget.Room:
                if (RangerNetwork.room != null)
                {
                    // The length and bytes are read only when the room or player is known.
                    // Otherwise they stay unread, and handling still reaches the event at the end.
                    int roomLength = br.ReadInt32();
                    byte[] roomBytes = br.ReadBytes(roomLength);
                    ht = GameUtility.BytesToObject(roomBytes) as Hashtable;
                    RangerHandle.SetMessageRoomProperties(ht);
                }
                break;
            case PropertiesChangedTarget.Player:
                string userID = br.ReadUnicodeString();
                RangerPlayer player = RangerHandle.GetPlayer(userID);
                if (player != null)
                {
                    int playerLength = br.ReadInt32();
                    byte[] playerBytes = br.ReadBytes(playerLength);
                    ht = GameUtility.BytesToObject(playerBytes) as Hashtable;
                    RangerHandle.SetMessagePlayerProperties(ht, player);
                }
                break;
            default:
                break;
        }
        // OnPropertiesChange is raised with the target in every case, including unknown targets
        // and entries that were skipped.
        SendMessage(RangerMesageEvent.OnPropertiesChange.ToString(), pte);
    }

    private void OpCampChangeEvent(System.IO.BinaryReader br)
    {
        print("Op Camp Change  Event! ");
        // The sender's own ID and camp come first. OnCampChanged fires only when the stored camp
        // actually differs.
        string userID = br.ReadUnicodeString();
        Camp camp = (Camp)br.ReadInt16();
        RangerPlayer player = RangerHandle.GetPlayer(userID);


        Camp campBefore;
        if (player != null)
        {
            campBefore = player.Camp;
            player.Camp = camp;//分配营地
            if (campBefore != camp)//如果发生营地调整
            {
                ///进行营地更改信息
                CampChangeMessage(userID);
            }
        }
        //联合分配的玩家营地一起设置防止阻塞 
        //房主初始化所有进来的玩家为none营地
        //1、根据自己是否是房主 先读取判断营地设置命令1 发送更新玩家营地2  
        short changeOtherCmd = br.ReadInt16();
        // A flag of 1 means a master sent the full room list. Each listed player known here is
        // updated, with OnCampChanged for each real change.
        if (changeOtherCmd == 1)
        {
            short jcount = br.ReadInt16();
            if (jcount > 0)
            {
                for (int i = 0; i < jcount; i++)
                {
                    string pID = br.ReadUnicodeString();
                    Camp pcamp = (Camp)br.ReadInt16();
                    RangerPlayer roomPlayer = RangerHandle.GetPlayer(pID);
                    if (roomPlayer != null)
                    {
                        Camp temcamp = roomPlayer.Camp;
                        roomPlayer.Camp = pcamp;
                        if (temcamp != pcamp)
                        {
                            CampChangeMessage(pID);
                        }
                    }
                }
            }
        }

    }




    /// <summary>
    /// Raises OnCampChanged with the affected player's ID. It is used both for local assignments
    /// and for received camp changes.
    /// </summary>
    private void CampChangeMessage(string userID)
    {
        ///进行营地更改信息
        SendMessage(RangerMesageEvent.OnCampChanged.ToString(), userID);
    }
    private void OpCustomDestoryEvent(System.IO.BinaryReader br)
    {
        print("Op Custom Destory Event! ");
        string userID = br.ReadUnicodeString();//ID
        int viewID = br.ReadInt32();//根据发送者ID和视图ID找到该实例
        // If no view matches the creator and view ID, nothing happens.
        RangerView view = RangerHandle.GetView(userID, viewID);
        if (view != null)
        {
            RangerHandle.RangerDestroy(view);
        }
    }

    #endregion OpCustom Methods
    #region common methods
    /// <summary>
    /// 获取延迟
    /// </summary>
    /// <returns></returns>
    public int GetPing()
    {
        return ForwardProxy.rtt;
    }

    /// <summary>
    /// 是否连接
    /// </summary>
    /// <returns></returns>
    public bool Connected()
    {
        return ForwardProxy.Connected;
    }
    #endregion common methods


    /// <summary>
    /// Records the Time.time of the last serialize send and starts at 0. If a send happens at
    /// 10.00, the next is due at the first frame with Time.time of 10.20 or more. Because the
    /// actual send time is stored rather than adding the interval, gaps stretch by part of a frame.
    /// </summary>
    private float timeCache;
    private void Update()
    {

        // Outside a battle scene, or while RangerNetwork is offline, no serialize packets go out.
        if (RangerHandle.isInBattleScene && !RangerNetwork.OffLine)
        {

            if ((Time.time - timeCache) >= SERIALIZE_INTERVAL)
            {
                SendSerialize();
                timeCache = Time.time;
            }
        }
    }
}
