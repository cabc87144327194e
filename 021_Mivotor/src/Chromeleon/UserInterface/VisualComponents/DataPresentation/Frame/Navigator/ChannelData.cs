/*
 * Builds the entries of a channel navigator. Each ChannelData wraps an IChannel with a display
 * name, an upper-cased lookup key, a detector device name and an evaluation flag. The static list
 * builders walk the signals of one or more injections, add the MS TIC channel and, when needed,
 * the MS quantitation channel if MS data is present, then add channels from signal extraction
 * parameters. All of them collect entries in a dictionary keyed by the upper-cased name, so the
 * first entry for a name wins and later duplicates are dropped. The dictionary's values are
 * returned sorted by ChannelDataComparer, and each instance also supplies a navigator image and a
 * multi-line info text.
 */
using System;
using System.Text;
using System.Collections.Generic;
using System.Linq;
using System.Drawing;
using System.Diagnostics.CodeAnalysis;
using log4net;

using Mivotor.Chromeleon.Data;
using Mivotor.Chromeleon.RawData;
using Mivotor.Chromeleon.Functionality.DataItemUtilities;
using Mivotor.Chromeleon.Evaluation.ReportCategories.Utilities;
using Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.Frame.ContextData;

namespace Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.Frame.Navigator
{
	public class ChannelData
	{
		//------------------------------------------------------------------
		#region Static Fields and localized static properties

		private static readonly ILog s_Log = LogManager.GetLogger(typeof(ChannelData));

		#endregion 

		//------------------------------------------------------------------
		#region Constructors

		public ChannelData()
		{
		}

		/// <summary>
		/// Builds the entry from a signal. With a null signal every member keeps its default:
		/// Channel, Key and DisplayName stay null.
		/// </summary>
		public ChannelData(ISignal signal)
		{
			if (signal != null)
			{
				// fetch extraction parameters from signal
				var signalExtractionParameters = GetSignalExtractionParameters(signal);
				// Extraction parameters exist only when the signal's metadata carries MS
				// extraction parameters, so non-MS signals get a plain Channel.
				if (signalExtractionParameters != null)
				{
					this.m_Channel = new Channel(signal.Name,
												 signalExtractionParameters);
				}
				else
				{
					this.m_Channel = new Channel(signal.Name);
				}
                this.m_DisplayName = signal.Name;
			    // The key uses the same upper-casing as the dictionary lookup in
			    // AddChannelDataIfNotAlreadyExist, so the stored key matches the one it checked.
			    this.Key = GetChannelDataKey(signal);
				this.IsEvaluationChannel = GetIsEvaluationChannel(signal);
				this.Device = GetDeviceName(signal);
			}
		}

		/// <summary>
		/// Builds a plain channel with no extraction parameters. Device stays null, and an empty or
		/// null name leaves every member unset.
		/// </summary>
		public ChannelData(String name, bool isEvaluationChannel)
		{
			if (!String.IsNullOrEmpty(name))
			{
				// No extraction parameters are used
				this.m_Channel = new Channel(name);
				this.m_DisplayName = name;
				this.Key = GetChannelDataKey(name);
                this.IsEvaluationChannel = isEvaluationChannel;
			}
		}

		/// <summary>
		/// Channels built from extraction parameters always count as evaluation channels, whatever
		/// the parameters hold.
		/// </summary>
		public ChannelData(String name, ISignalExtractionParameters signalExtractionParameters)
		{
			if (!String.IsNullOrEmpty(name))
			{
				this.m_Channel = new Channel(name, signalExtractionParameters);
				this.Key = GetChannelDataKey(name);
			    this.m_DisplayName = name;
				this.IsEvaluationChannel = true;
			}
        }

		/// <summary>
		/// Wraps the given channel itself, without copying it. A null channel or one with an empty
		/// name leaves every member unset.
		/// </summary>
		public ChannelData(IChannel channel)
		{
			if (channel != null)
			{
				if (!String.IsNullOrEmpty(channel.ChannelName))
				{
                    this.m_Channel = channel;
                    this.Key = GetChannelDataKey(channel.ChannelName);
                    this.m_DisplayName = channel.ChannelName;
                    this.IsEvaluationChannel = true;
				}
			}
		}

		#endregion

		//------------------------------------------------------------------
		#region Fields

		private string m_DisplayName;
        /// <summary>
        /// Key, Name and DisplayName are set from this channel at construction only. Assigning a
        /// new Channel later changes Name but leaves Key and DisplayName as they were.
        /// </summary>
        private IChannel m_Channel;

        #endregion

		//------------------------------------------------------------------
		#region Public Porperties

		public String Key
		{
			get;
			set;
		}

		public IChannel Channel
		{
			get { return m_Channel; }
			set { m_Channel = value; }
		}

		/// <summary>
		/// Read through Channel, not from the stored display name, so Name and DisplayName can
		/// differ. The MS quantitation entry is one example.
		/// </summary>
		public String Name
		{
			get 
            {
                return Channel == null ? String.Empty : Channel.ChannelName;
		    }
		}

		public String DisplayName
		{
			get { return m_DisplayName; }
            set { m_DisplayName = value; }
        }

		public string Device
		{
			get;
			set;
		}

		public Boolean IsEvaluationChannel
		{
			get;
			set;
		}

		public Boolean IsVirtualChannel
		{
			// Case-insensitive match on the channel name, so "ms_quantitation" also counts.
			get { return String.Equals(Name, "MS_Quantitation", StringComparison.InvariantCultureIgnoreCase); }
		}

        public Boolean IsTicChannel
        {
			get { return String.Equals(Name, "TIC", StringComparison.InvariantCultureIgnoreCase); }
        }

		#endregion

        //------------------------------------------------------------------
        #region Public Functions

        public override string ToString()
        {
            // Uses Name rather than DisplayName. For example, an evaluation channel named UV_VIS_1
            // gives "UV_VIS_1 [Eval]".
            string displayString = this.Name;
            if (IsEvaluationChannel)
            {
                displayString += " [Eval]";
            }
            return displayString;
        }

        #endregion

		//------------------------------------------------------------------
		#region Non Public Functions

		private ISignalExtractionParameters GetSignalExtractionParameters(ISignal signal)
		{
            SignalExtractionParameters extractionParameters = null;
			// Only MS metadata leads to parameters. Smoothing parameters are attached only in that
			// case, so smoothing on a non-MS signal is not carried into the Channel here.
			var msSignalExtractionParams = signal.Metadata.MSSignalExtractionParameters;
			if (msSignalExtractionParams != null)
			{
                extractionParameters = new SignalExtractionParameters(signal.Metadata.MSSignalExtractionParameters);
                extractionParameters.SmoothingParameters = signal.Metadata.SmoothingParameters;
            }
			return extractionParameters;
		}

		/// <summary>
		/// Falls back to true if reading the metadata throws, so such a signal is treated as an
		/// evaluation channel.
		/// </summary>
		private static bool GetIsEvaluationChannel(ISignal signal)
		{
			try
			{
			    return signal.Metadata.IsEvaluated;
			}
			catch (Exception e)
			{
				s_Log.Warn("Ignoring unexpected exception: ", e);
			}
			return true;
		}

		/// <summary>
		/// Falls back to false if the check throws, so such a signal is shown even outside service
		/// mode.
		/// </summary>
		private static bool IsServiceLevelSignal(ISignal signal)
		{
		    try
		    {
                return ChannelHelpers.IsServiceLevelSignal(signal);
            }
			catch (Exception e)
            {
				s_Log.Warn("Ignoring unexpected exception: ", e);
            }
			return false;
		}

		/// <summary>
		/// Returns an empty string, not null, if the metadata cannot be read.
		/// </summary>
		private static string GetDeviceName(ISignal signal)
		{
			try
			{
			    return signal.Metadata.DetectorDevice;
			}
			catch (Exception e)
			{
				s_Log.Warn("Ignoring unexpected exception: ", e);
			}
			return string.Empty;
		}

		#endregion

		//------------------------------------------------------------------
		#region Static Helper Functions

		public static String GetChannelDataKey(ISignal signal)
		{
			if (signal == null)
			{
				return string.Empty;
			}
			return signal.Name.ToUpper(System.Globalization.CultureInfo.InvariantCulture);
		}

		public static String GetChannelDataKey(String name)
		{
			if (!String.IsNullOrEmpty(name))
			{
				return name.ToUpper(System.Globalization.CultureInfo.InvariantCulture);
			}
			return string.Empty;
		}

		/// <summary>
		/// Adds an entry for the signal unless its key is already present or it is a component
		/// trace. Service-level signals are added only in service mode.
		/// </summary>
		private static void AddChannelDataIfNotAlreadyExist(Dictionary<string, ChannelData> dict, ISignal signal)
		{
			string key = GetChannelDataKey(signal);
			if (!dict.ContainsKey(key) && ChannelHelpers.IsComponentTrace(signal) == false)
			{
				// Do not add service level signals if not in service mode
				if (!IsServiceLevelSignal(signal) || Mivotor.Chromeleon.Common.UserProfiles.UserProfiles.ServiceMode)
				{
					var item = new ChannelData(signal);
					dict.Add(item.Key, item);
				}
			}
		}

		/// <summary>
		/// The entry built here is always an evaluation channel. An existing entry with the same
		/// upper-cased name is kept and this one is dropped.
		/// </summary>
		private static void AddChannelDataIfNotAlreadyExist(Dictionary<string, ChannelData> dict, string channelName, [SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods", MessageId = "0", Justification = "NOTE: This round of change is only to address the requirement for making a safe build by using Code Analysis. We will follow up with a more implementations to fix issues in future sprints.")] string detectorDevice, ISignalExtractionParameters signalExtractionParameters)
		{
			string key = GetChannelDataKey(channelName);
			if (!dict.ContainsKey(key))
			{
				var item = new ChannelData(channelName, signalExtractionParameters);
				item.Device = detectorDevice;
				dict.Add(item.Key, item);
			}	
		}

		/// <summary>
		/// Ignores a null channel. The device name is set after construction because the IChannel
		/// constructor does not set it.
		/// </summary>
		private static void AddChannelDataIfNotAlreadyExist(Dictionary<string, ChannelData> dict, IChannel channel, [SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods", MessageId = "1", Justification = "NOTE: This round of change is only to address the requirement for making a safe build by using Code Analysis. We will follow up with a more implementations to fix issues in future sprints.")] string detectorDevice)
        {
            if (channel == null)
            {
            	return;
            }

			string key = GetChannelDataKey(channel.ChannelName);
			if (!dict.ContainsKey(key))
			{
				var item = new ChannelData(channel);
				item.Device = detectorDevice;
				dict.Add(item.Key, item);
			}	
		}

        /// <summary>
        /// Same as the overload above, but it also replaces the display name. The MS quantitation
        /// channel uses this to show a name other than its channel name.
        /// </summary>
        private static void AddChannelDataIfNotAlreadyExist(Dictionary<string, ChannelData> dict, IChannel channel, [SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods", MessageId = "2", Justification = "NOTE: This round of change is only to address the requirement for making a safe build by using Code Analysis. We will follow up with a more implementations to fix issues in future sprints.")] string detectorDevice, string displayName)
        {
            if (channel == null)
            {
            	return;
            }
         
            string key = GetChannelDataKey(channel.ChannelName);
            if (!dict.ContainsKey(key))
            {
                var item = new ChannelData(channel);
                item.Device = detectorDevice;
                item.DisplayName = displayName;
                dict.Add(item.Key, item);
            }
        }

        /// <summary>
        /// Takes the detector device of the first MS raw item only. It returns an empty string when
        /// the injection is null, has no MS raw items, or the metadata read throws.
        /// </summary>
        private static string GetMsDeviceName(IInjection injection)
        {
			if (injection != null)
            {
				var msRawItem = injection.MSRawItems.FirstOrDefault();
				if (msRawItem != null)
				{
                    try
                    {
                        return msRawItem.Metadata.DetectorDevice;
                    }
                    catch (Exception e)
                    {
                        s_Log.Warn("Ignoring unexpected exception: ", e);
                    }
                }
            }
			return string.Empty;
        }

        /// <summary>
        /// True when the injection's processing method has at least one component with a
        /// quantification mass trace. A missing injection or processing method gives false.
        /// </summary>
        private static bool HasAnyQuantitationMassTraceSpecified(IInjection injection)
        {
            if (injection != null)
            {
                var procMethod = injection.TryGetProcessingMethod();
                if (procMethod != null)
                {
                    if (procMethod.Components.Any(component =>
                                                      ComponentTraces.HasQuantificationMassTraceSpecified(component)))
                    {
                        return true;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Walks the injections in order and returns at the first processing method whose
        /// components specify a quantification mass trace. Methods already checked are remembered
        /// in a list so a method shared by several injections is examined once.
        /// </summary>
        private static bool HasAnyQuantitationMassTraceSpecified(IEnumerable<IInjection> injectionList)
        {
            List<IProcessingMethod> processingMethodList = new List<IProcessingMethod>();
            foreach (var injection in injectionList)
            {
                var procMethod = injection.TryGetProcessingMethod();
                if (procMethod != null)
                {
                    if (!processingMethodList.Contains(procMethod))
                    {
                        if (procMethod.Components.Any(component =>
                                                          ComponentTraces.HasQuantificationMassTraceSpecified(component)))
                        {
                            return true;
                        }
                        processingMethodList.Add(procMethod);
                    }
                }
            }
            return false;
        }

		/// <summary>
		/// Builds the sorted channel list for one injection. Signals go in first, then the MS TIC
		/// and MS quantitation channels, then the extraction parameter channels. Because the first
		/// key wins, a signal shadows any later channel with the same upper-cased name.
		/// </summary>
		public static List<ChannelData> GetChannelDataList(IInjection injection, SignalExtractionParametersData signalExtractionParametersData)
		{
			var dict = new Dictionary<string, ChannelData>();
		    // Stays null when there is no injection or no MS data, so extraction parameter
		    // channels added below then get a null device.
		    string msDeviceName = null;
			if (injection != null)
			{
				bool haveMSChannel = false;
                bool hasAnyQuantitationMassTraceSpecified = false;
				foreach (var signal in injection.Signals)
				{
					AddChannelDataIfNotAlreadyExist(dict, signal);
				}
                if (injection.HasMsData())
                {
                    haveMSChannel = true;
                    msDeviceName = GetMsDeviceName(injection);
                    if (!hasAnyQuantitationMassTraceSpecified)
                    {
                        hasAnyQuantitationMassTraceSpecified = HasAnyQuantitationMassTraceSpecified(injection);
                    }
                }
				if (haveMSChannel)
				{
					// The MS TIC channel is added whenever the injection has MS data. The
					// quantitation channel is added only if some component asks for a
					// quantification mass trace.
					AddChannelDataIfNotAlreadyExist(dict, Mivotor.Chromeleon.Data.Channel.MS_TIC_Channel, msDeviceName);
                    if (hasAnyQuantitationMassTraceSpecified)
					{
                        AddChannelDataIfNotAlreadyExist(dict, Mivotor.Chromeleon.Data.Channel.MS_QUAN_Channel, msDeviceName, ProcessingMethod.MsQuanChannelDisplayName);
                    }
				}
			}

			// Extraction parameter channels are added even when the injection is null. They take
			// the MS device name found above.
			if (signalExtractionParametersData != null)
			{
				foreach (var channel in signalExtractionParametersData.SignalExtractionParametersCollection)
				{
					AddChannelDataIfNotAlreadyExist(dict, channel, msDeviceName);
				}
			}

			var list = new List<ChannelData>(dict.Values);
			list.Sort(new ChannelDataComparer());

			return list;
		}

        /// <summary>
        /// Builds the sorted channel list over several injections. It merges their signals, and the
        /// first injection with MS data supplies the device name for both MS channels. The
        /// quantitation check runs once over all injections after the loop.
        /// </summary>
        public static List<ChannelData> GetChannelDataList(IEnumerable<IInjection> injections)
        {
            var haveMSChannel = false;
            String msDeviceName = null;
            var hasAnyQuantitationMassTraceSpecified = false;
            var dict = new Dictionary<string, ChannelData>();
            foreach (var inj in injections)
            {
                foreach (var signal in inj.Signals)
                {
                    AddChannelDataIfNotAlreadyExist(dict, signal);
                }

                // The first injection with MS data sets the device name. Later MS injections do
                // not change it.
                if (!haveMSChannel && inj.HasMsData())
                {
                    haveMSChannel = true;
                    msDeviceName = GetMsDeviceName(inj);
                }
            }

            if (haveMSChannel)
            {
                hasAnyQuantitationMassTraceSpecified = HasAnyQuantitationMassTraceSpecified(injections);
            }

            if (haveMSChannel)
            {
                AddChannelDataIfNotAlreadyExist(dict, Mivotor.Chromeleon.Data.Channel.MS_TIC_Channel, msDeviceName);
                if (hasAnyQuantitationMassTraceSpecified)
                {
                    AddChannelDataIfNotAlreadyExist(dict, Mivotor.Chromeleon.Data.Channel.MS_QUAN_Channel, msDeviceName, ProcessingMethod.MsQuanChannelDisplayName);
                }
            }

            var list = new List<ChannelData>(dict.Values);
            list.Sort(new ChannelDataComparer());
            return list;
        }

		/// <summary>
		/// Builds the sorted channel list over the current sample list and the chromatogram
		/// overlays, then adds the context's extraction parameter channels. Overlay injections
		/// already in the current sample list are skipped, and injections without a DataSource are
		/// ignored in both passes. The device name comes from the first injection with MS data
		/// found across both passes.
		/// </summary>
		public static List<ChannelData> GetChannelDataListFromAllInjections(DataPresentationContextHelper contextHelper, IDataPresentationEnvironment environment)
		{
		    bool haveMSChannel = false;
		    string msDeviceName = null;
            bool hasAnyQuantitationMassTraceSpecified = false;
		    var dict = new Dictionary<string, ChannelData>();

            var injectionList = contextHelper.CurrentSampleList;
            { // handle current sample list
                if (injectionList != null)
                {
                    foreach (var inj in injectionList)
                    {
                        // Injections without a data source contribute no channels and cannot
                        // supply the MS device name.
                        if (inj.DataSource == null) continue;

                        foreach (var signal in inj.Signals)
                        {
                            AddChannelDataIfNotAlreadyExist(dict, signal);
                        }

                        if (!haveMSChannel && inj.HasMsData())
                        {
                            haveMSChannel = true;
                            msDeviceName = GetMsDeviceName(inj);
                        }
                    }

                    if (haveMSChannel)
                    {
                        hasAnyQuantitationMassTraceSpecified = HasAnyQuantitationMassTraceSpecified(injectionList);
                    }
                }
            }

            { // handle chromatogram overlays

                var chromatogramOverlayData = contextHelper.CurrentChromatogramOverlays;
                // Overlays are read only when they contain something other than the current
                // chromatogram.
                if (chromatogramOverlayData != null && chromatogramOverlayData.ContainsOverlaysExceptCurrentChromatogram)
                {
                    var overlayInjectionList = chromatogramOverlayData.GetInjections(contextHelper.CurrentSample);
                    var secondaryOverlayInjectionList =
                        overlayInjectionList.Where(inj => injectionList == null || !injectionList.Contains(inj));

                    foreach (var inj in secondaryOverlayInjectionList)
                    {
                        if (inj.DataSource == null) continue;

                        foreach (var signal in inj.Signals)
                        {
                            AddChannelDataIfNotAlreadyExist(dict, signal);
                        }

                        if (!haveMSChannel && inj.HasMsData())
                        {
                            haveMSChannel = true;
                            msDeviceName = GetMsDeviceName(inj);
                        }
                    }

                    // The overlay injections are checked only if the current sample list found no
                    // quantification mass trace. Without MS data in either pass, no quantitation
                    // channel is added.
                    if (haveMSChannel && !hasAnyQuantitationMassTraceSpecified)
                    {
                        hasAnyQuantitationMassTraceSpecified = HasAnyQuantitationMassTraceSpecified(secondaryOverlayInjectionList);
                    }
                }
            }

            // The MS channels are added after both injection passes and before the extraction
            // parameter channels. A signal named like an MS channel in either pass therefore keeps
            // its place.
            if (haveMSChannel)
            {
                AddChannelDataIfNotAlreadyExist(dict, Mivotor.Chromeleon.Data.Channel.MS_TIC_Channel, msDeviceName);
                if (hasAnyQuantitationMassTraceSpecified)
                {
                    AddChannelDataIfNotAlreadyExist(dict, Mivotor.Chromeleon.Data.Channel.MS_QUAN_Channel, msDeviceName, ProcessingMethod.MsQuanChannelDisplayName);
                }
            }
		    
            { // handle signal extraction parameters from the context
                var context = contextHelper.CurrentSignalExtractionParameters;
                if (context != null)
                {
                    foreach (var channel in context.SignalExtractionParametersCollection)
                    {
                        AddChannelDataIfNotAlreadyExist(dict, channel, msDeviceName);
                    }
                }
            }
            
		    var list = new List<ChannelData>(dict.Values);
            list.Sort(new ChannelDataComparer());
            return list;
        }

		/// <summary>
		/// Picks one of four images from two flags: evaluation versus non-evaluation, and whether
		/// the given injection is single-injection locked. A null injection counts as unlocked.
		/// </summary>
		public Image GetImage(IInjection injection)
		{
			var isSingleInjectionLocked = injection != null && injection.SingleInjectionLocked;

            if (IsEvaluationChannel)
			{
				return isSingleInjectionLocked ? NavigationImages.EvalChannel_Locked : NavigationImages.EvalChannel;
			}
			else
			{
				return isSingleInjectionLocked ? NavigationImages.NonEvalChannel_Locked : NavigationImages.NonEvalChannel;
			}
		}

        /// <summary>
        /// Builds lines separated by "\n", starting with the detector. Channel must be set, since
        /// its properties are read without a null check.
        /// </summary>
        public string GetInfoText(IInjection injection)
		{
			var builder = new StringBuilder();

			var extractionParameters = this.Channel.MSSignalExtractionParameters;

			builder.AppendFormat("Detector: {0}\n", Device);

			if (extractionParameters != null)
			{
                // The MS quantitation channel returns right after the detector line and its fixed
                // text. That text has no trailing newline, and no smoothing lines are added.
                if (String.Equals(this.Channel.ChannelName, "MS_Quantitation", StringComparison.InvariantCultureIgnoreCase))
                {
                    builder.Append("MS quantitation traces");
                    return builder.ToString();
                }

                builder.AppendFormat("Trace Type: {0}\n", extractionParameters.TraceType);
				if (!String.IsNullOrEmpty(extractionParameters.AutoFilter))
				{
					builder.AppendFormat("Filter: {0}\n", extractionParameters.AutoFilter);
				}
				if (extractionParameters.MassRanges.Any())
				{
					// Mass ranges are formatted against the given injection, with the filter
					// included.
					builder.AppendFormat("Mass Range: {0}\n", extractionParameters.MassRanges.GetLocalizedMassRangeLabel(injection, includeFilter:true));
				}
			}
			else
			{
                // Without extraction parameters, the text falls back to the signal's reader label,
                // looked up by channel in the given injection.
                var signal = (injection != null) ? injection.TryGetSignal(Channel) : null;
                if (signal != null)
                {
                    try
                    {
                        var label = signal.SignalReader.Label;
                        if (!String.IsNullOrEmpty(label))
                        {
                            builder.AppendFormat("Description: {0}\n", label);
                        }
                    }
                    catch
                    {
                        // SignalReader does not implement this information

                        // Ignore any problem reading this information
                    }
                }
            }

		    var smoothingParameters = this.Channel.SmoothingParameters;
            // Smoothing lines appear only when an algorithm other than None is set. They hold the
            // algorithm and the point count, formatted with the current culture.
            if (smoothingParameters != null && 
                smoothingParameters.SmoothingAlgorithm != SmoothingAlgorithm.None)
            {
                builder.AppendFormat("Smoothing Algorithm: {0}\n", smoothingParameters.SmoothingAlgorithm);
                builder.AppendFormat("Smoothing Points: {0}\n", smoothingParameters.SmoothingPoints.ToString(System.Globalization.CultureInfo.CurrentCulture));
            }

			return builder.ToString();
        }

        #endregion   
    }
}
