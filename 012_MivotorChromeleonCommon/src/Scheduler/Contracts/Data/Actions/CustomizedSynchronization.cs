/*
 * Task action that runs a customized synchronization described by a CustomizedSyncParameters
 * object. It can start without source items and supports no redirect, copy or query items. Clone
 * copies the parameters through their own Clone, so a clone does not share the parameters object
 * with the original.
 */
namespace Mivotor.Chromeleon.Common.Scheduler.Contracts.Data.Actions
{
    using Mivotor.Common.Serialization;

    /// <summary>
    /// The customized synchronization action, starts a synchronization of instrument specific files.
    /// </summary>
    [CmDataContract]
    public class CustomizedSynchronization : TaskAction
    {
        public CustomizedSynchronization()
        {
        }

        private CustomizedSynchronization(CustomizedSynchronization other)
            : base(other)
        {
            // A null source stays null; otherwise the cloned object is cast with as, which yields
            // null if Clone returns another type.
            CustomizedSyncParameters = other.CustomizedSyncParameters != null
                ? other.CustomizedSyncParameters.Clone() as CustomizedSyncParameters :
                null;
        }

        public override ActionType ActionType
        {
            get { return ActionType.CustomizedSynchronization; }
        }

        [CmDataMember]
        public CustomizedSyncParameters CustomizedSyncParameters { get; set; }

        public override object Clone()
        {
            return new CustomizedSynchronization(this);
        }

        public override string GetParameterDescription()
        {
            // Without parameters the description is empty rather than null.
            if (CustomizedSyncParameters == null)
            {
                return string.Empty;
            }

            return CustomizedSyncParameters.ToString();
        }

        public override bool CanStartWithoutSourceItems()
        {
            return true;
        }

        public override bool SupportsRedirectItems()
        {
            return false;
        }

        public override bool SupportsCopyItems()
        {
            return false;
        }

        public override bool SupportsQueryItems()
        {
            return false;
        }
    }
}
