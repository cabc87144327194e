/*
 * Module rule that matches every driver id and always denies it with one fixed message.
 * SiiApplication names it as the SerializeUnknownTypeAs type for its module rules. In CheckRules
 * it ends the search with a denial for any driver id that reaches it.
 */
using System;
using Mivotor.Common.Serialization;

namespace Mivotor.Chromeleon.Common.Sii.AccessList
{
    [CmDataContractAttribute]
    internal class DefaultModuleRule : IRule<string>, ICmExtensibleDataObject
    {
        #region IRule<String> Members

        public bool Match(string input)
        {
            return true;
        }

        public IRuleResult AccessAllowed(string input, string moduleName)
        {
            return new RuleResult(SiiResources.IllegalModuleRule);
        }

        private CmExtensionDataObject m_ExtensionData;

        #endregion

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
