/*
 * Serialized entry for one integration inside an access list. AccessListChecks finds it by ordinal
 * comparison of Guid and resolves FriendlyNameResource as a resource id for the display name. It
 * then evaluates InstrumentClassRules and ModulRules in list order, using the first rule that
 * matches.
 */
using System;
using System.Collections.Generic;
using Mivotor.Common.Serialization;

namespace Mivotor.Chromeleon.Common.Sii.AccessList
{
    [CmDataContract(KnownTypes = "GetKnownTypes")]
    internal class SiiApplication : ICmExtensibleDataObject
    {
        #region non-persistent fields

        private CmExtensionDataObject m_ExtensionData;

        #endregion

        /// <summary>
        /// Returns a list of the known type that was declared via <see cref="CmDataMemberAttribute.SerializeUnknownTypeAs"/>
        /// </summary>
        /// <returns></returns>
        private static IEnumerable<Type> GetKnownTypes()
        {
            // These are the six concrete rule types that may appear in the two rule lists.
            return new Type[]
                       {
                           typeof (DefaultInstrumentClassRule),
                           typeof (InstrumentClassIsLowerEqualRule),
                           typeof (DefaultModuleRule),
                           typeof (AllModulesRule),
                           typeof(ExactMatchModuleRule),
                           typeof(RegExMatchModuleRule),
                       };
        }

        #region ICmExtensibleDataObject Members

        CmExtensionDataObject ICmExtensibleDataObject.ExtensionData
        {
            get
            {
                return m_ExtensionData;
            }

            set
            {
                m_ExtensionData = value;
            }
        }

        /// <summary>
        /// AccessListChecks compares this case-sensitively, so a GUID that differs only in case
        /// finds no entry and yields a not-found denial.
        /// </summary>
        [CmDataMember]
        internal String Guid { get; set; }
              
        [CmDataMember]
        internal String FriendlyNameResource { get; set; }
      
        [CmDataMember]
        internal String Description { get; set; }

        /// <summary>
        /// The type named here matches and denies every instrument class.
        /// </summary>
        [CmDataMember(SerializeUnknownTypeAs = typeof(DefaultInstrumentClassRule))]
        internal List<IRule<int>> InstrumentClassRules { get; set; }
        
        /// <summary>
        /// The type named here matches and denies every driver id.
        /// </summary>
        [CmDataMember(SerializeUnknownTypeAs = typeof(DefaultModuleRule))]
        internal List<IRule<string>> ModulRules { get; set; }

        #endregion
    }
}
