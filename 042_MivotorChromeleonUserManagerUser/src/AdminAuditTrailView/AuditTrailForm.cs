namespace Mivotor.Chromeleon.UserManager.UserInterface.AdminAuditTrailView
{
	using System;
	using System.Windows.Forms;
	using System.Drawing;
	using System.ComponentModel;

	/// <summary>
	/// Form which is hosting a AuditTrailControl
	/// </summary>
	public class AuditTrailForm : Form
	{
		/// <summary>
		/// Create a new form object for showing the audit trail.
		/// </summary>
		/// <param name="context">Controls the behavior of the AuditTrailControl.</param>
		public AuditTrailForm( AuditTrailViewContext context )
		{
			// If context is null, cancel this call
			if ( context == null )
			{
				// The check comes first because InitializeAuditTrailControl reads context.Name
				// without its own null test.
				throw new ArgumentNullException("context" );
			}

			// Make sure everything is initialized
			InitializeComponent();

			// Initialize and add AuditTrailControl
			InitializeAuditTrailControl(context);
		}

		/// <summary>
		/// Context which is used by this view
		/// </summary>
		public AuditTrailViewContext Context
		{
			get
			{
				if(m_AuditTrailControl == null)
					return null;
				return m_AuditTrailControl.Context;
			}
		}

		/// <summary>
		/// AuditTrailControl, which is hosted by this form
		/// </summary>
		public AuditTrailControl AuditTrailControl
		{
			get
			{
				return m_AuditTrailControl;
			}
		}

		/// <summary>
		/// Invokes the help topic associated with the AuditTrailControl.
		/// </summary>
		private void ShowHelp()
		{
			// Open Support
			if(m_AuditTrailControl!=null)
				m_AuditTrailControl.ShowHelp(this);
		}

		/// <summary>
		/// Initialize and add AuditTrailControl
		/// </summary>
		/// <param name="context"></param>
		private void InitializeAuditTrailControl(AuditTrailViewContext context)
		{
			// Initialize and add AuditTrailControl
			m_AuditTrailControl = new AuditTrailControl();
			// The control is docked to fill the whole client area of the form.
			m_AuditTrailControl.Dock = DockStyle.Fill;
			Controls.Add(m_AuditTrailControl);

			// Connect AuditTrailControl to AuditTrail
			m_AuditTrailControl.Context = context;
			m_AuditTrailControl.IsUsedInForm = true;

			// Set Title
			if(context.Name!=null)
				Text = context.Name;
		}

		/// <summary>
		/// Refresh audit trail.
		/// </summary>
		public void RefreshAuditTrail()
		{
			if (m_AuditTrailControl == null)
				return;
			m_AuditTrailControl.RefreshAuditTrail();
		}

		/// <summary>
		/// Call method of the AuditTrailControl and allow user to cancel
		/// closing of form
		/// </summary>
		/// <param name="e"></param>
		protected override void OnClosing(CancelEventArgs e)
		{
			// The base call raises the Closing event first, so any handler can still cancel before
			// the viewer is told.
			base.OnClosing (e);

			// The viewer is notified only when the close will actually go ahead, not when a
			// handler cancelled it.
			if(e.Cancel == false && m_AuditTrailControl != null)
				m_AuditTrailControl.OnDeactivatingAuditTrailView();
		}

		/// <summary>
		/// Show online help and suppress the regular message box
		/// </summary>
		/// <param name="e"></param>
		protected override void OnHelpButtonClicked(CancelEventArgs e)
		{
			// Cancelling stops the standard help handling; the base method is not called, so
			// HelpButtonClicked subscribers are not raised.
			e.Cancel = true;
			ShowHelp();
		}

		/// <summary>
		/// Show online help and suppress the regular message box
		/// </summary>
		/// <param name="hevent"></param>
		protected override void OnHelpRequested(HelpEventArgs hevent)
		{
			// Marking the request handled stops it passing on to parent controls; HelpRequested
			// subscribers are not raised here either.
			hevent.Handled = true;
			ShowHelp();
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				// InitializeComponent never assigns components, so it stays null unless something
				// else sets it.
				if (components != null) 
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(AuditTrailForm));
			this.SuspendLayout();
			// 
			// AuditTrailForm
			// 
			resources.ApplyResources(this, "$this");
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.Name = "AuditTrailForm";
			this.ResumeLayout(false);

		}
		#endregion

		/// <summary>
		/// Holds all GUI logic for the Audit Trail page.
		/// </summary>
		private AuditTrailControl										m_AuditTrailControl;

		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.IContainer						components;
	}
}
