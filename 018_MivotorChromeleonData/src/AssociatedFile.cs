/*
 * Wraps a file attached to a data item in one of two forms: a shortcut that records only an
 * external path, or stored content that lives in a local file until commit and is then read back
 * through the data source adapter. Constructors set either ShortcutPath or FileInfo on the data
 * and then capture the file's creation and last-write times. GetData and Create pick their source
 * in the same order: the shortcut path first, then the database when the item is not newly
 * inserted and its content is not outdated, and otherwise the local FileInfo. Deserializing a
 * stored file writes its bytes to a temp file. Commit or rollback deletes that temp file and
 * clears FileInfo.
 */
using System;
using System.Globalization;
using System.IO;
using System.Collections.Generic;
using System.Transactions;
using Mivotor.Chromeleon.Common;
using Mivotor.Chromeleon.Data;
using Mivotor.Chromeleon.Data.Common;
using Mivotor.Chromeleon.Data.Exceptions;
using Mivotor.Common.Serialization;
using ErrorMessages = Mivotor.Chromeleon.Data.Common.ErrorMessages;

namespace Mivotor.Chromeleon.Data
{
    /// <summary>
    /// Property name constants below double as keys: PropertyComment is also the serialization key
    /// in ReadFrom and WriteTo, and PropertyData is the name SetData raises.
    /// </summary>
    [CmDataContract]
    public class AssociatedFile : DataItem<AssociatedFileData>, IAssociatedFile
    {
        /// <summary>
        /// Constructor for Deserialization
        /// </summary>
        private AssociatedFile()
            : base(string.Empty)
        {
            // Data must exist before ReadFrom runs, because ReadFrom writes FileInfo, IsTempFile
            // and Comment straight into it.
            CreateData();
        }

        public const string PropertyShortcutPath = "ShortcutPath";
        public const string PropertyComment = "Comment";
        public const string PropertyData = "Data";

        /// <summary>
        /// The item takes the bare file name. A shortcut keeps only the full path. Stored content
        /// keeps the FileInfo, so its bytes are read from disk until the item is committed.
        /// </summary>
        public AssociatedFile(FileInfo fileInfo, bool shortcut)
            : base(fileInfo.Name)
        {
            CreateData();
            if (shortcut)
            {
                Data.ShortcutPath = fileInfo.FullName;
            }

            else
            {
                Data.FileInfo = fileInfo;
            }
            // Times are read for both kinds. A missing or unreadable file leaves empty properties
            // instead of throwing.
            UpdateFileProperties(fileInfo.FullName);

        }

        /// <summary>
        /// Path-based variant of the FileInfo constructor: the item name is the last path segment,
        /// so a path ending in run.pdf gives run.pdf. Comment is set last, and an omitted comment
        /// stores an empty string.
        /// </summary>
        public AssociatedFile(string fullName, bool shortcut, string comment = "")
            : base(System.IO.Path.GetFileName(fullName))
        {
            CreateData();
            if (shortcut)
            {
                Data.ShortcutPath = fullName;
            }

            else
            {
                Data.FileInfo = new FileInfo(fullName);
            }
            UpdateFileProperties(fullName);
            Comment = comment;
        }

        public AssociatedFile(IAssociatedFile file, string name, IParentItem parent) :
            this(file, name, parent, file == null || file.Shortcut)
        { }

        /// <summary>
        /// Both rules are checked before anything is cloned: a shortcut copy must keep the source's
        /// name, and stored content can't be turned into a shortcut. The reverse, shortcut to
        /// stored content, is allowed, and CopyTo uses it to resolve shortcuts.
        /// </summary>
        public AssociatedFile(IAssociatedFile file, string name, IParentItem parent, bool shortcut)
            : base(file, name)
        {
            using (new PerformanceTimer("AssociatedFile.Copy", file.ToString(), PerformanceLog))
            {
                using (new UpdateFlagCopyScope(this, file))
                {
                    if (shortcut && name != file.Name)
                    {
                        throw new ArgumentException(ErrorMessages.InvalidShortcutFileName);
                    }
                    if (shortcut && !file.Shortcut)
                    {
                        throw new ArgumentException(ErrorMessages.CannotCopyBlobFileToShortcut);
                    }

                    // The shortcut flag lets the data's Copy build the target kind. The item is
                    // attached to its parent, at position -1, only after cloning has succeeded.
                    CloneData(file, shortcut);
                    MoveToInternal(-1, parent, ParentChildRelationType.NoAdditionalInfo);
                }
            }
        }

        internal AssociatedFile(IAssociatedFile file, Guid id, string name,
                                    IParentItem parent, IDataItemVersionInfo versionInfo)
            : base(file, id, name, versionInfo)
        {
            using (new PerformanceTimer("AssociatedFile.Copy", file.ToString(), PerformanceLog))
            {
                using (new UpdateFlagCopyScope(this, file))
                {
                    // Version copies keep the given id and version info and clone the data without
                    // a kind change.
                    CloneData(file);
                    MoveToInternal(-1, parent, ParentChildRelationType.NoAdditionalInfo);
                }
            }
        }

        internal AssociatedFile(ItemCache cache, Guid id, Guid copiedId, long versionTransactionNumber, string name,
                                IParentItem parent, int relativeId, ParentChildRelationType relationType)
            : base(cache, id, copiedId, versionTransactionNumber, name, parent, relativeId, relationType)
        { }

        public override string Extension
        {
            get { return "file"; }
        }

        /// <summary>
        /// resolveShortcut only matters when this item is a shortcut. A shortcut copied with
        /// resolveShortcut true is built with shortcut false; every other combination keeps the
        /// source's kind. A dontCopyAuditTrail of false passes no copy options to the scope.
        /// </summary>
        public IDataItem CopyTo(IParentItem parent, string name, bool resolveShortcut, bool dontCopyAuditTrail = false)
        {
            CopyOptions copyOptions = dontCopyAuditTrail ? CopyOptions.DoNotCopyAuditTrail : 0;
            using (new CopyOperationScope(copyOptions))
            {
                if (Shortcut)
                {
                    if (resolveShortcut)
                    {
                        return new AssociatedFile(this, name, parent, false);
                    }
                }

                return new AssociatedFile(this, name, parent);
            }
        }

        public override void ReadFrom(ICmSerializationSource source)
        {
            base.ReadFrom(source);

            if (!Shortcut)
            {
                string base64String;
                // Stored content arrives as one base64 string and is written to a file named after
                // the item in the temp directory.
                source.ReadString("FileData", out base64String, true);
                string tempPath = System.IO.Path.GetFullPath(System.IO.Path.GetTempPath());
                string filename = System.IO.Path.GetFullPath(System.IO.Path.Combine(tempPath, Name));
                // The resolved path must lie inside the temp directory and name something beneath
                // it. A Name like ..\x resolves outside and fails the prefix test. An empty Name
                // resolves to the temp directory itself, whose equal length fails the second test.
                if (!filename.StartsWith(tempPath, StringComparison.OrdinalIgnoreCase) ||
                    filename.Length <= tempPath.Length)
                {
                    throw new InvalidDataException("Invalid associated file name");
                }
                using (FileStream fs = File.Create(filename))
                {
                    byte[] data = Convert.FromBase64String(base64String);
                    fs.Write(data, 0, data.Length);
                    fs.Close();
                }

                Data.FileInfo = new FileInfo(filename);
                // The flag tells RemoveTempFile that this file may be deleted on commit or
                // rollback.
                Data.IsTempFile = true;
            }

            else
            {
                Data.FileInfo = new FileInfo(ShortcutPath);
            }

            {
                string comment;
                source.ReadString(PropertyComment, out comment, false);
                Comment = comment;
            }
        }

        public override void WriteTo(ICmSerializationTarget target)
        {
            base.WriteTo(target);

            // Shortcuts serialize no content; on reading, a shortcut only points FileInfo at its
            // path. The comment is written for both kinds.
            if (!Shortcut)
            {
                // GetData picks the source: an outdated or uninserted item writes the local file's
                // bytes, and a committed, unchanged one writes the database bytes.
                byte[] data = GetData();
                target.WriteString("FileData", Convert.ToBase64String(data));
            }
            target.WriteString(PropertyComment, Comment);
        }

        public string ShortcutPath
        {
            get { return Data.ShortcutPath; }
        }

        /// <summary>
        /// Writes the content to path. A shortcut whose target is gone is skipped silently, while
        /// stored content that can't be found throws. Neither File.Copy nor FileInfo.CopyTo
        /// overwrites an existing file at path.
        /// </summary>
        public void Create(String path)
        {
            if (Shortcut)
            {
                if (File.Exists(ShortcutPath))
                {
                    File.Copy(ShortcutPath, path);
                }
            }

            else
            {
                // Committed, unchanged content comes from the database and gets its stored
                // last-write time back, unless that time was never captured and is still MinValue.
                if (!Inserted && !Data.IsContentOutdated)
                {
                    File.WriteAllBytes(path, GetFileContentsFromDatabase());
                    if (FileProperties.LastWriteTimeUtc != DateTime.MinValue)
                        File.SetLastWriteTimeUtc(path, FileProperties.LastWriteTimeUtc);
                }

                else
                {
                    // New or replaced content still lives in the local file that FileInfo
                    // references.
                    if (Data.FileInfo.Exists)
                    {
                        Data.FileInfo.CopyTo(path);
                    }

                    else
                    {
                        throw new InvalidOperationException("File no longer available");
                    }
                }
            }
        }

        /// <summary>
        /// Only stored files accept new content. After validation the item is marked changed, and
        /// FileInfo points at the new file. IsContentOutdated routes GetData and Create to that
        /// file until commit or rollback clears the flag.
        /// </summary>
        public void SetData(string filePath)
        {
            if (Shortcut)
            {
                throw new InvalidOperationException("SetData does not apply to shortcut file");
            }

            if (string.IsNullOrEmpty(filePath))
            {
                throw new ArgumentNullException(filePath);
            }

            if (!File.Exists(filePath))
            {
                throw new InvalidDataException("File does not exist");
            }

            SetChanged();
            Data.FileInfo = new FileInfo(filePath);
            Data.IsContentOutdated = true;
            UpdateFileProperties(filePath);
            OnPropertyChanged(PropertyData);
        }

        /// <summary>
        /// A shortcut always reads its path and throws if the file vanished. A stored item loaded
        /// from the database with no pending change reads adapter bytes. After SetData, or before
        /// the first insert, it reads the local file.
        /// </summary>
        public byte[] GetData()
        {
            if (Shortcut)
            {
                if (File.Exists(ShortcutPath))
                {
                    return File.ReadAllBytes(ShortcutPath);
                }

                throw new InvalidOperationException("File no longer available");
            }

            if (!Inserted && !Data.IsContentOutdated)
            {
                return GetFileContentsFromDatabase();
            }

            if (Data.FileInfo.Exists)
            {
                return File.ReadAllBytes(Data.FileInfo.FullName);
            }

            throw new InvalidOperationException("File no longer available");
        }

        public AssociatedFileProperties FileProperties
        {
            get { return Data.ExtensibleAssociatedFileData.FileProperties; }
        }

        public string Comment
        {
            get { return Data.ExtensibleAssociatedFileData.Comment; }
            set { Data.ExtensibleAssociatedFileData.Comment = value; }
        }

        /// <summary>
        /// Returns the last modification time of the associated file.
        /// </summary>
        public DateTimeOffset GetLastFileWriteTime()
        {
            // An empty ShortcutPath goes straight to the stored time. A shortcut reports the live
            // file's time in local time, and a missing file or any access exception falls back to
            // the stored value.
            if (String.IsNullOrEmpty(ShortcutPath))
                return GetStoredLastFileWriteTime();

            try
            {
                if (File.Exists(ShortcutPath))
                    return File.GetLastWriteTimeUtc(ShortcutPath).ToLocalTime();
            }
            catch
            {
                //File is not accessible or gone -> use stored value
            }
            return GetStoredLastFileWriteTime();
        }

        public bool Shortcut
        {
            get { return Data.IsShortcut; }
        }

        public bool Exists
        {
            get {
                if (Shortcut)
                {
                    return File.Exists(ShortcutPath);
                }

                // A stored item that has not been inserted yet counts as existing without any disk
                // check.
                if (!Inserted)
                {
                    return true;
                }

                return Data.FileInfo.Exists;
            }
        }

        public ShortcutType Type
        {
            get { return ShortcutType.File; }
        }

        /// <summary>
        /// The temp file is removed and FileInfo cleared before the outdated flag is reset, so
        /// later reads of committed content go to the database. The DataLoaded guard avoids loading
        /// data only to reset a flag.
        /// </summary>
        internal override void OnCommitted()
        {
            RemoveTempFile();
            if (DataLoaded)
            {
                Data.IsContentOutdated = false;
            }
            base.OnCommitted();
        }

        internal override void OnRolledBack()
        {
            // Rollback cleans up the same way as commit.
            RemoveTempFile();
            if (DataLoaded)
            {
                Data.IsContentOutdated = false;
            }
            base.OnRolledBack();
        }

        protected override AssociatedFileData NewData()
        {
            return new AssociatedFileData(this);
        }

        /// <summary>
        /// Uses the base cloning with a copier that asks the original data for a copy of the
        /// requested kind.
        /// </summary>
        protected void CloneData(IDataItem item, bool shortcut)
        {
            CloneData(item, (originalData, targetItem) => ((AssociatedFileData)(originalData.Copy(targetItem, shortcut)))
                );
        }

        /// <summary>
        /// Copies without versions keep the source's kind. The child filter and progress arguments
        /// aren't used here.
        /// </summary>
        internal override DataItem CopyItemNoVersions(IParentItem parent, string name, Predicate<IDataItem> copyChild,
                                   CopyProgressCallback progressCallback, CopyAborted copyAborted)
        {
            return new AssociatedFile(this, name, parent);
        }

        protected override IDataItem CopyVersion(Guid id, IParentItem parent, string name, IDataItemVersionInfo versionInfo)
        {
            return new AssociatedFile(this, id, name, parent, versionInfo);
        }

        protected override IDataItem CopyVersion(long versionTransactionNumber, IParentItem parent)
        {
            return null;
        }

        /// <summary>
        /// The hash covers the shortcut path and the full content. Because GetData picks the
        /// source, a shortcut whose file vanished makes hashing throw.
        /// </summary>
        internal override void WriteDataToHashStream(IHashWriter writer)
        {
            base.WriteDataToHashStream(writer);
            writer.WriteString(ShortcutPath);

            byte[] fileData = GetData();
            writer.WriteBytes(fileData);
        }

        protected override bool TypeCanBeCopiedFromProcChild { get { return true; } }

        private byte[] GetFileContentsFromDatabase()
        {
            // The old data source is used when the item no longer has a current one.
            IDataSource dataSource = DataSource ?? OldDataSource;
            DataSource source = dataSource as DataSource;
            IDataSourceAdapter adapter = source.DataSourceAdapter;
            return adapter.GetFileData(this);
        }

        /// <summary>
        /// FileInfo is cleared and IsTempFile reset even when the file wasn't temporary or couldn't
        /// be deleted. After commit or rollback, a stored item therefore no longer refers to a
        /// local file.
        /// </summary>
        private void RemoveTempFile()
        {
            if (DataLoaded)
            {
                if (Data.IsTempFile && Data.FileInfo != null && Data.FileInfo.Exists)
                {
                    try
                    {
                        Data.FileInfo.Delete();
                    }
                    catch
                    {
                        //no. DON'T throw here. We don't want to break any serious things
                        //just because the temp file cleanup fails
                    }
                }
                Data.FileInfo = null;
                Data.IsTempFile = false;
            }
        }

        /// <summary>
        /// The times come from the file system at construction or SetData. Failures are logged with
        /// the cache id and never escape to the caller.
        /// </summary>
        private void UpdateFileProperties(string fullFileName)
        {
            try
            {
                if (File.Exists(fullFileName))
                {
                    DateTime creationTimeUtc = File.GetCreationTimeUtc(fullFileName);
                    DateTime lastWriteTimeUtc = File.GetLastWriteTimeUtc(fullFileName);
                    Data.ExtensibleAssociatedFileData.FileProperties = new AssociatedFileProperties(creationTimeUtc, lastWriteTimeUtc);
                }
                else
                {
                    Data.ExtensibleAssociatedFileData.FileProperties = new AssociatedFileProperties();
                }
            }
            catch (Exception exc)
            {
                //This may throw an exception for a shortcut file if operation does not have permission to check
                //a file (path to a file). In this case permissions should likely be granted to the current user.
                //Properly reported error will be kind of informative. Just set file properties to MinValue for now.
                Data.ExtensibleAssociatedFileData.FileProperties = new AssociatedFileProperties();

                DataException ex = new DataException(String.Format(CultureInfo.CurrentCulture, ErrorMessages.CantGetFileProperties,
                                                                    fullFileName), exc);
                Log.ErrorFormat("[{0}] AssociatedFile.UpdateFileProperties\r\n{1}", Cache.CacheId, ex.ExtendedMessage(Environment.StackTrace));
            }
        }

        /// <summary>
        /// Returns the last modification time from the database. 
        /// As a fall back, uses the start time of the last data source log entry. 
        /// </summary>
        private DateTimeOffset GetStoredLastFileWriteTime()
        {
            // Falls back in order: the stored write time, then the start time of the last update
            // log entry, then DateTimeOffset.MinValue.
            if (FileProperties.LastWriteTimeUtc != DateTime.MinValue)
            {
                return new DateTimeOffset(FileProperties.LastWriteTimeUtc).ToLocalTime();
            }
            if (LastUpdateLogEntry != null)
            {
                return LastUpdateLogEntry.StartTime;
            }
            return DateTimeOffset.MinValue;
        }
    }
}
