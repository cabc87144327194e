/*
 * Module rule that matches every driver id and grants or refuses access by its serialized Allow
 * flag alone. CheckRules uses the first rule whose Match is true, so once this rule is reached in
 * a module rule list, the search ends there and later rules are never consulted.
 */
using System;
using Mivotor.Common.Serialization;

namespace Mivotor.Chromeleon.Common.Sii.AccessList
{
    [CmDataContract]
    internal class AllModulesRule : IRule<string>, ICmExtensibleDataObject
    {
        #region IRule<String> Members

        public bool Match(string input)
        {
            return true;
        }

        public IRuleResult AccessAllowed(string input, string moduleName)
        {
            IRuleResult result;
            if (Allow)
            {
                result = new RuleResult();
            }
            else
            {
                // The message names the calling module, not the driver id passed as input.
                result = new RuleResult(string.Format(SiiResources.IllegalModule, moduleName)); 
            }
            return result;
        }

        #endregion

        private CmExtensionDataObject m_ExtensionData;


        [CmDataMember]
        internal Boolean Allow { get; set; }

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

        #endregion
    }
}
