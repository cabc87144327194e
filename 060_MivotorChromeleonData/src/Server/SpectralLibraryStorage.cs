/*
 * Stores spectral library items, binding the library title column to the transfer data's Comment
 * property and reporting the SpectraLibrary item type.
 */
using System.Collections.Generic;
using System.Data;
using Mivotor.Chromeleon.Data.Common;

namespace Mivotor.Chromeleon.Data.Server
{
    class SpectralLibraryStorage : DataItemStorage
    {
        public SpectralLibraryStorage(CommandManager commandManager, GeneralStorages generalStorages, DataItemStorages itemStorages, SimpleItemStorages simpleItemStorages, VersionCompatibility compatibility)
            : base(commandManager, generalStorages, itemStorages, simpleItemStorages, compatibility)
        {
            // The title column feeds the Comment property, not a property named Title.
            VersionColumnBindings.Add(new SimpleColumnBinding(DatabaseSchema.SpectraLibraryTitleColumn, "Comment"));
        }

        public override ItemTypeId ItemType
        {
            get
            {
                return ItemTypeId.SpectraLibrary;
            }
        }

        protected override VersionTransferData CreateEmptyVersionTransferData()
        {
            return new SpectralLibraryTransferData();
        }

        /// <summary>
        /// Ignores the columns passed in and always yields only the library id column as the
        /// version key.
        /// </summary>
        protected override IEnumerable<DataColumn> GetVersionKeyColumns(IEnumerable<DataColumn> columns)
        {
            yield return DatabaseSchema.SpectraLibraryIdColumn;
        }
    }
}
