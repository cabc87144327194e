/*
 * Edits the ITEX conditioning settings: the syringe module picked from a list, plus the offline
 * syringe temperature, trap conditioning temperature and trap conditioning time held in the
 * method's FirstInjectorData. SetData only stores the method and calls SetupUI, and SetupUI fills
 * the syringe list and copies every stored value into the controls. GetData writes the values
 * back, and IsModified compares them field by field. Init fills the choice lists and sets the time
 * limits once, in the constructor.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using Brimerel.GCMS.Controls;
using Brimerel.TriPlusII.Utilities;
using Brimerel.TriPlusII.DataObjects;

namespace Brimerel.TriPlusII.Controls
{
    /// <summary>
    /// ITEXConditioningCtrl 的摘要说明。
    /// </summary>	
    public partial class ITEXConditioningCtrl : MethodBaseCtrl
    {
        #region 构造函数
        public ITEXConditioningCtrl()
        {
            try
            {
                // Init runs after InitializeComponent, so its time limits replace the zeros set in
                // the designer.
                InitializeComponent();
                tableLayoutPanel1.AutoScroll = true;
                tableLayoutPanel1.AutoScrollMinSize = tableLayoutPanel1.Size;

                Init();
            }
            catch (Exception ex)
            {
                LogUtility.LogError(ex);
            }
        }
        #endregion

        #region 接口实现
        public override void GetData(ref TriPlusIIMethodData dataInfo)
        {
            try
            {
                // With no selection, this throws before anything is written. A Tag that is not a
                // SyringeModule stores null.
                dataInfo.MethodObjects.Syringe_Module = ((comboBoxSyringID.SelectedItem.Tag) as SyringeModule);
                TriPlusIIGenericData genericData = dataInfo.FirstInjectorData;
                // Fields are written one at a time. If the trap temperature fails to parse, the
                // syringe module and syringe temperature are already updated, while the trap
                // values keep their old contents.
                genericData.ItexSyringeTemperatureOffline = Double.Parse(this.cboSyringeTemperature.Text);
                genericData.ItexTrapConditioningTemp = Double.Parse(this.cboTrapConditioningTemp.Text);
                genericData.ItexTrapConditioningTime = Double.Parse(this.intTextboxTrapConditioningTime.Text);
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
                    m_Init = true;

                    m_dataInfo = dataInfo;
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

        public override bool IsModified(TriPlusIIMethodData dataInfo)
        {
            try
            {
                if (dataInfo == null)
                {
                    return false;
                }

                // Any difference between the selected item's text and the stored module's
                // ModuleID() counts as a change.
                if (String.Compare(comboBoxSyringID.SelectedItem.Text, dataInfo.MethodObjects.Syringe_Module.ModuleID()) != 0)
                {
                    return true;
                }
                TriPlusIIGenericData genericData = dataInfo.FirstInjectorData;
                if (Double.Parse(this.cboSyringeTemperature.Text) != genericData.ItexSyringeTemperatureOffline)
                {
                    return true;
                }
                if (Double.Parse(this.cboTrapConditioningTemp.Text) != genericData.ItexTrapConditioningTemp)
                {
                    return true;
                }
                if (Double.Parse(this.intTextboxTrapConditioningTime.Text) != genericData.ItexTrapConditioningTime)
                {
                    return true;
                }
            }
            catch (Exception ex)
            {
                // A failed parse or a missing selection is logged and falls through to return
                // false, so unreadable input counts as unmodified here, unlike in CoolTrayCtrl.
                LogUtility.LogError(ex);
            }
            return false;
        }
        public override void SetupUI(TriPlusIIMethodData dataInfo)
        {
            try
            {
                if (dataInfo == null)
                    return;
                // The syringe combo is refilled for this method before SetSelectedIndex2 looks up
                // the stored ModuleID().
                MethodConfigurationUtility.SetupComboboxSyringe(ref comboBoxSyringID, new SyringeModule(), dataInfo.MethodObjects.Syringe_Module, dataInfo);
                SetSelectedIndex2(ref comboBoxSyringID, dataInfo.MethodObjects.Syringe_Module.ModuleID());

                TriPlusIIGenericData genericData = dataInfo.FirstInjectorData;
                // Temperatures are cast to int before the lookup, so 45.6 selects "45". The time
                // is also truncated into the integer box.
                SetSelectedIndex(ref cboSyringeTemperature, ((int)genericData.ItexSyringeTemperatureOffline).ToString());
                SetSelectedIndex(ref cboTrapConditioningTemp, ((int)genericData.ItexTrapConditioningTemp).ToString());
                intTextboxTrapConditioningTime.Value = (int)genericData.ItexTrapConditioningTime;
            }
            catch (Exception ex)
            {
                LogUtility.LogError(ex);
            }
        }

        protected override void SetupUIOnDataChanged()
        {
            TriPlusIIMethodData dataInfo = m_dataInfo;
        }
        #endregion

        #region 私有方法

        private void Init()
        {
            // The syringe temperature choices come from IntNumbers(40, 150, 1) and the trap
            // temperature choices from IntNumbers(100, 350, 1).
            List<string> intNumbers = NumberGeneratorUtility.IntNumbers( 40, 150, 1);
            cboSyringeTemperature.Items.Clear();
            AddItemsToComboBox(ref cboSyringeTemperature, intNumbers);

            intNumbers = NumberGeneratorUtility.IntNumbers(100, 350, 1);
            cboTrapConditioningTemp.Items.Clear();
            AddItemsToComboBox(ref cboTrapConditioningTemp, intNumbers);

            // The time box allows 0 through 86400, with a default of 60.
            this.intTextboxTrapConditioningTime.MinValue = 0;
            this.intTextboxTrapConditioningTime.MaxValue = 86400;
            this.intTextboxTrapConditioningTime.DefaultValue = 60;
        }

        #endregion
    }
}
