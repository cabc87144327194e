/*
 * Maps spectral field items onto their table for the raw-data storage base class, binding columns
 * to transfer-data property paths for the time, scan and signal axes, step range, detector and
 * file fields. The metadata column is left out of the bindings and appended by hand:
 * GetVersionColumns adds it after the base columns and GetVersionValues adds its value after the
 * base values, so the two sequences stay aligned. Which metadata property is written depends on
 * the target schema version, and some items cannot be written to an older schema at all.
 */
using System;
using System.Collections.Generic;
using System.Data;
using Mivotor.Chromeleon.Data.Common;

namespace Mivotor.Chromeleon.Data.Server
{
    class SpectralFieldStorage : RawDataItemStorage
    {
        public SpectralFieldStorage(CommandManager commandManager, GeneralStorages generalStorages,
                                    DataItemStorages itemStorages, SimpleItemStorages simpleItemStorages,
                                    VersionCompatibility compatibility)
            : base(commandManager, generalStorages, itemStorages, simpleItemStorages, compatibility)
        {
            // The file id column bound here is also what FileIdColumn returns.
            VersionColumnBindings.Add(new SimpleColumnBinding(DatabaseSchema.SpectralFieldFileIdColumn, "RawFileId"));
            VersionColumnBindings.Add(new SimpleColumnBinding(DatabaseSchema.SpectralFieldFileHashColumn, "RawFileHash"));
            VersionColumnBindings.Add(new SimpleColumnBinding(DatabaseSchema.SpectralFieldTimeAxisMinColumn, "TimeAxis.Min"));
            VersionColumnBindings.Add(new SimpleColumnBinding(DatabaseSchema.SpectralFieldTimeAxisMaxColumn, "TimeAxis.Max"));
            VersionColumnBindings.Add(new SimpleColumnBinding(DatabaseSchema.SpectralFieldTimeAxisUnitColumn, "TimeAxis.Unit"));
            VersionColumnBindings.Add(new SimpleColumnBinding(DatabaseSchema.SpectralFieldTimeAxisQuantityColumn, "TimeAxis.Quantity"));
            VersionColumnBindings.Add(new SimpleColumnBinding(DatabaseSchema.SpectralFieldScanAxisMinColumn, "ScanAxis.Min"));
            VersionColumnBindings.Add(new SimpleColumnBinding(DatabaseSchema.SpectralFieldScanAxisMaxColumn, "ScanAxis.Max"));
            VersionColumnBindings.Add(new SimpleColumnBinding(DatabaseSchema.SpectralFieldScanAxisUnitColumn, "ScanAxis.Unit"));
            VersionColumnBindings.Add(new SimpleColumnBinding(DatabaseSchema.SpectralFieldScanAxisQuantityColumn, "ScanAxis.Quantity"));
            VersionColumnBindings.Add(new SimpleColumnBinding(DatabaseSchema.SpectralFieldSignalAxisMinColumn, "SignalAxis.Min"));
            VersionColumnBindings.Add(new SimpleColumnBinding(DatabaseSchema.SpectralFieldSignalAxisMaxColumn, "SignalAxis.Max"));
            VersionColumnBindings.Add(new SimpleColumnBinding(DatabaseSchema.SpectralFieldSignalAxisUnitColumn, "SignalAxis.Unit"));
            VersionColumnBindings.Add(new SimpleColumnBinding(DatabaseSchema.SpectralFieldSignalAxisQuantityColumn, "SignalAxis.Quantity"));
            VersionColumnBindings.Add(new SimpleColumnBinding(DatabaseSchema.SpectralFieldStepMinColumn, "StepMin"));
            VersionColumnBindings.Add(new SimpleColumnBinding(DatabaseSchema.SpectralFieldStepMaxColumn, "StepMax"));
            VersionColumnBindings.Add(new SimpleColumnBinding(DatabaseSchema.SpectralFieldRawSpectraKindColumn, "RawSpectraKind"));
            VersionColumnBindings.Add(new SimpleColumnBinding(DatabaseSchema.SpectralFieldDetectorDeviceColumn, "DetectorDevice"));
            // Within this class only the metadata value, not these bindings, is chosen by schema
            // version.
            VersionColumnBindings.Add(new SimpleColumnBinding(DatabaseSchema.SpectralFieldDetectorTypeColumn, "DetectorType"));
            VersionColumnBindings.Add(new SimpleColumnBinding(DatabaseSchema.SpectralFieldDriverIdColumn, "DriverId"));
            VersionColumnBindings.Add(new SimpleColumnBinding(DatabaseSchema.SpectralFieldIsFinishedColumn, "IsFinished"));
            VersionColumnBindings.Add(new SimpleColumnBinding(DatabaseSchema.SpectralFieldIsTimeContinuousColumn, "IsTimeContinuous"));
            VersionColumnBindings.Add(new SimpleColumnBinding(DatabaseSchema.SpectralFieldDetectorSerialNumberColumn, "DetectorSerialNumber"));
        }

        public override ItemTypeId ItemType
        {
            get
            {
                return ItemTypeId.SpectralField;
            }
        }

        protected override VersionTransferData CreateEmptyVersionTransferData()
        {
            return new SpectralFieldTransferData();
        }

        /// <summary>
        /// Yields the base columns unchanged, then the metadata column last; GetVersionValues must
        /// yield its metadata value in the same last position.
        /// </summary>
        protected override IEnumerable<DataColumn> GetVersionColumns(StatementTypes statementTypes, Version schemaVersion)
        {
            foreach (DataColumn dataColumn in base.GetVersionColumns(statementTypes, schemaVersion))
                yield return dataColumn;

            yield return DatabaseSchema.SpectralFieldMetaDataColumn;
        }

        protected override IEnumerable<object> GetVersionValues(VersionTransferData version, StatementTypes statementTypes, Version schemaVersion)
        {
            // Relies on the caller passing a SpectralFieldTransferData, as
            // CreateEmptyVersionTransferData produces; any other type leaves this null and the
            // metadata step below throws.
            SpectralFieldTransferData spectralFieldVersion = version as SpectralFieldTransferData;

            foreach (object dataValue in base.GetVersionValues(version, statementTypes, schemaVersion))
                yield return dataValue;

            // Example: writing an item whose TypeVersion is also below
            // VersionWithSpectralFieldDetectorType to a schema older than that version yields
            // Metadata70. The same target with an item at or above that version throws instead. A
            // target at or above it always gets Metadata.
            if (schemaVersion < SchemaVersions.VersionWithSpectralFieldDetectorType)
            {
                // Because this is an iterator, the exception surfaces only when the consumer
                // reaches this value, after all base values have already been yielded.
                if (spectralFieldVersion.TypeVersion >= SchemaVersions.VersionWithSpectralFieldDetectorType)
                    throw new DatabaseSchemaException();
                else
                    yield return spectralFieldVersion.Metadata70;
            }
            else
                yield return spectralFieldVersion.Metadata;            
        }

        protected override DataColumn FileIdColumn
        {
            get
            {
                return DatabaseSchema.SpectralFieldFileIdColumn;
            }
        }
    }
}
