/*
 * Base class for updaters that restructure the user-management files. It resolves root, backup and
 * backup-files folders lazily, gathers log text in a buffer, and offers helpers that create
 * folders, copy or move files with log entries, and write a Readme from a template with
 * %placeholder% substitution. PrepareUpdate must run first: it creates the folders and sets the
 * log file path. Until then Log only buffers, and the next Log call afterwards flushes everything.
 * Subclasses supply BackupFolderName. ResolveReadmePlaceholder and CreateReadmeFile read the
 * backing fields directly, so they depend on the folder properties having been read already, as
 * PrepareUpdate does.
 */
using Mivotor.Chromeleon.Common.UserManagement.Core;
using Mivotor.Chromeleon.Common.UserManagement.Data;
using Mivotor.Chromeleon.Common.UserManagement.FileAccess;
using Mivotor.Common.Serialization.Implementation;
using System;
using System.Globalization;
using System.IO;
using System.Text;

namespace Mivotor.Chromeleon.AdminServices.UserManagement.XmlModule
{
  internal class UserManagementFileStructureUpdateException : Exception
  {
    public UserManagementFileStructureUpdateException(string message) : base(message)
    {
    }
  }

  internal abstract class UserManagementFileStructureUpdaterBase
  {
    /// <summary>
    /// Folder paths are cached on first read; m_LogBuffer holds text that has not been written yet.
    /// </summary>
    private String m_RootFolder;
    private String m_BackupFolder;
    private String m_BackupFilesFolder;
    private String m_LogFile;
    private String m_LogBuffer;

    protected string RootFolder
    {
      get
      {
        // Read from CmUserFileAccess once, then cached for this instance.
        if (m_RootFolder == null)
          m_RootFolder = CmUserFileAccess.UserManagementRootFolder;
        return m_RootFolder;
      }
    }

    protected string BackupFolder
    {
      get
      {
        if (m_BackupFolder == null)
          m_BackupFolder = Path.Combine(RootFolder, BackupFolderName);
        return m_BackupFolder;
      }
    }

    protected string BackupFilesFolder
    {
      get
      {
        if (m_BackupFilesFolder == null)
          m_BackupFilesFolder = Path.Combine(BackupFolder, "Files");
        return m_BackupFilesFolder;
      }
    }

    /// <summary>
    /// Folder name under RootFolder that holds the backup and the log.
    /// </summary>
    protected abstract String BackupFolderName
    {
      get;
    }
    
    /// <summary>
    /// Null until PrepareUpdate has set it.
    /// </summary>
    public string LogFilePathName
    {
      get
      {
        return m_LogFile;
      }
    } 

    protected ICmUserFileAccessLayer FileSys
    {
      get
      {
        return CmUserFileAccess.FileAccessLayer;
      }
    }

    void AddToLogBuffer(String message)
    {
      if (String.IsNullOrEmpty(message))
        return;

      // Messages already end in a newline, so plain concatenation keeps one entry per line.
      if (String.IsNullOrEmpty(m_LogBuffer))
        m_LogBuffer = message;
      else
        m_LogBuffer += message;
    }

    /// <summary>
    /// The buffer is cleared only after a successful append, so on failure the text stays buffered
    /// and the next flush retries it; ignoreErrors only decides whether the failure propagates.
    /// </summary>
    protected void FlushLogBuffer(bool ignoreErrors)
    {
      if (String.IsNullOrEmpty(m_LogBuffer))
        return;
      try
      {
        CmUserFileAccess.FileAccessLayer.AppendTextToFile(m_LogFile, m_LogBuffer);
        m_LogBuffer = null;
      }
      catch 
      {
        if (!ignoreErrors)
          throw;
      }
    }

    /// <summary>
    /// Builds the text line followed by each message in the exception chain. E.g. text "A" and ex
    /// "B" with inner "C" give "[&lt;time&gt;] A\nB\nC\n", with the time in the current culture's
    /// general format.
    /// </summary>
    static String BuildLogText(String text, Exception ex, bool includeTimeStamp)
    {
      String msg = text ?? String.Empty;
      if (ex != null)
      {
        if (!String.IsNullOrEmpty(msg))
          msg += "\n";
        msg += ex.Message;
        while (ex.InnerException != null)
        {
          ex = ex.InnerException;
          msg += "\n" + ex.Message;
        }
      }
      if (includeTimeStamp)
        msg = "[" + DateTime.Now.ToString("G") + "] " + msg + "\n";
      else
        msg += "\n";
      return msg;
    }

    protected void Log(String text, Exception ex, bool includeTimeStamp, bool ignoreErrors)
    {
      String msg = BuildLogText(text, ex, includeTimeStamp);        
      AddToLogBuffer(msg);
      // only if log file is initialized
      if (String.IsNullOrEmpty(m_LogFile))
        return;

      FlushLogBuffer(ignoreErrors);
    }

    protected void Log(Exception ex)
    {
      Log(null, ex, true, false);
    }

    protected void Log(String text)
    {
      Log(text, null, true, false);
    }

    protected void Log(String text, Exception ex)
    {
      Log(text, ex, true, false);
    }

    /// <summary>
    /// Write failures are swallowed, and the text stays buffered for a later flush.
    /// </summary>
    protected void LogIgnoringErrors(String text, Exception ex)
    {
      Log(text, ex, true, true);
    }

    protected void CreateDirectory(String fullPath)
    {
      // An existing directory is left as is and nothing is logged.
      if (CmUserFileAccess.FileAccessLayer.DirectoryExists(fullPath))
        return;
      try
      {
        Log(String.Format(CultureInfo.CurrentCulture, UserManagementResources.UPGRADE_CREATEDIR_1, fullPath));
        CmUserFileAccess.FileAccessLayer.CreateDirectory(fullPath);
      }
      catch (Exception ex)
      {
        // Any creation failure is rethrown with the path, keeping the original as the inner
        // exception.
        throw new UserManagementException(
          String.Format(CultureInfo.CurrentCulture, UserManagementResources.UPGRADE_CREATEDIR_FAILED_1, fullPath), ex);
      }
    }

    protected void CopyFileToFolder(String fullPathName, String targetFolder)
    {
      CreateDirectory(targetFolder);
      String fileName = Path.GetFileName(fullPathName);
      String dstFullFileName = Path.Combine(targetFolder, fileName);
      Log(String.Format(CultureInfo.CurrentCulture, UserManagementResources.UPGRADE_COPY_FILE_2, fullPathName, targetFolder));
      // The destination keeps the source file name and is overwritten if it exists.
      CmUserFileAccess.FileAccessLayer.CopyFile(fullPathName, dstFullFileName, true);
    }

    protected void MoveFileToFolder(String fullPathName, String targetFolder)
    {
      CreateDirectory(targetFolder);
      String fileName = Path.GetFileName(fullPathName);
      String dstFullFileName = Path.Combine(targetFolder, fileName);
      Log(String.Format(CultureInfo.CurrentCulture, UserManagementResources.UPGRADE_MOVE_FILE_2, fullPathName, targetFolder));
      CmUserFileAccess.FileAccessLayer.MoveFile(fullPathName, dstFullFileName);
    }

    protected void MoveFileToFolderIfExists(String fullPathName, String targetFolder)
    {
      if (!CmUserFileAccess.FileAccessLayer.FileExists(fullPathName))
        return;
      MoveFileToFolder(fullPathName, targetFolder);
    }

    /// <summary>
    /// Matching ignores case; a null return means the token is not a placeholder. In this base
    /// class OLD and NEW both resolve to the root folder.
    /// </summary>
    protected virtual String ResolveReadmePlaceholder(String placeHolder)
    {
      switch (placeHolder.ToUpperInvariant())
      {
      case "CMUSERPATH":
        return m_RootFolder;
      case "CMUSERPATH:OLD":
        return m_RootFolder;
      case "CMUSERPATH:NEW":
        return m_RootFolder;
      case "CMUSERPATH:BACKUP":
        return m_BackupFolder;
      default:
        return null;
      }
    }

    String ReplaceReadmePlaceholders(String line)
    {
      // E.g. "See %CmUserPath% now" splits into ["See ", "CmUserPath", " now"]; token 1 resolves,
      // so the result is "See <root> now" with no extra "%" added.
      String[] tokens = line.Split('%');
      int numTokens = tokens.Length;
      // Fewer than two '%' signs means there is no complete placeholder.
      if (numTokens <= 2)
        return line; // need at least <literal text>%t%<literal text>
      String retv = tokens[0];
      bool lastToken = false;
      // go through all middle tokens, i.e. n = 1 to count - 2
      for (int n = 1; n <= numTokens - 2; n++)
      {
        String token = tokens[n];
        if (lastToken)
        {
          // The token after a replaced placeholder is literal text, because the '%' before it
          // closed that placeholder.
          retv += token;
          lastToken = false;
        }
        else
        {
          String replace = ResolveReadmePlaceholder(token);
          if (replace != null)
          {
            retv += replace;
            lastToken = true; // ignore next token since it must be % 
          }
          else
          {
            // An unknown token is restored with its leading '%', e.g. "a%x%b" comes out as "a%x%b"
            // again.
            retv += "%" + token;
          }
        }        
      }
      // if we don't have the matching % at end, append
      if (!lastToken)
        retv += "%";
      retv += tokens[numTokens - 1];
      return retv;
    }

    /// <summary>
    /// A null template writes nothing. Lines starting with "//" are dropped, CRLF is normalized
    /// first, and each kept line ends with the environment newline. Any old Readme is deleted, so
    /// the append creates a fresh file.
    /// </summary>
    protected void CreateReadmeFile(String fileTemplate)
    {
      if (fileTemplate == null)
        return;
      fileTemplate = fileTemplate.Replace("\r\n", "\n");
      String[] lines = fileTemplate.Split('\n');
      StringBuilder data = new StringBuilder();
      foreach (String line in lines)
      {
        // skip comments
        if ((line.Length >= 2) && (line.Substring(0, 2) == "//"))
          continue;
        data.AppendLine(ReplaceReadmePlaceholders(line));
      }
      String tgtFileName = Path.Combine(m_BackupFolder, "Readme.txt");
      if (CmUserFileAccess.FileAccessLayer.FileExists(tgtFileName))
        CmUserFileAccess.FileAccessLayer.DeleteFile(tgtFileName);
      CmUserFileAccess.FileAccessLayer.AppendTextToFile(tgtFileName, data.ToString());
    }

    protected virtual void PrepareUpdate()
    {
      // first: we do not have a log file yet folder must exist
      m_LogFile = null;
      
      // check root and backup folder
      CreateDirectory(RootFolder);
      // Messages logged while creating these folders stay buffered, because m_LogFile is null at
      // this point.
      CreateDirectory(BackupFolder);
      CreateDirectory(BackupFilesFolder);

      // Set only after the backup folder exists; the buffered messages reach the file on the next
      // Log call.
      m_LogFile = Path.Combine(m_BackupFolder, "Update.log");
    }

  }
}
