using System;
using System.Collections.Generic;
using System.Linq;
using Mivotor.Chromeleon.Data.Utilities;

namespace Mivotor.Chromeleon.Data
{
    /// <summary>
    /// Provides the full parameterization for extracting one component's mass traces.  
    /// A component can project onto multiple mass traces; this class provides the shared
    /// metadata for all of the component's channels.
    /// The quantification trace, if any, is held separately as the designated quan channel.
    /// </summary>
    public class ComponentTraces
    {
        /// <summary>
        /// The StartTime of the extraction 'window': the earliest time at which to load spectra to extract mass traces
        /// (if null, parse spectra from start).
        /// </summary>
        public double? StartTime { get { return m_StartTime; } }

        /// <summary>
        /// The EndTime of the extraction 'window': the latest time at which to load spectra to extract mass traces
        /// (if null, parse spectra to end).
        /// </summary>
        public double? EndTime { get { return m_EndTime; } }

        /// <summary>
        /// The Guid of the underlying component whose mass tracing is being specified.
        /// </summary>
        public Guid ComponentGuid { get { return m_ComponentGuid; } }

        /// <summary>
        /// The underlying component for which we are specifying the mass traces.
        /// </summary>
        public IComponent Component { get { return m_Component; } }

        /// <summary>
        /// The resulting list of mass traces for this component.
        /// </summary>
        public IList<IChannel> Channels { get { return m_Channels; } }

        /// <summary>
        /// The designated quan channel, if any.
        /// </summary>
        public IChannel QuantificationChannel { get { return m_QuantificationChannel; } }

        private ComponentTraces(IComponent component, double? startTime, double? endTime, IList<IChannel> channels,
                                IChannel quanChannel)
        {
            if (component == null)
                throw new ArgumentNullException("component");
            if (channels == null)
                throw new ArgumentNullException("channels");

            m_Component = component;
            m_StartTime = startTime;
            m_EndTime = endTime;
            // The guid is taken from CopiedId at construction and does not follow later changes to
            // the component.
            m_ComponentGuid = component.CopiedId;
            m_Channels = channels;
            m_QuantificationChannel = quanChannel;
        }

        /// <summary>
        /// Indicates if the specified component has any mass trace (/ MS) settings at all simply by
        /// checking for the availability of the component's processing method MS extraction
        /// settings and whether its mass trace settings list contains any entries.
        /// All PDM-to-CDS workflow conversions should check this method before calling CreateComponentMassTraces.
        /// </summary>
        /// <param name="component"></param>
        /// <returns></returns>
        public static bool HasAnyComponentMassTracesSpecified(IComponent component)
        {
            if (component == null)
                throw new ArgumentNullException("component");

            var extractionSettings = component.MassTraceExtractionSettings;

            return (extractionSettings != null &&
                    extractionSettings.MassTraceSettingsList.Any());
        }

        /// <summary>
        /// Indicates if the specified component has a "quan" mass trace specified, i.e. whether
        /// its extraction settings exist and designate a quan peak.
        /// </summary>
        /// <param name="component"></param>
        /// <returns></returns>
        public static bool HasQuantificationMassTraceSpecified(IComponent component)
        {
            if (component == null)
                throw new ArgumentNullException("component");

            var extractionSettings = component.MassTraceExtractionSettings;

            return (extractionSettings != null &&
                    extractionSettings.QuanPeak != null);
        }

        /// <summary>
        /// Returns a ComponentTraces instance holding one channel for the quan mass trace (if any)
        /// followed by one channel for each further mass trace (confirmation) of the specified component.
        /// </summary>
        /// <param name="component"></param>
        /// <returns></returns>
        public static ComponentTraces CreateComponentMassTraces(IComponent component)
        {
            if (component == null)
                throw new ArgumentNullException("component");

            var traces = new List<IChannel>();

            var extractionSettings = component.MassTraceExtractionSettings;
            // Settings are dereferenced directly; callers must check
            // HasAnyComponentMassTracesSpecified first or this throws.
            var configurationsList = extractionSettings.MassTraceSettingsList;

            var quanMassTraceSettings = extractionSettings.QuanPeak;

            // Put quant mass trace as first in list
            Channel quanChannel = null;

            if (quanMassTraceSettings != null)
            {
                quanChannel = CreateMSChannel(quanMassTraceSettings, component);

                // Channel names embed the component name, so two components with the same name
                // produce clashing channel names.
                quanChannel.ChannelName = string.Format("@MT_{0}_Quan",
                    component.Name);

                traces.Add(quanChannel);
            }

            int confNumber = 1;

            foreach (IMassTraceSettings massTraceSettings in configurationsList)
            {
                // The quan trace is skipped by reference so it is not added twice; confirmation
                // numbers start at 1 and count only the non-quan traces.
                if (massTraceSettings != quanMassTraceSettings)
                {
                    Channel newChannel = CreateMSChannel(massTraceSettings, component);

                    newChannel.ChannelName = string.Format("@MT_{0}_Conf{1}",
                        component.Name, confNumber.ToString());

                    traces.Add(newChannel);

                    confNumber++;
                }
            }

            double? startTime, endTime;
            // The stored window always uses the display window, even when channels were built with
            // the extraction window.
            GetMassTraceDisplayWindow(component, out startTime, out endTime);

            return new ComponentTraces(component, startTime, endTime, traces, quanChannel);
        }

        /// <summary>
        /// For a given auto filter mass trace setting, this method makes ComponentTraces with the supplied component.
        /// </summary>
        /// <param name="component">Component as current spec of auto filer mass trace setting.</param>
        /// <returns>Specification of traces to be used for these components.</returns>
        public static ComponentTraces CreateAutoFilterMassTraces(IComponent component)
        {
            if (component == null)
                throw new ArgumentNullException("component");

            var traces = new List<IChannel>();

            var extractionSettings = component.MassTraceExtractionSettings;
            var quanMassTraceSettings = extractionSettings.QuanPeak;

            Channel quanChannel = null;

            if (quanMassTraceSettings != null)
            {
                string channelName = string.Format("@MT_{0}_Quan", component.Name);
                quanChannel = CreateAutoFilterChannel(channelName, quanMassTraceSettings);
                traces.Add(quanChannel);
            }

            // Auto-filter traces carry no time window, so spectra are read from start to end, and
            // only the quan trace becomes a channel.
            return new ComponentTraces(component, null, null, traces, quanChannel);
        }


        /// <summary>
        /// This method creates the MSSignalExtractionParameters for the given signal extraction.
        /// If an enabled mass tolerance with a value is given, every single-mass range is widened
        /// to the tolerant mass range.
        /// </summary>
        /// <param name="extraction">The signal extraction settings.</param>
        /// <param name="massTolerance">The mass tolerance to apply, may be null.</param>
        /// <returns></returns>
        /// <remarks>
        /// Note: Modify with care!! The Server uses CreateExtractionParameters to rebuild the SignalExtractionParameters from
        /// the query string in MSChannelSession.Read.
        /// </remarks>
        public static Mivotor.Chromeleon.RawData.MSSignalExtractionParameters CreateExtractionParameters(IMsSignalExtraction extraction, IMassTolerance massTolerance)
        {
            // This must stay consistent with how the server rebuilds parameters from a query
            // string, since both go through this method.
            var msParameters = MsSignalExtractionHelper.CreateParameters(extraction);

            if ((massTolerance != null) && (massTolerance.IsEnabled) && (massTolerance.Tolerance != null))
            {
                // Both the tolerance object and its value must be present; an enabled tolerance
                // without a value leaves the ranges as they are.
                if (massTolerance.Tolerance.Value.HasValue)
                {
                    // The list is rebuilt and reassigned, so every range passes through
                    // GetTolerantMassRange exactly once.
                    msParameters.WriteableMassRanges = msParameters.WriteableMassRanges.Select(range => GetTolerantMassRange(massTolerance, range)).ToList();
                }
            }

            return msParameters;
        }

        /// <summary>
        /// This method searches the extraction time window
        /// </summary>
        /// <param name="component"></param>
        /// <param name="startTime"></param>
        /// <param name="endTime"></param>
        public static void GetMassTraceExtractionWindow(
            IComponent component,
            out double? startTime, out double? endTime)
        {
            double? rt = component.Retention.AbsoluteRetentionTime;
            // A missing width counts as zero, so the window collapses to the retention time itself
            // rather than becoming unbounded.
            double width = component.Window.Width.Value ?? 0;

            double? halfW;

            if (component.Window.Interpretation == WindowInterpretation.RetentionTimeUnits)
            {
                halfW = width;
            }
            else if (component.Window.Interpretation == WindowInterpretation.Percent)
            {
                // A percent window is taken relative to the retention time: rt 8.0 at 5 percent
                // gives a half-width of 0.4. A missing retention time yields 0 here, but the
                // window is then dropped below because rt is null.
                halfW = ((component.Retention.AbsoluteRetentionTime ?? 0) * width) / 100;
            }
            else
            {
                // Any other interpretation leaves no half-width, which makes both bounds null and
                // the whole run is extracted.
                halfW = null;
            }

            if ((rt != null) && (halfW != null))
            {
                // The extraction window spans ten half-widths on each side of the retention time;
                // e.g. rt 5.0 and half-width 0.2 give 3.0 to 7.0 before clamping.
                double halfW_Time = 10 * ((double)halfW);

                // Start is clamped at zero so a wide window never asks for spectra before the run
                // begins; the end is not clamped.
                startTime = Math.Max(0, ((double)rt) - halfW_Time);
                endTime = ((double)rt) + halfW_Time;
            }
            else
            {
                startTime = endTime = null;
            }
        }

        /// <summary>
        /// This method searches the extraction time window for the passed mass trace setting.
        /// </summary>
        /// <param name="component"></param>
        /// <param name="startTime"></param>
        /// <param name="endTime"></param>
        public static void GetMassTraceDisplayWindow(
            IComponent component,
            out double? startTime, out double? endTime)
        {
            if (component == null)
                throw new ArgumentNullException("component");

            // Both the settings and their extraction window are dereferenced without checks, so
            // callers must ensure the component has MS settings.
            IMassTraceExtractionSettings config = component.MassTraceExtractionSettings;
            IMassTraceExtractionWindow window = config.ExtractionWindow;

            double? rt;

            // The centre is either the component's retention time or the explicit extraction time;
            // either may be null, which nulls both bounds.
            if (window.UseRetentionTime)
                rt = component.Retention.AbsoluteRetentionTime;
            else
                rt = window.ExtractionTime.Value;

            double? halfW;
            double width;

            // Either the component's retention window or the explicit extraction window is used
            if (window.UseRetentionWindow)
            {
                width = component.Window.Width.Value ?? 0;

                if (component.Window.Interpretation == WindowInterpretation.RetentionTimeUnits)
                {
                    halfW = width;
                }
                else if (component.Window.Interpretation == WindowInterpretation.Percent)
                {
                    // The percent is taken of the chosen centre, which may be the extraction time
                    // rather than the retention time.
                    halfW = ((rt ?? 0) * width) / 100;
                }
                else
                {
                    halfW = null;
                }
            }
            else // Explicit extraction window of this component mass trace
            {
                width = window.ExtractionWindow.Value ?? 0;

                if (window.ExtractionWindowInterpretation == WindowInterpretation.RetentionTimeUnits)
                {
                    halfW = width;
                }
                else if (window.ExtractionWindowInterpretation == WindowInterpretation.Percent)
                {
                    halfW = ((rt ?? 0) * width) / 100;
                }
                else
                {
                    halfW = null;
                }
            }

            if ((rt != null) && (halfW != null))
            {
                double halfW_Time;

                // Unlike the extraction window, the display window uses the half-width as is,
                // without the tenfold widening; e.g. rt 5.0 and half-width 0.2 give 4.8 to 5.2.
                halfW_Time = (double)halfW;

                startTime = Math.Max(0, ((double)rt) - halfW_Time);
                endTime = ((double)rt) + halfW_Time;
            }
            else
            {
                startTime = endTime = null;
            }
        }

        public static Channel CreateMSChannel(IMassTraceSettings massTraceSettings, IComponent component)
        {
            if (massTraceSettings == null)
                throw new ArgumentNullException("massTraceSettings");
            if (component == null)
                throw new ArgumentNullException("component");

            double? startTime, endTime;

            // The registry flag is read once per process; switching it needs a restart to take
            // effect.
            if (s_UseLegacyExtractionWindow.Value)
                GetMassTraceDisplayWindow(component, out startTime, out endTime);
            else
                GetMassTraceExtractionWindow(component, out startTime, out endTime);

            var ms = CreateSignalExtractionParameters(massTraceSettings, startTime, endTime);

            Channel channel = new Channel(
                component.CopiedId,
                massTraceSettings.Id,
                ms);

            return channel;
        }

        private static Mivotor.Chromeleon.RawData.SignalExtractionParameters CreateSignalExtractionParameters(
            IMassTraceSettings massTraceSettings,
            double? startTime,
            double? endTime)
        {
            var processingMethod = massTraceSettings.ProcessingMethod;

            // A trace with no processing method or MS settings gets no tolerance, so its mass
            // ranges stay exact.
            IMassTolerance tolerance = processingMethod != null && processingMethod.MsSettings != null
                                        ? processingMethod.MsSettings.MassTolerance
                                        : null;

            var ms = CreateExtractionParameters(massTraceSettings.SignalExtraction, tolerance);

            ms.StartTime = startTime;
            ms.EndTime = endTime;

            var parameters = new Mivotor.Chromeleon.RawData.SignalExtractionParameters(ms);

            if (massTraceSettings.UseDefaultSmoothing)
            {
                // Default smoothing is skipped when there is no processing method, like the
                // tolerance lookup above.
                IMsSettings msSettings = processingMethod != null ? processingMethod.MsSettings : null;

                if (msSettings != null)
                {
                    parameters.SmoothingParameters = TryGetDefaultSmoothingParameters(msSettings.Smoothing);
                }
            }
            else
            {
                // Despite its name, the helper is also used for per-trace smoothing; it returns
                // null for disabled smoothing or a missing point count.
                parameters.SmoothingParameters = TryGetDefaultSmoothingParameters(massTraceSettings.Smoothing);
            }

            return parameters;
        }

        private static Channel CreateAutoFilterChannel(string name, IMassTraceSettings massTraceSettings)
        {
            var signalExtractionParameters = CreateSignalExtractionParameters(massTraceSettings, null, null);
            Channel channel = new Channel(name, signalExtractionParameters);
            return channel;
        }

        private static Mivotor.Chromeleon.RawData.ISmoothingParameters TryGetDefaultSmoothingParameters(IMsSmoothing msSmoothing)
        {
            if (msSmoothing == null)
                return null;

            if (msSmoothing.UsedAlgorithm == Mivotor.Chromeleon.RawData.SmoothingAlgorithm.NoMsSmoothing)
                return null;

            int numberOfPoints;

            if (msSmoothing.NumberOfPoints.Value == null)
                return null;

            // The point count is truncated to an integer; a fractional value loses its fraction.
            numberOfPoints = (int)(msSmoothing.NumberOfPoints.Value.Value);

            return new Mivotor.Chromeleon.RawData.SmoothingParameters(msSmoothing.UsedAlgorithm, numberOfPoints);
        }

        private static Mivotor.Chromeleon.RawData.MassRange GetTolerantMassRange(IMassTolerance massTolerance, Mivotor.Chromeleon.RawData.MassRange range)
        {
            // Only zero-width ranges (a single mass) are widened; a range that already spans
            // masses keeps its bounds.
            if (Math.Abs(range.High - range.Low) < double.Epsilon)
            {
                IMsMassRange toleranctRange = massTolerance.GetTolerantMassRange(range.Low);
                return new Mivotor.Chromeleon.RawData.MassRange(toleranctRange.Low, toleranctRange.High);
            }

            return range;
        }

        private static bool GetUseLegacyExtractionWindowSetting()
        {
            Microsoft.Win32.RegistryKey mainKey = null;
            try
            {
                mainKey = Microsoft.Win32.Registry.LocalMachine.OpenSubKey(@"SOFTWARE\Brimerel\Chromeleon");
                if (mainKey != null)
                {
                    object o = mainKey.GetValue("UseLegacyExtractionWindow", 0);
                    // Only an integer 1 enables the legacy window; a string "1" or any other value
                    // leaves it off.
                    return o != null && o.Equals(1);
                }
            }
            catch { }
            finally
            {
                if (mainKey != null)
                {
                    mainKey.Close();
                    mainKey.Dispose();
                }
            }

            return false;
        }

        private static readonly System.Lazy<bool> s_UseLegacyExtractionWindow =    // MSCONV-1590
             new System.Lazy<bool>(GetUseLegacyExtractionWindowSetting);

        private double? m_StartTime, m_EndTime;
        private Guid m_ComponentGuid;
        private IComponent m_Component;
        private IList<IChannel> m_Channels;
        private IChannel m_QuantificationChannel;
    }
}
