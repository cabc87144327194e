using System;

namespace Mivotor.Chromeleon.UserInterface.VisualComponents.ElectronicReportView.Commands
{
    /// <summary>
    /// Defines commands in Signature viewlet.
    /// </summary>
    public class SignatureCommands
    {
        /// <summary>
        /// Prefix of Signature.
        /// </summary>
        public const String CommandPrefix = "Signature_";
        /// <summary>
        /// Identifier used to register, remove, disable and activate
        /// an ChangeSignStatus command.
        /// </summary>
        public const String CommandId_ChangeSignStatus = "Signature_ChangeSignStatus";

        /// <summary>
        /// Identifier used to register, remove, disable and activate
        /// an VerifySignature command.
        /// </summary>
        public const String CommandId_Verify = "Signature_Verify";

        /// <summary>
        /// Event fired when SignStatus is changed.
        /// </summary>
        public const String StatusChanged_CurrentSignStatusChanged = "Signature_SignStatusChanged";

        /// <summary>
        /// Query for getting the current sing status of the report.
        /// </summary>
        public const String QueryId_SignStatus = "Signature_SignStatus";
        /// <summary>
        /// Query for getting the value determining whether unsuperscribed reports can be displayed.
        /// </summary>
        public const String QueryId_UserModeEnabled = "Signature_UserModeEnabled";

        /// <summary>
        /// Query for getting strings of tooltips displayed on signature toolbar buttons.
        /// </summary>
        public const String QueryId_ToolTipTextSignatureButtons = "Signature_ToolTipTextSignatureButtons";

        /// <summary>
        /// Hide default construct.
        /// </summary>
        private SignatureCommands()
        {
        }
    }
}
