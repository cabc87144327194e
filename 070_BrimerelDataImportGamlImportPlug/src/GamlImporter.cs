/*
 * Imports one GAML file: after a privilege check and a one-file check, it loads the file and
 * returns its sequence as the imported item.
 */
using Mivotor.Chromeleon.Common.UserManagement.Logon;
using Mivotor.Chromeleon.Data;
using System.Collections.Generic;
using System.Linq;
using Brimerel.DataImport.GamlShared;
using Brimerel.DataImport.Utilities;
using System.IO;

namespace Brimerel.DataImport.GamlImportPlugin
{
  class GamlImporter : ImportPluginBase
  {
    protected override IDataItem Import(IEnumerable<FileInfo> files, IParentItem parent, out bool requiresLock)
    {
      FileInfo[] ff = files.ToArray();

      // Assigned before any return, as an out parameter must be.
      requiresLock = false;

      if (!LogonData.HasPrivilege("ImportNonChromeleonData"))
      {
        ImportHelper.RaiseImportEvent(this, ImportEventArgs.GeneralError(Utilities.Properties.Resources.NoPrivilege_NonCMBX));
        return null;
      }

      // Zero or several files yield null without raising an import event.
      if (ff.Length != 1)
        {
          return null;
        }
      FileInfo file = ff[0];
      var filename = file.FullName;

      GamlFile gamlFile = GamlFile.Load(filename);
      return gamlFile.Sequence;
    }
  }
}
