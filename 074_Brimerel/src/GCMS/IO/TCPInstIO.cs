using System;
using System.Net.Sockets;
using System.Net;

namespace Brimerel.GCMS.IO
{
  /// <summary>
  /// TCP Instrument Input Output Class
  /// </summary>
  public class TCPInstIO : IInstIO
  {
    /// <summary>
    /// TCP client
    /// </summary>
    private TcpClient m_tcpClient;

    /// <summary>
    /// Network stream
    /// </summary>
    private NetworkStream m_stream;

    /// <summary>
    /// Creates a new instance of the TCPInstIO object.
    /// </summary>
    /// <param name="address">The IP address endpoint (the instrument).</param>
    /// <param name="port">The port to connect to.</param>
    public TCPInstIO(IPAddress address, int port)
    {
      IPAddress = address;
      Port = port;
    }

    /// <summary>
    /// Returns the IP Address of the endpoint.
    /// </summary>
    public IPAddress IPAddress
    {
      get;
      set;
    }

    /// <summary>
    /// Gets the port.
    /// </summary>
    public int Port
    {
      get;
      set;
    }

    /// <summary>
    /// Gets whether the port is connected.
    /// </summary>
    public bool IsConnected
    {
      get { return m_tcpClient != null && m_tcpClient.Connected; }
    }

    /// <summary>
    /// Opens the connection.
    /// </summary>
    public void Open()
    {
      lock (this)
      {
        try
        {
          m_tcpClient = new TcpClient();
          m_tcpClient.NoDelay = true;
          // A zero timeout means Receive blocks until data arrives or the peer closes the
          // connection.
          m_tcpClient.ReceiveTimeout = 0;//0-Infinite
          m_tcpClient.Connect(IPAddress, Port);
          m_stream = m_tcpClient.GetStream();
        }
        catch
        {
          if (m_stream != null)
          {
            m_stream.Close();
          }
          if (m_tcpClient != null)
          {
            // Close is skipped when the connect failed, so an unconnected TcpClient is simply
            // dropped.
            if (m_tcpClient.Connected)
            {
              m_tcpClient.Close();
            }
          }
          m_tcpClient = null;
          m_stream = null;
          throw;
        }
      }
    }

    /// <summary>
    /// Closes the open port.
    /// </summary>
    public void Close()
    {
      lock (this)
      {
        if (m_stream != null)
        {
          m_stream.Flush();
          // The close waits up to 10000 ms so queued outgoing data can still be sent.
          m_stream.Close(10000); //Close remain 10 seconds
        }

        if (m_tcpClient != null)
        {
          if (m_tcpClient.Connected)
          {
            m_tcpClient.Close();
          }
        }
        m_tcpClient = null;
        m_stream = null;
      }
    }

    /// <summary>
    /// Sends data on the open connection.
    /// </summary>
    /// <param name="data">The data to send</param>
    public bool Send(byte[] data)
    {
      lock (this)
      {
        try
        {
          // Throws NullReferenceException before Open and after Close; it is caught and reported
          // as false.
          m_stream.Write(data, 0, data.Length);
          return true;
        }
        catch (Exception ex)
        {
          System.Diagnostics.Trace.WriteLine("TCPInstIO: Error sending data - " + ex.Message);
        }
        return false;
      }
    }

    /// <summary>
    /// Receive message from the port
    /// </summary>
    public byte[] Receive(int size)
    {
      // Loops because a network Read can return fewer bytes than asked for.
      byte[] data = new byte[size];
      int byteCount = 0;
      while (byteCount < size)
      {
        int count = m_stream.Read(data, byteCount, size - byteCount);

        // 0 means the peer closed the connection. Any bytes already read are discarded and null is
        // returned.
        if (count == 0)
          return null;
        byteCount += count;
      }
      return data; 
    }
  }
}
