/*
 * Edits the data source object and the time restriction of a data audit trail report table.
 * DoLoadDataToControls pushes a properties object into the object-type combo and into the time
 * controls: the radio buttons, the count and unit inputs, and the date pickers. User edits flow
 * back through Commands: a new data source is sent at once, while time changes wait on a
 * restartable 500 ms timer. Handlers do nothing while Initializing is set or ChangeCommandTarget
 * is null. The last object-type entry is shown only in interactive mode; UpdateInteractiveMode
 * adds or removes it using the item count captured in the constructor.
 */
using Mivotor.Chromeleon.Common;
using Mivotor.Chromeleon.Common.UserManagement.Data;
using Mivotor.Common.LogicUtil.Commands;
using System;


namespace Mivotor.Chromeleon.UserInterface.VisualComponents.ReportView.Tables.DataAuditTrail
{
    /// <summary>
    /// Summary description for PropertiesObject.
    /// </summary>
    internal class PropertiesObject : PropertiesControl
    {
        /// <summary>
        /// Set on the first load with non-null properties, after the controls of the time modes not
        /// selected have been given defaults; later loads then leave those controls as the user
        /// left them.
        /// </summary>
        private bool m_UnrelatedControlsInitialized;

        /// <summary>
        /// Captured once from the designer list so that UpdateInteractiveMode can remove the last
        /// entry and later re-append it with the same text.
        /// </summary>
        private string m_InteractiveModeViewSettingsDisplayName;
        private int m_InteractiveModeViewSettingsObjectCount;

        /// <summary>
        /// Constructor
        /// </summary>
        public PropertiesObject()
            : base()
        {
            InitializeComponent();

            // Must be read right after InitializeComponent, before any removal: the designer adds
            // seven entries, so the count is 7 and the name is the text at index 6, which maps to
            // CurrentViewSettings.
            m_InteractiveModeViewSettingsObjectCount = comboBoxObjectType.Items.Count;
            m_InteractiveModeViewSettingsDisplayName = comboBoxObjectType.Items[m_InteractiveModeViewSettingsObjectCount - 1].ToString();
        }

        /// <summary>
        /// Checks if the commands are in the interactive mode.
        /// </summary>
        public bool InteractiveMode
        {
            // With no ChangeCommandTarget this returns true without touching Commands; otherwise
            // it defers to Commands.InteractiveMode.
            get
            {
                // NOTE: By default, whatever that means, interactive mode is on.
                if (null == ChangeCommandTarget)
                {
                    return true;
                }

                return Commands.InteractiveMode;
            } // get
        } // InteractiveMode

        /// <summary>
        /// Constructs a TimeRange object for the recent time range settings.
        /// If the settings in the GUI are incorrect or not complete, it takes reasonalbe default values.
        /// </summary>
        private TimeRange CurrentRecentTimeRange
        {
            get
            {
                TimeRangeType type;
                // Indices 0 to 3 map to Hour, Day, Week and Month, the inverse of
                // LoadRecentTimeRangeDataToControls; no selection (-1) or any other index falls
                // back to Hour.
                switch (comboBoxTimeRecent.SelectedIndex)
                {
                    case 0:
                        type = TimeRangeType.Hour;
                        break;
                    case 1:
                        type = TimeRangeType.Day;
                        break;
                    case 2:
                        type = TimeRangeType.Week;
                        break;
                    case 3:
                        type = TimeRangeType.Month;
                        break;
                    default:
                        type = TimeRangeType.Hour;
                        break;
                }

                int count = (int)numericUpDownTimeRecent.Value;
                // The cast truncates the decimal value, and the clamp keeps the count at 1 or
                // more. For example, a value of 0 gives 1, so the range is 1 Hour.
                if (count < 1)
                {
                    count = 1;
                }

                TimeRange range = new TimeRange(count, type);

                return range;
            }
        }

        /// <summary>
        /// Loads the first main settings.
        /// </summary>
        internal override void DoLoadDataToControls(DataAuditTrailReportTableProperties props)
        {
            // Both helpers accept null properties: object loading clears the combo selection and
            // time loading only refreshes the enabled state.
            base.DoLoadDataToControls(props);

            LoadObjectDataToControls(props);
            LoadTimeDataToControls(props);
        }

        /// <summary>
        /// Loads the object data.
        /// </summary>
        private void LoadObjectDataToControls(DataAuditTrailReportTableProperties props)
        {
            if (null == props)
            {
                // On null the selection is cleared and the interactive entry is neither added nor
                // removed.
                comboBoxObjectType.SelectedIndex = -1;
                return;
            }

            // The list is adjusted before the index is set, so index 6 is valid whenever
            // interactive mode is on.
            UpdateInteractiveMode();
            // Without interactive mode the view-settings entry is gone; its index then clears the
            // selection.
            int index = SourceTypeToComboIndex(props.SourceType);
            // An unknown source type gives -1 from SourceTypeToComboIndex, which also passes
            // through and clears the selection.
            comboBoxObjectType.SelectedIndex = index < comboBoxObjectType.Items.Count ? index : -1;
        }

        /// <summary>
        /// Helper.
        /// </summary>
        private static DataAuditTrailReportTableProperties.DataSourceType ComboIndexToSourceType(int index)
        {
            // Inverse of SourceTypeToComboIndex for indices 0 to 6; any other index yields
            // CurrentSequence.
            int counter = index;
            switch (counter)
            {
                case 0:
                    return DataAuditTrailReportTableProperties.DataSourceType.CurrentSequence;
                case 1:
                    return DataAuditTrailReportTableProperties.DataSourceType.CurrentInjection;
                case 2:
                    return DataAuditTrailReportTableProperties.DataSourceType.CurrentChromatogram;
                case 3:
                    return DataAuditTrailReportTableProperties.DataSourceType.CurrentProcessingMethod;
                case 4:
                    return DataAuditTrailReportTableProperties.DataSourceType.CurrentInstrumentMethod;
                case 5:
                    return DataAuditTrailReportTableProperties.DataSourceType.CurrentReportTemplate;
                case 6:
                    return DataAuditTrailReportTableProperties.DataSourceType.CurrentViewSettings;
                default:
                    return DataAuditTrailReportTableProperties.DataSourceType.CurrentSequence;
            }
        }

        /// <summary>
        /// Helper.
        /// </summary>
        private static int SourceTypeToComboIndex(DataAuditTrailReportTableProperties.DataSourceType dataSourceType)
        {
            // Any type outside the seven listed maps to -1, which LoadObjectDataToControls turns
            // into no selection.
            DataAuditTrailReportTableProperties.DataSourceType counter = dataSourceType;
            switch (counter)
            {
                case DataAuditTrailReportTableProperties.DataSourceType.CurrentSequence:
                    return 0;
                case DataAuditTrailReportTableProperties.DataSourceType.CurrentInjection:
                    return 1;
                case DataAuditTrailReportTableProperties.DataSourceType.CurrentChromatogram:
                    return 2;
                case DataAuditTrailReportTableProperties.DataSourceType.CurrentProcessingMethod:
                    return 3;
                case DataAuditTrailReportTableProperties.DataSourceType.CurrentInstrumentMethod:
                    return 4;
                case DataAuditTrailReportTableProperties.DataSourceType.CurrentReportTemplate:
                    return 5;
                case DataAuditTrailReportTableProperties.DataSourceType.CurrentViewSettings:
                    return 6;
                default:
                    return -1;
            }
        }

        /// <summary>
        /// Mainly sets the related widget data according to properties.
        /// </summary>
        /// <param name="props">new data</param>
        private void LoadTimeDataToControls(DataAuditTrailReportTableProperties props)
        {
            if (null == props)
            {
                // No radio button is changed here, so the enabled state follows whatever is
                // already checked.
                EnableDisableTimeRestrictionControls();
                return;
            }

            // The modes are tested in a fixed order (unlimited, then fixed, else recent), so a
            // properties object reporting both unlimited and fixed is shown as unlimited. Each
            // branch loads values only for its own mode.
            if (props.IsUnlimitedTimeRange)
            {
                radioButtonTimeAll.Checked = true;
                radioButtonTimeRecent.Checked = false;
                radioButtonTimeFix.Checked = false;

                // On the first load, both unselected modes get defaults so switching to them later
                // shows sensible values instead of designer values.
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

            // Needed because the radio handlers return early while Initializing, so they cannot
            // refresh the enabled state themselves.
            EnableDisableTimeRestrictionControls();
        }

        private void LoadRecentTimeRangeDataToControls(DataAuditTrailReportTableProperties props)
        {
            int typeSelection = 0;
            // An unknown type gives -1, which leaves the unit combo empty; CurrentRecentTimeRange
            // then reads it back as Hour.
            switch (props.RecentTimeRange.Type)
            {
                case TimeRangeType.Hour:
                    typeSelection = 0;
                    break;
                case TimeRangeType.Day:
                    typeSelection = 1;
                    break;
                case TimeRangeType.Week:
                    typeSelection = 2;
                    break;
                case TimeRangeType.Month:
                    typeSelection = 3;
                    break;
                default:
                    typeSelection = -1;
                    break;
            }
            comboBoxTimeRecent.SelectedIndex = typeSelection;

            decimal count = props.RecentTimeRange.Count;
            // Setting NumericUpDown.Value outside Minimum..Maximum throws, so the count is clamped
            // into the designer range of 1 to 1000. For example, 0 becomes 1 and 5000 becomes
            // 1000.
            if (count < numericUpDownTimeRecent.Minimum)
            {
                count = numericUpDownTimeRecent.Minimum;
            }
            if (count > numericUpDownTimeRecent.Maximum)
            {
                count = numericUpDownTimeRecent.Maximum;
            }
            numericUpDownTimeRecent.Value = count;
        }

        private void LoadFixedTimeRangeDataToControls(DataAuditTrailReportTableProperties props)
        {
            dateTimePickerFrom.Value = props.TimeFrom;
            dateTimePickerTo.Value = props.TimeTo;
        }

        /// <summary>
        /// The time range is set to be the last seven days in the first case.
        /// That may be the nicest default.
        /// </summary>
        private void FirstInitializationOfFixedTimeRangeControls()
        {
            DateTime endTime = DateTime.Now;
            // From is exactly 7 × 24 hours before To, keeping the current time of day on both
            // ends.
            DateTime startTime = endTime - new TimeSpan(7, 0, 0, 0);

            dateTimePickerFrom.Value = startTime;
            dateTimePickerTo.Value = endTime;
        }

        private void FirstInitializationOfRecentTimeRangeControls()
        {
            // With index 0 meaning Hour in CurrentRecentTimeRange, this default is seven hours.
            numericUpDownTimeRecent.Value = 7;
            comboBoxTimeRecent.SelectedIndex = 0;
        }

        /// <summary>
        /// GUI handling stuff
        /// </summary>
        private void EnableDisableTimeRestrictionControls()
        {
            // Only the inputs of the checked mode are enabled; with "all" checked, all four inputs
            // are disabled.
            bool recentRangeEnabled = radioButtonTimeRecent.Checked;
            numericUpDownTimeRecent.Enabled = recentRangeEnabled;
            comboBoxTimeRecent.Enabled = recentRangeEnabled;

            bool fixedRangeEnabled = radioButtonTimeFix.Checked;
            dateTimePickerFrom.Enabled = fixedRangeEnabled;
            dateTimePickerTo.Enabled = fixedRangeEnabled;
        }

        private void UpdateTimePropertiesFromControls()
        {
            // Reads the radio state at tick time. If no button is checked, no command is sent.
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
                Commands.SetTimeRestrictionsTo(dateTimePickerFrom.Value, dateTimePickerTo.Value);
            }
        }

        private void CallDelayedUpdate()
        {
            // Stop followed by Start restarts the 500 ms interval, so a burst of edits yields one
            // Tick, 500 ms after the last edit.
            timerDelayedChange.Stop();
            timerDelayedChange.Start();
        }

        #region Command Event Handling
        protected override void OnStatusChanged(StatusChangedEventArgs e)
        {
            base.OnStatusChanged(e);
        }
        #endregion

        private void UpdateInteractiveMode()
        {
            if (InteractiveMode)
            {
                // The entry is present when the count equals the captured count and absent when it
                // is below it, so repeated calls in the same mode change nothing.
                if (comboBoxObjectType.Items.Count == m_InteractiveModeViewSettingsObjectCount)
                {
                    // Already contains InteractiveMode item
                    return;
                }

                // Add appends at the end, which puts the entry back at index 6 because only that
                // entry is ever removed.
                comboBoxObjectType.Items.Add(m_InteractiveModeViewSettingsDisplayName);
            }
            else
            {
                if (comboBoxObjectType.Items.Count < m_InteractiveModeViewSettingsObjectCount)
                {
                    // Already removed InteractiveMode item
                    return;
                }

                // Removes index count - 1, which is 6 with the designer list.
                comboBoxObjectType.Items.RemoveAt(m_InteractiveModeViewSettingsObjectCount - 1);
            }
        }
        
        #region Control Event Handling
        private void comboBoxObjectType_SelectedIndexChanged(object sender, EventArgs e)
        {
            // Loading sets SelectedIndex programmatically, and this guard keeps that from issuing
            // a data source command.
            if (Initializing)
            {
                return;
            }
            if (null == ChangeCommandTarget)
            {
                return;
            }

            int index = comboBoxObjectType.SelectedIndex;
            if (index < 0)
            {
                return;
            }

            // The data source change is sent at once, without going through the delay timer.
            Commands.ChangeDataSourceTo(ComboIndexToSourceType(index));
        }

        private void timerDelayedChange_Tick(object sender, EventArgs e)
        {
            // Stopping on the first tick makes each CallDelayedUpdate produce at most one update.
            timerDelayedChange.Stop();

            // Checked again because initialization or the target may have changed during the
            // delay.
            if (Initializing || null == ChangeCommandTarget)
            {
                return;
            }

            UpdateTimePropertiesFromControls();
        }

        /// <summary>
        /// CheckedChanged fires on uncheck as well as check. Selecting the fixed option, which has
        /// no handler of its own, therefore still reaches this handler or the recent one when it
        /// unchecks them.
        /// </summary>
        private void radioButtonTimeAll_CheckedChanged(object sender, EventArgs e)
        {
            if (Initializing || null == ChangeCommandTarget)
            {
                return;
            }

            // The enabled state updates at once, while the command waits for the timer.
            EnableDisableTimeRestrictionControls();
            CallDelayedUpdate();
        }

        private void radioButtonTimeRecent_CheckedChanged(object sender, EventArgs e)
        {
            if (Initializing || null == ChangeCommandTarget)
            {
                return;
            }

            EnableDisableTimeRestrictionControls();
            CallDelayedUpdate();
        }

        private void numericUpDownTimeRecent_ValueChanged(object sender, EventArgs e)
        {
            if (Initializing || null == ChangeCommandTarget)
            {
                return;
            }

            // Typing or spinning the count only restarts the timer, so intermediate values are not
            // sent.
            CallDelayedUpdate();
        }

        private void comboBoxTimeRecent_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (Initializing || null == ChangeCommandTarget)
            {
                return;
            }

            CallDelayedUpdate();
        }


        private void dateTimePickerFrom_ValueChanged(object sender, EventArgs e)
        {
            if (Initializing || null == ChangeCommandTarget)
            {
                return;
            }

            // Guarantee that "From" is before or equal to "To".

            DateTime from = dateTimePickerFrom.Value;
            DateTime to = dateTimePickerTo.Value;

            // When From is moved past To, To is pulled up to From. Setting To raises
            // dateTimePickerTo_ValueChanged, which then finds them equal and only restarts the
            // timer.
            if (from > to)
            {
                dateTimePickerTo.Value = from;
            }

            CallDelayedUpdate();
        }

        private void dateTimePickerTo_ValueChanged(object sender, EventArgs e)
        {
            if (Initializing || null == ChangeCommandTarget)
            {
                return;
            }

            // Guarantee that "From" is before or equal to "To".

            DateTime from = dateTimePickerFrom.Value;
            DateTime to = dateTimePickerTo.Value;

            // Mirror of the From handler: a To earlier than From pulls From down to To.
            if (from > to)
            {
                dateTimePickerFrom.Value = to;
            }

            CallDelayedUpdate();
        }
        #endregion

        #region Windows Form Designer generated code
        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            // components owns timerDelayedChange, so disposing it also disposes the timer.
            if (disposing)
            {
                if (components != null)
                {
                    components.Dispose();
                }
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components;

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(PropertiesObject));
            this.label1 = new System.Windows.Forms.Label();
            this.panel1 = new System.Windows.Forms.Panel();
            this.separatorLine1 = new Mivotor.Common.Controls.SeparatorLine();
            this.comboBoxObjectType = new System.Windows.Forms.ComboBox();
            this.label4 = new System.Windows.Forms.Label();
            this.panel2 = new System.Windows.Forms.Panel();
            this.separatorLine2 = new Mivotor.Common.Controls.SeparatorLine();
            this.dateTimePickerTo = new System.Windows.Forms.DateTimePicker();
            this.radioButtonTimeAll = new System.Windows.Forms.RadioButton();
            this.dateTimePickerFrom = new System.Windows.Forms.DateTimePicker();
            this.radioButtonTimeRecent = new System.Windows.Forms.RadioButton();
            this.label3 = new System.Windows.Forms.Label();
            this.numericUpDownTimeRecent = new System.Windows.Forms.NumericUpDown();
            this.radioButtonTimeFix = new System.Windows.Forms.RadioButton();
            this.comboBoxTimeRecent = new System.Windows.Forms.ComboBox();
            this.timerDelayedChange = new System.Windows.Forms.Timer(this.components);
            this.panel1.SuspendLayout();
            this.panel2.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.numericUpDownTimeRecent)).BeginInit();
            this.SuspendLayout();
            // 
            // label1
            // 
            resources.ApplyResources(this.label1, "label1");
            this.label1.Name = "label1";
            // 
            // panel1
            // 
            resources.ApplyResources(this.panel1, "panel1");
            this.panel1.Controls.Add(this.separatorLine1);
            this.panel1.Controls.Add(this.comboBoxObjectType);
            this.panel1.Controls.Add(this.label1);
            this.panel1.Name = "panel1";
            // 
            // separatorLine1
            // 
            resources.ApplyResources(this.separatorLine1, "separatorLine1");
            this.separatorLine1.BackColor = System.Drawing.Color.Transparent;
            this.separatorLine1.Image = null;
            this.separatorLine1.LineColor = System.Drawing.Color.LightGray;
            this.separatorLine1.Name = "separatorLine1";
            this.separatorLine1.TabStop = false;
            // 
            // comboBoxObjectType
            // 
            resources.ApplyResources(this.comboBoxObjectType, "comboBoxObjectType");
            this.comboBoxObjectType.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.comboBoxObjectType.FormattingEnabled = true;
            this.comboBoxObjectType.Items.AddRange(new object[] {
            resources.GetString("comboBoxObjectType.Items"),
            resources.GetString("comboBoxObjectType.Items1"),
            resources.GetString("comboBoxObjectType.Items2"),
            resources.GetString("comboBoxObjectType.Items3"),
            resources.GetString("comboBoxObjectType.Items4"),
            resources.GetString("comboBoxObjectType.Items5"),
            resources.GetString("comboBoxObjectType.Items6")});
            this.comboBoxObjectType.Name = "comboBoxObjectType";
            this.comboBoxObjectType.SelectedIndexChanged += new System.EventHandler(this.comboBoxObjectType_SelectedIndexChanged);
            // 
            // label4
            // 
            resources.ApplyResources(this.label4, "label4");
            this.label4.Name = "label4";
            // 
            // panel2
            // 
            resources.ApplyResources(this.panel2, "panel2");
            this.panel2.Controls.Add(this.separatorLine2);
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
            // separatorLine2
            // 
            resources.ApplyResources(this.separatorLine2, "separatorLine2");
            this.separatorLine2.BackColor = System.Drawing.Color.Transparent;
            this.separatorLine2.Image = null;
            this.separatorLine2.LineColor = System.Drawing.Color.LightGray;
            this.separatorLine2.Name = "separatorLine2";
            this.separatorLine2.TabStop = false;
            // 
            // dateTimePickerTo
            // 
            this.dateTimePickerTo.Format = System.Windows.Forms.DateTimePickerFormat.Short;
            resources.ApplyResources(this.dateTimePickerTo, "dateTimePickerTo");
            this.dateTimePickerTo.Name = "dateTimePickerTo";
            this.dateTimePickerTo.ValueChanged += new System.EventHandler(this.dateTimePickerTo_ValueChanged);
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
            // PropertiesObject
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.panel2);
            this.Controls.Add(this.label4);
            this.Controls.Add(this.panel1);
            this.Name = "PropertiesObject";
            this.panel1.ResumeLayout(false);
            this.panel1.PerformLayout();
            this.panel2.ResumeLayout(false);
            this.panel2.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.numericUpDownTimeRecent)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();

        }
        #endregion
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.Panel panel1;
        private System.Windows.Forms.Label label4;
        private System.Windows.Forms.ComboBox comboBoxObjectType;
        private System.Windows.Forms.Panel panel2;
        private System.Windows.Forms.DateTimePicker dateTimePickerTo;
        private System.Windows.Forms.RadioButton radioButtonTimeAll;
        private System.Windows.Forms.DateTimePicker dateTimePickerFrom;
        private System.Windows.Forms.RadioButton radioButtonTimeRecent;
        private System.Windows.Forms.Label label3;
        private System.Windows.Forms.NumericUpDown numericUpDownTimeRecent;
        private System.Windows.Forms.RadioButton radioButtonTimeFix;
        private System.Windows.Forms.ComboBox comboBoxTimeRecent;
        /// <summary>
        /// Created in components with a 500 ms interval; CallDelayedUpdate restarts it and its Tick
        /// pushes the time settings.
        /// </summary>
        private System.Windows.Forms.Timer timerDelayedChange;
        private Mivotor.Common.Controls.SeparatorLine separatorLine1;
        private Mivotor.Common.Controls.SeparatorLine separatorLine2;
    }
}
