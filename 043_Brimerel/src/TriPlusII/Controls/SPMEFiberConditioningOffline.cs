/*
 * Edits the offline SPME fiber conditioning part of a TriPlusIIMethodData: the syringe, the
 * conditioning port, the desorb time and the temperature. The constructor fills the fixed time and
 * temperature lists through Init. SetData stores the data and calls SetupUI, which fills the
 * syringe and port lists from the instrument and selects the saved values. GetData writes the
 * selections back into the method data, and IsModified compares them with a given data object.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using Brimerel.TriPlusII.DataObjects;
using Brimerel.TriPlusII.Utilities;

namespace Brimerel.TriPlusII.Controls
{
    public partial class SPMEFiberConditioningOffline : MethodBaseCtrl
    {
        #region Init

        public SPMEFiberConditioningOffline()
        {
            try
            {
                InitializeComponent();

                this.tableLayoutPanel1.AutoScroll = true;
                // Sets the scroll minimum to the designed size, so a smaller host scrolls the
                // panel instead of squeezing its contents.
                this.tableLayoutPanel1.AutoScrollMinSize = this.tableLayoutPanel1.Size;

                // Fills the time and temperature lists before any SetData, so SetupUI has items to
                // select.
                this.Init();
            }
            catch (Exception ex)
            {
                // Errors are logged, not thrown, so the control can still be created with empty
                // lists.
                LogUtility.LogError(ex);
            }
        }

        #endregion

        #region Main Method

        public override void GetData(ref TriPlusIIMethodData dataInfo)
        {
            try
            {
                // The Tags hold the module objects that SetupUI placed in the items. Assignments
                // run in order, so if a later line throws, the earlier fields stay set and the
                // error is only logged.
                dataInfo.MethodObjects.Syringe_Module = (SyringeModule)comboBoxSyringID.SelectedItem.Tag;
                dataInfo.MethodObjects.FiberConditioningPort_Module = (InjectorModule)comboBoxFiberConditioningPort.SelectedItem.Tag;
                // Both texts are parsed with double.Parse under the current culture.
                dataInfo.FirstInjectorData.SPMEConditioningDesorbTime = double.Parse(this.comboBoxConditioningDesorbTime.Text);
                dataInfo.FirstInjectorData.SPMEConditioningTemperature = double.Parse(this.comboBoxConditioningTemperature.Text);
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
                    // m_Init stays true while SetupUI fills the combos, and the finally block
                    // clears it even if SetupUI throws.
                    this.m_Init = true;
                    this.m_dataInfo = dataInfo;
                    this.SetupUI(dataInfo);
                }
            }
            catch (Exception ex)
            {
                LogUtility.LogError(ex);
            }
            finally
            {
                this.m_Init = false;
            }
        }

        public override bool IsModified(TriPlusIIMethodData dataInfo)
        {
            try
            {
                if (dataInfo == null)
                {
                    return false;
                }
                // Modules are compared by displayed text against ModuleID. Desorb time is compared
                // as a string, and temperature as a number, so "150" matches 150.0. Any exception
                // makes the method report false.
                if (string.Compare(this.comboBoxFiberConditioningPort.SelectedItem.Text, dataInfo.MethodObjects.FiberConditioningPort_Module.ModuleID()) != 0)
                {
                    return true;
                }
                if (string.Compare(this.comboBoxSyringID.SelectedItem.Text, dataInfo.MethodObjects.Syringe_Module.ModuleID()) != 0)
                {
                    return true;
                }
                if (string.Compare(this.comboBoxConditioningDesorbTime.Text, dataInfo.FirstInjectorData.SPMEConditioningDesorbTimeString) != 0)
                {
                    return true;
                }
                if (double.Parse(this.comboBoxConditioningTemperature.Text) != dataInfo.FirstInjectorData.SPMEConditioningTemperature)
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

        #endregion

        #region UI Method

        public override void SetupUI(TriPlusIIMethodData dataInfo)
        {
            try
            {
                if (dataInfo == null)
                {
                    return;
                }
                MethodConfigurationUtility.SetupComboboxSyringe(ref this.comboBoxSyringID, new SyringeModule(), dataInfo.MethodObjects.Syringe_Module, dataInfo);
                base.SetSelectedIndex2(ref this.comboBoxSyringID, dataInfo.MethodObjects.Syringe_Module.ModuleID());
                List<Module> modules = new List<Module>();
                // The port list holds conditioning stations, then arrow conditioning stations,
                // then injectors, in that order.
                foreach (Module conditioningStation in dataInfo.InstrumentObjects.ConditioningStations)
                {
                    modules.Add(conditioningStation);
                }
                foreach (Module conditioningStation in dataInfo.InstrumentObjects.ArrowConditioningStations)
                {
                    modules.Add(conditioningStation);
                }
                foreach (Module injector in dataInfo.InstrumentObjects.Injectors)
                {
                    modules.Add(injector);
                }
                MethodConfigurationUtility.SetupCombobox(ref this.comboBoxFiberConditioningPort, new InjectorModule(), dataInfo.MethodObjects.FiberConditioningPort_Module, modules.ToArray());
                base.SetSelectedIndex2(ref this.comboBoxFiberConditioningPort, dataInfo.MethodObjects.FiberConditioningPort_Module.ModuleID());
                base.SetSelectedIndex(ref this.comboBoxConditioningDesorbTime, dataInfo.FirstInjectorData.SPMEConditioningDesorbTimeString);
                // The temperature is cut to an int to match the integer list items; 150.7 selects
                // "150".
                base.SetSelectedIndex(ref this.comboBoxConditioningTemperature, ((int)dataInfo.FirstInjectorData.SPMEConditioningTemperature).ToString());
                this.SetupUIOnDataChanged();
            }
            catch (Exception ex)
            {
                LogUtility.LogError(ex);
            }
        }

        /// <summary>
        /// This control has no UI state that depends on data changes.
        /// </summary>
        protected override void SetupUIOnDataChanged()
        {
        }

        #endregion

        #region Internal Method

        private void Init()
        {
            // Desorb times run from 0.1 to 600.0 in steps of 0.1, and temperatures from 40 to 350
            // in steps of 1. Each list is cleared first, so calling Init again does not add
            // duplicates.
            List<string> nums = NumberGeneratorUtility.DoubleNumbers(0.1, 600.0, 0.1, NumberGeneratorUtility.DoubleFormat);
            comboBoxConditioningDesorbTime.Items.Clear();
            this.AddItemsToComboBox(ref this.comboBoxConditioningDesorbTime, nums);
            nums = NumberGeneratorUtility.IntNumbers(40, 350, 1);
            comboBoxConditioningTemperature.Items.Clear();
            this.AddItemsToComboBox(ref this.comboBoxConditioningTemperature, nums);
        }

        #endregion
    }
}
