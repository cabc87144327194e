/*
 * Outcome of one rule. The parameterless constructor means allowed, while the other constructor
 * requires a non-blank reason, so every denial carries text. Allowed is true when that reason is
 * null or blank.
 */
using System;

namespace Mivotor.Chromeleon.Common.Sii.AccessList
{
    internal class RuleResult : IRuleResult
    {
        internal RuleResult()
        {
            DenyReason = string.Empty;
        }

        internal RuleResult(string denyReason)
        {
            if (String.IsNullOrWhiteSpace(denyReason)) 
                throw new ArgumentNullException("denyReason");

            DenyReason = denyReason;
        }

        #region IRuleResult Members

        public bool Allowed
        {
            get { return String.IsNullOrWhiteSpace(DenyReason); }
        }

        public string DenyReason { get; private set; }

        #endregion
    }
}
