/*
 * Exception carrying only a message, raised when changing a signature state fails.
 */
using System;

namespace Mivotor.Chromeleon.UserInterface.VisualComponents.ElectronicReportDefinition
{
    internal class ChangeSignatureStateFailedException : Exception
    {
        public ChangeSignatureStateFailedException(string message) : base(message)
        {
        }
    }
}
