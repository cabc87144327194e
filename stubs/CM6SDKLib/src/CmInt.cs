// Stands in for the entry coclass (CmInt) and the archive restore coclass (CmRestore) of the
// version 6 type library (CM6SDKLib). There is no COM here: the program creates these classes
// directly. CmInt mounts folders of this stand-in's store as data sources (see Store.cs) and logs
// users on: user mode is on when the setting CM6SDK_USERMODE is 1, and then only the users of
// CM6SDK_USERS = "id=password;id2=password2" may log on. No dialog can be shown, so the calls
// that open one in the data system (MountDataSource, DataSourceManager) work without it.
// A backup archive (.cmb) is a zip file holding catalogue.xml
//   <Archive Title BackupDate="2009-04-01T10:00:00+02:00" Moniker="original location">
//     <Item Name Title Moniker Path="folder or file below data/" OriginalSize Type="cmPublicSequencesDir|..."
//           InjectionType="sample_type_unknown|..."/> ...</Archive>
// and the archived objects below data/, as they are laid out in a data source folder.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text;
using System.Xml.Linq;

namespace CM6SDKLib
{
    public interface ICmInt
    {
        string Version { get; }
        int NDataSources { get; }
        CmDataSource DataSource(int index);
        int IsCmUserModeEnabled();
        int Logon(string userId);
        int LogonSilent(string userId, string password);
        CmObjLocation CreateObjLocationFromMoniker(string moniker);
        void MountMdbInProcess(string folder, string dataSourceName);
        void DismountInProcessMdb(string dataSourceName);
        void MountDataSource();
        void DismountDataSource(string dataSourceName);
        int DataSourceManager();
        byte[] ReadCmbDirectoryInBinaryFormat(string cmbFileName);
        object Result(string formula, CmObjLocation location, object peak);
    }

    [Guid("7BB4FE6B-1488-4B94-8B8C-C0925DC27CD8")]
    public class CmInt : ICmInt
    {

        public string Version
        {
            get { return "6.80 (stand-in)"; }
        }

        public int NDataSources
        {
            get { return CmStore.Names.Count; }
        }

        public CmDataSource DataSource(int index)
        {
            return new CmDataSource(CmStore.Names[index]);
        }

        public int IsCmUserModeEnabled()
        {
            return Environment.GetEnvironmentVariable("CM6SDK_USERMODE") == "1" ? 1 : 0;
        }

        private static string PasswordOf(string userId)
        {
            var users = Environment.GetEnvironmentVariable("CM6SDK_USERS") ?? string.Empty;
            foreach (var entry in users.Split(';'))
            {
                int pos = entry.IndexOf('=');
                if (pos > 0 && string.Equals(entry.Substring(0, pos), userId, StringComparison.OrdinalIgnoreCase))
                {
                    return entry.Substring(pos + 1);
                }
            }
            return null;
        }

        /// <summary>Non-zero when the user is logged on: any user without user mode, a known user with it.</summary>
        public int Logon(string userId)
        {
            if (IsCmUserModeEnabled() == 1 && PasswordOf(userId) == null)
            {
                return 0;
            }
            return 1;
        }

        public int LogonSilent(string userId, string password)
        {
            if (IsCmUserModeEnabled() == 1 && (PasswordOf(userId) == null || PasswordOf(userId) != password))
            {
                return 0;
            }
            return 1;
        }

        public CmObjLocation CreateObjLocationFromMoniker(string moniker)
        {
            return CmObjLocation.FromMoniker(moniker);
        }

        public void MountMdbInProcess(string folder, string dataSourceName)
        {
            CmStore.Mount(dataSourceName, folder);
        }

        public void DismountInProcessMdb(string dataSourceName)
        {
            CmStore.Dismount(dataSourceName);
        }

        /// <summary>Mounts the data sources of the setting CM6SDK_DATASOURCES (the data system asks the user instead).</summary>
        public void MountDataSource()
        {
            var setting = Environment.GetEnvironmentVariable("CM6SDK_DATASOURCES") ?? string.Empty;
            foreach (var entry in setting.Split(';'))
            {
                int pos = entry.IndexOf('=');
                if (pos > 0)
                {
                    CmStore.Mount(entry.Substring(0, pos).Trim(), entry.Substring(pos + 1).Trim());
                }
            }
        }

        public void DismountDataSource(string dataSourceName)
        {
            CmStore.Dismount(dataSourceName);
        }

        /// <summary>The data system's manager is a dialog; without it nothing is changed (0).</summary>
        public int DataSourceManager()
        {
            return 0;
        }

        /// <summary>The value of a report formula for a chromatogram (and a 1-based peak number, or null).</summary>
        public object Result(string formula, CmObjLocation location, object peak)
        {
            return location.Result(formula, peak == null ? 0 : Convert.ToInt32(peak, CultureInfo.InvariantCulture));
        }

        /// <summary>
        /// The archive's catalogue: title, backup time (OLE date, UTC) and its offset in seconds,
        /// original moniker, item count, then per item name, title, moniker, original size, type
        /// and, for injection folders, the injection type.
        /// </summary>
        public byte[] ReadCmbDirectoryInBinaryFormat(string cmbFileName)
        {
            using (var archive = ZipFile.OpenRead(cmbFileName))
            {
                var catalogue = CmArchive.Catalogue(archive);
                var backup = DateTimeOffset.Parse(CmStore.Attr(catalogue, "BackupDate", "1899-12-30T00:00:00+00:00"), CultureInfo.InvariantCulture);
                var items = catalogue.Elements("Item").ToList();
                var writer = new CmBinaryWriter()
                    .String(CmStore.Attr(catalogue, "Title"))
                    .Double(backup.UtcDateTime.ToOADate())
                    .Int((int)backup.Offset.TotalSeconds)
                    .String(CmStore.Attr(catalogue, "Moniker"))
                    .Int(items.Count);
                foreach (var item in items)
                {
                    var type = CmStore.Enum(item, "Type", CmDirType.cmDirType_NIL);
                    writer.String(CmStore.Attr(item, "Name")).String(CmStore.Attr(item, "Title")).String(CmStore.Attr(item, "Moniker"))
                          .Int(CmStore.Int(item, "OriginalSize")).Int((int)type);
                    if (type == CmDirType.cmInjectionsDir)
                    {
                        writer.Int((int)CmStore.Enum(item, "InjectionType", CmSampleType.sample_type_unknown));
                    }
                }
                return writer.ToArray();
            }
        }
    }

    public class CmIntClass : CmInt
    {
    }

    public interface ICmRestore
    {
        void SetCancelFileName(string fileName);
        void SetLogFileName(string fileName);
        void Restore(string cmbFileName, CmObjLocation target, object progress, int flags, CmOverwriteMode overwriteMode);
        void SelectiveRestore(string cmbFileName, CmObjLocation target, CmStringCollection monikers, object progress, int flags, CmOverwriteMode overwriteMode);
    }

    /// <summary>
    /// Restores an archive into a data source folder. The log gets one message per object:
    /// "PROGRESS ::: path", "WARN ::: path ::: why" or "ERROR ::: path ::: why", each written as
    /// its byte count (4 bytes) and UTF-16 text. Restoring stops once the cancel file exists.
    /// </summary>
    public class CmRestoreClass : ICmRestore
    {
        private string m_CancelFileName;
        private string m_LogFileName;

        public void SetCancelFileName(string fileName)
        {
            m_CancelFileName = fileName;
        }

        public void SetLogFileName(string fileName)
        {
            m_LogFileName = fileName;
        }

        public void Restore(string cmbFileName, CmObjLocation target, object progress, int flags, CmOverwriteMode overwriteMode)
        {
            RestoreItems(cmbFileName, target, null, overwriteMode);
        }

        public void SelectiveRestore(string cmbFileName, CmObjLocation target, CmStringCollection monikers, object progress, int flags, CmOverwriteMode overwriteMode)
        {
            RestoreItems(cmbFileName, target, monikers == null ? new List<string>() : monikers.Items, overwriteMode);
        }

        private void RestoreItems(string cmbFileName, CmObjLocation target, IList<string> monikers, CmOverwriteMode overwriteMode)
        {
            var node = target.Resolve();
            if (node.Type != CmDirType.cmDirType_DSN && node.Type != CmDirType.cmDirType_DIR)
            {
                throw new COMException("An archive is restored into a data source or folder", unchecked((int)0x80070057));
            }
            using (var archive = ZipFile.OpenRead(cmbFileName))
            {
                var catalogue = CmArchive.Catalogue(archive);
                var paths = catalogue.Elements("Item")
                    .Where(i => monikers == null || monikers.Any(m => string.Equals(m, CmStore.Attr(i, "Moniker"), StringComparison.OrdinalIgnoreCase)))
                    .Select(i => CmStore.Attr(i, "Path").Replace('\\', '/').Trim('/'))
                    .ToList();
                foreach (var entry in archive.Entries.Where(e => e.FullName.StartsWith(CmArchive.DataFolder, StringComparison.Ordinal) && e.Name.Length > 0))
                {
                    if (m_CancelFileName != null && File.Exists(m_CancelFileName))
                    {
                        Log("WARN ::: " + cmbFileName + " ::: restore cancelled");
                        return;
                    }
                    var relative = entry.FullName.Substring(CmArchive.DataFolder.Length);
                    if (!paths.Any(p => relative == p || relative.StartsWith(p + "/", StringComparison.Ordinal)))
                    {
                        continue;
                    }
                    var destination = Path.Combine(node.Path, relative.Replace('/', Path.DirectorySeparatorChar));
                    if (File.Exists(destination) && overwriteMode != CmOverwriteMode.cm_ovr_Overwrite)
                    {
                        Log("WARN ::: " + relative + " ::: exists and is kept");
                        continue;
                    }
                    try
                    {
                        Directory.CreateDirectory(Path.GetDirectoryName(destination));
                        entry.ExtractToFile(destination, true);
                        Log("PROGRESS ::: " + relative);
                    }
                    catch (IOException e)
                    {
                        Log("ERROR ::: " + relative + " ::: " + e.Message);
                    }
                }
            }
        }

        private void Log(string message)
        {
            if (m_LogFileName == null)
            {
                return;
            }
            var bytes = Encoding.Unicode.GetBytes(message);
            using (var stream = new FileStream(m_LogFileName, FileMode.Append, FileAccess.Write, FileShare.ReadWrite))
            {
                stream.Write(BitConverter.GetBytes(bytes.Length), 0, 4);
                stream.Write(bytes, 0, bytes.Length);
            }
        }
    }

    internal static class CmArchive
    {
        internal const string DataFolder = "data/";

        internal static XElement Catalogue(ZipArchive archive)
        {
            var entry = archive.GetEntry("catalogue.xml");
            if (entry == null)
            {
                throw new COMException("The file is no backup archive (no catalogue)", unchecked((int)0x8007000D));
            }
            using (var stream = entry.Open())
            {
                return XDocument.Load(stream).Root;
            }
        }
    }
}
