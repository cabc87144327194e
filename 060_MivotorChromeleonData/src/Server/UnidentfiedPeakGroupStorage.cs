/*
 * Stores unidentified peak groups through the shared peak-identification storage, reporting the
 * UnidentifiedPeakGroup item type.
 */
using Mivotor.Chromeleon.Data.Common;

namespace Mivotor.Chromeleon.Data.Server
{
    internal class UnidentfiedPeakGroupStorage : PeakIdentificationStorage
    {
        public UnidentfiedPeakGroupStorage(CommandManager commandManager, CommonSimpleItemStorage commonStorage) : base(commandManager, commonStorage)
        {
            // These run after the base constructor, so the start and end time bindings come after
            // any bindings the base class registered.
            ColumnBindings.Add(new SimpleColumnBinding(DatabaseSchema.PeakGroupStartTimeColumn, "StartTime"));
            ColumnBindings.Add(new SimpleColumnBinding(DatabaseSchema.PeakGroupEndTimeColumn, "EndTime"));
        }

        public override ItemTypeId ItemType
        {
            get
            {
                return ItemTypeId.UnidentifiedPeakGroup;
            }
        }
    }
}
