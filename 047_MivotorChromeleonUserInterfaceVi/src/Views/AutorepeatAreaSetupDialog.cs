/*
 * Shows a modal tabbed dialog that edits a clone of an auto-repeat area description, so the
 * caller's object is untouched while the user works. The constructor clones the description and
 * can replace its cell range. It then subscribes to the clone's change notifications, fills the
 * general page and sets which repeat tabs are visible. Each other page's control is given the same
 * clone the first time its tab is selected. Changes to the repeat type or channel combining show
 * or hide tabs again, and OK or Cancel only sets DialogResult before the caller reads
 * EditingObject.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using Mivotor.Chromeleon.Help;
using Mivotor.Chromeleon.UserInterface.VisualComponents.ReportDefinition;
using Mivotor.Common.Controls;
using Syncfusion.Windows.Forms;

namespace Mivotor.Chromeleon.UserInterface.VisualComponents.PrinterLayout.Views
{
	public class AutorepeatAreaSetupDialog : Office2007Form
	{
		/// <summary>
		/// The single clone that every settings control edits after Initialize, so edits on one
		/// page are seen by the others.
		/// </summary>
		private IAutoRepeatAreaDescription m_EditingObject;

		private System.ComponentModel.IContainer components;

		private Syncfusion.Windows.Forms.Tools.TabControlAdv tabControlAdv;

		private Syncfusion.Windows.Forms.Tools.TabPageAdv tabPageAdvRepeatChannels;

		private Syncfusion.Windows.Forms.Tools.TabPageAdv tabPageAdvRepeatInjections;

		private Syncfusion.Windows.Forms.Tools.TabPageAdv tabPageAdvRepeatComponents;

		private AutorepeatChannelSettingsControl autorepeatChannelSettingsControl;

		private Syncfusion.Windows.Forms.ButtonAdv m_BtCancel;

		private Syncfusion.Windows.Forms.ButtonAdv m_BtOkay;

		private AutorepeatInjectionSettings autorepeatInjectionSettingsControl;

		private AutorepeatComponentSettings autorepeatComponentSettingsControl;

		private Mivotor.Common.Controls.SimpleBackgroundPanel formBackgroundPanel1;

		private Mivotor.Chromeleon.Help.SimpleHelpManagerProvider simpleHelpManagerProvider;

		private Syncfusion.Windows.Forms.Tools.TabPageAdv tabPageAdvGeneralSettings;

		private AutorepeatGeneralSettings autorepeatGeneralSettingsControl;

		private Syncfusion.Windows.Forms.Tools.TabPageAdv tabPageAdvRepeatPeaks;

		private Syncfusion.Windows.Forms.Tools.TabPageAdv tabPageAdvPreview;

		private AutorepeatPeakSettings autorepeatPeakSettingsControl;

		private AutorepeatPreviewControl autorepeatPreviewControl;

		/// <summary>
		/// Builds the controls only; both public constructors chain here so InitializeComponent
		/// runs before any control is touched.
		/// </summary>
		private AutorepeatAreaSetupDialog()
		{
			this.InitializeComponent();
		}

		/// <summary>
		/// Passing null keeps the cell range already stored in the clone.
		/// </summary>
		public AutorepeatAreaSetupDialog(IAutoRepeatAreaDescription repeatAreaDescription) : this(repeatAreaDescription, null)
		{
		}

		public AutorepeatAreaSetupDialog(IAutoRepeatAreaDescription repeatAreaDescription, CellRange autorepeatArea) : this()
		{
			// The description must implement ICloneable, or the cast throws; if Clone returns
			// another type, the as-cast yields null.
			this.m_EditingObject = (((ICloneable)repeatAreaDescription).Clone() as IAutoRepeatAreaDescription);
			if (autorepeatArea != null)
			{
				this.m_EditingObject.AutoRepeatArea = autorepeatArea;
			}
			// Subscribed after any area replacement, so that assignment does not trigger a tab
			// refresh; Dispose removes this handler.
			this.m_EditingObject.PropertyChanged += this.OnEditingObject_PropertyChanged;
			// The general page is filled at once rather than waiting for a tab change; the
			// IsInitialized check in OnSelectedIndexChanged guards against a second Initialize.
			this.autorepeatGeneralSettingsControl.Initialize(this.m_EditingObject);
			this.UpdateTabPageStates();
		}

		/// <summary>
		/// After Cancel this still holds whatever the user changed, so discarding it is up to the
		/// caller.
		/// </summary>
		public IAutoRepeatAreaDescription EditingObject
		{
			get
			{
				return this.m_EditingObject;
			}
		}

		/// <summary>
		/// Picks the help topic from the selected tab and passes that page's control to the help
		/// manager; if no tab matches, nothing is shown.
		/// </summary>
		private void ShowHelp()
		{
			if (this.tabControlAdv.SelectedTab == this.tabPageAdvGeneralSettings)
			{
				this.simpleHelpManagerProvider.Manager.DisplayTopicId(this.autorepeatGeneralSettingsControl, HelpTopicId.RepDes_AutorepeatAreaSetup_General);
				return;
			}
			if (this.tabControlAdv.SelectedTab == this.tabPageAdvRepeatChannels)
			{
				this.simpleHelpManagerProvider.Manager.DisplayTopicId(this.autorepeatChannelSettingsControl, HelpTopicId.RepDes_AutorepeatAreaSetup_Channels);
				return;
			}
			if (this.tabControlAdv.SelectedTab == this.tabPageAdvRepeatInjections)
			{
				this.simpleHelpManagerProvider.Manager.DisplayTopicId(this.autorepeatInjectionSettingsControl, HelpTopicId.RepDes_AutorepeatAreaSetup_Injections);
				return;
			}
			if (this.tabControlAdv.SelectedTab == this.tabPageAdvRepeatComponents)
			{
				this.simpleHelpManagerProvider.Manager.DisplayTopicId(this.autorepeatComponentSettingsControl, HelpTopicId.RepDes_AutorepeatAreaSetup_Components);
				return;
			}
			if (this.tabControlAdv.SelectedTab == this.tabPageAdvRepeatPeaks)
			{
				this.simpleHelpManagerProvider.Manager.DisplayTopicId(this.autorepeatPeakSettingsControl, HelpTopicId.RepDes_AutorepeatAreaSetup_Peaks);
				return;
			}
			if (this.tabControlAdv.SelectedTab == this.tabPageAdvPreview)
			{
				this.simpleHelpManagerProvider.Manager.DisplayTopicId(this.autorepeatPreviewControl, HelpTopicId.RepDes_AutorepeatAreaSetup_Preview);
			}
		}

		/// <summary>
		/// Sets visibility of the four repeat tabs only; general and preview tabs are never changed
		/// here. Example: RepeatPeaks with CombineWithChannelRepeating false leaves only the peaks
		/// tab visible among the four, and with it true the channels tab shows too. Any type not
		/// listed hides all four.
		/// </summary>
		private void UpdateTabPageStates()
		{
			switch (this.m_EditingObject.AutoRepeatType)
			{
			case AutoRepeatType.RepeatInjections:
				this.tabPageAdvRepeatChannels.TabVisible = this.m_EditingObject.CombineWithChannelRepeating;
				this.tabPageAdvRepeatInjections.TabVisible = true;
				this.tabPageAdvRepeatComponents.TabVisible = false;
				this.tabPageAdvRepeatPeaks.TabVisible = false;
				return;
			case AutoRepeatType.RepeatComponents:
				this.tabPageAdvRepeatChannels.TabVisible = this.m_EditingObject.CombineWithChannelRepeating;
				this.tabPageAdvRepeatInjections.TabVisible = false;
				this.tabPageAdvRepeatComponents.TabVisible = true;
				this.tabPageAdvRepeatPeaks.TabVisible = false;
				return;
			case AutoRepeatType.RepeatPeaks:
				this.tabPageAdvRepeatChannels.TabVisible = this.m_EditingObject.CombineWithChannelRepeating;
				this.tabPageAdvRepeatInjections.TabVisible = false;
				this.tabPageAdvRepeatComponents.TabVisible = false;
				this.tabPageAdvRepeatPeaks.TabVisible = true;
				return;
			case AutoRepeatType.RepeatChannels:
				this.tabPageAdvRepeatChannels.TabVisible = true;
				this.tabPageAdvRepeatInjections.TabVisible = false;
				this.tabPageAdvRepeatComponents.TabVisible = false;
				this.tabPageAdvRepeatPeaks.TabVisible = false;
				return;
			}
			this.tabPageAdvRepeatChannels.TabVisible = false;
			this.tabPageAdvRepeatInjections.TabVisible = false;
			this.tabPageAdvRepeatComponents.TabVisible = false;
			this.tabPageAdvRepeatPeaks.TabVisible = false;
		}

		/// <summary>
		/// Only sets the result and closes; no validation or copying happens here.
		/// </summary>
		private void m_BtOkay_Click(object sender, EventArgs e)
		{
			this.DialogResult = DialogResult.OK;
			base.Close();
		}

		private void m_BtCancel_Click(object sender, EventArgs e)
		{
			this.DialogResult = DialogResult.Cancel;
			base.Close();
		}

		private void OnHelpClicked(object sender, CancelEventArgs e)
		{
			// Cancelling the event suppresses the default what's-this cursor, so a click on the
			// caption help button shows the topic directly.
			e.Cancel = true;
			this.ShowHelp();
		}

		private void OnHelpRequested(object sender, HelpEventArgs hlpevent)
		{
			this.ShowHelp();
		}

		/// <summary>
		/// Each page control is initialized on its first visit only. CheckSupportAutorepeating runs
		/// on every visit, so the page reflects edits made on other tabs since it was last shown.
		/// </summary>
		private void OnSelectedIndexChanged(object sender, EventArgs e)
		{
			if (this.tabControlAdv.SelectedTab == this.tabPageAdvGeneralSettings)
			{
				if (!this.autorepeatGeneralSettingsControl.IsInitialized)
				{
					this.autorepeatGeneralSettingsControl.Initialize(this.m_EditingObject);
				}
				this.autorepeatGeneralSettingsControl.CheckSupportAutorepeating();
			}
			else if (this.tabControlAdv.SelectedTab == this.tabPageAdvRepeatChannels)
			{
				if (!this.autorepeatChannelSettingsControl.IsInitialized)
				{
					this.autorepeatChannelSettingsControl.Initialize(this.m_EditingObject);
				}
				this.autorepeatChannelSettingsControl.CheckSupportAutorepeating();
			}
			else if (this.tabControlAdv.SelectedTab == this.tabPageAdvRepeatInjections)
			{
				if (!this.autorepeatInjectionSettingsControl.IsInitialized)
				{
					this.autorepeatInjectionSettingsControl.Initialize(this.m_EditingObject);
				}
				this.autorepeatInjectionSettingsControl.CheckSupportAutorepeating();
			}
			else if (this.tabControlAdv.SelectedTab == this.tabPageAdvRepeatComponents)
			{
				if (!this.autorepeatComponentSettingsControl.IsInitialized)
				{
					this.autorepeatComponentSettingsControl.Initialize(this.m_EditingObject);
				}
				this.autorepeatComponentSettingsControl.CheckSupportAutorepeating();
			}
			else if (this.tabControlAdv.SelectedTab == this.tabPageAdvRepeatPeaks)
			{
				if (!this.autorepeatPeakSettingsControl.IsInitialized)
				{
					this.autorepeatPeakSettingsControl.Initialize(this.m_EditingObject);
				}
				this.autorepeatPeakSettingsControl.CheckSupportAutorepeating();
			}
			else if (this.tabControlAdv.SelectedTab == this.tabPageAdvPreview)
			{
				if (!this.autorepeatPreviewControl.IsInitialized)
				{
					this.autorepeatPreviewControl.Initialize(this.m_EditingObject);
				}
				this.autorepeatPreviewControl.CheckSupportAutorepeating();
				// The preview is rebuilt on each visit to the preview tab, after the support
				// check.
				this.autorepeatPreviewControl.Preview();
			}
		}

		private void OnEditingObject_PropertyChanged(object sender, PropertyChangedEventArgs e)
		{
			// Only these two properties decide tab visibility, so other changes skip the refresh.
			if (e.PropertyName == "AutoRepeatType" || e.PropertyName == "CombineWithChannelRepeating")
			{
				this.UpdateTabPageStates();
			}
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing && this.components != null)
			{
				this.components.Dispose();
			}
			// Detached whether or not disposing is true, so the clone, which the caller may keep,
			// no longer calls back into this form.
			if (this.m_EditingObject != null)
			{
				this.m_EditingObject.PropertyChanged -= this.OnEditingObject_PropertyChanged;
			}
			base.Dispose(disposing);
		}

		/// <summary>
		/// Designer layout: every help topic is set to None, because ShowHelp picks topics at run
		/// time from the selected tab; AcceptButton and CancelButton map Enter and Escape to OK and
		/// Cancel.
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			System.ComponentModel.ComponentResourceManager componentResourceManager = new System.ComponentModel.ComponentResourceManager(typeof(AutorepeatAreaSetupDialog));
			this.tabControlAdv = new Syncfusion.Windows.Forms.Tools.TabControlAdv();
			this.tabPageAdvGeneralSettings = new Syncfusion.Windows.Forms.Tools.TabPageAdv();
			this.autorepeatGeneralSettingsControl = new Mivotor.Chromeleon.UserInterface.VisualComponents.PrinterLayout.Views.AutorepeatGeneralSettings();
			this.tabPageAdvRepeatChannels = new Syncfusion.Windows.Forms.Tools.TabPageAdv();
			this.autorepeatChannelSettingsControl = new Mivotor.Chromeleon.UserInterface.VisualComponents.PrinterLayout.Views.AutorepeatChannelSettingsControl();
			this.tabPageAdvRepeatInjections = new Syncfusion.Windows.Forms.Tools.TabPageAdv();
			this.autorepeatInjectionSettingsControl = new Mivotor.Chromeleon.UserInterface.VisualComponents.PrinterLayout.Views.AutorepeatInjectionSettings();
			this.tabPageAdvRepeatComponents = new Syncfusion.Windows.Forms.Tools.TabPageAdv();
			this.autorepeatComponentSettingsControl = new Mivotor.Chromeleon.UserInterface.VisualComponents.PrinterLayout.Views.AutorepeatComponentSettings();
			this.tabPageAdvRepeatPeaks = new Syncfusion.Windows.Forms.Tools.TabPageAdv();
			this.autorepeatPeakSettingsControl = new Mivotor.Chromeleon.UserInterface.VisualComponents.PrinterLayout.Views.AutorepeatPeakSettings();
			this.tabPageAdvPreview = new Syncfusion.Windows.Forms.Tools.TabPageAdv();
			this.autorepeatPreviewControl = new Mivotor.Chromeleon.UserInterface.VisualComponents.PrinterLayout.Views.AutorepeatPreviewControl();
			this.m_BtCancel = new Syncfusion.Windows.Forms.ButtonAdv();
			this.m_BtOkay = new Syncfusion.Windows.Forms.ButtonAdv();
			this.formBackgroundPanel1 = new Mivotor.Common.Controls.SimpleBackgroundPanel();
			this.simpleHelpManagerProvider = new Mivotor.Chromeleon.Help.SimpleHelpManagerProvider(this.components);
			((System.ComponentModel.ISupportInitialize)(this.tabControlAdv)).BeginInit();
			this.tabControlAdv.SuspendLayout();
			this.tabPageAdvGeneralSettings.SuspendLayout();
			this.tabPageAdvRepeatChannels.SuspendLayout();
			this.tabPageAdvRepeatInjections.SuspendLayout();
			this.tabPageAdvRepeatComponents.SuspendLayout();
			this.tabPageAdvRepeatPeaks.SuspendLayout();
			this.tabPageAdvPreview.SuspendLayout();
			this.formBackgroundPanel1.SuspendLayout();
			base.SuspendLayout();
			componentResourceManager.ApplyResources(this.tabControlAdv, "tabControlAdv");
			this.simpleHelpManagerProvider.SetAssociatedHelpTopic(this.tabControlAdv, HelpTopicId.None);
			this.tabControlAdv.BorderStyle = System.Windows.Forms.BorderStyle.None;
			this.tabControlAdv.BorderVisible = true;
			this.tabControlAdv.BorderWidth = 1;
			this.tabControlAdv.Controls.Add(this.tabPageAdvGeneralSettings);
			this.tabControlAdv.Controls.Add(this.tabPageAdvRepeatChannels);
			this.tabControlAdv.Controls.Add(this.tabPageAdvRepeatInjections);
			this.tabControlAdv.Controls.Add(this.tabPageAdvRepeatComponents);
			this.tabControlAdv.Controls.Add(this.tabPageAdvRepeatPeaks);
			this.tabControlAdv.Controls.Add(this.tabPageAdvPreview);
			this.tabControlAdv.InactiveTabColor = System.Drawing.Color.White;
			this.tabControlAdv.Name = "tabControlAdv";
			this.tabControlAdv.Office2007ColorScheme = Syncfusion.Windows.Forms.Office2007Theme.Default;
			this.tabControlAdv.TabPanelBackColor = System.Drawing.Color.WhiteSmoke;
			this.tabControlAdv.TabStyle = typeof(Syncfusion.Windows.Forms.Tools.TabRendererOffice2007);
			this.tabControlAdv.SelectedIndexChanged += new System.EventHandler(this.OnSelectedIndexChanged);
			this.simpleHelpManagerProvider.SetAssociatedHelpTopic(this.tabPageAdvGeneralSettings, HelpTopicId.None);
			this.tabPageAdvGeneralSettings.Controls.Add(this.autorepeatGeneralSettingsControl);
			this.tabPageAdvGeneralSettings.Image = null;
			this.tabPageAdvGeneralSettings.ImageSize = new System.Drawing.Size(16, 16);
			componentResourceManager.ApplyResources(this.tabPageAdvGeneralSettings, "tabPageAdvGeneralSettings");
			this.tabPageAdvGeneralSettings.Name = "tabPageAdvGeneralSettings";
			this.tabPageAdvGeneralSettings.ShowCloseButton = true;
			this.tabPageAdvGeneralSettings.ThemesEnabled = false;
			this.simpleHelpManagerProvider.SetAssociatedHelpTopic(this.autorepeatGeneralSettingsControl, HelpTopicId.None);
			this.autorepeatGeneralSettingsControl.BackColor = System.Drawing.Color.White;
			componentResourceManager.ApplyResources(this.autorepeatGeneralSettingsControl, "autorepeatGeneralSettingsControl");
			this.autorepeatGeneralSettingsControl.Name = "autorepeatGeneralSettingsControl";
			this.simpleHelpManagerProvider.SetAssociatedHelpTopic(this.tabPageAdvRepeatChannels, HelpTopicId.None);
			this.tabPageAdvRepeatChannels.Controls.Add(this.autorepeatChannelSettingsControl);
			this.tabPageAdvRepeatChannels.ForeColor = System.Drawing.SystemColors.ControlText;
			this.tabPageAdvRepeatChannels.Image = null;
			this.tabPageAdvRepeatChannels.ImageSize = new System.Drawing.Size(16, 16);
			componentResourceManager.ApplyResources(this.tabPageAdvRepeatChannels, "tabPageAdvRepeatChannels");
			this.tabPageAdvRepeatChannels.Name = "tabPageAdvRepeatChannels";
			this.tabPageAdvRepeatChannels.ShowCloseButton = false;
			this.tabPageAdvRepeatChannels.ThemesEnabled = false;
			this.simpleHelpManagerProvider.SetAssociatedHelpTopic(this.autorepeatChannelSettingsControl, HelpTopicId.None);
			this.autorepeatChannelSettingsControl.BackColor = System.Drawing.Color.White;
			componentResourceManager.ApplyResources(this.autorepeatChannelSettingsControl, "autorepeatChannelSettingsControl");
			this.autorepeatChannelSettingsControl.Name = "autorepeatChannelSettingsControl";
			this.simpleHelpManagerProvider.SetAssociatedHelpTopic(this.tabPageAdvRepeatInjections, HelpTopicId.None);
			this.tabPageAdvRepeatInjections.Controls.Add(this.autorepeatInjectionSettingsControl);
			this.tabPageAdvRepeatInjections.Image = null;
			this.tabPageAdvRepeatInjections.ImageSize = new System.Drawing.Size(16, 16);
			componentResourceManager.ApplyResources(this.tabPageAdvRepeatInjections, "tabPageAdvRepeatInjections");
			this.tabPageAdvRepeatInjections.Name = "tabPageAdvRepeatInjections";
			this.tabPageAdvRepeatInjections.ShowCloseButton = true;
			this.tabPageAdvRepeatInjections.ThemesEnabled = false;
			this.simpleHelpManagerProvider.SetAssociatedHelpTopic(this.autorepeatInjectionSettingsControl, HelpTopicId.None);
			this.autorepeatInjectionSettingsControl.AutoValidate = System.Windows.Forms.AutoValidate.EnablePreventFocusChange;
			this.autorepeatInjectionSettingsControl.BackColor = System.Drawing.Color.White;
			componentResourceManager.ApplyResources(this.autorepeatInjectionSettingsControl, "autorepeatInjectionSettingsControl");
			this.autorepeatInjectionSettingsControl.Name = "autorepeatInjectionSettingsControl";
			this.simpleHelpManagerProvider.SetAssociatedHelpTopic(this.tabPageAdvRepeatComponents, HelpTopicId.None);
			this.tabPageAdvRepeatComponents.Controls.Add(this.autorepeatComponentSettingsControl);
			this.tabPageAdvRepeatComponents.Image = null;
			this.tabPageAdvRepeatComponents.ImageSize = new System.Drawing.Size(16, 16);
			componentResourceManager.ApplyResources(this.tabPageAdvRepeatComponents, "tabPageAdvRepeatComponents");
			this.tabPageAdvRepeatComponents.Name = "tabPageAdvRepeatComponents";
			this.tabPageAdvRepeatComponents.ShowCloseButton = true;
			this.tabPageAdvRepeatComponents.ThemesEnabled = false;
			this.simpleHelpManagerProvider.SetAssociatedHelpTopic(this.autorepeatComponentSettingsControl, HelpTopicId.None);
			this.autorepeatComponentSettingsControl.BackColor = System.Drawing.Color.White;
			componentResourceManager.ApplyResources(this.autorepeatComponentSettingsControl, "autorepeatComponentSettingsControl");
			this.autorepeatComponentSettingsControl.Name = "autorepeatComponentSettingsControl";
			this.simpleHelpManagerProvider.SetAssociatedHelpTopic(this.tabPageAdvRepeatPeaks, HelpTopicId.None);
			this.tabPageAdvRepeatPeaks.Controls.Add(this.autorepeatPeakSettingsControl);
			this.tabPageAdvRepeatPeaks.Image = null;
			this.tabPageAdvRepeatPeaks.ImageSize = new System.Drawing.Size(16, 16);
			componentResourceManager.ApplyResources(this.tabPageAdvRepeatPeaks, "tabPageAdvRepeatPeaks");
			this.tabPageAdvRepeatPeaks.Name = "tabPageAdvRepeatPeaks";
			this.tabPageAdvRepeatPeaks.ShowCloseButton = true;
			this.tabPageAdvRepeatPeaks.ThemesEnabled = false;
			this.simpleHelpManagerProvider.SetAssociatedHelpTopic(this.autorepeatPeakSettingsControl, HelpTopicId.None);
			this.autorepeatPeakSettingsControl.BackColor = System.Drawing.Color.White;
			componentResourceManager.ApplyResources(this.autorepeatPeakSettingsControl, "autorepeatPeakSettingsControl");
			this.autorepeatPeakSettingsControl.Name = "autorepeatPeakSettingsControl";
			this.simpleHelpManagerProvider.SetAssociatedHelpTopic(this.tabPageAdvPreview, HelpTopicId.None);
			this.tabPageAdvPreview.Controls.Add(this.autorepeatPreviewControl);
			this.tabPageAdvPreview.Image = null;
			this.tabPageAdvPreview.ImageSize = new System.Drawing.Size(16, 16);
			componentResourceManager.ApplyResources(this.tabPageAdvPreview, "tabPageAdvPreview");
			this.tabPageAdvPreview.Name = "tabPageAdvPreview";
			this.tabPageAdvPreview.ShowCloseButton = true;
			this.tabPageAdvPreview.ThemesEnabled = false;
			this.simpleHelpManagerProvider.SetAssociatedHelpTopic(this.autorepeatPreviewControl, HelpTopicId.None);
			componentResourceManager.ApplyResources(this.autorepeatPreviewControl, "autorepeatPreviewControl");
			this.autorepeatPreviewControl.Name = "autorepeatPreviewControl";
			componentResourceManager.ApplyResources(this.m_BtCancel, "m_BtCancel");
			this.m_BtCancel.Appearance = Syncfusion.Windows.Forms.ButtonAppearance.Office2007;
			this.simpleHelpManagerProvider.SetAssociatedHelpTopic(this.m_BtCancel, HelpTopicId.None);
			this.m_BtCancel.BackColor = System.Drawing.SystemColors.Control;
			this.m_BtCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.m_BtCancel.KeepFocusRectangle = false;
			this.m_BtCancel.Name = "m_BtCancel";
			this.m_BtCancel.UseVisualStyle = false;
			this.m_BtCancel.Click += new System.EventHandler(this.m_BtCancel_Click);
			componentResourceManager.ApplyResources(this.m_BtOkay, "m_BtOkay");
			this.m_BtOkay.Appearance = Syncfusion.Windows.Forms.ButtonAppearance.Office2007;
			this.simpleHelpManagerProvider.SetAssociatedHelpTopic(this.m_BtOkay, HelpTopicId.None);
			this.m_BtOkay.BackColor = System.Drawing.SystemColors.Control;
			this.m_BtOkay.BorderStyleAdv = default(Syncfusion.Windows.Forms.ButtonAdvBorderStyle);
			this.m_BtOkay.KeepFocusRectangle = false;
			this.m_BtOkay.Name = "m_BtOkay";
			this.m_BtOkay.UseVisualStyle = false;
			this.m_BtOkay.Click += new System.EventHandler(this.m_BtOkay_Click);
			this.simpleHelpManagerProvider.SetAssociatedHelpTopic(this.formBackgroundPanel1, HelpTopicId.None);
			this.formBackgroundPanel1.BackColor = System.Drawing.Color.FromArgb(231, 243, 255);
			this.formBackgroundPanel1.Controls.Add(this.tabControlAdv);
			this.formBackgroundPanel1.Controls.Add(this.m_BtCancel);
			this.formBackgroundPanel1.Controls.Add(this.m_BtOkay);
			componentResourceManager.ApplyResources(this.formBackgroundPanel1, "formBackgroundPanel1");
			this.formBackgroundPanel1.Name = "formBackgroundPanel1";
			this.formBackgroundPanel1.Office2007ColorSchema = Syncfusion.Windows.Forms.Office2007Theme.Default;
			base.AcceptButton = this.m_BtOkay;
			this.simpleHelpManagerProvider.SetAssociatedHelpTopic(this, HelpTopicId.None);
			componentResourceManager.ApplyResources(this, "$this");
			base.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			base.CancelButton = this.m_BtCancel;
			base.Controls.Add(this.formBackgroundPanel1);
			base.HelpButton = true;
			base.MaximizeBox = false;
			base.MinimizeBox = false;
			base.Name = "AutorepeatAreaSetupDialog";
			base.ShowIcon = false;
			base.ShowInTaskbar = false;
			base.UseOffice2007SchemeBackColor = true;
			this.HelpButtonClicked += new System.ComponentModel.CancelEventHandler(this.OnHelpClicked);
			this.HelpRequested += new System.Windows.Forms.HelpEventHandler(this.OnHelpRequested);
			((System.ComponentModel.ISupportInitialize)(this.tabControlAdv)).EndInit();
			this.tabControlAdv.ResumeLayout(false);
			this.tabPageAdvGeneralSettings.ResumeLayout(false);
			this.tabPageAdvRepeatChannels.ResumeLayout(false);
			this.tabPageAdvRepeatInjections.ResumeLayout(false);
			this.tabPageAdvRepeatComponents.ResumeLayout(false);
			this.tabPageAdvRepeatPeaks.ResumeLayout(false);
			this.tabPageAdvPreview.ResumeLayout(false);
			this.formBackgroundPanel1.ResumeLayout(false);
			base.ResumeLayout(false);
		}
	}
}
