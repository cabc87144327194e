/*
 * Holds the channel and property name constants, the paths excluded from event raising, and the
 * events around fixed calibration injection changes, together with the two operations that rebuild
 * or clear those injections. Both operations raise SynchronizingFixedInjectionList before the work
 * and FixedInjectionListSynchronized in a finally block, so once the start event is raised, the
 * end event follows even if the work throws.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using Mivotor.Common.Globalization;
using Mivotor.Chromeleon.Common.DataTypes;
using Mivotor.Chromeleon.Data;


namespace Mivotor.Chromeleon.Data
{
    partial class ProcessingMethod
    {
        /// <summary>
        /// Channel keys that ProcessingMethod's static display name properties use as resource
        /// keys.
        /// </summary>
        public const string AllChannels = "All_Channels";

        public const string MsQuanChannel = "MS_Quantitation";

        public const string TicChannel = "TIC";

        public event EventHandler SynchronizingFixedInjectionList;
        public event EventHandler FixedInjectionListSynchronized;

        /// <summary>
        /// Names passed to OnPropertyChanged by the setters.
        /// </summary>
        public const string PropertyAlgorithmVersions = "AlgorithmVersions";
        public const string PropertyMsDetection = "MsDetection";
        public const string PropertyDetectionAlgorithm = "DetectionAlgorithm";
        public const string PropertyRetentionTimeDetermination = "RetentionTimeDetermination";
        public const string PropertyPeakWidthDetermination = "PeakWidthDetermination";
        public const string PropertyMatrixBlankSubtractionEnabled = "MatrixBlankSubtractionEnabled";
        public const string PropertyTitle = "Title";
        public const string PropertyAmountInterpretation = "AmountInterpretation";
        public const string PropertyComponents = "Components";
        public const string PropertyDetectionSettings = "DetectionSettings";
        public const string PropertySmartDetection = "SmartDetection";
        public const string PropertyUnidentifiedPeakGroups = "UnidentifiedPeakGroups";
        public const string PropertyUVSettings = "UVSettings";
        public const string PropertySpectraLibraryScreening = "SpectraLibraryScreening";
        public const string PropertyDelayTimeSettings = "DelayTimeSettings";
        public const string PropertyGlobalCalibrationSettings = "GlobalCalibrationSettings";
        public const string PropertyBlankRunSubtraction = "BlankRunSubtraction";
        public const string PropertyCalibration = "Calibration";
        public const string ProcessingMethodCondition = "ProcessingMethod";
        public const string PropertyDisplaySettings = "DisplaySettings";
        public const string PropertySystemSuitabilityTests = "SystemSuitabilityTests";
        public const string PropertyMsSettings = "MsSettings";
        public const string PropertyMsLibraryScreening = "MsLibraryScreening";
        public const string PropertyCompositeScoring = "CompositeScoring";
        public const string PropertySieveParameters = "SieveParameters";

        // Paths for nested properties that are relative to either Components or DetectionSettings or UnidentifiedPeakGroups
        // (since these three lists have the same item type, they are handled in the same code).
        private const string ChannelChromelTypeProperty = "..Channel.ChromelType";

        public const string BindingSuffix = "_BindingValue";

        /// <summary>
        /// Paths returned by ExcludedEventRaisingProperties: the channel type of entries in the
        /// DetectionSettings, Components and UnidentifiedPeakGroups lists, and the calibration's
        /// two fixed injection lists.
        /// </summary>
        private string[] m_ExcludedEventRaisingProperties =
            new string[] { PropertyDetectionSettings + ChannelChromelTypeProperty, 
                           "Components" + ChannelChromelTypeProperty, 
                           "UnidentifiedPeakGroups" + ChannelChromelTypeProperty, 
                           PropertyCalibration + ".FixedInjectionList", 
                           PropertyCalibration + ".FixedInjectionBlankRunList"};
        protected override IEnumerable<string> ExcludedEventRaisingProperties
        {
            get { return m_ExcludedEventRaisingProperties; }
        }

        #region Fixed calibration synchronization

        /// <summary>
        /// The synchronisation itself is delegated to FixedInjectionsSynchronization, which gets
        /// this method and its logger. Whether it succeeds or throws, the finally block stores a
        /// time stamp for the current time and user and raises the completed event.
        /// </summary>
        public ISynchronizeResult SynchronizeFixedInjections()
        {
            try
            {
                this.OnSynchronizingFixedInjectionList(EventArgs.Empty);
                FixedInjectionsSynchronization synchronization = new FixedInjectionsSynchronization(this, m_Log);
                return synchronization.SynchronizeFixedInjections();
            }
            finally
            {
                // No matter how the synchronization procedure finished, we remember when it was performed 
                // to prevent that X% uncertainty check errors are generated later.
                Data.AdditionalData.FixedInjectionsSynchronizationTimeStamp =
                    FixedInjectionsSynchronizationTimeStamp.CreateForCurrentTimeAndUser();
                this.OnFixedInjectionListSynchronized(EventArgs.Empty);
            }
        }

        /// <summary>
        /// Does nothing and raises no events when there are no fixed injections, no fixed injection
        /// sequence and no synchronisation time stamp.
        /// </summary>
        public void ClearFixedCalibrationData()
        {
            bool anyData = Calibration.FixedInjectionList.Count > 0 || GlobalCalibrationSettings.FixedInjectionSequence != null || 
                Data.AdditionalData.FixedInjectionsSynchronizationTimeStamp != null;
            if (anyData)
            {
                try
                {
                    this.OnSynchronizingFixedInjectionList(EventArgs.Empty);
                    GlobalCalibrationSettings.FixedInjectionSequence = null;
                    // The injections are copied to an array before the lists are cleared, so each
                    // one can still be removed from Calibration.Conditions afterwards.
                    IInjection[] fixedInjections = Calibration.FixedInjectionList.ToArray<IInjection>();
                    Calibration.FixedInjectionList.Clear();
                    Calibration.FixedInjectionBlankRunList.Clear();
                    foreach (IInjection fixedInjection in fixedInjections)
                    {
                        Calibration.Conditions.Remove(fixedInjection);
                    }
                }
                finally
                {
                    // The time stamp is cleared even when clearing fails partway.
                    Data.AdditionalData.FixedInjectionsSynchronizationTimeStamp = null;
                    this.OnFixedInjectionListSynchronized(EventArgs.Empty);
                }
            }
        }

        protected virtual void OnSynchronizingFixedInjectionList(EventArgs e)
        {
            // Copying the delegate to a local means an unsubscribe between the null check and the
            // call cannot cause a NullReferenceException.
            EventHandler tmp = this.SynchronizingFixedInjectionList;
            if (tmp != null)
            {
                tmp(this, e);
            }
        }

        protected virtual void OnFixedInjectionListSynchronized(EventArgs e)
        {
            EventHandler tmp = this.FixedInjectionListSynchronized;
            if (tmp != null)
            {
                tmp(this, e);
            }
        }
        #endregion
    }
}
