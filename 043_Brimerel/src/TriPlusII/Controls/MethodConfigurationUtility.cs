/*
 * Fills colored combo boxes for choosing a module and checks a chosen syringe or wash station
 * against a method's settings. SetupComboboxSyringe filters the instrument's syringes by working
 * mode and passes them to SetupCombobox. SetupCombobox lists the default module in black, then the
 * others in blue, and adds the current module in red at the end when its ID matches none of them,
 * ignoring case. Each item's Tag holds its Module, which the wash station checks read back through
 * SelectedItem. On a mismatch the validators return false and either show a message box or fill
 * errMsg, depending on whether errMsg is null; with override allowed, the wash station checks ask
 * the user and can rewrite the method's type instead.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Drawing;
using Brimerel.GCMS.Controls;
using Brimerel.TriPlusII.DataObjects;
using Brimerel.TriPlusII.Utilities;

namespace Brimerel.TriPlusII.Controls
{
    /// <summary>
    /// Utility for Method Configuration control
    /// </summary>
    public class MethodConfigurationUtility
    {
        /// <summary>
        /// Setup dynamic syringe comboBox
        /// </summary>
        /// <param name="comboBox">The colored combobox object</param>
        /// <param name="defaultModule">The Default Module</param>
        /// <param name="curModule">Current module</param>
        /// <param name="dataInfo">The method data</param>
        public static void SetupComboboxSyringe(ref ColoredComboBox comboBox, Module defaultModule, Module curModule, TriPlusIIMethodData dataInfo)
        {
            // Collects the syringes that pass the working-mode filter, kept in instrument order.
            List<SyringeModule> syringeModuleForCombobox = new List<SyringeModule>();

            #region Set Syringe Modules for Combobox
            for (int i = 0; i < dataInfo.InstrumentObjects.Syringes.Count; i++)
            {
                SyringeModule syringe_Module = dataInfo.InstrumentObjects.Syringes[i];

                // Each mode admits syringes of its own type plus Unknown. SPMEArrow admits
                // both fiber types, GC_Liquid_HS admits Liquid and Gas, and any other mode admits
                // every syringe. E.g. GC_Liquids with [Liquid, Gas, Unknown] keeps [Liquid, Unknown].
                if (dataInfo.WorkingMode == eWorkingMode.GC_Liquids)
                {
                    if (syringe_Module.Type == eSyringeType.Liquid || syringe_Module.Type == eSyringeType.Unknown)
                    {
                        syringeModuleForCombobox.Add(syringe_Module);
                    }
                }
                else if (dataInfo.WorkingMode == eWorkingMode.GC_HeadSpace)
                {
                    if ((syringe_Module.Type == eSyringeType.Gas || syringe_Module.Type == eSyringeType.Unknown))
                    {
                        syringeModuleForCombobox.Add(syringe_Module);
                    }
                }
                else if (dataInfo.WorkingMode == eWorkingMode.SPME)
                {
                    if ((syringe_Module.Type == eSyringeType.Fiber || syringe_Module.Type == eSyringeType.Unknown))
                    {
                        syringeModuleForCombobox.Add(syringe_Module);
                    }
                }
                else if (dataInfo.WorkingMode == eWorkingMode.SPMEArrow)
                {
                    if ((syringe_Module.Type == eSyringeType.Fiber || syringe_Module.Type == eSyringeType.FiberArrow || syringe_Module.Type == eSyringeType.Unknown))
                    {
                        syringeModuleForCombobox.Add(syringe_Module);
                    }
                }
                else if (dataInfo.WorkingMode == eWorkingMode.ITEX)
                {
                    if ((syringe_Module.Type == eSyringeType.Itex || syringe_Module.Type == eSyringeType.Unknown))
                    {
                        syringeModuleForCombobox.Add(syringe_Module);
                    }
                }
                else if (dataInfo.WorkingMode == eWorkingMode.GC_Liquid_HS)
                {
                    if ((syringe_Module.Type == eSyringeType.Liquid || syringe_Module.Type == eSyringeType.Gas || syringe_Module.Type == eSyringeType.Unknown))
                    {
                        syringeModuleForCombobox.Add(syringe_Module);
                    }
                }
                else
                {
                    syringeModuleForCombobox.Add(syringe_Module);
                }
            }
            #endregion

            // The SyringeModule array is passed as Module[], which works through array covariance.
            // comboBox is passed by ref but is never reassigned.
            SetupCombobox(ref comboBox, defaultModule, curModule, syringeModuleForCombobox.ToArray());
        }

        /// <summary>
        /// Setup dynamic combobox
        /// </summary>
        /// <param name="comboBox">The colored combobox object</param>
        /// <param name="defaultModule">The Default Module</param>
        /// <param name="curModule">Current module</param>
        /// <param name="moduleList">The list of other modules</param>
        public static void SetupCombobox(ref ColoredComboBox comboBox, Module defaultModule, Module curModule, Module[] moduleList)
        {
            // Existing items are cleared and unsubscribed first, so repeated calls do not pile up
            // entries. No selection is set afterwards, so the caller chooses one.
            comboBox.ClearItems();
            bool isDefundFlag = false;
            ColoredListBoxItem item = null;

            #region Set Default Module and Current Module
            // The default module is always the first entry, at index 0.
            item = CreateComboBoxItem(defaultModule, Color.Black);
            comboBox.AddItem(item);
            // IDs are compared ignoring case, so a default of "S1" and a current module of "s1"
            // count as the same.
            if (string.Compare(item.Text, curModule.ModuleID(), true) == 0)
            {
                isDefundFlag = true;
            }
            #endregion

            #region Set Other Available Modules
            // Every module in the list is added. The combo box does not drop duplicates, so a
            // module that also appears as the default shows twice.
            foreach (Module module in moduleList)
            {
                item = CreateComboBoxItem(module, Color.Blue);
                comboBox.AddItem(item);
                if (string.Compare(module.ModuleID(), curModule.ModuleID(), true) == 0)
                {
                    isDefundFlag = true;
                }
            }
            #endregion

            // The current module is added only if nothing matched. For example, default A with
            // others [B, C] and current D gives A black, B blue, C blue, D red at index 3.
            if (!isDefundFlag)
            {
                item = CreateComboBoxItem(curModule, Color.Red);
                comboBox.AddItem(item);
            }
        }

        /// <summary>
        /// To create combox box item by module and its color.
        /// </summary>
        /// <param name="module">The module</param>
        /// <param name="color">The module's color</param>
        /// <returns>A colored listbox item</returns>
        public static ColoredListBoxItem CreateComboBoxItem(Module module, Color color)
        {
            // The Tag carries the module so that a selected row can be mapped back to it. No
            // PropertyChanged subscribers exist yet during initialization.
            return new ColoredListBoxItem()
            {
                Text = module.ModuleID(),
                Color = color,
                Tag = module
            };
        }

        /// <summary>
        /// Validate Syring select type.
        /// </summary>
        /// <param name="m_dataInfo">The method data</param>
        /// <param name="Syringe_Module">The selected syringe module</param>
        /// <returns>True if the syringe type matches the working mode</returns>
        public static bool ValidateSyringe(TriPlusIIMethodData m_dataInfo, SyringeModule Syringe_Module, ref string errMsg)
        {
            // An Unknown syringe always passes. errMsg acts as a switch: null shows an error dialog,
            // while any non-null value is overwritten with the message and no dialog appears.
            // Modes not listed below, such as GC_Liquid_HS, accept every syringe type.
            if (Syringe_Module.Type != eSyringeType.Unknown)
            {
                // Each mode branch reports and returns false on a wrong type. For example,
                // GC_Liquids with a Gas syringe fails, while a Liquid syringe reaches the final
                // return true.
                if (m_dataInfo.WorkingMode == eWorkingMode.GC_Liquids)
                {
                    if (Syringe_Module.Type != eSyringeType.Liquid)
                    {
                        if (errMsg == null)
                        {
                            // The dialog caption is the device name taken from the configuration's
                            // TriPlusType.
                            MessageBox.Show(ResourceUtility.GetString("ConfigurationMatchCtrl_ErrorMessage_SyringType_Liquid"),
                            GenericUtilities.GetDeviceName(m_dataInfo.Configuration.TriPlusType), MessageBoxButtons.OK, MessageBoxIcon.Error);
                        }
                        else
                        {
                            errMsg = ResourceUtility.GetString("ConfigurationMatchCtrl_ErrorMessage_SyringType_Liquid");
                        }
                        return false;
                    }
                }
                else if (m_dataInfo.WorkingMode == eWorkingMode.GC_HeadSpace)
                {
                    if (Syringe_Module.Type != eSyringeType.Gas)
                    {
                        if (errMsg == null)
                        {
                            MessageBox.Show(ResourceUtility.GetString("ConfigurationMatchCtrl_ErrorMessage_SyringType_HS"),
                            GenericUtilities.GetDeviceName(m_dataInfo.Configuration.TriPlusType), MessageBoxButtons.OK, MessageBoxIcon.Error);
                        }
                        else
                        {
                            errMsg = ResourceUtility.GetString("ConfigurationMatchCtrl_ErrorMessage_SyringType_HS");
                        }
                        return false;
                    }
                }
                else if (m_dataInfo.WorkingMode == eWorkingMode.ITEX)
                {
                    if (Syringe_Module.Type != eSyringeType.Itex)
                    {
                        if (errMsg == null)
                        {
                            MessageBox.Show(ResourceUtility.GetString("ConfigurationMatchCtrl_ErrorMessage_SyringType_ITEX"),
                            GenericUtilities.GetDeviceName(m_dataInfo.Configuration.TriPlusType), MessageBoxButtons.OK, MessageBoxIcon.Error);
                        }
                        else
                        {
                            errMsg = ResourceUtility.GetString("ConfigurationMatchCtrl_ErrorMessage_SyringType_ITEX");
                        }
                      
                        return false;
                    }
                }
                else if (m_dataInfo.WorkingMode == eWorkingMode.SPME)
                {
                    if (Syringe_Module.Type != eSyringeType.Fiber)
                    {
                        if (errMsg == null)
                        {
                            MessageBox.Show(ResourceUtility.GetString("ConfigurationMatchCtrl_ErrorMessage_SyringType_SPME"),
                            GenericUtilities.GetDeviceName(m_dataInfo.Configuration.TriPlusType), MessageBoxButtons.OK, MessageBoxIcon.Error);
                        }
                        else
                        {
                            errMsg = ResourceUtility.GetString("ConfigurationMatchCtrl_ErrorMessage_SyringType_SPME");
                        }
                        
                        return false;
                    }
                }
                else if (m_dataInfo.WorkingMode == eWorkingMode.SPMEArrow)
                {
                    // SPMEArrow accepts either fiber type; only other types fail.
                    if (Syringe_Module.Type != eSyringeType.Fiber && Syringe_Module.Type != eSyringeType.FiberArrow)
                    {
                        if (errMsg == null)
                        {
                            MessageBox.Show(ResourceUtility.GetString("ConfigurationMatchCtrl_ErrorMessage_SyringType_SPMEArrow"),
                            GenericUtilities.GetDeviceName(m_dataInfo.Configuration.TriPlusType), MessageBoxButtons.OK, MessageBoxIcon.Error);
                        }
                        else
                        {
                            errMsg = ResourceUtility.GetString("ConfigurationMatchCtrl_ErrorMessage_SyringType_SPMEArrow");
                        }
                        
                        return false;
                    }
                }
            }
            // Reached for an Unknown syringe, a matching type, or a mode without a rule.
            return true;
        }

        /// <summary>
        /// Validate wash station type.
        /// </summary>
        /// <param name="m_dataInfo">The method data</param>
        /// <param name="coloredComboBox">The wash station combobox</param>
        /// <param name="typeValue">The wash station type of the method</param>
        /// <param name="isOverride">Whether the user may overwrite the type</param>
        /// <returns>True if the wash station type matches</returns>
        public static bool ValidateWashStation(TriPlusIIMethodData m_dataInfo, 
            ref ColoredComboBox coloredComboBox, ref eWashStationType typeValue, string itemID, bool isOverride, ref string errMsg)
        {
            // When the combo box is disabled, the check passes without reading any selection.
            if (coloredComboBox.Enabled)
            {
                // Requires a selected item whose Tag is a WashStationModule, as set by
                // CreateComboBoxItem.
                WashStationModule module = (WashStationModule)coloredComboBox.SelectedItem.Tag;
                // A None wash station passes for any method type.
                if (module.Type != eModuleWashStationType.None)
                {
                    // The accepted pairs are Standard, Large_Volume and Fast_Wash with the same-named module type;
                    // any other combination is a mismatch.
                    if (!(typeValue == eWashStationType.Standard
                        && module.Type == eModuleWashStationType.Standard))
                    {
                        if (!(typeValue == eWashStationType.Large_Volume
                            && module.Type == eModuleWashStationType.Large_Volume))
                        {
                            if (!(typeValue == eWashStationType.Fast_Wash
                                && module.Type == eModuleWashStationType.Fast_Wash))
                            {
                                // With override, the user answers a Yes/No question: No fails the
                                // check, and Yes copies the module type into typeValue. For
                                // example, typeValue Standard with a Large_Volume module and Yes
                                // ends with typeValue Large_Volume and true. This dialog appears
                                // whatever errMsg holds.
                                if (isOverride)
                                {
                                    // itemID is inserted into the localized message format.
                                    string message = string.Format(ResourceUtility.GetString("ConfigurationMatchCtrl_ErrorMessage_WashStationTypeOverwrite"), itemID);

                                    if (MessageBox.Show(message, GenericUtilities.GetDeviceName(m_dataInfo.Configuration.TriPlusType),
                                        MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.No)
                                    {
                                        return false;
                                    }
                                    else
                                    {
                                        // Module types outside the three leave typeValue
                                        // unchanged, yet the method still returns true.
                                        if (module.Type == eModuleWashStationType.Standard)
                                        {
                                            typeValue = eWashStationType.Standard;
                                        }
                                        else if (module.Type == eModuleWashStationType.Large_Volume)
                                        {
                                            typeValue = eWashStationType.Large_Volume;
                                        }
                                        else if (module.Type == eModuleWashStationType.Fast_Wash)
                                        {
                                            typeValue = eWashStationType.Fast_Wash;
                                        }
                                    }
                                }
                                else
                                {
                                    // Without override, the mismatch is reported as in
                                    // ValidateSyringe: a dialog when errMsg is null, otherwise the
                                    // message stored in errMsg.
                                    string message = string.Format(ResourceUtility.GetString("ConfigurationMatchCtrl_ErrorMessage_WashStationType"), itemID);
                                    if (errMsg == null)
                                    {
                                        MessageBox.Show(message, GenericUtilities.GetDeviceName(m_dataInfo.Configuration.TriPlusType),
                                            MessageBoxButtons.OK, MessageBoxIcon.Error);
                                    }
                                    else
                                    {
                                        errMsg = message;
                                    }
                                    
                                    return false;
                                }
                            }
                        }
                    }
                }
            }
            // Reached when disabled, for a None module, for a matching pair, or after an accepted
            // override.
            return true;
        }

        /// <summary>
        /// Same check as ValidateWashStation, but against a tray type: Standard pairs with Standard
        /// and Large_Volume with Large_Volume. Fast_Wash has no match, so it always counts as a mismatch.
        /// </summary>
        public static bool ValidateWashStationForIntStd(TriPlusIIMethodData m_dataInfo,
            ref ColoredComboBox coloredComboBox, ref eTrayType typeValue, string itemID, bool isOverride, ref string errMsg)
        {
            // A disabled combo box and a None module pass, as in ValidateWashStation.
            if (coloredComboBox.Enabled)
            {
                // Needs a selection whose Tag is a WashStationModule, as placed by
                // CreateComboBoxItem.
                WashStationModule module = (WashStationModule)coloredComboBox.SelectedItem.Tag;
                if (module.Type != eModuleWashStationType.None)
                {
                    // For example, typeValue Large_Volume with a Standard module matches neither
                    // pair, so it goes to the override or error path.
                    if (!(typeValue == eTrayType.Standard
                        && module.Type == eModuleWashStationType.Standard))
                    {
                        if (!(typeValue == eTrayType.Large_Volume
                            && module.Type == eModuleWashStationType.Large_Volume))
                        {
                            if (isOverride)
                            {
                                // This dialog is shown whatever errMsg holds; No returns false.
                                string message = string.Format(ResourceUtility.GetString("ConfigurationMatchCtrl_ErrorMessage_WashStationTypeOverwrite"), itemID);

                                if (MessageBox.Show(message, GenericUtilities.GetDeviceName(m_dataInfo.Configuration.TriPlusType),
                                    MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.No)
                                {
                                    return false;
                                }
                                else
                                {
                                    // For Fast_Wash no tray type is assigned, so typeValue is kept
                                    // and true is still returned.
                                    if (module.Type == eModuleWashStationType.Standard)
                                    {
                                        typeValue = eTrayType.Standard;
                                    }
                                    else if (module.Type == eModuleWashStationType.Large_Volume)
                                    {
                                        typeValue = eTrayType.Large_Volume;
                                    }
                                }
                            }
                            else
                            {
                                // The error is shown in a dialog when errMsg is null, and
                                // otherwise written into errMsg.
                                string message = string.Format(ResourceUtility.GetString("ConfigurationMatchCtrl_ErrorMessage_WashStationType"), itemID);
                                if (errMsg == null)
                                {
                                    MessageBox.Show(message, GenericUtilities.GetDeviceName(m_dataInfo.Configuration.TriPlusType),
                                        MessageBoxButtons.OK, MessageBoxIcon.Error);
                                }
                                else
                                {
                                    errMsg = message;
                                }

                                return false;
                            }
                        }
                    }
                }
            }
            // Reached when disabled, for a None module, for a matching pair, or after the user
            // accepts the override.
            return true;
        }
    }
}
