/*
 * Property page that switches baseline correction on or off for an MS raw spectra report table.
 * The two radio buttons mirror MsRawSpectraReportTableProperties.BaselineCorrection, read through
 * the change command target. User changes go back through
 * MsRawSpectraReportTableCommands.SetBaselineCorrection. Setting ChangeCommandTarget points the
 * environment registration at the target's environment and refreshes the buttons. Status changes
 * of the target and sample or channel changes in the environment refresh them again.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using Mivotor.Common.LogicUtil.Commands;
using Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.ReportView.Tables.SharedClasses;

namespace Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.ReportView.Tables.MsRawSpectra
{
    public class MsRawSpecBslCorrPropCtrl : UserControl, IObjectWithChangeCommandTarget
    {
        #region Environment handling
        /// <summary>
        /// Created in the constructor. Its Environment is replaced each time the command target
        /// changes.
        /// </summary>
        readonly EnvironmentEventRegistration environmentEventRegistration_;
        /// <summary>
        /// Null while no command target is set; otherwise it is looked up from the target.
        /// </summary>
        Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.Frame.IDataPresentationEnvironment Environment
        {
            get
            {
                if (ChangeCommandTarget == null)
                    return null;
                
                return MsRawSpectraReportTableCommands.GetEnvironment(ChangeCommandTarget);
            }
        }

        /// <summary>
        /// Report context that the command target publishes under the status key
        /// "TableReportContext"; null until a target is set.
        /// </summary>
        protected Mivotor.Common.ReportFormula.IReportObject ReportContext
        {
            get
            {
                if (m_CommandTarget == null)
                    return null;
                return m_CommandTarget.QueryStatusObject<Mivotor.Common.ReportFormula.IReportObject>("TableReportContext");
            }
        }
        #endregion

        #region IObjectWithChangeCommandTarget

        ChangeCommandTargetLink m_CommandTarget;

        /// <summary>
        /// The link is created on first assignment and subscribed to StatusChanged only then. Later
        /// assignments only retarget it, so the handler is attached once. Every assignment
        /// refreshes the environment and the controls.
        /// </summary>
        public IChangeCommandTarget ChangeCommandTarget
        {
            get
            {
                return (m_CommandTarget == null) ? null : m_CommandTarget.CommandTarget;
            }
            set
            {
                if (m_CommandTarget == null)
                {
                    m_CommandTarget = new ChangeCommandTargetLink(value);
                    m_CommandTarget.StatusChanged += OnCommandTarget_StatusChanged;
                }
                else
                    m_CommandTarget.CommandTarget = value;
                OnCommandTargetChanged();
            }
        }
        #endregion

        #region update controls

        /// <summary>
        /// Checks exactly one of the two buttons, chosen by the stored BaselineCorrection value.
        /// </summary>
        void UpdateControls()
        {
            MsRawSpectraReportTableProperties properties = MsRawSpectraReportTableCommands.GetProperties(ChangeCommandTarget);
            if (properties.BaselineCorrection)
                m_RadioButtonUseProcMeth.Checked = true;
            else
                m_RadioButtonNoCorrection.Checked= true;
        }

        protected void OnCommandTargetChanged()
        {
            environmentEventRegistration_.Environment = Environment;
            UpdateControls();
        }

        void OnCommandTarget_StatusChanged(object sender, StatusChangedEventArgs e)
        {
            UpdateControls();
        }

        void Context_OnChannelChanged(object sender, Frame.ContextData.ChannelContextData.EventArgs e)
        {
            UpdateControls();
        }

        void Context_OnSampleChanged(object sender, Frame.ContextData.SampleContextData.EventArgs e)
        {
            UpdateControls();
        }
        #endregion

        #region event handler

        /// <summary>
        /// A command is sent only when the button state differs from the stored value, so Checked
        /// changes made by UpdateControls do not echo back as commands. Only this button's
        /// CheckChanged is wired, and its Checked state alone decides the value written.
        /// </summary>
        void OnRadioButtonUseProcMeth_CheckChanged(object sender, EventArgs e)
        {
            MsRawSpectraReportTableProperties properties = MsRawSpectraReportTableCommands.GetProperties(ChangeCommandTarget);
            if (properties.BaselineCorrection != m_RadioButtonUseProcMeth.Checked)
                MsRawSpectraReportTableCommands.SetBaselineCorrection(
                    ChangeCommandTarget, m_RadioButtonUseProcMeth.Checked);
        }

        #endregion

        #region Windows Form Designer generated code

        protected override void Dispose( bool disposing )
        {
            if( disposing )
            {
                if(components != null)
                {
                    components.Dispose();
                }
            }
            base.Dispose( disposing );
        }

        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.Label m_LabelHeader;
        private Syncfusion.Windows.Forms.Tools.RadioButtonAdv m_RadioButtonNoCorrection;
        private Syncfusion.Windows.Forms.Tools.RadioButtonAdv m_RadioButtonUseProcMeth;
        
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(MsRawSpecBslCorrPropCtrl));
            this.m_LabelHeader = new System.Windows.Forms.Label();
            this.m_RadioButtonNoCorrection = new Syncfusion.Windows.Forms.Tools.RadioButtonAdv();
            this.m_RadioButtonUseProcMeth = new Syncfusion.Windows.Forms.Tools.RadioButtonAdv();
            ((System.ComponentModel.ISupportInitialize)(this.m_RadioButtonNoCorrection)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.m_RadioButtonUseProcMeth)).BeginInit();
            this.SuspendLayout();
            // 
            // m_LabelHeader
            // 
            resources.ApplyResources(this.m_LabelHeader, "m_LabelHeader");
            this.m_LabelHeader.Name = "m_LabelHeader";
            // 
            // m_RadioButtonNoCorrection
            // 
            resources.ApplyResources(this.m_RadioButtonNoCorrection, "m_RadioButtonNoCorrection");
            this.m_RadioButtonNoCorrection.AutoHeight = true;
            this.m_RadioButtonNoCorrection.Name = "m_RadioButtonNoCorrection";
            this.m_RadioButtonNoCorrection.Office2007ColorScheme = ((Syncfusion.Windows.Forms.Office2007Theme)(-1));
            this.m_RadioButtonNoCorrection.Style = Syncfusion.Windows.Forms.Tools.RadioButtonAdvStyle.Office2007;
            this.m_RadioButtonNoCorrection.ThemesEnabled = false;
            // 
            // m_RadioButtonUseProcMeth
            // 
            resources.ApplyResources(this.m_RadioButtonUseProcMeth, "m_RadioButtonUseProcMeth");
            this.m_RadioButtonUseProcMeth.AutoHeight = true;
            this.m_RadioButtonUseProcMeth.Name = "m_RadioButtonUseProcMeth";
            this.m_RadioButtonUseProcMeth.Office2007ColorScheme = ((Syncfusion.Windows.Forms.Office2007Theme)(-1));
            this.m_RadioButtonUseProcMeth.Style = Syncfusion.Windows.Forms.Tools.RadioButtonAdvStyle.Office2007;
            this.m_RadioButtonUseProcMeth.ThemesEnabled = false;
            this.m_RadioButtonUseProcMeth.CheckChanged += new System.EventHandler(this.OnRadioButtonUseProcMeth_CheckChanged);
            // 
            // MsRawSpecBslCorrPropCtrl
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.m_RadioButtonUseProcMeth);
            this.Controls.Add(this.m_RadioButtonNoCorrection);
            this.Controls.Add(this.m_LabelHeader);
            this.Name = "MsRawSpecBslCorrPropCtrl";
            ((System.ComponentModel.ISupportInitialize)(this.m_RadioButtonNoCorrection)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.m_RadioButtonUseProcMeth)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();

        }
        #endregion

        /// <summary>
        /// The registration is created after the designer setup, and its sample and channel events
        /// refresh the buttons.
        /// </summary>
        public MsRawSpecBslCorrPropCtrl()
        {
            InitializeComponent();
            environmentEventRegistration_ = new EnvironmentEventRegistration();
            environmentEventRegistration_.OnSampleChanged += Context_OnSampleChanged;
            environmentEventRegistration_.OnChannelChanged += Context_OnChannelChanged;
        }
    }
}
