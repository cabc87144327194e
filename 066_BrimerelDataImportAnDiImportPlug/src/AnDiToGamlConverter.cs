using System;
using System.Collections.Generic;
using System.IO;
using GCONVERT2Lib;
using Brimerel.DataImport.AnDiImportPlugin.Properties;
using Brimerel.DataImport.Utilities;

namespace Brimerel.DataImport.AnDiImportPlugin
{
    /// <summary>
    ///     Converter for ANDI/CHROM/MS files from other formats
    /// </summary>
    internal class AnDiToGamlConverter
    {
        private const gcnvOutFormats GamlFormat = gcnvOutFormats.giGAML;
        private const string Converter = "AIA_CGM";

        public static IEnumerable<FileInfo> Convert(IEnumerable<FileInfo> files)
        {
            // One COM converter instance serves all files in the call.
            IGRAMSFileConvert fileConvert = new GRAMSFileConvertClass();
            IList<FileInfo> gamlFiles = new List<FileInfo>();
            fileConvert.IDList = "23E8C3CA-49DB-4730-B6AD-4793CBEC8CF9";
            // A file that throws is reported as an error event and skipped, so the rest of the
            // batch still converts.
            foreach (var fileInfo in files)
            {
                var sourcePath = fileInfo.FullName;
                try
                {
                    var gamlFile = ConvertAnDiFile(fileConvert, sourcePath);
                    if (gamlFile != null)
                    {
                        gamlFiles.Add(gamlFile);
                    }
                }
                catch (Exception e)
                {
                    var ex = new Exception(string.Format(Resources.AnDiToGamlConverter_ConvertExceptionFormat, sourcePath, e.Message.TrimEnd()));
                    ImportHelper.RaiseImportEvent(null, ImportEventArgs.ErrorOccurred(ex));
                }
            }
            
            return gamlFiles;
        }

        /// <summary>
        /// Writes the XML to a new temporary file and returns it, or null when nothing was written
        /// (the empty file is deleted). The caller owns a returned file and must delete it.
        /// </summary>
        private static FileInfo ConvertAnDiFile(IGRAMSFileConvert fileConvert, string sourcePath)
        {
            // GetTempFileName creates an empty file, so a length of zero afterwards means nothing
            // was written.
            var targetPath = Path.GetTempFileName();
            var gamlFile = new FileInfo(targetPath);
            try
            {
                try
                {
                    fileConvert.ConvertFile(Converter, sourcePath, targetPath, GamlFormat);
                }
                catch (Exception) // retry as ConvertFile sometimes returns HRESULT -2145386442 although conversion is done successfully
                {
                    // A second exception from the retry propagates to the caller, after the
                    // finally block runs.
                    fileConvert.ConvertFile(Converter, sourcePath, targetPath, GamlFormat);
                }
            }
            finally
            {
                // An empty output is removed, and no file is returned for it.
                if (gamlFile.Exists && gamlFile.Length == 0)
                {
                    gamlFile.Delete();
                }
            }

            gamlFile.Refresh();
            return gamlFile.Exists ? gamlFile : null;
        }
    }
}
