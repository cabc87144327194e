/*
 * Translates a processing method stored in a Chromeleon 6 quantification file, read through the
 * CM6 SDK COM objects, into the processing-method data model used here. LoadChildren runs first
 * and turns fixed calibration standards, their blank runs, the fixed blank-run subtraction
 * injection and peak-table reference spectra into child items, reserving a relative id for each
 * one. LoadData then fills the method's settings section by section from the same quantification
 * file; later steps read results of earlier ones, such as the mapped components, the peak purity
 * values and the fixed children. COM objects obtained along the way are released once each step
 * has used them.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Runtime.InteropServices;
using CM6SDKLib;
using Mivotor.Chromeleon.Common;
using Mivotor.Chromeleon.Common.DataTypes;
using Mivotor.Chromeleon.Data.Chromeleon6DataAccess.Logging;
using Mivotor.Chromeleon.Data.Common;
using Mivotor.Chromeleon.Data.Properties;
using Mivotor.Chromeleon.Data.Utilities;
using Wintellect.PowerCollections;

namespace Mivotor.Chromeleon.Data.Chromeleon6DataAccess.Mapping
{
    #region ClassDeclaration

    /// <summary>
    /// Mapper registered for IProcessingMethod items; its state is limited to the read-only
    /// enumeration tables built in the constructor, so one instance can map any number of methods.
    /// </summary>
    internal class ProcessingMethodMapper : BaseChromeleon6Mapper
    {
        #region Fields

        /// <summary>
        /// Shared detection defaults; their "ParameterValue" field types give the numeric type that
        /// each mapped detection parameter value is parsed into.
        /// </summary>
        private readonly DetectionDefaults m_DetectionDefaults = DetectionDefaults.Instance;
        /// <summary>
        /// Each EnumerationMapping below translates one CM6 SDK enumeration, or in one case a
        /// string, into its counterpart in this model through the index initialisers in the
        /// constructor.
        /// </summary>
        private readonly EnumerationMapping<CmCalCurveFitting, CurveFitting> m_CurveFitting;
        private readonly EnumerationMapping<CmRefInjVolMode, ReferenceInjectVolumeType> m_ReferenceInjectVolumeTime;
        private readonly EnumerationMapping<CmCalMethod, CalibrationMode> m_CalibrationMode;
        /// <summary>
        /// The key set of this table decides how a CM6 detection parameter is handled: keys become
        /// detection settings, except Unknown, and every other type goes to the peak purity
        /// collector.
        /// </summary>
        private readonly EnumerationMapping<CmDetectionParamType, DetectionParameterName> m_DetectionParameterName;
        /// <summary>
        /// Keyed by the raw string that the quantification file reports for its retention time
        /// mode, so the lookup only matches text equal to one of the keys as written.
        /// </summary>
        private readonly EnumerationMapping<string, RetentionTimeDetermination> m_RetentionTimeDetermination;
        private readonly EnumerationMapping<CmBlankRunSubtractMode, BlankRunSubtractionMode> m_BlankRunSubtractionMode;
        private readonly EnumerationMapping<CmBkgSubtractionMode, BackgroundSubtractionMode> m_BackgroundSubtractionMode;
        private readonly EnumerationMapping<CmSpcMatchType, SpectraMatchCriterion> m_SpectraMatchCriterion;
        private readonly EnumerationMapping<CmSpcDerivType, SpectrumDerivative> m_SpectrumDerivative;
        /// <summary>
        /// Uses the same CM6 source enumeration as the UV background table but maps it to the MS
        /// baseline correction modes.
        /// </summary>
        private readonly EnumerationMapping<CmBkgSubtractionMode, MsBaselineCorrectionMode> m_MSBackgroundSubtractionMode;

        #endregion

        #region Constructor

        /// <summary>
        /// Passes typeof(IProcessingMethod) to the base class and fills every translation table
        /// once, so the mapping methods never build lookups themselves.
        /// </summary>
        public ProcessingMethodMapper(Chromeleon6ConnectionAdapter connectionAdapter) : base(connectionAdapter, typeof(IProcessingMethod))
        {
            #region mappings

            // Only linear and quadratic fitting are translated; the quadratic case also controls
            // how response factors of unidentified peak groups are inverted.
            m_CurveFitting = new EnumerationMapping<CmCalCurveFitting, CurveFitting>("method.GlobalCalibrationSettings.CurveFitting", null)
            {
                [CmCalCurveFitting.CmCalCurveFitting_Linear] = CurveFitting.Linear,
                [CmCalCurveFitting.CmCalCurveFitting_Quadratic] = CurveFitting.Quadratic
            };

            m_ReferenceInjectVolumeTime = new EnumerationMapping<CmRefInjVolMode, ReferenceInjectVolumeType>("method.AmountInterpretation.ReferenceInjectVolumeType", null)
            {
                [CmRefInjVolMode.CmRefInjVolMode_Sample] = ReferenceInjectVolumeType.Sample,
                [CmRefInjVolMode.CmRefInjVolMode_Manual] = ReferenceInjectVolumeType.Manual
            };

            // Only RFPerAm makes LoadChildren collect fixed calibration standards as children.
            m_CalibrationMode = new EnumerationMapping<CmCalMethod, CalibrationMode>("method.GlobalCalibrationSettings.CalibrationMode", null)
            {
                [CmCalMethod.CmCalMethod_AmPerRF] = CalibrationMode.AmountPerResponse,
                [CmCalMethod.CmCalMethod_RFPerAm] = CalibrationMode.ResponsePerAmount,
                [CmCalMethod.CmCalMethod_Factor] = CalibrationMode.Factor,
                [CmCalMethod.CmCalMethod_RelFactor] = CalibrationMode.RelativefactorCurve,
                [CmCalMethod.CmCalMethod_RelTable] = CalibrationMode.RelativeCalibrationLevels,
                [CmCalMethod.CmCalMethod_Halog] = CalibrationMode.Halogen
            };

            m_DetectionParameterName = new EnumerationMapping<CmDetectionParamType, DetectionParameterName>("detectionSetting.ParameterName", null)
            {
                [CmDetectionParamType.CmPeakTimeWidth] = DetectionParameterName.PeakWidth,
                [CmDetectionParamType.CmPeakDetAmountReject] = DetectionParameterName.PeakRejection,
                [CmDetectionParamType.CmXtendedPeakDetAmountReject] = DetectionParameterName.XtendedPeakRejection,
                [CmDetectionParamType.CmPeakDetSlopeValley] = DetectionParameterName.ValleyPeakdetection,
                [CmDetectionParamType.CmPeakShoulderDetectionTRatio] = DetectionParameterName.ShoulderdetectionTangentRatio,
                [CmDetectionParamType.CmPeakDetNegPeakReject] = DetectionParameterName.NegativePeakRejection,
                [CmDetectionParamType.CmPeakShoulderDetection] = DetectionParameterName.Shoulderdetection,
                [CmDetectionParamType.CmPeakNoDetInterval] = DetectionParameterName.Nodetectioninterval,
                [CmDetectionParamType.CmValleyShifting] = DetectionParameterName.ForcedValleyinsertion,
                [CmDetectionParamType.CmPeakPurityLowLimit] = DetectionParameterName.PeakPurityLowLimit,
                [CmDetectionParamType.CmPeakMerge] = DetectionParameterName.PeakMerging,
                [CmDetectionParamType.CmHorizontalBaseline] = DetectionParameterName.HorizontalBaseline,
                [CmDetectionParamType.CmPeakDetPeakSlopeSensitivity] = DetectionParameterName.SlopeIncreaseSensitivity,
                [CmDetectionParamType.CmPeakDetPeakStopSlopeSensitivity] = DetectionParameterName.SlopeDecreaseSensitivity,
                [CmDetectionParamType.CmPeakDispersionCorrectionFactor] = DetectionParameterName.DispersionCorrectionFactor,
                [CmDetectionParamType.CmPeakDetectionHook] = DetectionParameterName.PeakDetectionHook,
                [CmDetectionParamType.CmQuadraticBaseline] = DetectionParameterName.QuadraticBaseline,
                [CmDetectionParamType.CmPeakDetAreaSlope] = DetectionParameterName.PeakWidthAreaTolerance,
                [CmDetectionParamType.CmPeakDetHeightSlope] = DetectionParameterName.PeakWidthHeightTolerance,
                [CmDetectionParamType.CmPeakDetHalfWidthSlope] = DetectionParameterName.PeakWidthHalfWidthTolerance,
                [CmDetectionParamType.CmDualWavelengthChannel] = DetectionParameterName.DualWavelength,
                [CmDetectionParamType.CmFrontShoulderDetection] = DetectionParameterName.FrontShoulderDetection,
                [CmDetectionParamType.CmEndShoulderDetection] = DetectionParameterName.EndShoulderDetection,
                [CmDetectionParamType.CmUnknownParamType] = DetectionParameterName.Unknown
            };

            // The keys include their trailing space exactly as written; the value looked up comes
            // from objLocation.Result("qnt.retTimeMode", ...).
            m_RetentionTimeDetermination = new EnumerationMapping<string, RetentionTimeDetermination>("method.RetentionTimeDetermination", null)
            {
                ["Absolute "] = RetentionTimeDetermination.Absolute, 
                ["Relative "] = RetentionTimeDetermination.Relative, 
            };

            // The Given mode is the one that makes both LoadChildren and LoadData look for a fixed
            // blank-run subtraction injection.
            m_BlankRunSubtractionMode = new EnumerationMapping<CmBlankRunSubtractMode, BlankRunSubtractionMode>("method.BlankRunSubtraction", null)
            {
                [CmBlankRunSubtractMode.CmBlankRunSubtract_None] = BlankRunSubtractionMode.None,
                [CmBlankRunSubtractMode.CmBlankRunSubtract_Latest] = BlankRunSubtractionMode.All,
                [CmBlankRunSubtractMode.CmBlankRunSubtract_Given] = BlankRunSubtractionMode.Fixed
            };

            m_BackgroundSubtractionMode = new EnumerationMapping<CmBkgSubtractionMode, BackgroundSubtractionMode>("method.UVSettings", null)
            {
                [CmBkgSubtractionMode.CmBkgSubtractionMode_Manual] = BackgroundSubtractionMode.Manual,
                [CmBkgSubtractionMode.CmBkgSubtractionMode_Automatic] = BackgroundSubtractionMode.Automatic
            };

            m_MSBackgroundSubtractionMode = new EnumerationMapping<CmBkgSubtractionMode, MsBaselineCorrectionMode>("methodData.MsSettings.BaselineCorrection.Mode", null)
            {
                [CmBkgSubtractionMode.CmBkgSubtractionMode_Manual] = MsBaselineCorrectionMode.Manual,
                [CmBkgSubtractionMode.CmBkgSubtractionMode_Automatic] = MsBaselineCorrectionMode.Automatic
            };

            m_SpectraMatchCriterion = new EnumerationMapping<CmSpcMatchType, SpectraMatchCriterion>("method.SpectraLibraryScreening.MatchCriterion", null)
            {
                [CmSpcMatchType.CmSpcMatchType_Euclidean] = SpectraMatchCriterion.Euclidean,
                [CmSpcMatchType.CmSpcMatchType_MinMax] = SpectraMatchCriterion.MinMax,
                [CmSpcMatchType.CmSpcMatchType_Absolute] = SpectraMatchCriterion.Absolute,
                [CmSpcMatchType.CmSpcMatchType_City_Block] = SpectraMatchCriterion.CityBlock
            };

            m_SpectrumDerivative = new EnumerationMapping<CmSpcDerivType, SpectrumDerivative>("method.SpectrumLibraryScreening.SpectrumDerivative", null)
            {
                [CmSpcDerivType.CmSpcDerivType_First] = SpectrumDerivative.First,
                [CmSpcDerivType.CmSpcDerivType_Second] = SpectrumDerivative.Second,
                [CmSpcDerivType.CmSpcDerivType_None] = SpectrumDerivative.None
            };

            #endregion
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// Reduces a detection parameter's channel set to a single channel name: a set flagged
        /// IsAll gives "All_Channels", a set with exactly one entry gives that entry, and any other
        /// count, such as 0 or 2, raises a Chromeleon6MappingException that aborts the mapping.
        /// </summary>
        private static string GetSingleNameFromDetectionParameterChannelSet(CmChannelSet channelSet)
        {
            if (channelSet.IsAll.ToBool())
                return "All_Channels";

            var channelCollection = channelSet.ChannelCollection;
            var count = channelCollection.Count;
            if (count != 1)
            {
                throw new Chromeleon6MappingException(
                    string.Format(
                        "exactly one channel expected for channel-set of a detection parameter, was {0}",
                        count));
            }

            return channelCollection[0];
        }

        #endregion

        #region BaseChromeleon6Mapper Implementation

        /// <summary>
        /// Starts from the children the base mapper reports and appends three groups of derived
        /// children in a fixed order, each call adding to both the children list and the
        /// reserved-id list.
        /// </summary>
        public override IEnumerable<DataItemInfo> LoadChildren(IParentItem item)
        {
            var processingMethod = (IProcessingMethod)item;
            var children = new List<DataItemInfo>(base.LoadChildren(item));
            var objLocation = GetObjLocation(item);
            var qntFile = objLocation.QntFile();
            // Ids already used by the base children are reserved first so that every generated
            // relative id stays unique within this method.
            var reservedIds = GetReservedIds(children);

            MapFixedCalibrationInjectionAsChildren(processingMethod, children, qntFile, reservedIds);
            MapFixedBlankRunInjectionAsChild(processingMethod, children, qntFile, reservedIds);
            MapReferenceSpectraAsChildren(processingMethod, children, objLocation, qntFile, reservedIds);

            // The quantification file is released only after all three helpers have used it,
            // because each of them reads from it.
            ReleaseComObject(qntFile);
            return children;
        }

        /// <summary>
        /// Adds the fixed calibration standards and their associated blank runs as children, but
        /// only when the calibration method is RFPerAm; for any other method nothing is added.
        /// </summary>
        private void MapFixedCalibrationInjectionAsChildren(
            IProcessingMethod method,
            List<DataItemInfo> children,
            CmQntFile cm6QntFile,
            List<int> reservedIds)
        {
            CmQntCalib cm6Calib = null;
            try
            {
                cm6Calib = cm6QntFile.Calibration;
                if (cm6Calib.CalibrationMethod == CmCalMethod.CmCalMethod_RFPerAm)
                {
                    var samples = GetFixedStandardsAndAssociatedBlankRuns(cm6Calib);
                    foreach (var sample in samples)
                    {
                        // Blank runs are added with the FixedBlankInjection relation type and
                        // standards with Copy, as decided by FixedCalibrationInjection.
                        AddCm7DataItemForSample(method, children, sample.Sample, reservedIds, sample.ParentChildRelationType);
                        // Each collected sample is released once its child item exists, since the
                        // list returned by GetFixedStandardsAndAssociatedBlankRuns holds the only
                        // references to them.
                        ReleaseComObject(sample.Sample);
                    }
                }
            }
            catch (COMException ex)
            {
                ImportLog.Write(new LogEntry(ImportIssue.ProcessingMethodBlankRunSubtraction, Severity.Error)
                {
                    Item = method,
                    Message = ProcessingMethodResources.CM6_ERR_UnableToAccessFixedCalibrationStandards,
                    Exception = ex
                });
            }
            finally
            {
                SafeReleaseComObject(cm6Calib);
            }
        }

        /// <summary>
        /// Adds the fixed blank-run subtraction injection as one child with relation type
        /// FixedBlankRunSubtractionInjection; MapBlankRunSubtraction later finds it in the method's
        /// children by that relation type.
        /// </summary>
        private void MapFixedBlankRunInjectionAsChild(
            IProcessingMethod method,
            List<DataItemInfo> children,
            CmQntFile cm6QntFile,
            List<int> reservedIds)
        {
            // The SDK writes the mode through the ref argument; starting at None keeps a defined
            // value if the call fails before setting it.
            var mode = CmBlankRunSubtractMode.CmBlankRunSubtract_None;

            CmSample cm6Sample = null;
            try
            {
                cm6Sample = cm6QntFile.GeneralParam.GetBlankRunSubtraction(ref mode);
                // A sample returned under any mode other than Given is not added, it is only
                // released in the finally block.
                if (cm6Sample != null && mode == CmBlankRunSubtractMode.CmBlankRunSubtract_Given)
                {
                    AddCm7DataItemForSample(method, children, cm6Sample, reservedIds, ParentChildRelationType.FixedBlankRunSubtractionInjection);
                }
            }
            catch (COMException comException)
            {
                ImportLog.Write(new LogEntry(ImportIssue.ProcessingMethodBlankRunSubtraction, Severity.Warning)
                {
                    Message = ProcessingMethodResources.CM6_ERR_UnableToAccessBlankRunSubtractionInjection,
                    Exception = comException
                });
            }
            finally
            {
                SafeReleaseComObject(cm6Sample);
            }
        }

        /// <summary>
        /// Adds one Spectrum child for each peak-table row that has a reference spectrum; rows
        /// without one are skipped.
        /// </summary>
        private void MapReferenceSpectraAsChildren(
            IProcessingMethod method,
            List<DataItemInfo> children,
            CmObjLocation objLocation,
            CmQntFile cm6QntFile,
            List<int> reservedIds)
        {
            var peakTable = cm6QntFile.PeakTable;
            try
            {
                // Row and spectrum are released per iteration in the inner finally, so a failure
                // on one row does not leave that row's COM objects alive.
                for (var row = 0; row < peakTable.NRows; row++)
                {
                    CmPeakTabRow cm6PeakTabRow = null;
                    CmSpectrum cm6SpectrumRef = null;
                    try
                    {
                        cm6PeakTabRow = peakTable.Row[row];
                        cm6SpectrumRef = cm6PeakTabRow.RefSpectrum;

                        if (cm6SpectrumRef != null)
                        {
                            // The guid is keyed by the row index under this method's location, so
                            // the same row maps to the same guid on every load, while a spectrum
                            // that moves to another row gets a different guid.
                            var guid = ConnectionAdapter.ObjLocationGuidMapping.GetOrCreateGuid(new ChildIndexObjLocation(objLocation, row));
                            var childId = RelativeIdGenerator.CreateRelativeId(guid, reservedIds, ItemTypeId.Spectrum);
                            // The new id is reserved at once so the next row's CreateRelativeId
                            // call cannot hand out the same value.
                            reservedIds.Add(childId);

                            var info = new DataItemInfo(
                                id: guid,
                                copiedId: guid,
                                typeId: ItemTypeId.Spectrum,
                                name: guid.ToString(),
                                parentId: method.Id,
                                relativeId: childId,
                                relationType: ParentChildRelationType.Copy);
                            children.Add(info);
                        }
                    }
                    finally
                    {
                        SafeReleaseComObject(cm6PeakTabRow);
                        SafeReleaseComObject(cm6SpectrumRef);
                    }
                }
            }
            finally
            {
                SafeReleaseComObject(peakTable);
            }
        }

        /// <summary>
        /// Collects the standards of the calibration, each preceded by its associated blank run
        /// when it has one, without duplicates; for example, two standards that share one blank run
        /// give three entries: the blank once, then each standard.
        /// </summary>
        private static IEnumerable<FixedCalibrationInjection> GetFixedStandardsAndAssociatedBlankRuns(CmQntCalib cm6Calib)
        {
            // The SDK call takes a container location argument; this fresh object is created only
            // to pass it and is released in the finally block.
            var cm6Container = new CmObjLocation();
            CmSampleCollection cm6Samples = null;

            try
            {
                var result = new List<FixedCalibrationInjection>();
                cm6Samples = cm6Calib.get_StandardCollection(cm6Container);

                foreach (CmSample cm6Sample in cm6Samples)
                {
                    AddIfNotKnownYet(result, cm6Sample.GetAssociatedBlankRunInjection(), SampleType.Blank);
                    AddIfNotKnownYet(result, cm6Sample, SampleType.Calibration);
                }

                return result;
            }
            finally
            {
                SafeReleaseComObject(cm6Container);
                SafeReleaseComObject(cm6Samples);
            }
        }

        /// <summary>
        /// Skips null samples and samples that an entry of the same type already represents, so a
        /// blank run shared by several standards is listed once.
        /// </summary>
        private static void AddIfNotKnownYet(
            List<FixedCalibrationInjection> samples,
            CmSample newSample,
            SampleType type)
        {
            if (newSample != null && !samples.Any(p => p.Represents(newSample, type)))
            {
                samples.Add(new FixedCalibrationInjection(newSample, type));
            }
        }

        /// <summary>
        /// Gives every listed injection a default CalibrationCondition unless it already has one,
        /// so conditions set earlier, such as disabled ones, are never overwritten.
        /// </summary>
        private static void AddEnabledCalibrationCondition(ICalibration calibration, IEnumerable<IInjection> injections)
        {
            var existingConditions = calibration.Conditions;
            foreach (var injection in injections)
            {
                if (!existingConditions.ContainsKey(injection))
                {
                    existingConditions[injection] = new CalibrationCondition();
                }
            }
        }

        /// <summary>
        /// Fills the processing method's data from its quantification file; LoadChildren must have
        /// run before, because the blank-run subtraction step reads the fixed child injection.
        /// </summary>
        public override void LoadData(IDataItem item)
        {
            var cm6ObjLocation = GetObjLocation(item);
            var cm6QntFile = cm6ObjLocation.QntFile();
            var cm6QntGeneral = cm6QntFile.GeneralParam;
            var cm7ProcMethod = (ProcessingMethod)item;
            var methodData = cm7ProcMethod.Data;

            try
            {
                // LoadDataMode stays true for the whole mapping and is reset in the finally block
                // even when a step throws.
                methodData.LoadDataMode = true;

                // The layout mapper is created first because it supplies both the
                // unsupported-component-data usage for the component table and the display
                // settings at the end.
                var qntLayoutMapper = new Chromeleon6QntLayoutMapper(cm7ProcMethod, cm6QntFile);

                MapAmountInterpretation(cm6QntGeneral, methodData);
                MapBlankRunSubtraction(cm6QntGeneral, cm7ProcMethod);
                // Components must be mapped before unidentified peak groups and calibration
                // conditions, since FindComponent and the condition builder read
                // methodData.Components.
                ComponentTableMapper.Map(ConnectionAdapter.ObjLocationGuidMapping, cm6QntFile, cm7ProcMethod, qntLayoutMapper.CreateUnsupportedComponentDataUsage());
                MapDelayTimeSettings(cm6QntGeneral, methodData);
                // The peak purity values gathered here are kept and handed to MapUVSettings
                // further down.
                var peakPurity = MapDetectionSettings(cm6QntFile, methodData);
                MapGlobalCalibrationSettings(cm6QntFile, methodData);
                methodData.MatrixBlankSubtractionEnabled = cm6QntGeneral.SubtractMatrixBlankFL.ToBool();
                MapMSSettings(cm6QntFile, methodData);
                MapRetentionTimeDetermination(cm6ObjLocation, methodData);
                MapSpectraLibraryScreening(cm7ProcMethod, cm6ObjLocation.Path, cm6QntFile, methodData);
                methodData.Title.Set(cm6QntGeneral.Title);
                MapUnidentifiedPeakGroups(cm6QntFile, methodData);
                MapUVSettings(cm6QntFile, methodData, peakPurity);
                MapCalibrationConditions(item, cm6QntFile, methodData);
                Chromeleon6SystemSuitabilityTestMapper.CreateMapperAndMap(cm6QntFile, methodData.SystemSuitabilityTests);

                // Creation and last update entries come from the quantification file's own dates
                // and operators.
                methodData.CreationLogEntry = CreateLogEntry(cm6QntFile.CreationDate, cm6QntFile.CreationOperator);
                methodData.LastUpdateLogEntry = CreateLogEntry(cm6QntFile.UpdateDate, cm6QntFile.UpdateOperator);

                methodData.AlgorithmVersions.ApplyLatestVersion();

                // The additional data blob is rebuilt only after all settings have been written,
                // followed by the display settings, which are marked as not default.
                methodData.UpdateAdditionalDataBlob();
                methodData.DisplaySettings = qntLayoutMapper.MapDisplaySettings();
                methodData.DisplaySettingsAreDefault = false;
            }
            finally
            {
                methodData.LoadDataMode = false;

                SafeReleaseComObject(cm6ObjLocation);
                SafeReleaseComObject(cm6QntGeneral);
                SafeReleaseComObject(cm6QntFile);
            }
        }

        /// <summary>
        /// The SDK returns mode and volume through ref arguments; the defaults Sample and NaN
        /// remain if it leaves them untouched.
        /// </summary>
        private void MapAmountInterpretation(CmQntGeneral cm6QntGeneral, ProcessingMethodData methodData)
        {
            var refInjVolMode = CmRefInjVolMode.CmRefInjVolMode_Sample;
            var refInjVol = Double.NaN;
            cm6QntGeneral.GetRefInjVol(ref refInjVolMode, ref refInjVol);

            var cm7Amount = methodData.AmountInterpretation;
            cm7Amount.InjectVolume = refInjVol;
            cm7Amount.ReferenceInjectVolumeType = m_ReferenceInjectVolumeTime[refInjVolMode];
        }

        /// <summary>
        /// Sets the subtraction mode from the quantification file and, for Given mode, links the
        /// first child injection that LoadChildren added with the FixedBlankRunSubtractionInjection
        /// relation.
        /// </summary>
        private void MapBlankRunSubtraction(CmQntGeneral cm6QntGeneral, ProcessingMethod method)
        {
            var cm7BlankSubtraction = method.BlankRunSubtraction;
            var cm6BlankRunSubtractMode = CmBlankRunSubtractMode.CmBlankRunSubtract_None;

            try
            {
                var cm6Sample = cm6QntGeneral.GetBlankRunSubtraction(ref cm6BlankRunSubtractMode);
                // Only the mode is used here; the returned sample is released right away, since
                // the injection is taken from the already mapped children.
                SafeReleaseComObject(cm6Sample);
                if (cm6BlankRunSubtractMode == CmBlankRunSubtractMode.CmBlankRunSubtract_Given)
                {
                    var childSet = method.Children as ChildCollection;
                    var fixedInjections = childSet.GetList(typeof(IInjection), ParentChildRelationType.FixedBlankRunSubtractionInjection) as IInjectionList;
                    // When LoadChildren could not add the child, the list is empty and no fixed
                    // injection is set.
                    if (fixedInjections.Count > 0)
                    {
                        cm7BlankSubtraction.FixedInjection = fixedInjections[0];
                    }
                }
            }
            catch (COMException comException)
            {
                ImportLog.Write(new LogEntry(ImportIssue.ProcessingMethodBlankRunSubtraction, Severity.Warning)
                {
                    Message = ProcessingMethodResources.CM6_ERR_UnableToAccessBlankRunSubtractionInjection,
                    Exception = comException
                });
            }

            // Runs even after a logged COM failure, using whatever mode the SDK call wrote, or
            // None if it wrote nothing.
            cm7BlankSubtraction.SubtractionMode = m_BlankRunSubtractionMode[cm6BlankRunSubtractMode];
        }

        private static void MapDelayTimeSettings(CmQntGeneral cm6QntGeneral, ProcessingMethodData methodData)
        {
            var cm7Delay = methodData.DelayTimeSettings;
            cm7Delay.DeadTime.SetAndAdjustRange(cm6QntGeneral.DeadTime);
            cm7Delay.SecondDetector.Set(cm6QntGeneral.DelayDetector1);
            cm7Delay.SecondDetectorDelayTime.SetAndAdjustRange(cm6QntGeneral.DelayTime1);
            cm7Delay.ThirdDetector.Set(cm6QntGeneral.DelayDetector2);
            cm7Delay.ThirdDetectorDelayTime.SetAndAdjustRange(cm6QntGeneral.DelayTime2);
        }


        /// <summary>
        /// Maps detection parameters in two ways: types found in the name table become detection
        /// settings, and all other types feed the returned peak purity settings, which throw for
        /// anything except their three types.
        /// </summary>
        private PeakPuritySettings MapDetectionSettings(CmQntFile cm6QntFile, ProcessingMethodData methodData)
        {
            var peakPurity = new PeakPuritySettings();
            // Imported methods always use the classic detection algorithm.
            methodData.AlgorithmMode = DetectionAlgorithmMode.Classic;

            var list = methodData.DetectionSettings;
            var detectionParameterValueTypes = m_DetectionDefaults.FieldTypes["ParameterValue"];
            foreach (CmDetParam detectionSetting in cm6QntFile.DetectionParameters)
            {
                var cm6Type = detectionSetting.Type;
                var cm6Value = detectionSetting.Value;

                DetectionParameterName cm7Type;
                if (m_DetectionParameterName.TryGetValue(cm6Type, out cm7Type))
                {
                    // Parameters mapped to Unknown are dropped: they become neither a detection
                    // setting nor a peak purity value.
                    if (cm7Type != DetectionParameterName.Unknown)
                    {
                        var cm7Item = (IDetectionSetting)list.AddNew();
                        cm7Item.Channel.Set(GetSingleNameFromDetectionParameterChannelSet(detectionSetting.ChannelSet));
                        cm7Item.ParameterName = cm7Type;

                        // The value type is cloned from the defaults keyed by the parameter name,
                        // so each setting gets its own type instance.
                        var cm7DetectionValueType = (detectionParameterValueTypes[cm7Item.ParameterName.ToString()].Clone() as IType);
                        INumericValue value = new NumericValue(cm7DetectionValueType as ITypeNumeric);
                        // A missing value, and any value of the peak detection hook type, leaves
                        // the setting with an unparsed default value.
                        if (cm6Value != null && cm6Type != CmDetectionParamType.CmPeakDetectionHook)
                        {
                            var value1 = cm6Value.ToString();
                            try
                            {
                                value.Parse(value1, value.DefaultFormatInfo);
                            }
                            catch (ParseException parseException)
                            {
                                // When parsing fails, the value is parsed again with a copy of the
                                // default format whose digit limit is off, and a warning is
                                // logged; if that second parse also fails, the exception leaves
                                // LoadData.
                                var formatInfo = (FormatInfo)FormatInfo.From(value.DefaultFormatInfo).Clone();

                                var format = formatInfo as NumericFormatInfo;
                                if (format != null) format.LimitDigits = false;

                                value.Parse(value1, formatInfo);

                                ImportLog.Write(new LogEntry(ImportIssue.ProcessingMethodContents, Severity.Warning)
                                {
                                    Message = String.Format(ProcessingMethodResources.CM6_ERR_DetectionSettingParseError, value1,
                                      cm7Item.ParameterName.ToLocalizedString(), value),
                                    Exception = parseException
                                });
                            }
                        }
                        (cm7Item as DetectionSetting).ParameterValue = value;
                        // The retention time is set with SetAndAdjustRange, the same setter used
                        // for the other imported numeric fields.
                        cm7Item.RetentionTime.SetAndAdjustRange(detectionSetting.Time);
                        cm7Item.SampleType.Value = -1;
                    }
                }
                else
                {
                    // First value per type wins; later occurrences are ignored by
                    // SetPropertyIfNotAlreadySet.
                    peakPurity.SetPropertyIfNotAlreadySet(cm6Type, cm6Value);
                }
            }

            return peakPurity;
        }

        /// <summary>
        /// Copies calibration mode, curve fitting and the dual-column separate calibration flag
        /// from the file's calibration object.
        /// </summary>
        private void MapGlobalCalibrationSettings(CmQntFile cm6QntFile, ProcessingMethodData methodData)
        {
            var cm7Global = methodData.GlobalCalibrationSettings;
            var cm6Calib = cm6QntFile.Calibration;

            cm7Global.CalibrationMode = m_CalibrationMode[cm6Calib.CalibrationMethod];
            cm7Global.CurveFitting = m_CurveFitting[cm6Calib.CurveFittingType];
            cm7Global.SeparateCalibration = cm6Calib.DualColumnSeparateCalibrationFL.ToBool();

            ReleaseComObject(cm6Calib);
        }

        /// <summary>
        /// The mode string comes from the result query "qnt.retTimeMode" and is translated through
        /// the retention time table.
        /// </summary>
        private void MapRetentionTimeDetermination(CmObjLocation objLocation, ProcessingMethodData methodData)
        {
            var retTimeMode = (string)objLocation.Result("qnt.retTimeMode", 0); // no peak
            methodData.RetentionTimeDetermination = m_RetentionTimeDetermination[retTimeMode];
        }

        /// <summary>
        /// Maps the MS peak spectrum bunch and, when CM6 background subtraction is on, the baseline
        /// correction mode, both fixed ranges and the left and right bunches; when it is off only
        /// the mode is set to Off.
        /// </summary>
        private void MapMSSettings(CmQntFile cm6QntFile, ProcessingMethodData methodData)
        {
            var cm6MsParam = cm6QntFile.MSParam;
            var cm7BaselineCorrection = methodData.MsSettings.BaselineCorrection;
            methodData.MsSettings.PeakSpectrumBunch.SetAndAdjustRange(cm6MsParam.SEPointsTop);

            if (cm6MsParam.BkgSubEnabled.ToBool())
            {
                cm7BaselineCorrection.Mode = m_MSBackgroundSubtractionMode[cm6MsParam.BkgSubMode];
                cm7BaselineCorrection.FixedFirstRange.SetRange((double?)cm6MsParam.Bkg1StartTime, (double?)cm6MsParam.Bkg1EndTime);
                cm7BaselineCorrection.FixedSecondRange.SetRange((double?)cm6MsParam.Bkg2StartTime, (double?)cm6MsParam.Bkg2EndTime);
                // Zero or negative bunch counts leave the default value in place.
                SetIfPositive(cm7BaselineCorrection.LeftRegionBunch, cm6MsParam.SEPointsLeft);
                SetIfPositive(cm7BaselineCorrection.RightRegionBunch, cm6MsParam.SEPointsRight);
            }
            else
            {
                cm7BaselineCorrection.Mode = MsBaselineCorrectionMode.Off;
            }
        }

        /// <summary>
        /// Maps UV spectra extraction settings; the peak purity threshold and wavelength range
        /// collected from the detection parameters are applied only when background subtraction is
        /// enabled.
        /// </summary>
        private void MapUVSettings(CmQntFile cm6QntFile, ProcessingMethodData methodData, PeakPuritySettings peakPurity)
        {
            var cm6UVParam = cm6QntFile.UVParam;
            var cm7UVSettings = methodData.UVSettings;
            var cm7CompareDefaults = methodData.UVSettings.UVSpectraCompareDefaults;
            // MinMax is always set as the compare criterion, whatever the quantification file
            // contains.
            cm7CompareDefaults.SpectraCompareConditions.MatchCriterion = SpectraMatchCriterion.MinMax;
            cm7UVSettings.PeakSpectrumBunch.SetAndAdjustRange(cm6UVParam.SEPointsTop);

            if (cm6UVParam.BkgSubEnabled.ToBool())
            {
                cm7UVSettings.BackgroundSubtractionMode = m_BackgroundSubtractionMode[cm6UVParam.BkgSubMode];
                cm7UVSettings.FirstRange.SetRange((double?)cm6UVParam.Bkg1StartTime, (double?)cm6UVParam.Bkg1EndTime);
                cm7UVSettings.SecondRange.SetRange((double?)cm6UVParam.Bkg2StartTime, (double?)cm6UVParam.Bkg2EndTime);
                SetIfPositive(cm7UVSettings.LeftRegionBunch, cm6UVParam.SEPointsLeft);
                SetIfPositive(cm7UVSettings.RightRegionBunch, cm6UVParam.SEPointsRight);

                cm7CompareDefaults.PeakPurityLimit.SetIfNotNull(peakPurity.Threshold);

                // The wavelength range is set only when both ends were present among the detection
                // parameters; a single end is ignored.
                if (peakPurity.StartWavelength != null && peakPurity.EndWavelength != null)
                {
                    cm7CompareDefaults.SpectraCompareConditions.WavelengthRange.SetRange(peakPurity.StartWavelength, peakPurity.EndWavelength);
                }
            }
            else
            {
                cm7UVSettings.BackgroundSubtractionMode = BackgroundSubtractionMode.Off;
            }

            ReleaseComObject(cm6UVParam);
        }

        /// <summary>
        /// Sets the value only for a positive number; null, 0 or a negative value such as -1 leave
        /// the target unchanged, while 3 is written with SetAndAdjustRange.
        /// </summary>
        private static void SetIfPositive(INumericValue cm7Value, double? cm6Value)
        {
            if (cm6Value > 0 && cm6Value != null)
            {
                cm7Value.SetAndAdjustRange(cm6Value);
            }
        }

        /// <summary>
        /// Builds calibration conditions in three passes: fully disabled standards, peak-specific
        /// disabled samples, then default enabled conditions for the remaining calibration
        /// injections; the last pass keeps conditions set by the first two.
        /// </summary>
        private void MapCalibrationConditions(IDataItem item, CmQntFile cm6QntFile, ProcessingMethodData methodData)
        {
            var cm6QntCalib = cm6QntFile.Calibration;
            var cm7Calibration = methodData.Calibration;

            CmObjLocationCollection cm6DisabledStandards, cm6DisabledSamples;
            cm6QntCalib.GetDisabledStandards(out cm6DisabledStandards, out cm6DisabledSamples);
            IInjection cm7Injection;
            CalibrationCondition cm7Condition;

            //Disabled STANDARDS
            if (cm6DisabledStandards != null)
            {
                // A disabled standard becomes a condition that disables all channels of all
                // components; standards with no matching injection are skipped.
                foreach (CmObjLocation cm6CalibrationStandard in cm6DisabledStandards)
                {
                    cm7Injection = GetCalibrationInjection(item, cm6CalibrationStandard);

                    if (cm7Injection != null)
                    {
                        cm7Condition = new CalibrationCondition();
                        cm7Condition.DisabledChannelsPerComponent[ComponentRestriction.All] = new ChannelRestriction(true);
                        cm7Calibration.Conditions[cm7Injection] = cm7Condition;
                    }
                }
                ReleaseComObject(cm6DisabledStandards);
            }

            //Peak-specific disabled SAMPLES
            int dummyCount = 0;
            CmStringCollection dummyChannels = null;
            if (cm6DisabledSamples != null)
            {
                // For each disabled sample the whole peak table is scanned and every row reporting
                // disabled channels adds restrictions to one condition per injection.
                for (var i = 0; i < cm6DisabledSamples.Count; i++)
                {
                    var cm6CalibrationSample = cm6DisabledSamples[i];
                    cm7Injection = GetCalibrationInjection(item, cm6CalibrationSample);

                    if (cm7Injection != null)
                    {
                        var conditionBuilder = new Chromeleon6CalibrationConditionBuilder(methodData.Components);

                        var component = cm6QntFile.PeakTable;
                        for (var r = 0; r < component.NRows; r++)
                        {
                            var row = component.Row[r];
                            // Count and channel list are written through ref arguments for each
                            // row, and the row is only used when the count is above zero.
                            row.GetDisabledChannels(cm6CalibrationSample, ref dummyCount, ref dummyChannels);
                            if (dummyCount > 0)
                            {
                                var peakName = row.PeakName.GetCm7PeakIdentificationName();

                                // A disabled row with no channel names means the component is
                                // disabled on every channel, recorded as "All_Channels".
                                if (dummyChannels == null || dummyChannels.Count == 0)
                                {
                                    //Component has no channels => all channels are disabled
                                    conditionBuilder.AddRestriction(peakName, "All_Channels");
                                }
                                else
                                {
                                    //add valid channels
                                    for (var c = 0; c < dummyChannels.Count; c++)
                                    {
                                        conditionBuilder.AddRestriction(peakName, dummyChannels[c]);
                                    }
                                }
                            }
                        }

                        // Assigning by injection replaces any condition already stored for it.
                        cm7Calibration.Conditions[cm7Injection] = conditionBuilder.Build();
                    }
                }
                ReleaseComObject(cm6DisabledSamples);
            }

            // enable calibration conditions for all calibration injections of the sequence and all fixed injections
            var cm7Sequence = item.Parent as ISequence;
            if (cm7Sequence != null)
            {
                // Only injections of the parent sequence whose type value equals the Calibration
                // sample type get default conditions; a method without a sequence parent gets only
                // the fixed injections.
                AddEnabledCalibrationCondition(cm7Calibration, cm7Sequence.Injections.Where<IInjection>(inj => inj.Type.Value == (double)SampleType.Calibration));
            }
            AddEnabledCalibrationCondition(cm7Calibration, methodData.Calibration.FixedInjectionList);

            ReleaseComObject(cm6QntCalib);
        }

        /// <summary>
        /// Resolves a CM6 calibration sample location to an already loaded injection: first as an
        /// implicit copy under the method itself, then as one under the parent sequence; non-sample
        /// locations and unresolved ones return null.
        /// </summary>
        private IInjection GetCalibrationInjection(IDataItem item, CmObjLocation cm6SampleLocation)
        {
            IInjection cm7Injection = null;

            if (cm6SampleLocation.Type == CmDirType.CmSample)
            {
                var sampleLocationPath = cm6SampleLocation.Moniker;
                var cm6SampleObjLocation = new ImplicitCopyObjLocation(item.Id, sampleLocationPath, ParentChildRelationType.Copy);
                cm7Injection = FindInjection(cm6SampleObjLocation, item.VersionTransactionNumber);
                if (cm7Injection == null)
                {
                    var cm7Sequence = item.Parent as ISequence;
                    if (cm7Sequence != null)
                    {
                        var sequenceSampleObjLocation = new ImplicitCopyObjLocation(cm7Sequence.Id,
                          sampleLocationPath, ParentChildRelationType.Copy);
                        cm7Injection = FindInjection(sequenceSampleObjLocation, item.VersionTransactionNumber);
                    }
                }
            }
            return cm7Injection;
        }

        /// <summary>
        /// Returns null when the location has no guid yet; otherwise returns the cached item for
        /// that guid at the given transaction number, cast to IInjection.
        /// </summary>
        private IInjection FindInjection(IObjLocation location, long versionTransactionNumber)
        {
            Guid guid;
            return ConnectionAdapter.ObjLocationGuidMapping.TryGetGuid(location, out guid)
              ? (IInjection)ItemCache.Current.GetCachedItem(guid, versionTransactionNumber)
              : null;
        }

        /// <summary>
        /// qntPath is the quantification file's own path, which decides whether a library reference
        /// becomes relative or absolute.
        /// </summary>
        private void MapSpectraLibraryScreening(IProcessingMethod method, string qntPath, CmQntFile cm6QntFile, ProcessingMethodData methodData)
        {
            var cm7SpectraLibraryScreening = methodData.SpectraLibraryScreening;
            var cm6Screening = cm6QntFile.SpecLibScreening;

            MapLibraryReferences(method, qntPath, cm7SpectraLibraryScreening, cm6Screening.LibFilePath);
            MapSpectraMatchConditions(cm7SpectraLibraryScreening, cm6Screening);
            MapCustomFilter(cm7SpectraLibraryScreening, cm6Screening);

            ReleaseComObject(cm6Screening);
        }

        private void MapSpectraMatchConditions(ISpectraLibraryScreening screening, CmQntSpecLibScreening cm6Screening)
        {
            var conditions = screening.SpectraMatchConditions;
            conditions.MatchCriterion = m_SpectraMatchCriterion[cm6Screening.MatchType];
            conditions.RestrictWavelengthRange = cm6Screening.UseRestrictWLRange.ToBool();
            conditions.SpectrumDerivative = m_SpectrumDerivative[cm6Screening.DerivativeType];
            // The threshold goes through int? before double?, so a fractional value is truncated
            // toward zero, for example 95.7 becomes 95.
            conditions.Threshold.SetIfNotNull((double?)(int?) cm6Screening.Threshold);
            var min = cm6Screening.RestrictWLMin;
            var max = cm6Screening.RestrictWLMax;
            // The wavelength restriction range is set only when both limits are present.
            if (min != null && max != null)
            {
                conditions.WavelengthRange.SetAndAdjustType((double) min, (double) max);
            }
        }

        /// <summary>
        /// Each enabled CM6 check adds one rule to the builder, the restriction list is always
        /// added, and the collected rules are written into the screening's custom filter.
        /// </summary>
        private static void MapCustomFilter(ISpectraLibraryScreening screening, CmQntSpecLibScreening cm6Screening)
        {
            var customFilterBuilderFactory = ServiceLocator.GetService<ICm6CustomSpectraFilterBuilderFactory>();

            var customFilterBuilder = customFilterBuilderFactory.CreateBuilder();

            if (cm6Screening.CheckNumberOfRelExtrema.ToBool())
            {
                customFilterBuilder.AddCheckNumberOfRelativeExtremaRule();
            }
            if (cm6Screening.UseMaxKovatsIndexDeviation.ToBool())
            {
                customFilterBuilder.AddMaxKovatsIndexRelativeDeviationRule((double)cm6Screening.MaxKovatsIndexDeviation);
            }
            if (cm6Screening.UseMaxRetIndexDeviation.ToBool())
            {
                customFilterBuilder.AddMaxRetentionIndexRelativeDeviationRule((double)cm6Screening.MaxRetIndexDeviation);
            }
            if (cm6Screening.UseMaxRetTimeDeviation.ToBool())
            {
                customFilterBuilder.AddMaxRetentionTimeRelativeDeviationRule((double)cm6Screening.MaxRetTimeDeviation);
            }
            if (cm6Screening.CheckGreatestRelMax.ToBool())
            {
                customFilterBuilder.AddGreatestRelativeMaximumDevivationRule((double)cm6Screening.AllowedDeviation);
            }

            customFilterBuilder.AddRulesForRestrictions(cm6Screening.RestrictList as IEnumerable<string>);

            customFilterBuilder.WriteTo(screening.CustomFilter);
        }

        /// <summary>
        /// Every referenced library is added as an active reference; the host name comes from the
        /// method's host.
        /// </summary>
        private static void MapLibraryReferences(IProcessingMethod method, string qntPath, ISpectraLibraryScreening screening, string libFilePath)
        {
            var host = method.Host;
            var hostName = host.Name;
            var libraries = GetReferencedSpectraLibraries(libFilePath);
            foreach (var libObjLocation in libraries)
            {
                var reference = new ScreeningLibraryReference(SpectraLibraryCm6ObjectLocationToCm7Uri(hostName, qntPath, libObjLocation), isActive: true);
                screening.LibraryReferences.Add(reference);
            }
        }

        /// <summary>
        /// Lazily yields the libraries named by the path: an empty path yields none, a path ending
        /// in "*" yields every library-type child of the named location's container, and any other
        /// path yields that single location.
        /// </summary>
        private static IEnumerable<CmObjLocation> GetReferencedSpectraLibraries(string path)
        {
            if (String.IsNullOrEmpty(path))
            {
                yield break;
            }

            var cmInt = SharedCmInt.Instance;

            // need to enumerate all libs in the directory if we get a glob pattern
            var cm6LibObjLocation = cmInt.CreateObjLocationFromMoniker("LIB::\\" + path);
            if (path.EndsWith("*", StringComparison.InvariantCulture))
            {
                var cm6LibContainer = cm6LibObjLocation.Container;

                var childLibs = CmObjLocationDto.GetChildrenOf(cm6LibContainer);
                foreach (var childLib in childLibs)
                {
                    if (childLib.Type == CmDirType.CmMountLIB)
                    {
                        yield return childLib.ToCmObjLocation();
                    }
                }
            }
            else
            {
                yield return cm6LibObjLocation;
            }

            // Because this is an iterator, the release only runs when the caller enumerates past
            // the last item.
            SafeReleaseComObject(cm6LibObjLocation);
        }

        private static Uri SpectraLibraryCm6ObjectLocationToCm7Uri(string hostName, string qntPath, CmObjLocation libObjLocation)
        {
            if (String.IsNullOrEmpty(hostName))
            {
                throw new ArgumentException("hostName");
            }

            if (libObjLocation.Type != CmDirType.CmMountLIB)
            {
                throw new ArgumentException("libObjLocation");
            }

            const string libExtension = ".speclib";

            var libPath = libObjLocation.Path;
            if (String.Equals(qntPath, libPath, StringComparison.InvariantCultureIgnoreCase))
            {
                var libName = libObjLocation.Name;
                return new Uri(libName + libExtension, UriKind.Relative);
            }
            else
            {
                var libName = libObjLocation.Name;
                var dsn = libObjLocation.Dsn;
                return new Uri(String.Format("chrom://{0}/{1}/{2}/{3}{4}", hostName, dsn, libPath, libName, libExtension), UriKind.Absolute);
            }
        }

        #endregion

        /// <summary>
        /// Maps each unidentified peak group of the quantification file into a new group of the
        /// method data.
        /// </summary>
        private static void MapUnidentifiedPeakGroups(
            CmQntFile cm6QntFile,
            ProcessingMethodData methodData)
        {
            var cm6UnidentifiedPeakGroups = cm6QntFile.UnidentifiedPeakGroups;
            foreach (CmUnidentifiedPeakGroup cm6Group in cm6UnidentifiedPeakGroups)
            {
                MapUnidentifiedPeakGroup(cm6QntFile, cm6Group, methodData);
            }
        }

        /// <summary>
        /// Creates one group with "All_Channels" and area-per-concentration integration; a peak
        /// reference gives relative calibration against that component, otherwise manual
        /// calibration from the response factor.
        /// </summary>
        private static void MapUnidentifiedPeakGroup(CmQntFile cm6QntFile, CmUnidentifiedPeakGroup cm6Group, ProcessingMethodData methodData)
        {
            var cm6GroupName = cm6Group.GroupName;
            var cm7GroupName = cm6GroupName.GetCm7PeakIdentificationName();
            // A name changed by the conversion is logged, but the converted name is still used for
            // the group.
            if (cm6GroupName != cm7GroupName)
            {
                LogPeakIdentificationNameError(cm6GroupName, cm7GroupName,
                    ProcessingMethodResources.CM6_ERR_EmptyName_UnidentifiedPeakGroup,
                    ProcessingMethodResources.CM6_ERR_TooLongName_UnidentifiedPeakGroup);
            }
            // The group is added to the list before its fields are filled, so a later exception
            // leaves a partly filled group behind.
            var cm7Group = new UnidentifiedPeakGroup(cm7GroupName, null);
            methodData.UnidentifiedPeakGroups.Add(cm7Group);

            cm7Group.StartTime.SetAndAdjustRange(cm6Group.StartTime);
            cm7Group.EndTime.SetAndAdjustRange(cm6Group.EndTime);
            cm7Group.Group.SetTruncated(cm6GroupName);
            cm7Group.Channel.Value = "All_Channels";
            cm7Group.Integration.Type = IntegrationType.AreadPerConcentration;

            var cm6ResponseFactor = cm6Group.ResponseFactor;
            var cm7ResponseFactor = cm6ResponseFactor.ConvertCm6InvalidDoubleToNull();

            var cm6RfPeak = cm6Group.RelativeResponseFactorPeak;
            var cm7CalibrationType = cm7Group.CalibrationType;
            // With quadratic fitting the flag passed to GetReciprocal is reversed in both
            // branches.
            var swap = cm6QntFile.Calibration.CurveFittingType == CmCalCurveFitting.CmCalCurveFitting_Quadratic;

            if (cm6RfPeak != null)
            {
                cm7CalibrationType.Mode = CalibrationComputeMode.Relative;
                // The component is matched by the deterministic guid for "All_Channels"; no match
                // leaves the calibration component null.
                cm7CalibrationType.CalibrationComponent = FindComponent(methodData, cm6RfPeak, "All_Channels");

                cm7ResponseFactor = cm7ResponseFactor.GetReciprocal(!swap);
                cm7Group.Factor.SetAndAdjustRange(cm7ResponseFactor);
            }
            else
            {
                cm7CalibrationType.Mode = CalibrationComputeMode.Manual;
                
                cm7ResponseFactor = cm7ResponseFactor.GetReciprocal(swap);
                cm7CalibrationType.ManualC1.SetAndAdjustRange(cm7ResponseFactor);
            }

            // A response factor that is invalid after conversion, or after taking its reciprocal,
            // is logged as an error with the original CM6 value.
            if (!cm7ResponseFactor.HasValue)
            {
                ImportLog.Write(new LogEntry(ImportIssue.ProcessingMethodUnidentifiedPeakGroups, Severity.Error)
                {
                    Message = string.Format(CultureInfo.CurrentCulture,
                                        ProcessingMethodResources.CM6_ERR_InvalidResponseFactor_UnidentifiedPeakGroup,
                                        cm6ResponseFactor,
                                        cm6GroupName)
                });
            }
        }

        /// <summary>
        /// Recomputes the deterministic guid from peak name, peak guid and channel, then returns
        /// the first component whose CopiedId equals it, or null.
        /// </summary>
        private static IComponent FindComponent(ProcessingMethodData methodData, CmPeakTabRow cm6Component, string channel)
        {
            var referenceGuid = MappingHelper.CreateDeterministicComponentGuid(
                cm6Component.PeakName,
                cm6Component.PeakGUID,
                channel);

            return methodData.Components.FirstOrDefault(c => c.CopiedId == referenceGuid);
        }

        /// <summary>
        /// Chooses the log entry for a name that needed conversion: empty gives an EmptyName error,
        /// longer than 128 characters gives a TooLongName warning with 128 in the message, and
        /// anything else gives an unusable-name warning with both names.
        /// </summary>
        internal static void LogPeakIdentificationNameError(
            string cm6Name,
            string cm7Name,
            string emptyMessageFormat,
            string tooLongMessageFormat)
        {
            if (string.IsNullOrEmpty(cm6Name))
            {
                ImportLog.Write(new LogEntry(ImportIssue.EmptyName, Severity.Error)
                {
                    Message = string.Format(emptyMessageFormat, cm7Name)
                });
            }
            else if (cm6Name.Length > 128)
            {
                ImportLog.Write(new LogEntry(ImportIssue.TooLongName, Severity.Warning)
                {
                    Message = string.Format(tooLongMessageFormat, 128, cm6Name)
                });
            }
            else
            {
                ImportLog.Write(new LogEntry(ImportIssue.ProcessingMethodContents, Severity.Warning)
                {
                    Message = string.Format(
                        ProcessingMethodResources.CM6_ERR_UnusableName,
                        cm6Name,
                        cm7Name)
                });
            }
        }

        #region Nested type: FixedCalibrationInjection

        /// <summary>
        /// Pairs a CM6 sample with its role, so a blank run gets the FixedBlankInjection relation
        /// and a standard gets Copy.
        /// </summary>
        private class FixedCalibrationInjection
        {
            public CmSample Sample { get; private set; }

            private SampleType Type { get; set; }

            public ParentChildRelationType ParentChildRelationType
            {
                get 
                {
                    return Type == SampleType.Blank 
                        ? ParentChildRelationType.FixedBlankInjection
                        : ParentChildRelationType.Copy;
                }
            }

            public FixedCalibrationInjection(CmSample sample, SampleType type)
            {
                Sample = sample;
                Type = type;
            }

            /// <summary>
            /// Two entries match only when the types are equal and both samples' directory monikers
            /// are equal.
            /// </summary>
            public bool Represents(CmSample sample, SampleType type)
            {
                if (type != Type)
                {
                    return false;
                }

                return
                  sample.Directory.Moniker.Equals(Sample.Directory.Moniker);
            }
        }

        #endregion

        #region Nested type: PeakPuritySettings

        /// <summary>
        /// Holds the first value seen for each of the dual-wavelength start, end and peak purity
        /// high limit parameters; any other parameter type raises ArgumentOutOfRangeException.
        /// </summary>
        private class PeakPuritySettings
        {
            public double? StartWavelength { get; private set; }
            public double? EndWavelength { get; private set; }
            public double? Threshold { get; private set; }

            /// <summary>
            /// Values are cast straight to double?, so a null value leaves the property unset and a
            /// later parameter of the same type can still fill it.
            /// </summary>
            public void SetPropertyIfNotAlreadySet(CmDetectionParamType parameterType, object parameterValue)
            {
                switch (parameterType)
                {
                    case CmDetectionParamType.CmDualWavelengthChannelStart:
                        if (StartWavelength == null)
                            StartWavelength = (double?)parameterValue;
                        break;
                    case CmDetectionParamType.CmDualWavelengthChannelEnd:
                        if (EndWavelength == null)
                            EndWavelength = (double?)parameterValue;
                        break;
                    case CmDetectionParamType.CmPeakPurityHighLimit:
                        if (Threshold == null)
                            Threshold = (double?)parameterValue;
                        break;
                    default:
                        throw new ArgumentOutOfRangeException("parameterType");
                }
            }
        }

        #endregion
    }

    #endregion
}
