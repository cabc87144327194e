// Part of the stand-in for the quantitation workbook library (Brimerel.Informatics.CDS.Processing): a
// workbook as read (ReadAtlasWorkbookData): its methods, samples with their injections and channels, the
// extended data dictionary, the analysis states and the change history.
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using Brimerel.Informatics.CDS.Processing.CDSDataDefinitions;

namespace Brimerel.Informatics.CDS.Processing.AtlasWorkbookData
{
    public class WorkbookData
    {
        /// <summary>The methods; null where the workbook holds none.</summary>
        public MethodData[] MethodDataEntries { get; set; }

        public SampleData[] SampleDataEntries { get; set; }

        public cfs_injst_data[] InjstEntries { get; set; }

        public cfs_anast_data[] AnastEntries { get; set; }

        /// <summary>The columns of the sequence's tables.</summary>
        public cfs_exdd_data[] ExtendedDictionary { get; set; }

        /// <summary>The columns of the methods' tables.</summary>
        public cfs_exdd_data[] ExtendedDictionaryMth { get; set; }

        public cfs_exddisp_data[] ExtendedDictionaryDisplayInformation { get; set; }

        public List<VhistData> VhistEntries { get; set; }
    }

    /// <summary>A method; its name is "Alias::&lt;integration method&gt;:&lt;calibration method&gt;|||&lt;stored name&gt;".</summary>
    public class MethodData
    {
        public string MethodName { get; set; }
        public cfs_calm_data CalmEntries { get; set; }
        public cfs_calc_data[] CalcEntries { get; set; }
        public cfs_cals_data[] CalsEntries { get; set; }
        public cfs_std_data[] StdEntries { get; set; }
        public cfs_pidp_data[] PidpEntries { get; set; }
        public cfs_gidm_data[] GidmEntries { get; set; }
        public cfs_vtic_data[] VticEntries { get; set; }
        public cfs_vtie_data[] VtieEntries { get; set; }
    }

    public class SampleData
    {
        public cfs_vsam_data VsamEntries { get; set; }
        public InjectionData[] InjectionDataEntries { get; set; }
    }

    public class InjectionData
    {
        public cfs_inj_data InjEntries { get; set; }
        public ChannelData[] ChannelDataEntries { get; set; }
    }

    /// <summary>A channel of an injection; its raw data and results are read by its reader (<see cref="ReaderHelper"/>).</summary>
    public class ChannelData
    {
        public cfs_channel_data ChannelEntries { get; set; }

        /// <summary>The channel's reader (a ReadAtlasWorkbookData.ReadChannelData).</summary>
        public object ReaderHelper { get; set; }

        public WorkbookRawData[] RawDataEntries { get; set; }

        public PeakResultsData[] PeakResultsDataEntries { get; set; }
    }

    /// <summary>The raw data of a channel: the instrument information of each data set.</summary>
    public class WorkbookRawData
    {
        public cfs_iif_data[] IifEntries { get; set; }
    }

    /// <summary>The results of a channel: peaks, groups, edits, library hits and the sequence calibration.</summary>
    public class PeakResultsData
    {
        public cfs_pk_data[] PkEntries { get; set; }
        public cfs_pkg_data[] PkgEntries { get; set; }
        public cfs_gidg_data[] GidgEntries { get; set; }
        public cfs_ppa3_data[] SUPpa3Entries { get; set; }
        public cfs_ppa_data[] SIPpaEntries { get; set; }
        public cfs_libsrchres_data[] LibSrchResEntries { get; set; }
        public cfs_calc_data[] SQCalcEntries { get; set; }
        public cfs_calm_data[] SQCalmEntries { get; set; }
        public cfs_sqcst_data[] SqcstEntries { get; set; }
        public cfs_calv_data[] SQCalvEntries { get; set; }
    }

    /// <summary>A row of the change history.</summary>
    public class VhistData
    {
        public string date { get; set; }
        public string who { get; set; }
        public string from { get; set; }
        public string change { get; set; }
        public string tableid { get; set; }
        public string row { get; set; }
        public string torow { get; set; }
        public string field { get; set; }
        public string newvalue { get; set; }
        public string oldvalue { get; set; }
        public string transdataid { get; set; }
        public string transusername { get; set; }
        public string description { get; set; }
        public string methodid { get; set; }

        /// <summary>
        /// Writes the row as a line of comma-separated values, after a line of the column headers where
        /// <paramref name="writeHeader"/> is set. A vial number given stands in the row's Row column.
        /// </summary>
        public void WriteValues(TextWriter writer, bool writeHeader, IList<string> headers, string vialNumber)
        {
            if (writeHeader)
            {
                writer.WriteLine(string.Join(",", headers.Select(Quote)));
            }
            var values = new[]
            {
                date, who, from, change, tableid, string.IsNullOrEmpty(vialNumber) ? row : vialNumber, torow,
                field, newvalue, oldvalue, transdataid, transusername, description, methodid
            };
            writer.WriteLine(string.Join(",", values.Select(Quote)));
        }

        private static string Quote(string value)
        {
            value = value ?? string.Empty;
            if (value.IndexOfAny(new[] { ',', '"', '\r', '\n' }) < 0)
            {
                return value;
            }
            return "\"" + value.Replace("\"", "\"\"") + "\"";
        }
    }
}
