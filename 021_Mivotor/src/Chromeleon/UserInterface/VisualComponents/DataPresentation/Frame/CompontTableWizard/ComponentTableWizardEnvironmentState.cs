using System;

namespace Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.Frame.CompontTableWizard
{
    /// <summary>
    /// Implementation of the IEnvironmentState interface used by the CTW
    /// </summary>
    public class ComponentTableWizardEnvironmentState : IDataPresentationEnvironmentState
    {
        #region IEnvironmentState Members

        /// <summary>
        /// Current state of the environment
        /// </summary>
        public EnvironmentState EnvironmentState
        {
            // A plain auto-property with no backing logic: setting it does not raise
            // EnvironmentStateChanged.
            get;
            set;
        }

        /// <summary>
        /// Event only used here to fullfill the IEnvironmentState interface
        /// </summary>
        public event EventHandler<EnvironmentStateEventArgs> EnvironmentStateChanged;

        /// <summary>
        /// Method only used here to fullfill the IEnvironmentState interface
        /// </summary>
        /// <param name="e">EnvironmentStateEventArgs instance, containing the event data.</param>
        protected virtual void OnEnvironmentStateChanged(EnvironmentStateEventArgs e)
        {
            // The handler is copied to a local before the null check, so an unsubscribe on another
            // thread between the check and the call cannot cause a NullReferenceException.
            EventHandler<EnvironmentStateEventArgs> handler = EnvironmentStateChanged;
            if (handler != null) handler(this, e);
        }

        #endregion
    }
}
