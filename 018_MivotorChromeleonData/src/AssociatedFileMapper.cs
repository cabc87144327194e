using Mivotor.Chromeleon.Data.Server;

namespace Mivotor.Chromeleon.Data
{
    /// <summary>
    /// Maps associated files: the shortcut path is read with the item, the content of a file that
    /// is stored in the data vault only when it is asked for.
    /// </summary>
    internal class AssociatedFileMapper : CacheItemMapper
    {
        public AssociatedFileMapper(DbConnectionAdapter connectionAdapter)
            : base(connectionAdapter, typeof(IAssociatedFile))
        {
            ColumnBindings.Add(new SimpleColumnBinding(DatabaseSchema.AssociatedFileShortcutPathColumn, AssociatedFileData.PropertyShortcutPath));
        }

        /// <summary>
        /// The stored content of the item's version; null for a shortcut, which stores none.
        /// </summary>
        public byte[] GetFileData(IAssociatedFile item)
        {
            return LoadColumns(item, DatabaseSchema.AssociatedFileContentColumn)[DatabaseSchema.AssociatedFileContentColumn] as byte[];
        }
    }
}
