/*
 * Module rule that matches one driver id and then allows or denies by its Allow flag, whatever the
 * calling module is. The comparison is ordinal and ignores case, so DriverID "abc" matches input
 * "ABC" but not "abcd".
 */
using System;
using Mivotor.Common.Serialization;

namespace Mivotor.Chromeleon.Common.Sii.AccessList
{
    [CmDataContract]
    internal class ExactMatchModuleRule : IRule<string>, ICmExtensibleDataObject
    {
        #region IRule<String> Members

        public bool Match(string input)
        {
            // String.Equals returns true when both values are null, so a rule without a DriverID
            // matches a null driver id.
            return String.Equals(input, DriverID, StringComparison.OrdinalIgnoreCase);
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
                result = new RuleResult(string.Format(SiiResources.IllegalModule, moduleName));
            }
            return result;
        }

        #endregion

        private CmExtensionDataObject m_ExtensionData;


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

        [CmDataMember]
        internal String DriverID { get; set; }

        [CmDataMember]
        internal Boolean Allow { get; set; }
    }
}
