using System;
using Mivotor.Chromeleon.Common.DataTypes;

namespace Mivotor.Chromeleon.Data
{
    /// <summary>
    /// Class to access smart detection general settings from a chromatogram for a specific
    /// channel and sample type combination.  Returns the settings found in the specified
    /// chromatogram for that channel and sample type.  If the channel and sample type is not
    /// specified, then the default global smart detect general settings are used.
    /// </summary>
    /// <remarks>Could be a struct instead of a class, but this makes it easy to stay
    /// backwards compatible if we need to add more settings access this way, in the
    /// future.</remarks>
    public class SmartDetectionGeneralSettingsAccess
    {
        /// <summary>
        /// Smoothing width chromatogram INumericValue if it exists to observe 
        /// ChromatogramChanged.
        /// </summary>
        private readonly INumericValue m_SmoothingWidth;

        /// <summary>
        /// Consider void peak chromatogram INumericValue if it exists to observe 
        /// ChromatogramChanged.
        /// </summary>
        private readonly INumericValue m_ConsiderVoidPeak;

        /// <summary>
        /// Processing method smart detection.
        /// </summary>
        private readonly ISmartDetection m_SmartDetection;

        /// <summary>
        /// Baseline noise range chromatogram INumericValue if it exists 
        /// to observe ChromatogramChanged.
        /// </summary>
        private readonly INumericRange m_BaselineNoiseRange;

        /// <summary>
        /// Baseline noise range minimum numeric value.
        /// </summary>
        private readonly INumericValue m_MinimumNumericValue;

        /// <summary>
        /// Baseline noise range maximum numeric value.
        /// </summary>
        private readonly INumericValue m_MaximumNumericValue;

        /// <summary>
        /// Proc method
        /// </summary>
        private readonly IProcessingMethod m_ProcessingMethod;

        /// <summary>
        /// Sample type.
        /// </summary>
        private readonly SampleType m_SampleType;

        /// <summary>
        /// Channel name.
        /// </summary>
        private readonly string m_ChannelName;

        /// <summary>
        /// Construction
        /// </summary>
        /// <param name="smartDetection">Smart detection.</param>
        /// <param name="sampleType">Sample type.</param>
        /// <param name="channelName">Channel name.</param>
        public SmartDetectionGeneralSettingsAccess(IProcessingMethod method, ISmartDetection smartDetection, SampleType sampleType, string channelName)
        {
            if (method == null)
                throw new ArgumentNullException("method");

            if (smartDetection == null)
                throw new ArgumentNullException("smartDetection");

            m_ProcessingMethod = method;
            m_SmartDetection = smartDetection;
            m_ChannelName = channelName;
            m_SampleType = sampleType;
            // Methods at or below the 7.2 smart algorithm keep one global value for void peak and
            // smoothing, so channel and sample type are ignored there and no noise range is read.
            if (method.AlgorithmVersions[DetectionAlgorithmMode.Smart] <= KnownAlgorithmVersions.Smart72)
            {
                m_ConsiderVoidPeak = smartDetection.ConsiderVoidPeak;
                m_SmoothingWidth = smartDetection.CobraSmoothingWidth;
            }
            else
            {
                // Newer methods look up only the settings matching this sample type and channel; a
                // parameter with no match leaves its field null, so the properties fall back to
                // the global value.
                var smartDetectionSettings = smartDetection.SmartDetectionSettings.Filter(sampleType, channelName);
                foreach (var setting in smartDetectionSettings)
                {
                    // Unknown parameter names are skipped, and if a name appears twice the last
                    // match wins.
                    switch (setting.ParameterName)
                    {
                        case SmartDetectionParameterName.SmoothingWidth: 
                            SmoothingWidthSetting = setting;
                            m_SmoothingWidth = (INumericValue)SmoothingWidthSetting.EffectiveParameterValue;
                            break;

                        case SmartDetectionParameterName.BaselineNoiseRange: 
                            BaselineNoiseRangeSetting = setting;
                            m_BaselineNoiseRange = (INumericRange)BaselineNoiseRangeSetting.EffectiveParameterValue;
                            break;

                        case SmartDetectionParameterName.ConsiderVoidPeak:
                            ConsiderVoidPeakSetting = setting;
                            m_ConsiderVoidPeak = (INumericValue)ConsiderVoidPeakSetting.EffectiveParameterValue;
                            break;
                    }
                };
                // The range is split into two separate numeric values so that start and end can be
                // exposed like the global start and end times.
                if (m_BaselineNoiseRange != null)
                {
                    // The minimum value type reuses the range type's limits and digits but takes
                    // DefaultMinimum as its default.
                    var min = (ITypeNumericRange)m_BaselineNoiseRange.ChromeleonType;
                    var minNumericType = new TypeNumeric(min.Range, min.DefaultMinimum, min.Digits, min.DefaultUnit,
                        min.DiscreteMinimumValues, min.AllowNullValue, min.IsValueReadOnly);
                    m_MinimumNumericValue = new NumericValue(minNumericType);
                    m_MinimumNumericValue.Value = m_BaselineNoiseRange.MinimumValue;

                    var max = (ITypeNumericRange)m_BaselineNoiseRange.ChromeleonType;
                    // Still DiscreteMinimumValues for the maximum; its type differs from the
                    // minimum only in using DefaultMaximum.
                    var maxNumericType = new TypeNumeric(max.Range, max.DefaultMaximum, max.Digits, max.DefaultUnit,
                        max.DiscreteMinimumValues, max.AllowNullValue, max.IsValueReadOnly);
                    m_MaximumNumericValue = new NumericValue(maxNumericType);
                    m_MaximumNumericValue.Value = m_BaselineNoiseRange.MaximumValue;
                }
            }
        }

        /// <summary>
        /// Creates a SmartDetectionGeneralSettingAccess instance.
        /// </summary>
        /// <param name="chromatogram"></param>
        /// <returns></returns>
        public static SmartDetectionGeneralSettingsAccess Create(
            IProcessingMethod method, ISmartDetection smartDetection, IChromatogram chromatogram)
        {
            // Method and smart detection are checked by the constructor; only the chromatogram is
            // used here.
            if (chromatogram == null)
                throw new ArgumentNullException("chromatogram");

            // The injection type value is cast through int to SampleType, so it must hold a whole
            // number that matches the enum.
            return new SmartDetectionGeneralSettingsAccess(
                method, smartDetection, (SampleType)(int)chromatogram.Injection.Type.Value.Value,
                chromatogram.Channel.ChannelName);
        }

        #region For processing method data file only. Not for UI

        /// <summary>
        /// Gets the processing method containing the smart detection.
        /// </summary>
        public IProcessingMethod ProcessingMethod
        {
            get { return m_ProcessingMethod; }
        }

        /// <summary>
        /// Gets the SmartDetection.
        /// </summary>
        public ISmartDetection SmartDetection
        {
            get { return m_SmartDetection; }
        }

        /// <summary>
        /// Gets the channel name.
        /// </summary>
        public string ChannelName
        {
            get { return m_ChannelName; }
        }

        /// <summary>
        /// Gets the sample type.
        /// </summary>
        public SampleType SampleType
        {
            get { return m_SampleType; }
        }
        #endregion


        #region Void peak parameter

        /// <summary>
        /// Parameter to determine how to use void peak.
        /// </summary>
        public ISmartDetectionSetting ConsiderVoidPeakSetting{ get; private set;}

        /// <summary>
        /// Gets the ConsiderVoidPeak.  Uses the chromatogram's ConsiderVoidPeak if it exists,
        /// otherwise the global ConsiderVoidPeak is returned.
        /// </summary>
        public INumericValue ConsiderVoidPeak
        {
            get
            {
                if (m_ConsiderVoidPeak == null)
                    return m_SmartDetection.ConsiderVoidPeak;
                return m_ConsiderVoidPeak;
            }
        }

        #endregion

        #region Smoothing width

        /// <summary>
        /// Smoothing width setting if it exists.
        /// </summary>
        public ISmartDetectionSetting SmoothingWidthSetting { get; private set; }

        /// <summary>
        /// Gets the SmoothingWidth.  Uses the chromatogram's SmoothingWidth if it exists,
        /// otherwise the global SmoothingWidth is returned.
        /// </summary>
        public INumericValue SmoothingWidth
        {
            get
            {
                if (m_SmoothingWidth == null)
                    return m_SmartDetection.CobraSmoothingWidth;
                return m_SmoothingWidth;
            }
        }

        #endregion

        #region Baseline noise range

        /// <summary>
        /// Baseline noise range setting if it exists.
        /// </summary>
        public ISmartDetectionSetting BaselineNoiseRangeSetting { get; private set; }

        /// <summary>
        /// Gets if the BaselineNoiseRange is set to automatic mode. Uses the chromatogram's 
        /// BaselineNoiseRange if it exists, otherwise the global BaselineNoiseRange is used.
        /// </summary>
        public bool AutoBaselineNoiseRange
        {
            get
            {
                if (m_BaselineNoiseRange == null)
                    return m_SmartDetection.BaselineNoiseRange.AutoRange;
                // A negative start or end marks automatic mode for a per-channel range, e.g. a
                // minimum of -1 gives true.
                if (m_BaselineNoiseRange.MinimumValue < 0 ||
                    m_BaselineNoiseRange.MaximumValue < 0)
                    return true;
                return false;
            }
        }

        /// <summary>
        /// Gets the BaselineNoiseRange start time.  Uses the chromatogram's BaselineNoiseRange 
        /// if it exists, otherwise the global BaselineNoiseRange start time is returned.
        /// </summary>
        public INumericValue BaselineNoiseRangeStartTime
        {
            get
            {
                if (m_BaselineNoiseRange == null)
                    return m_SmartDetection.BaselineNoiseRange.StartTime;

                // The start time is the copy made in the constructor, so later changes to the
                // range are not reflected here.
                return m_MinimumNumericValue;
            }
        }

        /// <summary>
        /// Gets the BaselineNoiseRange end time. Uses the chromatogram's BaselineNoiseRange 
        /// if it exists, otherwise the global BaselineNoiseRange end time is returned.
        /// </summary>
        public INumericValue BaselineNoiseRangeEndTime
        {
            get
            {
                if (m_BaselineNoiseRange == null)
                    return m_SmartDetection.BaselineNoiseRange.EndTime;

                return m_MaximumNumericValue;
            }
        }

        /// <summary>
        /// Baseline noise range setting if it exists.
        /// </summary>
        public IBaselineNoiseRange BaselineNoiseRange
        {
            get
            {
                // The cast assumes the setting is the concrete SmartDetectionSetting class.
                if (BaselineNoiseRangeSetting != null)
                    return  ((SmartDetectionSetting)BaselineNoiseRangeSetting).BaselineNoiseRange;
                return this.SmartDetection.BaselineNoiseRange;
            }
        }
 
        #endregion
    }
}
