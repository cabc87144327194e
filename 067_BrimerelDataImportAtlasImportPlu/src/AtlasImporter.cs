#region Using Directives

using System;
using System.IO;
using System.Linq;
using System.Diagnostics.CodeAnalysis;
using System.Collections.Generic;

using Brimerel.DataImport.Utilities;
using Brimerel.Informatics.CDS.Processing.AtlasDataId;
using Brimerel.Informatics.CDS.Processing.AtlasWorkbookData;
using Brimerel.Informatics.CDS.Processing.ReadAtlasWorkbookData;

using Mivotor.Chromeleon.Common.UserManagement.Logon;
using Mivotor.Chromeleon.Data;

#endregion Using Directives

namespace Brimerel.DataImport.AtlasImportPlugin
{
    /// <summary>
    /// Importer for quantitative workbooks from Atlas.
    /// </summary>
    internal sealed class AtlasImporter : ImportPluginBase
    {
        #region Methods (3)
        /// <summary>
        /// Imports the Atlas quantitative workbook <paramref name="files"/> into the <paramref name="parent"/>.
        /// <paramref name="requiresLock"/> is set in case a measurement has a set Authorization Status.
        /// </summary>
        /// <param name="files">Atlas quantitative workbook file (just one file).</param>
        /// <param name="parent">Target directory to import to.</param>
        /// <param name="requiresLock">True if any measurement has a set Authorization Status.</param>
        /// <returns>The imported data item.</returns>
        /// <exception cref="InvalidDataException">If the workbook holds no method data.</exception>
        protected override IDataItem Import(IEnumerable<FileInfo> files, IParentItem parent, out bool requiresLock)
        {
            // Cleared first so every early return, including the missing-privilege path, leaves
            // the out value false.
            requiresLock = false;

            // Without the import right an error event is raised and null is returned instead of
            // throwing, so the caller gets no item.
            if (!LogonData.HasPrivilege("ImportNonChromeleonData"))
            {
                var message = Brimerel.DataImport.Utilities.Properties.Resources.NoPrivilege_NonCMBX;
                ImportHelper.RaiseImportEvent(this, ImportEventArgs.GeneralError(message));
                return null;
            }

            // Only the first file is used; an empty sequence would throw on indexing here.
            var fileList = files.ToArray();
            var firstFile = fileList[0];

            var fullpath = firstFile.FullName;
            var filename = Path.GetFileNameWithoutExtension(fullpath);
            var directory = firstFile.DirectoryName;

            // The reader locates the workbook by folder plus file name without extension.
            var dataId = new DataId
            {
                FileName = filename,
                WorkbookFolder = directory
            };

            WorkbookData work = null;
            ISequence seq = null;
            using (var reader = new ReadWorkbookData(dataId))
            {
                // If reading fails, work stays null and the method returns null without raising an
                // error.
                if (reader.ReadData())
                {
                    work = reader.WbData;
                    // A workbook that has no method data is treated as corrupt and stops the
                    // import with an exception.
                    if (work.MethodDataEntries == null)
                    {
                        throw new InvalidDataException(Properties.Resources.AtlasImporter_CorruptWorkbookError);
                    }
                }

                if (work != null)
                {
                    var converter = new AtlasWorkbookConverter(work, dataId);
                    seq = converter.Convert();
                    // One authorised measurement is enough to make the caller lock the whole
                    // imported sequence.
                    requiresLock = work.AnastEntries.Any(i => i.AuthStatus);
                    // The temporary change-history file must outlive this method, so its path is
                    // kept for PostImport to delete.
                    m_ChangeHistoryTempFilename = converter.ChangeHistoryTempFilename;
                }
            }

            return seq;
        }

        /// <summary>
        /// Cleans up back import activities.
        /// </summary>
        /// <param name="uri">The location of the imported item.</param>
        public override void PostImport(Uri uri)
        {
            // Runs even when Import returned null, so the path may be empty or the file already
            // gone.
            if (!string.IsNullOrEmpty(m_ChangeHistoryTempFilename) && File.Exists(m_ChangeHistoryTempFilename))
            {
                // A failed delete is ignored so that clean-up never fails an import that already
                // succeeded.
                try
                {
                    File.Delete(m_ChangeHistoryTempFilename);
                }
                // ReSharper disable once EmptyGeneralCatchClause Reason: We ignore exceptions for clean up during PostImport
                catch
                {
                }
            }
        }

        #endregion Methods (3)

        #region Fields (1)

        // Keep it until PostImport deletes the file.
        private string m_ChangeHistoryTempFilename;

        #endregion Fields (1)
    }
}
