// Stand-in for the UV detector instrument behind the USB/TCP link. It keeps the values written to
// it, answers queries from them, announces its firmware version when the normal configuration is
// selected, sends its dark-current and autozero system values when asynchronous mode (FVWD4) is
// switched on, zeroes on AZD, and while running (Run .. Stop) sends a 63-byte FVWD4 data frame
// every 100 ms carrying an absorbance signal with two peaks at each of its four wavelengths.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using System.Threading;

namespace Mivotor.Chromeleon.DDKWrapper
{
    internal class SimulatedDetector
    {
        private static readonly Dictionary<string, SimulatedDetector> s_attached = new Dictionary<string, SimulatedDetector>();

        // Optical model: per-sample counts of the reference and measurement diodes.
        private const int Samples = 4, IntTime500us = 2, Dark = 100, ReferenceLight = 3000;
        private const double BaselineAU = 0.05;

        /// <summary>
        /// The replies start from these fixed values, including the serial number SIM-0001, where a
        /// real instrument reports its own settings; Store changes them only in this object's
        /// memory, so each newly attached address starts again from this table.
        /// </summary>
        private readonly Dictionary<string, string> m_values = new Dictionary<string, string>
        {
            { "FV", "3.10" }, { "BV", "1.02" }, { "GV", "1.05" }, { "SN", "SIM-0001" }, { "HV", "2" },
            { "TInt", "2,2,2,2" }, { "TC", "100,100" }, { "GMP", "2540,2800,3000,3200,0" }, { "RdyChk", "0x0,0,0,0,0,0" },
            { "LD", "1" }, { "LV", "1" }, { "LI", "0,0" }, { "LILim", "0,0,0,0" }, { "RDDC", "0,0,0,100,100,0,0" }, { "GMRM", "0" }, { "GMS", "0,0,0" },
            { "Dummy", "0,0,0,0" }, { "LPwrOn", "0,0" }, { "WSvc", "0,0,." }, { "WMS", "0,0" },
            { "FCtrlE", "E,0,0,0,0" }, { "FCtrlL", "L,0,0,0,-" }, { "WGDO", "O,0:00,0:00" }, { "WGDU", "U,0,0,0,0,0,0,0,0,0" }, { "WGDV", "V,0,0,0,0,0,0,0,0,0" },
            { "WIDO", "O,.,1,.,0,0" }, { "WIDU", "U,.,.,.,0,0,0,0:00" }, { "WIDV", "V,.,.,.,0,0,0,0:00" }, { "WIDf", "f,0,0,0,100,100" },
            { "WIDM", "M,." }, { "WIDF", "F,.,.,.,." }, { "WQual", "0,0,0,.,\"\"" }, { "WCntS", "S,0:00,0:00,0,0,0:00" }, { "WCntU", "U,0,0,0:00,0:00" }, { "WCntV", "V,0,0,0:00,0:00" },
            { "WCntO", "O,0:00,0,0,0:00" }, { "WCntF", "F,0:00,0,0,0:00" }, { "WCntM", "M,0,0,0,0" },
        };
        private readonly StringBuilder m_line = new StringBuilder();
        private Timer m_runTimer;
        private DateTime m_runStart;
        private byte m_packet;
        private double m_autozeroAU;

        internal readonly FrameQueue Output = new FrameQueue();
        internal string Product { get; private set; }
        internal string Address { get; private set; }
        internal bool BootMode { get; set; }

        internal static SimulatedDetector Attach(string product, string address)
        {
            lock (s_attached)
            {
                SimulatedDetector device;
                if (!s_attached.TryGetValue(address, out device))
                    s_attached[address] = device = new SimulatedDetector { Product = product, Address = address };
                return device;
            }
        }

        internal static List<SimulatedDetector> Attached(string product)
        {
            lock (s_attached)
                return s_attached.Values.Where(d => d.Product == product).ToList();
        }

        internal string Value(string id)
        {
            lock (m_values)
            {
                string value;
                return m_values.TryGetValue(id, out value) ? value : ".";
            }
        }

        /// <summary>Bytes written by the driver: command lines ending in '\n'.</summary>
        internal void Receive(byte[] bytes, int count)
        {
            for (int i = 0; i < count; ++i)
            {
                if (bytes[i] != '\n') { m_line.Append((char)bytes[i]); continue; }
                string line = m_line.ToString();
                m_line.Length = 0;
                if (line.Length > 0)
                    Execute(line);
            }
        }

        /// <summary>Sent when the normal configuration is selected: the firmware version.</summary>
        internal void Announce()
        {
            Reply("<FV=" + Value("FV"));
        }

        /// <summary>
        /// Only a tag named Version has an effect: it becomes the reported firmware version with
        /// its leading zeros removed. No firmware image is taken, checked or kept, and all other
        /// tags are ignored, where a real instrument would install the firmware it is sent.
        /// </summary>
        internal void Flash(IEnumerable<KeyValuePair<string, string>> tags)
        {
            foreach (KeyValuePair<string, string> tag in tags)
                if (tag.Key == "Version")
                    lock (m_values) m_values["FV"] = tag.Value.TrimStart('0');
        }

        private void Execute(string line)
        {
            int q = line.IndexOf('?'), eq = line.IndexOf('=');
            if (q > 0 && (eq < 0 || q < eq))
            {
                // Query "ID?" or "ID?selector".
                string id = line.Substring(0, q);
                Reply(">" + id + "=" + Value(line.Replace("?", "")));
                return;
            }
            if (eq < 0)
            {
                Command(line);
                return;
            }
            string tag = line.Substring(0, eq), value = line.Substring(eq + 1);
            if (tag == "AZD")
            {
                Autozero();
                Reply(">AZD=OK");
                return;
            }
            Reply(">" + tag + "=" + Store(tag, value));
        }

        /// <summary>Writes a value; in a comma list an empty field keeps the field stored before.</summary>
        private string Store(string tag, string value)
        {
            lock (m_values)
            {
                string[] fields = value.Split(',');
                string old;
                if (fields.Length > 1 && m_values.TryGetValue(tag, out old))
                {
                    string[] merged = old.Split(',');
                    if (merged.Length < fields.Length)
                        Array.Resize(ref merged, fields.Length);
                    for (int i = 0; i < fields.Length; ++i)
                        if (fields[i].Length > 0)
                            merged[i] = fields[i];
                    value = string.Join(",", merged);
                }
                return m_values[tag] = value;
            }
        }

        private void Command(string id)
        {
            switch (id)
            {
                case "FVWD4":
                    Reply(">FVWD4=OK");
                    // Asynchronous mode: the system values the driver computes absorbance from.
                    SendSystemValue(169, Dark);
                    SendSystemValue(170, Dark);
                    foreach (int sysval in new[] { 176, 177, 218, 223, 224 })
                        SendSystemValue(sysval, 0);
                    for (int sysval = 164; sysval <= 167; ++sysval)
                        SendSystemValue(sysval, (int)(m_autozeroAU * 1e8));
                    return;
                case "Run":
                    lock (Output)
                    {
                        m_runStart = DateTime.Now;
                        m_packet = 0;
                        if (m_runTimer == null)
                            m_runTimer = new Timer(delegate { SendDataFrame(); }, null, 100, 100);
                    }
                    Reply(">Run=OK");
                    return;
                case "Stop":
                    lock (Output)
                    {
                        bool wasRunning = m_runTimer != null;
                        if (wasRunning) { m_runTimer.Dispose(); m_runTimer = null; }
                        Reply(wasRunning ? ">Stop=OK" : ">Stop=-");
                    }
                    return;
                default:
                    Reply(">" + id + "=OK");
                    return;
            }
        }

        private void Autozero()
        {
            m_autozeroAU = Absorbance(m_runTimer == null ? 0 : (DateTime.Now - m_runStart).TotalSeconds);
            for (int sysval = 164; sysval <= 167; ++sysval)
                SendSystemValue(sysval, (int)(m_autozeroAU * 1e8));
        }

        /// <summary>Absolute absorbance at a run time: a baseline and peaks at 2 s and 4 s.</summary>
        internal static double Absorbance(double seconds)
        {
            return BaselineAU + 0.4 * Math.Exp(-Math.Pow((seconds - 2.0) / 0.25, 2))
                              + 0.2 * Math.Exp(-Math.Pow((seconds - 4.0) / 0.35, 2));
        }

        private void SendSystemValue(int id, int value)
        {
            Reply("<#" + id + "=" + value.ToString(CultureInfo.InvariantCulture));
        }

        private void Reply(string text)
        {
            Output.Add(Encoding.ASCII.GetBytes(text + "\n"));
        }

        private void SendDataFrame()
        {
            byte[] frame = new byte[63];
            int ms;
            lock (Output)
            {
                if (m_runTimer == null)
                    return;
                ms = (int)(DateTime.Now - m_runStart).TotalMilliseconds;
                frame[1] = m_packet++;
            }
            frame[0] = (byte)'R';
            frame[3] = 0x04;                       // FVWD4, not begin of scan; status bytes stay 0
            PutBigEndian(frame, 7, 4, (uint)ms);
            // Counts that give the absorbance: log10((R - N*Dark) / (M - N*Dark)) = A.
            uint reference = (Samples * (Dark + ReferenceLight));
            uint measurement = (uint)(Samples * (Dark + ReferenceLight * Math.Pow(10, -Absorbance(ms / 1000.0))));
            string[] wavelengths = Value("GMP").Split(',');
            for (int i = 0; i < 4; ++i)
            {
                int offset = 11 + 12 * i;
                frame[offset] = Samples;
                frame[offset + 1] = IntTime500us;
                PutBigEndian(frame, offset + 2, 4, measurement);
                PutBigEndian(frame, offset + 6, 4, reference);
                int tenthNm;
                int.TryParse(i < wavelengths.Length ? wavelengths[i] : "", out tenthNm);
                PutBigEndian(frame, offset + 10, 2, (uint)tenthNm);
            }
            Output.Add(frame);
        }

        private static void PutBigEndian(byte[] frame, int offset, int length, uint value)
        {
            for (int i = length - 1; i >= 0; --i, value >>= 8)
                frame[offset + i] = (byte)value;
        }
    }

    /// <summary>The bytes a device sends: each frame as its length byte and its bytes.</summary>
    internal class FrameQueue
    {
        private readonly Queue<byte> m_bytes = new Queue<byte>();

        internal void Add(byte[] frame)
        {
            lock (m_bytes)
            {
                m_bytes.Enqueue((byte)frame.Length);
                foreach (byte b in frame)
                    m_bytes.Enqueue(b);
                Monitor.PulseAll(m_bytes);
            }
        }

        internal int Read(byte[] buffer, int count)
        {
            lock (m_bytes)
            {
                int n = 0;
                while (n < count && m_bytes.Count > 0)
                    buffer[n++] = m_bytes.Dequeue();
                return n;
            }
        }

        internal bool Wait(int milliseconds)
        {
            lock (m_bytes)
                return m_bytes.Count > 0 || (Monitor.Wait(m_bytes, milliseconds) && m_bytes.Count > 0);
        }
    }
}
