namespace Mivotor.Chromeleon.CommonControls.ObjectProperties
{
    partial class DataVaultUnavailability
    {
        private System.ComponentModel.IContainer components = null;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(DataVaultUnavailability));
            this.m_LabelTimeZone = new System.Windows.Forms.Label();
            this.m_RadioAlwaysUp = new System.Windows.Forms.RadioButton();
            this.m_RadioDaily = new System.Windows.Forms.RadioButton();
            this.m_RadioSelectedDays = new System.Windows.Forms.RadioButton();
            this.m_CheckBoxMonday = new System.Windows.Forms.CheckBox();
            this.m_CheckBoxTuesday = new System.Windows.Forms.CheckBox();
            this.m_CheckBoxWednesday = new System.Windows.Forms.CheckBox();
            this.m_CheckBoxThursday = new System.Windows.Forms.CheckBox();
            this.m_CheckBoxFriday = new System.Windows.Forms.CheckBox();
            this.m_CheckBoxSaturday = new System.Windows.Forms.CheckBox();
            this.m_CheckBoxSunday = new System.Windows.Forms.CheckBox();
            this.m_LabelStart = new System.Windows.Forms.Label();
            this.m_DateTimePickerStart = new System.Windows.Forms.DateTimePicker();
            this.m_LabelEnd = new System.Windows.Forms.Label();
            this.m_DateTimePickerEnd = new System.Windows.Forms.DateTimePicker();
            this.m_LabelDuration = new System.Windows.Forms.Label();
            this.m_TextBoxDuration = new System.Windows.Forms.TextBox();
            this.m_LabelError = new System.Windows.Forms.Label();
            this.m_ToolTip = new System.Windows.Forms.ToolTip(this.components);
            this.SuspendLayout();
            // 
            // m_LabelTimeZone
            // 
            resources.ApplyResources(this.m_LabelTimeZone, "m_LabelTimeZone");
            this.m_LabelTimeZone.Name = "m_LabelTimeZone";
            // 
            // m_RadioAlwaysUp
            // 
            resources.ApplyResources(this.m_RadioAlwaysUp, "m_RadioAlwaysUp");
            this.m_RadioAlwaysUp.Name = "m_RadioAlwaysUp";
            this.m_RadioAlwaysUp.UseVisualStyleBackColor = true;
            this.m_RadioAlwaysUp.CheckedChanged += new System.EventHandler(this.OnModeChanged);
            // 
            // m_RadioDaily
            // 
            resources.ApplyResources(this.m_RadioDaily, "m_RadioDaily");
            this.m_RadioDaily.Name = "m_RadioDaily";
            this.m_RadioDaily.UseVisualStyleBackColor = true;
            this.m_RadioDaily.CheckedChanged += new System.EventHandler(this.OnModeChanged);
            // 
            // m_RadioSelectedDays
            // 
            resources.ApplyResources(this.m_RadioSelectedDays, "m_RadioSelectedDays");
            this.m_RadioSelectedDays.Name = "m_RadioSelectedDays";
            this.m_RadioSelectedDays.UseVisualStyleBackColor = true;
            this.m_RadioSelectedDays.CheckedChanged += new System.EventHandler(this.OnModeChanged);
            // 
            // m_CheckBoxMonday
            // 
            resources.ApplyResources(this.m_CheckBoxMonday, "m_CheckBoxMonday");
            this.m_CheckBoxMonday.Name = "m_CheckBoxMonday";
            this.m_CheckBoxMonday.UseVisualStyleBackColor = true;
            this.m_CheckBoxMonday.CheckedChanged += new System.EventHandler(this.OnDayChanged);
            // 
            // m_CheckBoxTuesday
            // 
            resources.ApplyResources(this.m_CheckBoxTuesday, "m_CheckBoxTuesday");
            this.m_CheckBoxTuesday.Name = "m_CheckBoxTuesday";
            this.m_CheckBoxTuesday.UseVisualStyleBackColor = true;
            this.m_CheckBoxTuesday.CheckedChanged += new System.EventHandler(this.OnDayChanged);
            // 
            // m_CheckBoxWednesday
            // 
            resources.ApplyResources(this.m_CheckBoxWednesday, "m_CheckBoxWednesday");
            this.m_CheckBoxWednesday.Name = "m_CheckBoxWednesday";
            this.m_CheckBoxWednesday.UseVisualStyleBackColor = true;
            this.m_CheckBoxWednesday.CheckedChanged += new System.EventHandler(this.OnDayChanged);
            // 
            // m_CheckBoxThursday
            // 
            resources.ApplyResources(this.m_CheckBoxThursday, "m_CheckBoxThursday");
            this.m_CheckBoxThursday.Name = "m_CheckBoxThursday";
            this.m_CheckBoxThursday.UseVisualStyleBackColor = true;
            this.m_CheckBoxThursday.CheckedChanged += new System.EventHandler(this.OnDayChanged);
            // 
            // m_CheckBoxFriday
            // 
            resources.ApplyResources(this.m_CheckBoxFriday, "m_CheckBoxFriday");
            this.m_CheckBoxFriday.Name = "m_CheckBoxFriday";
            this.m_CheckBoxFriday.UseVisualStyleBackColor = true;
            this.m_CheckBoxFriday.CheckedChanged += new System.EventHandler(this.OnDayChanged);
            // 
            // m_CheckBoxSaturday
            // 
            resources.ApplyResources(this.m_CheckBoxSaturday, "m_CheckBoxSaturday");
            this.m_CheckBoxSaturday.Name = "m_CheckBoxSaturday";
            this.m_CheckBoxSaturday.UseVisualStyleBackColor = true;
            this.m_CheckBoxSaturday.CheckedChanged += new System.EventHandler(this.OnDayChanged);
            // 
            // m_CheckBoxSunday
            // 
            resources.ApplyResources(this.m_CheckBoxSunday, "m_CheckBoxSunday");
            this.m_CheckBoxSunday.Name = "m_CheckBoxSunday";
            this.m_CheckBoxSunday.UseVisualStyleBackColor = true;
            this.m_CheckBoxSunday.CheckedChanged += new System.EventHandler(this.OnDayChanged);
            // 
            // m_LabelStart
            // 
            resources.ApplyResources(this.m_LabelStart, "m_LabelStart");
            this.m_LabelStart.Name = "m_LabelStart";
            // 
            // m_DateTimePickerStart
            // 
            resources.ApplyResources(this.m_DateTimePickerStart, "m_DateTimePickerStart");
            this.m_DateTimePickerStart.Name = "m_DateTimePickerStart";
            this.m_DateTimePickerStart.CustomFormat = "HH:mm";
            this.m_DateTimePickerStart.Format = System.Windows.Forms.DateTimePickerFormat.Custom;
            this.m_DateTimePickerStart.ShowUpDown = true;
            this.m_DateTimePickerStart.ValueChanged += new System.EventHandler(this.OnStartTimeChanged);
            // 
            // m_LabelEnd
            // 
            resources.ApplyResources(this.m_LabelEnd, "m_LabelEnd");
            this.m_LabelEnd.Name = "m_LabelEnd";
            // 
            // m_DateTimePickerEnd
            // 
            resources.ApplyResources(this.m_DateTimePickerEnd, "m_DateTimePickerEnd");
            this.m_DateTimePickerEnd.Name = "m_DateTimePickerEnd";
            this.m_DateTimePickerEnd.CustomFormat = "HH:mm";
            this.m_DateTimePickerEnd.Format = System.Windows.Forms.DateTimePickerFormat.Custom;
            this.m_DateTimePickerEnd.ShowUpDown = true;
            this.m_DateTimePickerEnd.ValueChanged += new System.EventHandler(this.OnEndTimeChanged);
            // 
            // m_LabelDuration
            // 
            resources.ApplyResources(this.m_LabelDuration, "m_LabelDuration");
            this.m_LabelDuration.Name = "m_LabelDuration";
            // 
            // m_TextBoxDuration
            // 
            resources.ApplyResources(this.m_TextBoxDuration, "m_TextBoxDuration");
            this.m_TextBoxDuration.Name = "m_TextBoxDuration";
            this.m_TextBoxDuration.Validating += new System.ComponentModel.CancelEventHandler(this.OnDurationValidating);
            // 
            // m_LabelError
            // 
            resources.ApplyResources(this.m_LabelError, "m_LabelError");
            this.m_LabelError.Name = "m_LabelError";
            this.m_LabelError.ForeColor = System.Drawing.Color.Red;
            // 
            // DataVaultUnavailability
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.m_LabelError);
            this.Controls.Add(this.m_TextBoxDuration);
            this.Controls.Add(this.m_LabelDuration);
            this.Controls.Add(this.m_DateTimePickerEnd);
            this.Controls.Add(this.m_LabelEnd);
            this.Controls.Add(this.m_DateTimePickerStart);
            this.Controls.Add(this.m_LabelStart);
            this.Controls.Add(this.m_CheckBoxSunday);
            this.Controls.Add(this.m_CheckBoxSaturday);
            this.Controls.Add(this.m_CheckBoxFriday);
            this.Controls.Add(this.m_CheckBoxThursday);
            this.Controls.Add(this.m_CheckBoxWednesday);
            this.Controls.Add(this.m_CheckBoxTuesday);
            this.Controls.Add(this.m_CheckBoxMonday);
            this.Controls.Add(this.m_RadioSelectedDays);
            this.Controls.Add(this.m_RadioDaily);
            this.Controls.Add(this.m_RadioAlwaysUp);
            this.Controls.Add(this.m_LabelTimeZone);
            this.Name = "DataVaultUnavailability";
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        private System.Windows.Forms.Label m_LabelTimeZone;
        private System.Windows.Forms.RadioButton m_RadioAlwaysUp;
        private System.Windows.Forms.RadioButton m_RadioDaily;
        private System.Windows.Forms.RadioButton m_RadioSelectedDays;
        private System.Windows.Forms.CheckBox m_CheckBoxMonday;
        private System.Windows.Forms.CheckBox m_CheckBoxTuesday;
        private System.Windows.Forms.CheckBox m_CheckBoxWednesday;
        private System.Windows.Forms.CheckBox m_CheckBoxThursday;
        private System.Windows.Forms.CheckBox m_CheckBoxFriday;
        private System.Windows.Forms.CheckBox m_CheckBoxSaturday;
        private System.Windows.Forms.CheckBox m_CheckBoxSunday;
        private System.Windows.Forms.Label m_LabelStart;
        private System.Windows.Forms.DateTimePicker m_DateTimePickerStart;
        private System.Windows.Forms.Label m_LabelEnd;
        private System.Windows.Forms.DateTimePicker m_DateTimePickerEnd;
        private System.Windows.Forms.Label m_LabelDuration;
        private System.Windows.Forms.TextBox m_TextBoxDuration;
        private System.Windows.Forms.Label m_LabelError;
        private System.Windows.Forms.ToolTip m_ToolTip;
    }
}
