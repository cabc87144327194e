using DS2KRIOLib;
using Brimerel.DataImport.AtlasImportPlugin.Properties;
using Brimerel.DataImport.Utilities;
using Brimerel.Informatics.CDS.Processing;
using CDSDataDefinitions = Brimerel.Informatics.CDS.Processing.CDSDataDefinitions;

namespace Brimerel.DataImport.AtlasImportPlugin.RawData
{
    internal sealed class RawHelper
    {
        /// <summary>
        /// Builds the identifier from folder, base channel, sample, injection and descriptor. For
        /// example, folder "W", channel 3, sample 12, injection 5 and descriptor "D" give
        /// "W\00030012.r05!12,5,3!D".
        /// </summary>
        private const string RawDataIdentifierFormat =
            "{0}\\{1:0000}{2:0000}.r{3:00}!{2},{3},{1}!{4}";

        public static bool TryOpenRawDataFile(string workbookFolder, int sample,
            int injection, CDSDataDefinitions.cfs_channel_data channelData,
            CDSDataDefinitions.cfs_iif_data iifData, out Raw2DBase raw2D,
            out Raw3DBase raw3D)
        {
            // The same identifier is used for Open, OpenTrace, GetSpectra and Close, so every call
            // in TryOpen refers to the same data.
            var rawDataIdentifier = string.Format(RawDataIdentifierFormat,
                workbookFolder, channelData.base_channel, sample, injection,
                iifData.DataDescriptor);
            IRawDataTrace dataTrace = null;
            IRawDataSpectra dataSpectra = null;
            var success = false;
            var providerFound = true;

            // NOTE The file name is derived from the channel state information and
            // maps to the file name used to write out the data from the instrument.
            // NOTE The kind of RIO object that the data are written in is determined
            // by the "provider_no" value. The supported values are:
            //   potsRawDataProviderAtlasInjMemory = 0
            //   potsRawDataProviderAtlasYCalibData = 1
            //   potsRawDataProviderBrimerelRIO = 6
            // Attempting to open a file using a provider for a different kind of RIO
            // object will fail, so the "provider_no" is the "right" RIO object but
            // other attempts are made upon failure in case of a discrepancy.
            switch (channelData.provider_no)
            {
                case CDSDataDefinitions.RawDataProvider
                        .potsRawDataProviderAtlasInjMemory:
                    success = TryOpen<NEORIOLib.AtlasRawDataClass>(rawDataIdentifier,
                        out dataTrace, out dataSpectra);
                    break;
                case CDSDataDefinitions.RawDataProvider
                        .potsRawDataProviderAtlasYCalibData:
                    success = TryOpen<XCALRIOLib.XcalRawDataClass>(rawDataIdentifier,
                        out dataTrace, out dataSpectra);
                    break;
                case CDSDataDefinitions.RawDataProvider
                        .potsRawDataProviderBrimerelRIO:
                    success = TryOpen<DS2KRIOLib.DS2KRawDataClass>(rawDataIdentifier,
                        out dataTrace, out dataSpectra);
                    break;
                default:
                    providerFound = false;
                    break;
            }
            
            // NOTE Fix for CHRODMG-12347 incorrect raw data peaks
            // Some of the data from the old Xcal instruments was dumped in Brimerel
            // RIO format (i.e. the provider_no is 6 or 0x06), but the DS2KRIO object
            // used to open the data does not have their linear conversion to
            // PicoCoulombs (PC = A + (B * Pulses)). Therefore fall back to another RIO
            // object in cases where the DS2KRIO object has a NaN or Inf xFactor.
            if (success && channelData.provider_no ==
                    CDSDataDefinitions.RawDataProvider.potsRawDataProviderBrimerelRIO &&
                dataTrace != null)
            {
                // An infinite or NaN xFactor means this reader has no valid scaling for the data,
                // so the open is treated as failed and the Atlas reader below gets a chance.
                if (double.IsInfinity(dataTrace.xFactor) ||
                    double.IsNaN(dataTrace.xFactor))
                {
                    success = false;
                }
            }
            
            // NOTE Support importing a workbook even if the provider_no is wrong
            if (!success && channelData.provider_no !=
                CDSDataDefinitions.RawDataProvider.potsRawDataProviderAtlasInjMemory)
            {
                // The fallback is skipped when the Atlas reader was the first choice, so that
                // reader never runs twice for the same identifier.
                success = TryOpen<NEORIOLib.AtlasRawDataClass>(rawDataIdentifier, out
                    dataTrace, out dataSpectra);
                if (success)
                {
                    var type = EnumDisplayNameAttribute.GetDisplayName(
                        channelData.provider_no, ',');
                    var expectedType = EnumDisplayNameAttribute.GetDisplayName(
                        CDSDataDefinitions.RawDataProvider
                            .potsRawDataProviderAtlasInjMemory, ',');
                    // This warning is raised only when the fallback succeeds. It names the
                    // recorded format and the one that was actually read.
                    var msg = string.Format(Resources.DataInDifferentFormat,
                        type, expectedType);
                    var args = ImportEventArgs.GeneralWarning(msg);
                    ImportHelper.RaiseImportEvent(null, args);
                }
            }
            
            // NOTE Employ guidance to manage import warnings and errors
            if (!providerFound && !success)
            {
                var type = EnumDisplayNameAttribute.GetDisplayName(
                    channelData.provider_no, ',');
                var info = string.Format(Resources.DataInUnsupportedFormat, type);
                var args = ImportEventArgs.GeneralWarning(info);
                ImportHelper.RaiseImportEvent(null, args);
            }
            else if (!success)
            {
                var msg = Resources.UnableToOpenRawData;
                var args = ImportEventArgs.GeneralError(msg);
                ImportHelper.RaiseImportEvent(null, args);
            }
            // The wrappers are built even when success is false, so a caller may get a non-null
            // result from a rejected DS2K read whose xFactor was invalid.
            raw2D = dataTrace != null ? new RawTrace(dataTrace) : null;
            raw3D = dataSpectra != null ? new RawSpectra(dataSpectra) : null;
            return success;
        }
        
        /// <summary>
        /// The underlying method to support trying to open raw data.
        /// </summary>
        internal static bool TryOpen<T>(string identifier,
            out IRawDataTrace rawDataTrace, out IRawDataSpectra rawDataSpectra)
            where T : class, new()
        {
            IRawData dataStore = null;
            try
            {
                // T has no interface constraint, so the cast through object throws for a type that
                // is not IRawData; the outer catch turns that into a plain failure.
                dataStore = (IRawData)(object)new T();
                dataStore.Open(identifier);
                try
                {
                    // Trace and spectra are read independently so that a store with only one of
                    // them still counts as a success.
                    dataStore.OpenTrace(identifier, out rawDataTrace);
                }
                catch
                {
                    rawDataTrace = null;
                }
                try
                {
                    dataStore.GetSpectra(identifier, out rawDataSpectra);
                }
                catch
                {
                    rawDataSpectra = null;
                }
                // A trace with no points and an empty spectra count as nothing read, so an object
                // that opens but holds no data reports failure and triggers the fallback.
                var keepTrace = rawDataTrace != null && rawDataTrace.RawDataPoints !=
                                                        null &&
                                rawDataTrace.RawDataPoints.Count != 0;
                var keepSpectra = rawDataSpectra != null && rawDataSpectra.Count != 0;
                return keepTrace || keepSpectra;
            }
            catch
            {
                rawDataTrace = null;
                rawDataSpectra = null;
                return false;
            }
            finally
            {
                // Close runs on success and failure alike, and after the out values are set; a
                // throw from it is swallowed so it cannot change the result.
                if (dataStore != null)
                {
                    try
                    {
                        dataStore.Close(identifier);
                    }
                    catch
                    {
                        // Do nothing, as not reading from the object anymore
                    }
                }
            }
        }
    }
}
