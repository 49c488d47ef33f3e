/*
 * IRunObservable: a component that writes its state into a Serialize message and reads it back.
 * IRunCallback: the network events NetWorkSend raises by SendMessage (RangerMesageEvent names).
 */
using System.IO;

namespace RangerNet
{
    public interface IRunObservable
    {
        void OnRangerSerializeRead(BinaryReader br);
        void OnRangerSerializePush(NetPacket pack);
    }

    public interface IRunCallback
    {
        void OnConnect();
        void OnCampChanged(string userID);
        void OnLevelRoom(string userID);
        void OnMasterSwitch();
        void OnJoinCustomRoom();
        void OnJoinRoomError(ErrorCode errCode);
        void OnPropertiesChange(PropertiesChangedTarget target);
    }
}
