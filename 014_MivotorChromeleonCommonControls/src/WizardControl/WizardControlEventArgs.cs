/*
 * Event arguments that carry a wizard context to handlers.
 */
using System;

namespace Mivotor.Chromeleon.CommonControls.WizardControl
{
    public class WizardControlEventArgs : EventArgs
    {
        public IWizardContext WizardContext { get; set; }
    }
}
