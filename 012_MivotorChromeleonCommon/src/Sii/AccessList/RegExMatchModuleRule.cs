/*
 * Module rule that tests driver ids against the serialized Pattern, then allows or denies by Allow
 * alone, naming the module in a denial. IsMatch succeeds on a match anywhere in the text, so
 * pattern "ab" matches "xaby" unless it is anchored.
 */
using System;
using System.Text.RegularExpressions;
using Mivotor.Common.Serialization;

namespace Mivotor.Chromeleon.Common.Sii.AccessList
{
    [CmDataContract]
    internal class RegExMatchModuleRule : IRule<string>, ICmExtensibleDataObject
    {
        #region IRule<String> Members

        public bool Match(string input)
        {
            // A null driver id is tested as empty text, so a pattern such as "^$" matches it.
            if (input == null) input = String.Empty;

            // The regex is built on every call, and a null Pattern makes the constructor throw
            // ArgumentNullException. Singleline lets "." match newlines, and IgnoreCase with
            // CultureInvariant ignores case without culture rules.
            var regEx = new Regex(Pattern, RegexOptions.Singleline | RegexOptions.IgnoreCase | RegexOptions.CultureInvariant);
            return regEx.IsMatch(input);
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
        internal String Pattern { get; set; }

        [CmDataMember]
        internal Boolean Allow { get; set; }
    }
}
