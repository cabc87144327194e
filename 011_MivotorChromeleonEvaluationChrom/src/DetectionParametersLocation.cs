/*
 * Works out where in a processing method a chromatogram's peak detection parameters live, and then
 * fetches them. The static GetLocation overloads reduce a chromatogram to a processing method and
 * channel, then pick a level. A channel with MS signal extraction parameters and both a trace id
 * and a component id maps to a component mass trace. A channel with those parameters but missing
 * either id maps to the method-wide MS detection. Any other channel maps to the processing method
 * itself, and missing inputs give a None location. The query methods later use that level and
 * algorithm to pick the matching settings object from a processing method the caller passes in.
 */
using System;
using System.Linq;
using Mivotor.Chromeleon.Data;
using Mivotor.Chromeleon.Functionality.DataItemUtilities;
using Mivotor.Common.Utilities;

namespace Mivotor.Chromeleon.Evaluation.Chromatogram
{
    public class DetectionParametersLocation
    {
        private readonly DetectionAlgorithmMode m_Algorithm;
        private readonly DetectionParametersLevel m_Level;
        /// <summary>
        /// Guid.Empty at every level except ComponentMassTrace, so these fields only tell locations
        /// apart at component level.
        /// </summary>
        private readonly Guid m_ComponentCopiedId;
        private readonly Guid m_TraceId;
        /// <summary>
        /// True when the mass trace takes the processing method's MS detection instead of its own;
        /// always false outside component level.
        /// </summary>
        private readonly bool m_UseDefault;

        #region Construction

        /// <summary>
        /// The level is fixed to ComponentMassTrace; componentCopiedId is matched against a
        /// component's CopiedId and traceId against a mass trace Id inside that component.
        /// </summary>
        public DetectionParametersLocation(DetectionAlgorithmMode algorithm, Guid traceId, Guid componentCopiedId, bool useDefault)
        {
            m_Algorithm = algorithm;
            m_Level = DetectionParametersLevel.ComponentMassTrace;
            m_ComponentCopiedId = componentCopiedId;
            m_TraceId = traceId;
            m_UseDefault = useDefault;
        }

        /// <summary>
        /// Used for every level except ComponentMassTrace, which needs identifiers this overload
        /// cannot supply; ids become Guid.Empty and UseDefault false.
        /// </summary>
        public DetectionParametersLocation(DetectionAlgorithmMode algorithm, DetectionParametersLevel level)
        {
            if (level == DetectionParametersLevel.ComponentMassTrace)
            {
                throw new ArgumentException("can't use component level without a component");
            }

            m_Algorithm = algorithm;
            m_Level = level;
            m_ComponentCopiedId = Guid.Empty;
            m_TraceId = Guid.Empty;
            m_UseDefault = false;
        }

        #endregion
        #region Public Properties

        public DetectionAlgorithmMode Algorithm
        {
            get { return m_Algorithm; }
        }

        public DetectionParametersLevel Level
        {
            get { return m_Level; }
        }

        public Guid ComponentCopiedId
        {
            get { return m_ComponentCopiedId; }
        }

        public Guid TraceId
        {
            get { return m_TraceId; }
        }

        public bool UseDefault
        {
            get { return m_UseDefault; }
        }

        #endregion
        #region Static Methods

        /// <summary>
        /// A concrete Chromatogram is resolved through its model's processing method and channel;
        /// other implementations use ChannelHelpers.GetChannel. A null chromatogram yields the None
        /// location.
        /// </summary>
        public static DetectionParametersLocation GetLocation(IChromatogram chromatogram)
        {
            if (chromatogram != null)
            {
                var myChromatogram = chromatogram as Chromatogram;
                if (myChromatogram != null)
                {
                    return GetLocation(myChromatogram.Model);
                }

                return GetLocation(chromatogram.ProcessingMethod, ChannelHelpers.GetChannel(chromatogram));
            }

            return CreateNone();
        }

        internal static DetectionParametersLocation GetLocation(ChromatogramModel model)
        {
            if (model != null)
            {
                return GetLocation(model.ProcessingMethod, model.Channel);
            }

            return CreateNone();
        }

        /// <summary>
        /// Example: a channel with extraction parameters, TraceId set and ComponentCopiedId null is
        /// treated as a TIC and resolves to the MsDetection level, not to a component. Either
        /// argument being null gives None.
        /// </summary>
        internal static DetectionParametersLocation GetLocation(IProcessingMethod processingMethod, IChannel channel)
        {
            if (processingMethod != null && channel != null)
            {
                var isSmartChromatogram = channel.MSSignalExtractionParameters != null;
                if (isSmartChromatogram)
                {
                    if (channel.TraceId.HasValue && channel.ComponentCopiedId.HasValue)
                    {
                        // Mass Trace -> component level
                        return CreateForComponentMassTrace(processingMethod, channel.TraceId.Value
                            , channel.ComponentCopiedId.Value);
                    }
                    else
                    {
                        // TIC -> MS level
                        return CreateForMsChannel(processingMethod);
                    }
                }
                else
                {
                    // Classic chromatogram
                    return CreateForTopLevel(processingMethod);
                }
            }

            return CreateNone();
        }

        /// <summary>
        /// If the component or trace is not found in the method, this falls back to the MS level
        /// instead of failing. The recorded algorithm comes from the method-wide MS detection when
        /// the trace uses the default, otherwise from the trace's own detection.
        /// </summary>
        private static DetectionParametersLocation CreateForComponentMassTrace(
            IProcessingMethod processingMethod, Guid traceId, Guid componentCopiedId)
        {
            var ms = TryGetMassTraceSettings(processingMethod, traceId, componentCopiedId);
            return ms != null
                ? new DetectionParametersLocation(
                    ms.UseDefaultDetection ? processingMethod.MsDetection.Algorithm : ms.Detection.Algorithm
                    , traceId, componentCopiedId, ms.UseDefaultDetection)
                : CreateForMsChannel(processingMethod);
        }

        private static DetectionParametersLocation CreateForMsChannel(IProcessingMethod processingMethod)
        {
            return new DetectionParametersLocation(processingMethod.MsDetection.Algorithm
                , DetectionParametersLevel.MsDetection);
        }

        private static DetectionParametersLocation CreateForTopLevel(IProcessingMethod processingMethod)
        {
            return new DetectionParametersLocation(processingMethod.DetectionAlgorithm
                , DetectionParametersLevel.ProcessingMethod);
        }

        /// <summary>
        /// None with UnknownEnumValue is the "nothing to fetch" marker; both GetDetectionParameters
        /// overloads return null for it.
        /// </summary>
        private static DetectionParametersLocation CreateNone()
        {
            return new DetectionParametersLocation(DetectionAlgorithmMode.UnknownEnumValue
                , DetectionParametersLevel.None);
        }

        #endregion
        #region Equality and Debugging

        public override bool Equals(object obj)
        {
            return Equals(obj as DetectionParametersLocation);
        }

        /// <summary>
        /// Compares all five fields, so two locations resolved separately from the same settings
        /// are equal.
        /// </summary>
        public bool Equals(DetectionParametersLocation other)
        {
            return other != null && other.Algorithm == Algorithm && other.Level == Level
                   && other.ComponentCopiedId == ComponentCopiedId && other.TraceId == TraceId 
                   && other.UseDefault == UseDefault;
        }

        /// <summary>
        /// XOR over the same five fields that Equals compares, so equal locations always hash
        /// alike.
        /// </summary>
        public override int GetHashCode()
        {
            return Algorithm.GetHashCode() ^ Level.GetHashCode() ^ ComponentCopiedId.GetHashCode()
                   ^ TraceId.GetHashCode() ^ UseDefault.GetHashCode();
        }

        public static bool operator ==(DetectionParametersLocation a, DetectionParametersLocation b)
        {
            // The two-argument Equals is the static object.Equals, which handles references and
            // nulls before calling the Equals override, so this operator does not recurse into
            // itself.
            return Equals(a, b);
        }

        public static bool operator !=(DetectionParametersLocation a, DetectionParametersLocation b)
        {
            return !Equals(a, b);
        }

        public override string ToString()
        {
            // The ids and UseDefault are printed only at component level, since elsewhere they
            // hold fixed values.
            if (Level == DetectionParametersLevel.ComponentMassTrace)
            {
                return string.Format("DetectionSettingInfo({0};{1};{2};{3};{4})", Algorithm, Level
                    , TraceId, ComponentCopiedId, UseDefault);
            }

            return string.Format("DetectionSettingInfo({0};{1})", Algorithm, Level);
        }

        #endregion
        #region Query

        /// <summary>
        /// Throws unless the recorded algorithm is Smart. At component level the passed method must
        /// contain the component and trace, because the lookup result is dereferenced directly.
        /// </summary>
        public ISmartDetection GetSmartDetection(IProcessingMethod method)
        {
            if (method == null) throw new ArgumentNullException("method");

            if (Algorithm != DetectionAlgorithmMode.Smart)
            {
                throw new InvalidOperationException("DetectionAlgorithm must be Smart, but was "
                    + Algorithm);
            }

            switch (Level)
            {
                case DetectionParametersLevel.ProcessingMethod:
                    return method.SmartDetection;
                case DetectionParametersLevel.MsDetection:
                    return method.MsDetection.Cobra;
                case DetectionParametersLevel.ComponentMassTrace:
                    return GetMassTraceMsDetectionOrDefault(method, TraceId, ComponentCopiedId).Cobra;
                default:
                    throw Mivotor.Common.Utilities.EnumHelper.NotSupportedEnumerationValueException(Level);
            }
        }

        /// <summary>
        /// Unlike the other queries this does not check that Algorithm is Classic, so it can return
        /// classic settings for a location whose algorithm is something else.
        /// </summary>
        public IDetectionSettingList GetClassicDetectionSettings(IProcessingMethod method)
        {
            if (method == null) throw new ArgumentNullException("method");

            switch (Level)
            {
                case DetectionParametersLevel.ProcessingMethod:
                    return method.DetectionSettings;
                case DetectionParametersLevel.MsDetection:
                    return method.MsDetection.ChromeleonClassic;
                case DetectionParametersLevel.ComponentMassTrace:
                    return GetMassTraceMsDetectionOrDefault(method, TraceId, ComponentCopiedId).ChromeleonClassic;
                default:
                    throw EnumHelper.NotSupportedEnumerationValueException(Level);
            }
        }

        /// <summary>
        /// ICIS settings exist only at MS and component level; a ProcessingMethod or None level
        /// throws through EnumHelper.
        /// </summary>
        public IIcisDetection GetIcisDetection(IProcessingMethod method)
        {
            if (method == null) throw new ArgumentNullException("method");

            if (Algorithm != DetectionAlgorithmMode.ICIS)
            {
                throw new InvalidOperationException("DetectionAlgorithm must be ICIS, but was "
                    + Algorithm);
            }

            switch (Level)
            {
                case DetectionParametersLevel.MsDetection:
                    return method.MsDetection.Icis;
                case DetectionParametersLevel.ComponentMassTrace:
                    return GetMassTraceMsDetectionOrDefault(method, TraceId, ComponentCopiedId).Icis;
                default:
                    throw EnumHelper.NotSupportedEnumerationValueException(Level);
            }
        }

        /// <summary>
        /// Same shape as the ICIS query: only MS and component levels carry Genesis settings.
        /// </summary>
        public IGenesisDetection GetGenesisDetection(IProcessingMethod method)
        {
            if (method == null) throw new ArgumentNullException("method");

            if (Algorithm != DetectionAlgorithmMode.Genesis)
            {
                throw new InvalidOperationException("DetectionAlgorithm must be Genesis, but was "
                    + Algorithm);
            }

            switch (Level)
            {
                case DetectionParametersLevel.MsDetection:
                    return method.MsDetection.Genesis;
                case DetectionParametersLevel.ComponentMassTrace:
                    return GetMassTraceMsDetectionOrDefault(method, TraceId, ComponentCopiedId).Genesis;
                default:
                    throw EnumHelper.NotSupportedEnumerationValueException(Level);
            }
        }

        /// <summary>
        /// Dispatches on Algorithm to the matching typed query. It returns null for the None level,
        /// an unknown algorithm, a null method, or any algorithm outside these four cases.
        /// </summary>
        public object GetDetectionParameters(IProcessingMethod method)
        {
            if (Level != DetectionParametersLevel.None 
                && Algorithm != DetectionAlgorithmMode.UnknownEnumValue 
                && method != null)
            {
                switch (Algorithm)
                {
                    case DetectionAlgorithmMode.Classic: return GetClassicDetectionSettings(method);
                    case DetectionAlgorithmMode.Genesis: return GetGenesisDetection(method);
                    case DetectionAlgorithmMode.ICIS: return GetIcisDetection(method);
                    case DetectionAlgorithmMode.Smart: return GetSmartDetection(method);
                }
            }

            return null;
        }

        /// <summary>
        /// For a null chromatogram GetLocation returns None, so the condition short-circuits before
        /// chromatogram.ProcessingMethod is read.
        /// </summary>
        public static object GetDetectionParameters(IChromatogram chromatogram)
        {
            var info = GetLocation(chromatogram);
            return info.Level != DetectionParametersLevel.None 
                && info.Algorithm != DetectionAlgorithmMode.UnknownEnumValue 
                    ? info.GetDetectionParameters(chromatogram.ProcessingMethod) 
                    : null;
        }

        /// <summary>
        /// Returns the method-wide MS detection when the trace uses the default, the trace's own
        /// detection otherwise, and null when the component or trace is missing.
        /// </summary>
        private static IMsDetection GetMassTraceMsDetectionOrDefault(IProcessingMethod processingMethod
            , Guid traceId, Guid componentCopiedId)
        {
            var massTrace = TryGetMassTraceSettings(processingMethod, traceId, componentCopiedId);
            return massTrace != null
                ? massTrace.UseDefaultDetection ? processingMethod.MsDetection : massTrace.Detection
                : null;
        }

        /// <summary>
        /// Takes the first component whose CopiedId matches, then the first mass trace in it with a
        /// matching Id, so duplicates resolve to the earliest entry. The result is null if either
        /// lookup finds nothing.
        /// </summary>
        private static IMassTraceSettings TryGetMassTraceSettings(IProcessingMethod processingMethod
            , Guid traceId, Guid componentCopiedId)
        {
            if (processingMethod == null) throw new ArgumentNullException("processingMethod");

            var component = processingMethod.Components.FirstOrDefault(c => c.CopiedId == componentCopiedId);
            return component != null
                ? component.MassTraceExtractionSettings.MassTraceSettingsList
                    .FirstOrDefault(ms => ms.Id == traceId)
                : null;
        }

        #endregion
    }
}
