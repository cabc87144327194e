/*
 * Edits the general settings of an SPME method by moving values between a TriPlusIIMethodData
 * object, including its FirstInjectorData, and a set of combo boxes and one check box. The
 * constructor builds the controls and fills every value list through Init. SetData stores the data
 * object in m_dataInfo, calls SetupUI to rebuild the port list and apply enabled and visible
 * states, then loads each control. GetData parses every text box before writing anything back.
 * IsModified compares control values with a data object and reports any parse error as a change.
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
    /// 方法总类:SPME箭头式控件
    /// </summary>
    public class SPMEArrowMethodGeneralCtrl : MethodBaseCtrl
    {
        #region 控件

        private IContainer components;
        private TableLayoutPanel tableLayoutPanel1;
        private TableLayoutPanel tableLayoutPanel2;
        internal GroupBox _FrameHS_1;
        /// <summary>
        /// Holds eSPMEIncubationMode by position: Init adds Constant at index 0 and Progressive at
        /// index 1, and the other methods cast SelectedIndex straight to and from the enum.
        /// </summary>
        internal ComboBox cboIncubationMode;
        internal Label _Label_1;
        internal GroupBox _FrameHS_0;
        /// <summary>
        /// Its four items are rebuilt by SetupUI on every call, and index 0 to 3 stands for
        /// Injector_A to Injector_D.
        /// </summary>
        internal ComboBox comboBoxInjectionPort;
        internal Label _Label_0;
        private TableLayoutPanel tableLayoutPanel3;
        private TableLayoutPanel tableLayoutPanel4;
        internal GroupBox groupBox1;
        internal GroupBox groupBox2;
        /// <summary>
        /// Editable text box whose text GetData parses with double.Parse, so its list only offers
        /// values and does not limit what is parsed.
        /// </summary>
        internal AutoCompleteComboBox cboAnalysisTime;
        internal Label _Label_2;
        /// <summary>
        /// Index 0 is WhenNeedleEnterInj and index 1 is Delayed, replacing the two resource items
        /// set by the designer.
        /// </summary>
        internal ComboBox comboBoxSPMESynchroMode;
        internal Label _Label_46;
        private TableLayoutPanel tableLayoutPanel5;
        internal GroupBox _Frame_17;
        internal AutoCompleteComboBox comboBoxSPMEInjectorSpeed;
        internal Label label2;
        internal AutoCompleteComboBox comboBoxSPMEInjectorDepth;
        internal AutoCompleteComboBox comboBoxSPMEDesorbTime;
        internal Label _Label_31;
        internal Label _Label_30;
        internal GroupBox _FrameHS_2;
        internal AutoCompleteComboBox cboSamplingDepth;
        /// <summary>
        /// Changing it raises cboSamplingDepthMode_SelectedIndexChanged, and the Standard value
        /// hides lblSamplingDepth and cboSamplingDepth in SetupUIOnDataChanged.
        /// </summary>
        internal ComboBox cboSamplingDepthMode;
        internal Label _Label_47;
        internal Label lblSamplingDepth;
        internal AutoCompleteComboBox comboBoxNeedleSpeedInVial;
        internal Label _Label_35;
        private TableLayoutPanel tableLayoutPanel6;
        internal GroupBox _FrameHS_4;
        /// <summary>
        /// Enabled only while the stored incubation mode is Progressive.
        /// </summary>
        internal AutoCompleteComboBox cboProgressiveIncubationTime;
        internal Label lblProgressiveExtractTime;
        internal AutoCompleteComboBox comboBoxSPMEExtractTime;
        internal Label _Label_36;
        private GroupBox groupBox3;
        internal AutoCompleteComboBox cboExtractionTemperature;
        private Label label1;
        private GroupBox groupBox4;
        internal AutoCompleteComboBox cboIncubationTime;
        internal Label _Label_4;
        /// <summary>
        /// Copied directly to and from HeatAgitatorFlag with no parsing, so it cannot make GetData
        /// or IsModified fail.
        /// </summary>
        internal CheckBox chkHeatAgitatorFlag;
        private Label label3;
        internal AutoCompleteComboBox cboAgitatorSpeed;
        internal Label label4;
        internal AutoCompleteComboBox cboStirrerSpeed;
        internal Label label5;

        #endregion

        #region 构造函数

        /// <summary>
        ///  构造函数
        /// </summary>
        public SPMEArrowMethodGeneralCtrl()
        {
            // A failure while building the control is logged and swallowed, so the control can
            // exist with its lists only partly filled.
            try
            {
                InitializeComponent();
                tableLayoutPanel1.AutoScroll = true;
                // Fixing the minimum scroll size to the designed size makes the panel show scroll
                // bars, instead of squeezing its layout, when the host makes it smaller.
                tableLayoutPanel1.AutoScrollMinSize = tableLayoutPanel1.Size;
                // Must follow InitializeComponent because it fills the combo boxes created there.
                Init();
            }
            catch (Exception ex)
            {
                LogUtility.LogError(ex);
            }
        }
        #endregion
        #region 公共方法

        #region 取数据
        /// <summary>
        /// 取数据
        /// </summary>
        /// <param name="dataInfo">方法数据类</param>
        public override void GetData(ref TriPlusIIMethodData dataInfo)
        {
            // A parse failure stops here and is only logged. All values are parsed before any
            // field is written, so every field keeps its old value.
            try
            {
                // double.Parse uses the current culture, and empty or non-numeric text throws
                // FormatException, which the catch below logs.
                double needleSpeedInVial = double.Parse(comboBoxNeedleSpeedInVial.Text);
                double spmeExtractTime = double.Parse(comboBoxSPMEExtractTime.Text);
                double analysisTime = double.Parse(this.cboAnalysisTime.Text);
                double extractionTemperature = double.Parse(this.cboExtractionTemperature.Text);
                double agitatorSpeed = double.Parse(this.cboAgitatorSpeed.Text);
                double stirrerSpeed = double.Parse(this.cboStirrerSpeed.Text);
                double incubationTime = double.Parse(this.cboIncubationTime.Text);
                double progressiveIncubationTime = double.Parse(this.cboProgressiveIncubationTime.Text);
                double spmeSamplingDepth = double.Parse(this.cboSamplingDepth.Text);
                double spmeInjectorDepth = double.Parse(comboBoxSPMEInjectorDepth.Text);
                double spmeInjectorSpeed = double.Parse(comboBoxSPMEInjectorSpeed.Text);
                double spmeDesorbTime = double.Parse(comboBoxSPMEDesorbTime.Text);
                // The cast does no range check, so the value stored is whatever number
                // SelectedIndex holds.
                dataInfo.SPMEIncubationMode = (eSPMEIncubationMode)this.cboIncubationMode.SelectedIndex;
                dataInfo.NeedleSpeedInVial = needleSpeedInVial;
                dataInfo.SPMEExtractTime = spmeExtractTime;
                dataInfo.AnalysisTime = analysisTime;
                dataInfo.ExtractionTemperature = extractionTemperature;
                dataInfo.HeatAgitatorFlag = this.chkHeatAgitatorFlag.Checked;
                dataInfo.AgitatorSpeed = agitatorSpeed;
                dataInfo.StirrerSpeed = stirrerSpeed;
                dataInfo.IncubationTime = incubationTime;
                dataInfo.ProgressiveIncubationTime = progressiveIncubationTime;
                // The sync-mode index follows Init's order: WhenNeedleEnterInj then Delayed.
                dataInfo.SPMESynchroMode = (eSPMEGCSyncMode)this.comboBoxSPMESynchroMode.SelectedIndex;
                // Port, depth mode and the SPME injector settings go to the first injector's
                // object, not to the method object.
                TriPlusIIGenericData injectorData = dataInfo.FirstInjectorData;
                // Relies on SetupUI adding ports in A, B, C, D order so the index equals the enum
                // value.
                injectorData.InjectorPort = (eInjectionPort)this.comboBoxInjectionPort.SelectedIndex;
                injectorData.SPMESamplingDepthMode = (eSamplingDepthModeHS)this.cboSamplingDepthMode.SelectedIndex;
                injectorData.SPMESamplingDepth = spmeSamplingDepth;
                injectorData.SPMEInjectorDepth = spmeInjectorDepth;
                injectorData.SPMEInjectorSpeed = spmeInjectorSpeed;
                injectorData.SPMEDesorbTime = spmeDesorbTime;
            }
            catch (Exception ex)
            {
                LogUtility.LogError(ex);
            }
        }
        #endregion

        #region 数据显示
        /// <summary>
        /// 数据显示
        /// </summary>
        /// <param name="dataInfo">方法数据类</param>
        public override void SetData(TriPlusIIMethodData dataInfo)
        {
            try
            {
                // A null argument leaves every control and m_dataInfo as they were.
                if (dataInfo != null)
                {
                    // The flag stays true for the whole load and the finally block clears it even
                    // if a step throws; the SelectedIndex assignments below raise
                    // SelectedIndexChanged, whose handlers call UpdateData while the flag is set.
                    m_Init = true;
                    // Must be stored before SetupUI, because SetupUIOnDataChanged reads m_dataInfo
                    // and not the argument.
                    m_dataInfo = dataInfo;
                    // SetupUI also selects the injection port, so the port is not set again below.
                    SetupUI(dataInfo);
                    TriPlusIIGenericData injectorData = dataInfo.FirstInjectorData;
                    this.cboSamplingDepthMode.SelectedIndex = (int)injectorData.SPMESamplingDepthMode;
                    // The value is cast to int before formatting, which drops any fraction: a
                    // depth of 45.7 is shown as "45".
                    this.SetSelectedIndex(ref cboSamplingDepth, ((int)injectorData.SPMESamplingDepth).ToString());
                    // Time fields use the data object's ...String properties, so their display
                    // format is decided there and not here.
                    this.SetSelectedIndex(ref comboBoxSPMEExtractTime, dataInfo.SPMEExtractTimeString);
                    this.cboIncubationMode.SelectedIndex = (int)dataInfo.SPMEIncubationMode;
                    this.SetSelectedIndex(ref cboAnalysisTime, dataInfo.AnalysisTimeString);
                    this.SetSelectedIndex(ref comboBoxNeedleSpeedInVial, ((int)dataInfo.NeedleSpeedInVial).ToString());
                    this.chkHeatAgitatorFlag.Checked = dataInfo.HeatAgitatorFlag;
                    this.comboBoxSPMESynchroMode.SelectedIndex = (int)dataInfo.SPMESynchroMode;
                    this.SetSelectedIndex(ref cboExtractionTemperature, ((int)dataInfo.ExtractionTemperature).ToString());
                    this.SetSelectedIndex(ref cboAgitatorSpeed, ((int)dataInfo.AgitatorSpeed).ToString());
                    this.SetSelectedIndex(ref cboStirrerSpeed, ((int)dataInfo.StirrerSpeed).ToString());
                    this.SetSelectedIndex(ref cboIncubationTime, dataInfo.IncubationTimeString);
                    this.SetSelectedIndex(ref cboProgressiveIncubationTime, dataInfo.ProgressiveIncubationTimeString);
                    this.SetSelectedIndex(ref comboBoxSPMEInjectorDepth, ((int)injectorData.SPMEInjectorDepth).ToString());
                    this.SetSelectedIndex(ref comboBoxSPMEInjectorSpeed, ((int)injectorData.SPMEInjectorSpeed).ToString());
                    this.SetSelectedIndex(ref comboBoxSPMEDesorbTime, injectorData.SPMEDesorbTimeString);                    
               }
            }
            catch (Exception ex)
            {
                LogUtility.LogError(ex);
            }
            finally
            {
                m_Init = false;
            }
        }
        #endregion

        #region 数据是否修改过
        /// <summary>
        /// 数据是否修改过
        /// </summary>
        public override bool IsModified(TriPlusIIMethodData dataInfo)
        {
            try
            {
                // With no data to compare, the control reports that nothing changed.
                if (dataInfo == null)
                    return false;
                TriPlusIIGenericData injectorData = dataInfo.FirstInjectorData;
                if (this.comboBoxInjectionPort.SelectedIndex != (int)injectorData.InjectorPort)
                    return true;
                // Compares exact text with the default double format, so a stored depth of 40 only
                // matches a box that reads "40".
                if (string.Compare(this.cboSamplingDepth.Text, injectorData.SPMESamplingDepth.ToString()) != 0)
                    return true;
                if (this.cboSamplingDepthMode.SelectedIndex != (int)injectorData.SPMESamplingDepthMode)
                    return true;
                // Here the text is parsed first, so "5.0" and "5" both equal a stored 5.
                if (double.Parse(this.comboBoxSPMEExtractTime.Text) != dataInfo.SPMEExtractTime)
                    return true;
                if (double.Parse(this.comboBoxNeedleSpeedInVial.Text) != dataInfo.NeedleSpeedInVial)
                    return true;
                if (this.chkHeatAgitatorFlag.Checked != dataInfo.HeatAgitatorFlag)
                    return true;
                if (this.comboBoxSPMESynchroMode.SelectedIndex != (int)dataInfo.SPMESynchroMode)
                    return true;
                if (double.Parse(this.comboBoxSPMEInjectorDepth.Text) != injectorData.SPMEInjectorDepth)
                    return true;
                if (double.Parse(this.comboBoxSPMEInjectorSpeed.Text) != injectorData.SPMEInjectorSpeed)
                    return true;
                if (double.Parse(this.comboBoxSPMEDesorbTime.Text) != injectorData.SPMEDesorbTime)
                    return true;
                if (this.cboIncubationMode.SelectedIndex != (int)dataInfo.SPMEIncubationMode)
                    return true;
                // Analysis time is compared as text with AnalysisTimeString, so the box must match
                // that property's formatting exactly.
                if (string.Compare(cboAnalysisTime.Text, dataInfo.AnalysisTimeString) != 0)
                    return true;
                if (string.Compare(cboExtractionTemperature.Text, dataInfo.ExtractionTemperature.ToString()) != 0)
                    return true;
                if (string.Compare(cboAgitatorSpeed.Text, dataInfo.AgitatorSpeed.ToString()) != 0)
                    return true;
                if (string.Compare(cboStirrerSpeed.Text, dataInfo.StirrerSpeed.ToString()) != 0)
                    return true;
                if (string.Compare(cboIncubationTime.Text, dataInfo.IncubationTimeString) != 0)
                    return true;
                if (string.Compare(cboProgressiveIncubationTime.Text, dataInfo.ProgressiveIncubationTimeString) != 0)
                    return true;
            }
            catch (Exception ex)
            {
                // Any parse failure, such as an empty box, is logged and counted as a change, so
                // unreadable input is never reported as unchanged.
                LogUtility.LogError(ex);
                return true;
            }
            // This is reached when every field matches or when dataInfo is null.
            return false;
        }
        #endregion

        #region 界面控制
        /// <summary>
        /// 界面控制
        /// </summary>
        public override void SetupUI(TriPlusIIMethodData dataInfo)
        {
            try
            {
                if (dataInfo == null)
                    return;
                TriPlusIIGenericData injectorData = dataInfo.FirstInjectorData;
                // Clearing and refilling on each call keeps the module IDs in sync with the
                // current method objects and replaces the four resource items from the designer.
                comboBoxInjectionPort.Items.Clear();
                // Each item reads as the port's enum text followed by its module ID in braces.
                comboBoxInjectionPort.Items.Add(EnumToStringUtility.EnumToString(eInjectionPort.Injector_A) + " {" + dataInfo.MethodObjects.InjectorPortA_Module.ModuleID() + "}");
                comboBoxInjectionPort.Items.Add(EnumToStringUtility.EnumToString(eInjectionPort.Injector_B) + " {" + dataInfo.MethodObjects.InjectorPortB_Module.ModuleID() + "}");
                comboBoxInjectionPort.Items.Add(EnumToStringUtility.EnumToString(eInjectionPort.Injector_C) + " {" + dataInfo.MethodObjects.InjectorPortC_Module.ModuleID() + "}");
                comboBoxInjectionPort.Items.Add(EnumToStringUtility.EnumToString(eInjectionPort.Injector_D) + " {" + dataInfo.MethodObjects.InjectorPortD_Module.ModuleID() + "}");
                // Items.Clear drops the selection, so the port must be selected again after the
                // list is rebuilt.
                comboBoxInjectionPort.SelectedIndex = (int)injectorData.InjectorPort;
                // Applies state from the stored m_dataInfo; before SetData has stored an object
                // this does nothing.
                SetupUIOnDataChanged();
            }
            catch (Exception ex)
            {
                LogUtility.LogError(ex);
            }
        }

        /// <summary>
        /// Enable and visible states follow m_dataInfo, not the current combo box selections.
        /// </summary>
        protected override void SetupUIOnDataChanged()
        {
            if (m_dataInfo == null)
                return;
            TriPlusIIGenericData injectorData = m_dataInfo.FirstInjectorData;
            // Incubation modes other than Constant and Progressive leave the Enabled state as it
            // was.
            if (m_dataInfo.SPMEIncubationMode == eSPMEIncubationMode.Constant)
            {
                this.cboProgressiveIncubationTime.Enabled = false;
            }
            else if (m_dataInfo.SPMEIncubationMode == eSPMEIncubationMode.Progressive)
            {
                this.cboProgressiveIncubationTime.Enabled = true;
            }
            // In Standard mode the depth field is hidden but still read by GetData, so it must keep
            // a value that parses.
            if (injectorData.SPMESamplingDepthMode == eSamplingDepthModeHS.Standard)
            {
                lblSamplingDepth.Visible = false;
                cboSamplingDepth.Visible = false;
            }
            else
            {
                lblSamplingDepth.Visible = true;
                cboSamplingDepth.Visible = true;
            }

        }
        #endregion

        #endregion
        #region 私有方法
        /// <summary>
        /// 初始化
        /// </summary>
        private void Init()
        {

            // Item order here must match each enum's numeric values, since GetData, SetData and
            // IsModified convert by index.
            this.cboIncubationMode.Items.Clear();
            this.cboIncubationMode.Items.Add(EnumToStringUtility.EnumToString(eSPMEIncubationMode.Constant));
            this.cboIncubationMode.Items.Add(EnumToStringUtility.EnumToString(eSPMEIncubationMode.Progressive));

            // Clearing first replaces the two items the designer loaded from resources.
            this.comboBoxSPMESynchroMode.Items.Clear();
            this.comboBoxSPMESynchroMode.Items.Add(EnumToStringUtility.EnumToString(eSPMEGCSyncMode.WhenNeedleEnterInj));
            this.comboBoxSPMESynchroMode.Items.Add(EnumToStringUtility.EnumToString(eSPMEGCSyncMode.Delayed));

            this.cboSamplingDepthMode.Items.Clear();
            this.cboSamplingDepthMode.Items.Add(EnumToStringUtility.EnumToString(eSamplingDepthModeHS.Standard));
            this.cboSamplingDepthMode.Items.Add(EnumToStringUtility.EnumToString(eSamplingDepthModeHS.Custom));

            // Time lists are generated with a step of 0.1 and formatted by DoubleFormat; this one
            // starts at 0, while incubation, extraction and desorb times start at 0.1.
            List<string> l_valueList = NumberGeneratorUtility.DoubleNumbers(0, 600, 0.1, NumberGeneratorUtility.DoubleFormat);
            cboAnalysisTime.Items.Clear();
            AddItemsToComboBox(ref cboAnalysisTime, l_valueList);
           
         
            // Speed, temperature and depth lists are whole numbers with a step of 1, which matches
            // SetData's int-cast display.
            l_valueList = NumberGeneratorUtility.IntNumbers(2, 75, 1);
            comboBoxNeedleSpeedInVial.Items.Clear();
            AddItemsToComboBox(ref comboBoxNeedleSpeedInVial, l_valueList);

            l_valueList = NumberGeneratorUtility.IntNumbers(30, 200, 1);
            cboExtractionTemperature.Items.Clear();
            AddItemsToComboBox(ref cboExtractionTemperature, l_valueList);

            // The agitator list starts at 250, so a stored speed below that has no matching list
            // item.
            l_valueList = NumberGeneratorUtility.IntNumbers(250, 750, 1);
            cboAgitatorSpeed.Items.Clear();
            AddItemsToComboBox(ref cboAgitatorSpeed, l_valueList);

            l_valueList = NumberGeneratorUtility.IntNumbers(0, 1600, 1);
            cboStirrerSpeed.Items.Clear();
            AddItemsToComboBox(ref cboStirrerSpeed, l_valueList);

            l_valueList = NumberGeneratorUtility.DoubleNumbers(0.1, 600, 0.1, NumberGeneratorUtility.DoubleFormat);
            cboIncubationTime.Items.Clear();
            AddItemsToComboBox(ref cboIncubationTime, l_valueList);

            l_valueList = NumberGeneratorUtility.DoubleNumbers(0, 60, 0.1, NumberGeneratorUtility.DoubleFormat);
            cboProgressiveIncubationTime.Items.Clear();
            AddItemsToComboBox(ref cboProgressiveIncubationTime, l_valueList);

            // Sampling depth is generated from 20, while injector depth below is generated from
            // 18, both up to 70.
            l_valueList = NumberGeneratorUtility.IntNumbers(20, 70, 1);
            cboSamplingDepth.Items.Clear();
            AddItemsToComboBox(ref cboSamplingDepth, l_valueList);

            l_valueList = NumberGeneratorUtility.DoubleNumbers(0.1, 600, 0.1, NumberGeneratorUtility.DoubleFormat);
            comboBoxSPMEExtractTime.Items.Clear();
            AddItemsToComboBox(ref comboBoxSPMEExtractTime, l_valueList);

            l_valueList = NumberGeneratorUtility.DoubleNumbers(0.1, 600, 0.1, NumberGeneratorUtility.DoubleFormat);
            comboBoxSPMEDesorbTime.Items.Clear();
            AddItemsToComboBox(ref comboBoxSPMEDesorbTime, l_valueList);

            l_valueList = NumberGeneratorUtility.IntNumbers(18, 70, 1);
            comboBoxSPMEInjectorDepth.Items.Clear();
            AddItemsToComboBox(ref comboBoxSPMEInjectorDepth, l_valueList);

            l_valueList = NumberGeneratorUtility.IntNumbers(2, 100, 1);
            comboBoxSPMEInjectorSpeed.Items.Clear();
            AddItemsToComboBox(ref comboBoxSPMEInjectorSpeed, l_valueList);

            
        }
        #endregion
        #region 事件

        #region 孵化模式改变事件

        /// <summary>
        /// Runs both when the user picks a mode and when SetData assigns SelectedIndex, passing
        /// work to UpdateData inherited from MethodBaseCtrl.
        /// </summary>
        private void cboIncubationMode_SelectedIndexChanged(object sender, EventArgs e)
        {
            UpdateData();
        }

        #endregion

        #region 取样深度模式改变事件

        /// <summary>
        /// Runs both on user change and during SetData, and likewise passes work to the inherited
        /// UpdateData.
        /// </summary>
        private void cboSamplingDepthMode_SelectedIndexChanged(object sender, EventArgs e)
        {
            UpdateData();
        }
        #endregion

        #endregion

        #region 组件设计器生成的代码

        /// <summary>
        /// components is released only when it is non-null, while base.Dispose runs in every case.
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
        /// Builds the control tree: tableLayoutPanel1 stacks three rows (port and incubation mode,
        /// a two-column panel of extraction and sampling settings, then sync mode and analysis
        /// time), with texts and positions taken from the resource file; only the two mode combo
        /// boxes get event handlers.
        /// </summary>
        private void InitializeComponent()
        {
            ComponentResourceManager resources = new ComponentResourceManager(typeof(SPMEArrowMethodGeneralCtrl));
            this.tableLayoutPanel1 = new TableLayoutPanel();
            this.tableLayoutPanel4 = new TableLayoutPanel();
            this.groupBox1 = new GroupBox();
            this.comboBoxSPMESynchroMode = new ComboBox();
            this._Label_46 = new Label();
            this.groupBox2 = new GroupBox();
            this.cboAnalysisTime = new AutoCompleteComboBox();
            this._Label_2 = new Label();
            this.tableLayoutPanel2 = new TableLayoutPanel();
            this._FrameHS_1 = new GroupBox();
            this.cboIncubationMode = new ComboBox();
            this._Label_1 = new Label();
            this._FrameHS_0 = new GroupBox();
            this.comboBoxInjectionPort = new ComboBox();
            this._Label_0 = new Label();
            this.tableLayoutPanel3 = new TableLayoutPanel();
            this.tableLayoutPanel5 = new TableLayoutPanel();
            this._Frame_17 = new GroupBox();
            this.comboBoxSPMEInjectorSpeed = new AutoCompleteComboBox();
            this.label2 = new Label();
            this.comboBoxSPMEInjectorDepth = new AutoCompleteComboBox();
            this.comboBoxSPMEDesorbTime = new AutoCompleteComboBox();
            this._Label_31 = new Label();
            this._Label_30 = new Label();
            this._FrameHS_2 = new GroupBox();
            this.cboSamplingDepth = new AutoCompleteComboBox();
            this.cboSamplingDepthMode = new ComboBox();
            this._Label_47 = new Label();
            this.lblSamplingDepth = new Label();
            this.comboBoxNeedleSpeedInVial = new AutoCompleteComboBox();
            this._Label_35 = new Label();
            this.tableLayoutPanel6 = new TableLayoutPanel();
            this._FrameHS_4 = new GroupBox();
            this.cboStirrerSpeed = new AutoCompleteComboBox();
            this.label5 = new Label();
            this.cboProgressiveIncubationTime = new AutoCompleteComboBox();
            this.lblProgressiveExtractTime = new Label();
            this.comboBoxSPMEExtractTime = new AutoCompleteComboBox();
            this._Label_36 = new Label();
            this.groupBox3 = new GroupBox();
            this.cboExtractionTemperature = new AutoCompleteComboBox();
            this.label1 = new Label();
            this.groupBox4 = new GroupBox();
            this.cboAgitatorSpeed = new AutoCompleteComboBox();
            this.label4 = new Label();
            this.cboIncubationTime = new AutoCompleteComboBox();
            this._Label_4 = new Label();
            this.chkHeatAgitatorFlag = new CheckBox();
            this.label3 = new Label();
            this.tableLayoutPanel1.SuspendLayout();
            this.tableLayoutPanel4.SuspendLayout();
            this.groupBox1.SuspendLayout();
            this.groupBox2.SuspendLayout();
            this.tableLayoutPanel2.SuspendLayout();
            this._FrameHS_1.SuspendLayout();
            this._FrameHS_0.SuspendLayout();
            this.tableLayoutPanel3.SuspendLayout();
            this.tableLayoutPanel5.SuspendLayout();
            this._Frame_17.SuspendLayout();
            this._FrameHS_2.SuspendLayout();
            this.tableLayoutPanel6.SuspendLayout();
            this._FrameHS_4.SuspendLayout();
            this.groupBox3.SuspendLayout();
            this.groupBox4.SuspendLayout();
            this.SuspendLayout();
            // 
            // tableLayoutPanel1
            // 
            resources.ApplyResources(this.tableLayoutPanel1, "tableLayoutPanel1");
            this.tableLayoutPanel1.Controls.Add(this.tableLayoutPanel4, 0, 2);
            this.tableLayoutPanel1.Controls.Add(this.tableLayoutPanel2, 0, 0);
            this.tableLayoutPanel1.Controls.Add(this.tableLayoutPanel3, 0, 1);
            this.tableLayoutPanel1.Name = "tableLayoutPanel1";
            // 
            // tableLayoutPanel4
            // 
            resources.ApplyResources(this.tableLayoutPanel4, "tableLayoutPanel4");
            this.tableLayoutPanel4.Controls.Add(this.groupBox1, 0, 0);
            this.tableLayoutPanel4.Controls.Add(this.groupBox2, 0, 0);
            this.tableLayoutPanel4.Name = "tableLayoutPanel4";
            // 
            // groupBox1
            // 
            this.groupBox1.BackColor = SystemColors.Control;
            this.groupBox1.Controls.Add(this.comboBoxSPMESynchroMode);
            this.groupBox1.Controls.Add(this._Label_46);
            resources.ApplyResources(this.groupBox1, "groupBox1");
            this.groupBox1.ForeColor = SystemColors.ControlText;
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.TabStop = false;
            // 
            // comboBoxSPMESynchroMode
            // 
            resources.ApplyResources(this.comboBoxSPMESynchroMode, "comboBoxSPMESynchroMode");
            this.comboBoxSPMESynchroMode.BackColor = SystemColors.Window;
            this.comboBoxSPMESynchroMode.Cursor = Cursors.Default;
            this.comboBoxSPMESynchroMode.DropDownStyle = ComboBoxStyle.DropDownList;
            this.comboBoxSPMESynchroMode.ForeColor = SystemColors.WindowText;
            this.comboBoxSPMESynchroMode.Items.AddRange(new object[] {
                resources.GetString("comboBoxSPMESynchroMode.Items"),
                resources.GetString("comboBoxSPMESynchroMode.Items1")});
            this.comboBoxSPMESynchroMode.Name = "comboBoxSPMESynchroMode";
            // 
            // _Label_46
            // 
            this._Label_46.BackColor = SystemColors.Control;
            this._Label_46.Cursor = Cursors.Default;
            resources.ApplyResources(this._Label_46, "_Label_46");
            this._Label_46.ForeColor = SystemColors.ControlText;
            this._Label_46.Name = "_Label_46";
            // 
            // groupBox2
            // 
            this.groupBox2.BackColor = SystemColors.Control;
            this.groupBox2.Controls.Add(this.cboAnalysisTime);
            this.groupBox2.Controls.Add(this._Label_2);
            resources.ApplyResources(this.groupBox2, "groupBox2");
            this.groupBox2.ForeColor = SystemColors.ControlText;
            this.groupBox2.Name = "groupBox2";
            this.groupBox2.TabStop = false;
            // 
            // cboAnalysisTime
            // 
            resources.ApplyResources(this.cboAnalysisTime, "cboAnalysisTime");
            this.cboAnalysisTime.BackColor = SystemColors.Window;
            this.cboAnalysisTime.Cursor = Cursors.Default;
            this.cboAnalysisTime.ForeColor = SystemColors.WindowText;
            this.cboAnalysisTime.Name = "cboAnalysisTime";
            // 
            // _Label_2
            // 
            this._Label_2.BackColor = SystemColors.Control;
            this._Label_2.Cursor = Cursors.Default;
            resources.ApplyResources(this._Label_2, "_Label_2");
            this._Label_2.ForeColor = SystemColors.ControlText;
            this._Label_2.Name = "_Label_2";
            // 
            // tableLayoutPanel2
            // 
            resources.ApplyResources(this.tableLayoutPanel2, "tableLayoutPanel2");
            this.tableLayoutPanel2.Controls.Add(this._FrameHS_1, 0, 0);
            this.tableLayoutPanel2.Controls.Add(this._FrameHS_0, 0, 0);
            this.tableLayoutPanel2.Name = "tableLayoutPanel2";
            // 
            // _FrameHS_1
            // 
            this._FrameHS_1.BackColor = SystemColors.Control;
            this._FrameHS_1.Controls.Add(this.cboIncubationMode);
            this._FrameHS_1.Controls.Add(this._Label_1);
            resources.ApplyResources(this._FrameHS_1, "_FrameHS_1");
            this._FrameHS_1.ForeColor = SystemColors.ControlText;
            this._FrameHS_1.Name = "_FrameHS_1";
            this._FrameHS_1.TabStop = false;
            // 
            // cboIncubationMode
            // 
            resources.ApplyResources(this.cboIncubationMode, "cboIncubationMode");
            this.cboIncubationMode.BackColor = SystemColors.Window;
            this.cboIncubationMode.Cursor = Cursors.Default;
            this.cboIncubationMode.DropDownStyle = ComboBoxStyle.DropDownList;
            this.cboIncubationMode.ForeColor = SystemColors.WindowText;
            this.cboIncubationMode.Name = "cboIncubationMode";
            this.cboIncubationMode.SelectedIndexChanged += new EventHandler(this.cboIncubationMode_SelectedIndexChanged);
            // 
            // _Label_1
            // 
            this._Label_1.BackColor = SystemColors.Control;
            this._Label_1.Cursor = Cursors.Default;
            resources.ApplyResources(this._Label_1, "_Label_1");
            this._Label_1.ForeColor = SystemColors.ControlText;
            this._Label_1.Name = "_Label_1";
            // 
            // _FrameHS_0
            // 
            this._FrameHS_0.BackColor = SystemColors.Control;
            this._FrameHS_0.Controls.Add(this.comboBoxInjectionPort);
            this._FrameHS_0.Controls.Add(this._Label_0);
            resources.ApplyResources(this._FrameHS_0, "_FrameHS_0");
            this._FrameHS_0.ForeColor = SystemColors.ControlText;
            this._FrameHS_0.Name = "_FrameHS_0";
            this._FrameHS_0.TabStop = false;
            // 
            // comboBoxInjectionPort
            // 
            resources.ApplyResources(this.comboBoxInjectionPort, "comboBoxInjectionPort");
            this.comboBoxInjectionPort.BackColor = SystemColors.Window;
            this.comboBoxInjectionPort.Cursor = Cursors.Default;
            this.comboBoxInjectionPort.DropDownStyle = ComboBoxStyle.DropDownList;
            this.comboBoxInjectionPort.ForeColor = SystemColors.WindowText;
            this.comboBoxInjectionPort.Items.AddRange(new object[] {
                resources.GetString("comboBoxInjectionPort.Items"),
                resources.GetString("comboBoxInjectionPort.Items1"),
                resources.GetString("comboBoxInjectionPort.Items2"),
                resources.GetString("comboBoxInjectionPort.Items3")});
            this.comboBoxInjectionPort.Name = "comboBoxInjectionPort";
            // 
            // _Label_0
            // 
            this._Label_0.BackColor = SystemColors.Control;
            this._Label_0.Cursor = Cursors.Default;
            resources.ApplyResources(this._Label_0, "_Label_0");
            this._Label_0.ForeColor = SystemColors.ControlText;
            this._Label_0.Name = "_Label_0";
            // 
            // tableLayoutPanel3
            // 
            resources.ApplyResources(this.tableLayoutPanel3, "tableLayoutPanel3");
            this.tableLayoutPanel3.Controls.Add(this.tableLayoutPanel5, 1, 0);
            this.tableLayoutPanel3.Controls.Add(this.tableLayoutPanel6, 0, 0);
            this.tableLayoutPanel3.Name = "tableLayoutPanel3";
            // 
            // tableLayoutPanel5
            // 
            resources.ApplyResources(this.tableLayoutPanel5, "tableLayoutPanel5");
            this.tableLayoutPanel5.Controls.Add(this._Frame_17, 0, 1);
            this.tableLayoutPanel5.Controls.Add(this._FrameHS_2, 0, 0);
            this.tableLayoutPanel5.Name = "tableLayoutPanel5";
            // 
            // _Frame_17
            // 
            this._Frame_17.BackColor = SystemColors.Control;
            this._Frame_17.Controls.Add(this.comboBoxSPMEInjectorSpeed);
            this._Frame_17.Controls.Add(this.label2);
            this._Frame_17.Controls.Add(this.comboBoxSPMEInjectorDepth);
            this._Frame_17.Controls.Add(this.comboBoxSPMEDesorbTime);
            this._Frame_17.Controls.Add(this._Label_31);
            this._Frame_17.Controls.Add(this._Label_30);
            resources.ApplyResources(this._Frame_17, "_Frame_17");
            this._Frame_17.ForeColor = SystemColors.ControlText;
            this._Frame_17.Name = "_Frame_17";
            this._Frame_17.TabStop = false;
            // 
            // comboBoxSPMEInjectorSpeed
            // 
            resources.ApplyResources(this.comboBoxSPMEInjectorSpeed, "comboBoxSPMEInjectorSpeed");
            this.comboBoxSPMEInjectorSpeed.BackColor = SystemColors.Window;
            this.comboBoxSPMEInjectorSpeed.Cursor = Cursors.Default;
            this.comboBoxSPMEInjectorSpeed.ForeColor = SystemColors.WindowText;
            this.comboBoxSPMEInjectorSpeed.Name = "comboBoxSPMEInjectorSpeed";
            // 
            // label2
            // 
            this.label2.BackColor = SystemColors.Control;
            this.label2.Cursor = Cursors.Default;
            resources.ApplyResources(this.label2, "label2");
            this.label2.ForeColor = Color.Black;
            this.label2.Name = "label2";
            // 
            // comboBoxSPMEInjectorDepth
            // 
            resources.ApplyResources(this.comboBoxSPMEInjectorDepth, "comboBoxSPMEInjectorDepth");
            this.comboBoxSPMEInjectorDepth.BackColor = SystemColors.Window;
            this.comboBoxSPMEInjectorDepth.Cursor = Cursors.Default;
            this.comboBoxSPMEInjectorDepth.ForeColor = SystemColors.WindowText;
            this.comboBoxSPMEInjectorDepth.Name = "comboBoxSPMEInjectorDepth";
            // 
            // comboBoxSPMEDesorbTime
            // 
            resources.ApplyResources(this.comboBoxSPMEDesorbTime, "comboBoxSPMEDesorbTime");
            this.comboBoxSPMEDesorbTime.BackColor = SystemColors.Window;
            this.comboBoxSPMEDesorbTime.Cursor = Cursors.Default;
            this.comboBoxSPMEDesorbTime.ForeColor = SystemColors.WindowText;
            this.comboBoxSPMEDesorbTime.Name = "comboBoxSPMEDesorbTime";
            // 
            // _Label_31
            // 
            this._Label_31.BackColor = SystemColors.Control;
            this._Label_31.Cursor = Cursors.Default;
            resources.ApplyResources(this._Label_31, "_Label_31");
            this._Label_31.ForeColor = Color.Black;
            this._Label_31.Name = "_Label_31";
            // 
            // _Label_30
            // 
            this._Label_30.BackColor = SystemColors.Control;
            this._Label_30.Cursor = Cursors.Default;
            resources.ApplyResources(this._Label_30, "_Label_30");
            this._Label_30.ForeColor = SystemColors.ControlText;
            this._Label_30.Name = "_Label_30";
            // 
            // _FrameHS_2
            // 
            this._FrameHS_2.BackColor = SystemColors.Control;
            this._FrameHS_2.Controls.Add(this.cboSamplingDepth);
            this._FrameHS_2.Controls.Add(this.cboSamplingDepthMode);
            this._FrameHS_2.Controls.Add(this._Label_47);
            this._FrameHS_2.Controls.Add(this.lblSamplingDepth);
            this._FrameHS_2.Controls.Add(this.comboBoxNeedleSpeedInVial);
            this._FrameHS_2.Controls.Add(this._Label_35);
            resources.ApplyResources(this._FrameHS_2, "_FrameHS_2");
            this._FrameHS_2.ForeColor = SystemColors.ControlText;
            this._FrameHS_2.Name = "_FrameHS_2";
            this._FrameHS_2.TabStop = false;
            // 
            // cboSamplingDepth
            // 
            resources.ApplyResources(this.cboSamplingDepth, "cboSamplingDepth");
            this.cboSamplingDepth.BackColor = SystemColors.Window;
            this.cboSamplingDepth.Cursor = Cursors.Default;
            this.cboSamplingDepth.ForeColor = SystemColors.WindowText;
            this.cboSamplingDepth.Name = "cboSamplingDepth";
            // 
            // cboSamplingDepthMode
            // 
            resources.ApplyResources(this.cboSamplingDepthMode, "cboSamplingDepthMode");
            this.cboSamplingDepthMode.BackColor = SystemColors.Window;
            this.cboSamplingDepthMode.Cursor = Cursors.Default;
            this.cboSamplingDepthMode.DropDownStyle = ComboBoxStyle.DropDownList;
            this.cboSamplingDepthMode.ForeColor = SystemColors.WindowText;
            this.cboSamplingDepthMode.Items.AddRange(new object[] {
                resources.GetString("cboSamplingDepthMode.Items"),
                resources.GetString("cboSamplingDepthMode.Items1")});
            this.cboSamplingDepthMode.Name = "cboSamplingDepthMode";
            this.cboSamplingDepthMode.SelectedIndexChanged += new EventHandler(this.cboSamplingDepthMode_SelectedIndexChanged);
            // 
            // _Label_47
            // 
            this._Label_47.BackColor = SystemColors.Control;
            this._Label_47.Cursor = Cursors.Default;
            resources.ApplyResources(this._Label_47, "_Label_47");
            this._Label_47.ForeColor = Color.Black;
            this._Label_47.Name = "_Label_47";
            // 
            // lblSamplingDepth
            // 
            this.lblSamplingDepth.BackColor = SystemColors.Control;
            this.lblSamplingDepth.Cursor = Cursors.Default;
            resources.ApplyResources(this.lblSamplingDepth, "lblSamplingDepth");
            this.lblSamplingDepth.ForeColor = Color.Black;
            this.lblSamplingDepth.Name = "lblSamplingDepth";
            // 
            // comboBoxNeedleSpeedInVial
            // 
            resources.ApplyResources(this.comboBoxNeedleSpeedInVial, "comboBoxNeedleSpeedInVial");
            this.comboBoxNeedleSpeedInVial.BackColor = SystemColors.Window;
            this.comboBoxNeedleSpeedInVial.Cursor = Cursors.Default;
            this.comboBoxNeedleSpeedInVial.ForeColor = SystemColors.WindowText;
            this.comboBoxNeedleSpeedInVial.Name = "comboBoxNeedleSpeedInVial";
            // 
            // _Label_35
            // 
            this._Label_35.BackColor = SystemColors.Control;
            this._Label_35.Cursor = Cursors.Default;
            resources.ApplyResources(this._Label_35, "_Label_35");
            this._Label_35.ForeColor = Color.Black;
            this._Label_35.Name = "_Label_35";
            // 
            // tableLayoutPanel6
            // 
            resources.ApplyResources(this.tableLayoutPanel6, "tableLayoutPanel6");
            this.tableLayoutPanel6.Controls.Add(this._FrameHS_4, 0, 2);
            this.tableLayoutPanel6.Controls.Add(this.groupBox3, 0, 0);
            this.tableLayoutPanel6.Controls.Add(this.groupBox4, 0, 1);
            this.tableLayoutPanel6.Name = "tableLayoutPanel6";
            // 
            // _FrameHS_4
            // 
            this._FrameHS_4.BackColor = SystemColors.Control;
            this._FrameHS_4.Controls.Add(this.cboStirrerSpeed);
            this._FrameHS_4.Controls.Add(this.label5);
            this._FrameHS_4.Controls.Add(this.cboProgressiveIncubationTime);
            this._FrameHS_4.Controls.Add(this.lblProgressiveExtractTime);
            this._FrameHS_4.Controls.Add(this.comboBoxSPMEExtractTime);
            this._FrameHS_4.Controls.Add(this._Label_36);
            resources.ApplyResources(this._FrameHS_4, "_FrameHS_4");
            this._FrameHS_4.ForeColor = SystemColors.ControlText;
            this._FrameHS_4.Name = "_FrameHS_4";
            this._FrameHS_4.TabStop = false;
            // 
            // cboStirrerSpeed
            // 
            resources.ApplyResources(this.cboStirrerSpeed, "cboStirrerSpeed");
            this.cboStirrerSpeed.BackColor = SystemColors.Window;
            this.cboStirrerSpeed.Cursor = Cursors.Default;
            this.cboStirrerSpeed.ForeColor = SystemColors.WindowText;
            this.cboStirrerSpeed.Name = "cboStirrerSpeed";
            // 
            // label5
            // 
            this.label5.BackColor = SystemColors.Control;
            this.label5.Cursor = Cursors.Default;
            resources.ApplyResources(this.label5, "label5");
            this.label5.ForeColor = SystemColors.ControlText;
            this.label5.Name = "label5";
            // 
            // cboProgressiveIncubationTime
            // 
            resources.ApplyResources(this.cboProgressiveIncubationTime, "cboProgressiveIncubationTime");
            this.cboProgressiveIncubationTime.BackColor = SystemColors.Window;
            this.cboProgressiveIncubationTime.Cursor = Cursors.Default;
            this.cboProgressiveIncubationTime.ForeColor = SystemColors.WindowText;
            this.cboProgressiveIncubationTime.Name = "cboProgressiveIncubationTime";
            // 
            // lblProgressiveExtractTime
            // 
            this.lblProgressiveExtractTime.BackColor = SystemColors.Control;
            this.lblProgressiveExtractTime.Cursor = Cursors.Default;
            resources.ApplyResources(this.lblProgressiveExtractTime, "lblProgressiveExtractTime");
            this.lblProgressiveExtractTime.ForeColor = SystemColors.ControlText;
            this.lblProgressiveExtractTime.Name = "lblProgressiveExtractTime";
            // 
            // comboBoxSPMEExtractTime
            // 
            resources.ApplyResources(this.comboBoxSPMEExtractTime, "comboBoxSPMEExtractTime");
            this.comboBoxSPMEExtractTime.BackColor = SystemColors.Window;
            this.comboBoxSPMEExtractTime.Cursor = Cursors.Default;
            this.comboBoxSPMEExtractTime.ForeColor = SystemColors.WindowText;
            this.comboBoxSPMEExtractTime.Name = "comboBoxSPMEExtractTime";
            // 
            // _Label_36
            // 
            this._Label_36.BackColor = SystemColors.Control;
            this._Label_36.Cursor = Cursors.Default;
            resources.ApplyResources(this._Label_36, "_Label_36");
            this._Label_36.ForeColor = SystemColors.ControlText;
            this._Label_36.Name = "_Label_36";
            // 
            // groupBox3
            // 
            this.groupBox3.Controls.Add(this.cboExtractionTemperature);
            this.groupBox3.Controls.Add(this.label1);
            resources.ApplyResources(this.groupBox3, "groupBox3");
            this.groupBox3.Name = "groupBox3";
            this.groupBox3.TabStop = false;
            // 
            // cboExtractionTemperature
            // 
            resources.ApplyResources(this.cboExtractionTemperature, "cboExtractionTemperature");
            this.cboExtractionTemperature.BackColor = SystemColors.Window;
            this.cboExtractionTemperature.Cursor = Cursors.Default;
            this.cboExtractionTemperature.ForeColor = SystemColors.WindowText;
            this.cboExtractionTemperature.Name = "cboExtractionTemperature";
            // 
            // label1
            // 
            resources.ApplyResources(this.label1, "label1");
            this.label1.Name = "label1";
            // 
            // groupBox4
            // 
            this.groupBox4.Controls.Add(this.cboAgitatorSpeed);
            this.groupBox4.Controls.Add(this.label4);
            this.groupBox4.Controls.Add(this.cboIncubationTime);
            this.groupBox4.Controls.Add(this._Label_4);
            this.groupBox4.Controls.Add(this.chkHeatAgitatorFlag);
            this.groupBox4.Controls.Add(this.label3);
            resources.ApplyResources(this.groupBox4, "groupBox4");
            this.groupBox4.Name = "groupBox4";
            this.groupBox4.TabStop = false;
            // 
            // cboAgitatorSpeed
            // 
            resources.ApplyResources(this.cboAgitatorSpeed, "cboAgitatorSpeed");
            this.cboAgitatorSpeed.BackColor = SystemColors.Window;
            this.cboAgitatorSpeed.Cursor = Cursors.Default;
            this.cboAgitatorSpeed.ForeColor = SystemColors.WindowText;
            this.cboAgitatorSpeed.Name = "cboAgitatorSpeed";
            // 
            // label4
            // 
            this.label4.BackColor = SystemColors.Control;
            this.label4.Cursor = Cursors.Default;
            resources.ApplyResources(this.label4, "label4");
            this.label4.ForeColor = SystemColors.ControlText;
            this.label4.Name = "label4";
            // 
            // cboIncubationTime
            // 
            resources.ApplyResources(this.cboIncubationTime, "cboIncubationTime");
            this.cboIncubationTime.BackColor = SystemColors.Window;
            this.cboIncubationTime.Cursor = Cursors.Default;
            this.cboIncubationTime.ForeColor = SystemColors.WindowText;
            this.cboIncubationTime.Name = "cboIncubationTime";
            // 
            // _Label_4
            // 
            this._Label_4.BackColor = SystemColors.Control;
            this._Label_4.Cursor = Cursors.Default;
            resources.ApplyResources(this._Label_4, "_Label_4");
            this._Label_4.ForeColor = SystemColors.ControlText;
            this._Label_4.Name = "_Label_4";
            // 
            // chkHeatAgitatorFlag
            // 
            resources.ApplyResources(this.chkHeatAgitatorFlag, "chkHeatAgitatorFlag");
            this.chkHeatAgitatorFlag.BackColor = SystemColors.Control;
            this.chkHeatAgitatorFlag.Cursor = Cursors.Default;
            this.chkHeatAgitatorFlag.ForeColor = SystemColors.ControlText;
            this.chkHeatAgitatorFlag.Name = "chkHeatAgitatorFlag";
            this.chkHeatAgitatorFlag.UseVisualStyleBackColor = false;
            // 
            // label3
            // 
            resources.ApplyResources(this.label3, "label3");
            this.label3.Name = "label3";
            // 
            // SPMEArrowMethodGeneralCtrl
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = AutoScaleMode.Font;
            this.BackColor = SystemColors.Control;
            this.Controls.Add(this.tableLayoutPanel1);
            this.Name = "SPMEArrowMethodGeneralCtrl";
            this.tableLayoutPanel1.ResumeLayout(false);
            this.tableLayoutPanel4.ResumeLayout(false);
            this.groupBox1.ResumeLayout(false);
            this.groupBox2.ResumeLayout(false);
            this.tableLayoutPanel2.ResumeLayout(false);
            this._FrameHS_1.ResumeLayout(false);
            this._FrameHS_0.ResumeLayout(false);
            this.tableLayoutPanel3.ResumeLayout(false);
            this.tableLayoutPanel5.ResumeLayout(false);
            this._Frame_17.ResumeLayout(false);
            this._FrameHS_2.ResumeLayout(false);
            this.tableLayoutPanel6.ResumeLayout(false);
            this._FrameHS_4.ResumeLayout(false);
            this.groupBox3.ResumeLayout(false);
            this.groupBox3.PerformLayout();
            this.groupBox4.ResumeLayout(false);
            this.groupBox4.PerformLayout();
            this.ResumeLayout(false);
        }

        #endregion
    }
}
