using System;
using Brimerel.DataImport.Utilities.Properties;

namespace Brimerel.DataImport.Utilities
{
  /// <summary>
  /// A message a plug-in reports while it imports (see <see cref="ImportHelper.RaiseImportEvent"/>):
  /// its kind and text, and for errors the exception behind it.
  /// </summary>
  public class ImportEventArgs : EventArgs
  {
    public ImportEventArgs(ImportEventType eventType, string message)
      : this(eventType, message, null, false)
    {
    }

    public ImportEventArgs(ImportEventType eventType, string message, Exception exception, bool isAlreadyReportedToUser)
    {
      EventType = eventType;
      Message = message;
      Exception = exception;
      IsAlreadyReportedToUser = isAlreadyReportedToUser;
    }

    public ImportEventType EventType { get; private set; }

    public string Message { get; private set; }

    /// <summary>The exception an error comes from, or null.</summary>
    public Exception Exception { get; private set; }

    /// <summary>Whether the user has already been shown the error.</summary>
    public bool IsAlreadyReportedToUser { get; private set; }

    /// <summary>An item had to take another name than the one asked for.</summary>
    public static ImportEventArgs AutoRename(string requestedName, string generatedName)
    {
      return new ImportEventArgs(ImportEventType.Information, string.Format(Resources.ImportEventItemRenamed, requestedName, generatedName));
    }

    public static ImportEventArgs ErrorOccurred(Exception exception)
    {
      return ErrorOccurred(exception, false);
    }

    public static ImportEventArgs ErrorOccurred(Exception exception, bool isAlreadyReportedToUser)
    {
      return new ImportEventArgs(ImportEventType.Error, exception.Message, exception, isAlreadyReportedToUser);
    }

    public static ImportEventArgs GeneralError(string message)
    {
      return new ImportEventArgs(ImportEventType.Error, message);
    }

    public static ImportEventArgs GeneralWarning(string message)
    {
      return new ImportEventArgs(ImportEventType.Warning, message);
    }

    public static ImportEventArgs GeneralInfo(string message)
    {
      return new ImportEventArgs(ImportEventType.Information, message);
    }
  }
}
