using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Net.Sockets;
using System.Threading;
using System.Threading.Tasks;
using BELROREL.ServiceBus.Controller;

/// <summary>
/// The delegates a client or receiver hands to its link. A null delegate is skipped.
/// </summary>
internal sealed class BUSRelay
{
    public _ErrorDelegate OnAppError;
    public _ErrorDelegate OnBusError;
    public _MessageDelegate OnMessage;
    public _BLOBDelegate OnBLOB;
    public _VoidVoidDelegate OnHeartbeat;
    public _VoidVoidDelegate OnServerGlitch;
    public _VoidVoidDelegate OnServerOffline;
    public _VoidVoidDelegate OnServerOnline;
    public _VoidVoidDelegate OnServerRecovered;
}

/// <summary>
/// The work behind every native client and receiver: the TCP link to the bus and the reader thread of
/// each connection, the requests that wait for the bus's reply, the subscriptions, and the queue that
/// StartWait drains. After a loss the link retries every 1000 ms, registers its id again and
/// re-subscribes.
/// </summary>
internal sealed unsafe class BUSLink
{
    private readonly BUSRelay m_Relay;
    private readonly int m_Port;
    private readonly SemaphoreSlim m_Channels;
    private readonly object m_Lock = new object();
    private readonly ConcurrentDictionary<int, TaskCompletionSource<BUSFrame>> m_Waiting = new ConcurrentDictionary<int, TaskCompletionSource<BUSFrame>>();
    private readonly List<uint> m_Subscribed = new List<uint>();
    private readonly BlockingCollection<Action> m_Queue = new BlockingCollection<Action>();
    private TcpClient m_Socket;
    private bool m_Unique;
    private bool m_Connected;
    private bool m_EverConnected;
    private volatile bool m_Closed;
    private int m_Seq;
    private long m_LastHeard;

    /// <summary>
    /// nbOfChannel above 0 lets at most that many sends wait for their acknowledgement at once.
    /// </summary>
    public BUSLink(BUSRelay relay, int port, int nbOfChannel)
    {
        m_Relay = relay;
        m_Port = port;
        m_Channels = nbOfChannel > 0 ? new SemaphoreSlim(nbOfChannel) : null;
    }

    public string IPAddress { get; private set; }

    public string SourceID { get; private set; }

    /// <summary>
    /// Makes the first attempt before it returns; after a failure the retries go on in the background.
    /// </summary>
    public void ConnectTo(string ipAddress)
    {
        IPAddress = ipAddress;
        if (!Open())
        {
            Queue(m_Relay.OnServerOffline);
            new Thread(Reconnect) { IsBackground = true }.Start();
        }
    }

    /// <summary>
    /// Stores the id and registers it now when connected (else at connect); unique takes the first
    /// free of id, id_1, id_2, ... A refusal raises OnBusError.
    /// </summary>
    public string SetSourceID(string sourceID, bool unique)
    {
        SourceID = sourceID;
        m_Unique = unique;
        if (m_Connected)
        {
            Register();
        }
        return SourceID;
    }

    public bool SetTcpNoDelay(bool bSet)
    {
        try
        {
            m_Socket.NoDelay = bSet;
            return true;
        }
        catch (Exception)
        {
            return false;
        }
    }

    public bool BUSSetting(uint command, string key, string value) =>
        Request(new BUSFrame { Kind = 'P', Command = command, TargetID = key, Message = value }, *Module1.MEVT_DEFAULT, true).Code == 0;

    public bool IsOnline(string targetID) => Request(new BUSFrame { Kind = 'O', TargetID = targetID }, *Module1.MEVT_DEFAULT, true).Code == 1;

    /// <summary>
    /// The link re-subscribes to command after each reconnect, whether or not the bus confirms now.
    /// </summary>
    public bool Subscribe(uint command, int msTimeOut)
    {
        lock (m_Subscribed)
        {
            m_Subscribed.Add(command);
        }
        return Request(new BUSFrame { Kind = 'S', Command = command }, msTimeOut, true).Code == 0;
    }

    /// <summary>
    /// True only when acknowledged with ErrorCode 0. A fixed link first waits for a free channel
    /// within the same timeout.
    /// </summary>
    public bool Send(string targetID, uint command, string message, byte[] blob, ref string ackMessage, ref byte[] ackBLOB, int msTimeOut)
    {
        long start = Environment.TickCount64;
        msTimeOut = msTimeOut < 0 ? -1 : msTimeOut;
        if (m_Channels != null && !m_Channels.Wait(msTimeOut))
        {
            return Fail(m_Relay.OnBusError, new BUSFrame { Code = -3, Message = "timed out" }, command, targetID);
        }
        try
        {
            int left = msTimeOut < 0 ? -1 : (int)Math.Max(0, msTimeOut - (Environment.TickCount64 - start));
            BUSFrame reply = Request(new BUSFrame { Kind = 'M', TargetID = targetID, Command = command, Message = message, BLOB = blob, Code = 1 }, left, true);
            if (reply.Code < 0)
            {
                return Fail(m_Relay.OnBusError, reply, command, targetID);
            }
            ackMessage = reply.Message;
            ackBLOB = reply.BLOB;
            return reply.Code == 0 || Fail(m_Relay.OnAppError, reply, command, targetID);
        }
        finally
        {
            m_Channels?.Release();
        }
    }

    /// <summary>
    /// Writes the message and wants no acknowledgement; true when it was written.
    /// </summary>
    public bool Post(string targetID, uint command, string message, byte[] blob)
    {
        BUSFrame reply = Request(new BUSFrame { Kind = 'M', TargetID = targetID, Command = command, Message = message, BLOB = blob }, 0, false);
        return reply.Code == 0 || Fail(m_Relay.OnBusError, reply, command, targetID);
    }

    /// <summary>
    /// Runs what the reader threads queued, in order, on the caller's thread until StopWait or Close;
    /// raises OnServerGlitch when nothing has come for 3000 ms while connected.
    /// </summary>
    public void StartWait()
    {
        while (!m_Closed)
        {
            if (m_Queue.TryTake(out Action action, 100))
            {
                if (action == null)
                {
                    return;
                }
                action();
            }
            else if (m_Connected && Environment.TickCount64 - m_LastHeard > 3000)
            {
                m_LastHeard = Environment.TickCount64;
                m_Relay.OnServerGlitch?.Invoke();
            }
        }
    }

    public void StopWait() => m_Queue.Add(null);

    /// <summary>
    /// Closes the link for good: no more reconnects, and StartWait returns. The bus drops the id.
    /// </summary>
    public void Close()
    {
        lock (m_Lock)
        {
            m_Closed = true;
            m_Socket?.Dispose();
        }
    }

    /// <summary>
    /// Connects, starts the connection's reader thread, registers the id and re-subscribes, then
    /// reports OnServerOnline the first time and OnServerRecovered after that.
    /// </summary>
    private bool Open()
    {
        var socket = new TcpClient();
        try
        {
            socket.Connect(IPAddress, m_Port);
        }
        catch (Exception)
        {
            socket.Dispose();
            return false;
        }
        lock (m_Lock)
        {
            if (m_Closed)
            {
                socket.Dispose();
                return false;
            }
            m_Socket = socket;
            m_Connected = true;
            m_LastHeard = Environment.TickCount64;
        }
        new Thread(() => Read(socket)) { IsBackground = true }.Start();
        if (SourceID != null)
        {
            Register();
        }
        uint[] subscribed;
        lock (m_Subscribed)
        {
            subscribed = m_Subscribed.ToArray();
        }
        foreach (uint command in subscribed)
        {
            Request(new BUSFrame { Kind = 'S', Command = command }, *Module1.MEVT_DEFAULT, true);
        }
        Queue(m_EverConnected ? m_Relay.OnServerRecovered : m_Relay.OnServerOnline);
        m_EverConnected = true;
        return true;
    }

    private void Reconnect()
    {
        do
        {
            Thread.Sleep(1000);
        }
        while (!m_Closed && !Open());
    }

    private void Read(TcpClient socket)
    {
        try
        {
            var reader = new BinaryReader(socket.GetStream());
            while (true)
            {
                Handle(BUSFrame.Read(reader));
            }
        }
        catch (Exception)
        {
        }
        socket.Dispose();
        if (m_Closed)
        {
            return;
        }
        m_Connected = false;
        Queue(m_Relay.OnServerOffline);
        Reconnect();
    }

    private void Handle(BUSFrame frame)
    {
        m_LastHeard = Environment.TickCount64;
        if (frame.Kind == 'R' && m_Waiting.TryRemove(frame.Seq, out TaskCompletionSource<BUSFrame> reply))
        {
            reply.SetResult(frame);
        }
        else if (frame.Kind == 'H')
        {
            Queue(m_Relay.OnHeartbeat);
        }
        else if (frame.Kind == 'M')
        {
            m_Queue.Add(() => Deliver(frame));
        }
    }

    /// <summary>
    /// Hands a message to the relay, then sends back what the handler set when the sender waits.
    /// </summary>
    private void Deliver(BUSFrame frame)
    {
        EventArgs_BUSMessage arg;
        if (frame.BLOB != null && m_Relay.OnBLOB != null)
        {
            var blob = new EventArgs_BUSBLOB { m_Command = frame.Command, m_SourceID = frame.SourceID, m_TargetID = frame.TargetID, m_Message = frame.Message, m_BLOB = frame.BLOB };
            m_Relay.OnBLOB(blob);
            arg = blob;
        }
        else
        {
            arg = new EventArgs_BUSMessage(frame.Command, frame.SourceID, frame.TargetID, frame.Message);
            m_Relay.OnMessage?.Invoke(arg);
        }
        if (frame.Code == 1)
        {
            Write(new BUSFrame { Kind = 'A', Seq = frame.Seq, Command = frame.Command, TargetID = frame.SourceID, Message = arg.m_AckMessage, BLOB = (arg as EventArgs_BUSBLOB)?.m_AckBLOB, Code = (int)arg.m_ErrorCode });
        }
    }

    private void Register()
    {
        BUSFrame reply = Request(new BUSFrame { Kind = 'I', SourceID = SourceID, Code = m_Unique ? 1 : 0 }, *Module1.MEVT_DEFAULT, true);
        if (reply.Code == 0)
        {
            SourceID = reply.SourceID;
        }
        else
        {
            Fail(m_Relay.OnBusError, reply, 0, null);
        }
    }

    private void Queue(_VoidVoidDelegate relay)
    {
        if (relay != null)
        {
            m_Queue.Add(() => relay());
        }
    }

    /// <summary>
    /// Writes the frame under a new Seq and, when wait, waits msTimeOut (-1: forever) for the reply.
    /// A frame that could not be written comes back as -4, a reply that did not come as -3.
    /// </summary>
    private BUSFrame Request(BUSFrame frame, int msTimeOut, bool wait)
    {
        var reply = new TaskCompletionSource<BUSFrame>(TaskCreationOptions.RunContinuationsAsynchronously);
        frame.Seq = Interlocked.Increment(ref m_Seq);
        if (wait)
        {
            m_Waiting[frame.Seq] = reply;
        }
        if (!Write(frame))
        {
            m_Waiting.TryRemove(frame.Seq, out reply);
            return new BUSFrame { Code = -4, Message = "not connected" };
        }
        if (wait && !reply.Task.Wait(msTimeOut < 0 ? -1 : msTimeOut))
        {
            m_Waiting.TryRemove(frame.Seq, out reply);
            return new BUSFrame { Code = -3, Message = "timed out" };
        }
        return wait ? reply.Task.Result : new BUSFrame();
    }

    private bool Write(BUSFrame frame)
    {
        byte[] bytes = frame.ToBytes();
        lock (m_Lock)
        {
            try
            {
                m_Socket.GetStream().Write(bytes);
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }
    }

    /// <summary>
    /// Raises the error on the caller's thread, from its own id, and gives false.
    /// </summary>
    private bool Fail(_ErrorDelegate relay, BUSFrame reply, uint command, string targetID)
    {
        relay?.Invoke(new EventArgs_BUSError { m_ErrorCode = reply.Code, m_ErrorMessage = reply.Message, m_Command = command, m_SourceID = SourceID, m_TargetID = targetID });
        return false;
    }
}
