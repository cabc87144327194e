/*
 * Converts an electronic report item version into ElectronicReportTransferData. The inherited
 * CreateVersionTransferData builds the common part, and the cast of its result matches the type
 * that CreateEmptyVersionTransferData returns here. When full data is requested, the report's XML
 * and its last update transaction id are added, and so is a signature from the dedicated signature
 * mapper.
 */
using System;
using Mivotor.Chromeleon.Data.Common;
using Mivotor.Chromeleon.Data;

namespace Mivotor.Chromeleon.Data.DataTransfer
{
    internal class ElectronicReportTransferMapper : ItemTransferMapper
    {
        public ElectronicReportTransferMapper() : base(ItemTypeId.ElectronicReport)
        {
            // The signature mapper is created once per report mapper and reused for every signed
            // report this mapper converts.
            this.SignatureMapper = new ElectronicSignatureTransferMapper();
        }

        public override VersionTransferData CreateVersionTransferData(IDataItem item,
            IDataItemVersionInfo versionInfo, bool fullData)
        {
            if (item == null) throw new ArgumentNullException("item");

            var report = item as ElectronicReport;

            var transferData = base.CreateVersionTransferData(item, versionInfo, fullData) as
                ElectronicReportTransferData;
            if (fullData)
            {
                var reportData = report.Data;

                transferData.XmlData = reportData.XmlData;

                Guid Id = this.GetLastUpdateTransactionId(report);
                transferData.LastUpdateTransaction = Id;

                // An unsigned report gets a null Signature, so the receiver sees no signature
                // object at all rather than an empty one.
                if (reportData.ElectronicSignature.Status == SignatureStatus.NotSigned)
                {
                    transferData.Signature = null;
                }
                else
                {
                    transferData.Signature = this.SignatureMapper.ObjectToTransfer(reportData.ElectronicSignature);
                }
                }

            return transferData;
        }

        protected override VersionTransferData CreateEmptyVersionTransferData()
        {
            return new ElectronicReportTransferData();
        }

        protected override Version SafeGetTypeVersion(DataItem item)
        {
            return GetTypeVersionWhenDataNotLoaded(item);
        }

        /// <summary>
        /// The result is Guid.Empty when there is no update log entry, or when the report is
        /// Updated without being VersionReverted; every other case returns the entry's Id. For
        /// example, an Updated report that is also Renamed still yields Empty, because the Updated
        /// check comes first.
        /// </summary>
        private Guid GetLastUpdateTransactionId(ElectronicReport report)
        {
            var reportData = report.Data;

            Guid guid;

            if (reportData.LastReportUpdateLogEntry == null)
            {
                guid = Guid.Empty;
            }
            else if (report.VersionReverted)
            {
                guid = reportData.LastReportUpdateLogEntry.Id;
            }
            else if (report.Updated)
            {
                guid = Guid.Empty;
            }
            else if (report.Inserted || report.Renamed)
            {
                guid = reportData.LastReportUpdateLogEntry.Id;
            }
            else
            {
                guid = reportData.LastReportUpdateLogEntry.Id;
            }

            return guid;
        }

        private ElectronicSignatureTransferMapper SignatureMapper { get; set; }
    }
}
