/*
 * Lets the user pick the hardware modules a liquid method uses: four injector ports, the syringe,
 * the pre-wash, internal standard and solvent stations, a rack, and two cooled trays. SetData or
 * SetData2 stores the method data in m_dataInfo and calls SetupUI. SetupUI enables or hides combos
 * by injection mode and tray type, fills each combo from the instrument's modules and selects the
 * method's current module. GetData copies the selections back into MethodObjects. ValidateData
 * checks the chosen syringe and stations against the method settings, and IsModified compares each
 * enabled combo's text with the stored module IDs.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using Brimerel.TriPlusII.DataObjects;
using Brimerel.TriPlusII.Utilities;

namespace Brimerel.TriPlusII.Controls
{
    public partial class LiquidMethodConfigurationCtrl : MethodBaseCtrl
    {
        /// <summary>
        /// Set to false by SetData and true by SetData2; SetupUI reads it to choose
        /// SetSelectedIndex2 over SetSelectedIndex. This applies to injector A, the syringe, and
        /// the pre-wash, internal standard, solvent and rack combos. Injectors B–D and both cooled
        /// trays always use SetSelectedIndex.
        /// </summary>
        private bool m_IsUIOverride;

        /// <summary>
        /// The rack combo is placed exactly over the internal standard station combo, so the one
        /// SetupUI makes visible fills the same spot. The outer panel scrolls once the control is
        /// smaller than the inner panel's designed size.
        /// </summary>
        public LiquidMethodConfigurationCtrl()
        {
            InitializeComponent();
            comboBoxRackID.Location = comboBoxIntStandardStationID.Location;
            comboBoxRackID.Size = comboBoxIntStandardStationID.Size;
            tableLayoutPanel.AutoScroll = true;
            tableLayoutPanel.AutoScrollMinSize = tableLayoutPanel1.Size;
        }

        /// <summary>
        /// Writes into m_dataInfo, so it only has a target after SetData or SetData2 has stored
        /// one.
        /// </summary>
        public void GetData()
        {
            GetData(ref m_dataInfo);
        }

        /// <summary>
        /// Each value is the Tag of the selected combo item, cast to its module type. Injectors and
        /// the syringe are always written. The other modules are written only when their combo is
        /// enabled, so a disabled combo leaves the existing value in dataInfo untouched. If a
        /// SelectedItem is null or a Tag has the wrong type, the exception is logged and stops the
        /// copy. Assignments made before the failure stay in dataInfo.
        /// </summary>
        public override void GetData(ref TriPlusIIMethodData dataInfo)
        {
            try
            {
                dataInfo.MethodObjects.InjectorPortA_Module = (InjectorModule)comboBoxInjectionTypeA.SelectedItem.Tag;
                dataInfo.MethodObjects.InjectorPortB_Module = (InjectorModule)comboBoxInjectionTypeB.SelectedItem.Tag;
                dataInfo.MethodObjects.InjectorPortC_Module = (InjectorModule)comboBoxInjectionTypeC.SelectedItem.Tag;
                dataInfo.MethodObjects.InjectorPortD_Module = (InjectorModule)comboBoxInjectionTypeD.SelectedItem.Tag;
                dataInfo.MethodObjects.Syringe_Module = (SyringeModule)comboBoxSyringID.SelectedItem.Tag;
                if (comboBoxPreWashStationID.Enabled)
                {
                    dataInfo.MethodObjects.PreWashStation_Module = (WashStationModule)comboBoxPreWashStationID.SelectedItem.Tag;
                }
                if (comboBoxIntStandardStationID.Enabled)
                {
                    dataInfo.MethodObjects.IntStandardStation_Module = (WashStationModule)comboBoxIntStandardStationID.SelectedItem.Tag;
                }
                if (comboBoxRackID.Enabled)
                {
                    dataInfo.MethodObjects.Rack_Module = (RackModule)comboBoxRackID.SelectedItem.Tag;
                }
                if (comboBoxSolventStationID.Enabled)
                {
                    dataInfo.MethodObjects.SolventStation_Module = (WashStationModule)comboBoxSolventStationID.SelectedItem.Tag;
                }
                if (comboBoxPrimaryTrayID.Enabled)
                {
                    dataInfo.MethodObjects.PrimaryCooledTray_Module = (CooledTrayModule)comboBoxPrimaryTrayID.SelectedItem.Tag;
                }
                if (comboBoxSecondaryTrayID.Enabled)
                {
                    dataInfo.MethodObjects.SecondaryCooledTray_Module = (CooledTrayModule)comboBoxSecondaryTrayID.SelectedItem.Tag;
                }
            }
            catch (Exception ex)
            {
                LogUtility.LogError(ex);
            }
        }

        /// <summary>
        /// A null argument is ignored and the earlier data stays in place. m_Init is true only
        /// while SetupUI runs; the finally block resets it even if SetupUI throws.
        /// </summary>
        public override void SetData(TriPlusIIMethodData dataInfo)
        {
            try
            {
                if (dataInfo != null)
                {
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

        /// <summary>
        /// Same as SetData, except it sets m_IsUIOverride so SetupUI selects items through
        /// SetSelectedIndex2 for the combos that support it.
        /// </summary>
        public void SetData2(TriPlusIIMethodData dataInfo)
        {
            try
            {
                if (dataInfo != null)
                {
                    m_Init = true;
                    m_dataInfo = dataInfo;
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

        /// <summary>
        /// The errMsg argument picks how failures are reported. If it is null, messages appear in
        /// message boxes. If it is not null, it is first cleared to an empty string and then
        /// receives the failure text. A disabled control, which SetupUI produces for custom
        /// methods, passes at once. The checks run in order: the utility syringe check, then
        /// syringe volume and needle length, then the pre-wash, solvent and internal standard
        /// stations. The first failure returns false.
        /// </summary>
        public override bool ValidateData(bool isOverride, ref string errMsg)
        {
            bool result = true;
            if (errMsg != null)
            {
                errMsg = "";
            }
            try
            {
                if (!this.Enabled)
                {
                    return true;
                }
                if (!MethodConfigurationUtility.ValidateSyringe(m_dataInfo, (SyringeModule)comboBoxSyringID.SelectedItem.Tag, ref errMsg))
                {
                    return false;
                }

                // In override mode the syringe picked in the combo is checked. Otherwise the check
                // uses the syringe already stored in the method objects.
                SyringeModule syringe = null;
                if (isOverride)
                {
                    syringe = (SyringeModule)comboBoxSyringID.SelectedItem.Tag;
                }
                else
                {
                    syringe = m_dataInfo.MethodObjects.Syringe_Module;
                }

                // Volume and needle checks apply only to a real syringe in GC_Liquids working mode.
                if (syringe.Type != eSyringeType.Unknown && m_dataInfo.WorkingMode == eWorkingMode.GC_Liquids)
                {
                    string deviceName;
                    // The volume is rounded to two decimals before the exact comparison. For
                    // example, a syringe volume of 9.999 rounds to 10.0 and matches a stored 10.0,
                    // while 9.5 does not.
                    double volume = Math.Round(syringe.Volume, 2);
                    if (m_dataInfo.FirstInjectorData.SyringeVolume != volume)
                    {
                        deviceName = GenericUtilities.GetDeviceName(m_dataInfo.Configuration.TriPlusType);
                        // In override mode the user is asked whether to take the syringe's value.
                        // Answering Yes overwrites the stored volume and validation continues.
                        // Answering No fails validation.
                        if (isOverride)
                        {
                            string question = string.Format(ResourceUtility.GetString("ConfigurationCtrl_SyringeMismatchOverwrite"), m_dataInfo.FirstInjectorData.SyringeVolume, volume);
                            if (MessageBox.Show(this, question, deviceName, MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.No)
                            {
                                return false;
                            }
                            m_dataInfo.FirstInjectorData.SyringeVolume = volume;
                        }
                        else
                        {
                            // Without override, a mismatch always fails. The message goes to a
                            // message box when errMsg is null, or into errMsg otherwise.
                            string message = string.Format(ResourceUtility.GetString("ConfigurationCtrl_SyringeMismatch"), m_dataInfo.FirstInjectorData.SyringeVolume, volume);
                            if (errMsg == null)
                            {
                                MessageBox.Show(this, message, deviceName, MessageBoxButtons.OK, MessageBoxIcon.Hand);
                            }
                            else
                            {
                                errMsg = message;
                            }
                            return false;
                        }
                    }

                    // Needle length follows the same round, compare, then ask-or-fail pattern as
                    // volume. A volume already overwritten above stays written even if this check
                    // then fails.
                    double needleLength = Math.Round(syringe.Length, 2);
                    if (m_dataInfo.FirstInjectorData.SyringeNeedleLength != needleLength)
                    {
                        deviceName = GenericUtilities.GetDeviceName(m_dataInfo.Configuration.TriPlusType);
                        if (isOverride)
                        {
                            string question = string.Format(ResourceUtility.GetString("ConfigurationCtrl_SyringeMismatchNeedleOverwrite"), m_dataInfo.FirstInjectorData.SyringeNeedleLength, needleLength);
                            if (MessageBox.Show(this, question, deviceName, MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.No)
                            {
                                return false;
                            }
                            m_dataInfo.FirstInjectorData.SyringeNeedleLength = needleLength;
                        }
                        else
                        {
                            string message = string.Format(ResourceUtility.GetString("ConfigurationCtrl_SyringeMismatchNeedle"), m_dataInfo.FirstInjectorData.SyringeNeedleLength, needleLength);
                            if (errMsg == null)
                            {
                                MessageBox.Show(this, message, deviceName, MessageBoxButtons.OK, MessageBoxIcon.Hand);
                            }
                            else
                            {
                                errMsg = message;
                            }
                            return false;
                        }
                    }
                }

                // Each station check receives the combo and a field of m_dataInfo by ref, so the
                // utility can change either one. The pre-wash check is paired with
                // PreWashData.WashStation, the solvent check with SolventStation, and the internal
                // standard check with TrayType.
                if (!MethodConfigurationUtility.ValidateWashStation(m_dataInfo, ref comboBoxPreWashStationID, ref m_dataInfo.PreWashData.WashStation, " for wash station", isOverride, ref errMsg))
                {
                    return false;
                }
                if (!MethodConfigurationUtility.ValidateWashStation(m_dataInfo, ref comboBoxSolventStationID, ref m_dataInfo.SolventStation, " for Solvent station", isOverride, ref errMsg))
                {
                    return false;
                }
                if (!MethodConfigurationUtility.ValidateWashStationForIntStd(m_dataInfo, ref comboBoxIntStandardStationID, ref m_dataInfo.TrayType, " for Int. Std. station", isOverride, ref errMsg))
                {
                    return false;
                }
            }
            catch (Exception ex)
            {
                LogUtility.LogError(ex);
            }
            return result;
        }

        /// <summary>
        /// First sets which combos are enabled or visible, then fills each combo and selects the
        /// method's module. The fill steps read the Enabled flags set earlier, so the visibility
        /// block must run first. A null argument returns at once. A custom method disables the
        /// whole control but is still filled. Any exception is logged and ends setup at that point.
        /// </summary>
        public override void SetupUI(TriPlusIIMethodData dataInfo)
        {
            try
            {
                if (dataInfo == null)
                {
                    return;
                }

                if (dataInfo.IsCustomMethod())
                {
                    this.Enabled = false;
                }
                else
                {
                    this.Enabled = true;
                }

                // Every call starts from the same baseline: solvent disabled, rack shown but
                // disabled, and internal standard hidden and disabled. This clears state left from
                // a previous mode. Injection modes not named below keep this baseline.
                comboBoxSolventStationID.Enabled = false;
                comboBoxRackID.Visible = true;
                comboBoxRackID.Enabled = false;
                comboBoxIntStandardStationID.Enabled = false;
                comboBoxIntStandardStationID.Visible = false;

                // Injection modes are compared as exact strings. In internal standard modes, a
                // Tray tray type enables the rack combo; any other tray type swaps in the internal
                // standard station combo.
                if (dataInfo.InjectionMode == "InjectionMode_Internal_Standard_Double" || dataInfo.InjectionMode == "InjectionMode_Internal_Standard_Post")
                {
                    if (dataInfo.TrayType == eTrayType.Tray)
                    {
                        comboBoxSolventStationID.Enabled = false;
                        comboBoxRackID.Visible = true;
                        comboBoxRackID.Enabled = true;
                        comboBoxIntStandardStationID.Enabled = false;
                        comboBoxIntStandardStationID.Visible = false;
                    }
                    else
                    {
                        comboBoxSolventStationID.Enabled = false;
                        comboBoxRackID.Visible = false;
                        comboBoxRackID.Enabled = false;
                        comboBoxIntStandardStationID.Enabled = true;
                        comboBoxIntStandardStationID.Visible = true;
                    }
                }
                else if (dataInfo.InjectionMode == "InjectionMode_Enrichment_Needle_Solvent_Wash" || dataInfo.InjectionMode == "InjectionMode_Needle_Solvent_Wash" || dataInfo.InjectionMode == "InjectionMode_Solvent_Flush_Post" || dataInfo.InjectionMode == "InjectionMode_Solvent_Flush_Double")
                {
                    comboBoxSolventStationID.Enabled = true;
                    comboBoxRackID.Visible = true;
                    comboBoxRackID.Enabled = false;
                    comboBoxIntStandardStationID.Enabled = false;
                    comboBoxIntStandardStationID.Visible = false;
                }

                // SetupCombobox receives a new empty module, the method's module and the
                // instrument's modules. The item is then selected by the method module's ModuleID.
                // The same call pattern repeats for every combo below.
                MethodConfigurationUtility.SetupCombobox(ref comboBoxInjectionTypeA, new InjectorModule(), dataInfo.MethodObjects.InjectorPortA_Module, dataInfo.InstrumentObjects.Injectors.ToArray());
                if (m_IsUIOverride)
                {
                    SetSelectedIndex2(ref comboBoxInjectionTypeA, dataInfo.MethodObjects.InjectorPortA_Module.ModuleID());
                }
                else
                {
                    SetSelectedIndex(ref comboBoxInjectionTypeA, dataInfo.MethodObjects.InjectorPortA_Module.ModuleID());
                }
                MethodConfigurationUtility.SetupCombobox(ref comboBoxInjectionTypeB, new InjectorModule(), dataInfo.MethodObjects.InjectorPortB_Module, dataInfo.InstrumentObjects.Injectors.ToArray());
                SetSelectedIndex(ref comboBoxInjectionTypeB, dataInfo.MethodObjects.InjectorPortB_Module.ModuleID());
                MethodConfigurationUtility.SetupCombobox(ref comboBoxInjectionTypeC, new InjectorModule(), dataInfo.MethodObjects.InjectorPortC_Module, dataInfo.InstrumentObjects.Injectors.ToArray());
                SetSelectedIndex(ref comboBoxInjectionTypeC, dataInfo.MethodObjects.InjectorPortC_Module.ModuleID());
                MethodConfigurationUtility.SetupCombobox(ref comboBoxInjectionTypeD, new InjectorModule(), dataInfo.MethodObjects.InjectorPortD_Module, dataInfo.InstrumentObjects.Injectors.ToArray());
                SetSelectedIndex(ref comboBoxInjectionTypeD, dataInfo.MethodObjects.InjectorPortD_Module.ModuleID());

                MethodConfigurationUtility.SetupComboboxSyringe(ref comboBoxSyringID, new SyringeModule(), dataInfo.MethodObjects.Syringe_Module, dataInfo);
                if (m_IsUIOverride)
                {
                    SetSelectedIndex2(ref comboBoxSyringID, dataInfo.MethodObjects.Syringe_Module.ModuleID());
                }
                else
                {
                    SetSelectedIndex(ref comboBoxSyringID, dataInfo.MethodObjects.Syringe_Module.ModuleID());
                }

                // This combo's Enabled flag is never changed in this class, so which branch runs
                // depends on the state it already has.
                MethodConfigurationUtility.SetupCombobox(ref comboBoxPreWashStationID, new WashStationModule(), dataInfo.MethodObjects.PreWashStation_Module, dataInfo.InstrumentObjects.WashStations.ToArray());
                if (comboBoxPreWashStationID.Enabled)
                {
                    if (m_IsUIOverride)
                    {
                        SetSelectedIndex2(ref comboBoxPreWashStationID, dataInfo.MethodObjects.PreWashStation_Module.ModuleID());
                    }
                    else
                    {
                        SetSelectedIndex(ref comboBoxPreWashStationID, dataInfo.MethodObjects.PreWashStation_Module.ModuleID());
                    }
                }
                else
                {
                    // A disabled combo is set to the localized "General_None" text rather than the
                    // method's module. GetData and IsModified also skip disabled combos, so the
                    // stored module is neither read nor overwritten.
                    SetSelectedIndex(ref comboBoxPreWashStationID, ResourceUtility.GetString("General_None"));
                }

                // Fast wash stations are left out of the internal standard and solvent lists only. The
                // pre-wash combo above is filled with every wash station.
                List<WashStationModule> stations = new List<WashStationModule>();
                foreach (WashStationModule station in dataInfo.InstrumentObjects.WashStations)
                {
                    if (station.Type != eModuleWashStationType.Fast_Wash)
                    {
                        stations.Add(station);
                    }
                }

                // Uses the filtered list, so fast wash stations can never be chosen for the
                // internal standard station, even if the method's stored module is one.
                MethodConfigurationUtility.SetupCombobox(ref comboBoxIntStandardStationID, new WashStationModule(), dataInfo.MethodObjects.IntStandardStation_Module, stations.ToArray());
                if (comboBoxIntStandardStationID.Enabled)
                {
                    if (m_IsUIOverride)
                    {
                        SetSelectedIndex2(ref comboBoxIntStandardStationID, dataInfo.MethodObjects.IntStandardStation_Module.ModuleID());
                    }
                    else
                    {
                        SetSelectedIndex(ref comboBoxIntStandardStationID, dataInfo.MethodObjects.IntStandardStation_Module.ModuleID());
                    }
                }
                else
                {
                    SetSelectedIndex(ref comboBoxIntStandardStationID, ResourceUtility.GetString("General_None"));
                }

                MethodConfigurationUtility.SetupCombobox(ref comboBoxSolventStationID, new WashStationModule(), dataInfo.MethodObjects.SolventStation_Module, stations.ToArray());
                if (comboBoxSolventStationID.Enabled)
                {
                    if (m_IsUIOverride)
                    {
                        SetSelectedIndex2(ref comboBoxSolventStationID, dataInfo.MethodObjects.SolventStation_Module.ModuleID());
                    }
                    else
                    {
                        SetSelectedIndex(ref comboBoxSolventStationID, dataInfo.MethodObjects.SolventStation_Module.ModuleID());
                    }
                }
                else
                {
                    SetSelectedIndex(ref comboBoxSolventStationID, ResourceUtility.GetString("General_None"));
                }

                // The rack list is filled from the instrument's trays.
                MethodConfigurationUtility.SetupCombobox(ref comboBoxRackID, new RackModule(), dataInfo.MethodObjects.Rack_Module, dataInfo.InstrumentObjects.Trays.ToArray());
                if (comboBoxRackID.Enabled)
                {
                    if (m_IsUIOverride)
                    {
                        SetSelectedIndex2(ref comboBoxRackID, dataInfo.MethodObjects.Rack_Module.ModuleID());
                    }
                    else
                    {
                        SetSelectedIndex(ref comboBoxRackID, dataInfo.MethodObjects.Rack_Module.ModuleID());
                    }
                }
                else
                {
                    SetSelectedIndex(ref comboBoxRackID, ResourceUtility.GetString("General_None"));
                }

                // The cooled tray combos never go through SetSelectedIndex2, and nothing in this
                // class changes their Enabled flag.
                MethodConfigurationUtility.SetupCombobox(ref comboBoxPrimaryTrayID, new CooledTrayModule(), dataInfo.MethodObjects.PrimaryCooledTray_Module, dataInfo.InstrumentObjects.CooledTrays.ToArray());
                if (comboBoxPrimaryTrayID.Enabled)
                {
                    SetSelectedIndex(ref comboBoxPrimaryTrayID, dataInfo.MethodObjects.PrimaryCooledTray_Module.ModuleID());
                }
                else
                {
                    SetSelectedIndex(ref comboBoxPrimaryTrayID, ResourceUtility.GetString("General_None"));
                }

                MethodConfigurationUtility.SetupCombobox(ref comboBoxSecondaryTrayID, new CooledTrayModule(), dataInfo.MethodObjects.SecondaryCooledTray_Module, dataInfo.InstrumentObjects.CooledTrays.ToArray());
                if (comboBoxSecondaryTrayID.Enabled)
                {
                    SetSelectedIndex(ref comboBoxSecondaryTrayID, dataInfo.MethodObjects.SecondaryCooledTray_Module.ModuleID());
                }
                else
                {
                    SetSelectedIndex(ref comboBoxSecondaryTrayID, ResourceUtility.GetString("General_None"));
                }
            }
            catch (Exception ex)
            {
                LogUtility.LogError(ex);
            }
        }

        /// <summary>
        /// Compares each combo's selected text with the ModuleID of the matching module in the
        /// given dataInfo, not in m_dataInfo, and returns true at the first difference. The
        /// comparison is case-sensitive. Injectors and the syringe are always compared, while the
        /// other combos count only when enabled. A null dataInfo returns false. An exception, such
        /// as a null SelectedItem, is logged, and the method returns false.
        /// </summary>
        public override bool IsModified(TriPlusIIMethodData dataInfo)
        {
            if (dataInfo == null)
            {
                return false;
            }
            try
            {
                if (string.Compare(comboBoxInjectionTypeA.SelectedItem.Text, dataInfo.MethodObjects.InjectorPortA_Module.ModuleID()) != 0)
                {
                    return true;
                }
                if (string.Compare(comboBoxInjectionTypeB.SelectedItem.Text, dataInfo.MethodObjects.InjectorPortB_Module.ModuleID()) != 0)
                {
                    return true;
                }
                if (string.Compare(comboBoxInjectionTypeC.SelectedItem.Text, dataInfo.MethodObjects.InjectorPortC_Module.ModuleID()) != 0)
                {
                    return true;
                }
                if (string.Compare(comboBoxInjectionTypeD.SelectedItem.Text, dataInfo.MethodObjects.InjectorPortD_Module.ModuleID()) != 0)
                {
                    return true;
                }
                if (string.Compare(comboBoxSyringID.SelectedItem.Text, dataInfo.MethodObjects.Syringe_Module.ModuleID()) != 0)
                {
                    return true;
                }
                if (comboBoxPreWashStationID.Enabled && string.Compare(comboBoxPreWashStationID.SelectedItem.Text, dataInfo.MethodObjects.PreWashStation_Module.ModuleID()) != 0)
                {
                    return true;
                }
                if (comboBoxIntStandardStationID.Enabled && string.Compare(comboBoxIntStandardStationID.SelectedItem.Text, dataInfo.MethodObjects.IntStandardStation_Module.ModuleID()) != 0)
                {
                    return true;
                }
                if (comboBoxRackID.Enabled && string.Compare(comboBoxRackID.SelectedItem.Text, dataInfo.MethodObjects.Rack_Module.ModuleID()) != 0)
                {
                    return true;
                }
                if (comboBoxSolventStationID.Enabled && string.Compare(comboBoxSolventStationID.SelectedItem.Text, dataInfo.MethodObjects.SolventStation_Module.ModuleID()) != 0)
                {
                    return true;
                }
                if (comboBoxPrimaryTrayID.Enabled && string.Compare(comboBoxPrimaryTrayID.SelectedItem.Text, dataInfo.MethodObjects.PrimaryCooledTray_Module.ModuleID()) != 0)
                {
                    return true;
                }
                if (comboBoxSecondaryTrayID.Enabled && string.Compare(comboBoxSecondaryTrayID.SelectedItem.Text, dataInfo.MethodObjects.SecondaryCooledTray_Module.ModuleID()) != 0)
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
    }
}
