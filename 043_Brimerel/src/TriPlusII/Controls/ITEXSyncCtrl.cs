using System;
using System.Collections.Generic;
using System.Windows.Forms;
using Brimerel.TriPlusII.DataObjects;
using Brimerel.TriPlusII.Utilities;

namespace Brimerel.TriPlusII.Controls
{
    /// <summary>
    /// This class implements the properties that
    /// configure the ITEX Method Sync Ctrl.
    /// It maps the TriPlusIIMethodData object to
    /// the UI to display the configured properties
    /// </summary>
    public partial class ITEXSyncCtrl : MethodBaseCtrl
    {
        /// <summary>
        /// Constructor
        /// </summary>
        public ITEXSyncCtrl()
        {
            try
            {
                InitializeComponent();

                tableLayoutPanel1.AutoScroll = true;
                // Pins the scroll area to the designed size, so a smaller host shows scrollbars
                // instead of squeezing the layout.
                tableLayoutPanel1.AutoScrollMinSize = tableLayoutPanel1.Size;

                // Init clears the items the designer loaded for these combo boxes and refills
                // them.
                Init(); 
            }
            catch (Exception e)
            {
                // Errors are logged and not rethrown, so a control whose setup failed is still
                // created.
                LogUtility.LogError(e);
            }
        }

        /// <summary>
        /// Maps the data from the UI to the TriPlusIIMethodData data Object
        /// so it can be stored to a method file or passed on to the Instrument
        /// Methods Manager when executing a sequence.
        /// </summary>
        /// <param name="dataInfo"></param>
        public override void GetData(ref TriPlusIIMethodData dataInfo)
        {
            try
            {
                // double.Parse throws on text that is not a number; all values are parsed before
                // any field is written, so a failure leaves every field at its previous value.
                double agitatorStandbyTemp = double.Parse(cboAgitatorStandbyTemp.Text);
                double syringeStandbyTemp = double.Parse(cboSyringeStandbyTemp.Text);
                double trapStandbyTemp = double.Parse(cboTrapStandbyTemp.Text);
                double anticipatedEndIncubationTime = double.Parse(cboAnticipatedEndIncubationTime.Text);
                dataInfo.SyringeWaitForReadinessFlag = chkSyringeWaitForReadinessFlag.Checked;
                dataInfo.AgitatorWaitForReadinessFlag = chkAgitatorWaitForReadinessFlag.Checked;
                dataInfo.AgitatorStandbyTemp = agitatorStandbyTemp;
                dataInfo.AgitatorStandbyTempFlag = chkAgitatorStandbyTempFlag.Checked;
                dataInfo.SyringeStandbyTemp = syringeStandbyTemp;
                dataInfo.SyringeStandbyTempFlag = chkSyringeStandbyTempFlag.Checked;
                dataInfo.TrapStandbyTemp = trapStandbyTemp;
                dataInfo.TrapStandbyTempFlag = chkTrapStandbyTempFlag.Checked;
                // The selected index is cast straight to eITEXGCSyncMode, so the item order set in
                // Init must match the enum's numeric values.
                dataInfo.ITEXSynchroType = (eITEXGCSyncMode)cbo_ITEXStartSync.SelectedIndex;
                dataInfo.AnticipatedEndIncubationTime = anticipatedEndIncubationTime;
            }
            catch (Exception e)
            {
                LogUtility.LogError(e);
            }
        }

        /// <summary>
        /// Maps the data from the TriPlusIIMethodData Object to the UI
        /// </summary>
        /// <param name="dataInfo"></param>
        public override void SetData(TriPlusIIMethodData dataInfo)
        {
            try
            {
                if (dataInfo != null)
                {
                    // m_Init stays true while the controls are filled.
                    m_Init = true;
                    m_dataInfo = dataInfo;

                    SetupUI(dataInfo);

                    chkSyringeWaitForReadinessFlag.Checked =dataInfo.SyringeWaitForReadinessFlag;
                    chkAgitatorWaitForReadinessFlag.Checked= dataInfo.AgitatorWaitForReadinessFlag;
                    chkAgitatorStandbyTempFlag.Checked =dataInfo.AgitatorStandbyTempFlag;
                    // Truncated to int to match the whole-number items; for example, 45.7 looks up
                    // "45".
                    SetSelectedIndex(ref cboAgitatorStandbyTemp, ((int)dataInfo.AgitatorStandbyTemp).ToString());
                    chkSyringeStandbyTempFlag.Checked= dataInfo.SyringeStandbyTempFlag;
                    SetSelectedIndex(ref cboSyringeStandbyTemp, ((int)dataInfo.SyringeStandbyTemp).ToString());
                    chkTrapStandbyTempFlag.Checked =dataInfo.TrapStandbyTempFlag;
                    SetSelectedIndex(ref cboTrapStandbyTemp, ((int)dataInfo.TrapStandbyTemp).ToString());
                    // An enum value outside the item range makes SelectedIndex throw, so the
                    // incubation time below is not set.
                    cbo_ITEXStartSync.SelectedIndex = (int)dataInfo.ITEXSynchroType;
                    SetSelectedIndex(ref cboAnticipatedEndIncubationTime, dataInfo.AnticipatedEndIncubationTimeString);
                }
            }
            catch (Exception e)
            {
                LogUtility.LogError(e);
            }
            finally
            {
                // Reset here so a failure while loading cannot leave m_Init set.
                m_Init = false;
            }
        }

        /// <summary>
        /// Sets up the Gui with any special settings
        /// </summary>
        /// <param name="dataInfo"></param>
        public override void SetupUI(TriPlusIIMethodData dataInfo)
        {
        }

        /// <summary>
        /// Checks whether the Data has been modified
        /// </summary>
        /// <param name="dataInfo"></param>
        /// <returns></returns>
        public override bool IsModified(TriPlusIIMethodData dataInfo)
        {
            try
            {
                if (dataInfo == null)
                {
                    // With no data to compare against, the panel reports no change.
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

                // This is a text comparison; a stored 45.0 formats as "45" and matches the item
                // "45".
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

                if (string.Compare(cboTrapStandbyTemp.Text, dataInfo.TrapStandbyTemp.ToString()) != 0)
                {
                    return true;
                }

                if (chkTrapStandbyTempFlag.Checked != dataInfo.TrapStandbyTempFlag)
                {
                    return true;
                }

                if ((int)dataInfo.ITEXSynchroType != cbo_ITEXStartSync.SelectedIndex)
                {
                    return true;
                }

                // Compared as numbers, so "5.0" and 5 are equal; text that cannot be parsed is
                // logged and reported as unmodified.
                if (double.Parse(cboAnticipatedEndIncubationTime.Text) != dataInfo.AnticipatedEndIncubationTime)
                {
                    return true;
                }
            }
            catch (Exception e)
            {
                LogUtility.LogError(e);
                return true;
            }

            return false;
        }

        /// <summary>
        /// Initializes the Ctrl
        /// </summary>
        private void Init()
        {
            cbo_ITEXStartSync.Items.Clear();
            // Indexes 0, 1 and 2 map to Anticipated, Standard and Delayed through the cast in GetData
            // and SetData.
            cbo_ITEXStartSync.Items.Add(EnumToStringUtility.EnumToString(eITEXGCSyncMode.Anticipated));
            cbo_ITEXStartSync.Items.Add(EnumToStringUtility.EnumToString(eITEXGCSyncMode.Standard));
            cbo_ITEXStartSync.Items.Add(EnumToStringUtility.EnumToString(eITEXGCSyncMode.Delayed));

            // One list feeds all three temperature boxes, so they always offer the same choices.
            List<string> temSourceList = NumberGeneratorUtility.IntNumbers(30, 200, 1);
            cboAgitatorStandbyTemp.Items.Clear();
            AddItemsToComboBox(ref cboAgitatorStandbyTemp, temSourceList);
            cboSyringeStandbyTemp.Items.Clear();
            AddItemsToComboBox(ref cboSyringeStandbyTemp, temSourceList);
            cboTrapStandbyTemp.Items.Clear();
            AddItemsToComboBox(ref cboTrapStandbyTemp, temSourceList);

            // SetData selects an item here by matching AnticipatedEndIncubationTimeString, so it
            // only finds one if that string is formatted like these items.
            temSourceList = NumberGeneratorUtility.DoubleNumbers(
                0.1,
                600d,
                0.1,
                NumberGeneratorUtility.DoubleFormat);
            cboAnticipatedEndIncubationTime.Items.Clear();
            AddItemsToComboBox(ref cboAnticipatedEndIncubationTime, temSourceList);
        }
    }
}
