// Part of the stand-in for the quantitation workbook library (Brimerel.Informatics.CDS.Processing): the
// location of a workbook.
namespace Brimerel.Informatics.CDS.Processing.AtlasDataId
{
    /// <summary>A workbook: its folder (which holds its raw data files too) and its file name without extension.</summary>
    public class DataId
    {
        public string WorkbookFolder { get; set; }

        public string FileName { get; set; }
    }
}
