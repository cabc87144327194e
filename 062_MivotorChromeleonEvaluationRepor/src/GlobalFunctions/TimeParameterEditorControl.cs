/*
 * Edits a time parameter made of a date, a time of day and an offset mode: local (no offset), UTC
 * (zero) or a custom offset in hours. The constructor builds the designer controls, then replaces
 * the designer's offset items with the generated list before attaching handlers. FillControls
 * copies a TimeParameters object into the pickers and radio buttons, and GetValues writes them
 * back. The date comes from one picker and the time from the other. Both pickers receive the same
 * DateTime when filling.
 */
using System;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.Drawing;
using System.Globalization;
using System.Windows.Forms;
using Mivotor.Common.Controls;
using Mivotor.Common.ReportFormula.Categories;
using Mivotor.Common.ReportFormula.Editor;
using Syncfusion.Windows.Forms;
using Syncfusion.Windows.Forms.Tools;

namespace Mivotor.Chromeleon.Evaluation.ReportCategories.GlobalFunctions
{
  [SuppressMessage("Microsoft.Maintainability", "CA1506:AvoidExcessiveClassCoupling", Justification = "The class is auto-generated within Microsoft Visual Studio."),
  SuppressMessage("ReSharper", "LocalizableElement")]
  internal class TimeParameterEditorControl : BaseParameterEditorControl
  {
    /// <summary>
    /// Holds designer components; disposed in Dispose when disposing is true.
    /// </summary>
    private IContainer components;
    private RadioButtonAdv m_LocalRadioButton;
    private RadioButtonAdv m_CustomTimeOffsetRadioButton;
    private RadioButtonAdv m_UtcRadioButton;
    private DomainUpDownExt m_TimeOffsetUpDown;
    private DateTimePickerAdv m_DateDateTimePicker;
    private DateTimePickerAdv m_TimeDateTimePicker;
    private SeparatorLine m_TimeSeparatorLine;
    private SeparatorLine m_DateSeparatorLine;
    private SeparatorLine m_TimeOffsetSeparatorLine;

    public TimeParameterEditorControl()
    {
      InitializeComponent();

      PopulateTimeOffsetUpDown();

      AttachEventHandlerToControls();
    }

    private void PopulateTimeOffsetUpDown()
    {
      m_TimeOffsetUpDown.Items.Clear();
      // Yields 113 items in descending order. For example, i = 0 gives +14, i = 56 gives 0, and i
      // = 112 gives -14.
      for (var i = 0; i <= 112; i++) // +14 to -14 hours in quarter-hour steps
      {
        var offsetHours = (((double) i/4) - 14)*-1;
        m_TimeOffsetUpDown.Items.Add(new TimeOffset(offsetHours));
      }
      // Preselects the machine's current UTC offset, rounded to the nearest quarter hour.
      m_TimeOffsetUpDown.SelectedItem = FindNearestTimeOffset(DateTimeOffset.Now.Offset.TotalHours);
    }

    /// <summary>
    /// Linear scan for the item closest to value. Because the comparison is strict, a tie keeps the
    /// earlier, larger offset. For example, 5.6 picks 5.5 (difference 0.1) over 5.75 (difference
    /// 0.15). An empty list returns null.
    /// </summary>
    private TimeOffset FindNearestTimeOffset(double value)
    {
      TimeOffset timeOffset = null;
      var minDifference = Double.MaxValue;
      foreach (TimeOffset item in m_TimeOffsetUpDown.Items)
      {
        var difference = Math.Abs(item.OffsetHours - value);
        if (difference >= minDifference)
        {
          continue;
        }

        timeOffset = item;
        minDifference = difference;
      }
      return timeOffset;
    }

    private class TimeOffset
    {
      public TimeOffset(double offsetHours)
      {
        OffsetHours = offsetHours;
      }

      public double OffsetHours { get; private set; }

      public override string ToString()
      {
        var timespan = TimeSpan.FromHours(OffsetHours);
        // The hh and mm parts carry no sign, so the sign is prepended literally. For example, -5.5
        // formats as "-05:30" and 14 as "+14:00".
        return OffsetHours < 0 ? timespan.ToString(@"\-hh\:mm") : timespan.ToString(@"\+hh\:mm");
      }
    }

    protected override void FillControls(IParameterContainer parameters)
    {
      var p = (TimeParameters) parameters;

      var dateTime = GetValidDateTime(p);
      m_DateDateTimePicker.Value = dateTime;
      m_TimeDateTimePicker.Value = dateTime;

      if (p.OffsetHours == null)
      {
        m_LocalRadioButton.Checked = true;
      }
      else if (Math.Abs(p.OffsetHours.Value) < 0.000000000001)
      {
        m_UtcRadioButton.Checked = true;
      }
      else
      {
        // Setting SelectedItem raises SelectedItemChanged, which is handled by OnTimeOffsetUpDown.
        m_TimeOffsetUpDown.SelectedItem = FindNearestTimeOffset(p.OffsetHours.Value);
        m_CustomTimeOffsetRadioButton.Checked = true;
      }
    }

    /// <summary>
    /// Stored components may form an impossible date, such as month 0 or 30 February. The DateTime
    /// constructor then throws, and the current local time is shown instead.
    /// </summary>
    private static DateTime GetValidDateTime(TimeParameters p)
    {
      try
      {
        return new DateTime(p.Year, p.Month, p.Day, p.Hour, p.Minute, p.Second);
      }
      catch
      {
        return DateTime.Now;
      }
    }

    protected override void GetValues(IParameterContainer parameters)
    {
      var p = (TimeParameters) parameters;

      p.Year = m_DateDateTimePicker.Value.Year;
      p.Month = m_DateDateTimePicker.Value.Month;
      p.Day = m_DateDateTimePicker.Value.Day;

      p.Hour = m_TimeDateTimePicker.Value.Hour;
      p.Minute = m_TimeDateTimePicker.Value.Minute;
      p.Second = m_TimeDateTimePicker.Value.Second;

      if (m_LocalRadioButton.Checked)
      {
        p.OffsetHours = null;
      }
      else
      {
        // In custom mode the selected item must be a TimeOffset, because the cast assumes one.
        p.OffsetHours = m_UtcRadioButton.Checked
                          ? 0
                          : ((TimeOffset)m_TimeOffsetUpDown.SelectedItem).OffsetHours;
      }
    }

    /// <summary>
    /// Picking an offset switches the mode to custom and reports the change. This is skipped while
    /// IsInitializing is set.
    /// </summary>
    private void OnTimeOffsetUpDown(object sender, EventArgs e)
    {
      if (!IsInitializing)
      {
        m_CustomTimeOffsetRadioButton.Checked = true;
        OnParameterChanged();
      }
    }

    /// <summary>
    ///   Clean up any resources being used.
    /// </summary>
    /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
    protected override void Dispose(bool disposing)
    {
      if (disposing && components != null)
      {
        components.Dispose();
      }

      base.Dispose(disposing);
    }

    #region Component Designer generated code

    /// <summary>
    /// Required method for Designer support - do not modify
    /// the contents of this method with the code editor.
    /// </summary>
    private void InitializeComponent()
    {
      components = new Container();
      var resources = new ComponentResourceManager(typeof(TimeParameterEditorControl));
      m_LocalRadioButton = new RadioButtonAdv();
      m_CustomTimeOffsetRadioButton = new RadioButtonAdv();
      m_UtcRadioButton = new RadioButtonAdv();
      m_TimeOffsetUpDown = new DomainUpDownExt();
      m_DateDateTimePicker = new DateTimePickerAdv();
      m_TimeDateTimePicker = new DateTimePickerAdv();
      m_TimeSeparatorLine = new SeparatorLine();
      m_DateSeparatorLine = new SeparatorLine();
      m_TimeOffsetSeparatorLine = new SeparatorLine();
      ((ISupportInitialize)(m_LocalRadioButton)).BeginInit();
      ((ISupportInitialize)(m_CustomTimeOffsetRadioButton)).BeginInit();
      ((ISupportInitialize)(m_UtcRadioButton)).BeginInit();
      ((ISupportInitialize)(m_DateDateTimePicker)).BeginInit();
      ((ISupportInitialize)(m_DateDateTimePicker.Calendar)).BeginInit();
      ((ISupportInitialize)(m_TimeDateTimePicker)).BeginInit();
      ((ISupportInitialize)(m_TimeDateTimePicker.Calendar)).BeginInit();
      SuspendLayout();
      // 
      // m_LocalRadioButton
      // 
      resources.ApplyResources(m_LocalRadioButton, "m_LocalRadioButton");
      m_LocalRadioButton.MetroColor = System.Drawing.Color.Empty;
      m_LocalRadioButton.Name = "m_LocalRadioButton";
      m_LocalRadioButton.Style = RadioButtonAdvStyle.Office2007;
      m_LocalRadioButton.ThemesEnabled = false;
      // 
      // m_CustomTimeOffsetRadioButton
      // 
      resources.ApplyResources(m_CustomTimeOffsetRadioButton, "m_CustomTimeOffsetRadioButton");
      m_CustomTimeOffsetRadioButton.MetroColor = System.Drawing.Color.Empty;
      m_CustomTimeOffsetRadioButton.Name = "m_CustomTimeOffsetRadioButton";
      m_CustomTimeOffsetRadioButton.Style = RadioButtonAdvStyle.Office2007;
      m_CustomTimeOffsetRadioButton.ThemesEnabled = false;
      // 
      // m_UtcRadioButton
      // 
      resources.ApplyResources(m_UtcRadioButton, "m_UtcRadioButton");
      m_UtcRadioButton.MetroColor = System.Drawing.Color.Empty;
      m_UtcRadioButton.Name = "m_UtcRadioButton";
      m_UtcRadioButton.Style = RadioButtonAdvStyle.Office2007;
      m_UtcRadioButton.ThemesEnabled = false;
      // 
      // m_TimeOffsetUpDown
      // 
      m_TimeOffsetUpDown.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(234)))), ((int)(((byte)(242)))), ((int)(((byte)(251)))));
      m_TimeOffsetUpDown.BorderColor = System.Drawing.Color.FromArgb(((int)(((byte)(177)))), ((int)(((byte)(197)))), ((int)(((byte)(218)))));
      m_TimeOffsetUpDown.ColorScheme = Office2007Theme.Blue;
      m_TimeOffsetUpDown.Items.Add(resources.GetString("m_TimeOffsetUpDown.Items"));
      m_TimeOffsetUpDown.Items.Add(resources.GetString("m_TimeOffsetUpDown.Items1"));
      resources.ApplyResources(m_TimeOffsetUpDown, "m_TimeOffsetUpDown");
      m_TimeOffsetUpDown.Name = "m_TimeOffsetUpDown";
      m_TimeOffsetUpDown.VisualStyle = Syncfusion.Windows.Forms.VisualStyle.Office2007Blue;
      m_TimeOffsetUpDown.SelectedItemChanged += OnTimeOffsetUpDown;
      // 
      // m_DateDateTimePicker
      // 
      m_DateDateTimePicker.BackgroundColor = new Syncfusion.Drawing.BrushInfo(SystemColors.Window);
      m_DateDateTimePicker.Border3DStyle = Border3DStyle.Flat;
      m_DateDateTimePicker.BorderColor = System.Drawing.Color.Empty;
      m_DateDateTimePicker.BorderStyle = BorderStyle.FixedSingle;
      m_DateDateTimePicker.Calendar.AllowMultipleSelection = false;
      m_DateDateTimePicker.Calendar.Culture = new CultureInfo("de-DE");
      m_DateDateTimePicker.Calendar.DaysFont = new System.Drawing.Font("Verdana", 8F);
      m_DateDateTimePicker.Calendar.Dock = (DockStyle)resources.GetObject("m_DateDateTimePicker.Calendar.Dock");
      m_DateDateTimePicker.Calendar.Font = (System.Drawing.Font)resources.GetObject("m_DateDateTimePicker.Calendar.Font");
      m_DateDateTimePicker.Calendar.ForeColor = SystemColors.ControlText;
      m_DateDateTimePicker.Calendar.GridLines = Syncfusion.Windows.Forms.Grid.GridBorderStyle.Solid;
      m_DateDateTimePicker.Calendar.HeaderEndColor = System.Drawing.Color.FromArgb(((int)(((byte)(231)))), ((int)(((byte)(242)))), ((int)(((byte)(255)))));
      m_DateDateTimePicker.Calendar.HeaderFont = new System.Drawing.Font("Microsoft Sans Serif", 8.25F);
      m_DateDateTimePicker.Calendar.HeaderHeight = 20;
      m_DateDateTimePicker.Calendar.HeaderStartColor = System.Drawing.Color.FromArgb(((int)(((byte)(179)))), ((int)(((byte)(209)))), ((int)(((byte)(252)))));
      m_DateDateTimePicker.Calendar.HeadForeColor = SystemColors.ControlText;
      m_DateDateTimePicker.Calendar.HeadGradient = true;
      m_DateDateTimePicker.Calendar.Location = (System.Drawing.Point)resources.GetObject("m_DateDateTimePicker.Calendar.Location");
      m_DateDateTimePicker.Calendar.Name = "monthCalendar";
      m_DateDateTimePicker.Calendar.Office2007Theme = Office2007Theme.Blue;
      m_DateDateTimePicker.Calendar.ScrollButtonSize = new System.Drawing.Size(24, 24);
      m_DateDateTimePicker.Calendar.SelectedDates = new System.DateTime[0];
      m_DateDateTimePicker.Calendar.Size = (System.Drawing.Size)resources.GetObject("m_DateDateTimePicker.Calendar.Size");
      m_DateDateTimePicker.Calendar.SizeToFit = true;
      m_DateDateTimePicker.Calendar.Style = Syncfusion.Windows.Forms.VisualStyle.Office2007Blue;
      m_DateDateTimePicker.Calendar.TabIndex = (int)resources.GetObject("m_DateDateTimePicker.Calendar.TabIndex");
      m_DateDateTimePicker.Calendar.WeekFont = new System.Drawing.Font("Verdana", 8F);
      m_DateDateTimePicker.Calendar.WeekInterior = new Syncfusion.Drawing.BrushInfo(Syncfusion.Drawing.GradientStyle.Vertical, System.Drawing.Color.PeachPuff, System.Drawing.Color.AntiqueWhite);
      // 
      // 
      // 
      m_DateDateTimePicker.Calendar.NoneButton.Appearance = ButtonAppearance.Metro;
      m_DateDateTimePicker.Calendar.NoneButton.BackColor = SystemColors.Window;
      m_DateDateTimePicker.Calendar.NoneButton.Location = (System.Drawing.Point)resources.GetObject("m_DateDateTimePicker.Calendar.NoneButton.Location");
      m_DateDateTimePicker.Calendar.NoneButton.Office2007ColorScheme = Office2007Theme.Blue;
      m_DateDateTimePicker.Calendar.NoneButton.Size = (System.Drawing.Size)resources.GetObject("m_DateDateTimePicker.Calendar.NoneButton.Size");
      m_DateDateTimePicker.Calendar.NoneButton.Text = resources.GetString("m_DateDateTimePicker.Calendar.NoneButton.Text");
      m_DateDateTimePicker.Calendar.NoneButton.UseVisualStyle = true;
      // 
      // 
      // 
      m_DateDateTimePicker.Calendar.TodayButton.Appearance = ButtonAppearance.Metro;
      m_DateDateTimePicker.Calendar.TodayButton.BackColor = SystemColors.Window;
      m_DateDateTimePicker.Calendar.TodayButton.Location = (System.Drawing.Point)resources.GetObject("m_DateDateTimePicker.Calendar.TodayButton.Location");
      m_DateDateTimePicker.Calendar.TodayButton.Office2007ColorScheme = Office2007Theme.Blue;
      m_DateDateTimePicker.Calendar.TodayButton.Size = (System.Drawing.Size)resources.GetObject("m_DateDateTimePicker.Calendar.TodayButton.Size");
      m_DateDateTimePicker.Calendar.TodayButton.Text = resources.GetString("m_DateDateTimePicker.Calendar.TodayButton.Text");
      m_DateDateTimePicker.Calendar.TodayButton.UseVisualStyle = true;
      m_DateDateTimePicker.CalendarSize = new System.Drawing.Size(189, 176);
      m_DateDateTimePicker.CalendarTitleBackColor = System.Drawing.Color.FromArgb(((int)(((byte)(179)))), ((int)(((byte)(209)))), ((int)(((byte)(252)))));
      m_DateDateTimePicker.CalendarTitleForeColor = SystemColors.ControlText;
      m_DateDateTimePicker.DropDownImage = null;
      m_DateDateTimePicker.Format = DateTimePickerFormat.Short;
      resources.ApplyResources(m_DateDateTimePicker, "m_DateDateTimePicker");
#pragma warning disable 618
      m_DateDateTimePicker.MinValue = new DateTime(0L);
#pragma warning restore 618
      m_DateDateTimePicker.Name = "m_DateDateTimePicker";
      m_DateDateTimePicker.Office2007Theme = Office2007Theme.Blue;
      m_DateDateTimePicker.ShowCheckBox = false;
      m_DateDateTimePicker.Style = Syncfusion.Windows.Forms.VisualStyle.Office2007Blue;
      m_DateDateTimePicker.UseCurrentCulture = true;
      m_DateDateTimePicker.Value = new DateTime(2016, 6, 13, 15, 9, 56, 463);
      // 
      // m_TimeDateTimePicker
      // 
      m_TimeDateTimePicker.BackgroundColor = new Syncfusion.Drawing.BrushInfo(SystemColors.Window);
      m_TimeDateTimePicker.Border3DStyle = Border3DStyle.Flat;
      m_TimeDateTimePicker.BorderColor = System.Drawing.Color.Empty;
      m_TimeDateTimePicker.BorderStyle = BorderStyle.FixedSingle;
      m_TimeDateTimePicker.Calendar.AllowMultipleSelection = false;
      m_TimeDateTimePicker.Calendar.Culture = new CultureInfo("de-DE");
      m_TimeDateTimePicker.Calendar.DaysFont = new System.Drawing.Font("Verdana", 8F);
      m_TimeDateTimePicker.Calendar.Dock = (DockStyle)resources.GetObject("m_TimeDateTimePicker.Calendar.Dock");
      m_TimeDateTimePicker.Calendar.Font = (System.Drawing.Font)resources.GetObject("m_TimeDateTimePicker.Calendar.Font");
      m_TimeDateTimePicker.Calendar.ForeColor = SystemColors.ControlText;
      m_TimeDateTimePicker.Calendar.GridLines = Syncfusion.Windows.Forms.Grid.GridBorderStyle.Solid;
      m_TimeDateTimePicker.Calendar.HeaderEndColor = System.Drawing.Color.FromArgb(((int)(((byte)(231)))), ((int)(((byte)(242)))), ((int)(((byte)(255)))));
      m_TimeDateTimePicker.Calendar.HeaderFont = new System.Drawing.Font("Microsoft Sans Serif", 8.25F);
      m_TimeDateTimePicker.Calendar.HeaderHeight = 20;
      m_TimeDateTimePicker.Calendar.HeaderStartColor = System.Drawing.Color.FromArgb(((int)(((byte)(179)))), ((int)(((byte)(209)))), ((int)(((byte)(252)))));
      m_TimeDateTimePicker.Calendar.HeadForeColor = SystemColors.ControlText;
      m_TimeDateTimePicker.Calendar.HeadGradient = true;
      m_TimeDateTimePicker.Calendar.Location = (System.Drawing.Point)resources.GetObject("m_TimeDateTimePicker.Calendar.Location");
      m_TimeDateTimePicker.Calendar.Name = "monthCalendar";
      m_TimeDateTimePicker.Calendar.Office2007Theme = Office2007Theme.Blue;
      m_TimeDateTimePicker.Calendar.ScrollButtonSize = new System.Drawing.Size(24, 24);
      m_TimeDateTimePicker.Calendar.SelectedDates = new System.DateTime[0];
      m_TimeDateTimePicker.Calendar.Size = (System.Drawing.Size)resources.GetObject("m_TimeDateTimePicker.Calendar.Size");
      m_TimeDateTimePicker.Calendar.SizeToFit = true;
      m_TimeDateTimePicker.Calendar.Style = Syncfusion.Windows.Forms.VisualStyle.Office2007Blue;
      m_TimeDateTimePicker.Calendar.TabIndex = (int)resources.GetObject("m_TimeDateTimePicker.Calendar.TabIndex");
      m_TimeDateTimePicker.Calendar.ThemedEnabledScrollButtons = false;
      m_TimeDateTimePicker.Calendar.WeekFont = new System.Drawing.Font("Verdana", 8F);
      m_TimeDateTimePicker.Calendar.WeekInterior = new Syncfusion.Drawing.BrushInfo(Syncfusion.Drawing.GradientStyle.Vertical, System.Drawing.Color.PeachPuff, System.Drawing.Color.AntiqueWhite);
      // 
      // 
      // 
      m_TimeDateTimePicker.Calendar.NoneButton.Appearance = ButtonAppearance.Metro;
      m_TimeDateTimePicker.Calendar.NoneButton.BackColor = SystemColors.Window;
      m_TimeDateTimePicker.Calendar.NoneButton.Location = (System.Drawing.Point)resources.GetObject("m_TimeDateTimePicker.Calendar.NoneButton.Location");
      m_TimeDateTimePicker.Calendar.NoneButton.Office2007ColorScheme = Office2007Theme.Blue;
      m_TimeDateTimePicker.Calendar.NoneButton.Size = (System.Drawing.Size)resources.GetObject("m_TimeDateTimePicker.Calendar.NoneButton.Size");
      m_TimeDateTimePicker.Calendar.NoneButton.Text = resources.GetString("m_TimeDateTimePicker.Calendar.NoneButton.Text");
      m_TimeDateTimePicker.Calendar.NoneButton.UseVisualStyle = true;
      // 
      // 
      // 
      m_TimeDateTimePicker.Calendar.TodayButton.Appearance = ButtonAppearance.Metro;
      m_TimeDateTimePicker.Calendar.TodayButton.BackColor = SystemColors.Window;
      m_TimeDateTimePicker.Calendar.TodayButton.Location = (System.Drawing.Point)resources.GetObject("m_TimeDateTimePicker.Calendar.TodayButton.Location");
      m_TimeDateTimePicker.Calendar.TodayButton.Office2007ColorScheme = Office2007Theme.Blue;
      m_TimeDateTimePicker.Calendar.TodayButton.Size = (System.Drawing.Size)resources.GetObject("m_TimeDateTimePicker.Calendar.TodayButton.Size");
      m_TimeDateTimePicker.Calendar.TodayButton.Text = resources.GetString("m_TimeDateTimePicker.Calendar.TodayButton.Text");
      m_TimeDateTimePicker.Calendar.TodayButton.UseVisualStyle = true;
      m_TimeDateTimePicker.CalendarSize = new System.Drawing.Size(189, 176);
      m_TimeDateTimePicker.CalendarTitleBackColor = System.Drawing.Color.FromArgb(((int)(((byte)(179)))), ((int)(((byte)(209)))), ((int)(((byte)(252)))));
      m_TimeDateTimePicker.CalendarTitleForeColor = SystemColors.ControlText;
      m_TimeDateTimePicker.DropDownImage = null;
      m_TimeDateTimePicker.DropDownNormalColor = System.Drawing.Color.White;
      m_TimeDateTimePicker.Format = DateTimePickerFormat.Time;
      resources.ApplyResources(m_TimeDateTimePicker, "m_TimeDateTimePicker");
#pragma warning disable 618
      m_TimeDateTimePicker.MinValue = new DateTime(0L);
#pragma warning restore 618
      m_TimeDateTimePicker.Name = "m_TimeDateTimePicker";
      m_TimeDateTimePicker.Office2007Theme = Office2007Theme.Blue;
      m_TimeDateTimePicker.ShowCheckBox = false;
      m_TimeDateTimePicker.ShowDropButton = false;
      m_TimeDateTimePicker.ShowUpDown = true;
      m_TimeDateTimePicker.Style = Syncfusion.Windows.Forms.VisualStyle.Office2007Blue;
      m_TimeDateTimePicker.UseCurrentCulture = true;
      m_TimeDateTimePicker.Value = new DateTime(2016, 6, 13, 15, 10, 6, 523);
      // 
      // m_TimeSeparatorLine
      // 
      resources.ApplyResources(m_TimeSeparatorLine, "m_TimeSeparatorLine");
      m_TimeSeparatorLine.BackColor = System.Drawing.Color.Transparent;
      m_TimeSeparatorLine.Image = null;
      m_TimeSeparatorLine.LineColor = System.Drawing.Color.LightGray;
      m_TimeSeparatorLine.Name = "m_TimeSeparatorLine";
      m_TimeSeparatorLine.TabStop = false;
      // 
      // m_DateSeparatorLine
      // 
      resources.ApplyResources(m_DateSeparatorLine, "m_DateSeparatorLine");
      m_DateSeparatorLine.BackColor = System.Drawing.Color.Transparent;
      m_DateSeparatorLine.Image = null;
      m_DateSeparatorLine.LineColor = System.Drawing.Color.LightGray;
      m_DateSeparatorLine.Name = "m_DateSeparatorLine";
      m_DateSeparatorLine.TabStop = false;
      // 
      // m_TimeOffsetSeparatorLine
      // 
      resources.ApplyResources(m_TimeOffsetSeparatorLine, "m_TimeOffsetSeparatorLine");
      m_TimeOffsetSeparatorLine.BackColor = System.Drawing.Color.Transparent;
      m_TimeOffsetSeparatorLine.Image = null;
      m_TimeOffsetSeparatorLine.LineColor = System.Drawing.Color.LightGray;
      m_TimeOffsetSeparatorLine.Name = "m_TimeOffsetSeparatorLine";
      m_TimeOffsetSeparatorLine.TabStop = false;
      // 
      // TimeParameterEditorControl
      // 
      resources.ApplyResources(this, "$this");
      AutoScaleMode = AutoScaleMode.Font;
      Controls.Add(m_TimeOffsetSeparatorLine);
      Controls.Add(m_DateSeparatorLine);
      Controls.Add(m_TimeSeparatorLine);
      Controls.Add(m_TimeDateTimePicker);
      Controls.Add(m_DateDateTimePicker);
      Controls.Add(m_TimeOffsetUpDown);
      Controls.Add(m_UtcRadioButton);
      Controls.Add(m_CustomTimeOffsetRadioButton);
      Controls.Add(m_LocalRadioButton);
      Name = "TimeParameterEditorControl";
      ((ISupportInitialize)(m_LocalRadioButton)).EndInit();
      ((ISupportInitialize)(m_CustomTimeOffsetRadioButton)).EndInit();
      ((ISupportInitialize)(m_UtcRadioButton)).EndInit();
      ((ISupportInitialize)(m_DateDateTimePicker.Calendar)).EndInit();
      ((ISupportInitialize)(m_DateDateTimePicker)).EndInit();
      ((ISupportInitialize)(m_TimeDateTimePicker.Calendar)).EndInit();
      ((ISupportInitialize)(m_TimeDateTimePicker)).EndInit();
      ResumeLayout(false);
    }

    #endregion
  }
}
