/*
 * State whose Transform does no work of its own and only passes itself to Workflow.Transform.
 */
namespace Mivotor.Chromeleon.Functionality.DataItemUtilities.Scheduler.CustomizedSync.SmartXSettings
{
    internal class Finished : ICustomizedSyncStatus
    {
        #region ICustomizedSyncStatus Members

        public Instance Machine { get; set; }

        public SmartXSyncStatus Name
        {
            get { return SmartXSyncStatus.Finished; }
        }

        
        public void Transform()
        {
            Workflow.Transform(this);
        }

        #endregion
    }
}
