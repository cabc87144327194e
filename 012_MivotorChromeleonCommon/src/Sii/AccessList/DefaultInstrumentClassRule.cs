/*
 * Instrument class rule that matches every class and always denies it with one fixed message.
 * SiiApplication names it as the SerializeUnknownTypeAs type for its instrument class rules. In
 * CheckRules it ends the search with a denial for any class that reaches it.
 */
using Mivotor.Common.Serialization;

namespace Mivotor.Chromeleon.Common.Sii.AccessList
{
    [CmDataContractAttribute]
    internal class DefaultInstrumentClassRule : IRule<int>, ICmExtensibleDataObject
    {
        #region IRule<int> Members

        public bool Match(int input)
        {
            return true;
        }

        public IRuleResult AccessAllowed(int input, string moduleName)
        {
            return new RuleResult(SiiResources.IllegalInstrumtClassRule);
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
