/*
 * Exercises stored data items against a live vault: each test builds items in one item cache
 * inside a CacheTransactionScope and completes the scope, then opens a fresh cache to read them
 * back, so what is asserted came through the vault and not from objects still in memory. xUnit
 * makes a new instance of the class for each test, so every test gets its own DataVault, which
 * Dispose tears down. CreateSequence gives the common starting point, and Injection picks one
 * injection of a sequence by name. Opening a cache makes it ItemCache.Current, so tests that use
 * two clients set Current back by hand before acting as the earlier one.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Transactions;
using Mivotor.Chromeleon.Common.DataTypes;
using Mivotor.Chromeleon.Common.UserManagement.Commands;
using Mivotor.Chromeleon.Common.UserManagement.Core;
using Mivotor.Chromeleon.Common.UserManagement.Data;
using Mivotor.Chromeleon.Common.UserManagement.Logon;
using Mivotor.Chromeleon.Common.UserManagement.Service;
using Mivotor.Chromeleon.Data.Common.Replication.Contracts.Data;
using Mivotor.Chromeleon.Data.Common.Replication.DataAccess;
using Mivotor.Chromeleon.Data.DataTransfer;
using Mivotor.Chromeleon.Data.Locking;
using Mivotor.Chromeleon.Data.Server;
using Mivotor.Chromeleon.Data.Server.Replication;
using Mivotor.Chromeleon.RawData;
using Mivotor.Chromeleon.Common.TxpCreation.Data;
using Mivotor.Common.Serialization;
using Xunit;

namespace Mivotor.Chromeleon.Data.DataItems.Tests
{
    /// <summary>
    /// The data items of 018 in a data vault on PostgreSQL: made, changed and committed in one
    /// item cache, read by another.
    /// </summary>
    public class DataItemsTests : IDisposable
    {
        /// <summary>
        /// One vault per test instance; its constructor logs on the administrator and creates the
        /// first vault, whose URL is m_Vault.Url.
        /// </summary>
        private readonly DataVault m_Vault = new DataVault();

        /// <summary>
        /// Run by xUnit after each test; the vault unmounts its vaults, ends the caches, logs off
        /// and deletes its temporary folder.
        /// </summary>
        public void Dispose()
        {
            m_Vault.Dispose();
        }

        /// <summary>A folder "Samples" with the sequence "Run 1" and its injections "Blank" and "Standard", committed.</summary>
        private Uri CreateSequence()
        {
            // The URL is returned rather than the object, so each test reads the sequence again
            // through a cache of its own.
            using (m_Vault.OpenCache())
            using (var scope = new CacheTransactionScope())
            {
                // The folder is made directly below the vault's data source, found by the vault's
                // URL.
                var folder = new SubFolder("Samples", ItemCache.GetItem<IDataSource>(m_Vault.Url));
                var sequence = new Sequence("Run 1", folder);
                // Injections are made in this order, and the tests that expect "Blank" before
                // "Standard" rely on it.
                new Injection("Blank", sequence);
                new Injection("Standard", sequence);
                scope.Complete();
                return sequence.Url;
            }
        }

        /// <summary>
        /// Single throws when no injection or more than one has the name, so a missing or doubled
        /// injection fails the test here.
        /// </summary>
        private static IInjection Injection(ISequence sequence, string name)
        {
            return sequence.Injections.Cast<IInjection>().Single(injection => injection.Name == name);
        }

        [Fact]
        public void AFolderAndASequenceWithInjections_AreStoredInTheVault()
        {
            Uri sequenceUrl = CreateSequence();

            using (m_Vault.OpenCache())
            {
                var sequence = ItemCache.GetItem<ISequence>(sequenceUrl);
                Assert.Equal("Samples", sequence.Parent.Name);
                // Compares the names in order, so the injections must come back in the order they
                // were created.
                Assert.Equal(new[] { "Blank", "Standard" }, sequence.Injections.Cast<IDataItem>().Select(injection => injection.Name));
            }
        }

        [Fact]
        public void CustomFieldValuesOfInjections_AreStoredWithTheSequence()
        {
            Uri sequenceUrl = CreateSequence();
            using (m_Vault.OpenCache())
            using (var scope = new CacheTransactionScope())
            {
                var sequence = ItemCache.GetItem<ISequence>(sequenceUrl);
                // The field is added to the injections' collection of the sequence, so every
                // injection gets a value for it; "Lot" is the short name used for lookups, "Lot
                // number" the long name.
                sequence.Injections.CustomFields.Add("Lot", "Lot number", new TypeString(32));
                ((IStringValue)Injection(sequence, "Standard").CustomFieldValues.GetByShortName("Lot").Value).Value = "L-42";
                scope.Complete();
            }

            // A second cache, so the field and its value are read from what was committed.
            using (m_Vault.OpenCache())
            {
                var sequence = ItemCache.GetItem<ISequence>(sequenceUrl);
                Assert.Equal("Lot number", sequence.Injections.CustomFields.Cast<ICustomField>().Single().LongName);
                Assert.Equal("L-42", ((IStringValue)Injection(sequence, "Standard").CustomFieldValues.GetByShortName("Lot").Value).Value);
                // Blank never had a value set and reads back as the empty string, not null.
                Assert.Equal(string.Empty, ((IStringValue)Injection(sequence, "Blank").CustomFieldValues.GetByShortName("Lot").Value).Value);
            }
        }

        /// <summary>
        /// A custom raw item of an injection (as 011's chromatogram cache and 020's sieve results
        /// store their bytes) is saved with its file and read back by another client.
        /// </summary>
        [Fact]
        public void ACustomRawItemOfAnInjection_IsReadBackWithItsBytes()
        {
            Uri sequenceUrl = CreateSequence();
            // 256 bytes, 0 through 255, each byte value once, so a dropped, moved or altered byte
            // breaks the equality below.
            var bytes = Enumerable.Range(0, 256).Select(i => (byte)i).ToArray();
            using (m_Vault.OpenCache())
            using (var scope = new CacheTransactionScope())
            {
                // The raw item takes its bytes from the stream and is attached to Standard under
                // the name "ChromatogramCacheData", the key it is looked up by later.
                new CustomRawItem(new MemoryStream(bytes), "ChromatogramCacheData", Injection(ItemCache.GetItem<ISequence>(sequenceUrl), "Standard"));
                scope.Complete();
            }

            using (m_Vault.OpenCache())
            {
                ICustomRawItem item;
                // TryGetValue on the concrete Injection's CustomRawItems, keyed by the name given
                // when the item was made.
                Assert.True(((Injection)Injection(ItemCache.GetItem<ISequence>(sequenceUrl), "Standard")).CustomRawItems.TryGetValue("ChromatogramCacheData", out item));
                Assert.True(item.HasFile);
                var read = new MemoryStream();
                // The stored bytes are written into a fresh stream, whose array is compared with
                // the original.
                item.WriteBinaryDataTo(new BinaryWriter(read));
                Assert.Equal(bytes, read.ToArray());
            }
        }

        [Fact]
        public void AShortcutAssociatedFileWithAComment_KeepsTheCommentWhenWrittenAndReadBack()
        {
            // A unique temporary path: the GUID in "N" form is 32 hex digits without hyphens, so
            // repeated runs do not share a file.
            string path = Path.Combine(Path.GetTempPath(), "018-" + Guid.NewGuid().ToString("N") + ".txt");
            // The file exists before the AssociatedFile is made, and the finally block deletes it
            // even when an assertion fails.
            File.WriteAllText(path, "log");
            try
            {
                using (m_Vault.OpenCache())
                {
                    // A round trip through the writer's XML in memory; nothing here is saved to
                    // the vault.
                    var writer = new CmDataWriter();
                    writer.Target.WriteObject("File", new AssociatedFile(path, true, "balance log"));

                    // The reader works on the writer's XML document directly, is given
                    // AssociatedFile among its types, and looks the object up by the same key
                    // "File".
                    var read = new CmDataReader(writer.XmlDocument, new[] { typeof(AssociatedFile) }).Source.ReadKnownObject<AssociatedFile>("File");
                    // The path given to the constructor comes back as ShortcutPath, and the third
                    // argument as Comment.
                    Assert.Equal(path, read.ShortcutPath);
                    Assert.Equal("balance log", read.Comment);
                }
            }
            finally
            {
                File.Delete(path);
            }
        }

        [Fact]
        public void AReportDefinitionStoredByOneClient_IsReadByAnother()
        {
            Uri url;
            using (m_Vault.OpenCache())
            using (var scope = new CacheTransactionScope())
            {
                var folder = new SubFolder("Reports", ItemCache.GetItem<IDataSource>(m_Vault.Url));
                // The XML holds one Sheet named "Summary"; only the URL is kept for the second
                // cache.
                url = new ReportDefinition("Template", "<Report><Sheet name=\"Summary\"/></Report>", folder).Url;
                scope.Complete();
            }

            using (m_Vault.OpenCache())
            {
                // The XPath selects the name attribute of /Report/Sheet, so the stored text must
                // come back as a parsed document.
                Assert.Equal("Summary", ItemCache.GetItem<IReportDefinition>(url).XmlData.SelectSingleNode("/Report/Sheet/@name").Value);
            }
        }

        [Fact]
        public void AChangeCommittedByAnotherClient_IsSeenAfterAReload()
        {
            Uri sequenceUrl = CreateSequence();
            // The reader's cache is kept in a variable so it can be made current again after the
            // inner cache.
            using (var reader = m_Vault.OpenCache())
            {
                var blank = Injection(ItemCache.GetItem<ISequence>(sequenceUrl), "Blank");
                // Loads Blank in the reader before the change, so this object holds the old, empty
                // comment.
                Assert.Equal(string.Empty, blank.Comment.Value);

                // Opening this cache makes it current, and the change is committed through it.
                using (m_Vault.OpenCache())
                using (var scope = new CacheTransactionScope())
                {
                    Injection(ItemCache.GetItem<ISequence>(sequenceUrl), "Blank").Comment.Value = "needle rinsed";
                    scope.Complete();
                }

                // The inner cache was the last one made current, so the reader is set back as
                // current before its copy is reloaded.
                ItemCache.Current = reader;
                // Reload returns true, and the same blank object then shows the committed comment:
                // the object is refreshed in place.
                Assert.True(ItemCache.Reload(blank.Url));
                Assert.Equal("needle rinsed", blank.Comment.Value);
            }
        }

        [Fact]
        public void AnItemLockedByOneClient_IsRefusedToAnotherUntilReleased()
        {
            Uri sequenceUrl = CreateSequence();
            using (var owner = m_Vault.OpenCache())
            {
                var sequence = ItemCache.GetItem<ISequence>(sequenceUrl);
                // The owner's cache takes the lock; the second argument is passed as null.
                LockingComponent.RequestLocks(new IDataItem[] { sequence }, null);
                Assert.Equal(LockableItemStates.Locked, sequence.LockStatus.CurrentState);

                using (var other = m_Vault.OpenCache())
                {
                    // The second client gets its own object for the same URL.
                    var seen = ItemCache.GetItem<ISequence>(sequenceUrl);
                    LockingComponent.RequestLocks(new IDataItem[] { seen }, null);
                    // The other client's request ends in the state LockedByOtherInstance rather
                    // than an exception.
                    Assert.Equal(LockableItemStates.LockedByOtherInstance, seen.LockStatus.CurrentState);

                    // The inner OpenCache left the other cache current, so the owner is made
                    // current again before releasing the lock it took.
                    ItemCache.Current = owner;
                    LockingComponent.ReleaseLocks(new IDataItem[] { sequence });
                    // Checks only that the state is no longer Locked, not which state follows.
                    Assert.NotEqual(LockableItemStates.Locked, sequence.LockStatus.CurrentState);

                    ItemCache.Current = other;
                    // With the lock released, the other client's request now succeeds.
                    LockingComponent.RequestLocks(new IDataItem[] { seen }, null);
                    Assert.Equal(LockableItemStates.Locked, seen.LockStatus.CurrentState);
                }
            }
        }

        [Fact]
        public void ARecursiveRevoke_IsRefusedToAUserWithoutTheRevokeLockPrivilege()
        {
            Uri sequenceUrl = CreateSequence();
            // A role with every privilege but that of revoking locks, and a user holding it.
            var users = (ICmUserModule)typeof(DataVault).GetField("m_Users", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(m_Vault);
            // The role gets every privilege in AllPrivileges except RevokeLock.
            var role = new Role("No revoking", Privileges.AllPrivileges.Where(privilege => privilege != Privileges.RevokeLock));
            users.ManageRoles(new ManageRolesCommand { Create = new[] { role } });
            var user = new UserData { Name = "anna", FullName = "Anna Lab" };
            user.SetLogonPassword("Secret123!");
            // The user is created holding the new role, referred to by its id.
            users.CreateUser(new CreateUserCommand { UserData = new FullUserData(user, null, new[] { role.Id }) });

            using (m_Vault.OpenCache())
            {
                var sequence = ItemCache.GetItem<ISequence>(sequenceUrl);
                // The lock is taken while the administrator that DataVault logged on is still the
                // user.
                LockingComponent.RequestLocks(new IDataItem[] { sequence }, null);
                // The logged-on user changes while the first cache still holds the lock.
                LogonData.DoLogoff();
                LogonData.DoLogon("anna", "Secret123!", null, false);

                using (m_Vault.OpenCache())
                {
                    var seen = ItemCache.GetItem<ISequence>(sequenceUrl);
                    // The recursive revoke is refused with MissingPrivilegeException; the request
                    // after it shows the lock still belongs to the first client.
                    Assert.Throws<MissingPrivilegeException>(() => LockingComponent.RevokeLocksRecursive(new IDataItem[] { seen }));
                    LockingComponent.RequestLocks(new IDataItem[] { seen }, null);
                    Assert.Equal(LockableItemStates.LockedByOtherInstance, seen.LockStatus.CurrentState);
                }
            }
        }

        [Fact]
        public void ARename_LeavesAnAuditTrailEntryOfTheUser()
        {
            Uri sequenceUrl = CreateSequence();
            using (m_Vault.OpenCache())
            using (var scope = new CacheTransactionScope())
            {
                var sequence = ItemCache.GetItem<ISequence>(sequenceUrl);
                // The rename is committed by the scope like any other change.
                sequence.Name = "Run 2";
                scope.Complete();
                // The URL is read again after the rename, and the second cache looks the sequence
                // up by it.
                sequenceUrl = sequence.Url;
            }

            using (m_Vault.OpenCache())
            {
                var sequence = ItemCache.GetItem<ISequence>(sequenceUrl);
                // Single requires exactly one Renamed entry in the item's audit trail.
                var entry = sequence.ItemAuditTrail.Single(e => e.Operation == ItemOperation.Renamed);
                Assert.Contains("Run 1", entry.Description);
                Assert.Contains("Run 2", entry.Description);
                // "cmadmin" is the account DataVault's constructor logged on, so the entry names
                // the user who made the change.
                Assert.Equal("cmadmin", entry.TransactionLogEntry.User.Name);
            }
        }
        /// <summary>
        /// A save the vault refuses (a signal whose metadata lacks the label, driver and user the
        /// signal writer requires) is rolled back fully, its chromatogram too, which asks for its
        /// sequence that was never stored: the error is the save's own, and the transaction no
        /// longer pends in the item cache.
        /// </summary>
        [Fact]
        public void AFailedSave_IsRolledBackFullyWithItsOwnError()
        {
            using (m_Vault.OpenCache())
            {
                // Assert.Throws wraps the whole using block, so the exception may come from the
                // work or from the scope's disposal.
                var failure = Assert.Throws<TransactionAbortedException>(() =>
                {
                    using (var scope = new CacheTransactionScope())
                    {
                        // The sequence is new in this transaction and sits directly below the
                        // vault's data source.
                        var injection = new Injection("Blank", new Sequence("Run 1", ItemCache.GetItem<IDataSource>(m_Vault.Url)));
                        // Three points, 0.01 apart on the time axis.
                        var points = new DataPointList { new DataPoint(0, 1), new DataPoint(0.01, 3), new DataPoint(0.02, 1) };
                        new Signal(new NativeSignalReader(points, new SignalMetadata
                        {
                            ChannelName = "UV_VIS_1", TimeAxis = new Axis("min", "Time"), SignalAxis = new Axis("mAU", "Absorbance"),
                            IsFinished = true, IsContinuous = true,
                        }), injection);
                        scope.Complete();
                    }
                });
                // Two levels of InnerException are unwrapped to reach the ArgumentException, and
                // only the start of its message is compared.
                Assert.StartsWith("The signal metadata is not complete.", Assert.IsType<ArgumentException>(failure.InnerException.InnerException).Message);
                // After the failure no transaction is left among the pending ones.
                Assert.Empty(TransactionHelper.PendingTransactions);
            }
        }

        [Fact]
        public void ASequenceCarriedInADataTransferPackage_IsStoredInAnotherVault()
        {
            Uri sequenceUrl = CreateSequence();
            // A second vault in a schema of its own, served by the same in-process server.
            Uri otherVault = m_Vault.CreateVault();
            Guid folderId;
            using (m_Vault.OpenCache())
            using (var scope = new CacheTransactionScope())
            {
                Injection(ItemCache.GetItem<ISequence>(sequenceUrl), "Standard").Comment.Value = "carried";
                // One scope touches both vaults: the comment in the first and the "Received"
                // folder in the second, whose id the insert needs later.
                folderId = new SubFolder("Received", ItemCache.GetItem<IDataSource>(otherVault)).Id;
                scope.Complete();
            }

            // The sequence's transfer data in a transaction package, in the binary form packages travel in.
            var stream = new MemoryStream();
            using (m_Vault.OpenCache())
            {
                var sequence = ItemCache.GetItem<ISequence>(sequenceUrl);
                // The transfer data covers the sequence, with IncludeDataStore set as well.
                SaveCommand command = new ItemTransferMapping().CreateTransferData(sequence, TransferDataOptions.Sequence | TransferDataOptions.IncludeDataStore);
                // The package is written into the stream; it is read back below from a new
                // MemoryStream over its bytes, since this stream's position is left at its end.
                new TransactionPackage(sequenceUrl, sequence.Id, command, true, false).SerializeToStream(stream, true);
            }

            // The receiving vault inserts the items below its folder, as a copy of the sent sequence.
            SaveCommand received = SerializationHelper.ReadFromStream<TransactionPackage>(new MemoryStream(stream.ToArray()), true).SaveCommand;
            using (m_Vault.OpenCache())
            {
                // A service facade for the receiving vault, handed to DataBaseAccess through a
                // factory built around it.
                var facade = new DataVaultServiceFacadeFactory().CreateDataVaultServiceFacadeInstance(otherVault, ItemCache.GetItem<IDataSource>(otherVault));
                using (var access = new DataBaseAccess(otherVault, new DataVaultServiceFacadeFactory(facade)))
                {
                    // The received command is set up for insertion below the folder with that id,
                    // with audit trail information marking it as a copy of the sent sequence.
                    received.PrepareForInsert(folderId, DataAuditTrailInfoForInsert.CreateForCopy(sequenceUrl, otherVault), null, null, false);
                    // The command takes the current transaction before the save, and the save is
                    // committed after it.
                    received.SetCurrentTransaction();
                    access.Save(received);
                    access.CommitSave();
                }
            }

            using (m_Vault.OpenCache())
            {
                // The folder's URL is the vault's URL with "/Received" appended; Single expects
                // exactly one sequence in it.
                var sequence = ItemCache.GetItem<IFolder>(new Uri(otherVault + "/Received")).Sequences.Cast<ISequence>().Single();
                Assert.Equal("Run 1", sequence.Name);
                Assert.Equal(new[] { "Blank", "Standard" }, sequence.Injections.Cast<IDataItem>().Select(injection => injection.Name));
                // The comment was set on the sending side before packaging, so it must have
                // travelled with the package.
                Assert.Equal("carried", Injection(sequence, "Standard").Comment.Value);
            }
        }
    }
}
