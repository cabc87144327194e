/*
 * Maps the signal item type onto its database table for the raw-data storage base class. The
 * constructor fills VersionColumnBindings, pairing each signal column with a property path on the
 * version transfer data; dotted paths such as TimeAxis.Min reach into nested axis objects. The
 * overrides tell the base which item type id it handles, which transfer-data object to create
 * before reading a version, and which column holds the raw file id.
 */
using System.Data;
using Mivotor.Chromeleon.Data.Common;

namespace Mivotor.Chromeleon.Data.Server
{
    class SignalStorage : RawDataItemStorage
    {        
        public SignalStorage(CommandManager commandManager, GeneralStorages generalStorages,
                             DataItemStorages itemStorages, SimpleItemStorages simpleItemStorages,
                             VersionCompatibility compatibility)
            : base(commandManager, generalStorages, itemStorages, simpleItemStorages, compatibility)
        {
            // The raw file id column is bound here as an ordinary property and is also returned by
            // FileIdColumn below, so renaming or replacing it means changing both places.
            VersionColumnBindings.Add(new SimpleColumnBinding(DatabaseSchema.SignalRawFileIdColumn, "RawFileId"));
            VersionColumnBindings.Add(new SimpleColumnBinding(DatabaseSchema.SignalRawFileHashColumn, "RawFileHash"));
            VersionColumnBindings.Add(new SimpleColumnBinding(DatabaseSchema.SignalMetaDataColumn, "Metadata"));
            VersionColumnBindings.Add(new SimpleColumnBinding(DatabaseSchema.SignalDataPointCountColumn, "DataPointCount"));
            VersionColumnBindings.Add(new SimpleColumnBinding(DatabaseSchema.SignalTimeAxisMinColumn, "TimeAxis.Min"));
            VersionColumnBindings.Add(new SimpleColumnBinding(DatabaseSchema.SignalTimeAxisMaxColumn, "TimeAxis.Max"));
            VersionColumnBindings.Add(new SimpleColumnBinding(DatabaseSchema.SignalTimeAxisUnitColumn, "TimeAxis.Unit"));
            VersionColumnBindings.Add(new SimpleColumnBinding(DatabaseSchema.SignalSignalAxisMinColumn, "SignalAxis.Min"));
            VersionColumnBindings.Add(new SimpleColumnBinding(DatabaseSchema.SignalSignalAxisMaxColumn, "SignalAxis.Max"));
            VersionColumnBindings.Add(new SimpleColumnBinding(DatabaseSchema.SignalSignalAxisUnitColumn, "SignalAxis.Unit"));
            VersionColumnBindings.Add(new SimpleColumnBinding(DatabaseSchema.SignalSignalAxisQuantityColumn, "SignalAxis.Quantity"));
            // Column and property names differ in some pairs, such as the label column bound to
            // Label and the creator column below bound to User, so match them by the binding
            // rather than by name.
            VersionColumnBindings.Add(new SimpleColumnBinding(DatabaseSchema.SignalSignalLabelColumn, "Label"));
            VersionColumnBindings.Add(new SimpleColumnBinding(DatabaseSchema.SignalIsEvaluatedColumn, "IsEvaluated"));
            VersionColumnBindings.Add(new SimpleColumnBinding(DatabaseSchema.SignalIsContinuousColumn, "IsContinuous"));
            VersionColumnBindings.Add(new SimpleColumnBinding(DatabaseSchema.SignalIsFinishedColumn, "IsFinished"));
            VersionColumnBindings.Add(new SimpleColumnBinding(DatabaseSchema.SignalDetectorDeviceColumn, "DetectorDevice"));
            VersionColumnBindings.Add(new SimpleColumnBinding(DatabaseSchema.SignalDriverIdColumn, "DriverId"));
            VersionColumnBindings.Add(new SimpleColumnBinding(DatabaseSchema.SignalSignalCreatorColumn, "User"));
            VersionColumnBindings.Add(new SimpleColumnBinding(DatabaseSchema.SignalLegacyDetectorRangeMaxColumn, "LegacyDetectorRangeMax"));
            VersionColumnBindings.Add(new SimpleColumnBinding(DatabaseSchema.SignalLegacyFactorColumn, "LegacyFactor"));
            VersionColumnBindings.Add(new SimpleColumnBinding(DatabaseSchema.SignalAdditionalDataColumn, "AdditionalData"));
        }

        public override ItemTypeId ItemType
        {
            get
            {
                return ItemTypeId.Signal;
            }
        }
        
        /// <summary>
        /// Returns a fresh SignalTransferData, and the bindings in the constructor name properties
        /// of that type.
        /// </summary>
        protected override VersionTransferData CreateEmptyVersionTransferData()
        {
            return new SignalTransferData();
        }

        /// <summary>
        /// Points to the same raw file id column that the constructor binds to RawFileId.
        /// </summary>
        protected override DataColumn FileIdColumn
        {
            get
            {
                return DatabaseSchema.SignalRawFileIdColumn;
            }
        }
    }
}
