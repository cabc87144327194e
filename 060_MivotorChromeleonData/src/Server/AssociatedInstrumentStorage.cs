/*
 * Registers two column bindings with the shared simple-item storage base: the instrument name
 * column fills "Instrument", and the server name column fills "Server". The base class then reads
 * and writes associated instruments through these bindings, and ItemType reports
 * AssociatedInstrument as the storage type.
 */
using Mivotor.Chromeleon.Data.Common;


namespace Mivotor.Chromeleon.Data.Server
{
    /// <summary>
    /// Storage for associated instruments.
    /// </summary>
    internal class AssociatedInstrumentStorage : SimpleItemStorage
    {
        public AssociatedInstrumentStorage(CommandManager commandManager, CommonSimpleItemStorage commonStorage)
            : base(commandManager, ItemTypeId.SequenceDefinition, commonStorage)
        {
            ColumnBindings.Add(new SimpleColumnBinding(DatabaseSchema.AssociatedInstrumentInstrumentNameColumn,       "Instrument"));
            ColumnBindings.Add(new SimpleColumnBinding(DatabaseSchema.AssociatedInstrumentInstrumentServerNameColumn, "Server"));
        }


        /// <summary>
        /// Gets the type of this storage.
        /// </summary>
        public override ItemTypeId ItemType
        {
            get { return ItemTypeId.AssociatedInstrument; }
        }
    }
}
