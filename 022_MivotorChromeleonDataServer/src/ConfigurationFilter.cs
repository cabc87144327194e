using System;
using Mivotor.Chromeleon.Data.Common;
using Mivotor.Chromeleon.Data.Configuration;

namespace Mivotor.Chromeleon.Data.Server
{
    /// <summary>
    /// Represents some filter for configurations.
    /// </summary>
    internal sealed class ConfigurationFilter
    {
        /// <summary>
        /// Checks, weather the configuration is a configuration of "unittest[...]".CM6.
        /// </summary>
        /// <param name="configuration">The configuration.</param>
        /// <returns>True, if the configuration is a unittest CM6 data source. Otherwise false.</returns>
        public static bool IsUnitTestLegacyDataSource(DataVaultConfiguration configuration)
        {
            // Both checks are needed: the name must start with "unittest" and the connection
            // parameters must be a legacy data source.
            return IsUnitTestName(configuration.Name)
                && ConnectionParameterFilter.IsLegacyDataSourceConnectionParameter(configuration.ConnectionParameters);
        }

        /// <summary>
        /// Checks, weather the configuration is a configuration of "something[...]".CM6.
        /// </summary>
        /// <param name="configuration">The configuration.</param>
        /// <returns>True, if the configuration is not a unittest CM6 data source. Otherwise false.</returns>
        public static bool IsLegacyDataSource(DataVaultConfiguration configuration)
        {
            // The opposite name check from IsUnitTestLegacyDataSource. Together the two methods
            // split every legacy configuration into exactly one group. A null configuration throws
            // a NullReferenceException here, not an ArgumentNullException.
            return (!IsUnitTestName(configuration.Name))
                && ConnectionParameterFilter.IsLegacyDataSourceConnectionParameter(configuration.ConnectionParameters);
        }

        /// <summary>
        /// Checked, weather the Data Vault belwos to a unit test configuration.
        /// </summary>
        /// <param name="configuration">The configuration.</param>
        /// <returns>True, if the configuration is a unittest data vault. Otherwise false.</returns>
        public static bool IsUnitTestDataVault(DataVaultConfiguration configuration)
        {
            if (configuration == null)
            {
                throw new ArgumentNullException("configuration");
            }

            // The connection parameters are checked before the name, so they are read even when
            // the name test fails.
            var unitTestDataSource = ConnectionParameterFilter.IsChromeleon7UnitTestConnectionParameter(configuration.ConnectionParameters);

            if (IsUnitTestName(configuration.Name))
            {
                return unitTestDataSource;
            }

            return false;
        }

        /// <summary>
        /// Checked, weather the Data Vault belwos to a local data vault configuration.
        /// </summary>
        /// <param name="configuration">The configuration.</param>
        /// <returns>True, if the configuration is a local Data Vault configuration</returns>
        public static bool IsLocalDataVaultConfiguration(DataVaultConfiguration configuration)
        {
            if (configuration == null)
            {
                throw new ArgumentNullException("configuration");
            }

            // Uses a soft cast. Parameters of another type become null before they reach the
            // filter.
            var configParameters = configuration.ConnectionParameters as Chromeleon7DataVaultConnectionParameters;

            var localDataVault = ConnectionParameterFilter.IsPublicDataVaultConnectionParameter(configParameters);

            // A unittest name is never counted as local, whatever the connection parameters are.
            if (IsUnitTestName(configuration.Name))
            {
                return false;
            }

            return localDataVault;
        }

        /// <summary>
        /// Determines weather a name sticks to the unit test name rules.
        /// </summary>
        /// <param name="configurationName">The name in question.</param>
        /// <returns>True, if the name sticks to the unit test name rules. Otherwise false.</returns>
        private static bool IsUnitTestName(string configurationName)
        {
            // An ordinal, case-sensitive prefix test. "UnitTest1" does not match, and a null name
            // throws.
            return configurationName.StartsWith("unittest"); // the check is case sensitive, since the starter provides always lower case.
        }
    }
}
