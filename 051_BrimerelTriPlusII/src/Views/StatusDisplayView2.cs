/*
 * Shows the autosampler status in a StatusControl under a toolbar whose buttons open the sampler
 * viewer, the status monitor and the virtual terminal. The host sets the public connection fields
 * and m_ConfigurationData, then calls Initialize, which copies them into the
 * VirtualInstrumentManager. After load, a WinForms timer polls that manager: the first tick comes
 * after 100 ms and later ticks every 2000 ms, and each tick redraws the status and enables or
 * disables the toolbar buttons. The timer runs only while the control is visible, and Shutdown
 * stops it.
 */
namespace Brimerel.TriPlusII.Views
{
    using Brimerel.GCMS.Xcalibur;
    using Brimerel.TriPlusII.Controls;
    using Brimerel.TriPlusII.DataObjects;
    using Brimerel.TriPlusII.Managers;
    using Brimerel.TriPlusII.Services;
    using Brimerel.TriPlusII.Utilities;
    using System;
    using System.ComponentModel;
    using System.Drawing;
    using System.Runtime.CompilerServices;
    using System.Windows.Forms;

    public class StatusDisplayView2 : UserControl
    {
        public AppEnvironment AppEnvironment = new AppEnvironment();
        private IContainer components;
        public TriPlusIIConfigurationData m_ConfigurationData = new TriPlusIIConfigurationData();
        private string DeviceName = "Autosampler";
        public bool IsDirectAccessServer = true;
        public bool IsUseNetService = true;
        public int OrgHeight;
        public int OrgWidth;
        private Panel panel1;
        public string ServerName = "localhost";
        private StatusControl statusControl;
        private TableLayoutPanel tableLayoutPanel1;
        private Timer timer;
        private ToolStrip toolStrip1;
        private ToolStripButton toolStripButtonSamplerView;
        private ToolStripButton toolStripButtonStatusView;
        private ToolStripButton toolStripButtonVirtualTerminal;
        /// <summary>
        /// Owns the connection to the instrument service; GetStatus reads its TriPlusIIStatusData
        /// on every tick.
        /// </summary>
        public VirtualInstrumentManager VirtualInstrumentManager = new VirtualInstrumentManager();

        public StatusDisplayView2()
        {
            this.InitializeComponent();
            this.InitUI();
            this.ResizeRedraw = true;
            this.Resize += new EventHandler(this.StatusDisplay_Resize);
            // These are captured right after InitializeComponent, so they hold the designed panel
            // size from before any resize.
            this.OrgWidth = this.panel1.Width;
            this.OrgHeight = this.panel1.Height;
            this.timer.Tick += new EventHandler(this.timer_Tick);
            // The timer stays off until OnLoad, so nothing is polled before the control loads.
            this.timer.Enabled = false;
        }

        private TriPlusIIStatusData GetStatus()
        {
            return this.VirtualInstrumentManager.TriPlusIIStatusData;
        }

        public void Initialize()
        {
            this.VirtualInstrumentManager.AppEnvironment = this.AppEnvironment;
            this.VirtualInstrumentManager.IsDirectAccessServer = this.IsDirectAccessServer;
            this.VirtualInstrumentManager.IsUseNetService = this.IsUseNetService;
            this.VirtualInstrumentManager.ServerName = this.ServerName;
            this.VirtualInstrumentManager.Initialize();
            // InstanceID 0 or 1 gives the plain device name; from 2 upward the id is appended, so
            // instance 3 yields the name followed by " (3)".
            if (this.AppEnvironment.InstanceID < 2)
            {
                this.DeviceName = GenericUtilities.GetDeviceName(this.m_ConfigurationData.TriPlusType);
            }
            else
            {
                this.DeviceName = GenericUtilities.GetDeviceName(this.m_ConfigurationData.TriPlusType) + " (" + this.AppEnvironment.InstanceID + ")";
            }
        }

        private void InitUI()
        {
        }

        protected override void OnLoad(EventArgs e)
        {
            // In the designer the timer is never started, and base.OnLoad is skipped as well, so
            // design time never polls an instrument.
            if (!this.DesignMode)
            {
                base.OnLoad(e);
                // The short first interval makes the first status appear almost at once;
                // timer_Tick then raises it to 2000 ms.
                this.timer.Interval = 100;
                this.timer.Enabled = true;
            }
        }

        protected override void OnVisibleChanged(EventArgs e)
        {
            base.OnVisibleChanged(e);
            if (!this.DesignMode)
            {
                // Hiding the view stops polling, and showing it again resumes polling at the
                // current interval.
                this.timer.Enabled = base.Visible;
            }
        }

        private void StatusDisplay_Resize(object sender, EventArgs e)
        {
            ((Control)sender).Refresh();
        }

        private void timer_Tick(object sender, EventArgs e)
        {
            this.timer.Interval = 2000;
            // The timer is stopped while UpdateStatus runs and restarted afterwards, so the next
            // 2000 ms gap is counted from the end of the update.
            this.timer.Enabled = false;
            this.UpdateStatus();
            this.timer.Enabled = true;
        }

        private void toolStripButtonSamplerView_Click(object sender, EventArgs e)
        {
            UIUtility.ShowPAL3DViewerApp(this.VirtualInstrumentManager, this.AppEnvironment, (int)this.m_ConfigurationData.TriPlusType);
        }

        private void toolStripButtonStatusView_Click(object sender, EventArgs e)
        {
            // Passes the manager's router address, so the status monitor talks to the same router
            // as this view.
            UIUtility.ShowStatusMonitorOnNewThread(IntPtr.Zero, this.VirtualInstrumentManager, this.AppEnvironment, "StatusDisplayView", true, false, this.VirtualInstrumentManager.RouterAddress(), (int)this.m_ConfigurationData.TriPlusType);
        }

        private void toolStripButtonVirtualTerminal_Click(object sender, EventArgs e)
        {
            UIUtility.ShowTerminalAppOnNewThread(this.VirtualInstrumentManager, this.AppEnvironment, (int)this.m_ConfigurationData.TriPlusType, this.VirtualInstrumentManager.TriPlusIIVirtualInstrumentServiceProxy.IsVirtualTerminalConnected(), false);
        }

        public void Shutdown()
        {
            // Stops polling only; nothing here disconnects the VirtualInstrumentManager.
            this.timer.Enabled = false;
        }

        ~StatusDisplayView2()
        {
        }

        public void UpdateStatus()
        {
            TriPlusIIStatusData status = this.GetStatus();
            if (status.VirInstStatus == VirInstStatus.NotConnected)
            {
                // A disconnected instrument is shown as initializing, with the localized disconnected
                // message.
                status.VirInstStatus = VirInstStatus.Initializing;
                status.StatusMessage = ResourceUtility.GetString("General_Status_Disconnected");
            }
            this.statusControl.UpdateStatus(status);
            // With a live instrument, the terminal button also honours IsDisableHandheldControl,
            // and the status monitor button is enabled only when TriPlusType is 0; with no live
            // instrument, all three buttons are disabled.
            if (status.IsAlive)
            {
                this.toolStripButtonVirtualTerminal.Enabled = !this.m_ConfigurationData.IsDisableHandheldControl;
                this.toolStripButtonSamplerView.Enabled = true;
                if (this.m_ConfigurationData.TriPlusType == 0)
                {
                    this.toolStripButtonStatusView.Enabled = true;
                }
                else
                {
                    this.toolStripButtonStatusView.Enabled = false;
                }
            }
            else
            {
                this.toolStripButtonVirtualTerminal.Enabled = false;
                this.toolStripButtonSamplerView.Enabled = false;
                this.toolStripButtonStatusView.Enabled = false;
            }
            if ((status.VirInstStatus == VirInstStatus.NotConnected) || !status.IsAlive)
            {
                // 0x7d0 is 2000 ms, the same poll period that timer_Tick sets.
                this.timer.Interval = 0x7d0;
            }
            else
            {
                this.timer.Interval = 0x7d0;
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (this.components != null))
            {
                this.components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.components = new Container();
            ComponentResourceManager manager = new ComponentResourceManager(typeof(StatusDisplayView2));
            this.timer = new Timer(this.components);
            this.panel1 = new Panel();
            this.tableLayoutPanel1 = new TableLayoutPanel();
            this.toolStrip1 = new ToolStrip();
            this.toolStripButtonStatusView = new ToolStripButton();
            this.toolStripButtonVirtualTerminal = new ToolStripButton();
            this.toolStripButtonSamplerView = new ToolStripButton();
            this.statusControl = new StatusControl();
            this.panel1.SuspendLayout();
            this.tableLayoutPanel1.SuspendLayout();
            this.toolStrip1.SuspendLayout();
            base.SuspendLayout();
            this.panel1.Controls.Add(this.tableLayoutPanel1);
            manager.ApplyResources(this.panel1, "panel1");
            this.panel1.Name = "panel1";
            this.tableLayoutPanel1.Controls.Add(this.toolStrip1, 0, 0);
            this.tableLayoutPanel1.Controls.Add(this.statusControl, 0, 1);
            manager.ApplyResources(this.tableLayoutPanel1, "tableLayoutPanel1");
            this.tableLayoutPanel1.Name = "tableLayoutPanel1";
            this.toolStrip1.BackColor = SystemColors.MenuBar;
            this.toolStrip1.Items.AddRange(new ToolStripItem[] { this.toolStripButtonStatusView, this.toolStripButtonVirtualTerminal, this.toolStripButtonSamplerView });
            manager.ApplyResources(this.toolStrip1, "toolStrip1");
            this.toolStrip1.Name = "toolStrip1";
            manager.ApplyResources(this.toolStripButtonStatusView, "toolStripButtonStatusView");
            this.toolStripButtonStatusView.Name = "toolStripButtonStatusView";
            this.toolStripButtonStatusView.Click += new EventHandler(this.toolStripButtonStatusView_Click);
            manager.ApplyResources(this.toolStripButtonVirtualTerminal, "toolStripButtonVirtualTerminal");
            this.toolStripButtonVirtualTerminal.Name = "toolStripButtonVirtualTerminal";
            this.toolStripButtonVirtualTerminal.Click += new EventHandler(this.toolStripButtonVirtualTerminal_Click);
            manager.ApplyResources(this.toolStripButtonSamplerView, "toolStripButtonSamplerView");
            this.toolStripButtonSamplerView.Name = "toolStripButtonSamplerView";
            this.toolStripButtonSamplerView.Click += new EventHandler(this.toolStripButtonSamplerView_Click);
            this.statusControl.BackColor = SystemColors.Control;
            manager.ApplyResources(this.statusControl, "statusControl");
            this.statusControl.Name = "statusControl";
            manager.ApplyResources(this, "$this");
            base.AutoScaleMode = AutoScaleMode.Font;
            base.Controls.Add(this.panel1);
            base.Name = "StatusDisplayView2";
            this.panel1.ResumeLayout(false);
            this.tableLayoutPanel1.ResumeLayout(false);
            this.tableLayoutPanel1.PerformLayout();
            this.toolStrip1.ResumeLayout(false);
            this.toolStrip1.PerformLayout();
            base.ResumeLayout(false);
        }
    }
}
