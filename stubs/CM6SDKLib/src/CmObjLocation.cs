// Stands in for the object location coclass of the version 6 type library (CM6SDKLib): the
// address of one object of a data source (its moniker), resolved against this stand-in's own
// store (see Store.cs); it opens the object it points to.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Security.Cryptography;
using System.Text;
using System.Xml.Linq;

namespace CM6SDKLib
{
    public interface ICmObjLocation
    {
        string Moniker { get; }
        string Name { get; }
        CmDirType Type { get; }
        string Channel { get; }
        int ExistFL { get; }
        string Path { get; }
        string Dsn { get; }
        string FilePath { get; }
        CmObjLocation Container { get; }
        CmDataSource DataSource { get; }
        void Create(CmDirType type, string dataSource, string path, string name, string channel);
        void CreateInContainer(CmDirType type, CmObjLocation container, string name, string channel);
        void CreateFromMoniker(string moniker);
        byte[] GetChildrenInBinaryFormat();
        CmSequence Sequence();
        CmSample SampleData();
        CmSpecLib SpecLib();
        CmSorFile SorFile();
        CmQntFile QntFile();
        CmPgmFile PgmFile();
        CmRdfFile RdfFile();
        CmChromatogram Chromatogram();
        object Result(string formula, int peakNumber);
        ICmRawData RawData();
        CmRawData3d RawData3d();
        CmAuditTrail AuditTrail();
        ICmQueryFile QueryFile();
        System.Collections.IEnumerable ReadHistory(int options);
        int VerifyHash();
    }

    public class CmObjLocation : ICmObjLocation
    {
        private CmDirType m_Type = CmDirType.cmDirType_NIL;
        private string m_DataSource = string.Empty;
        private List<string> m_Segments = new List<string>();
        private string m_Channel = string.Empty;

        public string Moniker
        {
            get
            {
                var builder = new StringBuilder(CmStore.Prefix(m_Type)).Append("::\\").Append(m_DataSource);
                if (m_Type == CmDirType.cmDirType_CHM && m_Segments.Count >= 3)
                {
                    // The sequence step carries its extension and the raw id its colons.
                    int n = m_Segments.Count;
                    foreach (var segment in m_Segments.Take(n - 3))
                    {
                        builder.Append('\\').Append(segment);
                    }
                    builder.Append('\\').Append(m_Segments[n - 3]).Append(".SEQ\\::").Append(m_Segments[n - 2])
                           .Append('\\').Append(m_Segments[n - 1]);
                    return builder.ToString();
                }
                foreach (var segment in m_Segments)
                {
                    builder.Append('\\').Append(segment);
                }
                return builder.ToString();
            }
        }

        public string Name
        {
            get { return m_Segments.Count == 0 ? m_DataSource : m_Segments[m_Segments.Count - 1]; }
        }

        public CmDirType Type
        {
            get { return m_Type; }
        }

        public string Channel
        {
            get { return m_Channel; }
        }

        public int ExistFL
        {
            get { return TryResolve() != null ? 1 : 0; }
        }

        /// <summary>The folders (and sequence) above the object, separated by '\\'.</summary>
        public string Path
        {
            get { return string.Join("\\", m_Segments.Take(Math.Max(0, m_Segments.Count - 1))); }
        }

        /// <summary>The name of the data source.</summary>
        public string Dsn
        {
            get { return m_DataSource; }
        }

        /// <summary>The file that holds the object (for a sample or channel, its sequence's folder).</summary>
        public string FilePath
        {
            get { return Resolve().Path; }
        }

        public CmObjLocation Container
        {
            get
            {
                if (m_Segments.Count == 0)
                {
                    return null;
                }
                var container = new CmObjLocation { m_DataSource = m_DataSource, m_Segments = m_Segments.Take(m_Segments.Count - 1).ToList() };
                var node = container.m_Segments.Count == 0 ? null : container.TryResolve(true);
                container.m_Type = container.m_Segments.Count == 0 ? CmDirType.cmDirType_DSN : node != null ? node.Type : CmDirType.cmDirType_DIR;
                return container;
            }
        }

        public CmDataSource DataSource
        {
            get { return new CmDataSource(m_DataSource); }
        }

        public void Create(CmDirType type, string dataSource, string path, string name, string channel)
        {
            m_Type = type;
            m_DataSource = dataSource ?? string.Empty;
            m_Segments = Split(path);
            if (!string.IsNullOrEmpty(name))
            {
                m_Segments.Add(name);
            }
            m_Channel = channel ?? string.Empty;
        }

        public void CreateInContainer(CmDirType type, CmObjLocation container, string name, string channel)
        {
            if (container == null)
            {
                throw new ArgumentNullException("container");
            }
            m_Type = type;
            m_DataSource = container.m_DataSource;
            m_Segments = container.m_Segments.ToList();
            m_Segments.Add(name ?? string.Empty);
            m_Channel = channel ?? string.Empty;
        }

        public void CreateFromMoniker(string moniker)
        {
            if (moniker == null)
            {
                throw new ArgumentNullException("moniker");
            }
            moniker = moniker.Trim();
            int separator = moniker.IndexOf("::\\", StringComparison.Ordinal);
            if (separator < 1)
            {
                throw new COMException("Invalid moniker: " + moniker, unchecked((int)0x800401E4));
            }
            m_Type = CmStore.TypeOfPrefix(moniker.Substring(0, separator));
            var parts = moniker.Substring(separator + 3).Split('\\');
            m_DataSource = parts[0];
            m_Segments = new List<string>();
            foreach (var part in parts.Skip(1))
            {
                if (m_Type == CmDirType.cmDirType_CHM)
                {
                    // ".qnt" steps show a chromatogram under its processing view; they address the same chromatogram.
                    if (string.Equals(part, ".qnt", StringComparison.OrdinalIgnoreCase))
                    {
                        continue;
                    }
                    if (part.EndsWith(".SEQ", StringComparison.OrdinalIgnoreCase))
                    {
                        m_Segments.Add(part.Substring(0, part.Length - 4));
                        continue;
                    }
                    m_Segments.Add(part.TrimStart(':'));
                    continue;
                }
                m_Segments.Add(part);
            }
            m_Channel = IsChannel(m_Type) ? Name : string.Empty;
        }

        internal static CmObjLocation FromMoniker(string moniker)
        {
            CmObjLocation location = new CmObjLocationClass();
            location.CreateFromMoniker(moniker);
            return location;
        }

        internal static CmObjLocation Of(CmDirType type, string dataSource, IEnumerable<string> segments)
        {
            CmObjLocation location = new CmObjLocationClass();
            location.m_Type = type;
            location.m_DataSource = dataSource;
            location.m_Segments = segments.ToList();
            location.m_Channel = IsChannel(type) ? location.Name : string.Empty;
            return location;
        }

        internal string DataSourceName
        {
            get { return m_DataSource; }
        }

        internal IList<string> Segments
        {
            get { return m_Segments; }
        }

        private static bool IsChannel(CmDirType type)
        {
            return type == CmDirType.cmDirType_RAW || type == CmDirType.cmDirType_CHM;
        }

        private static List<string> Split(string path)
        {
            return (path ?? string.Empty).Split(new[] { '\\', '/' }, StringSplitOptions.RemoveEmptyEntries).ToList();
        }

        public byte[] GetChildrenInBinaryFormat()
        {
            var node = Resolve();
            var writer = new CmBinaryWriter();
            foreach (var child in node.Children(this))
            {
                writer.String(child.Name).Int((int)child.Type).String(child.Channel).String(child.Moniker);
            }
            return writer.ToArray();
        }

        public CmSequence Sequence()
        {
            var node = Resolve(CmDirType.cmDirType_SEQ);
            return new CmSequence(this, node);
        }

        public CmSample SampleData()
        {
            var node = Resolve(CmDirType.cmDirType_SMP);
            return CmSample.Of(Container.Sequence(), node.Element);
        }

        public CmSpecLib SpecLib()
        {
            return new CmSpecLib(this, Resolve(CmDirType.cmDirType_LIB).Document);
        }

        public CmSorFile SorFile()
        {
            return new CmSorFile(Resolve(CmDirType.cmDirType_SOR).Document);
        }

        public CmQntFile QntFile()
        {
            return new CmQntFile(this, Resolve(CmDirType.cmDirType_QNT).Document);
        }

        public CmPgmFile PgmFile()
        {
            return new CmPgmFile(Resolve(CmDirType.cmDirType_PGM).Document);
        }

        public CmRdfFile RdfFile()
        {
            return new CmRdfFile(Resolve(CmDirType.cmDirType_RDF).Document);
        }

        /// <summary>The evaluation results of a chromatogram (a channel of a sample).</summary>
        public CmChromatogram Chromatogram()
        {
            var node = Resolve();
            if (node.Type != CmDirType.cmDirType_RAW && node.Type != CmDirType.cmDirType_CHM)
            {
                throw WrongType(CmDirType.cmDirType_CHM);
            }
            return new CmChromatogram(node.Element.Element("Chromatogram"));
        }

        /// <summary>
        /// The value of a report formula for the chromatogram and the peak (1-based, 0 for none), as
        /// stored with its results: a number when it reads as one, else text; null when not stored.
        /// </summary>
        public object Result(string formula, int peakNumber)
        {
            var results = Chromatogram().Element;
            var result = results == null ? null : results.Elements("Result").FirstOrDefault(r =>
                CmStore.Attr(r, "Formula") == formula && CmStore.Int(r, "Peak") == peakNumber);
            if (result == null)
            {
                return null;
            }
            var text = CmStore.Attr(result, "Value");
            double number;
            return double.TryParse(text, System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out number) ? number : text;
        }

        public ICmRawData RawData()
        {
            var node = Resolve();
            if (node.Type != CmDirType.cmDirType_RAW && node.Type != CmDirType.cmDirType_CHM)
            {
                throw WrongType(CmDirType.cmDirType_RAW);
            }
            return new CmRawData(node.Element);
        }

        public CmRawData3d RawData3d()
        {
            var node = Resolve();
            if (node.Type != CmDirType.cmDirType_D3D && node.Type != CmDirType.cmDirType_A3D)
            {
                throw WrongType(CmDirType.cmDirType_D3D);
            }
            return new CmRawData3d(node.Element);
        }

        public CmAuditTrail AuditTrail()
        {
            var node = Resolve(CmDirType.cmDirType_SLG);
            return new CmAuditTrail(node.Element ?? node.Document);
        }

        public ICmQueryFile QueryFile()
        {
            return new CmQueryFile(this, Resolve(CmDirType.cmDirType_QRF).Document);
        }

        /// <summary>The object's history entries, oldest first.</summary>
        public System.Collections.IEnumerable ReadHistory(int options)
        {
            var node = Resolve();
            var root = node.Element ?? node.Document;
            var history = root == null ? null : root.Element("History");
            if (history == null)
            {
                return new List<ICmHistoryEntry>();
            }
            return history.Elements("Entry").Select(e => (ICmHistoryEntry)new CmHistoryEntry(e)).ToList();
        }

        /// <summary>
        /// 1 when the object is unchanged since it was signed: a stored Hash attribute must be the
        /// MD5 (hex) of the object's XML without that attribute; objects without one carry no
        /// signature to break.
        /// </summary>
        public int VerifyHash()
        {
            var node = Resolve();
            var root = node.Element ?? node.Document;
            var stored = root == null ? null : root.Attribute("Hash");
            if (stored == null)
            {
                return 1;
            }
            var copy = new XElement(root);
            copy.Attribute("Hash").Remove();
            using (var md5 = MD5.Create())
            {
                var hash = md5.ComputeHash(Encoding.UTF8.GetBytes(copy.ToString(SaveOptions.DisableFormatting)));
                var hex = string.Concat(hash.Select(b => b.ToString("x2")));
                return string.Equals(hex, stored.Value, StringComparison.OrdinalIgnoreCase) ? 1 : 0;
            }
        }

        private COMException WrongType(CmDirType expected)
        {
            return new COMException(string.Format("{0} is no {1} object", Moniker, CmStore.Prefix(expected)), unchecked((int)0x8002000B));
        }

        private CmNode Resolve(CmDirType expected)
        {
            var node = Resolve();
            if (node.Type != expected)
            {
                throw WrongType(expected);
            }
            return node;
        }

        internal CmNode Resolve()
        {
            var node = TryResolve();
            if (node == null)
            {
                throw new COMException("Object not found: " + Moniker, unchecked((int)0x80070002));
            }
            return node;
        }

        /// <summary>
        /// Walks the store from the data source folder along the moniker's steps; the last step is
        /// looked up as the location's type (or, with anyType, as whatever is found there).
        /// </summary>
        internal CmNode TryResolve(bool anyType = false)
        {
            var folder = CmStore.TryGetFolder(m_DataSource);
            if (folder == null)
            {
                return null;
            }
            var node = CmNode.Root(folder);
            for (int i = 0; i < m_Segments.Count && node != null; i++)
            {
                bool last = i == m_Segments.Count - 1;
                node = node.Step(m_Segments[i], last && !anyType ? m_Type : null);
            }
            if (node != null && !anyType && node.Type != m_Type && !(m_Type == CmDirType.cmDirType_CHM && node.Type == CmDirType.cmDirType_RAW))
            {
                return null;
            }
            return node;
        }
    }

    /// <summary>
    /// This empty subclass exists so that code written against an imported type library compiles
    /// here. In an interop assembly generated by tlbimp, CmObjLocation is an interface and
    /// CmObjLocationClass is the coclass that implements it. In this stub, the base class
    /// CmObjLocation holds all the code and CmObjLocationClass adds nothing.
    /// </summary>
    public class CmObjLocationClass : CmObjLocation
    {
    }

    /// <summary>One object of the store as found on disk or in a sequence file.</summary>
    internal sealed class CmNode
    {
        public CmDirType Type;
        public string Path;
        public XElement Element;
        private XElement m_Document;

        /// <summary>The XML of a file object or sequence (loaded on first use).</summary>
        public XElement Document
        {
            get
            {
                if (m_Document == null && Path != null)
                {
                    var file = Type == CmDirType.cmDirType_SEQ ? System.IO.Path.Combine(Path, CmStore.SequenceFileName) : Path;
                    if (File.Exists(file))
                    {
                        m_Document = CmStore.Load(file);
                    }
                }
                return m_Document;
            }
        }

        public static CmNode Root(string folder)
        {
            return new CmNode { Type = CmDirType.cmDirType_DSN, Path = folder };
        }

        private bool IsFolder
        {
            get { return Type == CmDirType.cmDirType_DSN || Type == CmDirType.cmDirType_DIR; }
        }

        public CmNode Step(string name, CmDirType? type)
        {
            if (IsFolder || Type == CmDirType.cmDirType_SEQ)
            {
                if (type == null || type == CmDirType.cmDirType_DIR)
                {
                    var dir = System.IO.Path.Combine(Path, name);
                    if (IsFolder && Directory.Exists(dir))
                    {
                        return new CmNode { Type = CmDirType.cmDirType_DIR, Path = dir };
                    }
                }
                if (type == null || type == CmDirType.cmDirType_SEQ)
                {
                    var seq = System.IO.Path.Combine(Path, name + ".seq");
                    if (IsFolder && Directory.Exists(seq))
                    {
                        return new CmNode { Type = CmDirType.cmDirType_SEQ, Path = seq };
                    }
                }
                if (Type == CmDirType.cmDirType_SEQ && (type == null || type == CmDirType.cmDirType_SMP))
                {
                    var sample = Document == null ? null : Document.Elements("Sample").FirstOrDefault(s => CmStore.Attr(s, "RawID") == name);
                    if (sample != null)
                    {
                        return new CmNode { Type = CmDirType.cmDirType_SMP, Element = sample, Path = Path };
                    }
                }
                if (type != null && CmStore.IsFileType(type.Value))
                {
                    var file = System.IO.Path.Combine(Path, name + "." + CmStore.Prefix(type.Value).ToLowerInvariant());
                    return File.Exists(file) ? new CmNode { Type = type.Value, Path = file } : null;
                }
                return null;
            }
            if (Type == CmDirType.cmDirType_SMP)
            {
                var channel = Element.Elements("Channel").FirstOrDefault(c => CmStore.Attr(c, "Name") == name);
                if (channel != null && (type == null || type == CmDirType.cmDirType_RAW || type == CmDirType.cmDirType_CHM))
                {
                    return new CmNode { Type = type ?? CmDirType.cmDirType_RAW, Element = channel, Path = Path };
                }
                var field = Element.Elements("Field").FirstOrDefault(c => CmStore.Attr(c, "Name") == name);
                if (field != null && (type == null || type == CmDirType.cmDirType_D3D || type == CmDirType.cmDirType_A3D))
                {
                    return new CmNode { Type = FieldType(field), Element = field, Path = Path };
                }
                var audit = Element.Element("Audit");
                if (audit != null && name == "Audit" && (type == null || type == CmDirType.cmDirType_SLG))
                {
                    return new CmNode { Type = CmDirType.cmDirType_SLG, Element = audit, Path = Path };
                }
            }
            return null;
        }

        private static CmDirType FieldType(XElement field)
        {
            return CmStore.Attr(field, "Amperometry") == "1" ? CmDirType.cmDirType_A3D : CmDirType.cmDirType_D3D;
        }

        /// <summary>
        /// The objects directly below this one, in name order; the samples of a sequence are not
        /// among them (a sequence lists those itself).
        /// </summary>
        public IEnumerable<CmObjLocation> Children(CmObjLocation self)
        {
            var result = new List<CmObjLocation>();
            var segments = self.Segments;
            if (IsFolder || Type == CmDirType.cmDirType_SEQ)
            {
                if (IsFolder)
                {
                    foreach (var dir in Directory.GetDirectories(Path).OrderBy(d => d, StringComparer.Ordinal))
                    {
                        var name = System.IO.Path.GetFileName(dir);
                        bool isSequence = name.EndsWith(".seq", StringComparison.OrdinalIgnoreCase);
                        result.Add(CmObjLocation.Of(isSequence ? CmDirType.cmDirType_SEQ : CmDirType.cmDirType_DIR, self.DataSourceName,
                            segments.Concat(new[] { isSequence ? name.Substring(0, name.Length - 4) : name })));
                    }
                }
                foreach (var file in Directory.GetFiles(Path).OrderBy(f => f, StringComparer.Ordinal))
                {
                    var fileName = System.IO.Path.GetFileName(file);
                    if (fileName == CmStore.SequenceFileName || fileName == CmStore.DataSourceFileName)
                    {
                        continue;
                    }
                    var extension = System.IO.Path.GetExtension(file).TrimStart('.');
                    CmDirType type;
                    try
                    {
                        type = CmStore.TypeOfPrefix(extension);
                    }
                    catch (COMException)
                    {
                        continue;
                    }
                    if (CmStore.IsFileType(type))
                    {
                        result.Add(CmObjLocation.Of(type, self.DataSourceName, segments.Concat(new[] { System.IO.Path.GetFileNameWithoutExtension(file) })));
                    }
                }
            }
            else if (Type == CmDirType.cmDirType_SMP)
            {
                foreach (var channel in Element.Elements("Channel"))
                {
                    result.Add(CmObjLocation.Of(CmDirType.cmDirType_RAW, self.DataSourceName, segments.Concat(new[] { CmStore.Attr(channel, "Name") })));
                }
                foreach (var field in Element.Elements("Field"))
                {
                    result.Add(CmObjLocation.Of(FieldType(field), self.DataSourceName, segments.Concat(new[] { CmStore.Attr(field, "Name") })));
                }
                if (Element.Element("Audit") != null)
                {
                    result.Add(CmObjLocation.Of(CmDirType.cmDirType_SLG, self.DataSourceName, segments.Concat(new[] { "Audit" })));
                }
            }
            return result;
        }
    }
}
