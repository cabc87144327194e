/*
 * Converts a Chromeleon 6 audit trail, read through the CM6SDKLib COM interfaces, into the message
 * list of an AuditTrailData. LoadData opens the audit trail at the item's location and hands it to
 * a private builder. The builder's AddAll fetches raw messages in binary batches, decodes each
 * into a CmAuditMessageDTO and maps it to an AuditTrailMessage, working out its device from
 * precondition messages, text prefixes and known triggers. ConvertFractions then appends one
 * fraction-tube message per tube, in time or peak collection mode, and must run after AddAll
 * because it uses the delay time and device gathered from the messages. On an exception the data
 * gets a logged error and a warning message, and the COM objects are released in every case.
 */
using System;
using System.Collections.Generic;
using Mivotor.Chromeleon.Common.Symbols.Interfaces;
using Mivotor.Chromeleon.Data.Chromeleon6DataAccess.Logging;
using Mivotor.Chromeleon.Data.Chromeleon6DataAccess.Properties;
using Mivotor.InstrumentServerInterfaces;
using CM6SDKLib;
using System.Text;
using System.Globalization;

namespace Mivotor.Chromeleon.Data.Chromeleon6DataAccess.Mapping
{
    /// <summary>
    /// Passes IAuditTrail as its type to the base mapper and fills the item's AuditTrailData in
    /// place rather than returning a result.
    /// </summary>
    internal class AuditTrailMapper : BaseChromeleon6Mapper
    {
        /// <summary>
        /// Sentinel for a tube volume that is not set. Such volumes print as 0 in message text, and
        /// a maximum volume equal to it is left null.
        /// </summary>
        private const double invalid_dbl = double.MaxValue;
        /// <summary>
        /// Sentinel for a fraction id that is not set. It is used for CmTubeInfo.FractionID, for
        /// the default of FractionInfo and for the not-found result of GetFractionIdForTube.
        /// </summary>
        private const int invalid_int = int.MinValue;
        
        public AuditTrailMapper(Chromeleon6ConnectionAdapter connectionAdapter)
            : base(connectionAdapter, typeof(IAuditTrail))
        {
        }

        /// <summary>
        /// The cast and GetObjLocation run before the try block, so their exceptions reach the
        /// caller instead of ReportAndSetToErrorState.
        /// </summary>
        public override void LoadData(IDataItem item)
        {
            var data = ((AuditTrail)item).Data;
            CmObjLocation cm6Location = GetObjLocation(item);
            CmAuditTrail cm6AuditTrail = null;
            try
            {
                InitializeCreationAndUpdateTime(data);
                cm6AuditTrail = cm6Location.AuditTrail();
                // The builder constructor calls InitializeNew on data before any message is added.
                // From then on the builder appends to data.InnerMessageList.
                var builder = new AuditTrailBuilder(data);
                builder.AddAll(cm6AuditTrail);
                // Fractions are converted after all messages, whose delay time they use.
                builder.ConvertFractions(cm6AuditTrail);
                // Instrument is only changed from null to empty, and any existing value is kept.
                // The error path does the same, so both paths leave it non-null.
                if (data.Instrument == null) data.Instrument = string.Empty;
            }
            catch (Exception ex)
            {
                // ReportAndSetToErrorState does not clear messages that were already added. It
                // initializes the list only when Messages is null, then appends its warning after
                // them.
                ReportAndSetToErrorState(data, ex);
            }
            finally
            {
                // cm6AuditTrail is still null here when the failure happened before AuditTrail()
                // returned.
                SafeReleaseComObject(cm6AuditTrail);
                SafeReleaseComObject(cm6Location);
            }
        }

        /// <summary>
        /// Logs an InvalidAuditTrail error with the exception attached and leaves data usable:
        /// Instrument is non-null, the message list is initialized and one SystemControl warning is
        /// added, stamped with the current local time.
        /// </summary>
        private static void ReportAndSetToErrorState(AuditTrailData data, Exception ex)
        {
            ImportLog.Write(new LogEntry(ImportIssue.InvalidAuditTrail, Severity.Error)
                                {Message = Resources.CM6_ERR_InvalidAuditTrail, Exception = ex});

            if (data.Instrument == null) data.Instrument = string.Empty;
            if (data.Messages == null) data.InitializeNew();
            data.InnerMessageList.Add(new AuditTrailMessage(Resources.ERROR_MESSAGE_FOR_INVALID_AUDIT_TRAIL,
                                                            AuditLevel.Warning,
                                                            AuditTrailMessageCategory.SystemControl,
                                                            DateTimeOffset.Now));
        }

        /// <summary>
        /// Decodes one audit message from the stream returned by GetMessagesInBinaryFormat. Fields
        /// are read strictly in stream order, so the constructor moves the reader past exactly one
        /// message. Reading one field more or less, or in another order, would misalign every later
        /// message in the batch.
        /// </summary>
        internal class CmAuditMessageDTO
        {
            public CmAuditMessageDTO(BinaryDataReader dataReader)
            {
                // The first field is an OLE Automation date. The next is the UTC offset in
                // seconds, which GetDateTimeOffset combines with it.
                AbsTime = DateTime.FromOADate(dataReader.ReadDouble());
                AbsTimeOffset = dataReader.ReadInt32();
                AuditLevel = (CmAuditLevel) dataReader.ReadInt32();
                Cm7Category = (CmAuditMessageCm7Category) dataReader.ReadInt32();
                Device = dataReader.ReadString();
                Dimension = dataReader.ReadString();

                // A flag byte of 1 means the three gradient values follow. Any other value means
                // they are absent from the stream, and the properties stay 0.
                if (dataReader.ReadByte() == 1)
                {
                    GradientDuration = dataReader.ReadDouble();
                    GradientStart = dataReader.ReadDouble();
                    GradientEnd = dataReader.ReadDouble();
                }

                IsOverlapped = dataReader.ReadInt32();
                Property = dataReader.ReadString();
                Source = dataReader.ReadString();

                // The retention time uses the same flag scheme. Without it RetTime stays null, and
                // Add copies that through as a missing retention time.
                if (dataReader.ReadByte() == 1)
                {
                    RetTime = dataReader.ReadDouble();
                }

                Text = dataReader.ReadString();
                Type = (CmAuditMessageType) dataReader.ReadInt32();
                Value = dataReader.ReadString();
                // Unknown type codes fall back to String, so an unexpected code does not stop the
                // decoding.
                switch (dataReader.ReadInt32())
                {
                    case 0:
                        PropertyType = PropertyDataType.String;
                        break;
                    case 1:
                        PropertyType = PropertyDataType.Double;
                        break;
                    case 2:
                        PropertyType = PropertyDataType.Int;
                        break;
                    case 3:
                        PropertyType = PropertyDataType.Float;
                        break;
                    case 4:
                        PropertyType = PropertyDataType.Bool;
                        break;
                    default:
                        PropertyType = PropertyDataType.String;
                        break;
                }
            }

            public DateTime AbsTime { get; private set; }
            public int AbsTimeOffset { get; private set; }
            public CmAuditLevel AuditLevel { get; private set; }
            public CmAuditMessageCm7Category Cm7Category { get; private set; }
            public string Device { get; private set; }
            public string Dimension { get; private set; }
            public double GradientDuration { get; private set; }
            public double GradientStart { get; private set; }
            public double GradientEnd { get; private set; }
            public int IsOverlapped { get; private set; }
            public string Property { get; private set; }
            public PropertyDataType PropertyType { get; private set; }
            public string Source { get; private set; }
            public double? RetTime { get; private set; }
            public string Text { get; private set; }
            public CmAuditMessageType Type { get; private set; }
            public string Value { get; private set; }

            /// <summary>
            /// Bit test: true only when every bit of bit is also set in Type. For example, with
            /// Type holding 0x6 and bit 0x4 the masked value is 0x4, so the result is true; with
            /// bit 0x1 the masked value is 0, so the result is false.
            /// </summary>
            public bool Is(CmAuditMessageType bit)
            {
                return (Type & bit) == bit;
            }

            /// <summary>
            /// False for both a null and an empty Property. Add and ProcessPreconditionMessage use
            /// it to decide whether a property-based device lookup applies.
            /// </summary>
            public bool HasProperty
            {
                get { return !String.IsNullOrEmpty(Property); }
            }
        }
        
        /// <summary>
        /// Holds the state of one conversion: the target AuditTrailData, the message being filled
        /// in m_Cm7Message, and the device knowledge collected from precondition and MS messages.
        /// This state carries over from one message to the next, so messages must be added in
        /// stream order. LoadData creates a new instance for each audit trail.
        /// </summary>
        private class AuditTrailBuilder
        {
            /// <summary>
            /// Raw level and category values are translated through these tables, which are filled
            /// once when the builder is constructed.
            /// </summary>
            private EnumerationMapping<CmAuditLevel, AuditLevel> m_AuditLevel;
            private EnumerationMapping<CmAuditMessageCm7Category, AuditTrailMessageCategory> m_AuditCategory;
            
            private readonly AuditTrailData m_Cm7AuditTrail;
            /// <summary>
            /// The message currently being filled. Add and Convert replace it and append it to the
            /// list. The Process helpers and ConvertFractions write to it afterwards, which works
            /// because the list holds the same instance.
            /// </summary>
            private AuditTrailMessage m_Cm7Message;
            
            /// <summary>
            /// Maps a property name to a device name, learned from precondition messages. An empty
            /// value marks a property that was seen under two different devices.
            /// </summary>
            private readonly Dictionary<string, string> m_PropertyToDevice;
            /// <summary>
            /// Device names seen as precondition header lines. Only the keys are used.
            /// </summary>
            private readonly Dictionary<string, bool> m_KnownDevices;
            /// <summary>
            /// Source names of the MSIons and MSUV messages added so far. All three collections
            /// compare names ignoring case.
            /// </summary>
            private readonly HashSet<string> m_KnownTriggers;
            /// <summary>
            /// Device named by the most recent precondition header line. It is empty when the last
            /// precondition line without a property was not a header.
            /// </summary>
            private string m_LastDeviceInPreconditionLog;
            /// <summary>
            /// Device resolved for the message being added. It is set anew at the start of each
            /// Add.
            /// </summary>
            private string m_CurrentDevice;
            /// <summary>
            /// Delay taken from the last DelayTime fraction collection message whose value parsed,
            /// already divided by 60. It stays 0 if none parsed. ConvertFractions adds it to tube
            /// start and end times.
            /// </summary>
            private double m_FractionCollectionDelayTime;
            
            //For each AuditTrail, the fraction will be processed once.
            //Record the trigger device name, used for the fraction
            //collection process
            private string m_FractionCollectionDelayTimeDevice = string.Empty;

            /// <summary>
            /// Besides the named members, three raw level values are cast in directly, so they also
            /// map to a mask level.
            /// </summary>
            private void CreateEnumerationMappingTables()
            {
                m_AuditLevel = new EnumerationMapping<CmAuditLevel, AuditLevel>("auditMessage.Level");
                m_AuditLevel[CmAuditLevel.CM_AD_LEVEL_VP] = AuditLevel.Error;
                m_AuditLevel[CmAuditLevel.CM_AD_LEVEL_VP_MASK] = AuditLevel.ErrorMask;
                m_AuditLevel[CmAuditLevel.CM_AD_LEVEL_WARNING] = AuditLevel.Warning;
                m_AuditLevel[CmAuditLevel.CM_AD_LEVEL_WARNING_MASK] = AuditLevel.WarningMask;
                m_AuditLevel[CmAuditLevel.CM_AD_LEVEL_INFORMATION] = AuditLevel.Information;
                m_AuditLevel[CmAuditLevel.CM_AD_LEVEL_INFORMATION_MASK] = AuditLevel.InformationMask;
                m_AuditLevel[CmAuditLevel.CM_AD_LEVEL_NONE] = AuditLevel.None;
                m_AuditLevel[CmAuditLevel.CM_AD_LEVEL_NONE_MASK] = AuditLevel.NoneMask;
                m_AuditLevel[(CmAuditLevel) (-56)] = AuditLevel.NoneMask;
                m_AuditLevel[(CmAuditLevel) (-128)] = AuditLevel.NoneMask;
                m_AuditLevel[(CmAuditLevel) (-52)] = AuditLevel.WarningMask;

                m_AuditCategory = new EnumerationMapping<CmAuditMessageCm7Category, AuditTrailMessageCategory>("auditMessage.Cm7Category");
                m_AuditCategory[CmAuditMessageCm7Category.SmLoaded] = AuditTrailMessageCategory.Information;
                m_AuditCategory[CmAuditMessageCm7Category.EcCommand] = AuditTrailMessageCategory.CommandExecution;
                m_AuditCategory[CmAuditMessageCm7Category.EcStateChange] = AuditTrailMessageCategory.DeviceStateChange;
                m_AuditCategory[CmAuditMessageCm7Category.FractionCollection] = AuditTrailMessageCategory.FractionCollectionOperation;
                m_AuditCategory[CmAuditMessageCm7Category.DdError] = AuditTrailMessageCategory.DeviceErrorException;
                m_AuditCategory[CmAuditMessageCm7Category.PeakDetection] = AuditTrailMessageCategory.PeakDetectorOperation;
                m_AuditCategory[CmAuditMessageCm7Category.SysController] = AuditTrailMessageCategory.SystemControl;
                m_AuditCategory[CmAuditMessageCm7Category.DdNo] = AuditTrailMessageCategory.DeviceError;
                m_AuditCategory[CmAuditMessageCm7Category.FileSave] = AuditTrailMessageCategory.File;
                m_AuditCategory[CmAuditMessageCm7Category.ExecutionConfirm] = AuditTrailMessageCategory.ExecutionConfirm;
                m_AuditCategory[CmAuditMessageCm7Category.ExecutionWarning] = AuditTrailMessageCategory.ExecutionWarning;
                // ProcessPreconditionMessage also forces this target category onto any message
                // typed as a precondition command, whatever its raw category.
                m_AuditCategory[CmAuditMessageCm7Category.Precondition] = AuditTrailMessageCategory.IndividualSystemConfiguration;
                m_AuditCategory[CmAuditMessageCm7Category.AcqSample] = AuditTrailMessageCategory.Sample;
                m_AuditCategory[CmAuditMessageCm7Category.NoConnection] = AuditTrailMessageCategory.Connection;
                m_AuditCategory[CmAuditMessageCm7Category.DdRetry] = AuditTrailMessageCategory.DeviceErrorRetry;
                m_AuditCategory[CmAuditMessageCm7Category.PhoSave] = AuditTrailMessageCategory.Photo;
                m_AuditCategory[CmAuditMessageCm7Category.Scan] = AuditTrailMessageCategory.Scan;
                m_AuditCategory[CmAuditMessageCm7Category.MsIons] = AuditTrailMessageCategory.MSIons;
                m_AuditCategory[CmAuditMessageCm7Category.Uv] = AuditTrailMessageCategory.MSUV;
                m_AuditCategory[CmAuditMessageCm7Category.Other] = AuditTrailMessageCategory.Other;
                m_AuditCategory[CmAuditMessageCm7Category.InformationWithProperty] = AuditTrailMessageCategory.InformationWithProperty;
                m_AuditCategory[CmAuditMessageCm7Category.DelayedAction] = AuditTrailMessageCategory.DelayedAction;
                m_AuditCategory[CmAuditMessageCm7Category.EmpowerInformation] = AuditTrailMessageCategory.EmpowerInformation;
                m_AuditCategory[CmAuditMessageCm7Category.MsParameters] = AuditTrailMessageCategory.MSParameter;
                m_AuditCategory[CmAuditMessageCm7Category.MsWaveform] = AuditTrailMessageCategory.MSWaveform;
                m_AuditCategory[CmAuditMessageCm7Category.InjectionTrayDescription] = AuditTrailMessageCategory.InjectionTrayDescription;
                m_AuditCategory[CmAuditMessageCm7Category.FractionTrayDescription] = AuditTrailMessageCategory.FractionTrayDescription;
            }

            /// <summary>
            /// Stores a reference to the caller's AuditTrailData, which is the object being filled.
            /// Calling InitializeNew here ensures the list exists before anything is appended.
            /// </summary>
            public AuditTrailBuilder(AuditTrailData cm7AuditTrail)
            {
                CreateEnumerationMappingTables();

                m_Cm7AuditTrail = cm7AuditTrail;

                m_PropertyToDevice = new Dictionary<string, string>(StringComparer.InvariantCultureIgnoreCase);
                m_KnownDevices = new Dictionary<string, bool>(StringComparer.InvariantCultureIgnoreCase);
                m_KnownTriggers = new HashSet<string>(StringComparer.InvariantCultureIgnoreCase);
                m_LastDeviceInPreconditionLog = string.Empty;
                cm7AuditTrail.InitializeNew();
            }

            /// <summary>
            /// Returns the trimmed text before the first period when that name is a known
            /// precondition device, and empty otherwise. For example, "Pump . Flow changed" gives
            /// "Pump", but only after a "Pump:" header has been seen. Text without a period gives
            /// empty.
            /// </summary>
            private string TryGetKnownDevicePrefix(string text)
            {
                var result = string.Empty;
                int pos = text.IndexOf(".", StringComparison.Ordinal);
                if (pos != -1)
                {
                    var device = text.Substring(0, pos).Trim();
                    if (IsDeviceKnownFromPreconditions(device))
                        result = device;
                }
                return result;
            }

            /// <summary>
            /// Returns empty both when the property was never seen and when it was marked
            /// ambiguous. Callers cannot tell these apart and simply leave the device unresolved.
            /// </summary>
            private string GetDeviceOfPropertyFromPreconditions(string property)
            {
                var result = string.Empty;
                string device;
                if (m_PropertyToDevice.TryGetValue(property, out device))
                    result = device;
                return result;
            }

            private bool IsDeviceKnownFromPreconditions(string device)
            {
                return m_KnownDevices.ContainsKey(device);
            }

            /// <summary>
            /// Curved gradient commands reuse PropertyValue for the start value and add the end
            /// value, both formatted with three decimals and a period as separator. For example, a
            /// start of 5 and an end of 12.5 give "5.000" and "12.500". The duration is copied
            /// unformatted.
            /// </summary>
            private void ProcessGradientCommand(CmAuditMessageDTO cm6Message)
            {
                m_Cm7Message.GradientDuration = cm6Message.GradientDuration;
                const string format = "0.000";
                NumberFormatInfo numFormat = CultureInfo.InvariantCulture.NumberFormat;
                m_Cm7Message.PropertyValue = cm6Message.GradientStart.ToString(format, numFormat);
                m_Cm7Message.GradientEndValue = cm6Message.GradientEnd.ToString(format, numFormat);
            }

            /// <summary>
            /// Tray descriptions are copied from the raw message text, which also stays in Message.
            /// </summary>
            private void ProcessInjectionTrayDescription(CmAuditMessageDTO cm6Message)
            {
                m_Cm7Message.InjectionTrayDescription = cm6Message.Text;
            }

            private void ProcessFractionTrayDescription(CmAuditMessageDTO cm6Message)
            {
                m_Cm7Message.FractionTrayDescription = cm6Message.Text;
            }
            private void ProcessFractionTubeInformation()
            {
            }

            /// <summary>
            /// Precondition messages come as a header line that names a device and ends with a
            /// colon, followed by property lines for that device. A header sets the last device and
            /// marks it as known. A non-header line without a property clears the last device, so
            /// that following property lines are not attributed to it. A property line maps its
            /// property to the last device, or marks it ambiguous if it was already mapped to
            /// another device.
            /// </summary>
            private void ProcessPreconditionMessage(CmAuditMessageDTO cm6Message)
            {
                if (cm6Message.HasProperty)
                {
                    string previouslyDetectedDevice;
                    if (m_PropertyToDevice.TryGetValue(cm6Message.Property, out previouslyDetectedDevice))
                    {
                        // Example: Flow first seen under Pump1 maps to Pump1. Flow later seen
                        // under Pump2 sets the entry to empty. A third line under Pump1 keeps it
                        // empty, since empty differs from Pump1.
                        if (!String.Equals(previouslyDetectedDevice, m_LastDeviceInPreconditionLog, StringComparison.InvariantCultureIgnoreCase))
                            // mark residing property to device map status as ambiguous
                            m_PropertyToDevice[cm6Message.Property] = String.Empty;
                    }
                    else
                        // record newly detected property to device map
                        m_PropertyToDevice[cm6Message.Property] = m_LastDeviceInPreconditionLog;

                    // Property lines take the header's device, overriding the device reported by
                    // the raw message. If the last device is empty, the fallbacks later in Add
                    // resolve it.
                    m_CurrentDevice = m_LastDeviceInPreconditionLog;
                }
                else
                {
                    // Header detection: "Pump:" gives the device "Pump". In "Pump :" the space
                    // before the colon is kept, because only the outer text is trimmed.
                    var candidate = cm6Message.Text.Trim();
                    if (candidate.EndsWith(":", StringComparison.Ordinal))
                    {
                        m_LastDeviceInPreconditionLog = candidate.Substring(0, candidate.Length - 1);
                        m_KnownDevices[m_LastDeviceInPreconditionLog] = true;
                    }
                    else
                        m_LastDeviceInPreconditionLog = String.Empty;
                }

                // This is set after the table mapping in Add, so precondition-typed messages
                // always end up with this category.
                m_Cm7Message.Category = AuditTrailMessageCategory.IndividualSystemConfiguration;
            }

            /// <summary>
            /// Categories whose text may start with a device name followed by a period. Only these
            /// categories try TryGetKnownDevicePrefix.
            /// </summary>
            private static bool IsDeviceAssociated(AuditTrailMessageCategory category)
            {
                switch (category)
                {
                    case AuditTrailMessageCategory.InformationWithProperty:
                    case AuditTrailMessageCategory.FractionCollectionOperation:
                    case AuditTrailMessageCategory.PeakDetectorOperation:
                        return true;
                    default:
                        return false;
                }
            }

            /// <summary>
            /// Returns null for an empty string, so that the field counts as not set.
            /// </summary>
            private static string ConvertEmptyStringToNull(string text)
            {
                if (string.IsNullOrEmpty(text))
                    return (null);
                return (text);
            }

            /// <summary>
            /// Implements the function described above for all fields in one message.
            /// </summary>
            private static void ConvertEmptyStringsToNull(AuditTrailMessage message)
            {
                // Only these five fields are normalized. Message, TriggerName and the tray
                // descriptions keep empty strings.
                message.Device = ConvertEmptyStringToNull(message.Device);
                message.PropertyName = ConvertEmptyStringToNull(message.PropertyName);
                message.PropertyValue = ConvertEmptyStringToNull(message.PropertyValue);
                message.GradientEndValue = ConvertEmptyStringToNull(message.GradientEndValue);
                message.PropertyUnit = ConvertEmptyStringToNull(message.PropertyUnit);
            }


            /// <summary>
            /// Converts one decoded message and appends it. The order matters: base fields first,
            /// then type-specific processing that may change Category and m_CurrentDevice, then
            /// device resolution, then trigger handling, and finally empty-string normalization
            /// just before appending.
            /// </summary>
            private void Add(CmAuditMessageDTO cm6Message)
            {
                // Starts from the device reported by the message itself. The later fallbacks apply
                // only while this stays null or empty.
                m_CurrentDevice = cm6Message.Device;

                m_Cm7Message = new AuditTrailMessage();

                m_Cm7Message.Message = cm6Message.Text;
                m_Cm7Message.Level = m_AuditLevel[cm6Message.AuditLevel];
                m_Cm7Message.RetentionTime = cm6Message.RetTime;

                m_Cm7Message.Time = GetDateTimeOffset(cm6Message);

                m_Cm7Message.Category = m_AuditCategory[cm6Message.Cm7Category];
                m_Cm7Message.IsOverlapped = cm6Message.IsOverlapped.ToBool();
                m_Cm7Message.PropertyUnit = cm6Message.Dimension;
                m_Cm7Message.PropertyName = cm6Message.Property;
                m_Cm7Message.PropertyType = cm6Message.PropertyType;
                // For curved gradient commands, ProcessGradientCommand below overwrites this with
                // the formatted start value.
                m_Cm7Message.PropertyValue = cm6Message.Value;

                // Precondition handling takes precedence: a message carrying both type bits is
                // handled only as a precondition.
                if (cm6Message.Is(CmAuditMessageType.CM_AD_PRECONDITION_COMMAND))
                {
                    ProcessPreconditionMessage(cm6Message);
                }
                else if (cm6Message.Is(CmAuditMessageType.CM_AD_CURVED_GRADIENT_COMMAND))
                {
                    ProcessGradientCommand(cm6Message);
                }

                // MS messages register their Source as a trigger. This affects how this message
                // and later ones are classified when that name appears as their device.
                if (m_Cm7Message.Category == AuditTrailMessageCategory.MSIons ||
                    m_Cm7Message.Category == AuditTrailMessageCategory.MSUV)
                {
                    m_Cm7Message.TriggerName = cm6Message.Source;
                    m_KnownTriggers.Add(m_Cm7Message.TriggerName);
                }

                if (m_Cm7Message.Category == AuditTrailMessageCategory.InjectionTrayDescription)
                {
                    ProcessInjectionTrayDescription(cm6Message);
                }
                else if (m_Cm7Message.Category == AuditTrailMessageCategory.FractionTrayDescription)
                {
                    ProcessFractionTrayDescription(cm6Message);
                }
                else if (m_Cm7Message.Category == AuditTrailMessageCategory.FractionTubeInformation)
                {
                    ProcessFractionTubeInformation();
                }
                else if (m_Cm7Message.Category == AuditTrailMessageCategory.FractionCollectionOperation &&
                    cm6Message.Property == "DelayTime")
                {
                    ProcessFractionCollectionDelayTime(cm6Message);
                }

                // First fallback: a property learned from the preconditions supplies the device.
                if (cm6Message.HasProperty && String.IsNullOrEmpty(m_CurrentDevice))
                    m_CurrentDevice = GetDeviceOfPropertyFromPreconditions(cm6Message.Property);

                // Continue identifying the parameter/tweak/object to be tracked
                if (String.IsNullOrEmpty(m_CurrentDevice))
                {
                    // Second fallback, for device-associated categories only: use the text before
                    // the first period if it names a known device. For example, "Pump.Flow = 1.0"
                    // yields "Pump" once "Pump:" has been seen.
                    if (IsDeviceAssociated(m_Cm7Message.Category))
                        m_CurrentDevice = TryGetKnownDevicePrefix(cm6Message.Text);
                }
                
                //Normalize audit messages for commands which are signaled by modules as well
                if (m_KnownTriggers.Contains(m_CurrentDevice) && !m_KnownDevices.ContainsKey(m_CurrentDevice))
                {
                    // A name seen as an MS trigger but never as a precondition device is treated
                    // as a trigger: it moves to TriggerName and Device is cleared. A name that is
                    // both stays as Device.
                    m_Cm7Message.TriggerName = m_CurrentDevice;
                    m_Cm7Message.Device = null;
                }
                else
                {
                    m_Cm7Message.Device = m_CurrentDevice;
                }

                // Runs after all assignments, so empty device, property, value and unit strings
                // are stored as null.
                ConvertEmptyStringsToNull(m_Cm7Message);
                m_Cm7AuditTrail.InnerMessageList.Add(m_Cm7Message);
            }

            /// <summary>
            /// Value is parsed with the invariant culture and divided by 60, so "30" gives 0.5 and
            /// "1.5" gives 0.025. A value that fails to parse keeps the previous delay, but the
            /// device is still replaced.
            /// </summary>
            private void ProcessFractionCollectionDelayTime(CmAuditMessageDTO cm6Message)
            {
                double res;
                if (double.TryParse(cm6Message.Value, NumberStyles.Float, CultureInfo.InvariantCulture, out res))
                    m_FractionCollectionDelayTime = res / 60d;
                m_FractionCollectionDelayTimeDevice = cm6Message.Device;
            }

            /// <summary>
            /// Combines the timestamp with its offset in seconds; for example, 3600 gives +01:00.
            /// DateTimeOffset rejects offsets that are not whole minutes or that exceed 14 hours,
            /// and that exception reaches the catch in LoadData.
            /// </summary>
            private static DateTimeOffset GetDateTimeOffset(CmAuditMessageDTO cm6Message)
            {
                var date = cm6Message.AbsTime;
                var utcOffset = cm6Message.AbsTimeOffset;
                return (new DateTimeOffset(date, TimeSpan.FromSeconds(utcOffset)));
            }
            
            public void AddAll(CmAuditTrail cm6AuditTrail)
            {
                var messageCount = cm6AuditTrail.NumberOfMessages;
                //The messages are fetched in batches of 10,000 per GetMessagesInBinaryFormat call.
                //range_end is the last index of the current batch; once it is reached,
                //the next batch is fetched.
                var range_end = 0;
                BinaryDataReader binaryData = null;

                for (int i = 0; i < messageCount; i++)
                {
                    if (binaryData == null)
                    {
                        // Example with 25000 messages: batches start at 0, 10000 and 20000 with
                        // sizes 10000, 10000 and 5000, and range_end is 9999, 19999 and 24999.
                        // With zero messages the loop does not run and no batch is requested.
                        var batchSize = Math.Min(10000, messageCount - i);
                        binaryData = new BinaryDataReader(cm6AuditTrail.GetMessagesInBinaryFormat(i, batchSize));

                        range_end = i + batchSize - 1;
                    }

                    Add(new CmAuditMessageDTO(binaryData));
                    // Dropping the reader after the batch's last message forces a new fetch at the
                    // next index. Each CmAuditMessageDTO consumes exactly one message, so every
                    // batch is read to its end.
                    if (i >= range_end)
                        binaryData = null;
                }
            }

            /// <summary>
            /// Appends one FractionTubeInformation message per tube of the fraction collection
            /// list. Time mode is checked before peak mode, and only one of them is handled; if
            /// neither flag is 1, nothing is added. It uses the delay time and device recorded by
            /// AddAll, so it must run after AddAll.
            /// </summary>
            public void ConvertFractions(CmAuditTrail cm6AuditTrail)
            {
                var deviceName = m_FractionCollectionDelayTimeDevice;
                var delayTime = m_FractionCollectionDelayTime;
                var collectionList = cm6AuditTrail.FractionCollectionList ;

                // Time mode: one message per tube in list order, without peak detector data.
                if (collectionList.IsTimeCollectionMode == 1)
                {
                    var tubeInfoCol = collectionList.TubeInfos;
                    for (int index = 0; index < tubeInfoCol.Count; index++)
                    {
                        CmTubeInfo cmTubeInfo = tubeInfoCol[index];
                        // Passing invalid_int leaves FractionID unset on the message. The message
                        // text still shows the tube's own id, or 0 when it has none.
                        this.Convert(cmTubeInfo, null, delayTime, invalid_int);
                        // m_Cm7Message is the message Convert has just appended, so these
                        // assignments change the listed message. They come after Convert's
                        // empty-to-null step, so an empty device name stays empty.
                        m_Cm7Message.Device = deviceName;
                        int fractionId = cmTubeInfo.FractionID != invalid_int ? cmTubeInfo.FractionID : 0;
                        m_Cm7Message.Message = this.GenerateFractionTubeInformationMessage(fractionId, cmTubeInfo, null, delayTime);
                        SafeReleaseComObject(cmTubeInfo);
                    }
                    SafeReleaseComObject(tubeInfoCol);
                }
                else if (collectionList.IsPeakCollectionMode == 1)
                {
                    // cmTubeList keeps the first CmTubeInfo seen for each position. dictionary
                    // collects one PeakDetectorFractionInfo per channel for that position.
                    // fractionList holds per-channel runs of tubes that share a fraction id.
                    List<CmTubeInfo> cmTubeList = new List<CmTubeInfo>();
                    Dictionary<string, List<PeakDetectorFractionInfo>> dictionary = new Dictionary<string, List<PeakDetectorFractionInfo>>();
                    List<FractionInfo> fractionList = new List<FractionInfo>();

                    CmDetectionChannelCollection channelCollection = collectionList.DetectionChannels;
                    for (int i = 0; i < channelCollection.Count; i++)
                    {
                        CmDetectionChannel detectionChannel = channelCollection[i];
                        CmTubeInfoCollection tubeCollection = collectionList.TubeInfosForChannel(detectionChannel.ChannelName);
                        FractionInfo fractionInfo = null;
                        for (int j = 0; j < tubeCollection.Count; j++)
                        {
                            CmTubeInfo tubeInfo = tubeCollection[j];
                            bool needRelease = true;
                            // The first CmTubeInfo for a position is kept alive in cmTubeList and
                            // released in the final loop. Repeats of that position are released
                            // right after use.
                            if (!dictionary.ContainsKey(tubeInfo.TubePosition))
                            {
                                dictionary[tubeInfo.TubePosition] = new List<PeakDetectorFractionInfo>();
                                cmTubeList.Add(tubeInfo);
                                needRelease = false;
                            }

                            PeakDetectorFractionInfo peakDetectorInfo = new PeakDetectorFractionInfo();
                            peakDetectorInfo.DelayTime = detectionChannel.DelayTime;
                            peakDetectorInfo.PeakDetected = tubeInfo.FractionID != invalid_int;
                            peakDetectorInfo.PeakDetectorDeviceName = detectionChannel.ChannelName;
                            dictionary[tubeInfo.TubePosition].Add(peakDetectorInfo);

                            //consider combining fractions
                            if (tubeInfo.FractionID != invalid_int)
                            {
                                // Consecutive tubes of one channel with the same fraction id form
                                // one FractionInfo, running from the first tube's start to the
                                // last tube's end. A new id closes the current run, while tubes
                                // without an id are skipped and do not close it. For example, ids
                                // 3, 3, none, 4 give a run for id 3 holding the first two tubes,
                                // then a run for id 4.
                                if (fractionInfo != null && fractionInfo.FractionID != tubeInfo.FractionID)
                                {
                                    fractionList.Add(fractionInfo);
                                    fractionInfo = null;
                                }
                                if (fractionInfo == null)
                                {
                                    fractionInfo = new FractionInfo();
                                    fractionInfo.StartTime = tubeInfo.TubeStartTime;
                                    fractionInfo.FractionID = tubeInfo.FractionID;
                                }

                                fractionInfo.EndTime = tubeInfo.TubeEndTime;
                                fractionInfo.TubePositions.Add(tubeInfo.TubePosition);
                            }

                            if (needRelease)
                                SafeReleaseComObject(tubeInfo);
                        }
                        // The last open run of each channel is kept. fractionInfo starts as null
                        // for every channel, so runs never span channels.
                        if (fractionInfo != null)
                        {
                            fractionList.Add(fractionInfo);
                        }
                        SafeReleaseComObject(tubeCollection);
                        SafeReleaseComObject(detectionChannel);
                    }

                    // Runs from all channels are merged into overlapping groups and numbered 1, 2
                    // and so on in order of start time.
                    List<FractionInfo> totalFractions = SortedFractionsWidthReassignFractionIds(fractionList);

                    // The index in each message's text is a 1-based counter in first-seen tube
                    // order, independent of the merged fraction id.
                    int tubeCounter = 1;
                    foreach (CmTubeInfo cmTubeInfo in cmTubeList)
                    {
                        PeakDetectorFractionInfo[] infos = dictionary[cmTubeInfo.TubePosition].ToArray();
                        // A tube that belongs to no run gets invalid_int here, which leaves
                        // FractionID unset on its message.
                        var fractionId = GetFractionIdForTube(totalFractions, cmTubeInfo.TubePosition);
                        Convert(cmTubeInfo, infos, delayTime, fractionId);
                        m_Cm7Message.Device = deviceName;

                        m_Cm7Message.Message = this.GenerateFractionTubeInformationMessage(tubeCounter, cmTubeInfo, infos, delayTime);
                        ++tubeCounter;
                        SafeReleaseComObject(cmTubeInfo);
                    }
                    SafeReleaseComObject(channelCollection);
                }
                SafeReleaseComObject(collectionList);
            }
            
            /// <summary>
            /// Builds the text "index\position", then one "#channel/delay/detected" block per peak
            /// detector, then collected volume, maximum volume, start time and end time separated
            /// by backslashes, with three decimals each. Example: index 2, position R1, no
            /// detectors, volume 1.5, an unset maximum, start 0.5, end 1.0 and delay 0.1 give
            /// "2\R1\1.500\0.000\0.600\1.100".
            /// </summary>
            private string GenerateFractionTubeInformationMessage(int fractionTubeIndex, 
                CmTubeInfo cm6tubeInfo, 
                PeakDetectorFractionInfo[] peakDetectorInfos, double delayTime)
            {
                StringBuilder buffer = new StringBuilder();
                buffer.AppendFormat("{0:0}\\{1}",
                    fractionTubeIndex,
                    cm6tubeInfo.TubePosition);

                if (peakDetectorInfos != null)
                {
                    string detected;
                    foreach (PeakDetectorFractionInfo info in peakDetectorInfos)
                    {
                        detected = info.PeakDetected ? "true" : "false";
                        buffer.AppendFormat("#{0}/{1:0.000}/{2}",
                            info.PeakDetectorDeviceName,
                            info.DelayTime,
                            detected);
                    }
                }

                // Unset volumes print as 0. The times get the delay added, as in Convert.
                var tubeCollectedVolume = cm6tubeInfo.TubeCollectedVolume!= invalid_dbl ? cm6tubeInfo.TubeCollectedVolume : 0;
                var tubeMaximumVolume = cm6tubeInfo.TubeMaximumVolume != invalid_dbl ? cm6tubeInfo.TubeMaximumVolume : 0;
                var tubeStartTime =  cm6tubeInfo.TubeStartTime + delayTime;
                var tubeEndTime = cm6tubeInfo.TubeEndTime + delayTime;
                
                buffer.AppendFormat("\\{0:0.000}\\{1:0.000}\\{2:0.000}\\{3:0.000}", tubeCollectedVolume, tubeMaximumVolume, tubeStartTime, tubeEndTime);

                return buffer.ToString();
            }

            /// <summary>
            /// Sorts the runs by start time, then end time, and merges each run that starts no
            /// later than the current group's end into that group, widening its end and adding new
            /// tube positions. Example: runs [1,2]{T1}, [1.5,3]{T2} and [4,5]{T3} give group 1
            /// [1,3]{T1,T2} and group 2 [4,5]{T3}. A run that starts exactly at the group's end is
            /// merged. The sort reorders the caller's list.
            /// </summary>
            static List<FractionInfo> SortedFractionsWidthReassignFractionIds(List<FractionInfo> fractionInfos)
            {
                List<FractionInfo> fractionsCombined = new List<FractionInfo>();
                fractionInfos.Sort(new FractionComparer());
                int counter = 1;
                FractionInfo fractionInfo = null;

                foreach (FractionInfo info in fractionInfos)
                {
                    if (fractionInfo != null)
                    {
                        if (info.StartTime > fractionInfo.EndTime)
                        {
                            fractionsCombined.Add(fractionInfo);
                            fractionInfo = null;
                        }
                        else if (info.StartTime >= fractionInfo.StartTime)
                        {
                            if (info.EndTime > fractionInfo.EndTime)
                                fractionInfo.EndTime = info.EndTime;
                            foreach (string tubePosition in info.TubePositions)
                            {
                                if (!fractionInfo.TubePositions.Contains(tubePosition))
                                {
                                    fractionInfo.TubePositions.Add(tubePosition);
                                }
                            }
                        }

                    }
                    if (fractionInfo == null)
                    {
                        fractionInfo = new FractionInfo();
                        fractionInfo.StartTime = info.StartTime;
                        fractionInfo.EndTime = info.EndTime;
                        fractionInfo.FractionID = counter++;
                        // The group reuses the first run's TubePositions list instead of a copy,
                        // so merged positions are added to that list too.
                        fractionInfo.TubePositions = info.TubePositions;
                    }
                }
                if (fractionInfo != null)
                {
                    fractionsCombined.Add(fractionInfo);
                }

                return fractionsCombined;
            }


            /// <summary>
            /// Returns the id of the first group that lists the position, comparing strings
            /// ordinally and case-sensitively. Returns invalid_int when no group has it.
            /// </summary>
            private static int GetFractionIdForTube(List<FractionInfo> fractionInfos, string tubePosition)
            {
                foreach (FractionInfo fractionInfo in fractionInfos)
                {
                    foreach (string position in fractionInfo.TubePositions)
                    {
                        if (position == tubePosition)
                        {
                            return fractionInfo.FractionID;
                        }
                    }
                }

                return invalid_int;
            }

            /// <summary>
            /// Creates a new FractionTubeInformation message for one tube and appends it. Start and
            /// end times get delayTime added, while the retention time is the raw end time without
            /// it. Both reasons are PeakDetector when peak detector infos are given and
            /// TimeOrSoftware otherwise. The message text starts empty and is set by the caller.
            /// </summary>
            private void Convert(
                CmTubeInfo cm6TubeInfo, 
                PeakDetectorFractionInfo[] peakDetectorInfos,
                double delayTime,
                int fractionID)
            {
                // message common part
                m_Cm7Message = new AuditTrailMessage();
                m_Cm7Message.Message = string.Empty;
                m_Cm7Message.Level = AuditLevel.NoneMask;
                m_Cm7Message.RetentionTime = cm6TubeInfo.TubeEndTime;
                // Tube messages carry the time of the conversion, not a time from the audit trail.
                m_Cm7Message.Time = DateTimeOffset.Now;
                m_Cm7Message.Category = AuditTrailMessageCategory.FractionTubeInformation;
                m_Cm7Message.IsOverlapped = false;
                // Set to empty here and turned into null by ConvertEmptyStringsToNull below,
                // unless the caller assigns a device afterwards.
                m_Cm7Message.Device = String.Empty;
                // FT specific part
                m_Cm7Message.FractionStartTime = cm6TubeInfo.TubeStartTime;
                if (m_Cm7Message.FractionStartTime != null)
                    m_Cm7Message.FractionStartTime += delayTime;

                m_Cm7Message.FractionEndTime = cm6TubeInfo.TubeEndTime;
                if (m_Cm7Message.FractionEndTime != null)
                    m_Cm7Message.FractionEndTime += delayTime;

                m_Cm7Message.FractionStartReason = (peakDetectorInfos != null) ?
                    FractionTriggerReason.PeakDetector :
                    FractionTriggerReason.TimeOrSoftware ;

                m_Cm7Message.FractionEndReason = (peakDetectorInfos != null) ?
                    FractionTriggerReason.PeakDetector :
                    FractionTriggerReason.TimeOrSoftware;

                // Only the maximum volume is checked against invalid_dbl; the collected volume is
                // copied unchanged.
                m_Cm7Message.FractionVolume = cm6TubeInfo.TubeCollectedVolume;
                m_Cm7Message.MaximumVolume = null;
                if (cm6TubeInfo.TubeMaximumVolume != invalid_dbl)
                {
                    m_Cm7Message.MaximumVolume = cm6TubeInfo.TubeMaximumVolume;
                }
                m_Cm7Message.FractionPosition = cm6TubeInfo.TubePosition;
                m_Cm7Message.PeakDetectorInfos = peakDetectorInfos;
                if (fractionID != invalid_int)
                {
                    m_Cm7Message.FractionID = fractionID;
                }

                ConvertEmptyStringsToNull(m_Cm7Message);
                m_Cm7AuditTrail.InnerMessageList.Add(m_Cm7Message);
            }
           
            /// <summary>
            /// One run of tubes sharing a fraction id, and after merging one combined fraction.
            /// Times are tube start and end times without the delay.
            /// </summary>
            class FractionInfo
            {
                public double StartTime;
                public double EndTime;
                public List<string> TubePositions = new List<string>();
                public int FractionID =  invalid_int;
            }

            /// <summary>
            /// Orders by start time, then by end time. SortedFractionsWidthReassignFractionIds
            /// relies on this order to merge in a single pass.
            /// </summary>
            class FractionComparer : IComparer<FractionInfo>
            {
                #region IComparer<FractionInfo> Members

                public int Compare(FractionInfo x, FractionInfo y)
                {
                    int result = x.StartTime.CompareTo(y.StartTime);
                    if (result == 0)
                    {
                        return x.EndTime.CompareTo(y.EndTime);
                    }
                    return result;
                }

                #endregion
            }
        }
    }
}
