/*
 * The message ids, sent as the u16 after each message's length. 10 is kept free: it is the raw
 * UDP ping id of ServerProxyManager. Count sizes the handler table.
 */
public enum UserMessage
{
    Tick,
    UdpActivate,
    UdpSetup,
    CreateRoom,
    JoinRoom,
    LeaveRoom,
    QueueUp,
    LeaveQueue,
    OpCustom,
    Serialize,
    GameStart = 11,
    NoticeMessage,
    SwitchMaster,
    RoomToBattle,
    Count
}
