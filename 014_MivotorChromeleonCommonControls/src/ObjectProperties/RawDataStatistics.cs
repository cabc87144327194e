/*
 * Charts how much raw-data storage one data item uses, split by kind of raw data. Initialize
 * stores the item and passes a title to the base class. GetBackgroundTaskResult looks up the
 * item's raw-data statistic through the item cache by its URL. BackgroundTaskCompletedSuccessfully
 * formats the total size and file count, then adds one chart point per data kind that has files.
 * The stored item must be set by Initialize before the task result is requested, because that
 * method reads it.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using Mivotor.Chromeleon.Data;
using Mivotor.Chromeleon.Data.Common;
using Mivotor.Chromeleon.CommonControls.Properties;
using System.Globalization;

namespace Mivotor.Chromeleon.CommonControls.ObjectProperties
{
    public partial class RawDataStatistics : DataItemStatistics
    {
        /// <summary>
        /// Set by Initialize; null until then.
        /// </summary>
        private IDataItem m_DataItem;

        /// <summary>
        /// Designer constructor; Initialize must be called before the statistics are gathered.
        /// </summary>
        public RawDataStatistics()
        {
            this.InitializeComponent();
        }

        public RawDataStatistics(IDataItem dataItem)
            : this()
        {
            this.Initialize(dataItem);
        }

        /// <summary>
        /// Throws ArgumentNullException on a null item; otherwise stores it and passes the raw data
        /// title resource to the base class.
        /// </summary>
        public void Initialize(IDataItem dataItem)
        {
            if (dataItem == null)
            {
                throw new ArgumentNullException("dataItem");
            }

            this.m_DataItem = dataItem;
            base.Initialize(Resources.RawData);
        }

        /// <summary>
        /// Gets the result of the background task for gathering statistics data.
        /// </summary>
        /// <returns>The result of the background task.</returns>
        protected override object GetBackgroundTaskResult()
        {
            var scidItemUrl = m_DataItem.Url;
            // The statistic is fetched from the cached item for the URL, not from the item passed
            // to Initialize.
            var cidItem = Chromeleon.Data.ItemCache.GetItem(scidItemUrl);

            var rawDataStatistic = cidItem.GetRawDataStatistic();
            // A missing statistic becomes an InvalidOperationException carrying a user-facing
            // message.
            if (rawDataStatistic == null)
            {
                throw new InvalidOperationException(Resources.RawDataStatisticsIsNotAvailable);
            }

            return rawDataStatistic;
        }

        /// <summary>
        /// Displays the statistics gathered by the background task.
        /// </summary>
        /// <param name="taskResult">The result of background task to be displayed.</param>
        /// <returns>Whether the statistics are displayed successfully (true) or not (false).</returns>
        protected override bool BackgroundTaskCompletedSuccessfully(object taskResult)
        {
            // The cast relies on the result coming from GetBackgroundTaskResult.
            var rawDataStatistic = (IRawDataStatistic)taskResult;

            var totalUsedSpaceFiles = rawDataStatistic.StatisticFileInfoList.Count;

            var totalUsedSpaceBytes = rawDataStatistic.TotalBytes;
            // When the volume is displayed as streamed externally, the TotalBytes is set to -1. In this case it should be zero
            if (totalUsedSpaceBytes == -1)
                totalUsedSpaceBytes = 0;

            DataUnit dataUnit;
            // RoundData returns a rounded size together with its unit. GB sizes use one format
            // resource and every other unit uses the "Int" variant. Format arguments are the
            // rounded size, the unit name and the file count.
            var totalUsedSpaceRounded = RoundData(totalUsedSpaceBytes, out dataUnit);

            var textOfTotalUsedSpaceGreaterThanOneGb = Chromeleon.CommonControls.Properties.Resources.RawDataTotalUsedSpace;
            var textOfTotalUsedSpaceLessThanOneGb = Chromeleon.CommonControls.Properties.Resources.RawDataTotalUsedSpaceInt;

            ChartTotalAmountText = string.Format(
                CultureInfo.CurrentCulture,
                dataUnit == DataUnit.GB ? textOfTotalUsedSpaceGreaterThanOneGb : textOfTotalUsedSpaceLessThanOneGb, 
                totalUsedSpaceRounded, 
                dataUnit.ToString(),
                totalUsedSpaceFiles);

            // Points are cleared so a repeated run does not stack old values. The index starts at
            // -1 so the first added point gets index 0.
            Chart.Points.Clear();
            var chartIndex = -1;

            // Order is 3D fields, MS, signals, then audit trails. Skipped kinds take no index, so
            // the indexes stay consecutive: with no MS files, signals get index 1.
            chartIndex = UpdateRawDataStatistic(
                chartIndex,
                rawDataStatistic,
                totalUsedSpaceBytes, 
                typeof(ISpectralField),
                Chromeleon.CommonControls.Properties.Resources.RawData3DFields);

            chartIndex = UpdateRawDataStatistic(
                chartIndex,
                rawDataStatistic,
                totalUsedSpaceBytes,
                typeof(IMSRawItem),
                Chromeleon.CommonControls.Properties.Resources.RawDataMS);

            chartIndex = UpdateRawDataStatistic(
                chartIndex,
                rawDataStatistic,
                totalUsedSpaceBytes, 
                typeof(ISignal),
                Chromeleon.CommonControls.Properties.Resources.RawDataSignals);

            chartIndex = UpdateRawDataStatistic(
                chartIndex,
                rawDataStatistic,
                totalUsedSpaceBytes,
                typeof(IAuditTrail),
                Chromeleon.CommonControls.Properties.Resources.RawDataAuditTrails);

            return true;
        }

        /// <summary>
        /// Adds one chart point for the given raw-data type and returns the last used chart index.
        /// The index is unchanged when the type has no files.
        /// </summary>
        private int UpdateRawDataStatistic(int chartIndex, IRawDataStatistic rawDataStatistic, long totalUsedSpaceBytes, Type type, string rawDataTypeText)
        {
            var partialStatistic = rawDataStatistic
                .GetPartialStatisticOfType(type);

            var partialStatisticFiles = partialStatistic
                .StatisticFileInfoList.Count;

            if (partialStatisticFiles == 0)
            {
                return chartIndex;
            }

            var partialStatisticBytes = partialStatistic.TotalBytes;

            DataUnit dataUnit;
            var partialStatisticRounded = RoundData(partialStatisticBytes, out dataUnit);

            var textOfTotalUsedSpaceGreaterThanOneGb = Chromeleon.CommonControls.Properties.Resources.ChartRawData;
            var textOfTotalUsedSpaceLessThanOneGb = Chromeleon.CommonControls.Properties.Resources.ChartRawDataInt;

            // Share of the total, rounded to the nearest whole number with midpoints going to
            // even. For example, 250 of 1000 bytes gives 25, and 125 of 1000 gives 12.5, which
            // rounds to 12. A zero total, including the -1 case mapped to zero, gives 0 instead of
            // dividing by zero.
            var percentage = totalUsedSpaceBytes == 0
                ? 0
                : (int)Math.Round((partialStatisticBytes * 100.0D) / totalUsedSpaceBytes);

            chartIndex++;

            // The point's value is the percentage. The label arguments are the type text,
            // percentage, rounded size, unit name and file count.
            Chart.Points.Add(chartIndex, percentage);
            Chart.Styles[chartIndex].Text = string.Format(
                CultureInfo.CurrentCulture,
                dataUnit == DataUnit.GB ? textOfTotalUsedSpaceGreaterThanOneGb : textOfTotalUsedSpaceLessThanOneGb,
                rawDataTypeText,
                percentage,
                partialStatisticRounded,
                dataUnit.ToString(),
                partialStatisticFiles);

            return chartIndex;
        }

        #region Component Designer generated code

        /// <summary> 
        /// Required designer variable.
        /// </summary>
        private IContainer components = null;

        /// <summary> 
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            // Disposes the designer container before the base cleanup.
            if (disposing && (this.components != null))
            {
                this.components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(RawDataStatistics));
            this.SuspendLayout();
            // 
            // RawDataStatistics
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Name = "RawDataStatistics";
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        #endregion
    }
}
