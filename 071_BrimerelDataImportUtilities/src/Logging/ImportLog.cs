using System;
using System.ComponentModel;
using Brimerel.DataImport.Utilities.ImportService;
using log4net;

namespace Brimerel.DataImport.Utilities.Logging
{
  /// <summary>
  /// While an import task runs in its own process, hands what the plug-ins report (messages and
  /// progress, see <see cref="ImportHelper"/>) to the importer's import service, and counts the
  /// errors and warnings so the process can end with the matching exit code.
  /// </summary>
  internal sealed class ImportLog : IDisposable
  {
    private static readonly ILog s_Log = LogManager.GetLogger(typeof(ImportLog));

    private readonly IImportService m_Service;
    private readonly Guid m_Task;

    public ImportLog(IImportService service, Guid task)
    {
      m_Service = service;
      m_Task = task;
      ImportHelper.ImportEvent += OnImportEvent;
      ImportHelper.ProgressEvent += OnProgressEvent;
    }

    public int Errors { get; private set; }

    public int Warnings { get; private set; }

    /// <summary>The exit code of the task's process by what was reported.</summary>
    public ImportExitCode ExitCode
    {
      get { return Errors > 0 ? ImportExitCode.Error : Warnings > 0 ? ImportExitCode.Warning : ImportExitCode.Success; }
    }

    public void Error(string message)
    {
      Errors++;
      s_Log.Error(message);
      m_Service.LogError(m_Task, message);
    }

    public void Warning(string message)
    {
      Warnings++;
      s_Log.Warn(message);
      m_Service.LogWarning(m_Task, message);
    }

    public void Info(string message)
    {
      s_Log.Info(message);
      m_Service.LogInfo(m_Task, message);
    }

    private void OnImportEvent(object sender, ImportEventArgs e)
    {
      switch (e.EventType)
      {
        case ImportEventType.Error:
          Error(e.Message);
          break;
        case ImportEventType.Warning:
          Warning(e.Message);
          break;
        default:
          Info(e.Message);
          break;
      }
    }

    private void OnProgressEvent(object sender, ProgressChangedEventArgs e)
    {
      m_Service.UpdateProgress(m_Task, e.ProgressPercentage);
    }

    public void Dispose()
    {
      ImportHelper.ImportEvent -= OnImportEvent;
      ImportHelper.ProgressEvent -= OnProgressEvent;
    }
  }
}
