/*
 * Stand-in for the game's server machine: the game server ServerProxyManager reaches over TCP, and
 * over UDP once a game has started. Messages are [u16 len][u16 id][body] both ways (UDP from the
 * client carries the i32 session first); answers start with an i16 ErrorCode where NetWorkSend
 * reads one. Queues form rooms of 2 (or of 1 after 5 s alone), custom rooms take 6 (two sides of 3),
 * and OpCustom and Serialize are relayed to the room.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using RangerNet;

/// <summary>
/// Four kinds of thread touch the shared peer, queue and room lists: the accept loop, one TCP
/// receive loop per connection, the UDP loop, and a 200 ms timer that calls FormRooms. Every change
/// to these lists is made while holding sync, so Handle, Join, Leave and FormRooms all run under
/// that lock. UDP pings are answered at once, before the lock and without a session lookup. Any
/// other datagram is handled only if its session matches one that UdpActivate handed out. SendTo
/// finishes each packet once and sends the same bytes to every target.
/// </summary>
public class GameServer
{
    private const int MatchSize = 2;
    private const double QueueWaitSeconds = 5;
    private const int CustomRoomSize = 6;
    private const ushort PingId = 10;

    private class Peer
    {
        public Socket Socket;
        public string ID = string.Empty;
        public string Name = string.Empty;
        public short Mode;
        public DateTime QueuedAt;
        public Room Room;
        public Camp Camp;
        public long JoinTime;
        public int Session;
        public EndPoint Udp;
    }

    private class Room
    {
        public int ID;
        public Peer Master;
        public List<Peer> Players = new List<Peer>();
    }

    private readonly object sync = new object();
    private readonly List<Peer> peers = new List<Peer>();
    private readonly List<Peer> queue = new List<Peer>();
    private readonly Dictionary<int, Room> rooms = new Dictionary<int, Room>();
    private int nextRoomId = 1000;
    private int nextSession;
    private int port;
    private bool running;
    private TcpListener listener;
    private Socket udp;
    private Timer timer;

    public void Start(IPAddress ip, int port)
    {
        this.port = port;
        listener = new TcpListener(ip, port);
        listener.Start();
        udp = new Socket(AddressFamily.InterNetwork, SocketType.Dgram, ProtocolType.Udp);
        udp.Bind(new IPEndPoint(ip, port));
        running = true;
        Run(AcceptLoop);
        Run(UdpLoop);
        timer = new Timer(delegate { lock (sync) { FormRooms(); } }, null, 200, 200);
    }

    public void Stop()
    {
        running = false;
        timer.Dispose();
        listener.Stop();
        udp.Close();
        lock (sync)
        {
            foreach (Peer peer in peers)
            {
                peer.Socket.Close();
            }
        }
    }

    private static void Run(ThreadStart loop)
    {
        new Thread(loop) { IsBackground = true }.Start();
    }

    private void AcceptLoop()
    {
        while (running)
        {
            try
            {
                Peer peer = new Peer { Socket = listener.AcceptSocket() };
                peer.Socket.NoDelay = true;
                lock (sync)
                {
                    peers.Add(peer);
                }
                Run(() => ReceiveLoop(peer));
            }
            catch (Exception e)
            {
                Report(e);
            }
        }
    }

    private void ReceiveLoop(Peer peer)
    {
        NetBuffer buffer = new NetBuffer(true);
        byte[] chunk = new byte[8192];
        try
        {
            int n;
            while ((n = peer.Socket.Receive(chunk)) > 0)
            {
                buffer.Push(chunk, n);
                ushort len;
                BinaryReader reader;
                while ((reader = buffer.Extract(out len)) != null)
                {
                    lock (sync)
                    {
                        Handle(peer, reader);
                    }
                }
            }
        }
        catch (Exception e)
        {
            Report(e);
        }
        lock (sync)
        {
            Leave(peer);
            peers.Remove(peer);
        }
        peer.Socket.Close();
    }

    private void UdpLoop()
    {
        byte[] data = new byte[65536];
        while (running)
        {
            try
            {
                EndPoint from = new IPEndPoint(IPAddress.Any, 0);
                int n = udp.ReceiveFrom(data, ref from);
                int session = BitConverter.ToInt32(data, 0);
                ushort id = BitConverter.ToUInt16(data, 6);
                if (id == PingId)
                {
                    // ServerProxyManager.ReceiveFunc takes a 6-byte datagram: [len][10][i16 ping id].
                    udp.SendTo(new byte[] { 6, 0, (byte)PingId, 0, data[8], data[9] }, from);
                    continue;
                }
                lock (sync)
                {
                    Peer peer = peers.Find(p => p.Session != 0 && p.Session == session);
                    if (peer != null && id == (ushort)UserMessage.UdpSetup)
                    {
                        peer.Udp = from;
                        NetPacket pack = NetPacket.Create(UserMessage.UdpSetup);
                        pack.Push((short)1);
                        SendTo(new[] { peer }, pack, true);
                    }
                    else if (peer != null && id != (ushort)UserMessage.Tick)
                    {
                        Handle(peer, new BinaryReader(new MemoryStream(data, 4, n - 4)));
                    }
                }
            }
            catch (Exception e)
            {
                Report(e);
            }
        }
    }

    private void Report(Exception e)
    {
        if (running && !(e is SocketException) && !(e is ObjectDisposedException))
        {
            Console.Error.WriteLine(e);
        }
    }

    private void Handle(Peer peer, BinaryReader br)
    {
        br.ReadUInt16();
        UserMessage id = (UserMessage)br.ReadUInt16();
        Room room = peer.Room;
        switch (id)
        {
            case UserMessage.QueueUp:
                peer.ID = br.ReadUnicodeString();
                peer.Name = br.ReadUnicodeString();
                peer.Mode = br.ReadInt16();
                peer.QueuedAt = DateTime.Now;
                queue.Remove(peer);
                queue.Add(peer);
                FormRooms();
                break;
            case UserMessage.LeaveQueue:
                queue.Remove(peer);
                break;
            case UserMessage.CreateRoom:
                peer.ID = br.ReadUnicodeString();
                peer.Name = br.ReadUnicodeString();
                JoinCustom(peer, null);
                break;
            case UserMessage.JoinRoom:
                peer.ID = br.ReadUnicodeString();
                int roomId = br.ReadInt32();
                peer.Name = br.ReadUnicodeString();
                JoinCustom(peer, roomId);
                break;
            case UserMessage.LeaveRoom:
                Leave(peer);
                break;
            case UserMessage.SwitchMaster:
                if (room != null)
                {
                    room.Master = peer;
                    NetPacket pack = Answer(UserMessage.SwitchMaster);
                    pack.Push(peer.ID, Encoding.Unicode);
                    SendTo(room.Players, pack);
                }
                break;
            case UserMessage.RoomToBattle:
                if (room != null)
                {
                    SendTo(room.Players, NetPacket.Create(UserMessage.GameStart));
                }
                break;
            case UserMessage.OpCustom:
                Relay(peer, br);
                break;
            case UserMessage.Serialize:
                if (room != null)
                {
                    NetPacket pack = Answer(UserMessage.Serialize);
                    pack.Push(Rest(br));
                    SendTo(room.Players.Where(p => p != peer), pack, true);
                }
                break;
            case UserMessage.UdpActivate:
                peer.Udp = null;
                peer.Session = 0;
                if (br.ReadUInt16() == 1)
                {
                    peer.Session = ++nextSession;
                    NetPacket pack = NetPacket.Create(UserMessage.UdpActivate);
                    pack.Push((ushort)port);
                    pack.Push(peer.Session);
                    SendTo(new[] { peer }, pack);
                }
                break;
        }
    }

    /// <summary>
    /// [i16 target][i16 event][body] goes on as [i16 Ok][i16 event][body].
    /// </summary>
    private void Relay(Peer peer, BinaryReader br)
    {
        CustomTarget target = (CustomTarget)br.ReadInt16();
        short evt = br.ReadInt16();
        NetPacket pack = Answer(UserMessage.OpCustom);
        pack.Push(evt);
        pack.Push(Rest(br));
        List<Peer> players = peer.Room == null ? new List<Peer>() : peer.Room.Players;
        SendTo(players.Where(p => target == CustomTarget.All || p != peer), pack);
    }

    private void FormRooms()
    {
        foreach (short mode in queue.Select(p => p.Mode).Distinct().ToList())
        {
            List<Peer> waiting = queue.Where(p => p.Mode == mode).Take(MatchSize).ToList();
            if (waiting.Count < MatchSize && (DateTime.Now - waiting[0].QueuedAt).TotalSeconds < QueueWaitSeconds)
            {
                continue;
            }
            Room room = NewRoom();
            foreach (Peer peer in waiting)
            {
                queue.Remove(peer);
                Join(peer, room);
                if (mode == 1)
                {
                    peer.Camp = room.Players.Count % 2 == 1 ? Camp.Red : Camp.Blue;
                }
            }
            foreach (Peer peer in waiting)
            {
                SendTo(new[] { peer }, JoinMessage(room, peer));
            }
            SendTo(waiting, NetPacket.Create(UserMessage.GameStart));
        }
    }

    private Room NewRoom()
    {
        Room room = new Room { ID = ++nextRoomId };
        rooms[room.ID] = room;
        return room;
    }

    /// <summary>
    /// Joins the room with that id, or a new one when roomId is null; a user already in a room
    /// gets AlreadyInPlatoon.
    /// </summary>
    private void JoinCustom(Peer peer, int? roomId)
    {
        Room room = null;
        ErrorCode error = ErrorCode.Ok;
        if (rooms.Values.Any(r => r.Players.Any(p => p.ID == peer.ID)))
        {
            error = ErrorCode.AlreadyInPlatoon;
        }
        else if (roomId == null)
        {
            room = NewRoom();
        }
        else if (!rooms.TryGetValue(roomId.Value, out room))
        {
            error = ErrorCode.PlatoonNotExist;
        }
        else if (room.Players.Count >= CustomRoomSize)
        {
            error = ErrorCode.PlatoonFull;
        }
        if (error != ErrorCode.Ok)
        {
            NetPacket pack = NetPacket.Create(UserMessage.JoinRoom);
            pack.Push((short)error);
            SendTo(new[] { peer }, pack);
            return;
        }
        Join(peer, room);
        SendTo(room.Players, JoinMessage(room, peer));
    }

    private void Join(Peer peer, Room room)
    {
        peer.Room = room;
        peer.Camp = Camp.None;
        peer.JoinTime = DateTimeOffset.UtcNow.ToUnixTimeMilliseconds();
        room.Players.Add(peer);
        if (room.Master == null)
        {
            room.Master = peer;
        }
    }

    private void Leave(Peer peer)
    {
        queue.Remove(peer);
        Room room = peer.Room;
        if (room == null)
        {
            return;
        }
        peer.Room = null;
        room.Players.Remove(peer);
        if (room.Players.Count == 0)
        {
            rooms.Remove(room.ID);
            return;
        }
        if (room.Master == peer)
        {
            room.Master = room.Players[0];
        }
        NetPacket pack = Answer(UserMessage.LeaveRoom);
        pack.Push(peer.ID, Encoding.Unicode);
        pack.Push(room.Master.ID, Encoding.Unicode);
        SendTo(room.Players, pack);
    }

    /// <summary>
    /// [Ok][i32 room][user][master][i16 n] then per player, as RangerPlayer.Read takes it: id in 64
    /// chars, nick in 16, i64 join time (ms), i16 camp.
    /// </summary>
    private static NetPacket JoinMessage(Room room, Peer user)
    {
        NetPacket pack = Answer(UserMessage.JoinRoom);
        pack.Push(room.ID);
        pack.Push(user.ID, Encoding.Unicode);
        pack.Push(room.Master.ID, Encoding.Unicode);
        pack.Push((short)room.Players.Count);
        foreach (Peer p in room.Players)
        {
            pack.Push(Fixed(p.ID, 64));
            pack.Push(Fixed(p.Name, 16));
            pack.Push(p.JoinTime);
            pack.Push((short)p.Camp);
        }
        return pack;
    }

    private static NetPacket Answer(UserMessage id)
    {
        NetPacket pack = NetPacket.Create(id);
        pack.Push((short)ErrorCode.Ok);
        return pack;
    }

    private static byte[] Fixed(string text, int chars)
    {
        byte[] bytes = new byte[chars * 2];
        Encoding.Unicode.GetBytes(text, 0, Math.Min(text.Length, chars), bytes, 0);
        return bytes;
    }

    private static byte[] Rest(BinaryReader br)
    {
        return br.ReadBytes((int)(br.BaseStream.Length - br.BaseStream.Position));
    }

    /// <summary>
    /// Sends from the len field on, over UDP to peers that set it up when overUdp, else over TCP.
    /// </summary>
    private void SendTo(IEnumerable<Peer> to, NetPacket pack, bool overUdp = false)
    {
        int size = pack.Finish();
        foreach (Peer peer in to.ToList())
        {
            try
            {
                if (overUdp && peer.Udp != null)
                {
                    udp.SendTo(pack.buffer, pack.offset, size - pack.offset, SocketFlags.None, peer.Udp);
                }
                else
                {
                    peer.Socket.Send(pack.buffer, pack.offset, size - pack.offset, SocketFlags.None);
                }
            }
            catch (Exception e)
            {
                Report(e);
            }
        }
        pack.Release();
    }
}
