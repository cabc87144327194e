// Stands in for NISTMSCL2, the interop library of the NIST mass spectral search program (a vendor
// library no registry serves). The processing method asks it which folders of the NIST installation
// hold a spectral library; this stand-in knows a library folder by the index files the NIST search
// keeps in it (*.INU / *.DBU) and reports none where they are missing.
using System;
using System.IO;
using System.Linq;

namespace NISTMSCL2
{
    public static class SEARCH_IO
    {
        /// <summary>
        /// The type number of the library in the folder (1 for a library, 0 for none); the path may be
        /// rewritten to the form the search program uses (here it stays as given).
        /// </summary>
        public static int GetLibraryType(ref string path, int maxPath)
        {
            if (string.IsNullOrEmpty(path) || path.Length > maxPath || !Directory.Exists(path))
                return 0;
            bool isLibrary = Directory.EnumerateFiles(path).Any(file =>
                file.EndsWith(".INU", StringComparison.OrdinalIgnoreCase) || file.EndsWith(".DBU", StringComparison.OrdinalIgnoreCase));
            return isLibrary ? 1 : 0;
        }
    }
}
