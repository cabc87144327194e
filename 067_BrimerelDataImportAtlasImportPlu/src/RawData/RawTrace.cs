/*
 * Wraps one chromatogram trace. Its enumerator converts each x from seconds to minutes and keeps
 * y; for example, 30 becomes 0.5. GetMetadata combines the channel entries with instrument
 * information into a SignalMetadata.
 */
#region Using Directives

using System;
using System.Globalization;

using Mivotor.Chromeleon.Data;
using Mivotor.Chromeleon.Data.Common;
using Mivotor.Chromeleon.RawData;

using DS2KRIOLib;

using Brimerel.Informatics.CDS.Processing.AtlasWorkbookData;
using Brimerel.Informatics.CDS.Processing.CDSDataDefinitions;

#endregion Using Directives

namespace Brimerel.DataImport.AtlasImportPlugin.RawData
{
    internal sealed class RawTrace : Raw2DBase
    {
        // overrides

        /// <summary>
        /// Retrieves the signal metadata from the channel data and the instrument information passed in <paramref name="args"/>.
        /// </summary>
        /// <returns>A populated metadata structure.</returns>
        public override object GetMetadata(params object[] args)
        {
            // Arguments are matched by type in any order. If several have the same type, the last
            // one wins, and a missing ChannelData or cfs_iif_data raises ArgumentException.
            ChannelData cd = null;
            cfs_iif_data ii = null;
            foreach (var arg in args)
            {
                if (arg is ChannelData)
                {
                    cd = arg as ChannelData;
                }

                if (arg is cfs_iif_data)
                {
                    ii = arg as cfs_iif_data;
                }
            }

            if (ii == null || cd == null)
            {
                throw new ArgumentException();
            }

            cfs_channel_data channelEntries = cd.ChannelEntries;

            // A null channel name, detector description or channel description falls back to
            // Signal or to empty text.
            string channelName = channelEntries.channel_name ?? "Signal";
            string detectorDescription = channelEntries.detector_descr ?? string.Empty;
            string label = channelEntries.channel_descr ?? string.Empty;

            var metaData = new SignalMetadata()
            {
                SignalAxis = new Axis(),
                TimeAxis = new Axis()
            };

            string unit;
            string quantity;
            // The instrument's Y-axis label is split into quantity and unit; for example,
            // "Absorbance (mAU)" gives Absorbance and mAU.
            GetAxisLabels(ii.YAxisLabel, out unit, out quantity);
            metaData.SignalAxis.Unit = unit;
            metaData.SignalAxis.Quantity = quantity;

            metaData.TimeAxis.Unit = "min";
            metaData.TimeAxis.Quantity = "Time";
            metaData.ChannelName = DataItemArgumentTester.SanitiseItemName(channelName, ItemTypeId.Signal, Properties.Resources.AtlasImportPlugin_NameSeparator);
            // Count is the raw point count from construction, not the number the enumerator yields
            // when it stops at a non-rising x.
            metaData.DataPointCount = Count;
            metaData.DetectorDevice = detectorDescription;
            metaData.DriverId = cd.ChannelEntries.device_id.ToString(CultureInfo.InvariantCulture);
            metaData.IsContinuous = true;
            // Auxiliary channels are marked as not evaluated.
            metaData.IsEvaluated = !cd.ChannelEntries.IsAuxiliary;
            metaData.IsFinished = true;
            metaData.Label = label;
            // FSD is scaled by 1000; for example, 2.5 becomes 2500.
            metaData.LegacyDetectorRangeMax = ii.FSD * 1000;
            metaData.LegacyFactor = 1.0;
            // The user is the account running the import process, not a value from the workbook.
            metaData.User = Environment.UserName;

            return (metaData);
        }

        public override Raw2DEnumeratorBase GetEnumerator()
        {
            return (new RawTraceEnumerator(RawDataPoints, Count));
        }

        internal class RawTraceEnumerator : Raw2DEnumeratorBase
        {
            public RawTraceEnumerator(IRawDataPoints rawDataPoints, int count)
                : base(rawDataPoints, count)
            {
                Index = 0;
            }

            protected override DataPoint GetDataPoint(double x, double y)
            {
                x = x.FromSecondsToMinutes();
                return (new DataPoint(x, y));
            }
        }

        #region Constructors (1)

        public RawTrace(IRawDataTrace rawDataTrace) : base(rawDataTrace)
        {
        }

        #endregion Constructors (1)
    };
}
