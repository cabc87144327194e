namespace Mivotor.Chromeleon.Instruments.Server {
	using System;
	using System.Diagnostics.CodeAnalysis;
	using System.Globalization;
	using Mivotor.Chromeleon.Common.Symbols.Expressions;
	using Mivotor.Chromeleon.Common.Symbols.Interfaces;
	using Mivotor.Chromeleon.Common.Symbols.Xml;
	using Mivotor.Chromeleon.InstrumentMethod.Interfaces;
	using Mivotor.Chromeleon.Instruments.Server.Bridge;
	using Mivotor.Chromeleon.Instruments.Server.Properties;

	/// <summary>
	/// Walks the tree representing a method expression and generates bytecodes that represent
	/// the expression in an optimized format. Generates bytecodes based on the InstrumentMethodOpCodes
	/// which represent non-interruptible machine level instructions that may operation on various types
	/// and various number of operands.
	/// </summary>
	/// <remarks>
	/// Due to the coding nature of this system, some rules have been relaxed for this class. As such,
	/// it is not expected to conform to all standard coding rules used in this project in some cases.
	/// In particular, since expressions are implemented in a traditional tree walking approach, this class
	/// needs to be able to walk those expression trees in a known way and emit bytecodes. It also means
	/// that no common base interface is shared between the trees and as such generic tree walking with
	/// polymorphism is NOT possible.
	/// </remarks>
	internal class ExpressionTreeWalker {
		#region Fields
		private Func<ISymbol, SymbolReference> m_GetSymbolReferenceFunc;
		private InstrumentMethodTreeWalker.MessageCallback m_MessageCallback;
		private InstrumentMethod.Interfaces.IMethod m_Method;
		private InstrumentMethodCodeGenerator m_CodeGenerator;
		#endregion

		#region Constructors
		/// <summary>
		/// Initializes a new instance of the ExpressionTreeWalker class.
		/// </summary>
		/// <param name="codeGenerator"></param>
		/// <param name="messageCallback"></param>
		public ExpressionTreeWalker(InstrumentMethodCodeGenerator codeGenerator, InstrumentMethodTreeWalker.MessageCallback messageCallback, Func<ISymbol, SymbolReference> getSymbolReferenceCallback, PreflightType preflightType) {
			m_CodeGenerator = codeGenerator;
			m_MessageCallback = messageCallback;
			m_GetSymbolReferenceFunc = getSymbolReferenceCallback;
			this.PreflightType = preflightType;
		}
		#endregion

		#region Properties

		public PreflightType PreflightType { get; private set; }

		public InstrumentMethod.Interfaces.IMethod Method {
			get { return m_Method; }
			set { m_Method = value; }
		}
		#endregion

		#region Operations

		/// <summary>
		/// Process an expression and generate bytecodes to evaluate it.
		/// </summary>
		/// <param name="context">The processing context.</param>
		/// <param name="expression">The expression to process.</param>
		public void ProcessExpression(ExpressionTreeWalkerContext context, IValueExpression expression) {
			// An invalid expression emits no bytecode at all, so the caller's instruction stream
			// is incomplete; the error reported here is what stops the method from being used.
			if (!expression.IsValid) {
				ReportError(context, expression.ErrorMessage);
				return;
			}

			// The warning check comes before code generation and never stops it, so a warned
			// expression still produces bytecode.
			if(expression.Warning != null && !SupressWarning(expression.Warning))
			{
				ReportWarning(context, expression.Warning.Message);
			}

			// A missing root node still pushes an empty value, which keeps the operand count on
			// the engine stack the same as for any other expression.
			if (expression.RootNode == null) {
				m_CodeGenerator.EmitPushEmpty();
			} else if (expression.HasValidConstantValue) {
				if (expression.RootNode.ValueType == ExpressionValueType.Number) {
					m_CodeGenerator.EmitPush(expression.ValueAsConstantDouble.Value);
				} else if (expression.RootNode.ValueType == ExpressionValueType.String) {
					m_CodeGenerator.EmitPush(expression.ValueAsConstantString);
				} else {
					throw new NotImplementedException(Resources.ErrorUnimplementedConstantType);
				}
			} else {
				ProcessExpressionTree(context, expression.RootNode);
			}
		}

		/// <summary>
		/// Determines whether or not a warning needs to be displayed in audit trail, delog or...
		/// </summary>
		/// <returns>True if the warning should not be shown.</returns>
		private bool SupressWarning(ExpressionException warning)
		{
			// Unused custom variable warnings are hidden during every preflight except a method
			// copy; all other warning ids are always reported.
			return warning.Id == ExpressionErrorId.UnusedCustomVariable && this.PreflightType != global::Mivotor.Chromeleon.InstrumentMethod.Interfaces.PreflightType.MethodCopy;
		}

		#endregion

		#region Implementation
		/// <summary>
		/// Walks the expression tree starting at the node that exposes the <see cref="IExpressionTreeNode"/> interface.
		/// </summary>
		/// <param name="context">The processing context.</param>
		/// <param name="node">The expression interface.</param>
		internal void ProcessExpressionTree(ExpressionTreeWalkerContext context, IExpressionTreeNode node) {
			// Constant subtrees are pushed directly at any depth, so an operator node only walks
			// children that are not constant.
			if (node.IsConstExpression)
				ProcessConstantExpression(context, node);
			else {
				switch (node.NodeType) {
					// The MultiplyOrDivide node type always maps to multiplication; division is
					// handled only through the separate Divide node type.
					case ExpressionNodeType.MultiplyOrDivide:
						ProcessBinaryOperator(context, node, InstrumentMethodOpcode.Mul);
						break;

					case ExpressionNodeType.Divide:
						ProcessBinaryOperator(context, node, InstrumentMethodOpcode.Div);
						break;

					case ExpressionNodeType.Negate:
						ProcessUnaryOperator(context, node, InstrumentMethodOpcode.Neg);
						break;

					case ExpressionNodeType.Exponential:
						ProcessBinaryOperator(context, node, InstrumentMethodOpcode.Exp);
						break;

					case ExpressionNodeType.Plus:
						// Plus is the only arithmetic operator that picks its opcode from the
						// node's result type; a string result concatenates instead of adding.
						if (node.ValueType == ExpressionValueType.Number)
							ProcessBinaryOperator(context, node, InstrumentMethodOpcode.Add);
						else if (node.ValueType == ExpressionValueType.String)
							ProcessBinaryOperator(context, node, InstrumentMethodOpcode.ConcatStr);
						else
							throw new NotImplementedException(Resources.ErrorUnimplementedExpressionValueType);
						break;

					case ExpressionNodeType.Minus:
						ProcessBinaryOperator(context, node, InstrumentMethodOpcode.Sub);
						break;

					case ExpressionNodeType.Modulus:
						ProcessBinaryOperator(context, node, InstrumentMethodOpcode.Mod);
						break;

					case ExpressionNodeType.And:
						ProcessBinaryOperator(context, node, InstrumentMethodOpcode.And);
						break;

					case ExpressionNodeType.Or:
						ProcessBinaryOperator(context, node, InstrumentMethodOpcode.Or);
						break;

					case ExpressionNodeType.LessThan:
						// Ordering comparisons pick their opcode from the left operand's type, so
						// both operands are expected to share that type.
						if (node.LeftNode.ValueType == ExpressionValueType.Number)
							ProcessBinaryOperator(context, node, InstrumentMethodOpcode.LthReal);
						else if (node.LeftNode.ValueType == ExpressionValueType.String)
							ProcessBinaryOperator(context, node, InstrumentMethodOpcode.LtStr);
						else
							throw new NotImplementedException(Resources.ErrorUnimplementedExpressionValueType);
						break;

					case ExpressionNodeType.LessThanOrEquals:
						if (node.LeftNode.ValueType == ExpressionValueType.Number)
							ProcessBinaryOperator(context, node, InstrumentMethodOpcode.LeqReal);
						else if (node.LeftNode.ValueType == ExpressionValueType.String)
							ProcessBinaryOperator(context, node, InstrumentMethodOpcode.LeqStr);
						else
							throw new NotImplementedException(Resources.ErrorUnimplementedExpressionValueType);
						break;

					case ExpressionNodeType.GreaterThan:
						// With a nonzero hysteresis the generic comparison opcode is emitted
						// together with the hysteresis value; otherwise the plain real-valued
						// opcode is used. Zero hysteresis counts as no hysteresis.
						if (context.UseHysteresis) {
							ProcessBinaryOperatorHysteresis(context, node, InstrumentMethodOpcode.Gth);
						}
						else {
							ProcessBinaryOperator(context, node, InstrumentMethodOpcode.GthReal);
						}
						break;

					case ExpressionNodeType.GreaterThanOrEquals:
						if (context.UseHysteresis) {
							ProcessBinaryOperatorHysteresis(context, node, InstrumentMethodOpcode.Geq);
						}
						else {
							ProcessBinaryOperator(context, node, InstrumentMethodOpcode.GeqReal);
						}
						break;

					case ExpressionNodeType.Equals:
						if (context.UseHysteresis) {
							ProcessBinaryOperatorHysteresis(context, node, InstrumentMethodOpcode.Equ);
						}
						else {
							ProcessBinaryOperator(context, node, InstrumentMethodOpcode.EquReal);
						}
						break;

					case ExpressionNodeType.NotEquals:
						if (context.UseHysteresis) {
							ProcessBinaryOperatorHysteresis(context, node, InstrumentMethodOpcode.Neq);
						}
						else {
							ProcessBinaryOperator(context, node, InstrumentMethodOpcode.NeqReal);
						}
						break;

					case ExpressionNodeType.Not:
						ProcessUnaryOperator(context, node, InstrumentMethodOpcode.Not);
						break;

					case ExpressionNodeType.Typecast:
						// The operand is emitted first, so the cast instruction that follows works
						// on the value already on the stack.
						ProcessExpressionTree(context, node.LeftNode);

						// A cast target needs a result symbol; with none, the string has nowhere
						// to be converted to an enumeration.
						if (context.ResultSymbol != null) {
							if (context.CurrentNode is IPropertyStepNode) {
								var symbolReference = m_GetSymbolReferenceFunc(((ISymbolStepNode)(context.CurrentNode as IPropertyStepNode)).Symbol);
								m_CodeGenerator.EmitCastStringToEnumProperty(symbolReference);
							}
							else if (context.CurrentNode is ICommandStepNode) {
								var command = ((context.CurrentNode as ICommandStepNode)).Symbol as ICommand;
								var commandReference = m_GetSymbolReferenceFunc(command);
								m_CodeGenerator.EmitCastStringToEnumParameter(commandReference, context.ResultSymbol.Name);
							}
							else {
								ReportError(context, "Typecast not allowed for elements of type {0}", context.CurrentNode.DisplayName);
							}
						}
						else {
							ReportError(context, "Cannot assign a string to a numeric type property or command parameter");
						}
						break;

					case ExpressionNodeType.Parenthesized:
						ProcessExpressionTree(context, node.LeftNode);
						break;

					case ExpressionNodeType.PropertyReference:
						// A plain custom variable has no value during sequence execution, so
						// referencing one is an error, while an injection custom variable is
						// pushed by reference through its device.
						if (node.ResolvedSymbol != null && node.ResolvedSymbol.Source == PropertySource.Sequence) {
							ReportError(context, Resources.ErrorSequenceCustomVariableHasNoValue, node.ResolvedSymbol.Path);
						}
						else if(node.ResolvedSymbol != null && node.ResolvedSymbol.Source == PropertySource.Injection)
						{
							ProcessInjectionCustomVariable(context, node);
						}
						else
						{
							ProcessPropertyReference(context, node);
						}
						break;

					default: {
							// Any node type not handled above is a hard failure rather than a
							// reported error, so adding a node type requires a case here.
							var message = string.Format(CultureInfo.CurrentCulture, Resources.ErrorExpressionNodeTypeNotImplemented, node.NodeType.ToString());
							throw new NotImplementedException(message);
						}
				}
			}
		}

		/// <summary>
		/// Walks a constant value expression and emits bytecodes to evaluate it.
		/// </summary>
		/// <param name="context">The processing context.</param>
		/// <param name="node">The expression to walk.</param>
		private void ProcessConstantExpression(ExpressionTreeWalkerContext context, IExpressionTreeNode node) {
			if (node.ValueType == ExpressionValueType.Number) {
				m_CodeGenerator.EmitPush(node.ConstantNumber);
			} else if (node.ValueType == ExpressionValueType.String) {
				m_CodeGenerator.EmitPush(node.ConstantString);
			} else {
				throw new NotImplementedException(Resources.ErrorUnimplementedConstantType);
			}
		}

		/// <summary>
		/// Walks a binary operator expression.
		/// </summary>
		/// <param name="context">The processing context.</param>
		/// <param name="expression">The expression to walk.</param>
		/// <param name="operatorOpcode">The operator bytecode.</param>
		private void ProcessBinaryOperator(ExpressionTreeWalkerContext context, IExpressionTreeNode expression, InstrumentMethodOpcode operatorOpcode) {
			// Left is emitted before right so the engine sees operands in source order; swapping
			// them would reverse Sub, Div, Mod, Exp and the comparisons.
			ProcessExpressionTree(context, expression.LeftNode);
			ProcessExpressionTree(context, expression.RightNode);

			m_CodeGenerator.EmitOperator(operatorOpcode);
		}

		/// <summary>
		/// Walks a binary operator expression where the operator should use hysteresis if defined.
		/// </summary>
		/// <param name="context">The processing context.</param>
		/// <param name="expression">The expression to walk.</param>
		/// <param name="operatorOpcode">The operator bytecode.</param>
		private void ProcessBinaryOperatorHysteresis(ExpressionTreeWalkerContext context, IExpressionTreeNode expression, InstrumentMethodOpcode operatorOpcode) {
			ProcessExpressionTree(context, expression.LeftNode);
			ProcessExpressionTree(context, expression.RightNode);

			// This is only reached when UseHysteresis is true, which guarantees Hysteresis has a
			// value.
			m_CodeGenerator.EmitOperatorHysteresis(operatorOpcode, context.Hysteresis.Value);
		}

		/// <summary>
		/// Walks a unary operator expression.
		/// </summary>
		/// <param name="context">The processing context.</param>
		/// <param name="expression">The expression to walk.</param>
		/// <param name="operatorOpcode">The operator bytecode.</param>
		private void ProcessUnaryOperator(ExpressionTreeWalkerContext context, IExpressionTreeNode expression, InstrumentMethodOpcode operatorOpcode) {
			ProcessExpressionTree(context, expression.LeftNode);
			m_CodeGenerator.EmitOperator(operatorOpcode);
		}

		/// <summary>
		/// Walks a symbol reference expression.
		/// </summary>
		/// <param name="context">The processing context.</param>
		/// <param name="expression">The expression to walk.</param>
		private void ProcessPropertyReference(ExpressionTreeWalkerContext context, IExpressionTreeNode expression) {
			// When resolution fails nothing is pushed, and the error has already been reported.
			var reference = GetSymbolReference(context, expression);
			if (reference != null) {
				// Inside a virtual channel formula, a signal reference becomes a per-cycle signal
				// read of its device instead of a plain value push.
				if (context.ProcessingVirtualChannelFormula && context.VirtualChannelCycleLocation != null && IsSignalReference(reference)) {
					m_CodeGenerator.EmitVirtualChannelFormulaSignal(reference.Device, context.VirtualChannelCycleLocation);
				}
				else {
					m_CodeGenerator.EmitPush(reference);
				}
			}
		}

		/// <summary>
		/// Walks an injection custom variable reference expression.
		/// </summary>
		/// <param name="context">The processing context.</param>
		/// <param name="node">The expression to walk.</param>
		private void ProcessInjectionCustomVariable(ExpressionTreeWalkerContext context, IExpressionTreeNode node)
		{
			// An injection custom variable has to sit two levels below a device, as symbol, then
			// container, then device; any other shape is reported and nothing is emitted.
			ISymbol customVariableContainer = node.ResolvedSymbol.Parent;

			if(customVariableContainer == null)
			{
				ReportError(context, Resources.ErrorInvalidCustomVariableContainer, node.ResolvedSymbol);
				return;
			}

			IDevice device = customVariableContainer.Parent as IDevice;

			if(device == null)
			{
				ReportError(context, Resources.ErrorInvalidCustomVariableContainer, node.ResolvedSymbol);
				return;
			}

			SymbolReference deviceReference = m_GetSymbolReferenceFunc(device);
			m_CodeGenerator.EmitPushCustomVariableReference(deviceReference, node.ResolvedSymbol.Name);
		}

		/// <summary>
		/// Finds a new or previously generated <see cref="SymbolReference"/> for specified tree node.
		/// </summary>
		/// <param name="context">The processing context.</param>
		/// <param name="node">The expression node whose path refers to the symbol.</param>
		/// <returns>The referenced symbol.</returns>
		[SuppressMessage("Microsoft.Design", "CA1031", Justification="Service already provides overview exception report")]
		private SymbolReference GetSymbolReference(ExpressionTreeWalkerContext context, IExpressionTreeNode node) {
			// Path resolution also expands the method's macros and asks for error text, which is
			// passed on unchanged when resolution fails.
			var result = m_Method.SymbolTable.ResolvePath(node.Value, ResolvePathOptions.ShowError, m_Method.Macros);

			if (!result.Success) {
				ReportError(context, result.ErrorMessage);
				return null;
			}

			return m_GetSymbolReferenceFunc(result.ResolvedSymbol);
		}

		/// <summary>
		/// Reports a warning back to the client.
		/// </summary>
		/// <param name="context">The processing context.</param>
		/// <param name="message">The message to send to the client.</param>
		private void ReportWarning(ExpressionTreeWalkerContext context, string message) {
			if (m_MessageCallback != null) {
				// Step id and device name are null when there is no current node, so messages can
				// also be sent without step context.
				string stepId = context.CurrentNode != null ? context.CurrentNode.Id.ToString() : null;
				string deviceName = GetDeviceName(context.CurrentNode);
				m_MessageCallback(AuditLevel.Warning, message, stepId, deviceName);
			}
		}

		/// <summary>
		/// Reports an error back to the client.
		/// </summary>
		/// <param name="context">The processing context.</param>
		/// <param name="format">The message format to send to the client.</param>
		/// <param name="args">The message format arguments.</param>
		[SuppressMessage("Microsoft.Design", "CA1062", Justification="IMethod is not defined as null")]
		private void ReportError(ExpressionTreeWalkerContext context, string format, params object[] args) {
			if (m_MessageCallback != null) {
				// Arguments are formatted only when a callback exists, so a null callback silently
				// drops errors.
				var message = string.Format(CultureInfo.CurrentCulture, format, args);
				string stepId = context.CurrentNode != null ? context.CurrentNode.Id.ToString() : null;
				string deviceName = GetDeviceName(context.CurrentNode);
				m_MessageCallback(AuditLevel.Error, message, stepId, deviceName);
			}
		}

		/// <summary>
		/// Returns the device / system name for the specified node or null if the node is not in a device.
		/// </summary>
		/// <remarks>
		/// Used for error reporting.
		/// </remarks>
		/// <param name="node">The node.</param>
		/// <returns>The device / system name tree node path containing the node.</returns>
		private static string GetDeviceName(InstrumentMethod.Interfaces.ISyntaxNode node) {
			var symbolNode = node as ISymbolStepNode;
			if (symbolNode != null) {
				var device = symbolNode.Symbol;
				// Walks up the parents to the nearest device ancestor; the result is null if the
				// node has no device above it.
				while (device != null && !(device is IDevice)) {
					device = device.Parent;
				}

				if (device != null) {
					return device.Path;
				}
			}

			return null;
		}

		/// <summary>
		/// True for a virtual channel itself, or for a channel property that is a signal, either
		/// named Signal or inside a Signal group, whose owning device is a virtual channel.
		/// </summary>
		private static bool IsSignalReference(SymbolReference propertyReference)
		{
			bool signalReference = false;

			if (propertyReference == null) {
				throw new ArgumentNullException("propertyReference");
			}

			var symbol = propertyReference.Symbol;

			if (symbol == null) {
				return false;
			}

			if (symbol.Type == SymbolType.VirtualChannel) {
				signalReference = true;
			}
			else if (symbol.Type == SymbolType.ChannelProperty) {
				// A channel property is expected to have a parent here; it is dereferenced without
				// a null check.
				var signal = symbol.Parent;
				if ((signal.Type == SymbolType.PropertyGroup && signal.Name.Equals("Signal", StringComparison.OrdinalIgnoreCase)) ||
					(symbol.Name.Equals("Signal", StringComparison.OrdinalIgnoreCase))) {
						var device = ParentDeviceSymbol(signal);
						if (device != null && device.Type == SymbolType.VirtualChannel) {
							signalReference = true;
						}
				}
			}

			return signalReference;
		}

		private static ISymbol ParentDeviceSymbol(ISymbol symbol)
		{
			if (symbol == null) {
				throw new ArgumentNullException("symbol");
			}

			// Stops at the first virtual channel, device or system ancestor, or returns null at
			// the root.
			while (symbol != null && symbol.Type != SymbolType.VirtualChannel && symbol.Type != SymbolType.Device && symbol.Type != SymbolType.System) {
				symbol = symbol.Parent;
			}

			return symbol;
		}

		#endregion
	}

	internal struct ExpressionTreeWalkerContext
	{
		private ISyntaxNode m_CurrentNode;
		private ISymbol m_ResultSymbol;
		private double? m_Hysteresis;
		private object m_VirtualChannelCycleLocation;

		public ExpressionTreeWalkerContext(ISyntaxNode currentNode, ISymbol resultSymbol, double? hysteresis, object virtualChannelCycleLocation) {
			// This assignment clears all fields before the explicit ones are set, as a struct
			// constructor requires.
			this = new ExpressionTreeWalkerContext();
			m_CurrentNode = currentNode;
			m_ResultSymbol = resultSymbol;
			m_Hysteresis = hysteresis;
			m_VirtualChannelCycleLocation = virtualChannelCycleLocation;
		}

		public bool UseHysteresis {
			// Zero is treated the same as no hysteresis, so only a nonzero value switches
			// comparisons to their hysteresis opcodes.
			get { return m_Hysteresis != null && m_Hysteresis.Value != 0; }
		}

		public double? Hysteresis {
			get { return m_Hysteresis; }
		}

		public ISyntaxNode CurrentNode {
			get { return m_CurrentNode; }
		}

		public object VirtualChannelCycleLocation
		{
			get { return m_VirtualChannelCycleLocation; }
		}

		public bool ProcessingVirtualChannelFormula {
			// A non-null cycle location is what marks a virtual channel formula; there is no
			// separate flag.
			get { return m_VirtualChannelCycleLocation != null; }
		}

		public ISymbol ResultSymbol {
			get { return m_ResultSymbol; }
		}
	}
}
