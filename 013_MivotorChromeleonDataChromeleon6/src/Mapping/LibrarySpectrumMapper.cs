/*
 * Loads a single spectrum from a Chromeleon 6 spectra library into a library spectrum item:
 * points, names, detector details, scan and signal axes, and a link back to the injection the
 * spectrum came from. The link is found by looking up the spectrum's sequence in the item cache
 * and matching injections by raw ID; when that fails, a chrom URI is built from the sequence path
 * and raw ID instead.
 */
using System;
using Mivotor.Chromeleon.Data.Chromeleon6DataAccess.Aspects;
using Mivotor.Chromeleon.RawData;
using Axis = Mivotor.Chromeleon.RawData.Axis;

namespace Mivotor.Chromeleon.Data.Chromeleon6DataAccess.Mapping
{
    [LogAtDebugLevelBeforeAndAfter]
    internal class LibrarySpectrumMapper : BaseChromeleon6Mapper
    {
        public LibrarySpectrumMapper(Chromeleon6ConnectionAdapter connectionAdapter)
            : base(connectionAdapter, typeof(ILibrarySpectrum))
        {
        }

        /// <summary>
        /// A library entry is addressed by its library and its index there.
        /// </summary>
        public override void LoadData(IDataItem item)
        {
            // The item's ID resolves to a ChildIndexObjLocation, whose Index selects the spectrum
            // inside the library.
            var data = ((LibrarySpectrum)item).Data;
            var location = (ChildIndexObjLocation)ConnectionAdapter.ObjLocationGuidMapping.GetObjLocation(item.Id);
            CM6SDKLib.CmObjLocation libraryLocation = location.CreateCmObjLocation();
            CM6SDKLib.CmSpecLib library = null;
            CM6SDKLib.CmLibSpectrum cm6LibSpectrum = null;
            try
            {
                InitializeCreationAndUpdateTime(data);
                library = libraryLocation.SpecLib();
                cm6LibSpectrum = library.GetLibSpectrum(location.Index);

                var points = MappingHelper.GetSpectrumPointList(cm6LibSpectrum);
                data.Points = points;
                data.Title = cm6LibSpectrum.Name;
                data.Comment = cm6LibSpectrum.Comment;
                data.RetentionTime = cm6LibSpectrum.RetTime;
                data.DetectorDevice = cm6LibSpectrum.Detector;
                data.DetectorSerialNumber = cm6LibSpectrum.Detector_SerialNo;
                data.ScanAxis = new Axis(cm6LibSpectrum.WavelengthMin, cm6LibSpectrum.WavelengthMax, cm6LibSpectrum.DimensionWavelength);
                data.SignalAxis = CreateSignalAxis(points, cm6LibSpectrum);
                // May be null when the spectrum has no sequence path and its injection cannot be
                // resolved.
                data.OriginalInjectionUrl = GetInjectionUri(cm6LibSpectrum.SequencePath, cm6LibSpectrum.SampleRawID);
            }
            finally
            {
                // Released in the reverse order of opening, also when reading throws; any object
                // not yet opened is still null here.
                SafeReleaseComObject(cm6LibSpectrum);
                SafeReleaseComObject(library);
                SafeReleaseComObject(libraryLocation);
            }
        }

         private static Uri GetInjectionUri(string sequencePath, string sampleRawId)
         {
             Uri result = GetResolvedInjectionUri(sequencePath, sampleRawId);
             if (result != null)
             {
                 return result;
             }
             Uri fallback = CreateUnresolvableInjectionUri(sequencePath, sampleRawId);
             return fallback;
         }
 
         /// <summary>
         /// Both a raw ID and a sequence found in the item cache are needed; otherwise null lets
         /// the caller fall back.
         /// </summary>
         private static Uri GetResolvedInjectionUri(string sequencePath, string sampleRawId)
         {
             if (!string.IsNullOrEmpty(sampleRawId))
             {
                 ISequence sequence = TryGetSequence(sequencePath);
                 if (sequence != null)
                 {
                     return GetUriOfInjectionWithSampleRawId(sequence, sampleRawId);
                 }
             }
 
             return null;
         }
 
         private static Uri GetUriOfInjectionWithSampleRawId(ISequence sequence, string sampleRawId)
         {
             foreach (IInjection injection in sequence.Injections)
             {
                 // The first injection whose raw ID equals the spectrum's is used; when none
                 // matches, null is returned.
                 if (GetRawId(injection) == sampleRawId)
                 {
                     return ReplaceHostWithLocalhost(injection.Url);
                 }
             }
             return null;
         }
 
         private static ISequence TryGetSequence(string sequencePath)
         {
             if (!string.IsNullOrEmpty(sequencePath))
             {
                 Uri sequenceUri = CreateSequenceUri(sequencePath);
                 if (sequenceUri != null)
                 {
                     // Any exception from the cache lookup is swallowed, so the caller falls back
                     // to the unresolved URI.
                     try
                     {
                         IDataItem item;
                         if (ItemCache.TryGetItem(sequenceUri, out item))
                         {
                             return item as ISequence;
                         }
                     }
                     catch
                     {
                     }
                 }
             }
 
             return null;
         }
 
         private static Uri ReplaceHostWithLocalhost(Uri source)
         {
             var uriBuilder = new UriBuilder(source) {Host = "localhost"};
             return uriBuilder.Uri;
         }
 
         private static Uri CreateUnresolvableInjectionUri(string cm6SequencePath, string cm6SampleRawId)
         {
             if (string.IsNullOrEmpty(cm6SequencePath))
             {
                 return null;
             }
 
             string uriAsString = string.Format("chrom://localhost/{0}.seq/[{1}].smp", cm6SequencePath.Replace('\\', '/'), cm6SampleRawId);
             return TryCreateUri(uriAsString);
         }
 
         internal static Uri CreateSequenceUri(string cm6SequencePath)
         {
             string uriAsString = string.Format("chrom://localhost/{0}.seq", cm6SequencePath.Replace('\\', '/'));
             return TryCreateUri(uriAsString);
         }
 
         private static Uri TryCreateUri(string uriAsString)
         {
             Uri result;
             // The result stays null when the string is not a valid absolute URI.
             Uri.TryCreate(uriAsString, UriKind.Absolute, out result);
             return result;
         }

        private static Axis CreateSignalAxis(SpectrumPointList points, CM6SDKLib.CmLibSpectrum cm6LibSpectrum)
        {
            var signalAxis = new Axis();
            // Without points, Min and Max keep the defaults of a new Axis; the unit is set from
            // DimensionSignal in every case.
            if (points != null)
            {
                DataPointsStatistic yAxisStatistic = points.ComputeStatisticalValuesAndCheckPoints();
                signalAxis.Min = yAxisStatistic.YMin;
                signalAxis.Max = yAxisStatistic.YMax;
            }
            signalAxis.Unit = cm6LibSpectrum.DimensionSignal;
            return signalAxis;
        }
    }
}
