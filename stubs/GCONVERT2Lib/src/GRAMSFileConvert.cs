// Stand-in for the GRAMS file conversion COM library (GCONVERT2Lib, not served by any registry): its
// converter object turns an instrument data file into GAML (Generalized Analytical Markup Language).
// This stand-in has the one converter the AnDI import calls, "AIA_CGM": an AIA (ANDI) chromatography
// file, netCDF classic, becomes one GAML experiment holding its global attributes as parameters, its
// detector trace (times from the sampling interval and delay, or the stored retention values) and its
// peak table. A file that is not netCDF, or lacks the AIA ordinate values, is refused with a COMException.
using System;
using System.Runtime.InteropServices;

namespace GCONVERT2Lib
{
    /// <summary>Output formats of the converter.</summary>
    public enum gcnvOutFormats
    {
        giGAML = 0,
    }

    public interface IGRAMSFileConvert
    {
        /// <summary>The identifiers of the converters the caller is licensed to use.</summary>
        string IDList { get; set; }

        /// <summary>Converts the source file with the named converter and writes the target file in the format.</summary>
        void ConvertFile(string converter, string sourcePath, string targetPath, gcnvOutFormats format);
    }

    public class GRAMSFileConvertClass : IGRAMSFileConvert
    {
        /// <summary>The HRESULT of a failed conversion (E_FAIL).</summary>
        private const int ConversionFailed = unchecked((int)0x80004005);

        public string IDList { get; set; }

        public void ConvertFile(string converter, string sourcePath, string targetPath, gcnvOutFormats format)
        {
            if (!string.Equals(converter, "AIA_CGM", StringComparison.OrdinalIgnoreCase))
            {
                throw new COMException("The converter " + converter + " is not installed.", ConversionFailed);
            }
            if (format != gcnvOutFormats.giGAML)
            {
                throw new COMException("The output format " + format + " is not supported.", ConversionFailed);
            }
            NetCdfFile file;
            try
            {
                file = NetCdfFile.Read(sourcePath);
            }
            catch (System.IO.InvalidDataException e)
            {
                throw new COMException(e.Message, ConversionFailed);
            }
            AiaToGaml.Write(file, sourcePath, targetPath);
        }
    }
}
