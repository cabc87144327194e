using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.XPath;
using Mivotor.Chromeleon.Common.Symbols.Implementation;
using Mivotor.Chromeleon.Instruments.Server.Bridge;
using Mivotor.Chromeleon.Common.Symbols.Interfaces;
using Mivotor.Chromeleon.InstrumentMethod.Interfaces;

namespace Mivotor.Chromeleon.Instruments.Server
{
    /// <summary>
    /// This class compiles Chromeleon 7 instrument methods to bytecode that can be understood
    /// by pre-Chromeleon 7 instrument servers.
    /// </summary>
    /// <remarks>
    /// The class is constructed using the
    /// instrument and the user task method. Different symbol tables can be passed. If none is passed, the current
    /// symbol table of the instrument is used.
    /// After construction, Compile() must be called once, after which the compiled method can be retrieved using the
    /// CompiledMethod property.
    /// </remarks>
    internal class InstrumentMethodCompiler
    {
        private readonly string m_InstrumentName;
        private readonly ISymbolTable m_SymbolTable;
        // cumulative, updated across multiple Compile() calls.
        private readonly IList<InstrumentServerMessage> m_CumulativeErrorsAndWarnings;
        private readonly IMethod m_Method;

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="instrument">The instrument to which to compile</param>
        /// <param name="method">The method to compile</param>
        public InstrumentMethodCompiler(IInstrumentStatus instrument, IMethod method)
            : this(instrument, method, null)
        {
        }

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="instrument">The instrument to which to compile</param>
        /// <param name="method">The method to compile</param>
        /// <param name="symbolTable">The symbol table that should be compiled against (if null, instrument's 
        /// symbol table is used). To obtain a symbol table, call the static method CreateSymbolTable.</param>
        public InstrumentMethodCompiler(IInstrumentStatus instrument, IMethod method, ISymbolTable symbolTable)
        {
            if (instrument == null)
            {
                throw new ArgumentNullException("instrument");
            }
            if (method == null)
            {
                throw new ArgumentNullException("method");
            }
            m_Method = method;

            m_InstrumentName = instrument.Name;
            // When no table is given, the instrument's table is built now, at construction.
            m_SymbolTable = symbolTable ?? CreateSymbolTable(instrument);
            m_CumulativeErrorsAndWarnings = new List<InstrumentServerMessage>();
        }

        /// <summary>
        /// Constructs a symbol table from an instrument.
        /// </summary>
        /// <param name="instrument">The instrument</param>
        /// <returns>The instrument's symbol table</returns>
        public static ISymbolTable CreateSymbolTable(IInstrumentStatus instrument)
        {
            if (instrument == null)
            {
                throw new ArgumentNullException("instrument");
            }
            IXPathNavigable symbols = instrument.InternalSymbolsWithPropertyValues();
            XPathNavigator navigator = symbols.CreateNavigator();
            navigator.MoveToFirstChild();
            return XmlSymbolTable.GetSymbolTable(navigator).RootSymbol;
        }

        private void AddMessage(AuditLevel level, string messageText, string location, string device)
        {
            // Each entry becomes a ReadyCheckResult message. Location and device are attached only
            // when supplied.
            var message = new InstrumentServerMessage("ReadyCheckResult");
            message.SetParameter("Level", ConvertEnum.ToChromeleon6(level));
            message.SetParameter("Message", messageText);
            if (location != null)
            {
                message.SetParameter("SourcePositionId", location);
            }
            if (device != null)
            {
                message.SetParameter("Device", device);
            }
            m_CumulativeErrorsAndWarnings.Add(message);
        }

        private InstrumentServerMessage CreateMessageForCompiledMethod(InstrumentMethodCodeGenerator codeGenerator, InstrumentMethodTreeWalker treeWalker)
        {
            // The message sent to the instrument server contains:
            // -- optional start and end time
            // -- kind/type of method
            // -- offsets of timetables and third party data
            // -- generated code
            var result = new InstrumentServerMessage();
            // Start and end times are sent only when the method contains time marks.
            if (treeWalker.HasTimeMarks)
            {
                result.SetParameter("StartTime", treeWalker.StartTime);
                result.SetParameter("EndTime", treeWalker.EndTime);
            }
            result.Instrument = m_InstrumentName;
            result.SetParameter("Kind", ConvertEnum.ToUnmanagedValue(MethodKind(m_Method.Type) ));
            // These offsets are byte positions within the payload returned by Code().
            if (treeWalker.TimetableOffset != null)
            {
                result.SetParameter("Timetables", treeWalker.TimetableOffset.Value);
            }
            if (treeWalker.ThirdPartyDataOffset != null)
            {
                result.SetParameter("ThirdPartyData", treeWalker.ThirdPartyDataOffset.Value);
            }

            // Code() throws if any label was left undefined, which leaves Compile as an exception
            // rather than as a compile error.
            result.SetPayload(codeGenerator.Code());
            return result;
        }

        internal static ProgramKind MethodKind(MethodType type)
        {
            switch (type)
            {
                case MethodType.UserTask:
                case MethodType.ImportedUserTask:
                    return ProgramKind.UserTask;

                case MethodType.SystemTask:
                    return ProgramKind.SystemTask;

                case MethodType.StatusCheck:
                    return ProgramKind.StatusCheckTask;

                case MethodType.InitializationMethod:
                    return ProgramKind.InitializationMethod;

                // Unlisted method types map to Unknown instead of failing.
                default:
                    return ProgramKind.Unknown;
            }
        }

        /// <summary>
        /// Compiles the method passed to the constructor.
        /// </summary>
        public void Compile(PreflightType preflightType)
        {
            // Must come before the tree walk so that symbols in the method resolve against this
            // table.
            m_Method.SymbolTable = m_SymbolTable;

            // Read custom variables into symbol table.
            if (!string.IsNullOrEmpty(CustomVariablesXml))
            {
                // Custom variables are loaded into the table before compiling so the walk can
                // resolve them.
                m_SymbolTable.XmlSymbolTable.CustomVariables.ReadPropertiesFromXml(CustomVariablesXml);
            }

            using (var code = new InstrumentMethodCodeGenerator())
            {
                var treeWalker = new InstrumentMethodTreeWalker(code, preflightType);
                // Errors and warnings both go into the cumulative list. Only the walker's
                // HasErrors decides whether compilation failed.
                treeWalker.OnError = (AuditLevel auditLevel, string message, string location, string device) =>
                {
                    AddMessage(auditLevel, message, location, device);
                };
                treeWalker.Compile(m_Method);
                if (treeWalker.HasErrors)
                {
                    // HasErrors is only ever set here, never cleared, so it stays true for later
                    // Compile calls on this instance.
                    HasErrors = true;
                    // Clears any earlier result so that a failed compile never leaves a stale
                    // method behind.
                    CompiledMethod = null;
                }
                else
                {
                    // Built inside the using block because Code() reads the generator's stream,
                    // which Dispose releases.
                    CompiledMethod = CreateMessageForCompiledMethod(code, treeWalker);
                }
            }
        }

        /// <summary>
        /// The custom variables as an Xml string. If not empty, the custom variables will be set in the compiler.
        /// </summary>
        public string CustomVariablesXml
        {
            get;
            set;
        }

        /// <summary>
        /// Retrieve bytecode and meta information when compilation succeeded
        /// </summary>
        public InstrumentServerMessage CompiledMethod { get; private set; }

        /// <summary>
        /// Will be true if the method had an error
        /// </summary>
        public bool HasErrors { get; private set; }

        /// <summary>
        /// Returns cumulative list of errors and warnings from compilation
        /// </summary>
        public IEnumerable<InstrumentServerMessage> CumulativeErrorsAndWarnings()
        {
            // Returns the live list, so later Compile calls extend what callers already hold.
            return m_CumulativeErrorsAndWarnings;
        }
    }
}
