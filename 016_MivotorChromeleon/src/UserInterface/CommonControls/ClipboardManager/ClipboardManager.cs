using Mivotor.Chromeleon.Data;
using Mivotor.Chromeleon.UserInterface.CommonControls.ContainedObjects;

namespace Mivotor.Chromeleon.UserInterface.CommonControls.ClipboardManager
{
    /// <summary>
    /// Copy, paste and delete of data items through the clipboard.
    /// </summary>
    public static partial class ClipboardManager
    {
        /// <summary>
        /// Whether the item cannot be replaced: no access, no data source, a legacy source, locked,
        /// deleted or signed.
        /// </summary>
        public static bool IsDataItemReadOnly(IDataItem dataItem)
        {
            return ContainedObjectsHelper.IsReadOnly(dataItem);
        }
    }
}
