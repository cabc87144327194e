using Mivotor.Chromeleon.Common.UserManagement.FileAccess;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;

namespace Mivotor.Chromeleon.AdminServices.UserManagement.XmlModule
{
    #region CM X-7.2 SR3 Update

    /// <summary>
    /// This class updates the user-specific files from pre CM 7.2 SR3 to CM 7.2 SR3.
    /// For the core data and for the OrgUnit-specific data, the file formats
    /// are changed from XML to EXML.
    /// All folders stay intact!
    /// </summary>
    internal class UserManagementFileStructureUpdater2 : UserManagementFileStructureUpdaterBase
    {
        #region members

        /// <summary>
        /// Old XML files that were converted; they are moved to the backup only after every
        /// conversion has succeeded.
        /// </summary>
        private List<string> m_OldFiles;
        /// <summary>
        /// New EXML files written in this run; RollBack deletes them if the conversion fails.
        /// </summary>
        private List<string> m_CreatedNewFiles;

        protected override string BackupFolderName
        {
            get
            {
                return "Backup UserManagement pre CM 7.2 SR3";
            }
        }

        #endregion

        #region private methods

        /// <summary>
        /// A file also counts as present when only its .bak or .tmp copy exists, so an interrupted
        /// save is still detected.
        /// </summary>
        private bool ExistsCmUserFileInFolder(string pathName)
        {
            return (FileSys.FileExists(pathName)
                || FileSys.FileExists(pathName + ".bak")
                || FileSys.FileExists(pathName + ".tmp"));
        }

        private bool ExistsCmUserFileInFolder(string folder, string fileName)
        {
            string pathName = Path.Combine(folder, fileName);
            return ExistsCmUserFileInFolder(pathName);
        }

        private bool DetectUpdateScenario()
        {
            // if the backup folder already exists, the update has been done before
            if (FileSys.DirectoryExists(this.BackupFilesFolder))
                return false;

            // check for old-style user management files
            bool oldStyleFilesExist = ExistsCmUserFileInFolder(this.RootFolder, "UserManagement.CmUser")
                                || ExistsCmUserFileInFolder(this.RootFolder, "UserDatabase.CmUser")
                                || ExistsCmUserFileInFolder(this.RootFolder, "GlobalPolicies.CmUser");

            // if at least one old-style file exists, no update is necessary
            if (oldStyleFilesExist)
            {
                return false;
            }

            // check for new-style user management files:
            bool newStyleFilesExist = ExistsCmUserFileInFolder(this.RootFolder, "GlobalPolicies.exml")
                                   || ExistsCmUserFileInFolder(this.RootFolder, "UserDatabase.exml")
                                   || ExistsCmUserFileInFolder(this.RootFolder, "UserManagement.exml");

            // if at least one new-style file exists, do the update:
            return newStyleFilesExist;
        }

        protected override void PrepareUpdate()
        {
            Log(UserManagementResources.UPGRADE72SR3_LOG_START);
            base.PrepareUpdate();

            m_OldFiles = new List<string>();
            m_CreatedNewFiles = new List<string>();
        }

        /// <summary>
        /// Check that the file does not exist yet. If yes, then another instance
        /// of this updater wrote either the new or the old XML file.
        /// Abort with error in this case! (Can't decide which version to choose!)
        /// </summary>
        /// <param name="pathName">The file to check</param>
        private void CheckNewFileNotExists(string pathName)
        {
            if (FileSys.FileExists(pathName))
            {
                // Throwing lands in the catch of Update, which rolls back the files created so
                // far.
                string text = string.Format(CultureInfo.CurrentCulture, UserManagementResources.UPGRADE_FILE_ALREADY_EXISTS_1, pathName);
                throw new UserManagementFileStructureUpdateException(text);
            }
        }

        private void CheckFileDataHasBeenRead(string pathName, object data)
        {
            // A null result from a read counts as a read error and aborts the whole update.
            if (data != null)
                return;
            string text = string.Format(CultureInfo.CurrentCulture, UserManagementResources.UPGRADE_FILE_READ_ERROR_1, pathName);
            throw new UserManagementFileStructureUpdateException(text);
        }

        private void LogReadingFile(string pathName)
        {
            Log(string.Format(CultureInfo.CurrentCulture, UserManagementResources.UPGRADE_READ_FILE_1, pathName));
        }

        private void LogWritingFile(string pathName)
        {
            Log(string.Format(CultureInfo.CurrentCulture, UserManagementResources.UPGRADE_WRITE_FILE_1, pathName));
        }

        #endregion

        #region update core data file

        private void ConvertCoreData()
        {
            string oldPathName = CmUserFileAccess.CoreDataFilePathName;   // .xml
            string newPathName = CmUserFileAccess.CoreDataFilePathNameBinary; // .exml

            // if .exml file exists the xml files are the leftovers of an
            // interrupted update. (Do not proceed to avoid data loss!)
            CheckNewFileNotExists(newPathName);

            // if .xml file does not exist there is nothing to do
            if (!ExistsCmUserFileInFolder(oldPathName))
            {
                return;
            }

            LogReadingFile(oldPathName);
            var data = CmUserFileAccess.ReadCoreData();
            CheckFileDataHasBeenRead(oldPathName, data);

            LogWritingFile(newPathName);
            CmUserFileAccess.WriteCoreDataBinary(data);

            // The new file is recorded right after it is written, so RollBack deletes it if a
            // later step fails.
            m_CreatedNewFiles.Add(newPathName);
            m_OldFiles.Add(oldPathName);
        }
        #endregion

        #region update OrgUnit files

        private void ConvertFiles()
        {
            this.ConvertCoreData();

            // the tricky thing is here that on update from pre-CM-7.2 SR3 we have to find out
            // which org unit (aka user domain) the files belong to.
            // The data is is stored into the org unit's user management file.
            // So the new file and the old file are in the same directory. The update of this
            // individual OrgUnit done now decides upon whether the new file exists or not.


            this.ConvertFilesOfOrgUnit(new OrgUnitMountInfo());

            foreach (var directory in FileSys.GetDirectoriesOfDirectory(this.RootFolder))
            {
                // Any subfolder whose name ends in ".OrgUnit", ignoring case, is treated as an org
                // unit folder.
                if (directory.EndsWith(".OrgUnit", StringComparison.InvariantCultureIgnoreCase))
                {
                    // simulate a mounted org unit info object
                    var directoryName = Path.GetFileName(directory);

                    // make up pseudo info, in fact we don't need the info, but CmUserFileAccess does anyway.
                    // We just need the directory name.
                    var fakeOrgUnit = new Mivotor.Chromeleon.Common.UserManagement.Data.OrgUnit(Guid.NewGuid(), directoryName, string.Empty);

                    var fakeInfo = new OrgUnitMountInfo(fakeOrgUnit, directoryName);

                    this.ConvertFilesOfOrgUnit(fakeInfo);
                }
            }
        }

        private void ConvertGlobalPoliciesFileOfOrgUnit(OrgUnitMountInfo mountInfo)
        {
            string oldPathName = CmUserFileAccess.GlobalPoliciesFilePathName(mountInfo);
            string newPathName = CmUserFileAccess.GlobalPoliciesFilePathNameBinary(mountInfo);

            CheckNewFileNotExists(newPathName);

            if (!ExistsCmUserFileInFolder(oldPathName))
            {
                return;
            }

            LogReadingFile(oldPathName);
            GlobalPoliciesData globalPolicies = CmUserFileAccess.ReadGlobalPolicies(mountInfo);
            CheckFileDataHasBeenRead(oldPathName, globalPolicies);

            LogWritingFile(newPathName);
            CmUserFileAccess.WriteGlobalPoliciesBinary(globalPolicies, mountInfo);

            m_CreatedNewFiles.Add(newPathName);
            m_OldFiles.Add(oldPathName);
        }

        private void ConvertDataFileOfOrgUnit(OrgUnitMountInfo mountInfo)
        {
            string oldPathName = CmUserFileAccess.GetUserDatabaseFilePathName(mountInfo);
            string newPathName = CmUserFileAccess.GetUserDatabaseFilePathNameBinary(mountInfo);

            CheckNewFileNotExists(newPathName);

            if (!ExistsCmUserFileInFolder(oldPathName))
            {
                return;
            }

            LogReadingFile(oldPathName);
            var data = CmUserFileAccess.ReadOrgUnitData(mountInfo);
            CheckFileDataHasBeenRead(oldPathName, data);

            LogWritingFile(newPathName);
            CmUserFileAccess.WriteOrgUnitDataBinary(mountInfo, data);

            m_CreatedNewFiles.Add(newPathName);
            m_OldFiles.Add(oldPathName);
        }

        private void ConvertFilesOfOrgUnit(OrgUnitMountInfo mountInfo)
        {
            // Policies before the database. If the database step fails, both are rolled back
            // together.
            ConvertGlobalPoliciesFileOfOrgUnit(mountInfo);
            ConvertDataFileOfOrgUnit(mountInfo);
        }
        #endregion





        /// <summary>
        /// True when at least one move succeeded. A file that fails to move is logged and skipped.
        /// </summary>
        private bool MoveOldFilesToBackupFolder()
        {
            bool atLeastOneMoved = false;
            foreach (var pathName in this.m_OldFiles)
            {
                bool moved = this.MoveFileToBackupFilesFolder(pathName);
                if (moved)
                {
                    atLeastOneMoved = true;
                }
            }
            return atLeastOneMoved;
        }

        private bool MoveFileToBackupFilesFolder(string pathName)
        {
            try
            {
                // 1.: determine the directory that the file is located in
                var fileDirectory = Path.GetDirectoryName(pathName);
                var backupFileDirectory = BackupFilesFolder;

                // Adds the subfolder names below the root to the backup path. Example:
                // root\A.OrgUnit\f.xml goes to backup\A.OrgUnit. This assumes the file lies under
                // RootFolder.
                while (fileDirectory.Length > RootFolder.Length)
                {
                    // determine the directory name at the current level
                    string lastName = Path.GetFileName(fileDirectory);

                    // concatenate it to form the backup subfolder
                    backupFileDirectory = Path.Combine(backupFileDirectory, lastName);

                    // eventually go up another level
                    fileDirectory = Path.GetDirectoryName(fileDirectory);
                }

                // create the backup subfolder
                CreateDirectory(backupFileDirectory);

                // 2.: move the file to the backup folder
                this.MoveFileToFolderIfExists(pathName, backupFileDirectory);

                // 3.: do the same with files of the auto-backup and the auto-save
                this.MoveFileToFolderIfExists(pathName + ".bak", backupFileDirectory);
                // The .bak and .tmp copies are moved too, so the file no longer counts as existing
                // after the update.
                this.MoveFileToFolderIfExists(pathName + ".tmp", backupFileDirectory);

                return true;
            }
            catch (Exception ex)
            {
                // A failed move is only logged; the remaining files are still moved.
                Log(ex);
                return false;
            }
        }

        private void RollBack()
        {
            Log(UserManagementResources.UPGRADE_ROLLBACK);
            foreach (var pathName in this.m_CreatedNewFiles)
            {
                // Files that were never created are skipped, so a partial conversion rolls back
                // cleanly.
                var exists = FileSys.FileExists(pathName);
                if (exists)
                {
                    Log(string.Format(CultureInfo.CurrentCulture, UserManagementResources.UPGRADE_DELETE_FILE_1, pathName));
                    FileSys.DeleteFile(pathName);
                }
            }
            if (FileSys.DirectoryExists(this.BackupFilesFolder))
            {
                Log(string.Format(CultureInfo.CurrentCulture, UserManagementResources.UPGRADE_DELETE_DIR_1, this.BackupFilesFolder));
                // The backup folder is deleted as well, so DetectUpdateScenario runs the update
                // again next time.
                FileSys.DeleteDirectory(this.BackupFilesFolder, true);
            }
        }


        #region Readme.Txt

        private void CreateReadmeFile()
        {
            this.CreateReadmeFile(UserManagementResources.UserManagementFileStructureUpdate2_Readme);
        }
        #endregion

        #region update dispatcher

        public bool Update()
        {
            if (!this.DetectUpdateScenario())
            {
                return false;
            }

            // convert files first, without moving any file yet
            try
            {
                // The readme is created inside the guarded block, so a failure there also rolls
                // back.
                this.PrepareUpdate();
                ConvertFiles();
                this.CreateReadmeFile();
            }
            catch (Exception ex)
            {
                LogIgnoringErrors(UserManagementResources.UPGRADE_FAILED, ex);
                this.RollBack();
                throw;
            }

            // Once conversion has succeeded nothing is rolled back; backup problems are only
            // logged, or rethrown.
            try
            {
                if (MoveOldFilesToBackupFolder())
                {
                    Log(UserManagementResources.UPGRADE_FINISHED);
                }
                else
                {
                    Log(UserManagementResources.UPGRADE_FINISHED_BACKUP_FAILED);
                }
                FlushLogBuffer(true);

                return true;
            }
            catch (Exception ex)
            {
                this.LogIgnoringErrors(UserManagementResources.UPGRADE_FINISHED_BACKUP_FAILED, ex);
                throw;
            }
        }
        #endregion

    }
    #endregion
}
