#region using

using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using Mivotor.Chromeleon.Discovery.Client;
using Mivotor.Common.Controls;
using Mivotor.Common.Utilities;
using Syncfusion.Drawing;
using Syncfusion.Windows.Forms;

#endregion

namespace Mivotor.Chromeleon.UserInterface.DiscoveryControls
{   
    /// <summary>
    /// User form to switch vault configuration between local and a remote domain.
    /// </summary>
    public class LocalPublishersUpdateForm : Form
    {
        /// <summary>
        /// Constructor similar to default but does not set any chromeleon discovery and access objects.
        /// </summary>
        public LocalPublishersUpdateForm()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Convenient constructor that initializes the needed access interfaces.
        /// </summary>
        /// <param name="discoveryAccess">Discovery client access API.</param>
        public LocalPublishersUpdateForm(IDiscoveryAccess discoveryAccess) : this()
        {
            // Only this constructor sets DiscoveryAccess; the parameterless one leaves the mover
            // without it.
            m_Mover.DiscoveryAccess = discoveryAccess;            
        }

        /// <summary>
        /// Returns true only if we have finished an update correctly without aborting.
        /// </summary>
        public bool CompletedUpdate { get { return (m_Mover.Progress == DiscoveryConnectionManager.Progress.Completed); } }

        /// <summary>
        /// Returns the current location of the update process.
        /// </summary>
        public DiscoveryLocation TargetLocation 
        { 
            get { return m_TargetLocation; }
            set
            {
                if (value != m_TargetLocation)
                {
                    m_TargetLocation = value;
                }
            }
        }

        /// <summary>
        /// View's OnLoad event override. It handles initialization of the domain switch
        /// operation.
        /// </summary>
        /// <param name="e"></param>
        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
            // The move starts as soon as the form loads, using whatever TargetLocation was set
            // before showing the form. Setting it later does not affect a move already running.
            if (!DesignMode)
            {
                // The handler is attached before StartAsync so the first status messages are not
                // lost.
                m_Mover.StatusChanged += OnMoverStatusChanged;
                m_Mover.StartAsync(TargetLocation, OnDomainSwitchCompleted);
            }
        }

        private void OnDomainSwitchCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            // Runs whenever the switch ends, whatever the outcome; callers use CompletedUpdate to
            // tell success from abort.
            m_ButtonOK.Enabled = true;
        }

        void OnMoverStatusChanged(object sender, DataEventArgs<string> e)
        {
            // Each status message goes on its own line, appended to the existing log.
            m_RichTextBox.AppendText(e.Data+System.Environment.NewLine);
        }

        /// <summary>
        /// Cleanup our dialog
        /// </summary>
        /// <param name="disposing">Indicates if called from our Dispose() or through interitance</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }//Dispose()

        private void InitializeComponent()
        {
            components = new Container();
            ComponentResourceManager resources = new ComponentResourceManager(typeof(LocalPublishersUpdateForm));
            m_PanelBottom = new FormBackgroundPanel(components);
            m_RichTextBox = new RichTextBox();
            m_ButtonOK = new Button();
            ((ISupportInitialize)m_PanelBottom).BeginInit();
            m_PanelBottom.SuspendLayout();
            SuspendLayout();
            // 
            // m_PanelBottom
            // 
            m_PanelBottom.BackColor = Color.Transparent;
            m_PanelBottom.BackgroundColor = new BrushInfo((GradientStyle)4, Color.WhiteSmoke, Color.FromArgb(231, 243, 255));
            m_PanelBottom.Border3DStyle = Border3DStyle.Etched;
            m_PanelBottom.BorderStyle = BorderStyle.None;
            m_PanelBottom.Controls.Add(m_RichTextBox);
            m_PanelBottom.Controls.Add(m_ButtonOK);
            resources.ApplyResources(m_PanelBottom, "m_PanelBottom");
            m_PanelBottom.Name = "m_PanelBottom";
            m_PanelBottom.Office2007ColorSchema = (Office2007Theme)(-1);
            // 
            // m_RichTextBox
            // 
            resources.ApplyResources(m_RichTextBox, "m_RichTextBox");
            m_RichTextBox.Name = "m_RichTextBox";
            m_RichTextBox.ReadOnly = true;
            // 
            // m_ButtonOK
            // 
            resources.ApplyResources(m_ButtonOK, "m_ButtonOK");
            m_ButtonOK.DialogResult = DialogResult.OK;
            m_ButtonOK.Name = "m_ButtonOK";
            m_ButtonOK.UseVisualStyleBackColor = true;
            // 
            // LocalPublishersUpdateForm
            // 
            resources.ApplyResources(this, "$this");
            AutoScaleMode = AutoScaleMode.Font;
            Controls.Add(m_PanelBottom);
            MaximizeBox = false;
            MinimizeBox = false;
            Name = "LocalPublishersUpdateForm";
            ShowIcon = false;
            ShowInTaskbar = false;
            ((ISupportInitialize)m_PanelBottom).EndInit();
            m_PanelBottom.ResumeLayout(false);
            ResumeLayout(false);
        }

        private DiscoveryLocation m_TargetLocation;
        private IContainer components;
        private FormBackgroundPanel m_PanelBottom;
        private Button m_ButtonOK;
        private RichTextBox m_RichTextBox;
        /// <summary>
        /// Created together with the form so the constructor can set DiscoveryAccess on it straight
        /// away.
        /// </summary>
        private PublishersMover m_Mover = new PublishersMover();

    }
}
