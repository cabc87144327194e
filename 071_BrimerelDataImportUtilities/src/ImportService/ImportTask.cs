using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Runtime.Serialization;
using Mivotor.Chromeleon.Common;

namespace Brimerel.DataImport.Utilities.ImportService
{
  /// <summary>
  /// One import job: the files handed to one plug-in call, the plug-in, where the result goes and
  /// its name. The importer's progress service hands it to the child process that runs it, so the
  /// plug-in travels by its extension id and is looked up again through the import add-in manager.
  /// </summary>
  [DataContract]
  public class ImportTask
  {
    [DataMember]
    private string[] m_Files = new string[0];

    private IImportPluginInfo m_Plugin;

    /// <summary>An empty task (no files, no plug-in).</summary>
    public ImportTask()
    {
    }

    public ImportTask(FileInfo file, Uri destination, IImportPluginInfo plugin, string name, string methodFolder, string eWorkflowType, string eWorkflowTags)
      : this(new[] { file }, destination, plugin, name, methodFolder, eWorkflowType, eWorkflowTags)
    {
    }

    public ImportTask(IEnumerable<FileInfo> files, Uri destination, IImportPluginInfo plugin, string name)
      : this(files, destination, plugin, name, null, null, null)
    {
    }

    public ImportTask(IEnumerable<FileInfo> files, Uri destination, IImportPluginInfo plugin, string name, string methodFolder, string eWorkflowType, string eWorkflowTags)
    {
      Guid = Guid.NewGuid();
      m_Files = files.Select(file => file.FullName).ToArray();
      Destination = destination;
      m_Plugin = plugin;
      PluginId = plugin == null ? null : plugin.Id;
      Name = name;
      MethodFolder = methodFolder;
      EWorkflowType = eWorkflowType;
      EWorkflowTags = eWorkflowTags;
    }

    /// <summary>Identifies the task between the importer and the process running it.</summary>
    [DataMember]
    public Guid Guid { get; private set; }

    /// <summary>The files handed to the plug-in in one call.</summary>
    public ReadOnlyCollection<FileInfo> Files
    {
      get { return new ReadOnlyCollection<FileInfo>(m_Files.Select(file => new FileInfo(file)).ToList()); }
    }

    /// <summary>The parent item the result is imported into.</summary>
    [DataMember]
    public Uri Destination { get; private set; }

    /// <summary>The extension id of the plug-in that imports the files.</summary>
    [DataMember]
    public string PluginId { get; private set; }

    /// <summary>
    /// The plug-in that imports the files; after the task crossed to another process it is found
    /// again among the import plug-ins of the registered <see cref="ImportAddinManager"/>.
    /// </summary>
    public IImportPluginInfo Plugin
    {
      get
      {
        if (m_Plugin == null && PluginId != null)
        {
          var manager = ServiceLocator.GetService<ImportAddinManager>();
          if (manager != null)
            m_Plugin = manager.GetImportPlugins().FirstOrDefault(plugin => plugin.Id == PluginId);
        }
        return m_Plugin;
      }
    }

    /// <summary>The preferred name of the imported item.</summary>
    [DataMember]
    public string Name { get; private set; }

    [DataMember]
    public string MethodFolder { get; private set; }

    [DataMember]
    public string EWorkflowType { get; private set; }

    [DataMember]
    public string EWorkflowTags { get; private set; }
  }
}
