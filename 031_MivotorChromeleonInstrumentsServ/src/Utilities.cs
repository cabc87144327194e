using Mivotor.Chromeleon.Common;
using Mivotor.Chromeleon.Common.UserManagement.Logon;
using Mivotor.Chromeleon.Data.Common;
using Mivotor.Chromeleon.Data.Exceptions;
using Mivotor.Chromeleon.Instruments.Server.Properties;
using Mivotor.Common;
using Mivotor.Common.CmLzma;
using Mivotor.Common.Serialization.ProtoBuf;
using log4net;
using System;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using System.IO;
using System.Security.Cryptography;
using System.Transactions;

namespace Mivotor.Chromeleon.Instruments.Server
{
  internal static class Utilities
  {
    /// <summary>
    /// Logger of this page.
    /// <remarks>
    /// The name must be used in static methodes of this class (which are shared by all objects of this class).
    /// </remarks>
    /// </summary>
    private static readonly ILog sm_Log = LogManager.GetLogger(LogNames.ShortName(typeof(Utilities)));

    /// <summary>
    /// Returns a string that is not longer than <paramref name="maxLength"/>. Strings that are longer than
    /// <paramref name="maxLength"/>, are shortened and a message that the string too long has been shortened is added at the end.
    /// </summary>
    /// <param name="message">string to truncate</param>
    /// <param name="maxLength">maximum length of the returned string (must be positive)</param>
    /// <returns><paramref name="message"/> where longer than <paramref name="maxLength"/> have been shortened</returns>
    public static string LimitedMessage(string message, int maxLength)
    {
      if (maxLength <= 0)
        throw new ArgumentOutOfRangeException("maxLength");
      if (message == null || message.Length <= maxLength)
        return message;
      // The result can exceed maxLength, because the resource format adds text around the kept
      // prefix.
      string newString = String.Format(CultureInfo.CurrentCulture, Resources.MessageTruncatedFormat, message.Substring(0, maxLength));
      return newString;
    }

    public static Exception SignificantException(Exception exception)
    {
      // Only one level is unwrapped, and only for an aborted transaction that carries an inner
      // exception. Otherwise the same instance is returned.
      if (exception is TransactionAbortedException && exception.InnerException != null)
        return exception.InnerException;
      return exception;
    }

    public static byte[] Compress(string text)
    {
      // Null is rejected here, while an empty string is passed on to the compressor.
      if (text == null)
        throw new ArgumentNullException("text");
      var data = LzmaCompressor.Compress(text);
      return data;
    }

    public static string UncompressString(byte[] compressedData)
    {
      if (compressedData == null)
        throw new ArgumentNullException("compressedData");
      var text = LzmaDecompressor.UncompressString(compressedData);
      return text;
    }

    public static string SerializeToString(LogonUserDataTransferObject logonUserTransferData)
    {
      if (logonUserTransferData == null)
        return null;
      // The protobuf bytes are Base64-encoded so they can travel as text. Null input gives null,
      // not an empty string.
      var bytes = ProtoBufImpl.SerializeToMemory(logonUserTransferData);
      return Convert.ToBase64String(bytes);
    }

    public static LogonUserDataTransferObject DeserializeLogonUserDataTransferObject(string serializedData)
    {
      if (serializedData == null)
        return null;
      // Throws FormatException if the text is not valid Base64. Null input gives null.
      var bytes = Convert.FromBase64String(serializedData);
      return ProtoBufImpl.DeserializeFromMemory<LogonUserDataTransferObject>(bytes);
    }

    public static string ExternalDataFolder
    {
      get
      {
        var dataSourceUserLevel = DataSourceUserLevel.System;
        var folder = Path.Combine(ApplicationFolders.GetProductDataFolder(dataSourceUserLevel),
                                  "Instruments");
        return folder;
      }
    }

    [SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes", Justification = "An error when creating an event log entry (that is usually done after a severe error) should not lead to an additional unhandled exception.")]
    internal static bool CreateEventLogEntry(string message, EventLogEntryType type)
    {
      var success = false;
      var eventLog = new EventLog();
      try
      {
        eventLog.Source = "ChromeleonInstrumentServer";
        eventLog.WriteEntry(message, type);
        success = true;
      }
      catch (Exception ex)
      {
        string action = null;
        try
        {
          // Reading the overflow action can fail on its own. It is tried separately so the
          // original write error still gets logged.
          action = eventLog.OverflowAction.ToString();
        }
        catch (InvalidOperationException exCatch)
        {
          sm_Log.Error(exCatch.Message, exCatch);
        }
        if (action == null)
        {
          sm_Log.Error(ex.Message, ex);
        }
        else
        {
          var logMessage = String.Format(CultureInfo.InvariantCulture, "{0} (Overflow action: {1})",
                                         ex.Message, action);
          sm_Log.Error(logMessage, ex);
        }
      }
      return success;
    }

    internal static string OperatingSystemRootPath()
    {
      var systemFolder = Environment.SystemDirectory;
      var systemRoot = Path.GetPathRoot(systemFolder);
      return systemRoot;
    }

    internal static long SystemDriveFreeSpace()
    {
      // -1 is returned when the system drive is not found, is not ready, or an IO or access error
      // occurs.
      var freeSpace = -1L;
      try
      {
        var systemRoot = OperatingSystemRootPath();
        var drives = DriveInfo.GetDrives();
        // Prefix match, case-insensitive, e.g. "C:\" from "C:\Windows\system32" matches drive
        // "C:\".
        var systemDrive = Array.Find(drives, driveInfo => systemRoot.StartsWith(driveInfo.Name, StringComparison.CurrentCultureIgnoreCase));
        if (systemDrive != null && systemDrive.IsReady)
        {
          freeSpace = systemDrive.AvailableFreeSpace;
        }
      }
      catch (IOException ex)
      {
        sm_Log.Warn(ex.Message, ex);
      }
      catch (UnauthorizedAccessException ex)
      {
        sm_Log.Error(ex.Message, ex);
      }
      return freeSpace;
    }


    /// <summary>
    /// Computes the SHA-256 hash of the specified file.
    /// Attention: this function can take some time (e.g. 50 MB in 0.3 seconds) and should not be called in the GUI thread.
    /// </summary>
    /// <param name="filePath">path to the file that has to be hashed</param>
    /// <returns>SHA-256 hash of the file</returns>
    public static byte[] ComputeFileChecksum(string filePath)
    {
      byte[] hash = null;
      // The file that should be hashed may be in use for a short time (e.g. while waiting to the WriteDirtyData call from SS to finish).
      // If this call fails, it is called several times with some waiting time between the calls.
      if (string.IsNullOrEmpty(filePath))
      {
        throw new StringArgumentNullOrEmptyException("filePath");
      }
      // At most six attempts. The loop stops as soon as a hash is computed, so a non-null hash
      // ends the retries.
      for (var i = 0; hash == null && i < 6; ++i)
      {
        if (i > 0)
        {
          // The waits add up to 5500 ms in the worst case before the last attempt.
          System.Threading.Thread.Sleep(i * i * 100); // wait 100, 400, 900, 1600 and 2500 ms before the second, third, fourth, fifth and sixth try
        }
        try
        {
          // FileShare.Read lets other readers in but fails with IOException while another handle
          // has the file open for writing, which is the case the retries wait out.
          using (var stream = new FileStream(filePath, FileMode.Open, FileAccess.Read, FileShare.Read))
          {
            using (var sha = SHA256.Create())
            {
              hash = sha.ComputeHash(stream);
            }
          }
        }
        catch (IOException error) // if the file is in use, e.g. by the WriteDirtyData call from SS, this exception is thrown
        {
          // On the sixth failure the IOException goes to the caller, so the method never returns
          // null. Other exception types are not retried.
          if (i == 5)
          {
            throw;
          }
          sm_Log.Warn("ComputeFileChecksum failed. Sharing violation?", error);
        }
      }
      return hash;
    }

    /// <summary>
    /// Returns a number from a file in the current working folder.
    /// This function is used for test purposes only.
    /// </summary>
    /// <returns>a number if the file exists and contains an integer number or <c>null</c> otherwise</returns>
    [SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes", Justification = "This function is used for test purposes only.")]
    internal static long? TestNumber()
    {
      long? result = null;
      // A bare file name, so it is resolved against the current working folder.
      var testFile = "InstrumentControllerTest.txt";
      try
      {
        // no folder specification, just the file name
        if (File.Exists(testFile))
        {
          using (var test = new StreamReader(testFile))
          {
            var testString = test.ReadLine();
            if (!String.IsNullOrEmpty(testString))
            {
              // Only the first line counts. Text that is not an integer, or is out of range, is
              // caught below and gives null.
              result = Convert.ToInt64(testString, CultureInfo.CurrentCulture);
            }
          }
        }
      }
      catch (Exception ex)
      {
        Trace.TraceWarning(ex.Message);
      }
      return result;
    }
  }
}
