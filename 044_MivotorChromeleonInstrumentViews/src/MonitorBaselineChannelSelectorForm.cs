/*
 * Builds a dialog for choosing which of an instrument's signals to use when starting baseline
 * monitoring. The list is rebuilt from the instrument's signals, and each row's check state is
 * read from a per-user setting. The same pass sets up the reset-retention-time box from two online
 * symbol values. On OK, the choices are written back to the settings and MonitorBaseline is
 * started through a ready-check wrapper whose result becomes the dialog result. InitControls runs
 * on load and again whenever a different Instrument is assigned.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows.Forms;
using Mivotor.Chromeleon.Common.DataTypes;
using Mivotor.Chromeleon.Common.Symbols.Interfaces;
using Mivotor.Chromeleon.Common.UserProfiles;
using Mivotor.Chromeleon.Help;
using Mivotor.Chromeleon.Instruments.Client;
using Mivotor.Chromeleon.UserInterface.InstrumentControls;
using Mivotor.Common.Configuration;
using Mivotor.Common.Controls;
using Mivotor.Common.Utilities;

namespace Mivotor.Chromeleon.InstrumentViews
{
  public class MonitorBaselineChannelSelectorForm : Form
  {
    #region private constants

    private static readonly string m_MonitorBaselineSection = "MonitorBaseline";
    /// <summary>
    /// Setting key is server, instrument and signal joined by underscores, e.g. "Srv", "HPLC1",
    /// "UV_1" gives "Srv_HPLC1_UV_1"; FillList and SavePreferences must build it identically.
    /// </summary>
    private static readonly string m_KeyFormat = "{0}_{1}_{2}";

    #endregion

    #region constructor

    public MonitorBaselineChannelSelectorForm()
    {
      InitializeComponent();
      // Multi-row selection lets a space key press toggle several rows at once in
      // OnCheckedListBoxChannelsKeyUp.
      m_CheckedListBoxChannels.SelectionMode = SelectionMode.MultiExtended;
    }

    #endregion

    #region protected methods

    protected override void OnLoad(EventArgs e)
    {
      base.OnLoad(e);
      InitControls();
    }

    #endregion

    #region private methods

    private void InitControls()
    {
      FillList();
      InitResetRetentionTime();
    }

    #endregion

    #region public properties

    public IInstrument Instrument
    {
      get { return m_Instrument; }
      set
      {
        // Reassigning the same instrument does not rebuild the list, so unsaved check changes
        // survive.
        if (value != m_Instrument)
        {
          m_Instrument = value;
          InitControls();
        }
      }
    }

    #endregion

    #region private methods

    private void FillList()
    {
      // Clearing first keeps a rebuild from duplicating rows; with no instrument the list simply
      // stays empty.
      m_CheckedListBoxChannels.Items.Clear();
      if (Instrument != null)
      {
        // Outside service mode, null signals and signals with the NoAuditForceSuggested audit
        // level are left out of the list.
        IEnumerable<ISignal> instrumentSignals =
          UserProfiles.ServiceMode
            ? Instrument.Signals.SafeToArray()
            : Instrument.Signals.SafeToArray().Where(item => item != null && item.AuditLevel != AuditLevel.NoAuditForceSuggested);

        foreach (ISignal instrumentSignal in instrumentSignals)
        {
          string key = string.Format(System.Globalization.CultureInfo.InvariantCulture,
                                     m_KeyFormat,
                                     Instrument.ServerName,
                                     Instrument.Name,
                                     instrumentSignal.Name);
          bool isChecked;
          // A signal with no stored setting starts checked, so newly added channels are selected
          // by default.
          if (!CmConfiguration.TryReadUserSetting(m_MonitorBaselineSection, key, out isChecked))
          {
            isChecked = true;
          }
          ICheckedListBoxItem item = new CheckedListBoxItem(instrumentSignal.Name);
          item.IsChecked = isChecked;
          m_CheckedListBoxChannels.Items.Add(item);
        }
      }
    }

    private void InitResetRetentionTime()
    {
      IValue serviceModeRetVal;
      if (Instrument == null)
      {
        return;
      }
      // Return values are ignored; the as casts below turn anything that is not numeric into null,
      // which is treated as missing.
      Instrument.SymbolTable.TryGetOnlineSymbolValue("System.Retention", 0, out serviceModeRetVal);

      INumericValue retentionTime = serviceModeRetVal as INumericValue;
      Instrument.SymbolTable.TryGetOnlineSymbolValue("System.InjectWait", 0, out serviceModeRetVal);

      INumericValue injectWait = serviceModeRetVal as INumericValue;

      // Missing or negative retention checks the box and disables it; retention 2.0 with inject
      // wait 0 leaves it unchecked and enabled, and with inject wait 5 unchecked and disabled.
      bool isRetentionTime = retentionTime == null || retentionTime.Value < 0.0;
      bool isEnabled = !isRetentionTime && (injectWait == null || injectWait.Value == 0.0);

      m_ResetRetentionTime.Checked = isRetentionTime;
      m_ResetRetentionTime.Enabled = isEnabled;
    }

    #endregion

    #region UI element event handlers

    /// <summary>
    /// Forwarding lets a space key release here toggle the list's selected rows too.
    /// </summary>
    private void OnButtonSelectAllKeyUp(object sender, KeyEventArgs e)
    {
      OnCheckedListBoxChannelsKeyUp(sender, e);
    }

    private void OnButtonClearAllKeyUp(object sender, KeyEventArgs e)
    {
      OnCheckedListBoxChannelsKeyUp(sender, e);
    }

    private void OnCheckedListBoxChannelsKeyUp(object sender, KeyEventArgs e)
    {
      if (e.KeyCode == Keys.Space)
      {
        // The first selected row decides the new state and every selected row gets its inverse:
        // first unchecked and second checked makes both checked.
        ICheckedListBoxItem item = m_CheckedListBoxChannels.SelectedItems.FirstOrDefault() as ICheckedListBoxItem;
        if (item != null)
        {
          bool isChecked = !item.IsChecked;
          m_CheckedListBoxChannels.SelectedItems.SafeForEach(listItem => ((ICheckedListBoxItem)listItem).IsChecked = isChecked);
          // Focus returns to the list and it is redrawn so the new check marks show.
          m_CheckedListBoxChannels.Focus();
          m_CheckedListBoxChannels.Invalidate();
        }
      }
    }

    private void OnSelectAll(object sender, EventArgs e)
    {
      SetIsItemChecked(true);
    }

    private void OnClearAll(object sender, EventArgs e)
    {
      SetIsItemChecked(false);
    }

    private void SetIsItemChecked(bool isChecked)
    {
      m_CheckedListBoxChannels.Items.SafeForEach(item => item.IsChecked = isChecked);
      m_CheckedListBoxChannels.Invalidate();
    }

    private void OnMonitorBaseline(object sender, EventArgs e)
    {
      // Abort stays the result when no channel is checked, since the form closes in both branches.
      DialogResult = DialogResult.Abort;
      if (m_CheckedListBoxChannels.Items.Count(item => item.IsChecked) == 0)
      {
        MessageBox.Show(this, Properties.Resources.NoChannelsSelected);
      }
      else
      {
        // Preferences are stored before the request, so they persist whatever the request outcome.
        SavePreferences();
        IEnumerable<string> selectedSignals = from item in m_CheckedListBoxChannels.Items where item.IsChecked select item.Text;
        // The two delegates differ only in the last MonitorBaseline argument; the wrapper decides
        // which to run, and its returned result becomes the dialog result.
        DialogResult = InstrumentRequestWrapper.ReadyCheckWithResultsDialog(
          () => Instrument.MonitorBaseline(selectedSignals, m_ResetRetentionTime.Checked, false),
          () => Instrument.MonitorBaseline(selectedSignals, m_ResetRetentionTime.Checked, true),
          AuditLevel.Warning);
      }
      Close();
    }

    private void SavePreferences()
    {
      if (Instrument != null)
      {
        for (int i = 0; i < m_CheckedListBoxChannels.Items.Count; i++)
        {
          ICheckedListBoxItem item = m_CheckedListBoxChannels.Items[i];
          string signalName = item.Text;
          bool isChecked = item.IsChecked;
          string key = string.Format(System.Globalization.CultureInfo.InvariantCulture,
                                      m_KeyFormat,
                                      Instrument.ServerName,
                                      Instrument.Name,
                                      signalName);
          // The write's success is not checked; a failed write leaves the earlier stored value in
          // place.
          CmConfiguration.TryWriteUserSetting(m_MonitorBaselineSection, key, isChecked);
        }
      }
    }

    #endregion

    #region Dispose

    /// <summary>
    /// Clean up any resources being used.
    /// </summary>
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
      this.components = new System.ComponentModel.Container();
      System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(MonitorBaselineChannelSelectorForm));
      this.m_BackgroundPanel = new Mivotor.Common.Controls.FormBackgroundPanel(this.components);
      this.m_ButtonClearAll = new System.Windows.Forms.Button();
      this.m_ButtonSelectAll = new System.Windows.Forms.Button();
      this.m_CheckedListBoxChannels = new Mivotor.Common.Controls.CheckedListBox();
      this.m_ResetRetentionTime = new System.Windows.Forms.CheckBox();
      this.m_ButtonCancel = new System.Windows.Forms.Button();
      this.m_ButtonOk = new System.Windows.Forms.Button();
      this.m_SimpleHelpManagerProvider = new Mivotor.Chromeleon.Help.SimpleHelpManagerProvider(this.components);
      ((System.ComponentModel.ISupportInitialize)(this.m_BackgroundPanel)).BeginInit();
      this.m_BackgroundPanel.SuspendLayout();
      this.SuspendLayout();
      // 
      // m_BackgroundPanel
      // 
      this.m_SimpleHelpManagerProvider.SetAssociatedHelpTopic(this.m_BackgroundPanel, Mivotor.Chromeleon.Help.HelpTopicId.None);
      this.m_BackgroundPanel.BackgroundColor = new Syncfusion.Drawing.BrushInfo(Syncfusion.Drawing.GradientStyle.Vertical, System.Drawing.Color.WhiteSmoke, System.Drawing.Color.FromArgb(((int)(((byte)(231)))), ((int)(((byte)(243)))), ((int)(((byte)(255))))));
      this.m_BackgroundPanel.Border3DStyle = System.Windows.Forms.Border3DStyle.Etched;
      this.m_BackgroundPanel.Controls.Add(this.m_ButtonClearAll);
      this.m_BackgroundPanel.Controls.Add(this.m_ButtonSelectAll);
      this.m_BackgroundPanel.Controls.Add(this.m_CheckedListBoxChannels);
      this.m_BackgroundPanel.Controls.Add(this.m_ResetRetentionTime);
      this.m_BackgroundPanel.Controls.Add(this.m_ButtonCancel);
      this.m_BackgroundPanel.Controls.Add(this.m_ButtonOk);
      resources.ApplyResources(this.m_BackgroundPanel, "m_BackgroundPanel");
      this.m_BackgroundPanel.Name = "m_BackgroundPanel";
      this.m_BackgroundPanel.Office2007ColorSchema = Syncfusion.Windows.Forms.Office2007Theme.Default;
      // 
      // m_ButtonClearAll
      // 
      resources.ApplyResources(this.m_ButtonClearAll, "m_ButtonClearAll");
      this.m_SimpleHelpManagerProvider.SetAssociatedHelpTopic(this.m_ButtonClearAll, Mivotor.Chromeleon.Help.HelpTopicId.None);
      this.m_ButtonClearAll.BackColor = System.Drawing.Color.Transparent;
      this.m_ButtonClearAll.Name = "m_ButtonClearAll";
      this.m_ButtonClearAll.UseVisualStyleBackColor = false;
      this.m_ButtonClearAll.Click += new System.EventHandler(this.OnClearAll);
      this.m_ButtonClearAll.KeyUp += new System.Windows.Forms.KeyEventHandler(this.OnButtonClearAllKeyUp);
      // 
      // m_ButtonSelectAll
      // 
      resources.ApplyResources(this.m_ButtonSelectAll, "m_ButtonSelectAll");
      this.m_SimpleHelpManagerProvider.SetAssociatedHelpTopic(this.m_ButtonSelectAll, Mivotor.Chromeleon.Help.HelpTopicId.None);
      this.m_ButtonSelectAll.BackColor = System.Drawing.Color.Transparent;
      this.m_ButtonSelectAll.Name = "m_ButtonSelectAll";
      this.m_ButtonSelectAll.UseVisualStyleBackColor = false;
      this.m_ButtonSelectAll.Click += new System.EventHandler(this.OnSelectAll);
      this.m_ButtonSelectAll.KeyUp += new System.Windows.Forms.KeyEventHandler(this.OnButtonSelectAllKeyUp);
      // 
      // m_CheckedListBoxChannels
      // 
      resources.ApplyResources(this.m_CheckedListBoxChannels, "m_CheckedListBoxChannels");
      this.m_SimpleHelpManagerProvider.SetAssociatedHelpTopic(this.m_CheckedListBoxChannels, Mivotor.Chromeleon.Help.HelpTopicId.None);
      this.m_CheckedListBoxChannels.BackColor = System.Drawing.Color.White;
      this.m_CheckedListBoxChannels.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
      this.m_CheckedListBoxChannels.HighlightColor = System.Drawing.SystemColors.Highlight;
      this.m_CheckedListBoxChannels.HighlightTextColor = System.Drawing.Color.White;
      this.m_CheckedListBoxChannels.Name = "m_CheckedListBoxChannels";
      this.m_CheckedListBoxChannels.ToolTipOnSelectedIndexOnly = false;
      this.m_CheckedListBoxChannels.KeyUp += new System.Windows.Forms.KeyEventHandler(this.OnCheckedListBoxChannelsKeyUp);
      // 
      // m_ResetRetentionTime
      // 
      resources.ApplyResources(this.m_ResetRetentionTime, "m_ResetRetentionTime");
      this.m_SimpleHelpManagerProvider.SetAssociatedHelpTopic(this.m_ResetRetentionTime, Mivotor.Chromeleon.Help.HelpTopicId.None);
      this.m_ResetRetentionTime.BackColor = System.Drawing.Color.Transparent;
      this.m_ResetRetentionTime.Name = "m_ResetRetentionTime";
      this.m_ResetRetentionTime.UseVisualStyleBackColor = false;
      // 
      // m_ButtonCancel
      // 
      resources.ApplyResources(this.m_ButtonCancel, "m_ButtonCancel");
      this.m_SimpleHelpManagerProvider.SetAssociatedHelpTopic(this.m_ButtonCancel, Mivotor.Chromeleon.Help.HelpTopicId.None);
      this.m_ButtonCancel.BackColor = System.Drawing.Color.Transparent;
      this.m_ButtonCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
      this.m_ButtonCancel.Name = "m_ButtonCancel";
      this.m_ButtonCancel.UseVisualStyleBackColor = false;
      // 
      // m_ButtonOk
      // 
      resources.ApplyResources(this.m_ButtonOk, "m_ButtonOk");
      this.m_SimpleHelpManagerProvider.SetAssociatedHelpTopic(this.m_ButtonOk, Mivotor.Chromeleon.Help.HelpTopicId.None);
      this.m_ButtonOk.BackColor = System.Drawing.Color.Transparent;
      this.m_ButtonOk.Name = "m_ButtonOk";
      this.m_ButtonOk.UseVisualStyleBackColor = false;
      this.m_ButtonOk.Click += new System.EventHandler(this.OnMonitorBaseline);
      // 
      // MonitorBaselineChannelSelectorForm
      // 
      this.AcceptButton = this.m_ButtonOk;
      this.m_SimpleHelpManagerProvider.SetAssociatedHelpTopic(this, Mivotor.Chromeleon.Help.HelpTopicId.Console_Instruments_Select_Monitor_Channels);
      resources.ApplyResources(this, "$this");
      this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
      this.CancelButton = this.m_ButtonCancel;
      this.ControlBox = false;
      this.Controls.Add(this.m_BackgroundPanel);
      this.MaximizeBox = false;
      this.MinimizeBox = false;
      this.Name = "MonitorBaselineChannelSelectorForm";
      this.ShowInTaskbar = false;
      ((System.ComponentModel.ISupportInitialize)(this.m_BackgroundPanel)).EndInit();
      this.m_BackgroundPanel.ResumeLayout(false);
      this.m_BackgroundPanel.PerformLayout();
      this.ResumeLayout(false);

    }
    #endregion

    /// <summary>
    /// Backing field for Instrument; while null, the list is empty and the retention box is left as
    /// the designer set it.
    /// </summary>
    private IInstrument m_Instrument;
    private IContainer components;
    private FormBackgroundPanel m_BackgroundPanel;
    private Button m_ButtonCancel;
    private Button m_ButtonOk;
    private SimpleHelpManagerProvider m_SimpleHelpManagerProvider;
    private CheckBox m_ResetRetentionTime;
    private Mivotor.Common.Controls.CheckedListBox m_CheckedListBoxChannels;
    private Button m_ButtonClearAll;
    private Button m_ButtonSelectAll;
    #endregion
  }
}
