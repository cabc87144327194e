/*
 * Maps each kind of user management data (core data, org unit databases, global policies, tags,
 * privileged actions, user profiles, audit trails and their NFP cache copies) to a file path under
 * one root folder in the common application data folder, and reads and writes those files. Two
 * storage formats are supported: XML built by CmDataWriter/CmDataReader and optionally encrypted
 * through LicenseUtilities, and protobuf bytes encrypted with Rijndael in CBC mode. Every
 * existence check, read, write, move and delete goes through the shared static FileAccessLayer, so
 * replacing it redirects all of them. Writes go to a .tmp file first, then the current file
 * becomes .bak, then .tmp takes its place. Reads try the main file, then .tmp, then .bak.
 */
using System;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using System.Xml;

using log4net;

using Mivotor.Chromeleon.Common.LicenseManagement;
using Mivotor.Chromeleon.Common.UserManagement.Data;
using Mivotor.Common.Serialization;
using Mivotor.Common.Serialization.ProtoBuf;

namespace Mivotor.Chromeleon.Common.UserManagement.FileAccess
{
	#region CmUserFileAccess

	/// <summary>
	/// Provides the file locations and the read / write access for the user management data.
	/// </summary>
	public static class CmUserFileAccess
	{
		/// <summary>
		/// Backing store for FileAccessLayer. It stays null until the first get or set, and every
		/// method in this class reads the property at call time, so a replacement layer applies to
		/// all later path checks, reads and writes.
		/// </summary>
		private static ICmUserFileAccessLayer m_FileAccessLayer;

		/// <summary>
		/// Gets or sets the file access layer which is used for all file accesses by this
		/// object model.
		/// </summary>
		/// <remarks>
		/// The default value for FileAccessLayer accesses the file system directly.
		/// </remarks>
		public static ICmUserFileAccessLayer FileAccessLayer
		{
			get
			{
				// Lazy default. Assigning null through the setter makes the next get create a
				// fresh direct file system layer instead of returning null.
				if (m_FileAccessLayer == null)
				{
					m_FileAccessLayer = new DirectFileSystemFileAccessLayer();
				}

				return m_FileAccessLayer;
			}

			set
			{
				m_FileAccessLayer = value;
			}
		}

		private static readonly ILog s_Log = LogManager.GetLogger(typeof(CmUserFileAccess));

		#region Escaping / Unescaping of names

		/// <summary>
		/// Escapes an arbitrary string that isn't known in advance (as opposed to EscapePath).
		/// Do not use for paths, use EscapePath in this case.
		/// Note: Do not escape absolute paths but separately escape its elements!
		/// </summary>
		/// <param name="name">The name string to be escaped.</param>
		/// <returns></returns>
		private static string EscapeName(string name)
		{
			// Null and empty both give an empty result. In BuildProfileFilenameBase a missing
			// domain therefore produces a name that starts with the '_' separator, for example
			// "_bob".
			if (string.IsNullOrEmpty(name))
			{
				return string.Empty;
			}

			var builder = new StringBuilder();

			// Each character is mapped on its own, and every special character becomes '#' plus
			// one code letter. Example: "a.b_c" becomes "a#Db#Uc". Because '_' is always encoded,
			// the one '_' that BuildProfileFilenameBase puts between domain and user is the only
			// one in the file name, and ParseProfileFileName depends on that when it splits.
			foreach (char input in name)
			{
				switch (input)
				{
					case '\\':
						builder.Append("#B");
						break;

					case '/':
						builder.Append("#F");
						break;

					// Dots are encoded so Path.GetFileNameWithoutExtension in ParseProfileFileName
					// strips only the real extension and never cuts into a user or domain name.
					case '.':
						builder.Append("#D");
						break;

					case '*':
						builder.Append("#A");
						break;

					// The marker character is doubled so UnescapeName can tell a literal '#' from
					// the start of a code.
					case '#':
						builder.Append("##");
						break;

					case '_':
						builder.Append("#U");
						break;

					case '?':
						builder.Append("#M");
						break;

					case '<':
						builder.Append("#L");
						break;

					case '>':
						builder.Append("#G");
						break;

					case '|':
						builder.Append("#P");
						break;

					case ':':
						builder.Append("#C");
						break;

					case '"':
						builder.Append("#Q");
						break;

					// Letters, digits, spaces and every other character not listed above pass
					// through unchanged.
					default:
						builder.Append(input);
						break;
				}
			}

			return builder.ToString();
		}

		/// <summary>
		/// Unescapes an escaped string of names.
		/// </summary>
		/// <param name="escapedName">The name string to unescape.</param>
		/// <returns></returns>
		private static string UnescapeName(string escapedName)
		{
			if (string.IsNullOrEmpty(escapedName))
			{
				return string.Empty;
			}

			var builder = new StringBuilder();

			// True while the previous character was a '#' that has not yet been paired with its
			// code character.
			bool escaped = false;

			foreach (char input in escapedName)
			{
				if (escaped)
				{
					// Inverse of the table in EscapeName: the character after '#' selects the
					// original character. Example: "LAB#Uone" gives "LAB_one".
					switch (input)
					{
						case '#':
							builder.Append('#');
							break;

						case 'B':
							builder.Append('\\');
							break;

						case 'F':
							builder.Append('/');
							break;

						case 'D':
							builder.Append('.');
							break;

						case 'A':
							builder.Append('*');
							break;

						case 'U':
							builder.Append('_');
							break;

						case 'M':
							builder.Append('?');
							break;

						case 'L':
							builder.Append('<');
							break;

						case 'G':
							builder.Append('>');
							break;

						case 'P':
							builder.Append('|');
							break;

						case 'C':
							builder.Append(':');
							break;

						case 'Q':
							builder.Append('"');
							break;

						// An unknown code is kept literally, so "#Z" stays "#Z" rather than being
						// dropped.
						default:
							builder.Append('#');
							builder.Append(input);
							break;
					}

					// Only the single character after '#' belongs to the code, so the state
					// returns to normal after it.
					escaped = false;
				}
				else if (input == '#')
				{
					escaped = true;
				}
				else
				{
					builder.Append(input);
				}
			}

			return builder.ToString();
		}

		#endregion

		#region Related Names

		/// <summary>
		/// File and folder extensions used when building names. PROFILE_EXTENSION and
		/// USER_AUDIT_TRAIL_EXTENSION follow a '.', and ORGUNIT_FOLDER_EXTENSION also serves as the
		/// fallback name in GetFreeDirectoryNameFor.
		/// </summary>
		public const string USER_AUDIT_TRAIL_EXTENSION = "UserAuditTrail";
		public const string PROFILE_EXTENSION = "CmUserProfile";
		public const string ORGUNIT_FOLDER_EXTENSION = "OrgUnit";

		/// <summary>
		/// Provides the user management root folder name, typically this is
		/// "C:\ProgramData\Mivotor\Torrerix\UserManagement". This is the
		/// current implementation for file names used with 7.2 SR1 and above.
		/// </summary>
		public static string UserManagementRootFolder
		{
			get
			{
				// The path is resolved from CommonApplicationData on the first read and cached for
				// the rest of the process. Every path property and method below builds on it.
				if (m_RootFolder == null)
				{
					m_RootFolder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), @"Mivotor\Torrerix\UserManagement");
				}

				return m_RootFolder;
			}
		}
		private static string m_RootFolder;

		/// <summary>
		/// Provides the old user management root folder name, typically this is
		/// "C:\ProgramData\Mivotor\Torrerix". This
		/// implementation was used for file names up to 7.2 RC3.
		/// Use this folder only to convert all UM files for those user which were create
		/// before 7.2 SR1.
		/// </summary>
		public static string UserManagementRootFolderBefore72SR1
		{
			get
			{
				// Resolved and cached like UserManagementRootFolder, but one level higher, so it
				// is the parent folder of the current root.
				if (m_RootFolderBefore72SR1 == null)
				{
					m_RootFolderBefore72SR1 = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), @"Mivotor\Torrerix");
				}

				return m_RootFolderBefore72SR1;
			}
		}
		private static string m_RootFolderBefore72SR1;

		/// <summary>
		/// Gets the path name of the core user management data file.
		/// </summary>
		public static string CoreDataFilePathName
		{
			get
			{
				// Encrypted XML form of the core data, read by ReadCoreData and written by
				// WriteCoreData.
				return Path.Combine(UserManagementRootFolder, "UserManagement.exml");
			}
		}

		public static string CoreDataFilePathNameBinary
		{
			get
			{
				// Binary form of the core data in the same root folder, used by ReadCoreDataBinary
				// and WriteCoreDataBinary.
				return Path.Combine(UserManagementRootFolder, "UserManagement.CmUser");
			}
		}

		public static string UserManagementDataFilePathNameBinary
		{
			get
			{
				return Path.Combine(UserManagementRootFolder, "UserManagementData.CmUser");
			}
		}

		public static string GlobalPoliciesFilePathName(OrgUnitMountInfo orgUnitMountInfo)
		{
			// All per-org-unit files are placed in the folder from GetOrgUnitFolderPathName. A
			// mount info without a DirectoryName resolves to the root itself, so its files sit
			// beside the core data files.
			string orgUnitFolder = GetOrgUnitFolderPathName(orgUnitMountInfo);
			return Path.Combine(orgUnitFolder, "GlobalPolicies.exml");
		}

		public static string GlobalPoliciesFilePathNameBinary(OrgUnitMountInfo orgUnitMountInfo)
		{
			string orgUnitFolder = GetOrgUnitFolderPathName(orgUnitMountInfo);
			return Path.Combine(orgUnitFolder, "GlobalPolicies.CmUser");
		}

		public static string GetTagDataFilePathName(OrgUnitMountInfo orgUnitMountInfo)
		{
			string orgUnitFolder = GetOrgUnitFolderPathName(orgUnitMountInfo);
			// The same file name is used under NfpFolder by TagsNfpDataFilePathName; only the
			// folder tells the two apart.
			return Path.Combine(orgUnitFolder, "Tags.CmUser");
		}

		public static string GetPrivilegedActionsFilePathName(OrgUnitMountInfo orgUnitMountInfo)
		{
			string orgUnitFolder = GetOrgUnitFolderPathName(orgUnitMountInfo);
			return Path.Combine(orgUnitFolder, "PrivilegedActions.CmUser");
		}

		/// <summary>
		/// Gets the path name of the user management NFP data folder.
		/// The folder is located beneath <see cref="UserManagementRootFolder"/>.
		/// </summary>
		public static string NfpFolder
		{
			get
			{
				// Cache folder directly below the root. All NFP properties below place their files
				// here rather than in an org unit folder.
				return Path.Combine(UserManagementRootFolder, "Cache");
			}
		}

		public static string NfpDataFilePathName
		{
			get
			{
				return Path.Combine(NfpFolder, "UserDbNfp.exml");
			}
		}

		public static string NfpDataFilePathNameBinary
		{
			get
			{
				return Path.Combine(NfpFolder, "UserDbNfp.CmUser");
			}
		}

		public static string NfpProfileUploadCacheFilePathName
		{
			get
			{
				return Path.Combine(NfpFolder, "ProfileNfp.exml");
			}
		}

		public static string GlobalPoliciesNfpDataFilePathName
		{
			get
			{
				return Path.Combine(NfpFolder, "GlobalPoliciesNfp.exml");
			}
		}

		public static string GlobalPoliciesNfpDataFilePathNameBinary
		{
			get
			{
				return Path.Combine(NfpFolder, "GlobalPoliciesNfp.CmUser");
			}
		}

		public static string TagsNfpDataFilePathName
		{
			get
			{
				// Shares its file name with GetTagDataFilePathName but lives in the cache folder.
				return Path.Combine(NfpFolder, "Tags.CmUser");
			}
		}

		public static string PrivilegedActionsNfpDataFilePathName
		{
			get
			{
				return Path.Combine(NfpFolder, "PrivilegedActions.CmUser");
			}
		}

		/// <summary>
		/// Gets the path name of the file containing the Audit Trail entries that have been sent to the NFP location.
		/// The file is located beneath <see cref="NfpFolder"/>.
		/// </summary>
		public static string AuditTrailUploadNfpDataFilePathName
		{
			get
			{
				return Path.Combine(NfpFolder, "AuditTrailNFP.CmUser");
			}
		}

		/// <summary>
		/// Gets the path name of the file containing the Notifications that have been sent to the NFP location.
		/// The file is located beneath <see cref="NfpFolder"/>.
		/// </summary>
		public static string NotificationUploadNfpDataFilePathName
		{
			get
			{
				return Path.Combine(NfpFolder, "NotificationNFP.CmUser");
			}
		}

		/// <summary>
		/// Gets the local folder (that is, below the <see cref="UserManagementRootFolder"/>) containing the user's Audit Trail files.
		/// </summary>
		public static string LocalUserAuditTrailFolderPathName
		{
			get
			{
				// Per-org-unit subfolders are added below this one by
				// GetLocalUserAuditTrailFolderPathName.
				return Path.Combine(UserManagementRootFolder, "Local Audit Trail");
			}
		}

		/// <summary>
		/// Creates a data folder name for an OrgUnit that is based on the unit's name and does not already exist.
		/// </summary>
		/// <param name="unit">The OrgUnit for which to create the data folder name.</param>
		/// <returns></returns>
		public static string GetFreeDirectoryNameFor(OrgUnit unit)
		{
			if (unit == null)
			{
				throw new ArgumentNullException("unit");
			}

			string escapedName = string.Empty;

			if (!string.IsNullOrEmpty(unit.Name))
			{
				// Forbidden characters are removed, not escaped as EscapeName would do, so the
				// result can't be turned back into the unit name. '.' and '_' are kept.
				const string forbiddenChars = @"#\/*?<>|:""";

				foreach (char theChar in unit.Name)
				{
					if (!forbiddenChars.Contains(theChar))
					{
						escapedName += theChar;
					}
				}
			}

			// A null or empty name, or one made only of forbidden characters, falls back to the
			// extension word, which gives "OrgUnit.OrgUnit".
			if (string.IsNullOrEmpty(escapedName))
			{
				escapedName = ORGUNIT_FOLDER_EXTENSION;
			}

			// Only the bare directory name is returned, but whether it is free is checked against
			// full paths under the root.
			string basePath = UserManagementRootFolder;
			string directoryName = escapedName + '.' + ORGUNIT_FOLDER_EXTENSION;
			string testPath = Path.Combine(basePath, directoryName);

			// Counter for suffixes. Example: name "Lab/1" becomes "Lab1". If "Lab1.OrgUnit"
			// exists, "Lab1.1.OrgUnit" is tried next, then "Lab1.2.OrgUnit", until a name is free.
			// Nothing is created here, so the name is free only at the moment of the check.
			int i = 1;
			while (FileAccessLayer.DirectoryExists(testPath))
			{
				directoryName = escapedName + '.' + i.ToString(CultureInfo.InvariantCulture) + '.' + ORGUNIT_FOLDER_EXTENSION;
				testPath = Path.Combine(basePath, directoryName);
				i++;
			}

			return directoryName;
		}

		/// <summary>
		/// Gets the folder path name of an OrgUnit.
		/// </summary>
		/// <param name="orgUnitMountInfo">The mount info of the OrgUnit.</param>
		public static string GetOrgUnitFolderPathName(OrgUnitMountInfo orgUnitMountInfo)
		{
			if (orgUnitMountInfo == null)
			{
				throw new ArgumentNullException("orgUnitMountInfo");
			}
			else if (orgUnitMountInfo == null)
			{
				throw new ArgumentException("Field orgUnitMountInfo.OrgUnit must not be null.");
			}

			// An empty DirectoryName denotes an org unit whose files sit directly in the root,
			// beside the core data files.
			if (string.IsNullOrEmpty(orgUnitMountInfo.DirectoryName))
			{
				return UserManagementRootFolder;
			}

			if (string.IsNullOrEmpty(orgUnitMountInfo.DirectoryName))
			{
				throw new ArgumentException("OrgUnit " + orgUnitMountInfo.OrgUnit + " has no save directory.");
			}

			// DirectoryName is treated as relative to the root. By Path.Combine's rules, an
			// absolute value would replace the root entirely.
			return Path.Combine(UserManagementRootFolder, orgUnitMountInfo.DirectoryName);
		}

		private static string GetOrgUnitSubfolderPathName(OrgUnitMountInfo orgUnitMountInfo, string subFolder)
		{
			// With no subfolder the org unit folder itself is returned, so callers can pass an
			// empty name to get the base folder.
			if (string.IsNullOrEmpty(subFolder))
			{
				return GetOrgUnitFolderPathName(orgUnitMountInfo);
			}

			return Path.Combine(GetOrgUnitFolderPathName(orgUnitMountInfo), subFolder);
		}

		/// <summary>
		/// Gets the file name of the user database for a specific org unit.
		/// </summary>
		/// <param name="orgUnitMountInfo">The mount info of the OrgUnit.</param>
		/// <returns></returns>
		public static string GetUserDatabaseFilePathName(OrgUnitMountInfo orgUnitMountInfo)
		{
			if (orgUnitMountInfo == null)
			{
				throw new ArgumentNullException("orgUnitMountInfo");
			}

			// Encrypted XML user database of the org unit, read by ReadOrgUnitData and written by
			// WriteOrgUnitData.
			return Path.Combine(GetOrgUnitFolderPathName(orgUnitMountInfo), "UserDatabase.exml");
		}

		/// <summary>
		/// Gets the file name of the binary user database for a specific org unit.
		/// </summary>
		/// <param name="orgUnitMountInfo">The mount info of the OrgUnit.</param>
		/// <returns></returns>
		public static string GetUserDatabaseFilePathNameBinary(OrgUnitMountInfo orgUnitMountInfo)
		{
			if (orgUnitMountInfo == null)
			{
				throw new ArgumentNullException("orgUnitMountInfo");
			}

			// Binary counterpart of the XML database, in the same folder.
			return Path.Combine(GetOrgUnitFolderPathName(orgUnitMountInfo), "UserDatabase.CmUser");
		}

		/// <summary>
		/// Gets the file name of the user extension data for a specific org unit.
		/// </summary>
		/// <param name="orgUnitMountInfo">The mount info of the OrgUnit.</param>
		/// <returns></returns>
		public static string GetUserExtensionDataFilePathNameBinary(OrgUnitMountInfo orgUnitMountInfo)
		{
			if (orgUnitMountInfo == null)
			{
				throw new ArgumentNullException("orgUnitMountInfo");
			}

			// Extension data is kept in its own binary file next to the user database.
			return Path.Combine(GetOrgUnitFolderPathName(orgUnitMountInfo), "UserExtensionData.CmUser");
		}

		/// <summary>
		/// Gets the file name of the user database for a specific org unit.
		/// </summary>
		/// <param name="directoryName">The directory name in the file structure of the user management files, may be null or empty.</param>
		/// <returns></returns>
		public static string GetUserDatabaseFilePathName(string directoryName)
		{
			// Builds the same path as the OrgUnitMountInfo overload for callers that only hold the
			// directory name. A null or empty name resolves to the root folder.
			string orgUnitFolderPath = UserManagementRootFolder;
			if (!string.IsNullOrEmpty(directoryName))
			{
				orgUnitFolderPath = Path.Combine(orgUnitFolderPath, directoryName);
			}

			return Path.Combine(orgUnitFolderPath, "UserDatabase.exml");
		}

		#region UserProfile

		private static string BuildProfileFilenameBase(UserProfileId profileId)
		{
			if (profileId == null)
			{
				throw new ArgumentNullException("profileId");
			}

			// Two naming schemes exist. A profile identified by user id uses the Guid in "D"
			// format (hyphenated hex digits), and ParseProfileFileName tries that format first.
			if (profileId.IdentifyByUserId)
			{
				return profileId.UserId.ToString("D");
			}
			else
			{
				// Domain and user name are escaped separately, and the literal '_' joins them.
				// Example: domain "LAB" and user "j.doe" give "LAB_j#Ddoe".
				return EscapeName(profileId.UserDomain) + "_" + EscapeName(profileId.UserName);
			}
		}

		/// <summary>
		/// Gets the path of the physical folder for user profiles, subordinated to <see cref="UserManagementRootFolder"/> and <see cref="NfpFolder"/>.
		/// </summary>
		public static string NfpUserProfileFolder
		{
			get
			{
				// NFP profiles of all org units share this single folder, so their names must be
				// unique across org units.
				return Path.Combine(NfpFolder, "User Profiles");
			}
		}

		/// <summary>
		/// Gets the path of the physical folder for user profiles for an inst OrgUnit, subordinated to the folder for a specific OrgUnit.
		/// </summary>
		/// <param name="orgUnitMountInfo">The mount info of the inst OrgUnit</param>
		/// <returns></returns>
		public static string GetUserProfilesFolderPathName(OrgUnitMountInfo orgUnitMountInfo)
		{
			// Each org unit has its own "User Profiles" subfolder. InitializeNewOrgUnitFolder
			// creates it.
			return GetOrgUnitSubfolderPathName(orgUnitMountInfo, "User Profiles");
		}

		/// <summary>
		/// Gets the file path name of a user profile.
		/// </summary>
		/// <param name="orgUnitMountInfo">The inst OrgUnit to which the profile belongs.</param>
		/// <param name="profileId">The id of the user whose profile file path name is to be retrieved.</param>
		public static string GetUserProfileFilePathName(OrgUnitMountInfo orgUnitMountInfo, UserProfileId profileId)
		{
			// Example: "LAB_j#Ddoe.CmUserProfile" inside the org unit's profile folder.
			string fileNameBase = BuildProfileFilenameBase(profileId) + '.' + PROFILE_EXTENSION;

			return Path.Combine(GetUserProfilesFolderPathName(orgUnitMountInfo), fileNameBase);
		}

		/// <summary>
		/// Gets the file name of a corporate profile.
		/// </summary>
		/// <param name="profileId">The id of the corporate user profile.</param>
		public static string GetUserProfileNFPLocation(UserProfileId profileId)
		{
			// The "_NFP" suffix goes before the extension, for example
			// "LAB_j#Ddoe_NFP.CmUserProfile". ParseProfileFileName strips it again and reports it
			// through isNfpProfile.
			string fileNameBase = BuildProfileFilenameBase(profileId) + "_NFP." + PROFILE_EXTENSION;

			return Path.Combine(NfpUserProfileFolder, fileNameBase);
		}

		/// <summary>
		/// Parses the file name of a profile to get the user id.
		/// </summary>
		/// <param name="fileName">The file name to parse.</param>
		public static UserProfileId ParseProfileFileName(string fileName)
		{
			bool isNfp;
			// Convenience overload for callers that don't need to know whether the file was an NFP
			// profile.
			return ParseProfileFileName(fileName, out isNfp);
		}

		/// <summary>
		/// Parses the file name of a profile to get the user id.
		/// </summary>
		/// <param name="fileName">The file name to parse.</param>
		/// <param name="isNfpProfile">Identifies if the parsed file is a profile stored in the user's private folder or if it is a NFP profile</param>
		public static UserProfileId ParseProfileFileName(string fileName, out bool isNfpProfile)
		{
			if (fileName == null)
			{
				throw new ArgumentNullException("fileName");
			}

			// Only the last extension is removed, and directory parts are dropped, so both full
			// paths and bare file names are accepted.
			string shortName = Path.GetFileNameWithoutExtension(fileName);
			// Find out if this file is for a NFP user.  If shortName is based on the
			// NFP gid it can be parsed directly to a Guid.  When NFP file names are
			// written by newer releases it is no longer the NFP gid but the Guid
			// of the corresponding private profile, so we need the additional ending!
			isNfpProfile = shortName.EndsWith("_NFP", StringComparison.InvariantCultureIgnoreCase);
			// remove the _NFP first!
			if (isNfpProfile)
			{
				// cut off the "_NFP" before  parsing the Guid
				shortName = shortName.Substring(0, shortName.Length - 4);
			}

			Guid userId;

			// Try to parse it as a direct user id
			try
			{
				// Anything that isn't a Guid string, such as "LAB_j#Ddoe", throws FormatException
				// and continues with the domain/user scheme.
				userId = new Guid(shortName);
			}
			catch (FormatException)
			{
				userId = Guid.Empty;
			}

			if (userId != Guid.Empty)
			{
				return new UserProfileId(userId);
			}

			// Try to parse it as a domain / user name.
			string[] fields = shortName.Split('_');

			// Escaped names never contain '_', so a file written by BuildProfileFilenameBase
			// always splits into exactly two fields. Any other count means the file doesn't follow
			// either scheme, and null is returned instead of an exception.
			if (fields.Length != 2)
			{
				return null;
			}

			// Example: "LAB_j#Ddoe" splits into "LAB" and "j#Ddoe", which gives domain "LAB" and
			// user "j.doe". "_bob" gives an empty domain.
			string domain = UnescapeName(fields[0]);
			string userName = UnescapeName(fields[1]);

			return new UserProfileId(domain, userName);
		}

		#endregion /UserProfile

		#region User Audit Trail

		/// <summary>
		/// Gets the folder path name of the user's audit trail.
		/// </summary>
		/// <param name="orgUnitMountInfo">The inst OrgUnit to which the profile belongs.</param>
		public static string GetUserAuditTrailFolderPathName(OrgUnitMountInfo orgUnitMountInfo)
		{
			// Audit trail files of an org unit sit in its "Audit Trail" subfolder, which
			// InitializeNewOrgUnitFolder creates.
			return GetOrgUnitSubfolderPathName(orgUnitMountInfo, "Audit Trail");
		}

		/// <summary>
		/// Gets the file path name of a user audit trail file.
		/// </summary>
		/// <param name="orgUnitMountInfo">The OrgUnit to which the audit trail belongs.</param>
		/// <param name="month">The month.</param>
		/// <param name="year">The year.</param>
		public static string GetUserAuditTrailFilePathName(OrgUnitMountInfo orgUnitMountInfo, int month, int year)
		{
			// Build the basic file name
			string fileNameBase = string.Format(CultureInfo.InvariantCulture, "{0:0000}_{1:00}.{2}", year, month, USER_AUDIT_TRAIL_EXTENSION);

			// The name is a zero-padded four-digit year, '_', a two-digit month and the extension,
			// so files sort by time when sorted by name. Month and year are not range-checked.
			return Path.Combine(GetUserAuditTrailFolderPathName(orgUnitMountInfo), fileNameBase);
		}

		/// <summary>
		/// Gets the path name of the user audit trail folder for a specific OrgUnit and for the current user.
		/// </summary>
		/// <param name="orgUnitId">The id of the OrgUnit for which to retrieve the user audit trail folder path.</param>
		public static string GetLocalUserAuditTrailFolderPathName(Guid orgUnitId)
		{
			// Guid.ToString() without a format uses "D", giving one hyphenated subfolder per org
			// unit below the local audit trail folder.
			return Path.Combine(LocalUserAuditTrailFolderPathName, orgUnitId.ToString());
		}

		#endregion // Audit trail

		#endregion // Related Path

		#region Reading / Writing

		#region Reading / Writing Unencrypted / Encrypted XML

		private static void TryReadObjectFromFile(object obj, string nodename, string filename, bool encrypted)
		{
			// Helper for ReadObjectFromFile. It loads the document, optionally decrypts it, and
			// fills obj from the named node. Any exception goes to the caller, which then tries
			// the next candidate file.
			s_Log.Debug(string.Format("TryReadObjectFromFile \"{0}\"", filename));

			var sw = Stopwatch.StartNew();
			var xmlDoc = FileAccessLayer.ReadXmlFile(filename);
			// Timings are cumulative stopwatch readings. Each phase is the difference to the
			// previous reading.
			long tLoad = sw.ElapsedMilliseconds;

			long tDecrypt = 0;
			if (encrypted)
			{
				// Called for its effect on xmlDoc. Unlike EncryptDocument in WriteObjectToFile, no
				// returned document is assigned, and the reader below uses the same xmlDoc
				// instance.
				LicenseUtilities.DecryptDocument(xmlDoc);
				tDecrypt = sw.ElapsedMilliseconds - tLoad;
			}

			var reader = new CmDataReader(xmlDoc, null);
			reader.Source.ReadObject(nodename, obj, true);
			long tLoadAll = sw.ElapsedMilliseconds;
			// Example: total 50 ms, load 10 ms and decrypt 15 ms give a deserialize time of 25 ms.
			// When not encrypted, tDecrypt stays 0.
			long tDeserialize = tLoadAll - tLoad - tDecrypt;
			s_Log.Debug(string.Format("Read document in {0}ms (load:{1}ms, decrypt:{2}ms, deserialize:{3}ms)",
				tLoadAll, tLoad, tDecrypt, tDeserialize));
		}

		/// <summary>
		/// Reads an entity from an encrypted XmlDocument.
		/// </summary>
		/// <param name="obj">The entity to read</param>
		/// <param name="nodename">The name of the node of the entity</param>
		/// <param name="filename">The filename</param>
		/// <param name="encrypted">Flag indicating if xml file should be HACI encrypted</param>
		/// <returns>true of the XmlDocument could be loaded, false if it didnt exist.</returns>
		public static bool ReadObjectFromFile(object obj, string nodename, string filename, bool encrypted)
		{
			if (obj == null)
			{
				throw new ArgumentNullException("obj");
			}
			else if (nodename == null)
			{
				throw new ArgumentNullException("nodename");
			}
			else if (nodename.Length < 1)
			{
				throw new ArgumentException("Parameter nodename must not be empty.");
			}
			else if (nodename == null)
			{
				throw new ArgumentNullException("filename");
			}
			else if (nodename.Length < 1)
			{
				throw new ArgumentException("Parameter filename must not be empty.");
			}

			// Holds the first failure only. Later failures on .tmp or .bak don't replace it, so
			// the caller sees why the main file failed.
			Exception exception = null;
			try
			{
				// A missing main file is not an error. It just moves on to the .tmp and .bak
				// candidates below.
				if (FileAccessLayer.FileExists(filename))
				{
					TryReadObjectFromFile(obj, nodename, filename, encrypted);
					return true;
				}
			}
			catch (Exception ex)
			{
				exception = ex;
			}

			// A .tmp file remains when WriteObjectToFile stopped after writing the new data but
			// before the final move, so it is the newest complete candidate. Each attempt reads
			// into the same obj instance.
			string tmpFilename = filename + ".tmp";
			if (FileAccessLayer.FileExists(tmpFilename))
			{
				try
				{
					TryReadObjectFromFile(obj, nodename, tmpFilename, encrypted);
					return true;
				}
				catch (Exception ex)
				{
					if (exception == null)
					{
						exception = ex;
					}
				}
			}

			// The .bak file holds the version that was current before the last completed write.
			string bakFilename = filename + ".bak";
			if (FileAccessLayer.FileExists(bakFilename))
			{
				try
				{
					TryReadObjectFromFile(obj, nodename, bakFilename, encrypted);
					return true;
				}
				catch (Exception ex)
				{
					if (exception == null)
					{
						exception = ex;
					}
				}
			}

			// False only when none of the three files exists. If any file existed but every read
			// failed, the first failure is thrown. A successful later candidate hides an earlier
			// failure.
			if (exception == null)
			{
				return false;
			}
			else
			{
				throw exception;
			}
		}

		/// <summary>
		/// Writes an entity to an optionally encrypted XmlDocument.
		/// </summary>
		/// <param name="obj">The entity to write</param>
		/// <param name="nodename">The name of the node of the entity</param>
		/// <param name="filename">The filename</param>
		/// <param name="encrypted">Flag indicating if xml file should be encrypted</param>
		public static void WriteObjectToFile(object obj, string nodename, string filename, bool encrypted)
		{
			if (obj == null)
			{
				throw new ArgumentNullException("obj");
			}
			else if (nodename == null)
			{
				throw new ArgumentNullException("nodename");
			}
			else if (nodename.Length < 1)
			{
				throw new ArgumentException("Parameter nodename must not be empty.");
			}
			else if (filename == null)
			{
				throw new ArgumentNullException("filename");
			}
			else if (filename.Length < 1)
			{
				throw new ArgumentException("Parameter filename must not be empty.");
			}

			// Serialize
			CmDataWriter writer = new CmDataWriter();
			// The object is serialized under nodename, and ReadObjectFromFile must be given the
			// same name to find it again.
			writer.Target.WriteObject(nodename, obj);
			var xmlDoc = writer.XmlDocument;

			// Maybe encrypt
			if (encrypted)
			{
				// EncryptDocument returns a new document, which replaces the plain one before
				// anything is written.
				xmlDoc = LicenseUtilities.EncryptDocument(xmlDoc);
			}

			string parentdir = Path.GetDirectoryName(filename);
			// Creates the parent folder on first save, for example for a new org unit folder or
			// the cache folder.
			FileAccessLayer.CreateDirectoryIfNotExists(parentdir);

			/* Keep the old file to allow restoring the old settings if something 
			 * went wrong while saving the new file!
			 * Furthermore use a temporary filename first to prepare a completly 
			 * complete new file before deleting the previous one
			 */

			string filenameBak = filename + ".bak";
			// Order matters. The new content is written completely to .tmp before the existing
			// files are touched, so a failure while writing leaves the current file and its backup
			// intact. If the process stops after the current file has become .bak but before .tmp
			// is moved, ReadObjectFromFile still finds .tmp first and then .bak.
			string filenameTmp = filename + ".tmp";

			// Write first into the new file
			FileAccessLayer.WriteXmlFile(filenameTmp, xmlDoc);

			// Now we can delete the old backup
			if (FileAccessLayer.FileExists(filenameBak))
			{
				// Only one generation of backup is kept, so the old backup is deleted before the
				// current file takes its place.
				FileAccessLayer.DeleteFile(filenameBak);
			}

			// On the first save there is no current file, so no backup is made and only the .tmp
			// move happens.
			if (FileAccessLayer.FileExists(filename))
			{
				// keep the previous file as backup
				FileAccessLayer.MoveFile(filename, filenameBak);
			}

			// replace the old file by the new one
			FileAccessLayer.MoveFile(filenameTmp, filename);
		}

		/// <summary>
		/// Thin wrapper that always encrypts. All XML entities in this class are saved through it.
		/// </summary>
		private static void SaveObjectAsEncryptedXml(object obj, string name, string fileName)
		{
			// serialize & encrypt
			WriteObjectToFile(obj, name, fileName, true);
		}

		/// <summary>
		/// Counterpart of SaveObjectAsEncryptedXml. It returns false when none of the main, .tmp or
		/// .bak files exists.
		/// </summary>
		private static bool ReadObjectFromEncryptedXml(object obj, string name, string fileName)
		{
			// load and decrypt
			return ReadObjectFromFile(obj, name, fileName, true);
		}

		#endregion // Reading / Writing Unencrypted / Encrypted nXML

		#region Reading / Writing / Binary

		// *************************
		// Fallback algorithm for decrypting binary data.
		// *************************
		private static SymmetricAlgorithm GetDecryptionTarget()
		{
			// A new algorithm instance is created per call and disposed by the callers' using
			// blocks. A 256-bit key and 128-bit block size require Key and IV byte arrays of 32
			// and 16 bytes, and ASCII gives one byte per character.
			var algorithm = new RijndaelManaged();
			algorithm.Padding = PaddingMode.PKCS7;
			algorithm.Mode = CipherMode.CBC;
			algorithm.KeySize = 256;
			algorithm.BlockSize = 128;

			byte[] key = Encoding.ASCII.GetBytes("KEY-PLACEHOLDER-0123456789ABCDEF");
			byte[] iv = Encoding.ASCII.GetBytes("IV-PLACEHOLDER-0");

			algorithm.Key = key;
			algorithm.IV = iv;

			return algorithm;
		}

		// *************************
		// CryptoStreamMode.Write ..
		// cipher data using the symmetric key and IV.
		// *************************
		private static SymmetricAlgorithm GetEncryptionTarget()
		{
			// Configured with the same mode, padding and sizes as GetDecryptionTarget.
			// EncryptBytes and DecryptBytes both build on this method, so data is decrypted with
			// the parameters it was encrypted with.
			var algorithm = new RijndaelManaged();
			algorithm.Padding = PaddingMode.PKCS7;
			algorithm.Mode = CipherMode.CBC;
			algorithm.KeySize = 256;
			algorithm.BlockSize = 128;

			byte[] key = Encoding.ASCII.GetBytes("KEY-PLACEHOLDER-0123456789ABCDEF");
			byte[] iv = Encoding.ASCII.GetBytes("IV-PLACEHOLDER-0");

			algorithm.Key = key;
			algorithm.IV = iv;

			return algorithm;
		}

		private static byte[] DecryptBytesFallback(byte[] input)
		{
			// In Write mode the ciphertext is pushed through the decryptor into ms.
			// FlushFinalBlock processes the last block and removes the PKCS7 padding, throwing
			// CryptographicException if the padding doesn't check out. ms.ToArray() must come
			// after the flush or the last block would be missing.
			using (var ms = new MemoryStream())
			using (var target = GetDecryptionTarget())
			using (var decryptor = target.CreateDecryptor())
			using (var cs = new CryptoStream(ms, decryptor, CryptoStreamMode.Write))
			{
				cs.Write(input, 0, input.Length);
				cs.FlushFinalBlock();
				return ms.ToArray();
			}
		}

		private static byte[] DecryptBytes(byte[] input)
		{
			// Primary decryption path, tried first by TryReadBinaryObjectFromFile. Its result only
			// takes effect if deserialization succeeds as well.
			using (var ms = new MemoryStream())
			using (var target = GetEncryptionTarget())
			using (var decryptor = target.CreateDecryptor())
			using (var cs = new CryptoStream(ms, decryptor, CryptoStreamMode.Write))
			{
				cs.Write(input, 0, input.Length);
				cs.FlushFinalBlock();
				return ms.ToArray();
			}

		}

		private static byte[] EncryptBytes(byte[] input)
		{
			// PKCS7 always adds padding, so the output is the input rounded up to the next
			// multiple of 16 bytes. Example: 20 bytes become 32, and 32 bytes become 48.
			using (var ms = new MemoryStream())
			using (var target = GetEncryptionTarget())
			using (var encryptor = target.CreateEncryptor())
			using (var cs = new CryptoStream(ms, encryptor, CryptoStreamMode.Write))
			{
				cs.Write(input, 0, input.Length);
				cs.FlushFinalBlock();
				return ms.ToArray();
			}
		}


		private static T TryReadBinaryObjectFromFile<T>(string fileName) where T : class
		{
			// The read happens outside the try, so I/O errors skip the fallback and go straight to
			// ReadObjectFromBinaryFile, which then tries .tmp and .bak.
			var data = FileAccessLayer.ReadFile(fileName);

			byte[] dataBeforeDecryption;
			// Any exception from decryption or protobuf deserialization triggers one retry with
			// DecryptBytesFallback. A failure there propagates to the caller.
			try
			{
				dataBeforeDecryption = DecryptBytes(data);
				return ProtoBufImpl.DeserializeFromMemory<T>(dataBeforeDecryption);
			}
			catch
			{
				dataBeforeDecryption = DecryptBytesFallback(data);
				return ProtoBufImpl.DeserializeFromMemory<T>(dataBeforeDecryption);
			}
		}

		/// <summary>
		/// Writes an object binary to a file.
		/// </summary>
		/// <param name="obj">The object</param>
		/// <param name="filename">The filename</param>
		public static void WriteObjectToBinaryFile(object obj, string filename)
		{
			if (obj == null)
			{
				throw new ArgumentNullException("obj");
			}
			else if (filename == null)
			{
				throw new ArgumentNullException("filename");
			}
			else if (filename.Length < 1)
			{
				throw new ArgumentException("Parameter filename must not be empty.");
			}

			// Serialization and encryption finish before any file is touched, so failures here
			// leave existing files unchanged.
			byte[] data = ProtoBufImpl.SerializeToMemory(obj);
			byte[] dataAfterEncryption = EncryptBytes(data);

			string parentdir = Path.GetDirectoryName(filename);
			FileAccessLayer.CreateDirectoryIfNotExists(parentdir);


			/* Keep the old file to allow restoring the old settings if something 
			 * went wrong while saving the new file!
			 * Furthermore use a temporary filename first to prepare a completly 
			 * complete new file before deleting the previous one
			 */
			string filenameBak = filename + ".bak";
			// Same replacement order as WriteObjectToFile: write .tmp, delete the old .bak, move
			// the current file to .bak, then move .tmp into place. ReadObjectFromBinaryFile relies
			// on this order for its .tmp and .bak fallbacks.
			string filenameTmp = filename + ".tmp";

			// Write first into the new file
			FileAccessLayer.WriteFile(filenameTmp, dataAfterEncryption);

			// Now we can delete the old backup
			if (FileAccessLayer.FileExists(filenameBak))
			{
				// Only one backup generation is kept.
				FileAccessLayer.DeleteFile(filenameBak);
			}

			// Skipped on the first save, when no current file exists.
			if (FileAccessLayer.FileExists(filename))
			{
				// keep the previous file as backup
				FileAccessLayer.MoveFile(filename, filenameBak);
			}

			// replace the old file by the new one
			FileAccessLayer.MoveFile(filenameTmp, filename);
		}

		/// <summary>
		/// Reads an object binary from a file.
		/// </summary>
		/// <param name="fileName">The filename</param>
		public static T ReadObjectFromBinaryFile<T>(string fileName) where T : class
		{
			// Holds only the first failure, which is the one thrown if no candidate can be read.
			Exception exception = null;
			try
			{
				// A missing main file is not an error. The .tmp and .bak candidates are tried
				// next.
				if (FileAccessLayer.FileExists(fileName))
				{
					return TryReadBinaryObjectFromFile<T>(fileName);
				}
			}
			catch (Exception ex)
			{
				exception = ex;
			}

			string tmpFilename = fileName + ".tmp";
			// A leftover .tmp comes from an interrupted write and holds the newest complete data.
			if (FileAccessLayer.FileExists(tmpFilename))
			{
				try
				{
					return TryReadBinaryObjectFromFile<T>(tmpFilename);
				}
				catch (Exception ex)
				{
					if (exception == null)
					{
						exception = ex;
					}
				}
			}

			string bakFilename = fileName + ".bak";
			if (FileAccessLayer.FileExists(bakFilename))
			{
				try
				{
					return TryReadBinaryObjectFromFile<T>(bakFilename);
				}
				catch (Exception ex)
				{
					if (exception == null)
					{
						exception = ex;
					}
				}
			}

			// Null means none of the three files exists. Callers such as
			// ReadGlobalPoliciesOfCommonOrgUnit treat that as "try another format".
			if (exception == null)
			{
				// no files found at all - return defalt
				return null;
			}
			else
			{
				// at least one file was found but loading it failed so throw it
				throw exception;
			}

		}

		#endregion // Reading / Writing / Binary

		#region Core Data

		/// <summary>
		/// Reads the core data.
		/// </summary>
		public static CmUserCoreData ReadCoreData()
		{
			// A fresh instance is filled from the "Data" node. Null is returned only when none of
			// the main, .tmp or .bak files exists, and unreadable files throw instead.
			CmUserCoreData data = new CmUserCoreData();
			if (!ReadObjectFromEncryptedXml(data, "Data", CoreDataFilePathName))
			{
				return null;
			}
			else
			{
				return data;
			}
		}

		/// <summary>
		/// Writes the core data.
		/// </summary>
		/// <param name="data">The core data which is to be saved.</param>
		public static void WriteCoreData(CmUserCoreData data)
		{
			if (data == null)
			{
				throw new ArgumentNullException("data");
			}

			// The node name "Data" must match the one used by ReadCoreData.
			SaveObjectAsEncryptedXml(data, "Data", CoreDataFilePathName);
		}

		/// <summary>
		/// Reads the core data in binary format (encrypted protobuf)
		/// </summary>
		/// <returns>Core data object</returns>
		public static CmUserCoreData ReadCoreDataBinary()
		{
			// Returns null when none of the main, .tmp or .bak binary files exists.
			return ReadObjectFromBinaryFile<CmUserCoreData>(CoreDataFilePathNameBinary);
		}

		/// <summary>
		/// Writes the core data in binary format (encrypted protobuf)
		/// </summary>
		/// <param name="data">Core data object</param>
		public static void WriteCoreDataBinary(CmUserCoreData data)
		{
			if (data == null)
			{
				throw new ArgumentNullException("data");
			}

			WriteObjectToBinaryFile(data, CoreDataFilePathNameBinary);
		}

		/// <summary>
		/// Reads the UserManagement data in binary format (encrypted protobuf)
		/// </summary>
		/// <returns>core data object</returns>
		public static CmUserManagementData ReadUserManagementDataBinary()
		{
			// Separate file from the binary core data, with the same null-on-missing behaviour.
			return ReadObjectFromBinaryFile<CmUserManagementData>(UserManagementDataFilePathNameBinary);
		}

		/// <summary>
		/// Writes the UserManagement data in binary format (encrypted protobuf)
		/// </summary>
		/// <param name="data">Core data object</param>
		public static void WriteUserManagementDataBinary(CmUserManagementData data)
		{
			if (data == null)
			{
				throw new ArgumentNullException("data");
			}

			WriteObjectToBinaryFile(data, UserManagementDataFilePathNameBinary);
		}

		#endregion // Core Data

		#region OrgUnit Data

		/// <summary>
		/// Reads the OrgUnit data.
		/// </summary>
		/// <param name="orgUnitMountInfo">The OrgUnit</param>
		public static CmUserOrgUnitData ReadOrgUnitData(OrgUnitMountInfo orgUnitMountInfo)
		{
			if (orgUnitMountInfo == null)
			{
				throw new ArgumentNullException("orgUnitMountInfo");
			}

			// The XML database lives in the org unit folder, or in the root when the mount info
			// has no DirectoryName.
			string fileName = GetUserDatabaseFilePathName(orgUnitMountInfo);
			CmUserOrgUnitData data = new CmUserOrgUnitData();
			if (!ReadObjectFromEncryptedXml(data, "Data", fileName))
			{
				return null;
			}
			else
			{
				return data;
			}
		}

		/// <summary>
		/// Writes the OrgUnit data.
		/// </summary>
		/// <param name="orgUnitMountInfo">The OrgUnit</param>
		/// <param name="orgUnitData">The OrgUnit data which is to be saved.</param>
		public static void WriteOrgUnitData(OrgUnitMountInfo orgUnitMountInfo, CmUserOrgUnitData orgUnitData)
		{
			if (orgUnitMountInfo == null)
			{
				throw new ArgumentNullException("orgUnitMountInfo");
			}
			else if (orgUnitData == null)
			{
				throw new ArgumentNullException("orgUnitData");
			}

			string fileName = GetUserDatabaseFilePathName(orgUnitMountInfo);
			// Written under the "Data" node that ReadOrgUnitData expects.
			SaveObjectAsEncryptedXml(orgUnitData, "Data", fileName);
		}

		/// <summary>
		/// Writes the OrgUnit data in binary format (encrypted protobuf)
		/// </summary>
		/// <param name="orgUnitMountInfo">The OrgUnit</param>
		/// <param name="orgUnitData">The OrgUnit data</param>
		public static void WriteOrgUnitDataBinary(OrgUnitMountInfo orgUnitMountInfo, CmUserOrgUnitData orgUnitData)
		{
			if (orgUnitMountInfo == null)
			{
				throw new ArgumentNullException("orgUnitMountInfo");
			}
			else if (orgUnitData == null)
			{
				throw new ArgumentNullException("orgUnitData");
			}

			// Uses UserDatabase.CmUser, so the binary and XML databases can exist side by side in
			// the same folder.
			string fileName = GetUserDatabaseFilePathNameBinary(orgUnitMountInfo);
			WriteObjectToBinaryFile(orgUnitData, fileName);
		}

		/// <summary>
		/// Reads the OrgUnit data in binary format (encrypted protobuf)
		/// </summary>
		/// <param name="orgUnitMountInfo">The OrgUnit</param>
		/// <returns>OrgUnit data</returns>
		public static CmUserOrgUnitData ReadOrgUnitDataBinary(OrgUnitMountInfo orgUnitMountInfo)
		{
			if (orgUnitMountInfo == null)
			{
				throw new ArgumentNullException("orgUnitMountInfo");
			}

			string fileName = GetUserDatabaseFilePathNameBinary(orgUnitMountInfo);
			// Returns null when none of the candidate files exists.
			return ReadObjectFromBinaryFile<CmUserOrgUnitData>(fileName);
		}


		/// <summary>
		/// Writes the OrgUnit extension data in binary format (encrypted protobuf)
		/// </summary>
		/// <param name="orgUnitMountInfo">The OrgUnitMountInfo</param>
		/// <param name="orgUnitData">The OrgUnit extension data</param>
		public static void WriteOrgUnitExtensionDataBinary(OrgUnitMountInfo orgUnitMountInfo, CmUserOrgUnitExtensionData orgUnitData)
		{
			if (orgUnitMountInfo == null)
			{
				throw new ArgumentNullException("orgUnitMountInfo");
			}
			else if (orgUnitData == null)
			{
				throw new ArgumentNullException("orgUnitData");
			}

			string fileName = GetUserExtensionDataFilePathNameBinary(orgUnitMountInfo);
			// Extension data is written to its own file and doesn't touch the user database file.
			WriteObjectToBinaryFile(orgUnitData, fileName);
		}

		/// <summary>
		/// Reads the OrgUnit extension data in binary format (encrypted protobuf)
		/// </summary>
		/// <param name="orgUnitMountInfo">The OrgUnitMountInfo</param>
		/// <returns>OrgUnit extension data</returns>
		public static CmUserOrgUnitExtensionData ReadOrgUnitExtensionDataBinary(OrgUnitMountInfo orgUnitMountInfo)
		{
			if (orgUnitMountInfo == null)
			{
				throw new ArgumentNullException("orgUnitMountInfo");
			}

			string fileName = GetUserExtensionDataFilePathNameBinary(orgUnitMountInfo);
			// Returns null when none of the main, .tmp or .bak files exists.
			return ReadObjectFromBinaryFile<CmUserOrgUnitExtensionData>(fileName);
		}

		/// <summary>
		/// Initializes the infrastructure for a new org unit.
		/// </summary>
		/// <param name="orgUnitMountInfo">The mount info of the unit</param>
		public static void InitializeNewOrgUnitFolder(OrgUnitMountInfo orgUnitMountInfo)
		{
			if (orgUnitMountInfo == null)
			{
				throw new ArgumentNullException("orgUnitMountInfo");
			}

			// The org unit folder is created first, then its profile and audit trail subfolders.
			// With an empty DirectoryName the subfolders are created directly under the root.
			FileAccessLayer.CreateDirectoryIfNotExists(GetOrgUnitFolderPathName(orgUnitMountInfo));
			FileAccessLayer.CreateDirectoryIfNotExists(GetUserProfilesFolderPathName(orgUnitMountInfo));
			FileAccessLayer.CreateDirectoryIfNotExists(GetUserAuditTrailFolderPathName(orgUnitMountInfo));
		}

		#endregion // OrgUnit Data

		#region Global Policies

		/// <summary>
		/// Reads the global policies for the common OrgUnit if possible.
		/// </summary>
		/// <returns></returns>
		public static GlobalPoliciesData ReadGlobalPoliciesOfCommonOrgUnit()
		{
			var orgUnitMountInfo = new OrgUnitMountInfo();

			// The binary file is tried first and the XML file only when no binary file exists. A
			// binary file that exists but can't be read throws, so the XML file is not consulted
			// in that case.
			GlobalPoliciesData data = ReadGlobalPoliciesBinary(orgUnitMountInfo);
			if (data == null)
			{
				data = ReadGlobalPolicies(orgUnitMountInfo);
			}
			return data;
		}

		/// <summary>
		/// Reads the global policies.
		/// </summary>
		/// <param name="orgUnitMountInfo">The OrgUnit</param>
		public static GlobalPoliciesData ReadGlobalPolicies(OrgUnitMountInfo orgUnitMountInfo)
		{
			GlobalPoliciesData globalPolicies = new GlobalPoliciesData();
			// A false result means none of the main, .tmp or .bak XML files exists.
			if (!ReadObjectFromEncryptedXml(globalPolicies, "GlobalPolicies", GlobalPoliciesFilePathName(orgUnitMountInfo)))
			{
				return null;
			}

			// The data read is migrated in memory before it is returned, so callers always get the
			// newest structure.
			globalPolicies.UpdateToNewestVersion();
			return globalPolicies;
		}

		/// <summary>
		/// Writes the global policies.
		/// </summary>
		/// <param name="data">The global policies which is to be saved.</param>
		/// <param name="orgUnitMountInfo">The OrgUnit</param>
		public static void WriteGlobalPolicies(GlobalPoliciesData data, OrgUnitMountInfo orgUnitMountInfo)
		{
			if (data == null)
			{
				throw new ArgumentNullException("data");
			}

			// Migration runs before saving, so the persisted file always holds the newest
			// structure and the argument object is updated as well.
			data.UpdateToNewestVersion();

			SaveObjectAsEncryptedXml(data, "GlobalPolicies", GlobalPoliciesFilePathName(orgUnitMountInfo));
		}

		/// <summary>
		/// Reads the global policies in binary format (encrypted protobuf)
		/// </summary>
		/// <param name="orgUnitMountInfo">The OrgUnit</param>
		public static GlobalPoliciesData ReadGlobalPoliciesBinary(OrgUnitMountInfo orgUnitMountInfo)
		{
			string fileName = GlobalPoliciesFilePathNameBinary(orgUnitMountInfo);
			GlobalPoliciesData result = ReadObjectFromBinaryFile<GlobalPoliciesData>(fileName);
			// Migration only applies to data that was actually read. Null passes through so
			// callers can fall back to XML.
			if (result != null)
			{
				result.UpdateToNewestVersion();
			}

			return result;
		}

		/// <summary>
		/// Writes the global policies in binary format (encrypted protobuf)
		/// </summary>
		/// <param name="data">GlobalPolicies object</param>
		public static void WriteGlobalPoliciesBinary(GlobalPoliciesData data, OrgUnitMountInfo orgUnitMountInfo)
		{
			if (data == null)
			{
				throw new ArgumentNullException("data");
			}

			// Migrated before serializing, as in WriteGlobalPolicies.
			data.UpdateToNewestVersion();
			string fileName = GlobalPoliciesFilePathNameBinary(orgUnitMountInfo);
			WriteObjectToBinaryFile(data, fileName);
		}

		#endregion // Global Policies

		#region TagData

		/// <summary>
		/// Writes the Tag data in binary format
		/// </summary>
		/// <param name="data">TagData object</param>
		public static void WriteTagData(CmUserTagData data, OrgUnitMountInfo orgUnitMountInfo)
		{
			if (data == null)
			{
				throw new ArgumentNullException("data");
			}
			else if (orgUnitMountInfo == null)
			{
				throw new ArgumentNullException("orgUnitMountInfo");
			}

			// Stored in the org unit folder. The cache copy of the same name comes from
			// TagsNfpDataFilePathName.
			string fileName = GetTagDataFilePathName(orgUnitMountInfo);
			WriteObjectToBinaryFile(data, fileName);
		}

		/// <summary>
		/// Reads the Tag data in binary format 
		/// </summary>
		/// <param name="orgUnitMountInfo">The OrgUnit</param>
		public static CmUserTagData ReadTagData(OrgUnitMountInfo orgUnitMountInfo)
		{
			if (orgUnitMountInfo == null)
			{
				throw new ArgumentNullException("orgUnitMountInfo");
			}

			string fileName = GetTagDataFilePathName(orgUnitMountInfo);
			// Returns null when none of the candidate files exists.
			return ReadObjectFromBinaryFile<CmUserTagData>(fileName);
		}

		#endregion // TagData

		#region Privileged actions

		/// <summary>
		/// Writes the privileged actions data in binary format
		/// </summary>
		/// <param name="data">PrivilegedActionsData object</param>
		public static void WritePrivilegedActionsData(CmUserPrivilegedActionsData data, OrgUnitMountInfo orgUnitMountInfo)
		{
			if (data == null)
			{
				throw new ArgumentNullException("data");
			}
			else if (orgUnitMountInfo == null)
			{
				throw new ArgumentNullException("orgUnitMountInfo");
			}

			// Stored in the org unit folder as its own encrypted binary file.
			string fileName = GetPrivilegedActionsFilePathName(orgUnitMountInfo);
			WriteObjectToBinaryFile(data, fileName);
		}

		/// <summary>
		/// Reads the privileged actions data in binary format 
		/// </summary>
		/// <param name="orgUnitMountInfo">The OrgUnit</param>
		public static CmUserPrivilegedActionsData ReadPrivilegedActionsData(OrgUnitMountInfo orgUnitMountInfo)
		{
			if (orgUnitMountInfo == null)
			{
				throw new ArgumentNullException("orgUnitMountInfo");
			}

			string fileName = GetPrivilegedActionsFilePathName(orgUnitMountInfo);
			// Returns null when none of the main, .tmp or .bak files exists.
			return ReadObjectFromBinaryFile<CmUserPrivilegedActionsData>(fileName);
		}

		#endregion // Privileged actions

		#region User Profile

		/// <summary>
		/// Writes the user profile.
		/// </summary>
		/// <param name="pathName">The path name of the profile file.</param>
		/// <param name="profile">The user profile which is to be saved.</param>
		public static void WriteUserProfile(string pathName, UserProfile profile)
		{
			if (profile == null)
			{
				throw new ArgumentNullException("profile");
			}

			// Profiles use their own binary form from WriteToBinaryData, are written straight to
			// pathName without the .tmp/.bak steps, and don't pass through EncryptBytes.
			FileAccessLayer.CreateDirectoryIfNotExists(Path.GetDirectoryName(pathName));
			FileAccessLayer.WriteFile(pathName, profile.WriteToBinaryData());
		}
		/// <summary>
		/// Reads the specified user profile.
		/// </summary>
		/// <param name="pathName">The path name of the profile file.</param>
		public static UserProfile ReadUserProfile(string pathName)
		{
			// A missing file gives null. There is no .tmp or .bak fallback for profiles, since
			// none is written.
			if (!FileAccessLayer.FileExists(pathName))
			{
				return null;
			}

			byte[] data = FileAccessLayer.ReadFile(pathName);

			// The profile fills itself from the raw bytes, mirroring WriteToBinaryData.
			UserProfile profile = new UserProfile();
			profile.ReadFromBinaryData(data);

			return profile;
		}
		/// <summary>
		/// Writes the user profile.
		/// </summary>
		/// <param name="orgUnitMountInfo">The OrgUnit.</param>
		/// <param name="profile">The user profile which is to be saved.</param>
		public static void WriteUserProfile(OrgUnitMountInfo orgUnitMountInfo, UserProfile profile)
		{
			if (orgUnitMountInfo == null)
			{
				throw new ArgumentNullException("orgUnitMountInfo");
			}
			else if (profile == null)
			{
				throw new ArgumentNullException("profile");
			}

			// The owner id picks the naming scheme, Guid or escaped domain and user name, and
			// therefore the file that ReadUserProfile must later be given.
			string pathName = GetUserProfileFilePathName(orgUnitMountInfo, profile.Owner);
			WriteUserProfile(pathName, profile);
		}

		/// <summary>
		/// Reads the specified user profile.
		/// </summary>
		/// <param name="orgUnitMountInfo">The OrgUnit</param>
		/// <param name="profileId">The id of the user.</param>
		public static UserProfile ReadUserProfile(OrgUnitMountInfo orgUnitMountInfo, UserProfileId profileId)
		{
			string pathName = GetUserProfileFilePathName(orgUnitMountInfo, profileId);
			return ReadUserProfile(pathName);
		}

		/// <summary>
		/// Writes the user profile.
		/// </summary>
		/// <param name="profile">The user profile which is to be saved.</param>
		public static void WriteNFPUserProfile(UserProfile profile)
		{
			if (profile == null)
			{
				throw new ArgumentNullException("profile");
			}

			// The NFP path depends only on the owner, so every org unit writes to the same shared
			// cache folder.
			string pathName = GetUserProfileNFPLocation(profile.Owner);
			WriteUserProfile(pathName, profile);
		}

		/// <summary>
		/// Reads the corporate profile.
		/// </summary>
		/// <param name="orgUnitMountInfo">The OrgUnit</param>
		/// <param name="profileId">The id of the corporate user profile.</param>
		public static UserProfile ReadNFPUserProfile(OrgUnitMountInfo orgUnitMountInfo, UserProfileId profileId)
		{
			if (orgUnitMountInfo == null)
			{
				throw new ArgumentNullException("orgUnitMountInfo");
			}
			else if (profileId == null)
			{
				throw new ArgumentNullException("profileId");
			}

			// The path depends only on profileId. orgUnitMountInfo is checked for null but doesn't
			// affect which file is read.
			string pathName = GetUserProfileNFPLocation(profileId);
			return ReadUserProfile(pathName);
		}

		/// <summary>
		/// The last write time in UTC of the
		/// <see cref="GetUserProfileFilePathName(OrgUnitMountInfo, UserProfileId)">profile file of a
		/// user</see>.
		/// </summary>
		/// <param name="orgUnitMountInfo">The OrgUnit that contains the user.</param>
		/// <param name="profileId">The id of the user.</param>
		/// <returns>
		/// The UTC time when the file of the user profile was accessed last.
		/// </returns>
		public static DateTime GetUserProfileLastWriteTimeUtc(OrgUnitMountInfo orgUnitMountInfo, UserProfileId profileId)
		{
			if (orgUnitMountInfo == null)
			{
				throw new ArgumentNullException("orgUnitMountInfo");
			}
			else if (profileId == null)
			{
				throw new ArgumentNullException("profileId");
			}

			// Uses the same path as ReadUserProfile for the org unit, so the time refers to the
			// private profile, not the NFP copy.
			string pathName = GetUserProfileFilePathName(orgUnitMountInfo, profileId);
			return FileAccessLayer.GetFileLastWriteTimeUtc(pathName);
		}

		#endregion // User Profile
		#endregion // Reading / Writing / LicenseUtilities
	}

	#endregion // CmUserFileAccess

}//end namespace Mivotor.Chromeleon.Common.UserManagement.FileAccess
