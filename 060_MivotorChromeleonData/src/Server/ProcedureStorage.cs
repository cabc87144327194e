/*
 * Stores procedure items directly on DataItemStorage, binding three version columns to
 * ProcedureTransferData properties and supplying an empty ProcedureTransferData through the
 * factory override. The constructor adds the bindings after the base constructor has run, and
 * ItemType reports Procedure for the items this storage serves.
 */
using System;

using Mivotor.Chromeleon.Data.Common;

namespace Mivotor.Chromeleon.Data.Server
{
    internal class ProcedureStorage : DataItemStorage
    {
        public ProcedureStorage(CommandManager commandManager, GeneralStorages generalStorages, DataItemStorages itemStorages, SimpleItemStorages simpleItemStorages, VersionCompatibility compatibility)
            : base(commandManager, generalStorages, itemStorages, simpleItemStorages, compatibility)
        {
            VersionColumnBindings.Add(new SimpleColumnBinding(DatabaseSchema.ProcedureTypeColumn,
                                                              nameof(ProcedureTransferData.Type)));
            VersionColumnBindings.Add(new SimpleColumnBinding(DatabaseSchema.ProcedureStateColumn,
                                                              nameof(ProcedureTransferData.State)));
            // The description column is paired with the property named Comment, not one named
            // Description, so renaming either side means updating this binding.
            VersionColumnBindings.Add(new SimpleColumnBinding(DatabaseSchema.ProcedureDescriptionColumn,
                                                              nameof(ProcedureTransferData.Comment)));
        }

        #region IDataItemStorage Members

        public override ItemTypeId ItemType
        {
            get { return ItemTypeId.Procedure; }
        }

        #endregion

        protected override VersionTransferData CreateEmptyVersionTransferData()
        {
            // Each call creates a new, empty instance, so no version object is shared between
            // calls.
            var replaySampleTransferData = new ProcedureTransferData();

            return replaySampleTransferData;
        }
    }
}
