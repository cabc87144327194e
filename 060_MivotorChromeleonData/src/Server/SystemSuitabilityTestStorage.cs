using Mivotor.Chromeleon.Data.Common;

namespace Mivotor.Chromeleon.Data.Server
{
    /// <summary>
    /// Storage of system suitability tests.
    /// </summary>
    /// <remarks>
    /// This class handles the storage of system suitability tests as part of a folder tree.
    /// </remarks>
    internal class SystemSuitabilityTestStorage : SimpleItemStorage
    {
        /// <summary>
        /// Constructor of test storage.
        /// </summary>
        /// <param name="commandManager">Manages database access.</param>
        /// <param name="commonStorage">Identifies the current storage.</param>
        public SystemSuitabilityTestStorage(CommandManager commandManager, CommonSimpleItemStorage commonStorage)
            : base(commandManager, ItemTypeId.ProcessingMethod, commonStorage)
        {
            // Binds the test name and XML data columns of the table to the item's "TestName" and
            // "XmlData" properties.
            ColumnBindings.Add(new SimpleColumnBinding(DatabaseSchema.SystemSuitabilityTestNameColumn, "TestName"));
            ColumnBindings.Add(new SimpleColumnBinding(DatabaseSchema.SystemSuitabilityTestXmlDataColumn, "XmlData"));
        }


        /// <summary>
        /// The type reported here is SystemSuitabilityTest, while the base constructor receives
        /// ItemTypeId.ProcessingMethod.
        /// </summary>
        public override ItemTypeId ItemType => ItemTypeId.SystemSuitabilityTest;


    }
}
