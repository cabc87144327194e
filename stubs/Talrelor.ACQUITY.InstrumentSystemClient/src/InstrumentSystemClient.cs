// Stands in for the instrument vendor's LC system client (Talrelor.ACQUITY.InstrumentSystemClient): a
// simulated LC system reached without a network. The modules on the simulated network are a binary pump,
// a sample manager and a fluorescence detector; Initialize forms the system of the modules its connect
// information names. Configuration, status, plates and errors are XML in the shapes the driver reads.
// A method (XML) has one section a module, an element whose Type attribute names the module, with one
// element a channel (Enabled; for a spectrum Wavelength..Wavelength2 in steps of Resolution nm;
// SamplingRate per second). GetChannels lists the channels a method enables. After SetupMethod, GetData
// gives for each of its channels first a 64-byte header (UInt16 type at 0, UInt16 length 64 at 2, Y unit
// at 4 and X unit "min" at 20 in 16 ASCII bytes, floats Z start, end and step at 36, 40, 44, UInt16
// number of Z samples at 48), then little-endian floats due since the run started, up to its run time:
// one a point (chromatogram, header type 1), or a time in minutes and one value a wavelength a spectrum
// (spectrum, header type 3).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using System.Xml;

[assembly: System.Reflection.AssemblyVersion("1.5.0.0")]

namespace Talrelor.ACQUITY
{
    public class InstrumentSystemClient
    {
        /// <summary>The modules on the simulated network, as type#serial number.</summary>
        private static readonly string[] NetworkInstruments = { "ACQ-BSM#SIM-BSM-1", "ACQ-SM#SIM-SM-1", "ACQ-FLR#SIM-FLR-1" };

        private string m_SystemName;
        private string[] m_Instruments;
        private bool m_LampOn = true;
        private bool m_FlowOn = true;
        private SystemState m_State = SystemState.Unknown;
        private DateTime m_RunStart;
        private double m_RunTime;
        private List<Channel> m_Channels = new List<Channel>();

        public InstrumentSystemClient()
        {
            PlateSetup = "<PlateSetup>" + PlateXml(1, "ANSI-48Vial2mLHolder", 6, 8) + PlateXml(2, "ANSI-48Vial2mLHolder", 6, 8) + "</PlateSetup>";
        }

        /// <summary>
        /// Connects to the system the connect information names: an Options document with SystemName and
        /// Instruments/Instrument (type#serial) entries, each one a module on the network.
        /// </summary>
        public void Initialize(string connectInfo)
        {
            if (string.IsNullOrEmpty(connectInfo))
                throw new ArgumentException("No system named.", "connectInfo");
            var options = new XmlDocument();
            options.LoadXml(connectInfo);
            XmlNode name = options.SelectSingleNode("/Options/SystemName");
            string[] instruments = options.SelectNodes("/Options/Instruments/Instrument").Cast<XmlNode>().Select(n => n.InnerText).ToArray();
            string missing = instruments.FirstOrDefault(i => !NetworkInstruments.Contains(i));
            if (missing != null)
                throw new ArgumentException("No module " + missing + " on the network.", "connectInfo");
            m_SystemName = name != null ? name.InnerText : "LCSystem";
            m_Instruments = instruments;
            m_State = SystemState.Ready;
        }

        private void CheckInitialized()
        {
            if (m_Instruments == null)
                throw new InvalidOperationException("The system client is not initialized.");
        }

        private static string TypeOf(string instrument)
        {
            return instrument.Substring(0, instrument.IndexOf('#'));
        }

        private static bool IsDetector(string type)
        {
            return type != "ACQ-BSM" && type != "ACQ-SM";
        }

        public string Configuration
        {
            get
            {
                CheckInitialized();
                var xml = new StringBuilder("<Configuration><System Name=\"" + m_SystemName + "\">");
                foreach (string instrument in m_Instruments)
                    xml.AppendFormat("<Instrument Type=\"{0}\" SerialNumber=\"{1}\" />", TypeOf(instrument), instrument.Substring(instrument.IndexOf('#') + 1));
                return xml.Append("</System></Configuration>").ToString();
            }
        }

        public string Errors
        {
            get { CheckInitialized(); return "<Errors />"; }
        }

        public string StatusDetail
        {
            get
            {
                CheckInitialized();
                SystemState state = CurrentState;
                var xml = new StringBuilder("<StatusDetail><State>" + state + "</State>");
                foreach (string type in m_Instruments.Select(TypeOf))
                {
                    xml.AppendFormat("<Module Type=\"{0}\"><State>{1}</State>", type, state);
                    if (type == "ACQ-BSM")
                        xml.AppendFormat("<Flow On=\"{0}\">{1}</Flow>", m_FlowOn ? 1 : 0, m_FlowOn ? "0.5" : "0");
                    if (IsDetector(type))
                        xml.AppendFormat("<Lamp>{0}</Lamp>", m_LampOn ? "On" : "Off");
                    xml.Append("</Module>");
                }
                return xml.Append("</StatusDetail>").ToString();
            }
        }

        /// <summary>The plate types the sample manager takes.</summary>
        public string SupportedPlates
        {
            get { CheckInitialized(); return "<SupportedPlates>" + PlateXml(0, "ANSI-48Vial2mLHolder", 6, 8) + PlateXml(0, "ANSI-96Well", 8, 12) + "</SupportedPlates>"; }
        }

        private static string PlateXml(int position, string name, int rows, int columns)
        {
            return string.Format(CultureInfo.InvariantCulture, "<Plate><Position>{0}</Position><PlateDef><Name>{1}</Name><Rows>{2}</Rows><Columns>{3}</Columns></PlateDef></Plate>",
                position, name, rows, columns);
        }

        public string PlateSetup { get; set; }

        /// <summary>A run ends by itself when its run time has passed.</summary>
        private SystemState CurrentState
        {
            get
            {
                if (m_State == SystemState.Acquiring && (DateTime.Now - m_RunStart).TotalMinutes >= m_RunTime)
                    m_State = SystemState.Ready;
                return m_State;
            }
        }

        public void GetState(out SystemState state, out int errorCount)
        {
            CheckInitialized();
            state = CurrentState;
            errorCount = 0;
        }

        /// <summary>The modules on the network the machine is on.</summary>
        public string[] GetInstruments(string machineName)
        {
            return (string[])NetworkInstruments.Clone();
        }

        /// <summary>The channels the method enables.</summary>
        public string GetChannels(string method)
        {
            CheckInitialized();
            var xml = new StringBuilder("<Channels>");
            foreach (Channel channel in ChannelsOf(method))
                xml.AppendFormat(CultureInfo.InvariantCulture, "<Channel Id=\"{0}\" Name=\"{1}\" DataType=\"{2}\" SamplingRate=\"{3}\" YUnit=\"{4}\" />",
                    channel.Id, channel.Name, channel.IsSpectrum ? "Spectrum2D" : "Chromatogram2D", channel.Rate, channel.YUnit);
            return xml.Append("</Channels>").ToString();
        }

        private List<Channel> ChannelsOf(string method)
        {
            var doc = new XmlDocument();
            doc.LoadXml(method);
            var channels = new List<Channel>();
            foreach (XmlElement section in doc.DocumentElement.ChildNodes.OfType<XmlElement>())
            {
                string type = section.GetAttribute("Type");
                if (!m_Instruments.Any(i => TypeOf(i) == type))
                    continue;
                List<XmlElement> elements = section.ChildNodes.OfType<XmlElement>().ToList();
                foreach (XmlElement element in elements.Where(e => string.Equals(e.GetAttribute("Enabled"), "true", StringComparison.OrdinalIgnoreCase)))
                {
                    var channel = new Channel
                    {
                        Id = type + "-" + (elements.IndexOf(element) + 1),
                        Name = type.Substring(type.IndexOf('-') + 1) + " " + element.Name,
                        Rate = Number(element, "SamplingRate", 1),
                        YUnit = type == "ACQ-FLR" ? "EU" : "AU",
                        IsSpectrum = element.HasAttribute("Wavelength2"),
                        ZStart = Number(element, "Wavelength", 0),
                        ZEnd = Number(element, "Wavelength2", 0),
                        ZStep = Number(element, "Resolution", 1)
                    };
                    channels.Add(channel);
                }
            }
            return channels;
        }

        private static double Number(XmlElement element, string attribute, double missing)
        {
            return element.HasAttribute(attribute) ? double.Parse(element.GetAttribute(attribute), CultureInfo.InvariantCulture) : missing;
        }

        /// <summary>Sets the method up for the next run; its channels start over with their header.</summary>
        public void SetupMethod(string method)
        {
            CheckInitialized();
            m_Channels = ChannelsOf(method);
        }

        /// <summary>Starts a run of the set-up method; the run information gives its run time (/RunInformation/Injection/RunTime, minutes).</summary>
        public void Run(string method, string runInformation)
        {
            CheckInitialized();
            var doc = new XmlDocument();
            doc.LoadXml(runInformation);
            m_RunTime = double.Parse(doc.SelectSingleNode("/RunInformation/Injection/RunTime").InnerText, CultureInfo.InvariantCulture);
            m_RunStart = DateTime.Now;
            m_State = SystemState.Acquiring;
            foreach (Channel channel in m_Channels)
            {
                channel.RunStart = m_RunStart;
                channel.RunTime = m_RunTime;
            }
        }

        public void StartSampleList(string name, string description, string user)
        {
            CheckInitialized();
        }

        public void EndSampleList()
        {
            CheckInitialized();
        }

        /// <summary>Ends the run now.</summary>
        public void Stop()
        {
            CheckInitialized();
            if (CurrentState == SystemState.Acquiring)
            {
                m_RunTime = (DateTime.Now - m_RunStart).TotalMinutes;
                foreach (Channel channel in m_Channels.Where(c => c.RunStart == m_RunStart))
                    channel.RunTime = m_RunTime;
            }
            m_State = SystemState.Ready;
        }

        public void Reset()
        {
            Stop();
        }

        public void LaunchConsole()
        {
            throw new InvalidOperationException("The simulated system has no console.");
        }

        /// <summary>
        /// The data of a channel of the set-up method since the last call: its header on the first call,
        /// then the points (or spectra) due since the run started, up to the run's end; samples is the
        /// number of bytes.
        /// </summary>
        public void GetData(string channelId, out int samples, out byte[] buffer)
        {
            CheckInitialized();
            Channel channel = m_Channels.FirstOrDefault(c => c.Id == channelId);
            if (channel == null)
                throw new ArgumentException("No channel " + channelId + " in the set-up method.", "channelId");
            if (channel.Sent < 0)
            {
                buffer = channel.Header();
                channel.Sent = 0;
            }
            else
            {
                double minutes = channel.RunStart == null ? 0 : Math.Min((DateTime.Now - channel.RunStart.Value).TotalMinutes, channel.RunTime);
                int due = (int)(minutes * 60 * channel.Rate);
                buffer = channel.Points(channel.Sent, due);
                channel.Sent = Math.Max(channel.Sent, due);
            }
            samples = buffer.Length;
        }

        public string MethodDifferences(string method1, string method2)
        {
            CheckInitialized();
            return method1 == method2 ? "<Differences />" : "<Differences><Difference /></Differences>";
        }

        public string PrintMethod(string method, PrintFormat format)
        {
            CheckInitialized();
            var text = new StringBuilder();
            text.Append(format == PrintFormat.html ? "<html><body><pre>" : string.Empty);
            text.Append(System.Security.SecurityElement.Escape(method));
            text.Append(format == PrintFormat.html ? "</pre></body></html>" : string.Empty);
            return text.ToString();
        }

        public void SetLamp(bool on)
        {
            CheckInitialized();
            m_LampOn = on;
        }

        public void FlowRate(bool on)
        {
            CheckInitialized();
            m_FlowOn = on;
        }

        /// <summary>
        /// A channel of the set-up method, the run it acquires in (none before the run starts) and how many
        /// of its points were handed out (-1: not even the header).
        /// </summary>
        private class Channel
        {
            public string Id;
            public string Name;
            public double Rate;
            public string YUnit;
            public bool IsSpectrum;
            public double ZStart;
            public double ZEnd;
            public double ZStep;
            public int Sent = -1;
            public DateTime? RunStart;
            public double RunTime;

            private int ZCount
            {
                get { return IsSpectrum ? (int)Math.Round((ZEnd - ZStart) / ZStep) + 1 : 0; }
            }

            public byte[] Header()
            {
                var header = new byte[64];
                BitConverter.GetBytes((ushort)(IsSpectrum ? 3 : 1)).CopyTo(header, 0);
                BitConverter.GetBytes((ushort)64).CopyTo(header, 2);
                Encoding.ASCII.GetBytes(YUnit).CopyTo(header, 4);
                Encoding.ASCII.GetBytes("min").CopyTo(header, 20);
                BitConverter.GetBytes((float)ZStart).CopyTo(header, 36);
                BitConverter.GetBytes((float)ZEnd).CopyTo(header, 40);
                BitConverter.GetBytes((float)ZStep).CopyTo(header, 44);
                BitConverter.GetBytes((ushort)ZCount).CopyTo(header, 48);
                return header;
            }

            /// <summary>
            /// Points from..to-1: a peak in the middle of the run; a spectrum is an emission band in the
            /// middle of its range, as high as the peak at its time.
            /// </summary>
            public byte[] Points(int from, int to)
            {
                var values = new List<float>();
                for (int i = from; i < to; i++)
                {
                    double minutes = i / Rate / 60;
                    double peak = 0.001 + 0.5 * Math.Exp(-Math.Pow((minutes - RunTime / 2) / (RunTime / 8), 2));
                    if (!IsSpectrum)
                    {
                        values.Add((float)peak);
                        continue;
                    }
                    values.Add((float)minutes);
                    for (int z = 0; z < ZCount; z++)
                        values.Add((float)(peak * Math.Exp(-Math.Pow((z * ZStep - (ZEnd - ZStart) / 2) / ((ZEnd - ZStart) / 5), 2))));
                }
                var bytes = new byte[values.Count * 4];
                for (int i = 0; i < values.Count; i++)
                    BitConverter.GetBytes(values[i]).CopyTo(bytes, i * 4);
                return bytes;
            }
        }
    }
}
