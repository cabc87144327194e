/*
 * Instrument class rule that matches every class and allows it when its magnitude is at most the
 * serialized InstrumentClass limit. Otherwise it denies with a message that includes the module
 * name when one is given. In a rule list, it answers for every class that reaches it in
 * CheckRules.
 */
using System;
using Mivotor.Common.Serialization;

namespace Mivotor.Chromeleon.Common.Sii.AccessList
{
    [CmDataContract]
    internal class InstrumentClassIsLowerEqualRule  : IRule<int>, ICmExtensibleDataObject
    {
        #region IRule<int> Members

        /// <summary>
        /// This rule always matches
        /// </summary>
        /// <param name="input"></param>
        /// <returns></returns>
        public bool Match(int input)
        {
            return true;
        }

        /// <summary>
        /// Allows access if the absolute value of the requested instrument class does not exceed <see cref="InstrumentClass"/>.
        /// </summary>
        /// <param name="input"></param>
        /// <param name="moduleName"></param>
        /// <returns></returns>
        public IRuleResult AccessAllowed(int input, string moduleName)
        {
            IRuleResult result;
            // The sign is dropped: with InstrumentClass 3, inputs -2 and 3 pass, while 4 and -5
            // are denied. Math.Abs throws OverflowException for Int32.MinValue.
            if (Math.Abs(input) <= InstrumentClass)
            {
                result = new RuleResult();
            }
            else
            {
                // A null, empty or blank module name selects the message form without a module.
                if (string.IsNullOrWhiteSpace(moduleName))
                    result = new RuleResult(string.Format(SiiResources.InstrumentClassTooHigh1, input, InstrumentClass));
                else
                    result = new RuleResult(string.Format(SiiResources.InstrumentClassTooHigh2, moduleName, input,
                                                          InstrumentClass));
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
        internal Int32 InstrumentClass { get; set; }
    }
}
