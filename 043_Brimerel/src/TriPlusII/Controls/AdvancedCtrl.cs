/*
 * Edits six numeric parameters of a TriPlusIIMethodData through auto-complete combo boxes. The
 * constructor fills, through Init, the lists that do not depend on the data. SetData selects the
 * stored values and then calls SetupUI, which rebuilds the depth, filling-speed and pull-up lists
 * and selects their values. GetData parses the box texts back into the data object, and IsModified
 * compares them with the data's string forms. Each public entry point logs exceptions instead of
 * throwing, so a failure can leave the control partly updated.
 */
using System;
using System.Collections.Generic;
using Brimerel.TriPlusII.DataObjects;
using Brimerel.TriPlusII.Utilities;

namespace Brimerel.TriPlusII.Controls
{
    public partial class AdvancedCtrl : MethodBaseCtrl
    {
        #region Fields

        List<string> numberListForMaxAspirateFlowRate = new List<string>();

        #endregion

        #region Constructors
     
        /// <summary>
        /// Scrolling is turned on with the designed size as its minimum, so shrinking the control
        /// below that size shows scroll bars instead of clipping. Init must follow
        /// InitializeComponent because it fills boxes that InitializeComponent creates. An
        /// exception is logged and leaves the control as far as it got.
        /// </summary>
        public AdvancedCtrl()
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

        #endregion

        #region Methods

        /// <summary>
        /// Each box text goes through Double.Parse under the current culture and is written in this
        /// order. If one text fails to parse, for example an empty depth box, the error is logged.
        /// Fields assigned before it keep their new values, and later fields keep their old ones.
        /// </summary>
        public override void GetData(ref TriPlusIIMethodData dataInfo)
        {
            try
            {
                dataInfo.WashSolventDepth = Double.Parse(comboBoxWashSolventDepth.Text);
                dataInfo.WasteDepth = Double.Parse(comboBoxWasteDepth.Text);
                dataInfo.NeedleSpeedInVial = Double.Parse(comboBoxNeedleSpeedInVial.Text);
                dataInfo.SolventFillingSpeed = Double.Parse(comboBoxSolventFillingSpeed.Text);
                dataInfo.BubbleEliminatePullup = Double.Parse(comboBoxBubbleEliminatePullup.Text);
                dataInfo.DelayBetweenStrokes = Double.Parse(comboBoxDelayBetweenStrokes.Text);
            }
            catch (Exception ex)
            {
                LogUtility.LogError(ex);
            }
        }
        
        /// <summary>
        /// Stores the data as m_dataInfo and shows its values; a null argument changes nothing.
        /// </summary>
        public override void SetData(TriPlusIIMethodData dataInfo)
        {
            try
            {
                if (dataInfo != null)
                {
                    // m_Init stays true until the finally block, so any UpdateData call triggered
                    // by the selection changes below returns at once. Without it, half-set boxes
                    // would be read back into m_dataInfo.
                    m_Init = true;
                    m_dataInfo = dataInfo;

                    SetSelectedIndex(ref comboBoxNeedleSpeedInVial, dataInfo.NeedleSpeedInVialString);
                    SetSelectedIndex(ref comboBoxSolventFillingSpeed, dataInfo.SolventFillingSpeedString);
                    SetSelectedIndex(ref comboBoxBubbleEliminatePullup, dataInfo.BubbleEliminatePullupString);
                    SetSelectedIndex(ref comboBoxDelayBetweenStrokes, dataInfo.DelayBetweenStrokesString);
                    // SetupUI clears and refills the filling-speed and pull-up lists and selects
                    // them again. It is also the only place where the two depth boxes receive
                    // items and a selection.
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
        /// Returns true at the first box whose text differs from the data's matching string
        /// property, so formatting counts: "5" and "5.0" differ. Returns false for null data, when
        /// all six match, or after a logged exception.
        /// </summary>
        public override bool IsModified(TriPlusIIMethodData dataInfo)
        {
            try
            {
                if (dataInfo == null)
                {
                    return false;
                }

                if (string.Compare(comboBoxWashSolventDepth.Text, dataInfo.WashSolventDepthString) != 0)
                {
                    return true;
                }

                if (string.Compare(comboBoxWasteDepth.Text, dataInfo.WasteDepthString) != 0)
                {
                    return true;
                }

                if (string.Compare(comboBoxNeedleSpeedInVial.Text, dataInfo.NeedleSpeedInVialString) != 0)
                {
                    return true;
                }

                if (string.Compare(comboBoxSolventFillingSpeed.Text, dataInfo.SolventFillingSpeedString) != 0)
                {
                    return true;
                }

                if (string.Compare(comboBoxBubbleEliminatePullup.Text, dataInfo.BubbleEliminatePullupString) != 0)
                {
                    return true;
                }
              
                if (string.Compare(comboBoxDelayBetweenStrokes.Text, dataInfo.DelayBetweenStrokesString) != 0)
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
        /// Each list is cleared before it is filled, so repeated calls don't pile up duplicate
        /// items. The stored value is then selected, or the first item when the value is not in the
        /// generated list.
        /// </summary>
        public override void SetupUI(TriPlusIIMethodData dataInfo)
        {
            try
            {
                if (dataInfo == null)
                {
                    return;
                }

                var numberList = NumberGeneratorUtility.DoubleNumbers(20, 73, 1, NumberGeneratorUtility.BigNumberFormat);
                comboBoxWashSolventDepth.Items.Clear();
                AddItemsToComboBox(ref comboBoxWashSolventDepth, numberList);                
                SetSelectedIndex(ref comboBoxWashSolventDepth, dataInfo.WashSolventDepthString);

                numberList = NumberGeneratorUtility.DoubleNumbers(10, 73, 1, NumberGeneratorUtility.BigNumberFormat);
                comboBoxWasteDepth.Items.Clear();
                AddItemsToComboBox(ref comboBoxWasteDepth, numberList);
                SetSelectedIndex(ref comboBoxWasteDepth, dataInfo.WasteDepthString);

                numberList = NumberGeneratorUtility.DoubleNumbers(0, 100, 1, NumberGeneratorUtility.BigNumberFormat);
                comboBoxSolventFillingSpeed.Items.Clear();
                AddItemsToComboBox(ref comboBoxSolventFillingSpeed, numberList);
                SetSelectedIndex(ref comboBoxSolventFillingSpeed, dataInfo.SolventFillingSpeedString); 

                numberList = NumberGeneratorUtility.DoubleNumbers(2, 100, 1, NumberGeneratorUtility.BigNumberFormat);
                comboBoxBubbleEliminatePullup.Items.Clear();
                AddItemsToComboBox(ref comboBoxBubbleEliminatePullup, numberList);
                SetSelectedIndex(ref comboBoxBubbleEliminatePullup, dataInfo.BubbleEliminatePullupString);
            }
            catch (Exception ex)
            {
                LogUtility.LogError(ex);
            }
        }
        #endregion

        #region Others

        /// <summary>
        /// Fills the needle-speed and delay lists, which SetupUI never rebuilds. It also fills the
        /// filling-speed and pull-up lists, which SetupUI later replaces. The delay list uses step
        /// 0.1 and DoubleFormat, unlike the step-1 BigNumberFormat lists.
        /// </summary>
        private void Init()
        {        
            var numberList = NumberGeneratorUtility.DoubleNumbers(1, 75, 1, NumberGeneratorUtility.BigNumberFormat);
            comboBoxNeedleSpeedInVial.Items.Clear();
            AddItemsToComboBox(ref comboBoxNeedleSpeedInVial, numberList);

            numberList = NumberGeneratorUtility.DoubleNumbers(0, 100, 1, NumberGeneratorUtility.BigNumberFormat);
            comboBoxSolventFillingSpeed.Items.Clear();
            AddItemsToComboBox(ref comboBoxSolventFillingSpeed, numberList);

            numberList = NumberGeneratorUtility.DoubleNumbers(2, 100, 1, NumberGeneratorUtility.BigNumberFormat);
            comboBoxBubbleEliminatePullup.Items.Clear();
            AddItemsToComboBox(ref comboBoxBubbleEliminatePullup, numberList);

            numberList = NumberGeneratorUtility.DoubleNumbers(0, 10, 0.1, NumberGeneratorUtility.DoubleFormat);         
            comboBoxDelayBetweenStrokes.Items.Clear();
            AddItemsToComboBox(ref comboBoxDelayBetweenStrokes, numberList);
        }
        #endregion
    }
}
