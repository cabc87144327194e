// Written from the callers in 023 (the data navigator's line on the local data vault service).
using System;
using System.Windows.Forms;

namespace Mivotor.Common.Controls
{
    /// <summary>Tells whether a service runs.</summary>
    public abstract class ServiceBinding
    {
        public abstract bool IsServiceRunning { get; }

        /// <summary>The words shown while the service does not run.</summary>
        public abstract string NotRunningText { get; }
    }

    /// <summary>
    /// A line telling that a service does not run. It is shown while its visibility override (if given)
    /// answers true, else while its service binding tells the service does not run.
    /// </summary>
    public class ServiceView : Label
    {
        private ServiceBinding m_ServiceBinding;

        public ServiceView()
        {
            AutoSize = false;
            Visible = false;
        }

        /// <summary>Answers whether the view is shown, in place of the service's state.</summary>
        public Func<bool> VisibilityOverride { get; set; }

        public ServiceBinding ServiceBinding
        {
            get { return m_ServiceBinding; }
            set
            {
                m_ServiceBinding = value;
                Text = value == null ? string.Empty : value.NotRunningText;
                UpdateVisibility();
            }
        }

        /// <summary>Shows or hides the view as the override or the service's state asks.</summary>
        public void UpdateVisibility()
        {
            if (VisibilityOverride != null)
            {
                Visible = VisibilityOverride();
            }
            else
            {
                Visible = m_ServiceBinding != null && !m_ServiceBinding.IsServiceRunning;
            }
        }
    }
}
