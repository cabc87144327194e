using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace Brimerel.DataImport.Utilities
{
  /// <summary>
  /// The command line of the data importer (DataImporter.exe). Started from the client it names
  /// the destination folder and, optionally, the files to import:
  /// <c>/destination:"uri" [/file:"path" ...]</c>. Started by the importer's background worker
  /// to run one import task it names the task, the session's service and the importer's process:
  /// <c>/task:guid /session:guid /service:"uri" /pid:n</c>.
  /// </summary>
  public class ImportArguments
  {
    private const string DestinationSwitch = "destination";
    private const string FileSwitch = "file";
    private const string TaskSwitch = "task";
    private const string SessionSwitch = "session";
    private const string ServiceSwitch = "service";
    private const string ProcessSwitch = "pid";

    private readonly List<string> m_Files = new List<string>();

    private ImportArguments()
    {
    }

    public ImportArguments(Uri destination)
    {
      Destination = destination;
    }

    public ImportArguments(Uri destination, string[] files)
      : this(destination)
    {
      m_Files.AddRange(files);
    }

    public ImportArguments(Guid taskGuid, Guid sessionGuid)
    {
      TaskGuid = taskGuid;
      SessionGuid = sessionGuid;
    }

    /// <summary>The folder the user imports into.</summary>
    public Uri Destination { get; private set; }

    /// <summary>The files to import (may be empty).</summary>
    public IList<string> Files
    {
      get { return m_Files.AsReadOnly(); }
    }

    /// <summary>The task a child process runs, or Guid.Empty.</summary>
    public Guid TaskGuid { get; private set; }

    /// <summary>The import session whose service hands out the task.</summary>
    public Guid SessionGuid { get; private set; }

    /// <summary>The address of the session's import service.</summary>
    public Uri ServiceUri { get; set; }

    /// <summary>The process of the importer that started the child.</summary>
    public int ProcessId { get; set; }

    /// <summary>Whether the arguments ask to run one import task.</summary>
    public bool IsTask
    {
      get { return TaskGuid != Guid.Empty; }
    }

    /// <summary>Reads the arguments as <see cref="ToString"/> writes them; unknown ones are skipped.</summary>
    public static ImportArguments Parse(IEnumerable<string> args)
    {
      var result = new ImportArguments();
      foreach (string arg in args)
      {
        if (!arg.StartsWith("/") && !arg.StartsWith("-"))
        {
          // A bare path is a file to import.
          result.m_Files.Add(arg);
          continue;
        }

        int colon = arg.IndexOf(':');
        string name = (colon < 0 ? arg.Substring(1) : arg.Substring(1, colon - 1)).ToLowerInvariant();
        string value = colon < 0 ? string.Empty : arg.Substring(colon + 1);
        switch (name)
        {
          case DestinationSwitch:
            result.Destination = new Uri(value);
            break;
          case FileSwitch:
            result.m_Files.Add(value);
            break;
          case TaskSwitch:
            result.TaskGuid = new Guid(value);
            break;
          case SessionSwitch:
            result.SessionGuid = new Guid(value);
            break;
          case ServiceSwitch:
            result.ServiceUri = new Uri(value);
            break;
          case ProcessSwitch:
            result.ProcessId = int.Parse(value);
            break;
        }
      }
      return result;
    }

    /// <summary>The arguments as one command line string.</summary>
    public override string ToString()
    {
      var parts = new List<string>();
      if (IsTask)
      {
        parts.Add(Switch(TaskSwitch, TaskGuid.ToString()));
        parts.Add(Switch(SessionSwitch, SessionGuid.ToString()));
        if (ServiceUri != null)
          parts.Add(Switch(ServiceSwitch, ServiceUri.ToString()));
        if (ProcessId != 0)
          parts.Add(Switch(ProcessSwitch, ProcessId.ToString()));
      }
      else
      {
        if (Destination != null)
          parts.Add(Switch(DestinationSwitch, Destination.ToString()));
        parts.AddRange(m_Files.Select(file => Switch(FileSwitch, file)));
      }
      return string.Join(" ", parts);
    }

    private static string Switch(string name, string value)
    {
      var builder = new StringBuilder("/").Append(name).Append(':');
      // Quoted so that spaces stay inside the value; a closing backslash is doubled so it does not
      // escape the closing quote.
      builder.Append('"').Append(value.EndsWith("\\") ? value + "\\" : value).Append('"');
      return builder.ToString();
    }
  }
}
