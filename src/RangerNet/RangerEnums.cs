/*
 * The enums the client and the server share on the wire (each sent as an i16), and the names of
 * the RangerNetCallback messages. Kept free of UnityEngine so the server stand-in can compile it.
 */
namespace RangerNet
{
    public enum CustomTarget
    {
        Others = 0,
        All = 1
    }

    public enum CustomEvent
    {
        Instantiate,
        RPC,
        PropertiesChange,
        CampChange,
        Destory
    }

    public enum ViewCategory
    {
        Player,
        Scene
    }

    public enum PropertiesChangedTarget
    {
        Room,
        Player
    }

    public enum ErrorCode
    {
        Ok = 0,
        AlreadyInPlatoon,
        PlatoonFull,
        PlatoonNotExist
    }

    public enum Camp
    {
        None = 0,
        Red,
        Blue
    }

    public enum CustomRoomEvent
    {
        None,
        Create,
        Join,
        Battle
    }

    public enum RangerMesageEvent
    {
        OnConnect,
        OnCampChanged,
        OnLevelRoom,
        OnMasterSwitch,
        OnJoinCustomRoom,
        OnJoinRoomError,
        OnPropertiesChange
    }
}
