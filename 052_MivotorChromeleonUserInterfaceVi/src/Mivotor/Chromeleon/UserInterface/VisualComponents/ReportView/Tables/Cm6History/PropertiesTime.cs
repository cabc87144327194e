/*
 * A WinForms panel that edits a history report table's time restriction in one of three modes:
 * show all, a recent span (count plus unit), or a fixed from/to range. DoLoadDataToControls pushes
 * stored properties into the controls. User edits restart a 500 ms timer, and its tick calls
 * UpdateTimePropertiesFromControls, which sends the matching Commands call. Every handler returns
 * early while Initializing or when ChangeCommandTarget is null, so loading values into controls
 * does not send them back as commands.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Text;
using System.Windows.Forms;

using Mivotor.Chromeleon.Common.UserManagement.Data;
using Mivotor.Common.LogicUtil.Commands;

namespace Mivotor.Chromeleon.UserInterface.VisualComponents.ReportView.Tables.Cm6History
{
  public class PropertiesTime : PropertiesControl
  {
    /// <summary>
    /// Set after the first load that fills the inactive modes' controls with defaults, so later
    /// loads leave whatever the user put there alone.
    /// </summary>
    private bool m_UnrelatedControlsInitialized;

    private System.ComponentModel.IContainer components;
    private System.Windows.Forms.DateTimePicker dateTimePickerTo;
    private System.Windows.Forms.Label label2;
    private System.Windows.Forms.RadioButton radioButtonTimeAll;
    private System.Windows.Forms.DateTimePicker dateTimePickerFrom;
    private System.Windows.Forms.RadioButton radioButtonTimeRecent;
    private System.Windows.Forms.Label label3;
    private System.Windows.Forms.Panel panel2;
    private System.Windows.Forms.NumericUpDown numericUpDownTimeRecent;
    private System.Windows.Forms.RadioButton radioButtonTimeFix;
    private System.Windows.Forms.ComboBox comboBoxTimeRecent;
    /// <summary>
    /// Debounce timer with a 500 ms interval; each edit restarts it, so only the last edit in a
    /// burst produces a command.
    /// </summary>
    private System.Windows.Forms.Timer timerDelayedChange;

    public PropertiesTime()
    {
      InitializeComponent();
    }

    /// <summary>
    /// Combo index 0–3 maps to Hours, Days, Weeks, Months, and any other index (e.g. -1 with
    /// nothing selected) falls back to Hours. A count below 1 is raised to 1, so a value of 0 with
    /// index 2 gives TimeRange(1, Weeks).
    /// </summary>
    private TimeRange CurrentRecentTimeRange
    {
      get
      {
        TimeRangeType rangeType;
        switch (comboBoxTimeRecent.SelectedIndex)
        {
          case 0:
            rangeType = TimeRangeType.Hours;
            break;
          case 1:
            rangeType = TimeRangeType.Days;
            break;
          case 2:
            rangeType = TimeRangeType.Weeks;
            break;
          case 3:
            rangeType = TimeRangeType.Months;
            break;
          default:
            rangeType = TimeRangeType.Hours;
            break;
        }
        int rangeCount = (int)numericUpDownTimeRecent.Value;

        if (rangeCount < 1)
          rangeCount = 1;

        var timeRange = new TimeRange(rangeCount, rangeType);
        return timeRange;
      }
    }

    /// <summary>
    /// Unlimited is tested before fixed, so if both flags are set the "all" mode wins. Only the
    /// active mode's values are loaded; the other modes' controls get defaults on the first call
    /// only. The method ends by enabling just the checked mode's controls.
    /// </summary>
    internal override void DoLoadDataToControls(Cm6HistoryReportTableProperties props)
    {
      base.DoLoadDataToControls(props);

      if (props.IsUnlimitedTimeRange)
      {
        radioButtonTimeAll.Checked = true;
        radioButtonTimeRecent.Checked = false;
        radioButtonTimeFix.Checked = false;
        if (!m_UnrelatedControlsInitialized)
        {
          FirstInitializationOfRecentTimeRangeControls();
          FirstInitializationOfFixedTimeRangeControls();
          m_UnrelatedControlsInitialized = true;
        }
      }
      else if (props.IsFixedTimeRange)
      {
        radioButtonTimeAll.Checked = false;
        radioButtonTimeRecent.Checked = false;
        radioButtonTimeFix.Checked = true;
        LoadFixedTimeRangeDataToControls(props);
        if (!m_UnrelatedControlsInitialized)
        {
          FirstInitializationOfRecentTimeRangeControls();
          m_UnrelatedControlsInitialized = true;
        }
      }
      else
      {
        radioButtonTimeAll.Checked = false;
        radioButtonTimeRecent.Checked = true;
        radioButtonTimeFix.Checked = false;
        LoadRecentTimeRangeDataToControls(props);
        if (!m_UnrelatedControlsInitialized)
        {
          FirstInitializationOfFixedTimeRangeControls();
          m_UnrelatedControlsInitialized = true;
        }
      }

      EnableDisableTimeRestrictionControls();
    }


    /// <summary>
    /// Inverse of CurrentRecentTimeRange; an unknown unit sets index -1, which clears the
    /// selection. The count is clamped to the spinner's Minimum..Maximum (1..1000) because
    /// NumericUpDown.Value throws ArgumentOutOfRangeException outside that range, so 5000 becomes
    /// 1000 and 0 becomes 1.
    /// </summary>
    private void LoadRecentTimeRangeDataToControls(Cm6HistoryReportTableProperties props)
    {
      int index = 0;
      switch (props.RecentTimeRange.Type)
      {
        case TimeRangeType.Hours:
          index = 0;
          break;
        case TimeRangeType.Days:
          index = 1;
          break;
        case TimeRangeType.Weeks:
          index = 2;
          break;
        case TimeRangeType.Months:
          index = 3;
          break;
        default:
          index = -1;
          break;
      }
      comboBoxTimeRecent.SelectedIndex = index;

      decimal countValue = (decimal)props.RecentTimeRange.Count;
      if (countValue < numericUpDownTimeRecent.Minimum)
        countValue = numericUpDownTimeRecent.Minimum;
      if (countValue > numericUpDownTimeRecent.Maximum)
        countValue = numericUpDownTimeRecent.Maximum;

      numericUpDownTimeRecent.Value = countValue;
    }

    /// <summary>
    /// DateTimePicker.Value throws ArgumentOutOfRangeException outside MinDate..MaxDate, so
    /// out-of-range values are replaced by the nearer bound, e.g. DateTime.MinValue becomes
    /// ctrl.MinDate.
    /// </summary>
    private static void SafeSetDateTimePickerValue(DateTimePicker ctrl, DateTime value)
    {
      if (value < ctrl.MinDate)
      {
        ctrl.Value = ctrl.MinDate;
        return;
      }
      if (value > ctrl.MaxDate)
      {
        ctrl.Value = ctrl.MaxDate;
        return;
      }
      ctrl.Value = value;
    }

    private void LoadFixedTimeRangeDataToControls(Cm6HistoryReportTableProperties props)
    {
      SafeSetDateTimePickerValue(dateTimePickerFrom, props.TimeFrom);
      SafeSetDateTimePickerValue(dateTimePickerTo, props.TimeTo);
    }

    /// <summary>
    /// Default fixed range runs from seven days before now until now.
    /// </summary>
    private void FirstInitializationOfFixedTimeRangeControls()
    {
      var timeNow = System.DateTime.Now;
      var oneWeekBefore = timeNow - new System.TimeSpan(7, 0, 0, 0);
      dateTimePickerFrom.Value = oneWeekBefore;
      dateTimePickerTo.Value = timeNow;
    }

    /// <summary>
    /// Default recent span is 7 of combo index 0, which CurrentRecentTimeRange reads as 7 hours.
    /// </summary>
    private void FirstInitializationOfRecentTimeRangeControls()
    {
      numericUpDownTimeRecent.Value = 7;
      comboBoxTimeRecent.SelectedIndex = 0;
    }

    /// <summary>
    /// In "all" mode neither flag is set, so all four value controls are disabled.
    /// </summary>
    private void EnableDisableTimeRestrictionControls()
    {
      bool recent = radioButtonTimeRecent.Checked;
      bool fixedRange = radioButtonTimeFix.Checked;

      numericUpDownTimeRecent.Enabled = recent;
      comboBoxTimeRecent.Enabled = recent;
      dateTimePickerFrom.Enabled = fixedRange;
      dateTimePickerTo.Enabled = fixedRange;
    }

    /// <summary>
    /// Sends one command for the checked radio button; if none is checked, nothing is sent.
    /// </summary>
    private void UpdateTimePropertiesFromControls()
    {
      if (radioButtonTimeAll.Checked)
      {
        Commands.SetTimeRestrictionsToShowAll();
      }
      else if (radioButtonTimeRecent.Checked)
      {
        Commands.SetTimeRestrictionsTo(CurrentRecentTimeRange);
      }
      else if (radioButtonTimeFix.Checked)
      {
        Commands.SetTimeRestrictionsTo(
                      dateTimePickerFrom.Value,
                      dateTimePickerTo.Value
                      );
      }
    }

    protected override void OnStatusChanged(StatusChangedEventArgs e)
    {
      base.OnStatusChanged(e);
    }

    /// <summary>
    /// Stop followed by Start resets the interval, so rapid edits keep pushing the tick back.
    /// </summary>
    private void CallDelayedUpdate()
    {
      timerDelayedChange.Stop();
      timerDelayedChange.Start();
    }

    /// <summary>
    /// Stopping first makes the timer fire once per burst. The guard is checked again because state
    /// may have changed during the delay.
    /// </summary>
    private void timerDelayedChange_Tick(object sender, EventArgs e)
    {
      timerDelayedChange.Stop();
      if (Initializing || ChangeCommandTarget == null)
        return;

      UpdateTimePropertiesFromControls();
    }

    /// <summary>
    /// Switching modes raises CheckedChanged on both the old and the new button; the restart in
    /// CallDelayedUpdate merges them into one command.
    /// </summary>
    private void radioButtonTimeAll_CheckedChanged(object sender, EventArgs e)
    {
      if (Initializing || ChangeCommandTarget == null)
        return;
      EnableDisableTimeRestrictionControls();
      CallDelayedUpdate();
    }

    private void radioButtonTimeRecent_CheckedChanged(object sender, EventArgs e)
    {
      if (Initializing || ChangeCommandTarget == null)
        return;
      EnableDisableTimeRestrictionControls();
      CallDelayedUpdate();
    }

    private void numericUpDownTimeRecent_ValueChanged(object sender, EventArgs e)
    {
      if (Initializing || ChangeCommandTarget == null)
        return;
      CallDelayedUpdate();
    }

    private void comboBoxTimeRecent_SelectedIndexChanged(object sender, EventArgs e)
    {
      if (Initializing || ChangeCommandTarget == null)
        return;
      CallDelayedUpdate();
    }

    /// <summary>
    /// Keeps From ≤ To by moving To forward. That assignment raises dateTimePickerTo_ValueChanged,
    /// which then finds the range valid and only restarts the timer.
    /// </summary>
    private void dateTimePickerFrom_ValueChanged(object sender, EventArgs e)
    {
      if (Initializing || ChangeCommandTarget == null)
        return;

      var timeFrom = dateTimePickerFrom.Value;
      var timeTo = dateTimePickerTo.Value;
      if (timeFrom > timeTo)
        dateTimePickerTo.Value = timeFrom;

      CallDelayedUpdate();
    }

    /// <summary>
    /// Mirror of the From handler: when To moves before From, From is pulled back to To.
    /// </summary>
    private void dateTimePickerTo_ValueChanged(object sender, EventArgs e)
    {
      if (Initializing || ChangeCommandTarget == null)
        return;

      var timeFrom = dateTimePickerFrom.Value;
      var timeTo = dateTimePickerTo.Value;
      if (timeFrom > timeTo)
        dateTimePickerFrom.Value = timeTo;

      CallDelayedUpdate();
    }

    /// <summary>
    /// components owns timerDelayedChange, so disposing it also disposes the debounce timer.
    /// </summary>
    protected override void Dispose(bool disposing)
    {
      if (disposing && (components != null))
      {
        components.Dispose();
      }
      base.Dispose(disposing);
    }

    /// <summary>
    /// The combo's four items come from resources, and their order must match the index-to-unit
    /// mapping in CurrentRecentTimeRange and LoadRecentTimeRangeDataToControls.
    /// </summary>
    private void InitializeComponent()
    {
      this.components = new System.ComponentModel.Container();
      System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(PropertiesTime));
      this.dateTimePickerTo = new System.Windows.Forms.DateTimePicker();
      this.label2 = new System.Windows.Forms.Label();
      this.radioButtonTimeAll = new System.Windows.Forms.RadioButton();
      this.dateTimePickerFrom = new System.Windows.Forms.DateTimePicker();
      this.radioButtonTimeRecent = new System.Windows.Forms.RadioButton();
      this.label3 = new System.Windows.Forms.Label();
      this.panel2 = new System.Windows.Forms.Panel();
      this.numericUpDownTimeRecent = new System.Windows.Forms.NumericUpDown();
      this.radioButtonTimeFix = new System.Windows.Forms.RadioButton();
      this.comboBoxTimeRecent = new System.Windows.Forms.ComboBox();
      this.timerDelayedChange = new System.Windows.Forms.Timer(this.components);
      this.panel2.SuspendLayout();
      ((System.ComponentModel.ISupportInitialize)(this.numericUpDownTimeRecent)).BeginInit();
      this.SuspendLayout();
      // 
      // dateTimePickerTo
      // 
      this.dateTimePickerTo.Format = System.Windows.Forms.DateTimePickerFormat.Short;
      resources.ApplyResources(this.dateTimePickerTo, "dateTimePickerTo");
      this.dateTimePickerTo.Name = "dateTimePickerTo";
      this.dateTimePickerTo.ValueChanged += new System.EventHandler(this.dateTimePickerTo_ValueChanged);
      // 
      // label2
      // 
      resources.ApplyResources(this.label2, "label2");
      this.label2.Name = "label2";
      // 
      // radioButtonTimeAll
      // 
      resources.ApplyResources(this.radioButtonTimeAll, "radioButtonTimeAll");
      this.radioButtonTimeAll.Name = "radioButtonTimeAll";
      this.radioButtonTimeAll.TabStop = true;
      this.radioButtonTimeAll.UseVisualStyleBackColor = true;
      this.radioButtonTimeAll.CheckedChanged += new System.EventHandler(this.radioButtonTimeAll_CheckedChanged);
      // 
      // dateTimePickerFrom
      // 
      this.dateTimePickerFrom.Format = System.Windows.Forms.DateTimePickerFormat.Short;
      resources.ApplyResources(this.dateTimePickerFrom, "dateTimePickerFrom");
      this.dateTimePickerFrom.Name = "dateTimePickerFrom";
      this.dateTimePickerFrom.ValueChanged += new System.EventHandler(this.dateTimePickerFrom_ValueChanged);
      // 
      // radioButtonTimeRecent
      // 
      resources.ApplyResources(this.radioButtonTimeRecent, "radioButtonTimeRecent");
      this.radioButtonTimeRecent.Name = "radioButtonTimeRecent";
      this.radioButtonTimeRecent.TabStop = true;
      this.radioButtonTimeRecent.UseVisualStyleBackColor = true;
      this.radioButtonTimeRecent.CheckedChanged += new System.EventHandler(this.radioButtonTimeRecent_CheckedChanged);
      // 
      // label3
      // 
      resources.ApplyResources(this.label3, "label3");
      this.label3.Name = "label3";
      // 
      // panel2
      // 
      resources.ApplyResources(this.panel2, "panel2");
      this.panel2.Controls.Add(this.dateTimePickerTo);
      this.panel2.Controls.Add(this.radioButtonTimeAll);
      this.panel2.Controls.Add(this.dateTimePickerFrom);
      this.panel2.Controls.Add(this.radioButtonTimeRecent);
      this.panel2.Controls.Add(this.label3);
      this.panel2.Controls.Add(this.numericUpDownTimeRecent);
      this.panel2.Controls.Add(this.radioButtonTimeFix);
      this.panel2.Controls.Add(this.comboBoxTimeRecent);
      this.panel2.Name = "panel2";
      // 
      // numericUpDownTimeRecent
      // 
      resources.ApplyResources(this.numericUpDownTimeRecent, "numericUpDownTimeRecent");
      this.numericUpDownTimeRecent.Maximum = new decimal(new int[] {
            1000,
            0,
            0,
            0});
      this.numericUpDownTimeRecent.Minimum = new decimal(new int[] {
            1,
            0,
            0,
            0});
      this.numericUpDownTimeRecent.Name = "numericUpDownTimeRecent";
      this.numericUpDownTimeRecent.Value = new decimal(new int[] {
            1,
            0,
            0,
            0});
      this.numericUpDownTimeRecent.ValueChanged += new System.EventHandler(this.numericUpDownTimeRecent_ValueChanged);
      // 
      // radioButtonTimeFix
      // 
      resources.ApplyResources(this.radioButtonTimeFix, "radioButtonTimeFix");
      this.radioButtonTimeFix.Name = "radioButtonTimeFix";
      this.radioButtonTimeFix.TabStop = true;
      this.radioButtonTimeFix.UseVisualStyleBackColor = true;
      // 
      // comboBoxTimeRecent
      // 
      this.comboBoxTimeRecent.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
      this.comboBoxTimeRecent.FormattingEnabled = true;
      this.comboBoxTimeRecent.Items.AddRange(new object[] {
            resources.GetString("comboBoxTimeRecent.Items"),
            resources.GetString("comboBoxTimeRecent.Items1"),
            resources.GetString("comboBoxTimeRecent.Items2"),
            resources.GetString("comboBoxTimeRecent.Items3")});
      resources.ApplyResources(this.comboBoxTimeRecent, "comboBoxTimeRecent");
      this.comboBoxTimeRecent.Name = "comboBoxTimeRecent";
      this.comboBoxTimeRecent.SelectedIndexChanged += new System.EventHandler(this.comboBoxTimeRecent_SelectedIndexChanged);
      // 
      // timerDelayedChange
      // 
      this.timerDelayedChange.Interval = 500;
      this.timerDelayedChange.Tick += new System.EventHandler(this.timerDelayedChange_Tick);
      // 
      // PropertiesTime
      // 
      resources.ApplyResources(this, "$this");
      this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
      this.Controls.Add(this.label2);
      this.Controls.Add(this.panel2);
      this.Name = "PropertiesTime";
      this.panel2.ResumeLayout(false);
      this.panel2.PerformLayout();
      ((System.ComponentModel.ISupportInitialize)(this.numericUpDownTimeRecent)).EndInit();
      this.ResumeLayout(false);
      this.PerformLayout();
    }

  }
}
