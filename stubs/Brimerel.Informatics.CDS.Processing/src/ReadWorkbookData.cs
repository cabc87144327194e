// Part of the stand-in for the quantitation workbook library (Brimerel.Informatics.CDS.Processing): reads a
// workbook, the file "<folder>/<name>.ana" of this stand-in's XML (rows: see AtlasDataReaders):
//   <AtlasWorkbook>
//     <exdd TableId=".." ColumnId=".." ColumnName=".."/> ...   extended data dictionary (sequence tables)
//     <exddmth .../> ...  (method tables)    <exddisp ColumnId=".." DispFormat=".."/> ...
//     <anast AuthStatus=".."/> ...   <injst .../> ...   <vhist date=".." who=".." .../> ...
//     <method name="Alias::<integration>:<calibration>|||<name>">
//       <calm/> <calc/>... <cals/>... <std/>... <pidp/>... <gidm/>... <vtic/>... <vtie/>...
//     </method> ...
//     <sample>
//       <vsam .../>
//       <injection>
//         <inj .../>
//         <channel channel_no=".." base_channel=".." provider_no=".." ...>
//           <raw><iif DataDescriptor=".." AcquisitionTime=".." YAxisLabel=".." FSD=".."/></raw> ...
//           <results><pk/>... <pkg/>... <gidg/>... <ppa3/>... <ppa/>... <libsrchres/>...
//                    <calc/>... <calm/>... <sqcst/>... <calv/>...</results> ...
//         </channel> ...
//       </injection> ...
//     </sample> ...
//   </AtlasWorkbook>
// A channel's raw data and results are read when its reader (ReadChannelData) is asked to.
using System;
using System.IO;
using System.Linq;
using System.Xml;
using System.Xml.Linq;
using Brimerel.Informatics.CDS.Processing.AtlasDataId;
using Brimerel.Informatics.CDS.Processing.AtlasDataReaders;
using Brimerel.Informatics.CDS.Processing.AtlasWorkbookData;
using Brimerel.Informatics.CDS.Processing.CDSDataDefinitions;

namespace Brimerel.Informatics.CDS.Processing.ReadAtlasWorkbookData
{
    public sealed class ReadWorkbookData : IDisposable
    {
        private const string FileExtension = ".ana";
        private const string RootName = "AtlasWorkbook";
        private readonly DataId m_DataId;

        public ReadWorkbookData(DataId dataId)
        {
            if (dataId == null)
                throw new ArgumentNullException("dataId");
            m_DataId = dataId;
        }

        /// <summary>The workbook read by <see cref="ReadData"/>.</summary>
        public WorkbookData WbData { get; private set; }

        /// <summary>Reads the workbook; false where it is missing or no workbook of this format.</summary>
        public bool ReadData()
        {
            string path = Path.Combine(m_DataId.WorkbookFolder ?? string.Empty, m_DataId.FileName + FileExtension);
            if (!File.Exists(path))
                return false;
            try
            {
                XElement root = XDocument.Load(path).Root;
                if (root == null || root.Name.LocalName != RootName)
                    return false;
                WbData = Read(root);
                return true;
            }
            catch (XmlException)
            {
                return false;
            }
            catch (FormatException)
            {
                return false;
            }
        }

        private static WorkbookData Read(XElement root)
        {
            var methods = root.Elements("method").Select(ReadMethod).ToArray();
            return new WorkbookData
            {
                MethodDataEntries = methods.Length == 0 ? null : methods,
                SampleDataEntries = root.Elements("sample").Select(ReadSample).ToArray(),
                InjstEntries = WorkbookRowReader.ReadAll<cfs_injst_data>(root, "injst"),
                AnastEntries = WorkbookRowReader.ReadAll<cfs_anast_data>(root, "anast"),
                ExtendedDictionary = WorkbookRowReader.ReadAll<cfs_exdd_data>(root, "exdd"),
                ExtendedDictionaryMth = WorkbookRowReader.ReadAll<cfs_exdd_data>(root, "exddmth"),
                ExtendedDictionaryDisplayInformation = WorkbookRowReader.ReadAll<cfs_exddisp_data>(root, "exddisp"),
                VhistEntries = WorkbookRowReader.ReadAll<VhistData>(root, "vhist").ToList(),
            };
        }

        private static MethodData ReadMethod(XElement method)
        {
            return new MethodData
            {
                MethodName = (string)method.Attribute("name") ?? string.Empty,
                CalmEntries = WorkbookRowReader.ReadOne<cfs_calm_data>(method, "calm"),
                CalcEntries = WorkbookRowReader.ReadAll<cfs_calc_data>(method, "calc"),
                CalsEntries = WorkbookRowReader.ReadAll<cfs_cals_data>(method, "cals"),
                StdEntries = WorkbookRowReader.ReadAll<cfs_std_data>(method, "std"),
                PidpEntries = WorkbookRowReader.ReadAll<cfs_pidp_data>(method, "pidp"),
                GidmEntries = WorkbookRowReader.ReadAll<cfs_gidm_data>(method, "gidm"),
                VticEntries = WorkbookRowReader.ReadAll<cfs_vtic_data>(method, "vtic"),
                VtieEntries = WorkbookRowReader.ReadAll<cfs_vtie_data>(method, "vtie"),
            };
        }

        private static SampleData ReadSample(XElement sample)
        {
            return new SampleData
            {
                VsamEntries = WorkbookRowReader.ReadOne<cfs_vsam_data>(sample, "vsam"),
                InjectionDataEntries = sample.Elements("injection").Select(injection => new InjectionData
                {
                    InjEntries = WorkbookRowReader.ReadOne<cfs_inj_data>(injection, "inj"),
                    ChannelDataEntries = injection.Elements("channel").Select(ReadChannel).ToArray(),
                }).ToArray(),
            };
        }

        private static ChannelData ReadChannel(XElement channel)
        {
            var data = new ChannelData { ChannelEntries = WorkbookRowReader.Read<cfs_channel_data>(channel) };
            data.ReaderHelper = new ReadChannelData(data, channel);
            return data;
        }

        public void Dispose()
        {
            WbData = null;
        }
    }

    /// <summary>Reads a channel's raw data entries and results into its <see cref="CD"/>.</summary>
    public sealed class ReadChannelData
    {
        private XElement m_Channel;

        public ReadChannelData(ChannelData channelData, XElement channel)
        {
            CD = channelData;
            m_Channel = channel;
        }

        public ChannelData CD { get; private set; }

        /// <summary>Reads the raw data entries and results; a row of the wrong form is a FormatException.</summary>
        public void ReadAllData()
        {
            if (m_Channel == null)
                throw new InvalidOperationException("The channel's data have been cleaned up.");
            CD.RawDataEntries = m_Channel.Elements("raw").Select(raw => new WorkbookRawData
            {
                IifEntries = WorkbookRowReader.ReadAll<cfs_iif_data>(raw, "iif"),
            }).ToArray();
            CD.PeakResultsDataEntries = m_Channel.Elements("results").Select(results => new PeakResultsData
            {
                PkEntries = WorkbookRowReader.ReadAll<cfs_pk_data>(results, "pk"),
                PkgEntries = WorkbookRowReader.ReadAll<cfs_pkg_data>(results, "pkg"),
                GidgEntries = WorkbookRowReader.ReadAll<cfs_gidg_data>(results, "gidg"),
                SUPpa3Entries = WorkbookRowReader.ReadAll<cfs_ppa3_data>(results, "ppa3"),
                SIPpaEntries = WorkbookRowReader.ReadAll<cfs_ppa_data>(results, "ppa"),
                LibSrchResEntries = WorkbookRowReader.ReadAll<cfs_libsrchres_data>(results, "libsrchres"),
                SQCalcEntries = WorkbookRowReader.ReadAll<cfs_calc_data>(results, "calc"),
                SQCalmEntries = WorkbookRowReader.ReadAll<cfs_calm_data>(results, "calm"),
                SqcstEntries = WorkbookRowReader.ReadAll<cfs_sqcst_data>(results, "sqcst"),
                SQCalvEntries = WorkbookRowReader.ReadAll<cfs_calv_data>(results, "calv"),
            }).ToArray();
        }

        /// <summary>Lets go of the channel's stored data (read it again no more).</summary>
        public void Cleanup()
        {
            m_Channel = null;
        }
    }
}
