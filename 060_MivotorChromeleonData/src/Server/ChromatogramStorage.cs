using System;
using System.Data.Common;

using Mivotor.Chromeleon.Data.Common;



namespace Mivotor.Chromeleon.Data.Server
{
    /// <summary>
    /// Storage for chromatograms.
    /// </summary>
    internal class ChromatogramStorage : DataItemStorage
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="ChromatogramStorage"/> class.
        /// </summary>
        public ChromatogramStorage(CommandManager commandManager, GeneralStorages generalStorages,
            DataItemStorages itemStorages, SimpleItemStorages simpleItemStorages,
            VersionCompatibility compatibility)
            : base(commandManager, generalStorages, itemStorages, simpleItemStorages, compatibility)
        {
            // These bindings add chromatogram columns to the version row on top of those the base
            // class binds.
            VersionColumnBindings.Add(new SimpleColumnBinding(DatabaseSchema.ChromatogramModifiedFlagsColumn, "ModifiedFlags"));
            VersionColumnBindings.Add(new SimpleColumnBinding(DatabaseSchema.ChromatogramXmlDataColumn,       "XmlData"));
        }


        /// <summary>
        /// Gets the type of this storage.
        /// </summary>
        public override ItemTypeId ItemType
        {
            get { return ItemTypeId.Chromatogram; }
        }


        /// <summary>
        /// Creates an empty transfer data object for version data.
        /// </summary>
        protected override VersionTransferData CreateEmptyVersionTransferData()
        {
            return new ChromatogramTransferData();
        }


        /// <summary>
        /// Renames an item. Moving is not supported for chromatograms.
        /// </summary>
        public override void UpdateMoveRename(ItemTransferData item, VersionTransferData version, ItemTransactionOptions options, SaveOperationContext context, Version schemaVersion)
        {
            // A null options is rejected here before Move is read.
            if (options == null)
                throw new ArgumentNullException("options");
            // Rejected before the base method runs, so a move request changes nothing in the
            // database.
            if (options.Move)
                throw new InvalidOperationException("The move operation is not supported for chromatograms.");

            base.UpdateMoveRename(item, version, options, context, schemaVersion);
        }
    }
}
