using System.ComponentModel;
using System.Windows.Forms;
using Mivotor.AdminConsole.UserManager.Common;
using Mivotor.Chromeleon.Help;

namespace Mivotor.AdminConsole.UserManager.UserDBPolicies
{
    /// <summary>
    /// Panel with a single label whose text and layout come only from the resources; it holds no
    /// data and offers no help topic.
    /// </summary>
    class MainControlNoUserMode : ViewObjectControl
    {
        private IContainer components;
        private Label label1;

        /// <summary>
        /// Initializes a new instance of the <see cref="MainControlNoUserMode"/> class.
        /// </summary>
        public MainControlNoUserMode()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Provide the HelpTopic that should be shown when the user wants help for this control.
        /// </summary>
        public override HelpTopicId HelpTopic
        {
            get
            {
                return HelpTopicId.UserMgr_NotAvailabe;
            }
        }

        /// <summary>Clean up any resources being used.</summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                // The designer never assigns components here, so it can stay null and the null
                // check is needed.
                components?.Dispose();
            }

            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            ComponentResourceManager resources = new ComponentResourceManager(typeof(MainControlNoUserMode));
            label1 = new Label();
            SuspendLayout();
            // 
            // label1
            // 
            resources.ApplyResources(label1, "label1");
            label1.Name = "label1";
            // 
            // MainControlNoUserMode
            // 
            resources.ApplyResources(this, "$this");
            AutoScaleMode = AutoScaleMode.Font;
            Controls.Add(label1);
            Name = "MainControlNoUserMode";
            ResumeLayout(false);
        }
    }
}
