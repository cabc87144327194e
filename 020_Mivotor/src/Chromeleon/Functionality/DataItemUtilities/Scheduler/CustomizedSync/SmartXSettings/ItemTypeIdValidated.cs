/*
 * Checks the source item type named in the sync parameters. For a procedure it records the type on
 * the shared machine and hands control to the workflow for the next step. Any other parsed type
 * ends the chain with NotSupportedItemTypeException, whose message carries the raw name from the
 * parameters.
 */
using System;
using System.Globalization;

using Mivotor.Chromeleon.Data.Common;
using Mivotor.Chromeleon.Functionality.DataItemUtilities.Scheduler.Exceptions;

namespace Mivotor.Chromeleon.Functionality.DataItemUtilities.Scheduler.CustomizedSync.SmartXSettings
{
    /// <summary>
    /// The SmartX variant accepts only Procedure as the source type.
    /// </summary>
    internal class ItemTypeIdValidated : ICustomizedSyncStatus
    {
        #region ICustomizedSyncStatus Members

        public Instance Machine { get; set; }

        public SmartXSyncStatus Name
        {
            get { return SmartXSyncStatus.ItemTypeIdValidated; }
        }

        public void Transform()
        {
            // Unknown names throw ArgumentException from Enum.Parse rather than
            // NotSupportedItemTypeException.
            var parsedItemTypeId = (ItemTypeId)Enum.Parse(typeof(ItemTypeId), Machine.CustomizedSyncParameters.ItemTypeIdOfSource);

            switch (parsedItemTypeId)
            {
                case ItemTypeId.Procedure:
                    // Set before Workflow.Transform so that later steps, which run nested inside
                    // this call, already see the accepted type on the machine.
                    Machine.ItemTypeId = parsedItemTypeId;
                    Workflow.Transform(this);
                    break;
                // Reached by every parsed type except Procedure, for example Equilibration, so the
                // machine's ItemTypeId is left unchanged.
                default:
                    throw new NotSupportedItemTypeException(string.Format(CultureInfo.CurrentCulture,
                                                                          Resources.ErrorItemTypeNotSupported,
                                                                          Machine.CustomizedSyncParameters.ItemTypeIdOfSource));
            }
        }

        #endregion
    }
}
