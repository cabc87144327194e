/*
 * Presents connection progress in two layouts. The waiting layout shows only Cancel with a
 * connecting image. The failure layout, set by Fail, shows Retry, Work Offline and the hints group
 * box beside the given message. Each button click is forwarded to subscribers, with the control as
 * sender, through its own EventManager exposed as a public event. The control starts no connection
 * itself: a host listens to the events and calls Fail when an attempt does not succeed.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using Mivotor.Chromeleon.UserInterface.DiscoveryControls.Properties;
using Mivotor.Common.Utilities;

namespace Mivotor.Chromeleon.UserInterface.DiscoveryControls
{
	public class DiscoveryConnectionControl : UserControl
	{
		#region Constructors

		public DiscoveryConnectionControl()
		{
			InitializeComponent();
		}

		#endregion
		#region Events

		/// <summary>
		/// Handlers are stored in an EventManager rather than a compiler-generated delegate field,
		/// and are invoked through RaiseEvent.
		/// </summary>
		public event EventHandler ConnectionCanceled
		{
			add
			{
				m_CancelManager.Add(value);
			}
			remove
			{
				m_CancelManager.Remove(value);
			}
		}

		public event EventHandler RetryRequested
		{
			add
			{
				m_RetryManager.Add(value);
			}
			remove
			{
				m_RetryManager.Remove(value);
			}
		}

		public event EventHandler WorkOfflineRequested
		{
			add
			{
				m_WorkOfflineManager.Add(value);
			}
			remove
			{
				m_WorkOfflineManager.Remove(value);
			}
		}

		#endregion
		#region Methods

		/// <summary>
		/// The message replaces the waiting text, so a later Retry has to restore the waiting
		/// string, which OnRetry does.
		/// </summary>
		public void Fail(string message)
		{
			m_ButtonCancel.Visible = false;
			m_ButtonWorkOffline.Visible = true;
			m_ButtonRetry.Visible = true;
			m_GroupBox.Visible = true;

			m_LabelWaiting.Text = message;
			m_PictureBox.Image = Properties.Resources.Unconnected;
		}

		private void OnConnectionCanceled(object sender, EventArgs e)
		{
			m_CancelManager.RaiseEvent(EventArgs.Empty, this);			
		}

		private void OnRetry(object sender, EventArgs e)
		{
			// The layout returns to waiting before the handlers run, so a failure they report
			// synchronously through Fail stays shown.
			m_ButtonCancel.Visible = true;
			// Work Offline and Retry are hidden again so they cannot be clicked while the new
			// attempt is pending.
			m_ButtonWorkOffline.Visible = false;
			m_ButtonRetry.Visible = false;
			m_GroupBox.Visible = false;
			m_LabelWaiting.Text = Resources.WaitingForConnect;
			m_PictureBox.Image = Properties.Resources.Connecting;

			// Raised last, after the layout is reset.
			m_RetryManager.RaiseEvent(EventArgs.Empty, this);
		}

		private void OnWorkOffline(object sender, EventArgs e)
		{
			m_WorkOfflineManager.RaiseEvent(EventArgs.Empty, this);
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing && components != null)
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}
		#endregion

		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(DiscoveryConnectionControl));
			this.m_ButtonCancel = new System.Windows.Forms.Button();
			this.m_PictureBox = new System.Windows.Forms.PictureBox();
			this.m_LabelWaiting = new System.Windows.Forms.Label();
			this.m_ButtonRetry = new System.Windows.Forms.Button();
			this.m_GroupBox = new System.Windows.Forms.GroupBox();
			this.m_LabelHints = new System.Windows.Forms.Label();
			this.m_ButtonWorkOffline = new System.Windows.Forms.Button();
			((System.ComponentModel.ISupportInitialize)(this.m_PictureBox)).BeginInit();
			this.m_GroupBox.SuspendLayout();
			this.SuspendLayout();
			// 
			// m_ButtonCancel
			// 
			resources.ApplyResources(this.m_ButtonCancel, "m_ButtonCancel");
			this.m_ButtonCancel.Name = "m_ButtonCancel";
			this.m_ButtonCancel.UseVisualStyleBackColor = true;
			this.m_ButtonCancel.Click += new System.EventHandler(this.OnConnectionCanceled);
			// 
			// m_PictureBox
			// 
			resources.ApplyResources(this.m_PictureBox, "m_PictureBox");
			this.m_PictureBox.Image = global::Mivotor.Chromeleon.UserInterface.DiscoveryControls.Properties.Resources.Connecting;
			this.m_PictureBox.Name = "m_PictureBox";
			this.m_PictureBox.TabStop = false;
			// 
			// m_LabelWaiting
			// 
			resources.ApplyResources(this.m_LabelWaiting, "m_LabelWaiting");
			this.m_LabelWaiting.Name = "m_LabelWaiting";
			// 
			// m_ButtonRetry
			// 
			resources.ApplyResources(this.m_ButtonRetry, "m_ButtonRetry");
			this.m_ButtonRetry.Name = "m_ButtonRetry";
			this.m_ButtonRetry.UseVisualStyleBackColor = true;
			this.m_ButtonRetry.Click += new System.EventHandler(this.OnRetry);
			// 
			// m_GroupBox
			// 
			resources.ApplyResources(this.m_GroupBox, "m_GroupBox");
			this.m_GroupBox.Controls.Add(this.m_LabelHints);
			this.m_GroupBox.Name = "m_GroupBox";
			this.m_GroupBox.TabStop = false;
			// 
			// m_LabelHints
			// 
			resources.ApplyResources(this.m_LabelHints, "m_LabelHints");
			this.m_LabelHints.Name = "m_LabelHints";
			// 
			// m_ButtonWorkOffline
			// 
			resources.ApplyResources(this.m_ButtonWorkOffline, "m_ButtonWorkOffline");
			this.m_ButtonWorkOffline.Name = "m_ButtonWorkOffline";
			this.m_ButtonWorkOffline.UseVisualStyleBackColor = true;
			this.m_ButtonWorkOffline.Click += new System.EventHandler(this.OnWorkOffline);
			// 
			// DiscoveryConnectionControl
			// 
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Inherit;
			this.Controls.Add(this.m_ButtonCancel);
			this.Controls.Add(this.m_ButtonWorkOffline);
			this.Controls.Add(this.m_GroupBox);
			this.Controls.Add(this.m_ButtonRetry);
			this.Controls.Add(this.m_PictureBox);
			this.Controls.Add(this.m_LabelWaiting);
			this.MinimumSize = new System.Drawing.Size(347, 252);
			this.Name = "DiscoveryConnectionControl";
			resources.ApplyResources(this, "$this");
			((System.ComponentModel.ISupportInitialize)(this.m_PictureBox)).EndInit();
			this.m_GroupBox.ResumeLayout(false);
			this.ResumeLayout(false);
			this.PerformLayout();

		}

		private System.ComponentModel.IContainer components;
		private Button m_ButtonCancel;
		private PictureBox m_PictureBox;
		private Label m_LabelWaiting;		
		private Button m_ButtonRetry;		
		private GroupBox m_GroupBox;
		private Label m_LabelHints;
		private Button m_ButtonWorkOffline;
		#endregion

		/// <summary>
		/// One manager for each event. Field initializers run before the constructor body, so these
		/// exist before any handler can be added.
		/// </summary>
		private EventManager m_WorkOfflineManager = new EventManager();
		private EventManager m_CancelManager = new EventManager();
		private EventManager m_RetryManager = new EventManager();
	}
}
