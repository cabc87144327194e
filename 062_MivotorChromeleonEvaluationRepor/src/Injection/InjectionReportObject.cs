/*
 * Exposes one injection to the report formula engine: GetValue maps a variable identifier onto an
 * injection property, or onto a helper that builds a plain value or a nested report object such as
 * a chromatogram, spectrum, system suitability result, version info or time. Errors the code
 * detects are returned inside a ReportValue rather than thrown. The query, custom formula source
 * and optional channel given to the constructor are handed on to the nested objects and helpers
 * that need them. Identifiers that no case matches fall through to a lookup in the injection's
 * custom fields.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Mivotor.Chromeleon.Common.DataTypes;
using Mivotor.Chromeleon.Common.Symbols.Interfaces;
using Mivotor.Chromeleon.Data;
using Mivotor.Chromeleon.Data.Collections;
using Mivotor.Chromeleon.Evaluation.ReportCategories.Calculation;
using Mivotor.Chromeleon.Evaluation.ReportCategories.Chromatogram;
using Mivotor.Chromeleon.Evaluation.ReportCategories.Peak;
using Mivotor.Chromeleon.Evaluation.ReportCategories.ReportContext;
using Mivotor.Chromeleon.Evaluation.ReportCategories.SystemSuitabilityTest;
using Mivotor.Chromeleon.Evaluation.ReportCategories.Time;
using Mivotor.Chromeleon.Evaluation.ReportCategories.Utilities;
using Mivotor.Chromeleon.Evaluation.ReportCategories.VersionInfo;
using Mivotor.Common.LogicUtil.TrayLayout;
using Mivotor.Common.ReportFormula;
using Mivotor.Common.ReportFormula.Categories;
using RawDataInterfaces = Mivotor.Chromeleon.RawData;
using Mivotor.Chromeleon.Evaluation.ReportCategories.Spectrum;
using Mivotor.Chromeleon.Evaluation.Chromatogram.Cache;
using Mivotor.Chromeleon.Evaluation.Spectrum;
using Mivotor.Chromeleon.Functionality.DataItemUtilities;
using Mivotor.Common.Utilities;

namespace Mivotor.Chromeleon.Evaluation.ReportCategories.Injection
{
    /// <summary>
    /// The injection may be null; GetValue, and through it GetDefaultValue, then gives an error
    /// value, and every private helper is reached only after that check.
    /// </summary>
    public class InjectionReportObject : ReportObjectBase
    {
        /// <summary>
        /// Mapping name of the custom field that ComputeIdent reads in place of the injection's own
        /// identification when the field exists.
        /// </summary>
        public const string SampleIDCustomFieldMappingName = "cm6_sample_id";
        private readonly IInjection m_Injection;
        private readonly ICustomFormulaSource m_CustomFormulaSource;
        private readonly IInjectionQueryDataItem m_Query;
        /// <summary>
        /// Optional, and read only by ComputeLevelCheck; when it is null that variable gives the
        /// no-evaluated-channels error.
        /// </summary>
        private readonly IChannel m_Channel;

        public InjectionReportObject(IInjection injection, IInjectionQueryDataItem query, ICustomFormulaSource customFormulaSource, IChannel channel = null)
        {
            m_Injection = injection;
            m_CustomFormulaSource = customFormulaSource;
            m_Query = query;
            m_Channel = channel;
        }

        public IInjection Injection => m_Injection;

        public override IReportObjectDescription Description => InjectionReportCategory.NeutralInstance;

        public override ReportValue GetDefaultValue()
        {
            // The default value is the "name" variable evaluated with no arguments.
            return GetValue("name", ReportVariableArguments.Empty);
        }

        public override ReportValue GetValue(string identifier, IReportVariableArguments arguments)
        {
            // Checked first because every case below dereferences Injection.
            if (Injection == null)
            {
                // Returned as an error value so that formula evaluation goes on rather than
                // throwing.
                return new ReportValue(new FormulaEvaluationException(InjectionVariableResources.ERR_NO_INJECTION));
            }

            // Identifiers are matched ignoring case, but the caller's spelling is still passed on
            // for numeric values; names the category only knows (spectrum, url) and custom fields
            // are taken as written.
            string id = ((InjectionReportCategory)InjectionReportCategory.NeutralInstance).TryGetIdCaseInsensitively(identifier) ?? identifier;

            // Each case returns directly. Numeric properties go through
            // CreateReportValueFromNumericValue together with the caller's identifier.
            switch (id)
            {
                case "amount":
                    return ReportUtilities.CreateReportValueFromNumericValue(Injection.IstdAmount, this, identifier);
                case "comment":
                    return new ReportValue(Injection.Comment.Value);
                case "dilution_factor":
                    return ReportUtilities.CreateReportValueFromNumericValue(Injection.DilutionFactor, this, identifier);
                case "evaluate":
                    // "evaluate" works in its own context object built from the injection, query
                    // and formula source, not in this object.
                    IReportObject reportValueContext = new InjectionReportContext(Injection, m_Query, m_CustomFormulaSource);
                    return ComputeEvaluate(arguments, reportValueContext);
                case "ident":
                    return ComputeIdent();
                case "time":
                    return new ReportValue(new TimeReportObject(Injection.InjectTime));
                case "inject_volume":
                    return ReportUtilities.CreateReportValueFromNumericValue(Injection.InjectVolume, this, identifier);
                case "program":
                    return new ReportValue(Injection.InstrumentMethodName);
                case "name":
                    return new ReportValue(Injection.Name);
                case "number":
                    return ComputeNumber();
                case "position":
                    return new ReportValue(Injection.Position.Value);
                case "method":
                    return new ReportValue(Injection.ProcessingMethodName);
                case "replicate":
                    return new ReportValue(Injection.ReplicateId.Value);
                // "weight" and "sample_weight" are two names for the same Weight value.
                case "weight":
                case "sample_weight":
                    return ReportUtilities.CreateReportValueFromNumericValue(Injection.Weight, this, identifier);
                case "chm":
                    return ComputeSelectChromatogram(arguments);
                case "sst_result":
                    return ComputeSstResult(arguments);
                case "sst_tc_result":
                    return ComputeSstTestCaseResults(arguments);
                case "sst_numreinjects":
                    return ComputeSstNumberReinjects();
                case "spike_group":
                    return new ReportValue(Injection.SpikeGroup.Value);
                case "status":
                    // Status and type are reported as the enum value's ToString text.
                    return new ReportValue(Injection.Status.ToString());
                case "type":
                    return new ReportValue(Injection.Type.ToString());
                case "calLevel":
                    return new ReportValue(Injection.ConcentrationLevel.Value);
                case "spectrum":
                    return ComputeCm6Spectrum(arguments);
                case "customVar":
                    return ComputeCustomVar(Injection.CustomFieldValues, arguments);
                case "version":
                    return ComputeVersion(Injection, arguments);
                case "lockStatus":
                    return ComputeLockStatus();
                case "lockVersion":
                    return ComputeLockVersion();
                case "guid":
                    return new ReportValue(Injection.Guid.Value);
                case "cal_mass":
                    return CalculatedMassHelper.CalculateMass(Injection, arguments);
                case "relativePosition":
                    return ComputeInjectionRelativePosition(arguments);
                case "autoDilutionRatio":
                    return ReportUtilities.CreateReportValueFromNumericValue(Injection.AutoDilutionRatio, this, identifier);
                case "retTimeStdStatus":
                    return GetRetentionTimeStandardStatus();
                case "retTimeStdError":
                    return GetRetentionTimeStandardErrors();
                case "referenceRetTimeStd":
                    return GetReferenceRetentionTimeStandard();
                case "levelCheck":
                    return ComputeLevelCheck();
                case "url":
                    return ComputeUrl(arguments);
                // The "$" identifiers report the total peak count and the ChromatogramCacheManager
                // sizes (custom raw item, item and recursive) for this injection.
                case "$num_all_peaks":
                    return ComputeNumAllPeaks(arguments);
                case "$custom_raw_item_cache_size":
                    return new ReportValue(ChromatogramCacheManager.GetCustomRawItemCacheSize(Injection));
                case "$cache_size":
                    return new ReportValue(ChromatogramCacheManager.GetItemCacheSize(Injection));
                case "$total_cache_size":
                    return new ReportValue(ChromatogramCacheManager.GetRecursiveCacheSize(Injection));
            }

            // Any identifier not matched above is looked up among the injection's custom field
            // values, with the category name passed along.
            return ReportUtilities.GetReportValueOrError(InjectionVariableResources.NAME_INJECTION_CATEGORY, Injection.CustomFieldValues, identifier);
        }

        /// <summary>
        /// Sums peaks over the injection's signals, then over the MS trace channels of every
        /// component in the processing method. Argument 0 defaults to "none"; only "pre-load-xic"
        /// preloads those channels in a single call before the per-channel lookups. A channel
        /// listed by two components is counted once for each, and channels with no chromatogram add
        /// nothing.
        /// </summary>
        private ReportValue ComputeNumAllPeaks(IReportVariableArguments arguments)
        {
            var count = 0;
            var preloadMode = ReportUtilities.GetStringEnumArgument(arguments, 0, "none");
            
            // count normal mass traces
            foreach (ISignal signal in m_Injection.Signals)
            {
                count += signal.Chromatogram.Peaks.Count;
            }

            IProcessingMethod pm = m_Injection.ProcessingMethod;
            // Without a processing method there are no component traces, so only the signal peaks
            // are counted.
            if (pm == null)
            {
                return new ReportValue(count);
            }

            // count xic mass traces (in component method) 
            var channels = new List<IChannel>();
            foreach (var component in pm.Components)
            {
                var massTraces = component.GetMSComponentTraces();
                channels.AddMany(massTraces.Channels);
            }

            // Ordinal, case-sensitive comparison against the string that GetStringEnumArgument
            // returned.
            if (string.Equals(preloadMode, "pre-load-xic"))
            {
                m_Injection.PreloadXicSignals(channels, false);
            }

            foreach (IChannel channel in channels)
            {
                var chrom = m_Injection.TryGetChromatogram(channel);
                // TryGetChromatogram can return null for a channel without data; that channel is
                // skipped instead of failing the count.
                if (chrom != null)
                {
                    count += chrom.Peaks.Count;
                }
            }

            return new ReportValue(count);
        }

        private ReportValue ComputeUrl(IReportVariableArguments arguments)
        {
            // "url" accepts no arguments.
            if (arguments.Count != 0)
            {
                return new ReportValue(ReportUtilities.InvalidParameterCountException(0));
            }
            return new ReportValue(this.Injection.Url.ToString());
        }

        /// <summary>
        /// Resolves a channel in one of three ways. With no arguments, the sequence's preferred
        /// channel is used after macro resolution. An MS quantitation channel name needs a
        /// component name as the second argument, and the channel comes from that component's mass
        /// traces. Any other name must be the only argument and is macro-resolved. All three paths
        /// end at TryGetSignal.
        /// </summary>
        private ReportValue ComputeSelectChromatogram(IReportVariableArguments arguments)
        {
            string channelName;
            IChannel channel = null;
            if (arguments.Count == 0)
            {
                ISequence sequence = this.Injection.Sequence;
                if (sequence == null)
                {
                    return ReportUtilities.Error(InjectionVariableResources.ERR_NO_SEQUENCE);
                }
                // The preferred channel may contain a macro, so the injection resolves it before
                // the name is looked up.
                channelName = this.Injection.ResolveMacro(sequence.PreferredChannel);
                channel = this.Injection.TryGetChannel(channelName);
            }
            else
            {
                if (!arguments[0].IsString)
                {
                    return StringExpectedError(0);
                }
                channelName = arguments[0].StringValue;
                if (SelectChromatogramParameters.IsMsQuantitationChannelName(channelName))
                {
                    // An MS quantitation name alone is ambiguous, so exactly one component name
                    // must follow it.
                    if (arguments.Count != 2)
                    {
                        return InvalidParameterCountError(2);
                    }
                    if (!arguments[1].IsString)
                    {
                        return StringExpectedError(1);
                    }
                    string componentName = arguments[1].StringValue;
                    IProcessingMethod method = this.Injection.ProcessingMethod;
                    if (method == null)
                    {
                        return ReportUtilities.Error(InjectionVariableResources.ERR_NO_PROCESSING_METHOD);
                    }
                    IComponent component = TryGetMSPeakComponent(method, componentName);
                    if (component != null)
                    {
                        // The component's traces are built here, and only the quantification
                        // channel is kept from them.
                        channel = ComponentTraces.CreateComponentMassTraces(component).QuantificationChannel;
                    }
                    if (channel == null)
                    {
                        return ReportUtilities.Error(InjectionVariableResources.ERR_MS_QUANTITATION_CHANNEL_NOT_FOUND, componentName);
                    }
                }
                else
                {
                    if (arguments.Count > 1)
                    {
                        return InvalidParameterCountError(1);
                    }
                    // The name is kept as written in channelName, so an unknown-channel error
                    // shows the caller's text rather than the macro-resolved text.
                    channel = this.Injection.TryGetChannel(this.Injection.ResolveMacro(channelName));
                }
            }
            ISignal signal = this.Injection.TryGetSignal(channel);
            if (signal == null)
            {
                // Reached when no signal exists for the chosen channel, including when
                // TryGetChannel found nothing.
                return new ReportValue(new FormulaEvaluationException(string.Format(InjectionVariableResources.ERR_UNKNOWN_CHANNEL, channelName)));
            }
            return new ReportValue(new ChromatogramReportObject(signal.Chromatogram, m_Query, m_CustomFormulaSource));
        }

        /// <summary>
        /// Filters components by name with invariant, case-insensitive matching. A component on the
        /// MS quantitation channel is preferred; failing that, the first one with a quantification
        /// mass trace is used, and null is returned when neither exists.
        /// </summary>
        private static IComponent TryGetMSPeakComponent(IProcessingMethod processingMethod, string componentName)
        {
            List<IComponent> components = processingMethod.Components.Where(p => string.Equals(p.Name.Value, componentName, StringComparison.InvariantCultureIgnoreCase)).ToList();
            return components.GetComponentsOfChannel(Channel.MS_QUAN_Channel).FirstOrDefault() ?? components.FirstOrDefault(ComponentTraces.HasQuantificationMassTraceSpecified);
        }

        private ReportValue ComputeIdent()
        {
            ICustomFieldValueCollection customFieldValues = this.Injection.CustomFieldValues;
            // The sample-ID custom field, when present, overrides Identification. Its value is
            // cast to StringValue, so the field is expected to hold text.
            if (customFieldValues.ContainsMappingName(SampleIDCustomFieldMappingName))
            {
                ICustomFieldValue byMappingName = customFieldValues.GetByMappingName(SampleIDCustomFieldMappingName);
                return new ReportValue(((StringValue)(object)byMappingName.Value).Value);
            }
            return new ReportValue(this.Injection.Identification.Value);
        }

        private ReportValue ComputeSstResult(IReportVariableArguments arguments)
        {
            // "sst_result" takes no arguments. It gets the processing method through
            // TryGetProcessingMethod, whereas "chm" reads the ProcessingMethod property.
            if (arguments.Count != 0)
            {
                return InvalidParameterCountError(0);
            }
            IProcessingMethod processingMethod = this.Injection.TryGetProcessingMethod();
            if (processingMethod == null)
            {
                return ReportUtilities.Error(InjectionVariableResources.ERR_NO_PROCESSING_METHOD);
            }
            return SystemSuitabilityTestResultsReportObject.ComputeTestResult(this.Injection, processingMethod, m_Query, m_CustomFormulaSource);
        }

        private ReportValue ComputeSstTestCaseResults(IReportVariableArguments arguments)
        {
            IProcessingMethod processingMethod = this.Injection.TryGetProcessingMethod();
            if (processingMethod == null)
            {
                return ReportUtilities.Error(InjectionVariableResources.ERR_NO_PROCESSING_METHOD);
            }
            // FindTestCase picks the test case from the arguments, and any error it reports is
            // returned unchanged as the value.
            var test = ReportUtilities.FindTestCase(processingMethod.SystemSuitabilityTests, arguments);
            if (test.HasError)
            {
                return (ReportValue)test;
            }
            // BaseInjection ties the result object to this injection and not to some other
            // injection of the test case.
            return new ReportValue(new SystemSuitabilityTestResultsReportObject(test.Value, m_Query){BaseInjection = this.Injection});
        }

        private ReportValue ComputeSstNumberReinjects()
        {
            return new ReportValue(this.Injection.NumberOfReinjections.Value.Value);
        }

        /// <summary>
        /// Gives the injection's 1-based position in its containing list: index 0 becomes 1 and
        /// index 4 becomes 5. A missing list or an index of -1 gives an error.
        /// </summary>
        private ReportValue ComputeNumber()
        {
            IItemList containingList = Injection.ContainingList;
            if (containingList == null)
            {
                return ReportUtilities.Error(InjectionVariableResources.ERR_NO_CONTAINING_LIST);
            }
            int num = containingList.IndexOf(Injection);
            if (num == -1)
            {
                return ReportUtilities.Error(InjectionVariableResources.ERR_INJECTION_NOT_FOUND);
            }
            return new ReportValue((num + 1));
        }

        private ReportValue ComputeLockStatus()
        {
            // Only Locked or Unlocked is ever passed here, so the text is either the locked
            // resource string or empty.
            string lockStatusText = ConvertInjectionLockedStatusToText(Injection.SingleInjectionLocked ? InjectionLockedStatus.Locked : InjectionLockedStatus.Unlocked);
            return new ReportValue(lockStatusText);
        }

        /// <summary>
        /// Locked maps to the localized locked text and Unlocked to an empty string. Any other
        /// status, such as NoneAtAll, maps to null.
        /// </summary>
        public static string ConvertInjectionLockedStatusToText(InjectionLockedStatus status)
        {
            if (status == InjectionLockedStatus.Locked)
            {
                return InjectionVariableResources.LOCK_STATUS_LOCKED;
            }

            if (status == InjectionLockedStatus.Unlocked)
            {
                return string.Empty;
            }

            return null;
        }

        /// <summary>
        /// Inverse of the conversion above: empty text means Unlocked, the locked text matches
        /// ignoring case in the current culture, and null or any other text gives NoneAtAll.
        /// </summary>
        public static InjectionLockedStatus ConvertTextToInjectionLockedStatus(string status)
        {
            if (status != null)
            {
                if (status.Length == 0)
                {
                    return InjectionLockedStatus.Unlocked;
                }

                if (string.Equals(status, InjectionVariableResources.LOCK_STATUS_LOCKED, StringComparison.CurrentCultureIgnoreCase))
                {
                    return InjectionLockedStatus.Locked;
                }
            }

            return InjectionLockedStatus.NoneAtAll;
        }

        /// <summary>
        /// Finds the version whose creation log entry has the same Id as the single-injection
        /// lock's log entry. When the injection is unlocked, has no lock entry or has no matching
        /// version, a VersionInfoReportObject is still returned, wrapping null.
        /// </summary>
        private ReportValue ComputeLockVersion()
        {
            IDataItemVersionInfo versionInfo = null;
            if (Injection.SingleInjectionLocked)
            {
                ITransactionLogEntry logEntry = Injection.SingleInjectionLockLogEntry;
                if (logEntry != null)
                {
                    Guid id = logEntry.Id;
                    versionInfo = Injection.VersionInfoList
                                           .FirstOrDefault(vi => vi.CreationLogEntry.Id == id);
                }
            }

            return new ReportValue(new VersionInfoReportObject(versionInfo));
        }

        /// <summary>
        /// Collects the rack positions of all inject devices in device order, finds the current
        /// position by comparing strings, and moves by argument 0 truncated to an int. With
        /// positions A1, A2, A3, current A2 and argument -1 the result is A1; with argument 2 the
        /// index 3 is out of range and the result is empty.
        /// </summary>
        private ReportValue ComputeInjectionRelativePosition(IReportVariableArguments arguments)
        {
            try
            {
                var devices = DeviceHelper.GetInjectDevices(Injection.InstrumentMethod.Method.SymbolTable);
                List<RackPosition> rackPositions = new List<RackPosition>();
                foreach (IDevice device in devices)
                {
                    rackPositions.AddRange(DeviceHelper.GetRackPositions(device).ToList());
                }

                // FindIndex returns the first match, so a position that appears on two devices
                // resolves to the earlier one.
                int currentPosition = rackPositions.FindIndex(ri => ri.ToString() == this.Injection.Position.Value);
                if (currentPosition != -1)
                {
                    // A missing argument or missing instrument method throws inside the try block
                    // and ends in the empty result below.
                    int relative = (int)arguments[0].NumericValue;
                    int newPosition = currentPosition + relative;
                    if (newPosition >= 0 && newPosition < rackPositions.Count)
                    {
                        return new ReportValue(rackPositions[newPosition].ToString());
                    }
                }
            }
            catch
            {
            }

            // An unknown current position, an out-of-range offset and any exception all give an
            // empty string.
            return new ReportValue(string.Empty);
        }

        private ReportValue GetRetentionTimeStandardStatus()
        {
            RetentionTimeStandardStatus status = RetentionTimeStandardHelper.GetRetentionTimeStandardStatus(Injection);
            // Invalid is returned as a formula error carrying the status description; every other
            // status is returned as its description text.
            if (status == RetentionTimeStandardStatus.Invalid)
            {
                return ReportUtilities.Error(EnumHelper.GetEnumDescription(status));
            }
            return new ReportValue(EnumHelper.GetEnumDescription(status));
        }

        private ReportValue GetRetentionTimeStandardErrors()
        {
            // A null collection gives an empty string. Otherwise the errors are joined one per
            // line with Environment.NewLine.
            IEnumerable<string> retentionTimeStandardErrorCollection = RetentionTimeStandardHelper.GetRetentionTimeStandardErrorCollection(Injection);
            if (retentionTimeStandardErrorCollection == null)
            {
                return new ReportValue(string.Empty);
            }
            return new ReportValue(string.Join(Environment.NewLine, retentionTimeStandardErrorCollection));
        }

        /// <summary>
        /// An injection that is itself a retention time standard reports itself; otherwise the
        /// helper supplies a valid standard. The result is the standard's "number - name" text, or
        /// the none text when there is no standard.
        /// </summary>
        private ReportValue GetReferenceRetentionTimeStandard()
        {
            IInjection referenceInjection = null;
            if (Injection.IsRetentionTimeStandard)
            {
                referenceInjection = Injection;
            }
            else
            {
                referenceInjection = RetentionTimeStandardHelper.GetValidRetentionTimeStandard(Injection);
            }

            if (referenceInjection != null)
            {
                return new ReportValue(GetInjectionDescription(referenceInjection));
            }
            return new ReportValue(InjectionVariableResources.REFERENCE_RETENTIONTIME_NONE);

        }

        /// <summary>
        /// Formats the injection as its 1-based list position and name in the current culture; the
        /// third injection named Std gives "3 - Std". The containing list must be an IInjectionList
        /// for the cast.
        /// </summary>
        private string GetInjectionDescription(IInjection injection)
        {
            IInjectionList containingList = (IInjectionList)injection.ContainingList;
            int i = containingList.IndexOf(injection);

            return string.Format(System.Globalization.CultureInfo.CurrentCulture, "{0} - {1}", i + 1, injection.Name);
        }

        /// <summary>
        /// Takes exactly two arguments, a detector type string and a numeric time. Only "LIB",
        /// compared ordinally and ignoring case, is accepted as the detector type; argument count
        /// and types are checked before the type's value.
        /// </summary>
        private ReportValue ComputeCm6Spectrum(IReportVariableArguments arguments)
        {
            if (arguments.Count != 2)
            {
                return InvalidParameterCountError(2);
            }
            ReportValue detectorTypeArg = arguments[0];
            ReportValue timeArg = arguments[1];

            if (!detectorTypeArg.IsString)
            {
                return StringExpectedError(0);
            }
            if (!timeArg.IsNumeric)
            {
                return NumberExpectedError(1);
            }

            if(!detectorTypeArg.StringValue.Equals("LIB", StringComparison.OrdinalIgnoreCase))
            {
                return ReportUtilities.Error(string.Format(InjectionVariableResources.ERR_NOT_A_LIB,detectorTypeArg.StringValue ));
            }

            // The detector type has already been limited to LIB above, so only the library
            // spectral field is ever read here: the absorbance spectra taken from the older
            // system's spectra library.
            ISpectralField spectralField = this.Injection.TryGetSpectralField(RawDataInterfaces.DetectorType.Absorbance);
            if (spectralField == null)
            {
                return ReportUtilities.Error(SpectrumVariableResources.ERR_NO_SPECTRUM);
            }
            // The evaluator is requested with null as its second argument.
            ISpectrumEvaluator evaluator = SpectrumEvaluator.GetSpectrumEvaluator(spectralField, null);

            double time = timeArg.NumericValue;

            // The time is clamped to the time axis so that the evaluator can find a spectrum.
            if (time < spectralField.Metadata.TimeAxis.Min)
            {
                time = spectralField.Metadata.TimeAxis.Min;
            }
            else if (time > spectralField.Metadata.TimeAxis.Max)
            {
                time = spectralField.Metadata.TimeAxis.Max;
            }

            // With a time axis of 0 to 10, a requested time of 12 has become 10 and -1 has become
            // 0 before this call.
            IEvaluatedSpectrum evaluatedSpectrum = evaluator.GetTimeSpectrum(time);

            ReportObjectBase spectrum = new SpectrumReportObject(evaluatedSpectrum);
            return new ReportValue(spectrum);
        }

        /// <summary>
        /// Checks every peak that has an assigned component in the given channel's chromatogram. A
        /// peak without a tolerance and without an error is skipped, while a tolerance error ends
        /// the check with that error. The first failing peak returns the fail text at once. If no
        /// peak had a tolerance the result is empty; otherwise it is the pass text. With three
        /// peaks where the first has no tolerance, the second passes and the third fails, the
        /// result is fail.
        /// </summary>
        private  ReportValue ComputeLevelCheck()
        {
            if (m_Channel == null)
            {
                return ReportUtilities.Error(InjectionVariableResources.Err_No_Evaluated_Channels);
            }

            bool foundLevelCheckTolerance = false;
            IChromatogram chrom = this.Injection.TryGetChromatogram(m_Channel);
            if(chrom == null)
            {
                return ReportUtilities.Error(PeakVariableResources.ERR_NO_CHROMATOGRAM);
            }

            // Where is deferred, so the component filter runs once for Any and again for the loop.
            IEnumerable<IPeak> peaks = chrom.Peaks.Where(item => item.AssignedComponent != null);
            if(!peaks.Any())
            {
                return ReportUtilities.Error(InjectionVariableResources.Err_No_Peak_With_Component);
            }

            foreach (var peak in peaks)
            {
                if (PeakReportHelper.TryGetLevelTolerance(peak,out double tolerance, out string error))
                {
                    foundLevelCheckTolerance = true;
                }
                else
                {
                    if (string.IsNullOrEmpty(error))
                    {
                        continue;
                    }

                    return ReportUtilities.Error(error);
                }

                // Reached only when TryGetLevelTolerance succeeded, so tolerance holds a real
                // value here.
                Errorable<bool> result = PeakReportObject.IsLevelCheckPassed(peak, tolerance);

                if (result.HasError)
                {
                    // An evaluation error for one peak stops the loop and becomes the result.
                    return result.ToReportValue();
                }

                if (!result.Value)
                {
                    return new ReportValue(PeakVariableResources.LEVEL_CHECK_FAIL);
                }
            }

            if (!foundLevelCheckTolerance)
            {
                return new ReportValue(string.Empty);
            }

            return new ReportValue(PeakVariableResources.LEVEL_CHECK_PASS);
        }
    }
}
