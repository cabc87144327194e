/*
 * Stands in as an action list validator that supports neither operation: Validate and
 * GetActionListHandler both throw NotSupportedException. The constructor keeps no state, so
 * callers must not run either override on an instance of this class.
 */
using System;
using Mivotor.Chromeleon.Common.Scheduler.Contracts.Data;

namespace Mivotor.Chromeleon.Functionality.DataItemUtilities.Scheduler.ActionList.Validator
{
    internal class InvalidActionListValidator : AbstractActionListValidator
    {
        #region Construction and destruction
        public InvalidActionListValidator(ObjectHandleType objectHandleType)
        {
            // empty member intended
        }
        #endregion

        #region Implemented abstract members of AbstractActionListValidator
        internal override void Validate()
        {
            throw new NotSupportedException();
        }

        internal override IActionListHandler GetActionListHandler()
        {
            throw new NotSupportedException();
        }
        #endregion
    }
}
