/*
 * Turns one parsed Atlas workbook into a Chromeleon sequence. Convert runs the steps in a fixed
 * order. Injections are built from the sample rows first, and that fills shared maps of method
 * names and channel names. Processing methods and their components are built next from those maps.
 * Then each injection's channels are read to create signals, spectral fields, peaks, baselines and
 * calibration results, which are committed once per injection. Last, injection states are
 * adjusted, the other files in the workbook folder are attached, and the change history is written
 * to a temporary CSV that is attached too, with most single failures raised as import events.
 */
using Mivotor.Chromeleon.Common.DataTypes;
using Mivotor.Chromeleon.Data;
using Mivotor.Chromeleon.Data.Common;
using Mivotor.Chromeleon.DataPointTransformations;
using Mivotor.Chromeleon.Evaluation.ReportCategories.Imported;
using Mivotor.Chromeleon.RawData;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using Brimerel.DataImport.AtlasImportPlugin.RawData;
using Brimerel.DataImport.Utilities;
using Brimerel.ImportFramework.BaseImportFramework;
using Brimerel.ImportFramework.BaseImportFramework.Interfaces;
using Brimerel.ImportFramework.ImportedResultsFramework;
using Brimerel.Informatics.CDS.Processing.AtlasWorkbookData;
using Brimerel.Informatics.CDS.Processing.AtlasDataId;
using Brimerel.Informatics.CDS.Processing.ReadAtlasWorkbookData;
using Brimerel.Informatics.CDS.Processing.AtlasDataReaders;
using Brimerel.Informatics.CDS.Processing.CDSDataDefinitions;
using Brimerel.Informatics.CDS.Processing.CDSCurveFittingUtilities;
using AtlasComponentType = Brimerel.Informatics.CDS.Processing.CDSDataDefinitions.ComponentType;
using AtlasCurveFitType = Brimerel.Informatics.CDS.Processing.CDSCurveFittingUtilities.CurveFitType;
using ChromeleonComponentType = Mivotor.Chromeleon.Data.ComponentType;
using ChromeleonCurveFitType = Mivotor.Chromeleon.Data.CurveFitType;
using SampleData = Brimerel.Informatics.CDS.Processing.AtlasWorkbookData.SampleData;

namespace Brimerel.DataImport.AtlasImportPlugin
{
    /// <summary>
    /// All working state lives in instance maps that the Convert steps fill and then read from one
    /// another, and nothing in the class clears them. An instance therefore carries one workbook
    /// through one conversion.
    /// </summary>
    internal sealed class AtlasWorkbookConverter
    {
        #region Constructor

        /// <summary>
        /// Only stores the inputs and creates empty maps and a new Sequence; no workbook data is
        /// read until Convert. The three custom field lists are copied from the static ID arrays,
        /// so callers can add to or remove from VsamCustomFields, VcalCustomFields or
        /// ISTDCustomFields before Convert without touching the arrays shared by every instance.
        /// </summary>
        public AtlasWorkbookConverter(WorkbookData workbook, DataId dataId)
        {
            m_DataId = dataId;
            m_Workbook = workbook;
            m_CalibrationMethodNames = new Dictionary<IInjection, string>();
            m_IntegrationMethodNames = new Dictionary<IInjection, string>();
            m_StandardVolumes = new Dictionary<string, double>();
            m_ChannelNumberNames = new Dictionary<int, string>();
            m_VsamCustomFields = new List<string>(s_VsamCustomFieldColumnIDs);
            m_VcalCustomFields = new List<string>(s_VcalCustomFieldColumnIDs);
            m_ISTDCustomFields = new List<string>(s_ISTDCustomFieldColumnIDs);
            m_InjectionDataItems = new Dictionary<IInjection, InjectionData>();
            m_MethodDataItems = new Dictionary<IProcessingMethod, MethodData>();
            m_Sequence = new Sequence();

        }
        #endregion

        #region Public Properties

        /// <summary>
        /// Gets the collection of VSAM custom fields.
        /// </summary>
        public ICollection<string> VsamCustomFields
        {
            get { return m_VsamCustomFields; }
        }

        /// <summary>
        /// Gets the collection of VCAL custom fields.
        /// </summary>
        public ICollection<string> VcalCustomFields
        {
            get { return m_VcalCustomFields; }
        }

        /// <summary>
        /// Gets the collection of ISTD custom fields.
        /// </summary>
        public ICollection<string> ISTDCustomFields
        {
            get { return m_ISTDCustomFields; }
        }

        /// <summary>
        /// Path of the temporary CSV created by AttachChangeHistoryFile. It is null until Convert
        /// reaches that step, and stays null if Path.GetTempFileName fails. Nothing in this class
        /// deletes the file afterwards.
        /// </summary>
        public string ChangeHistoryTempFilename
        {
            get{ return m_ChangeHistoryTempFilename; }
        }
        #endregion

        #region Internal Methods

        /// <summary>
        /// Creates import objects from the converted Atlas data.
        /// </summary>
        /// <returns>The sequence.</returns>
        public ISequence Convert()
        {
            // Order matters here. CreateInjections fills the method name maps that
            // CreateProcessingMethods reads, and the channel name map that events and components
            // read. Channels come after the methods because calibration results read the
            // injection's processing method.
            CreateInjections();

            CreateProcessingMethods();

            // Only methods that CreateProcessingMethod found workbook data for are in
            // m_MethodDataItems, so a processing method name with no matching workbook method gets
            // no components.
            foreach (KeyValuePair<IProcessingMethod, MethodData> processingMethodItem in m_MethodDataItems)
            {
                IProcessingMethod processingMethod = processingMethodItem.Key;
                MethodData methodData = processingMethodItem.Value;

                CreateComponents(processingMethod, methodData);
            }

            foreach (KeyValuePair<IInjection, InjectionData> injectionItem in m_InjectionDataItems)
            {
                IInjection injection = injectionItem.Key;
                InjectionData injectionData = injectionItem.Value;

                // Each injection gets its own import interface, disposed by the using block. Every
                // channel and peak of that injection is written through it and committed once. A
                // failed commit is reported, and the loop goes on to the next injection.
                using (IInjectionImport importInjectionResults = injection.CreateImportInterface())
                {
                    CreateChannels(injection, injectionData, importInjectionResults);

                    try
                    {
                        importInjectionResults.Commit();
                    }
                    catch (Exception exc)
                    {
                        ImportHelper.RaiseImportEvent(this, ImportEventArgs.ErrorOccurred(exc));
                    }
                }
            }

            // This must run after the channel loop, because CreateChannels sets InjectTime and the
            // state adjustment reads it.
            SanitiseInjectionStates();
            LoadAttachments();

            try
            {
                // Temp file and CSV write failures come out of AttachChangeHistoryFile as wrapped
                // exceptions. They are reported here, so the sequence is still returned without
                // the history file.
                AttachChangeHistoryFile();
            }
            catch (Exception exc)
            {
                ImportHelper.RaiseImportEvent(this, ImportEventArgs.ErrorOccurred(exc));
            }

            return m_Sequence;
        }

        private void LoadAttachments()
        {
            // Attaches every other top-level file of the workbook folder to the sequence. A file
            // is skipped when its name contains the data file pattern anywhere, since the regex is
            // not anchored: both "12345678.A01" and "x12345678.B22.bak" are skipped. A file is
            // also skipped when its extension is in s_ExcludeExtensions, compared
            // case-insensitively, so ".MTH" is excluded as well.
            string workBookFolder = m_DataId.WorkbookFolder;
            var existingFiles = Directory.GetFiles(workBookFolder);

            Regex dataFile = new Regex(DataFilePattern);
            foreach (string path in existingFiles)
            {
                string filename = Path.GetFileName(path);
                if (dataFile.IsMatch(filename))
                    continue;
                var extension = Path.GetExtension(path);
                if (extension == null || s_ExcludeExtensions.Contains(extension, StringComparer.InvariantCultureIgnoreCase))
                    continue;

                FileInfo fileInfo = new FileInfo(path);
                IAssociatedFile assocFile = new AssociatedFile(fileInfo, false);
                m_Sequence.AssociatedFiles.Add(assocFile);
            }
        }

        private void CreateInjections()
        {
            // Custom field definitions for the VSAM columns and the ISTD concentration columns are
            // both created on the injection list from the VSAM table, before any injection exists.
            // PopulateCustomFields below can then fill them for each injection.
            CustomFieldGenerator.CreateCustomFields<cfs_vsam_data>(m_Sequence.Injections.CustomFields, m_Workbook, VsamTableId, m_VsamCustomFields);
            CustomFieldGenerator.CreateCustomFields<cfs_vsam_data>(m_Sequence.Injections.CustomFields, m_Workbook, VsamTableId, m_ISTDCustomFields);

            SampleData[] sampleDataEntries = m_Workbook.SampleDataEntries;
            // Counts the samples that have at least one injection. Every injection of one sample
            // shares the number, so the third such sample gives "03" to each of its injections. A
            // sample with no injections does not advance the count.
            int replicateNumber = 0;
            foreach (SampleData sampleDataEntry in sampleDataEntries)
            {
                InjectionData[] injectionDataEntries = sampleDataEntry.InjectionDataEntries;
                if (injectionDataEntries.Length > 0)
                {
                    replicateNumber++;
                }

                foreach (InjectionData injectionData in injectionDataEntries)
                {
                    cfs_inj_data injectionInfo = injectionData.InjEntries;

                    // The sample's VSAM entries are shared by all of its injections. The injection
                    // number is therefore set on them each time, before their values are copied
                    // into this injection.
                    sampleDataEntry.VsamEntries.SetSamInjNo(injectionInfo.sam_inj_no);
                    string sampleName = GetSampleName(injectionInfo);
                    IInjection injection = new Injection(sampleName, m_Sequence);

                    CustomFieldGenerator.PopulateCustomFields(injection.CustomFieldValues, sampleDataEntry.VsamEntries);

                    // GetSampleType maps calibration standards, unknowns and QC samples; any other
                    // Atlas type becomes Unknown. Only standards get a concentration level, taken
                    // from std_id.
                    injection.Type.Value = GetSampleType(injectionInfo.sam_type);
                    if (injection.Type.Value == (int)SampleType.Standard)
                    {
                        injection.ConcentrationLevel.Value = injectionInfo.std_id;
                    }

                    injection.Position.Value = injectionInfo.bot_id;

                    var injectVolume = injectionInfo.inj_vol.FromMilliLiterToMicroLiters();
                    injection.InjectVolume.Value = injectVolume;
                    // GetInjectionStatus throws ArgumentOutOfRangeException for any state other
                    // than acquired, rejected, stopped or incomplete. Nothing in Convert catches
                    // it around this call, so such a row ends the conversion.
                    injection.Status.Value = GetInjectionStatus(injectionInfo.acq_status);
                    // For aborted vials, use the channel acquisition status to determine
                    // the injection status.
                    if (injectionInfo.acq_status == AcquisitionState.Incomplete)
                    {
                        // Only the first INJST row that matches both the sample number and the
                        // injection number is used. If its channel status string contains "1", the
                        // injection counts as rejected; otherwise that row's own state decides.
                        // Rejected, stopped and incomplete all give Interrupted, so only an
                        // Acquired state in that row turns the injection into Finished.
                        cfs_injst_data[] injstEntires = m_Workbook.InjstEntries;
                        var filteredInjectionInfo =
                            injstEntires.Where(injstEntry => injstEntry.sam_no == injectionInfo.sam_no 
                                                            && injstEntry.sam_inj_no == injectionInfo.sam_inj_no).ToArray();
                        if (filteredInjectionInfo.Any())
                        {
                            injection.Status.Value = GetInjectionStatus(
                                filteredInjectionInfo[0].chan_acq_status.Contains("1") ?
                                AcquisitionState.Rejected : filteredInjectionInfo[0].acq_status);
                        }
                    }

                    // A dilution factor of exactly 0 is replaced by 1; any other value, negative
                    // ones included, is kept.
                    var dilutionFactor = injectionInfo.dilution_factor.Equals(0) ? 1 : injectionInfo.dilution_factor;
                    injection.DilutionFactor.Value = dilutionFactor;

                    if (injectionDataEntries.Length > 0)
                    {
                        injection.ReplicateId.Value = replicateNumber.ToString("d2");
                    }

                    // Only the first standard injection seen for each std_id records its inject
                    // volume. Later injections at the same level keep the earlier value.
                    if (injection.Type.Value == (int)SampleType.Standard)
                    {
                        injection.ConcentrationLevel.Value = injectionInfo.std_id;
                        if (!m_StandardVolumes.ContainsKey(injectionInfo.std_id))
                        {
                            m_StandardVolumes[injectionInfo.std_id] = (double)injection.InjectVolume;
                        }
                    }

                    // An empty or null calibration or integration method id falls back to mth_id.
                    // For example, calib_mth_id "" with mth_id "M1" gives "M1". The two names
                    // later form the processing method key "integration:calibration".
                    string calibrationMethodName = string.IsNullOrEmpty(injectionInfo.calib_mth_id) ? injectionInfo.mth_id : injectionInfo.calib_mth_id;
                    string integrationMethodName = string.IsNullOrEmpty(injectionInfo.integ_mth_id) ? injectionInfo.mth_id : injectionInfo.integ_mth_id;

                    // Dictionary.Add throws on a duplicate key, so each injection object must be
                    // new. All three maps are keyed by the same injection objects.
                    m_CalibrationMethodNames.Add(injection, calibrationMethodName);
                    m_IntegrationMethodNames.Add(injection, integrationMethodName);

                    m_InjectionDataItems.Add(injection, injectionData);

                    // Components and detection events are created before the channels, so the
                    // signal name of each channel number is recorded here. The first name seen for
                    // a channel number is kept for the whole conversion.
                    foreach (ChannelData channelData in injectionData.ChannelDataEntries)
                    {
                        cfs_channel_data channelEntry = channelData.ChannelEntries;
                        if (!m_ChannelNumberNames.ContainsKey(channelEntry.channel_no))
                        {
                            // A null channel name falls back to "Signal", and the name is
                            // sanitised as a signal item name before it is stored.
                            m_ChannelNumberNames.Add(channelEntry.channel_no, DataItemArgumentTester.SanitiseItemName(channelEntry.channel_name ?? "Signal", ItemTypeId.Signal, Properties.Resources.AtlasImportPlugin_NameSeparator));
                        }
                    }
                }
            }
        }

        // Chromeleon needs the last injection state in the sequence to be either of
        // "completed", "stopped", "inactive" or "no data".
        // Otherwise it will show the injection icon as "running" (greenish) in the sequence.
        private void SanitiseInjectionStates()
        {
            // Walks the injections from last to first, while lastStatus holds the status of the
            // nearest later injection that has one. An Interrupted injection becomes Finished when
            // that later injection finished, or when it has a real inject time. For example,
            // [Interrupted, Finished, Interrupted with no time] becomes [Finished, Finished,
            // Interrupted].
            int injectionCount = m_Sequence.Injections.Count;
            // Starting at Interrupted means the last injection of the sequence is only promoted
            // when it has its own inject time.
            InjectionStatus lastStatus = InjectionStatus.Interrupted;
            for (int i = injectionCount - 1; i >= 0; i--)
            {
                var status = m_Sequence.Injections[i].Status.Value;
                if (status.HasValue)
                {
                    // an incomplete injection is marked as acquired if a subsequent injection
                    // was acquired or if it has an injection time
                    if (status.Value == (double)InjectionStatus.Interrupted)
                    {
                        // An inject time counts only when it is set and is not
                        // DateTimeOffset.MinValue.
                        if (lastStatus == InjectionStatus.Finished
                            || (m_Sequence.Injections[i].InjectTime.Value != null
                                && m_Sequence.Injections[i].InjectTime.Value != DateTimeOffset.MinValue))
                        {
                            m_Sequence.Injections[i].Status.Value = (double)InjectionStatus.Finished;
                        }
                    }

                    // reset status to track the last acquired injection in the sequence
                    status = m_Sequence.Injections[i].Status.Value;
                    // The status is read again after a possible promotion, so the promotion
                    // spreads backwards. For example, [Interrupted, Interrupted with a time] turns
                    // both into Finished.
                    if (status.HasValue)
                    {
                        lastStatus = (InjectionStatus)status.Value;
                    }
                }
            }
        }

        private static string GetSampleName(cfs_inj_data injectionInfo)
        {
            // Uses sam_name, else sam_id, else a resource-formatted name from the sample number.
            // It then appends the resource-formatted injection number after " - ". Sample "Blank",
            // injection 2 gives "Blank - " followed by the suffix for 2.
            string sampleName = injectionInfo.sam_name;
            int sampleNumber = injectionInfo.sam_no;
            int injectionNumber = injectionInfo.sam_inj_no;

            string unformattedSampleName = string.IsNullOrEmpty(sampleName) ? injectionInfo.sam_id : sampleName;
            if (string.IsNullOrEmpty(unformattedSampleName))
            {
                unformattedSampleName = string.Format(Properties.Resources.SampleFormatString, sampleNumber);
            }

            string injectionSuffix = string.Format(Properties.Resources.InjectionFormatString, injectionNumber);

            string injectionName = string.Format("{0} - {1}", unformattedSampleName, injectionSuffix);
            return injectionName;
        }

        /// <summary>
        /// Creates the Chromeleon signals and spectral fields for the given injection.
        /// </summary>
        /// <param name="injection">the injection</param>
        /// <param name="injectionData">injection data</param>
        /// <param name="injectionResults">the injection import interface</param>
        private void CreateChannels(IInjection injection, InjectionData injectionData, IInjectionImport injectionResults)
        {
            // InjectTime is taken from the first IIF entry with a non-zero acquisition time,
            // across all channels in order. Later channels and entries do not overwrite it.
            bool setAcqTime = false;

            // Runs before any channel is read, so every channel entry handed to the raw file
            // opening already carries its adjusted provider_no.
            SanityCheckVirtualChannels(injectionData);
            foreach (ChannelData channelData in injectionData.ChannelDataEntries)
            {
                try
                {
                    // A channel whose reader helper is not a ReadChannelData is skipped. The
                    // finally block still clears its peak and raw entries.
                    ReadChannelData reader = channelData.ReaderHelper as ReadChannelData;
                    if (reader == null)
                    {
                        continue;
                    }

                    try
                    {
                        reader.ReadAllData();
                    }
                    catch (FormatException fe)
                    {
                        // raw data unsuitable, which we should not handle as critical exception: inform the user and continue
                        ImportHelper.RaiseImportEvent(this, ImportEventArgs.ErrorOccurred(fe));
                        continue;
                    }

                    foreach (WorkbookRawData rawData in reader.CD.RawDataEntries)
                    {
                        // A null entry in RawDataEntries is reported as an unsupported format and
                        // skipped. The channel's other raw entries are still processed.
                        if (rawData == null)
                        {
                            ImportHelper.RaiseImportEvent(
                                this,
                                ImportEventArgs.ErrorOccurred(
                                    new FormatException(Properties.Resources.RawDataFormatNotSupported)
                                )
                            );
                            continue;
                        }

                        foreach (cfs_iif_data iifData in rawData.IifEntries)
                        {
                            if (!setAcqTime && iifData.AcquisitionTime != 0)
                            {
                                UnixDateTime unixTime = (UnixDateTime)iifData.AcquisitionTime; // Convert from double to UnixDateTime
                                injection.InjectTime.Value = unixTime.DateTime;
                                setAcqTime = true;
                            }

                            cfs_inj_data injectionEntry = injectionData.InjEntries;
                            cfs_channel_data channelEntry = channelData.ChannelEntries;

                            Raw2DBase raw2D;
                            Raw3DBase raw3D;
                            // Opening may give a 2D signal, 3D spectral data, or both, and each is
                            // handled on its own. When it returns false, this IIF entry produces
                            // nothing.
                            if (RawHelper.TryOpenRawDataFile(m_DataId.WorkbookFolder, injectionEntry.sam_no, injectionEntry.sam_inj_no, channelEntry, iifData, out raw2D, out raw3D))
                            {
                                if (raw2D != null)
                                {
                                    var signalMetadata = raw2D.GetMetadata(channelData, iifData) as SignalMetadata;
                                    DataPointList dataPointList = new DataPointList(raw2D);
                                    var nsr = new NativeSignalReader(dataPointList, signalMetadata);
                                    ISignal signal = new Signal(nsr, injection);

                                    // A channel number first seen here is recorded under the
                                    // signal's own name. Components and detection events were
                                    // built before this point, so a name added here does not reach
                                    // them.
                                    if (!m_ChannelNumberNames.ContainsKey(channelEntry.channel_no))
                                    {
                                        m_ChannelNumberNames.Add(channelEntry.channel_no, signal.Name);
                                    }

                                    // CreatePeaks runs once for each signal opened, so a channel
                                    // with several IIF entries creates peaks for each of them.
                                    CreatePeaks(reader, signal, dataPointList, channelEntry.channel_no, injectionResults);
                                }

                                if (raw3D != null)
                                {
                                    var spectralFieldMetadata = raw3D.GetMetadata(channelData);
                                    var commonMinimumTypeVersion = DataItem.CommonMinimumTypeVersion;
                                    // The writer collects every spectrum of the 3D data, one
                                    // DataPointList per spectrum, before the SpectralField is
                                    // created on the injection.
                                    var spectralFieldWriter = new SpectralFieldWriter(spectralFieldMetadata, commonMinimumTypeVersion, null);

                                    foreach (Raw2DBase rawSpectrum in raw3D)
                                    {
                                        var dataPoints = new DataPointList(rawSpectrum);
                                        var spectrumMetadata = rawSpectrum.GetMetadata() as SpectrumMetadata;
                                        spectralFieldWriter.AppendSpectrum(dataPoints, spectrumMetadata);
                                    }

                                    new SpectralField(spectralFieldWriter, injection);
                                }
                            }
                        }
                    }

                    // Cleanup is reached only when the whole channel was handled without an
                    // exception; a FormatException from ReadAllData skips it too. Any other
                    // failure is reported by the catch, and the loop moves on to the next channel.
                    reader.Cleanup();
                }
                catch (Exception exc)
                {
                    ImportHelper.RaiseImportEvent(this, ImportEventArgs.ErrorOccurred(exc));
                }
                finally
                {
                    // Dropping the peak results and raw data after each channel frees them whether
                    // the channel succeeded, was skipped or failed.
                    channelData.PeakResultsDataEntries = null;
                    channelData.RawDataEntries = null;
                }
            }
        }

        /// <summary>
        /// Sets the provider_no field of virtual channels to the provider of their base channel
        /// </summary>
        private void SanityCheckVirtualChannels(InjectionData injectionData)
        {
            // A channel whose base_channel differs from its own channel_no takes the provider_no
            // of the entry whose channel_no equals that base. For example, channel 3 with base 1
            // copies channel 1's provider. If no such entry exists, FirstOrDefault yields the
            // default value of provider_no's type. The workbook entries are changed in place.
            foreach (ChannelData channel in injectionData.ChannelDataEntries)
            {
                if (channel.ChannelEntries.base_channel != channel.ChannelEntries.channel_no)
                {
                    var baseChannel =
                        injectionData.ChannelDataEntries.Where(
                            entry => entry.ChannelEntries.channel_no == channel.ChannelEntries.base_channel)
                            .Select(entry => entry.ChannelEntries.provider_no)
                            .FirstOrDefault();
                    channel.ChannelEntries.provider_no = baseChannel;
                }
            }
        }

        private DataPoint GetNearestDataPoint(DataPointList dataPointList, double xTime)
        {
            // Returns the stored point whose X is nearest to the given time. Callers pass times
            // already converted with FromSecondsToMinutes, and several of them then overwrite Y
            // with the workbook's baseline or apex heights.
            int ind = dataPointList.IndexOfNearestPointAlongX(xTime);
            return dataPointList[ind];
        }

        /// <summary>
        /// Raw Data cannot be extended with CustomMetadata in the Import framework, since
        /// the peakResultsDataEntry is needed to create this data.
        /// </summary>
        /// <param name="reader">the workbook data reader</param>
        /// <param name="signal">the signal for which the peaks need to be created</param>
        /// <param name="dataPointList">the raw data points on the signal</param>
        /// <param name="channelNo">the channel number</param>
        /// <param name="injectionResults">The injection results.</param>
        private void CreatePeaks(ReadChannelData reader, ISignal signal, DataPointList dataPointList, int channelNo, IInjectionImport injectionResults)
        {
            // Peaks need exactly one peak results entry for the channel. With none or with
            // several, the signal gets no chromatogram result set at all.
            if (reader.CD.PeakResultsDataEntries == null || reader.CD.PeakResultsDataEntries.Length != 1)
                return;
            var peakResultsDataEntry = reader.CD.PeakResultsDataEntries[0];
            // All results for this signal go into one result set tagged "ATLAS". Calibration
            // results are added first, so calResMap can give every peak and group its calibration
            // key.
            using (IChromatogramImport chromatogramImport = injectionResults.CreateChromatogramResultSet(signal.Chromatogram, "ATLAS"))
            {
                var calResMap = AddChromCalibrationCurveResults(reader, chromatogramImport, signal, channelNo);

                // The metadata describing every additional value container is registered before
                // any peak writes values into those containers.
                IAdditionalValueMetaDataCollection metaData = chromatogramImport.AdditionalValueMetaData;
                AddPeakTableMetadata(metaData);
                AddCalibrationTableMetadata(metaData);
                AddLibrarySearchResultMetadata(metaData);
                // Every peak group is offered a baseline; AddBaselineEntry keeps only groups that
                // no other group encloses.
                foreach (cfs_pkg_data pkgEntry in peakResultsDataEntry.PkgEntries)
                {
                    AddBaselineEntry(dataPointList, chromatogramImport, peakResultsDataEntry, pkgEntry);
                }

                // The sum feeds both relative area values of each peak. Areas 30 and 90 give 25%
                // and 75%. With a total of 0, the double division gives NaN or infinity.
                var totalArea = peakResultsDataEntry.PkEntries.Sum(peak => peak.area);
                foreach (cfs_pk_data peak in peakResultsDataEntry.PkEntries)
                {
                    // Peak start and end snap to the nearest data points in time, and their Y
                    // becomes the workbook's baseline height. The peak outline therefore follows
                    // the Atlas baseline, not the signal.
                    DataPoint start = GetNearestDataPoint(dataPointList, peak.pk_left_x.FromSecondsToMinutes());
                    start.Y = peak.base_left_y;
                    DataPoint end = GetNearestDataPoint(dataPointList, peak.pk_right_x.FromSecondsToMinutes());
                    end.Y = peak.base_right_y;

                    var pkdes = chromatogramImport.CreatePeakDescription(start, end);

                    SetBasicPeakProperties(dataPointList, chromatogramImport, peak, pkdes, peakResultsDataEntry);

                    AddAdditionalPeakProperties(peak, peakResultsDataEntry, (IAdditionalValueCollection)pkdes);

                    //only for legacy reports, should not be used for new reports since it's duplicated data
                    AddNumericAdditionalValue((IAdditionalValueCollection)pkdes, ImportCategory.PeakResult, BaseImportSupport.BuildName("rel_area", "total"), peak.area / totalArea * 100.0);

                    //only for legacy reports, should not be used for new reports since it's duplicated data
                    AddNumericAdditionalValue((IAdditionalValueCollection)pkdes, ImportCategory.PeakResult, AreaPc, peak.area / totalArea * 100.0);

                    //library search results
                    AddAdditionalLibrarySearchResults(pkdes, peakResultsDataEntry, peak);

                    string foundLegacyCalResultFormat;
                    // TryGetValue leaves null when the peak name has no calibration result, so
                    // such a peak gets a null CalibrationReference.
                    calResMap.TryGetValue(peak.pk_name, out foundLegacyCalResultFormat);
                    pkdes.CalibrationReference = foundLegacyCalResultFormat;
                    chromatogramImport.AddPeak(pkdes);
                }

                foreach (cfs_gidg_data groupIdentification in peakResultsDataEntry.GidgEntries)
                {
                    //this calibration reference must be the same as 
                    // the calibration reference of its member peaks as defined in AddChromCalibrationCurveResults()
                    string foundLegacyCalResultFormat;
                    calResMap.TryGetValue(groupIdentification.GpName, out foundLegacyCalResultFormat);
                    chromatogramImport.AddGroup(groupIdentification.GpName, foundLegacyCalResultFormat);
                }

                //create a dummy group for all the (possibly all the peaks) unidentified peaks that are not part of a GIDG.
                string foundCalResultFormat;
                // The unidentified group gets the calibration key stored under UnidentifiedString.
                // That key exists only if AddChromCalibrationCurveResults made a result for an
                // SQCalc entry of that name.
                calResMap.TryGetValue(UnidentifiedString, out foundCalResultFormat);
                chromatogramImport.AddGroup(UnidentifiedString, foundCalResultFormat);

                try
                {
                    // A failed commit of this signal's result set is reported, and the caller goes
                    // on with the next raw entry.
                    chromatogramImport.Commit();
                }
                catch (Exception exc)
                {
                    ImportHelper.RaiseImportEvent(this, ImportEventArgs.ErrorOccurred(exc));
                }
            }
        }

        private void FindBaselineStartEndValues(DataPointList dataPointList, cfs_pkg_data peakGroup,
            IEnumerable<cfs_ppa3_data> ppaActions, out DataPoint endPoint, out DataPoint startPoint)
        {
            // The out parameters are declared end first, start second, and callers pass their
            // arguments in that order. The group's left and right edges snap to the nearest data
            // points and take the workbook's group heights, with times converted from seconds
            // first.
            startPoint = GetNearestDataPoint(dataPointList, peakGroup.gp_left_x.FromSecondsToMinutes());
            endPoint = GetNearestDataPoint(dataPointList, peakGroup.gp_right_x.FromSecondsToMinutes());
            startPoint.Y = peakGroup.gp_left_y;
            endPoint.Y = peakGroup.gp_right_y;

            // Selects manual edit records that add or edit a peak without snapping to data, and
            // whose start or end matches this group's edge to within 1e-6.
            var suppa3 =
                ppaActions.Where(
                    suppa3Entry => Math.Abs(suppa3Entry.start_x - peakGroup.gp_left_x) < 1e-6 || 
                     Math.Abs(suppa3Entry.end_x - peakGroup.gp_right_x) < 1e-6)
                          .Where(suppa3Entry => suppa3Entry.act == ManualEditAction.AddPeak ||
                                                suppa3Entry.act == ManualEditAction.EditPeak)
                          .Where(suppa3Entry => suppa3Entry.snap_to_data == SnapToData.NoSnapToData)
                          .ToArray();
            if (suppa3.Any())
            {
                startPoint.Y = peakGroup.gp_left_y;
                endPoint.Y = peakGroup.gp_right_y;
            }
        }

        private void CreateProcessingMethods()
        {
            // One processing method is made for each distinct "integration:calibration" pair and
            // shared by all injections using it; for example, "I1" and "C2" form "I1:C2". A pair
            // with no matching workbook method gives null. That null is cached as well, so every
            // injection with that pair is assigned a null processing method.
            IInjectionList injectionList = m_Sequence.Injections;

            IDictionary<string, IProcessingMethod> processingMethods = new Dictionary<string, IProcessingMethod>();
            foreach (IInjection injection in injectionList)
            {
                string calibrationMethodName;
                string integrationMethodName;
                if (m_CalibrationMethodNames.TryGetValue(injection, out calibrationMethodName) && m_IntegrationMethodNames.TryGetValue(injection, out integrationMethodName))
                {
                    string processingMethodName = string.Format(ProcessingMethodNameFormat, integrationMethodName, calibrationMethodName);

                    IProcessingMethod processingMethod;
                    if (!processingMethods.TryGetValue(processingMethodName, out processingMethod))
                    {
                        processingMethod = CreateProcessingMethod(processingMethodName, integrationMethodName, calibrationMethodName);
                        processingMethods.Add(processingMethodName, processingMethod);
                    }

                    injection.ProcessingMethod = processingMethod;
                }
            }
        }

        private IProcessingMethod CreateProcessingMethod(string processingMethodName, string integrationMethodName,
            string calibrationMethodName)
        {
            // Finds the workbook method whose name splits on "|||" into exactly two non-empty
            // parts, where the first part starts with "Alias::". The first part with "Alias::"
            // removed must equal the requested name. "Alias::I1:C2|||X" gives alias "I1:C2" and
            // matches "I1:C2". The first match wins.
            MethodData[] methodDataEntries = m_Workbook.MethodDataEntries;
            MethodData mthData =
                methodDataEntries.Select(
                    method =>
                        new
                        {
                            Method = method,
                            MethodName = method.MethodName,
                            MethodNameParts = method.MethodName.Split(new string[] {MethodNameSeparator},
                                StringSplitOptions.RemoveEmptyEntries)
                        })
                    .Where(c => c.MethodNameParts.Length == 2)
                    .Where(c => c.MethodNameParts[0].StartsWith(AliasPrefix, StringComparison.InvariantCulture))
                    .Select(c => new {Alias = c.MethodNameParts[0].Replace(AliasPrefix, string.Empty), c})
                    .Where(c => c.Alias.Equals(processingMethodName))
                    .Select(c => c.c.Method).FirstOrDefault();

            IProcessingMethod processingMethod = null;
            // With no matching method, null is returned and nothing is registered, so no
            // components or events are built for that name.
            if (mthData != null)
            {
                // The item name is sanitised, while the Title keeps the raw integration and
                // calibration names.
                string sanitisedProcessingMethodName = DataItemArgumentTester.SanitiseItemName(processingMethodName, ItemTypeId.ProcessingMethod, Properties.Resources.AtlasImportPlugin_NameSeparator);
                processingMethod = new ProcessingMethod(sanitisedProcessingMethodName, m_Sequence);

                processingMethod.Title.Value = string.Format(Properties.Resources.ProcessingMethodComment, integrationMethodName, calibrationMethodName);

                // One concentration level is made per standard entry, with name and short name
                // both set to std_id. CreateComponents later looks levels up by that short name to
                // store CALS concentrations.
                foreach (cfs_std_data stdDataEntry in mthData.StdEntries)
                {
                    string concentrationLevelName = stdDataEntry.std_id;
                    processingMethod.Components.ConcentrationLevelCollection.Add(concentrationLevelName, concentrationLevelName);
                }

                // Registers the method for CreateComponents, which Convert calls for each entry in
                // this map.
                m_MethodDataItems[processingMethod] = mthData;

                // SMARTDETECTION Peak Cutting
                processingMethod.DetectionAlgorithm = DetectionAlgorithmMode.Smart;
                // Each interval group identification becomes a pair of peak group start and end
                // cuts, converted from seconds to minutes. A group from 60 to 90 s gives cuts at 1
                // and 1.5 min. Other group types add no settings.
                foreach (cfs_gidm_data groupIdentification in mthData.GidmEntries)
                {
                    if (groupIdentification.gp_type == GroupIdentType.Interval)
                    {
                        ISmartDetectionSetting startCut = new SmartDetectionSetting();
                        startCut.ParameterName = SmartDetectionParameterName.PeakGroupStart;
                        startCut.RetentionTime.Value = groupIdentification.start.FromSecondsToMinutes();
                        startCut.ParameterValue.Value = 1;

                        ISmartDetectionSetting endCut = new SmartDetectionSetting();
                        endCut.ParameterName = SmartDetectionParameterName.PeakGroupEnd;
                        endCut.RetentionTime.Value = groupIdentification.end.FromSecondsToMinutes();
                        endCut.ParameterValue.Value = 1;

                        processingMethod.SmartDetection.SmartDetectionSettings.Add(startCut);
                        processingMethod.SmartDetection.SmartDetectionSettings.Add(endCut);
                    }
                }

                // SMARTDETECTION VARIOUS TIMED INTEGRATION COMMANDS
                // must be called before the VTIE (timed integration events) are called
                foreach (cfs_vtic_data vticEntry in mthData.VticEntries)
                {
                    // Each VTIC flag or positive limit becomes an event at retention time 0, so it
                    // applies from the start of the run. A limit of 0 or less adds nothing.
                    int channelNumber = vticEntry.channel_no;

                    if (vticEntry.suppress != IntegrationSuppress.None)
                    {
                        AddEvent(processingMethod, channelNumber, 0, IntegrationEventType.SuppressIntegration, IntegrationEventState.On);
                    }

                    if (vticEntry.negative)
                    {
                        AddEvent(processingMethod, channelNumber, 0, IntegrationEventType.EnablePeakDetectionForNegativePeak, IntegrationEventState.On);
                    }

                    if (vticEntry.reject_area > 0)
                    {
                        AddEvent(processingMethod, channelNumber, 0, IntegrationEventType.AreaRejectionLimit, IntegrationEventState.On, vticEntry.reject_area);
                    }

                    if (vticEntry.reject_hght > 0)
                    {
                        AddEvent(processingMethod, channelNumber, 0, IntegrationEventType.HeightRejectionLimit, IntegrationEventState.On, vticEntry.reject_hght);
                    }

                    if (vticEntry.reject_width > 0)
                    {
                        AddEvent(processingMethod, channelNumber, 0, IntegrationEventType.WidthRejectionLimit, IntegrationEventState.On, vticEntry.reject_width);
                    }
                }

                // Timed events keep their own time, state and value. Event types other than the
                // five that CreateEvent maps are dropped.
                foreach (cfs_vtie_data vtieEntry in mthData.VtieEntries)
                {
                    AddEvent(processingMethod, vtieEntry.channel_no, vtieEntry.tie_time, vtieEntry.tie_event, vtieEntry.tie_state, vtieEntry.tie_value);
                }
            }

            return processingMethod;
        }

        private void AddEvent(IProcessingMethod processingMethod, int channelNumber, double retentionTime,
            IntegrationEventType eventType, IntegrationEventState state, double value = 0.0)
        {
            // The channel name is looked up in m_ChannelNumberNames, which CreateInjections
            // filled. An unknown channel number leaves the setting without a channel.
            var smartDetSetting = CreateEvent(retentionTime, eventType, state, value);
            if (smartDetSetting != null)
            {
                string createChannelName;
                if (m_ChannelNumberNames.TryGetValue(channelNumber, out createChannelName))
                {
                    smartDetSetting.Channel.Value = createChannelName;
                }
                processingMethod.SmartDetection.SmartDetectionSettings.Add(smartDetSetting);
            }
        }

        private ISmartDetectionSetting CreateEvent(double retentionTime, IntegrationEventType eventType, 
            IntegrationEventState state, double value)
        {
            // Converts the event time from seconds to minutes. Any state other than Off counts as
            // On.
            var eventDescription = new SmartDetectionSetting();
            eventDescription.RetentionTime.Value = retentionTime.FromSecondsToMinutes();
            DetectionParameterOnOff stateValue = state == IntegrationEventState.Off
                ? DetectionParameterOnOff.Off
                : DetectionParameterOnOff.On;

            switch (eventType)
            {
                case IntegrationEventType.SuppressIntegration:
                    eventDescription.ParameterName = SmartDetectionParameterName.InhibitIntegration;
                    // On/off parameters store the state as 0 or 1 through the enum cast, and the
                    // value argument is ignored.
                    eventDescription.ParameterValue.Value = (int) stateValue;
                    break;
                case IntegrationEventType.EnablePeakDetectionForNegativePeak:
                    eventDescription.ParameterName =
                        SmartDetectionParameterName.DetectNegativePeaks;
                    eventDescription.ParameterValue.Value = (int) stateValue;
                    break;
                case IntegrationEventType.AreaRejectionLimit:
                    eventDescription.ParameterName = SmartDetectionParameterName.MinimumArea;
                    // Rejection limits store the numeric value as their parameter, and the state
                    // argument is ignored.
                    eventDescription.ParameterValue.Value = value;
                    break;
                case IntegrationEventType.HeightRejectionLimit:
                    eventDescription.ParameterName = SmartDetectionParameterName.MinimumHeight;
                    eventDescription.ParameterValue.Value = value;
                    break;
                case IntegrationEventType.WidthRejectionLimit:
                    eventDescription.ParameterName = SmartDetectionParameterName.MinimumWidth;
                    eventDescription.ParameterValue.Value = value;
                    break;
                // Every other event type yields null, which AddEvent skips.
                default:
                    return null;
            }

            return eventDescription;
        }

        // -- Some notes about Atlas and its VCAL, CALC, and PIDP
        //
        // VCAL	1..n	VCAL : CALC is 1 : n so multiple VCAL records can point to the 
        //              same CALC record (multiple standards)
        //
        // PIDP	1..n	PIDP : CALC is 1 : n so multiple PIDP records can point to the same CALC
        //              record (multiple retention related records)
        void CreateComponents(IProcessingMethod processingMethod, MethodData methodData)
        {
            cfs_calc_data[] calibrationPeaks = methodData.CalcEntries;
            cfs_cals_data[] calStandardEntries = methodData.CalsEntries;
            cfs_pidp_data[] pidpEntries = methodData.PidpEntries;
            cfs_calm_data calMthEntry = methodData.CalmEntries;

            // Component custom field definitions come from the CALC table columns in
            // m_VcalCustomFields, and each component is filled from its CALC row.
            CustomFieldGenerator.CreateCustomFields<cfs_calc_data>(processingMethod.Components.CustomFieldCollection, m_Workbook, CalcTableId, m_VcalCustomFields);

            // Counts every standard injection in the whole sequence, not per method or per level.
            // Three standard injections at a single level still give 3, so the single-level rule
            // in SetCommonCalibrationPeakSettings does not apply.
            int numStandards = processingMethod.Sequence.Injections.Cast<IInjection>().Count(i => i.Type.Value == (double?)SampleType.Standard);
            // Internal standard components are added in a first pass, so non-ISTD components in
            // the second pass can find their ISTD by name.
            foreach (cfs_calc_data calibrationPeak in calibrationPeaks)
            {
                // Create Internal Standard Components
                if (calibrationPeak.is_istd)
                {
                    // AddNew's result is cast to IComponent, and a null result is skipped.
                    IComponent comp = processingMethod.Components.AddNew() as IComponent;
                    if (comp != null)
                    {
                        CustomFieldGenerator.PopulateCustomFields(comp.CustomFieldValues, calibrationPeak);

                        SetCommonCalibrationPeakSettings(comp, calibrationPeak, numStandards);

                        comp.StandardMethod.IsISTDComponent = true;
                        comp.StandardMethod.InternalStandardType = InternalStandardType.Internal;
                    }
                }
            }

            foreach (cfs_calc_data calibrationPeak in calibrationPeaks)
            {
                if (!calibrationPeak.is_istd)
                {
                    // A non-ISTD row of non-normal type becomes an unidentified peak group named
                    // after the peak, unless it is a calibration group, in which case it produces
                    // nothing.
                    if (calibrationPeak.comp_type != AtlasComponentType.Normal)
                    {
                        if (!calibrationPeak.is_calibration_group)
                        {
                            IUnidentifiedPeakGroup ipg = processingMethod.UnidentifiedPeakGroups.CreateUnidentifiedPeakGroup(calibrationPeak.pk_name);
                            processingMethod.UnidentifiedPeakGroups.Add(ipg);
                        }
                    }
                    else
                    {
                        // Non ISTD components
                        CreateNewNonIstdComponent(processingMethod, calMthEntry, numStandards, calibrationPeak);
                    }
                }
            }

            // Gets the list of Calibration Peaks processed for Relative RF method
            var calibrationPeaks_RRF = calibrationPeaks.Where(calibrationPeak => calibrationPeak.rf_mode == ResponseFactorMode.Using_Calculated_Relative_Response_Factor)
                    .SelectMany(calibrationPeak => processingMethod.Components, (calibrationPeak, component1) => new { calibrationPeak, component1 })
                    .Where(c => (string)c.component1.Name == c.calibrationPeak.pk_name)
                    .Select(c => new { c, c.calibrationPeak.named_pk_id })
                    .SelectMany(c => processingMethod.Components, (c, component2) => new { c, component2 })
                    .Where(c => (string)c.component2.Name == c.c.named_pk_id)
                    .Select(c => new { c.c.c.component1, component2 = c.component2, calibrationPeak = c.c.c.calibrationPeak });

            // The query pairs each component named after a row in relative response factor mode
            // with the component named by that row's named_pk_id. If either name has no component,
            // the row is left out; duplicate names give several pairs. For example, A with
            // named_pk_id "B" makes A use B's calibration, scaled by relat_factor.
            foreach (var currentPeak in calibrationPeaks_RRF)
            {
                try
                {
                    // Setting the mode can throw ArgumentException. The warning names both
                    // components, and the pair is skipped without setting a reference or factor.
                    currentPeak.component1.CalibrationType.Mode = CalibrationComputeMode.UseCalibrationOfOtherComponent;
                }
                catch (ArgumentException)
                {
                    //Cannot for type IsotopeLabeledStandardMethod. Isotope Labeled standards cannot be targetName peaks or calibrated relative to other peaks, skipping.
                    string warningMessage = string.Format(Properties.Resources.UnableToSetCalibComponent, currentPeak.component2.Name, currentPeak.component1.Name);
                    var importArgs = ImportEventArgs.GeneralWarning(warningMessage);
                    ImportHelper.RaiseImportEvent(this, importArgs);
                    continue;
                }
                currentPeak.component1.CalibrationType.CalibrationComponent = currentPeak.component2;
                currentPeak.component1.Factor.Value = currentPeak.calibrationPeak.relat_factor;
            }

            // Every component gets the same integration type, taken from the method-wide calm
            // entry's cal_base.
            foreach (IComponent comp in processingMethod.Components)
            {
                comp.Integration.Type = GetIntegrationType(calMthEntry.cal_base);

                // PIDP rows match on the exact peak name. When several rows match, each one
                // overwrites the settings of the one before.
                foreach (cfs_pidp_data pidpEntry in pidpEntries)
                {
                    if (string.Equals((string)comp.Name, pidpEntry.pk_name, StringComparison.InvariantCulture))
                    {
                        int channelNumber = pidpEntry.channel_no;
                        string sanitiseChannelNumber;
                        // The channel is set only when its number was recorded while the
                        // injections were built.
                        if (m_ChannelNumberNames.TryGetValue(channelNumber, out sanitiseChannelNumber))
                        {
                            comp.Channel.Value = sanitiseChannelNumber;
                        }

                        comp.Retention.Time.Value = pidpEntry.pk_max_x.FromSecondsToMinutes();
                        comp.Retention.Interpretation = RetentionInterpretation.Relative;

                        // The window uses the larger of the two one-sided widths, both converted
                        // from seconds. Minus 6 s and plus 12 s give 0.1 and 0.2 min, so the width
                        // is 0.2.
                        var lowerBound = pidpEntry.loc_win_minus.FromSecondsToMinutes();
                        var upperBound = pidpEntry.loc_win_plus.FromSecondsToMinutes();
                        var maxBound = Math.Max(lowerBound, upperBound);
                        comp.Window.Width.Value = maxBound;
                        comp.Window.Interpretation = WindowInterpretation.Relative;

                        comp.Window.ComponentMatch = GetComponentMatch(pidpEntry.pk_id_mode);

                        comp.Retention.IsReferenceComponent = pidpEntry.ref_pk;
                    }
                }

                // CALS must apply to use this loop, should not apply to Components that are not
                // calibration based
                foreach (cfs_cals_data calStdEntry in calStandardEntries)
                {
                    // CALS rows match on the exact peak name, and each sets the concentration of
                    // one standard level.
                    if (string.Equals((string)comp.Name, calStdEntry.pk_name, StringComparison.InvariantCulture))
                    {
                        string stdId = calStdEntry.std_id;
                        double conc = calStdEntry.conc;

                        comp.ConcentrationUnit.Value = "mg/ml"; // No unit available
                        ICustomFieldValue concentrationValue;
                        // The concentration is stored only when the component has a level with
                        // short name std_id, made from the method's standard entries. Otherwise
                        // conc is dropped, though the unit is still set.
                        if (comp.ConcentrationValues.TryGetByShortName(stdId, out concentrationValue))
                        {
                            ConcentrationLevelValue concentrationLevelValue = concentrationValue as ConcentrationLevelValue;
                            if (concentrationLevelValue != null)
                            {
                                var concentrationLevelNumericValue = concentrationLevelValue.Value as INumericValue;
                                if (concentrationLevelNumericValue != null)
                                {
                                    concentrationLevelNumericValue.Value = conc;
                                }
                            }
                        }
                    }
                }
            }
        }

        private static void CreateNewNonIstdComponent(IProcessingMethod processingMethod, cfs_calm_data calmEntry, int numStandards, cfs_calc_data calibrationPeak)
        {
            // AddNew's result is cast to IComponent, and a null result is skipped.
            IComponent comp = processingMethod.Components.AddNew() as IComponent;
            if (comp != null)
            {
                CustomFieldGenerator.PopulateCustomFields(comp.CustomFieldValues, calibrationPeak);
                SetCommonCalibrationPeakSettings(comp, calibrationPeak, numStandards);
                // The ISTD is the first component whose name equals istd_pk_name, or null if there
                // is none. The ISTD pass ran first, so all ISTDs are already in the list.
                comp.StandardMethod.AssociatedISTDComponent =
                    processingMethod.Components.Where(comp2 => (string)comp2.Name == calibrationPeak.istd_pk_name).FirstOrDefault();
                // Method type comes from the method-wide calm entry, so every non-ISTD component
                // of one method shares it.
                comp.StandardMethod.MethodType = GetStandardMethodType(calmEntry.cal_type);
            }
        }

        private static void SetCommonCalibrationPeakSettings(IComponent component, cfs_calc_data calcData, int calibrationCount)
        {
            // An empty or null peak name leaves the component's default name in place.
            if (!string.IsNullOrEmpty(calcData.pk_name))
            {
                component.Name.Value = calcData.pk_name;
            }

            // Every component built here is Normal; Atlas non-normal types are handled by the
            // caller as unidentified peak groups.
            component.ComponentType = ChromeleonComponentType.Normal;

            //Setting Group for Components
            component.Group.Value = calcData.gp_name;

            // If curve type is 'No Calibration'
            bool multiplelevels = calibrationCount > 1;
            // No Calibration sets only the compute mode; curve type, base function, weighting and
            // zero type are left untouched.
            if (calcData.curve_type == AtlasCurveFitType.NoCalibration)
            {
                component.CalibrationType.Mode = CalibrationComputeMode.NoCalibration;
            }
            else
            {
                // If the response factor/relative response factor options not used, set compute mode from this value
                if (calcData.rf_mode != ResponseFactorMode.Using_Calculated_Relative_Response_Factor)
                {
                    component.CalibrationType.Mode = CalibrationComputeMode.Automatic;
                }

                // The curve settings apply in relative response factor mode too, whose compute
                // mode is set later in CreateComponents. With a single standard injection,
                // multiplelevels is false, so the curve is forced through the origin even when
                // force_thro_origin is false.
                SetCurveFitType(calcData.curve_type, component);
                component.CalibrationType.BaseFunction = GetBaseFunction(calcData.x_trans);
                component.CalibrationType.Weight = GetCalibrationWeighting(calcData.weighting);
                // If force thro origin is selected, or there is a single level, force the curve through the origin
                component.CalibrationType.ZeroType = GetZeroType(calcData.force_thro_origin || !multiplelevels);
            }
        }

        private static StandardMethodType GetStandardMethodType(CalibrationTypeEnum calibrationTypeEnum)
        {
            // Any Atlas type not listed here gives External.
            switch (calibrationTypeEnum)
            {
                case CalibrationTypeEnum.External_Standard:
                    return StandardMethodType.External;
                case CalibrationTypeEnum.Internal_Standard:
                    return StandardMethodType.Internal;
                case CalibrationTypeEnum.Direct_Comparison:
                    return StandardMethodType.Internal; //must not be external (crashes Chromeleon if external)
                case CalibrationTypeEnum.Norm_2_100PC:
                    return StandardMethodType.Internal; //must not be external (crashes Chromeleon if external)
                default:
                    return StandardMethodType.External;
            }
        }

        private static CalibrationBaseFunction GetBaseFunction(TransformationType xTrans)
        {
            // Power and Exponential both give a logarithmic base function; every other
            // transformation, no transformation included, gives Identity.
            switch (xTrans)
            {
                case TransformationType.Power:
                    return CalibrationBaseFunction.Logarithmic;
                case TransformationType.Exponential:
                    // The logarithm of the response fitted to the amount: an exponential curve.
                    return CalibrationBaseFunction.Logarithmic;
                default:
                    return CalibrationBaseFunction.Identity;
            }
        }

        private static IntegrationType GetIntegrationType(CalibrationBaseEnum calibrationBaseEnum)
        {
            // Only Height gives height-based integration; every other base, listed or not, gives
            // Area.
            switch (calibrationBaseEnum)
            {
                case CalibrationBaseEnum.Height:
                    return IntegrationType.Height;
                case CalibrationBaseEnum.Area:
                    return IntegrationType.Area;
                case CalibrationBaseEnum.Escape:
                    return IntegrationType.Area;
                case CalibrationBaseEnum.Area_Or_Height:
                    //There is no need to have a use higher of both, so use Area
                    return IntegrationType.Area;
                default:
                    return IntegrationType.Area;
            }
        }

        private static CalibrationWeight GetCalibrationWeighting(WeightFormula weightFormula)
        {
            // Both x-based formulas weight by amount and both y-based ones by response. Any other
            // formula, equal weighting included, gives no weighting.
            switch (weightFormula)
            {
                case WeightFormula.x2:
                    return CalibrationWeight.OneOverSquaredAmount;
                case WeightFormula.xdotc:
                    return CalibrationWeight.OneOverAmount;
                case WeightFormula.y2:
                    return CalibrationWeight.OneOverSquaredResponse;
                case WeightFormula.ydotc:
                    return CalibrationWeight.OneOverResponse;
                default:
                    return CalibrationWeight.NoWeight;
            }
        }

        private static CalibrationZeroType GetZeroType(Boolean forceThroughOrigin)
        {
            // Used by SetCommonCalibrationPeakSettings; AddChromCalibrationCurveResults maps
            // force_thro_origin inline instead.
            if (forceThroughOrigin)
                return CalibrationZeroType.ForceThroughOrigin;

            return CalibrationZeroType.IgnoreOrigin;
        }

        private static ComponentMatch GetComponentMatch(IdentificationPeakIdMode identificationPeakIdMode)
        {
            // Nearest and Largest both become Nearest, and any unlisted mode becomes First.
            switch (identificationPeakIdMode)
            {
                case IdentificationPeakIdMode.NormalWindow:
                    return ComponentMatch.First;
                case IdentificationPeakIdMode.Anywhere:
                    return ComponentMatch.Any;
                case IdentificationPeakIdMode.Nearest:
                case IdentificationPeakIdMode.Largest:
                    return ComponentMatch.Nearest;
                default:
                    return ComponentMatch.First;
            }
        }

        private static double GetSampleType(GlobalSampleType sampleType)
        {
            // Returns a double because injection Type values are numeric. The callers compare the
            // result against (int)SampleType.Standard.
            switch (sampleType)
            {
                case GlobalSampleType.CallibrationStandard:
                    return (int)SampleType.Standard;
                case GlobalSampleType.Unknown:
                    return (int)SampleType.Unknown;
                case GlobalSampleType.QCSample:
                    return (int)SampleType.Qc;
                default:
                    return (int)SampleType.Unknown;
            }
        }

        private static double GetInjectionStatus(AcquisitionState acqStatus)
        {
            // Acquired gives Finished, and the three failed or partial states give Interrupted.
            // Any other state throws, which CreateInjections does not catch.
            switch (acqStatus)
            {
                case AcquisitionState.Acquired:
                    return (int)InjectionStatus.Finished;
                case AcquisitionState.Rejected:
                case AcquisitionState.Stopped:
                case AcquisitionState.Incomplete:
                    return (int)InjectionStatus.Interrupted;
                default:
                    throw new ArgumentOutOfRangeException(Properties.Resources.AtlasWorkbookConverter_GetInjectionStatusException);
            }
        }

        private static void SetCurveFitType(AtlasCurveFitType curveType, IComponent component)
        {
            // Only the Polynomial_Order_4, _5 and _6 types write PolynomOrder; every other type
            // leaves the order as the component had it.
            component.CalibrationType.CurveFitType = GetCurveFitType(curveType);

            switch (curveType)
            {
                case AtlasCurveFitType.Polynomial_Order_4:
                    component.CalibrationType.PolynomOrder.Value = 4;
                    break;
                case AtlasCurveFitType.Polynomial_Order_5:
                    component.CalibrationType.PolynomOrder.Value = 5;
                    break;
                case AtlasCurveFitType.Polynomial_Order_6:
                    component.CalibrationType.PolynomOrder.Value = 6;
                    break;
                default:
                    break;
            }
        }
        private static ChromeleonCurveFitType GetCurveFitType(AtlasCurveFitType curveType)
        {
            // Shared by component calibration settings and imported calibration results. LOQ gives
            // Quadratic, FourthOrder gives Polynomial, and any unlisted type gives Linear.
            switch (curveType)
            {
                case AtlasCurveFitType.Linear:
                    return ChromeleonCurveFitType.Linear;
                case AtlasCurveFitType.Quadratic:
                    return ChromeleonCurveFitType.Quadratic;
                case AtlasCurveFitType.Cubic:
                    return ChromeleonCurveFitType.Cubic;
                case AtlasCurveFitType.Polynomial_Order_4:
                case AtlasCurveFitType.Polynomial_Order_5:
                case AtlasCurveFitType.Polynomial_Order_6:
                    return ChromeleonCurveFitType.Polynomial;
                case AtlasCurveFitType.PointToPoint:
                    return ChromeleonCurveFitType.PointToPoint;
                case AtlasCurveFitType.LOQ:
                    return ChromeleonCurveFitType.Quadratic;
                case AtlasCurveFitType.FourthOrder:
                    return ChromeleonCurveFitType.Polynomial;
                default:
                    return ChromeleonCurveFitType.Linear;
            }
        }

        private void AddBaselineEntry(DataPointList dataPointList, IChromatogramImport chromImport, PeakResultsData peakResultsDataEntry,
                cfs_pkg_data peakGroup)
        {
            // Counts the groups that enclose this group, the group itself included. Count 1 means
            // no other group encloses it, so only the outermost groups get baselines. With groups
            // 1–10 and 2–5, group 2–5 counts 2 and is skipped, while 1–10 counts 1 and gets a
            // baseline. Two groups with identical edges both count 2 and get none.
            var bpLst =
                peakResultsDataEntry.PkgEntries.Where(
                    pkgentry => pkgentry.gp_left_x <= peakGroup.gp_left_x && pkgentry.gp_right_x >= peakGroup.gp_right_x)
                    .ToArray();
            if (bpLst.Count() == 1)
            {
                DataPoint leftPoint;
                DataPoint rightPoint;
                FindBaselineStartEndValues(dataPointList, peakGroup, peakResultsDataEntry.SUPpa3Entries, out rightPoint, out leftPoint);
                chromImport.AddBaseline(leftPoint, rightPoint);
            }
        }

        private static void AddAdditionalLibrarySearchResults(IImportedPeakDescription pkdes, PeakResultsData peakResultsDataEntry, cfs_pk_data peak)
        {
            // Keeps at most the three hits for this peak with the best hit quality, numbered "1"
            // to "3" in descending order. A peak with no hits gets no library data.
            var libSearchResults = peakResultsDataEntry.LibSrchResEntries.Where(p => p.peak_no == peak.pk_no)
                .OrderByDescending(p => p.hit_quality_index).ToList();
            if (libSearchResults.Any())
            {
                var resultCount = libSearchResults.Count();
                if (resultCount >= 1)
                    AddLibrarySearchResultsData(pkdes, libSearchResults.ElementAt(0), "1");
                if (resultCount >= 2) 
                    AddLibrarySearchResultsData(pkdes, libSearchResults.ElementAt(1), "2");
                if (resultCount >= 3) 
                    AddLibrarySearchResultsData(pkdes, libSearchResults.ElementAt(2), "3");
            }
        }

        private static void AddLibrarySearchResultsData(IImportedPeakDescription pkdes, cfs_libsrchres_data data, string hitIndex)
        {
            // SpectrumTitle and SpectrumCommentId both get the sanitised hit text. Library path
            // and entry number go into additional values whose names carry the hit index, e.g.
            // library_path with "2".
            var result = pkdes.CreateLibrarySearchHitResult();
            result.MatchId = data.hit_quality_index;
            result.LibNameId = data.library_name;
            result.SpectrumTitle = result.SpectrumCommentId = DataItemArgumentTester.SanitiseItemName(data.hit_text_info, ItemTypeId.SpectraLibrary, Properties.Resources.AtlasImportPlugin_NameSeparator);
            pkdes.AddLibrarySearchResult(result);

            var avc = (IAdditionalValueCollection) pkdes;
            avc.Add(ImportCategory.Library, BaseImportSupport.BuildName(LibraryPathId, hitIndex), data.library_path);
            avc.Add(ImportCategory.Library, BaseImportSupport.BuildName(LibEntryNo, hitIndex), data.library_entry_no);
        }

        private void AddLibrarySearchResultMetadata(IAdditionalValueMetaDataCollection metaData)
        {
            // Display names come from the workbook's library search table when the extended
            // dictionary has the column; otherwise a fixed English fallback is used. The last two
            // ids are the ones AddLibrarySearchResultsData writes with a hit index.
            var colNameFinder = new ColumnNameRetriever(m_Workbook.ExtendedDictionary, LibrarySearchTableId);
            metaData.Add(ImportCategory.ContainerInfo, "nSlsHits",
                Properties.Resources.Header_Lib_Search_Hits, "# Library Search Hits", "\"\"",
                NumericConstants.GeneralFormat, DataType.Integer, "nSlsHits", null);

            metaData.Add(ImportCategory.ContainerInfo, "hitSpec",
                Properties.Resources.Header_Lib_Search_Hit, "Library Search Hit", "\"\"",
                NumericConstants.GeneralFormat, DataType.Integer, "hitSpec", null,
                typeof(AtlasSlsHitParameters), null, 1, 1);

            metaData.Add(ImportCategory.Library, "match",
                Properties.Resources.Base_Header_Hit_Quality,
                colNameFinder.GetName("HITQUALINDEX") ?? "Hit Quality",
                "\"\"", "0.00", DataType.Integer, "match", null);

            metaData.Add(ImportCategory.Library, "libName",
                Properties.Resources.Base_Header_Library_Name,
                colNameFinder.GetName("LIBNAME") ?? "Library Name",
                "\"\"", NumericConstants.GeneralFormat, DataType.String, "libName", null);

            metaData.Add(ImportCategory.Library, "name",
                Properties.Resources.Base_Header_Component_Name,
                colNameFinder.GetName("COMPNAME") ?? "Component Name",
                "\"\"", NumericConstants.GeneralFormat, DataType.String, "name", null);

            metaData.Add(ImportCategory.Library, "comment",
                Properties.Resources.Base_Header_Commment,
                colNameFinder.GetName("HIT_TEXTINFO") ?? "Comment",
                "\"\"", NumericConstants.GeneralFormat, DataType.String, "comment", null);

            metaData.Add(ImportCategory.Library, LibraryPathId,
                Properties.Resources.Header_LibraryPath,
                colNameFinder.GetName("LIBPATH") ?? "Library Path",
                "\"\"", NumericConstants.GeneralFormat, DataType.String);

            metaData.Add(ImportCategory.Library, LibEntryNo,
                Properties.Resources.Header_LibEntryNo,
                colNameFinder.GetName("LIBENTRYNUM") ?? "Lib Entry No",
                "\"\"", "0", DataType.Integer);
        }

        private void SetBasicPeakProperties(
            DataPointList dataPointList, 
            IChromatogramImport chromImport, 
            cfs_pk_data peak, 
            IImportedPeakDescription pkdes,
            PeakResultsData peakResultsDataEntry)
        { 
            // Area and height are taken from the workbook as they are. Only the tangent, apex and
            // start and end points are tied to actual data points.
            pkdes.TotalArea = peak.area;
            pkdes.TotalHeight = peak.fit_hght;

            // tangents 
            // Check if the tangent is out of range
            var tangent = peak.LeftXHalfMax.FromSecondsToMinutes();
            // A left half-height time of 0 counts as missing and is rebuilt as the apex minus half
            // the half-height width. Apex 120 s with width 6 s gives 117 s, which is 1.95 min.
            if (Compare.EpsilonEquals(tangent, 0.0))
            {
                tangent = (peak.fit_max_x - peak.width_half/2).FromSecondsToMinutes();
            }
            // The left tangent and 50% point are set only when that time lies within the data's
            // first and last X; otherwise both stay unset.
            if (Compare.GreaterOrEqual(tangent, dataPointList.First().X))
            {
                DataPoint lastDp = dataPointList.Last;
                if (Compare.GreaterOrEqual(lastDp.X, tangent))
                {
                    pkdes.LeftTangent = pkdes.Left50PercentPoint = GetNearestDataPoint(dataPointList, tangent);
                }
            }

            // Same rule on the right side, with the half width added: apex 120 s with width 6 s
            // gives 123 s, which is 2.05 min.
            tangent = peak.RightXHalfMax.FromSecondsToMinutes();
            if (Compare.EpsilonEquals(tangent, 0d))
            {
                tangent = (peak.fit_max_x + peak.width_half/2).FromSecondsToMinutes();
            }
            if (Compare.GreaterOrEqual(tangent, dataPointList.First().X))
            {
                if (Compare.GreaterOrEqual(dataPointList.Last.X, tangent))
                {
                    pkdes.RightTangent = pkdes.Right50PercentPoint = GetNearestDataPoint(dataPointList, tangent);
                }
            }

            // Slopes are copied as they are, even when the tangent points above were left unset.
            pkdes.LeftTangentSlope = peak.LeftFitGradient;
            pkdes.RightTangentSlope = peak.RightFitGradient;

            if (!string.IsNullOrEmpty(peak.pk_name))
            {
                pkdes.PeakName = peak.pk_name;
            }

            // apex
            DataPoint apex = GetNearestDataPoint(dataPointList, peak.fit_max_x.FromSecondsToMinutes());
            // The apex is the data point nearest the fitted maximum, with its Y replaced by the
            // workbook's raw maximum.
            apex.Y = peak.raw_max_y;
            pkdes.ApexPoint = apex;
            
            //Only for legacy reports, should not be used for new reports since it's duplicated data
            ((IAdditionalValueCollection)pkdes).Add(ImportCategory.PeakResult, RetTime, peak.fit_max_x.FromSecondsToMinutes());

            // The shoulder bit is checked first. Features 640, which has both bits, gives a
            // shoulder; only when the shoulder bit is clear does the valley bit count.
            if (((int)peak.features & ShoulderFeatureFlag) != 0)
            {
                pkdes.Type = PeakTypes.IsShoulder;
            }
            else if (((int)peak.features & ValleyFeatureFlag) != 0)
            {
                pkdes.Type = PeakTypes.Valley;
            }

            if (pkdes.Type == PeakTypes.IsShoulder || pkdes.Type == PeakTypes.Valley)
            {
                // overlapped peaks get a rider baseline from the nearest enclosing peak group
                pkdes.Type = pkdes.Type | PeakTypes.UnknownEnumValue;

                // Picks the group whose left edge is at or before the peak's left edge and nearest
                // to it. With group edges at 10, 40 and 70 s and a peak starting at 50 s, the
                // group at 40 s wins. A group more than 99999 s away is not picked.
                double minimumDistance = 99999.0;
                int matchIndex = -1;

                for (var index = 0; index < peakResultsDataEntry.PkgEntries.Count(); ++index)
                {
                    var peakgroup = peakResultsDataEntry.PkgEntries[index];
                    if (peakgroup.gp_left_x <= peak.pk_left_x)
                    {
                        var distance = Math.Abs(peakgroup.gp_left_x - peak.pk_left_x);
                        if (distance < minimumDistance)
                        {
                            minimumDistance = distance;
                            matchIndex = index;
                        }
                    }
                }

                // When no group starts at or before the peak, the peak gets no rider baseline.
                if (matchIndex != -1)
                {
                    cfs_pkg_data peakGroup = peakResultsDataEntry.PkgEntries[matchIndex];
                    DataPoint start;
                    DataPoint end;
                    // The out arguments are passed as start then end into parameters declared end
                    // then start, and CreateRiderBaseline gets them back in reverse. The call
                    // therefore receives the group's left edge point first.
                    FindBaselineStartEndValues(dataPointList, peakGroup, peakResultsDataEntry.SUPpa3Entries, out start, out end);
                    var riderBaseline = chromImport.CreateRiderBaseline(end, start);
                    pkdes.RiderBaseline = riderBaseline;
                }
            }
        }

        private static void AddPeakTableMetadataThatMapsToChromeleon(IAdditionalValueMetaDataCollection metaData, ColumnNameRetriever colNameFinder)
        {
            // One empty argument list is shared by the retention time and tail factor entries.
            List<string> args = new List<string>();

            // Each entry pairs a container id with a resource header, the workbook's column name
            // when the extended dictionary has one (else a fixed English fallback), a unit
            // expression and a number format.
            metaData.Add(ImportCategory.PeakResult, "name",
                Properties.Resources.Base_Header_Peak_Name,
                colNameFinder.GetName("PK_NAME") ?? "Peak Name",
                "\"\"", NumericConstants.GeneralFormat, DataType.String, "name", null);
            
            metaData.Add(ImportCategory.PeakResult, "area",
                Properties.Resources.Base_Header_Peak_Area, 
                colNameFinder.GetName("AREA") ?? "Area",
                "chm.signalUnit+\"*min\"", "0.00", DataType.Integer, "area", null);
            
            // Registers the percentage under AreaPc and ties it to rel_area with the "total"
            // argument. CreatePeaks writes the same percentage under both names.
            metaData.Add(ImportCategory.PeakResult, AreaPc, 
                Properties.Resources.Base_Header_Peak_AreaPC, 
                colNameFinder.GetName("AREA_PC") ?? "Area %", 
                "\"%\"", "0.00", DataType.Integer, "rel_area", metaData.CreateArgs(new[] { "total" }));
            
            metaData.Add(ImportCategory.PeakResult, "height",
                Properties.Resources.Base_Header_Peak_Max, 
                colNameFinder.GetName("FIT_HGHT") ?? "Corrected Height",
                "chm.signalUnit",
                "0.00", DataType.Integer, "height", null);
            
            metaData.Add(ImportCategory.PeakResult, "start_time",
                Properties.Resources.Base_Header_Peak_Start, 
                colNameFinder.GetName("PK_LEFT_X") ?? "Peak Start", 
                string.Format("\"{0}\"", "min"), "0.000", DataType.Integer, "start_time", null);

            metaData.Add(ImportCategory.PeakResult, "start_value",
                Properties.Resources.Base_Header_Peak_Start_Height,
                colNameFinder.GetName("PK_LEFT_Y") ?? "Peak Start Height",
                "chm.signalUnit", "0.000", DataType.Integer, "start_value", null);

            metaData.Add(ImportCategory.PeakResult, "start_value_baseline",
                Properties.Resources.Base_Header_Base_Start_Height,
                colNameFinder.GetName("BASE_LEFT_Y") ?? "Base Start Height",
                "chm.signalUnit", "0.000", DataType.Integer, "start_value_baseline", null);
            
            metaData.Add(ImportCategory.PeakResult, "stop_time",
                Properties.Resources.Base_Header_Peak_End, 
                colNameFinder.GetName("PK_RIGHT_X") ?? "Peak End", 
                string.Format("\"{0}\"", "min"), "0.000", DataType.Integer, "stop_time", null);

            metaData.Add(ImportCategory.PeakResult, "stop_value",
                Properties.Resources.Base_Header_Peak_End_Height,
                colNameFinder.GetName("PK_RIGHT_Y") ?? "Peak End Height",
                "chm.signalUnit", "0.000", DataType.Integer, "stop_value", null);

            metaData.Add(ImportCategory.PeakResult, "stop_value_baseline",
                Properties.Resources.Base_Header_Base_End_Height,
                colNameFinder.GetName("BASE_RIGHT_Y") ?? "Base End Height",
                "chm.signalUnit", "0.000", DataType.Integer, "stop_value_baseline", null);

            metaData.Add(ImportCategory.PeakResult, "sig_value_baseline",
                Properties.Resources.Base_Header_FitRT, 
                colNameFinder.GetName("FIT_MAX_X") ?? "Fit Retention Time", 
                string.Format("\"{0}\"", "min"), "0.000", DataType.Integer, "sig_value_baseline", null);

            // The base efficiency is tied to theoretical_plates with the "usp" argument.
            // AddAdditionalPeakProperties fills it only when the first SIPpa body id is "usp".
            metaData.Add(ImportCategory.PeakResult, ColEffBase,
                Properties.Resources.Base_Header_Efficiency_Base,
                colNameFinder.GetName("COL_EFF_BASE") ?? "Col Eff. Base", 
                "\"\"", "0.00", DataType.Integer, "theoretical_plates", metaData.CreateArgs(new[] { "usp" }));

            metaData.Add(ImportCategory.PeakResult, "amount",
                Properties.Resources.Base_Header_AmtAbsArea, 
                colNameFinder.GetName("AMT_ABS_AREA") ?? "Amount Abs (Area)", 
                "mg", "0.00", DataType.Integer, "amount", null);

            metaData.Add(ImportCategory.PeakResult, "rel_amount",
                Properties.Resources.Base_Header_AmtPctArea, 
                colNameFinder.GetName("AMT_PC_AREA") ?? "Amount % (Area)", 
                "\"%\"", "0.00", DataType.Integer, "rel_amount", null);

            metaData.Add(ImportCategory.PeakResult, RetTime,
                Properties.Resources.Base_Header_Fit_RT, 
                colNameFinder.GetName("SCALED_PK_X") ?? "Fit RT", 
                "\"min\"", "0.00", DataType.Integer, "retention_time", args);

            metaData.Add(ImportCategory.PeakResult, TailFactor,
                Properties.Resources.Base_Header_TailFactor,
                colNameFinder.GetName("TAIL_FACTOR") ?? "Tail Factor",
                "\"min\"", "0.00", DataType.Integer, "asymmetry", args);
        }

        private static void AddParameterBasedPeakMetaData(IAdditionalValueMetaDataCollection metaData, ColumnNameRetriever colNameFinder)
        {
            // These families describe parameterised values that AddAdditionalPeakProperties writes
            // with BuildName, such as moment with "M0" or width with "50".
            metaData.Add(ImportCategory.PeakResult, "moment",
                Properties.Resources.Parameters_Moments,
                "Moment",
                "\"\"", "0.00", DataType.Integer,
                typeof(AtlasMomentsParameters), null, 1, 1);

            metaData.Add(ImportCategory.PeakResult, "width",
                Properties.Resources.Parameters_Widths,
                "Width",
                "\"min\"", "0.000", DataType.Integer,
                typeof(AtlasWidthParameters), null, 1, 1);

            metaData.Add(ImportCategory.PeakResult, "amount_modified",
                Properties.Resources.Parameters_AmtMod,
                "Amount Modified",
                "\"\"", "0.000", DataType.Integer,
                typeof(AtlasAmountModifiedParameters), null, 1, 1);

            metaData.Add(ImportCategory.PeakResult, "theoretical_plates",
                Properties.Resources.Base_Header_Efficiency_Half,
                colNameFinder.GetName("COL_EFF_HALF") ?? "Col Eff. Half",
                "\"\"", "0.00", DataType.Integer,
                typeof(AtlasEfficiencyHalfParameters), null, 1, 1);
        }

        private void AddPeakTableMetadata(IAdditionalValueMetaDataCollection metaData)
        {
            // All three peak metadata groups read display names from the workbook's peak table
            // dictionary.
            var colNameFinder = new ColumnNameRetriever(m_Workbook.ExtendedDictionary, PeakTableId);

            AddAdditionalValuesPeakMetadata(metaData, colNameFinder);
            AddPeakTableMetadataThatMapsToChromeleon(metaData, colNameFinder);
            AddParameterBasedPeakMetaData(metaData, colNameFinder);
        }

        private void AddAdditionalValuesPeakMetadata(IAdditionalValueMetaDataCollection metaData, ColumnNameRetriever colNameFinder)
        {
            // Ids here match the plain containers that AddAdditionalPeakProperties fills, one
            // value per peak under each id.
            metaData.Add(ImportCategory.PeakResult, AmountAbsHeightId,
                Properties.Resources.Header_AmtAbsHeight, 
                colNameFinder.GetName("AMT_ABS_HGHT") ?? "Amount Abs (Height)",
                string.Format("\"{0}\"", "mg"), "0.000", DataType.Integer);
            
            metaData.Add(ImportCategory.PeakResult, AmountNormAreaId,
                Properties.Resources.Header_AmtNormArea, 
                colNameFinder.GetName("AMT_NORM_AREA") ?? "Amount Norm (Area)", 
                string.Format("\"{0}\"", "mg"), "0.00", DataType.Integer);

            metaData.Add(ImportCategory.PeakResult, AmountNormHeightId,
                Properties.Resources.Header_AmtNormHeight, 
                colNameFinder.GetName("AMT_NORM_HGHT") ?? "Amount Norm (Height)",
                string.Format("\"{0}\"", "mg"), "0.00", DataType.Integer);
            
            metaData.Add(ImportCategory.PeakResult, AmountPctHeightId,
                Properties.Resources.Header_AmtPctHeight, 
                colNameFinder.GetName("AMT_PC_HGHT") ?? "Amount % (Height)",
                string.Format("\"{0}\"", "mg"), "0.00", DataType.Integer);
            
            metaData.Add(ImportCategory.PeakResult, AsymmRatioId,
                Properties.Resources.Header_AsymRatio, 
                colNameFinder.GetName("ASYMM_RATIO") ?? "Asymm. Ratio", 
                "\"\"", "0.00", DataType.Integer);
            
            metaData.Add(ImportCategory.PeakResult, ColCapId,
                Properties.Resources.Header_ColCap, 
                colNameFinder.GetName("COL_CAP") ?? "Column Cap.", 
                "\"\"", "0.00", DataType.Integer);
            
            metaData.Add(ImportCategory.PeakResult, PurityId,
                Properties.Resources.Header_PkPur, 
                colNameFinder.GetName("PURITY") ?? "Purity",
                "\"\"", "0.00", DataType.Integer);
            
            metaData.Add(ImportCategory.PeakResult, SpectralMaxId,
                Properties.Resources.Header_SpecMax, 
                colNameFinder.GetName("SPECTRAL_MAX") ?? "Spectral Max",
                "\"\"", "0.00", DataType.Integer);
            
            metaData.Add(ImportCategory.PeakResult, FeaturesId,
                Properties.Resources.Header_Features, 
                colNameFinder.GetName("FEATURES_STR") ?? "Features Str.",
                "\"\"", NumericConstants.GeneralFormat, DataType.String);
            
            metaData.Add(ImportCategory.PeakResult, ResRatioId,
                Properties.Resources.Header_ResRatio, 
                colNameFinder.GetName("RES_RATIO") ?? "Res. Ratio", 
                "\"\"", "0.000", DataType.Integer);
            
            metaData.Add(ImportCategory.PeakResult, UncorrAreaId,
                Properties.Resources.Header_UncorrArea, 
                colNameFinder.GetName("UNCORR_AREA") ?? "Uncorrected Area", 
                "chm.signalUnit+\"*min\"", "0.000", DataType.Integer);
            
            metaData.Add(ImportCategory.PeakResult, PgfId,
                Properties.Resources.Header_PGF, 
                colNameFinder.GetName("PGF") ?? "Peak Gaussian Factor", 
                "\"min\"", "0.0000", DataType.Integer);
            
            metaData.Add(ImportCategory.PeakResult, UserEqnWarnId,
                Properties.Resources.Header_Quant_Err_User, 
                colNameFinder.GetName("USER_EQ_WARN") ?? "Quant.Error User Eq.", 
                "\"\"", NumericConstants.GeneralFormat, DataType.String);

            metaData.Add(ImportCategory.PeakResult, CorrectionsId,
                Properties.Resources.Header_Corrections, 
                colNameFinder.GetName("CORRECTIONS") ?? "Corrections",
                "\"\"", NumericConstants.GeneralFormat, DataType.String);
            
            metaData.Add(ImportCategory.PeakResult, RetValueId,
                Properties.Resources.Header_RetValue, 
                colNameFinder.GetName("RET_VALUE") ?? "Retention Value",
                "\"\"", "0.00", DataType.Integer);

            metaData.Add(ImportCategory.PeakResult, RelRetTimeId,
                Properties.Resources.Header_RelRT, 
                colNameFinder.GetName("REL_RET_TIME") ?? "Relative RT", 
                "\"\"", "0.00", DataType.Integer);
            
            metaData.Add(ImportCategory.PeakResult, QuantWarnAreaId,
                Properties.Resources.Header_Quant_Err_Area, 
                colNameFinder.GetName("QUANT_WARN_AREA") ?? "Quant.Error-Area", 
                "\"\"", NumericConstants.GeneralFormat, DataType.String);
            
            metaData.Add(ImportCategory.PeakResult, QuantWarnHeightId,
                Properties.Resources.Header_Quant_Err_Height, 
                colNameFinder.GetName("QUANT_WARN_HGHT") ?? "Quant.Error-Height",
                "\"\"", NumericConstants.GeneralFormat, DataType.String);

            metaData.Add(ImportCategory.PeakResult, ScaledPkXId,
                Properties.Resources.Header_CorrectedRT, 
                colNameFinder.GetName("SCALED_PK_X") ?? "Corrected RT",
                "\"min\"", "0.00", DataType.Integer);
            
            metaData.Add(ImportCategory.PeakResult, IdMthPkXId,
                Properties.Resources.Header_ExpectedRT, 
                colNameFinder.GetName("ID_MTH_PK_X") ?? "Expected RT",
                "\"min\"", "0.00", DataType.Integer);
            
            metaData.Add(ImportCategory.PeakResult, StatsWarnId,
                Properties.Resources.Header_StatsWarn, 
                colNameFinder.GetName("STATS_WARN") ?? "Stats. Warning",
                "\"\"", NumericConstants.GeneralFormat, DataType.String);
            
            metaData.Add(ImportCategory.PeakResult, StatsAvailId,
                Properties.Resources.Header_StatsAvail, 
                colNameFinder.GetName("STATS_AVAIL") ?? "Stats.", 
                "\"\"", NumericConstants.GeneralFormat, DataType.String);
            
            metaData.Add(ImportCategory.PeakResult, RawMaxYId,
                Properties.Resources.Header_RawMaxY, 
                colNameFinder.GetName("RAW_MAX_Y") ?? "Uncorrected Ht.",
                string.Format("\"{0}\"", "mV"), "0.000", DataType.Integer);
            
            metaData.Add(ImportCategory.PeakResult, RawHeightId,
                Properties.Resources.Header_RawHeight, 
                colNameFinder.GetName("RAW_HGHT") ?? "Raw Height",
                string.Format("\"{0}\"", "mV"), "0.000", DataType.Integer);

            metaData.Add(ImportCategory.PeakResult, GroupNoId,
                Properties.Resources.Header_GroupNo, 
                colNameFinder.GetName("GP_NO") ?? "Group No",
                "\"\"", "0", DataType.Integer);
        }

        private static void AddAdditionalPeakProperties(cfs_pk_data peak, PeakResultsData peakResultsDataEntry, IAdditionalValueCollection pkdes)
        {
            // Each numeric value goes through AddNumericAdditionalValue, so a workbook "not
            // calculated" value shows as "N/C" instead of the number.
            AddNumericAdditionalValue(pkdes, ImportCategory.PeakResult, AmountAbsHeightId, peak.amt_abs_hght);
            AddNumericAdditionalValue(pkdes, ImportCategory.PeakResult, AmountNormAreaId, peak.amt_norm_area);
            AddNumericAdditionalValue(pkdes, ImportCategory.PeakResult, AmountNormHeightId, peak.amt_norm_hght);
            AddNumericAdditionalValue(pkdes, ImportCategory.PeakResult, AmountPctHeightId, peak.amt_pc_hght);
            AddNumericAdditionalValue(pkdes, ImportCategory.PeakResult, AsymmRatioId, peak.asymm_ratio);
            AddNumericAdditionalValue(pkdes, ImportCategory.PeakResult, ColCapId, peak.col_cap);
            AddNumericAdditionalValue(pkdes, ImportCategory.PeakResult, PurityId, peak.purity);
            AddNumericAdditionalValue(pkdes, ImportCategory.PeakResult, SpectralMaxId, peak.spectral_max);
            AddNumericAdditionalValue(pkdes, ImportCategory.PeakResult, ResRatioId, peak.res_ratio);
            AddNumericAdditionalValue(pkdes, ImportCategory.PeakResult, UncorrAreaId, peak.uncorr_area);
            AddNumericAdditionalValue(pkdes, ImportCategory.PeakResult, RetValueId, peak.ret_value);
            AddNumericAdditionalValue(pkdes, ImportCategory.PeakResult, RelRetTimeId, peak.rel_ret_time);
            // The corrected and expected retention times are converted from seconds to minutes,
            // unlike the plain ratio values above.
            AddNumericAdditionalValue(pkdes, ImportCategory.PeakResult, ScaledPkXId, peak.scaled_pk_x.FromSecondsToMinutes());
            AddNumericAdditionalValue(pkdes, ImportCategory.PeakResult, IdMthPkXId, peak.id_mth_pk_x.FromSecondsToMinutes());

            // Flag fields are turned into comma-separated display texts through the helpers and
            // the enum display names.
            pkdes.Add(ImportCategory.PeakResult, FeaturesId, PeakTranslationHelper.TranslateFeatures(peak.features));
            pkdes.Add(ImportCategory.PeakResult, UserEqnWarnId, PeakTranslationHelper.TranslateUserEquationWarnings(peak.user_eq_warn));
            pkdes.Add(ImportCategory.PeakResult, CorrectionsId, EnumDisplayNameAttribute.GetDisplayName((PeakCorrectionsValues)peak.corrections, ','));
            pkdes.Add(ImportCategory.PeakResult, QuantWarnAreaId, EnumDisplayNameAttribute.GetDisplayName(peak.quant_warn_area, ','));
            pkdes.Add(ImportCategory.PeakResult, QuantWarnHeightId, EnumDisplayNameAttribute.GetDisplayName(peak.quant_warn_hght, ','));

            // When the warning flags give no display text, they are read again with 2048
            // subtracted.
            string statsWarning = EnumDisplayNameAttribute.GetDisplayName((StatsWarningFlags)peak.stats_warn, ',');
            if (string.IsNullOrEmpty(statsWarning))
            {
                statsWarning = EnumDisplayNameAttribute.GetDisplayName((StatsWarningFlags)(peak.stats_warn - 2048u), ',');
            }
            pkdes.Add(ImportCategory.PeakResult, StatsWarnId, statsWarning);
            pkdes.Add(ImportCategory.PeakResult, StatsAvailId, EnumDisplayNameAttribute.GetDisplayName((StatsToCalculateFlags)peak.stats_avail, ','));

            AddNumericAdditionalValue(pkdes, ImportCategory.PeakResult, PgfId, peak.pgf.FromSecondsToMinutes());
            AddNumericAdditionalValue(pkdes, ImportCategory.PeakResult, RawMaxYId, peak.raw_max_y);
            AddNumericAdditionalValue(pkdes, ImportCategory.PeakResult, RawHeightId, peak.raw_hght);
            AddNumericAdditionalValue(pkdes, ImportCategory.PeakResult, GroupNoId, peak.gp_no);

            // Moment containers are filled from the workbook's m1 to m4 fields under the names M0
            // to M3.
            AddNumericAdditionalValue(pkdes, ImportCategory.PeakResult, BaseImportSupport.BuildName("moment", "M0"), peak.m1);
            AddNumericAdditionalValue(pkdes, ImportCategory.PeakResult, BaseImportSupport.BuildName("moment", "M1"), peak.m2);
            AddNumericAdditionalValue(pkdes, ImportCategory.PeakResult, BaseImportSupport.BuildName("moment", "M2"), peak.m3);
            AddNumericAdditionalValue(pkdes, ImportCategory.PeakResult, BaseImportSupport.BuildName("moment", "M3"), peak.m4);

            AddNumericAdditionalValue(pkdes, ImportCategory.PeakResult, BaseImportSupport.BuildName("amount_modified", "Area"), peak.amt_mod_area);
            AddNumericAdditionalValue(pkdes, ImportCategory.PeakResult, BaseImportSupport.BuildName("amount_modified", "Height"), peak.amt_mod_hght);
            AddNumericAdditionalValue(pkdes, ImportCategory.PeakResult, BaseImportSupport.BuildName("amount_modified", "User3"), peak.amt_mod_user3);
            AddNumericAdditionalValue(pkdes, ImportCategory.PeakResult, BaseImportSupport.BuildName("amount_modified", "User4"), peak.amt_mod_user4);
            AddNumericAdditionalValue(pkdes, ImportCategory.PeakResult, BaseImportSupport.BuildName("amount_modified", "User5"), peak.amt_mod_user5);

            // The three widths are converted from seconds to minutes, under the names "10", "50"
            // and "0".
            AddNumericAdditionalValue(pkdes, ImportCategory.PeakResult, BaseImportSupport.BuildName("width", "10"), peak.width_10pc.FromSecondsToMinutes());
            AddNumericAdditionalValue(pkdes, ImportCategory.PeakResult, BaseImportSupport.BuildName("width", "50"), peak.width_half.FromSecondsToMinutes());
            AddNumericAdditionalValue(pkdes, ImportCategory.PeakResult, BaseImportSupport.BuildName("width", "0"), peak.width_base.FromSecondsToMinutes());

            //Efficiency mapping
            if (peakResultsDataEntry.SIPpaEntries.Any())
            {
                // Efficiency values are written only when the workbook has SIPpa entries, using
                // the first entry's body id in lower case. For "usp", the half-height values are
                // written as N/C and the base-width values carry col_eff_base; for any other body
                // id it is the other way round.
                string bodyId = peakResultsDataEntry.SIPpaEntries[0].body_id.ToString().ToLowerInvariant();
                AddNumericAdditionalValue(pkdes, ImportCategory.PeakResult,
                    BaseImportSupport.BuildName("theoretical_plates", bodyId),
                    !bodyId.Equals("usp") ? peak.col_eff_half : NoCalcValue);

                AddNumericAdditionalValue(pkdes, ImportCategory.PeakResult,
                    "theoretical_plates",
                    !bodyId.Equals("usp") ? peak.col_eff_half : NoCalcValue);

                AddNumericAdditionalValue(pkdes, ImportCategory.PeakResult,
                    BaseImportSupport.BuildName("theoretical_plates", bodyId),
                    bodyId.Equals("usp") ? peak.col_eff_base : NoCalcValue);

                AddNumericAdditionalValue(pkdes, ImportCategory.PeakResult,
                    ColEffBase,
                    bodyId.Equals("usp") ? peak.col_eff_base : NoCalcValue);
            }

            // These keep the built-in amount and relative amount containers filled from the
            // area-based amounts.
            AddNumericAdditionalValue(pkdes, ImportCategory.PeakResult, "amount", peak.amt_abs_area);
            AddNumericAdditionalValue(pkdes, ImportCategory.PeakResult, "rel_amount", peak.amt_pc_area);

            AddNumericAdditionalValue(pkdes, ImportCategory.PeakResult,
                BaseImportSupport.BuildName("asymmetry", "ep"), peak.tail_factor);
            
            AddNumericAdditionalValue(pkdes, ImportCategory.PeakResult, TailFactor, peak.tail_factor);

            // Expected retention time and reference relative retention time are written in
            // minutes, converted from seconds.
            AddNumericAdditionalValue(pkdes, ImportCategory.PeakResult,
                BaseImportSupport.BuildName("retention_time", "expected"), peak.id_mth_pk_x.FromSecondsToMinutes());

            AddNumericAdditionalValue(pkdes, ImportCategory.PeakResult,
                BaseImportSupport.BuildName("rel_retention_time", "reference"), peak.rel_ret_time.FromSecondsToMinutes());
        }

        private void AddCalibrationTableMetadata(IAdditionalValueMetaDataCollection metaData)
        {
            // Calibration column names come from the method's extended dictionary, not the
            // workbook one used for the peak and library tables.
            var colNameFinder = new ColumnNameRetriever(m_Workbook.ExtendedDictionaryMth, CalStdTableId);

            AddAdditionalValuesCalibrationMetadata(metaData, colNameFinder);
            AddCalibrationTableMetadataThatMapsToChromeleon(metaData, colNameFinder);
        }

        private static void AddAdditionalValuesCalibrationMetadata(IAdditionalValueMetaDataCollection metaData, ColumnNameRetriever colNameFinder)
        {
            // The fit equation header is a fixed text, with no dictionary lookup.
            metaData.Add(ImportCategory.Calibration, CalFitEqn, "FitEquation",
                "Fit Equation", "\"\"", NumericConstants.GeneralFormat, DataType.String);

            // Per-point entries are parameterised with AtlasCalibPointParameters.
            // AddAdditionalChromCalibrationData writes them with a 1-based point index appended to
            // each id.
            metaData.Add(ImportCategory.Calibration, CalDilFactorId,
                Properties.Resources.Header_DilutionFactor,
                colNameFinder.GetName("STD_DIL_FACTOR") ?? "Standard Dil. Factor",
                "\"\"", "0.00", DataType.Integer,
                typeof(AtlasCalibPointParameters), null, 0, 0);

            metaData.Add(ImportCategory.Calibration, CalChannelNoId,
                Properties.Resources.Header_ChannelNumber,
                colNameFinder.GetName("CHANNEL_NO") ?? "Channel No.",
                "\"\"", NumericConstants.GeneralFormat, DataType.Integer,
                typeof(AtlasCalibPointParameters), null, 0, 0);

            metaData.Add(ImportCategory.Calibration, CalInjStatId,
                Properties.Resources.Header_InjStatus,
                colNameFinder.GetName("INJ_STAT") ?? "Inj. Status",
                "\"\"", NumericConstants.GeneralFormat, DataType.Integer,
                typeof(AtlasCalibPointParameters), null, 0, 0);

            metaData.Add(ImportCategory.Calibration, CalInjNoId,
                Properties.Resources.Header_InjNo,
                colNameFinder.GetName("SAM_INJ_NO") ?? "Injection No.",
                "\"\"", NumericConstants.GeneralFormat, DataType.Integer,
                typeof(AtlasCalibPointParameters), null, 0, 0);

            metaData.Add(ImportCategory.Calibration, CalIstdRatAreaId,
                Properties.Resources.Header_ISTDRatioArea,
                colNameFinder.GetName("ISTD_RATIO_AREA_DISP") ?? "ISTD Ratio Area",
                "\"\"", "0.00", DataType.Integer,
                typeof(AtlasCalibPointParameters), null, 0, 0);

            metaData.Add(ImportCategory.Calibration, CalIstdRatHeightId,
                Properties.Resources.Header_ISTDRatioHeight,
                colNameFinder.GetName("ISTD_RATIO_HGHT_DISP") ?? "ISTD Ratio Height",
                "\"\"", "0.00", DataType.Integer,
                typeof(AtlasCalibPointParameters), null, 0, 0);

            metaData.Add(ImportCategory.Calibration, CalPeakNameId,
                Properties.Resources.Header_PeakName,
                colNameFinder.GetName("PK_NAME") ?? "Peak Name",
                "\"\"", NumericConstants.GeneralFormat, DataType.String,
                typeof(AtlasCalibPointParameters), null, 0, 0);

            metaData.Add(ImportCategory.Calibration, CalRfAreaId,
                Properties.Resources.Header_RFArea,
                colNameFinder.GetName("RF_AREA") ?? "RF(Area)",
                "\"\"", "0.00", DataType.Integer,
                typeof(AtlasCalibPointParameters), null, 0, 0);

            metaData.Add(ImportCategory.Calibration, CalRfHeightId,
                Properties.Resources.Header_RFHeight,
                colNameFinder.GetName("RF_HGHT") ?? "RF(Height)",
                "\"\"", "0.00", DataType.Integer,
                typeof(AtlasCalibPointParameters), null, 0, 0);

            metaData.Add(ImportCategory.Calibration, CalRrfAreaId,
                Properties.Resources.Header_RRFArea,
                colNameFinder.GetName("RRF_AREA") ?? "RRF(Area)",
                "\"\"", "0.00", DataType.Integer,
                typeof(AtlasCalibPointParameters), null, 0, 0);

            metaData.Add(ImportCategory.Calibration, CalRrfHeightId,
                Properties.Resources.Header_RRFHeight,
                colNameFinder.GetName("RRF_HGHT") ?? "RRF(Height)",
                "\"\"", "0.00", DataType.Integer,
                typeof(AtlasCalibPointParameters), null, 0, 0);

            metaData.Add(ImportCategory.Calibration, CalSamNoId,
                Properties.Resources.Header_SampleNo,
                colNameFinder.GetName("SAM_NO") ?? "Sample No.",
                "\"\"", NumericConstants.GeneralFormat, DataType.Integer,
                typeof(AtlasCalibPointParameters), null, 0, 0);

            metaData.Add(ImportCategory.Calibration, CalStdAmountId,
                Properties.Resources.Header_StdAmount,
                colNameFinder.GetName("STD_AMT") ?? "Std. Amount",
                string.Format("\"{0}\"", "mg"), "0.00", DataType.Integer,
                typeof(AtlasCalibPointParameters), null, 0, 0);

            metaData.Add(ImportCategory.Calibration, CalStdAreaId,
                Properties.Resources.Header_StdArea,
                colNameFinder.GetName("STD_AREA") ?? "Std. Area",
                "chm.signalUnit+\"*min\"", "0.00", DataType.Integer,
                typeof(AtlasCalibPointParameters), null, 0, 0);

            metaData.Add(ImportCategory.Calibration, CalStdConcId,
                Properties.Resources.Header_StdConc,
                colNameFinder.GetName("STD_CONC") ?? "Std. Concentration",
                "\"\"", "0.00", DataType.Integer,
                typeof(AtlasCalibPointParameters), null, 0, 0);

            metaData.Add(ImportCategory.Calibration, CalStdHeightId,
                Properties.Resources.Header_StdHeight,
                colNameFinder.GetName("STD_HGHT") ?? "Std. Height",
                "chm.signalUnit", "0.00", DataType.Integer,
                typeof(AtlasCalibPointParameters), null, 0, 0);

            metaData.Add(ImportCategory.Calibration, CalStdIdId,
                Properties.Resources.Header_StdID,
                colNameFinder.GetName("STD_ID") ?? "Std. Id",
                "\"\"", NumericConstants.GeneralFormat, DataType.String,
                typeof(AtlasCalibPointParameters), null, 0, 0);

            metaData.Add(ImportCategory.Calibration, CalStdPurityId,
                Properties.Resources.Header_StdPurity,
                colNameFinder.GetName("STD_PURITY") ?? "Std. Purity",
                "\"\"", "0", DataType.Integer,
                typeof(AtlasCalibPointParameters), null, 0, 0);

            metaData.Add(ImportCategory.Calibration, CalStdVolId,
                Properties.Resources.Header_StdVolume,
                colNameFinder.GetName("STD_VOLUME") ?? "Std. Volume",
                "\"\"", "0.00", DataType.Integer,
                typeof(AtlasCalibPointParameters), null, 0, 0);
        }

        private static void AddCalibrationTableMetadataThatMapsToChromeleon(IAdditionalValueMetaDataCollection metaData, ColumnNameRetriever colNameFinder)
        {
            // These entries describe the values that AddChromCalibrationCurveResults adds to each
            // calibration result's additional data.
            metaData.Add(ImportCategory.Calibration, "calCoefficient",
                "Calibration Coefficient",
                "Coefficient",
                "\"\"", "0.00", DataType.Integer, "calCoefficient", null,
                typeof(AtlasCalibCoeffParameters), null, 0, 0);

            metaData.Add(ImportCategory.Calibration, "calibration_type",
                "Calibration Type",
                " Cal. Type",
                "\"\"", NumericConstants.GeneralFormat, DataType.String, "calibration_type", null);

            metaData.Add(ImportCategory.Calibration, "coeffOfDet",
                "Coefficient of Determination",
                "Coeff. of Det", "\"\"", "0.000", DataType.Integer, "coeffOfDet", null);

            // The correlation coefficient is registered for every result, but a value exists only
            // for unweighted linear fits that are not forced through zero and have no
            // transformations.
            metaData.Add(ImportCategory.Calibration, CorrelationCoeff,
                "Correlation Coefficient",
                "Correlation Coeff.",
                "\"\"", "0.000", DataType.Integer);

            metaData.Add(ImportCategory.Calibration, "nCalpoints",
                "No. of Calibration Points",
                "No. of Points",
                "\"\"", "0", DataType.Integer, "nCalpoints", null);

            metaData.Add(ImportCategory.Calibration, "calibration_weight",
                colNameFinder.GetName("WEIGHTING") ?? "Weighting",
                "Weighting",
                "\"\"", NumericConstants.GeneralFormat, DataType.String, "calibration_weight", null);
        }

        private static double CalculateCalibrationPointWeight(WeightFormula weighting, double xValue, double yValue)
        {
            // Weight 1 is the default: for unlisted formulas such as equal weighting, and when the
            // relevant value is 0, which would otherwise divide by zero. For example, x = 4 gives
            // 0.25 with the amount formula and 0.0625 with the squared amount formula.
            double value = 1;

            switch (weighting)
            {
                case WeightFormula.xdotc:
                    if (!Compare.EpsilonEquals(xValue, 0))
                    {
                        value = 1 / xValue;
                    }
                    break;

                case WeightFormula.ydotc:
                    if (!Compare.EpsilonEquals(yValue, 0))
                    {
                        value = 1 / yValue;
                    }
                    break;

                case WeightFormula.x2:
                    if (!Compare.EpsilonEquals(xValue, 0))
                    {
                        value = 1 / Math.Pow(xValue, 2);
                    }
                    break;

                case WeightFormula.y2:
                    if (!Compare.EpsilonEquals(yValue, 0))
                    {
                        value = 1 / Math.Pow(yValue, 2);
                    }
                    break;
            }

            return value;
        }

        private static string GetCalibrationYAxisLabel(CalibrationTypeEnum calType, bool isIstd, bool showArea)
        {
            string axisLabel;

            // Internal standard calibrations plot ratios, except for the ISTD itself. External and
            // direct comparison calibrations plot the raw response. Any other type gets an empty
            // label.
            switch (calType)
            {
                case CalibrationTypeEnum.Internal_Standard:
                    if (isIstd)
                    {//Internal Standard uses Area OR height and not an area ratio or height ratio
                        axisLabel = showArea ? "Area" : "Height";
                    }
                    else
                    {
                        axisLabel = showArea ? "Area Ratio" : "Height Ratio";
                    }
                    break;
                case CalibrationTypeEnum.External_Standard:
                case CalibrationTypeEnum.Direct_Comparison:
                    axisLabel = showArea ? "Area" : "Height";
                    break;
                default:
                    axisLabel = String.Empty;
                    break;
            }

            return axisLabel;
        }

        private static bool GetChromFilteredSqcstResults(string peakName, cfs_sqcst_data[] sqcstData, 
                                    out bool usingArea, out IEnumerable<cfs_sqcst_data> filteredSqcst)
        {
            // The unidentified group is stored in SQCST rows under an empty peak name, so the
            // group's name is mapped to that first.
            if (peakName == UnidentifiedString)
            {
                peakName = string.Empty;
            }
            // Area-based rows are preferred. Height rows are used only when no area row exists,
            // and usingArea turns false. With neither, the method returns false, and the caller
            // skips this peak's calibration.
            usingArea = true;
            filteredSqcst = sqcstData.Where(entry => entry.pk_name == peakName && entry.UseAreaCalibration()).ToArray();

            if (!filteredSqcst.Any())
            {
                filteredSqcst = sqcstData.Where(entry => entry.pk_name == peakName && entry.UseHeightCalibration()).ToArray();
                if (!filteredSqcst.Any())
                {
                    return false;
                }
                usingArea = false;
            }
            return true;
        }

        private static void SetChromCalibrationAxes(IImportedCalibrationResult calibResult, PeakResultsData peakResultsDataEntry, bool isIstd, bool usingArea, 
            cfs_sqcst_data sqcstRow)
        {
            // The X axis runs from 0 to 110% of the largest point amount, so a largest amount of 5
            // gives 5.5. Without points it runs to 1.
            calibResult.XAxis.Min = 0;

            calibResult.XAxis.Max = calibResult.DirectPoints.Any() ? calibResult.DirectPoints.Max(p => p.Point.X) * 1.1 : 1;
            calibResult.XAxis.Label = "Amount";
            calibResult.XAxis.Unit = "mg";
            calibResult.XAxis.Quantity = "Amount";
            
            // The Y label depends on the first calm entry's calibration type; unlisted types give
            // an empty label.
            var axisLabel = GetCalibrationYAxisLabel(peakResultsDataEntry.SQCalmEntries[0].cal_type, isIstd, usingArea);

            // The Y axis starts at 0, or lower when the intercept coeff0 is negative. It ends at
            // 110% of the largest response, or at 1000 without points.
            calibResult.YAxis.Min = Math.Min(sqcstRow.coeff0, 0);
            calibResult.YAxis.Max = calibResult.DirectPoints.Any()
                ? calibResult.DirectPoints.Max(p => p.Point.Y)*1.1
                : 1000;
            calibResult.YAxis.Label = axisLabel;
            calibResult.YAxis.Unit = usingArea ? "mVs" : "mV";
            calibResult.YAxis.Quantity = axisLabel;
        }

        private static void AddAdditionalChromCalibrationData(IAdditionalValueCollection coll, IEnumerable<cfs_calv_data> filteredCalv)
        {
            // Numbers the points from 1, in invariant culture, to match the per-point metadata.
            // The third row's standard amount goes under calPoint_std_amt with "3".
            int index = 1;
            foreach (cfs_calv_data row in filteredCalv)
            {
                coll.Add(ImportCategory.Calibration,
                    BaseImportSupport.BuildName(CalDilFactorId, index.ToString(CultureInfo.InvariantCulture)),
                    row.DilutionFactor);

                coll.Add(ImportCategory.Calibration,
                    BaseImportSupport.BuildName(CalChannelNoId, index.ToString(CultureInfo.InvariantCulture)),
                    row.channel_number);

                coll.Add(ImportCategory.Calibration,
                    BaseImportSupport.BuildName(CalInjStatId, index.ToString(CultureInfo.InvariantCulture)),
                    row.inj_stat);

                coll.Add(ImportCategory.Calibration,
                    BaseImportSupport.BuildName(CalInjNoId, index.ToString(CultureInfo.InvariantCulture)),
                    row.injection_number);

                coll.Add(ImportCategory.Calibration,
                    BaseImportSupport.BuildName(CalIstdRatAreaId, index.ToString(CultureInfo.InvariantCulture)),
                    row.istd_ratio_area);

                coll.Add(ImportCategory.Calibration,
                    BaseImportSupport.BuildName(CalIstdRatHeightId, index.ToString(CultureInfo.InvariantCulture)),
                    row.istd_ratio_hght);

                coll.Add(ImportCategory.Calibration,
                    BaseImportSupport.BuildName(CalPeakNameId, index.ToString(CultureInfo.InvariantCulture)),
                    row.pk_name);

                coll.Add(ImportCategory.Calibration,
                    BaseImportSupport.BuildName(CalRfAreaId, index.ToString(CultureInfo.InvariantCulture)),
                    row.rf_area);

                coll.Add(ImportCategory.Calibration,
                    BaseImportSupport.BuildName(CalRfHeightId, index.ToString(CultureInfo.InvariantCulture)),
                    row.rf_hght);

                coll.Add(ImportCategory.Calibration,
                    BaseImportSupport.BuildName(CalRrfAreaId, index.ToString(CultureInfo.InvariantCulture)),
                    row.rrf_area);

                coll.Add(ImportCategory.Calibration,
                    BaseImportSupport.BuildName(CalRrfHeightId, index.ToString(CultureInfo.InvariantCulture)),
                    row.rrf_hght);

                coll.Add(ImportCategory.Calibration,
                    BaseImportSupport.BuildName(CalSamNoId, index.ToString(CultureInfo.InvariantCulture)),
                    row.sample_number);

                coll.Add(ImportCategory.Calibration,
                    BaseImportSupport.BuildName(CalStdAmountId, index.ToString(CultureInfo.InvariantCulture)),
                    row.std_amt);

                coll.Add(ImportCategory.Calibration,
                    BaseImportSupport.BuildName(CalStdAreaId, index.ToString(CultureInfo.InvariantCulture)),
                    row.std_area);

                coll.Add(ImportCategory.Calibration,
                    BaseImportSupport.BuildName(CalStdConcId, index.ToString(CultureInfo.InvariantCulture)),
                    row.std_conc);

                coll.Add(ImportCategory.Calibration,
                    BaseImportSupport.BuildName(CalStdHeightId, index.ToString(CultureInfo.InvariantCulture)),
                    row.std_hght);

                coll.Add(ImportCategory.Calibration,
                    BaseImportSupport.BuildName(CalStdIdId, index.ToString(CultureInfo.InvariantCulture)),
                    row.std_id);
                
                coll.Add(ImportCategory.Calibration,
                    BaseImportSupport.BuildName(CalStdPurityId, index.ToString(CultureInfo.InvariantCulture)),
                    row.std_purity);
                
                coll.Add(ImportCategory.Calibration,
                    BaseImportSupport.BuildName(CalStdVolId, index.ToString(CultureInfo.InvariantCulture)),
                    row.std_volume);
                index++;
            }
        }

        private string GetCalibrationValuesSource(PeakResultsData peakResultsDataEntry, cfs_calc_data calcEntry)
        {
            // For response factor or relative response factor modes, follows named_pk_id through
            // the SQCalc entries to the peak whose calibration points are actually used. For A
            // naming B and B naming C, with C in neither mode, the source for A is C. The chain
            // stops at a peak whose named peak is not in SQCalc.
            string source = calcEntry.pk_name;
            if (calcEntry.rf_mode == ResponseFactorMode.Using_Calculated_Relative_Response_Factor || 
                calcEntry.rf_mode == ResponseFactorMode.Using_Response_Factor)
            {
                cfs_calc_data[] data = peakResultsDataEntry.SQCalcEntries.Where(p => p.pk_name == calcEntry.named_pk_id).ToArray();
                if (data.Any())
                {
                    cfs_calc_data dataEntry = data.First();
                    source = GetCalibrationValuesSource(peakResultsDataEntry, dataEntry);
                }
            }
            return source;
        }

        // Add the calibration data in table format
        private Dictionary<string, string> AddChromCalibrationCurveResults(ReadChannelData reader, IChromatogramImport chromImport, ISignal signal, int channelNo)
        {
            // Maps each SQCalc peak name to the key its result got in the chromatogram import.
            // CreatePeaks uses the map to set peak and group calibration references.
            Dictionary<string, string> calResMap = new Dictionary<string, string>();

            // CreatePeaks has checked that exactly one peak results entry exists before calling
            // this.
            PeakResultsData peakResultsDataEntry = reader.CD.PeakResultsDataEntries[0];

            foreach (cfs_calc_data calcEntry in peakResultsDataEntry.SQCalcEntries)
            {
                // A result is created for every SQCalc entry, but it is added to the import only
                // when the condition below holds; otherwise it is dropped.
                IImportedCalibrationResult r = chromImport.CreateCalibrationResult();
                r.PeakName = calcEntry.pk_name;

                cfs_sqcst_data[] sqcstEntries = peakResultsDataEntry.SqcstEntries;
                cfs_calv_data[] sqcalvEntries = peakResultsDataEntry.SQCalvEntries;
                cfs_calm_data[] calmEntries = peakResultsDataEntry.SQCalmEntries;
                
                bool usingArea;
                IEnumerable<cfs_sqcst_data> filteredSqcst;
                // A result needs non-empty SQCST and SQCalv tables and an area or height SQCST row
                // for this peak name.
                if (sqcstEntries != null && sqcstEntries.Any() && sqcalvEntries != null && sqcalvEntries.Any() &&
                    GetChromFilteredSqcstResults(calcEntry.pk_name, sqcstEntries, out usingArea, out filteredSqcst))
                {
                    string peakValuesSource = GetCalibrationValuesSource(peakResultsDataEntry, calcEntry);
                    // Points come from the source peak's rows for this channel. A row with channel
                    // 0 also counts for channel 1, and for no other channel.
                    cfs_calv_data[] filteredCalv = sqcalvEntries.Where(entry => entry.pk_name == peakValuesSource
                        && (entry.channel_number == channelNo
                        || (entry.channel_number == 0 && channelNo == 1))).ToArray();

                    if (filteredCalv.Any())
                    {
                        // with Internal Standards there is special treatment for data
                        IEnumerable<DataPoint> dataPoints;
                        // With an internal standard calibration, a non-ISTD peak plots its
                        // response multiplied by the ISTD ratio, so area 200 with ratio 0.5 gives
                        // 100. The ISTD itself plots its raw area or height.
                        if (calmEntries[0].cal_type == CalibrationTypeEnum.Internal_Standard)
                        {
                            dataPoints =
                                filteredCalv.Select(
                                    entry =>
                                        !calcEntry.is_istd
                                            ? new DataPoint(entry.std_amt,
                                                usingArea
                                                    ? entry.std_area*entry.istd_ratio_area
                                                    : entry.std_hght*entry.istd_ratio_hght)
                                            : new DataPoint(entry.std_amt, usingArea ? entry.std_area : entry.std_hght));
                        }
                        else
                        {
                            dataPoints = filteredCalv.Select(entry => new DataPoint(entry.std_amt, usingArea ? entry.std_area : entry.std_hght));
                        }
                        // Every point is marked as used and gets a weight from the first calm
                        // entry's weighting formula.
                        r.PointSetUsed = CalibrationPointsUsed.All;
                        foreach (var point in dataPoints)
                        {
                            r.AddDirectCalibrationPoint(point, CalculateCalibrationPointWeight(calmEntries[0].weighting, point.X, point.Y));
                        }
                    }

                    // Only the first matching SQCST row supplies the coefficients, fit type, axes
                    // and statistics.
                    cfs_sqcst_data sqcstRow = filteredSqcst.First();

                    SetChromCalibrationAxes(r, peakResultsDataEntry, calcEntry.is_istd, usingArea, sqcstRow);

                    // All seven coefficients are copied; Order tells how many are meaningful.
                    r.Coeff0 = sqcstRow.coeff0;
                    r.Coeff1 = sqcstRow.coeff1;
                    r.Coeff2 = sqcstRow.coeff2;
                    r.Coeff3 = sqcstRow.coeff3;
                    r.Coeff4 = sqcstRow.coeff4;
                    r.Coeff5 = sqcstRow.coeff5;
                    r.Coeff6 = sqcstRow.coeff6;

                    r.FitType = GetCurveFitType(sqcstRow.curve_type);
                    r.ForceZero = sqcstRow.force_thro_origin;
                    r.LogLinear = false;
                    r.StandardError = sqcstRow.std_error;
                    // Order is one less than the coefficient count, so three coefficients give a
                    // quadratic order of 2.
                    r.Order = sqcstRow.num_coeffs - 1;

                    AddAdditionalChromCalibrationData(r.AdditionalData, filteredCalv);

                    // use_def picks the method-wide defaults from the first calm entry; otherwise
                    // the peak's own settings apply.
                    var weighting = calcEntry.use_def ? peakResultsDataEntry.SQCalmEntries[0].weighting : calcEntry.weighting;
                    var xTransform = calcEntry.use_def ? peakResultsDataEntry.SQCalmEntries[0].x_trans : calcEntry.x_trans;
                    var yTransform = calcEntry.use_def ? peakResultsDataEntry.SQCalmEntries[0].y_trans : calcEntry.y_trans;

                    // Set correlation coeff
                    if (r.FitType == ChromeleonCurveFitType.Linear && !r.ForceZero && weighting == WeightFormula.Weight_data_equally &&
                        xTransform == TransformationType.NoCalibration && yTransform == TransformationType.NoCalibration)
                    {
                        // The coefficient is the square root of the absolute coefficient of
                        // determination, so 0.9801 gives 0.99.
                        r.AdditionalData.Add(ImportCategory.Calibration, CorrelationCoeff, Math.Sqrt(Math.Abs(sqcstRow.coeff_of_det)));
                    }

                    r.AdditionalData.Add(ImportCategory.Calibration, "coeffOfDet",
                        sqcstRow.coeff_of_det);

                    r.AdditionalData.Add(ImportCategory.Calibration, "standard_deviation",
                        sqcstRow.std_error);
                    r.AdditionalData.Add(ImportCategory.Calibration, "calibration_weight",
                        GetCalibrationWeighting(weighting).ToString());

                    // The calibration type text is built from a copy of the first component's
                    // calibration settings, overwritten with this row's curve, weighting and zero
                    // type. It is skipped when the signal has no processing method or no
                    // components.
                    if (signal != null && signal.Chromatogram != null &&
                        signal.Chromatogram.Injection != null &&
                        signal.Chromatogram.Injection.ProcessingMethod != null &&
                        signal.Chromatogram.Injection.ProcessingMethod.Components.Count > 0)
                    {
                        var s = new CalibrationType(signal.Chromatogram.Injection.ProcessingMethod.Components.First());
                        s.CurveFitType = GetCurveFitType(sqcstRow.curve_type);
                        s.Weight = GetCalibrationWeighting(weighting);
                        s.ZeroType = sqcstRow.force_thro_origin
                            ? CalibrationZeroType.ForceThroughOrigin
                            : CalibrationZeroType.IgnoreOrigin;

                        r.AdditionalData.Add(ImportCategory.Calibration, "calibration_type", s.ToString());
                    }

                    r.AdditionalData.Add(ImportCategory.Calibration, CalFitEqn, sqcstRow.coeff_eq);

                    // Dictionary.Add throws when two SQCalc entries share a peak name. The
                    // per-channel catch in CreateChannels then reports it, and the rest of that
                    // channel is skipped.
                    var key = chromImport.AddCalibrationResult(r);
                    calResMap.Add(calcEntry.pk_name, key);
                }
            }

            return calResMap;
        }

        /// <summary>
        /// adds a value but replaces it with "N/C" in case the value is the NoCalc val
        /// </summary>
        /// <param name="pkdes"></param>
        /// <param name="category"></param>
        /// <param name="variableName"></param>
        /// <param name="value"></param>
        private static void AddNumericAdditionalValue(IAdditionalValueCollection pkdes, ImportCategory category, string variableName, double value)
        {
            // Values equal to NoCalcValue within the comparison tolerance are stored as the text
            // "N/C" instead of a number.
            if (Compare.EpsilonEquals(value, NoCalcValue))
            {
                pkdes.Add(category, variableName, "N/C");
            }
            else
            {
                pkdes.Add(category, variableName, value);
            }
        }

        private void AttachChangeHistoryFile()
        {
            try
            {
                // Path.GetTempFileName creates an empty file on disk, which remains even when no
                // history is written.
                m_ChangeHistoryTempFilename = Path.GetTempFileName();
            }
            catch (IOException temporaryFileerror)
            {
                Console.WriteLine(temporaryFileerror.Message);
                string tempDirectory;
                try
                {
                    tempDirectory = Path.GetTempPath();
                }
                catch 
                {
                    tempDirectory = string.Empty;
                }
                string errorMessage = string.Format(Properties.Resources.AtlasWorkbookConverter_TempFileCreationError,
                    tempDirectory);
                // The wrapped message names the temp directory, or an empty name if that too
                // cannot be found. Convert catches and reports this exception.
                throw new Exception(errorMessage, temporaryFileerror);
            }
            // A history file is attached only when there were history entries to write. Otherwise
            // a warning is raised and nothing is attached.
            if (WriteVhistEntriesToCsvFile(m_ChangeHistoryTempFilename))
            {
                IAssociatedFile fileInfo = new AssociatedFile(m_ChangeHistoryTempFilename, false,
                    "");
                // The attachment gets a fixed display name in place of the random temp file name.
                fileInfo.Name = @"AtlasChangeHistory.csv";
                m_Sequence.AssociatedFiles.Add(fileInfo);
                return;
            }
            
            var importArgs = ImportEventArgs.GeneralWarning(Properties.Resources.AtlasWorkbookConverter_NoChangeHistoryWarning);
            ImportHelper.RaiseImportEvent(this, importArgs);
        }

        private bool WriteVhistEntriesToCsvFile(string tempFileName)
        {
            bool result = false;
            // Returns false without writing when there is no file name or the workbook has no
            // history entries.
            if (!string.IsNullOrEmpty(tempFileName)
                && m_Workbook.VhistEntries.Count > 0)
            {
                try
                {
                    // The file is overwritten, not appended to, and written as UTF-8.
                    using (var stream = new StreamWriter(tempFileName, false, Encoding.UTF8))
                    {
                        var isFirstEntry = true;
                        // The header names come from the workbook dictionary. Only the first entry
                        // is told to write them, through isFirstEntry.
                        var headerStringArray = GetChangeHistoryColumnNames();

                        foreach (VhistData change in m_Workbook.VhistEntries)
                        {
                            var vialNumber = string.Empty;

                            change.WriteValues(stream, isFirstEntry, headerStringArray, vialNumber);
                            // Each entry is flushed as soon as it is written.
                            stream.Flush();
                            isFirstEntry = false;
                        }

                        result = true;
                    }
                }
                catch (Exception exc)
                {
                    Console.WriteLine(exc.Message);
                    string tempDirectory = string.Empty;
                    try
                    {
                        tempDirectory = Path.GetTempPath();
                    }
                    // ReSharper disable EmptyGeneralCatchClause
                    catch
                    // ReSharper restore EmptyGeneralCatchClause
                    {
                        // expected behavior when the temp directory cannot be determined
                        // leave the field empty
                    }
                    string errorMessage = string.Format(Properties.Resources.AtlasWorkbookConverter_TempFileAccessError, tempDirectory);
                    // Any write failure is rethrown with the temp directory in the message, or
                    // with an empty name if that cannot be found.
                    throw new Exception(errorMessage, exc);
                }
            }
            return result;
        }

        private List<string> GetChangeHistoryColumnNames()
        {
            // The order of these fourteen names is the column order of the CSV header, with
            // English fallbacks where the dictionary has no entry.
            var result = new List<string>();
            var colNameFinder = new ColumnNameRetriever(m_Workbook.ExtendedDictionary, VhistTableId);

            result.Add(colNameFinder.GetName("DATE") ?? "Date");
            result.Add(colNameFinder.GetName("WHO") ?? "User Name");
            result.Add(colNameFinder.GetName("FROM") ?? "Computer");
            result.Add(colNameFinder.GetName("CHANGE") ?? "Change");
            result.Add(colNameFinder.GetName("TABLEID") ?? "Table");
            result.Add(colNameFinder.GetName("ROW") ?? "Row");
            result.Add(colNameFinder.GetName("TOROW") ?? "To Row");
            result.Add(colNameFinder.GetName("FIELD") ?? "Field");
            result.Add(colNameFinder.GetName("NEWVALUE") ?? "New Value");
            result.Add(colNameFinder.GetName("OLDVALUE") ?? "Old Value");
            result.Add(colNameFinder.GetName("TRANSDATAID") ?? "Data Id");
            result.Add(colNameFinder.GetName("TRANSUSERNAME") ?? "Full Name");
            result.Add(colNameFinder.GetName("DESCRIPTION") ?? "Change Description");
            result.Add(colNameFinder.GetName("METHODID") ?? "Method Id");
            return result;
        }
        #endregion

        #region ColumnNameRetriever class

        /// <summary>
        /// Looks up column display names in the extended data dictionary of a table.
        /// </summary>
        internal class ColumnNameRetriever
        {
            /// <summary>
            /// Holds only the dictionary rows of one table, filtered once in the constructor.
            /// </summary>
            private readonly ReadOnlyCollection<cfs_exdd_data> m_Collection;

            public ColumnNameRetriever(IEnumerable<cfs_exdd_data> collection, uint tableFilterId)
            {
                m_Collection = collection.FilterByTableId(tableFilterId);
            }

            public string GetName(string columnId)
            {
                // Column ids are compared exactly, and the first matching row wins. A missing id
                // gives null, which is why every caller adds a fallback with ??.
                string[] names =
                    m_Collection.Where(c => c.ColumnId.Equals(columnId)).Select(c => c.ColumnName).ToArray();
                if (names.Any())
                { 
                    return names.First();
                }
                return null;
            }
        }
        #endregion

        #region Private Field Members

        // Variables to hold names of containers

        private const string AmountAbsHeightId = "amount_abs_height";
        /// <summary>
        /// Container ids shared by the metadata registration and the value writing; a name changed
        /// on one side must change on the other.
        /// </summary>
        private const string AmountNormAreaId = "amount_norm_area";
        private const string AmountNormHeightId = "amount_norm_height";
        private const string AmountPctHeightId = "amount_pct_height";
        private const string AsymmRatioId = "asymm_ratio";
        private const string ColCapId = "colCapacity";
        private const string PurityId = "purity";
        private const string SpectralMaxId = "spectral_maximum";
        private const string FeaturesId = "features";
        private const string ResRatioId = "resolution_ratio";
        private const string UncorrAreaId = "uncorrected_area";

        
        /// <summary>
        /// Library containers written once per hit, with the hit index appended by BuildName.
        /// </summary>
        private const string LibraryPathId = "library_path";
        private const string LibEntryNo = "library_entry_no";

        /// <summary>
        /// Holds the calibration's coefficient equation text for each result.
        /// </summary>
        private const string CalFitEqn = "fit_equation";

        private const string PgfId = "pgf";
        private const string UserEqnWarnId = "user_eqn_warn";
        private const string CorrectionsId = "corrections";
        private const string RetValueId = "ret_value";
        private const string RelRetTimeId = "rel_ret_time";
        private const string QuantWarnAreaId = "quant_warn_area";
        private const string QuantWarnHeightId = "quant_warn_height";
        private const string ScaledPkXId = "scaled_pk_x";
        private const string IdMthPkXId = "id_mth_pk_x";
        private const string StatsWarnId = "stats_warn";
        private const string StatsAvailId = "stats_avail";

        private const string ColEffBase = "col_eff_base";

        private const string RetTime = "ret_time";
        private const string TailFactor = "tail_factor";

        // PEAK AREA REL
        private const string AreaPc = "area_pc";

        private const string RawMaxYId = "raw_max_y";

        private const string RawHeightId = "raw_height";

        private const string GroupNoId = "group_no";

        /// <summary>
        /// Per-point calibration containers. Each value is written with a 1-based point index
        /// appended by BuildName.
        /// </summary>
        private const string CalDilFactorId = "calPoint_dilfactor";
        private const string CalChannelNoId = "calPoint_channelno";
        private const string CalInjStatId = "calPoint_injstat";
        private const string CalInjNoId = "calPoint_injno";
        private const string CalIstdRatAreaId = "calPoint_istd_ratio_area";
        private const string CalIstdRatHeightId = "calPoint_istd_ratio_height";
        private const string CalPeakNameId = "calPoint_peakname";
        private const string CalRfAreaId = "calPoint_rf_area";
        private const string CalRfHeightId = "calPoint_rf_height";
        private const string CalRrfAreaId = "calPoint_rrf_area";
        private const string CalRrfHeightId = "calPoint_rrf_height";
        private const string CalSamNoId = "calPoint_sam_no";
        private const string CalStdAmountId = "calPoint_std_amt";
        private const string CalStdAreaId = "calPoint_std_area";
        private const string CalStdConcId = "calPoint_cal_conc";
        private const string CalStdHeightId = "calPoint_std_height";
        private const string CalStdIdId = "calPoint_std_id";
        private const string CalStdPurityId = "calPoint_std_purity";
        private const string CalStdVolId = "calPoint_std_volume";
        /// <summary>
        /// Written only for unweighted linear fits with no transformations that are not forced
        /// through zero.
        /// </summary>
        private const string CorrelationCoeff = "correlation_coeff";
        /// <summary>
        /// Calibration and integration method names per injection, filled by CreateInjections and
        /// read by CreateProcessingMethods to build the processing method key.
        /// </summary>
        private readonly IDictionary<IInjection, string> m_CalibrationMethodNames;
        /// <summary>
        /// Sanitised signal name for each Atlas channel number, first name wins. Filled while
        /// injections and channels are read, and read when events and components are given a
        /// channel.
        /// </summary>
        private readonly IDictionary<int, string> m_ChannelNumberNames;
        private readonly DataId m_DataId;
        /// <summary>
        /// Keeps each injection's workbook data, so Convert can create its channels after the
        /// processing methods exist.
        /// </summary>
        private readonly IDictionary<IInjection, InjectionData> m_InjectionDataItems;
        private readonly IDictionary<IInjection, string> m_IntegrationMethodNames;
        /// <summary>
        /// Workbook method data for each processing method that CreateProcessingMethod found a
        /// match for; Convert builds components from it.
        /// </summary>
        private readonly IDictionary<IProcessingMethod, MethodData> m_MethodDataItems;
        private readonly ISequence m_Sequence;
        /// <summary>
        /// First inject volume seen for each standard level, keyed by std_id.
        /// </summary>
        private readonly IDictionary<string, double> m_StandardVolumes;
        private readonly ICollection<string> m_VcalCustomFields;
        private readonly ICollection<string> m_VsamCustomFields;
        private readonly ICollection<string> m_ISTDCustomFields;
        private readonly WorkbookData m_Workbook;
        private string m_ChangeHistoryTempFilename;
        #endregion

        #region Custom Fields

        /// <summary>
        /// VSAM column ids copied into m_VsamCustomFields, which become injection custom fields.
        /// </summary>
        private static readonly string[] s_VsamCustomFieldColumnIDs = new string[]
        {
            "sup1", "sup2", "sup3", "sup4", "sup5",
            "sut1", "sut2", "sut3",
            "bad_inj_mask", "sam_conc", "blank_di", "rt_update_mode", "rf_update_mode", "sam_id"
        };
        /// <summary>
        /// CALC column ids copied into m_VcalCustomFields, which become component custom fields.
        /// </summary>
        private static readonly string[] s_VcalCustomFieldColumnIDs = new string[]
        {
            "cup1", "cup2", "cup3", "cup4", "cup5",
            "cut1", "cut2", "cut3",
            "purity", "extrap_hi_type", "extrap_lo_type", "extrap_hi_pc", "extrap_lo_pc", "y_trans"
        };

        /// <summary>
        /// ISTD concentration column ids. CreateInjections reads them from the VSAM table, like the
        /// VSAM fields.
        /// </summary>
        private static readonly string[] s_ISTDCustomFieldColumnIDs = new string[]
        {
            "istd_conc1", "istd_conc2", "istd_conc3", "istd_conc4", "istd_conc5",
            "istd_conc6", "istd_conc7", "istd_conc8", "istd_conc9", "istd_conc10"
        };

        #endregion

        #region Data Import Support Constants

        /// <summary>
        /// Extensions of workbook folder files that LoadAttachments does not attach, compared
        /// case-insensitively.
        /// </summary>
        static readonly string[] s_ExcludeExtensions = new[]
        {
            ".ana",
            ".mth",
            ".lck",
            ".usr",
            ".req",
        };
        #endregion

        #region Constants
        /// <summary>
        /// Workbook method names split on this into alias and remainder; CreateProcessingMethod
        /// accepts only names with exactly two parts.
        /// </summary>
        private const string MethodNameSeparator = "|||";

        //this is to distinguish between the 'normal' processing method in the report datasets and the generated processing methods like CalcIstd and CalcAll
        //the generated processing methods do not require a call to Mivotor.Chromeleon.Processing.Reports.AutomaticPeakDetection
        private const string AliasPrefix = "Alias::";

        /// <summary>
        /// Processing method key and name: integration method first, then calibration method,
        /// joined by a colon.
        /// </summary>
        private const string ProcessingMethodNameFormat = "{0}:{1}";

        /// <summary>
        /// Eight digits, a dot, one letter and two digits, such as "12345678.A01"; LoadAttachments
        /// skips any file whose name contains this.
        /// </summary>
        private const string DataFilePattern = @"([0-9]{8})\.[A-Za-z]([0-9]{2})";
        /// <summary>
        /// Group name for unidentified peaks in the chromatogram results. In SQCST lookups it
        /// stands for rows with an empty peak name.
        /// </summary>
        private const string UnidentifiedString = "_?Unident";

        // value used by the workbook for "not calculated"
        private const double NoCalcValue = 1e+25;

        // peak feature flags
        private const int ShoulderFeatureFlag = 128;
        /// <summary>
        /// Bit masks tested against peak.features in SetBasicPeakProperties. The shoulder bit takes
        /// precedence over the valley bit.
        /// </summary>
        private const int ValleyFeatureFlag = 512;

        // workbook table identifiers
        private const uint VsamTableId = 184614918u;
        /// <summary>
        /// Table filters for the extended dictionary and custom field lookups. VSAM and CALC select
        /// custom field columns, while the others select column display names.
        /// </summary>
        private const uint PeakTableId = 184614921u;
        private const uint CalcTableId = 184614922u;
        private const uint VhistTableId = 184614926u;
        private const uint LibrarySearchTableId = 33554449u;
        private const uint CalStdTableId = 16777221u;

        #endregion
    }
}
