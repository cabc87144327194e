namespace Mivotor.Chromeleon.UserInterface.DiscoveryControls
{
  partial class DiscoveryLocator
  {
    private System.ComponentModel.IContainer components;
    private System.Windows.Forms.FolderBrowserDialog m_FolderBrowserDialog;
    private System.Windows.Forms.Label m_LabelPath;
    private Syncfusion.Windows.Forms.ButtonAdv m_ButtonBrowse;
    private System.Windows.Forms.CheckBox m_CheckBoxPushNotifications;
    private System.Windows.Forms.CheckBox m_CheckBoxPoll;
    private System.Windows.Forms.NumericUpDown m_NumericUpDownInterval;
    private System.Windows.Forms.Label m_LabelPollingUnit;
    private Mivotor.Common.Controls.SeparatorLine m_SeparatorOrgUnit;
    private Mivotor.Common.Controls.SeparatorLine m_SeparatorNotifications;
    private System.Windows.Forms.ComboBox m_ComboBoxDefaultOrgUnit;
    private System.Windows.Forms.Label m_LabelDefault;
    private System.Windows.Forms.ComboBox m_ComboBoxPath;
    private Mivotor.Common.Controls.ValidateOnEnterProvider m_ValidateOnEnterProvider;
    private System.Windows.Forms.ErrorProvider m_ErrorProvider;
    private Mivotor.Common.Controls.SeparatorLine m_SeparatorLinePolicies;
    private System.Windows.Forms.CheckBox m_CheckBoxRequireSecurityV2;
    private System.Windows.Forms.Timer m_Timer;
    private System.Windows.Forms.ToolTip m_ToolTip;

    protected override void Dispose (bool disposing)
    {
      if (disposing && components != null)
        components.Dispose ();
      base.Dispose (disposing);
    }

    #region Component Designer generated code

    private void InitializeComponent ()
    {
      this.components = new System.ComponentModel.Container ();
      System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager (typeof (DiscoveryLocator));
      this.m_FolderBrowserDialog = new System.Windows.Forms.FolderBrowserDialog ();
      this.m_LabelPath = new System.Windows.Forms.Label ();
      this.m_ButtonBrowse = new Syncfusion.Windows.Forms.ButtonAdv ();
      this.m_CheckBoxPushNotifications = new System.Windows.Forms.CheckBox ();
      this.m_CheckBoxPoll = new System.Windows.Forms.CheckBox ();
      this.m_NumericUpDownInterval = new System.Windows.Forms.NumericUpDown ();
      this.m_LabelPollingUnit = new System.Windows.Forms.Label ();
      this.m_SeparatorOrgUnit = new Mivotor.Common.Controls.SeparatorLine ();
      this.m_SeparatorNotifications = new Mivotor.Common.Controls.SeparatorLine ();
      this.m_ComboBoxDefaultOrgUnit = new System.Windows.Forms.ComboBox ();
      this.m_LabelDefault = new System.Windows.Forms.Label ();
      this.m_ComboBoxPath = new System.Windows.Forms.ComboBox ();
      this.m_ValidateOnEnterProvider = new Mivotor.Common.Controls.ValidateOnEnterProvider (this.components);
      this.m_ErrorProvider = new System.Windows.Forms.ErrorProvider (this.components);
      this.m_SeparatorLinePolicies = new Mivotor.Common.Controls.SeparatorLine ();
      this.m_CheckBoxRequireSecurityV2 = new System.Windows.Forms.CheckBox ();
      this.m_Timer = new System.Windows.Forms.Timer (this.components);
      this.m_ToolTip = new System.Windows.Forms.ToolTip (this.components);
      ((System.ComponentModel.ISupportInitialize) (this.m_NumericUpDownInterval)).BeginInit ();
      ((System.ComponentModel.ISupportInitialize) (this.m_ValidateOnEnterProvider)).BeginInit ();
      ((System.ComponentModel.ISupportInitialize) (this.m_ErrorProvider)).BeginInit ();
      this.SuspendLayout ();
      //
      // m_LabelPath
      //
      this.m_LabelPath.AutoEllipsis = true;
      resources.ApplyResources (this.m_LabelPath, "m_LabelPath");
      this.m_LabelPath.Name = "m_LabelPath";
      //
      // m_ButtonBrowse
      //
      resources.ApplyResources (this.m_ButtonBrowse, "m_ButtonBrowse");
      this.m_ButtonBrowse.Appearance = Syncfusion.Windows.Forms.ButtonAppearance.Office2010;
      this.m_ButtonBrowse.Name = "m_ButtonBrowse";
      this.m_ButtonBrowse.Office2007ColorScheme = Syncfusion.Windows.Forms.Office2007Theme.Managed;
      this.m_ButtonBrowse.UseVisualStyle = true;
      this.m_ButtonBrowse.Click += new System.EventHandler (this.OnSelectPath);
      //
      // m_CheckBoxPushNotifications
      //
      resources.ApplyResources (this.m_CheckBoxPushNotifications, "m_CheckBoxPushNotifications");
      this.m_CheckBoxPushNotifications.Name = "m_CheckBoxPushNotifications";
      this.m_ToolTip.SetToolTip (this.m_CheckBoxPushNotifications, resources.GetString ("m_CheckBoxPushNotifications.ToolTip"));
      this.m_CheckBoxPushNotifications.UseVisualStyleBackColor = true;
      this.m_CheckBoxPushNotifications.CheckedChanged += new System.EventHandler (this.OnPushNotificationsChanged);
      //
      // m_CheckBoxPoll
      //
      resources.ApplyResources (this.m_CheckBoxPoll, "m_CheckBoxPoll");
      this.m_CheckBoxPoll.Name = "m_CheckBoxPoll";
      this.m_ToolTip.SetToolTip (this.m_CheckBoxPoll, resources.GetString ("m_CheckBoxPoll.ToolTip"));
      this.m_CheckBoxPoll.UseVisualStyleBackColor = true;
      this.m_CheckBoxPoll.CheckedChanged += new System.EventHandler (this.OnPollingChanged);
      //
      // m_NumericUpDownInterval
      //
      resources.ApplyResources (this.m_NumericUpDownInterval, "m_NumericUpDownInterval");
      this.m_NumericUpDownInterval.Maximum = new decimal (new int[] {600, 0, 0, 0});
      this.m_NumericUpDownInterval.Minimum = new decimal (new int[] {1, 0, 0, 0});
      this.m_NumericUpDownInterval.Name = "m_NumericUpDownInterval";
      this.m_ValidateOnEnterProvider.SetValidateOnEnter (this.m_NumericUpDownInterval, true);
      this.m_NumericUpDownInterval.Value = new decimal (new int[] {20, 0, 0, 0});
      this.m_NumericUpDownInterval.Validating += new System.ComponentModel.CancelEventHandler (this.OnValidatingInterval);
      //
      // m_LabelPollingUnit
      //
      resources.ApplyResources (this.m_LabelPollingUnit, "m_LabelPollingUnit");
      this.m_LabelPollingUnit.Name = "m_LabelPollingUnit";
      //
      // m_SeparatorOrgUnit
      //
      resources.ApplyResources (this.m_SeparatorOrgUnit, "m_SeparatorOrgUnit");
      this.m_SeparatorOrgUnit.BackColor = System.Drawing.Color.Transparent;
      this.m_SeparatorOrgUnit.Image = null;
      this.m_SeparatorOrgUnit.LineColor = System.Drawing.Color.LightGray;
      this.m_SeparatorOrgUnit.Name = "m_SeparatorOrgUnit";
      this.m_SeparatorOrgUnit.TabStop = false;
      //
      // m_SeparatorNotifications
      //
      resources.ApplyResources (this.m_SeparatorNotifications, "m_SeparatorNotifications");
      this.m_SeparatorNotifications.BackColor = System.Drawing.Color.Transparent;
      this.m_SeparatorNotifications.Image = null;
      this.m_SeparatorNotifications.LineColor = System.Drawing.Color.LightGray;
      this.m_SeparatorNotifications.Name = "m_SeparatorNotifications";
      this.m_SeparatorNotifications.TabStop = false;
      //
      // m_ComboBoxDefaultOrgUnit
      //
      resources.ApplyResources (this.m_ComboBoxDefaultOrgUnit, "m_ComboBoxDefaultOrgUnit");
      this.m_ComboBoxDefaultOrgUnit.FormattingEnabled = true;
      this.m_ComboBoxDefaultOrgUnit.Name = "m_ComboBoxDefaultOrgUnit";
      this.m_ValidateOnEnterProvider.SetValidateOnEnter (this.m_ComboBoxDefaultOrgUnit, true);
      this.m_ComboBoxDefaultOrgUnit.DropDown += new System.EventHandler (this.OnDropDownOrgUnits);
      this.m_ComboBoxDefaultOrgUnit.SelectedIndexChanged += new System.EventHandler (this.OnOrgUnitChanged);
      this.m_ComboBoxDefaultOrgUnit.Validating += new System.ComponentModel.CancelEventHandler (this.OnValidatingOrgUnit);
      //
      // m_LabelDefault
      //
      resources.ApplyResources (this.m_LabelDefault, "m_LabelDefault");
      this.m_LabelDefault.Name = "m_LabelDefault";
      //
      // m_ComboBoxPath
      //
      resources.ApplyResources (this.m_ComboBoxPath, "m_ComboBoxPath");
      this.m_ComboBoxPath.FormattingEnabled = true;
      this.m_ComboBoxPath.Name = "m_ComboBoxPath";
      this.m_ValidateOnEnterProvider.SetValidateOnEnter (this.m_ComboBoxPath, true);
      this.m_ComboBoxPath.DropDown += new System.EventHandler (this.OnPathDropDown);
      this.m_ComboBoxPath.SelectedIndexChanged += new System.EventHandler (this.OnPathChanged);
      this.m_ComboBoxPath.TextChanged += new System.EventHandler (this.OnPathTextChanged);
      this.m_ComboBoxPath.Validating += new System.ComponentModel.CancelEventHandler (this.OnValidatingPath);
      //
      // m_ErrorProvider
      //
      this.m_ErrorProvider.ContainerControl = this;
      //
      // m_SeparatorLinePolicies
      //
      resources.ApplyResources (this.m_SeparatorLinePolicies, "m_SeparatorLinePolicies");
      this.m_SeparatorLinePolicies.BackColor = System.Drawing.Color.Transparent;
      this.m_SeparatorLinePolicies.Image = null;
      this.m_SeparatorLinePolicies.LineColor = System.Drawing.Color.LightGray;
      this.m_SeparatorLinePolicies.Name = "m_SeparatorLinePolicies";
      this.m_SeparatorLinePolicies.TabStop = false;
      //
      // m_CheckBoxRequireSecurityV2
      //
      resources.ApplyResources (this.m_CheckBoxRequireSecurityV2, "m_CheckBoxRequireSecurityV2");
      this.m_CheckBoxRequireSecurityV2.Name = "m_CheckBoxRequireSecurityV2";
      this.m_ToolTip.SetToolTip (this.m_CheckBoxRequireSecurityV2, resources.GetString ("m_CheckBoxRequireSecurityV2.ToolTip"));
      this.m_CheckBoxRequireSecurityV2.UseVisualStyleBackColor = true;
      this.m_CheckBoxRequireSecurityV2.CheckedChanged += new System.EventHandler (this.OnCompatibilityChanged);
      //
      // m_Timer
      //
      this.m_Timer.Interval = 1000;
      this.m_Timer.Tick += new System.EventHandler (this.OnTimerTick);
      //
      // DiscoveryLocator
      //
      this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Inherit;
      this.BackColor = System.Drawing.Color.Transparent;
      this.Controls.Add (this.m_CheckBoxRequireSecurityV2);
      this.Controls.Add (this.m_SeparatorLinePolicies);
      this.Controls.Add (this.m_ComboBoxPath);
      this.Controls.Add (this.m_LabelDefault);
      this.Controls.Add (this.m_ComboBoxDefaultOrgUnit);
      this.Controls.Add (this.m_SeparatorNotifications);
      this.Controls.Add (this.m_SeparatorOrgUnit);
      this.Controls.Add (this.m_LabelPollingUnit);
      this.Controls.Add (this.m_NumericUpDownInterval);
      this.Controls.Add (this.m_CheckBoxPoll);
      this.Controls.Add (this.m_CheckBoxPushNotifications);
      this.Controls.Add (this.m_ButtonBrowse);
      this.Controls.Add (this.m_LabelPath);
      this.Name = "DiscoveryLocator";
      resources.ApplyResources (this, "$this");
      ((System.ComponentModel.ISupportInitialize) (this.m_NumericUpDownInterval)).EndInit ();
      ((System.ComponentModel.ISupportInitialize) (this.m_ValidateOnEnterProvider)).EndInit ();
      ((System.ComponentModel.ISupportInitialize) (this.m_ErrorProvider)).EndInit ();
      this.ResumeLayout (false);
      this.PerformLayout ();
    }

    #endregion
  }
}
