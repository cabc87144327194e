/*
 * Accepts a transaction package only when its required version equals the WAN replication schema
 * version. Any other value, including a missing one shown as NULL, is rejected: the code logs an
 * error naming the server, both supported and package versions and the package id, then throws a
 * DataCompatibilityException.
 */
using System;
using Mivotor.Chromeleon.Common;
using Mivotor.Chromeleon.Data.Common;
using Mivotor.Chromeleon.Data.Common.Replication.Contracts.Data;
using Mivotor.Chromeleon.Data.RawFileServer.Properties;
using log4net;
using Brimerel.Chromeleon;

namespace Mivotor.Chromeleon.Data.Server.Replication
{
    internal static class TransactionPackageExtensions
    {
        internal static void CheckRequiredVersion(this TransactionPackage package)
        {
            if ((package.RequiredVersion != null) && package.RequiredVersion == SchemaVersions.VersionWithWanReplication)
            {
                return;
            }

            // Logging is wrapped so that a failure while building the message still reaches the
            // throw below.
            try
            {
                // The trailing numbers on the argument lines give each placeholder's index; the
                // machine name fills {5} at the start of the text.
                var message = string.Format("Server :'{5}' Supported TXP Required Version:'{0}' Creating Version: '{4}'. -- Transaction Package ID '{2}' Required Version: '{1}' Creating Version: '{3}'.",
                    SchemaVersions.VersionWithWanReplication,                                           //0
                    null == package.RequiredVersion ? "NULL" : package.RequiredVersion.ToString(),      //1
                    package.TransactionId,                                                              //2
                    null == package.CreatingVersion ? "NULL" : package.CreatingVersion.ToString(),      //3
                    ProductInfo.DataLayerVersion,                                                       //4
                    System.Environment.MachineName);                                                    //5
                s_Log.Error(message);
            } catch (Exception e)
            {
                s_Log.Error("Creating error log entry failed.", e);
            }

            // The exception text comes from a resource string filled with the supported version,
            // the package's required version or NULL, and the transaction id.
            throw new DataCompatibilityException(string.Format(Resources.Error_unsupported_transaction_package_version, SchemaVersions.VersionWithWanReplication, (null == package.RequiredVersion) ? "NULL" : package.RequiredVersion.ToString(), package.TransactionId));
        }

        private static readonly ILog s_Log = LogManager.GetLogger(typeof (TransactionPackageExtensions));
    }
}
