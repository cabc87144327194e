// Stand-in for the USB/TCP link library the UV detector driver talks to its instrument through
// (device id, port, device enumeration). No such bus exists here: every address opens a
// SimulatedDetector (SimulatedDetector.cs) that answers the commands written to the port.
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;

namespace Mivotor.Chromeleon.DDKWrapper
{
    /// <summary>Product and address of the device a link is opened to.</summary>
    public class MUsbTcpDeviceId
    {
        public string Product { get; private set; }
        public string Address { get; private set; }

        public void SetProduct(string product) { Product = product; }
        public void SetAddress2(string address) { Address = address; }
    }

    /// <summary>
    /// A port to one device. Writes are lines of command text; reads return the device's frames,
    /// each a length byte followed by that many bytes.
    /// </summary>
    public class MUsbTcpComm
    {
        private SimulatedDetector m_device;
        private DateTime m_lastInput = DateTime.Now;

        public void Open(MUsbTcpDeviceId id)
        {
            if (string.IsNullOrEmpty(id.Address))
                throw new IOException("No device address given.");
            m_device = SimulatedDetector.Attach(id.Product, id.Address);
            m_lastInput = DateTime.Now;
        }

        public bool IsOpen() { return m_device != null; }

        public void Close() { m_device = null; }

        public void SelectNormCfg() { Device.BootMode = false; Device.Announce(); }

        public void SelectBootCfg() { Device.BootMode = true; }

        public void Write(byte[] bytes, uint count, ref uint written)
        {
            Device.Receive(bytes, (int)count);
            written = count;
        }

        public void Read(byte[] buffer, uint count, ref uint read)
        {
            read = (uint)Device.Output.Read(buffer, (int)count);
            if (read > 0)
                m_lastInput = DateTime.Now;
        }

        public bool WaitForIO(int milliseconds) { return Device.Output.Wait(milliseconds); }

        /// <summary>Traces a warning once the device has been silent longer than the limit.</summary>
        public void WarnNoResponse(int milliseconds)
        {
            if ((DateTime.Now - m_lastInput).TotalMilliseconds > milliseconds)
                System.Diagnostics.Trace.WriteLine("USB link: no response from " + Device.Address);
        }

        /// <summary>Fails the link once the device has been silent longer than the limit.</summary>
        public void DisconnectNoResponse(int milliseconds)
        {
            if ((DateTime.Now - m_lastInput).TotalMilliseconds > milliseconds)
                throw new IOException("No response from " + Device.Address + ": disconnected.");
        }

        /// <summary>Loads a firmware image into a device in its boot configuration.</summary>
        public void doDownload(MScanSRecHexFile image)
        {
            if (!Device.BootMode)
                throw new IOException("The device is not in its boot configuration.");
            Device.Flash(image.Tags);
        }

        private SimulatedDetector Device
        {
            get
            {
                if (m_device == null)
                    throw new IOException("The link is not open.");
                return m_device;
            }
        }
    }

    /// <summary>Searches the bus for devices of one product; DevQueryRead returns one a call.</summary>
    public class MEnumUsbUdpDevices
    {
        private MUsbTcpDeviceId m_id;
        private Queue<SimulatedDetector> m_found;

        public void Attach(MUsbTcpDeviceId id) { m_id = id; }

        public void DevQueryStart() { m_found = new Queue<SimulatedDetector>(SimulatedDetector.Attached(m_id.Product)); }

        /// <summary>0 with the next device's data, 1 when no device is left.</summary>
        public int DevQueryRead(ref string name, ref string serialNo, ref string ethernet, ref string address, ref string serverName)
        {
            if (m_found == null || m_found.Count == 0)
                return 1;
            SimulatedDetector device = m_found.Dequeue();
            name = device.Product;
            serialNo = device.Value("SN");
            ethernet = "";
            address = device.Address;
            serverName = Environment.MachineName;
            return 0;
        }

        public void DevQueryClose() { m_found = null; }
    }

    /// <summary>
    /// Reads the tag block of a firmware image: S0 records whose data is "Tag=Value" text.
    /// </summary>
    public class MScanSRecHexFile : IDisposable
    {
        private readonly List<KeyValuePair<string, string>> m_tags = new List<KeyValuePair<string, string>>();
        private int m_next;

        internal List<KeyValuePair<string, string>> Tags { get { return m_tags; } }

        public void rewind(string filename)
        {
            m_tags.Clear();
            m_next = 0;
            foreach (string line in File.ReadAllLines(filename))
            {
                // S0 <count> <address 4 hex> <data...> <checksum>
                if (!line.StartsWith("S0") || line.Length < 10)
                    continue;
                string hex = line.Substring(8, line.Length - 10);
                char[] text = new char[hex.Length / 2];
                for (int i = 0; i < text.Length; ++i)
                    text[i] = (char)Convert.ToByte(hex.Substring(2 * i, 2), 16);
                string[] tag = new string(text).Split(new[] { '=' }, 2);
                if (tag.Length == 2)
                    m_tags.Add(new KeyValuePair<string, string>(tag[0], tag[1]));
            }
        }

        public bool ScanFirstTag() { m_next = 0; return m_tags.Count > 0; }

        public bool ScanNextTag(ref string tag, ref string value)
        {
            if (m_next >= m_tags.Count)
                return false;
            tag = m_tags[m_next].Key;
            value = m_tags[m_next].Value;
            ++m_next;
            return true;
        }

        public void Dispose() { m_tags.Clear(); }
    }
}
