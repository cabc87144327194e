using System;
using System.Linq;
using System.Xml;
using Brimerel.Chromeleon.SieveData;
using Mivotor.Chromeleon.Data;
using Mivotor.Chromeleon.Evaluation.ReportCategories.NonTargetedMS;
using Mivotor.Chromeleon.Functionality.DataItemUtilities;

namespace Brimerel.Chromeleon.NonTargetedMSProcessing
{
    /// <summary>
    /// The status of an injection's component detection ("sieve") results, which the non-targeted MS
    /// report variable reads (062's NonTargetedMSReportObject); registered by 005's InstanceController.
    /// Written from that caller and 020's sieve extensions: no results, results made with other
    /// parameters, results without frames, frames of an injection that holds no MS raw data (so no
    /// frame can have an MS/MS spectrum), else valid. The frame-wise evaluation keeps the MS/MS error
    /// only where the data presentation layout shows the frame table (052's "nontargetedms_frames_table").
    /// </summary>
    public class SieveResultStatusEvaluator : ISieveResultStatusEvaluator
    {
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
            if (injection.MSRawItems == null || injection.MSRawItems.Count == 0)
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

        /// <summary>Whether an element of the layout names the frame table (in an attribute or as its text).</summary>
        private static bool ShowsFrameTable(XmlDocument layout)
        {
            return layout.SelectNodes("//*").Cast<XmlElement>().Any(element =>
                element.Attributes.Cast<XmlAttribute>().Any(attribute => attribute.Value == FrameTableId)
                || (element.ChildNodes.Count == 1 && element.FirstChild is XmlText && element.InnerText == FrameTableId));
        }
    }
}
