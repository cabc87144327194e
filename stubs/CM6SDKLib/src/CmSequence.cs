// Stands in for the sequence, sample and data source coclasses of the version 6 type library
// (CM6SDKLib). A sequence is the folder Name.seq of the stand-in's store; its sequence.xml holds:
//   <Sequence Title Timebase CreationDate CreationOperator UpdateDate UpdateOperator
//             RecentRdf="report name" SignStatus="cm_csign_invalid|CM_SIG_STAT_SUBMITTED|..."
//             SubmitUserID SubmitUserName SubmitUserJobTitle SubmitDate SubmitComment
//             (likewise Review..., Approve...)>
//     <Sample RawID Name Type Status Comment Dilution Ident InjectTime InjectVolume Program
//             IstdAmount Position Guid Method ReplicateId SpikeGroup Weight>
//       <UserDefCol Name="column">value</UserDefCol> ...
//       <Channel .../> <Field .../> <Audit .../>   (see CmRawData, CmRawData3d, CmAuditTrail)
//     </Sample> ...
//     <History> (see CmHistoryEntry) </History>
//   </Sequence>
// Dates are written in the invariant culture (e.g. 2009-04-01T10:30:00); types and states are
// the enumeration names.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Xml.Linq;

namespace CM6SDKLib
{
    /// <summary>
    /// Reads a sequence's XML node as read-only objects. CmSequence takes the node's document root,
    /// or an empty Sequence element when there is none, and keeps a list of its Sample elements in
    /// order, so GetSample's 0-based index counts only those and any other index throws a
    /// COMException. Each sample element maps to a single CmSample through a weak table keyed by
    /// the element, so GetSample returns the same object for one index as long as the element
    /// lives. Directory and Chromatogram build locations below the sequence folder, and
    /// Chromatogram does so only for a channel the sample lists. A user-defined column value is
    /// typed by reading the data source's definition file again on each call: Int and Float columns
    /// give doubles, date and time columns give a DateTime, anything else gives the raw text, and a
    /// column the file does not define counts as a string. CmStringCollection.AddItem appends for
    /// any index outside 0 to Count-1, not only -1, and inserts otherwise.
    /// </summary>
    public interface ICmSequence
    {
        int NSamples { get; }
        CmSample GetSample(int index);
    }

    public class CmSequence : ICmSequence
    {
        private readonly CmObjLocation m_Directory;
        private readonly XElement m_Root;
        private readonly List<XElement> m_Samples;

        internal CmSequence(CmObjLocation directory, CmNode node)
        {
            m_Directory = directory;
            m_Root = node.Document ?? new XElement("Sequence");
            m_Samples = m_Root.Elements("Sample").ToList();
        }

        public CmObjLocation Directory
        {
            get { return m_Directory; }
        }

        public int NSamples
        {
            get { return m_Samples.Count; }
        }

        public CmSample GetSample(int index)
        {
            if (index < 0 || index >= m_Samples.Count)
            {
                throw new COMException("Sample index out of range", unchecked((int)0x8002000B));
            }
            return CmSample.Of(this, m_Samples[index]);
        }

        /// <summary>The report definition the sequence used last (a location that may not exist).</summary>
        public CmObjLocation RecentRdf
        {
            get
            {
                CmObjLocation location = new CmObjLocationClass();
                location.CreateInContainer(CmDirType.cmDirType_RDF, m_Directory, CmStore.Attr(m_Root, "RecentRdf"), null);
                return location;
            }
        }

        public string Title { get { return CmStore.Attr(m_Root, "Title"); } }
        /// <summary>The instrument (timebase) the sequence runs on.</summary>
        public string Timebase { get { return CmStore.Attr(m_Root, "Timebase"); } }
        public DateTime CreationDate { get { return CmStore.Date(m_Root, "CreationDate"); } }
        public string CreationOperator { get { return CmStore.Attr(m_Root, "CreationOperator"); } }
        public DateTime UpdateDate { get { return CmStore.Date(m_Root, "UpdateDate"); } }
        public string UpdateOperator { get { return CmStore.Attr(m_Root, "UpdateOperator"); } }

        public CmSignStatus SignStatus
        {
            get { return CmStore.Enum(m_Root, "SignStatus", CmSignStatus.cm_csign_invalid); }
        }

        public string SubmitUserID { get { return CmStore.Attr(m_Root, "SubmitUserID"); } }
        public string SubmitUserName { get { return CmStore.Attr(m_Root, "SubmitUserName"); } }
        public string SubmitUserJobTitle { get { return CmStore.Attr(m_Root, "SubmitUserJobTitle"); } }
        public DateTime SubmitDate { get { return CmStore.Date(m_Root, "SubmitDate"); } }
        public string SubmitComment { get { return CmStore.Attr(m_Root, "SubmitComment"); } }
        public string ReviewUserID { get { return CmStore.Attr(m_Root, "ReviewUserID"); } }
        public string ReviewUserName { get { return CmStore.Attr(m_Root, "ReviewUserName"); } }
        public string ReviewUserJobTitle { get { return CmStore.Attr(m_Root, "ReviewUserJobTitle"); } }
        public DateTime ReviewDate { get { return CmStore.Date(m_Root, "ReviewDate"); } }
        public string ReviewComment { get { return CmStore.Attr(m_Root, "ReviewComment"); } }
        public string ApproveUserID { get { return CmStore.Attr(m_Root, "ApproveUserID"); } }
        public string ApproveUserName { get { return CmStore.Attr(m_Root, "ApproveUserName"); } }
        public string ApproveUserJobTitle { get { return CmStore.Attr(m_Root, "ApproveUserJobTitle"); } }
        public DateTime ApproveDate { get { return CmStore.Date(m_Root, "ApproveDate"); } }
        public string ApproveComment { get { return CmStore.Attr(m_Root, "ApproveComment"); } }
    }

    public interface ICmSample
    {
        string Name { get; }
        string RawID { get; }
        CmObjLocation Directory { get; }
        string Guid { get; }
        string Ident { get; }
        string Method { get; }
        string Program { get; }
        CmSampleType Type { get; }
        CmSampleStatus Status { get; }
        string UserDefColNames { get; }
        object get_UserDefColValue(string name);
        byte[] GetSampleDataInBinaryFormat();
        CmObjLocation Chromatogram(string channel);
    }

    public class CmSample : ICmSample
    {
        /// <summary>One object per sample element, as the library hands out one object per sample.</summary>
        private static readonly ConditionalWeakTable<XElement, CmSample> s_Samples = new ConditionalWeakTable<XElement, CmSample>();

        private readonly CmSequence m_Sequence;
        private readonly XElement m_Element;

        private CmSample(CmSequence sequence, XElement element)
        {
            m_Sequence = sequence;
            m_Element = element;
        }

        internal static CmSample Of(CmSequence sequence, XElement element)
        {
            return s_Samples.GetValue(element, e => new CmSample(sequence, e));
        }

        public string Name { get { return CmStore.Attr(m_Element, "Name"); } }
        public string RawID { get { return CmStore.Attr(m_Element, "RawID"); } }
        public string Guid { get { return CmStore.Attr(m_Element, "Guid"); } }
        public string Ident { get { return CmStore.Attr(m_Element, "Ident"); } }
        public string Method { get { return CmStore.Attr(m_Element, "Method"); } }
        public string Program { get { return CmStore.Attr(m_Element, "Program"); } }
        public CmSampleType Type { get { return CmStore.Enum(m_Element, "Type", CmSampleType.sample_type_unknown); } }
        public CmSampleStatus Status { get { return CmStore.Enum(m_Element, "Status", CmSampleStatus.CmsampleOutstanding); } }
        public DateTime InjectTime { get { return CmStore.Date(m_Element, "InjectTime"); } }

        public CmObjLocation Directory
        {
            get
            {
                CmObjLocation location = new CmObjLocationClass();
                location.CreateInContainer(CmDirType.cmDirType_SMP, m_Sequence.Directory, RawID, null);
                return location;
            }
        }

        /// <summary>Names of the user-defined columns that have a value in this sample, separated by commas.</summary>
        public string UserDefColNames
        {
            get { return string.Join(",", m_Element.Elements("UserDefCol").Where(e => e.Value.Length > 0).Select(e => CmStore.Attr(e, "Name"))); }
        }

        /// <summary>The sample's value of a user-defined column, typed as the data source defines the column; null when empty.</summary>
        public object get_UserDefColValue(string name)
        {
            var element = m_Element.Elements("UserDefCol").FirstOrDefault(e => string.Equals(CmStore.Attr(e, "Name"), name, StringComparison.OrdinalIgnoreCase));
            if (element == null || element.Value.Length == 0)
            {
                return null;
            }
            var text = element.Value;
            switch (m_Sequence.Directory.DataSource.get_UserDefColProperties(name).Type)
            {
                case CmUserDefColType.cmUserDefColTypeInt:
                case CmUserDefColType.cmUserDefColTypeFloat:
                    return double.Parse(text, CultureInfo.InvariantCulture);
                case CmUserDefColType.cmUserDefColTypeDate:
                case CmUserDefColType.cmUserDefColTypeTime:
                case CmUserDefColType.cmUserDefColTypeDateAndTime:
                    return DateTime.Parse(text, CultureInfo.InvariantCulture);
                default:
                    return text;
            }
        }

        /// <summary>
        /// The sample record: type, comment, dilution, identification, inject time, inject volume,
        /// program, ISTD amount, position, GUID, processing method, replicate id, spike group,
        /// status, weight.
        /// </summary>
        public byte[] GetSampleDataInBinaryFormat()
        {
            var e = m_Element;
            return new CmBinaryWriter()
                .Int((int)Type)
                .String(CmStore.Attr(e, "Comment"))
                .Double(CmStore.Double(e, "Dilution", 1))
                .String(Ident)
                .Double(CmStore.Date(e, "InjectTime").ToOADate())
                .Double(CmStore.Double(e, "InjectVolume"))
                .String(Program)
                .Double(CmStore.Double(e, "IstdAmount", 1))
                .String(CmStore.Attr(e, "Position"))
                .String(Guid)
                .String(Method)
                .String(CmStore.Attr(e, "ReplicateId"))
                .String(CmStore.Attr(e, "SpikeGroup"))
                .Int((int)Status)
                .Double(CmStore.Double(e, "Weight", 1))
                .ToArray();
        }

        public CmObjLocation Chromatogram(string channel)
        {
            if (!m_Element.Elements("Channel").Any(c => CmStore.Attr(c, "Name") == channel))
            {
                throw new COMException("The sample has no channel " + channel, unchecked((int)0x8002000B));
            }
            var directory = Directory;
            return CmObjLocation.Of(CmDirType.cmDirType_CHM, directory.DataSourceName, directory.Segments.Concat(new[] { channel }));
        }
    }

    /// <summary>A mounted data source and its user-defined sample columns (datasource.xml).</summary>
    public class CmDataSource
    {
        private readonly string m_Name;

        internal CmDataSource(string name)
        {
            m_Name = name;
        }

        /// <summary>Reading the name of a data source that is not mounted fails.</summary>
        public string Name
        {
            get
            {
                CmStore.GetFolder(m_Name);
                return m_Name;
            }
        }

        /// <summary>Non-zero for a data source every user of the machine sees.</summary>
        public int SystemDsn
        {
            get { return CmStore.Int(Definition, "SystemDsn"); }
        }

        private XElement Definition
        {
            get
            {
                var file = Path.Combine(CmStore.GetFolder(m_Name), CmStore.DataSourceFileName);
                return File.Exists(file) ? CmStore.Load(file) : new XElement("DataSource");
            }
        }

        /// <summary>The definition of a user-defined column; a column the data source does not define is a string column.</summary>
        public CmUserDefColProp get_UserDefColProperties(string name)
        {
            var column = Definition.Elements("UserDefColumn").FirstOrDefault(c => string.Equals(CmStore.Attr(c, "Name"), name, StringComparison.OrdinalIgnoreCase));
            return new CmUserDefColProp(column ?? new XElement("UserDefColumn", new XAttribute("Name", name)));
        }
    }

    public class CmUserDefColProp
    {
        private readonly XElement m_Element;

        internal CmUserDefColProp(XElement element)
        {
            m_Element = element;
        }

        public CmUserDefColType Type
        {
            get { return CmStore.Enum(m_Element, "Type", CmUserDefColType.cmUserDefColTypeString); }
        }

        public int MaxStrLength
        {
            get { return CmStore.Int(m_Element, "MaxStrLength", 255); }
        }

        public int Precision
        {
            get { return CmStore.Int(m_Element, "Precision", 2); }
        }

        public string Dimension
        {
            get { return CmStore.Attr(m_Element, "Dimension"); }
        }

        /// <summary>The default value: a number for numeric columns, else text; null when none is defined.</summary>
        public object DefaultValue
        {
            get { return Value("Default"); }
        }

        public object MinValue
        {
            get { return Value("Min"); }
        }

        public object MaxValue
        {
            get { return Value("Max"); }
        }

        public CmStringCollection EnumStrings
        {
            get
            {
                CmStringCollection strings = new CmStringCollectionClass();
                foreach (var value in m_Element.Elements("Enum"))
                {
                    strings.AddItem(value.Value, -1);
                }
                return strings;
            }
        }

        private object Value(string name)
        {
            var text = CmStore.Attr(m_Element, name, null);
            if (text == null)
            {
                return null;
            }
            if (Type == CmUserDefColType.cmUserDefColTypeInt || Type == CmUserDefColType.cmUserDefColTypeFloat)
            {
                return double.Parse(text, CultureInfo.InvariantCulture);
            }
            return text;
        }
    }

    public class CmStringCollection : System.Collections.IEnumerable
    {
        private readonly List<string> m_Items = new List<string>();

        public int Count
        {
            get { return m_Items.Count; }
        }

        public string this[int index]
        {
            get { return m_Items[index]; }
        }

        /// <summary>Inserts the text at the index, or appends it for -1.</summary>
        public void AddItem(string item, int index)
        {
            if (index < 0 || index >= m_Items.Count)
            {
                m_Items.Add(item);
            }
            else
            {
                m_Items.Insert(index, item);
            }
        }

        internal IList<string> Items
        {
            get { return m_Items; }
        }

        public System.Collections.IEnumerator GetEnumerator()
        {
            return m_Items.GetEnumerator();
        }
    }

    public class CmStringCollectionClass : CmStringCollection
    {
    }
}
