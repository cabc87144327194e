// Written from the callers in 038 (the data browser refreshes after a paste into the folder it shows).
using System;

namespace Mivotor.Chromeleon.UserInterface.CommonControls.ClipboardManager
{
    public static partial class ClipboardManager
    {
        /// <summary>Whether <paramref name="baseUri"/> is the base of <paramref name="uri"/> (the same item or one above it).</summary>
        public static bool IsBaseUri(Uri baseUri, Uri uri)
        {
            return baseUri != null && uri != null && baseUri.IsBaseOf(uri);
        }
    }
}
