/*
 * Compiles an instrument method's syntax tree into output emitted through an
 * InstrumentMethodCodeGenerator. Compile walks the method's child nodes recursively, sends each
 * node to a handler chosen by its node type, and leaves value expressions to an
 * ExpressionTreeWalker that shares the same generator and reports its messages back here. Control
 * constructs (wait, while, if, trigger, virtual channel, online extract) are laid out as labels
 * and jumps. Time steps and gradient properties build up time marks and per-device timetables,
 * which Compile emits after the main code and its end marker, followed by third-party method data.
 * The handlers share the current node (used to locate error messages), the line counter, the
 * current stage and the trigger or hysteresis context, and each problem found is raised through
 * OnError and sets HasErrors.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using System.Linq;
using Mivotor.Chromeleon.Data.Common;
using Mivotor.Chromeleon.InstrumentMethod.Interfaces;
using Mivotor.Chromeleon.Common.DataTypes;
using Mivotor.Chromeleon.Common.Symbols.Interfaces;
using Mivotor.Chromeleon.Common.Symbols.Implementation;
using Mivotor.Chromeleon.Common.Symbols.Expressions;
using CommonSymbolsXml = Mivotor.Chromeleon.Common.Symbols.Xml;

namespace Mivotor.Chromeleon.Instruments.Server
{
    /// <summary>
    /// Compile resets only the line counter and the method. Time marks, timetables, stage names and
    /// the error flag keep their values from one call to the next.
    /// </summary>
    internal class InstrumentMethodTreeWalker
    {
        /// <summary>
        /// Callback signature used both by OnError and by the expression walker's reports. The
        /// location is the current node's id as text and the device is the path of the nearest
        /// device symbol; either may be null.
        /// </summary>
        public delegate void MessageCallback(AuditLevel auditLevel, string message, string location, string device);

        private InstrumentMethodCodeGenerator m_CodeGenerator;
        private MessageCallback m_OnError;
        private bool m_HasErrors;

        /// <summary>
        /// One timetable per device. Entries are created on demand by GetTimetable while gradient
        /// steps are processed, and they are emitted as a block once the main code is done.
        /// </summary>
        private IDictionary<IDevice, InstrumentMethodTimetable> m_Timetables =
            new Dictionary<IDevice, InstrumentMethodTimetable>();

        private IMethod m_Method;
        /// <summary>
        /// Stays false until the first time step that is not the initial one. Until then, gradient
        /// properties compile as plain assignments.
        /// </summary>
        private bool m_HasTimeMarks;
        /// <summary>
        /// Ticks of the first non-initial time step. It never changes after that step is seen.
        /// </summary>
        private int m_StartTime;
        /// <summary>
        /// Latest emitted time in ticks. ProcessGradientProperty may raise it by one tick beyond
        /// the latest time step so that two entries for the same symbol land at different times.
        /// </summary>
        private int m_EndTime;
        /// <summary>
        /// Latest time step as written by the user. Ordering checks use this value, so the one-tick
        /// bumps added to m_EndTime do not make a later step at the same written time look out of
        /// order.
        /// </summary>
        private int m_EndTimeForChecks;
        /// <summary>
        /// Stays null when the method has no gradient entries, because timetables are then not
        /// emitted at all.
        /// </summary>
        private long? m_TimetableOffset;
        /// <summary>
        /// Node whose handler is running. Errors use it for their location and device, and each
        /// expression context is built with it.
        /// </summary>
        private ISyntaxNode m_currentNode;
        /// <summary>
        /// Set by a stage node and used up by the next time step, which emits the stage change once
        /// and then clears it.
        /// </summary>
        private string m_CurrentStageInternalName;
        private string m_CurrentStageDisplayName;
        /// <summary>
        /// Non-null only while a trigger condition is being compiled. ProcessExpression passes it
        /// into every expression context created during that time.
        /// </summary>
        private double? m_Hysteresis;
        /// <summary>
        /// Counts how many trigger bodies are currently open. A value above zero when a new trigger
        /// starts means the triggers are nested, which is reported as an error.
        /// </summary>
        private int m_TriggerNesting;
        /// <summary>
        /// Hysteresis is stored as a fraction from 0 to 1. The user writes it as a percentage.
        /// </summary>
        public const double TriggerDefaultHysteresis = 0.0;
        public const double TriggerDefaultDelay = 0.0;
        public const bool TriggerDefaultAllowImmediateExecution = true;
        /// <summary>
        /// Next line number to emit. It increases once for each visible node and once for each
        /// block end line.
        /// </summary>
        private int m_LineNo;
        private bool m_ProcessingVirtualChannelFormula = false;
        private long? m_3rdPartyDataOffset;
        /// <summary>
        /// Label of the virtual channel formula loop while its formula is being compiled, otherwise
        /// null. It goes into the expression context so the formula code can refer to its own
        /// cycle.
        /// </summary>
        private object m_VirtualChannelCycleLocation;
        private object m_OnlineExtractCycleLocation;
        private ExpressionTreeWalker m_ExpressionTreeWalker;
        
        /// <summary>
        /// The expression walker writes into the same generator, so expression code and statement
        /// code are interleaved in emit order. Its reports go through ReportMessage and its symbol
        /// lookups through the overridable GetSymbolReference.
        /// </summary>
        public InstrumentMethodTreeWalker(InstrumentMethodCodeGenerator codeGenerator, PreflightType preflightType)
        {
            m_CodeGenerator = codeGenerator;
            m_ExpressionTreeWalker = new ExpressionTreeWalker(codeGenerator, ReportMessage, GetSymbolReference, preflightType);
        }

        public void Compile(IMethod method)
        {
            // Line numbers restart at 0 for each compiled method.
            m_LineNo = 0;
            m_Method = method;
            m_ExpressionTreeWalker.Method = method;
            ProcessChildNodes(method);
            // Marks the end of the main program. Timetables and third-party data are appended
            // after it at offsets that the generator returns.
            m_CodeGenerator.EmitEnd();
            if (m_Timetables.Count > 0)
            {
                // The returned offset is exposed through TimetableOffset so callers can locate the
                // timetable block.
                m_TimetableOffset = m_CodeGenerator.EmitTimetables(m_Timetables.Values);
                m_CodeGenerator.EmitEnd();
            }

            // Runs for every method, whether or not it has timetables.
            m_3rdPartyDataOffset = m_CodeGenerator.Emit3rdPartyData(m_Method.MethodData);
        }

        public MessageCallback OnError
        {
            get { return m_OnError; }
            set { m_OnError = value; }
        }

        public bool HasErrors
        {
            get { return m_HasErrors; }
        }

        public bool HasTimeMarks
        {
            get { return m_HasTimeMarks; }
        }

        public int StartTime
        {
            get { return m_StartTime; }
        }

        public int EndTime
        {
            get { return m_EndTime; }
        }

        public long? TimetableOffset
        {
            get { return m_TimetableOffset; }
        }
        internal int TriggerNesting
        {
            get  { return m_TriggerNesting; }
        }

        public long? ThirdPartyDataOffset
        {
            get { return m_3rdPartyDataOffset; }
        }

        /// <summary>
        /// Handles each child node in order and emits a line number and node id for every node
        /// shown in the editor. Because handlers call back into this method, nested blocks are
        /// walked depth first. When the loop ends, or when a handler throws, the current node is
        /// set back to the parent.
        /// </summary>
        private void ProcessChildNodes(ISyntaxNode parent)
        {
            try
            {
                foreach (var node in parent.Children)
                {
                    // Set before anything is emitted so that errors raised while handling this
                    // node point at it.
                    m_currentNode = node;

                    if (node.IsVisibleInEditor())
                    {
                        // The line number goes out before the node id. Both come before the node's
                        // own code, so that code is attributed to this editor line.
                        EmitAndIncrementLineNumber();
                        EmitLineReference(node);
                    }

                    if (node is ICommandStepNode)
                    {
                        ProcessCommand(node as ICommandStepNode);
                    }
                    else if (node is ICommentNode)
                    {
                        //comments are for humans and not executed
                    }
                    else if (node is IStageNode)
                    {
                        ProcessStage(node as IStageNode);
                    }
                    else if (node is IPropertyStepNode)
                    {
                        ProcessProperty(node as IPropertyStepNode);
                    }
                    else if (node is ITimeStepNode)
                    {
                        ProcessTimeMark(node as ITimeStepNode);
                    }
                    else if (node is IUnresolvedStepNode)
                    {
                        ProcessUnresolvedStep(node as IUnresolvedStepNode);
                    }
                    else if (node is IWhileNode)
                    {
                        ProcessWhile(node as IWhileNode);
                    }
                    else if (node is IIfBlockNode)
                    {
                        ProcessIfBlock(node as IIfBlockNode);
                    }
                    else if (node is IElseIfNode)
                    {
                        // An else-if or else is only valid as a child of an if block, where
                        // ProcessIfBlock consumes it. Meeting one here means it stands on its own.
                        ReportError(Properties.Resources.ErrorUnexpectedElseIf);
                    }
                    else if (node is IElseNode)
                    {
                        ReportError(Properties.Resources.ErrorUnexpectedElse);
                    }
                    else if (node is ITriggerNode)
                    {
                        ProcessTrigger(node as ITriggerNode);
                    }
                    else
                    {
                        // An unknown node type stops the whole compilation with an exception
                        // rather than being reported as a method error.
                        var message = string.Format(CultureInfo.CurrentCulture,
                            Properties.Resources.ErrorUnimplementedNodeType, node.GetType());
                        throw new NotImplementedException(message);
                    }

                    // Block nodes that show a closing line in the editor use up a line number
                    // after their children, which keeps the later numbers in step with the editor.
                    if (node.EditorHasBlockEndLine())
                        EmitAndIncrementLineNumber();
                }
            }
            finally
            {
                m_currentNode = parent;
            }
        }

        private void ProcessCommand(ICommandStepNode node)
        {
            // Commands whose owning symbol is of System type are built-in statements with special
            // code layouts. All other commands go to a device.
            if (node.Symbol.Parent.Type == SymbolType.System)
            {
                ProcessSystemCommand(node);
                return;
            }

            ProcessDeviceCommand(node);
        }

        private void ProcessDeviceCommand(ICommandStepNode node)
        {
            // Parameter values are computed first, then the command is emitted with the symbol
            // reference.
            ProcessCommandParameters(node.StepParameters);
            m_CodeGenerator.EmitCommand(GetSymbolReference(node.Symbol));
        }

        private void ProcessCommandParameters(ICommandStepParameterCollection parameters)
        {
            // Parameters are processed last to first, so the first parameter's value is the last
            // one pushed on the stack.
            foreach (var parameter in parameters.Reverse())
            {
                ProcessExpression(parameter);
            }
        }

        private void ProcessSystemCommand(ICommandStepNode node)
        {
            // Dispatch is by exact, case-sensitive symbol name. A name with no case here throws
            // NotImplementedException.
            switch (node.Symbol.Name)
            {
                case "Wait":
                    ProcessWaitCommand(node);
                    break;
                case "Delay":
                    ProcessCommandParameters(node.StepParameters);
                    m_CodeGenerator.EmitDelayCommand();
                    break;
                case "Protocol":
                    ProcessCommandParameters(node.StepParameters);
                    m_CodeGenerator.EmitProtocol();
                    break;
                case "Message":
                    // Message parameters are enclosed between begin and end markers, so the
                    // generator knows which pushed values belong to the message.
                    m_CodeGenerator.EmitBeginMessage();
                    ProcessCommandParameters(node.StepParameters);
                    m_CodeGenerator.EmitEndMessage();
                    break;
                case "Log":
                    ProcessLogCommand(node);                    
                    break;
                case "VirtualChannel":
                   ProcessVirtualChannelCommand(node);
                    break;
                case "OnlineExtract":
                   ProcessOnlineExtractCommand(node);
                    break;
                case "End":
                    m_CodeGenerator.EmitEndCommand();
                    break;
                default:
                    var message = string.Format(CultureInfo.CurrentCulture,
                        Properties.Resources.ErrorUnimplementedSystemCommand, node.Symbol.Name);
                    throw new NotImplementedException(message);
            }
        }

        /// <summary>
        /// Checks, in order, that there is a first parameter, that its expression is valid, that
        /// the expression is a single reference, and that the reference resolves with read access.
        /// The first failing check reports an error and stops. Custom and sequence properties are
        /// then logged by device and name, while other properties are logged through their symbol
        /// reference.
        /// </summary>
        private void ProcessLogCommand(ICommandStepNode command)
        {
            if (command.StepParameters.Count == 0)
            {
                ReportError(Properties.Resources.ErrorLogCommandNoParameters);
                return;
            }

            var firstParameter = command.StepParameters[0];
            if (!firstParameter.Expression.IsValid)
            {
                ReportError(firstParameter.Expression.ErrorMessage);
                return;
            }

            var expressionRoot = firstParameter.Expression.RootNode;
            if (expressionRoot.NodeType != ExpressionNodeType.RefId)
            {
                ReportError(Properties.Resources.ErrorWrongParameterForLogCommand);
                return;
            }

            // The reference text is resolved against the method's symbol table with the method's
            // macros applied, so a macro inside the path is expanded before lookup.
            var result = m_Method.SymbolTable.ResolvePath(expressionRoot.Value,
                CommonSymbolsXml.ResolvePathOptions.ReadAccess, m_Method.Macros);
            if (!result.Success)
            {
                ReportError(result.ErrorMessage);
                return;
            }

            var property = result.ResolvedSymbol as IProperty;
            if (property.Source == PropertySource.Custom ||
                property.Source == PropertySource.Sequence)
            {
                ProcessLogCustomVariableProperty(expressionRoot, property);
            }
            else
            {
                ProcessLogInstrumentProperty(expressionRoot, property);
            }
        }

        /// <summary>
        /// Chooses the number or string form of the log instruction from the value type of the
        /// reference. Any other value type throws instead of being reported.
        /// </summary>
        private void ProcessLogInstrumentProperty(IExpressionTreeNode node, IProperty property)
        {
            var symbolReference = GetSymbolReference(property);
            if (symbolReference == null)
                return;

            if (node.ValueType == ExpressionValueType.Number)
                m_CodeGenerator.EmitLogNumber(symbolReference);
            else if (node.ValueType == ExpressionValueType.String)
                m_CodeGenerator.EmitLogString(symbolReference);
            else
                throw new NotImplementedException(Properties.Resources.ErrorUnimplementedExpressionValueType);
        }

        /// <summary>
        /// A custom variable must sit two levels below a device, in a container whose parent is the
        /// device. Otherwise an error naming the property is reported and nothing is emitted.
        /// </summary>
        private void ProcessLogCustomVariableProperty(IExpressionTreeNode node, IProperty property)
        {
            var parent = property.Parent;
            if (parent == null)
            {
                ReportError(Properties.Resources.ErrorInvalidCustomVariableContainer, property);
                return;
            }
            var device = parent.Parent as IDevice;
            if (device == null)
            {
                ReportError(Properties.Resources.ErrorInvalidCustomVariableContainer, property);
                return;
            }

            var deviceReference = GetSymbolReference(device);
            // The variable is identified by its device reference plus its plain name, not by a
            // symbol reference of its own.
            m_CodeGenerator.EmitLogCustomVariable(deviceReference, property.Name);
        }

        /// <summary>
        /// Reads three parameters in order: the condition, a condition value, and a timeout in
        /// minutes. The condition value decides `invert`: a constant of 0 gives false and any other
        /// constant gives true, while a non-constant value keeps the default of true. A constant
        /// timeout such as 0.5 minutes is converted to MethodTime ticks; otherwise the timeout
        /// stays 0.
        /// </summary>
        private void ProcessWaitCommand(ICommandStepNode node)
        {
            ICommandStepParameter conditionParameter;
            bool invert = true;
            int timeout = 0;
            using (IEnumerator<ICommandStepParameter> enumerator = node.StepParameters.GetEnumerator())
            {
                enumerator.MoveNext();
                conditionParameter = enumerator.Current;
                enumerator.MoveNext();
                var conditionValueExpression = enumerator.Current.Expression;
                var constantValue = conditionValueExpression.ValueAsConstantDouble;
                if (constantValue != null)
                    invert = constantValue.Value != 0.0;
                enumerator.MoveNext();

                IValueExpression timeoutExpression = enumerator.Current.Expression;

                var timeoutValue = timeoutExpression.ValueAsConstantDouble;
                if (timeoutValue != null)
                {
                    timeout = MethodTime.FromMinutes(timeoutExpression.ValueAsConstantDouble.Value).Ticks;
                }
            }

            // The condition's source text is emitted along with the invert flag, ahead of the
            // condition code.
            m_CodeGenerator.EmitBeginWait(conditionParameter.Expression.Format(ExpressionFormatOptions.None), invert);
            object endLabel = m_CodeGenerator.CreateLabel();

            // The label is defined just before the condition code and then passed to EmitEndWait,
            // which marks where the condition is re-evaluated from.
            m_CodeGenerator.DefineLabel(endLabel);
            ProcessExpression(conditionParameter);
            m_CodeGenerator.EmitEndWait(endLabel, timeout, invert);
        }

        /// <summary>
        /// Requires at least a name and a formula. The formula code is placed out of line: the
        /// start instruction names the cycle label, a jump skips over the formula, and the formula
        /// block stores its result and jumps back to its own label.
        /// </summary>
        private void ProcessVirtualChannelCommand(ICommandStepNode node)
        {
            var parameters = node.StepParameters;
            if (parameters.Count < 2)
            {
                ReportError(Properties.Resources.ErrorVirtualChannelCommandTooFewParameters);
                return;
            }

            string name = null;
            // A name that is not a valid constant stays null, and the validation below reports it
            // as empty.
            if (parameters[0].Expression.HasValidConstantValue)
            {
                name = parameters[0].Expression.ValueAsConstantString.Trim();
            }

            if (!ValidateVirtualChannelName(name))
            {
                return;
            }

            int type;
            string unit;
            bool evaluate;
            ExtractVirtualChannelParameters(parameters, out type, out unit, out evaluate);
            try
            {
                var formulaParameter = parameters[1];
                // The formula's source text, without comments, goes into the start instruction as
                // well as being compiled.
                var formulaSource = formulaParameter.Expression.Format(ExpressionFormatOptions.RemoveComments);
                m_VirtualChannelCycleLocation = m_CodeGenerator.CreateLabel();
                m_CodeGenerator.EmitStartVirtualChannel(name, formulaSource, type, unit, evaluate,m_VirtualChannelCycleLocation);
                object endLabel = m_CodeGenerator.CreateLabel();
                m_CodeGenerator.EmitJump(endLabel);
                m_CodeGenerator.DefineLabel(m_VirtualChannelCycleLocation);
                // The formula flag and the cycle label are cleared in the finally block, so a
                // throw inside the formula does not leave them set for later expressions.
                m_ProcessingVirtualChannelFormula = true;
                ProcessExpression(formulaParameter);
                m_ProcessingVirtualChannelFormula = false;
                m_CodeGenerator.EmitStoreVirtualChannelCycle();
                m_CodeGenerator.EmitJump(m_VirtualChannelCycleLocation);
                m_CodeGenerator.DefineLabel(endLabel);
            }
            finally
            {
                m_ProcessingVirtualChannelFormula = false;
                m_VirtualChannelCycleLocation = null;
            }
        }

        /// <summary>
        /// Checks the name as it will look after a round trip through the system's default
        /// encoding, so characters that encoding cannot hold are replaced before the signal-name
        /// rules are applied. If that check fails and the round trip changed the name, the error
        /// message is the one about the encoding. A non-empty name that passes returns true without
        /// reporting anything.
        /// </summary>
        private bool ValidateVirtualChannelName(string name)
        {
            string errorMessage = null;
            if (string.IsNullOrEmpty(name))
            {
                errorMessage = Properties.Resources.ErrorEmptyVirtualChannelName;
            }
            else
            {
                byte[] bytes = System.Text.Encoding.Default.GetBytes(name);
                string actualName = System.Text.Encoding.Default.GetString(bytes);

                var result = DataItemArgumentTester.ValidateItemName(actualName, ItemTypeId.Signal);
                if (!result.Successful)
                {

                    if (name == actualName)
                        errorMessage = string.Format(CultureInfo.CurrentCulture,
                        Properties.Resources.ErrorInvalidVirtualChannelNameFormat, actualName, result.Message ?? string.Empty);
                    else
                        errorMessage = string.Format(CultureInfo.CurrentCulture,
                        Properties.Resources.ErrorInvalidVirtualChannelAnsiNameFormat, actualName, result.Message ?? string.Empty);
                }
            }

            bool isValid = (errorMessage == null);
            if (!isValid)
                ReportError(errorMessage);

            return isValid;
        }

        /// <summary>
        /// Reads the optional type, unit and evaluate parameters at positions 2 to 4, with defaults
        /// of 0, an empty string and false. An empty parameter keeps its default. A parameter that
        /// has a value which is not a numeric constant reports an error naming the parameter and
        /// also keeps its default.
        /// </summary>
        private void ExtractVirtualChannelParameters(ICommandStepParameterCollection parameters, out int type, out string unit,
            out bool evaluate)
        {
            evaluate = false;
            type = 0;
            unit = string.Empty;

            bool valueIsEmptyOrConstant;
            double? value;

            if (parameters.Count >= 3)
            {
                var expression = parameters[2].Expression;
                value = GetConstantNumericValue(expression, out valueIsEmptyOrConstant);
                if (value != null)
                    type = Convert.ToInt32(value);
                else if (!valueIsEmptyOrConstant)
                {
                    var message = string.Format(CultureInfo.CurrentCulture,
                        Properties.Resources.ErrorParameterMustBeConstantFormat, "Type");
                    ReportError(message);
                }
            }

            if (parameters.Count >= 4)
            {
                var expression = parameters[3].Expression;
                if (expression.HasValidConstantValue)
                {
                    // A constant whose string form is null leaves the unit empty.
                    if (expression.ValueAsConstantString != null)
                        unit = expression.ValueAsConstantString;
                }
                else if (expression.HasValue)
                {
                    var message = string.Format(CultureInfo.CurrentCulture,
                        Properties.Resources.ErrorParameterMustBeConstantFormat, "Unit");
                    ReportError(message);
                }
            }

            if (parameters.Count >= 5)
            {
                var expression = parameters[4].Expression;
                value = GetConstantNumericValue(expression, out valueIsEmptyOrConstant);
                if (value != null)
                    evaluate = (value.Value != 0);
                else if (!valueIsEmptyOrConstant)
                {
                    var message = string.Format(CultureInfo.CurrentCulture,
                        Properties.Resources.ErrorParameterMustBeConstantFormat, "Evaluate");
                    ReportError(message);
                }
            }
        }

        /// <summary>
        /// Requires a name, a trace type and a scan filter. The later parameters are optional and
        /// fall back to trace type 1, no smoothing, a smoothing range of 3, and empty unit and mass
        /// texts. Like the virtual channel, the code is placed out of line: the scan filter and the
        /// two mass values are computed in a cycle block that stores them and jumps back to its own
        /// label.
        /// </summary>
        private void ProcessOnlineExtractCommand(ICommandStepNode node)
        {
            bool evaluate = false;
            bool persist = false;
            int traceType = 1;
            int smoothingType = 0;
            int smoothingRange = 3;
            var scanFilter = string.Empty;
            var unit = string.Empty;
            var minMass = string.Empty;
            var maxMass = string.Empty;
            ICommandStepParameter scanFilterParameter = null;
            ICommandStepParameter minMassParameter = null;
            ICommandStepParameter maxMassParameter = null;
            
            var parameters = node.StepParameters;
            if (parameters.Count < 3)
            {
                ReportError(Properties.Resources.ErrorOnlineExtractCommandTooFewParameters);
                return;
            }

            string name = null;
            if (parameters[0].Expression.HasValidConstantValue)
            {
                name = parameters[0].Expression.ValueAsConstantString.Trim();
            }

            if (!ValidateOnlineExtractName(name))
            {
                return;
            }

            ExtractOnlineExtractParameters(ref traceType, ref scanFilter, ref scanFilterParameter, ref smoothingType, ref smoothingRange, ref unit,
                ref evaluate, ref persist, ref minMass, ref maxMass, ref minMassParameter, ref maxMassParameter, parameters);
            try
            {
                m_OnlineExtractCycleLocation = m_CodeGenerator.CreateLabel();
                m_CodeGenerator.EmitStartOnlineExtract(name, traceType, scanFilter, smoothingType, smoothingRange, unit, evaluate, persist, minMass, maxMass, m_OnlineExtractCycleLocation);
                object endLabel = m_CodeGenerator.CreateLabel();
                m_CodeGenerator.EmitJump(endLabel);
                m_CodeGenerator.DefineLabel(m_OnlineExtractCycleLocation);

                // The scan filter parameter is always set at this point, because at least three
                // parameters were required above.
                ProcessExpression(scanFilterParameter);
                // An absent mass bound still pushes an empty value. That keeps exactly three
                // values, in a fixed order, ahead of EmitStoreOnlineExtractCycle.
                if (minMassParameter != null)
                    ProcessExpression(minMassParameter);
                else
                    m_CodeGenerator.EmitPushEmpty();
                if (maxMassParameter != null)
                    ProcessExpression(maxMassParameter);
                else
                    m_CodeGenerator.EmitPushEmpty();

                m_CodeGenerator.EmitStoreOnlineExtractCycle();
                m_CodeGenerator.EmitJump(m_OnlineExtractCycleLocation);
                m_CodeGenerator.DefineLabel(endLabel);
            }
            finally
            {
                m_OnlineExtractCycleLocation = null;
            }
        }

        /// <summary>
        /// Same rules as ValidateVirtualChannelName, including the check after the default-encoding
        /// round trip, but with the online extract messages.
        /// </summary>
        private bool ValidateOnlineExtractName(string name)
        {
            string errorMessage = null;
            if (string.IsNullOrEmpty(name))
            {
                errorMessage = Properties.Resources.ErrorEmptyOnlineExtractName;
            }
            else
            {
                byte[] bytes = System.Text.Encoding.Default.GetBytes(name);
                string actualName = System.Text.Encoding.Default.GetString(bytes);

                var result = DataItemArgumentTester.ValidateItemName(actualName, ItemTypeId.Signal);
                if (!result.Successful)
                {

                    if (name == actualName)
                        errorMessage = string.Format(CultureInfo.CurrentCulture,
                        Properties.Resources.ErrorInvalidOnlineExtractNameFormat, actualName, result.Message ?? string.Empty);
                    else
                        errorMessage = string.Format(CultureInfo.CurrentCulture,
                        Properties.Resources.ErrorInvalidOnlineExtractAnsiNameFormat, actualName, result.Message ?? string.Empty);
                }
            }

            bool isValid = (errorMessage == null);
            if (!isValid)
                ReportError(errorMessage);

            return isValid;
        }

        /// <summary>
        /// Fills the ref outputs from positions 1 to 9 where the parameter exists and, for numeric
        /// options, holds a numeric constant. In every other case the caller's defaults are left as
        /// they are. The scan filter and mass parameters are kept both as formatted text and as
        /// parameters, because the caller both names them in the start instruction and compiles
        /// them into code.
        /// </summary>
        private static void ExtractOnlineExtractParameters(ref int traceType, ref string scanFilter, ref ICommandStepParameter scanFilterParameter, ref int smoothingType, ref int smoothingRange, ref string unit, ref bool evaluate, ref bool persist, ref string minMass, ref string maxMass, ref ICommandStepParameter minMassParameter, ref ICommandStepParameter maxMassParameter, ICommandStepParameterCollection parameters)
        {
            IValueExpression expression;

            if (parameters.Count >= 2)
            {
                expression = parameters[1].Expression;
                if (expression.HasValidConstantValue &&
                    expression.ValueAsConstantDouble != null)
                {
                    traceType = Convert.ToInt32(expression.ValueAsConstantDouble.Value);
                }
            }

            if (parameters.Count >= 3)
            {
                scanFilterParameter = parameters[2];
                scanFilter = scanFilterParameter.Expression.Format(ExpressionFormatOptions.None);
            }

            if (parameters.Count >= 4)
            {
                expression = parameters[3].Expression;
                if (expression.HasValidConstantValue &&
                    expression.ValueAsConstantDouble != null)
                {
                    smoothingType = Convert.ToInt32(expression.ValueAsConstantDouble.Value);
                }
            }

            if (parameters.Count >= 5)
            {
                expression = parameters[4].Expression;
                if (expression.HasValidConstantValue &&
                    expression.ValueAsConstantDouble != null)
                {
                    smoothingRange = Convert.ToInt32(expression.ValueAsConstantDouble.Value);
                }
            }

            if (parameters.Count >= 6)
            {
                expression = parameters[5].Expression;
                if (expression.HasValidConstantValue && expression.ValueAsConstantString != null)
                    unit = expression.ValueAsConstantString;
            }

            if (parameters.Count >= 7)
            {
                expression = parameters[6].Expression;
                if (expression.HasValidConstantValue &&
                    expression.ValueAsConstantDouble != null)
                {
                     // Only positive constants count as true. For example, 1 gives true while 0
                     // and -1 give false. The evaluate option of the virtual channel, by contrast,
                     // treats any non-zero value as true.
                     evaluate = (expression.ValueAsConstantDouble.Value > 0);
                }
            }

            if (parameters.Count >= 8)
            {
                expression = parameters[7].Expression;
                if (expression.HasValidConstantValue &&
                    expression.ValueAsConstantDouble != null)
                {
                    persist = (expression.ValueAsConstantDouble.Value > 0);
                }
            }

            if (parameters.Count >= 9)
            {
                minMassParameter = parameters[8];
                minMass = minMassParameter.Expression.Format(ExpressionFormatOptions.None);
            }

            if (parameters.Count >= 10)
            {
                maxMassParameter = parameters[9];
                maxMass = maxMassParameter.Expression.Format(ExpressionFormatOptions.None);
            }
        }

        /// <summary>
        /// Ramp syntax and symbols with the ConstantGradient attribute take the gradient path.
        /// ProcessGradientProperty may still fall back to a plain assignment.
        /// </summary>
        private void ProcessProperty(IPropertyStepNode node)
        {
            if (node.Symbol.IsRampSyntax)
            {
                ProcessGradientProperty(node);
            }
            else if (IsConstantGradientSymbol(node.Symbol))
            {
                ProcessGradientProperty(node);
            }
            else
            {
                ProcessRegularProperty(node);
            }
        }

        private void ProcessRegularProperty(IPropertyStepNode node)
        {
            // The property symbol is passed as the result symbol so the expression is compiled
            // against the target, and the value is then popped into the property.
            ProcessExpression(node.ValueExpression, node.Symbol);
            m_CodeGenerator.EmitPop(GetSymbolReference(node.Symbol));
        }

        /// <summary>
        /// A gradient value becomes a timetable entry only if a time step has been seen and this
        /// property sits directly inside a time step. Otherwise it compiles as a plain assignment.
        /// A timetable entry must be a valid constant, because it is stored as a number rather than
        /// compiled into code.
        /// </summary>
        private void ProcessGradientProperty(IPropertyStepNode node)
        {
            if (!HasTimeMarks)
            {
                ProcessRegularProperty(node);
                return;
            }

            if (!(node.Parent is ITimeStepNode))
            {
                ProcessRegularProperty(node);
                return;
            }

            if (!node.ValueExpression.IsValid)
            {
                ReportError(node.ValueExpression.ErrorMessage);
                return;
            }

            if (!node.ValueExpression.HasValidConstantValue)
            {
                ReportError(Properties.Resources.ErrorGradientExpression, 
                    node.Symbol.Path, node.ValueExpression.Format(ExpressionFormatOptions.RemoveComments));
                return;
            }

            var timetable = GetTimetable(node.Symbol);
            var symbolReference = GetSymbolReference(node.Symbol);
            var valueAsConstant = node.ValueExpression.ValueAsConstantDouble.Value;
            // A second entry for the same symbol at the same time is moved one tick later, with
            // its own time mark. For example, two settings at tick 600 end up at 600 and 601.
            if (timetable.HasEntry(EndTime, symbolReference))
            {
                m_EndTime++;
                m_CodeGenerator.EmitTimeMark(EndTime);
            }
            // The value is stored in the device's timetable, and the emitted step only names the
            // symbol.
            timetable.AddEntry(EndTime, symbolReference, valueAsConstant);
            m_CodeGenerator.EmitGradientStep(symbolReference);
        }

        /// <summary>
        /// Stage names are only recorded here. The stage change is emitted at the next time step,
        /// and the stage's children are processed with those names pending.
        /// </summary>
        private void ProcessStage(IStageNode node)
        {
            var definition = node.Definition;
            m_CurrentStageInternalName = definition.Name;
            m_CurrentStageDisplayName = definition.DisplayName;
            ProcessChildNodes(node);
        }

        private void ProcessTimeMark(ITimeStepNode node)
        {
            // Once timed steps have started, an initial step, or a step earlier than the latest
            // written time, is out of order. For example, after 2.0 minutes, a step at 1.0 minutes
            // is reported and its children are skipped.
            if (HasTimeMarks && (node.Time.IsInitial || node.Time.Ticks < m_EndTimeForChecks))
            {
                ReportError(Properties.Resources.ErrorTimeStepWrongOrder, node.ToString());
                return;
            }

            if (!node.Time.IsInitial)
            {
                // The first timed step only records the start and end times and emits no time
                // mark. Later steps emit a mark only when they move time forward, so a repeat of
                // the same time emits nothing.
                if (!HasTimeMarks)
                {
                    m_HasTimeMarks = true;
                    m_StartTime = node.Time.Ticks;
                    m_EndTime = node.Time.Ticks;
                    m_EndTimeForChecks = m_EndTime;
                    
                }
                else if (node.Time.Ticks > m_EndTime)
                {
                    // Emitted once when the time moves from zero or below to above zero, for
                    // example from -1.0 to 0.5 minutes.
                    if ((m_EndTimeForChecks <= 0) && (node.Time.Ticks > 0))
                    {
                        m_CodeGenerator.EmitRetentionZeroCrossed();
                    }
                    m_EndTime = node.Time.Ticks;
                    m_EndTimeForChecks = m_EndTime;
                    m_CodeGenerator.EmitTimeMark(node.Time.Ticks);
                }
            }

            // A pending stage change is attached to this time step and then cleared, so it is
            // emitted once even if more time steps follow.
            if (!string.IsNullOrEmpty(m_CurrentStageInternalName))
            {
                m_CodeGenerator.EmitStageChange(m_CurrentStageInternalName, m_CurrentStageDisplayName);
                m_CurrentStageInternalName = null;
                m_CurrentStageDisplayName = null;
            }

            ProcessChildNodes(node);
        }

        private void ProcessUnresolvedStep(IUnresolvedStepNode node)
        {
            ReportError(Properties.Resources.ErrorUnresolvedSymbol, node.SymbolPath);
        }

        private void EmitLineReference(ISyntaxNode node)
        {
            m_CodeGenerator.EmitNodeId(node.Id);
        }

        private void EmitAndIncrementLineNumber()
        {
            // Post-increment: the number emitted is the current value, so the first line is 0.
            m_CodeGenerator.EmitLineNo(m_LineNo++);
        }

        /// <summary>
        /// Parameters are read first, and each reader reports its own errors. The code is then
        /// emitted only if there is a name and a condition. The start instruction refers to the
        /// condition label, and a jump skips the condition and body. The condition code loops back
        /// to itself until the trigger fires, then runs the optional delay and the body, and
        /// EmitRetrigger points back to the condition.
        /// </summary>
        private void ProcessTrigger(ITriggerNode triggerNode)
        {
            // This method covers the steps 4, 5 and 6 in the following example:
            //
            // 1) Trigger("Start");
            // 2) Retrigger;
            // 3) End;
            // 4) Emit start trigger statement
            // 5) Emit condition
            // 6) Emit begin trigger, process child nodes (includes end trigger statement)

            // Step 4
            ICommandStepParameterCollection parameters = triggerNode.StepParameters;

            var triggerName = TriggerName(parameters);
            var conditionParameter = TriggerCondition(parameters);
            double delay = TriggerDelay(parameters);
            double hysteresis = TriggerHysteresis(parameters);
            bool allowImmediateExecution = TriggerAllowImmediateExecution(parameters);

            // Nesting is reported but does not stop compilation, so the nested trigger is still
            // emitted.
            if (m_TriggerNesting > 0)
                ReportError(Properties.Resources.ErrorNestedTriggers);

            if (!string.IsNullOrEmpty(triggerName) && (conditionParameter != null) &&
                (conditionParameter.Expression != null))
            {
                var expressionFormatOptions = ExpressionFormatOptions.None;
                var startOfTriggerCondition = m_CodeGenerator.CreateLabel();
                var endOfTrigger = m_CodeGenerator.CreateLabel();
                // format condition as string
                var triggerConditionText = conditionParameter.Expression.Format(expressionFormatOptions);
                // get error value
                var limitParameter = GetParameter("Limit", parameters);
                // The limit value and the true-time value are always pushed, as empty values when
                // absent, so the start instruction finds both on the stack.
                ProcessExpressionOrPushEmpty(limitParameter);
                // get time value
                var timeParameter = GetParameter("TrueTime", parameters);
                ProcessExpressionOrPushEmpty(timeParameter);
                // start the trigger parameters 
                m_CodeGenerator.EmitStartTrigger(triggerName, triggerConditionText,
                    startOfTriggerCondition, delay, hysteresis, allowImmediateExecution);
                m_CodeGenerator.EmitJump(endOfTrigger);
                // process condition
                m_CodeGenerator.DefineLabel(startOfTriggerCondition);
                // Repeats the trigger's own line number, which ProcessChildNodes has already
                // emitted and incremented, so the condition code is attributed to the trigger
                // line.
                m_CodeGenerator.EmitLineNo(m_LineNo - 1);
                ProcessTriggerCondition(conditionParameter.Expression, hysteresis);
                // Jumps back to re-evaluate the condition while the trigger has not fired.
                m_CodeGenerator.EmitJumpNotTriggered(startOfTriggerCondition);
                // process delay
                if (delay > 0)
                {
                    m_CodeGenerator.EmitPush(delay);
                    m_CodeGenerator.EmitDelay();
                }
                // execute code in trigger
                try
                {
                    // The nesting count is raised only around the body, so triggers inside it are
                    // flagged, and the finally block lowers it again even if processing throws.
                    m_TriggerNesting++;
                    m_CodeGenerator.EmitBeginTrigger();
                    ProcessChildNodes(triggerNode);
                    m_CodeGenerator.EmitRetrigger(startOfTriggerCondition);
                }
                finally
                {
                    m_TriggerNesting--;
                }

                m_CodeGenerator.DefineLabel(endOfTrigger);
            }
        }

        /// <summary>
        /// The name must be a valid, non-empty constant. Otherwise an error is reported and null or
        /// an empty string is returned, which makes ProcessTrigger skip code generation.
        /// </summary>
        private string TriggerName(ICommandStepParameterCollection parameters)
        {
            string name = null;
            var nameParameter = GetParameter("Name", parameters);
            if (nameParameter != null && nameParameter.Expression != null &&
                nameParameter.Expression.HasValidConstantValue)
            {
                name = nameParameter.Expression.ValueAsConstantString;
            }

            if (string.IsNullOrEmpty(name))
            {
                ReportError(Properties.Resources.ErrorEmptyTriggerName);
            }
            return name;
        }

        /// <summary>
        /// A missing condition, or one without a value, is reported and returned as null so no
        /// trigger code is emitted.
        /// </summary>
        private ICommandStepParameter TriggerCondition(ICommandStepParameterCollection parameters)
        {
            var conditionParameter = GetParameter("Condition", parameters);
            if ((conditionParameter == null) || (conditionParameter.Expression == null) ||
                (!conditionParameter.Expression.HasValue))
            {
                ReportError(Properties.Resources.ErrorEmptyTriggerCondition);
                conditionParameter = null;
            }
            return conditionParameter;
        }

        /// <summary>
        /// The value is given in percent and converted to a fraction: 5 becomes 0.05. Anything
        /// outside 0 to 100 percent, anything non-constant, or an invalid expression reports an
        /// error, but the converted value is still returned. An absent parameter yields 0.
        /// </summary>
        private double TriggerHysteresis(ICommandStepParameterCollection parameters)
        {
            bool valueIsEmptyOrConstant;
            var hysteresis = TriggerDefaultHysteresis;

            IValueExpression hysteresisExpression = null;
            var hysteresisParameter = GetParameter("Hysteresis", parameters);
            if (hysteresisParameter != null)
            {
                hysteresisExpression = hysteresisParameter.Expression;
            }
            
            var hysteresisValue = GetConstantNumericValue(hysteresisExpression, out valueIsEmptyOrConstant);
            if (hysteresisValue != null)
            {
                hysteresis = hysteresisValue.Value / 100;  //given in percent, but must be between 0 and 1  
            }

            if (!valueIsEmptyOrConstant || (hysteresis < 0.0) || (hysteresis > 1.0) ||
                ((hysteresisExpression != null) && !hysteresisExpression.IsValid))
            {
                ReportError(Properties.Resources.ErrorInvalidHysteresisValue);
            }

            return hysteresis;
        }

        /// <summary>
        /// The delay is returned as written, with no unit conversion. A negative, non-constant or
        /// invalid value reports an error. An absent parameter yields 0.
        /// </summary>
        private double TriggerDelay(ICommandStepParameterCollection parameters)
        {
            bool valueIsEmptyOrConstant;
            var delay = TriggerDefaultDelay;

            IValueExpression delayExpression = null;
            var delayParameter = GetParameter("Delay", parameters);
            if (delayParameter != null)
            {
                delayExpression = delayParameter.Expression;
            }

            var delayValue = GetConstantNumericValue(delayExpression, out valueIsEmptyOrConstant);
            if (delayValue != null)
            {
                delay = delayValue.Value;
            }

            if (!valueIsEmptyOrConstant ||
                ((delayExpression != null) && !delayExpression.IsValid) || (delay < 0.0))
            {
                ReportError(Properties.Resources.ErrorInvalidDelayTime);
            }

            return delay;
        }

        /// <summary>
        /// Any non-zero constant means true, through Convert.ToBoolean. An absent parameter keeps
        /// the default of true. For an error, the expression's own message is preferred, and a
        /// generic "must be constant" message is used when it has none.
        /// </summary>
        private bool TriggerAllowImmediateExecution(ICommandStepParameterCollection parameters)
        {
            bool valueIsEmptyOrConstant;
            bool allowImmediateExecution = TriggerDefaultAllowImmediateExecution;

            IValueExpression allowImmediateExecutionExpression = null;
            var allowImmediateExecutionParameter = GetParameter("AllowImmediateExecution", parameters);
            if (allowImmediateExecutionParameter != null)
            {
                allowImmediateExecutionExpression = allowImmediateExecutionParameter.Expression;
            }

            var allowImmediateExecutionValue = GetConstantNumericValue(allowImmediateExecutionExpression, out valueIsEmptyOrConstant);
            if (allowImmediateExecutionValue != null)
            {
                allowImmediateExecution = Convert.ToBoolean(allowImmediateExecutionValue.Value);
            }

            if (!valueIsEmptyOrConstant ||
                ((allowImmediateExecutionExpression != null) && !allowImmediateExecutionExpression.IsValid))
            {
                var errorMessage = (allowImmediateExecutionExpression != null)
                    ? allowImmediateExecutionExpression.ErrorMessage
                    : null;

                if (string.IsNullOrEmpty(errorMessage))
                    errorMessage = string.Format(CultureInfo.CurrentCulture,
                                                 Properties.Resources.ErrorParameterMustBeConstantFormat,
                                                 "AllowImmediateExecution");

                ReportError(errorMessage);
            }

            return allowImmediateExecution;
        }

        /// <summary>
        /// An empty value is pushed in place of a missing parameter, so the number of pushed values
        /// stays fixed.
        /// </summary>
        private void ProcessExpressionOrPushEmpty(ICommandStepParameter parameter)
        {
            if ((parameter == null) || (parameter.Expression == null))
                m_CodeGenerator.EmitPushEmpty();
            else
                ProcessExpression(parameter.Expression, null);
        }

        /// <summary>
        /// Hysteresis applies only while this condition is compiled. It is cleared in the finally
        /// block so that later expressions do not pick it up.
        /// </summary>
        private void ProcessTriggerCondition(IValueExpression conditionExpression, double hysteresis)
        {
            m_Hysteresis = hysteresis;
            try
            {
                ProcessExpression(conditionExpression, null);
            }
            finally
            {
                m_Hysteresis = null;
            }
        }

        private bool UseHysteresis
        {
            get { return m_Hysteresis.HasValue && (m_Hysteresis.Value != 0); }
        }

        /// <summary>
        /// Loop layout: a start label, then the condition and an audit message with its text, then
        /// an exit jump when it is false, then the body, then a cycle back to start. The exit label
        /// is followed by a closing audit message.
        /// </summary>
        private void ProcessWhile(IWhileNode node)
        {
            object start = m_CodeGenerator.CreateLabel();
            object exit = m_CodeGenerator.CreateLabel();

            m_CodeGenerator.DefineLabel(start); // for loop entry point
            ProcessExpression(node.ConditionExpression, null); // emit code that pushes the condition result on the stack

            var formattedExpression = node.ConditionExpression.Format(ExpressionFormatOptions.RemoveComments);
            // The condition text is logged after the condition is computed and before the jump
            // that tests it.
            m_CodeGenerator.EmitConditionAuditTrailMessage(19726600, formattedExpression);

            m_CodeGenerator.EmitJumpIfFalse(exit);
            ProcessChildNodes(node);

            m_CodeGenerator.EmitCycle(start);

            m_CodeGenerator.DefineLabel(exit);

            m_CodeGenerator.EmitAuditTrailMessage(19726601);
        }

        /// <summary>
        /// The first child must be an if node. ProcessElseIf then consumes the else-if nodes that
        /// directly follow it, and the node where it stopped is checked for an else. Each branch
        /// jumps to the shared end label when its body finishes, so at most one branch runs.
        /// </summary>
        private void ProcessIfBlock(IIfBlockNode ifBlock)
        {
            bool ifHasBeenProcessed = false;

            var enumerator = ifBlock.Children.GetEnumerator();
            if (!enumerator.MoveNext())
                return;

            var endIfBlockLabel = m_CodeGenerator.CreateLabel();

            var ifNode = enumerator.Current as IIfNode;

            if (ifNode != null)
            {
                ProcessIfElseIf(enumerator.Current as IConditionNode, endIfBlockLabel);
                ifHasBeenProcessed = true;
            }
            else
            {
                ReportError("Unexpected statement. Expected an if statement.");
                return;
            }

            // Afterwards the enumerator sits on the first node that is not an else-if, or has run
            // past the end.
            ProcessElseIf(enumerator, endIfBlockLabel);

            // A null Current means no node follows the if/else-if chain.
            if (enumerator.Current != null)
            {
                var elseNode = enumerator.Current as IElseNode;
                if (elseNode != null)
                {
                    // The else gets a line number only if it is visible. If and else-if conditions
                    // always get one in ProcessIfElseIf, because ProcessChildNodes never reaches
                    // them.
                    if (elseNode.IsVisibleInEditor())
                    {
                        EmitAndIncrementLineNumber();
                        EmitLineReference(elseNode);
                    }

                    m_CodeGenerator.EmitAuditTrailMessage(19726606);
                    ProcessChildNodes(elseNode);
                }
                else if (ifHasBeenProcessed)
                {
                    // Any other node after the chain is reported, and the block still gets its end
                    // label.
                    ReportError("Unexpected statement. Expected an else or else if statement.");
                }
            }

            m_CodeGenerator.DefineLabel(endIfBlockLabel);
            m_CodeGenerator.EmitAuditTrailMessage(19726607);
        }

        /// <summary>
        /// Stops at the first child that is not an else-if and leaves it as the enumerator's
        /// Current for the caller to check.
        /// </summary>
        private void ProcessElseIf(IEnumerator<ISyntaxNode> nodeEnumerator, object endLabel)
        {
            while (nodeEnumerator.MoveNext())
            {
                var elseIfNode = nodeEnumerator.Current as IElseIfNode;
                if (elseIfNode == null)
                    break;

                ProcessIfElseIf(nodeEnumerator.Current as IConditionNode, endLabel);
            }
        }

        /// <summary>
        /// Each condition has its own exit label. When the condition is false, control skips to the
        /// next branch. When it is true, the body runs and then jumps to the end of the whole
        /// block.
        /// </summary>
        private void ProcessIfElseIf(IConditionNode conditionNode, object endLabel)
        {
            EmitAndIncrementLineNumber();
            EmitLineReference(conditionNode);

            var ifNode = conditionNode as IIfNode;
            var exitIfElseIfLabel = m_CodeGenerator.CreateLabel();

            var conditionExpression = conditionNode.ConditionExpression;
            ProcessExpression(conditionExpression, null);

            // The message id for the audit entry depends on whether this is the if or an else-if.
            var messageNumber =
                (ifNode != null) ? 19726604 : 19726605;
            var formattedExpression = conditionExpression.Format(ExpressionFormatOptions.RemoveComments);
            m_CodeGenerator.EmitConditionAuditTrailMessage(messageNumber, formattedExpression);

            m_CodeGenerator.EmitJumpIfFalse(exitIfElseIfLabel);
            ProcessChildNodes(conditionNode);
            m_CodeGenerator.EmitJump(endLabel);
            m_CodeGenerator.DefineLabel(exitIfElseIfLabel);
        }

        /// <summary>
        /// Compiles one expression tree on its own, with an empty context: no node, no result
        /// symbol, no hysteresis and no cycle label. It sets the method but leaves the line counter
        /// and the other statement state untouched.
        /// </summary>
        internal void CompileExpression(IMethod method, IExpressionTreeNode node)
        {
            m_Method = method;
            m_ExpressionTreeWalker.Method = method;

            var context = new ExpressionTreeWalkerContext(null, null, null, null);
            m_ExpressionTreeWalker.ProcessExpressionTree(context, node);
        }

        /// <summary>
        /// Same as CompileExpression, but with the given hysteresis in the context.
        /// </summary>
        internal void CompileExpressionUsingHysteresis(IMethod method, IExpressionTreeNode node, double? hysteresis)
        {
            m_Method = method;
            m_ExpressionTreeWalker.Method = method;

            var context = new ExpressionTreeWalkerContext(null, null, hysteresis, null);
            m_ExpressionTreeWalker.ProcessExpressionTree(context, node);
        }

        private void ProcessExpression(ICommandStepParameter stepParameter)
        {
            // The parameter's symbol becomes the result symbol, so the value is compiled for the
            // parameter it fills.
            ProcessExpression(stepParameter.Expression, stepParameter.Symbol);
        }

        private void ProcessExpression(IValueExpression expression, ISymbol resultSymbol)
        {
            // The context takes the current statement state: the node for error locations, plus
            // the hysteresis and cycle label, which are null outside a trigger condition or a
            // virtual channel formula.
            var context = new ExpressionTreeWalkerContext(m_currentNode, resultSymbol, m_Hysteresis, m_VirtualChannelCycleLocation);
            m_ExpressionTreeWalker.ProcessExpression(context,expression);
        }

        /// <summary>
        /// Unlike the error paths, a warning does not set HasErrors. Nothing is built when no
        /// callback is attached.
        /// </summary>
        private void ReportWarning(string message)
        {
            if (OnError != null)
            {
                var location = (m_currentNode != null) ? m_currentNode.Id.ToString() : null;
                var device = GetCurrentDeviceName();
                OnError(AuditLevel.Warning, message, location, device);
            }
        }

        private void ReportMessage(AuditLevel auditLevel, string message, string location, string device)
        {
            // Every message from the expression walker counts as an error, whatever its audit
            // level.
            m_HasErrors = true;

            if (OnError != null)
            {
                OnError(auditLevel, message, location, device);
            }
        }

        /// <summary>
        /// HasErrors is set even when no callback is attached. The message is formatted only when a
        /// callback will receive it.
        /// </summary>
        private void ReportError(string format, params object[] args)
        {
            m_HasErrors = true;

            if (OnError != null)
            {
                var message = string.Format(CultureInfo.CurrentCulture, format, args);
                var location = (m_currentNode != null) ? m_currentNode.Id.ToString() : null;
                var device = GetCurrentDeviceName();
                OnError(AuditLevel.Error, message, location, device);
            }
        }

        /// <summary>
        /// Walks up the parents of the current node's symbol to the nearest device and returns its
        /// path. Returns null when the node carries no symbol or no device is found above it.
        /// </summary>
        private string GetCurrentDeviceName()
        {
            var symbolNode = m_currentNode as ISymbolStepNode;

            if (symbolNode != null)
            {
                var symbol = symbolNode.Symbol;
                while (symbol != null && !(symbol is IDevice))
                {
                    symbol = symbol.Parent;
                }

                if (symbol != null)
                    return symbol.Path;
            }

            return null;
        }

        /// <summary>
        /// A reference can be built only for symbols that expose their XML node. Any other symbol
        /// throws InvalidOperationException.
        /// </summary>
        public virtual SymbolReference GetSymbolReference(ISymbol symbol)
        {
            var usecase = symbol as ISymbolXmlAccess;
            if (usecase == null)
                throw new InvalidOperationException(string.Format("Symbol '{0}' is not associated with a node", symbol.Path));

            return new SymbolReference(symbol, usecase.Node);
        }

        /// <summary>
        /// Walks up from the symbol to its device and creates that device's timetable on first use,
        /// so all gradient properties of one device share one timetable.
        /// </summary>
        private InstrumentMethodTimetable GetTimetable(ISymbol symbol)
        {
            var device = symbol as IDevice;
            while(device == null)             
            {
                symbol = symbol.Parent;
                device = symbol as IDevice;
            }

            if (!m_Timetables.ContainsKey(device))
                m_Timetables[device] = CreateTimetable(device);

            return m_Timetables[device];
        }

        /// <summary>
        /// A timetable references its device, the device's Curve child if it has one, and its
        /// ConstantGradient child if it has one. SingleOrDefault throws when more than one child
        /// carries that attribute.
        /// </summary>
        public virtual InstrumentMethodTimetable CreateTimetable(IDevice device)
        {
            var deviceReference = GetSymbolReference(device);
            var curveSymbol = device.Child("Curve");
            SymbolReference curveReference = null;
            if (curveSymbol != null)
                curveReference = GetSymbolReference(curveSymbol);

            SymbolReference constantGradientReference =
                device.Children.Where(child => IsConstantGradientSymbol(child))
                .Select(child => GetSymbolReference(child)).SingleOrDefault();

            return new InstrumentMethodTimetable(deviceReference, curveReference,
                constantGradientReference);
        }

        private static bool IsConstantGradientSymbol(ISymbol symbol)
        {
            var value = symbol.GetAttribute("ConstantGradient");
            // Only the exact, case-sensitive text "true" counts.
            var constantGradient = !string.IsNullOrEmpty(value) && (value == "true");
            return constantGradient;
        }

        private static ICommandStepParameter GetParameter(string name, ICommandStepParameterCollection parameters)
        {
            ICommandStepParameter parameter = null;

            try
            {
                // The name indexer throws ArgumentException for a name that is not present, and
                // that case is turned into a null result.
                parameter = parameters[name];
            }
            catch (ArgumentException)
            {
                // Parameter is not specified
            }

            return parameter;
        }

        /// <summary>
        /// Returns the numeric constant or null. The out flag is true when there is nothing to read
        /// (null or no value) or when the value is a numeric constant, and false when a value is
        /// present but is not a numeric constant. Callers treat a false flag as an error.
        /// </summary>
        private static double? GetConstantNumericValue(IValueExpression expression, out bool valueIsEmptyOrConstant)
        {
            double? value = null;

            if ((expression != null) && expression.HasValue)
            {
                if (expression.HasValidConstantValue)
                {
                    value = expression.ValueAsConstantDouble;
                    valueIsEmptyOrConstant = value != null;
                }
                else
                {
                    valueIsEmptyOrConstant = false;
                }
            }
            else
            {
                valueIsEmptyOrConstant = true;
            }

            return value;
        }
    }
}
