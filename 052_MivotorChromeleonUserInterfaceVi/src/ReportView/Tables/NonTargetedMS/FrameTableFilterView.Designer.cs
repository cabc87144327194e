namespace Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.ReportView.Tables.NonTargetedMS
{
    partial class FrameTableFilterView
    {
        #region Base Class Overrides
        #region Component Designer generated code
        #region Initialization and cleanup
        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #endregion

        #region Control member fields
        private System.ComponentModel.IContainer components;
        private Chromeleon.UserInterface.DataTypeControls.InjectionQueryControl m_FrameQueryControl;
        private Chromeleon.Help.SimpleHelpManagerProvider m_SimpleHelpManagerProvider;
        #endregion

        #region Designer InitializeComponent
        #pragma warning disable 1591

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(FrameTableFilterView));
            this.m_FrameQueryControl = new Chromeleon.UserInterface.DataTypeControls.InjectionQueryControl();
            this.m_SimpleHelpManagerProvider = new Chromeleon.Help.SimpleHelpManagerProvider(this.components);
            this.SuspendLayout();
            // 
            // m_FrameQueryControl
            // 
            this.m_SimpleHelpManagerProvider.SetAssociatedHelpTopic(this.m_FrameQueryControl, Chromeleon.Help.HelpTopicId.None);
            this.m_FrameQueryControl.BackColor = System.Drawing.Color.Transparent;
            resources.ApplyResources(this.m_FrameQueryControl, "m_FrameQueryControl");
            this.m_FrameQueryControl.HideRuleType = true;
            this.m_FrameQueryControl.Name = "m_FrameQueryControl";
            // 
            // FrameTableSelectionView
            // 
            this.m_SimpleHelpManagerProvider.SetAssociatedHelpTopic(this, Chromeleon.Help.HelpTopicId.None);
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.m_FrameQueryControl);
            this.Name = "FrameTableSelectionView";
            this.ResumeLayout(false);

        }

        #pragma warning restore 1591
        #endregion
        #endregion
        #endregion
    }
}
