using Mivotor.Common.LogicUtil.Commands;
using System.ComponentModel;
using System.Windows.Forms;

namespace Mivotor.Chromeleon.UserInterface.VisualComponents.ReportView.Tables.Cm6History
{
    /// <summary>
    /// A user control containing Cm6HistoryReportTable properties
    /// to edit.
    /// </summary>
    public class PropertiesControl : UserControl, IObjectWithChangeCommandTarget
    {
        /// <summary>
        /// True while DoLoadDataToControls runs. Derived controls read it through Initializing so
        /// they do not turn loaded values into change commands.
        /// </summary>
        private bool m_Initializing;
        private Cm6HistoryReportTableCommands m_Commands;

        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components;

        /// <summary>
        /// Constructor.
        /// </summary>
        public PropertiesControl()
        {
            this.InitializeComponent();
        }

        /// <summary>
        /// Gets a flag indicating that the control is initializing itself
        /// and should not react to events.
        /// </summary>
        public bool Initializing
        {
            get { return m_Initializing; }
        }

        internal Cm6HistoryReportTableCommands Commands
        {
            get { return m_Commands; }
            set { m_Commands = value; }
        }

        /// <summary>
        /// Gets or sets the change command target.
        /// </summary>
        public IChangeCommandTarget ChangeCommandTarget
        {
            get
            {
                if (m_Commands == null)
                    return null;
                return m_Commands.ChangeCommandTarget;
            }
            set
            {
                // An unchanged target does not reload the controls.
                if (this.ChangeCommandTarget == value)
                    return;

                // The commands object and its StatusChanged subscription are created once; later
                // assignments only retarget it, so the handler is never added twice.
                if (m_Commands == null)
                {
                    m_Commands = new Cm6HistoryReportTableCommands(value);
                    m_Commands.StatusChanged += this.ChangeCommandTarget_StatusChanged;
                }
                else
                {
                    m_Commands.ChangeCommandTarget = value;
                }
                // Does nothing while Properties is null, for example when the target is null.
                this.LoadDataToControls();
            }
        }

        /// <summary>
        /// Gets the Cm6HistoryReportTableProperties object passed to
        /// DoLoadDataToControls.
        /// </summary>
        internal Cm6HistoryReportTableProperties Properties
        {
            get
            {
                if (this.ChangeCommandTarget == null)
                    return null;
                return m_Commands.Properties;
            }
        }

        /// <summary>
        /// Override hook for derived controls. It is called only with non-null properties and while
        /// Initializing is true.
        /// </summary>
        internal virtual void DoLoadDataToControls(Cm6HistoryReportTableProperties props)
        {
        }

        protected void LoadDataToControls()
        {
            Cm6HistoryReportTableProperties props = this.Properties;
            if (props == null)
                return;

            // The previous value is restored rather than cleared, so nested loads keep the flag
            // set until the outermost load ends.
            bool wasInitializing = m_Initializing;
            m_Initializing = true;
            try
            {
                this.DoLoadDataToControls(props);
            }
            finally
            {
                m_Initializing = wasInitializing;
            }
        }

        /// <summary>
        /// Every status change reloads all controls. Override this to filter by status.
        /// </summary>
        protected virtual void OnStatusChanged(StatusChangedEventArgs e)
        {
            this.LoadDataToControls();
        }

        private void ChangeCommandTarget_StatusChanged(object sender, StatusChangedEventArgs e)
        {
            this.OnStatusChanged(e);
        }

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(PropertiesControl));
            this.SuspendLayout();
            // 
            // PropertiesControl
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Name = "Cm6HistoryReportTablePropertiesControl";
            this.ResumeLayout(false);
        }
    }
}
