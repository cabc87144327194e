using System;

namespace Mivotor.Chromeleon.UserInterface.VisualComponents.ElectronicReportView.Commands
{
    /// <summary>
    /// Defines commands in Electronic report viewlet.
    /// </summary>
    public class ElectronicReportCommands
    {
        /// <summary>
        /// Prefix of electronic report viewlet.
        /// </summary>
        public const String CommandPrefix = "ElectronicReport_";
        /// <summary>
        /// Identifier used to register, remove, disable and activate
        /// an Recreate command.
        /// </summary>
        public const String CommandId_Recreate = "ElectronicReport_Recreate";
        /// <summary>
        /// Identifier used to register, remove, disable and activate
        /// an Update command.
        /// </summary>
        public const String CommandId_Update = "ElectronicReport_Update";
        /// <summary>
        /// Command identifier showing property page of electronic report viewlet.
        /// </summary>
        public const String CommandId_ShowPropertyPage = "ElectronicReport_ShowPropertyPage";

        /// <summary>
        /// Event fired when report is changed.
        /// </summary>
        public const String StatusChanged_ElectronicReport = "ElectronicReport_ElectronicReportChanged";

        /// <summary>
        /// To retrieve the key accelerator model of the viewlet.
        /// </summary>
        public const String QueryId_KeyAccelerator = "KeyAccelerator";

        /// <summary>
        /// Hide default construct.
        /// </summary>
        private ElectronicReportCommands()
        {
        }
    }
}
