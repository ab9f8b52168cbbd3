// Stand-in for the message bus server, an outside program that can't be had here. It keeps
// SourceID -> connection, each connection's subscriptions and the settings it was given, routes
// messages and acknowledgements, answers -1/-2/-5 itself and sends heartbeats, on 127.0.0.1 only.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;

namespace Stubs
{
    public sealed class BusServer
    {
        private sealed class Connection
        {
            public TcpClient Socket;
            public string SourceID;
            public readonly HashSet<uint> Subscribed = new HashSet<uint>();
        }

        private readonly int m_Port;
        private readonly int m_HeartbeatMs;
        private readonly object m_Lock = new object();
        private readonly List<Connection> m_Connections = new List<Connection>();
        private readonly Dictionary<string, Connection> m_IDs = new Dictionary<string, Connection>();
        private readonly Dictionary<(uint, string), string> m_Settings = new Dictionary<(uint, string), string>();
        private TcpListener m_Listener;
        private Timer m_Heartbeat;

        /// <summary>
        /// heartbeatMs 0 sends no heartbeats.
        /// </summary>
        public BusServer(int port = 6060, int heartbeatMs = 1000)
        {
            m_Port = port;
            m_HeartbeatMs = heartbeatMs;
        }

        public void Start()
        {
            m_Listener = new TcpListener(IPAddress.Loopback, m_Port);
            m_Listener.Start();
            new Thread(Accept) { IsBackground = true }.Start();
            if (m_HeartbeatMs > 0)
            {
                m_Heartbeat = new Timer(_ => Beat(), null, m_HeartbeatMs, m_HeartbeatMs);
            }
        }

        /// <summary>
        /// Closes the listener and every connection.
        /// </summary>
        public void Stop()
        {
            m_Heartbeat?.Dispose();
            m_Listener.Stop();
            lock (m_Lock)
            {
                m_Connections.ForEach(connection => connection.Socket.Dispose());
                m_Connections.Clear();
                m_IDs.Clear();
            }
        }

        private void Accept()
        {
            try
            {
                while (true)
                {
                    var connection = new Connection { Socket = m_Listener.AcceptTcpClient() };
                    lock (m_Lock)
                    {
                        m_Connections.Add(connection);
                    }
                    new Thread(() => Serve(connection)) { IsBackground = true }.Start();
                }
            }
            catch (Exception)
            {
                // the listener was stopped
            }
        }

        private void Serve(Connection connection)
        {
            try
            {
                var reader = new BinaryReader(connection.Socket.GetStream());
                while (true)
                {
                    Handle(connection, BUSFrame.Read(reader));
                }
            }
            catch (Exception)
            {
            }
            lock (m_Lock)
            {
                m_Connections.Remove(connection);
                if (connection.SourceID != null && m_IDs.GetValueOrDefault(connection.SourceID) == connection)
                {
                    m_IDs.Remove(connection.SourceID);
                }
            }
            connection.Socket.Dispose();
        }

        private void Beat()
        {
            lock (m_Lock)
            {
                m_Connections.ForEach(connection => Write(connection, new BUSFrame { Kind = 'H' }));
            }
        }

        private bool Taken(string id, Connection connection) => m_IDs.TryGetValue(id, out Connection holder) && holder != connection;

        private void Handle(Connection connection, BUSFrame frame)
        {
            Console.WriteLine($"{frame.Kind} seq {frame.Seq} command {frame.Command} from <{connection.SourceID}> to <{frame.TargetID}> code {frame.Code}");
            var reply = new BUSFrame { Kind = 'R', Seq = frame.Seq, Command = frame.Command };
            lock (m_Lock)
            {
                switch (frame.Kind)
                {
                    case 'I':
                        string id = frame.SourceID;
                        for (int n = 1; frame.Code == 1 && Taken(id, connection); n++)
                        {
                            id = frame.SourceID + "_" + n;
                        }
                        if (Taken(id, connection))
                        {
                            reply.Code = -5;
                            reply.Message = "SourceID in use";
                            break;
                        }
                        if (connection.SourceID != null)
                        {
                            m_IDs.Remove(connection.SourceID);
                        }
                        connection.SourceID = reply.SourceID = id;
                        m_IDs[id] = connection;
                        break;
                    case 'O':
                        reply.Code = m_IDs.ContainsKey(frame.TargetID) ? 1 : 0;
                        break;
                    case 'S':
                        connection.Subscribed.Add(frame.Command);
                        break;
                    case 'P':
                        m_Settings[(frame.Command, frame.TargetID)] = frame.Message;
                        break;
                    case 'M':
                        if (!m_IDs.TryGetValue(frame.TargetID, out Connection target))
                        {
                            reply.Code = -1;
                            reply.Message = "target offline";
                        }
                        else if (!target.Subscribed.Contains(frame.Command))
                        {
                            reply.Code = -2;
                            reply.Message = "target not subscribed";
                        }
                        else
                        {
                            frame.SourceID = connection.SourceID;
                            Write(target, frame);
                            reply = null;
                        }
                        reply = frame.Code == 1 ? reply : null;
                        break;
                    case 'A':
                        frame.Kind = 'R';
                        frame.SourceID = connection.SourceID;
                        if (m_IDs.TryGetValue(frame.TargetID, out Connection sender))
                        {
                            Write(sender, frame);
                        }
                        reply = null;
                        break;
                }
                if (reply != null)
                {
                    Write(connection, reply);
                }
            }
        }

        private static void Write(Connection connection, BUSFrame frame)
        {
            try
            {
                connection.Socket.GetStream().Write(frame.ToBytes());
            }
            catch (Exception)
            {
                // the connection is closing; its reader drops it
            }
        }
    }
}
