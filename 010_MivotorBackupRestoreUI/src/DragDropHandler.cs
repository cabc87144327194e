/*
 * Backs up a set of item URIs into the caller's stream while a modal progress form tracks the
 * engine, and returns true only when that form closes with OK.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using Mivotor.BackupRestore.Engine;
using Mivotor.Common.Controls;

namespace Mivotor.BackupRestore.UI
{
    /// <summary>
    /// Provides backup operations for system drag and drop operations.
    /// </summary>
    public class DragDropHandler
    {
        public static bool Backup(IEnumerable<Uri> items, Stream stream, string fileName)
        {
            try
            {
                // An empty item list returns false without creating an engine or showing any UI.
                if (!items.Any())
                {
                    return false;
                }

                using (var backup = Mivotor.BackupRestore.Engine.Backup.GetBackupEngine(false, null))
                {
                    using (var form = new ProgressForm(backup, fileName))
                    {
                        form.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
                        // The backup is started before ShowDialog, which blocks until the form
                        // closes.
                        backup.Start(
                            items,
                            fileName,
                            stream,
                            BackupOptions.Vault | BackupOptions.Settings);

                        return form.ShowDialog() == System.Windows.Forms.DialogResult.OK;
                    }
                }
            }
            catch (Exception ex)
            {
                // The exception is reported but suppressed, so control falls through to return
                // false.
                ChromeleonExceptionHandler.ReportError(ex, ErrorReportMode.SuppressAndContinue);
            }

            return false;
        }
    }
}//Mivotor.BackupRestore.UI
