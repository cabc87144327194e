// The bridge to the real-time kernel: a named pipe between the instrument controller's threads and the kernel.
// Here a pipe is a loopback TCP connection: the side that creates a pipe listens on a free port and writes it
// into a file named by the pipe's id in the pipe folder (the CHROMELEON_KERNEL_PIPES environment variable,
// else a folder in the temp folder); the other side connects to that port. Messages travel as frames
// (their length, then the message).
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;

namespace Mivotor.Chromeleon.Instruments.Server.Bridge
{
    /// <summary>Which way messages go (a pipe here always carries both ways).</summary>
    public enum PipeDirection
    {
        In,
        Out,
        InOut
    }

    /// <summary>Whether the pipe keeps message boundaries (it always does here).</summary>
    public enum PipeMode
    {
        Byte,
        Message
    }

    public sealed class InstrumentServerPipe : IDisposable
    {
        /// <summary>The error code of a pipe whose other side has gone.</summary>
        public const int BrokenPipeErrorCode = 109;

        private const int MaxFrameSize = 256 * 1024 * 1024;

        private readonly object m_Lock = new object();
        private readonly BlockingCollection<InstrumentServerMessage> m_Incoming = new BlockingCollection<InstrumentServerMessage>();
        private readonly List<Connection> m_Connections = new List<Connection>();
        private readonly BlockingCollection<TcpClient> m_Pending = new BlockingCollection<TcpClient>();
        private TcpListener m_Listener;
        private bool m_IsServer;
        private bool m_SeparateClients;
        private bool m_Broken;
        private int m_BufferSize = 65536;

        public InstrumentServerPipe(string id)
        {
            if (string.IsNullOrEmpty(id))
                throw new ArgumentException("A pipe needs an id.", nameof(id));
            Id = id;
        }

        /// <summary>The name other processes know the pipe by.</summary>
        public string Id { get; private set; }

        /// <summary>The size of the buffer the pipe was created with.</summary>
        public int OutputBufferSize { get { return m_BufferSize; } }

        /// <summary>The folder in which the sides that create pipes write where they listen.</summary>
        public static string Folder
        {
            get
            {
                string folder = Environment.GetEnvironmentVariable("CHROMELEON_KERNEL_PIPES");
                if (string.IsNullOrEmpty(folder))
                    folder = Path.Combine(Path.GetTempPath(), "Chromeleon.Kernel.Pipes." + Environment.UserName);
                return folder;
            }
        }

        private string RegistrationFile
        {
            get { return Path.Combine(Folder, Id + ".pipe"); }
        }

        #region Creating and connecting

        /// <summary>Creates the server side of the pipe: it waits for up to maxInstances clients at a time.</summary>
        public void Create(PipeDirection direction, PipeMode mode, int bufferSize, int maxInstances = 1)
        {
            lock (m_Lock)
            {
                if (m_Listener != null)
                    return;
                m_IsServer = true;
                m_Broken = false;
                m_BufferSize = bufferSize;
                m_Listener = new TcpListener(IPAddress.Loopback, 0);
                m_Listener.Start(Math.Max(1, maxInstances));
                Directory.CreateDirectory(Folder);
                File.WriteAllText(RegistrationFile, ((IPEndPoint)m_Listener.LocalEndpoint).Port.ToString(CultureInfo.InvariantCulture));
                TcpListener listener = m_Listener;
                var accepting = new Thread(() => Accept(listener)) { IsBackground = true, Name = "Pipe " + Id };
                accepting.Start();
            }
        }

        /// <summary>
        /// Creates the server side of a pipe whose clients are served one by one, each on a pipe of its own
        /// (see AcceptClient), as a named pipe server serves each of its instances.
        /// </summary>
        public void CreateForSeparateClients(int bufferSize)
        {
            m_SeparateClients = true;
            Create(PipeDirection.InOut, PipeMode.Message, bufferSize, 255);
        }

        /// <summary>The pipe of the next client that connects (null when none did within the timeout).</summary>
        public InstrumentServerPipe AcceptClient(int timeoutMs)
        {
            TcpClient client;
            if (!m_Pending.TryTake(out client, timeoutMs))
                return null;
            var pipe = new InstrumentServerPipe(Id) { m_BufferSize = m_BufferSize };
            lock (pipe.m_Lock)
                pipe.AddConnection(client);
            return pipe;
        }

        /// <summary>A server pipe of a new unique id, waiting for one client (the one that answers a request).</summary>
        public static InstrumentServerPipe CreateTemporaryPipe(PipeDirection direction, PipeMode mode, int bufferSize)
        {
            var pipe = new InstrumentServerPipe("Temp" + Guid.NewGuid().ToString("N"));
            pipe.Create(direction, mode, bufferSize, 1);
            return pipe;
        }

        /// <summary>Connects to the server side of the pipe, trying for up to the timeout (0: once; -1: without end).</summary>
        public bool ConnectClientSide(PipeDirection direction, PipeMode mode, int timeoutMs)
        {
            DateTime end = timeoutMs < 0 ? DateTime.MaxValue : DateTime.UtcNow.AddMilliseconds(timeoutMs);
            while (true)
            {
                TcpClient client = TryConnect();
                if (client != null)
                {
                    lock (m_Lock)
                    {
                        m_IsServer = false;
                        m_Broken = false;
                        AddConnection(client);
                    }
                    return true;
                }
                if (DateTime.UtcNow >= end)
                    return false;
                Thread.Sleep(20);
            }
        }

        private TcpClient TryConnect()
        {
            int port;
            try
            {
                if (!File.Exists(RegistrationFile) || !int.TryParse(File.ReadAllText(RegistrationFile), NumberStyles.Integer, CultureInfo.InvariantCulture, out port))
                    return null;
            }
            catch (IOException)
            {
                return null;
            }
            var client = new TcpClient { NoDelay = true };
            try
            {
                client.Connect(IPAddress.Loopback, port);
                return client;
            }
            catch (SocketException)
            {
                client.Close();
                return null;
            }
        }

        private void Accept(TcpListener listener)
        {
            while (true)
            {
                TcpClient client;
                try
                {
                    client = listener.AcceptTcpClient();
                }
                catch (Exception)
                {
                    return; // closed
                }
                client.NoDelay = true;
                lock (m_Lock)
                {
                    if (m_Listener != listener)
                    {
                        client.Close();
                        return;
                    }
                    if (m_SeparateClients)
                        m_Pending.Add(client);
                    else
                        AddConnection(client);
                }
            }
        }

        private void AddConnection(TcpClient client)
        {
            var connection = new Connection(client);
            m_Connections.Add(connection);
            var reading = new Thread(() => Read(connection)) { IsBackground = true, Name = "Pipe " + Id + " reader" };
            reading.Start();
        }

        private void Read(Connection connection)
        {
            try
            {
                var reader = new BinaryReader(connection.Stream);
                while (true)
                {
                    int size = reader.ReadInt32();
                    if (size < 0 || size > MaxFrameSize)
                        throw new IOException("A message of the pipe " + Id + " is damaged.");
                    byte[] frame = reader.ReadBytes(size);
                    if (frame.Length < size)
                        throw new EndOfStreamException();
                    m_Incoming.Add(InstrumentServerMessage.FromBytes(frame));
                }
            }
            catch (Exception)
            {
                lock (m_Lock)
                {
                    connection.Close();
                    m_Connections.Remove(connection);
                    if (!m_IsServer)
                        m_Broken = true;
                }
            }
        }

        #endregion

        #region State

        /// <summary>A server pipe is open from its creation; a client pipe while it is connected.</summary>
        public bool IsOpen
        {
            get
            {
                lock (m_Lock)
                    return m_IsServer ? m_Listener != null : m_Connections.Count > 0 || (m_Incoming.Count > 0 && !m_Broken);
            }
        }

        /// <summary>Whether a client is connected (a client pipe: whether its server is there), or messages wait.</summary>
        public bool IsConnectedAndCanRead
        {
            get
            {
                lock (m_Lock)
                    return m_Connections.Count > 0 || m_Incoming.Count > 0;
            }
        }

        /// <summary>Whether a server pipe waits for or has a client, or the pipe can be read.</summary>
        public bool IsConnectingOrCanRead
        {
            get
            {
                lock (m_Lock)
                    return (m_IsServer && m_Listener != null) || m_Connections.Count > 0 || m_Incoming.Count > 0;
            }
        }

        #endregion

        #region Messages

        /// <summary>Sends a message to the other side; false when no client is connected to this server pipe.</summary>
        public bool Send(InstrumentServerMessage message)
        {
            if (message == null)
                throw new ArgumentNullException(nameof(message));
            Connection connection;
            lock (m_Lock)
            {
                connection = m_Connections.FirstOrDefault();
                if (connection == null)
                {
                    if (m_IsServer)
                        return false;
                    throw new PipeException("The pipe " + Id + " is not connected.", BrokenPipeErrorCode);
                }
            }
            byte[] frame = message.ToBytes();
            try
            {
                lock (connection)
                {
                    var writer = new BinaryWriter(connection.Stream);
                    writer.Write(frame.Length);
                    writer.Write(frame);
                    writer.Flush();
                }
                return true;
            }
            catch (Exception exception) when (exception is IOException || exception is ObjectDisposedException || exception is SocketException)
            {
                lock (m_Lock)
                {
                    connection.Close();
                    m_Connections.Remove(connection);
                    if (!m_IsServer)
                        m_Broken = true;
                }
                throw new PipeException("The pipe " + Id + " is broken: " + exception.Message, BrokenPipeErrorCode);
            }
        }

        /// <summary>The next message if one waits, else null (it does not wait).</summary>
        public InstrumentServerMessage Receive()
        {
            return Receive(0);
        }

        /// <summary>The next message, waiting for it up to the timeout; null when none came. A broken client pipe throws.</summary>
        public InstrumentServerMessage Receive(int timeoutMs)
        {
            InstrumentServerMessage message;
            if (m_Incoming.TryTake(out message))
                return message;
            DateTime end = timeoutMs < 0 ? DateTime.MaxValue : DateTime.UtcNow.AddMilliseconds(timeoutMs);
            while (true)
            {
                lock (m_Lock)
                {
                    if (m_Broken && m_Incoming.Count == 0)
                        throw new PipeException("The other side of the pipe " + Id + " has gone.", BrokenPipeErrorCode);
                }
                TimeSpan left = end - DateTime.UtcNow;
                if (left <= TimeSpan.Zero)
                    return null;
                if (m_Incoming.TryTake(out message, (int)Math.Min(100, Math.Max(1, left.TotalMilliseconds))))
                    return message;
            }
        }

        #endregion

        public void Close()
        {
            lock (m_Lock)
            {
                if (m_Listener != null)
                {
                    m_Listener.Stop();
                    m_Listener = null;
                    try
                    {
                        File.Delete(RegistrationFile);
                    }
                    catch (IOException)
                    {
                    }
                }
                foreach (Connection connection in m_Connections)
                    connection.Close();
                m_Connections.Clear();
                InstrumentServerMessage dropped;
                while (m_Incoming.TryTake(out dropped))
                {
                }
            }
        }

        public void Dispose()
        {
            Close();
        }

        private sealed class Connection
        {
            public Connection(TcpClient client)
            {
                Client = client;
                Stream = client.GetStream();
            }

            public TcpClient Client { get; private set; }
            public NetworkStream Stream { get; private set; }

            public void Close()
            {
                try
                {
                    Client.Close();
                }
                catch (Exception)
                {
                }
            }
        }
    }
}
