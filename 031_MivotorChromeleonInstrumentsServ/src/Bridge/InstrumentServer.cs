// The bridge to the real-time kernel: the kernel's store (its configuration: the instruments, their symbols and
// property values), read through the kernel's "Store" pipe. Attaching to the store starts the kernel program
// (Mivotor.Chromeleon.Kernel.exe beside this assembly) when none answers.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Text;
using System.Threading;
using System.Xml;
using System.Xml.XPath;

namespace Mivotor.Chromeleon.Instruments.Server.Bridge
{
    public class InstrumentServer
    {
        /// <summary>The mutex that guards the configuration while it is read or changed.</summary>
        public const string ConfigurationMutexName = "Chromeleon.RealTimeKernel.Configuration";

        /// <summary>The event that tells the kernel to end.</summary>
        public const string ShutdownEventName = "Chromeleon.RealTimeKernel.Shutdown";

        /// <summary>The pipe the kernel answers questions on its store.</summary>
        public const string StorePipeId = "Store";

        /// <summary>The name of the kernel program.</summary>
        public const string KernelProgram = "Mivotor.Chromeleon.Kernel.exe";

        private const int ConnectTimeout = 2000;
        private const int StartTimeout = 30000;
        private const int AnswerTimeout = 60000;

        private static readonly object s_Lock = new object();
        private static InstrumentServerPipe s_Store;
        private static Mutex s_ConfigurationMutex;

        /// <summary>Attaches to the kernel's store (starting the kernel where none answers).</summary>
        public static void InitializeSharedMemory()
        {
            lock (s_Lock)
            {
                if (s_Store != null)
                    return;
                var store = new InstrumentServerPipe(StorePipeId);
                if (!store.ConnectClientSide(PipeDirection.InOut, PipeMode.Message, ConnectTimeout))
                {
                    if (!StartKernel() || !store.ConnectClientSide(PipeDirection.InOut, PipeMode.Message, StartTimeout))
                        throw new InvalidOperationException("The real-time kernel does not answer (pipe folder " + InstrumentServerPipe.Folder + ").");
                }
                s_Store = store;
                s_ConfigurationMutex = new Mutex(false, ConfigurationMutexName);
            }
        }

        /// <summary>Lets go of the kernel's store.</summary>
        public static void DetachSharedMemory()
        {
            lock (s_Lock)
            {
                if (s_Store != null)
                {
                    s_Store.Dispose();
                    s_Store = null;
                }
                if (s_ConfigurationMutex != null)
                {
                    s_ConfigurationMutex.Close();
                    s_ConfigurationMutex = null;
                }
            }
        }

        private static bool StartKernel()
        {
            string program = Path.Combine(Path.GetDirectoryName(typeof(InstrumentServer).Assembly.Location) ?? ".", KernelProgram);
            if (!File.Exists(program))
                return false;
            bool mono = Type.GetType("Mono.Runtime") != null;
            var start = new ProcessStartInfo(mono ? "mono" : program, mono ? "\"" + program + "\"" : string.Empty) { UseShellExecute = false };
            Process.Start(start);
            return true;
        }

        /// <summary>Asks the store; the answer is the message of the given type.</summary>
        internal static InstrumentServerMessage Ask(InstrumentServerMessage question, string answerType)
        {
            lock (s_Lock)
            {
                if (s_Store == null)
                    throw new InvalidOperationException("The kernel's store is not attached.");
                s_Store.Send(question);
                InstrumentServerMessage answer = s_Store.Receive(AnswerTimeout);
                if (answer == null)
                    throw new TimeoutException("The real-time kernel does not answer " + question.Type + ".");
                if (answer.Type != answerType)
                    throw new InvalidOperationException("The real-time kernel answers " + question.Type + " with " + answer);
                return answer;
            }
        }

        private static InstrumentServerMessage Configuration()
        {
            return Ask(new InstrumentServerMessage("GetConfiguration"), "Configuration");
        }

        /// <summary>The number of instrument slots of the configuration.</summary>
        public int InstrumentCount
        {
            get { return Configuration().ParameterValue("InstrumentCount", 0); }
        }

        /// <summary>Counts every change of the configuration.</summary>
        public int ConfigurationChangeCount
        {
            get { return Configuration().ParameterValue("ConfigurationChangeCount", 0); }
        }

        /// <summary>Counts every change of an instrument's symbols.</summary>
        public int SymbolTableUpdateCount
        {
            get { return Configuration().ParameterValue("SymbolTableUpdateCount", 0); }
        }

        /// <summary>The instrument of a slot (its name is empty where the slot is free).</summary>
        public Instrument GetInstrument(int index)
        {
            InstrumentServerMessage configuration = Configuration();
            if (index < 0 || index >= configuration.ParameterValue("InstrumentCount", 0))
                return null;
            return new Instrument(index, configuration.ParameterValue("Instrument" + index.ToString(CultureInfo.InvariantCulture)) ?? string.Empty);
        }
    }

    /// <summary>An instrument of the kernel's store.</summary>
    public class Instrument
    {
        private readonly int m_Index;

        internal Instrument(int index, string name)
        {
            m_Index = index;
            Name = name;
        }

        public string Name { get; private set; }

        private InstrumentServerMessage Question(string type)
        {
            var question = new InstrumentServerMessage(type, Name);
            question.SetParameter("Index", m_Index);
            return question;
        }

        /// <summary>The current values of the instrument's properties, by path.</summary>
        public Dictionary<string, string> PropertyValues
        {
            get
            {
                InstrumentServerMessage answer = InstrumentServer.Ask(Question("GetPropertyValues"), "PropertyValues");
                var values = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
                foreach (string name in answer.ParameterNames)
                    values[name] = answer.ParameterValue(name);
                return values;
            }
        }

        /// <summary>The instrument's symbols as a document: a Symbols element with the system and the devices.</summary>
        public IXPathNavigable XmlSymbolTable
        {
            get
            {
                InstrumentServerMessage answer = InstrumentServer.Ask(Question("GetSymbols"), "Symbols");
                var document = new XmlDocument();
                document.LoadXml(Encoding.UTF8.GetString(answer.Payload()));
                return document;
            }
        }
    }
}
