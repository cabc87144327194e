/*
 * Shows an instrument's queue in two tabs: one holds a QueueView and the other a
 * QueueViewCompleted, both built and laid out by InitializeComponent from designer resources. The
 * Instrument property passes one instrument to both views.
 */
using Mivotor.Chromeleon.Instruments.Client;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace Mivotor.Chromeleon.InstrumentViews
{
    public class QueueViewExtended : UserControl
    {
        private System.ComponentModel.IContainer components = null;
        private Syncfusion.Windows.Forms.Tools.TabControlAdv m_TabControl;
        private Syncfusion.Windows.Forms.Tools.TabPageAdv m_TabPageCurrent;
        private Syncfusion.Windows.Forms.Tools.TabPageAdv m_TabPageCompleted;
        private QueueView m_QueueView;
        private QueueViewCompleted m_QueueViewCompleted;

        public QueueViewExtended()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Hidden from the property grid and from designer serialization, so the designer never
        /// writes an Instrument assignment into generated code.
        /// </summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [Browsable(false)]
        public IInstrument Instrument
        {
            get
            {
                // Reads only the current-queue view, which matches the completed view as long as
                // it is set through this setter.
                return this.m_QueueView.Instrument;
            }
            set
            {
                // Both tabs get the same instrument.
                this.m_QueueView.Instrument = value;
                this.m_QueueViewCompleted.Instrument = value;
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Component Designer generated code
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(QueueViewExtended));
            this.m_TabControl = new Syncfusion.Windows.Forms.Tools.TabControlAdv();
            this.m_TabPageCurrent = new Syncfusion.Windows.Forms.Tools.TabPageAdv();
            this.m_QueueView = new Mivotor.Chromeleon.InstrumentViews.QueueView();
            this.m_TabPageCompleted = new Syncfusion.Windows.Forms.Tools.TabPageAdv();
            this.m_QueueViewCompleted = new Mivotor.Chromeleon.InstrumentViews.QueueViewCompleted();
            ((System.ComponentModel.ISupportInitialize)(this.m_TabControl)).BeginInit();
            this.m_TabControl.SuspendLayout();
            this.m_TabPageCurrent.SuspendLayout();
            this.m_TabPageCompleted.SuspendLayout();
            this.SuspendLayout();
            // 
            // m_TabControl
            // 
            resources.ApplyResources(this.m_TabControl, "m_TabControl");
            this.m_TabControl.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.m_TabControl.Controls.Add(this.m_TabPageCurrent);
            this.m_TabControl.Controls.Add(this.m_TabPageCompleted);
            this.m_TabControl.Name = "m_TabControl";
            this.m_TabControl.Office2007ColorScheme = Syncfusion.Windows.Forms.Office2007Theme.Silver;
            this.m_TabControl.TabPanelBackColor = System.Drawing.Color.FromArgb(((int)(((byte)(214)))), ((int)(((byte)(215)))), ((int)(((byte)(222)))));
            this.m_TabControl.TabStyle = typeof(Syncfusion.Windows.Forms.Tools.TabRendererOffice2007);
            // 
            // m_TabPageCurrent
            // 
            this.m_TabPageCurrent.Controls.Add(this.m_QueueView);
            this.m_TabPageCurrent.Image = null;
            this.m_TabPageCurrent.ImageSize = new System.Drawing.Size(16, 16);
            resources.ApplyResources(this.m_TabPageCurrent, "m_TabPageCurrent");
            this.m_TabPageCurrent.Name = "m_TabPageCurrent";
            this.m_TabPageCurrent.ThemesEnabled = false;
            // 
            // m_QueueView
            // 
            resources.ApplyResources(this.m_QueueView, "m_QueueView");
            this.m_QueueView.Name = "m_QueueView";
            // 
            // m_TabPageCompleted
            // 
            this.m_TabPageCompleted.Controls.Add(this.m_QueueViewCompleted);
            this.m_TabPageCompleted.Image = null;
            this.m_TabPageCompleted.ImageSize = new System.Drawing.Size(16, 16);
            resources.ApplyResources(this.m_TabPageCompleted, "m_TabPageCompleted");
            this.m_TabPageCompleted.Name = "m_TabPageCompleted";
            this.m_TabPageCompleted.ThemesEnabled = false;
            // 
            // m_QueueViewCompleted
            // 
            resources.ApplyResources(this.m_QueueViewCompleted, "m_QueueViewCompleted");
            this.m_QueueViewCompleted.Name = "m_QueueViewCompleted";
            // 
            // QueueViewExtended
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.m_TabControl);
            this.Name = "QueueViewExtended";
            ((System.ComponentModel.ISupportInitialize)(this.m_TabControl)).EndInit();
            this.m_TabControl.ResumeLayout(false);
            this.m_TabPageCurrent.ResumeLayout(false);
            this.m_TabPageCompleted.ResumeLayout(false);
            this.ResumeLayout(false);
        }
        #endregion
    }
}
