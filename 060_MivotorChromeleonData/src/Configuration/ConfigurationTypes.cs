// Configuration value types of the data vault administration; no file declared them. Members are
// the ones the configuration files, the admin audit trail writer and the legacy name registry use.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using Mivotor.Chromeleon.Common.Services;
using Mivotor.Common.Serialization;

namespace Mivotor.Chromeleon.Data.Configuration
{
    /// <summary>One raw file server of a multi-user data vault, by address.</summary>
    [CmDataContract]
    public class FileServerConfiguration
    {
        public FileServerConfiguration()
        {
        }

        public FileServerConfiguration(string address)
        {
            Address = address;
        }

        public FileServerConfiguration(FileServerConfiguration other)
        {
            if (other == null) throw new ArgumentNullException("other");
            Address = other.Address;
        }

        [CmDataMember]
        public string Address { get; set; }
    }

    /// <summary>Connection used for administrative tasks of the data vault service.</summary>
    [CmDataContract]
    public class Chromeleon7AdminConnectionParameters
    {
        [CmDataMember]
        public string ConnectionString { get; set; }
    }

    /// <summary>A legacy data vault registered under a display name.</summary>
    public class LegacyDataVaultNameRegistryEntry
    {
        public LegacyDataVaultNameRegistryEntry(string name, string displayName, Guid itemCacheId)
        {
            Name = name;
            DisplayName = displayName;
            ItemCacheId = itemCacheId;
        }

        public string Name { get; private set; }

        public string DisplayName { get; private set; }

        public Guid ItemCacheId { get; private set; }
    }
}

namespace Mivotor.Chromeleon.Data.Configuration.AuditTrail
{
    /// <summary>Connection facts of a data vault as the admin audit trail records them.</summary>
    [CmDataContract]
    public class Chromeleon7DataVaultConfigurationInfo
    {
        /// <summary>The connection string without its password.</summary>
        [CmDataMember]
        public string ConnectionString { get; set; }

        /// <summary>The folder of the vault's raw data files.</summary>
        [CmDataMember]
        public string RawFilePath { get; set; }

        /// <summary>The facts as lines of text; with <paramref name="singleLine"/> joined by "; ".</summary>
        public string Format(bool singleLine)
        {
            var lines = new List<string>
            {
                string.Format(CultureInfo.InvariantCulture, "Connection: {0}", ConnectionString),
                string.Format(CultureInfo.InvariantCulture, "Raw data folder: {0}", RawFilePath),
            };
            return string.Join(singleLine ? "; " : Environment.NewLine, lines);
        }
    }

    /// <summary>Org unit and raw file servers (load balancers) of a multi-user data vault.</summary>
    [CmDataContract]
    public class MultiUserDataVaultConfiguration : ICmFormattedSerializable
    {
        [CmDataMember]
        public string OrgUnit { get; set; }

        [CmDataMember]
        public List<string> LoadBalancers { get; set; } = new List<string>();

        public bool HasOrgUnitChanged(MultiUserDataVaultConfiguration other)
        {
            return !string.Equals(OrgUnit, other.OrgUnit, StringComparison.OrdinalIgnoreCase);
        }

        public bool HasLoadBalancerListChanged(MultiUserDataVaultConfiguration other)
        {
            return !LoadBalancers.SequenceEqual(other.LoadBalancers, StringComparer.OrdinalIgnoreCase);
        }

        public void WriteTo(ICmFormattedSerializationTarget target)
        {
            target.WriteProperty("Organizational Unit", OrgUnit);
            target.WriteProperty("Load Balancers", string.Join(", ", LoadBalancers));
        }
    }

    /// <summary>Settings of the data vault service: its account and whether it balances load.</summary>
    [CmDataContract]
    public class DataVaultServerSettings : ICmFormattedSerializable, ICloneable
    {
        [CmDataMember]
        public ServiceAccountType AccountType { get; set; }

        [CmDataMember]
        public string DomainName { get; set; }

        [CmDataMember]
        public string UserName { get; set; }

        [CmDataMember]
        public bool LoadBalancingEnabled { get; set; }

        public object Clone()
        {
            return MemberwiseClone();
        }

        public void WriteTo(ICmFormattedSerializationTarget target)
        {
            target.WriteProperty("Service Account", AccountType == ServiceAccountType.LocalSystem
                ? AccountType.ToString()
                : string.IsNullOrEmpty(DomainName) ? UserName : DomainName + "\\" + UserName);
            target.WriteYesNo("Load Balancing", LoadBalancingEnabled);
        }
    }
}
