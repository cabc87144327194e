using Mivotor.Chromeleon.UserInterface.VisualComponents.PanelManagement;
using Mivotor.Common.Controls;

namespace Mivotor.Chromeleon.InstrumentViews
{
    /// <summary>
    /// Message bar controller for the ReadyCheckMessageBar.
    /// </summary>
    class ReadyCheckMessageBarController : MessageBarControllerBase
    {
        private QueuePanel m_QueuePanel;

        /// <summary>
        /// Constructs the ReadyCheckMessageBarController object.
        /// </summary>
        /// <param name="queuePanel">The QueuePanel containing this controller.</param>
        public ReadyCheckMessageBarController(QueuePanel queuePanel)
        {
            m_QueuePanel = queuePanel;
        }

        /// <summary>
        /// Handles the result from the ReadyCheckMessageBar class.
        /// </summary>
        /// <param name="result">The result of the users interaction with the ReadyCheckMessageBar instance.</param>
        public override void HandleResponse(System.Windows.Forms.DialogResult result)
        {
            Message = string.Empty;

            // Forcibly start even when the instrument is not ready
            if (result == System.Windows.Forms.DialogResult.Yes)
                m_QueuePanel.DoForceStart();
        }
    }
}
