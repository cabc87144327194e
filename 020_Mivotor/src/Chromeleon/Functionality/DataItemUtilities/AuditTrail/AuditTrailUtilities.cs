/*
 * Turns an injection's audit trail messages into report data: tray descriptions, fraction tubes
 * grouped into fractions, peak detector parameters, gradient programs with curves, equates and an
 * optional complementary %A trace, run start and end times, and timed events for a signal. Most
 * public entry points are chains of overloads that step from a chromatogram to its injection,
 * audit trail and message list, returning null as soon as a link is missing, so the real work
 * happens in the overload that takes the message list. Messages are scanned in list order, and
 * several results depend on that order: a tube's delay is the nearest earlier DelayTime message of
 * its device, and run start and end are the first and last timed property messages. Two lookup
 * tables are built lazily on first read and then shared by every caller. Device and property names
 * are mostly compared case-insensitively with the invariant culture, with a few exact comparisons
 * noted where they occur.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;

using Mivotor.Chromeleon.Common.Symbols.Interfaces;
using Mivotor.Chromeleon.Data;
using Mivotor.Chromeleon.RawData;
using Mivotor.InstrumentServerInterfaces;

namespace Mivotor.Chromeleon.Functionality.DataItemUtilities.AuditTrail
{
    /// <summary>
    /// Every member is static, and apart from the two lazily built lookup tables nothing is stored
    /// between calls; ResolveMacro and IsMacro are also usable as extension methods.
    /// </summary>
    public static class AuditTrailUtilities
    {
        // Property names for device points
        private const string PropertyCurve = "Curve";
        /// <summary>
        /// Value and Nominal are the suffixes TrimSuffix strips in EvaluateGradients, so messages
        /// for X.Value, X.Nominal and X all feed one gradient named X.
        /// </summary>
        private const string PropertyValue = "Value";
        private const string PropertyNominal = "Nominal";
        /// <summary>
        /// Equate and Selector are the property name endings GetEquateInformation looks for, after
        /// a '.' or a '_' separator.
        /// </summary>
        private const string PropertyEquate = "Equate";
        private const string PropertySelector = "Selector";
        /// <summary>
        /// Gradients with this name are skipped when curve values are attached in
        /// EvaluateGradients.
        /// </summary>
        private const string PropertyFlow = "Flow";

        /// <summary>
        /// Used by AddPercentA as both the name and the preset equate of the %A gradient it
        /// creates.
        /// </summary>
        private static readonly string m_PercentA = "%A";

        /// <summary>
        /// Path separator for device names; EndsWithSubName needs it before a sub name, and
        /// EvaluateFractionDetectionParameters searches only the part after its last occurrence.
        /// </summary>
        private const char Separator = '.';

        // Device name of the detection channel
        public const string DeviceDetectionChannel = "DetectionChannel";

        /// <summary>
        /// Tolerance in AddCurveInformation: a curve assignment must be logged more than this after
        /// a segment's start to count as later than it, so one logged at the same time as the start
        /// does not qualify.
        /// </summary>
        private const double RetTimeEpsilon = 0.000001;

        /// <summary>
        /// Returns null when the chromatogram has no injection; a null chromatogram throws on the
        /// first property access.
        /// </summary>
        public static string GetInjectionTrayDescription(IChromatogram chromatogram)
        {
            var injection = chromatogram.Injection;
            if (injection == null)
                return null;

            return GetInjectionTrayDescription(injection.AuditTrail);
        }

        public static string GetInjectionTrayDescription(IAuditTrail auditTrail)
        {
            if (auditTrail == null)
                return null;

            return GetInjectionTrayDescription(auditTrail.Messages);
        }

        /// <summary>
        /// Concatenates, in list order and with no separator, the InjectionTrayDescription of every
        /// message in that category; a list without such messages gives an empty string, not null.
        /// </summary>
        public static string GetInjectionTrayDescription(AuditTrailMessageList auditTrailMessageList)
        {
            if (auditTrailMessageList == null)
                return null;

            var injectionTrayMessages = auditTrailMessageList.Where(item => item.Category == AuditTrailMessageCategory.InjectionTrayDescription);
            var sb = new StringBuilder();
            foreach (var message in injectionTrayMessages)
            {
                sb.Append(message.InjectionTrayDescription);
            }
            return sb.ToString();
        }

        public static string GetFractionTrayDescription(IChromatogram chromatogram)
        {
            var injection = chromatogram.Injection;
            if (injection == null)
                return null;

            return GetFractionTrayDescription(injection.AuditTrail);
        }

        public static string GetFractionTrayDescription(IAuditTrail auditTrail)
        {
            if (auditTrail == null)
                return null;

            return GetFractionTrayDescription(auditTrail.Messages);
        }

        /// <summary>
        /// Same as the injection tray variant: fraction tray texts are joined in list order, and an
        /// empty string comes back when none exist.
        /// </summary>
        public static string GetFractionTrayDescription(AuditTrailMessageList auditTrailMessageList)
        {
            if (auditTrailMessageList == null)
                return null;

            var fractionTrayMessages = auditTrailMessageList.Where(item => item.Category == AuditTrailMessageCategory.FractionTrayDescription);
            var sb = new StringBuilder();
            foreach (var message in fractionTrayMessages)
            {
                sb.Append(message.FractionTrayDescription);
            }
            return sb.ToString();
        }

        /// <summary>
        /// The channel name comes from the chromatogram's signal reader and is later compared
        /// exactly, case included, with peak detector device names.
        /// </summary>
        public static IList<FractionTubeInformation> EvaluateFractionTubeInformation(IChromatogram chromatogram)
        {
            var injection = chromatogram.Injection;
            if (injection == null) return null;

            return EvaluateFractionTubeInformation(injection, chromatogram.SignalReader.ChannelName);
        }

        public static IList<FractionTubeInformation> EvaluateFractionTubeInformation(IInjection injection, string channelName)
        {
            if (injection == null)
                return null;

            if (injection.AuditTrail == null)
                return null;

            return EvaluateFractionTubeInformation(injection, injection.AuditTrail.Messages, channelName);
        }

        /// <summary>
        /// Creates one FractionTubeInformation per message in that category, in list order, each
        /// with a new Guid, and shifts its start and end by a delay chosen for that tube. A null
        /// message list gives an empty list rather than null, unlike the overloads above.
        /// </summary>
        public static IList<FractionTubeInformation> EvaluateFractionTubeInformation(IInjection injection, AuditTrailMessageList auditTrailMessageList, string channelName)
        {
            var results = new List<FractionTubeInformation>();
            if (auditTrailMessageList == null) return results;

            // Both global values come from the first DelayTime or DelayVolume property message in
            // the whole list, whatever its device; a value that does not parse as an
            // invariant-culture number counts as absent.
            var fractionCollectionDelayTime = EvaluateGlobalFractionCollectionDelayTime(auditTrailMessageList);
            var fractionCollectionDelayVolume = EvaluateGlobalFractionCollectionDelayVolume(auditTrailMessageList);
            // If only delay time is set, we will use it for the whole acquisition otherwise we will analyze and apply the shifting on a per 
            // tube base. If there is no global delay time direct shifting will not be applied
            var currentDelayTime =
                fractionCollectionDelayTime.HasValue && !fractionCollectionDelayVolume.HasValue ? fractionCollectionDelayTime.Value : 0;

            // collecting FractionTubeInformation objects and shifting them by the delay time 
            for (int i = 0; i < auditTrailMessageList.Count; i++)
            {
                var auditMessage = auditTrailMessageList[i];

                if (auditMessage.Category == AuditTrailMessageCategory.FractionTubeInformation)
                {
                    var fractTubeInf = new FractionTubeInformation(injection, auditMessage);
                    fractTubeInf.Guid = Guid.NewGuid();
                    // Per-tube mode, used when a delay volume was logged or no global delay time
                    // exists: the delay is re-read for each tube from the nearest earlier
                    // DelayTime message of the same device, or 0 if none. For example, DelayTime
                    // 12 logged before tube 1 and DelayTime 18 before tube 2 give delays of 12 and
                    // 18.
                    if (fractionCollectionDelayVolume.HasValue || !fractionCollectionDelayTime.HasValue)
                        currentDelayTime = EvaluateRecentDelayTimeLog(auditTrailMessageList,
                                                                                       auditMessage, i);
                    // A tube whose message carries no peak detector info gets a null FractionID.
                    if (auditMessage.PeakDetectorInfos == null)
                    {
                        fractTubeInf.FractionID = null;
                    }
                    else
                    {
                        // The delay can only be raised, to the largest DelayTime among the tube's
                        // peak detectors. In the global-only mode the variable is not reset
                        // between tubes, so a raised value stays in force for later tubes.
                        foreach (var peakDetectorInfo in auditMessage.PeakDetectorInfos)
                            currentDelayTime = Math.Max(currentDelayTime, peakDetectorInfo.DelayTime);

                        // The fraction ID survives only if a detector whose device name equals the
                        // channel name exactly reports a detected peak; otherwise the tube stays
                        // in the result without an ID.
                        if (!auditMessage.PeakDetectorInfos.Any(info => info.PeakDetected && info.PeakDetectorDeviceName == channelName)) fractTubeInf.FractionID = null;
                    }

                    // A zero or negative delay leaves the times as they are; a positive delay is
                    // divided by 60 before shifting, so a delay of 30 shifts start and end by 0.5.
                    if (currentDelayTime > 0)
                        fractTubeInf.ShiftFractionStartEndTimeBy(currentDelayTime / 60);

                    results.Add(fractTubeInf);
                }
            }
            return results;
        }

        /// <summary>
        /// Here the chromatogram's Name serves as the channel name, whereas
        /// EvaluateFractionTubeInformation(IChromatogram) uses the signal reader's ChannelName.
        /// </summary>
        public static FractionCollectionInformation EvaluateFractionCollectionInformation(IChromatogram chromatogram)
        {
            if (chromatogram == null) return null;

            return EvaluateFractionCollectionInformation(chromatogram.Injection, chromatogram.Name);
        }

        public static FractionCollectionInformation EvaluateFractionCollectionInformation(IInjection injection, string channelName)
        {
            if (injection == null)
                return null;

            if (injection.AuditTrail == null)
                return null;

            return EvaluateFractionCollectionInformation(injection, injection.AuditTrail.Messages, channelName);
        }

        /// <summary>
        /// Returns null, not an empty object, for a null message list, even though the tube
        /// evaluation it calls would accept one.
        /// </summary>
        public static FractionCollectionInformation EvaluateFractionCollectionInformation(IInjection injection, AuditTrailMessageList auditTrailMessageList, string channelName)
        {
            if (auditTrailMessageList == null)
                return null;

            // Starts as time-based collection and switches to peak-based as soon as any tube
            // carries at least one peak detector entry.
            FractionCollectionMode mode = FractionCollectionMode.CollectByTime;

            //get fractionations
            var fti = EvaluateFractionTubeInformation(injection, auditTrailMessageList, channelName);
            foreach (var fractionTubeInformation in fti)
            {
                if (fractionTubeInformation.PeakDetectorInfos != null && fractionTubeInformation.PeakDetectorInfos.Any())
                {
                    mode = FractionCollectionMode.CollectByPeak;
                    break;
                }
            }

            // The same tube list is passed on, so the fractions refer to the tubes already shifted
            // by their delay.
            var fractionInformation = EvaluateFractionInformation(fti, channelName);

            return new FractionCollectionInformation(injection, channelName, mode, fti, fractionInformation);
        }

        /// <summary>
        /// Produces one FractionDetectionParameters per distinct detection-channel device name, in
        /// first-seen order; each one receives all detector messages collected, not only its own.
        /// </summary>
        public static IList<FractionDetectionParameters> EvaluateFractionDetectionParameters(AuditTrailMessageList auditTrailMessageList)
        {
            var results = new List<FractionDetectionParameters>();
            if (auditTrailMessageList == null) return results;

            var deviceNames = new List<string>();
            var detectorMessages = new List<AuditTrailMessage>();

            //get peakdetector messages
            foreach (var auditMessage in auditTrailMessageList)
            {
                if (auditMessage.Category == AuditTrailMessageCategory.InformationWithProperty && !string.IsNullOrEmpty(auditMessage.Device))
                {
                    // The search starts after the last '.', so only the final path segment is
                    // examined; with no '.' LastIndexOf gives -1 and the whole name is searched.
                    // For example, 'A.B.DetectionChannel2' yields the device name
                    // 'DetectionChannel2'.
                    int lastIndex = auditMessage.Device.LastIndexOf(Separator);
                    int nameIndex = auditMessage.Device.IndexOf(DeviceDetectionChannel, lastIndex + 1, StringComparison.InvariantCultureIgnoreCase);
                    if (nameIndex >= 0)
                    {
                        //collect information
                        detectorMessages.Add(auditMessage);
                        string deviceName = auditMessage.Device.Substring(nameIndex);
                        // De-duplication uses the list's default string equality, which is
                        // case-sensitive, unlike the case-insensitive search above.
                        if (!deviceNames.Contains(deviceName))
                            deviceNames.Add(deviceName);
                    }
                }
            }

            //one for each peak detector device
            foreach (string deviceName in deviceNames)
            {
                var parameters = new FractionDetectionParameters(deviceName, detectorMessages);
                results.Add(parameters);
            }
            return results;
        }

        /// <summary>
        /// Returns null when the chromatogram has no injection; device optionally limits the result
        /// to one device.
        /// </summary>
        public static IList<GradientDescription> EvaluateGradients(IChromatogram chromatogram, string device = null)
        {
            var injection = chromatogram.Injection;
            if (injection == null) return null;

            return EvaluateGradients(injection.AuditTrail, device);
        }

        public static IList<GradientDescription> EvaluateGradients(IAuditTrail auditTrail, string device = null)
        {
            if (auditTrail == null) return null;

            return EvaluateGradients(auditTrail.Messages, device);
        }

        /// <summary>
        /// Same as the main overload, without the extra %A gradient.
        /// </summary>
        public static IList<GradientDescription> EvaluateGradients(AuditTrailMessageList auditTrailMessageList, string device = null)
        {
            return EvaluateGradients(auditTrailMessageList, false, device);
        }

        /// <summary>
        /// One pass over the messages collects gradient segments per device and property name, and
        /// curve assignments per device. It then attaches curves, optionally adds %A, assigns
        /// equates, and finally lets each description adjust its segments and compute its range.
        /// Returns null only for a null list.
        /// </summary>
        public static IList<GradientDescription> EvaluateGradients(AuditTrailMessageList auditTrailMessageList, bool addPercentA, string deviceConstraint = null)
        {
            if (auditTrailMessageList == null) return null;

            var descriptions = new List<GradientDescription>();
            var curveDescriptions = new List<CurveDescription>();
            var rampRateUnits = new[] { PropertyValue, PropertyNominal };

            foreach (var auditMessage in auditTrailMessageList)
            {
                // Only property messages that carry a gradient end value take part; the device
                // constraint, when given, must match case-insensitively.
                if (auditMessage.Category != AuditTrailMessageCategory.InformationWithProperty || auditMessage.GradientEndValue == null)
                    continue;

                string device = auditMessage.Device;
                if (!string.IsNullOrEmpty(deviceConstraint) && !deviceConstraint.Equals(device, StringComparison.InvariantCultureIgnoreCase))
                    continue;

                var propertyName = auditMessage.PropertyName;
                var propertyUnit = auditMessage.PropertyUnit;

                if (string.IsNullOrEmpty(propertyName))
                    continue;

                // Properties ending in Curve become curve assignments of their device instead of
                // gradients, and are applied to the gradients after the loop.
                if (propertyName.EndsWith(PropertyCurve, StringComparison.InvariantCultureIgnoreCase))
                {
                    var curveDescription = GetCurveDescription(curveDescriptions, device);
                    if (curveDescription == null)
                    {
                        curveDescription = new CurveDescription(device);
                        curveDescriptions.Add(curveDescription);
                    }

                    var curveAssignment = GetCurveAssignment(auditMessage);
                    AddCurveAssignment(curveDescription, curveAssignment);
                    continue;
                }

                // Strips a trailing '.Value' or '.Nominal', so 'Flow.Nominal' and 'Flow' feed the
                // same description.
                TrimSuffix(ref propertyName, rampRateUnits);

                // Lookup matches by name among descriptions of the same device or of an empty
                // device, so a description with no device collects matching messages from every
                // device.
                var gradientDescription = GetGradientDescription(descriptions, device, propertyName);
                if (gradientDescription == null)
                {
                    gradientDescription = new GradientDescription(device, propertyName, propertyUnit);
                    descriptions.Add(gradientDescription);

                    // Decimal places are read only from the message that creates the description;
                    // later messages do not change them.
                    gradientDescription.DecimalPlaces = GetRampValueDecimalPlaces(auditMessage);
                }

                // A message whose time or value is missing or unparsable gives a null segment,
                // which AddGradientSegment ignores.
                var gradientSegment = GetGradientSegment(auditMessage);
                AddGradientSegment(gradientDescription, gradientSegment);
            }

            foreach (var gradientDescription in descriptions)
            {
                var curveDescription = GetCurveDescription(curveDescriptions, gradientDescription.Device);
                // A gradient without a device falls back to the first curve description when no
                // curve description matched its device.
                if (curveDescription == null && string.IsNullOrEmpty(gradientDescription.Device) && curveDescriptions.Count > 0)
                {
                    curveDescription = curveDescriptions[0];
                }
                if (curveDescription != null && !string.Equals(gradientDescription.Name, PropertyFlow, StringComparison.InvariantCultureIgnoreCase))
                {
                    AddCurveInformation(gradientDescription, curveDescription);
                }
            }

            // %A is added before equates are resolved and segments adjusted, so the new
            // description also goes through those two steps.
            if (addPercentA)
            {
                AddPercentA(descriptions);
            }

            // Runs after all gradients exist, since equates are attached to descriptions found by
            // device and name.
            GetEquateInformation(auditTrailMessageList, descriptions);

            foreach (var description in descriptions)
            {
                description.AdjustGradientSegments();
                description.CalculateGradientRange();
            }

            return descriptions;
        }

        /// <summary>
        /// Puts each gradient into the first existing group it BelongsToGroup, otherwise into a new
        /// group made from its device and unit; groups keep the order in which they were first
        /// needed. A null list throws.
        /// </summary>
        public static IList<GradientGroupDescription> GroupGradients(IList<GradientDescription> gradients)
        {
            var groups = new List<GradientGroupDescription>();
            foreach (var gradient in gradients)
            {
                var group = GetGradientGroupDescription(groups, gradient);
                if (group == null)
                {
                    group = new GradientGroupDescription(gradient.Device, gradient.Unit);
                    groups.Add(group);
                }
                group.Add(gradient);
            }
            return groups;
        }

        /// <summary>
        /// Lists the devices of all gradient messages in first-seen order, treating names that
        /// differ only in case as one device.
        /// </summary>
        public static IList<string> EvaluateGradientDevices(IAuditTrail auditTrail)
        {
            if (auditTrail == null) return null;
            var result = new List<String>();

            foreach (var auditMessage in auditTrail.Messages)
            {
                if (auditMessage.Category == AuditTrailMessageCategory.InformationWithProperty && auditMessage.GradientEndValue != null)
                {
                    if (!result.Contains(auditMessage.Device, StringComparer.InvariantCultureIgnoreCase))
                    {
                        result.Add(auditMessage.Device);
                    }
                }
            }

            return result;
        }
            
        public static double? RunStartTime(IAuditTrail auditTrail)
        {
            if (auditTrail == null) return null;

            return RunStartTime(auditTrail.Messages);
        }

        /// <summary>
        /// The first timed property message in list order gives the start; null means the list
        /// holds no such message.
        /// </summary>
        public static double? RunStartTime(AuditTrailMessageList auditTrailMessageList)
        {
            if (auditTrailMessageList == null) return null;

            foreach (var auditMessage in auditTrailMessageList)
            {
                if (auditMessage.Category == AuditTrailMessageCategory.InformationWithProperty && auditMessage.RetentionTime != null)
                    return auditMessage.RetentionTime.Value;
            }
            return null;
        }

        public static double? RunEndTime(IAuditTrail auditTrail)
        {
            if (auditTrail == null) return null;

            return RunEndTime(auditTrail.Messages);
        }

        /// <summary>
        /// Scans from the end, so the last timed property message in list order gives the end.
        /// </summary>
        public static double? RunEndTime(AuditTrailMessageList auditTrailMessageList)
        {
            if (auditTrailMessageList == null) return null;

            for (int i = auditTrailMessageList.Count - 1; i >= 0; i--)
            {
                var auditMessage = auditTrailMessageList[i];
                if (auditMessage.Category == AuditTrailMessageCategory.InformationWithProperty && auditMessage.RetentionTime != null)
                    return auditMessage.RetentionTime.Value;
            }
            return null;
        }

        /// <summary>
        /// The processing method's delay time, 0 when there is none, is subtracted only from signal
        /// parameter events; trigger, command and error events keep their logged times.
        /// </summary>
        public static IList<EventDescription> EvaluateEvents(IChromatogram chromatogram, EventTypes requestedEvents)
        {
            var injection = chromatogram.Injection;
            if (injection == null) return null;

            var processingMethod = chromatogram.ProcessingMethod;
            double delayTime = processingMethod == null ? 0 : processingMethod.GetDelayTime(chromatogram.Signal);

            return EvaluateEvents(injection.AuditTrail, requestedEvents, chromatogram.Signal, delayTime);
        }

        /// <summary>
        /// Returns null for a missing trail or when no event types are requested; otherwise a list
        /// sorted by retention time. Messages without a retention time never produce an event.
        /// </summary>
        public static IList<EventDescription> EvaluateEvents(IAuditTrail auditTrail, EventTypes requestedEvents, ISignal signal, double delayTime)
        {
            if (auditTrail == null) return null;

            if (requestedEvents == EventTypes.None)
                return null;

            // Signal parameter events need the flag, a signal and evaluated metadata; otherwise
            // property messages fall through to the other event kinds below.
            var evaluateSignalEvents = requestedEvents.HasFlag(EventTypes.SignalParameter) && signal != null && signal.Metadata.IsEvaluated;

            var events = new List<EventDescription>();
            foreach (var message in auditTrail.Messages)
            {
                if (message.RetentionTime == null)
                    continue;

                if (evaluateSignalEvents)
                {
                    // Non-gradient property messages are consumed here whether or not they belong
                    // to the signal, so they never also become trigger, command or error events.
                    if ((message.Category == AuditTrailMessageCategory.InformationWithProperty || message.Category == AuditTrailMessageCategory.InformationWithProperty) && message.GradientEndValue == null)
                    {
                        // A message belongs to the signal when its device path ends with the
                        // signal name as a whole segment, or equals the metadata's detector
                        // device.
                        if (!EndsWithSubName(message.Device, signal.Name) &&
                            !string.Equals(message.Device, signal.Metadata.DetectorDevice, StringComparison.InvariantCultureIgnoreCase)) continue;

                        AddSignalParameterDescription(events, message, delayTime);
                        continue;
                    }
                }

                // At most one kind is added per message, tried in this order; an error-level
                // trigger becomes a trigger event when triggers are requested and an error event
                // only when they are not.
                if (requestedEvents.HasFlag(EventTypes.Trigger) && message.Category == AuditTrailMessageCategory.Trigger)
                {
                    // Falls back to the device name when the trigger has no name.
                    var name = message.TriggerName;
                    if (string.IsNullOrEmpty(name))
                        name = message.Device;

                    events.Add(new EventDescription(EventTypes.Trigger, message.RetentionTime.Value, name, name, message.Message));
                }
                else if (requestedEvents.HasFlag(EventTypes.ManualCommand) && message.Category == AuditTrailMessageCategory.CommandExecution)
                {
                    events.Add(new EventDescription(EventTypes.ManualCommand, message.RetentionTime.Value, message.Device, message.Message, message.Message));
                }
                else if (requestedEvents.HasFlag(EventTypes.Error) && message.Level >= AuditLevel.Error)
                {
                    AddErrorEvent(events, message);
                }
            }

            // Wavelength events stored in the signal metadata are appended after the trail
            // messages; the final sort merges them in by time.
            if (evaluateSignalEvents)
            {
                if (signal.Metadata.SignalEvents != null)
                {
                    foreach (var signalEvent in signal.Metadata.SignalEvents)
                    {
                        AddSignalParameterDescription(events, signalEvent, delayTime);
                    }
                }
            }

            // OrderBy is a stable sort, so events with equal times keep the order in which they
            // were added.
            return events.OrderBy(e => e.RetentionTime).ToList();
        }

        /// <summary>
        /// The short text is the first non-empty piece before any CR, LF or '.', so 'Pump stalled.
        /// Check seal' gives 'Pump stalled'; the full message is kept as the description.
        /// </summary>
        private static void AddErrorEvent(List<EventDescription> events, AuditTrailMessage auditMessage)
        {
            char[] sepArray = new[] { '\r', '\n', '.' };
            var errorMsg = auditMessage.Message.Split(sepArray, StringSplitOptions.RemoveEmptyEntries).FirstOrDefault();
            events.Add(new EventDescription(EventTypes.Error, auditMessage.RetentionTime.Value, auditMessage.Device, errorMsg, auditMessage.Message));
        }

        /// <summary>
        /// Builds a short label and adds it at retention time minus delay. With no property name
        /// only a message ending in 'autozero ' produces a label; a property without a value gives
        /// its shortcut or raw name unless it is ignored; a property with a value gives
        /// 'shortcut=value unit'.
        /// </summary>
        private static void AddSignalParameterDescription(List<EventDescription> events, AuditTrailMessage auditMessage, double delayTime)
        {
            if (events == null || auditMessage == null) return;

            string name = null;
            if (string.IsNullOrEmpty(auditMessage.PropertyName))
            {
                // The match includes the trailing space, so text ending in 'autozero' without a
                // space produces no event.
                if (!string.IsNullOrEmpty(auditMessage.Message) && auditMessage.Message.EndsWith("autozero ", StringComparison.InvariantCultureIgnoreCase))
                    name = "AZ";
            }
            else if (string.IsNullOrEmpty(auditMessage.PropertyValue))
            {
                // IC: Data collection is set from on to off
                // LC: stop LC recording
                // Those entries are filtered explicitly.
                if (PropertyNamesToIgnore.Contains(auditMessage.PropertyName)) return;

                // Names missing from the table are shown in full.
                if (!PropertyNamesShortcutTable.TryGetValue(auditMessage.PropertyName, out name))
                {
                    name = auditMessage.PropertyName;
                }
            }
            else
            {
                // If name is not in the table use default value
                string shortcut;
                if (!PropertyNamesShortcutTable.TryGetValue(auditMessage.PropertyName, out shortcut))
                {
                    shortcut = auditMessage.PropertyName;
                }
                // For example, PropertyName 'Bandwidth', value '4' and unit 'nm' give 'Bw=4 nm';
                // an empty unit leaves a trailing space.
                name = string.Format("{0}={1} {2}", shortcut, auditMessage.PropertyValue, auditMessage.PropertyUnit);
            }

            // Messages that produced no label are dropped.
            if (!string.IsNullOrEmpty(name))
            {
                double correctStartTime = auditMessage.RetentionTime.Value - delayTime;
                events.Add(new EventDescription(EventTypes.SignalParameter, correctStartTime, auditMessage.Device, name, auditMessage.Message));
            }
        }

        /// <summary>
        /// Only wavelength signal events become labels; other types are ignored. The device is left
        /// empty and the label also serves as the description.
        /// </summary>
        private static void AddSignalParameterDescription(List<EventDescription> events, ISignalEvent signalEvent, double delayTime)
        {
            if (events == null || signalEvent == null) return;

            if (signalEvent.SignalEventType == SignalEventType.Wavelength)
            {
                // The current culture's number format is cloned so only this label is limited to
                // one decimal digit; with the N format a value of 254 appears as '254.0' when the
                // culture's decimal separator is '.'.
                var numberFormat = (NumberFormatInfo)CultureInfo.CurrentCulture.NumberFormat.Clone();
                numberFormat.NumberDecimalDigits = 1;
                string name = string.Format(numberFormat, "{0}={1:N} {2}", "Wvl", signalEvent.SignalEventValue, signalEvent.ValueUnits);
                events.Add(new EventDescription(EventTypes.SignalParameter, signalEvent.SignalEventTime - delayTime, string.Empty, name, name));
            }
        }

        /// <summary>
        /// Backing field for PropertyNamesToIgnore; stays null until the property is first read.
        /// </summary>
        private static HashSet<string> s_PropertyNamesToIgnore;
        /// <summary>
        /// Property names that produce no signal parameter event when logged without a value;
        /// matched case-insensitively.
        /// </summary>
        private static HashSet<string> PropertyNamesToIgnore
        {
            get
            {
                if (s_PropertyNamesToIgnore == null)
                {
                    s_PropertyNamesToIgnore = new HashSet<string>(StringComparer.InvariantCultureIgnoreCase);
                    s_PropertyNamesToIgnore.Add("AcqOn");
                    s_PropertyNamesToIgnore.Add("AcqOff");
                }
                return s_PropertyNamesToIgnore;
            }
        }

        /// <summary>
        /// Backing field for PropertyNamesShortcutTable; filled on first read.
        /// </summary>
        private static Dictionary<string, string> s_PropertyNamesShortcutTable;
        /// <summary>
        /// Maps full property names to short labels, case-insensitively; names not listed are shown
        /// unchanged by AddSignalParameterDescription.
        /// </summary>
        private static Dictionary<string, string> PropertyNamesShortcutTable
        {
            get
            {
                if (s_PropertyNamesShortcutTable == null)
                {
                    s_PropertyNamesShortcutTable = new Dictionary<string, string>(StringComparer.InvariantCultureIgnoreCase);
                    s_PropertyNamesShortcutTable.Add("Autozero", "AZ");
                    s_PropertyNamesShortcutTable.Add("Bandwidth", "Bw");
                    s_PropertyNamesShortcutTable.Add("BaselineBehavior", "BlBeh");
                    s_PropertyNamesShortcutTable.Add("Data_Collection_Rate", "DCR");
                    // The plain and the '.Nominal' form both map to DCR, because signal parameter
                    // labels are looked up with the untrimmed property name.
                    s_PropertyNamesShortcutTable.Add("Data_Collection_Rate.Nominal", "DCR");
                    s_PropertyNamesShortcutTable.Add("EmWavelength", "EmWvl");
                    s_PropertyNamesShortcutTable.Add("ExWavelength", "ExWvl");
                    s_PropertyNamesShortcutTable.Add("RefBandwidth", "RefBw");
                    s_PropertyNamesShortcutTable.Add("RefWavelength", "RefWvl");
                    s_PropertyNamesShortcutTable.Add("ResponseTime", "RespTime");
                    s_PropertyNamesShortcutTable.Add("Sensitivity", "Sens");
                    s_PropertyNamesShortcutTable.Add("TimeConstant", "TimeConst");
                    s_PropertyNamesShortcutTable.Add("Wavelength", "Wvl");
                }
                return s_PropertyNamesShortcutTable;
            }
        }

        // Checks if a full specified path (a.b.c) ends with a subname (c)
        private static bool EndsWithSubName(string fullSpecifiedPath, string subName)
        {
            if (string.IsNullOrEmpty(fullSpecifiedPath))
                return false;

            // LastIndexOf finds the rightmost match, which must reach the end of the string and
            // start at position 0 or right after a '.'. For example, 'Det.UV' ends with sub name
            // 'UV', but 'Det.XUV' does not.
            int index = fullSpecifiedPath.LastIndexOf(subName, StringComparison.InvariantCultureIgnoreCase);
            if (index < 0)
                return false;

            if (index + subName.Length != fullSpecifiedPath.Length)
                return false;

            return index == 0 || fullSpecifiedPath[index - 1] == Separator;
        }

        /// <summary>
        /// Counts peaks that touch the closed interval from start to end: peaks covering it
        /// entirely, starting inside it or ending inside it. For an interval 2 to 3 a peak from 1.5
        /// to 2.2 counts and one from 3.1 to 4 does not. Returns null when the chromatogram or
        /// either bound is missing.
        /// </summary>
        public static double? CalculateNumberOfPeaks(IChromatogram chromatogram, double? fractionStartTime, double? fractionEndTime)
        {
            if (chromatogram == null) return null;
            if (!fractionStartTime.HasValue) return null;
            if (!fractionEndTime.HasValue) return null;

            var peaks = chromatogram.Peaks.Where(item =>
                (item.StartPoint.X <= fractionStartTime && item.EndPoint.X >= fractionEndTime) ||
                (item.StartPoint.X >= fractionStartTime && item.StartPoint.X <= fractionEndTime) ||
                (item.EndPoint.X >= fractionStartTime && item.EndPoint.X <= fractionEndTime)
            );

            return peaks.Count();
        }

        /// <summary>
        /// The property name is compared exactly, case included; the first matching message of any
        /// device wins, and null is returned when it is missing or its value does not parse.
        /// </summary>
        private static double? EvaluateGlobalFractionCollectionDelayTime(AuditTrailMessageList auditTrailMessageList)
        {
            double? delayTime = null;
            if (auditTrailMessageList != null)
            {
                var auditMessage = auditTrailMessageList.FirstOrDefault(item => item.Category == AuditTrailMessageCategory.InformationWithProperty && item.PropertyName == "DelayTime");
                if (auditMessage != null)
                {
                    // parse the delay time
                    double value;
                    if (double.TryParse(auditMessage.PropertyValue, NumberStyles.Float, CultureInfo.InvariantCulture, out value))
                    {
                        delayTime = value;
                    }
                }
            }
            return delayTime;
        }

        /// <summary>
        /// Same lookup for DelayVolume; EvaluateFractionTubeInformation uses only whether a value
        /// exists, not the value itself.
        /// </summary>
        private static double? EvaluateGlobalFractionCollectionDelayVolume(AuditTrailMessageList auditTrailMessageList)
        {
            double? delayTime = null;
            if (auditTrailMessageList != null)
            {
                var auditMessage = auditTrailMessageList.FirstOrDefault(item => item.Category == AuditTrailMessageCategory.InformationWithProperty && item.PropertyName == "DelayVolume");
                if (auditMessage != null)
                {
                    // parse the delay volume
                    double value;
                    if (double.TryParse(auditMessage.PropertyValue, NumberStyles.Float, CultureInfo.InvariantCulture, out value))
                    {
                        delayTime = value;
                    }
                }
            }
            return delayTime;
        }

        /// <summary>
        /// Walks back from the tube's message to the nearest earlier DelayTime property message of
        /// exactly the same device. If that nearest value does not parse the search stops rather
        /// than looking further back, and 0 is returned, as it is when the start of the list is
        /// reached.
        /// </summary>
        private static double EvaluateRecentDelayTimeLog(AuditTrailMessageList auditTrailMessageList, AuditTrailMessage fractionTubeInformationItem, int itemIndex)
        {
            for (int i = itemIndex - 1; i >= 0; i--)
            {
                var auditMessage = auditTrailMessageList[i];
                if (auditMessage.Category == AuditTrailMessageCategory.InformationWithProperty && auditMessage.Device == fractionTubeInformationItem.Device && auditMessage.PropertyName == "DelayTime")
                {
                    double result;
                    if (!double.TryParse(auditMessage.PropertyValue, NumberStyles.Float, CultureInfo.InvariantCulture, out result))
                        break;

                    return result;
                }
            }
            return 0; // not supported
        }

        /// <summary>
        /// Merges consecutive tubes into fractions. Tubes with peak detector info for this channel
        /// are grouped by FractionID, and tubes without an ID are skipped. Tubes with no peak
        /// detector info join only if started by time or by program, and are grouped by time gaps,
        /// with running IDs 1, 2, 3. Tubes whose detectors are all for other channels are ignored.
        /// </summary>
        private static IList<FractionInformation> EvaluateFractionInformation(IList<FractionTubeInformation> fractionTubeInformations, string channelName)
        {
            var result = new List<FractionInformation>();
            int manualFractionID = 1;
            FractionInformation currentfractionInformation = null;

            foreach (var fti in fractionTubeInformations)
            {
                // check if we have found our peak detector            
                if (fti.PeakDetectorInfos != null && fti.PeakDetectorInfos.Any())
                {
                    var peakDetectorInfo = fti.PeakDetectorInfos.Where(item => item.PeakDetectorDeviceName == channelName).FirstOrDefault();
                    if (peakDetectorInfo != null)
                    {
                        // filter out unmarked fractions 
                        if (fti.FractionID.HasValue)
                        {
                            // Only a change of ID starts a new fraction, so IDs 1, 1, 2, 1 in that
                            // order give three fractions.
                            if (currentfractionInformation != null && (currentfractionInformation.FractionID != fti.FractionID))
                            {
                                result.Add(currentfractionInformation);
                                currentfractionInformation = null;
                            }
                            if (currentfractionInformation == null)
                            {
                                currentfractionInformation = new FractionInformation();
                                currentfractionInformation.FractionStartTime = fti.FractionStartTime;
                                currentfractionInformation.FractionID = fti.FractionID;
                            }

                            currentfractionInformation.FractionEndTime = fti.FractionEndTime;
                            currentfractionInformation.TubeInformations.Add(fti);
                        }
                    }
                }
                else
                {
                    if (fti.FractionStartReason == FractionTriggerReason.TimeBasedStart || fti.FractionStartReason == FractionTriggerReason.StartFractionCollectionOnProgram)
                    {
                        // A tube that starts no later than the current end extends the fraction.
                        // For example, time-based tubes 1–2, 2–3 and 4–5 give fraction 1 spanning
                        // 1–3 and fraction 2 spanning 4–5.
                        if (currentfractionInformation != null && currentfractionInformation.FractionEndTime < fti.FractionStartTime)
                        {
                            result.Add(currentfractionInformation);
                            currentfractionInformation = null;
                        }

                        if (currentfractionInformation == null)
                        {
                            currentfractionInformation = new FractionInformation();
                            currentfractionInformation.FractionStartTime = fti.FractionStartTime;
                            currentfractionInformation.FractionID = manualFractionID;
                            // Increment manual fraction ID
                            ++manualFractionID;
                        }
                        currentfractionInformation.FractionEndTime = fti.FractionEndTime;
                        currentfractionInformation.TubeInformations.Add(fti);
                    }
                }

            }

            // Add last information if needed
            if (currentfractionInformation != null)
                result.Add(currentfractionInformation);

            // The fraction still open after the last tube has already been appended above.
            return result;
        }

        private static void AddCurveAssignment(CurveDescription curveDescription, CurveAssignment curveAssignment)
        {
            if (curveAssignment == null)
                return;

            curveDescription.CurveAssignments.Add(curveAssignment);
        }

        /// <summary>
        /// Appends the segment, except when an isocratic segment continues an isocratic last
        /// segment at the same value: then the last one is only stretched. A last segment of 5 to 5
        /// starting at 1 followed by one of 5 to 5 ending at 4 leaves a single segment of duration
        /// 3.
        /// </summary>
        private static void AddGradientSegment(GradientDescription gradientDescription, GradientSegment gradientSegment)
        {
            if (gradientSegment == null)
                return;

            var segmentCount = gradientDescription.GradientSegments.Count;
            if (segmentCount > 0)
            {
                var lastGradientSegment = gradientDescription.GradientSegments[segmentCount - 1];
                if ((lastGradientSegment.StartValue == lastGradientSegment.EndValue)
                    && (gradientSegment.StartValue == lastGradientSegment.EndValue) && (gradientSegment.StartValue == gradientSegment.EndValue))
                {
                    lastGradientSegment.Duration = gradientSegment.EndTime - lastGradientSegment.StartTime;
                    return;
                }
            }

            gradientDescription.GradientSegments.Add(gradientSegment);
        }

        /// <summary>
        /// Assigns equate texts in two passes. In the first pass 'X.Equate' sets the equate of
        /// gradient X directly, and 'X_Equate' records an equate description X for the message's
        /// device. The second pass runs only if such descriptions exist and some gradient still
        /// lacks an equate; each 'X_Selector' message then copies the equate of the description
        /// found for its device and value onto gradient X. Later messages overwrite earlier ones.
        /// </summary>
        private static void GetEquateInformation(AuditTrailMessageList auditTrailMessageList, List<GradientDescription> gradientDescriptions)
        {
            var equateDescriptions = new List<EquateDescription>();

            foreach (var auditMessage in auditTrailMessageList)
            {
                if (auditMessage.Category != AuditTrailMessageCategory.InformationWithProperty && auditMessage.Category != AuditTrailMessageCategory.InformationWithProperty)
                    continue;

                var propertyName = auditMessage.PropertyName;
                if (string.IsNullOrEmpty(propertyName) || !(propertyName.EndsWith(PropertyEquate, StringComparison.InvariantCultureIgnoreCase)))
                    continue;

                // Position of the character just before 'Equate': '%B.Equate' gives 2, so the name
                // is '%B'. A property named exactly 'Equate' gives -1 and is skipped.
                int index = propertyName.Length - PropertyEquate.Length - 1;
                if (index < 0)
                    continue;

                switch (propertyName[index])
                {
                    case '.':
                        {
                            var name = propertyName.Substring(0, index);   // Gradient name, for example %B or ExFlow
                            var gradientDescription = GetGradientDescription(gradientDescriptions, auditMessage.Device, name);
                            if (gradientDescription != null)
                            {
                                gradientDescription.Equate = auditMessage.PropertyValue;
                            }
                        }
                        break;

                    case '_':
                        {
                            var name = propertyName.Substring(0, index);   // Equate description name, for example PumpB_Equate -> PumpB
                            EquateDescription.AddOrSetEquateDescription(auditMessage.Device, name, auditMessage.PropertyValue, equateDescriptions);
                        }
                        break;
                }
            }

            if (!equateDescriptions.Any())
                return;

            // Nothing more to do when every gradient already has an equate.
            var gradientDescriptionsWithoutEquate = gradientDescriptions.Any(gd => string.IsNullOrEmpty(gd.Equate));
            if (!gradientDescriptionsWithoutEquate)
                return;

            // Find equate via selector value
            foreach (var auditMessage in auditTrailMessageList)
            {
                if (auditMessage.Category != AuditTrailMessageCategory.InformationWithProperty)
                    continue;

                var propertyName = auditMessage.PropertyName;
                if (string.IsNullOrEmpty(propertyName) || !(propertyName.EndsWith(PropertySelector, StringComparison.InvariantCultureIgnoreCase)))
                    continue;

                int index = propertyName.Length - PropertySelector.Length - 1;
                if (index < 0 || propertyName[index] != '_')
                    continue;

                var name = propertyName.Substring(0, index);   // Gradient name, for example Pump_B_Selector -> Pump_B

                var equateDescription = EquateDescription.GetEquateDescription(auditMessage.Device, auditMessage.PropertyValue, equateDescriptions);
                if (equateDescription != null)
                {
                    var gradientDescription = GetGradientDescription(gradientDescriptions, auditMessage.Device, name);
                    if (gradientDescription != null)
                    {
                        gradientDescription.Equate = equateDescription.Equate;
                    }
                }
            }
        }

        /// <summary>
        /// Each segment takes the value of the first assignment in list order logged more than
        /// RetTimeEpsilon after its start; a segment with none keeps its curve. With assignments at
        /// 0 and 5, a segment starting at 0 gets the value logged at 5.
        /// </summary>
        private static void AddCurveInformation(GradientDescription gradientDescription, CurveDescription curveDescription)
        {
            foreach (var gradientSegment in gradientDescription.GradientSegments)
            {
                var curveAssignment = curveDescription.CurveAssignments.FirstOrDefault(cs => cs.RetentionTime > gradientSegment.StartTime + RetTimeEpsilon);
                if (curveAssignment != null)
                {
                    gradientSegment.Curve = curveAssignment.Value;
                }
            }
        }

        /// <summary>
        /// Returns null when the time or value is missing or not an invariant-culture number.
        /// Duration and end value are set only when both a duration and end value text exist; an
        /// unparsable end value is left as the constructor set it.
        /// </summary>
        private static GradientSegment GetGradientSegment(AuditTrailMessage auditMessage)
        {
            GradientSegment result = null;

            var value = auditMessage.PropertyValue;
            var duration = auditMessage.GradientDuration;
            var endValue = auditMessage.GradientEndValue;
            var startTime = auditMessage.RetentionTime;

            double parsedValue;
            if (startTime != null && !string.IsNullOrEmpty(value) && double.TryParse(value, NumberStyles.Float, CultureInfo.InvariantCulture, out parsedValue))
            {
                result = new GradientSegment(startTime.Value, parsedValue);

                if (duration != null && !string.IsNullOrEmpty(endValue))
                {
                    result.Duration = duration.Value;
                    double parsedEndValue;
                    if (double.TryParse(endValue, NumberStyles.Float, CultureInfo.InvariantCulture, out parsedEndValue))
                    {
                        result.EndValue = parsedEndValue;
                    }
                }
            }

            return result;
        }

        /// <summary>
        /// Returns null unless both a time and a parsable invariant-culture value are present, so
        /// AddCurveAssignment skips such messages.
        /// </summary>
        private static CurveAssignment GetCurveAssignment(AuditTrailMessage auditMessage)
        {
            CurveAssignment result = null;

            var value = auditMessage.PropertyValue;
            var timeStamp = auditMessage.RetentionTime;

            double parsedValue;
            if (timeStamp != null && !string.IsNullOrEmpty(value) && double.TryParse(value, NumberStyles.Float, CultureInfo.InvariantCulture, out parsedValue))
            {
                result = new CurveAssignment(timeStamp.Value, parsedValue);
            }

            return result;
        }

        /// <summary>
        /// Counts the digits after the decimal point of a sample value. Without message text it
        /// uses PropertyValue, so '2.500' gives 3. With text, the value is read after 'Gradient
        /// Start =' (16 characters, so 17 also skips one space) up to the next comma, or otherwise
        /// taken as the last space-separated word, so text ending in '12.50' gives 2.
        /// </summary>
        private static int GetRampValueDecimalPlaces(AuditTrailMessage auditMessage)
        {
            if (string.IsNullOrEmpty(auditMessage.Message))
            {
                int indexOfDot = auditMessage.PropertyValue.IndexOf('.');
                return auditMessage.PropertyValue.Length - indexOfDot - 1;
            }
            else
            {
                string gradientNotice = auditMessage.Message.Trim();
                int gradientStartIndex = gradientNotice.IndexOf("Gradient Start =");
                if (gradientStartIndex > 0)
                {
                    // Get gradient start value as string. Gradient Start = 2.000 %B, ...
                    int subStartIndex = gradientStartIndex + 17;
                    int count = gradientNotice.IndexOf(',', subStartIndex) - subStartIndex;
                    string gradientStart = gradientNotice.Substring(subStartIndex, count);
                    int indexOfDot = gradientStart.IndexOf('.');

                    return gradientStart.Length - indexOfDot - 1;
                }
                else
                {
                    int lastIndexOfSpace = gradientNotice.LastIndexOf(' ');
                    string lastValueString = gradientNotice.Substring(lastIndexOfSpace + 1);

                    int indexOfDot = lastValueString.IndexOf('.');
                    return lastValueString.Length - indexOfDot - 1;
                }
            }
        }

        /// <summary>
        /// Removes the first listed suffix that ends the name and follows a '.', along with that
        /// dot. 'Flow.Nominal' becomes 'Flow', while 'FlowValue' is unchanged, and the dot must be
        /// at position 1 or later. The name is changed in place through ref.
        /// </summary>
        internal static void TrimSuffix(ref string propertyName, string[] suffixes)
        {
            foreach (var suffix in suffixes)
            {
                int index = propertyName.LastIndexOf(suffix, StringComparison.InvariantCultureIgnoreCase);
                if (index >= 0 && propertyName.Length - suffix.Length <= index && index > 1 && propertyName[index - 1] == '.')
                {
                    var withoutUnit = propertyName.Substring(0, index - 1);
                    propertyName = withoutUnit;
                    break;
                }
            }
        }

        /// <summary>
        /// Name matches case-insensitively among descriptions whose device equals the given one or
        /// is empty; the first match in list order wins.
        /// </summary>
        private static GradientDescription GetGradientDescription(List<GradientDescription> gradientDescriptions, string device, string propertyName)
        {
            foreach (var gradientDescription in gradientDescriptions)
            {
                if (string.IsNullOrEmpty(gradientDescription.Device)
                    || string.Equals(gradientDescription.Device, device, StringComparison.InvariantCultureIgnoreCase))
                {
                    if (string.Equals(gradientDescription.Name, propertyName, StringComparison.InvariantCultureIgnoreCase))
                        return gradientDescription;
                }
            }
            return null;
        }

        /// <summary>
        /// A curve description with an empty device matches any device, and the first match in list
        /// order wins.
        /// </summary>
        private static CurveDescription GetCurveDescription(List<CurveDescription> curveDescriptions, string device)
        {
            foreach (var curveDescription in curveDescriptions)
            {
                if (string.IsNullOrEmpty(curveDescription.Device)
                    || string.Equals(curveDescription.Device, device, StringComparison.InvariantCultureIgnoreCase))
                {
                        return curveDescription;
                }
            }
            return null;
        }

        /// <summary>
        /// Returns the first group the gradient reports it belongs to, or null so GroupGradients
        /// creates one.
        /// </summary>
        private static GradientGroupDescription GetGradientGroupDescription(List<GradientGroupDescription> gradientGroups, GradientDescription gradient)
        {
            foreach (var gradientGroup in gradientGroups)
            {
                if (gradient.BelongsToGroup(gradientGroup))
                    return gradientGroup;
            }
            return null;
        }

        /// <summary>
        /// Collects the distinct start times of all gradients with unit '%', each as a zero-valued
        /// segment carrying the curve of the first segment seen at that time, sorted by time. Times
        /// are compared exactly. These are the breakpoints of %A.
        /// </summary>
        private static List<GradientSegment> GetSolventTimeSegments(IList<GradientDescription> descriptions)
        {
            var result = new List<GradientSegment>();
            foreach (var description in descriptions)
            {
                if (description.Unit == "%")
                {
                    foreach (var segment in description.GradientSegments)
                    {
                        if (!result.Any(x => x.StartTime == segment.StartTime))
                        {
                            var gradientSegment = new GradientSegment(segment.StartTime, 0);
                            gradientSegment.Curve = segment.Curve;
                            result.Add(gradientSegment);
                        }
                    }
                }
            }
            return result.OrderBy(x => x.StartTime).ToList();
        }

        /// <summary>
        /// Value of a gradient at a time: the start value of a segment starting exactly then,
        /// otherwise the value of the last earlier segment interpolated to that time, or 0 before
        /// the gradient's first segment.
        /// </summary>
        private static double GetStartValueAtTime(GradientDescription description, double startTime)
        {
            // Try to find segment at start time
            var gradientSegment = description.GradientSegments.FirstOrDefault(x => x.StartTime == startTime);
            if (gradientSegment == null)
            {
                // Try to find the segment right before the start time
                var previousSegment = description.GradientSegments.LastOrDefault(x => x.StartTime < startTime);
                if (previousSegment == null)
                    return 0;

                // Evaluate the possible start value at report StartTime
                return previousSegment.InterpolatedValue(startTime);
            }
            return gradientSegment.StartValue;
        }

        /// <summary>
        /// Builds %A as 100 minus the sum of all '%' gradients at each breakpoint, but only when a
        /// non-isocratic gradient named exactly '%B', case included, exists. With only %B, at 10
        /// from time 0 and 40 from time 10, %A starts at 90, ramps to 60 over 10, and ends in a
        /// zero-length segment at 60.
        /// </summary>
        private static void AddPercentA(IList<GradientDescription> descriptions)
        {
            // Only for a %B gradient that is not isocratic
            var solventB = descriptions.FirstOrDefault(x => x.Name.Equals("%B"));
            if (solventB == null || solventB.IsIsocratic)
                return;

            // List of all gradient segments - with 0 values.
            var solventATimeSegments = GetSolventTimeSegments(descriptions);

            // Create the %A gradient description
            var solventA = new GradientDescription(solventB.Device, m_PercentA , solventB.Unit);
            solventA.DecimalPlaces = solventB.DecimalPlaces;
            solventA.Equate = m_PercentA;

            // Collect all start values and add them to the %A list 
            foreach (var description in descriptions)
            {
                if (description.Unit == "%")
                {
                    // Start values are summed over every '%' gradient, %B included, before
                    // anything is inverted.
                    solventATimeSegments.ForEach(x => x.StartValue = x.StartValue + GetStartValueAtTime(description, x.StartTime));
                }
            }

            // Set all end values from the next segment and invert start and end values
            foreach (var segment in solventATimeSegments)
            {
                // The list is sorted by time, so Find returns the next breakpoint, whose start
                // value is still the raw sum here because it is inverted only when its own turn
                // comes.
                var x = solventATimeSegments.Find(p => p.StartTime > segment.StartTime);
                if (x != null)
                {
                    segment.Duration = x.StartTime - segment.StartTime;
                    segment.EndValue = x.StartValue;
                }
                else
                {
                    segment.Duration = 0.0;
                    segment.EndValue = segment.StartValue;
                }

                segment.StartValue = 100.0 - segment.StartValue;
                segment.EndValue = 100.0 - segment.EndValue;

                solventA.GradientSegments.Add(segment);
            }

            // %A is appended after all original descriptions.
            descriptions.Add(solventA);
        }

        /// <summary>
        /// Returns the trail's macro value for a '$name' identifier found in Macros, looked up
        /// without the '$', and the identifier unchanged otherwise. A null trail throws
        /// ArgumentNullException, while a null identifier is simply returned.
        /// </summary>
        public static string ResolveMacro(this IAuditTrail auditTrail, string identifier)
        {
            if (auditTrail == null)
                throw new ArgumentNullException("auditTrail");

            if (IsMacro(identifier))
            {
                // If identifier is a macro, check if it can be resolved to a variable.
                string macroName = identifier.Substring(1);
                string macroValue;
                if (auditTrail.Macros.TryGetValue(macroName, out macroValue))
                    return macroValue;
            }

            return identifier;
        }

        /// <summary>
        /// A lone '$' is not a macro, and neither is a null identifier.
        /// </summary>
        public static bool IsMacro(this string identifier)
        {
            // identifier is a macro? (must start with $, need to be a minimum of two chars - $x).
            return identifier != null && identifier.StartsWith("$") && identifier.Length > 1;
        }
    }
}
