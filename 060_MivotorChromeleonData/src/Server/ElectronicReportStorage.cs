/*
 * Stores electronic reports as versioned data items, keeping each version's electronic signature
 * in a separate ElectronicSignatureStorage keyed by version id. Each override combines the base
 * version handling with a matching signature call. That call is made only when
 * IsSignatureSupportedBySchema accepts the schema version, so older schemas touch the version data
 * alone. Inserts and updates run the base first and then handle signatures. Deletes remove
 * signatures first and then call the base.
 */
using System;
using System.Collections.Generic;
using Mivotor.Chromeleon.Data.Common;

namespace Mivotor.Chromeleon.Data.Server
{
	/// <summary>
	/// Storage implementation for electronic report items.
	/// </summary>
	internal class ElectronicReportStorage : DataItemStorage
	{
        public ElectronicReportStorage(
            CommandManager commandManager,
            GeneralStorages generalStorages,
            DataItemStorages itemStorages,
            SimpleItemStorages simpleItemStorages,
            VersionCompatibility compatibility)
            : base(commandManager, generalStorages, itemStorages, simpleItemStorages, compatibility)
        {
            // The signature storage shares this storage's command manager.
            SignatureStorage = new ElectronicSignatureStorage(commandManager);

            VersionColumnBindings.Add(new SimpleColumnBinding(DatabaseSchema.ElectronicReportXmlDataColumn, "XmlData"));
            VersionColumnBindings.Add(new SimpleColumnBinding(DatabaseSchema.ElectronicReportLastUpdateTransactionIdColumn, "LastUpdateTransaction"));
        }

        public override void InsertVersionsSpecial(IList<VersionTransferData> versions, Version schemaVersion)
        {
            // Version rows are written before any signatures are stored under their VersionId.
            base.InsertVersionsSpecial(versions, schemaVersion);

            foreach (var version in versions)
            {
                // Precondition: every version must be an ElectronicReportTransferData, otherwise
                // report is null and reading Signature throws.
                var report = version as ElectronicReportTransferData;
                var signature = report.Signature;

                // A version without a signature, or a schema without signature support, adds
                // nothing beyond the base insert.
                if (signature != null && SignatureStorage.IsSignatureSupportedBySchema(schemaVersion))
                {
                    SignatureStorage.Insert(report.VersionId, signature, schemaVersion);
                }
            }
        }

		public override ItemTypeId ItemType
		{
			get { return ItemTypeId.ElectronicReport; }
		}

		protected override VersionTransferData CreateEmptyVersionTransferData()
		{
			return new ElectronicReportTransferData();
		}

        protected override void UpdateCurrentVersion(ItemTransferData item, VersionTransferData version, SaveOperationContext context, Version schemaVersion)
        {
            base.UpdateCurrentVersion(item, version, context, schemaVersion);

            var report = version as ElectronicReportTransferData;

            // Unlike the insert path there is no null check, so a null Signature is passed to
            // UpdateLogically as is.
            if (SignatureStorage.IsSignatureSupportedBySchema(schemaVersion))
            {
                SignatureStorage.UpdateLogically(report.VersionId, report.Signature, schemaVersion);
            }
        }

        protected override string DeleteVersion(VersionRecord currentVersion, bool isOnlyVersion, CopiedItemPath basePath, IList<CopiedItemPath> rawDataToKeep, Version schemaVersion)
        {
            // The signature is removed before the base deletes the version itself.
            if (SignatureStorage.IsSignatureSupportedBySchema(schemaVersion))
            {
                SignatureStorage.Delete(new[] { currentVersion.VersionId });
            }

            return base.DeleteVersion(currentVersion, isOnlyVersion, basePath, rawDataToKeep, schemaVersion);
        }

        protected override void DeleteVersionsSpecial(ICollection<Guid> versionIds, Version schemaVersion, ApplicationHint hint, int attempt)
        {
            // Bulk variant with the same order; hint and attempt are passed only to the base call.
            if (SignatureStorage.IsSignatureSupportedBySchema(schemaVersion))
            {
                SignatureStorage.Delete(versionIds);
            }

            base.DeleteVersionsSpecial(versionIds, schemaVersion, hint, attempt);
        }

        private ElectronicSignatureStorage SignatureStorage { get; set; }
	}
}
