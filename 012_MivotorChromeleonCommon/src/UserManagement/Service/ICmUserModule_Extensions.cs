/*
 * Extension methods that let callers of ICmUserModule send common user-management requests without
 * building command objects by hand. Each method first checks its module and throws
 * NullReferenceException when it is null. It then fills a ChangeUserCommand, VerifyLDAPCommand or
 * GetUserProfilesCommand, sends it through the module's ChangeUser, VerifyLDAP or GetUserProfiles
 * call, and returns one field of the result. The Guid and domain/user overloads of GetUserProfile
 * both go through the UserProfileId overload. GetUserProfiles keeps asking until the module
 * reports nothing left undelivered.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Mivotor.Chromeleon.Common.UserManagement.Commands;
using Mivotor.Chromeleon.Common.UserManagement.Data;

namespace Mivotor.Chromeleon.Common.UserManagement.Service
{
    public static class ICmUserModule_Extensions
    {

        /// <summary>
        /// Changes or Sets new password.
        /// </summary>
        /// <param name="userData">Description of user to change. Name and Domain must be set.</param>
        /// <param name="module">CM or DM module</param>
        /// <returns>Actually new data of the user permitted to login.</returns>
        /// <exception cref="System.ArgumentNullException"> if <param name="userData" /> is null</exception>
        public static FullUserData ChangeUserPassword(this ICmUserModule module, UserData userData, String newPassword)
        {
            if (module == null)
                throw new NullReferenceException();
            if (userData == null)
                throw new ArgumentNullException("userData");
            ChangeUserCommand command = new ChangeUserCommand();
            // Unlike the signature-password method below, the command is prepared by
            // InitLogonPasswordChange rather than by setting its properties by hand.
            command.InitLogonPasswordChange(userData, newPassword);
            ChangeUserResult result = module.ChangeUser(command);
            return result.UserData;
        }
        /// <summary>
        /// Change the Signature Password with passing of plaintext passwords.
        /// </summary>
        /// <param name="userData">Description of user to change the signature password.</param>
        /// <param name="module">CM or DM module</param>
        /// <returns>Actually new data of the user permitted to change the signature.</returns>
        public static FullUserData ChangeUserSignaturePassword(this ICmUserModule module, UserData userData, String newPassword)
        {
            if (module == null)
                throw new NullReferenceException();
            ChangeUserCommand command = new ChangeUserCommand();
            // The command is built field by field: ChangeUser is set, the user is wrapped in a
            // FullUserData with both Guid lists null, and only the signature password is set on
            // that wrapper before it is sent.
            command.ChangeUser = true;
            command.UserData = new FullUserData(userData, (IEnumerable<Guid>)null, (IEnumerable<Guid>)null);
            command.UserData.SetSignaturePassword(newPassword);
            ChangeUserResult result = module.ChangeUser(command);
            return result.UserData;
        }

        public static bool VerifyLDAP(this ICmUserModule module, string userName, string password, string domains)
        {
            if (module == null)
                throw new NullReferenceException();
            if (userName == null)
                throw new ArgumentNullException("userName");
            if (userName == null)
                throw new ArgumentNullException("password");
            if (userName == null)
                throw new ArgumentNullException("domains");
            // Only the result's Successful flag reaches the caller; any other detail in the result
            // is dropped.
            VerifyLDAPCommand command = new VerifyLDAPCommand(userName, password, domains);
            VerifyLDAPResult result = module.VerifyLDAP(command);
            return result.Successful;
        }

        /// <summary>
        /// changes all other user data
        /// </summary>
        /// <param name="module">CM or DM module</param>
        /// <param name="user">new description</param>
        /// <returns>updated description</returns>
        /// <exception cref="System.ArgumentNullException"> if <param name="user" /> is null</exception>
        public static FullUserData ChangeUserData(this ICmUserModule module, UserData user)
        {
            if (module == null)
                throw new NullReferenceException();
            if (user == null)
                throw new ArgumentNullException("user");
            // The first flag is ChangeUser, as marked, and the other two flags are false. The
            // FullUserData is built with null Guid lists, the same way as in the
            // signature-password method.
            ChangeUserCommand command = new ChangeUserCommand(new FullUserData(user, (IEnumerable<Guid>)null, (IEnumerable<Guid>)null), true/*ChangeUser*/, false, false);
            ChangeUserResult result = module.ChangeUser(command);
            return result.UserData;
        }

        public static IEnumerable<UserProfile> GetUserProfiles(
                                                        this ICmUserModule module, 
                                                        IEnumerable<UserProfileId> ids
                                                        )
        {
            if (module == null)
                throw new NullReferenceException();

            List<UserProfile> allProfiles = new List<UserProfile>();

            // A null id collection gives an empty list instead of an exception, and the module is
            // not called.
            if (ids == null)
            {
                return allProfiles;
            }

            List<UserProfileId> idsToGet = new List<UserProfileId>(ids);
            // Requests run in rounds. Each round asks for the remaining ids, adds the profiles
            // that came back, and retries only the ids listed in NotDeliveredProfiles. For
            // example, asking for 5 ids where 3 arrive and 2 are reported undelivered leads to a
            // second round for those 2. The loop ends when that list is null or empty.
            while (idsToGet != null && idsToGet.Count > 0)
            {
                GetUserProfilesCommand getProfilesCommand = new GetUserProfilesCommand();
                getProfilesCommand.WantProfiles = idsToGet;
                GetUserProfilesResult getProfilesResult = module.GetUserProfiles(getProfilesCommand);
                allProfiles.AddRange(getProfilesResult.Profiles.Values);
                if (getProfilesResult.NotDeliveredProfiles == null)
                {
                    break;
                }
                idsToGet = new List<UserProfileId>(getProfilesResult.NotDeliveredProfiles);
            }
            return allProfiles;
        }
        public static UserProfile GetUserProfile(this ICmUserModule module, UserProfileId userProfileId)
        {
            if (module == null)
                throw new NullReferenceException();
            if (userProfileId == null)
                throw new ArgumentNullException("userProfileId");

            // Sends a one-element request for the single id.
            GetUserProfilesCommand getProfilesCommand = new GetUserProfilesCommand();
            List<UserProfileId> ids = new List<UserProfileId>();
            ids.Add(userProfileId);
            getProfilesCommand.WantProfiles = ids;
            GetUserProfilesResult getProfilesResult = module.GetUserProfiles(getProfilesCommand);

            // GetUserProfileOf picks the entry for the requested id out of the result. Unlike
            // GetUserProfiles, there is no retry for profiles that were not delivered.
            return getProfilesResult.GetUserProfileOf(userProfileId);
        }
        public static UserProfile GetUserProfile(this ICmUserModule module, Guid userId)
        {
            if (module == null)
                throw new NullReferenceException();

            // Wraps the Guid in a UserProfileId and hands it to the UserProfileId overload, so all
            // lookups of one profile share one request path.
            UserProfileId id = new UserProfileId(userId);
            return module.GetUserProfile(id);
        }
        public static UserProfile GetUserProfile(this ICmUserModule module, string domain, string user)
        {
            if (module == null)
                throw new NullReferenceException();

            // Same delegation as the Guid overload, with the id built from domain and user name.
            UserProfileId id = new UserProfileId(domain, user);
            return module.GetUserProfile(id);
        }

        /// <summary>
        /// Returns information about the UserProfiles. The filter is used to determine, 
        /// which UserProfiles should be returned.
        /// </summary>
        /// <param name="module">CM or DM module</param>
        public static IEnumerable<UserProfileInfo> GetListOfUserProfiles(this ICmUserModule module, IEnumerable<UserProfileId> filter)
        {
            if (module == null)
                throw new NullReferenceException();
            //Query cannot match anything
            if (filter != null && filter.Count() < 1)
            {
                return new List<UserProfileInfo>();
            }

            // Asks for the profile list rather than for profiles themselves. A null filter is
            // passed on unchanged, while an empty one has already returned above.
            GetUserProfilesCommand listProfInfoCommand = new GetUserProfilesCommand();
            listProfInfoCommand.WantListOfProfiles = true;
            listProfInfoCommand.WantListOfProfilesFilter = filter;
            GetUserProfilesResult listProfInfoResult = module.GetUserProfiles(listProfInfoCommand);
            // A missing ProfileInfo becomes an empty list, and otherwise the entries are copied
            // into a new list. Together with the early return, this means the caller always
            // receives a non-null collection.
            if (listProfInfoResult.ProfileInfo == null)
                return new List<UserProfileInfo>();
            return new List<UserProfileInfo>(listProfInfoResult.ProfileInfo);
        }
    }
}
