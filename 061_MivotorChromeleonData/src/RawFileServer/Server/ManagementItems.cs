/*
 * Loads every saved management item of one datasource into an in-memory list when constructed,
 * then serves lookups over that list. Marking a file for deletion adds a delete-after-backup item
 * to the list and saves it at once. Remove touches only the list, not the saved file.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Mivotor.Chromeleon.Data.Common.RawFileService;

namespace Mivotor.Chromeleon.Data.RawFileServer.Server {
  internal class ManagementItems : IDisposable {
    private readonly InstalledDatasource m_Datasource;

    private List<ManagementItem> m_Items;

    public ManagementItems(InstalledDatasource datasource) {
      m_Datasource = datasource;
      ReadAllSavedItems();
    }

    private void ReadAllSavedItems() {
      var folder = m_Datasource.ManagementFolder;
      // With no management folder there is nothing to load, and Items starts empty when first
      // read.
      if (!Directory.Exists(folder))
        return;

      // Only final ".mmi" files are found, so an item that exists only as its ".~mi" temp file is
      // not loaded.
      var fileList = Directory.GetFiles(folder, "*." + ManagementItem.FILE_EXTENSION);
      foreach (var file in fileList) {
        var managementItem = new ManagementItem(m_Datasource);
        // Load appends the extension itself, so the path is passed without it: "folder\123.mmi"
        // becomes "folder\123".
        managementItem.Load(Path.Combine(folder, Path.GetFileNameWithoutExtension(file)));
        Add(managementItem);
      }
    }

    public List<ManagementItem> Items {
      get {
        if (m_Items == null) {
          m_Items = new List<ManagementItem>();
        }

        return m_Items;
      }
    }


    public IEnumerable<ManagementItem> DeleteFileItems {
      get { return Items.Where(item => item.Action == ManagementItem.ManagementAction.DeleteFileAfterBackup); }
    }


    public void Add(ManagementItem item) { Items.Add(item); }

    public bool Remove(ManagementItem item) { return Items.Remove(item); }

    public void AddFileToDelete(FileIdentification file) {
      var newItem = new ManagementItem(m_Datasource);
      newItem.AffectedFile = file;
      newItem.Action = ManagementItem.ManagementAction.DeleteFileAfterBackup;
      // The item is listed before Save, so if saving throws it stays in memory without a file.
      Items.Add(newItem);
      newItem.Save();
    }

    public bool IsFileMarkedForDelete(FileIdentification file)
    {
        foreach (ManagementItem item in Items)
        {
            if (item.Action == ManagementItem.ManagementAction.DeleteFileAfterBackup)
            {
                if (item.AffectedFile.Equals(file))
                {
                    return true;
                }
            }
        }

        return false;
    }

    public void Dispose() {
      if (m_Items != null) m_Items.Clear();
      GC.SuppressFinalize(this);
    }
  }
}
