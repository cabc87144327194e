/*
 * Extends the discovered-item record with a server's version, load-balancing flag and
 * organisational unit.
 */
using System;


namespace Mivotor.Chromeleon.Data.Common
{
	public class DataVaultServerDiscoveryData : DataItemDiscoveryData
    {
        public DataVaultServerDiscoveryData()
        { }

        public Version Version { get; set; }
        public bool LoadBalancingEnabled { get; set; }
        public string OrgUnit { get; set; }
    }
}
