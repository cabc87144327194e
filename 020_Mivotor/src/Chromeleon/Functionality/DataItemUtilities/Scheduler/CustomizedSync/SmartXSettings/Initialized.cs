/*
 * State that the Instance constructor assigns first, so Instance.Start runs this Transform, which
 * only passes itself to Workflow.Transform.
 */
namespace Mivotor.Chromeleon.Functionality.DataItemUtilities.Scheduler.CustomizedSync.SmartXSettings
{
    internal class Initialized : ICustomizedSyncStatus
    {
        #region ICustomizedSyncStatus Members

        public Instance Machine { get; set; }

        public SmartXSyncStatus Name
        {
            get { return SmartXSyncStatus.Initialized; }
        }

        
        public void Transform()
        {
            Workflow.Transform(this);
        }

        #endregion
    }
}
