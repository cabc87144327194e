/*
 * Edits a single value, the needle speed in the vial, through one combo box. Init fills the
 * choices, SetData selects the method's string form while m_Init is set, GetData parses the text
 * back into a double, and IsModified compares the text with that string form.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;

using Brimerel.TriPlusII.DataObjects;
using Brimerel.TriPlusII.Utilities;

namespace Brimerel.TriPlusII.Controls
{
    public partial class HSAdvancedCtrl : MethodBaseCtrl
    {
        /// <summary>
        /// Constructor
        /// </summary>
        public HSAdvancedCtrl()
        {
            try
            {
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

        /// <summary>
        /// Get needle speed in vial
        /// </summary>
        /// <param name="dataInfo"></param>
        public override void GetData(ref TriPlusIIMethodData dataInfo)
        {
            try
            {
                // Parsed in the current culture. Empty or non-numeric text throws, the error is
                // only logged, and NeedleSpeedInVial keeps its previous value.
                dataInfo.NeedleSpeedInVial = double.Parse(comboBoxNeedleSpeedInVial.Text);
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
                    // before initializing child controls, inform descendant to stop reporting data change
                    // to application or validate data
                    m_Init = true;
                    m_dataInfo = dataInfo;

                    SetSelectedIndex(ref comboBoxNeedleSpeedInVial,dataInfo.NeedleSpeedInVialString);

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

                // This is a text comparison, not a numeric one. If NeedleSpeedInVialString were
                // "5.0", typing "5" would count as modified even though the numbers are equal.
                if (String.Compare(comboBoxNeedleSpeedInVial.Text, dataInfo.NeedleSpeedInVialString) != 0)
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

        /// <summary>
        /// Left empty, but SetData still calls it; this control has nothing mode-dependent to
        /// refresh.
        /// </summary>
        public override void SetupUI(TriPlusIIMethodData dataInfo)
        {
            
        }

        private void Init()
        {
            // The choices run from 1 to 75 in steps of 1 and are formatted with BigNumberFormat.
            List<string> strVals = NumberGeneratorUtility.DoubleNumbers(1d, 75d, 1d, NumberGeneratorUtility.BigNumberFormat);
            comboBoxNeedleSpeedInVial.Items.Clear();
            AddItemsToComboBox(ref comboBoxNeedleSpeedInVial, strVals);
        }
    }
}
