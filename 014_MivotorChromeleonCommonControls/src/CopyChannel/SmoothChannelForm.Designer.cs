using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

using Syncfusion.Windows.Forms;

using Mivotor.Chromeleon.Data;
using Mivotor.Chromeleon.Data.Common;
using Mivotor.Chromeleon.Common.DataTypes;
using Mivotor.Common.Controls;
using Mivotor.Chromeleon.CommonControls.PostAcquisitionActions;
using Office2007Theme = Syncfusion.Windows.Forms.Office2007Theme;
namespace Mivotor.Chromeleon.CommonControls.CopyChannel
{
	public sealed partial class SmoothChannelForm : ChannelForm
	{
		private IContainer components;
		private ButtonAdv buttonOk;
		private ButtonAdv buttonCancel;
		private SimpleBackgroundPanel simpleBackgroundPanel;
		private ApplyToInjectionsControl m_ApplyToInjectionsControl;
		private SmoothActionControl m_SmoothActionControl;
		public IInjection Injection { get; set; }
		public ApplyInjectionResponse ApplyAction { get; set; }
		public SampleType InjectionType { get; set; }
		public bool OverwriteChannel { get; set; }
		private readonly Chromeleon.Help.HelpManager m_HelpManager = new Chromeleon.Help.HelpManager();

		/// <summary>
		/// Creates a instance of <see cref="SmoothChannelForm" /> class
		/// </summary>
		public SmoothChannelForm()
	    {
		    this.InitializeComponent();

			ActionControl = m_SmoothActionControl;
			ApplyToInjectionsControl = m_ApplyToInjectionsControl;

			ApplyAction = ApplyToInjectionsControl.ApplyAction;
			ActionControl.ApplyAction = ApplyAction;
			ActionControl.OverwriteChannel = ApplyToInjectionsControl.OverwriteChannel;

			OkButton = buttonOk;

			m_SmoothActionControl.IsValidResultNameChanged += OnActionControlIsValidResultNameChanged;
			ApplyToInjectionsControl.ApplyToInjectionCheckedChanged += OnApplyToInjectionCheckedChanged;
			m_ApplyToInjectionsControl.OverwriteChannelCheckedChanged += OnOverwriteChannelCheckedChanged;
	    }

		/// <summary>
		/// Creates a instance of <see cref="SmoothChannelForm" /> class
		/// </summary>
		/// <param name="chromatogram">The <see cref="IChromatogram" /> this form is based on</param>
		/// <exception cref="System.ArgumentNullException"><paramref name="chromatogram" /> is null</exception>
		public SmoothChannelForm(IChromatogram chromatogram) : this()
		{
			if (chromatogram == null)
			{
				throw new ArgumentNullException(nameof(chromatogram));
			}

			Injection = chromatogram.Injection;

			var originalChannel = new StringValue();
			originalChannel.Value = ((IDataItem)chromatogram).Name;

			m_SmoothActionControl.OriginalChannelControl.OriginalChannel = originalChannel;
			ActionControl.Injection = Injection;

        }

	    private void DisplayHelpTopic()
	    {
		    m_HelpManager.DisplayTopicId(this, Chromeleon.Help.HelpTopicId.PostAcquisition_SmoothChannel);
	    }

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

		#region Windows Form Designer generated code

		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			ComponentResourceManager resources = new ComponentResourceManager(typeof(SmoothChannelForm));
			this.buttonOk = new ButtonAdv();
			this.buttonCancel = new ButtonAdv();
			this.simpleBackgroundPanel = new SimpleBackgroundPanel();
			this.m_SmoothActionControl = new SmoothActionControl();
			this.m_ApplyToInjectionsControl = new ApplyToInjectionsControl();
			this.simpleBackgroundPanel.SuspendLayout();
			this.SuspendLayout();
			// 
			// buttonOk
			// 
			resources.ApplyResources(this.buttonOk, "buttonOk");
			this.buttonOk.DialogResult = DialogResult.OK;
			this.buttonOk.Name = "buttonOk";
			this.buttonOk.UseVisualStyleBackColor = true;
			// 
			// buttonCancel
			// 
			resources.ApplyResources(this.buttonCancel, "buttonCancel");
			this.buttonCancel.CausesValidation = false;
			this.buttonCancel.DialogResult = DialogResult.Cancel;
			this.buttonCancel.Name = "buttonCancel";
			this.buttonCancel.UseVisualStyleBackColor = true;
			// 
			// simpleBackgroundPanel
			// 
			this.simpleBackgroundPanel.BackColor = Color.FromArgb(231, 243, 255);
			this.simpleBackgroundPanel.Controls.Add(this.m_SmoothActionControl);
			this.simpleBackgroundPanel.Controls.Add(this.m_ApplyToInjectionsControl);
			this.simpleBackgroundPanel.Controls.Add(this.buttonCancel);
			this.simpleBackgroundPanel.Controls.Add(this.buttonOk);
			resources.ApplyResources(this.simpleBackgroundPanel, "simpleBackgroundPanel");
			this.simpleBackgroundPanel.Name = "simpleBackgroundPanel";
			this.simpleBackgroundPanel.Office2007ColorSchema = unchecked((Office2007Theme)(-1));
			// 
			// m_SmoothActionControl
			// 
			this.m_SmoothActionControl.ApplyAction = default(ApplyInjectionResponse);
			this.m_SmoothActionControl.Injection = null;
			this.m_SmoothActionControl.InjectionType = default(SampleType);
			this.m_SmoothActionControl.IsValidResultName = false;
			resources.ApplyResources(this.m_SmoothActionControl, "m_SmoothActionControl");
			this.m_SmoothActionControl.Name = "m_SmoothActionControl";
			this.m_SmoothActionControl.OverwriteChannel = false;
			// 
			// m_ApplyToInjectionsControl
			// 
			resources.ApplyResources(this.m_ApplyToInjectionsControl, "m_ApplyToInjectionsControl");
			this.m_ApplyToInjectionsControl.Name = "m_ApplyToInjectionsControl";
			// 
			// SmoothChannelForm
			// 
			this.AcceptButton = this.buttonOk;
			resources.ApplyResources(this, "$this");
			this.AutoScaleMode = AutoScaleMode.Font;
			this.CancelButton = this.buttonCancel;
			this.Controls.Add(this.simpleBackgroundPanel);
			this.FormBorderStyle = FormBorderStyle.FixedDialog;
			this.HelpButton = true;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "SmoothChannelForm";
			this.ShowIcon = false;
			this.ShowInTaskbar = false;
			this.HelpButtonClicked += new CancelEventHandler(this.OnSmoothChannelFormHelpButtonClicked);
			this.FormClosing += new FormClosingEventHandler(this.OnSmoothChannelFormClosing);
			this.Load += new EventHandler(this.OnSmoothChannelFormLoad);
			this.HelpRequested += new HelpEventHandler(this.OnSmoothChannelFormHelpRequested);
			this.simpleBackgroundPanel.ResumeLayout(false);
			this.ResumeLayout(false);
		}

		#endregion
    }
}
