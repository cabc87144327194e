/*
 * Creates a procedure whose sequence name and location contain formulas, launches it for
 * instrument HPLC1, and checks the created sequence's name and its two parent folders. The vault
 * is created on a new database schema with a file root per schema and versioning off. The
 * procedure is saved in one cache and transaction. The launch runs in a second cache inside a new
 * transaction that is completed before the assertions.
 */
using System;
using System.IO;
using System.Linq;
using System.Transactions;
using Mivotor.Chromeleon.Common;
using Mivotor.Chromeleon.Data;
using Mivotor.Chromeleon.Data.Common.Tests;
using Mivotor.Chromeleon.Data.Configuration;
using Mivotor.Chromeleon.Data.DataItems.Tests;
using Mivotor.Chromeleon.Instruments.Client;
using Xunit;

namespace Mivotor.Chromeleon.VisualComponents.Procedures.Tests
{
    /// <summary>
    /// An eWorkflow whose sequence name and location are report formulas of the eWorkflow's context (its name, the
    /// instrument it runs on), launched as the launch wizard finishes it: the sequence takes the resolved name and folder.
    /// </summary>
    public class ProcedureSequenceFormulaTests : IDisposable
    {
        private readonly DataVault m_Vault = new DataVault();
        private readonly PostgreSqlVault m_Schema = new PostgreSqlVault();
        private readonly Uri m_VaultUrl;

        public ProcedureSequenceFormulaTests()
        {
            var parameters = new Chromeleon7DataVaultConnectionParameters
            {
                AdoProvider = "Npgsql", ConnectionString = m_Schema.ConnectionString, SchemaName = m_Schema.SchemaName,
                UserLevel = DataSourceUserLevel.Unittest,
            };
            // The file root is a temp folder named after the schema, so each test's files are kept
            // apart.
            var settings = new Chromeleon7DataVaultSettingsAndConfiguration { FileRootPath = Path.Combine(Path.GetTempPath(), "034f-" + m_Schema.SchemaName), VersioningEnabled = false };
            using (m_Vault.OpenCache())
            {
                m_VaultUrl = ItemCache.GetHost("localhost").CreateDataSource("unittest" + m_Schema.SchemaName, parameters, settings).Url;
            }
        }

        public void Dispose()
        {
            // The vault is unmounted before the test vault is disposed and its schema dropped.
            DataVault.Unmount(new[] { m_VaultUrl });
            m_Vault.Dispose();
            m_Schema.Dispose();
        }

        [Fact]
        public void LaunchResolvesTheFormulasOfTheSequenceNameAndLocation()
        {
            Uri procedureUrl;
            using (m_Vault.OpenCache())
            using (var scope = new CacheTransactionScope())
            {
                var dataSource = ItemCache.GetItem<IDataSource>(m_VaultUrl);
                var procedure = new Procedure("Assay", dataSource);
                ISequenceDefinition definition = procedure.SequenceDefinition;
                definition.SequenceName = "{eWorkflow.name} run";
                // In `string.Format` the doubled braces become single literal braces. A vault
                // named X therefore gives "/X/Runs/{eWorkflow.execution_instrument}", which is
                // left for the launch to resolve.
                definition.SequenceLocation = string.Format("/{0}/Runs/{{eWorkflow.execution_instrument}}", (string)dataSource.Name);
                // One bracket with one sample of one injection matches the `NumberOfSamples` of 1
                // in the launch context.
                definition.Layout.MaxBrackets = 1;
                definition.Layout.MaxSamplesPerBracket = 1;
                var unknown = new ProcedureSample("Unknown", definition.Layout);
                unknown.Category.Value = SampleCategory.SampleBlock.ToString();
                unknown.NumberOfInjections.Value = 1;
                scope.Complete();
                procedureUrl = procedure.Url;
            }

            using (m_Vault.OpenCache())
            {
                var procedure = ItemCache.GetItem<IProcedure>(procedureUrl);
                var context = new SequenceCreationContext
                {
                    Instrument = new InstrumentStandIn("localhost", "HPLC1"),
                    NumberOfSamples = 1,
                    RackPositions = ProcedureExtensions.GetSamplerPositions(null),
                    StartPosition = "1",
                };
                // `RequiresNew` gives the launch a transaction of its own, and `TimeSpan.MaxValue`
                // keeps a slow creation from hitting the transaction timeout.
                using (var transaction = new TransactionScope(TransactionScopeOption.RequiresNew, TimeSpan.MaxValue))
                {
                    ISequence sequence;
                    ISequenceCreationResult result = procedure.TryCreateSequence(context, out sequence);
                    // On failure, the message joins the creation info lines, so the reason shows
                    // in the test output.
                    Assert.True(result.Successful, string.Join(Environment.NewLine, result.CreationInfo.Select(info => info.CreationInfo)));
                    transaction.Complete();
                    // The procedure "Assay" turns "{eWorkflow.name} run" into "Assay run". The
                    // location resolves to …/Runs/HPLC1, so the parent folder is HPLC1 and the
                    // grandparent is Runs.
                    Assert.Equal("Assay run", sequence.Name);
                    Assert.Equal("HPLC1", sequence.Parent.Name);
                    Assert.Equal("Runs", sequence.Parent.Parent.Name);
                }
            }
        }
    }
}
