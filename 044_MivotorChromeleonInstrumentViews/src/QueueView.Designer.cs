using Mivotor.Chromeleon.Help;
using Mivotor.Common.Controls;

namespace Mivotor.Chromeleon.InstrumentViews
{
	partial class QueueView
	{
		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.IContainer components = null;

		#region Component Designer generated code

		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(QueueView));
			this.m_SplitContainer = new Syncfusion.Windows.Forms.Tools.SplitContainerAdv();
			this.m_ReadyCheckMessageBar = new Mivotor.Common.Controls.MessageBar();
			this.m_DelayStartMessageBar = new Mivotor.Common.Controls.MessageBar();
			this.m_CheckResultsControl = new Mivotor.Chromeleon.UserInterface.InstrumentControls.CheckResultsControl();
			this.m_SimpleHelpManagerProvider = new Mivotor.Chromeleon.Help.SimpleHelpManagerProvider(this.components);
			this.m_QueuePanel = new Mivotor.Chromeleon.InstrumentViews.QueuePanel();
			((System.ComponentModel.ISupportInitialize)(this.m_SplitContainer)).BeginInit();
			this.m_SplitContainer.Panel1.SuspendLayout();
			this.m_SplitContainer.Panel2.SuspendLayout();
			this.m_SplitContainer.SuspendLayout();
			this.SuspendLayout();
			// 
			// m_SimpleHelpManagerProvider
			// 
			this.m_SimpleHelpManagerProvider.SetAssociatedHelpTopic(this.m_SplitContainer, HelpTopicId.None);
			// 
			// m_SplitContainer
			// 
			this.m_SplitContainer.BackgroundColor = new Syncfusion.Drawing.BrushInfo(Syncfusion.Drawing.GradientStyle.ForwardDiagonal, System.Drawing.Color.FromArgb(((int)(((byte)(232)))), ((int)(((byte)(235)))), ((int)(((byte)(240))))), System.Drawing.Color.FromArgb(((int)(((byte)(207)))), ((int)(((byte)(211)))), ((int)(((byte)(221))))));
			resources.ApplyResources(this.m_SplitContainer, "m_SplitContainer");
			this.m_SplitContainer.HotBackgroundColor = new Syncfusion.Drawing.BrushInfo(Syncfusion.Drawing.GradientStyle.ForwardDiagonal, System.Drawing.Color.FromArgb(((int)(((byte)(255)))), ((int)(((byte)(240)))), ((int)(((byte)(171))))), System.Drawing.Color.FromArgb(((int)(((byte)(255)))), ((int)(((byte)(223)))), ((int)(((byte)(103))))));
			this.m_SplitContainer.HotExpandLine = System.Drawing.Color.FromArgb(((int)(((byte)(101)))), ((int)(((byte)(107)))), ((int)(((byte)(207)))));
			this.m_SplitContainer.Name = "m_SplitContainer";
			this.m_SplitContainer.Orientation = System.Windows.Forms.Orientation.Vertical;
			// 
			// m_SplitContainer.Panel1
			// 
			this.m_SimpleHelpManagerProvider.SetAssociatedHelpTopic(this.m_SplitContainer.Panel1, HelpTopicId.NfTabLayout_InstrumentView);
			this.m_SplitContainer.Panel1.BackgroundColor = new Syncfusion.Drawing.BrushInfo(Syncfusion.Drawing.GradientStyle.BackwardDiagonal, System.Drawing.Color.FromArgb(((int)(((byte)(190)))), ((int)(((byte)(194)))), ((int)(((byte)(203))))), System.Drawing.Color.FromArgb(((int)(((byte)(223)))), ((int)(((byte)(227)))), ((int)(((byte)(231))))));
			this.m_SplitContainer.Panel1.Controls.Add(this.m_QueuePanel);
			this.m_SplitContainer.Panel1.Controls.Add(this.m_ReadyCheckMessageBar);
			this.m_SplitContainer.Panel1.Controls.Add(this.m_DelayStartMessageBar);
			// 
			// m_SplitContainer.Panel2
			// 
			this.m_SimpleHelpManagerProvider.SetAssociatedHelpTopic(this.m_SplitContainer.Panel2, HelpTopicId.None);
			this.m_SplitContainer.Panel2.BackgroundColor = new Syncfusion.Drawing.BrushInfo(Syncfusion.Drawing.GradientStyle.BackwardDiagonal, System.Drawing.Color.FromArgb(((int)(((byte)(190)))), ((int)(((byte)(194)))), ((int)(((byte)(203))))), System.Drawing.Color.FromArgb(((int)(((byte)(223)))), ((int)(((byte)(227)))), ((int)(((byte)(231))))));
			this.m_SplitContainer.Panel2.Controls.Add(this.m_CheckResultsControl);
			this.m_SplitContainer.SplitterDistance = 368;
			this.m_SplitContainer.Style = Syncfusion.Windows.Forms.Tools.Enums.Style.Lite;
			this.m_SplitContainer.TogglePanelOn = Syncfusion.Windows.Forms.Tools.Enums.TogglePanelOn.Left;
			this.m_SplitContainer.DoubleClick += new System.EventHandler(this.OnSplitterDoubleClick);
			// 
			// m_ReadyCheckMessageBar
			// 
			this.m_SimpleHelpManagerProvider.SetAssociatedHelpTopic(this.m_ReadyCheckMessageBar, HelpTopicId.None);
			this.m_ReadyCheckMessageBar.AutoHeight = true;
			this.m_ReadyCheckMessageBar.AutoHideOnResponse = true;
			this.m_ReadyCheckMessageBar.AutoShowOnNewMessage = true;
			this.m_ReadyCheckMessageBar.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
			this.m_ReadyCheckMessageBar.ButtonStyle = Mivotor.Common.Controls.ButtonStyle.None;
			resources.ApplyResources(this.m_ReadyCheckMessageBar, "m_ReadyCheckMessageBar");
			this.m_ReadyCheckMessageBar.Message = null;
			this.m_ReadyCheckMessageBar.Name = "m_ReadyCheckMessageBar";
			this.m_ReadyCheckMessageBar.SlideEffect = true;
			// 
			// m_DelayStartMessageBar
			// 
			this.m_SimpleHelpManagerProvider.SetAssociatedHelpTopic(this.m_DelayStartMessageBar, HelpTopicId.None);
			this.m_DelayStartMessageBar.AutoHeight = true;
			this.m_DelayStartMessageBar.AutoHideOnResponse = true;
			this.m_DelayStartMessageBar.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
			resources.ApplyResources(this.m_DelayStartMessageBar, "m_DelayStartMessageBar");
			this.m_DelayStartMessageBar.Message = null;
			this.m_DelayStartMessageBar.Name = "m_DelayStartMessageBar";
			this.m_DelayStartMessageBar.SlideEffect = true;
			// 
			// m_CheckResultsControl
			// 
			this.m_SimpleHelpManagerProvider.SetAssociatedHelpTopic(this.m_CheckResultsControl, HelpTopicId.Console_Instruments_ReadyCheckResults);
			this.m_CheckResultsControl.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(99)))), ((int)(((byte)(146)))), ((int)(((byte)(206)))));
			resources.ApplyResources(this.m_CheckResultsControl, "m_CheckResultsControl");
			this.m_CheckResultsControl.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(16)))), ((int)(((byte)(65)))), ((int)(((byte)(140)))));
			this.m_CheckResultsControl.Name = "m_CheckResultsControl";
			this.m_CheckResultsControl.Office2007Theme = Syncfusion.Windows.Forms.Office2007Theme.Default;
			// 
			// m_QueuePanel
			// 
			this.m_SimpleHelpManagerProvider.SetAssociatedHelpTopic(this.m_QueuePanel, HelpTopicId.None);
			this.m_QueuePanel.BackColor = System.Drawing.Color.Transparent;
			resources.ApplyResources(this.m_QueuePanel, "m_QueuePanel");
			this.m_QueuePanel.Name = "m_QueuePanel";
			// 
			// QueueView
			// 
			this.m_SimpleHelpManagerProvider.SetAssociatedHelpTopic(this, HelpTopicId.NfTabLayout_InstrumentView);
			resources.ApplyResources(this, "$this");
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.Controls.Add(this.m_SplitContainer);
			this.DoubleBuffered = true;
			this.Name = "QueueView";
			this.m_SplitContainer.Panel1.ResumeLayout(false);
			this.m_SplitContainer.Panel2.ResumeLayout(false);
			((System.ComponentModel.ISupportInitialize)(this.m_SplitContainer)).EndInit();
			this.m_SplitContainer.ResumeLayout(false);
			this.ResumeLayout(false);

		}

		#endregion

		private Syncfusion.Windows.Forms.Tools.SplitContainerAdv m_SplitContainer;
		private UserInterface.InstrumentControls.CheckResultsControl m_CheckResultsControl;
		private SimpleHelpManagerProvider m_SimpleHelpManagerProvider;
		private QueuePanel m_QueuePanel;
		private MessageBar m_DelayStartMessageBar;
		private MessageBar m_ReadyCheckMessageBar;
	}
}
