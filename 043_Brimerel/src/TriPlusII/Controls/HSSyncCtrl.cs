/*
 * A Windows Forms control that edits one TriPlusIIMethodData's standby and synchronisation
 * settings: the syringe and agitator readiness-wait flags, standby syringe flush, the agitator and
 * syringe standby temperatures with their flags, the start-sync mode and the anticipated end
 * incubation time. The constructor builds the layout, turns on scrolling and fills the choice
 * lists. SetData copies a data object into the controls, GetData copies the controls back, and
 * IsModified compares the two. Each of these logs any exception through LogUtility instead of
 * passing it to the caller.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using Brimerel.TriPlusII.DataObjects;
using Brimerel.TriPlusII.Utilities;

namespace Brimerel.TriPlusII.Controls
{
    /// <summary>
    /// Overrides GetData, SetData, IsModified and SetupUI from MethodBaseCtrl, so the method editor
    /// can drive it through that base type.
    /// </summary>
    public class HSSyncCtrl : MethodBaseCtrl
    {
        IContainer components = null;

        private TableLayoutPanel tableLayoutPanel1;
        private TableLayoutPanel tableLayoutPanel2;
        internal GroupBox _FrameHS_10;
        internal CheckBox chkAgitatorWaitForReadinessFlag;
        internal CheckBox chkSyringeWaitForReadinessFlag;
        internal GroupBox _FrameHS_11;
        internal ComboBox cbo_HSStartSync;
        internal Label _lbl_Title_40;
        internal GroupBox _FrameHS_12;
        internal ComboBox cboStBySyringeFlush;
        internal Label _Label_24;
        internal GroupBox _FrameHS_13;
        internal AutoCompleteComboBox cboAnticipatedEndIncubationTime;
        internal Label _Label_25;
        private Label label2;
        private Label label1;
        internal GroupBox _FrameHS_3;
        internal CheckBox chkSyringeStandbyTempFlag;
        private Label label4;
        internal AutoCompleteComboBox cboSyringeStandbyTemp;
        internal CheckBox chkAgitatorStandbyTempFlag;
        private Label label3;
        internal AutoCompleteComboBox cboAgitatorStandbyTemp;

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
        /// Frames sit in a grid in tableLayoutPanel2: readiness at (0,0), start sync at (1,0),
        /// flush at (0,1), incubation at (1,1) and standby temperatures in row 2. Text, size and
        /// position come from the resource file.
        /// </summary>
        private void InitializeComponent()
        {
            ComponentResourceManager resources = new ComponentResourceManager(typeof(HSSyncCtrl));
            this.tableLayoutPanel1 = new TableLayoutPanel();
            this.tableLayoutPanel2 = new TableLayoutPanel();
            this._FrameHS_3 = new GroupBox();
            this.chkSyringeStandbyTempFlag = new CheckBox();
            this.label4 = new Label();
            this.cboSyringeStandbyTemp = new AutoCompleteComboBox();
            this.chkAgitatorStandbyTempFlag = new CheckBox();
            this.label3 = new Label();
            this.cboAgitatorStandbyTemp = new AutoCompleteComboBox();
            this._FrameHS_10 = new GroupBox();
            this.label2 = new Label();
            this.label1 = new Label();
            this.chkAgitatorWaitForReadinessFlag = new CheckBox();
            this.chkSyringeWaitForReadinessFlag = new CheckBox();
            this._FrameHS_11 = new GroupBox();
            this.cbo_HSStartSync = new ComboBox();
            this._lbl_Title_40 = new Label();
            this._FrameHS_12 = new GroupBox();
            this.cboStBySyringeFlush = new ComboBox();
            this._Label_24 = new Label();
            this._FrameHS_13 = new GroupBox();
            this.cboAnticipatedEndIncubationTime = new AutoCompleteComboBox();
            this._Label_25 = new Label();
            this.tableLayoutPanel1.SuspendLayout();
            this.tableLayoutPanel2.SuspendLayout();
            this._FrameHS_3.SuspendLayout();
            this._FrameHS_10.SuspendLayout();
            this._FrameHS_11.SuspendLayout();
            this._FrameHS_12.SuspendLayout();
            this._FrameHS_13.SuspendLayout();
            this.SuspendLayout();
            // 
            // tableLayoutPanel1
            // 
            resources.ApplyResources(this.tableLayoutPanel1, "tableLayoutPanel1");
            this.tableLayoutPanel1.Controls.Add(this.tableLayoutPanel2, 0, 0);
            this.tableLayoutPanel1.Name = "tableLayoutPanel1";
            // 
            // tableLayoutPanel2
            // 
            resources.ApplyResources(this.tableLayoutPanel2, "tableLayoutPanel2");
            this.tableLayoutPanel2.Controls.Add(this._FrameHS_3, 0, 2);
            this.tableLayoutPanel2.Controls.Add(this._FrameHS_10, 0, 0);
            this.tableLayoutPanel2.Controls.Add(this._FrameHS_11, 1, 0);
            this.tableLayoutPanel2.Controls.Add(this._FrameHS_12, 0, 1);
            this.tableLayoutPanel2.Controls.Add(this._FrameHS_13, 1, 1);
            this.tableLayoutPanel2.Name = "tableLayoutPanel2";
            // 
            // _FrameHS_3
            // 
            this._FrameHS_3.BackColor = SystemColors.Control;
            this._FrameHS_3.Controls.Add(this.chkSyringeStandbyTempFlag);
            this._FrameHS_3.Controls.Add(this.label4);
            this._FrameHS_3.Controls.Add(this.cboSyringeStandbyTemp);
            this._FrameHS_3.Controls.Add(this.chkAgitatorStandbyTempFlag);
            this._FrameHS_3.Controls.Add(this.label3);
            this._FrameHS_3.Controls.Add(this.cboAgitatorStandbyTemp);
            resources.ApplyResources(this._FrameHS_3, "_FrameHS_3");
            this._FrameHS_3.ForeColor = SystemColors.ControlText;
            this._FrameHS_3.Name = "_FrameHS_3";
            this._FrameHS_3.TabStop = false;
            // 
            // chkSyringeStandbyTempFlag
            // 
            resources.ApplyResources(this.chkSyringeStandbyTempFlag, "chkSyringeStandbyTempFlag");
            this.chkSyringeStandbyTempFlag.BackColor = SystemColors.Control;
            this.chkSyringeStandbyTempFlag.Cursor = Cursors.Default;
            this.chkSyringeStandbyTempFlag.ForeColor = SystemColors.ControlText;
            this.chkSyringeStandbyTempFlag.Name = "chkSyringeStandbyTempFlag";
            this.chkSyringeStandbyTempFlag.UseVisualStyleBackColor = false;
            // 
            // label4
            // 
            resources.ApplyResources(this.label4, "label4");
            this.label4.Name = "label4";
            // 
            // cboSyringeStandbyTemp
            // 
            resources.ApplyResources(this.cboSyringeStandbyTemp, "cboSyringeStandbyTemp");
            this.cboSyringeStandbyTemp.BackColor = SystemColors.Window;
            this.cboSyringeStandbyTemp.Cursor = Cursors.Default;
            this.cboSyringeStandbyTemp.ForeColor = SystemColors.WindowText;
            this.cboSyringeStandbyTemp.Name = "cboSyringeStandbyTemp";
            // 
            // chkAgitatorStandbyTempFlag
            // 
            resources.ApplyResources(this.chkAgitatorStandbyTempFlag, "chkAgitatorStandbyTempFlag");
            this.chkAgitatorStandbyTempFlag.BackColor = SystemColors.Control;
            this.chkAgitatorStandbyTempFlag.Cursor = Cursors.Default;
            this.chkAgitatorStandbyTempFlag.ForeColor = SystemColors.ControlText;
            this.chkAgitatorStandbyTempFlag.Name = "chkAgitatorStandbyTempFlag";
            this.chkAgitatorStandbyTempFlag.UseVisualStyleBackColor = false;
            // 
            // label3
            // 
            resources.ApplyResources(this.label3, "label3");
            this.label3.Name = "label3";
            // 
            // cboAgitatorStandbyTemp
            // 
            resources.ApplyResources(this.cboAgitatorStandbyTemp, "cboAgitatorStandbyTemp");
            this.cboAgitatorStandbyTemp.BackColor = SystemColors.Window;
            this.cboAgitatorStandbyTemp.Cursor = Cursors.Default;
            this.cboAgitatorStandbyTemp.ForeColor = SystemColors.WindowText;
            this.cboAgitatorStandbyTemp.Name = "cboAgitatorStandbyTemp";
            // 
            // _FrameHS_10
            // 
            this._FrameHS_10.BackColor = SystemColors.Control;
            this._FrameHS_10.Controls.Add(this.label2);
            this._FrameHS_10.Controls.Add(this.label1);
            this._FrameHS_10.Controls.Add(this.chkAgitatorWaitForReadinessFlag);
            this._FrameHS_10.Controls.Add(this.chkSyringeWaitForReadinessFlag);
            resources.ApplyResources(this._FrameHS_10, "_FrameHS_10");
            this._FrameHS_10.ForeColor = SystemColors.ControlText;
            this._FrameHS_10.Name = "_FrameHS_10";
            this._FrameHS_10.TabStop = false;
            // 
            // label2
            // 
            resources.ApplyResources(this.label2, "label2");
            this.label2.Name = "label2";
            // 
            // label1
            // 
            resources.ApplyResources(this.label1, "label1");
            this.label1.Name = "label1";
            // 
            // chkAgitatorWaitForReadinessFlag
            // 
            resources.ApplyResources(this.chkAgitatorWaitForReadinessFlag, "chkAgitatorWaitForReadinessFlag");
            this.chkAgitatorWaitForReadinessFlag.BackColor = SystemColors.Control;
            this.chkAgitatorWaitForReadinessFlag.Cursor = Cursors.Default;
            this.chkAgitatorWaitForReadinessFlag.ForeColor = SystemColors.ControlText;
            this.chkAgitatorWaitForReadinessFlag.Name = "chkAgitatorWaitForReadinessFlag";
            this.chkAgitatorWaitForReadinessFlag.UseVisualStyleBackColor = false;
            // 
            // chkSyringeWaitForReadinessFlag
            // 
            resources.ApplyResources(this.chkSyringeWaitForReadinessFlag, "chkSyringeWaitForReadinessFlag");
            this.chkSyringeWaitForReadinessFlag.BackColor = SystemColors.Control;
            this.chkSyringeWaitForReadinessFlag.Cursor = Cursors.Default;
            this.chkSyringeWaitForReadinessFlag.ForeColor = SystemColors.ControlText;
            this.chkSyringeWaitForReadinessFlag.Name = "chkSyringeWaitForReadinessFlag";
            this.chkSyringeWaitForReadinessFlag.UseVisualStyleBackColor = false;
            // 
            // _FrameHS_11
            // 
            this._FrameHS_11.BackColor = SystemColors.Control;
            this._FrameHS_11.Controls.Add(this.cbo_HSStartSync);
            this._FrameHS_11.Controls.Add(this._lbl_Title_40);
            resources.ApplyResources(this._FrameHS_11, "_FrameHS_11");
            this._FrameHS_11.ForeColor = SystemColors.ControlText;
            this._FrameHS_11.Name = "_FrameHS_11";
            this._FrameHS_11.TabStop = false;
            // 
            // cbo_HSStartSync
            // 
            resources.ApplyResources(this.cbo_HSStartSync, "cbo_HSStartSync");
            this.cbo_HSStartSync.BackColor = SystemColors.Window;
            this.cbo_HSStartSync.Cursor = Cursors.Default;
            this.cbo_HSStartSync.DropDownStyle = ComboBoxStyle.DropDownList;
            this.cbo_HSStartSync.ForeColor = SystemColors.WindowText;
            this.cbo_HSStartSync.Items.AddRange(new object[] {
                resources.GetString("cbo_HSStartSync.Items"),
                resources.GetString("cbo_HSStartSync.Items1")});
            this.cbo_HSStartSync.Name = "cbo_HSStartSync";
            // 
            // _lbl_Title_40
            // 
            this._lbl_Title_40.BackColor = SystemColors.Control;
            this._lbl_Title_40.Cursor = Cursors.Default;
            resources.ApplyResources(this._lbl_Title_40, "_lbl_Title_40");
            this._lbl_Title_40.ForeColor = Color.Black;
            this._lbl_Title_40.Name = "_lbl_Title_40";
            // 
            // _FrameHS_12
            // 
            this._FrameHS_12.BackColor = SystemColors.Control;
            this._FrameHS_12.Controls.Add(this.cboStBySyringeFlush);
            this._FrameHS_12.Controls.Add(this._Label_24);
            resources.ApplyResources(this._FrameHS_12, "_FrameHS_12");
            this._FrameHS_12.ForeColor = SystemColors.ControlText;
            this._FrameHS_12.Name = "_FrameHS_12";
            this._FrameHS_12.TabStop = false;
            // 
            // cboStBySyringeFlush
            // 
            resources.ApplyResources(this.cboStBySyringeFlush, "cboStBySyringeFlush");
            this.cboStBySyringeFlush.BackColor = SystemColors.Window;
            this.cboStBySyringeFlush.Cursor = Cursors.Default;
            this.cboStBySyringeFlush.DropDownStyle = ComboBoxStyle.DropDownList;
            this.cboStBySyringeFlush.ForeColor = SystemColors.WindowText;
            this.cboStBySyringeFlush.Items.AddRange(new object[] {
                resources.GetString("cboStBySyringeFlush.Items"),
                resources.GetString("cboStBySyringeFlush.Items1")});
            this.cboStBySyringeFlush.Name = "cboStBySyringeFlush";
            // 
            // _Label_24
            // 
            this._Label_24.BackColor = SystemColors.Control;
            this._Label_24.Cursor = Cursors.Default;
            resources.ApplyResources(this._Label_24, "_Label_24");
            this._Label_24.ForeColor = SystemColors.ControlText;
            this._Label_24.Name = "_Label_24";
            // 
            // _FrameHS_13
            // 
            this._FrameHS_13.BackColor = SystemColors.Control;
            this._FrameHS_13.Controls.Add(this.cboAnticipatedEndIncubationTime);
            this._FrameHS_13.Controls.Add(this._Label_25);
            resources.ApplyResources(this._FrameHS_13, "_FrameHS_13");
            this._FrameHS_13.ForeColor = SystemColors.ControlText;
            this._FrameHS_13.Name = "_FrameHS_13";
            this._FrameHS_13.TabStop = false;
            // 
            // cboAnticipatedEndIncubationTime
            // 
            resources.ApplyResources(this.cboAnticipatedEndIncubationTime, "cboAnticipatedEndIncubationTime");
            this.cboAnticipatedEndIncubationTime.BackColor = SystemColors.Window;
            this.cboAnticipatedEndIncubationTime.Cursor = Cursors.Default;
            this.cboAnticipatedEndIncubationTime.ForeColor = SystemColors.WindowText;
            this.cboAnticipatedEndIncubationTime.Items.AddRange(new object[] {
                resources.GetString("cboAnticipatedEndIncubationTime.Items"),
                resources.GetString("cboAnticipatedEndIncubationTime.Items1"),
                resources.GetString("cboAnticipatedEndIncubationTime.Items2")});
            this.cboAnticipatedEndIncubationTime.Name = "cboAnticipatedEndIncubationTime";
            // 
            // _Label_25
            // 
            this._Label_25.BackColor = SystemColors.Control;
            this._Label_25.Cursor = Cursors.Default;
            resources.ApplyResources(this._Label_25, "_Label_25");
            this._Label_25.ForeColor = SystemColors.ControlText;
            this._Label_25.Name = "_Label_25";
            // 
            // HSSyncCtrl
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = AutoScaleMode.Font;
            this.BackColor = SystemColors.Control;
            this.Controls.Add(this.tableLayoutPanel1);
            this.Name = "HSSyncCtrl";
            this.tableLayoutPanel1.ResumeLayout(false);
            this.tableLayoutPanel2.ResumeLayout(false);
            this._FrameHS_3.ResumeLayout(false);
            this._FrameHS_3.PerformLayout();
            this._FrameHS_10.ResumeLayout(false);
            this._FrameHS_10.PerformLayout();
            this._FrameHS_11.ResumeLayout(false);
            this._FrameHS_12.ResumeLayout(false);
            this._FrameHS_13.ResumeLayout(false);
            this.ResumeLayout(false);
        }

        #endregion

        public HSSyncCtrl()
        {
            try
            {
                InitializeComponent();

                tableLayoutPanel1.AutoScroll = true;
                // Uses the size loaded from resources as the scroll minimum, so shrinking the
                // control below its designed size shows scroll bars. This only works after
                // InitializeComponent has applied that size.
                tableLayoutPanel1.AutoScrollMinSize = tableLayoutPanel1.Size;

                // Runs after InitializeComponent because it fills combo boxes that method creates.
                Init();
            }
            catch (Exception exc)
            {
                // The exception is logged and not rethrown, so a failed constructor still yields a
                // control, possibly with empty lists.
                LogUtility.LogError(exc);
            }
        }

        /// <summary>
        /// Get the data from the user interface
        /// </summary>
        /// <param name="dataInfo">The target object where the data is to be loaded</param>
        public override void GetData(ref TriPlusIIMethodData dataInfo)
        {
            try
            {
                dataInfo.SyringeWaitForReadinessFlag = chkSyringeWaitForReadinessFlag.Checked;
                dataInfo.AgitatorWaitForReadinessFlag = chkAgitatorWaitForReadinessFlag.Checked;

                // SelectedIndex is cast straight to the enum, so the item order set in Init has to
                // match the enum's numeric values.
                dataInfo.StBySyringeFlush = (eOnOff)cboStBySyringeFlush.SelectedIndex;

                // If the text is not a number, double.Parse throws and the catch stops here.
                // Fields written earlier keep their new values, and the fields after this one stay
                // unchanged.
                dataInfo.AgitatorStandbyTemp = double.Parse(cboAgitatorStandbyTemp.Text);
                dataInfo.AgitatorStandbyTempFlag = chkAgitatorStandbyTempFlag.Checked;

                dataInfo.SyringeStandbyTemp = double.Parse(cboSyringeStandbyTemp.Text);
                dataInfo.SyringeStandbyTempFlag = chkSyringeStandbyTempFlag.Checked;

                dataInfo.HSSynchroType = (eHSGCSyncMode) cbo_HSStartSync.SelectedIndex;
                dataInfo.AnticipatedEndIncubationTime = double.Parse(cboAnticipatedEndIncubationTime.Text);
            }
            catch (Exception exc)
            {
                LogUtility.LogError(exc);
            }
        }

        /// <summary>
        /// Set the data to the user interface
        /// </summary>
        /// <param name="dataInfo">The target object containing the data</param>
        public override void SetData(TriPlusIIMethodData dataInfo)
        {
            try
            {
                if (dataInfo == null)
                {
                    return;
                }

                // m_Init stays true for all of SetData. The finally block clears it even on early
                // return or exception.
                m_Init = true;

                m_dataInfo = dataInfo;

                // SetupUI does nothing in this control.
                SetupUI(dataInfo);

                chkSyringeWaitForReadinessFlag.Checked = dataInfo.SyringeWaitForReadinessFlag;
                chkAgitatorWaitForReadinessFlag.Checked = dataInfo.AgitatorWaitForReadinessFlag;

                cboStBySyringeFlush.SelectedIndex = (int)dataInfo.StBySyringeFlush;

                chkAgitatorStandbyTempFlag.Checked = dataInfo.AgitatorStandbyTempFlag;
                // The temperature is truncated to an int before lookup, so 45.7 is looked up as
                // "45". The text then matches the integer entries Init generates.
                SetSelectedIndex(ref cboAgitatorStandbyTemp, ((int)dataInfo.AgitatorStandbyTemp).ToString());

                chkSyringeStandbyTempFlag.Checked = dataInfo.SyringeStandbyTempFlag;
                SetSelectedIndex(ref cboSyringeStandbyTemp, ((int)dataInfo.SyringeStandbyTemp).ToString());

                cbo_HSStartSync.SelectedIndex = (int)dataInfo.HSSynchroType;

                // Uses the preformatted string property, not the double, because the incubation
                // list holds formatted decimal strings.
                SetSelectedIndex(ref cboAnticipatedEndIncubationTime, dataInfo.AnticipatedEndIncubationTimeString);
            }
            catch (Exception exc)
            {
                LogUtility.LogError(exc);
            }
            finally
            {
                m_Init = false;
            }
        }

        /// <summary>
        /// Returns true at the first field that differs from dataInfo. It returns false for null
        /// input or when every field matches.
        /// </summary>
        public override bool IsModified(TriPlusIIMethodData dataInfo)
        {
            try
            {
                if (dataInfo == null)
                {
                    return false;
                }

                if (chkSyringeWaitForReadinessFlag.Checked != dataInfo.SyringeWaitForReadinessFlag)
                {
                    return true;
                }

                if (chkAgitatorWaitForReadinessFlag.Checked != dataInfo.AgitatorWaitForReadinessFlag)
                {
                    return true;
                }

                if (cboStBySyringeFlush.SelectedIndex != (int)dataInfo.StBySyringeFlush)
                {
                    return true;
                }

                // This is an ordinal text comparison against the double's default ToString, not a
                // numeric one. For example, the text "45" equals 45.0.ToString().
                if (string.Compare(cboAgitatorStandbyTemp.Text, dataInfo.AgitatorStandbyTemp.ToString()) != 0)
                {
                    return true;
                }

                if (chkAgitatorStandbyTempFlag.Checked != dataInfo.AgitatorStandbyTempFlag)
                {
                    return true;
                }

                if (string.Compare(cboSyringeStandbyTemp.Text, dataInfo.SyringeStandbyTemp.ToString()) != 0)
                {
                    return true;
                }

                if (chkSyringeStandbyTempFlag.Checked != dataInfo.SyringeStandbyTempFlag)
                {
                    return true;
                }

                if (cbo_HSStartSync.SelectedIndex != (int) dataInfo.HSSynchroType)
                {
                    return true;
                }

                // Here the text is parsed and compared numerically. Unparsable text throws, and
                // the catch reports the control as modified.
                if (double.Parse(cboAnticipatedEndIncubationTime.Text) != dataInfo.AnticipatedEndIncubationTime)
                {
                    return true;
                }
            }
            catch (Exception exc)
            {
                LogUtility.LogError(exc);
                // Any failure during comparison counts as a change.
                return true;
            }

            return false;
        }
        public override void SetupUI(TriPlusIIMethodData dataInfo)
        {
        }

        /// <summary>
        /// Initialize controls
        /// </summary>
        void Init()
        {
            // Replaces the items loaded from resources with enum strings. The order Off then On is
            // the order the index casts in GetData, SetData and IsModified depend on.
            cboStBySyringeFlush.Items.Clear();
            cboStBySyringeFlush.Items.Add(EnumToStringUtility.EnumToString(eOnOff.Off));
            cboStBySyringeFlush.Items.Add(EnumToStringUtility.EnumToString(eOnOff.On));

            cbo_HSStartSync.Items.Clear();
            cbo_HSStartSync.Items.Add(EnumToStringUtility.EnumToString(eHSGCSyncMode.Normal));
            cbo_HSStartSync.Items.Add(EnumToStringUtility.EnumToString(eHSGCSyncMode.Anticipated));

            // One generated list fills both temperature boxes, so both offer the same choices.
            List<string> items = NumberGeneratorUtility.IntNumbers(30, 200, 1);
            cboAgitatorStandbyTemp.Items.Clear();
            AddItemsToComboBox(ref cboAgitatorStandbyTemp, items);

            cboSyringeStandbyTemp.Items.Clear();
            AddItemsToComboBox(ref cboSyringeStandbyTemp, items);

            // The variable is reassigned to a decimal list formatted with
            // NumberGeneratorUtility.DoubleFormat, used only by the incubation-time box.
            items = NumberGeneratorUtility.DoubleNumbers(0.1, 600d, 0.1, NumberGeneratorUtility.DoubleFormat);
            cboAnticipatedEndIncubationTime.Items.Clear();
            AddItemsToComboBox(ref cboAnticipatedEndIncubationTime, items);
        }
    }
}
