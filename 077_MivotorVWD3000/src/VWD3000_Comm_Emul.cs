using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Threading;

using Mivotor.Chromeleon.Symbols;
using Mivotor.VWD3000.Properties;

namespace Mivotor.VWD3000
{
    /// <summary>
    /// Virtual mode: instead of an instrument, plays back a demo file recorded by the driver
    /// between a Run and a Stop reply (see Driver.WriteResponseToDemoFile). Commands are answered
    /// by the emulator itself; a Run replays the recorded replies and data frames at their
    /// recorded pace. Channel start/stop and frame handling are those of the real link.
    /// </summary>
    internal class VWD3000_Comm_Emul : VWD3000_Comm_Real, IVWD3000_Comm
    {
        private readonly List<KeyValuePair<long, object>> m_records = new List<KeyValuePair<long, object>>();
        private Thread m_thread;
        private volatile bool m_keepgoing;
        private int m_next = -1;
        private DateTime m_runStart;

        public new void Connect()
        {
            m_records.Clear();
            string path = Driver.Cfg.DemoFilePath(Driver.Main.DemoFileName);
            if (File.Exists(path))
            {
                Driver.Main.Device.AuditMessage(AuditLevel.Normal,
                    String.Format(CultureInfo.CurrentCulture, Resources.Reading_from_demo_file, path));
                // Records: time (DateTime.ToBinary), length, then the frame bytes or, with a negated
                // length, the reply string.
                using (BinaryReader reader = new BinaryReader(File.OpenRead(path)))
                {
                    while (reader.BaseStream.Position < reader.BaseStream.Length)
                    {
                        long ticks = DateTime.FromBinary(reader.ReadInt64()).Ticks;
                        int len = reader.ReadInt32();
                        object record = len < 0 ? reader.ReadString() : reader.ReadBytes(len);
                        m_records.Add(new KeyValuePair<long, object>(ticks, record));
                    }
                }
            }
            m_keepgoing = true;
            m_thread = new Thread(EmulationThread);
            m_thread.Name = "VWD3000.Driver.VWD3000_Comm_Emul.EmulationThread";
            m_thread.Start();
        }

        public new void Disconnect()
        {
            m_keepgoing = false;
            m_thread.Join();
        }

        public new void Send(string id)
        {
            // Replies start with '<': an emulated ">Run=OK" would make the driver record a new demo
            // file over the one being played.
            if (id == "Run")
            {
                m_runStart = DateTime.Now;
                m_next = 0;
            }
            else if (id == "Stop")
                m_next = -1;
            Driver.OnTextModeResponse("<" + id + "=OK\n");
        }

        // Settings and queries are not answered: the emulator has no instrument state, only the
        // values recorded in the demo file.
        public new void Send(string id, int value)
        {
        }

        public new void Send(string id, string value)
        {
        }

        public new void PerformDownload(string filename)
        {
            // There is no instrument to download firmware to.
        }

        private void EmulationThread()
        {
            while (m_keepgoing)
            {
                Driver.Main.ProcessSendQueue();
                int next = m_next;
                // A record is due when its distance from the first record has passed since Run.
                while (next >= 0 && next < m_records.Count &&
                       m_records[next].Key - m_records[0].Key <= (DateTime.Now - m_runStart).Ticks)
                {
                    string text = m_records[next].Value as string;
                    if (text != null)
                        Driver.OnTextModeResponse(text);
                    else
                        ProcessFrame((byte[])m_records[next].Value);
                    m_next = ++next;
                }
                Thread.Sleep(10);
            }
        }
    }
}
