using System;
using System.Windows.Forms;

using Brimerel.TriPlusII.DataObjects;
using Brimerel.TriPlusII.Utilities;
using Brimerel.GCMS.Controls;

namespace Brimerel.TriPlusII.Controls
{
    /// <summary>
    /// Settings panel for the module choices of a headspace method: the four injector ports, the
    /// syringe and the agitator (incubation oven). Built like ITEXMethodConfigurationCtrl.
    /// </summary>
    public class HSMethodConfigurationCtrl : MethodBaseCtrl
    {
        /// <summary>Set by SetData (false) and SetData2 (true); see ITEXMethodConfigurationCtrl.</summary>
        private bool m_IsUIOverride = false;

        private TableLayoutPanel tableLayoutPanel;
        private ColoredComboBox comboBoxInjectionTypeA;
        private ColoredComboBox comboBoxInjectionTypeB;
        private ColoredComboBox comboBoxInjectionTypeC;
        private ColoredComboBox comboBoxInjectionTypeD;
        private ColoredComboBox comboBoxSyringID;
        private ColoredComboBox comboBoxAgitatorID;

        public HSMethodConfigurationCtrl()
        {
            InitializeComponent();
        }

        public override void GetData(ref TriPlusIIMethodData dataInfo)
        {
            try
            {
                dataInfo.MethodObjects.InjectorPortA_Module = (InjectorModule)comboBoxInjectionTypeA.SelectedItem.Tag;
                dataInfo.MethodObjects.InjectorPortB_Module = (InjectorModule)comboBoxInjectionTypeB.SelectedItem.Tag;
                dataInfo.MethodObjects.InjectorPortC_Module = (InjectorModule)comboBoxInjectionTypeC.SelectedItem.Tag;
                dataInfo.MethodObjects.InjectorPortD_Module = (InjectorModule)comboBoxInjectionTypeD.SelectedItem.Tag;
                dataInfo.MethodObjects.Syringe_Module = (SyringeModule)comboBoxSyringID.SelectedItem.Tag;
                if (comboBoxAgitatorID.Enabled)
                {
                    dataInfo.MethodObjects.Agitator_Module = (AgitatorModule)comboBoxAgitatorID.SelectedItem.Tag;
                }
            }
            catch (Exception ex)
            {
                LogUtility.LogError(ex);
            }
        }

        public override void SetData(TriPlusIIMethodData dataInfo)
        {
            SetData(dataInfo, false);
        }

        public void SetData2(TriPlusIIMethodData dataInfo)
        {
            SetData(dataInfo, true);
        }

        private void SetData(TriPlusIIMethodData dataInfo, bool isUIOverride)
        {
            try
            {
                if (dataInfo == null)
                {
                    return;
                }
                m_Init = true;
                this.m_dataInfo = dataInfo;
                m_IsUIOverride = isUIOverride;
                SetupUI(dataInfo);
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

        public override bool ValidateData(bool isOverride, ref string errMsg)
        {
            if (errMsg != null)
                errMsg = "";
            try
            {
                if (!this.Enabled)
                    return true;
                if (!MethodConfigurationUtility.ValidateSyringe(this.m_dataInfo, (SyringeModule)this.comboBoxSyringID.SelectedItem.Tag, ref errMsg))
                    return false;
            }
            catch (Exception ex)
            {
                LogUtility.LogError(ex);
            }
            return true;
        }

        public override void SetupUI(TriPlusIIMethodData dataInfo)
        {
            try
            {
                if (dataInfo == null)
                {
                    return;
                }
                this.Enabled = !dataInfo.IsCustomMethod();

                MethodConfigurationUtility.SetupCombobox(ref comboBoxInjectionTypeA, new InjectorModule(), dataInfo.MethodObjects.InjectorPortA_Module, dataInfo.InstrumentObjects.Injectors.ToArray());
                if (m_IsUIOverride)
                    SetSelectedIndex2(ref comboBoxInjectionTypeA, dataInfo.MethodObjects.InjectorPortA_Module.ModuleID());
                else
                    SetSelectedIndex(ref comboBoxInjectionTypeA, dataInfo.MethodObjects.InjectorPortA_Module.ModuleID());

                MethodConfigurationUtility.SetupCombobox(ref comboBoxInjectionTypeB, new InjectorModule(), dataInfo.MethodObjects.InjectorPortB_Module, dataInfo.InstrumentObjects.Injectors.ToArray());
                SetSelectedIndex(ref comboBoxInjectionTypeB, dataInfo.MethodObjects.InjectorPortB_Module.ModuleID());
                MethodConfigurationUtility.SetupCombobox(ref comboBoxInjectionTypeC, new InjectorModule(), dataInfo.MethodObjects.InjectorPortC_Module, dataInfo.InstrumentObjects.Injectors.ToArray());
                SetSelectedIndex(ref comboBoxInjectionTypeC, dataInfo.MethodObjects.InjectorPortC_Module.ModuleID());
                MethodConfigurationUtility.SetupCombobox(ref comboBoxInjectionTypeD, new InjectorModule(), dataInfo.MethodObjects.InjectorPortD_Module, dataInfo.InstrumentObjects.Injectors.ToArray());
                SetSelectedIndex(ref comboBoxInjectionTypeD, dataInfo.MethodObjects.InjectorPortD_Module.ModuleID());

                MethodConfigurationUtility.SetupComboboxSyringe(ref comboBoxSyringID, new SyringeModule(), dataInfo.MethodObjects.Syringe_Module, dataInfo);
                if (m_IsUIOverride)
                    SetSelectedIndex2(ref comboBoxSyringID, dataInfo.MethodObjects.Syringe_Module.ModuleID());
                else
                    SetSelectedIndex(ref comboBoxSyringID, dataInfo.MethodObjects.Syringe_Module.ModuleID());

                MethodConfigurationUtility.SetupCombobox(ref comboBoxAgitatorID, new AgitatorModule(), dataInfo.MethodObjects.Agitator_Module, dataInfo.InstrumentObjects.Agitators.ToArray());
                if (comboBoxAgitatorID.Enabled)
                {
                    if (m_IsUIOverride)
                        SetSelectedIndex2(ref comboBoxAgitatorID, dataInfo.MethodObjects.Agitator_Module.ModuleID());
                    else
                        SetSelectedIndex(ref comboBoxAgitatorID, dataInfo.MethodObjects.Agitator_Module.ModuleID());
                }
                else
                    SetSelectedIndex(ref comboBoxAgitatorID, ResourceUtility.GetString("General_None"));
            }
            catch (Exception ex)
            {
                LogUtility.LogError(ex);
            }
        }

        public override bool IsModified(TriPlusIIMethodData dataInfo)
        {
            if (dataInfo == null)
            {
                return false;
            }
            try
            {
                TriPlusIIInstObjectData objects = dataInfo.MethodObjects;
                if (String.Compare(comboBoxInjectionTypeA.SelectedItem.Text, objects.InjectorPortA_Module.ModuleID()) != 0
                    || String.Compare(comboBoxInjectionTypeB.SelectedItem.Text, objects.InjectorPortB_Module.ModuleID()) != 0
                    || String.Compare(comboBoxInjectionTypeC.SelectedItem.Text, objects.InjectorPortC_Module.ModuleID()) != 0
                    || String.Compare(comboBoxInjectionTypeD.SelectedItem.Text, objects.InjectorPortD_Module.ModuleID()) != 0
                    || String.Compare(comboBoxSyringID.SelectedItem.Text, objects.Syringe_Module.ModuleID()) != 0)
                {
                    return true;
                }
                if (comboBoxAgitatorID.Enabled && String.Compare(comboBoxAgitatorID.SelectedItem.Text, objects.Agitator_Module.ModuleID()) != 0)
                {
                    return true;
                }
            }
            catch (Exception ex)
            {
                LogUtility.LogError(ex);
            }
            return false;
        }

        private ColoredComboBox AddRow(string labelKey, int row)
        {
            Label label = new Label();
            label.Text = ResourceUtility.GetString(labelKey);
            label.AutoSize = true;
            label.Anchor = AnchorStyles.Left;
            ColoredComboBox comboBox = new ColoredComboBox();
            comboBox.HighLightColor = System.Drawing.Color.FromArgb(235, 237, 249);
            comboBox.InActiveColor = System.Drawing.SystemColors.Control;
            comboBox.Dock = DockStyle.Fill;
            comboBox.SelectedIndex = -1;
            this.tableLayoutPanel.Controls.Add(label, 0, row);
            this.tableLayoutPanel.Controls.Add(comboBox, 1, row);
            return comboBox;
        }

        private void InitializeComponent()
        {
            this.tableLayoutPanel = new TableLayoutPanel();
            this.tableLayoutPanel.SuspendLayout();
            this.SuspendLayout();
            this.tableLayoutPanel.ColumnCount = 2;
            this.tableLayoutPanel.ColumnStyles.Add(new ColumnStyle(SizeType.Absolute, 160F));
            this.tableLayoutPanel.ColumnStyles.Add(new ColumnStyle(SizeType.Absolute, 240F));
            this.tableLayoutPanel.Dock = DockStyle.Fill;
            this.tableLayoutPanel.AutoScroll = true;
            this.tableLayoutPanel.Name = "tableLayoutPanel";
            this.comboBoxInjectionTypeA = AddRow("eInjectionPort_Injector_A", 0);
            this.comboBoxInjectionTypeB = AddRow("eInjectionPort_Injector_B", 1);
            this.comboBoxInjectionTypeC = AddRow("eInjectionPort_Injector_C", 2);
            this.comboBoxInjectionTypeD = AddRow("eInjectionPort_Injector_D", 3);
            this.comboBoxSyringID = AddRow("PageName_HS_Syringe", 4);
            this.comboBoxAgitatorID = AddRow("Method_Parameter_HeatAgitator", 5);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.BackColor = System.Drawing.SystemColors.Control;
            this.Controls.Add(this.tableLayoutPanel);
            this.Name = "HSMethodConfigurationCtrl";
            this.Size = new System.Drawing.Size(420, 220);
            this.tableLayoutPanel.ResumeLayout(false);
            this.ResumeLayout(false);
        }
    }
}
