#region -----  USING DIRECTIVES ----------------------------------------------
using System;
using System.Globalization;
using System.IO;
using System.Text;
using Mivotor.Chromeleon.Common.UserManagement.Data;
#endregion -- USING DIRECTIVES ------------------------------------------------


namespace Mivotor.Chromeleon.AdminServices.UserManagement
{
    /// <summary>
    /// Provides helper methods for accessing files in the user management.
    /// </summary>
    internal static class UserManagementFiles
    {
        #region ----- PUBLIC CONSTANTS ----------------------------------------

        /// <summary>
        /// Provides the time gap between saves of persistent data.
        /// </summary>
        public const int SAVE_DELAY_MILLISEC = 2000; // 2 seconds.


        #endregion -- PUBLIC CONSTANTS --------------------------------------


        #region ----- INSTANCE VARIABLES --------------------------------------

        private static string m_Location;


        #endregion -- INSTANCE VARIABLES ------------------------------------


        #region ----- METHODS -------------------------------------------------

        /// <summary>
        /// Maps characters that cannot appear in a file name, plus '.', '_' and '#', to
        /// two-character codes starting with '#'. Example: "LAB\jo_x" becomes "LAB#Bjo#Ux". Null or
        /// empty input gives an empty string. Each code must stay in step with UnescapeName.
        /// </summary>
        private static string EscapeName(string name)
        {
            if (string.IsNullOrEmpty(name))
                return string.Empty;
            else
            {
                StringBuilder escaped = new StringBuilder();
                for (int i = 0; i < name.Length; ++i)
                {
                    char c = name[i];
                    switch (c)
                    {
                        case '\\':
                            // Can't use backslashes
                            escaped.Append("#B");
                            break;

                        case '/':
                            // Can't use slashes
                            escaped.Append("#F");
                            break;

                        // Dots are escaped so that Path.GetFileNameWithoutExtension in
                        // ParseProfileFileName removes only the ".CmUserProfile" extension and
                        // never a part of the name.
                        case '.':
                            // Can't use dots
                            escaped.Append("#D");
                            break;

                        case '*':
                            // Can't use asterisks
                            escaped.Append("#A");
                            break;

                        case '_':
                            // Can't use underscores because they are used as separators internally.
                            escaped.Append("#U");
                            break;

                        case '"':
                            escaped.Append("#Q");
                            break;

                        case '?':
                            escaped.Append("#M");
                            break;

                        case '<':
                            escaped.Append("#L");
                            break;

                        case '>':
                            escaped.Append("#G");
                            break;

                        // The escape character itself is doubled so that UnescapeName can tell a
                        // literal '#' from the start of an escape code; without this "#D" in a
                        // name would come back as ".".
                        case '#':
                            escaped.Append("##");
                            break;

                        case '|':
                            escaped.Append("#P");
                            break;

                        case ':':
                            escaped.Append("#C");
                            break;

                        default:
                            escaped.Append(c);
                            break;
                    } // End of "switch"
                } // End of "for"

                return escaped.ToString();
            } // End of "else"
        } // End of method "EscapeName"


        /// <summary>
        /// Reverses EscapeName. Null or empty input gives an empty string.
        /// </summary>
        private static string UnescapeName(string escapedName)
        {
            if (string.IsNullOrEmpty(escapedName))
                return string.Empty;
            else
            {
                StringBuilder name = new StringBuilder();
                bool escape = false;
                for (int i = 0; i < escapedName.Length; ++i)
                {
                    char c = escapedName[i];
                    // A '#' sets escape so the next character picks the original. An unknown code
                    // keeps both characters, so "#Z" stays "#Z". A lone '#' at the very end is
                    // dropped, since the loop ends with escape still set.
                    if (escape)
                    {
                        switch (c)
                        {
                            case '#':
                                name.Append('#');
                                break;

                            case 'B':
                                name.Append('\\');
                                break;

                            case 'F':
                                name.Append('/');
                                break;

                            case 'D':
                                name.Append('.');
                                break;

                            case 'A':
                                name.Append('*');
                                break;

                            case 'U':
                                name.Append('_');
                                break;

                            case 'M':
                                name.Append('?');
                                break;

                            case 'L':
                                name.Append('<');
                                break;

                            case 'G':
                                name.Append('>');
                                break;

                            case 'P':
                                name.Append('|');
                                break;

                            case 'C':
                                name.Append(':');
                                break;

                            case 'Q':
                                name.Append('"');
                                break;

                            default:
                                name.Append('#');
                                name.Append(c);
                                break;
                        } // End of "switch"
                        escape = false;
                    } // End of "if" (escape)
                    else if (c == '#')
                        escape = true;
                    else
                        name.Append(c);
                } // End of "for"

                return name.ToString();
            } // End of "else"
        } // End of method "UnescapeName"


        /// <summary>
        /// Gets the location of the user management files in Chromeleon release 7.2.0 SR1 and before, not shared between nodes.
        /// </summary>
        public static string LocationBefore72SR1
        {
            get
            {
                // Built once and cached; the check is not locked, so concurrent first calls may
                // each build the same path, and the result is the same either way.
                if (m_Location == null)
                    m_Location = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), @"Mivotor\Chromeleon");
                return m_Location;
            }
        }

        /// <summary>
        /// Gets the absolute path of a file located in <see cref="LocationBefore72SR1"/>.
        /// </summary>
        public static string GetLocationOf(string fileName)
        {
            return Path.Combine(LocationBefore72SR1, fileName);
        }

        /// <summary>
        /// Gets the absolute path of the old user database file UserDb.xml.
        /// </summary>
        public static string UserDbOld
        {
            get { return GetLocationOf("UserDb.xml"); }
        }

        /// <summary>
        /// Gets the absolute path of the user database file UserDb.exml.
        /// </summary>
        public static string UserDb
        {
            get { return GetLocationOf("UserDb.exml"); }
        }

        /// <summary>
        /// Gets the absolute path of the log file corresponding to a given month/year.
        /// </summary>
        /// <param name="month">The month whose log files should be returned.</param>
        /// <param name="year">The year whose log files should be returned.</param>
        public static string GetLogFileLocationFor(int month, int year)
        {
            // Example: month 3, year 2014 gives "2014_03.UserAuditTrail". The year is padded to
            // four digits and the month to two, and the invariant culture keeps the digits the
            // same on any machine locale.
            string fileName = string.Format(CultureInfo.InvariantCulture, "{0:0000}_{1:00}.{2}", year, month, "UserAuditTrail");
            return Path.Combine(LocationBefore72SR1, fileName);
        }

        /// <summary>
        /// Gets the absolute path of the old user database file UserDbNfp.xml.
        /// </summary>        
        public static string UserDbNfpOld
        {
            get { return UserManagementFiles.GetLocationOf("UserDbNfp.xml"); }
        }

        /// <summary>
        /// Gets the absolute path of the user database file UserDbNfp.exml.
        /// </summary>        
        public static string UserDbNfp
        {
            get { return UserManagementFiles.GetLocationOf("UserDbNfp.exml"); }
        }        

        /// <summary>
        /// Gets the absolute path of the old global policies file GlobalPolicies.xml.
        /// </summary>        
        public static string GlobalPoliciesOld
        {
            get { return UserManagementFiles.GetLocationOf("GlobalPolicies.xml"); }
        }

        /// <summary>
        /// Gets the absolute path of the global policies file GlobalPolicies.exml.
        /// </summary>        
        public static string GlobalPolicies
        {
            get { return UserManagementFiles.GetLocationOf("GlobalPolicies.exml"); }
        }

        /// <summary>
        /// Gets the absolute path of the old global policies file GlobalPoliciesNfp.xml.
        /// </summary>        
        public static string GlobalPoliciesNfpOld
        {
            get { return UserManagementFiles.GetLocationOf("GlobalPoliciesNfp.xml"); }
        }

        /// <summary>
        /// Gets the absolute path of the global policies file GlobalPoliciesNfp.exml.
        /// </summary>        
        public static string GlobalPoliciesNfp
        {
            get { return UserManagementFiles.GetLocationOf("GlobalPoliciesNfp.exml"); }
        }

        /// <summary>
        /// Gets the absolute path of the profile file for the not-for-production profile template.
        /// </summary>        
        public static string ProfileNfp
        {
            get { return UserManagementFiles.GetLocationOf("ProfileNfp.exml"); }
        }

        /// <summary>
        /// Gets the absolute path of the file with the user profile settings for a given user.
        /// </summary>
        /// <param name="profileId">The ID of the profile whose location should be returned.</param>
        /// <param name="nfp">True, if profile files for not-for-production profiles shall be returned.</param>
        public static string GetProfileLocation(UserProfileId profileId, bool nfp)
        {
            // Resulting names look like "<guid>.CmUserProfile", "<domain>_<user>.CmUserProfile",
            // or the same with "_NFP" before the extension; ParseProfileFileName relies on exactly
            // this layout.
            string fileName;
            if (profileId.IdentifyByUserId)
            {
                // Format "D" gives the hyphenated 36-character form, which Guid.TryParse in
                // ParseProfileFileName reads back.
                fileName = profileId.UserId.ToString("D");
            }
            else
            {
                // An empty or null domain escapes to an empty string, giving a name that starts
                // with '_'; it parses back as an empty domain.
                fileName = EscapeName(profileId.UserDomain) + '_' + EscapeName(profileId.UserName);
            }
            if (nfp)
                fileName += "_NFP";
            fileName += ".CmUserProfile";

            return GetLocationOf(fileName);
        } // End of method "GetProfileLocation"


        /// <summary>
        /// Query String comparison to check if string endsWith substring.
        /// Exception of type 'System.NullReferenceException' is thrown if string is null
        /// Exception of type 'System.ArgumentException' is thrown if substring is null or empty ("" or string.Empty)
        /// </summary>
        /// <param name="str"> String representation</param>
        /// <param name="compareWith">The sub-string to query</param>
        /// <param name="comparisonType">StringComparison Type</param>
        /// <returns>True if the compareWith substring is found in string otherwise False</returns>
        private static bool EndsWith(this string str, string compareWith, StringComparison comparisonType)
        {
            //Checks if string is null, Throw Exception if str is null
            if (str == null)
                throw new NullReferenceException();

            //Checks if substring is NULL or Empty, Throw Exception
            if (string.IsNullOrEmpty(compareWith))
                throw new ArgumentException("Parameter compareWith must not be null or empty.");

            //Calculates the length of substring
            int nLength = compareWith.Length;

            //Calculates the length of string
            int nTotalLength = str.Length;

            //Returns false if substring is longer than string
            if (nTotalLength < nLength)
                return false;

            //Retrieves substring from the end of string
            string strO = str.Substring(nTotalLength - nLength, nLength);
            return strO.Equals(compareWith, comparisonType);
        }

        /// <summary>
        /// Parses the given file name of a user profile and returns the ID of the profile.
        /// </summary>
        /// <param name="fileName">The file name to parse.</param>
        /// <returns>The profile ID, or null, if <paramref name="fileName"/> is not the file name of a user profile file.</returns>
        public static UserProfileId ParseProfileFileName(string fileName)
        {
            // The NFP flag is discarded here; callers that need it use the overload with the out
            // parameter.
            bool dummy;
            return ParseProfileFileName(fileName, out dummy);
        }


        /// <summary>
        /// Parses the given file name of a user profile and returns the ID of the profile.
        /// </summary>
        /// <param name="fileName">The file name to parse.</param>
        /// <param name="isNfpProfile">Receives true, if <paramref name="fileName"/> refers to a not-for-production
        /// profile file.</param>
        /// <returns>The profile ID, or null, if <paramref name="fileName"/> is not the file name of a user profile file.</returns>
        public static UserProfileId ParseProfileFileName(string fileName, out bool isNfpProfile)
        {
            // Only null is rejected; any other string returns either an ID or null.
            if (fileName == null)
                throw new ArgumentNullException("fileName");

            if (!string.Equals(Path.GetExtension(fileName), ".CmUserProfile", StringComparison.OrdinalIgnoreCase))
            {
                isNfpProfile = false;
                return null;
            }
            string idString = Path.GetFileNameWithoutExtension(fileName);
            // The private EndsWith extension is chosen here over string.EndsWith because the
            // static class's own method wins within this class; it throws on a null idString, and
            // "_NFP" is never empty so the argument check never fires.
            isNfpProfile = idString.EndsWith("_NFP", StringComparison.InvariantCultureIgnoreCase);
            if (isNfpProfile)
                idString = idString.Substring(0, idString.Length - 4);

            Guid guid;
            // A GUID is tried first; a domain/user name cannot be mistaken for one because it
            // always contains the '_' separator, which a GUID string never has.
            if (Guid.TryParse(idString, out guid))
            {
                return new UserProfileId(guid);
            }
            else
            {
                // Split works only because EscapeName turns every underscore in domain and user
                // into "#U", so the single separator added by GetProfileLocation is the only raw
                // underscore left. A name with any other raw underscore yields more than two parts
                // and is rejected.
                string[] nameParts = idString.Split('_'); // The two parts of the name are separated by underscores.
                if (nameParts.Length != 2)
                    return null; // Not a valid profile file name
                // Each half of the split name is unescaped on its own, so escaped underscores
                // inside them come back as '_' only after splitting.
                string domain = UnescapeName(nameParts[0]),  // Both parts are escaped.
                  user = UnescapeName(nameParts[1]);
                return new UserProfileId(domain, user);
            } // End of "if .. else .. else .."
        } // End of method "ParseProfileFileName(string, out bool)"

        /// <summary>
        /// Gets the folder where user profile files are stored.
        /// </summary>
        public static string ProfileLocation
        {
            get
            {
                return UserManagementFiles.LocationBefore72SR1;
            }
        }


        #endregion -- METHODS -----------------------------------------------
    } // End of class "UserManagementFiles"
} // End of namespace
