/*
 * Tests the raw file service in-process, each against a data vault installed in a fresh temporary
 * folder. A vault is installed through the Connect handshake, with a clock registered in a service
 * locator scope. A test creates a file in one transaction and appends data in others, then checks
 * what GetFileData and GetFileInformation return once those transactions are finished. The Vault
 * helper bundles the install, create, append-and-commit and teardown steps that the later tests
 * share; the first test does the same steps inline. Teardown uninstalls the vault, then disposes
 * the scope, then deletes the folder.
 */
using System;
using System.IO;
using System.Linq;
using System.Text;
using Brimerel.Chromeleon;
using Mivotor.Chromeleon.Common;
using Mivotor.Chromeleon.Data.Common;
using Mivotor.Chromeleon.Data.Common.RawFileService;
using Mivotor.Chromeleon.RawData;
using Mivotor.Common.Serialization;
using Xunit;

namespace Mivotor.Chromeleon.Data.RawFileServer.Server.Tests
{
    /// <summary>
    /// The raw file service of a data vault in a folder of its own: a client connects, writes a
    /// signal file in a transaction, commits it and reads it back.
    /// </summary>
    public class RawFileServerTests
    {
        [Fact]
        public void SignalFileWrittenInATransactionIsServedBackAfterTheCommit()
        {
            // A folder named after a new GUID keeps repeated or parallel runs from sharing a vault
            // on disk; the finally block deletes it recursively.
            string root = Path.Combine(Path.GetTempPath(), "061-vault-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(root);
            // The name takes the first 8 hex digits of a new GUID, giving "Vault" plus 8
            // characters; every later command and the uninstall address the vault by this name.
            string vault = "Vault" + Guid.NewGuid().ToString("N").Substring(0, 8);
            // The scope is created before the try block, so the finally block can always dispose
            // it, even when the install throws.
            var scope = new ServiceLocatorScope();
            try
            {
                // The host of the data vault service provides the clock (as its configuration does).
                scope.AddService<ITimeProvider>(new StandardTimeProvider());
                var service = new RawFileServiceExtImplementation();
                // The install command carries the vault name, a new vault id, the folder and the
                // schema version; sending it inside the handshake makes Connect install the vault
                // as well.
                var install = new InstallDatasourceCommand(new DatasourceDiscoveryInformation(vault, Guid.NewGuid(), root, SchemaVersions.VersionWithCompressedAuditTrail));
                var handShake = service.Connect(new XmlSerializationAdapter<HandShakeCommand>(new HandShakeCommand(ProductInfo.DataLayerVersion, install)));
                // A fresh install is expected because the random name cannot match a vault left
                // from another run.
                Assert.False(handShake.DataObject.InstallDatasourceResult.WasAlreadyInstalled);

                // A Guid.Empty transaction id makes CreateFile open a new transaction; the result
                // returns its id together with the new file's identification.
                var created = service.CreateFile(new XmlSerializationAdapter<CreateFileCommand>(
                    new CreateFileCommand(vault, Guid.Empty, FileIdentification.FileType.RawFile, FileIdentification.FileTypeEx.Signal))).DataObject;
                FileIdentification file = created.NewFile;

                byte[] signal = Signal();
                // Passing the create transaction's id adds the data to the still uncommitted file;
                // the returned TransactionId is the one that is finished below.
                var added = service.AddFileData(new AddFileDataCommand(file, created.TransactionId, signal));

                // Before the commit other transactions see nothing of the file.
                Assert.Empty(service.GetFileData(new GetFileDataCommand(file, 0, signal.Length, Guid.Empty)).Data);

                // Commit set and rollback cleared finishes the transaction, and only after this do
                // readers outside it see the file and its bytes.
                service.FinishTransaction(new XmlSerializationAdapter<FinishTransactionCommand>(new FinishTransactionCommand(vault, added.TransactionId, true, false)));

                // Reading from offset 0 for the full length returns exactly the bytes that were
                // written.
                Assert.Equal(signal, service.GetFileData(new GetFileDataCommand(file, 0, signal.Length, Guid.Empty)).Data);
                // The read starts 2 bytes before the end and asks for 100 bytes, but it is cut at
                // the end of the file: for a length L it returns only bytes L-2 and L-1, with no
                // padding.
                Assert.Equal(new byte[] { signal[signal.Length - 2], signal[signal.Length - 1] },
                    service.GetFileData(new GetFileDataCommand(file, signal.Length - 2, 100, Guid.Empty)).Data);
                var information = service.GetFileInformation(new XmlSerializationAdapter<GetFileInformationCommand>(
                    new GetFileInformationCommand(file, Guid.Empty, false))).DataObject;
                // Read outside the transaction, the committed file exists and its size equals the
                // number of bytes written.
                Assert.True(information.FileExists);
                Assert.Equal(signal.Length, information.FileSize);
            }
            finally
            {
                // The false flag uninstalls the vault through the process-wide core module, before
                // the scope and the folder go.
                RawFileServerCoreModule.Instance.InstallDatasource(new InstallDatasourceCommand(vault, false));
                scope.Dispose();
                Directory.Delete(root, true);
            }
        }

        /// <summary>
        /// Checks that a partial read between two appends leaves the append position unchanged.
        /// </summary>
        [Fact]
        public void AuditTrailAppendedAfterAReadFollowsTheEarlierBlocks()
        {
            using (var vault = new Vault())
            {
                FileIdentification file = vault.CreateAuditTrail();
                byte[] first = Encoding.UTF8.GetBytes("<CmData><Message>first</Message></CmData>");
                byte[] second = Encoding.UTF8.GetBytes("<CmData><Message>second</Message></CmData>");
                vault.AddAndCommit(file, first);

                // A client reads the start of the trail before the next messages are appended.
                Assert.Equal(first.Take(5), vault.Service.GetFileData(new GetFileDataCommand(file, 0, 5, Guid.Empty)).Data);
                vault.AddAndCommit(file, second);

                // The 1000 bytes asked for exceed both blocks together, so the whole file comes
                // back: the second block starts directly after the first, with nothing lost or
                // repeated.
                Assert.Equal(first.Concat(second), vault.Service.GetFileData(new GetFileDataCommand(file, 0, 1000, Guid.Empty)).Data);
            }
        }

        [Fact]
        public void CommitThatFailsWithoutRollbackLeavesTheTransactionToTheClient()
        {
            using (var vault = new Vault())
            {
                FileIdentification file = vault.CreateAuditTrail();
                byte[] trail = Encoding.UTF8.GetBytes("<CmData><Message>first</Message></CmData>");
                vault.AddAndCommit(file, trail);

                // Data in the compressed form that holds no audit trail block cannot be committed.
                var compressed = new FileIdentification(vault.Name, file.FileId, null, FileIdentification.FileTypeEx.CompressedAuditTrail);
                // The id of the file is reused but addressed as a compressed audit trail;
                // Guid.Empty opens a new transaction, whose id is kept so it can be finished
                // twice.
                Guid transactionId = vault.Service.AddFileData(new AddFileDataCommand(compressed, Guid.Empty, new byte[] { 1, 2, 3, 4 })).TransactionId;
                // Commit without rollback throws, and the failure leaves the transaction open.
                Assert.ThrowsAny<Exception>(() => vault.Finish(transactionId, true, false));

                // The transaction stays open, so the client can roll it back; the file is then free.
                vault.Finish(transactionId, false, true);
                // Installed datasources are keyed by the vault name in upper case.
                InstalledDatasource datasource = RawFileServerCoreModule.Instance.Unittest_Datasources[vault.Name.ToUpperInvariant()];
                using (var handle = datasource.OpenEntities.GetOrOpenEntity(file))
                {
                    // Opening this handle makes one accessing thread, so a count of exactly 1
                    // shows that the rolled-back transaction no longer holds the file; the using
                    // block releases the handle again.
                    Assert.Equal(1, handle.Entity.AccessingThreads);
                }
                // Only the first committed block is in the file; the bytes of the rolled-back
                // transaction never show up.
                Assert.Equal(trail, vault.Service.GetFileData(new GetFileDataCommand(file, 0, 1000, Guid.Empty)).Data);
            }
        }

        [Fact]
        public void ContentShorterThanAHeaderIsOfUnknownType()
        {
            // Four bytes are too short for any header, so the analysis returns UnknownEnumValue
            // instead of a file type.
            Assert.Equal(FileIdentification.FileTypeEx.UnknownEnumValue, Utilities.AnalyzeContent(new MemoryStream(new byte[] { 1, 2, 3, 4 })));
        }

        /// <summary>A data vault in a folder of its own, connected through the raw file service.</summary>
        private sealed class Vault : IDisposable
        {
            /// <summary>
            /// Each Vault has a folder and a name of its own, made the same way as in the first
            /// test.
            /// </summary>
            private readonly string m_Root = Path.Combine(Path.GetTempPath(), "061-vault-" + Guid.NewGuid().ToString("N"));
            private readonly ServiceLocatorScope m_Scope = new ServiceLocatorScope();

            public readonly string Name = "Vault" + Guid.NewGuid().ToString("N").Substring(0, 8);
            public readonly RawFileServiceExtImplementation Service = new RawFileServiceExtImplementation();

            /// <summary>
            /// Installing here means each test gets a connected vault as soon as it constructs one.
            /// </summary>
            public Vault()
            {
                Directory.CreateDirectory(m_Root);
                m_Scope.AddService<ITimeProvider>(new StandardTimeProvider());
                var install = new InstallDatasourceCommand(new DatasourceDiscoveryInformation(Name, Guid.NewGuid(), m_Root, SchemaVersions.VersionWithCompressedAuditTrail));
                Service.Connect(new XmlSerializationAdapter<HandShakeCommand>(new HandShakeCommand(ProductInfo.DataLayerVersion, install)));
            }

            /// <summary>
            /// The creation transaction is finished at once, so later appends can open their own
            /// transactions with Guid.Empty on a committed file.
            /// </summary>
            public FileIdentification CreateAuditTrail()
            {
                var created = Service.CreateFile(new XmlSerializationAdapter<CreateFileCommand>(
                    new CreateFileCommand(Name, Guid.Empty, FileIdentification.FileType.RawFile, FileIdentification.FileTypeEx.UncompressedAuditTrail))).DataObject;
                Finish(created.TransactionId, true, true);
                return created.NewFile;
            }

            /// <summary>
            /// Each call is one transaction, opened by the append and then finished, so blocks land
            /// in the file in call order.
            /// </summary>
            public void AddAndCommit(FileIdentification file, byte[] data)
            {
                Finish(Service.AddFileData(new AddFileDataCommand(file, Guid.Empty, data)).TransactionId, true, true);
            }

            public void Finish(Guid transactionId, bool commit, bool rollback)
            {
                // The service expects the finish command wrapped in the XML serialization adapter.
                Service.FinishTransaction(new XmlSerializationAdapter<FinishTransactionCommand>(new FinishTransactionCommand(Name, transactionId, commit, rollback)));
            }

            public void Dispose()
            {
                // Same teardown order as the first test: uninstall, release the clock scope, then
                // delete the folder.
                RawFileServerCoreModule.Instance.InstallDatasource(new InstallDatasourceCommand(Name, false));
                m_Scope.Dispose();
                Directory.Delete(m_Root, true);
            }
        }

        /// <summary>A signal stream: its header block, then a few points.</summary>
        private static byte[] Signal()
        {
            // The header and the points go through one BinaryWriter, so the points follow the
            // header block directly.
            var stream = new MemoryStream();
            var writer = new BinaryWriter(stream);
            new SignalHeader(writer, DataPointEncoding.BothValuesAsPlainDouble, "UV_VIS_1", Guid.NewGuid()).WriteToStream();
            for (int i = 0; i < 10; i++)
            {
                // Each point is two doubles, matching the plain double encoding named in the
                // header: for example i = 3 writes 0.3 and sin(3).
                writer.Write(i * 0.1);
                writer.Write(Math.Sin(i));
            }
            // Flush pushes any buffered bytes into the stream before ToArray copies them.
            writer.Flush();
            return stream.ToArray();
        }
    }
}
