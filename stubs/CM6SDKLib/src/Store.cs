// Stands in for the storage of the version 6 data system (its data sources, their folders and
// files, reached through the COM type library CM6SDKLib). This stand-in keeps its own store: a
// data source is a folder that the caller mounts under a name (CmInt.MountMdbInProcess, or the
// setting CM6SDK_DATASOURCES = "name=folder;name2=folder2" read when the first CmInt is made).
// Inside a data source folder:
//   datasource.xml            <DataSource SystemDsn="0|1"><UserDefColumn Name Type MaxStrLength
//                             Default Min Max Precision Dimension><Enum>text</Enum>..</UserDefColumn></DataSource>
//   Folder/                   a folder (DIR)
//   Name.seq/sequence.xml     a sequence (SEQ) with its samples, see CmSequence
//   Name.pgm .qnt .rdf .lib .sor .slg .qrf ...   the other objects, each an XML file whose
//                             extension is the lower-case type prefix
// Monikers are "PREFIX::\datasource\folder\...\name"; a sample is named by its raw id under its
// sequence, a channel, 3D field or audit trail of a sample by its name under the sample; a
// chromatogram is "CHM::\datasource\folder\Name.SEQ\::rawid\channel".
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text;
using System.Xml.Linq;

namespace CM6SDKLib
{
    internal static class CmStore
    {
        private static readonly Dictionary<string, string> s_DataSources = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
        private static readonly List<string> s_Order = new List<string>();
        private static bool s_SettingRead;

        internal const string SequenceFileName = "sequence.xml";
        internal const string DataSourceFileName = "datasource.xml";

        /// <summary>Type prefix of each kind of object; the file extension of a file object is the prefix in lower case.</summary>
        private static readonly Dictionary<CmDirType, string> s_Prefixes = new Dictionary<CmDirType, string>
        {
            { CmDirType.cmDirType_NIL, "NIL" }, { CmDirType.cmDirType_DSN, "DSN" }, { CmDirType.cmDirType_DIR, "DIR" },
            { CmDirType.cmDirType_SEQ, "SEQ" }, { CmDirType.cmDirType_PGM, "PGM" }, { CmDirType.cmDirType_QNT, "QNT" },
            { CmDirType.cmDirType_RDF, "RDF" }, { CmDirType.cmDirType_LSP, "LSP" }, { CmDirType.cmDirType_LIB, "LIB" },
            { CmDirType.cmDirType_RAW, "RAW" }, { CmDirType.cmDirType_D3D, "D3D" }, { CmDirType.cmDirType_SMP, "SMP" },
            { CmDirType.cmDirType_CHM, "CHM" }, { CmDirType.cmDirType_SLG, "SLG" }, { CmDirType.cmDirType_PAN, "PAN" },
            { CmDirType.cmDirType_WSP, "WSP" }, { CmDirType.cmDirType_HST, "HST" }, { CmDirType.cmDirType_HDF, "HDF" },
            { CmDirType.cmDirType_QRF, "QRF" }, { CmDirType.cmDirType_DSI, "DSI" }, { CmDirType.cmDirType_SOR, "SOR" },
            { CmDirType.cmDirType_MET, "MET" }, { CmDirType.cmDirType_XRW, "XRW" }, { CmDirType.cmDirType_RTG, "RTG" },
            { CmDirType.cmDirType_A3D, "A3D" },
        };

        internal static string Prefix(CmDirType type)
        {
            string prefix;
            return s_Prefixes.TryGetValue(type, out prefix) ? prefix : "NIL";
        }

        internal static CmDirType TypeOfPrefix(string prefix)
        {
            foreach (var pair in s_Prefixes)
            {
                if (string.Equals(pair.Value, prefix, StringComparison.OrdinalIgnoreCase))
                {
                    return pair.Key;
                }
            }
            throw new COMException("Unknown object type " + prefix, unchecked((int)0x80070057));
        }

        /// <summary>Object kinds kept as files of their own in a folder or sequence.</summary>
        internal static bool IsFileType(CmDirType type)
        {
            switch (type)
            {
                case CmDirType.cmDirType_PGM: case CmDirType.cmDirType_QNT: case CmDirType.cmDirType_RDF:
                case CmDirType.cmDirType_LIB: case CmDirType.cmDirType_SLG: case CmDirType.cmDirType_PAN:
                case CmDirType.cmDirType_WSP: case CmDirType.cmDirType_QRF: case CmDirType.cmDirType_DSI:
                case CmDirType.cmDirType_SOR: case CmDirType.cmDirType_MET: case CmDirType.cmDirType_XRW:
                case CmDirType.cmDirType_RTG:
                    return true;
                default:
                    return false;
            }
        }

        private static void ReadSetting()
        {
            if (s_SettingRead)
            {
                return;
            }
            s_SettingRead = true;
            var setting = Environment.GetEnvironmentVariable("CM6SDK_DATASOURCES");
            if (string.IsNullOrEmpty(setting))
            {
                return;
            }
            foreach (var entry in setting.Split(';'))
            {
                int pos = entry.IndexOf('=');
                if (pos > 0)
                {
                    Mount(entry.Substring(0, pos).Trim(), entry.Substring(pos + 1).Trim());
                }
            }
        }

        internal static void Mount(string name, string folder)
        {
            if (string.IsNullOrEmpty(name))
            {
                throw new ArgumentNullException("name");
            }
            if (!Directory.Exists(folder))
            {
                throw new COMException("The data source folder does not exist: " + folder, unchecked((int)0x80070003));
            }
            lock (s_DataSources)
            {
                ReadSetting();
                if (!s_DataSources.ContainsKey(name))
                {
                    s_Order.Add(name);
                }
                s_DataSources[name] = Path.GetFullPath(folder);
            }
        }

        internal static void Dismount(string name)
        {
            lock (s_DataSources)
            {
                ReadSetting();
                if (!s_DataSources.Remove(name))
                {
                    throw new COMException("No data source is mounted under the name " + name, unchecked((int)0x80070002));
                }
                s_Order.RemoveAll(n => string.Equals(n, name, StringComparison.OrdinalIgnoreCase));
            }
        }

        internal static IList<string> Names
        {
            get
            {
                lock (s_DataSources)
                {
                    ReadSetting();
                    return s_Order.ToList();
                }
            }
        }

        internal static string TryGetFolder(string name)
        {
            lock (s_DataSources)
            {
                ReadSetting();
                string folder;
                return name != null && s_DataSources.TryGetValue(name, out folder) ? folder : null;
            }
        }

        internal static string GetFolder(string name)
        {
            var folder = TryGetFolder(name);
            if (folder == null)
            {
                throw new COMException("The data source " + name + " is not mounted", unchecked((int)0x80070002));
            }
            return folder;
        }

        private static readonly Dictionary<string, Tuple<DateTime, XElement>> s_Documents = new Dictionary<string, Tuple<DateTime, XElement>>(StringComparer.Ordinal);

        /// <summary>
        /// The root of an XML file of the store; the same file, unchanged on disk, gives the same
        /// elements, so the objects made from them keep their identity as the library's objects do.
        /// </summary>
        internal static XElement Load(string file)
        {
            var full = Path.GetFullPath(file);
            var written = File.GetLastWriteTimeUtc(full);
            lock (s_Documents)
            {
                Tuple<DateTime, XElement> cached;
                if (s_Documents.TryGetValue(full, out cached) && cached.Item1 == written)
                {
                    return cached.Item2;
                }
                var root = XDocument.Load(full).Root;
                s_Documents[full] = Tuple.Create(written, root);
                return root;
            }
        }

        internal static string Attr(XElement element, string name, string defaultValue = "")
        {
            var attribute = element == null ? null : element.Attribute(name);
            return attribute == null ? defaultValue : attribute.Value;
        }

        internal static double Double(XElement element, string name, double defaultValue = 0)
        {
            var text = Attr(element, name, null);
            return string.IsNullOrEmpty(text) ? defaultValue : double.Parse(text, CultureInfo.InvariantCulture);
        }

        internal static int Int(XElement element, string name, int defaultValue = 0)
        {
            var text = Attr(element, name, null);
            return string.IsNullOrEmpty(text) ? defaultValue : int.Parse(text, CultureInfo.InvariantCulture);
        }

        internal static DateTime Date(XElement element, string name)
        {
            var text = Attr(element, name, null);
            // A missing date is the zero date of the data system (30 Dec 1899).
            return string.IsNullOrEmpty(text) ? DateTime.FromOADate(0) : DateTime.Parse(text, CultureInfo.InvariantCulture, DateTimeStyles.None);
        }

        internal static T Enum<T>(XElement element, string name, T defaultValue) where T : struct
        {
            var text = Attr(element, name, null);
            return string.IsNullOrEmpty(text) ? defaultValue : (T)System.Enum.Parse(typeof(T), text, true);
        }

        internal static double[] Numbers(string text)
        {
            if (string.IsNullOrWhiteSpace(text))
            {
                return new double[0];
            }
            return text.Split((char[])null, StringSplitOptions.RemoveEmptyEntries)
                       .Select(s => double.Parse(s, CultureInfo.InvariantCulture)).ToArray();
        }
    }

    /// <summary>
    /// Writes the binary records the type library hands out: 32-bit integers and doubles in the
    /// machine's byte order, strings as a byte count (-1 for none) followed by UTF-16 bytes.
    /// </summary>
    internal sealed class CmBinaryWriter
    {
        private readonly MemoryStream m_Stream = new MemoryStream();
        private readonly BinaryWriter m_Writer;

        public CmBinaryWriter()
        {
            m_Writer = new BinaryWriter(m_Stream);
        }

        public CmBinaryWriter Int(int value)
        {
            m_Writer.Write(value);
            return this;
        }

        public CmBinaryWriter Double(double value)
        {
            m_Writer.Write(value);
            return this;
        }

        public CmBinaryWriter Byte(byte value)
        {
            m_Writer.Write(value);
            return this;
        }

        public CmBinaryWriter String(string value)
        {
            if (value == null)
            {
                m_Writer.Write(-1);
            }
            else
            {
                var bytes = Encoding.Unicode.GetBytes(value);
                m_Writer.Write(bytes.Length);
                m_Writer.Write(bytes);
            }
            return this;
        }

        public byte[] ToArray()
        {
            m_Writer.Flush();
            return m_Stream.ToArray();
        }
    }
}
