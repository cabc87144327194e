/*
 * Sync step that turns the source item type string from the sync parameters into an ItemTypeId.
 * Only Equilibration is accepted; it is stored on the machine and Workflow.Transform is called.
 * Every other type ends the step with a NotSupportedItemTypeException that quotes the raw string.
 */
using System;
using System.Globalization;

using Mivotor.Chromeleon.Data.Common;
using Mivotor.Chromeleon.Functionality.DataItemUtilities.Scheduler.Exceptions;

namespace Mivotor.Chromeleon.Functionality.DataItemUtilities.Scheduler.CustomizedSync
{
    internal class ItemTypeIdValidated : ICustomizedSyncStatus
    {
        #region ICustomizedSyncStatus Members

        public Instance Machine { get; set; }

        public CustomizedSyncStatus Name
        {
            get { return CustomizedSyncStatus.ItemTypeIdValidated; }
        }

        
        public void Transform()
        {
            // Enum.Parse is case-sensitive and throws ArgumentException for an unknown name. A
            // numeric string parses to that value even if no member has it, and it then falls to
            // the default branch unless it equals Equilibration.
            var parsedItemTypeId = (ItemTypeId)Enum.Parse(typeof (ItemTypeId), Machine.CustomizedSyncParameters.ItemTypeIdOfSource);

            switch (parsedItemTypeId)
            {
                    // ReSharper disable SwitchStatementMissingSomeCases
                    case ItemTypeId.Equilibration:
                        // ReSharper restore SwitchStatementMissingSomeCases
                        Machine.ItemTypeId = parsedItemTypeId;
                    Workflow.Transform(this);
                    break;
                default:
                    throw new NotSupportedItemTypeException(string.Format(CultureInfo.CurrentCulture,
                                                                          Resources.ErrorItemTypeNotSupported,
                                                                          Machine.CustomizedSyncParameters.ItemTypeIdOfSource));
            }
        }

        #endregion
    }
}
