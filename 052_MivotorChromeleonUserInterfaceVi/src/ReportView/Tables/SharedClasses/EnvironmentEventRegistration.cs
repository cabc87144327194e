using Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.ReportView.Tables.NonTargetedMS;
using Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.Frame;
using Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.Frame.ContextData;

namespace Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.ReportView.Tables.SharedClasses
{
    /// <summary>
    /// Shared class for various views. Class is meant to store all the 
    /// information necessary for events being registered with the environment
    /// </summary>
    internal class EnvironmentEventRegistration
    {
        /// <summary>
        /// This object's current environment.
        /// </summary>
        private IDataPresentationEnvironment m_Environment;

        /// <summary>
        /// Gets or sets the environment
        /// </summary>
        public IDataPresentationEnvironment Environment
        {
            get
            {
                return m_Environment;
            }
            set
            {
                // Reassigning the same environment does nothing, so the handlers are never
                // attached twice.
                if (m_Environment != value)
                {
                    // Detach from the old context first so it no longer forwards events through
                    // this object.
                    if (null != m_Environment)
                    {
                        m_Environment.Context.OnSampleChanged -= Context_OnSampleChanged;
                        m_Environment.Context.OnChannelChanged -= Context_OnChannelChanged;
                    }

                    m_Environment = value;

                    // A null value leaves this object detached, and no events are forwarded.
                    if (null != m_Environment)
                    {
                        m_Environment.Context.OnSampleChanged += Context_OnSampleChanged;
                        m_Environment.Context.OnChannelChanged += Context_OnChannelChanged;
                    }
                }
            }
        }

        /// <summary>
        /// Function to predispose environment context being changed by
        /// the data presentation framework.
        /// </summary>
        /// <param name="sender">Sending object.</param>
        /// <param name="e">Event arguments from the sender.</param>
        private void Context_OnChannelChanged(object sender, ChannelContextData.EventArgs e)
        {
            // Copy the delegate to a local so a subscriber that removes itself between the null
            // check and the call cannot cause a null reference.
            System.EventHandler<ChannelContextData.EventArgs> context_OnChannelChanged = OnChannelChanged;
            if (null != context_OnChannelChanged)
            {
                // The original sender and arguments are passed through unchanged.
                context_OnChannelChanged(sender, e);
            }
        }

        /// <summary>
        /// Function to predispose environment sample being changed by 
        /// the data presentation framework.
        /// </summary>
        /// <param name="sender">Sending object.</param>
        /// <param name="e">Event arguments from the sender.</param>
        private void Context_OnSampleChanged(object sender, SampleContextData.EventArgs e)
        {
            // This uses the same copy-then-invoke pattern as the channel handler.
            System.EventHandler<SampleContextData.EventArgs> context_OnSampleChanged = OnSampleChanged;
            if (null != context_OnSampleChanged)
            {
                context_OnSampleChanged(sender, e);
            }
        }

        /// <summary>
        /// Occurs when the context's sample property is changed.
        /// </summary>
        public event System.EventHandler<SampleContextData.EventArgs> OnSampleChanged;

        /// <summary>
        /// Occurs when the context's channel property is changed.
        /// </summary>
        public event System.EventHandler<ChannelContextData.EventArgs> OnChannelChanged;
    }
}
