// Written from the callers in 038 (the sequence editor's "open with" menu): the program Windows associates with a
// document (its executable, or its friendly name), read through the shell's association query.
using System;
using System.Runtime.InteropServices;
using System.Text;

namespace Mivotor.Common
{
    public static partial class NativeMethods
    {
        /// <summary>What <see cref="FileExtensionInfo"/> reads of an association (the shell's ASSOCSTR values).</summary>
        public enum AssocStr
        {
            Command = 1,
            Executable = 2,
            FriendlyDocName = 3,
            FriendlyAppName = 4,
        }

        [Flags]
        private enum AssocF
        {
            None = 0,
            Verify = 0x40,
        }

        [DllImport("shlwapi.dll", CharSet = CharSet.Unicode)]
        private static extern uint AssocQueryString(AssocF flags, AssocStr str, string pszAssoc, string pszExtra, [Out] StringBuilder pszOut, ref uint pcchOut);

        /// <summary>
        /// What <paramref name="assocStr"/> names of the program associated with <paramref name="doc"/> (a file name or
        /// an extension such as ".txt"); empty when no program is associated.
        /// </summary>
        public static string FileExtensionInfo(AssocStr assocStr, string doc)
        {
            uint length = 0;
            AssocQueryString(AssocF.Verify, assocStr, doc, null, null, ref length);
            if (length == 0)
            {
                return string.Empty;
            }
            var text = new StringBuilder((int)length);
            return AssocQueryString(AssocF.Verify, assocStr, doc, null, text, ref length) == 0 ? text.ToString() : string.Empty;
        }
    }
}
