// Stands in for the instrument vendor's LC system client (Talrelor.ACQUITY.InstrumentSystemClient): a
// simulated LC system reached without a network. It keeps its state (idle/running, lamp, plate setup,
// method), answers the queries with XML and produces detector data while a run is going on.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;

namespace Talrelor.ACQUITY
{
    public enum SystemState
    {
        Unknown,
        Initializing,
        Ready,
        Acquiring,
        Fault
    }

    public enum PrintFormat
    {
        text,
        html
    }

    public class InstrumentSystemClient
    {
        private bool m_Initialized;
        private bool m_LampOn = true;
        private bool m_FlowOn = true;
        private SystemState m_State = SystemState.Unknown;
        private string m_Method = string.Empty;
        private DateTime m_RunStart;
        private readonly Dictionary<string, int> m_SentPoints = new Dictionary<string, int>();

        public InstrumentSystemClient()
        {
            PlateSetup = "<PlateSetup><Plate Position=\"1\" Type=\"ANSI-48Vial2mLHolder\" /><Plate Position=\"2\" Type=\"ANSI-48Vial2mLHolder\" /></PlateSetup>";
        }

        /// <summary>Connects to the system named by the connect information (the system's name).</summary>
        public void Initialize(string connectInfo)
        {
            if (string.IsNullOrEmpty(connectInfo))
                throw new ArgumentException("No system name given.", "connectInfo");
            m_Initialized = true;
            m_State = SystemState.Ready;
        }

        private void CheckInitialized()
        {
            if (!m_Initialized)
                throw new InvalidOperationException("The system client is not initialized.");
        }

        public string Configuration
        {
            get
            {
                CheckInitialized();
                return "<Configuration><System Name=\"SimulatedSystem\"><Instrument Type=\"ACQ-BSM\" SerialNumber=\"SIM-BSM-1\" />" +
                       "<Instrument Type=\"ACQ-SM\" SerialNumber=\"SIM-SM-1\" /><Instrument Type=\"ACQ-TUV\" SerialNumber=\"SIM-TUV-1\" /></System></Configuration>";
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
                return string.Format(CultureInfo.InvariantCulture,
                    "<StatusDetail><State>{0}</State><Module Type=\"ACQ-BSM\"><State>{0}</State><Flow On=\"{2}\">{3}</Flow></Module>" +
                    "<Module Type=\"ACQ-SM\"><State>{0}</State></Module><Module Type=\"ACQ-TUV\"><State>{0}</State><Lamp>{1}</Lamp></Module></StatusDetail>",
                    CurrentState, m_LampOn ? "On" : "Off", m_FlowOn ? 1 : 0, m_FlowOn ? "0.5" : "0");
            }
        }

        public string SupportedPlates
        {
            get { CheckInitialized(); return "<SupportedPlates><Plate Type=\"ANSI-48Vial2mLHolder\" Rows=\"6\" Columns=\"8\" /></SupportedPlates>"; }
        }

        public string PlateSetup { get; set; }

        private SystemState CurrentState
        {
            get
            {
                if (m_State == SystemState.Acquiring && m_RunTime > 0 && (DateTime.Now - m_RunStart).TotalMinutes >= m_RunTime)
                    m_State = SystemState.Ready;
                return m_State;
            }
        }

        private double m_RunTime;

        public void GetState(out SystemState state, out int errorCount)
        {
            CheckInitialized();
            state = CurrentState;
            errorCount = 0;
        }

        public string[] GetInstruments(string filter)
        {
            CheckInitialized();
            return new[] { "ACQ-BSM#SIM-BSM-1", "ACQ-SM#SIM-SM-1", "ACQ-TUV#SIM-TUV-1" };
        }

        public string GetChannels(string instrument)
        {
            CheckInitialized();
            return "<Channels><Channel Id=\"" + instrument + "-1\" Name=\"" + instrument + " Ch1\" DataType=\"Chromatogram2D\" SamplingRate=\"10\" YUnit=\"AU\" /></Channels>";
        }

        public void SetupMethod(string method)
        {
            CheckInitialized();
            m_Method = method ?? string.Empty;
        }

        /// <summary>Starts a run; the run information gives its run time (/RunInformation/Injection/RunTime, minutes).</summary>
        public void Run(string sampleInformation, string runInformation)
        {
            CheckInitialized();
            m_RunTime = 0;
            int start = runInformation == null ? -1 : runInformation.IndexOf("<RunTime>", StringComparison.Ordinal);
            if (start >= 0)
            {
                start += "<RunTime>".Length;
                int end = runInformation.IndexOf("</RunTime>", start, StringComparison.Ordinal);
                double.TryParse(runInformation.Substring(start, end - start), NumberStyles.Float, CultureInfo.InvariantCulture, out m_RunTime);
            }
            m_SentPoints.Clear();
            m_RunStart = DateTime.Now;
            m_State = SystemState.Acquiring;
        }

        public void StartSampleList(string name, string description, string user)
        {
            CheckInitialized();
        }

        public void EndSampleList()
        {
            CheckInitialized();
        }

        public void Stop()
        {
            CheckInitialized();
            m_State = SystemState.Ready;
        }

        public void Reset()
        {
            CheckInitialized();
            m_State = SystemState.Ready;
        }

        public void LaunchConsole()
        {
            throw new InvalidOperationException("The simulated system has no console.");
        }

        /// <summary>
        /// The data produced since the last call for the channel: first its 64-byte header (type 1,
        /// Y unit AU, X unit min), then 4-byte little-endian floats (AU), 10 a second.
        /// </summary>
        public void GetData(string channel, out int samples, out byte[] buffer)
        {
            CheckInitialized();
            int sent;
            if (!m_SentPoints.TryGetValue(channel, out sent))
            {
                buffer = new byte[64];
                BitConverter.GetBytes((ushort)1).CopyTo(buffer, 0);
                BitConverter.GetBytes((ushort)64).CopyTo(buffer, 2);
                Encoding.ASCII.GetBytes("AU").CopyTo(buffer, 4);
                Encoding.ASCII.GetBytes("min").CopyTo(buffer, 20);
                samples = buffer.Length;
                m_SentPoints[channel] = 0;
                return;
            }
            int due = m_State == SystemState.Acquiring ? (int)((DateTime.Now - m_RunStart).TotalSeconds * 10) : sent;
            int count = Math.Max(0, due - sent);
            buffer = new byte[count * 4];
            for (int i = 0; i < count; i++)
            {
                float value = (float)(0.001 + 0.5 * Math.Exp(-Math.Pow((sent + i - 300) / 40.0, 2)));
                BitConverter.GetBytes(value).CopyTo(buffer, i * 4);
            }
            samples = buffer.Length;
            m_SentPoints[channel] = due;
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
    }
}
