/*
 * Generic presenter that links a wizard view to its context and copies the context's page controls
 * into the view when LoadPages is called.
 */
using System.Collections.Generic;
using System.Linq;

namespace Mivotor.Chromeleon.CommonControls.WizardControl
{
    public class WizardControlPresenter<T, TA> where T : IWizardControlView where TA : IWizardContext
    {
        public WizardControlPresenter(T view, TA context)
        {
            this.View = view;
            this.Model = context;
        }

        protected internal TA Model { get; private set; }

        protected T View { get; private set; }

        public void LoadPages()
        {
            // A null model leaves the view's pages untouched.
            if (Model == null)
            {
                return;
            }

            // Cast to a List to get access to the .Count property
            IList<IPageControl> pageControlList = Model.PageControls.ToList();

            // T is not constrained to a class, so the setter is called through a local variable.
            T tempView = View;
            tempView.PageControls = pageControlList;
        }
    }
}
