using System;
using Mivotor.Chromeleon.Data.Configuration;

namespace Mivotor.Chromeleon.Data
{
    /// <summary>
    /// Holds information about a data vault stored in the Server's database.
    /// </summary>
    public class DataSourceHostData : ItemData
    {
        /// <summary>
        /// Records of this type cannot be copied; Copy always throws.
        /// </summary>
        public DataSourceHostData(DataItem item)
            : base(item)
        {
            // initialize dummy to avoid null references, this value will be overwritten by the actual values later
            Settings = new DataVaultServiceSettings(false);
            // Settings and OrgUnit start non-null so readers need no null checks before the real
            // values are set.
            OrgUnit = String.Empty;
        }

        /// <summary>
        /// The settings that are used to mount a service to this virtual host in the IIS.
        /// </summary>
        internal DataVaultServiceSettings Settings { get; set; }

        internal string OrgUnit { get; set; }

        /// <summary>
        /// Overrides the base class and throws a <see cref="NotSupportedException"/>.
        /// </summary>
        /// <param name="newItem">The new item.</param>
        /// <returns></returns>
        /// <exception cref="System.NotSupportedException"></exception>
        internal override ItemData Copy(DataItem newItem)
        {
            throw new NotSupportedException();
        }
    }
}
