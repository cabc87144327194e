using System;
using System.Collections.Generic;
using System.ComponentModel;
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
    /// An eWorkflow launched on an instrument, as its launch wizard finishes it (ProcedureWizard.Finish: the run context's
    /// choices in a SequenceCreationContext, the sequence created from the eWorkflow's sequence definition in a transaction
    /// of its own), on a data vault of the tests' PostgreSQL without versioning (a versioned vault needs the compliance
    /// licence, which stays in force); the sequence is read back by another client (a new item cache).
    /// </summary>
    public class EWorkflowLaunchTests : IDisposable
    {
        private readonly DataVault m_Vault = new DataVault();
        private readonly PostgreSqlVault m_Schema = new PostgreSqlVault();
        private readonly Uri m_VaultUrl;

        public EWorkflowLaunchTests()
        {
            var parameters = new Chromeleon7DataVaultConnectionParameters
            {
                AdoProvider = "Npgsql", ConnectionString = m_Schema.ConnectionString, SchemaName = m_Schema.SchemaName,
                UserLevel = DataSourceUserLevel.Unittest,
            };
            var settings = new Chromeleon7DataVaultSettingsAndConfiguration { FileRootPath = Path.Combine(Path.GetTempPath(), "034-" + m_Schema.SchemaName), VersioningEnabled = false };
            using (m_Vault.OpenCache())
            {
                m_VaultUrl = ItemCache.GetHost("localhost").CreateDataSource("unittest" + m_Schema.SchemaName, parameters, settings).Url;
            }
        }

        public void Dispose()
        {
            DataVault.Unmount(new[] { m_VaultUrl });
            m_Vault.Dispose();
            m_Schema.Dispose();
        }

        [Fact]
        public void LaunchCreatesTheSequenceOfTheDefinitionWithTheInjectionsOfTheLaunch()
        {
            Uri procedureUrl = SaveEWorkflow(null);

            ISequenceCreationResult result;
            Uri sequenceUrl;
            using (m_Vault.OpenCache())
            {
                ISequence sequence;
                result = Launch(procedureUrl, new InstrumentStandIn("localhost", "HPLC1"), 3, "1", out sequence);
                Assert.True(result.Successful, string.Join(Environment.NewLine, result.CreationInfo.Select(info => info.CreationInfo)));
                sequenceUrl = sequence.Url;
            }

            using (m_Vault.OpenCache())
            {
                var sequence = ItemCache.GetItem<ISequence>(sequenceUrl);
                Assert.Equal("Assay run", sequence.Name);
                Assert.Equal("Runs", sequence.Parent.Name);
                Assert.Equal(new Uri("cm-instrument://localhost/HPLC1"), sequence.InstrumentUri);
                Assert.Equal("Assay", sequence.OriginalProcedure.Name);
                // The header's blank once, then the sample block (two injections) for each of the three samples.
                string[] names = sequence.Injections.Cast<IInjection>().Select(injection => injection.Name).ToArray();
                Assert.Equal(new[] { "Blank", "Unknown", "Unknown", "Unknown", "Unknown", "Unknown", "Unknown" }, names);
            }
        }

        [Fact]
        public void LaunchOnAnInstrumentTheDefinitionDoesNotNameCreatesNoSequence()
        {
            Uri procedureUrl = SaveEWorkflow(definition => definition.AssociatedInstruments.Add(new AssociatedInstrument("HPLC2", "localhost")));

            using (m_Vault.OpenCache())
            {
                ISequence sequence;
                ISequenceCreationResult result = Launch(procedureUrl, new InstrumentStandIn("localhost", "HPLC1"), 1, "1", out sequence);
                Assert.False(result.Successful);
                Assert.Null(sequence);
                Assert.Contains(result.CreationInfo, info => info.Level == CreationLogLevel.Error);
            }

            using (m_Vault.OpenCache())
            {
                Assert.False(ItemCache.Exists(new Uri(m_VaultUrl + "/Runs")));
            }
        }

        [Fact]
        public void CreateInjectionListAddsEachInjectionOfAHeaderOfTwoSamplesToTheSequenceOnce()
        {
            Uri procedureUrl = SaveEWorkflow(definition =>
            {
                var standard = new ProcedureSample("Standard", definition.Layout);
                standard.Category.Value = SampleCategory.SequenceHeader.ToString();
                standard.NumberOfInjections.Value = 1;
            });

            using (m_Vault.OpenCache())
            {
                var procedure = ItemCache.GetItem<IProcedure>(procedureUrl);
                var sequence = new Sequence();
                var changes = new List<ListChangedType>();
                sequence.Injections.ListChanged += (sender, e) => changes.Add(e.ListChangedType);
                procedure.CreateInjectionList(sequence, 1, ProcedureExtensions.GetSamplerPositions(null), "1");
                string[] names = sequence.Injections.Cast<IInjection>().Select(injection => injection.Name).ToArray();
                Assert.Equal(new[] { "Blank", "Standard", "Unknown", "Unknown" }, names);
                // An injection added again is moved to the end of the list.
                Assert.DoesNotContain(ListChangedType.ItemMoved, changes);
            }
        }

        /// <summary>
        /// Saves the eWorkflow "Assay": a header blank and a sample of two injections, up to ten samples (two brackets of five),
        /// its sequence "Assay run" in the folder Runs.
        /// </summary>
        private Uri SaveEWorkflow(Action<ISequenceDefinition> adjust)
        {
            using (m_Vault.OpenCache())
            using (var scope = new CacheTransactionScope())
            {
                var dataSource = ItemCache.GetItem<IDataSource>(m_VaultUrl);
                var procedure = new Procedure("Assay", dataSource);
                ISequenceDefinition definition = procedure.SequenceDefinition;
                definition.SequenceName = "Assay run";
                // As the eWorkflow editor writes it (SequenceGeneralCtrl.ApplyPath): "/<data vault>/<path>".
                definition.SequenceLocation = string.Format("/{0}/Runs", (string)dataSource.Name);
                definition.Layout.MaxBrackets = 2;
                definition.Layout.MaxSamplesPerBracket = 5;
                var blank = new ProcedureSample("Blank", definition.Layout);
                blank.Category.Value = SampleCategory.SequenceHeader.ToString();
                blank.NumberOfInjections.Value = 1;
                var unknown = new ProcedureSample("Unknown", definition.Layout);
                unknown.Category.Value = SampleCategory.SampleBlock.ToString();
                unknown.NumberOfInjections.Value = 2;
                adjust?.Invoke(definition);
                scope.Complete();
                return procedure.Url;
            }
        }

        /// <summary>
        /// The launch as the wizard finishes it: no inject device chosen (the sampler positions are the default numbering),
        /// the start position and number of samples of its sample page, the sequence created and committed in a transaction of its own.
        /// </summary>
        private static ISequenceCreationResult Launch(Uri procedureUrl, IInstrument instrument, int numberOfSamples, string startPosition, out ISequence sequence)
        {
            var procedure = ItemCache.GetItem<IProcedure>(procedureUrl);
            var context = new SequenceCreationContext
            {
                Instrument = instrument,
                NumberOfSamples = numberOfSamples,
                RackPositions = ProcedureExtensions.GetSamplerPositions(null),
                StartPosition = startPosition,
            };
            using (var transaction = new TransactionScope(TransactionScopeOption.RequiresNew, TimeSpan.MaxValue))
            {
                ISequenceCreationResult result = procedure.TryCreateSequence(context, out sequence);
                if (result.Successful)
                    transaction.Complete();
                return result;
            }
        }
    }
}
