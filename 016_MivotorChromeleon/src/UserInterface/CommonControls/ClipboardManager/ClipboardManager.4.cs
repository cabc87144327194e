// Written from the callers in 038 (the data browser's paste reads what the clipboard holds before it pastes).
using System;
using System.Collections.Generic;

namespace Mivotor.Chromeleon.UserInterface.CommonControls.ClipboardManager
{
    public static partial class ClipboardManager
    {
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
