/*
 * Tests the XML user module on a user database kept in a temp folder. The constructor redirects
 * the user management root folder, starts a module, installs it for LogonData and logs on the
 * built-in administrator, so each test's calls run in that session. Tests that check persistence
 * save the module's pending data and start a second module on the same folder to read it back.
 * Dispose undoes the setup in reverse: log off, shut the module down, delete the folder.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using Mivotor.Chromeleon.AdminServices.UserManagement;
using Mivotor.Chromeleon.Common.UserManagement.Commands;
using Mivotor.Chromeleon.Common.UserManagement;
using Mivotor.Chromeleon.Common.UserManagement.Core;
using Mivotor.Chromeleon.Common.UserManagement.Data;
using Mivotor.Chromeleon.Common.UserManagement.FileAccess;
using Mivotor.Chromeleon.Common.UserManagement.Logon;
using Mivotor.Chromeleon.Common.UserManagement.Service;
using Xunit;

namespace Chromeleon.Tests.AdminServices
{
    /// <summary>
    /// The XML user module of the user service on a user database in a temp folder, with the built-in
    /// administrator logged on through it as a client does.
    /// </summary>
    public class UserServiceTests : IDisposable
    {
        /// <summary>
        /// xUnit builds a new instance for each test, and the Guid gives each instance a folder of
        /// its own, so tests never share a database.
        /// </summary>
        private readonly string m_Folder = Path.Combine(Path.GetTempPath(), "um008-" + Guid.NewGuid().ToString("N"));
        private readonly ICmUserModule m_Module;

        public UserServiceTests()
        {
            // The user database lives below the user management root folder: point it at the temp folder.
            typeof(CmUserFileAccess).GetField("m_RootFolder", BindingFlags.Static | BindingFlags.NonPublic).SetValue(null, m_Folder);
            // The module is started only after the static root folder has been set, so it opens
            // its database in the temp folder.
            m_Module = StartModule();
            // From here on, logon and logoff through LogonData go to this module.
            LogonData.InstallCustomUserManagementModule(m_Module);
            LogonData.SetUnitTestUserMode(true, new UserDatabasePolicies());
            try
            {
                // A constructor that throws leaves no instance for xUnit to dispose, so the catch
                // below logs off, shuts the module down and deletes the folder itself, then
                // rethrows.
                LogonData.DoLogon("cmadmin", "admin", null, false);
            }
            catch
            {
                Dispose();
                throw;
            }
        }

        public void Dispose()
        {
            // The session ends before the module shuts down, and the folder is removed last.
            LogonData.DoLogoff();
            m_Module.ShutDown();
            if (Directory.Exists(m_Folder))
                Directory.Delete(m_Folder, true);
        }

        private static ICmUserModule StartModule()
        {
            // Each call gives a new module on the same root folder, so a second module reads what
            // the first one saved there.
            ICmUserModule module = UnitTestInterface.CreateXmlModule();
            module.StartUp();
            return module;
        }

        private void CreateUser(string name)
        {
            // Every user made here gets the full name "<name> Lab" and one fixed password, which
            // later tests log on with.
            var user = new UserData { Name = name, FullName = name + " Lab" };
            user.SetLogonPassword("Secret123!");
            m_Module.CreateUser(new CreateUserCommand { UserData = new FullUserData(user, null, null) });
        }

        private void CreateRole(string name)
        {
            m_Module.ManageRoles(new ManageRolesCommand { Create = new[] { new Role(name, Privileges.AllPrivileges) } });
        }

        [Fact]
        public void CreatedUserAndRole_AreFoundAgainByAModuleOnTheSavedDatabase()
        {
            CreateUser("anna");
            CreateRole("Reviewers");
            // Pending changes are written to the folder before a second module is started to read
            // them.
            UnitTestInterface.SaveDirtyDataOf(m_Module);

            ICmUserModule reloaded = StartModule();
            try
            {
                var found = reloaded.GetCmUserData(new GetCmUserDataCommand { WantFullUserDataByName = "anna", WantRoles = true });
                Assert.Equal("anna Lab", found.FullUserDataList.Single().FullName);
                Assert.Contains(found.Roles, role => role.Name == "Reviewers");
                // "Full Access" is not created by this test, so the saved database also keeps
                // roles it held before.
                Assert.Contains(found.Roles, role => role.Name == "Full Access");
            }
            finally
            {
                // The second module is shut down even when an assertion fails, so it does not
                // outlive the test.
                reloaded.ShutDown();
            }
        }

        [Fact]
        public void ASecondUserOrRoleOfTheSameName_IsRefusedWithItsErrorCode()
        {
            CreateUser("anna");
            CreateRole("Reviewers");

            var user = Assert.Throws<UserManagementException>(() => CreateUser("anna"));
            // The two refusals carry codes of different types: the user's code is compared as the
            // int of UserManagementError, the role's as the exception's own ErrorId.
            Assert.Equal((int)UserManagementError.DuplicateUserName, user.ErrorCode);
            Assert.Contains("anna", user.Message);

            var role = Assert.Throws<UserManagementException>(() => CreateRole("Reviewers"));
            Assert.Equal(UserManagementException.ErrorId.RoleNameAlreadyExists, role.ErrorCode);
            Assert.Contains("Reviewers", role.Message);
        }

        /// <summary>A logon with a wrong password is refused and counted against the retry limit (5 by default).</summary>
        [Fact]
        public void AWrongLogonPassword_IsRefusedAndCounted()
        {
            CreateUser("anna");

            // The logon goes straight to the module rather than through LogonData, so the
            // administrator's session stays in place.
            LogonResult result = m_Module.Logon(new LogonCommand("anna", "wrong", null));
            Assert.Equal("WrongPassword", result.Result);
            // A first wrong password sets the counter to 1.
            Assert.Equal(1, result.NewWrongPasswordCounterValue);
        }

        /// <summary>A user whose role grants the user database privilege but who holds no admin rights may not create roles.</summary>
        [Fact]
        public void CreatingARoleWithoutTheRightToManageRoles_IsRefusedWithTheAccessDeniedMessage()
        {
            var role = new Role("Reviewers", Privileges.AllPrivileges);
            m_Module.ManageRoles(new ManageRolesCommand { Create = new[] { role } });
            var user = new UserData { Name = "anna", FullName = "anna Lab" };
            user.SetLogonPassword("Secret123!");
            // Unlike CreateUser, the third argument carries the new role's Id, so anna holds the
            // Reviewers role.
            m_Module.CreateUser(new CreateUserCommand { UserData = new FullUserData(user, null, new[] { role.Id }) });
            // The administrator logs off and anna logs on, so the CreateRole below runs with
            // anna's rights; Dispose later logs anna off.
            LogonData.DoLogoff();
            LogonData.DoLogon("anna", "Secret123!", null, false);

            var error = Assert.Throws<UserManagementAdminAccessDeniedException>(() => CreateRole("Auditors"));
            Assert.Equal("You do not have enough administration rights: You are not allowed to manage roles.", error.Message);
        }

        /// <summary>An unchanged role ahead of a renamed one in the change list does not stop the rename.</summary>
        [Fact]
        public void ARoleChangeAfterAnUnchangedRole_IsApplied()
        {
            CreateRole("Reviewers");
            CreateRole("Auditors");
            var roles = m_Module.GetCmUserData(new GetCmUserDataCommand { WantRoles = true }).Roles;
            // Both entries are copies of the stored roles: the Reviewers copy is left unchanged
            // and placed first, the Auditors copy is renamed to Inspectors.
            var renamed = new Role(roles.Single(role => role.Name == "Auditors")) { Name = "Inspectors" };
            m_Module.ManageRoles(new ManageRolesCommand { Change = new[] { new Role(roles.Single(role => role.Name == "Reviewers")), renamed } });

            Assert.Contains(m_Module.GetCmUserData(new GetCmUserDataCommand { WantRoles = true }).Roles, role => role.Name == "Inspectors");
        }

        /// <summary>An unchanged access group ahead of a renamed one in the change list does not stop the rename.</summary>
        [Fact]
        public void AnAccessGroupChangeAfterAnUnchangedGroup_IsApplied()
        {
            m_Module.ManageAccessGroups(new ManageAccessGroupsCommand { Create = new[] { new AccessGroup("Lab"), new AccessGroup("QA") } });
            var groups = m_Module.GetCmUserData(new GetCmUserDataCommand { WantAccessGroups = true }).AccessGroups;
            // As with the roles above, the unchanged Lab copy comes before the renamed one in the
            // change list.
            var renamed = new AccessGroup(groups.Single(group => group.Name == "QA")) { Name = "QC" };
            m_Module.ManageAccessGroups(new ManageAccessGroupsCommand { Change = new[] { new AccessGroup(groups.Single(group => group.Name == "Lab")), renamed } });

            Assert.Contains(m_Module.GetCmUserData(new GetCmUserDataCommand { WantAccessGroups = true }).AccessGroups, group => group.Name == "QC");
        }

        [Fact]
        public void MakingAUserNonInteractive_IsStored()
        {
            CreateUser("anna");
            // The user is edited as a copy of the fetched data and then written back with
            // ChangeUser.
            var anna = new FullUserData(m_Module.GetCmUserData(new GetCmUserDataCommand { WantFullUserDataByName = "anna" }).FullUserDataList.Single());
            anna.IsInteractive = false;
            m_Module.ChangeUser(new ChangeUserCommand(anna, true, false, false));

            Assert.False(m_Module.GetCmUserData(new GetCmUserDataCommand { WantFullUserDataByName = "anna" }).FullUserDataList.Single().IsInteractive);
        }

        [Fact]
        public void APrivilegedActionDeletedOnItsOwn_IsGoneFromTheSavedDatabase()
        {
            Guid common = OrgUnit.CommonOrgUnit.Id;
            string id = PrivilegedActions.ProcessingMethod.Modify;
            // Both commands act on the common org unit, which the reloaded module is asked for
            // below.
            m_Module.SetGlobalPolicies(new SetGlobalPoliciesCommand { OrgUnitId = common, ChangePrivilegedActions = new[] { new PrivilegedAction(id, true) } });
            // The first save stores the action, so the delete that follows is a change to data
            // already saved.
            UnitTestInterface.SaveDirtyDataOf(m_Module);
            // This command carries only a deletion, with nothing created or changed alongside it.
            m_Module.SetGlobalPolicies(new SetGlobalPoliciesCommand { OrgUnitId = common, DeletePrivilegedActions = new[] { id } });
            UnitTestInterface.SaveDirtyDataOf(m_Module);

            ICmUserModule reloaded = StartModule();
            try
            {
                var actions = reloaded.ManagePrivilegedActions(new ManagePrivilegedActionsCommand { WantPrivilegedActions = new[] { common } }).PrivilegedActions[common];
                Assert.DoesNotContain(actions, action => action.Id == id);
            }
            finally
            {
                reloaded.ShutDown();
            }
        }

        [Fact]
        public void DeletingTheBuiltInSchedulerAccount_IsRefused()
        {
            // The scheduler's built-in user id is refused as an invalid user id.
            var error = Assert.Throws<UserManagementException>(() => m_Module.DeleteUser(new DeleteUserCommand(UserManagerConst.USER_ID_SCHEDULER)));
            Assert.Equal((int)UserManagementError.InvalidUserId, error.ErrorCode);
        }

        /// <summary>An autogenerated password that is not mailed reaches the caller, and the user can log on with it.</summary>
        [Fact]
        public void AnAutogeneratedPasswordNotSentByMail_IsReturnedToTheCaller()
        {
            CreateUser("anna");
            Guid anna = m_Module.GetCmUserData(new GetCmUserDataCommand { WantFullUserDataByName = "anna" }).FullUserDataList.Single().Id;

            // The reset generates the password and returns it in NewLogonPassword, and a logon
            // with that value must give "OK".
            var result = m_Module.ResetUserPassword(new ResetUserPasswordCommand { UserId = anna, ResetLogonPassword = true, AutogeneratePassword = true });

            Assert.Equal("OK", m_Module.Logon(new LogonCommand("anna", result.NewLogonPassword, null)).Result);
        }
    }
}
