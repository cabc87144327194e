/*
 * Stores procedure samples as injection items and adds one version column binding that links the
 * schema's number-of-injections column to the NumberOfInjections property of
 * ProcedureSampleTransferData.
 */
using Mivotor.Chromeleon.Data.Common;

namespace Mivotor.Chromeleon.Data.Server
{
    #region class ProcedureSampleStorage

    internal class ProcedureSampleStorage : InjectionStorage
    {
        public ProcedureSampleStorage(CommandManager commandManager, GeneralStorages generalStorages, DataItemStorages itemStorages, SimpleItemStorages simpleItemStorages, VersionCompatibility compatibility)
            : base(commandManager, generalStorages, itemStorages, simpleItemStorages, compatibility)
        {
            // The binding is appended to VersionColumnBindings only after the base constructor has
            // finished, and nameof keeps the property name in step with the transfer data class.
            VersionColumnBindings.Add(new SimpleColumnBinding(DatabaseSchema.ProcedureSampleNumberOfInjectionsColumn,
                                                              nameof(ProcedureSampleTransferData.NumberOfInjections)));
        }

        #region IDataItemStorage Members

        public override ItemTypeId ItemType
        {
            get { return ItemTypeId.ProcedureSample; }
        }

        #endregion

        protected override VersionTransferData CreateEmptyVersionTransferData()
        {
            // Each call creates a new, empty ProcedureSampleTransferData, so no version object is
            // shared between calls.
            var data = new ProcedureSampleTransferData();

            return data;
        }
    }

    #endregion
}
