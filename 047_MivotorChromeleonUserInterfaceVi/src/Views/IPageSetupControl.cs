/*
 * Contract for a control that edits an IPageSetup and can check its own input.
 */
using Mivotor.Common.Controls;

namespace Mivotor.Chromeleon.UserInterface.VisualComponents.PrinterLayout.Views
{
    internal interface IPageSetupControl
    {
        IPageSetup PageSetup { get; set; }

        bool ValidateControl();
    }
}
