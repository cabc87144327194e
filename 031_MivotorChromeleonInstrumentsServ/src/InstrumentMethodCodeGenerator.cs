/*
 * Builds a flat byte program for the instrument in an in-memory stream, where each public Emit
 * method writes a one-byte opcode followed by its operands. Operands are little-endian numbers
 * from BinaryWriter, zero-terminated strings and symbol paths. Jump targets are labels:
 * CreateLabel hands out a label, the jump emitters write a 4-byte slot for it, and DefineLabel
 * fixes its position and patches every slot written before that. Code() returns the bytes only
 * once each created label has been defined. EmitTimetables and Emit3rdPartyData return start
 * offsets that the caller reports alongside the code.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using Mivotor.Chromeleon.InstrumentMethod.Interfaces;
using Mivotor.Chromeleon.InstrumentMethod.Interfaces.DataBlocks;
using Mivotor.Chromeleon.Instruments.Server.Bridge;
using Mivotor.Chromeleon.Instruments.Server.Properties;
using Wintellect.PowerCollections;

namespace Mivotor.Chromeleon.Instruments.Server
{
    // Generates opcodes for the programmable instrument.
    internal class InstrumentMethodCodeGenerator : IDisposable
    {
        // References to labels are resolved when a label is defined. This class contains all information necessary to resolve
        // references that were emitted before actually defining the label position.
        private class Label
        {
            /// <summary>
            /// The generator that created the label; CheckLabel rejects a label whose Owner is a
            /// different generator.
            /// </summary>
            public InstrumentMethodCodeGenerator Owner;
            /// <summary>
            /// Null until DefineLabel runs, then the byte offset in the stream that jumps to this
            /// label resolve to.
            /// </summary>
            public int? Position;
            /// <summary>
            /// Stream offsets of 4-byte placeholder slots written while Position was still null;
            /// DefineLabel patches them and then sets this list to null.
            /// </summary>
            public List<int> References = new List<int>();
        }

        /// <summary>
        /// Set by Dispose(bool) so that a second Dispose call does nothing.
        /// </summary>
        bool m_Disposed;
        /// <summary>
        /// Holds the generated code; m_Writer writes into it, and both share one position that
        /// DefineLabel moves while patching.
        /// </summary>
        MemoryStream m_Stream;
        BinaryWriter m_Writer;
        /// <summary>
        /// The only opcodes EmitOperator accepts. The comparisons Gth, Geq, Equ and Neq are not in
        /// this set; they are written only through EmitOperatorHysteresis.
        /// </summary>
        static Set<InstrumentMethodOpcode> m_OperatorOpcodes = new Set<InstrumentMethodOpcode>(new[] {
            InstrumentMethodOpcode.Add, InstrumentMethodOpcode.Sub, InstrumentMethodOpcode.Mul, InstrumentMethodOpcode.Div,
            InstrumentMethodOpcode.Mod, InstrumentMethodOpcode.Exp, InstrumentMethodOpcode.Neg, InstrumentMethodOpcode.Not,
            InstrumentMethodOpcode.And, InstrumentMethodOpcode.Or, InstrumentMethodOpcode.ConcatStr,
            InstrumentMethodOpcode.LthReal, InstrumentMethodOpcode.LeqReal, InstrumentMethodOpcode.GthReal, InstrumentMethodOpcode.GeqReal,
            InstrumentMethodOpcode.EquReal, InstrumentMethodOpcode.NeqReal, InstrumentMethodOpcode.LtStr, InstrumentMethodOpcode.LeqStr });
        /// <summary>
        /// Incremented by CreateLabel and decremented by DefineLabel. A label that is created but
        /// never defined blocks Code(), even if nothing refers to it.
        /// </summary>
        int m_UndefinedLabels;

        public InstrumentMethodCodeGenerator()
        {
            m_Stream = new MemoryStream();
            m_Writer = new BinaryWriter(m_Stream);
        }

        /// <summary>
        /// Returns the whole stream content regardless of the current writer position, but only
        /// when no label remains undefined, so no slot can still hold its 0 placeholder.
        /// </summary>
        public byte[] Code()
        {
            if (m_UndefinedLabels > 0)
            {
                throw new InvalidOperationException(Resources.ErrorNotAllLabelsDefined);
            }
            return m_Stream.ToArray();
        }

        public virtual object CreateLabel()
        {
            var label = new Label();
            label.Owner = this;
            m_UndefinedLabels++;
            return label;
        }

        /// <summary>
        /// Defining a label twice throws before anything is written, so already patched slots are
        /// never rewritten with a new position.
        /// </summary>
        public virtual void DefineLabel(object label)
        {
            var l = CheckLabel(label);
            if (l.Position != null)
            {
                throw new InvalidOperationException(Resources.ErrorLabelDefinedTwice);
            }
            // Seeking to the end yields the current code length, which is the offset of the next
            // instruction emitted, and that becomes the label's position.
            l.Position = (int)m_Writer.Seek(0, SeekOrigin.End);
            m_UndefinedLabels--;

            // Resolve all other references
            foreach (int reference in l.References)
            {
                // Overwrites a placeholder in place. For example, a reference recorded at offset
                // 21 and a label defined at 40 put the int 40 into bytes 21 to 24.
                m_Writer.Seek(reference, SeekOrigin.Begin);
                m_Writer.Write(l.Position.Value);
            }

            // Moves back to the end so later emits append after the code instead of overwriting
            // the bytes that follow the last patched slot.
            m_Writer.Seek(0, SeekOrigin.End);
            // No longer needed, because EmitLabelReference writes Position directly once it is
            // known.
            l.References = null;
        }

        /// <summary>
        /// Each jump-style emitter writes its opcode followed by a 4-byte target from
        /// EmitLabelReference.
        /// </summary>
        public virtual void EmitJump(object label)
        {
            Emit(InstrumentMethodOpcode.Branch);
            EmitLabelReference(label);
        }

        public virtual void EmitCycle(object label)
        {
            Emit(InstrumentMethodOpcode.Cycle);
            EmitLabelReference(label);
        }

        public virtual void EmitJumpIfTrue(object label)
        {
            Emit(InstrumentMethodOpcode.BranchIfTrue);
            EmitLabelReference(label);
        }

        public virtual void EmitJumpIfFalse(object label)
        {
            Emit(InstrumentMethodOpcode.BranchIfFalse);
            EmitLabelReference(label);
        }

        public virtual void EmitJumpNotTriggered(object label)
        {
            Emit(InstrumentMethodOpcode.BranchNotTriggered);
            EmitLabelReference(label);
        }

        public virtual void EmitRetrigger(object label)
        {
            Emit(InstrumentMethodOpcode.ReTrigger);
            EmitLabelReference(label);
        }

        public virtual void EmitDelay()
        {
            Emit(InstrumentMethodOpcode.Delay);
        }

        public virtual void EmitDelayCommand()
        {
            Emit(InstrumentMethodOpcode.DelayCommand);
        }

        /// <summary>
        /// For an already defined label (a backward jump), the real offset is written at once.
        /// Otherwise the slot offset is recorded and 0 is written, to be patched by DefineLabel.
        /// </summary>
        void EmitLabelReference(object label)
        {
            var l = CheckLabel(label);
            if (l.Position != null)
            {
                Emit(l.Position.Value);
            }
            else
            {
                // The current position is the slot about to be written. If the Branch opcode sits
                // at offset 20, this records 21.
                l.References.Add((int)m_Stream.Position);
                Emit(0);
            }
        }

        /// <summary>
        /// Throws ArgumentNullException for null and ArgumentException for any object that is not a
        /// Label from this generator.
        /// </summary>
        Label CheckLabel(object label)
        {
            if (label == null)
            {
                throw new ArgumentNullException("label");
            }
            var l = label as Label;
            if (l == null || l.Owner != this)
            {
                throw new ArgumentException(Resources.ErrorLabelNotFromThis, "label");
            }
            return l;
        }

        /// <summary>
        /// A constant push is the opcode followed by the 8-byte double.
        /// </summary>
        public virtual void EmitPush(double value)
        {
            Emit(InstrumentMethodOpcode.PushDoubleConstant);
            Emit(value);
        }

        public virtual void EmitPush(string value)
        {
            Emit(InstrumentMethodOpcode.PushStringConstant);
            Emit(value);
        }

        /// <summary>
        /// Picks the push opcode from the property's internal type, then writes the property
        /// address. Any other internal type throws before a single byte is written, so the stream
        /// stays consistent.
        /// </summary>
        public virtual void EmitPush(SymbolReference property)
        {
            // Emit push opcode
            switch (property.InternalType)
            {
                case InternalTypeCode.SByte:
                    Emit(InstrumentMethodOpcode.PushShort);
                    break;
                case InternalTypeCode.Int16:
                    Emit(InstrumentMethodOpcode.PushLong);
                    break;
                case InternalTypeCode.Int32:
                    Emit(InstrumentMethodOpcode.PushInt32);
                    break;
                case InternalTypeCode.Single:
                    Emit(InstrumentMethodOpcode.PushSingle);
                    break;
                case InternalTypeCode.Double:
                    Emit(InstrumentMethodOpcode.PushDouble);
                    break;
                case InternalTypeCode.AnsiString:
                    Emit(InstrumentMethodOpcode.PushString);
                    break;
                default:
                    throw new ArgumentException(Resources.ErrorInvalidInternalType);
            }

            // Emit address of property
            Emit(property.PropertyAddress);
        }

        public virtual void EmitPushEmpty()
        {
            Emit(InstrumentMethodOpcode.PushEmpty);
        }

        /// <summary>
        /// Writes the device of the symbol and the variable name as a zero-terminated string after
        /// the opcode.
        /// </summary>
        public virtual void EmitPushCustomVariableReference(SymbolReference deviceSymbol, string variableName)
        {
            Emit(InstrumentMethodOpcode.PushCustomVariableReference);
            Emit(deviceSymbol.Device);
            Emit(variableName);
        }

        /// <summary>
        /// Rejects any opcode outside m_OperatorOpcodes, so only single-byte operators without
        /// operands pass through here.
        /// </summary>
        public virtual void EmitOperator(InstrumentMethodOpcode opcode)
        {
            if (!m_OperatorOpcodes.Contains(opcode))
            {
                var message = string.Format(CultureInfo.CurrentCulture, Resources.ErrorNotAnOperator, opcode);
                throw new ArgumentException(message);
            }
            Emit(opcode);
        }

        /// <summary>
        /// Only Gth, Geq, Equ and Neq are allowed. The output is the comparison opcode, then
        /// AddHysteresis, then the 8-byte hysteresis value.
        /// </summary>
        public virtual void EmitOperatorHysteresis(InstrumentMethodOpcode opcode, double hysteresis)
        {
            if (opcode != InstrumentMethodOpcode.Gth &&
                opcode != InstrumentMethodOpcode.Geq &&
                opcode != InstrumentMethodOpcode.Equ &&
                opcode != InstrumentMethodOpcode.Neq)
            {
                throw new ArgumentException(Resources.ErrorInvalidHysteresisOperator);
            }
            Emit(opcode);
            Emit(InstrumentMethodOpcode.AddHysteresis);
            Emit(hysteresis);
        }

        /// <summary>
        /// AssignValue is followed by device, offset and the full symbol path. EmitGradientStep
        /// below writes the same layout under a different opcode.
        /// </summary>
        public virtual void EmitPop(SymbolReference property)
        {
            Emit(InstrumentMethodOpcode.AssignValue);
            Emit(property.Device);
            Emit(property.Offset);
            EmitSymbolPath(property);
        }

        public virtual void EmitGradientStep(SymbolReference property)
        {
            Emit(InstrumentMethodOpcode.GradientStep);
            Emit(property.Device);
            Emit(property.Offset);
            EmitSymbolPath(property);
        }

        /// <summary>
        /// The returned offset is taken before the loop, so it points at the first table. With no
        /// tables nothing is written and the current end of the code is returned.
        /// </summary>
        public virtual long EmitTimetables(IEnumerable<InstrumentMethodTimetable> tables)
        {
            var offset = m_Stream.Position;
            foreach (var table in tables)
            {
                Emit(InstrumentMethodOpcode.Timetables);
                m_Writer.Write(table.Data());
            }
            return offset;
        }

        /// <summary>
        /// Layout: ExecuteCommand opcode, device, command id, then the symbol path of the command.
        /// </summary>
        public virtual void EmitCommand(SymbolReference command)
        {
            Emit(InstrumentMethodOpcode.ExecuteCommand);

            // Emit instrument index
            Emit(command.Device);

            // Emit command id
            Emit(command.CommandId);
            EmitSymbolPath(command);
        }

        /// <summary>
        /// Only the last id of the symbol path is written. Enumerable.Last throws on an empty path.
        /// </summary>
        public void EmitCastStringToEnumProperty(SymbolReference resultProperty)
        {
            Emit(InstrumentMethodOpcode.CastStringToEnumProperty);

            // Emit symbol id of the property
            Emit(resultProperty.SymbolPath.Last());
        }

        public void EmitCastStringToEnumParameter(SymbolReference command, string parameterName)
        {
            Emit(InstrumentMethodOpcode.CastStringToEnumParameter);

            // Emit symbol id of the command
            Emit(command.SymbolPath.Last());

            // Emit parameter name
            Emit(parameterName);
        }


        /// <summary>
        /// Two passes over the method data: first blocks carrying Data, then blocks carrying
        /// BinaryData and an id. Each written block is AddThirdPartyData, id, byte length and raw
        /// bytes. If at least one block is written, an End opcode closes the section and its start
        /// offset is returned; otherwise nothing is written and null is returned.
        /// </summary>
        internal long? Emit3rdPartyData(IMethodData methodData)
        {
            var offset = (long?)m_Stream.Position;
            bool hasData = false;
            foreach (IPlugInBinaryDataBlock dataBlock in methodData.OfType<IPlugInBinaryDataBlock>())
            {
                if (dataBlock.Data != null)
                {
                    Emit(InstrumentMethodOpcode.AddThirdPartyData);
                    Emit(dataBlock.ID);
                    // The length precedes the raw bytes, because the byte array is written without
                    // any terminator.
                    Emit(dataBlock.Data.Length);
                    Emit(dataBlock.Data);
                    hasData = true;
                }
            }

            foreach (IPlugInDataBlock itmDataBlock in methodData.OfType<IPlugInDataBlock>())
            {
                // Both parts are required here, since the id is emitted through GetCustomDataId on
                // DataBlockId.
                if (itmDataBlock.BinaryData != null && itmDataBlock.DataBlockId != null)
                {
                    Emit(InstrumentMethodOpcode.AddThirdPartyData);
                    Emit(itmDataBlock.DataBlockId.GetCustomDataId());
                    Emit(itmDataBlock.BinaryData.Length);
                    Emit(itmDataBlock.BinaryData);
                    hasData = true;
                }
            }

            if (hasData)
            {
                EmitEnd();
            }
            else
            {
                offset = null;
            }
            return offset;
        }

        public virtual void EmitNodeId(int nodeId)
        {
            Emit(InstrumentMethodOpcode.LogNodeId);
            Emit(nodeId);
        }

        /// <summary>
        /// EmitNodeId, EmitLineNo and EmitTimeMark share one shape: an opcode followed by a single
        /// 4-byte int.
        /// </summary>
        public virtual void EmitLineNo(int lineNo)
        {
            Emit(InstrumentMethodOpcode.LogLineNo);
            Emit(lineNo);
        }

        public virtual void EmitTimeMark(int ticks)
        {
            Emit(InstrumentMethodOpcode.TimeMark);
            Emit(ticks);
        }

        /// <summary>
        /// An equal display name is stored as an empty string, so only its terminating zero byte is
        /// written after the internal name.
        /// </summary>
        public virtual void EmitStageChange(string newStageInternalName, string newStageDisplayName)
        {
            Emit(InstrumentMethodOpcode.StageChange);
            Emit(newStageInternalName);
            // only store the display name if it is different from the internal name
            Emit(newStageInternalName == newStageDisplayName ? string.Empty : newStageDisplayName);
        }

        public virtual void EmitRetentionZeroCrossed()
        {
            Emit(InstrumentMethodOpcode.RetentionZeroCrossed);
        }

        public virtual void EmitProtocol()
        {
            Emit(InstrumentMethodOpcode.LogProtocol);
        }

        public virtual void EmitBeginMessage()
        {
            Emit(InstrumentMethodOpcode.BeginMessage);
        }

        /// <summary>
        /// Writes three opcodes in a fixed order, closing what EmitBeginMessage opened.
        /// </summary>
        public virtual void EmitEndMessage()
        {
            Emit(InstrumentMethodOpcode.LogMessage);
            Emit(InstrumentMethodOpcode.EndMessage);
            Emit(InstrumentMethodOpcode.PopValue);
        }

        /// <summary>
        /// Pushes the value first through EmitPush, so the same internal-type restriction applies,
        /// and then writes LogNumber with the symbol path. EmitLogString below follows the same
        /// order.
        /// </summary>
        public virtual void EmitLogNumber(SymbolReference property)
        {
            EmitPush(property);
            Emit(InstrumentMethodOpcode.LogNumber);
            EmitSymbolPath(property);
        }

        public virtual void EmitLogString(SymbolReference property)
        {
            EmitPush(property);
            Emit(InstrumentMethodOpcode.LogString);
            EmitSymbolPath(property);
        }

        public virtual void EmitLogCustomVariable(SymbolReference deviceSymbol, string variableName)
        {
            Emit(InstrumentMethodOpcode.LogCustomVariable);
            Emit(deviceSymbol.Device);
            Emit(variableName);
        }

        public virtual void EmitAuditTrailMessage(int messageId)
        {
            Emit(InstrumentMethodOpcode.AuditTrailEvent);
            Emit(messageId);
        }

        public virtual void EmitConditionAuditTrailMessage(int messageId, string condition)
        {
            Emit(InstrumentMethodOpcode.AuditTrailCondition);
            Emit(messageId);
            Emit(condition);
        }

        public virtual void EmitEnd()
        {
            Emit(InstrumentMethodOpcode.End);
        }

        public virtual void EmitEndCommand()
        {
            Emit(InstrumentMethodOpcode.EndCommand);
        }

        /// <summary>
        /// Writes the condition text between Wait and BeginWaitCondition. With hold set, a
        /// BeginMessage opcode follows.
        /// </summary>
        public virtual void EmitBeginWait(string condition, bool hold)
        {
            Emit(InstrumentMethodOpcode.Wait);
            Emit(condition);
            Emit(InstrumentMethodOpcode.BeginWaitCondition);
            if (hold)
            {
                Emit(InstrumentMethodOpcode.BeginMessage);
            }
        }

        /// <summary>
        /// Writes the timeout as a 4-byte int, then the label slot. With undoHold set, PopValue is
        /// written before the closing EndWait.
        /// </summary>
        public virtual void EmitEndWait(object label, int timeout, bool undoHold)
        {
            Emit(InstrumentMethodOpcode.WaitFor);
            Emit(timeout);
            EmitLabelReference(label);
            if (undoHold)
            {
                Emit(InstrumentMethodOpcode.PopValue);
            }
            Emit(InstrumentMethodOpcode.EndWait);
        }

        /// <summary>
        /// All arguments are checked before the opcode is written, so a failing call leaves the
        /// stream unchanged. Layout: opcode, 4-byte entry label, name, condition, delay and
        /// hysteresis as 8-byte doubles, and a one-byte flag.
        /// </summary>
        public virtual void EmitStartTrigger(string name, string condition, object entryAddress, double delay, double hysteresis, bool allowImmediateExecution)
        {
            if (name == null)
            {
                throw new ArgumentNullException("name");
            }
            if (condition == null)
            {
                throw new ArgumentNullException("condition");
            }
            if (entryAddress == null)
            {
                throw new ArgumentNullException("entryAddress");
            }
            Emit(InstrumentMethodOpcode.StartScheduler);
            EmitLabelReference(entryAddress);
            Emit(name);
            Emit(condition);
            Emit(delay);
            Emit(hysteresis);
            Emit(allowImmediateExecution);
        }

        public virtual void EmitBeginTrigger()
        {
            Emit(InstrumentMethodOpcode.BeginExecution);
        }

        /// <summary>
        /// The four reference arguments are null-checked before anything is emitted. The evaluate
        /// flag is written as a 4-byte int, unlike the one-byte Emit(bool).
        /// </summary>
        public virtual void EmitStartVirtualChannel(string channelName, string formula, int type, string unit, bool evaluate,
            object virtualChannelCycleLocation)
        {
            if (channelName == null)
            {
                throw new ArgumentNullException("channelName");
            }
            if (formula == null)
            {
                throw new ArgumentNullException("formula");
            }
            if (unit == null)
            {
                throw new ArgumentNullException("unit");
            }
            if (virtualChannelCycleLocation == null)
            {
                throw new ArgumentNullException("virtualChannelCycleLocation");
            }

            Emit(InstrumentMethodOpcode.StartVirtualChannel);
            Emit(channelName);
            Emit(formula);
            Emit(type);
            Emit(unit);
            Emit((evaluate ? 1 : 0));
            EmitLabelReference(virtualChannelCycleLocation);
        }

        public virtual void EmitStoreVirtualChannelCycle()
        {
            Emit(InstrumentMethodOpcode.StoreVirtualChannelCycle);
        }

        /// <summary>
        /// The device address is truncated to a 4-byte int by Emit(IntPtr), and the label slot
        /// follows it.
        /// </summary>
        public virtual void EmitVirtualChannelFormulaSignal(IntPtr deviceAddress, object virtualChannelCycleLocation)
        {
            Emit(InstrumentMethodOpcode.VirtualChannelFormulaSignal);
            Emit(deviceAddress);
            EmitLabelReference(virtualChannelCycleLocation); // label that should be referenced in cycle
        }

        /// <summary>
        /// Null checks cover channelName, scanFilter, unit and the label, but not minMass or
        /// maxMass. Both booleans go out as 4-byte ints, and the label slot is written last.
        /// </summary>
        public virtual void EmitStartOnlineExtract(string channelName, int traceType, string scanFilter, int smoothingType, int smoothingRange,
            string unit, bool evaluate, bool persist, string minMass, string maxMass, object onlineExtractCycleLocation)
        {
            if (channelName == null)
            {
                throw new ArgumentNullException("channelName");
            }
            if (scanFilter == null)
            {
                throw new ArgumentNullException("scanFilter");
            }
            if (unit == null)
            {
                throw new ArgumentNullException("unit");
            }
            if (onlineExtractCycleLocation == null)
            {
                throw new ArgumentNullException("onlineExtractCycleLocation");
            }

            Emit(InstrumentMethodOpcode.StartOnlineExtract);
            Emit(channelName);
            Emit(traceType);
            Emit(scanFilter);
            Emit(smoothingType);
            Emit(smoothingRange);
            Emit(unit);
            Emit((evaluate ? 1 : 0));
            Emit((persist ? 1 : 0));
            Emit(minMass);
            Emit(maxMass);
            EmitLabelReference(onlineExtractCycleLocation);
        }

        public virtual void EmitStoreOnlineExtractCycle()
        {
            Emit(InstrumentMethodOpcode.StoreOnlineExtractCycle);
        }

        /// <summary>
        /// Operand sizes: an opcode is 1 byte, a double 8, an int 4 and a bool one byte of 0 or 1.
        /// An IntPtr is written as a 4-byte int.
        /// </summary>
        void Emit(InstrumentMethodOpcode opcode) { m_Writer.Write((byte)opcode); }
        void Emit(double value) { m_Writer.Write(value); }
        void Emit(int value) { m_Writer.Write(value); }
        void Emit(bool value) { m_Writer.Write(Convert.ToByte(value)); }
        void Emit(IntPtr value) { m_Writer.Write((int)value); }
        /// <summary>
        /// A null array writes nothing at all, not even a length.
        /// </summary>
        void Emit(byte[] data) { if (data != null) m_Writer.Write(data); }

        // String values are emitted as zero terminated ANSI.
        void Emit(string value) { m_Writer.Write(Encoding.Default.GetBytes(value)); m_Writer.Write((byte)0); }

        /// <summary>
        /// Writes the id count as a single byte, then a constant 1, then each id. A path of 3 ids
        /// becomes 3, 1 and the three ids. A count above 255 is truncated by the byte cast.
        /// </summary>
        void EmitSymbolPath(SymbolReference symbol)
        {
            var symbolPath = symbol.SymbolPath;
            m_Writer.Write((byte)symbolPath.Length);
            m_Writer.Write((byte)1/*property*/);
            foreach (var symbolId in symbolPath) Emit(symbolId);
        }

        /// <summary>
        /// Releases the writer and stream and skips finalization.
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
            System.GC.SuppressFinalize(this);
        }

        /// <summary>
        /// With disposing false, only the fields are cleared and the stream objects are left
        /// untouched.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (!m_Disposed)
            {
                if (disposing)
                {
                    if (m_Writer != null)
                    {
                        m_Writer.Close();
                    }
                    if (m_Stream != null)
                    {
                        m_Stream.Dispose();
                    }
                }
                m_Writer = null;
                m_Stream = null;
                m_Disposed = true;
            }
        }
    }
}
