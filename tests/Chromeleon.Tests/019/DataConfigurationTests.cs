/*
 * Tests the data vault configuration types. Chromeleon7DataVaultSettings must survive compressed
 * serialization and keep its audit trail flags consistent with one another. The CheckProperties
 * methods of the vault creation parameters return the first problem they find as an exception
 * object, and null when everything is valid, instead of throwing.
 */
using System;
using System.Collections.Generic;
using Mivotor.Chromeleon.Data.Configuration;
using Mivotor.Common.Serialization;
using Xunit;

namespace Mivotor.Chromeleon.Data.Tests
{
    public class DataConfigurationTests
    {
        /// <summary>
        /// Returns parameters that pass CheckProperties for SqlServer; each test then breaks one
        /// property at a time.
        /// </summary>
        private static CreateChromeleon7MultiUserDataVaultParameters MultiUser(MultiUserDataProvider provider, string schema)
        {
            return new CreateChromeleon7MultiUserDataVaultParameters
            {
                DataVaultName = "Lab",
                Settings = new Chromeleon7DataVaultSettings(),
                ConnectionString = "Data Source=127.0.0.1",
                RawFileRootPath = @"C:\Raw",
                DataProvider = provider,
                Schema = schema
            };
        }

        [Fact]
        public void SettingsSurviveStoreAndLoadThroughTheContract()
        {
            var settings = new Chromeleon7DataVaultSettings { PrivilegedActionsEnabled = true };

            var read = CmDataReader.DeserializeObjectFromCompressedData<Chromeleon7DataVaultSettings>(
                CmDataWriter.SerializeObjectToCompressedData(settings));

            // ItemAuditTrailEnabled reads true after the round trip although only
            // PrivilegedActionsEnabled was set, and VersioningEnabled stays false.
            Assert.True(read.ItemAuditTrailEnabled);
            Assert.True(read.PrivilegedActionsEnabled);
            Assert.False(read.VersioningEnabled);
        }

        [Fact]
        public void AuditTrailRulesKeepDependentFlagsConsistent()
        {
            var settings = new Chromeleon7DataVaultSettings();
            var changed = new List<string>();
            settings.PropertyChanged += (s, e) => changed.Add(e.PropertyName);

            // Turning versioning on also turns the item audit trail on.
            settings.VersioningEnabled = true;
            Assert.True(settings.ItemAuditTrailEnabled);

            settings.PrivilegedActionsEnabled = true;
            // Cleared so that only the notifications of the next assignment are checked.
            changed.Clear();
            settings.ItemAuditTrailEnabled = false;

            Assert.False(settings.VersioningEnabled);
            Assert.False(settings.PrivilegedActionsEnabled);
            // The dependent flags are switched off and notified before the audit trail flag
            // itself.
            Assert.Equal(new[] { "VersioningEnabled", "PrivilegedActionsEnabled", "ItemAuditTrailEnabled" }, changed);
        }

        [Fact]
        public void CheckPropertiesReportsTheFirstProblemOnly()
        {
            var parameters = MultiUser(MultiUserDataProvider.SqlServer, null);
            // Two properties are invalid, yet only DataVaultName is reported. The connection
            // string is reported only once the name is fixed.
            parameters.DataVaultName = " ";
            parameters.ConnectionString = null;
            Assert.Equal("DataVaultName", ((ArgumentException)parameters.CheckProperties()).ParamName);

            parameters.DataVaultName = "Lab";
            Assert.Equal("ConnectionString", ((ArgumentException)parameters.CheckProperties()).ParamName);

            parameters.ConnectionString = "Data Source=127.0.0.1";
            parameters.Settings = null;
            // A null Settings is reported as ArgumentNullException.
            Assert.IsType<ArgumentNullException>(parameters.CheckProperties());
        }

        [Fact]
        public void OnlyOracleNeedsASchemaAndUnknownProvidersAreRejected()
        {
            Assert.Null(MultiUser(MultiUserDataProvider.SqlServer, null).CheckProperties());
            // An empty schema passes for Oracle; only a null schema is reported.
            Assert.Null(MultiUser(MultiUserDataProvider.Oracle, "").CheckProperties());

            var missingSchema = MultiUser(MultiUserDataProvider.Oracle, null).CheckProperties();
            Assert.Equal("Schema", Assert.IsType<ArgumentNullException>(missingSchema).ParamName);

            // 7 is cast to a provider value the check rejects, and the exception names Database.
            var unknown = MultiUser((MultiUserDataProvider)7, "S").CheckProperties();
            Assert.Equal("Database", Assert.IsType<ArgumentException>(unknown).ParamName);
        }

        [Fact]
        public void StandardDataVaultNeedsAFolder()
        {
            var parameters = new CreateChromeleon7StandardDataVaultParameters
            {
                DataVaultName = "Lab",
                Settings = new Chromeleon7DataVaultSettings(),
            };
            // Without a folder path, the standard vault parameters fail on DataVaultFolderPath.
            Assert.Equal("DataVaultFolderPath", ((ArgumentException)parameters.CheckProperties()).ParamName);

            parameters.DataVaultFolderPath = @"C:\Vaults\Lab";
            Assert.Null(parameters.CheckProperties());
        }
    }
}
