using System;

namespace Mivotor.Chromeleon.CommonControls.WizardControl
{
    /// <summary>
    /// Result of a page's own validation.
    /// </summary>
    public enum ValidationResult
    {
        Ok,
        Failed
    }

    /// <summary>
    /// Why a page is being left; passed to OnDeactivatePage.
    /// </summary>
    public enum LeavePageReason
    {
        Next,
        Back,
        Finish,
    };

    /// <summary>
    /// Base implementation of a page control, each wizard page of a wizard should provide this one.
    /// </summary>            
    public interface IPageControl
    {
        string Title { get; }

        string Description { get; }

        bool AutoNext { get; set; }

        ValidationResult ValidationResult { get; }

        bool Visible { get; set; }

        /// <summary>
        /// Raised after the page has updated its ValidationResult.
        /// </summary>
        event System.EventHandler PageValidated;

        void ShowHelpTopic();

        /// <summary>
        /// Returning false keeps the wizard on the current page.
        /// </summary>
        bool OnDeactivatePage(LeavePageReason reason);

        void OnActivatePage();
    }

    /// <summary>
    /// Allows real reuse of existng UI code that cannot inherit from BaseWizardPage
    /// </summary>
    public interface IPageHost : IPageControl
    {
        /// <summary>
        /// The existing control shown as this page.
        /// </summary>
        System.Windows.Forms.UserControl HostedControl { get; }
    }
}
