/*
 * Combines a date picker, a time picker and a UTC checkbox, laid out in one table row, into a
 * single DateTime value. The Value setter stores the value and splits it across the three controls
 * through DataToControls. Its getter rebuilds the stored value from them through ControlsToData,
 * so m_CurrentValue holds whatever was last written or read. Edits in either picker are passed on
 * as this control's ValueChanged event, and clicks on the date calendar's None button as
 * NoneClicked. The pickers' formats come from the current culture and are set after the designer
 * layout, replacing it.
 */
namespace Mivotor.Chromeleon.UserInterface.CommonControls.ContainedObjects.TimeSpanExtended
{
    using System;
    using System.ComponentModel;
    using System.Drawing;
    using System.Globalization;
    using System.Resources;
    using System.Windows.Forms;    

    /// <summary>
    /// The designer puts the date picker in column 0, the time picker in column 1 and the UTC
    /// checkbox in column 2 of the table, which is the column UtcPrompt resizes.
    /// </summary>
    public class FullDateTimePicker : UserControl
    {
        /// <summary>
        /// Zero ticks with Unspecified kind. The constructor does not push it to the pickers, so
        /// they show their designer values until Value is first set.
        /// </summary>
        private DateTime m_CurrentValue = new DateTime(0);
        private string m_UtcPrompt;
        private bool m_UseShortTimePatternFormat;
        private IContainer components;
        private Syncfusion.Windows.Forms.Tools.DateTimePickerAdv dateTimePickerDate;
        private TableLayoutPanel tableLayoutPanelFullDateTime;
        private Syncfusion.Windows.Forms.Tools.DateTimePickerAdv dateTimePickerTime;
        private Syncfusion.Windows.Forms.Tools.CheckBoxAdv utcCheckBox;

        /// <summary>Initializes a new instance of the FullDateTimePicker class.</summary>
        public FullDateTimePicker()
        {
            // Runs first so the pickers exist; the format lines after it replace the designer's
            // Short and Time formats.
            this.InitializeComponent();
            // False matches the long time pattern applied just below, so UseShortTimePattern's
            // early return skips setting false again.
            this.m_UseShortTimePatternFormat = false;
            this.dateTimePickerTime.CustomFormat = string.Format(CultureInfo.CurrentCulture, "{0}", CultureInfo.CurrentCulture.DateTimeFormat.LongTimePattern);
            this.dateTimePickerTime.Format = DateTimePickerFormat.Custom;
            this.dateTimePickerDate.CustomFormat = string.Format(CultureInfo.CurrentCulture, "{0}", CultureInfo.CurrentCulture.DateTimeFormat.ShortDatePattern);
            this.dateTimePickerDate.Format = DateTimePickerFormat.Custom;
        }

        #region Properties
        /// <summary>Gets or sets a value indicating whether the custom format applied to the time contains the short time pattern of the current culture</summary>
        [DefaultValue("True"), Category("Behavior")]
        public bool UseShortTimePattern
        {
            get
            {
                return this.m_UseShortTimePatternFormat;
            }
            set
            {
                // The constructor already applied the long pattern for false, so an unchanged
                // value needs no new format.
                if (value == this.m_UseShortTimePatternFormat)
                {
                    return;
                }

                // Both patterns are read from CurrentCulture at the moment of the set, so a later
                // culture change is only picked up when the property flips again.
                string timePattern = value ? CultureInfo.CurrentCulture.DateTimeFormat.ShortTimePattern : CultureInfo.CurrentCulture.DateTimeFormat.LongTimePattern;
                this.dateTimePickerTime.CustomFormat = string.Format(CultureInfo.CurrentCulture, "{0}", timePattern);
                // Custom makes the picker use the CustomFormat pattern just assigned rather than a
                // built-in format.
                this.dateTimePickerTime.Format = DateTimePickerFormat.Custom;
                this.m_UseShortTimePatternFormat = value;
            }
        }
        /// <summary>Gets or sets string displayed as a prompt for the UTC checkbox. when this is set to null or empty, the UTC checkbox column is collapsed and the checkbox is unchecked</summary>
        [DefaultValue("Synchronize across time zones"), Category("Behavior")]
        public string UtcPrompt
        {
            get
            {
                return this.m_UtcPrompt;
            }
            set
            {
                // Either branch below clears the checkbox, so setting UtcPrompt after Value drops
                // a Utc kind and the next Value read returns a non-Utc result.
                this.m_UtcPrompt = value;
                // Null and empty both collapse column 2 to zero width; the checkbox text is left
                // as it was.
                if (string.IsNullOrEmpty(this.m_UtcPrompt))
                {
                    tableLayoutPanelFullDateTime.ColumnStyles[2].Width = 0;
                    this.utcCheckBox.Checked = false;
                }
                else
                {
                    this.utcCheckBox.Text = this.m_UtcPrompt;
                    // Column 2 takes the checkbox's width as it stands when the prompt is set.
                    this.tableLayoutPanelFullDateTime.ColumnStyles[2].Width = this.utcCheckBox.Width;
                    this.utcCheckBox.Checked = false;
                }
            }
        }
        ///<summary>Gets or sets the date and time value</summary>
        [DefaultValue(0L), Category("Data")]
        public DateTime Value
        {
            get
            {
                // Reading has a side effect: it overwrites m_CurrentValue from the controls, which
                // also changes what ValueIsUtc reports.
                this.ControlsToData();
                return this.m_CurrentValue;
            }
            set
            {
                // Stored before DataToControls so the pickers are filled from the new value.
                this.m_CurrentValue = value;
                this.DataToControls();
            }
        }
        /// <summary>Gets a value used to indicate whether the date value is represented as a UTC value or a local value.</summary>
        [Browsable(false)]
        public bool ValueIsUtc
        {
            get
            {
                // This is true only for a value whose Kind is Utc. It reads the
                // stored value without calling ControlsToData, so it reflects the last Value get
                // or set, not unread picker edits.
                return (this.m_CurrentValue.Kind == DateTimeKind.Utc);
            }
        }
        /// <summary>Gets or sets whether the UTC prompt checkbox is hidden or shown</summary>
        [Category("Behavior"), DefaultValue("True")]
        public bool HideUtcPromptCheckbox
        {
            get
            {
                // Only visibility changes; the column width set by UtcPrompt stays, so the space
                // remains reserved.
                return !this.utcCheckBox.Visible;
            }
            set
            {
                this.utcCheckBox.Visible = !value;
            }
        }
        /// <summary>Gets or sets whether the date chooser is hidden or shown</summary>
        [Category("Behavior"), DefaultValue("False")]
        public bool HideDatePicker
        {
            get
            {
                // A hidden picker is still read by ControlsToData, so its last value remains part
                // of Value.
                return !this.dateTimePickerDate.Visible;
            }
            set
            {
                this.dateTimePickerDate.Visible = !value;
            }
        }
        /// <summary>Gets or sets whether the time chooser is hidden or shown</summary>
        [Category("Behavior"), DefaultValue("False")]
        public bool HideTimePicker
        {
            get
            {
                return !this.dateTimePickerTime.Visible;
            }
            set
            {
                this.dateTimePickerTime.Visible = !value;
            }
        }
        #endregion
        #region Protected Methods
        /// <summary>Selects the date chooser</summary>
        protected void SelectDate()
        {
            // Protected, so derived controls can move focus to the date part.
            this.dateTimePickerDate.Select();
        }

        /// <summary>Releases the resources used by the control</summary>
        /// <param name="disposing">true to release managed resources</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && this.components != null)
            {
                this.components.Dispose();
            }
            base.Dispose(disposing);
        }
        #endregion

        #region Private Methods
        /// <summary>copies the data from the controls to the underlying storage</summary>
        private void ControlsToData()
        {
            // Only the date part of the date picker and the time of day of the time picker are
            // used. The result is Utc when the UTC checkbox is checked, otherwise it takes its
            // Kind from the date picker's value, with Local in place of Utc.
            DateTime tmp = this.dateTimePickerDate.Value.Date;
            // For a date picker at 2010-03-22 14:44 and a time picker at 09:15, the date truncates
            // to 2010-03-22 00:00 and adding 09:15 gives 2010-03-22 09:15; the time picker's own
            // date is ignored.
            tmp = tmp.Add(this.dateTimePickerTime.Value.TimeOfDay);
            // Turning a Utc picker kind into Local means only the checkbox can make the result
            // Utc.
            DateTimeKind kind = tmp.Kind == DateTimeKind.Utc ? DateTimeKind.Local : tmp.Kind;
            this.m_CurrentValue = DateTime.SpecifyKind(tmp, this.utcCheckBox.Checked ? DateTimeKind.Utc : kind);
        }
        /// <summary>copies the data from the underlying storage to the controls</summary>
        private void DataToControls()
        {
            // A value at 14:30 gives 522,000,000,000 ticks, and new DateTime(ticks) is 0001-01-01
            // 14:30 with Unspecified kind; the time picker's MinValue of zero ticks, set in
            // InitializeComponent, admits that year-1 date.
            long ticks = this.m_CurrentValue.TimeOfDay.Ticks;
            // Date keeps the value's Kind and drops the time of day, which the time picker holds
            // instead.
            this.dateTimePickerDate.Value = this.m_CurrentValue.Date;
            this.dateTimePickerTime.Value = new DateTime(ticks);
            // Local and Unspecified values both leave the box unchecked.
            this.utcCheckBox.Checked = (this.m_CurrentValue.Kind == DateTimeKind.Utc);
        }
        /// <summary>raise the value changed event</summary>
        private void InvokeValueChanged(EventArgs e)
        {
            // Copying the delegate to a local first means a handler removed on another thread
            // between the null check and the call cannot leave the call with a null delegate.
            EventHandler handler = this.ValueChanged;
            if (handler != null)
            {
                handler(this, e);
            }
        }
        /// <summary>raise the none clicked event</summary>
        private void InvokeNoneClicked(EventArgs e)
        {
            // Same local-copy pattern as InvokeValueChanged.
            EventHandler handler = this.NoneClicked;
            if (handler != null)
            {
                handler(this, e);
            }
        }
        /// <summary>Executes when the full date time control is loaded</summary>
        private void OnFullDateTimePickerLoad(object sender, EventArgs e)
        {
            // Applied on Load and again whenever RightToLeft changes, so the pickers follow the
            // control after it is shown.
            SetRightToLeft();
        }
        /// <summary>Executes when the right-to-left property is changed in the full date time control</summary>
        private void OnFullDateTimePickerRightToLeftChanged(object sender, EventArgs e)
        {
            SetRightToLeft();
        }
        /// <summary>Sets the right to left property in the DateTimePickers</summary>
        private void SetRightToLeft()
        {
            // Only the two pickers get the value; the UTC checkbox keeps its own RightToLeft.
            RightToLeft rightToLeftProperty = ControlProcessing.GetRightToLeftProperty(this);
            this.dateTimePickerDate.RightToLeft = rightToLeftProperty;
            this.dateTimePickerTime.RightToLeft = rightToLeftProperty;
        }
        /// <summary>Passes on to the class owner that time value has changed</summary>
        /// <param name="sender">the sender object</param>
        /// <param name="e">any arguments passed with this message</param>
        private void TimeValueChanged(object sender, EventArgs e)
        {
            // The picker's event args are dropped; subscribers get this control as sender and must
            // read Value to see the new time.
            this.InvokeValueChanged(EventArgs.Empty);
        }
        /// <summary>Passes on to the class owner that date value has changed</summary>
        /// <param name="sender">the sender object</param>
        /// <param name="e">any arguments passed with this message</param>
        private void DateValueChanged(object sender, EventArgs e)
        {
            // Shares ValueChanged with the time picker, so subscribers cannot tell which part
            // changed. The UTC checkbox has no handler wired, so toggling it raises no event.
            this.InvokeValueChanged(EventArgs.Empty);
        }
        /// <summary>Passes on to the class owner that none button has been clicked</summary>
        /// <param name="sender">the sender object</param>
        /// <param name="e">any arguments passed with this message</param>
        private void OnCalendarNoneButtonClick(object sender, EventArgs e)
        {
            // Only the date picker's calendar None button is wired to this handler; the time
            // picker shows no drop button.
            this.InvokeNoneClicked(EventArgs.Empty);
        }

        /// <summary>Creates and lays out the child controls</summary>
        private void InitializeComponent()
        {
            ComponentResourceManager resources = new ComponentResourceManager(typeof(FullDateTimePicker));
            this.dateTimePickerDate = new Syncfusion.Windows.Forms.Tools.DateTimePickerAdv();
            this.tableLayoutPanelFullDateTime = new TableLayoutPanel();
            this.dateTimePickerTime = new Syncfusion.Windows.Forms.Tools.DateTimePickerAdv();
            this.utcCheckBox = new Syncfusion.Windows.Forms.Tools.CheckBoxAdv();
            ((ISupportInitialize)this.dateTimePickerDate).BeginInit();
            ((ISupportInitialize)this.dateTimePickerDate.Calendar).BeginInit();
            this.tableLayoutPanelFullDateTime.SuspendLayout();
            ((ISupportInitialize)this.dateTimePickerTime).BeginInit();
            ((ISupportInitialize)this.dateTimePickerTime.Calendar).BeginInit();
            ((ISupportInitialize)this.utcCheckBox).BeginInit();
            this.SuspendLayout();
            // 
            // dateTimePickerDate
            // 
            resources.ApplyResources(this.dateTimePickerDate, "dateTimePickerDate");
            this.dateTimePickerDate.Border3DStyle = Border3DStyle.Flat;
            this.dateTimePickerDate.BorderColor = Color.Empty;
            this.dateTimePickerDate.BorderStyle = BorderStyle.None;
            this.dateTimePickerDate.Calendar.AllowMultipleSelection = false;
            this.dateTimePickerDate.Calendar.Culture = CultureInfo.CurrentCulture;
            this.dateTimePickerDate.Calendar.DaysFont = new Font("Verdana", 8F);
            this.dateTimePickerDate.Calendar.Dock = (DockStyle)resources.GetObject("dateTimePickerDate.Calendar.Dock");
            this.dateTimePickerDate.Calendar.ForeColor = SystemColors.ControlText;
            this.dateTimePickerDate.Calendar.GridLines = Syncfusion.Windows.Forms.Grid.GridBorderStyle.Solid;
            this.dateTimePickerDate.Calendar.HeaderEndColor = Color.FromArgb(223, 227, 231);
            this.dateTimePickerDate.Calendar.HeaderFont = new Font("Microsoft Sans Serif", 8.25F);
            this.dateTimePickerDate.Calendar.HeaderHeight = 20;
            this.dateTimePickerDate.Calendar.HeaderStartColor = Color.FromArgb(208, 212, 221);
            this.dateTimePickerDate.Calendar.HeadForeColor = SystemColors.ControlText;
            this.dateTimePickerDate.Calendar.HeadGradient = true;
            this.dateTimePickerDate.Calendar.Location = (Point)resources.GetObject("dateTimePickerDate.Calendar.Location");
            this.dateTimePickerDate.Calendar.Name = "monthCalendar";
            this.dateTimePickerDate.Calendar.Office2007Theme = Syncfusion.Windows.Forms.Office2007Theme.Default;
            this.dateTimePickerDate.Calendar.ScrollButtonSize = new Size(24, 24);
            this.dateTimePickerDate.Calendar.SelectedDates = new DateTime[0];
            this.dateTimePickerDate.Calendar.Size = (Size)resources.GetObject("dateTimePickerDate.Calendar.Size");
            this.dateTimePickerDate.Calendar.SizeToFit = true;
            this.dateTimePickerDate.Calendar.Style = Syncfusion.Windows.Forms.VisualStyle.Office2007;
            this.dateTimePickerDate.Calendar.TabIndex = (int)resources.GetObject("dateTimePickerDate.Calendar.TabIndex");
            this.dateTimePickerDate.Calendar.WeekFont = new Font("Verdana", 8F);
            this.dateTimePickerDate.Calendar.WeekInterior = new Syncfusion.Drawing.BrushInfo(Syncfusion.Drawing.GradientStyle.BackwardDiagonal, Color.PeachPuff, Color.AntiqueWhite);
            this.dateTimePickerDate.Calendar.NoneButton.Appearance = Syncfusion.Windows.Forms.ButtonAppearance.Office2007;
            this.dateTimePickerDate.Calendar.NoneButton.Location = (Point)resources.GetObject("dateTimePickerDate.Calendar.NoneButton.Location");
            this.dateTimePickerDate.Calendar.NoneButton.Office2007ColorScheme = Syncfusion.Windows.Forms.Office2007Theme.Default;
            this.dateTimePickerDate.Calendar.NoneButton.Size = (Size)resources.GetObject("dateTimePickerDate.Calendar.NoneButton.Size");
            this.dateTimePickerDate.Calendar.NoneButton.Text = resources.GetString("dateTimePickerDate.Calendar.NoneButton.Text");
            this.dateTimePickerDate.Calendar.NoneButton.UseVisualStyle = true;
            this.dateTimePickerDate.Calendar.NoneButton.Visible = (bool)resources.GetObject("dateTimePickerDate.Calendar.NoneButton.Visible");
            this.dateTimePickerDate.Calendar.NoneButtonClick += new EventHandler(this.OnCalendarNoneButtonClick);
            this.dateTimePickerDate.Calendar.TodayButton.Appearance = Syncfusion.Windows.Forms.ButtonAppearance.Office2007;
            this.dateTimePickerDate.Calendar.TodayButton.Location = (Point)resources.GetObject("dateTimePickerDate.Calendar.TodayButton.Location");
            this.dateTimePickerDate.Calendar.TodayButton.Office2007ColorScheme = Syncfusion.Windows.Forms.Office2007Theme.Default;
            this.dateTimePickerDate.Calendar.TodayButton.Size = (Size)resources.GetObject("dateTimePickerDate.Calendar.TodayButton.Size");
            this.dateTimePickerDate.Calendar.TodayButton.Text = resources.GetString("dateTimePickerDate.Calendar.TodayButton.Text");
            this.dateTimePickerDate.Calendar.TodayButton.UseVisualStyle = true;
            this.dateTimePickerDate.CalendarFont = null;
            this.dateTimePickerDate.CalendarTitleBackColor = Color.FromArgb(208, 212, 221);
            this.dateTimePickerDate.CalendarTitleForeColor = SystemColors.ControlText;
            this.dateTimePickerDate.CustomFormat = null;
            this.dateTimePickerDate.DropDownImage = null;
            this.dateTimePickerDate.EnableNullDate = false;
            this.dateTimePickerDate.FlatDropButton = true;
            this.dateTimePickerDate.Format = DateTimePickerFormat.Short;
            this.dateTimePickerDate.MinimumSize = new Size(98, 0);
            this.dateTimePickerDate.MinValue = new DateTime(0);
            this.dateTimePickerDate.Name = "dateTimePickerDate";
            this.dateTimePickerDate.Office2007Theme = Syncfusion.Windows.Forms.Office2007Theme.Default;
            this.dateTimePickerDate.ShowCheckBox = false;
            this.dateTimePickerDate.ShowUpDown = true;
            this.dateTimePickerDate.Style = Syncfusion.Windows.Forms.VisualStyle.Office2007;
            this.dateTimePickerDate.Value = new DateTime(2010, 3, 22, 14, 44, 6, 274);
            this.dateTimePickerDate.ValueChanged += new EventHandler(this.DateValueChanged);
            // 
            // tableLayoutPanelFullDateTime
            // 
            resources.ApplyResources(this.tableLayoutPanelFullDateTime, "tableLayoutPanelFullDateTime");
            this.tableLayoutPanelFullDateTime.Controls.Add(this.dateTimePickerDate, 0, 0);
            this.tableLayoutPanelFullDateTime.Controls.Add(this.dateTimePickerTime, 1, 0);
            this.tableLayoutPanelFullDateTime.Controls.Add(this.utcCheckBox, 2, 0);
            this.tableLayoutPanelFullDateTime.Name = "tableLayoutPanelFullDateTime";
            // 
            // dateTimePickerTime
            // 
            resources.ApplyResources(this.dateTimePickerTime, "dateTimePickerTime");
            this.dateTimePickerTime.Border3DStyle = Border3DStyle.Flat;
            this.dateTimePickerTime.BorderColor = Color.Empty;
            this.dateTimePickerTime.BorderStyle = BorderStyle.None;
            this.dateTimePickerTime.Calendar.AllowMultipleSelection = false;
            this.dateTimePickerTime.Calendar.Culture = CultureInfo.CurrentCulture;
            this.dateTimePickerTime.Calendar.DaysFont = new Font("Verdana", 8F);
            this.dateTimePickerTime.Calendar.Dock = (DockStyle)resources.GetObject("dateTimePickerTime.Calendar.Dock");
            this.dateTimePickerTime.Calendar.ForeColor = SystemColors.ControlText;
            this.dateTimePickerTime.Calendar.GridLines = Syncfusion.Windows.Forms.Grid.GridBorderStyle.Solid;
            this.dateTimePickerTime.Calendar.HeaderEndColor = Color.FromArgb(223, 227, 231);
            this.dateTimePickerTime.Calendar.HeaderFont = new Font("Microsoft Sans Serif", 8.25F);
            this.dateTimePickerTime.Calendar.HeaderHeight = 20;
            this.dateTimePickerTime.Calendar.HeaderStartColor = Color.FromArgb(208, 212, 221);
            this.dateTimePickerTime.Calendar.HeadForeColor = SystemColors.ControlText;
            this.dateTimePickerTime.Calendar.HeadGradient = true;
            this.dateTimePickerTime.Calendar.Location = (Point)resources.GetObject("dateTimePickerTime.Calendar.Location");
            this.dateTimePickerTime.Calendar.Name = "monthCalendar";
            this.dateTimePickerTime.Calendar.Office2007Theme = Syncfusion.Windows.Forms.Office2007Theme.Default;
            this.dateTimePickerTime.Calendar.ScrollButtonSize = new Size(24, 24);
            this.dateTimePickerTime.Calendar.SelectedDates = new DateTime[0];
            this.dateTimePickerTime.Calendar.Size = (Size)resources.GetObject("dateTimePickerTime.Calendar.Size");
            this.dateTimePickerTime.Calendar.SizeToFit = true;
            this.dateTimePickerTime.Calendar.Style = Syncfusion.Windows.Forms.VisualStyle.Office2007;
            this.dateTimePickerTime.Calendar.TabIndex = (int)resources.GetObject("dateTimePickerTime.Calendar.TabIndex");
            this.dateTimePickerTime.Calendar.WeekFont = new Font("Verdana", 8F);
            this.dateTimePickerTime.Calendar.WeekInterior = new Syncfusion.Drawing.BrushInfo(Syncfusion.Drawing.GradientStyle.BackwardDiagonal, Color.PeachPuff, Color.AntiqueWhite);
            this.dateTimePickerTime.Calendar.NoneButton.Appearance = Syncfusion.Windows.Forms.ButtonAppearance.Office2007;
            this.dateTimePickerTime.Calendar.NoneButton.Location = (Point)resources.GetObject("dateTimePickerTime.Calendar.NoneButton.Location");
            this.dateTimePickerTime.Calendar.NoneButton.Office2007ColorScheme = Syncfusion.Windows.Forms.Office2007Theme.Default;
            this.dateTimePickerTime.Calendar.NoneButton.Size = (Size)resources.GetObject("dateTimePickerTime.Calendar.NoneButton.Size");
            this.dateTimePickerTime.Calendar.NoneButton.Text = resources.GetString("dateTimePickerTime.Calendar.NoneButton.Text");
            this.dateTimePickerTime.Calendar.NoneButton.UseVisualStyle = true;
            this.dateTimePickerTime.Calendar.TodayButton.Appearance = Syncfusion.Windows.Forms.ButtonAppearance.Office2007;
            this.dateTimePickerTime.Calendar.TodayButton.Location = (Point)resources.GetObject("dateTimePickerTime.Calendar.TodayButton.Location");
            this.dateTimePickerTime.Calendar.TodayButton.Office2007ColorScheme = Syncfusion.Windows.Forms.Office2007Theme.Default;
            this.dateTimePickerTime.Calendar.TodayButton.Size = (Size)resources.GetObject("dateTimePickerTime.Calendar.TodayButton.Size");
            this.dateTimePickerTime.Calendar.TodayButton.Text = resources.GetString("dateTimePickerTime.Calendar.TodayButton.Text");
            this.dateTimePickerTime.Calendar.TodayButton.UseVisualStyle = true;
            this.dateTimePickerTime.CalendarFont = null;
            this.dateTimePickerTime.CalendarTitleBackColor = Color.FromArgb(208, 212, 221);
            this.dateTimePickerTime.CalendarTitleForeColor = SystemColors.ControlText;
            this.dateTimePickerTime.CustomFormat = null;
            this.dateTimePickerTime.DropDownImage = null;
            this.dateTimePickerTime.Format = DateTimePickerFormat.Time;
            this.dateTimePickerTime.MinimumSize = new Size(70, 0);
            this.dateTimePickerTime.MinValue = new DateTime(0);
            this.dateTimePickerTime.Name = "dateTimePickerTime";
            this.dateTimePickerTime.Office2007Theme = Syncfusion.Windows.Forms.Office2007Theme.Default;
            this.dateTimePickerTime.ShowCheckBox = false;
            this.dateTimePickerTime.ShowDropButton = false;
            this.dateTimePickerTime.ShowUpDown = true;
            this.dateTimePickerTime.Style = Syncfusion.Windows.Forms.VisualStyle.Office2007;
            this.dateTimePickerTime.Value = new DateTime(2010, 3, 22, 14, 44, 6, 406);
            this.dateTimePickerTime.ValueChanged += new EventHandler(this.TimeValueChanged);
            // 
            // utcCheckBox
            // 
            this.utcCheckBox.AutoHeight = true;
            resources.ApplyResources(this.utcCheckBox, "utcCheckBox");
            this.utcCheckBox.Name = "utcCheckBox";
            this.utcCheckBox.Office2007ColorScheme = Syncfusion.Windows.Forms.Office2007Theme.Default;
            this.utcCheckBox.Style = Syncfusion.Windows.Forms.Tools.CheckBoxAdvStyle.Office2007;
            this.utcCheckBox.ThemesEnabled = false;
            // 
            // FullDateTimePicker
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = AutoScaleMode.Font;
            this.Controls.Add(this.tableLayoutPanelFullDateTime);
            this.Name = "FullDateTimePicker";
            this.Load += new EventHandler(this.OnFullDateTimePickerLoad);
            this.RightToLeftChanged += new EventHandler(this.OnFullDateTimePickerRightToLeftChanged);
            ((ISupportInitialize)this.dateTimePickerDate.Calendar).EndInit();
            ((ISupportInitialize)this.dateTimePickerDate).EndInit();
            this.tableLayoutPanelFullDateTime.ResumeLayout(false);
            this.tableLayoutPanelFullDateTime.PerformLayout();
            ((ISupportInitialize)this.dateTimePickerTime.Calendar).EndInit();
            ((ISupportInitialize)this.dateTimePickerTime).EndInit();
            ((ISupportInitialize)this.utcCheckBox).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();
        }
        #endregion

        #region Events
        /// <summary>Occurs when the user clicks the None button in the calendar control</summary>
        public event EventHandler NoneClicked;
        /// <summary>Occurs when the value is changed</summary>
        public event EventHandler ValueChanged;
        #endregion
    }
}
