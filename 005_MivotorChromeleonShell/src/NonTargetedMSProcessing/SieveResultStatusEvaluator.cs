using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using Brimerel.Chromeleon.SieveData;
using BrimerelFisher.CommonCore.Data.Business;
using Mivotor.Chromeleon.Data;
using Mivotor.Chromeleon.Data.Interfaces;
using Mivotor.Chromeleon.Evaluation.ReportCategories.NonTargetedMS;
using Mivotor.Chromeleon.Functionality.DataItemUtilities;
using Mivotor.Chromeleon.RawData;

namespace Brimerel.Chromeleon.NonTargetedMSProcessing
{
    /// <summary>
    /// The status of an injection's component detection ("sieve") results, which the non-targeted MS report variable
    /// reads (062's NonTargetedMSReportObject); registered by 005's InstanceController. Written from that caller and
    /// 020's sieve extensions: no results, results made with other parameters than the current ones, results without
    /// frames, a frame without an MS/MS spectrum (no ms2 scan of the injection's MS data with its precursor in the
    /// frame's mass range within the frame's time range), else valid. The frame-wise evaluation keeps the MS/MS error
    /// only where the data presentation layout shows the frames (052's frame table, "nontargetedms_frames_table").
    /// </summary>
    public class SieveResultStatusEvaluator : ISieveResultStatusEvaluator
    {
        private const string MsMsScanFilter = "ms2";
        private const string FrameTableId = "nontargetedms_frames_table";

        public SieveResultStatus Evaluate(IInjection injection)
        {
            if (injection == null)
                throw new ArgumentNullException(nameof(injection));

            if (!injection.HasSieveResults())
                return SieveResultStatus.NoResults;
            if (!injection.HasValidSieveResults())
                return SieveResultStatus.ParametersChanged;

            SieveResults results = injection.GetSieveResults(true);
            if (results == null || results.Frames.Count == 0)
                return SieveResultStatus.NoFrames;

            // The results come from the injection's first MS raw data, as 020 reads their traces.
            IList<IMassSpectrum> msMsSpectra = injection.MSRawItems == null || injection.MSRawItems.Count == 0
                ? new List<IMassSpectrum>()
                : injection.MSRawItems[0].GetSpectra(MsMsScanFilter, ExtractScanOptions.PreferCentroidStream);
            if (results.Frames.Any(frame => !msMsSpectra.Any(spectrum => IsOfFrame(spectrum, frame))))
                return SieveResultStatus.FrameNoMsMsError;
            return SieveResultStatus.Valid;
        }

        public SieveResultStatus EvaluateByFrames(IInjection injection, XmlDocument layout)
        {
            if (layout == null)
                throw new ArgumentNullException(nameof(layout));

            SieveResultStatus status = Evaluate(injection);
            if (status == SieveResultStatus.FrameNoMsMsError && !ShowsFrameTable(layout))
                return SieveResultStatus.Valid;
            return status;
        }

        /// <summary>Whether the spectrum is an MS/MS scan inside the frame: its time in the frame's, a precursor in its masses.</summary>
        private static bool IsOfFrame(IMassSpectrum spectrum, Frame frame)
        {
            if (spectrum.RetentionTime < frame.TimeStart || spectrum.RetentionTime > frame.TimeStop || spectrum.Scan == null)
                return false;
            ScanDefinition definition = ScanDefinition.FromString(spectrum.Scan.ScanType ?? string.Empty);
            return definition.Precursors.Any(precursor => precursor.Mass >= frame.MassStart && precursor.Mass <= frame.MassStop);
        }

        /// <summary>Whether an element of the layout names the frame table (in an attribute or as its text).</summary>
        private static bool ShowsFrameTable(XmlDocument layout)
        {
            return layout.SelectNodes("//*").Cast<XmlElement>().Any(element =>
                element.Attributes.Cast<XmlAttribute>().Any(attribute => attribute.Value == FrameTableId)
                || (element.ChildNodes.Count == 1 && element.FirstChild is XmlText && element.InnerText == FrameTableId));
        }
    }
}
