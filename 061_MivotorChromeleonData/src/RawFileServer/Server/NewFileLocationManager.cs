using System;
using System.Collections.Generic;
using System.IO;
using Mivotor.Chromeleon.Data.Common;
using Mivotor.Chromeleon.Data.Common.RawFileService;
using log4net;

// ReSharper disable AnnotateCanBeNullParameter
// ReSharper disable AnnotateCanBeNullTypeMember

namespace Mivotor.Chromeleon.Data.RawFileServer.Server {
  /// <summary>
  /// Hands out unique file names under the datasource root, in year\month\day folders with at most
  /// MAX_FILES_PER_FOLDER files each, and builds the temporary replication paths under the Temp
  /// folder.
  /// </summary>
  internal class NewFileLocationManager {
    public const int MAX_FILES_PER_FOLDER = 2048;
    public const string RESERVE_EXT = ".rsv";
    public const string ReplicationTemp = ".rtmp";
    public const string ReplicationTempIndex = ".rti";
    public const string TempFolderRootName = "Temp";
    public const string ReplicationLockExtension = ".lck";

    // ReSharper disable once InconsistentNaming
    private static readonly ILog s_Log = LogManager.GetLogger(LogNames.ShortName<NewFileLocationManager>());

    /// <summary>
    /// This lock is static, so it serializes file-id allocation across all instances and
    /// datasources, not just within one manager.
    /// </summary>
    private static readonly Object s_Lock = new object();
    private readonly InstalledDatasource m_Datasource;

    private string m_CurrentFolder; // Daily_Folder + FolderCounter;
    private int m_FileCounter; // Counts the daily folder content
    // of the current MS-Run. If it reaches its maximum,
    // a new folder will be created.

    private int m_FolderCounter = -1; // Counts the folders of the current day

    private int m_RecentFolderDay = -1; // points to the recently used folder date (default -1 is no date)

    /// <summary>
    /// 	<para>
    /// Initializes an instance of the FileLocationManager.
    /// </para>
    /// 	<para>The base directory is the one onto which we will build our
    /// file structure.</para>
    /// 	<para>This file structure will be organised in year, month, day
    /// folders in which files will be created with a unique naming.</para>
    /// </summary>
    /// <param name="datasource">The base datasource.</param>
    /// <exception cref="ArgumentNullException">if
    /// the datasource is null</exception>
    public NewFileLocationManager(InstalledDatasource datasource) {
      if (datasource == null) {
        throw new ArgumentNullException("datasource");
      }

      m_Datasource = datasource;
      // Leftover .rsv files from aborted creations are removed before the manager is used, so this
      // cleanup cannot run at the same time as the first allocations.
      CleanUpAllReservations();
    }

    internal void GetOrCreateTempSpectraPaths(Guid itemId, Guid transactionPackageId, Guid rawFileId,
      out string spectrumDataPath, out string indexFilePath) {
      // Layout: <root>\Temp\<itemId>\<transactionPackageId>\<rawFileId>.rtmp plus .rti.
      var tempFolder = Path.Combine(m_Datasource.FileSystemLocation, TempFolderRootName, itemId.ToString(),
        transactionPackageId.ToString());
      Directory.CreateDirectory(tempFolder);
      var tempFileName = rawFileId + ReplicationTemp;
      var tempIndexFileName = rawFileId + ReplicationTempIndex;
      spectrumDataPath = Path.Combine(tempFolder, tempFileName);
      indexFilePath = Path.Combine(tempFolder, tempIndexFileName);
    }

    internal bool TryGetTempSpectraFilePaths(Guid itemId, Guid transactionPackageId, Guid rawFileId,
      out string spectrumDataPath, out string indexFilePath) {
      var tempFolder = Path.Combine(m_Datasource.FileSystemLocation, TempFolderRootName, itemId.ToString(),
        transactionPackageId.ToString());

      var tempFileName = rawFileId + ReplicationTemp;
      var tempIndexFileName = rawFileId + ReplicationTempIndex;
      spectrumDataPath = Path.Combine(tempFolder, tempFileName);
      indexFilePath = Path.Combine(tempFolder, tempIndexFileName);
      // True only when both the data file and the index file exist.
      return File.Exists(spectrumDataPath) && File.Exists(indexFilePath);
    }

    internal bool TryGetTempFilePath(Guid itemId, Guid transactionPackageId, Guid rawFileId, out string absolutePath) {
      var tempFolder = Path.Combine(m_Datasource.FileSystemLocation, TempFolderRootName, itemId.ToString(),
        transactionPackageId.ToString());

      var tempFileName = rawFileId + ReplicationTemp;
      absolutePath = Path.Combine(tempFolder, tempFileName);
      return File.Exists(absolutePath);
    }

    internal bool TryGetTempFolderPath(Guid itemId, out string absolutePath) {
      absolutePath = Path.Combine(m_Datasource.FileSystemLocation, TempFolderRootName, itemId.ToString());
      return Directory.Exists(absolutePath);
    }

    internal bool TryGetTempFolderPath(Guid itemId, Guid transactionPackageId, out string absolutePath) {
      absolutePath = Path.Combine(m_Datasource.FileSystemLocation, TempFolderRootName, itemId.ToString(),
        transactionPackageId.ToString());
      return Directory.Exists(absolutePath);
    }

    internal string GetOrCreateTempFilePath(Guid itemId, Guid transactionPackageId, Guid rawFileId) {
      var tempFolder = Path.Combine(m_Datasource.FileSystemLocation, TempFolderRootName, itemId.ToString(),
        transactionPackageId.ToString());
      Directory.CreateDirectory(tempFolder);
      var tempFileName = rawFileId + ReplicationTemp;
      return Path.Combine(tempFolder, tempFileName);
    }

    internal string GetOrCreateReplicationLockPath(Guid itemId) {
      var folder = Path.Combine(m_Datasource.FileSystemLocation, TempFolderRootName, itemId.ToString());
      Directory.CreateDirectory(folder);
      var fileName = itemId + ReplicationLockExtension;
      return Path.Combine(folder, fileName);
    }


    /// <summary>
    /// 	<para>Creates a new file which fits our structure.</para>
    /// </summary>
    /// <param name="type">The file type for which to get an
    /// instance.</param>
    /// <param name="typeEx">The extensible type.</param>
    /// <param name="copiedId">The fileId of the original file.</param>
    /// <param name="fileId">The resulting unique file id.</param>
    /// <param name="stream">FileStream connected to
    /// FullFileName</param>
    public void CreateNewFile(FileIdentification.FileType type, FileIdentification.FileTypeEx typeEx, Guid copiedId,
      out FileIdentification fileId, out FileStream stream) {
      // ReSharper disable once RedundantAssignment
      fileId = default(FileIdentification);

      string fullFilename;

      lock (s_Lock) {
        fileId = DetermineNextFileId(type, typeEx, out fullFilename);

        // The reservation file has the same base name as the target with ".rsv" in place of its
        // extension, e.g. 2024\05\03\142501123.rsv for ...\142501123.raw.
        var fullReservationFilename = fullFilename.Remove(fullFilename.LastIndexOf('.')) + RESERVE_EXT;

        if (m_Datasource.RawFileCache.UseRawFileCache && copiedId != Guid.Empty) {
          // When a cached copy of copiedId can be moved or created at the target, no rename of the
          // reservation is done here; only a failed cache move falls back to renaming the
          // reservation.
          if (!m_Datasource.RawFileCache.MoveOrCreateCacheEntry(copiedId, fullFilename, fullReservationFilename)) {
            // copy failed for some reason, manually move the file
            m_Datasource.RawFileCache.MoveFileWithRetry(fullReservationFilename, fullFilename);
            s_Log.DebugFormat("File {0} created", fullFilename);
          }
        }
        else {
          m_Datasource.RawFileCache.MoveFileWithRetry(fullReservationFilename, fullFilename);
          s_Log.DebugFormat("File {0} created", fullFilename);
        }

        // FileShare.ReadWrite lets other readers and writers open the new file while this stream
        // is held.
        stream = new FileStream(fullFilename, FileMode.Open, FileAccess.ReadWrite, FileShare.ReadWrite);
      }
    }


    /// <summary>
    /// The .rsv placeholder is left on disk; the caller must turn it into the real file, or startup
    /// cleanup deletes it.
    /// </summary>
    public void ReserveNewFile(FileIdentification.FileType type, FileIdentification.FileTypeEx typeEx, out FileIdentification fileId, out string absolutePath) {
      lock (s_Lock) {
        fileId = DetermineNextFileId(type, typeEx, out absolutePath);
        s_Log.DebugFormat("File {0} reserved", absolutePath);
      }
    }



    private FileIdentification DetermineNextFileId(FileIdentification.FileType type, FileIdentification.FileTypeEx typeEx, out string fullFileName) {
      FileIdentification id = null;
      fullFileName = null;
      FileStream stream = null;
      var extension = Mivotor.Chromeleon.Data.Common.RawFileService.FileIdentification.ExtensionOfType(type);
      var ext = "." + extension;

      // Candidate names come from the clock (HHmmssfff, e.g. 14:25:01.123 gives "142501123"), so
      // on a collision the loop retries until the time changes enough to give a free name.
      do {
        var time = DateTime.Now;
        var dailyFolder = UpdateCurrentFolder(time);
        var candidateName = string.Format("{0:D02}{1:D02}{2:D02}{3:D03}", time.Hour, time.Minute, time.Second,
          time.Millisecond);
        var candidateNameInDailyFolder = Path.Combine(dailyFolder, candidateName + ext);
        var candidateReservationNameInDailyFolder = Path.Combine(dailyFolder, candidateName + RESERVE_EXT);
        var candidateCacheFilenameInDailyFolder = Path.Combine(dailyFolder, candidateName + ext + ".cache");
        s_Log.DebugFormat("checking fileId {0}", candidateNameInDailyFolder);

        // A name counts as taken if the final file, its reservation or its ".cache" companion
        // already exists.
        if (FileExists(new FileIdentification(m_Datasource.Name, candidateNameInDailyFolder, null,
                FileIdentification.FileTypeEx.Irrelevant))
          || FileExists(new FileIdentification(m_Datasource.Name, candidateReservationNameInDailyFolder, null,
                FileIdentification.FileTypeEx.Irrelevant))
          ||
          FileExists(new FileIdentification(m_Datasource.Name, candidateCacheFilenameInDailyFolder, null,
                FileIdentification.FileTypeEx.Irrelevant))) {
          continue; // id is not unique, try the new id determination
        }

        id = new FileIdentification(m_Datasource.Name, candidateNameInDailyFolder, null, typeEx);
        fullFileName = GetFullFileName(id);

        var reservationFileName = fullFileName.Remove(fullFileName.LastIndexOf('.')) + RESERVE_EXT;

        var targetDir = Path.GetDirectoryName(fullFileName);
        if (targetDir != null) Directory.CreateDirectory(targetDir);
        try {
          // FileMode.CreateNew fails if the file already exists, which makes creating the
          // reservation an atomic claim against other processes that pass the existence check at
          // the same time.
          stream = new FileStream(reservationFileName, FileMode.CreateNew, FileAccess.ReadWrite, FileShare.ReadWrite);
        }
        catch (IOException) {
          if (!File.Exists(reservationFileName)) {
            throw;
          }
          stream = null;
        }
      } while (stream == null); // id was considered unique, so try to hold it

      stream.Close();

      // Each MS spectra needs 2 file streams (.nav and .dta), hence increment by two.
      m_FileCounter += (id.Type == FileIdentification.FileType.SpectraField ? 2 : 1);
      // Give it back to the caller

      return id;
    }

    /// <summary>
    /// 	<para>Gets the absolute file name from the given file
    /// Id.</para>
    /// </summary>
    /// <param name="fileId">The file id to get the absolute name
    /// of.</param>
    /// <returns>The absolute name.</returns>
    /// <exception cref="ArgumentNullException">if <paramref name="fileId"/>
    /// is null.</exception>
    public string GetFullFileName(FileIdentification fileId) {
      if (fileId == null) {
        throw new ArgumentNullException("fileId");
      }

      return Path.Combine(m_Datasource.FileSystemLocation, fileId.FileId);
    }

    /// <summary>
    /// 	<para>Tests if the file id has already been allocated.</para>
    /// </summary>
    /// <param name="fileId">The candidate</param>
    /// <returns>True if file exists, false if not.</returns>
    /// <exception cref="ArgumentNullException">if <paramref name="fileId"/>
    /// is null</exception>
    public bool FileExists(FileIdentification fileId) {
      if (fileId == null) {
        throw new ArgumentNullException("fileId");
      }

      var fullPath = GetFullFileName(fileId);
      return File.Exists(fullPath);
    }

    /// <summary>
    /// Removes any remaining ".rsv"-files. Those are created during <see cref="CreateNewFile" /> but when
    /// the file is written, they should've been renamed to regular files. But the creating thread could be aborted
    /// after initiating, but before completing the rename. Since we can't create the file a second time
    /// when we can't find the appropriate writer, we introduce the similar file extension which makes the
    /// file recognized by the system and hence we need a cleanup mechanism when recovering from an error.
    /// </summary>
    internal void CleanUpAllReservations() {
      try {
        //Since we don't support subfolder structure for Academy edition, hence recursively searching all subfolders so that
        //both full and academy edition can reuse the same codebase for now.
        var reserverations =
          new List<string>(Directory.GetFiles(m_Datasource.FileSystemLocation, "*" + RESERVE_EXT,
            SearchOption.AllDirectories));
        foreach (var reservation in reserverations) {
          File.Delete(reservation);
        }
      }
      catch (Exception exc) when (exc is IOException || exc is UnauthorizedAccessException) {
        lock (s_Lock) {
          s_Log.DebugFormat("Network path probably offline/unreachable: {0}", exc.Message);
        }
      }
    }

    private string CreateDailyFolderName(int counter, DateTime currentTime) {
      // Only the day of the month is recorded, so the day-change check compares day numbers alone,
      // e.g. the 3rd of May and the 3rd of June look the same.
      m_RecentFolderDay = currentTime.Day;
      if (counter < 0) {
        // Counter -1 gives the base folder "yyyy\MM\dd"; counters 0, 1, ... give the overflow
        // folders "yyyy\MM\dd_0", "yyyy\MM\dd_1", ....
        return string.Format(@"{0:D04}\{1:D02}\{2:D02}", currentTime.Year, currentTime.Month, currentTime.Day);
      }

      return string.Format(@"{0:D04}\{1:D02}\{2:D02}_{3}", currentTime.Year, currentTime.Month, currentTime.Day,
        counter);
    }

    private string UpdateCurrentFolder(DateTime currentTime) {
      // On a new day, or on first use, the search starts again from the base folder and its
      // existing file count, so a restart continues filling folders that are already there.
      if (string.IsNullOrEmpty(m_CurrentFolder) || currentTime.Day != m_RecentFolderDay) {
        m_FolderCounter = -1;
        m_CurrentFolder = CreateDailyFolderName(m_FolderCounter, currentTime);
        m_FileCounter = CountFilesInFolder(m_CurrentFolder);
      }

      // Full folders are skipped in order until one holds fewer than 2048 files; a folder that
      // does not exist counts as 0 files.
      while (m_FileCounter >= MAX_FILES_PER_FOLDER) {
        ++m_FolderCounter;
        m_CurrentFolder = CreateDailyFolderName(m_FolderCounter, currentTime);
        m_FileCounter = CountFilesInFolder(m_CurrentFolder);
      }

      return m_CurrentFolder;
    }

    private int CountFilesInFolder(string folder) {
      var fullName = Path.Combine(m_Datasource.FileSystemLocation, folder);

      if (Directory.Exists(fullName)) {
        // All files are counted, including .rsv and .cache files, not only data files.
        return Directory.GetFiles(fullName).GetLength(0);
      }

      return 0;
    }
  }
}
