/*
 * Converts audit trail messages in both directions between the AuditTrailMessage object and the
 * named parameters of an InstrumentServerMessage sent over the pipe. ToAuditTrailMessage copies
 * parameters into fields. It uses the decoded Category to decide which tray or fraction fields to
 * read, and Deserialize unpacks the peak detector list from a single string. The ToPipeMessage
 * overloads go the other way and set optional parameters only when they hold a value. Category
 * strings map to enum values through a dictionary built once from the enum's own names, so a
 * category written with ToString reads back as the same value.
 */
namespace Mivotor.Chromeleon.Instruments.Server
{
    using System;
    using System.Collections.Generic;
    using System.Globalization;

    using Bridge;

    using Data.Exceptions;

    using Mivotor.Chromeleon.Common.Symbols.Interfaces;

    using Mivotor.InstrumentServerInterfaces;

    internal static class AuditTrailMessageConverter
    {
        /// <summary>
        /// Builds an AuditTrailMessage from pipe parameters. Timestamp and Level are required:
        /// their nullable results are read through .Value, which throws InvalidOperationException
        /// when the nullable is empty.
        /// </summary>
        public static AuditTrailMessage ToAuditTrailMessage(InstrumentServerMessage pipeMessage)
        {
            if (pipeMessage == null)
            {
                throw new ArgumentNullException("pipeMessage");
            }

            var message = new AuditTrailMessage();
            message.Id = pipeMessage.ParameterValue("Id");
            DateTimeOffset? time = pipeMessage.ParameterValueAsDateTimeOffset("Timestamp");
            DateTimeOffset timestamp = time.Value;
            message.Time = timestamp;

            
            double? clkTime = pipeMessage.ParameterValueAsDouble("RetentionTime");
            if (clkTime != null)
            {
                // RetentionTime is divided by 6000 here and multiplied by 6000 in ToPipeMessage,
                // so the two directions invert each other: a pipe value of 9000 becomes 1.5, and
                // 1.5 goes back out as 9000.
                message.RetentionTime = clkTime.Value / 6000d;
            }
            
            int? level = pipeMessage.ParameterValueAsInt("Level");
            // Level is mapped with ToChromeleon7 when read, while every writer in this class uses
            // ToChromeleon6 on AuditLevel.
            message.Level = level.Value.ToChromeleon7();

            message.Message = pipeMessage.ParameterValue("Message");

            //
            // Category: convert values or use "Other"
            //
            String category = pipeMessage.ParameterValue("Category");
            // A string that is not an exact enum name becomes Other. A null string makes
            // ToMessageCategory throw ArgumentNullException.
            message.Category = ToMessageCategory(category);

            message.Device = pipeMessage.ParameterValue("Device");

            // Defaults to false when absent, which matches ToPipeMessage writing IsOverlapped only
            // when it is true.
            message.IsOverlapped = pipeMessage.ParameterValue("IsOverlapped", false);

            message.PropertyName = pipeMessage.ParameterValue("PropertyName");
            message.PropertyValue = pipeMessage.ParameterValue("PropertyValue");
            message.PropertyUnit = pipeMessage.ParameterValue("PropertyUnit");
            int? propertyType = pipeMessage.ParameterValueAsInt("PropertyType");
            // When absent, PropertyType keeps the value AuditTrailMessage gives it. On write it is
            // sent only when it is not PropertyDataType.Undefined.
            if (propertyType != null)
            {
                message.PropertyType = propertyType.Value.ToManagedValue();
            }

            // Gradient 
            String gradientEndValue = pipeMessage.ParameterValue("GradientEndValue");
            message.GradientEndValue = gradientEndValue;
            Double? gradientDurationSeconds = pipeMessage.ParameterValueAsDouble("GradientDuration");
            // Kept as a nullable, so an absent GradientDuration stays null rather than becoming
            // zero.
            message.GradientDuration = gradientDurationSeconds;

            // Trigger
            message.TriggerName = pipeMessage.ParameterValue("TriggerName");

            // Injection and  target injections
            if (message.Category == AuditTrailMessageCategory.InjectionTrayDescription)
            {
                // Tray and fraction fields are read only for the category that carries them, so
                // they stay unset for every other category.
                message.InjectionTrayDescription = pipeMessage.ParameterValue("InjectionTrayDescription");
            }

            // Fraction messages
            if ( message.Category == AuditTrailMessageCategory.FractionTrayDescription)
            {
                message.FractionTrayDescription = pipeMessage.ParameterValue("FractionTrayDescription");
            }

            if ( message.Category == AuditTrailMessageCategory.FractionTubeInformation)
            {
                // The two reason parameters are required because their ints are read through
                // .Value. The cast to FractionTriggerReason accepts any int, even one with no
                // named member. The other numeric fields here stay nullable.
                message.FractionID = pipeMessage.ParameterValueAsInt("FractionID");
                message.FractionPosition = pipeMessage.ParameterValue("FractionPosition");
                message.FractionVolume = pipeMessage.ParameterValueAsDouble("FractionVolume");
                message.MaximumVolume = pipeMessage.ParameterValueAsDouble("MaximumVolume");
                message.FractionStartTime = pipeMessage.ParameterValueAsDouble("FractionStartTime");
                message.FractionEndTime = pipeMessage.ParameterValueAsDouble("FractionEndTime");
                message.FractionStartReason = (FractionTriggerReason)(pipeMessage.ParameterValueAsInt("FractionStartReason").Value);
                message.FractionEndReason = (FractionTriggerReason)(pipeMessage.ParameterValueAsInt("FractionEndReason").Value);

                string serialized = pipeMessage.ParameterValue("PeakDetectorInfos");
                // An absent or empty PeakDetectorInfos yields an empty array, not null.
                message.PeakDetectorInfos = Deserialize(serialized);
            }

            return message;
        }

        /// <summary>
        /// Parses entries separated by '#', each with three '/'-separated parts: device name, delay
        /// time and a flag that counts as detected when it contains the lowercase text "true". For
        /// example "A/1.5/true#B/0/false" gives two entries, A with 1.5 and detected, and B with 0
        /// and not detected. An entry with any other part count, such as "C/2", is skipped.
        /// </summary>
        static PeakDetectorFractionInfo[] Deserialize(string serialized)
        {
            var ret = new List<PeakDetectorFractionInfo>();
            if (!string.IsNullOrEmpty(serialized))
            {
                var peakDetectorStrings = serialized.Split(new char[] { '#' });
                foreach (var peakDetectorString in peakDetectorStrings)
                {
                    string[] parts = peakDetectorString.Split(new char[] { '/'});
                    if (parts.GetLength(0) == 3)
                    {
                        var pdInfo = new PeakDetectorFractionInfo();
                        pdInfo.PeakDetectorDeviceName = parts[0];
                        // Parsed with the invariant culture, so a decimal point is expected. A
                        // non-numeric part throws FormatException, which ends the whole
                        // conversion.
                        pdInfo.DelayTime = double.Parse(parts[1], CultureInfo.InvariantCulture);
                        pdInfo.PeakDetected = parts[2].Contains("true");
                        ret.Add(pdInfo);
                    }
                }
            }

            return ret.ToArray();
        }

        /// <summary>
        /// Writes the fields as named parameters of a new message of the given type. Timestamp,
        /// Level and Category are always set; the rest are set only when they hold a non-empty or
        /// non-default value.
        /// </summary>
        public static InstrumentServerMessage ToPipeMessage(AuditTrailMessage logMessage, string messageType)
        {
            if (logMessage == null)
            {
                throw new ArgumentNullException("logMessage");
            }

            if (String.IsNullOrEmpty(messageType))
            {
                throw new StringArgumentNullOrEmptyException("messageType");
            }

            var pipeMessage = new InstrumentServerMessage(messageType);

            if (!String.IsNullOrEmpty(logMessage.Id))
            {
                pipeMessage.SetParameter("Id", logMessage.Id);
            }

            pipeMessage.SetParameter("Timestamp", logMessage.Time);

            if (logMessage.RetentionTime != null)
            {
                // Inverse of the division in ToAuditTrailMessage.
                pipeMessage.SetParameter("RetentionTime", logMessage.RetentionTime.Value * 6000d);
            }

            pipeMessage.SetParameter("Level", logMessage.Level.ToChromeleon6());

            if (!String.IsNullOrEmpty(logMessage.Message))
            {
                pipeMessage.SetParameter("Message", logMessage.Message);
            }

            // Written as the enum name, which is the same key ToMessageCategory looks up.
            pipeMessage.SetParameter("Category", logMessage.Category.ToString());

            if (!String.IsNullOrEmpty(logMessage.Device))
            {
                pipeMessage.SetParameter("Device", logMessage.Device);
            }

            if (logMessage.IsOverlapped)
            {
                pipeMessage.SetParameter("IsOverlapped", true);
            }

            if (!String.IsNullOrEmpty(logMessage.PropertyName))
            {
                pipeMessage.SetParameter("PropertyName", logMessage.PropertyName);
            }

            if (logMessage.PropertyType != PropertyDataType.Undefined)
            {
                pipeMessage.SetParameter("PropertyType", logMessage.PropertyType.ToUnmanagedValue());
            }

            if (!String.IsNullOrEmpty(logMessage.PropertyValue))
            {
                pipeMessage.SetParameter("PropertyValue", logMessage.PropertyValue);
            }

            if (!String.IsNullOrEmpty(logMessage.GradientEndValue))
            {
                pipeMessage.SetParameter("GradientEndValue", logMessage.GradientEndValue);
            }

            if (!String.IsNullOrEmpty(logMessage.PropertyUnit))
            {
                pipeMessage.SetParameter("PropertyUnit", logMessage.PropertyUnit);
            }

            if (logMessage.GradientDuration != null)
            {
                pipeMessage.SetParameter("GradientDuration", logMessage.GradientDuration.Value);
            }

            if (!String.IsNullOrEmpty(logMessage.TriggerName))
            {
                pipeMessage.SetParameter("TriggerName", logMessage.TriggerName);
            }

            return pipeMessage;
        }

        public static InstrumentServerMessage ToPipeMessage(AuditTrailMessage logMessage)
        {
            return ToPipeMessage(logMessage, "AuditTrailMessage");
        }

        /// <summary>
        /// Builds a small message from loose values instead of an AuditTrailMessage. Message and
        /// Level are always set, Instrument only when non-empty, and Category is left out when it
        /// is Other. An empty messageText is accepted; only null is rejected.
        /// </summary>
        public static InstrumentServerMessage ToPipeMessage(
            string pipeMessageType,
            string instrument, 
            string messageText,
            AuditLevel level,
            AuditTrailMessageCategory category)
        {
            if (String.IsNullOrEmpty(pipeMessageType))
            {
                throw new StringArgumentNullOrEmptyException("pipeMessageType");
            }

            if (messageText == null)
            {
                throw new ArgumentNullException("messageText");
            }

            var message = new InstrumentServerMessage(pipeMessageType);

            if (!String.IsNullOrEmpty(instrument))
            {
                message.Instrument = instrument;
            }

            message.SetParameter("Message", messageText);
            message.SetParameter("Level", level.ToChromeleon6());

            if (category != AuditTrailMessageCategory.Other)
            {
                message.SetParameter("Category", ToPipeValue(category));
            }

            return message;
        }

        /// <summary>
        /// Built once during static initialization. Lookups are case-sensitive because the
        /// dictionary uses the default string comparer.
        /// </summary>
        static readonly Dictionary<String, AuditTrailMessageCategory> sm_CategoryValues = InitCategoryDictionary();

        /// <summary>
        /// Returns Other for any string that is not an exact enum name, for example an empty string
        /// or a name in different letter case.
        /// </summary>
        public static AuditTrailMessageCategory ToMessageCategory(string categoryString)
        {
            if (categoryString == null)
            {
                throw new ArgumentNullException("categoryString");
            }

            AuditTrailMessageCategory category;
            if (!sm_CategoryValues.TryGetValue(categoryString, out category))
            {
                category = AuditTrailMessageCategory.Other;
            }

            return category;
        }

        public static string ToPipeValue(AuditTrailMessageCategory category)
        {
            return category.ToString();
        }

        /// <summary>
        /// Reads TargetInjection0, TargetInjection1 and so on until the first index that gives no
        /// Uri, so numbering must be contiguous: with 0 and 2 present but 1 absent, only 0 is
        /// returned. Returns null, not an empty list, when TargetInjection0 gives no Uri.
        /// </summary>
        public static List<Uri> ExtractTargetInjections(InstrumentServerMessage message)
        {
            if (message == null)
            {
                throw new ArgumentNullException("message");
            }

            Uri url = null;
            List<Uri> injections = null;
            // The i == 0 test forces the first probe, since url starts out null.
            for (int i = 0; ((i == 0) || (url != null)); i++)
            {
                string parameterName = "TargetInjection" + i.ToString(CultureInfo.InvariantCulture);
                url = message.ParameterValueAsUri(parameterName);
                if (url != null)
                {
                    if (injections == null)
                    {
                        injections = new List<Uri>(2);
                    }

                    injections.Add(url);
                }
            }

            return injections;
        }

        /// <summary>
        /// Keys each enum value by its ToString name, which is also what ToPipeValue and
        /// ToPipeMessage write, so each written category reads back to the same value.
        /// </summary>
        private static Dictionary<String, AuditTrailMessageCategory> InitCategoryDictionary()
        {
            var values = (AuditTrailMessageCategory[])Enum.GetValues(typeof(AuditTrailMessageCategory));
            var codesDictionary = new Dictionary<String, AuditTrailMessageCategory>(values.Length);
            foreach (var category in values)
            {
                codesDictionary.Add(category.ToString(), category);
            }

            return codesDictionary;
        }
    }
}
