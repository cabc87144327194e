// Written from the callers in 038 (the sequence editor's "open with" menu lists AMDIS, disabled where no AMDIS path is set).
using System.Configuration;
using System.IO;

namespace Mivotor.Chromeleon.Evaluation.Spectrum
{
    /// <summary>
    /// The NIST programs beside the mass spectral library search: where AMDIS, the deconvolution program the
    /// sequence editor opens injections with, is installed. No file names its place or program, so the program's
    /// configuration gives it: the setting "AMDISProgram" holds the full path of its program.
    /// </summary>
    public static class NistLibrary
    {
        /// <summary>The file name of AMDIS's program (empty where the setting names none).</summary>
        public static string AMDISForegroundExecutable
        {
            get { return Path.GetFileName(ConfigurationManager.AppSettings["AMDISProgram"] ?? string.Empty); }
        }

        /// <summary>The folder AMDIS is installed in; empty where the setting names none.</summary>
        public static string GetAMDISPath()
        {
            string program = ConfigurationManager.AppSettings["AMDISProgram"];
            return string.IsNullOrEmpty(program) ? string.Empty : Path.GetDirectoryName(program) ?? string.Empty;
        }
    }
}
