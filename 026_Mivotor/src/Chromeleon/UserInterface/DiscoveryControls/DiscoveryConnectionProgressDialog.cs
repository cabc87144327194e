/*
 * Modal dialog that drives a DiscoveryConnectionManager and shows its progress in a
 * DiscoveryConnectionControl. Connect starts an attempt with the stored timeout. If it has not
 * already succeeded, Connect blocks for one second, then returns OK without showing the dialog if
 * the attempt succeeded by then. Otherwise the dialog is shown. It closes with OK when the
 * connection completes without error, or with Cancel when the user chooses Work Offline. A cancel
 * or an error switches the control to its failure layout, and Retry starts a new attempt with the
 * same timeout.
 */
using System;
using System.Windows.Forms;
using System.ComponentModel;
using System.Threading;

namespace Mivotor.Chromeleon.UserInterface.DiscoveryControls
{
	public class DiscoveryConnectionProgressDialog : Syncfusion.Windows.Forms.Office2007Form
	{
		#region Constructors

		public DiscoveryConnectionProgressDialog()
		{
			InitializeComponent();
		}

		#endregion

		#region Overrides

		protected override void OnLoad(EventArgs e)
		{
			m_DiscoveryConnectionControl.ConnectionCanceled += OnConnectionCanceled;
			m_DiscoveryConnectionControl.RetryRequested += OnConnectionRetryRequested;
			m_DiscoveryConnectionControl.WorkOfflineRequested += OnWorkOfflineRequested;

			// Skipped in the designer, where no connection is made.
			if (!DesignMode)
			{
				m_DiscoveryConnectionManager.ConnectionCompleted += OnConnectionCompleted;
			}

			base.OnLoad(e);
		}

		private void OnWorkOfflineRequested(object sender, EventArgs e)
		{
			DialogResult = DialogResult.Cancel;
			Close();
		}

		private void OnConnectionRetryRequested(object sender, EventArgs e)
		{
			ConnectCore();
		}

		private void OnConnectionCanceled(object sender, EventArgs e)
		{
			if (m_DiscoveryConnectionManager != null)
			{
				m_DiscoveryConnectionManager.CancelConnect();
			}			
		}

		private void OnConnectionCompleted(object sender, AsyncCompletedEventArgs e)
		{
			// Stored for every outcome, so ConnectionResult also reports cancels and errors.
			m_ConnectionResult = e;

			if (e.Cancelled)
			{				
				m_DiscoveryConnectionControl.Fail(Properties.Resources.ConnectionCanceled);
				return;
			}

			if (e.Error == null)
			{
				// The connection worked
				DialogResult = DialogResult.OK;
				Close();
			}
			else
			{
				// The connection failed
			    m_DiscoveryConnectionControl.Fail(e.Error.Message);
			}
		}

		#endregion
		#region Methods

		public DialogResult Connect(IWin32Window parent)
		{
			ConnectCore();

            if (!m_DiscoveryConnectionManager.Success)
            {
                // Thread.Sleep blocks the calling thread for m_DelayTime. For example, with a
                // subscription that succeeds after half a second, Success is true after the sleep
                // and OK returns without the dialog appearing.
                Thread.Sleep(m_DelayTime);
            }

            if (m_DiscoveryConnectionManager.Success)
            {
                return DialogResult.OK;
            }

			return ShowDialog(parent);
		}

		public DialogResult Connect(IWin32Window parent, TimeSpan timeout)
		{
			// The timeout is kept in the field, so later retries from the dialog use it too.
			m_Timeout = timeout;

			return Connect(parent);
		}

		public AsyncCompletedEventArgs ConnectionResult
		{
			get
			{
				return m_ConnectionResult;
			}
		}

		public DiscoveryConnectionManager ConnectionManager
		{
			get
			{
				return m_DiscoveryConnectionManager;
			}
		}

		private void ConnectCore()
		{
			// Each attempt gets its own watchdog worker for m_Timeout.
			m_DiscoveryConnectionManager.ConnectAsync(m_Timeout);

		}

		protected override void Dispose(bool disposing)
		{
			try
			{
				if (disposing)
				{
					if (components != null)
					{
						components.Dispose();
					}

					m_DiscoveryConnectionManager.Dispose();
				}
			}
			finally
			{
				base.Dispose(disposing);
			}
		}

		#endregion

		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(DiscoveryConnectionProgressDialog));
			this.m_BackgroundPanel = new Mivotor.Common.Controls.FormBackgroundPanel(this.components);
			this.m_DiscoveryConnectionControl = new Mivotor.Chromeleon.UserInterface.DiscoveryControls.DiscoveryConnectionControl();
			this.m_DiscoveryConnectionManager = new Mivotor.Chromeleon.UserInterface.DiscoveryControls.DiscoveryConnectionManager(this.components);
			((System.ComponentModel.ISupportInitialize)(this.m_BackgroundPanel)).BeginInit();
			this.m_BackgroundPanel.SuspendLayout();
			this.SuspendLayout();
			// 
			// m_BackgroundPanel
			// 
			((Syncfusion.Windows.Forms.Tools.GradientPanel)(this.m_BackgroundPanel)).BackgroundColor = new Syncfusion.Drawing.BrushInfo(Syncfusion.Drawing.GradientStyle.ForwardDiagonal, System.Drawing.Color.WhiteSmoke, System.Drawing.Color.FromArgb(((int)(((byte)(231)))), ((int)(((byte)(243)))), ((int)(((byte)(255))))));
			this.m_BackgroundPanel.Border3DStyle = System.Windows.Forms.Border3DStyle.Etched;
			this.m_BackgroundPanel.BorderColor = System.Drawing.Color.Black;
			this.m_BackgroundPanel.Controls.Add(this.m_DiscoveryConnectionControl);
			resources.ApplyResources(this.m_BackgroundPanel, "m_BackgroundPanel");
			this.m_BackgroundPanel.Name = "m_BackgroundPanel";
			this.m_BackgroundPanel.Office2007ColorSchema = unchecked((Syncfusion.Windows.Forms.Office2007Theme)(-1));
			// 
			// m_DiscoveryConnectionControl
			// 
            resources.ApplyResources(this.m_DiscoveryConnectionControl, "m_DiscoveryConnectionControl");
            this.m_DiscoveryConnectionControl.BackColor = System.Drawing.Color.Transparent;
            this.m_DiscoveryConnectionControl.MinimumSize = new System.Drawing.Size(347, 252);
            this.m_DiscoveryConnectionControl.Name = "m_DiscoveryConnectionControl";
			// 
			// DiscoveryConnectionProgressDialog
			// 
			resources.ApplyResources(this, "$this");
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.Controls.Add(this.m_BackgroundPanel);
			this.DoubleBuffered = true;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "DiscoveryConnectionProgressDialog";
			this.ShowIcon = false;
			this.ShowInTaskbar = false;
			((System.ComponentModel.ISupportInitialize)(this.m_BackgroundPanel)).EndInit();
			this.m_BackgroundPanel.ResumeLayout(false);
			this.ResumeLayout(false);

		}

		private System.ComponentModel.IContainer components;
		private DiscoveryConnectionManager m_DiscoveryConnectionManager;
		private DiscoveryConnectionControl m_DiscoveryConnectionControl;
	    private Mivotor.Common.Controls.FormBackgroundPanel m_BackgroundPanel;
        
		#endregion

		/// <summary>
		/// Holds a non-error, non-cancelled result until an attempt completes.
		/// </summary>
		private AsyncCompletedEventArgs m_ConnectionResult = new AsyncCompletedEventArgs(null, false, null);
		/// <summary>
		/// Default attempt timeout of 20 seconds, replaced by Connect(parent, timeout).
		/// </summary>
		private TimeSpan m_Timeout = new TimeSpan(0, 0, 20);
		private static readonly TimeSpan m_DelayTime = new TimeSpan(0, 0, 1);
	}
}
