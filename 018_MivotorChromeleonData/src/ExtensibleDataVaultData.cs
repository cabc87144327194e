/*
 * Extends the custom-formula item data with the DataVault's mount information. The mount
 * information is copied on clone, included in the default test and declared as a known
 * serialization type alongside the base class's formulas.
 */
using System;
using System.Collections.Generic;
using Mivotor.Common.Serialization;

namespace Mivotor.Chromeleon.Data
{
    /// <summary>
    /// Extensible data of a DataVault, including its mount information.
    /// </summary>
    [CmDataContract(KnownTypes = "GetKnownTypes")]
    internal class ExtensibleDataVaultData : CustomFormulasExtensibleItemData
    {
        private static List<Type> s_KnownTypeList;

        public ExtensibleDataVaultData()
        {
            // Starts with an unset mount info so IsDefault can read it without a null check.
            MountInfo = new DataVaultMountInfo();
        }

        public ExtensibleDataVaultData(ExtensibleDataVaultData other)
            : base(other)
        {
            MountInfo = new DataVaultMountInfo(other.MountInfo);
        }

        [CmDataMember]
        public DataVaultMountInfo MountInfo { get; set; }

        public override bool IsDefault
        {
            // True only when there are no formulas and the mount info has neither a server name
            // nor an id.
            get { return base.IsDefault && MountInfo.IsDefault; }
        }

        public override object Clone()
        {
            return new ExtensibleDataVaultData(this);
        }

        private static IEnumerable<Type> GetKnownTypes()
        {
            return s_KnownTypeList ?? (s_KnownTypeList = new List<Type> { typeof(DataVaultMountInfo) });
        }
    }
}
