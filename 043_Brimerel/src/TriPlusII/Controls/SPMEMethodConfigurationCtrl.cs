/*
 * Binds the module-selection part of a method to a set of combo boxes: injector ports A to D, a
 * fiber conditioning port, the syringe, a wash station, an agitator and an internal standard
 * station. SetData or SetData2 stores the method object and calls SetupUI, which fills each combo
 * from the instrument's module lists and selects the module the method names. GetData copies the
 * selected combo tags back into the method's module fields, IsModified compares selected texts
 * with the stored module IDs, and ValidateData checks that the chosen modules can support the
 * method's timed steps. The stored m_dataInfo is shared by all of them, so SetData or SetData2
 * must run before GetData() or ValidateData.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;
using Brimerel.TriPlusII.DataObjects;
using Brimerel.TriPlusII.Utilities;

namespace Brimerel.TriPlusII.Controls
{
    public class SPMEMethodConfigurationCtrl : MethodBaseCtrl
    {
        #region private member var
        /// <summary>
        /// Set false by SetData and true by SetData2; SetupUI reads it to choose SetSelectedIndex2
        /// over SetSelectedIndex for port A, the syringe and the agitator.
        /// </summary>
        private bool            m_IsUIOverride = false;
        #endregion

        #region public methods
        public SPMEMethodConfigurationCtrl()
        {
            InitializeComponent();

            // InitializeComponent must run first because it creates both panels; the minimum
            // scroll size equals the inner panel's designed size, so the outer panel shows scroll
            // bars whenever the control is smaller than that layout.
            tableLayoutPanel.AutoScroll = true;
            tableLayoutPanel.AutoScrollMinSize = tableLayoutPanel1.Size;
        }

        /// <summary>
        /// Writes into the object last passed to SetData or SetData2, so calling it before either
        /// uses whatever m_dataInfo the base class holds.
        /// </summary>
        public void GetData()
        {
            GetData(ref m_dataInfo);
        }

        public override void GetData(ref TriPlusIIMethodData dataInfo)
        {
            try
            {
                // Each combo's selected item carries its module object in Tag; a null SelectedItem
                // or a Tag of another type throws here, the exception is logged below and the
                // assignments after it are skipped.
                dataInfo.MethodObjects.InjectorPortA_Module = (InjectorModule)comboBoxInjectionTypeA.SelectedItem.Tag;
                dataInfo.MethodObjects.InjectorPortB_Module = (InjectorModule)comboBoxInjectionTypeB.SelectedItem.Tag;
                dataInfo.MethodObjects.InjectorPortC_Module = (InjectorModule)comboBoxInjectionTypeC.SelectedItem.Tag;
                dataInfo.MethodObjects.InjectorPortD_Module = (InjectorModule)comboBoxInjectionTypeD.SelectedItem.Tag;
                // Optional combos are read only when enabled, so a disabled one leaves the
                // method's existing module field untouched.
                if (comboBoxFiberConditioningPort.Enabled)
                {
                    dataInfo.MethodObjects.FiberConditioningPort_Module = (InjectorModule)comboBoxFiberConditioningPort.SelectedItem.Tag;
                }
                dataInfo.MethodObjects.Syringe_Module = (SyringeModule)comboBoxSyringID.SelectedItem.Tag;
                if (comboBoxPreWashStationID.Enabled)
                {
                    dataInfo.MethodObjects.PreWashStation_Module = (WashStationModule)comboBoxPreWashStationID.SelectedItem.Tag;
                }
                if (comboBoxAgitatorID.Enabled)
                {
                    dataInfo.MethodObjects.Agitator_Module = (AgitatorModule)comboBoxAgitatorID.SelectedItem.Tag;
                }
                if (comboBoxIntStandardStationID.Enabled)
                {
                    dataInfo.MethodObjects.IntStandardStation_Module = (WashStationModule)comboBoxIntStandardStationID.SelectedItem.Tag;
                }
            }
            catch (Exception ex)
            {
                LogUtility.LogError(ex);
            }
        }

        public override void SetData(TriPlusIIMethodData dataInfo)
        {
            try
            {
                if (dataInfo != null)
                {
                    // The flag stays true for the whole of SetupUI and is cleared in finally, even
                    // when setup throws.
                    m_Init = true;
                    m_dataInfo = dataInfo;
                    m_IsUIOverride = false;

                    SetupUI(dataInfo);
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

        public void SetData2(TriPlusIIMethodData dataInfo)
        {
            try
            {
                if (dataInfo != null)
                {
                    m_Init = true;
                    m_dataInfo = dataInfo;
                    // Same as SetData except for this flag, which lets SetupUI select modules even
                    // if one is disabled.
                    m_IsUIOverride = true;

                    SetupUI(dataInfo);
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

        public override bool ValidateData(bool isOverride, ref string errMsg)
        {
            bool bValid = true;

            // A null errMsg is kept null on purpose: every failure below then shows a message box
            // instead of returning text.
            if (errMsg != null)
                errMsg = "";

            try
            {
                // A disabled control, as SetupUI leaves it for a custom method, passes without any
                // check.
                if (!Enabled)
                    return true;

                if (!MethodConfigurationUtility.ValidateSyringe(m_dataInfo, (SyringeModule)comboBoxSyringID.SelectedItem.Tag, ref errMsg))
                    return false;

                // The station field is passed by ref, so the utility call can change the stored
                // internal standard station as well as the message.
                if (!MethodConfigurationUtility.ValidateWashStation(m_dataInfo, ref comboBoxIntStandardStationID, ref m_dataInfo.FirstInjectorData.SMPEIntStandardStation, " for Derivatization", isOverride, ref errMsg))
                {
                    return false;
                }

                //  If we want to do derivation, we need to have a valid station ID.
                if (m_dataInfo.IsConnected &&
                    !isOverride &&
                    (m_dataInfo.FirstInjectorData.SMPEIntStandardAdjTime > 0) && (m_dataInfo.FirstInjectorData.SMPEIntStandardVial != 0) && comboBoxIntStandardStationID.Enabled)
                {
                    // Reached only when connected, not overriding, with a positive adjust time, a
                    // nonzero vial and the station combo enabled; for example an adjust time of 5
                    // and vial 3 with a station of type None fails here.
                    WashStationModule stationModule = (WashStationModule)comboBoxIntStandardStationID.SelectedItem.Tag;
                    if (stationModule.Type == eModuleWashStationType.None)
                    {
                        string errorMsg = ResourceUtility.GetString("ConfigurationCtrl_MissingModuleDerivatization");
                        if (errMsg == null)
                        {
                            MessageBox.Show(this, errorMsg, GenericUtilities.GetDeviceName(m_dataInfo.Configuration.TriPlusType), MessageBoxButtons.OK, MessageBoxIcon.Error);
                        }
                        else
                        {
                            errMsg = errorMsg;
                        }
                        return false;
                    }
                }

                //  If we want to do conditioning and desorb, we need to have a valid fiber conditioning port.
                if (m_dataInfo.IsConnected && !isOverride)
                {
                    if ((m_dataInfo.FirstInjectorData.SPMEConditioningDesorbTime > 0) || (m_dataInfo.FirstInjectorData.SPMEPreConditioningDesorbTime > 0))
                    {
                        // This check reads the conditioning port from the data object rather than
                        // the combo; a desorb or pre-conditioning desorb time above zero with a
                        // null or empty port name fails.
                        string conditioningPort = m_dataInfo.GetConditioningPortObject();
                        if (string.IsNullOrEmpty(conditioningPort))
                        {
                            string errorMsg = ResourceUtility.GetString("ConfigurationCtrl_MissingModuleFiber");
                            if (errMsg == null)
                            {
                                MessageBox.Show(this, errorMsg, GenericUtilities.GetDeviceName(m_dataInfo.Configuration.TriPlusType), MessageBoxButtons.OK, MessageBoxIcon.Error);
                            }
                            else
                            {
                                errMsg = errorMsg;
                            }
                            return false;
                        }
                    }
                }


                // The pre-wash station field is passed by ref, so the utility call can change it
                // as well as the message.
                if (!MethodConfigurationUtility.ValidateWashStation(m_dataInfo, ref comboBoxPreWashStationID, ref m_dataInfo.PreWashData.WashStation, " for wash station", isOverride, ref errMsg))
                {
                    return false;
                }

                if (m_dataInfo.IsConnected && !isOverride)
                {
                    // Either a pre-wash or a post-wash requires a real station, yet the check is
                    // skipped when the wash combo is disabled.
                    if (m_dataInfo.PreWashData.IsWash || m_dataInfo.PostWashData.IsWash)
                    {
                        if (comboBoxPreWashStationID.Enabled)
                        {
                            WashStationModule stationModule = (WashStationModule)comboBoxPreWashStationID.SelectedItem.Tag;
                            if (stationModule.Type == eModuleWashStationType.None)
                            {
                                string errorMsg = ResourceUtility.GetString("ConfigurationCtrl_MissingModuleWashStation");
                                if (errMsg == null)
                                {
                                    MessageBox.Show(this, errorMsg, GenericUtilities.GetDeviceName(m_dataInfo.Configuration.TriPlusType), MessageBoxButtons.OK, MessageBoxIcon.Error);
                                }
                                else
                                {
                                    errMsg = errorMsg;
                                }
                                return false;
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                LogUtility.LogError(ex);
            }

            return bValid;
        }

        public override void SetupUI(TriPlusIIMethodData dataInfo)
        {
            try
            {
                if (dataInfo == null) return;

                // Disabling the whole control also makes ValidateData return true straight away.
                if (dataInfo.IsCustomMethod())
                    Enabled = false;
                else
                    Enabled = true;

                // Each combo is filled with a fresh empty module of the right type, the method's
                // current module and the instrument's modules of that kind; the Enabled state
                // tested further down is whatever this setup leaves.
                MethodConfigurationUtility.SetupCombobox(ref comboBoxInjectionTypeA, new InjectorModule(), dataInfo.MethodObjects.InjectorPortA_Module, dataInfo.InstrumentObjects.Injectors.ToArray());
                if (m_IsUIOverride)
                {
                    //  we can set even if one of the modules is disabled.
                    SetSelectedIndex2(ref comboBoxInjectionTypeA, dataInfo.MethodObjects.InjectorPortA_Module.ModuleID());
                }
                else
                {
                    SetSelectedIndex(ref comboBoxInjectionTypeA, dataInfo.MethodObjects.InjectorPortA_Module.ModuleID());
                }

                MethodConfigurationUtility.SetupCombobox(ref comboBoxInjectionTypeB, new InjectorModule(), dataInfo.MethodObjects.InjectorPortB_Module, dataInfo.InstrumentObjects.Injectors.ToArray());
                // Ports B to D always use SetSelectedIndex, whatever m_IsUIOverride holds.
                SetSelectedIndex(ref comboBoxInjectionTypeB, dataInfo.MethodObjects.InjectorPortB_Module.ModuleID());

                MethodConfigurationUtility.SetupCombobox(ref comboBoxInjectionTypeC, new InjectorModule(), dataInfo.MethodObjects.InjectorPortC_Module, dataInfo.InstrumentObjects.Injectors.ToArray());
                SetSelectedIndex(ref comboBoxInjectionTypeC, dataInfo.MethodObjects.InjectorPortC_Module.ModuleID());

                MethodConfigurationUtility.SetupCombobox(ref comboBoxInjectionTypeD, new InjectorModule(), dataInfo.MethodObjects.InjectorPortD_Module, dataInfo.InstrumentObjects.Injectors.ToArray());
                SetSelectedIndex(ref comboBoxInjectionTypeD, dataInfo.MethodObjects.InjectorPortD_Module.ModuleID());

                // Fiber conditioning candidates are conditioning stations, then arrow conditioning
                // stations, then injectors, in that order.
                List<Module> list = new List<Module>();
                foreach (Module module in dataInfo.InstrumentObjects.ConditioningStations)
                {
                    list.Add(module);
                }
                foreach (Module module in dataInfo.InstrumentObjects.ArrowConditioningStations)
                {
                    list.Add(module);
                }
                foreach (Module module in dataInfo.InstrumentObjects.Injectors)
                {
                    list.Add(module);
                }
                MethodConfigurationUtility.SetupCombobox(ref comboBoxFiberConditioningPort, new InjectorModule(), dataInfo.MethodObjects.FiberConditioningPort_Module, list.ToArray());
                if (comboBoxFiberConditioningPort.Enabled)
                {
                    SetSelectedIndex(ref comboBoxFiberConditioningPort, dataInfo.MethodObjects.FiberConditioningPort_Module.ModuleID());
                }
                else
                {
                    // A disabled combo shows the localized None text instead of the method's
                    // module.
                    SetSelectedIndex(ref comboBoxFiberConditioningPort, ResourceUtility.GetString("General_None"));
                }

                // The syringe setup receives the whole method object rather than a module array.
                MethodConfigurationUtility.SetupComboboxSyringe(ref comboBoxSyringID, new SyringeModule(), dataInfo.MethodObjects.Syringe_Module, dataInfo);
                if (m_IsUIOverride)
                {
                    //  we can set even if one of the modules is disabled.
                    SetSelectedIndex2(ref comboBoxSyringID, dataInfo.MethodObjects.Syringe_Module.ModuleID());
                }
                else
                {
                    SetSelectedIndex(ref comboBoxSyringID, dataInfo.MethodObjects.Syringe_Module.ModuleID());
                }

                MethodConfigurationUtility.SetupCombobox(ref comboBoxPreWashStationID, new WashStationModule(), dataInfo.MethodObjects.PreWashStation_Module, dataInfo.InstrumentObjects.WashStations.ToArray());
                if (comboBoxPreWashStationID.Enabled)
                {
                    SetSelectedIndex(ref comboBoxPreWashStationID, dataInfo.MethodObjects.PreWashStation_Module.ModuleID());
                }
                else
                {
                    SetSelectedIndex(ref comboBoxPreWashStationID, ResourceUtility.GetString("General_None"));
                }

                MethodConfigurationUtility.SetupCombobox(ref comboBoxAgitatorID, new AgitatorModule(), dataInfo.MethodObjects.Agitator_Module, dataInfo.InstrumentObjects.Agitators.ToArray());
                if (comboBoxAgitatorID.Enabled)
                {
                    if (m_IsUIOverride)
                    {
                        //  we can set even if one of the modules is disabled.
                        SetSelectedIndex2(ref comboBoxAgitatorID, dataInfo.MethodObjects.Agitator_Module.ModuleID());
                    }
                    else
                    {
                        SetSelectedIndex(ref comboBoxAgitatorID, dataInfo.MethodObjects.Agitator_Module.ModuleID());
                    }
                }
                else
                {
                    SetSelectedIndex(ref comboBoxAgitatorID, ResourceUtility.GetString("General_None"));
                }

                {   //  we do not derivatize with wash modules.
                    // Only Fast_Wash stations are left out. Every other type, None included, stays
                    // selectable.
                    List<WashStationModule> list2 = new List<WashStationModule>();
                    // Filters the instrument's wash stations by type before the combo is filled.
                    foreach (WashStationModule module in dataInfo.InstrumentObjects.WashStations)
                    {
                        if (module.Type != eModuleWashStationType.Fast_Wash)
                        {
                            list2.Add(module);
                        }
                    }
                    MethodConfigurationUtility.SetupCombobox(ref comboBoxIntStandardStationID, new WashStationModule(), dataInfo.MethodObjects.IntStandardStation_Module, list2.ToArray());
                    if (comboBoxIntStandardStationID.Enabled)
                    {
                        SetSelectedIndex(ref comboBoxIntStandardStationID, dataInfo.MethodObjects.IntStandardStation_Module.ModuleID());
                    }
                    else
                    {
                        SetSelectedIndex(ref comboBoxIntStandardStationID, ResourceUtility.GetString("General_None"));
                    }
                }
            }
            catch (Exception ex)
            {
                LogUtility.LogError(ex);
            }
        }

        /// <summary>
        /// Returns true on the first combo whose selected text differs from the stored module ID;
        /// disabled optional combos are not compared, and a null dataInfo or a thrown exception
        /// gives false.
        /// </summary>
        public override bool IsModified(TriPlusIIMethodData dataInfo)
        {
            if (dataInfo == null)
                return false;

            try
            {
                // string.Compare here is case-sensitive, so IDs differing only in letter case
                // count as modified.
                if (string.Compare(comboBoxInjectionTypeA.SelectedItem.Text, dataInfo.MethodObjects.InjectorPortA_Module.ModuleID()) != 0)
                    return true;

                if (string.Compare(comboBoxInjectionTypeB.SelectedItem.Text, dataInfo.MethodObjects.InjectorPortB_Module.ModuleID()) != 0)
                    return true;

                if (string.Compare(comboBoxInjectionTypeC.SelectedItem.Text, dataInfo.MethodObjects.InjectorPortC_Module.ModuleID()) != 0)
                    return true;

                if (string.Compare(comboBoxInjectionTypeD.SelectedItem.Text, dataInfo.MethodObjects.InjectorPortD_Module.ModuleID()) != 0)
                    return true;

                if (comboBoxFiberConditioningPort.Enabled && string.Compare(comboBoxFiberConditioningPort.SelectedItem.Text, dataInfo.MethodObjects.FiberConditioningPort_Module.ModuleID()) != 0)
                    return true;

                if (string.Compare(comboBoxSyringID.SelectedItem.Text, dataInfo.MethodObjects.Syringe_Module.ModuleID()) != 0)
                    return true;

                if (comboBoxPreWashStationID.Enabled && string.Compare(comboBoxPreWashStationID.SelectedItem.Text, dataInfo.MethodObjects.PreWashStation_Module.ModuleID()) != 0)
                    return true;

                if (comboBoxAgitatorID.Enabled && string.Compare(comboBoxAgitatorID.SelectedItem.Text, dataInfo.MethodObjects.Agitator_Module.ModuleID()) != 0)
                    return true;

                if (comboBoxIntStandardStationID.Enabled && string.Compare(comboBoxIntStandardStationID.SelectedItem.Text, dataInfo.MethodObjects.IntStandardStation_Module.ModuleID()) != 0)
                    return true;
            }
            catch (Exception ex)
            {
                LogUtility.LogError(ex);
            }

            return false;
        }
        #endregion

        #region protected methods
        /// <summary>
        /// Disposes the designer's component container before the base control.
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
        /// Places injectors in row 0, syringe in row 1, wash station in row 2, internal standard
        /// station in row 3 and agitator in row 4; each combo starts with SelectedIndex -1, so
        /// nothing is selected until SetupUI runs.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(SPMEMethodConfigurationCtrl));
            this.tableLayoutPanel = new System.Windows.Forms.TableLayoutPanel();
            this.tableLayoutPanel1 = new System.Windows.Forms.TableLayoutPanel();
            this.groupBoxWashStation = new System.Windows.Forms.GroupBox();
            this.label10 = new System.Windows.Forms.Label();
            this.comboBoxPreWashStationID = new Brimerel.GCMS.Controls.ColoredComboBox();
            this.label11 = new System.Windows.Forms.Label();
            this.groupBoxInternalStandardStation = new System.Windows.Forms.GroupBox();
            this.comboBoxIntStandardStationID = new Brimerel.GCMS.Controls.ColoredComboBox();
            this.labelStation = new System.Windows.Forms.Label();
            this.groupBox1 = new System.Windows.Forms.GroupBox();
            this.label7 = new System.Windows.Forms.Label();
            this.label9 = new System.Windows.Forms.Label();
            this.comboBoxAgitatorID = new Brimerel.GCMS.Controls.ColoredComboBox();
            this.groupBox4 = new System.Windows.Forms.GroupBox();
            this.label2 = new System.Windows.Forms.Label();
            this.comboBoxSyringID = new Brimerel.GCMS.Controls.ColoredComboBox();
            this.labelSyringID = new System.Windows.Forms.Label();
            this.groupBoxInjectors = new System.Windows.Forms.GroupBox();
            this.label1 = new System.Windows.Forms.Label();
            this.comboBoxFiberConditioningPort = new Brimerel.GCMS.Controls.ColoredComboBox();
            this.comboBoxInjectionTypeD = new Brimerel.GCMS.Controls.ColoredComboBox();
            this.comboBoxInjectionTypeC = new Brimerel.GCMS.Controls.ColoredComboBox();
            this.comboBoxInjectionTypeB = new Brimerel.GCMS.Controls.ColoredComboBox();
            this.comboBoxInjectionTypeA = new Brimerel.GCMS.Controls.ColoredComboBox();
            this.label8 = new System.Windows.Forms.Label();
            this.label6 = new System.Windows.Forms.Label();
            this.label5 = new System.Windows.Forms.Label();
            this.label4 = new System.Windows.Forms.Label();
            this.label3 = new System.Windows.Forms.Label();
            this.tableLayoutPanel.SuspendLayout();
            this.tableLayoutPanel1.SuspendLayout();
            this.groupBoxWashStation.SuspendLayout();
            this.groupBoxInternalStandardStation.SuspendLayout();
            this.groupBox1.SuspendLayout();
            this.groupBox4.SuspendLayout();
            this.groupBoxInjectors.SuspendLayout();
            this.SuspendLayout();
            // 
            // tableLayoutPanel
            // 
            resources.ApplyResources(this.tableLayoutPanel, "tableLayoutPanel");
            this.tableLayoutPanel.Controls.Add(this.tableLayoutPanel1, 0, 0);
            this.tableLayoutPanel.Name = "tableLayoutPanel";
            // 
            // tableLayoutPanel1
            // 
            resources.ApplyResources(this.tableLayoutPanel1, "tableLayoutPanel1");
            this.tableLayoutPanel1.Controls.Add(this.groupBoxWashStation, 0, 2);
            this.tableLayoutPanel1.Controls.Add(this.groupBoxInternalStandardStation, 0, 3);
            this.tableLayoutPanel1.Controls.Add(this.groupBox1, 0, 4);
            this.tableLayoutPanel1.Controls.Add(this.groupBox4, 0, 1);
            this.tableLayoutPanel1.Controls.Add(this.groupBoxInjectors, 0, 0);
            this.tableLayoutPanel1.Name = "tableLayoutPanel1";
            // 
            // groupBoxWashStation
            // 
            this.groupBoxWashStation.Controls.Add(this.label10);
            this.groupBoxWashStation.Controls.Add(this.comboBoxPreWashStationID);
            this.groupBoxWashStation.Controls.Add(this.label11);
            resources.ApplyResources(this.groupBoxWashStation, "groupBoxWashStation");
            this.groupBoxWashStation.Name = "groupBoxWashStation";
            this.groupBoxWashStation.TabStop = false;
            // 
            // label10
            // 
            resources.ApplyResources(this.label10, "label10");
            this.label10.Name = "label10";
            this.label10.UseMnemonic = false;
            // 
            // comboBoxPreWashStationID
            // 
            this.comboBoxPreWashStationID.HighLightColor = System.Drawing.Color.FromArgb(((int)(((byte)(235)))), ((int)(((byte)(237)))), ((int)(((byte)(249)))));
            this.comboBoxPreWashStationID.InActiveColor = System.Drawing.SystemColors.Control;
            resources.ApplyResources(this.comboBoxPreWashStationID, "comboBoxPreWashStationID");
            this.comboBoxPreWashStationID.Name = "comboBoxPreWashStationID";
            this.comboBoxPreWashStationID.SelectedIndex = -1;
            // 
            // label11
            // 
            resources.ApplyResources(this.label11, "label11");
            this.label11.Name = "label11";
            this.label11.UseMnemonic = false;
            // 
            // groupBoxInternalStandardStation
            // 
            this.groupBoxInternalStandardStation.Controls.Add(this.comboBoxIntStandardStationID);
            this.groupBoxInternalStandardStation.Controls.Add(this.labelStation);
            resources.ApplyResources(this.groupBoxInternalStandardStation, "groupBoxInternalStandardStation");
            this.groupBoxInternalStandardStation.Name = "groupBoxInternalStandardStation";
            this.groupBoxInternalStandardStation.TabStop = false;
            // 
            // comboBoxIntStandardStationID
            // 
            this.comboBoxIntStandardStationID.HighLightColor = System.Drawing.Color.FromArgb(((int)(((byte)(235)))), ((int)(((byte)(237)))), ((int)(((byte)(249)))));
            this.comboBoxIntStandardStationID.InActiveColor = System.Drawing.SystemColors.Control;
            resources.ApplyResources(this.comboBoxIntStandardStationID, "comboBoxIntStandardStationID");
            this.comboBoxIntStandardStationID.Name = "comboBoxIntStandardStationID";
            this.comboBoxIntStandardStationID.SelectedIndex = -1;
            // 
            // labelStation
            // 
            resources.ApplyResources(this.labelStation, "labelStation");
            this.labelStation.Name = "labelStation";
            this.labelStation.UseMnemonic = false;
            // 
            // groupBox1
            // 
            this.groupBox1.Controls.Add(this.label7);
            this.groupBox1.Controls.Add(this.label9);
            this.groupBox1.Controls.Add(this.comboBoxAgitatorID);
            resources.ApplyResources(this.groupBox1, "groupBox1");
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.TabStop = false;
            // 
            // label7
            // 
            resources.ApplyResources(this.label7, "label7");
            this.label7.Name = "label7";
            // 
            // label9
            // 
            resources.ApplyResources(this.label9, "label9");
            this.label9.Name = "label9";
            this.label9.UseMnemonic = false;
            // 
            // comboBoxAgitatorID
            // 
            this.comboBoxAgitatorID.HighLightColor = System.Drawing.Color.FromArgb(((int)(((byte)(235)))), ((int)(((byte)(237)))), ((int)(((byte)(249)))));
            this.comboBoxAgitatorID.InActiveColor = System.Drawing.SystemColors.Control;
            resources.ApplyResources(this.comboBoxAgitatorID, "comboBoxAgitatorID");
            this.comboBoxAgitatorID.Name = "comboBoxAgitatorID";
            this.comboBoxAgitatorID.SelectedIndex = -1;
            // 
            // groupBox4
            // 
            this.groupBox4.Controls.Add(this.label2);
            this.groupBox4.Controls.Add(this.comboBoxSyringID);
            this.groupBox4.Controls.Add(this.labelSyringID);
            resources.ApplyResources(this.groupBox4, "groupBox4");
            this.groupBox4.Name = "groupBox4";
            this.groupBox4.TabStop = false;
            // 
            // label2
            // 
            resources.ApplyResources(this.label2, "label2");
            this.label2.Name = "label2";
            // 
            // comboBoxSyringID
            // 
            this.comboBoxSyringID.HighLightColor = System.Drawing.Color.FromArgb(((int)(((byte)(235)))), ((int)(((byte)(237)))), ((int)(((byte)(249)))));
            this.comboBoxSyringID.InActiveColor = System.Drawing.SystemColors.Control;
            resources.ApplyResources(this.comboBoxSyringID, "comboBoxSyringID");
            this.comboBoxSyringID.Name = "comboBoxSyringID";
            this.comboBoxSyringID.SelectedIndex = -1;
            // 
            // labelSyringID
            // 
            resources.ApplyResources(this.labelSyringID, "labelSyringID");
            this.labelSyringID.Name = "labelSyringID";
            this.labelSyringID.UseMnemonic = false;
            // 
            // groupBoxInjectors
            // 
            this.groupBoxInjectors.Controls.Add(this.label1);
            this.groupBoxInjectors.Controls.Add(this.comboBoxFiberConditioningPort);
            this.groupBoxInjectors.Controls.Add(this.comboBoxInjectionTypeD);
            this.groupBoxInjectors.Controls.Add(this.comboBoxInjectionTypeC);
            this.groupBoxInjectors.Controls.Add(this.comboBoxInjectionTypeB);
            this.groupBoxInjectors.Controls.Add(this.comboBoxInjectionTypeA);
            this.groupBoxInjectors.Controls.Add(this.label8);
            this.groupBoxInjectors.Controls.Add(this.label6);
            this.groupBoxInjectors.Controls.Add(this.label5);
            this.groupBoxInjectors.Controls.Add(this.label4);
            this.groupBoxInjectors.Controls.Add(this.label3);
            resources.ApplyResources(this.groupBoxInjectors, "groupBoxInjectors");
            this.groupBoxInjectors.Name = "groupBoxInjectors";
            this.groupBoxInjectors.TabStop = false;
            // 
            // label1
            // 
            resources.ApplyResources(this.label1, "label1");
            this.label1.Name = "label1";
            // 
            // comboBoxFiberConditioningPort
            // 
            this.comboBoxFiberConditioningPort.HighLightColor = System.Drawing.Color.FromArgb(((int)(((byte)(235)))), ((int)(((byte)(237)))), ((int)(((byte)(249)))));
            this.comboBoxFiberConditioningPort.InActiveColor = System.Drawing.SystemColors.Control;
            resources.ApplyResources(this.comboBoxFiberConditioningPort, "comboBoxFiberConditioningPort");
            this.comboBoxFiberConditioningPort.Name = "comboBoxFiberConditioningPort";
            this.comboBoxFiberConditioningPort.SelectedIndex = -1;
            // 
            // comboBoxInjectionTypeD
            // 
            this.comboBoxInjectionTypeD.HighLightColor = System.Drawing.Color.FromArgb(((int)(((byte)(235)))), ((int)(((byte)(237)))), ((int)(((byte)(249)))));
            this.comboBoxInjectionTypeD.InActiveColor = System.Drawing.SystemColors.Control;
            resources.ApplyResources(this.comboBoxInjectionTypeD, "comboBoxInjectionTypeD");
            this.comboBoxInjectionTypeD.Name = "comboBoxInjectionTypeD";
            this.comboBoxInjectionTypeD.SelectedIndex = -1;
            // 
            // comboBoxInjectionTypeC
            // 
            this.comboBoxInjectionTypeC.HighLightColor = System.Drawing.Color.FromArgb(((int)(((byte)(235)))), ((int)(((byte)(237)))), ((int)(((byte)(249)))));
            this.comboBoxInjectionTypeC.InActiveColor = System.Drawing.SystemColors.Control;
            resources.ApplyResources(this.comboBoxInjectionTypeC, "comboBoxInjectionTypeC");
            this.comboBoxInjectionTypeC.Name = "comboBoxInjectionTypeC";
            this.comboBoxInjectionTypeC.SelectedIndex = -1;
            // 
            // comboBoxInjectionTypeB
            // 
            this.comboBoxInjectionTypeB.HighLightColor = System.Drawing.Color.FromArgb(((int)(((byte)(235)))), ((int)(((byte)(237)))), ((int)(((byte)(249)))));
            this.comboBoxInjectionTypeB.InActiveColor = System.Drawing.SystemColors.Control;
            resources.ApplyResources(this.comboBoxInjectionTypeB, "comboBoxInjectionTypeB");
            this.comboBoxInjectionTypeB.Name = "comboBoxInjectionTypeB";
            this.comboBoxInjectionTypeB.SelectedIndex = -1;
            // 
            // comboBoxInjectionTypeA
            // 
            this.comboBoxInjectionTypeA.HighLightColor = System.Drawing.Color.FromArgb(((int)(((byte)(235)))), ((int)(((byte)(237)))), ((int)(((byte)(249)))));
            this.comboBoxInjectionTypeA.InActiveColor = System.Drawing.SystemColors.Control;
            resources.ApplyResources(this.comboBoxInjectionTypeA, "comboBoxInjectionTypeA");
            this.comboBoxInjectionTypeA.Name = "comboBoxInjectionTypeA";
            this.comboBoxInjectionTypeA.SelectedIndex = -1;
            // 
            // label8
            // 
            resources.ApplyResources(this.label8, "label8");
            this.label8.Name = "label8";
            // 
            // label6
            // 
            resources.ApplyResources(this.label6, "label6");
            this.label6.Name = "label6";
            // 
            // label5
            // 
            resources.ApplyResources(this.label5, "label5");
            this.label5.Name = "label5";
            // 
            // label4
            // 
            resources.ApplyResources(this.label4, "label4");
            this.label4.Name = "label4";
            // 
            // label3
            // 
            resources.ApplyResources(this.label3, "label3");
            this.label3.Name = "label3";
            // 
            // SPMEMethodConfigurationCtrl
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.SystemColors.Control;
            this.Controls.Add(this.tableLayoutPanel);
            this.Name = "SPMEMethodConfigurationCtrl";
            this.tableLayoutPanel.ResumeLayout(false);
            this.tableLayoutPanel1.ResumeLayout(false);
            this.groupBoxWashStation.ResumeLayout(false);
            this.groupBoxWashStation.PerformLayout();
            this.groupBoxInternalStandardStation.ResumeLayout(false);
            this.groupBoxInternalStandardStation.PerformLayout();
            this.groupBox1.ResumeLayout(false);
            this.groupBox1.PerformLayout();
            this.groupBox4.ResumeLayout(false);
            this.groupBox4.PerformLayout();
            this.groupBoxInjectors.ResumeLayout(false);
            this.groupBoxInjectors.PerformLayout();
            this.ResumeLayout(false);

        }
        #endregion

        #region private members
        /// <summary>
        /// Designer-created controls; the combo boxes are the only ones the methods above read or
        /// fill.
        /// </summary>
        private System.Windows.Forms.TableLayoutPanel   tableLayoutPanel;
        private System.Windows.Forms.TableLayoutPanel   tableLayoutPanel1;
        private System.Windows.Forms.GroupBox           groupBox4;
        private System.Windows.Forms.Label              labelSyringID;
        private System.Windows.Forms.GroupBox           groupBoxInjectors;
        private System.Windows.Forms.Label              label6;
        private System.Windows.Forms.Label              label5;
        private System.Windows.Forms.Label              label4;
        private System.Windows.Forms.Label              label3;
        private System.Windows.Forms.GroupBox           groupBox1;
        private System.Windows.Forms.Label              label9;
        private System.Windows.Forms.GroupBox           groupBoxInternalStandardStation;
        private System.Windows.Forms.Label              labelStation;
        private System.Windows.Forms.Label              label8;
        private IContainer components;
        private GCMS.Controls.ColoredComboBox comboBoxSyringID;
        private GCMS.Controls.ColoredComboBox comboBoxInjectionTypeB;
        private GCMS.Controls.ColoredComboBox comboBoxInjectionTypeA;
        private GCMS.Controls.ColoredComboBox comboBoxFiberConditioningPort;
        private GCMS.Controls.ColoredComboBox comboBoxInjectionTypeD;
        private GCMS.Controls.ColoredComboBox comboBoxInjectionTypeC;
        private GCMS.Controls.ColoredComboBox comboBoxIntStandardStationID;
        private GCMS.Controls.ColoredComboBox comboBoxAgitatorID;
        private Label label7;
        private Label label2;
        private Label label1;
        private GroupBox groupBoxWashStation;
        private Label label10;
        private GCMS.Controls.ColoredComboBox comboBoxPreWashStationID;
        private Label label11;
        #endregion
    }
}
