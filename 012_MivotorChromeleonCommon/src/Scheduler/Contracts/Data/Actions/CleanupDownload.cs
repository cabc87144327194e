/*
 * Task action whose only parameter is the identifier of a download task. It can start without
 * source items and accepts redirect items, but not copy or query items. Clone goes through the
 * private copy constructor, which copies the base state and the identifier.
 */
namespace Mivotor.Chromeleon.Common.Scheduler.Contracts.Data.Actions
{
    using Mivotor.Common.Serialization;

    [CmDataContract]
    public class CleanupDownload : TaskAction
    {
        public CleanupDownload()
        {
        }

        private CleanupDownload(CleanupDownload other)
            : base(other)
        {
            DownloadTaskIdentifier = other.DownloadTaskIdentifier;
        }

        public override ActionType ActionType
        {
            get { return ActionType.CleanupDownload; }
        }

        [CmDataMember]
        public string DownloadTaskIdentifier
        {
            get; set;
        }

        public override object Clone()
        {
            return new CleanupDownload(this);
        }

        public override string GetParameterDescription()
        {
            // Returns the identifier unchanged, so the description is null when no identifier was
            // set.
            return this.DownloadTaskIdentifier;
        }

        public override bool CanStartWithoutSourceItems()
        {
            return true;
        }

        public override bool SupportsRedirectItems()
        {
            return true;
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
