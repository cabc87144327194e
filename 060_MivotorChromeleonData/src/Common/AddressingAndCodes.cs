// Service addresses, error codes and settings of the data access layer that no file declared.
// The service endpoints are built here for client and host alike (061 hosts them through this
// class), so both sides always agree.
using System;
using System.Configuration;
using System.Globalization;

namespace Mivotor.Chromeleon.Data.Common
{
    /// <summary>Endpoints of the data vault services on a host.</summary>
    public static class Addressing
    {
        /// <summary>Port of the raw file server and the transaction package services.</summary>
        public const int DataServicePort = 5328;

        /// <summary>Port of the transaction package creation service (scheduler host).</summary>
        public const int TxpCreationPort = 5329;

        /// <summary>The host of an address given as URI ("net.tcp://h:1/x") or as host name ("h" or "h:1").</summary>
        public static string GetHost(string address)
        {
            if (address == null) throw new ArgumentNullException("address");

            Uri uri;
            if (Uri.TryCreate(address, UriKind.Absolute, out uri) && !string.IsNullOrEmpty(uri.Host))
                return uri.Host;
            int colon = address.IndexOf(':');
            return colon < 0 ? address : address.Substring(0, colon);
        }

        /// <summary>
        /// The host of a server address, as <see cref="GetHost"/> finds it; an address that names
        /// no valid host throws <see cref="UriFormatException"/>.
        /// </summary>
        public static string ExtractHost(string address)
        {
            string host = GetHost(address);
            if (Uri.CheckHostName(host) == UriHostNameType.Unknown)
                throw new UriFormatException(string.Format(CultureInfo.InvariantCulture, "'{0}' names no host.", address));
            return host;
        }

        /// <summary>
        /// The address of a service below a base address ("net.tcp://h:1/" and "Vault%201" give
        /// "net.tcp://h:1/Vault%201"); an empty relative address gives the base address.
        /// </summary>
        public static string CreateFullAddress(string baseAddress, string relativeAddress)
        {
            if (baseAddress == null) throw new ArgumentNullException("baseAddress");
            if (string.IsNullOrEmpty(relativeAddress))
                return baseAddress;
            return baseAddress.TrimEnd('/') + "/" + relativeAddress.TrimStart('/');
        }

        /// <summary>The extended raw file service: below the server's root address, where its host adds "MS/".</summary>
        public static Uri RawFileServerServiceUri(string address)
        {
            return new Uri(LegacyRawFileServerServiceUri(address) + "/MS/");
        }

        /// <summary>
        /// The root address of the raw file server of a host (its older service); a unit test's
        /// vaults are served in its own process, by the internal raw file server.
        /// </summary>
        public static Uri LegacyRawFileServerServiceUri(string address)
        {
            return DataVaultLoadBalancerManager.IsUnitTest ? InternalLocalRawFileServerServiceUri : ServiceUri(GetHost(address), DataServicePort, "RawFileServer");
        }

        /// <summary>The root address of the raw file server this machine hosts.</summary>
        public static Uri LocalRawFileServerServiceUri
        {
            get { return ServiceUri("localhost", DataServicePort, "RawFileServer"); }
        }

        /// <summary>
        /// The raw file server a program hosts in its own process: a local pipe, which its hosts
        /// serve without certificates.
        /// </summary>
        public static Uri InternalLocalRawFileServerServiceUri
        {
            get { return new Uri("net.pipe://localhost/DataVault/RawFileServerInternal"); }
        }

        public static Uri TxpExecutionServiceUri(string host)
        {
            return ServiceUri(host, DataServicePort, "TxpExecutionService");
        }

        public static Uri TxpCreationServiceUri(string host)
        {
            return ServiceUri(host, TxpCreationPort, "TxpCreationService");
        }

        private static Uri ServiceUri(string host, int port, string path)
        {
            return new Uri(string.Format(CultureInfo.InvariantCulture, "net.tcp://{0}:{1}/DataVault/{2}", host, port, path));
        }
    }

    /// <summary>Parameter names used in argument exceptions.</summary>
    internal static class FunctionalStrings
    {
        public const string Provider = "providerHelper";
        public const string ConnectionString = "connectionString";
    }
}

namespace Mivotor.Chromeleon.Data.Common.RawFileService
{
    /// <summary>Error codes a raw file server fault carries (the Windows system error numbers of the failed file operation).</summary>
    public enum RawFileServerError
    {
        FILE_NOT_FOUND = 2,
        ACCESS_DENIED = 5,
        ERROR_INVALID_HANDLE = 6,
        ERROR_INVALID_DATA = 13,
        ERROR_WRITE_FAULT = 29,
        ERROR_DISK_FULL = 112,
    }

    internal static class RawFileClientHelper
    {
        /// <summary>Reports a raw file whose integrity check failed on the server.</summary>
        public static void IntegrityCheckFailed(FileIdentification fileId)
        {
            throw new Mivotor.Chromeleon.RawData.InvalidRawDataException(
                string.Format(CultureInfo.CurrentCulture, "{0} ({1})", ErrorMessages.RawFileFailedIntegrityCheck, fileId));
        }
    }
}

namespace Mivotor.Chromeleon.Data.Common.Replication.DataAccess
{
    /// <summary>
    /// Fault codes of a transaction package execution result (018 maps 3 and 4 back to
    /// ItemAlreadyChangedException and BrokenReplicationException).
    /// </summary>
    public enum FaultCode
    {
        NoError = 0,
        UnknownException = 1,
        UnknownSaveException = 2,
        ItemAlreadyChanged = 3,
        TxpCouldNotBeAddedToReplicationQueue = 4,
    }

    /// <summary>Settings of the replication stores and caches (application configuration, with defaults).</summary>
    internal sealed class ReplicationSettings : ApplicationSettingsBase
    {
        public static ReplicationSettings Default { get; } = (ReplicationSettings)Synchronized(new ReplicationSettings());

        /// <summary>Whether stored transaction packages are written in the binary (protobuf) format.</summary>
        [ApplicationScopedSetting]
        [DefaultSettingValue("True")]
        public bool UseBinaryFormatInStore
        {
            get { return (bool)this["UseBinaryFormatInStore"]; }
        }

        /// <summary>How long an item id map stays in the transaction package service cache.</summary>
        [ApplicationScopedSetting]
        [DefaultSettingValue("00:30:00")]
        public TimeSpan ItemIdItemIdTimeout
        {
            get { return (TimeSpan)this["ItemIdItemIdTimeout"]; }
        }
    }
}
