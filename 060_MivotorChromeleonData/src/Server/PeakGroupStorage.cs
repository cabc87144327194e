/*
 * Stores unidentified peak groups by reusing the peak identification storage, adding bindings for
 * the start and end time columns and reporting its own item type. The empty transfer data it
 * creates is a PeakGroupTransferData, which has StartTime and EndTime properties.
 */
using Mivotor.Chromeleon.Common;
using Mivotor.Chromeleon.Data.Common;
using Mivotor.Chromeleon.Data.Common.Utilities;

namespace Mivotor.Chromeleon.Data.Server
{
    internal class PeakGroupStorage : PeakIdentificationStorage
    {
        public PeakGroupStorage(CommandManager commandManager, ISqlSyntaxHelper syntaxHelper,
            CommonSimpleItemStorage commonStorage, GeneralStorages generalStorages) : base(
            commandManager, syntaxHelper, commonStorage, generalStorages)
        {
            // These strings are the exact property names of PeakGroupTransferData, so renaming
            // either side means changing both.
            ColumnBindings.Add(new SimpleColumnBinding(DatabaseSchema.PeakGroupStartTimeColumn, "StartTime"));
            ColumnBindings.Add(new SimpleColumnBinding(DatabaseSchema.PeakGroupEndTimeColumn, "EndTime"));
        }

        public override ItemTypeId ItemType
        {
            get { return ItemTypeId.UnidentifiedPeakGroup; }
        }

        protected override SimpleVersionTransferData CreateEmptyVersionTransferData()
        {
            return new PeakGroupTransferData();
        }
    }
}
