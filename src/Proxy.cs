/*
 * Keeps a client connected to a game server through a NetPeer connection plus an optional UDP side
 * channel, and routes incoming messages by ID to subscribed handlers. ServerProxy adds ping-based
 * latency and loss figures and turns received data and disconnects into events. ServerProxyManager
 * drives it from Unity: Initialize sets the address, Open starts a threaded connect that a
 * coroutine polls, and Update pumps the peer and drains UDP messages queued by a receive thread. A
 * handshake of activate request, port and session reply, scout datagrams and setup ack switches
 * flagged sends to UDP, and Close tears it all down.
 */
using UnityEngine;
using System;
using System.Threading;
using System.IO;
using System.Collections;
using System.Collections.Generic;

public class ServerProxy : NetPeer
{
    /// <summary>
    /// One sent ping; mLost stays true until HandlePing sees the same timestamp echoed back.
    /// </summary>
    public class PingStatus
    {
        public PingStatus(float timeStamp)
        {
            mTimeStamp = timeStamp;
        }
        public float mTimeStamp;
        public bool mLost = true;
    }

    public static float PingInterval = 0.5f;
    public static int NumSampledPings = 12;

    public void SetPingEnabled(bool enabled)
    {
        mPingEnabled = enabled;
    }

    public float GetLatency()
    {
        return mLatency;
    }

    public int GetPacketLoss()
    {
        return mPacketLoss;
    }

    protected bool mPingEnabled;
    protected float mPingDelta;
    protected List<PingStatus> mPings = new List<PingStatus>();
    protected float mLatency;
    protected int mPacketLoss;

    protected void HandlePing(byte[] packet)
    {
        var stream = new MemoryStream(packet);
        var reader = new BinaryReader(stream);
        reader.ReadUInt16(); // Message length
        reader.ReadUInt16(); // Message ID
        float stamp = reader.ReadSingle();
        // The reply carries a Time.time stamp, and latency in ms is now minus that stamp, floored
        // at 0. A stamp of 10.00 read at 10.08 gives 80.
        mLatency = Mathf.Max(Time.time - stamp, 0) * 1000;
        foreach (PingStatus ps in mPings)
        {
            if (Mathf.Approximately(ps.mTimeStamp, stamp))
            {
                ps.mLost = false;
                break;
            }
        }
        RecalcPacketLoss();

        reader.Close();
        stream.Close();
    }

    protected void UpdatePing(float deltaTime)
    {
        if (mPingEnabled)
        {
            mPingDelta += deltaTime;
            // mPingDelta resets to 0 instead of subtracting PingInterval, so leftover time is
            // dropped. The list is trimmed from the front to the newest 12.
            if (mPingDelta > PingInterval)
            {
                var entry = Time.time;
                mPings.Add(new PingStatus(entry));

                while (mPings.Count > NumSampledPings)
                {
                    mPings.RemoveAt(0);
                }
                RecalcPacketLoss();
                mPingDelta = 0f;
            }
        }
    }

    protected void RecalcPacketLoss()
    {
        mPacketLoss = 0;
        int size = mPings.Count;
        // The newest entry is left out. With 12 entries, of which 3 among the first 11 are
        // unanswered, the loss is 3.
        for (var i = 0; i + 1 < size; ++i)
        {
            if (mPings[i].mLost)
            {
                ++mPacketLoss;
            }
        }
    }

    public delegate void MessageHandler(BinaryReader reader);
    public delegate void DisconnectHandler();

    protected override void OnReceive(BinaryReader reader)
    {
        if (OnMessage != null)
        {
            OnMessage(reader);
        }
    }

    protected override void OnUpdate(float deltaTime)
    {
    }

    protected override void OnDisconnect()
    {
        if (OnServerDisconnect != null)
        {
            OnServerDisconnect();
        }
    }

    public event MessageHandler OnMessage;
    public event DisconnectHandler OnServerDisconnect;
}


public class ServerProxyManager : MonoBehaviour
{
    private enum Status
    {
        Connected,
        Disconnected,
        Error,
    }

    public int mPort;
    public string mIP = string.Empty;
    public bool SimulateLag;
    public bool PacketTracking;
    public float Lag;
    public bool Processing = true;

    public int udpMsgCount { get { return mUdpMessageCount; } }
    private const int MaxUdpScoutMessages = 10;

    private ServerProxy mProxy = new ServerProxy();
    private Status mStatus = Status.Disconnected;
    private Status mConnectThreadStatus = Status.Disconnected;
    private Mutex mMutex = new Mutex();
    /// <summary>
    /// One handler per message ID, indexed by the ID read from each message.
    /// </summary>
    private Delegates.Message[] mMessageHandlers = new Delegates.Message[(int)UserMessage.Count];
    /// <summary>
    /// Filled by the UDP receive thread and drained by Update; both touch it only while holding
    /// mMutex.
    /// </summary>
    private NetBuffer mUdpBuffer = new NetBuffer(false);

    private System.Net.Sockets.Socket mUdpSocket = null;
    private bool mUdpActivated;
    private bool mUdpActivating;
    private int mUdpSessionId;
    private int mUdpMessageCount;

    // Update and Ping --------------------
    private Thread mPingThread = null;
    private float mUdpPingTimer = 0f;

    // receive ---------------------
    private Thread mReceiveThread = null;

    // Packet Tracking -------------------
    private int mPacketCount;
    private int mPacketNumber;

    // ping --------------------
    private int mUdpScoutMessageCount;
    /// <summary>
    /// DateTime ticks are 100 ns, so 500000 ticks is 50 ms between UDP pings.
    /// </summary>
    private long mPingInterval = 500000;
    private const int KeptPingRecord = 32;
    /// <summary>
    /// Ring buffers indexed by ping ID, holding the send time and the last round trip, both in
    /// ticks.
    /// </summary>
    private long[] mPingRecord = new long[KeptPingRecord];
    private long[] mPingRTT = new long[KeptPingRecord];
    private long mPingSendTime;
    private Int16 mPingID;
    public int PacketCount { get { return mPacketCount; } }
    public int PacketNumber { get { return mPacketNumber; } }

    // debug
    public int rtt
    {
        get
        {
            // Averages all 32 slots and counts unanswered ones as 0. A single 40 ms reply (400000
            // ticks) gives 12500 ticks, which truncates to 1 ms.
            long sum = 0;
            for (int i = 0; i < KeptPingRecord; i++)
            {
                sum += mPingRTT[i];
            }
            sum /= KeptPingRecord;
            sum /= System.TimeSpan.TicksPerMillisecond;
            return (int)sum;
        }
    }

    private void Update()
    {
        if (mStatus == Status.Connected)
        {
            mProxy.Update(Time.deltaTime);
        }

        // WaitOne blocks until the receive thread releases the buffer, and the loop ends once
        // Extract returns null.
        if(mMutex.WaitOne())
        {
            while (true)
            {
                ushort len;
                BinaryReader reader = mUdpBuffer.Extract(out len);
                if (reader != null)
                {
                    ProcessMessage(reader);
                    // Counted even when Processing is false and the message is dropped.
                    ++mUdpMessageCount;
                }
                else
                {
                    break;
                }
            }
            mMutex.ReleaseMutex();
        }

        // OnMsgUdpActivate sends one scout and resets the count, so up to 11 scouts go out while
        // waiting for the UdpSetup reply.
        if (mUdpActivating && mUdpScoutMessageCount < MaxUdpScoutMessages)
        {
            SendUdpScoutMessage();
            ++mUdpScoutMessageCount;
        }

        if(mUdpActivated)
        {
            // After activation, a Tick goes over UDP every 0.2 s.
            mUdpPingTimer -= Time.deltaTime;
            if(mUdpPingTimer < 0f)
            {
                NetPacket pack = NetPacket.Create(UserMessage.Tick, true);
                Send(pack, true);
                mUdpPingTimer = 0.2f;
            }
        }
    }

    private void OnDestroy()
    {
        // Close sets enabled to false, so a manager that is already closed is skipped here.
        if (enabled)
        {
            Close();
        }
    }

    public void Send(NetPacket pack, bool forceUdp = false)
    {
        int size = pack.Finish();
        // forceUdp skips the activation and socket checks, so callers that force UDP need an open
        // socket. Otherwise UDP is used only for packets flagged udp after activation.
        if(forceUdp || (pack.udp && mUdpActivated && mUdpSocket != null))
        {
            // The UDP path writes the session ID at position 0 and sends from 0. The stream path
            // sends from pack.offset, leaving out the bytes before it.
            pack.Seek(0);
            pack.Push(mUdpSessionId);
            mUdpSocket.Send(pack.buffer, 0, size, System.Net.Sockets.SocketFlags.None);
            pack.Release();
        }
        else
        {
            mProxy.Send(pack.buffer, pack.offset, size - pack.offset);
            pack.Release();
        }
    }

    public void Subscribe(UserMessage messageId, Delegates.Message callback)
    {
        // A second Subscribe for the same ID replaces the first handler.
        mMessageHandlers[(int)messageId] = callback;
    }

    public void Unsubscribe(UserMessage messageId)
    {
        mMessageHandlers[(int)messageId] = null;
    }

    // open close ----------------------

    public void Open()
    {
        enabled = true;
        mProxy.OnMessage += OnMessage;
        mProxy.OnServerDisconnect += RaiseOnDisconnect;
        // Starts the background connect even when already connected; in that case OnConnect also
        // fires at once.
        Coroutines.Append(gameObject, StateWithoutConnection(), "Without");
        if (mStatus == Status.Connected)
        {
            RaiseOnConnect();
        }
    }

    public void Close(bool raiseEvent = false)
    {
        Debug.Log("closing connection");
        mProxy.OnMessage -= OnMessage;
        mProxy.OnServerDisconnect -= RaiseOnDisconnect;
        mProxy.Close();
        enabled = false;
        Coroutines.Clear(gameObject);
        mStatus = Status.Disconnected;
        DeactivateUdp();
        // OnDisconnect fires only when raiseEvent is set, and it is cleared afterwards.
        if (raiseEvent)
        {
            if (OnDisconnect != null)
            {
                OnDisconnect();
            }
            OnDisconnect = null;
        }
    }

    public void RetryConnect()
    {
        Coroutines.Append(gameObject, StateWithoutConnection(), "Without");
    }

	public void Initialize(string ip, int port)
	{
		// Call this before Open: the connect thread reads mIP and mPort, and UDP activation
		// resolves mIP again.
		mIP = ip;
		mPort = port;
	}

    // events ---------------------
    private void OnMessage(BinaryReader reader)
    {
        ProcessMessage(reader);
    }


	// process -----------------------
    private void ProcessMessage(BinaryReader br)
    {
        // While Processing is false, every incoming message, stream or UDP, is discarded unread.
        if (!Processing)
        {
            return;
        }
		br.ReadUInt16();
		var id = br.ReadUInt16();

        if (id == (int)UserMessage.UdpActivate)
        {
            OnMsgUdpActivate(br);
        }
        else if (id == (int)UserMessage.UdpSetup)
        {
            OnMsgUdpSetup(br);
        }
        else if (id < mMessageHandlers.Length && mMessageHandlers[id] != null && (mMessageHandlers[id].Target == null || !mMessageHandlers[id].Target.Equals(null)))
        {
            mMessageHandlers[id](br);
        }
    }

    private void RaiseOnDisconnect()
    {
        // Fires OnDisconnect once and clears it before Close, so Close without raiseEvent does not
        // fire it again.
        mStatus = Status.Disconnected;
        if (OnDisconnect != null)
        {
            OnDisconnect();
        }
        OnDisconnect = null;
        Close();
    }

    private void RaiseOnConnect()
    {
        if (OnConnect != null)
        {
            OnConnect();
        }
        OnConnect = null;
    }

    private void RaiseOnError()
    {
        if (OnError != null)
        {
            OnError();
        }
        OnError = null;
    }

    // udp -------------------
    private void OnMsgUdpActivate(BinaryReader br)
    {
        // Repeated activation replies are ignored. The reply carries the server's UDP port and the
        // session ID stamped on every UDP packet.
        if (mUdpActivating || mUdpActivated)
        {
            return;
        }
        mUdpActivating = true;
        ushort port = br.ReadUInt16();
        mUdpSessionId = br.ReadInt32();
        mUdpSocket = new System.Net.Sockets.Socket(System.Net.Sockets.AddressFamily.InterNetwork, System.Net.Sockets.SocketType.Dgram, System.Net.Sockets.ProtocolType.Udp);

        System.Net.IPEndPoint remoteIPEndPoint = null;
        System.Net.IPAddress ip = null;
        // mIP may be a literal address or a host name; for a host name, the first DNS address is
        // used.
        if (System.Net.IPAddress.TryParse(mIP, out ip))
        {
            remoteIPEndPoint = new System.Net.IPEndPoint(ip, port);
        }
        else
        {
            System.Net.IPHostEntry entry = System.Net.Dns.GetHostEntry(mIP);
            remoteIPEndPoint = new System.Net.IPEndPoint(entry.AddressList[0], port);
        }
        // Connecting the datagram socket fixes the remote end, so Send and Receive need no
        // endpoint.
        mUdpSocket.Connect(remoteIPEndPoint);

        mUdpScoutMessageCount = 0;
        SendUdpScoutMessage();
        mReceiveThread = new Thread(ReceiveFunc);
        mReceiveThread.IsBackground = true;
        mReceiveThread.Start();
        mPingThread = new Thread(PingThread);
        mPingThread.IsBackground = true;
        mPingThread.Start();
    }

    private void OnMsgUdpSetup(BinaryReader br)
    {
        // Only a positive value completes activation; zero or below leaves mUdpActivating set.
        bool activated = br.ReadInt16() > 0;
        if (activated)
        {
            mUdpActivated = activated;
            mUdpActivating = false;
        }
    }

    private void SendUdpScoutMessage()
    {
        NetPacket pack = NetPacket.Create(UserMessage.UdpSetup, true);
        Send(pack, true);
    }

    public void ActivateUdp()
    {
        // Ignored while a handshake is pending or done. The request with value 1 goes over the
        // stream connection, since UDP is not yet active.
        if (mUdpActivated || mUdpActivating)
        {
            return;
        }

        NetPacket pack = NetPacket.Create(UserMessage.UdpActivate);
        pack.Push((ushort)1);
        Send(pack);
    }

    // handle udp close ------------------
    public void DeactivateUdp()
    {
        Debug.Log("udp deactivating");
        // The flags clear first so the receive loop's condition fails. Nulling the field before
        // Close ends the ping loop, and closing the socket ends the blocking Poll, whose exception
        // the receive loop catches.
        mUdpActivated = false;
        mUdpActivating = false;

        NetPacket pack = NetPacket.Create(UserMessage.UdpActivate);
        pack.Push((ushort)0);
        Send(pack);

        if(mUdpSocket != null)
        {
            System.Net.Sockets.Socket udp = mUdpSocket;
            mUdpSocket = null;
            udp.Close();
            mReceiveThread = null;
            mPingThread = null;
        }
    }

    // udp ping
    void ReceiveFunc()
    {
        MonoBehaviour.print("receive Ping!");
        byte[] data = new byte[8192];
        MemoryStream stream = new MemoryStream(data);
        BinaryReader reader = new BinaryReader(stream);

        while (mUdpSocket != null && (mUdpActivated || mUdpActivating))
        {
            try
            {
                if (mUdpSocket.Poll(-1, System.Net.Sockets.SelectMode.SelectRead) && mUdpSocket != null)
                {
                    int bytes = mUdpSocket.Receive(data);

                    if (bytes > 0)
                    {
                        bool isPingOrAck = false;
                        // A 6-byte datagram whose message ID at byte 2 equals MaxUdpScoutMessages
                        // is treated as a ping reply. The ping ID follows it, and the round trip
                        // is stored in that ID's slot.
                        if (bytes == 6) // ping, message length + ID + session + record ID
                        {
                            stream.Seek(2, SeekOrigin.Begin);
                            int messageID = reader.ReadUInt16();
                            if (messageID == MaxUdpScoutMessages)
                            {
                                isPingOrAck = true;
                                Int16 id = reader.ReadInt16();
                                // Ping IDs outside 0..31 are dropped without being queued, because
                                // isPingOrAck is already set.
                                if (id >= 0 && id < KeptPingRecord)
                                {
                                    mPingRTT[id] = System.DateTime.Now.Ticks - mPingRecord[id];
                                }
                            }    
                        }

                        // Every other datagram is queued whole, for Update to parse on the main
                        // thread.
                        if (!isPingOrAck && mMutex.WaitOne())
                        {
                            mUdpBuffer.Push(data, bytes);
                            mMutex.ReleaseMutex();
                        }
                    }
                }
            }
            catch (System.Exception e)
            {
                // Errors are printed, and the loop continues until the socket is cleared or UDP is
                // deactivated.
                MonoBehaviour.print(e);
            }
        }
        
    }

    void PingThread()
    {
        MonoBehaviour.print("send Ping!");
        byte[] data = new byte[128];
        MemoryStream stream = new MemoryStream(data);
        BinaryWriter writer = new BinaryWriter(stream);

        // Layout: the session ID (an int rewritten on each send), length 8, message ID
        // MaxUdpScoutMessages, then the ping ID at byte 8. Twelve bytes are sent, and the last two
        // are zero.
        writer.Write(0);
        writer.Write((ushort)(8));
        writer.Write((ushort)MaxUdpScoutMessages);
        writer.Write((Int16)0);

        while (mUdpSocket != null)
        {
            long ticks = System.DateTime.Now.Ticks;
            if (ticks - mPingSendTime > mPingInterval)
            {
                // IDs run 1..31 and then wrap to 0, matching the 32 record slots.
                ++mPingID;
                if(mPingID >= KeptPingRecord)
                {
                    mPingID = 0;
                }
                stream.Seek(0, SeekOrigin.Begin);
                writer.Write(mUdpSessionId);

                stream.Seek(8, SeekOrigin.Begin);
                writer.Write(mPingID);

                mPingRecord[mPingID] = ticks;
                mUdpSocket.Send(data, 0, 10 + 2, System.Net.Sockets.SocketFlags.None);

                mPingSendTime = ticks;
            }
            Thread.Sleep(1);
        }
    }

    // connection ----------------
    private IEnumerable StateWithConnection()
    {
        OnScreenLogger.LogMessage("Connected to server.", Color.white);
        mStatus = Status.Connected;
        RaiseOnConnect();
        yield return CoroutineUtils.OnExit;
    }

    private void TryConnectThread()
    {
        // Clears the previous result; the coroutine reads it only after this thread has ended.
        mConnectThreadStatus = Status.Disconnected;
        if (mProxy.Connect(mIP, mPort))
        {
            mConnectThreadStatus = Status.Connected;
        }
        else
        {
            mConnectThreadStatus = Status.Error;
        }
    }

    private IEnumerable StateWithoutConnection()
    {
        // Connect blocks, so it runs on its own thread, and the loop below polls it each frame
        // with Join(0). A failure sets Error and fires OnError, and RetryConnect runs the same
        // sequence again.
        Thread connectingThread = new Thread(TryConnectThread);
        connectingThread.Start();
        yield return CoroutineUtils.OnEnter;
        while (!connectingThread.Join(0))
        {
            yield return CoroutineUtils.OnUpdate;
        }
        if (mConnectThreadStatus == Status.Connected)
        {
            Coroutines.Append(gameObject, StateWithConnection(), "With");
        }
        else
        {
            mStatus = Status.Error;
            RaiseOnError();
        }
    }

    private void OnServerConnectErrorButtonOK(object data)
    {
        OnScreenLogger.LogMessage("Connect Failed.", Color.white);
    }

    /// <summary>
    /// These delegates are one-shot: each is cleared after it fires, so listeners must re-register
    /// for every attempt.
    /// </summary>
    public Delegates.Void OnConnect;
    public Delegates.Void OnDisconnect;
    public Delegates.Void OnError;

    public bool Connected { get { return mStatus == Status.Connected; } }
    public bool udpActivated { get { return mUdpActivated; } }
}
