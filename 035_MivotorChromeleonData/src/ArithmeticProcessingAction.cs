/*
 * Holds the settings of one processing step that combines channel A with a channel B, each scaled
 * by its own factor, through an arithmetic operation into a result channel. It exposes these
 * settings for display, for two serialization paths, for hashing and for copying. Channel B comes
 * from CurrentSampleChannel when CurrentSampleSelected is true, and from FixedSampleAndChannel
 * otherwise. Each setter raises PropertyChanged only when the value actually changes, and the
 * constructors, Update and ReadFrom all assign through those setters, so each of them can raise
 * change notifications.
 */
using System;
using System.Collections.Generic;
using Mivotor.Chromeleon.Common;
using System.Collections.Specialized;
using Mivotor.Chromeleon.Data.Properties;
using Mivotor.Chromeleon.Common.DataTypes;
using Mivotor.Common.Serialization;
using System.Globalization;

namespace Mivotor.Chromeleon.Data
{
    /// <summary>
    /// Defines the arithmetic operations like "A + B", "A - B", etc.
    /// </summary>
    [CmDataContract]
    public class ArithmeticProcessingAction : IRCAction, IActionChannelHelper
    {
        /// <summary>
        /// Wraps the operation in a serialization adapter. The field itself is never replaced; only
        /// its Value changes, through the Operation property. It starts as AddBtoA, which the
        /// parameterless constructor then sets again.
        /// </summary>
        private readonly EnumSerializationAdapter<ArithmeticOperation>
                            m_Operation = new EnumSerializationAdapter<ArithmeticOperation>(ArithmeticOperation.AddBtoA);

        #region Custom Properties

        private StringValue m_OriginalChannel;

        /// <summary>
        /// Recieves the input channals A 
        /// </summary>
        public StringValue OriginalChannel
        {
            get { return m_OriginalChannel; }
            set
            {
                // A change is judged by the wrapped Value, not by reference: an incoming object
                // whose Value equals the current one is dropped and the old object is kept. When
                // either side is null, the assignment and the notification always happen, even if
                // both are null.
                if ((m_OriginalChannel == null) || (value == null)
                    || m_OriginalChannel.Value != value.Value)
                {
                    m_OriginalChannel = value;
                    OnPropertyChanged("OriginalChannel");
                }
            }
        }

        /// <summary>
        /// Chooses the source of channel B in DisplayProperties: true selects CurrentSampleChannel,
        /// false selects FixedSampleAndChannel. The parameterless constructor sets it to true.
        /// </summary>
        private bool m_CurrentSampleSelected;

        public bool CurrentSampleSelected
        {
            get { return m_CurrentSampleSelected; }
            set
            {
                if (m_CurrentSampleSelected != value)
                {
                    m_CurrentSampleSelected = value;
                    OnPropertyChanged("CurrentSampleSelected");
                }
            }
        }

        private StringValue m_CurrentSampleChannel;

        /// <summary>
        /// Recieves the input channel B of the samples injected in the current sequence
        /// </summary>
        public StringValue CurrentSampleChannel
        {
            get { return m_CurrentSampleChannel; }
            set
            {
                // Same Value-based test as OriginalChannel: a null on either side always assigns
                // and notifies.
                if ((m_CurrentSampleChannel == null) || (value == null)
                    || m_CurrentSampleChannel.Value != value.Value)
                {
                    m_CurrentSampleChannel = value;
                    OnPropertyChanged("CurrentSampleChannel");
                }
            }
        }

        private StringValue m_FixedSampleAndChannel;

        /// <summary>
        /// Recieves the input channel B of a sample from another (fixed) sequence.
        /// </summary>
        public StringValue FixedSampleAndChannel
        {
            get { return m_FixedSampleAndChannel; }
            set
            {
                // Same Value-based test as OriginalChannel, so an equal Value keeps the existing
                // object.
                if ((m_FixedSampleAndChannel == null) || (value == null)
                    || m_FixedSampleAndChannel.Value != value.Value)
                {
                    m_FixedSampleAndChannel = value;
                    OnPropertyChanged("FixedSampleAndChannel");
                }
            }
        }

        /// <summary>
        /// Scale factor for channel A. It is 1 after the parameterless constructor, and it appears
        /// in the formula text and in both serialized forms.
        /// </summary>
        private double m_FactorA;

        /// <summary>
        /// Multiplication factor for Channel A
        /// </summary>
        public double FactorA
        {
            get { return m_FactorA; }
            set
            {
                // The comparison is exact, and NaN never equals itself, so assigning NaN raises
                // the notification every time, even when NaN is already stored.
                if (m_FactorA != value)
                {
                    m_FactorA = value;
                    OnPropertyChanged("FactorA");
                }
            }
        }

        private double m_FactorB;

        /// <summary>
        /// Multiplication factor for Channel B
        /// </summary>
        public double FactorB
        {
            get { return m_FactorB; }
            set
            {
                // Same exact comparison as FactorA, including the NaN case.
                if (m_FactorB != value)
                {
                    m_FactorB = value;
                    OnPropertyChanged("FactorB");
                }
            }
        }

        /// <summary>
        /// Arithmetic operation to perform to input channels A and B.
        /// </summary>
        public ArithmeticOperation Operation
        {
            get { return m_Operation.Value; }
            set
            {
                if (m_Operation.Value != value)
                {
                    m_Operation.Value = value;
                    OnPropertyChanged("Operation");
                }
            }
        }

        private StringValue m_ResultChannel;

        /// <summary>
        /// Resulting trace
        /// </summary>
        public StringValue ResultChannel
        {
            get { return m_ResultChannel; }
            set
            {
                // Same Value-based test as the other channel properties.
                if ((m_ResultChannel == null) || (value == null)
                    || m_ResultChannel.Value != value.Value)
                {
                    m_ResultChannel = value;
                    OnPropertyChanged("ResultChannel");
                }
            }
        }
        #endregion

        #region .ctors
        /// <summary>
        /// Creates new instance of an <see cref="ArithmeticProcessingAction" />
        /// </summary>
        public ArithmeticProcessingAction()
        {
            // Every property is set through its setter, so a fresh instance raises one
            // PropertyChanged per property while it is being constructed. The four StringValue
            // channels start as new objects rather than null, and Clone calls Clone on each of
            // them.
            OriginalChannel = new StringValue();
            CurrentSampleSelected = true;
            CurrentSampleChannel = new StringValue();
            FixedSampleAndChannel = new StringValue();
            FactorA = 1;
            FactorB = 1;
            Operation = ArithmeticOperation.AddBtoA;
            ResultChannel = new StringValue();
        }

        /// <summary>
        /// This constructor defines the initial set up of the arithmetic operation.
        /// </summary>
        /// <param name="originalChannel">Original Channel A.</param>
        /// <param name="currentSampleSelected">Whether channel B is taken from the current sample.</param>
        /// <param name="currentSampleChannel">Channel B of the current sample.</param>
        /// <param name="fixedSampleAndChannel">Channel B of a fixed sample.</param>
        /// <param name="factorA">Factor for channel A.</param>
        /// <param name="factorB">Factor for channel B.</param>
        /// <param name="operation">Operation.</param>
        /// <param name="resultChannel">Result.</param>
        public ArithmeticProcessingAction(StringValue originalChannel, bool currentSampleSelected,
                                          StringValue currentSampleChannel, StringValue fixedSampleAndChannel,
                                          double factorA, double factorB,
                                          ArithmeticOperation operation, StringValue resultChannel)
        {
            // Values are taken as given, null channels included. No copies are made, so the
            // caller's StringValue objects become shared with this action; Clone avoids that by
            // passing in fresh copies.
            OriginalChannel = originalChannel;
            CurrentSampleSelected = currentSampleSelected;
            CurrentSampleChannel = currentSampleChannel;
            FixedSampleAndChannel = fixedSampleAndChannel;
            FactorA = factorA;
            FactorB = factorB;
            Operation = operation;
            ResultChannel = resultChannel;
        }
        #endregion

        #region Known Type List

        private static List<Type> m_KnownTypeList;

        /// <summary>
        /// Built on the first call and returned on every later one. It lists StringValue and
        /// ArithmeticOperation, the types used by the serialized members.
        /// </summary>
        private static IEnumerable<Type> GetKnownTypes()
        {
            if (m_KnownTypeList == null)
            {
                m_KnownTypeList = new List<Type>();
                m_KnownTypeList.Add(typeof(StringValue));
                m_KnownTypeList.Add(typeof(ArithmeticOperation));
            }

            return m_KnownTypeList;
        }
        #endregion

        #region IRCAction Properties

        /// <summary>
        /// The name of this action.
        /// </summary>
        public override StringValue Name
        {
            get
            {
                // A new StringValue is built from the localized resource text on every get, so
                // callers never share one Name instance. AddToHash writes this value first.
                var string_name = ProcessingMethodResources.IRCActionName_ArithmeticProcessing;
                var type_string = new TypeString(255, string_name, false, true, false);
                var string_value = new StringValue(type_string);
                return string_value;
            }
        }

        /// <summary>
        /// The type member of this action.
        /// </summary>
        public override IRCActionType ActionType
        {
            get { return IRCActionType.ArithmeticProcessing; }
        }

        /// <summary>
        /// Returns the properties of this action that could be displayed in a control
        /// </summary>
        public override OrderedDictionary DisplayProperties
        {
            get
            {
                // The explicit string conversions read the channel texts. Channel B follows
                // CurrentSampleSelected, so the unused B channel is never shown.
                var strChannelA = (string)OriginalChannel;
                var strChannelB = (string)(CurrentSampleSelected ? CurrentSampleChannel : FixedSampleAndChannel);
                var strFormula = string.Empty;

                // Builds a readable formula with the factors filled in: for example, FactorA 2,
                // FactorB 0.5 and SubtractBfromA give "A*2-B*0.5". string.Format uses the current
                // culture, so the decimal separator of the factors follows it. An Operation value
                // with no case here leaves the formula empty.
                switch (Operation)
                {
                    case ArithmeticOperation.AddBtoA:
                        strFormula = string.Format("A*{0}+B*{1}", FactorA, FactorB);
                        break;
                    case ArithmeticOperation.SubtractBfromA:
                        strFormula = string.Format("A*{0}-B*{1}", FactorA, FactorB);
                        break;
                    case ArithmeticOperation.MultiplyAbyB:
                        strFormula = string.Format("A*{0}*B*{1}", FactorA, FactorB);
                        break;
                    case ArithmeticOperation.DivideAbyB:
                        strFormula = string.Format("A*{0}/B*{1}", FactorA, FactorB);
                        break;
                    case ArithmeticOperation.DivideBbyA:
                        // DivideBbyA puts B first, so FactorB comes first in the text and FactorA
                        // second.
                        strFormula = string.Format("B*{0}/A*{1}", FactorB, FactorA);
                        break;
                }

                // Channel B gets both a display name resolved by ParseChannelName and its raw
                // text. The entries keep the insertion order shown here.
                var properties = new OrderedDictionary {
                    { ProcessingMethodResources.IRC_ChannelA, new IRCDisplayProperties(strChannelA) },
                    { ProcessingMethodResources.IRC_ChannelB, new IRCDisplayProperties(ParseChannelName(strChannelB), strChannelB) },
                    { ProcessingMethodResources.IRC_Formula, new IRCDisplayProperties(strFormula) },
                    { ProcessingMethodResources.IRC_ResultChannel, new IRCDisplayProperties(ResultChannel) },
                };

                return properties;
            }
        }

        #endregion

        #region IIRCActionSerializability

        /// <summary>
        /// Writes the human-readable form. Property names come from resources, and numbers and
        /// booleans use the invariant culture, so 0.5 stays "0.5" and true becomes "True" whatever
        /// the machine locale. The operation is written as its integer value.
        /// </summary>
        public override void WriteTo(ICmFormattedSerializationTarget target)
        {
            base.WriteTo(target);

            target.WriteProperty(ProcessingMethodResources.IRC_OriginalChannel, OriginalChannel);
            target.WriteProperty(ProcessingMethodResources.IRC_CurrentSampleSelected, CurrentSampleSelected.ToString(CultureInfo.InvariantCulture));
            target.WriteProperty(ProcessingMethodResources.IRC_CurrentSampleChannel, CurrentSampleChannel);
            target.WriteProperty(ProcessingMethodResources.IRC_FixedSampleAndChannel, FixedSampleAndChannel);
            target.WriteProperty(ProcessingMethodResources.IRC_FactorA, FactorA.ToString(CultureInfo.InvariantCulture));
            target.WriteProperty(ProcessingMethodResources.IRC_FactorB, FactorB.ToString(CultureInfo.InvariantCulture));
            target.WriteProperty(ProcessingMethodResources.IRC_Operation, ((int)Operation).ToString(CultureInfo.InvariantCulture));
            target.WriteProperty(ProcessingMethodResources.IRC_ResultChannel, ResultChannel);
        }

        /// <summary>
        /// Reads the keyed data with the same literal names the ICmSerializationTarget overload
        /// writes, in the same order. Each value goes through its setter, so reading raises change
        /// notifications.
        /// </summary>
        public override void ReadFrom(ICmSerializationSource source)
        {
            base.ReadFrom(source);

            OriginalChannel = source.ReadKnownObject<StringValue>("OriginalChannel", true);
            CurrentSampleSelected = source.ReadKnownObject<bool>("CurrentSampleSelected", true);
            CurrentSampleChannel = source.ReadKnownObject<StringValue>("CurrentSampleChannel", true);
            FixedSampleAndChannel = source.ReadKnownObject<StringValue>("FixedSampleAndChannel", true);
            FactorA = source.ReadKnownObject<double>("FactorA", true);
            FactorB = source.ReadKnownObject<double>("FactorB", true);
            int operation;
            // The stored integer is cast back to the enum as it is; a number with no matching
            // member would give an empty formula in DisplayProperties.
            source.ReadInteger("Operation", out operation, true);
            Operation = (ArithmeticOperation)operation;
            ResultChannel = source.ReadKnownObject<StringValue>("ResultChannel", true);
        }

        /// <summary>
        /// Keyed form of the same members, written in the order ReadFrom reads them, with the
        /// operation stored as an integer.
        /// </summary>
        public override void WriteTo(ICmSerializationTarget target)
        {
            base.WriteTo(target);

            target.WriteObject("OriginalChannel", OriginalChannel);
            target.WriteObject("CurrentSampleSelected", CurrentSampleSelected);
            target.WriteObject("CurrentSampleChannel", CurrentSampleChannel);
            target.WriteObject("FixedSampleAndChannel", FixedSampleAndChannel);
            target.WriteObject("FactorA", FactorA);
            target.WriteObject("FactorB", FactorB);
            target.WriteInteger("Operation", (int)Operation);
            target.WriteObject("ResultChannel", ResultChannel);
        }

        #endregion IIRCActionSerializability

        /// <summary>
        /// Provides an identifier for the type. It is intended for use in hashing.
        /// </summary>
        /// <param name="writer"></param>
        public override void AddToHash(IHashWriter writer)
        {
            // Name goes in first, followed by every setting, and it is the localized text.
            // Changing the order of these writes changes the resulting hash.
            writer.WriteObject(Name);
            writer.WriteObject(OriginalChannel);
            writer.WriteObject(CurrentSampleSelected);
            writer.WriteObject(CurrentSampleChannel);
            writer.WriteObject(FixedSampleAndChannel);
            writer.WriteObject(FactorA);
            writer.WriteObject(FactorB);
            writer.WriteEnum(Operation);
            writer.WriteObject(ResultChannel);
        }

        /// <summary>
        /// Creates an independent copy of itself including all referenced objects.
        /// </summary>
        /// <returns>The newly created independent copy.</returns>
        public override object Clone()
        {
            // Each channel is cloned, so the copy shares no StringValue with this action. The
            // flag, the factors and the enum are value types and are copied directly.
            return new ArithmeticProcessingAction(OriginalChannel.Clone() as StringValue, CurrentSampleSelected,
                                                  CurrentSampleChannel.Clone() as StringValue, FixedSampleAndChannel.Clone() as StringValue,
                                                  FactorA, FactorB, Operation, ResultChannel.Clone() as StringValue);
        }

        /// <summary>
        /// Performs an update on this object using the data from the other given object.
        /// </summary>
        /// <param name="other"></param>
        /// <returns></returns>
        public override void Update(IRCAction other)
        {
            // Any other action type is ignored and leaves this object unchanged. For a matching
            // action, channels whose Value differs are taken over as the other action's own
            // StringValue objects, so both actions then share them.
            var otherBase = other as ArithmeticProcessingAction;
            if (otherBase != null)
            {
                OriginalChannel = otherBase.OriginalChannel;
                CurrentSampleSelected = otherBase.CurrentSampleSelected;
                CurrentSampleChannel = otherBase.CurrentSampleChannel;
                FixedSampleAndChannel = otherBase.FixedSampleAndChannel;
                FactorA = otherBase.FactorA;
                FactorB = otherBase.FactorB;
                Operation = otherBase.Operation;
                ResultChannel = otherBase.ResultChannel;
            }
        }

        /// <summary>
        /// Turns a channel reference into a readable name. For a non-empty string that parses as a
        /// URI of a cached ISignal, it returns the parent's name, an underscore and the signal's
        /// name; a signal S under parent P gives "P_S". Null, empty, unknown URIs and items that
        /// are not signals come back unchanged.
        /// </summary>
        private string ParseChannelName(string url)
        {
            try
            {
                if (!string.IsNullOrEmpty(url))
                {
                    var uri = new Uri(url);
                    if (ItemCache.Exists(uri))
                    {
                        var signal = ItemCache.GetItem(uri) as ISignal;
                        if (signal != null)
                            return signal.Parent.Name + "_" + signal.Name;
                    }
                }

                return url;
            }
            catch (UriFormatException)
            {
                // A string the Uri constructor rejects, such as a relative or bare name, is
                // returned as it is, so the display still shows something.
                return url;
            }
        }

        #region IActionChannelHelper Members

        public List<string> GetActionChannelList()
        {
            // Collects the texts of channel A, the current-sample channel B and the result
            // channel, in that order, through the implicit StringValue-to-string conversion.
            var list = new List<string>() { OriginalChannel, CurrentSampleChannel, ResultChannel };
            return list;
        }

        #endregion
    }
}
