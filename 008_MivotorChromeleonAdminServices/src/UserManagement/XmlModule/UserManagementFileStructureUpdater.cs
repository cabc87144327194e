/*
 * Upgrades user-management files from the older single-folder layout to a layout with a core data
 * file in the root and one folder per org unit. Update checks that the old layout is present and
 * the new one is not, then runs these steps in order: prepare state, load and convert the old
 * database, copy each old file to its new place, write the new data files, write a readme, and
 * move the handled old files to backup. The fields m_OldData, m_NewData, m_MountedOrgUnits and
 * m_OldFiles carry state between these steps. Conversion must run before the file copying because
 * profile files are placed by looking up their owner's org unit in m_MountedOrgUnits. Any
 * exception is logged and rethrown.
 */
using Mivotor.Chromeleon.Common.UserManagement.Data;
using Mivotor.Chromeleon.Common.UserManagement.FileAccess;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;

namespace Mivotor.Chromeleon.AdminServices.UserManagement.XmlModule
{
    #region X-72.SR1 Update

    /// <summary>
    /// This class updates the user-specific files from pre CM 7.2 SR1 to CM 7.2 SR1.1
    /// Old folder configuration:
    ///   Within old root folder: user files
    ///   Within subfolder "Old Data\CM\Users": audit trail files, profiles NFP and user database NFP
    ///
    /// New folder configuration:
    ///   Within new root folder: core data file
    ///   Within subfolder "*.OrgUnit\CM\Users": user files of org unit
    ///   Within subfolder "*.OrgUnit\CM\Users\Audit Trail": user audit trail files of org unit
    ///   Within subfolder "*.OrgUnit\CM\Users\Profiles": profiles of org unit
    /// </summary>
    internal class UserManagementFileStructureUpdater : UserManagementFileStructureUpdaterBase
    {
        #region reading data from CM Server Module user files pre CM 7.2 SR1

        // old user data package, holds the user data before conversion
        private XmlCmUserModuleDataOld m_OldData;

        // OldData converted NewData
        private XmlModuleData m_NewData;

        #endregion

        #region file handling

        /// <summary>
        /// Set in PrepareUpdate to the old location and read only by ResolveReadmePlaceholder for
        /// the CMUSERPATH:OLD placeholder.
        /// </summary>
        private string m_SourceRootFolder;
        /// <summary>
        /// Audit trail folder of the default (common) org unit; every .UserAuditTrail file is
        /// copied here, whichever user it belongs to.
        /// </summary>
        private string m_AuditTrailFolder;
        /// <summary>
        /// Files that ReorganizeFile reported as handled; they are moved to backup at the end. Null
        /// until ReorganizeFiles runs, which is why MoveOldFilesToBackupFolder checks for null.
        /// </summary>
        private List<string> m_OldFiles;

        /// <summary>
        /// Maps an org unit id to its mount info. It is filled during conversion, with the common
        /// org unit always present, and used to place profile files and to write one data file per
        /// unit.
        /// </summary>
        private Dictionary<Guid, OrgUnitMountInfo> m_MountedOrgUnits;
        #endregion

        #region common properties

        private XmlModuleData NewData
        {
            get
            {
                return m_NewData;
            }
        }

        protected override string BackupFolderName
        {
            get
            {
                return "Backup UserManagement CM72SR0";
            }
        }
        #endregion

        #region save new data files

        /// <summary>
        /// Builds the core save data from the converted data and writes it. Update calls this only
        /// when the old database loaded, because m_NewData is otherwise not set here.
        /// </summary>
        private void SaveNewCoreData()
        {
            Log(string.Format(CultureInfo.CurrentCulture, UserManagementResources.UPGRADE_WRITE_FILE_1, CmUserFileAccess.CoreDataFilePathName));
            var coreData = m_NewData.CreateCoreSaveData();
            CmUserFileAccess.WriteCoreData(coreData);
        }

        /// <summary>
        /// Writes one data file for each mounted org unit, including the common one. Units that
        /// were never mounted get no file.
        /// </summary>
        private void SaveAllOrgUnitData()
        {
            foreach (var info in m_MountedOrgUnits.Values)
            {
                Log(string.Format(CultureInfo.CurrentCulture, UserManagementResources.UPGRADE_WRITE_FILE_1, CmUserFileAccess.GetUserDatabaseFilePathName(info)));

                var orgUnitData = m_NewData.CreateOrgUnitSaveData(info.OrgUnit.Id);
                CmUserFileAccess.WriteOrgUnitData(info, orgUnitData);
            }
        }

        #endregion

        #region conversion of old data

        /// <summary>
        /// Converts the old user + group lists into a list of full user infos
        /// </summary>
        private FullUserData MakeFullUserFrom(XmlCmUserModuleDataOld oldData, UserData user)
        {
            #region get all group memberships
            // The query is deferred, so it is evaluated only when FullUserData enumerates it. For
            // example, memberships (u1,gA), (u2,gB), (u1,gC) give gA and gC for user u1.
            IEnumerable<Guid> accessGroupMemberships;
            if (oldData.AccessGroupMembers != null)
            {
                accessGroupMemberships = from membership
                                         in oldData.AccessGroupMembers
                                         where membership.UserId == user.Id
                                         select membership.AccessGroupId;
            }
            else
            {
                // A missing old membership list is passed on as null rather than as an empty
                // sequence.
                accessGroupMemberships = null;
            }

            #endregion

            #region get all role memberships
            IEnumerable<Guid> roleMemberships;
            if (oldData.RoleMembers != null)
            {
                roleMemberships = from membership
                                  in oldData.RoleMembers
                                  where membership.UserId == user.Id
                                  select membership.RoleId;
            }
            else
            {
                roleMemberships = null;
            }

            #endregion

            return new FullUserData(user, accessGroupMemberships, roleMemberships);
        }
        #endregion

        #region cm user folder structure helpers

        /// <summary>
        /// A profile id is matched either by user id or by user name, as the id itself chooses. A
        /// null id yields null.
        /// </summary>
        private OrgUnitMountInfo FindProfileLocation(UserProfileId profileId)
        {
            if (profileId == null)
            {
                return null;
            }

            if (profileId.IdentifyByUserId)
            {
                return this.FindUserLocation(profileId.UserId);
            }
            else
            {
                return this.FindUserLocation(profileId.UserName);
            }
        }

        /// <summary>
        /// Linear scan in which the first user with the id wins. It returns null when the user is
        /// not found or when the user's org unit was not mounted.
        /// </summary>
        private OrgUnitMountInfo FindUserLocation(Guid userId)
        {
            if (m_OldData.UserList == null)
            {
                return null;
            }

            foreach (UserData user in m_OldData.UserList)
            {
                if (user.Id == userId)
                {
                    return GetOrgUnitMountInfo(user.OrgUnit);
                }
            }
            return null;
        }

        private OrgUnitMountInfo FindUserLocation(string userName)
        {
            if (m_OldData.UserList == null)
            {
                return null;
            }

            foreach (UserData user in m_OldData.UserList)
            {
                // Matches by HasName; the first matching user decides the location.
                if (user.HasName(userName))
                {
                    return GetOrgUnitMountInfo(user.OrgUnit);
                }
            }
            return null;
        }

        /// <summary>
        /// Returns null for org units that were not mounted during conversion.
        /// </summary>
        private OrgUnitMountInfo GetOrgUnitMountInfo(Guid orgUnitId)
        {
            OrgUnitMountInfo info;
            if (m_MountedOrgUnits.TryGetValue(orgUnitId, out info))
            {
                return info;
            }
            return null;
        }

        private string GetOrgUnitFolder(OrgUnitMountInfo info)
        {
            return Path.Combine(RootFolder, info.DirectoryName);
        }

        #endregion

        #region copy old files to new locations

        private string FolderOfCommonOrgUnit
        {
            get
            {
                return RootFolder;
            }
        }


        /// <summary>
        /// Returns false only when the file name cannot be parsed as a profile id. A profile whose
        /// owner has no mounted org unit is not copied but still returns true, so it is moved to
        /// backup along with the handled files.
        /// </summary>
        private bool CopyUserProfileFile(string fullPathName)
        {
            string profileFileName = Path.GetFileNameWithoutExtension(fullPathName);
            bool isNFPFile;
            var profileId = CmUserFileAccess.ParseProfileFileName(fullPathName, out isNFPFile);
            if (profileId == null)
            {
                return false;
            }

            OrgUnitMountInfo info = FindProfileLocation(profileId);
            if (info == null)
            {
                // profile does not belong to any user
                // ignore that file
                return true;
            }

            // NFP profiles go to the shared NFP profile folder. All other profiles go to the
            // profile folder of the owner's org unit.
            if (isNFPFile)
            {
                this.CopyToNfpUserProfileFolder(fullPathName);
            }
            else
            {
                string pathName = CmUserFileAccess.GetUserProfilesFolderPathName(info);
                this.CopyFileToFolder(fullPathName, pathName);
            }
            return true;
        }

        private void MoveToBackupFolder(string oldFile)
        {
            MoveFileToFolderIfExists(oldFile, this.BackupFilesFolder);
        }

        private void MoveToBackupFolder(IEnumerable<string> oldFiles)
        {
            foreach (var oldFile in oldFiles)
                MoveToBackupFolder(oldFile);
        }

        private void CopyToNfpFolder(string fullPathName)
        {
            CopyFileToFolder(fullPathName, CmUserFileAccess.NfpFolder);
        }

        private void CopyToNfpUserProfileFolder(string fullPathName)
        {
            CopyFileToFolder(fullPathName, CmUserFileAccess.NfpUserProfileFolder);
        }

        private void CopyUserAuditTrailFile(string fullPathName)
        {
            var folder = this.m_AuditTrailFolder;
            CopyFileToFolder(fullPathName, folder);
        }

        /// <summary>
        /// Update a single file of the official pre-SR1 file set
        /// </summary>
        /// <param name="fullPathName">The file name</param>
        /// <returns>Success</returns>
        private bool ReorganizeFile(string fullPathName)
        {
            // The exact file name, uppercased so matching ignores case, is checked first, and the
            // extension only if no name matched. A true result adds the file to m_OldFiles. For
            // example, "UserDB.exml" becomes "USERDB.EXML", which is skipped but counted as
            // handled; "notes.txt" matches nothing, returns false and stays in place.
            const bool success = true;
            const bool failed = false;

            // core data file: ignore
            // old global policies: ignore
            var fileName = Path.GetFileName(fullPathName).ToUpperInvariant();
            switch (fileName)
            {
                // XML instead of EXML
                case "USERDB.XML":
                // These XML files are not copied, but returning success still moves them to
                // backup.
                case "USERDB.XML.BAK":
                case "GLOBALPOLICIES.XML":
                case "GLOBALPOLICIES.XML.BAK":
                case "USERDBNFP.XML":
                case "USERDBNFP.XML.BAK":
                case "GLOBALPOLICIESNFP.XML":
                case "GLOBALPOLICIESNFP.XML.BAK":
                    return success;

                // EXML-NFP
                case "USERDBNFP.EXML":
                case "USERDBNFP.EXML.BAK":
                case "GLOBALPOLICIESNFP.EXML":
                case "GLOBALPOLICIESNFP.EXML.BAK":

                // EXML-NFP-PROFILE
                case "PROFILENFP.EXML":
                case "PROFILENFP.EXML.BAK":
                    // All NFP-related EXML files, including the NFP profile, fall through to one
                    // copy into the NFP folder.
                    CopyToNfpFolder(fullPathName);
                    return success;

                // binary package formats
                case "USERDB.EXML":
                // The user database is not copied; its content reaches the new layout only through
                // conversion and SaveAllOrgUnitData.
                case "USERDB.EXML.BAK":
                    // belongs to an org unit, ignore
                    return success;

                case "GLOBALPOLICIES.EXML":
                case "GLOBALPOLICIES.EXML.BAK":
                    // Global policies are copied unchanged into the new root folder.
                    this.CopyFileToFolder(fullPathName, this.RootFolder);
                    return success;
            }

            string extension = Path.GetExtension(fullPathName).ToUpperInvariant();
            switch (extension)
            {
                case ".USERAUDITTRAIL":
                    this.CopyUserAuditTrailFile(fullPathName);
                    return success;

                case ".CMUSERPROFILE":
                    // A profile name that cannot be parsed breaks out of the switch and ends as
                    // failed, so the file is left in the old folder.
                    if (CopyUserProfileFile(fullPathName))
                        return success;
                    break;
            }

            return failed;
        }

        /// <summary>
        /// Reorganize the old folder structure files to the new folder structure
        /// </summary>
        private void ReorganizeFiles()
        {
            // Each file returned for the old location goes through ReorganizeFile, and only the
            // files it reports as handled are kept for the backup move.
            var allOldFiles = CmUserFileAccess.FileAccessLayer.GetFilesOfDirectory(UserManagementFiles.LocationBefore72SR1);
            this.m_OldFiles = new List<string>();

            foreach (string fullPathName in allOldFiles)
            {
                if (this.ReorganizeFile(fullPathName))
                {
                    this.m_OldFiles.Add(fullPathName);
                }
            }
            // Update calls MoveOldFilesToBackupFolder with this list after the new data files are
            // written.
        }


        #endregion

        #region Update Placeholders

        protected override string ResolveReadmePlaceholder(string placeHolder)
        {
            // Placeholder matching ignores case; any other placeholder is resolved by the base
            // class.
            switch (placeHolder.ToUpperInvariant())
            {
                case @"CMUSERPATH:OLD":
                    return m_SourceRootFolder;
            }
            return base.ResolveReadmePlaceholder(placeHolder);
        }

        private void CreateReadmeFile()
        {
            this.CreateReadmeFile(UserManagementResources.UserManagementFileStructureUpdate_Readme);
        }

        #endregion



        #region Dectect Update scenario

        /// <summary>
        /// Returns true only when the old folder exists, neither the new core nor the NFP data file
        /// exists, and the old user database or its NFP variant is present. For example, an old
        /// folder that holds only profile files returns false.
        /// </summary>
        private bool DetectUpdateScenario()
        {
            var fileAccess = CmUserFileAccess.FileAccessLayer;

            // old CM user folder does not exist
            if (!fileAccess.DirectoryExists(UserManagementFiles.LocationBefore72SR1))
                return false;

            // new CM user folder is not empty, CM 7.2 SR1 is already updated or freshly installed at initial startup
            if (fileAccess.FileExists(CmUserFileAccess.CoreDataFilePathName))
                return false;
            if (fileAccess.FileExists(CmUserFileAccess.NfpDataFilePathName))
                return false;

            if (fileAccess.FileExists(UserManagementFiles.UserDb))
                return true;
            if (fileAccess.FileExists(UserManagementFiles.UserDbNfp))
                return true;

            return false;
        }

        /// <summary>
        /// The start message is logged before the base preparation runs. The mount map is created
        /// empty here, so if the old database fails to load it stays empty and every profile file
        /// is treated as ownerless.
        /// </summary>
        protected override void PrepareUpdate()
        {
            this.Log(UserManagementResources.UPGRADE72SR1_LOG_START);
            base.PrepareUpdate();

            this.m_SourceRootFolder = UserManagementFiles.LocationBefore72SR1;
            this.m_AuditTrailFolder = CmUserFileAccess.GetUserAuditTrailFolderPathName(new OrgUnitMountInfo());

            this.m_MountedOrgUnits = new Dictionary<Guid, OrgUnitMountInfo>();
        }

        /// <summary>
        /// Returns false when the layout does not call for an update and true after a complete run.
        /// Failures are logged and then rethrown to the caller.
        /// </summary>
        public bool Update()
        {
            if (!this.DetectUpdateScenario())
            {
                // ignore
                return false;
            }

            try
            {
                PrepareUpdate();

                // This must come before ReorganizeFiles, which needs m_OldData and the mounted org
                // units to place profile files.
                bool convertOldDb = this.LoadAndConvertOldUserDatabase();
                this.ReorganizeFiles();

                // New data files are written only when the old database loaded and was converted.
                if (convertOldDb)
                {
                    this.SaveAllOrgUnitData();
                    this.SaveNewCoreData();
                }

                this.CreateReadmeFile();
                // The old files are moved only after the new data files and the readme are
                // written.
                this.MoveOldFilesToBackupFolder();

                this.FlushLogBuffer(true);

                this.Log(UserManagementResources.UPGRADE_FINISHED);
                return true;
            }
            catch (Exception ex)
            {
                LogIgnoringErrors(UserManagementResources.UPGRADE_FAILED, ex);
                throw;
            }
        }

        private void MoveOldFilesToBackupFolder()
        {
            if (m_OldFiles != null)
                MoveToBackupFolder(m_OldFiles);
        }

        /// <summary>
        /// Returns false when the old database cannot be loaded, leaving m_NewData and the mount
        /// map untouched; otherwise it builds the new data and returns true.
        /// </summary>
        private bool LoadAndConvertOldUserDatabase()
        {
            m_OldData = new XmlCmUserModuleDataOld();
            if (m_OldData.Load() == false)
            {
                return false;
            }

            #region convert
            // read from XmlData

            m_NewData = new XmlModuleData();

            // org unit modules
            NewData.OrgUnitModules = null;
            // Clearing the map keeps mounts from an earlier conversion from being reused.
            m_MountedOrgUnits.Clear();

            // always mount the directory of the common org unit
            var commonOrgUnitInfo = new OrgUnitMountInfo();
            // The common org unit is mounted under the id of a default mount info, whether or not
            // the old data lists it.
            this.m_MountedOrgUnits[commonOrgUnitInfo.OrgUnit.Id] = commonOrgUnitInfo;
            this.NewData.AddOrgUnitModule(commonOrgUnitInfo);

            OrgUnitMountInfo info = commonOrgUnitInfo;
            if (m_OldData.OrgUnits != null)
            {
                foreach (var orgUnit in m_OldData.OrgUnits)
                {
                    // An old org unit flagged as common reuses the common mount. Any other unit
                    // gets a directory name from CmUserFileAccess, and its folder, audit trail
                    // folder and profiles folder are created before it is mapped.
                    info = commonOrgUnitInfo;
                    if (orgUnit.IsCommonOrgUnit == false)
                    {
                        var directoryName = CmUserFileAccess.GetFreeDirectoryNameFor(orgUnit);
                        info = new OrgUnitMountInfo(orgUnit, directoryName);
                        this.CreateDirectory(GetOrgUnitFolder(info));
                        this.CreateDirectory(CmUserFileAccess.GetUserAuditTrailFolderPathName(info));
                        this.CreateDirectory(CmUserFileAccess.GetUserProfilesFolderPathName(info));
                        m_MountedOrgUnits[orgUnit.Id] = info;
                    }
                    this.NewData.AddOrgUnitModule(info);
                }
            }

            // policies
            if (m_OldData.Policies != null)
            {
                // Old policies are merged into the policies of the common org unit.
                NewData.MergeUserDatabasePolicies(OrgUnit.CommonOrgUnit.Id, new UserDatabasePolicies(m_OldData.Policies.ToPoliciesSet()));
            }

            // users
            {
                // Every old user becomes a FullUserData. Users is set to an empty list when the
                // old user list is null, so it is never null after conversion.
                var users = new List<FullUserData>();
                if (m_OldData.UserList != null)
                {
                    foreach (UserData user in m_OldData.UserList)
                    {
                        FullUserData fullUser = this.MakeFullUserFrom(m_OldData, user);
                        users.Add(fullUser);
                    }
                }
                NewData.Users = users;

                // access groups and roles
                NewData.AccessGroups = m_OldData.AccessGroups;
                // Access groups and roles are taken over from the old data as they are, without
                // conversion.
                NewData.Roles = m_OldData.Roles;
            }
            #endregion

            return true;
        }

        #endregion

    }
    #endregion
}
