using System.Collections.Generic;

namespace Mivotor.Chromeleon.CommonControls.WizardControl
{
    /// <summary>
    /// View side of the wizard: receives the pages and switches the active one.
    /// </summary>
    public interface IWizardControlView
    {
        IList<IPageControl> PageControls { set; }

        IPageControl CurrentPage { get; }

        /// <summary>
        /// Activates the choosen IPageControl
        /// </summary>
        /// <param name="itemIndex">Index of choosen IPageControl</param>
        /// <returns>true, if selected successfull</returns>
        bool SelectPageControl(int itemIndex);
    }
}
