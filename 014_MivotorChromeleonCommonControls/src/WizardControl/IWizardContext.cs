/*
 * Disposable wizard state: a description, the page controls and a flag that records cancellation.
 */
using System;
using System.Collections.Generic;

namespace Mivotor.Chromeleon.CommonControls.WizardControl
{
    public interface IWizardContext : IDisposable
    {
        string Description { get; set; }

        IEnumerable<IPageControl> PageControls { get; }

        bool CancelledWizard { get; set; }
    }
}
