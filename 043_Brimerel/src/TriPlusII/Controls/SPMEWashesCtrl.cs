/*
 * Edits the SPME pre- and post-injection wash settings of a method: one shared wash station, plus
 * an on/off flag, a solvent, a solvent depth and a wash time for each wash. SetData loads a
 * TriPlusIIMethodData into the controls, GetData writes the control values back, and IsModified
 * compares the two. While SetData fills the controls it raises m_Init so the station box handler
 * stays quiet. SetupUI and SetupUIOnDataChanged rebuild the depth and solvent lists and enable
 * fields from the stored m_dataInfo. The pre-wash station decides which solvents both washes
 * offer, and a change to it is published as a DataChanged event keyed by instrument and view IDs.
 */
using System;
using System.Windows.Forms;
using Brimerel.TriPlusII.DataObjects;
using Brimerel.TriPlusII.Interfaces;
using Brimerel.TriPlusII.Utilities;

namespace Brimerel.TriPlusII.Controls
{
    /// <summary>
    /// Relies on m_dataInfo and m_Init from the base class; each public override below catches and
    /// logs its own exceptions instead of passing them to the caller.
    /// </summary>
    public class SPMEWashesCtrl : MethodBaseCtrl
    {
        private System.ComponentModel.IContainer components;
        private TableLayoutPanel tableLayoutPanel1;
        private GroupBox groupBoxWashes;
        private TableLayoutPanel tableLayoutPanel2;
        private Panel panel1;
        private GroupBox groupBoxPreInjection;
        private Label label2;
        private ComboBox comboBoxPreInjectionSolventA;
        private Label labelPreInjectionSolventVolume;
        private AutoCompleteComboBox comboBoxPreWashTime;
        private Label label1;
        private GroupBox groupBoxPostInjection;
        private Label labelPostInjectionSolventVolume;
        private AutoCompleteComboBox comboBoxPostWashTime;
        private Label label5;
        private Label label6;
        private ComboBox comboBoxPostInjectionSolventA;
        private Label label3;
        /// <summary>
        /// Its SelectedIndex is cast straight to eWashStationType, so the order Init adds items in
        /// must match the enum's numeric values.
        /// </summary>
        private ComboBox comboBoxWashStation;
        private CheckBox checkBoxIsPreWash;
        private CheckBox checkBoxIsPostWash;
        /// <summary>
        /// The depth boxes are filled by SetupUI rather than Init, so they stay empty until SetupUI
        /// runs.
        /// </summary>
        private AutoCompleteComboBox comboBoxPreWashSolventDepth;
        private AutoCompleteComboBox comboBoxPostWashSolventDepth;

        public SPMEWashesCtrl()
        {
            try
            {
                InitializeComponent();

                // 设置滚动
                tableLayoutPanel1.AutoScroll = true;
                // Using the designed size as the minimum makes scroll bars appear once the control
                // is shown smaller than its layout.
                tableLayoutPanel1.AutoScrollMinSize = tableLayoutPanel1.Size;

                // Init needs the controls that InitializeComponent creates, so it must come after
                // it.
                Init();
            }
            catch (Exception ex)
            {
                LogUtility.LogError(ex);
            }
        }

        #region IDataInfo实现函数

        /// <summary>
        /// 获取数据
        /// </summary>
        /// <param name="dataInfo">待设置的数据</param>
        public override void GetData(ref TriPlusIIMethodData dataInfo)
        {
            try
            {
                // Only PreWashData receives the station, and SetupUIOnDataChanged builds the
                // post-wash solvent list from this same value.
                dataInfo.PreWashData.WashStation = (eWashStationType)comboBoxWashStation.SelectedIndex;
                dataInfo.PreWashData.IsWash = checkBoxIsPreWash.Checked;
                dataInfo.PreWashData.SPMEInjectionSolventA = (eSolventSeqNumberSPME)comboBoxPreInjectionSolventA.SelectedIndex;
                // double.Parse throws on empty or non-numeric text; the catch logs it, so fields
                // assigned above keep their new values while the later ones are left untouched.
                dataInfo.PreWashData.WashSolventDepth = double.Parse(comboBoxPreWashSolventDepth.Text);
                dataInfo.PreWashData.WashTime = double.Parse(comboBoxPreWashTime.Text);

                dataInfo.PostWashData.IsWash = checkBoxIsPostWash.Checked;
                dataInfo.PostWashData.SPMEInjectionSolventA = (eSolventSeqNumberSPME)comboBoxPostInjectionSolventA.SelectedIndex;
                dataInfo.PostWashData.WashSolventDepth = double.Parse(comboBoxPostWashSolventDepth.Text);
                dataInfo.PostWashData.WashTime = double.Parse(comboBoxPostWashTime.Text);
            }
            catch (Exception ex)
            {
                LogUtility.LogError(ex);
            }
        }

        /// <summary>
        /// 设置数据
        /// </summary>
        /// <param name="dataInfo">待设置的数据</param>
        public override void SetData(TriPlusIIMethodData dataInfo)
        {
            try
            {
                if (dataInfo == null) return;

                // While m_Init is true the station box handler returns at once, so filling the
                // controls publishes no change; the check box handlers do not test the flag and
                // still run UpdateData when Checked actually changes value.
                m_Init = true;

                m_dataInfo = dataInfo;

                // SetupUI runs first so the depth lists exist before selection; it also selects
                // the saved depths and rebuilds and selects both solvent lists, which is why they
                // are not set below.
                SetupUI(dataInfo);

                comboBoxWashStation.SelectedIndex = (int)dataInfo.PreWashData.WashStation;
                checkBoxIsPreWash.Checked = dataInfo.PreWashData.IsWash;
                checkBoxIsPostWash.Checked = dataInfo.PostWashData.IsWash;

                // Times are selected by the text of WashTime.ToString(), e.g. a WashTime of 30
                // looks for the text "30".
                SetSelectedIndex(ref comboBoxPreWashTime, dataInfo.PreWashData.WashTime.ToString());
                SetSelectedIndex(ref comboBoxPostWashTime, dataInfo.PostWashData.WashTime.ToString());
            }
            catch (Exception ex)
            {
                LogUtility.LogError(ex);
            }
            finally
            {
                // Cleared in finally so an exception cannot leave the station handler muted.
                m_Init = false;
            }
        }

        /// <summary>
        /// 是否被更改
        /// </summary>
        /// <returns>是否被更改</returns>
        public override bool IsModified(TriPlusIIMethodData dataInfo)
        {
            try
            {
                if (dataInfo == null) return false;

                // Checks run in this order and the first difference returns true.
                if (comboBoxWashStation.SelectedIndex != (int)dataInfo.PreWashData.WashStation) return true;

                if (comboBoxPreInjectionSolventA.SelectedIndex != (int)dataInfo.PreWashData.SPMEInjectionSolventA) return true;

                if (checkBoxIsPreWash.Checked != dataInfo.PreWashData.IsWash) return true;

                // Depths are compared as text against WashSolventDepthString, so a numerically
                // equal value written differently counts as a change.
                if (string.Compare(comboBoxPreWashSolventDepth.Text, dataInfo.PreWashData.WashSolventDepthString) != 0) return true;

                // Times are compared as numbers instead, e.g. text "30" against a WashTime of 30
                // counts as equal.
                if (double.Parse(comboBoxPreWashTime.Text) != dataInfo.PreWashData.WashTime) return true;

                if (comboBoxPostInjectionSolventA.SelectedIndex != (int)dataInfo.PostWashData.SPMEInjectionSolventA) return true;

                if (checkBoxIsPostWash.Checked != dataInfo.PostWashData.IsWash) return true;

                if (string.Compare(comboBoxPostWashSolventDepth.Text, dataInfo.PostWashData.WashSolventDepthString) != 0) return true;

                if (double.Parse(comboBoxPostWashTime.Text) != dataInfo.PostWashData.WashTime) return true;
            }
            catch (Exception ex)
            {
                LogUtility.LogError(ex);
                return true;
            }

            // Reached when nothing differs; a parse above that threw reports a change.
            return false;
        }

        /// <summary>
        /// 设置控件列表
        /// </summary>
        public override void SetupUI(TriPlusIIMethodData dataInfo)
        {
            try
            {
                if (dataInfo == null) return;

                // One list serves both depth boxes; each box is cleared first so repeated calls do
                // not duplicate items.
                var list = NumberGeneratorUtility.DoubleNumbers(10, 35, 1, NumberGeneratorUtility.BigNumberFormat);

                comboBoxPreWashSolventDepth.Items.Clear();
                AddItemsToComboBox(ref comboBoxPreWashSolventDepth, list);
                SetSelectedIndex(ref comboBoxPreWashSolventDepth, dataInfo.PreWashData.WashSolventDepthString);

                comboBoxPostWashSolventDepth.Items.Clear();
                AddItemsToComboBox(ref comboBoxPostWashSolventDepth, list);
                SetSelectedIndex(ref comboBoxPostWashSolventDepth, dataInfo.PostWashData.WashSolventDepthString);

                SetupUIOnDataChanged();
            }
            catch (Exception ex)
            {
                LogUtility.LogError(ex);
            }
        }

        /// <summary>
        /// 根据当前内存数据设置控件的 UI
        /// </summary>
        protected override void SetupUIOnDataChanged()
        {
            // Reads the stored m_dataInfo rather than the controls, and does nothing before
            // SetData has stored one.
            if (m_dataInfo == null) return;

            // A wash's solvent, depth and time boxes are enabled only while that wash is switched
            // on.
            comboBoxPreInjectionSolventA.Enabled = m_dataInfo.PreWashData.IsWash;
            comboBoxPreWashSolventDepth.Enabled = m_dataInfo.PreWashData.IsWash;
            comboBoxPreWashTime.Enabled = m_dataInfo.PreWashData.IsWash;

            comboBoxPostInjectionSolventA.Enabled = m_dataInfo.PostWashData.IsWash;
            comboBoxPostWashSolventDepth.Enabled = m_dataInfo.PostWashData.IsWash;
            comboBoxPostWashTime.Enabled = m_dataInfo.PostWashData.IsWash;

            SetupInjectionSolvent(ref comboBoxPreInjectionSolventA, m_dataInfo.PreWashData.WashStation, m_dataInfo.PreWashData.SPMEInjectionSolventA);
            // Both lists use the pre-wash station, the only station this control writes.
            SetupInjectionSolvent(ref comboBoxPostInjectionSolventA, m_dataInfo.PreWashData.WashStation, m_dataInfo.PostWashData.SPMEInjectionSolventA);
        }
        #endregion

        #region 初始化

        /// <summary>
        /// 初始化UI
        /// </summary>
        private void Init()
        {
            // WashStation
            comboBoxWashStation.Items.Clear();
            // Items go in enum order because GetData and SetData convert between station and index
            // directly.
            comboBoxWashStation.Items.Add(EnumToStringUtility.EnumToString(eWashStationType.Standard));
            comboBoxWashStation.Items.Add(EnumToStringUtility.EnumToString(eWashStationType.Large_Volume));
            comboBoxWashStation.Items.Add(EnumToStringUtility.EnumToString(eWashStationType.Fast_Wash));

            // Wash Time
            var list = NumberGeneratorUtility.IntNumbers(0, 600, 1);

            // The same integer list fills both time boxes.
            comboBoxPreWashTime.Items.Clear();
            AddItemsToComboBox(ref comboBoxPreWashTime, list);

            comboBoxPostWashTime.Items.Clear();
            AddItemsToComboBox(ref comboBoxPostWashTime, list);
        }

        /// <summary>
        /// 设置 Injection Solvent
        /// </summary>
        /// <param name="comboBox">ComboBox</param>
        /// <param name="eWashStationType">WashStationType</param>
        /// <param name="eSolventSeqNumber">eSolventSeqNumber</param>
        private void SetupInjectionSolvent(ref ComboBox comboBox, eWashStationType eWashStationType, eSolventSeqNumberSPME eSolventSeqNumber)
        {
            // Standard offers A to D; every other station offers only A and B, and the list is
            // rebuilt each call.
            if (eWashStationType == eWashStationType.Standard)
            {
                // Injection Solvent 
                comboBox.Items.Clear();
                comboBox.Items.Add(EnumToStringUtility.EnumToString(eSolventSeqNumberSPME.A));
                comboBox.Items.Add(EnumToStringUtility.EnumToString(eSolventSeqNumberSPME.B));
                comboBox.Items.Add(EnumToStringUtility.EnumToString(eSolventSeqNumberSPME.C));
                comboBox.Items.Add(EnumToStringUtility.EnumToString(eSolventSeqNumberSPME.D));
            }
            else
            {
                // Injection Solvent
                comboBox.Items.Clear();
                comboBox.Items.Add(EnumToStringUtility.EnumToString(eSolventSeqNumberSPME.A));
                comboBox.Items.Add(EnumToStringUtility.EnumToString(eSolventSeqNumberSPME.B));
            }

            // The saved solvent is matched by its display text, so it can only be found if it is
            // among the items just added, e.g. C or D appear only under Standard.
            SetSelectedIndex(ref comboBox, EnumToStringUtility.EnumToString(eSolventSeqNumber));
        }
        #endregion

        #region 用户自定义函数

        /// <summary>
        /// 数据更改操作  comboBoxNumberOfSolvents 的 SelectedIndexChanged 事件
        /// </summary>
        /// <param name="sender">sender</param>
        /// <param name="e">e</param>
        private void comboBoxNumberOfSolvents_SelectedIndexChanged(object sender, EventArgs e)
        {
            UpdateData();
        }

        /// <summary>
        /// 数据更改操作  comboBoxWashStation 的 SelectedIndexChanged 事件
        /// </summary>
        /// <param name="sender">sender</param>
        /// <param name="e">e</param>
        private void comboBoxWashStation_SelectedIndexChanged(object sender, EventArgs e)
        {
            // Skips the calls made while SetData fills the controls, so loading a method publishes
            // no change.
            if (m_Init) return;

            UpdateData();

            // The key joins a fixed name with InstID and ViewID, so the change is addressed to
            // this instrument and view; the payload is the station in m_dataInfo after UpdateData
            // has run.
            EventUtility.PublishEvent(this, eEventType.DataChanged, string.Concat("EVENT_METHOD_EDITOR_PreWashStation", m_dataInfo.AppEnvironment.InstID, m_dataInfo.AppEnvironment.ViewID), m_dataInfo.PreWashData.WashStation);
        }

        /// <summary>
        /// 数据更改操作  checkBoxIsPreWash 的 CheckedChanged 事件
        /// </summary>
        /// <param name="sender">sender</param>
        /// <param name="e">e</param>
        private void checkBoxIsPreWash_CheckedChanged(object sender, EventArgs e)
        {
            UpdateData();
        }

        /// <summary>
        /// 数据更改操作  checkBoxIsPostWash 的 CheckedChanged 事件
        /// </summary>
        /// <param name="sender">sender</param>
        /// <param name="e">e</param>
        private void checkBoxIsPostWash_CheckedChanged(object sender, EventArgs e)
        {
            UpdateData();
        }
        #endregion

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Only the two check boxes and the station box get handlers here. The station and solvent
        /// boxes are DropDownList and are read by index, while the time and depth boxes are read
        /// through their Text.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(SPMEWashesCtrl));
            this.tableLayoutPanel1 = new TableLayoutPanel();
            this.groupBoxWashes = new GroupBox();
            this.tableLayoutPanel2 = new TableLayoutPanel();
            this.groupBoxPostInjection = new GroupBox();
            this.checkBoxIsPostWash = new CheckBox();
            this.labelPostInjectionSolventVolume = new Label();
            this.comboBoxPostWashTime = new AutoCompleteComboBox();
            this.label5 = new Label();
            this.label6 = new Label();
            this.comboBoxPostInjectionSolventA = new ComboBox();
            this.groupBoxPreInjection = new GroupBox();
            this.checkBoxIsPreWash = new CheckBox();
            this.labelPreInjectionSolventVolume = new Label();
            this.comboBoxPreWashTime = new AutoCompleteComboBox();
            this.label1 = new Label();
            this.label2 = new Label();
            this.comboBoxPreInjectionSolventA = new ComboBox();
            this.panel1 = new Panel();
            this.label3 = new Label();
            this.comboBoxWashStation = new ComboBox();
            this.comboBoxPreWashSolventDepth = new AutoCompleteComboBox();
            this.comboBoxPostWashSolventDepth = new AutoCompleteComboBox();
            this.tableLayoutPanel1.SuspendLayout();
            this.groupBoxWashes.SuspendLayout();
            this.tableLayoutPanel2.SuspendLayout();
            this.groupBoxPostInjection.SuspendLayout();
            this.groupBoxPreInjection.SuspendLayout();
            this.panel1.SuspendLayout();
            this.SuspendLayout();
            // 
            // tableLayoutPanel1
            // 
            resources.ApplyResources(this.tableLayoutPanel1, "tableLayoutPanel1");
            this.tableLayoutPanel1.Controls.Add(this.groupBoxWashes, 0, 0);
            this.tableLayoutPanel1.Name = "tableLayoutPanel1";
            // 
            // groupBoxWashes
            // 
            this.groupBoxWashes.Controls.Add(this.tableLayoutPanel2);
            resources.ApplyResources(this.groupBoxWashes, "groupBoxWashes");
            this.groupBoxWashes.Name = "groupBoxWashes";
            this.groupBoxWashes.TabStop = false;
            // 
            // tableLayoutPanel2
            // 
            resources.ApplyResources(this.tableLayoutPanel2, "tableLayoutPanel2");
            this.tableLayoutPanel2.Controls.Add(this.groupBoxPostInjection, 0, 2);
            this.tableLayoutPanel2.Controls.Add(this.groupBoxPreInjection, 0, 1);
            this.tableLayoutPanel2.Controls.Add(this.panel1, 0, 0);
            this.tableLayoutPanel2.Name = "tableLayoutPanel2";
            // 
            // groupBoxPostInjection
            // 
            this.groupBoxPostInjection.Controls.Add(this.comboBoxPostWashSolventDepth);
            this.groupBoxPostInjection.Controls.Add(this.checkBoxIsPostWash);
            this.groupBoxPostInjection.Controls.Add(this.labelPostInjectionSolventVolume);
            this.groupBoxPostInjection.Controls.Add(this.comboBoxPostWashTime);
            this.groupBoxPostInjection.Controls.Add(this.label5);
            this.groupBoxPostInjection.Controls.Add(this.label6);
            this.groupBoxPostInjection.Controls.Add(this.comboBoxPostInjectionSolventA);
            resources.ApplyResources(this.groupBoxPostInjection, "groupBoxPostInjection");
            this.groupBoxPostInjection.Name = "groupBoxPostInjection";
            this.groupBoxPostInjection.TabStop = false;
            // 
            // checkBoxIsPostWash
            // 
            resources.ApplyResources(this.checkBoxIsPostWash, "checkBoxIsPostWash");
            this.checkBoxIsPostWash.Name = "checkBoxIsPostWash";
            this.checkBoxIsPostWash.UseVisualStyleBackColor = true;
            this.checkBoxIsPostWash.CheckedChanged += new EventHandler(this.checkBoxIsPostWash_CheckedChanged);
            // 
            // labelPostInjectionSolventVolume
            // 
            resources.ApplyResources(this.labelPostInjectionSolventVolume, "labelPostInjectionSolventVolume");
            this.labelPostInjectionSolventVolume.Name = "labelPostInjectionSolventVolume";
            // 
            // comboBoxPostWashTime
            // 
            this.comboBoxPostWashTime.FormattingEnabled = true;
            resources.ApplyResources(this.comboBoxPostWashTime, "comboBoxPostWashTime");
            this.comboBoxPostWashTime.Name = "comboBoxPostWashTime";
            // 
            // label5
            // 
            resources.ApplyResources(this.label5, "label5");
            this.label5.Name = "label5";
            // 
            // label6
            // 
            resources.ApplyResources(this.label6, "label6");
            this.label6.Name = "label6";
            // 
            // comboBoxPostInjectionSolventA
            // 
            this.comboBoxPostInjectionSolventA.DropDownStyle = ComboBoxStyle.DropDownList;
            this.comboBoxPostInjectionSolventA.FormattingEnabled = true;
            resources.ApplyResources(this.comboBoxPostInjectionSolventA, "comboBoxPostInjectionSolventA");
            this.comboBoxPostInjectionSolventA.Name = "comboBoxPostInjectionSolventA";
            // 
            // groupBoxPreInjection
            // 
            this.groupBoxPreInjection.Controls.Add(this.comboBoxPreWashSolventDepth);
            this.groupBoxPreInjection.Controls.Add(this.checkBoxIsPreWash);
            this.groupBoxPreInjection.Controls.Add(this.labelPreInjectionSolventVolume);
            this.groupBoxPreInjection.Controls.Add(this.comboBoxPreWashTime);
            this.groupBoxPreInjection.Controls.Add(this.label1);
            this.groupBoxPreInjection.Controls.Add(this.label2);
            this.groupBoxPreInjection.Controls.Add(this.comboBoxPreInjectionSolventA);
            resources.ApplyResources(this.groupBoxPreInjection, "groupBoxPreInjection");
            this.groupBoxPreInjection.Name = "groupBoxPreInjection";
            this.groupBoxPreInjection.TabStop = false;
            // 
            // checkBoxIsPreWash
            // 
            resources.ApplyResources(this.checkBoxIsPreWash, "checkBoxIsPreWash");
            this.checkBoxIsPreWash.Name = "checkBoxIsPreWash";
            this.checkBoxIsPreWash.UseVisualStyleBackColor = true;
            this.checkBoxIsPreWash.CheckedChanged += new EventHandler(this.checkBoxIsPreWash_CheckedChanged);
            // 
            // labelPreInjectionSolventVolume
            // 
            resources.ApplyResources(this.labelPreInjectionSolventVolume, "labelPreInjectionSolventVolume");
            this.labelPreInjectionSolventVolume.Name = "labelPreInjectionSolventVolume";
            // 
            // comboBoxPreWashTime
            // 
            this.comboBoxPreWashTime.FormattingEnabled = true;
            resources.ApplyResources(this.comboBoxPreWashTime, "comboBoxPreWashTime");
            this.comboBoxPreWashTime.Name = "comboBoxPreWashTime";
            // 
            // label1
            // 
            resources.ApplyResources(this.label1, "label1");
            this.label1.Name = "label1";
            // 
            // label2
            // 
            resources.ApplyResources(this.label2, "label2");
            this.label2.Name = "label2";
            // 
            // comboBoxPreInjectionSolventA
            // 
            this.comboBoxPreInjectionSolventA.DropDownStyle = ComboBoxStyle.DropDownList;
            this.comboBoxPreInjectionSolventA.FormattingEnabled = true;
            resources.ApplyResources(this.comboBoxPreInjectionSolventA, "comboBoxPreInjectionSolventA");
            this.comboBoxPreInjectionSolventA.Name = "comboBoxPreInjectionSolventA";
            // 
            // panel1
            // 
            this.panel1.Controls.Add(this.label3);
            this.panel1.Controls.Add(this.comboBoxWashStation);
            resources.ApplyResources(this.panel1, "panel1");
            this.panel1.Name = "panel1";
            // 
            // label3
            // 
            resources.ApplyResources(this.label3, "label3");
            this.label3.Name = "label3";
            // 
            // comboBoxWashStation
            // 
            this.comboBoxWashStation.DropDownStyle = ComboBoxStyle.DropDownList;
            this.comboBoxWashStation.FormattingEnabled = true;
            resources.ApplyResources(this.comboBoxWashStation, "comboBoxWashStation");
            this.comboBoxWashStation.Name = "comboBoxWashStation";
            this.comboBoxWashStation.SelectedIndexChanged += new EventHandler(this.comboBoxWashStation_SelectedIndexChanged);
            // 
            // comboBoxPreWashSolventDepth
            // 
            this.comboBoxPreWashSolventDepth.FormattingEnabled = true;
            resources.ApplyResources(this.comboBoxPreWashSolventDepth, "comboBoxPreWashSolventDepth");
            this.comboBoxPreWashSolventDepth.Name = "comboBoxPreWashSolventDepth";
            // 
            // comboBoxPostWashSolventDepth
            // 
            this.comboBoxPostWashSolventDepth.FormattingEnabled = true;
            resources.ApplyResources(this.comboBoxPostWashSolventDepth, "comboBoxPostWashSolventDepth");
            this.comboBoxPostWashSolventDepth.Name = "comboBoxPostWashSolventDepth";
            // 
            // SPMEWashesCtrl
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = AutoScaleMode.Font;
            this.BackColor = System.Drawing.SystemColors.Control;
            this.Controls.Add(this.tableLayoutPanel1);
            this.Name = "SPMEWashesCtrl";
            this.tableLayoutPanel1.ResumeLayout(false);
            this.groupBoxWashes.ResumeLayout(false);
            this.tableLayoutPanel2.ResumeLayout(false);
            this.groupBoxPostInjection.ResumeLayout(false);
            this.groupBoxPostInjection.PerformLayout();
            this.groupBoxPreInjection.ResumeLayout(false);
            this.groupBoxPreInjection.PerformLayout();
            this.panel1.ResumeLayout(false);
            this.panel1.PerformLayout();
            this.ResumeLayout(false);
        }
    }
}
