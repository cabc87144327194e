using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using Mivotor.BackupRestore.Engine;
using Logon = Mivotor.Chromeleon.Common.UserManagement.Logon;
using Mivotor.Chromeleon.Data;
using Brimerel.DataImport.Utilities;
using Brimerel.DataImport.Utilities.Properties;

namespace Brimerel.DataImport.ChromeleonImportPlugin
{
  /// <summary>
  /// Imports a Chromeleon Data Item
  /// </summary>
  internal sealed class ChromeleonImporter : ImportPluginBase
  {
    //Since a CMB file can contain multiple items, we need to track them from the callback
    private readonly List<ImportPluginResult> m_Results = new List<ImportPluginResult>();

    protected override List<ImportPluginResult> Import(IEnumerable<FileInfo> files, IParentItem parent)
    {
      m_Results.Clear();
      //Logon Check
      if (!Logon.LogonData.HasPrivilege("ImportChromeleonData"))
      {
        ImportHelper.RaiseImportEvent(this, ImportEventArgs.GeneralError(Resources.NoPrivilege_CMBX));
        // m_Results is still empty at this point, so the host gets an empty list along with the
        // privilege error.
        return new List<ImportPluginResult>(m_Results);
      }
      //import files into parent
      var resolvedFiles = files.ToArray();
      // Only the first file is restored; any further files in the sequence are ignored, and an
      // empty sequence throws here.
      var zipFile = resolvedFiles[0].FullName;

      var ext = Path.GetExtension(zipFile);
      // Any other extension falls through and returns the results unchanged, without raising any
      // event.
      if (ext.Equals(".cmb", StringComparison.OrdinalIgnoreCase) || ext.Equals(".cmbx", StringComparison.OrdinalIgnoreCase))
      {
        using (var restore = Restore.GetRestoreEngine(zipFile, false, null))
        {
          restore.ErrorOccurred += (sender, args) =>
            ImportHelper.RaiseImportEvent(this, ImportEventArgs.ErrorOccurred(args.Exception, args.IsAlreadyReportedToUser));

          restore.ItemRestored += (sender, args) =>
          {
            var result = args.ItemLocation;
            // One result is added per restored item, so a single archive can yield several
            // results.
            m_Results.Add(new ImportPluginResult(result, false));
          };
          restore.ProgressUpdated += (sender, args) =>
          {
            // Progress is cast to int, so any fraction is dropped, for example 42.9 reports as 42.
            ImportHelper.RaiseProgressUpdateEvent(this, new ProgressChangedEventArgs((int)args.Progress, null));
          };

          //Restore to parent set to what the CU Dragged into.
          restore.Notification += RestoreEngineOnNotification;
          // The restore runs inside the using block, so every handler above must be attached
          // before Start and has fired before the engine is disposed.
          restore.Start(parent.Url, new OverwriteOptions(OverwriteActions.Yes, true), false, null);
        }
      }

      // m_Results is cleared at the start of each Import, and a copy is returned so that a later
      // Import on the same instance does not alter a list already handed to the host.
      return new List<ImportPluginResult>(m_Results);
    }

    /// <summary>
    /// Event handler for messages received from the restore engine.
    /// </summary>
    /// <param name="sender">The sender.</param>
    /// <param name="notificationEventArgs">The <see cref="Mivotor.BackupRestore.Engine.NotificationEventArgs" /> instance containing the event data.</param>
    private void RestoreEngineOnNotification(object sender, NotificationEventArgs notificationEventArgs)
    {
      // Notification types other than these three are ignored.
      switch (notificationEventArgs.EventType)
      {
        case NotificationEventType.Error:
          ImportHelper.RaiseImportEvent(this, ImportEventArgs.GeneralError(notificationEventArgs.Message));
          break;
        case NotificationEventType.Warning:
          ImportHelper.RaiseImportEvent(this, ImportEventArgs.GeneralWarning(notificationEventArgs.Message));
          break;
        case NotificationEventType.Information:
          ImportHelper.RaiseImportEvent(this, ImportEventArgs.GeneralInfo(notificationEventArgs.Message));
          break;
      }
    }

    /// <summary>
    /// No-OP for Chromeleon. A <see cref="IDataItem"/> doesn't support comments.
    /// </summary>
    /// <param name="result"></param>
    /// <param name="comment"></param>
    public override void SetComment(Uri result, string comment) { }

    /// <summary>
    /// Can support multiple inputs since a single result can produce multiple results.
    /// </summary>
    public override bool SupportsMultiDataItemImport
    {
      get
      {
        return true;
      }
    }

    /// <summary>
    /// Chromeleon restore does not require a transaction wrapper.
    /// </summary>
    public override bool RequiresTransactionWrapper
    {
      get
      {
        return false;
      }
    }

    /// <summary>
    /// Chromeleon supports no attribute strings.
    /// </summary>
    public override List<string> AttributeStrings { get { return new List<string>(); } }
  }
}
