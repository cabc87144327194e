/*
 * Hosts a SchedulerStatusControl whose Host and Port come from RouterAddress. Connecting waits for
 * two events that may come in either order: OnLoad marks the view loaded, and Initialize parses
 * RouterAddress and marks it initialized. Each then calls Init, which connects only when both
 * flags are set and IsInit is still false. When IsSingleton is true and a service proxy exists,
 * Init also registers ParentID as a status client and starts a 5000 ms timer that reports the
 * client alive; Shutdown undoes the registration and disconnects. Initialize, Init, Shutdown and
 * timer_Tick lock on the instance and log exceptions instead of throwing them.
 */
namespace Brimerel.TriPlusII.Views
{
    using Ctc.Palplus.Integration.Controls.SchedulerStatusControl.Forms;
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

    public class StatusMonitorView : UserControl
    {
        public AppEnvironment AppEnvironment = new AppEnvironment();
        private IContainer components;
        public string DeviceName = "Autosampler";
        /// <summary>
        /// True from a completed Init until the next Shutdown; it blocks a second Connect and is
        /// read by CanClose.
        /// </summary>
        public bool IsInit = false;
        private bool isInitialized;
        private bool isLoaded;
        public bool IsSingleton = true;
        public int OrgHeight;
        public int OrgWidth;
        private Panel panel1;
        public string ParentID = "StatusMonitorView";
        /// <summary>
        /// Must have the form host:port; Initialize splits it on ':' and parses the second part as
        /// the port.
        /// </summary>
        public string RouterAddress = "localhost:64000";
        public int TriPlusType = 0;
        /// <summary>
        /// Null until the host assigns it; Init, Shutdown and timer_Tick dereference it whenever
        /// IsSingleton is true, so it must be set before they run.
        /// </summary>
        public VirtualInstrumentManager VirtualInstrumentManager = null;
        private SchedulerStatusControl statusMonitor;
        private TableLayoutPanel tableLayoutPanel1;
        private TableLayoutPanel tableLayoutPanel2;
        private System.Windows.Forms.Timer timer;

        public StatusMonitorView()
        {
            this.InitializeComponent();
            this.ResizeRedraw = true;
            this.Resize += new EventHandler(this.StatusMonitorView_Resize);
            this.OrgWidth = this.tableLayoutPanel1.Width;
            this.OrgHeight = this.tableLayoutPanel1.Height;
            this.timer.Tick += new EventHandler(this.timer_Tick);
            // The keepalive timer stays off until Init decides whether this view is a registered
            // singleton client.
            this.timer.Enabled = false;
        }

        /// <summary>
        /// Only logs the instance and view ids when the garbage collector finalizes the view.
        /// </summary>
        ~StatusMonitorView()
        {
            object[] args = new object[] { "InstID:", this.AppEnvironment.InstID, " ViewID:", this.AppEnvironment.ViewID, " - ~StatusMonitorView()" };
            LogUtility.LogMessage(string.Concat(args));
        }

        public bool CanClose()
        {
            // Closing is allowed if Init never completed, or if it did and the monitor still
            // reports a connection; an initialized view whose monitor has dropped returns false.
            return (!this.IsInit || this.statusMonitor.IsConnected);
        }

        public bool IsConnected()
        {
            return this.statusMonitor.IsConnected;
        }

        protected override void OnLoad(EventArgs e)
        {
            try
            {
                object[] args = new object[] { "InstID:", this.AppEnvironment.InstID, " ViewID:", this.AppEnvironment.ViewID, " StatusMonitorView::OnLoad()" };
                LogUtility.LogMessage(string.Concat(args));
                base.OnLoad(e);
                // The designer never sets isLoaded, so design time never opens a connection.
                if (!this.DesignMode)
                {
                    this.isLoaded = true;
                    this.Init();
                }
            }
            catch (Exception exception)
            {
                LogUtility.LogError(exception);
            }
        }

        public void Initialize()
        {
            lock (this)
            {
                try
                {
                    object[] objArray1 = new object[] { "InstID:", this.AppEnvironment.InstID, " ViewID:", this.AppEnvironment.ViewID, " - StatusMonitorView::Initialize()" };
                    LogUtility.LogMessage(string.Concat(objArray1));
                    this.Text = ResourceUtility.GetString("View_Text_StatusMonitor") + " - " + this.DeviceName;
                    object[] objArray2 = new object[] { "InstID:", this.AppEnvironment.InstID, " ViewID:", this.AppEnvironment.ViewID, " StatusMonitorView:Initialize() - RouterServiceAddress: ", this.RouterAddress };
                    LogUtility.LogMessage(string.Concat(objArray2));
                    // An empty address leaves isInitialized false, so Init cannot connect until
                    // Initialize is called again with an address.
                    if (string.IsNullOrEmpty(this.RouterAddress))
                    {
                        return;
                    }
                    // "localhost:64000" gives Host "localhost" and Port 64000. An address without
                    // ':' throws IndexOutOfRangeException and a non-numeric port throws
                    // FormatException; the catch logs both and leaves isInitialized false.
                    string[] splitStrings = this.RouterAddress.Split(new char[] { ':' });
                    this.statusMonitor.Host = splitStrings[0];
                    this.statusMonitor.Port = int.Parse(splitStrings[1]);
                    this.isInitialized = true;
                    this.Init();
                }
                catch (Exception exception)
                {
                    LogUtility.LogError(exception);
                }
            }
        }

        private void Init()
        {
            try
            {
                lock (this)
                {
                    // Together these conditions make repeated calls harmless: whichever of OnLoad
                    // and Initialize runs second connects, and every call after success does
                    // nothing.
                    if (!this.IsInit && this.isLoaded && this.isInitialized)
                    {
                        object[] args = new object[] { "InstID:", this.AppEnvironment.InstID, " ViewID:", this.AppEnvironment.ViewID, " StatusMonitorView - Begin Init()" };
                        LogUtility.LogMessage(string.Concat(args));
                        // The view stays disabled while it connects, and the finally block enables
                        // it again even if Connect throws or the conditions were not met.
                        this.Enabled = false;
                        object[] objArray2 = new object[] { "InstID:", this.AppEnvironment.InstID, " ViewID:", this.AppEnvironment.ViewID, " StatusMonitorView::Init() - this.statusMonitor == null" };
                        if (this.statusMonitor == null)
                        {
                            LogUtility.LogMessage(string.Concat(objArray2));
                        }
                        else
                        {
                            this.statusMonitor.Connect();
                            object[] objArray3 = new object[] { "InstID:", this.AppEnvironment.InstID, " ViewID:", this.AppEnvironment.ViewID, " StatusMonitorView::Init() - this.statusMonitor.Connect()" };
                            LogUtility.LogMessage(string.Concat(objArray3));
                        }
                        // Only a singleton view registers with the proxy and starts the keepalive
                        // timer; other views connect the control without either.
                        if (this.IsSingleton && (this.VirtualInstrumentManager.TriPlusIIVirtualInstrumentServiceProxy != null))
                        {
                            this.VirtualInstrumentManager.TriPlusIIVirtualInstrumentServiceProxy.SetStatusMonitorConnected(true);
                            this.VirtualInstrumentManager.TriPlusIIVirtualInstrumentServiceProxy.AddClientMonitor(this.ParentID, eMonitorType.Show_Status);
                            this.timer.Enabled = true;
                        }
                        else
                        {
                            this.timer.Enabled = false;
                        }
                        // 0x1388 is 5000 ms between keepalive ticks.
                        this.timer.Interval = 0x1388;
                        // This is set only after Connect and registration succeed; if either
                        // throws, IsInit stays false and a later Initialize can try again.
                        this.IsInit = true;
                        object[] objArray4 = new object[] { "InstID:", this.AppEnvironment.InstID, " ViewID:", this.AppEnvironment.ViewID, " StatusMonitorView - End Init() " };
                        LogUtility.LogMessage(string.Concat(objArray4));
                    }
                }
            }
            catch (Exception exception)
            {
                LogUtility.LogError(exception);
            }
            finally
            {
                this.Enabled = true;
            }
        }

        public void Shutdown()
        {
            try
            {
                lock (this)
                {
                    object[] args = new object[] { "InstID:", this.AppEnvironment.InstID, " ViewID:", this.AppEnvironment.ViewID, " StatusMonitorView:Shutdown()" };
                    LogUtility.LogMessage(string.Concat(args));
                    // The timer stops first, so no keepalive is sent after the client has been
                    // removed.
                    this.timer.Enabled = false;
                    if (this.IsInit)
                    {
                        // IsInit is cleared before Disconnect, so a failure there still leaves the
                        // view marked uninitialized. isLoaded and isInitialized stay set, so the
                        // next Initialize reconnects.
                        this.IsInit = false;
                        this.statusMonitor.Disconnect();
                        if (this.IsSingleton && (this.VirtualInstrumentManager.TriPlusIIVirtualInstrumentServiceProxy != null))
                        {
                            this.VirtualInstrumentManager.TriPlusIIVirtualInstrumentServiceProxy.SetStatusMonitorConnected(false);
                            this.VirtualInstrumentManager.TriPlusIIVirtualInstrumentServiceProxy.RemoveClientMonitor(this.ParentID, eMonitorType.Show_Status);
                        }
                    }
                }
            }
            catch (Exception exception)
            {
                LogUtility.LogError(exception);
            }
        }

        private void StatusMonitorView_Resize(object sender, EventArgs e)
        {
            ((Control)sender).Refresh();
        }

        private void timer_Tick(object sender, EventArgs e)
        {
            try
            {
                lock (this)
                {
                    // Uses the same condition as Init, so only a client that Init registered
                    // reports that it is alive.
                    if (this.IsSingleton && (this.VirtualInstrumentManager.TriPlusIIVirtualInstrumentServiceProxy != null))
                    {
                        this.VirtualInstrumentManager.TriPlusIIVirtualInstrumentServiceProxy.SetClientAlive(this.ParentID);
                    }
                }
            }
            catch (Exception exception)
            {
                LogUtility.LogError(exception);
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

        /// <summary>
        /// The designer leaves Host empty and sets Port to 0xfa00 (64000); Initialize overwrites
        /// both from RouterAddress.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new Container();
            ComponentResourceManager manager = new ComponentResourceManager(typeof(StatusMonitorView));
            this.tableLayoutPanel1 = new TableLayoutPanel();
            this.tableLayoutPanel2 = new TableLayoutPanel();
            this.panel1 = new Panel();
            this.statusMonitor = new SchedulerStatusControl();
            this.timer = new System.Windows.Forms.Timer(this.components);
            this.tableLayoutPanel1.SuspendLayout();
            this.tableLayoutPanel2.SuspendLayout();
            this.panel1.SuspendLayout();
            base.SuspendLayout();
            this.tableLayoutPanel1.BackColor = SystemColors.Control;
            manager.ApplyResources(this.tableLayoutPanel1, "tableLayoutPanel1");
            this.tableLayoutPanel1.Controls.Add(this.tableLayoutPanel2, 0, 0);
            this.tableLayoutPanel1.Name = "tableLayoutPanel1";
            this.tableLayoutPanel1.TabStop = true;
            manager.ApplyResources(this.tableLayoutPanel2, "tableLayoutPanel2");
            this.tableLayoutPanel2.Controls.Add(this.panel1, 0, 0);
            this.tableLayoutPanel2.Name = "tableLayoutPanel2";
            this.panel1.Controls.Add(this.statusMonitor);
            manager.ApplyResources(this.panel1, "panel1");
            this.panel1.Name = "panel1";
            manager.ApplyResources(this.statusMonitor, "statusMonitor");
            this.statusMonitor.Host = "";
            this.statusMonitor.Name = "statusMonitor";
            this.statusMonitor.Port = 0xfa00;
            this.statusMonitor.TransportProtocol = (Ctc.Palplus.PalPlusApi.Remote.TransportProtocol)1;
            manager.ApplyResources(this, "$this");
            base.AutoScaleMode = AutoScaleMode.Font;
            this.BackColor = SystemColors.Control;
            base.Controls.Add(this.tableLayoutPanel1);
            base.Name = "StatusMonitorView";
            this.tableLayoutPanel1.ResumeLayout(false);
            this.tableLayoutPanel2.ResumeLayout(false);
            this.panel1.ResumeLayout(false);
            base.ResumeLayout(false);
        }

        public SchedulerStatusControl MainControl
        {
            get
            {
                return this.statusMonitor;
            }
        }
    }
}
