/*
 * Tests the collection that lists a folder's items as rows. Each test commits a folder "Samples"
 * holding a folder and a sequence, then opens a new item cache, so the rows are built from stored
 * data. One test sorts the rows by name and checks the image keys and indexes that each row's type
 * resolves in the shared image list. The other adds a role lacking the folder-rename privilege,
 * logs on a user holding only that role and checks that the row's rename flag follows it while the
 * move flag does not.
 */
using System;
using System.ComponentModel;
using System.Linq;
using System.Reflection;
using Mivotor.Chromeleon.Common.UserManagement.Commands;
using Mivotor.Chromeleon.Common.UserManagement.Core;
using Mivotor.Chromeleon.Common.UserManagement.Data;
using Mivotor.Chromeleon.Common.UserManagement.Logon;
using Mivotor.Chromeleon.Common.UserManagement.Service;
using Mivotor.Chromeleon.Data;
using Mivotor.Chromeleon.Data.DataItems.Tests;
using Mivotor.Chromeleon.UserInterface.CommonControls.ContainedObjects;
using Xunit;

namespace Chromeleon.Tests.ContainedObjects
{
    /// <summary>
    /// The data browser's model (016) on a data vault of the tests (018's DataVault): the items of a
    /// folder as rows with their icons, and what the logged-on user may do with them.
    /// </summary>
    public class ContainedObjectsTests : IDisposable
    {
        private readonly DataVault m_Vault = new DataVault();

        public void Dispose()
        {
            m_Vault.Dispose();
        }

        /// <summary>The folder "Samples" holding the folder "Methods" and the sequence "Run 1", committed.</summary>
        private Uri CreateFolder()
        {
            // The cache opened here is disposed when the method returns, so each test reads the
            // folder through a cache of its own.
            using (m_Vault.OpenCache())
            using (var scope = new CacheTransactionScope())
            {
                var folder = new SubFolder("Samples", ItemCache.GetItem<IDataSource>(m_Vault.Url));
                new Sequence("Run 1", folder);
                new SubFolder("Methods", folder);
                scope.Complete();
                return folder.Url;
            }
        }

        [Fact]
        public void TheItemsOfAFolder_AreListedAsRowsWithTheIconsOfTheirTypes()
        {
            Uri folderUrl = CreateFolder();

            using (m_Vault.OpenCache())
            {
                var rows = new ContainedObjectsCollection(folderUrl, null, null);
                ((IBindingList)rows).ApplySort(ContainedObjectsCollection.ItemProperties["Name"], ListSortDirection.Ascending);

                // Folders come first, then the other items by name.
                Assert.Equal(new[] { "Methods", "Run 1" }, rows.Select(row => row.Name));
                Assert.Equal("Sequence", rows[1].Type.GetNormalImageKey());
                Assert.Equal("SubFolder", rows[0].Type.GetNormalImageKey());
                // A type's image index is expected to equal the position of its key in
                // ContainedObjectType.ImageList.
                Assert.Equal(ContainedObjectType.ImageList.Images.IndexOfKey("Sequence"), rows[1].Type.GetNormalImageIndex());
                Assert.NotEqual(rows[0].Type.GetNormalImageIndex(), rows[1].Type.GetNormalImageIndex());
                Assert.All(rows, row => Assert.True(row.Type.GetNormalImageIndex() >= 0));
            }
        }

        [Fact]
        public void RenamingAFolder_IsRefusedToAUserWithoutTheRenameFolderPrivilege()
        {
            Uri folderUrl = CreateFolder();
            using (m_Vault.OpenCache())
            {
                // Under the default logon the "Samples" row can be renamed, which is the baseline
                // the later check must differ from.
                Assert.True(new ContainedObjectsCollection(m_Vault.Url, null, null).Single(row => row.Name == "Samples").CanRename);
            }

            // A role with every privilege but that of renaming folders, and a user holding it.
            var users = (ICmUserModule)typeof(DataVault).GetField("m_Users", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(m_Vault);
            var role = new Role("No renaming", Privileges.AllPrivileges.Where(privilege => privilege != PrivilegeIDs.RenameFolder));
            users.ManageRoles(new ManageRolesCommand { Create = new[] { role } });
            var user = new UserData { Name = "anna", FullName = "Anna Lab" };
            user.SetLogonPassword("Secret123!");
            users.CreateUser(new CreateUserCommand { UserData = new FullUserData(user, null, new[] { role.Id }) });
            // The current user is logged off before the new user logs on, so rows built afterwards
            // use that user's privileges.
            LogonData.DoLogoff();
            LogonData.DoLogon("anna", "Secret123!", null, false);

            using (m_Vault.OpenCache())
            {
                var folder = new ContainedObjectsCollection(m_Vault.Url, null, null).Single(row => row.Name == "Samples");
                Assert.False(folder.CanRename);
                // CanMove stays true because only the rename privilege was left out of the role.
                Assert.True(folder.CanMove);
            }
        }
    }
}
