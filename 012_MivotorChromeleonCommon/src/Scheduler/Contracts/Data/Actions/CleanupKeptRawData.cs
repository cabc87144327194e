/*
 * A task action for cleaning kept raw data that needs no input. It reports
 * ActionType.CleanKeptRawData, can start without source items, and declares no support for
 * redirect, copy or query items. It has no fields of its own, so Clone only carries over the base
 * TaskAction state.
 */
using Mivotor.Common.Serialization;

namespace Mivotor.Chromeleon.Common.Scheduler.Contracts.Data.Actions
{
    [CmDataContract]
    public class CleanupKeptRawData : TaskAction
    {
        public CleanupKeptRawData()
        { }

        /// <summary>
        /// Used by Clone; it hands the copy straight to the TaskAction copy constructor.
        /// </summary>
        private CleanupKeptRawData(CleanupKeptRawData other)
            : base(other)
        {
        }

        public override ActionType ActionType
        {
            get { return ActionType.CleanKeptRawData; }
        }

        public override object Clone()
        {
            return new CleanupKeptRawData(this);
        }

        public override string GetParameterDescription()
        {
            // Fixed text, since this action takes no parameters to describe.
            return "Cleanup kept raw data.";
        }

        public override bool CanStartWithoutSourceItems()
        {
            return true;
        }

        public override bool SupportsRedirectItems()
        {
            // cleanup raw data ignores redirect items
            return false;
        }

        public override bool SupportsCopyItems()
        {
            // cleanup raw data will ignore copy items
            return false;
        }

        public override bool SupportsQueryItems()
        {
            // cleanup raw data will ignore query items
            return false;
        }
    }
}
