// Written from the callers in 038 (the data browser cuts its selected items; its paste reads what the clipboard
// holds before it pastes).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using Mivotor.Chromeleon.Data;

namespace Mivotor.Chromeleon.UserInterface.CommonControls.ClipboardManager
{
    public static partial class ClipboardManager
    {
        /// <summary>Puts the items on the clipboard to be moved by the next paste.</summary>
        public static void CutToClipboard(IEnumerable<IDataItem> dataItems)
        {
            if (dataItems == null)
                throw new ArgumentNullException("dataItems");

            var uris = dataItems.Select(item => item.Url).ToList();
            var dataObject = new DataObject();
            DragDropHelper.SetUriData(dataObject, uris);
            Remember(uris, dataObject, true);
            Clipboard.SetDataObject(dataObject);
        }

        /// <summary>The items on the clipboard and whether they were cut or copied; false when it holds none.</summary>
        public static bool TryLoadFromClipboard(out ClipboardData data)
        {
            List<Uri> uris;
            bool isCut;
            data = TryGetClipboardItems(out uris, out isCut) ? new ClipboardData(isCut ? ClipboardOperation.Cut : ClipboardOperation.Copy, uris) : null;
            return data != null;
        }
    }
}
