/*
 * Edits the ITEX settings of a TriPlusIIMethodData: agitator and timing fields on the method, plus
 * injection, extraction and sampling-depth fields on its first injector. The constructor runs Init
 * once, which sets numeric limits and fills the fixed drop-down lists. SetData stores the data in
 * m_dataInfo and calls SetupUI, which rebuilds the lists that depend on the data and picks their
 * entries, then copies the remaining values into the controls. GetData parses the control text
 * back into the data object, and IsModified compares the controls with a data object field by
 * field. Changing the sampling-depth mode calls the inherited UpdateData.
 */
using System;
using System.Collections.Generic;

using System.Windows.Forms;
using Brimerel.TriPlusII.DataObjects;
using Brimerel.TriPlusII.Utilities;

namespace Brimerel.TriPlusII.Controls
{
	public partial class ITEXMethodGeneralCtrl : MethodBaseCtrl
	{
        /// <summary>
        /// Constructor
        /// </summary>
        public ITEXMethodGeneralCtrl()
        {
            // Any exception during construction is logged and swallowed, so the control can still
            // be created with some lists unfilled.
            try
            {
                InitializeComponent();
                tableLayoutPanel1.AutoScroll = true;
                // The panel's designed size becomes its minimum scroll size, so a smaller host
                // shows scroll bars instead of squeezing the frames.
                tableLayoutPanel1.AutoScrollMinSize = tableLayoutPanel1.Size;
                // Init must follow InitializeComponent because it overwrites the designer's zero
                // limits and replaces the resource-loaded sampling-depth mode items.
                Init();
            }
            catch (Exception ex)
            {
                LogUtility.LogError(ex);
            }
        }

        /// <summary>
        /// Get Data from the controls into the method data
        /// </summary>
        /// <param name="dataInfo">TriPlusII Data Info to be set</param>
        public override void GetData(ref TriPlusIIMethodData dataInfo)
        {
            // Fields are assigned in order, and one parse failure is logged and stops the rest.
            // For example, empty incubation-time text leaves analysis time, agitator temperature
            // and the heat flag updated and every later field unchanged.
            try
            {
                //Data for TriPlusIIMethodData object
                dataInfo.ITEXAnalysisTime = Double.Parse(cboAnalysisTime.Text);
                dataInfo.AgitatorTemperature = Double.Parse(cboAgitatorTemperature.Text);
                dataInfo.HeatAgitatorFlag = chkHeatAgitatorFlag.Checked;
                dataInfo.ITEXIncubationTime = Double.Parse(cboIncubationTime.Text);
                dataInfo.ITEXAgitatorOn = Double.Parse(cboAgitatorOn.Text);
                dataInfo.ITEXAgitatorOff = Double.Parse(cboAgitatorOff.Text);

                //Data for the first injector
                TriPlusIIGenericData generic = dataInfo.FirstInjectorData;
                generic.ItexSampleVolume = Double.Parse(comboBoxSampleVolume.Text);
                // The selected index is cast straight to the enum, so the A, B, C, D item order
                // built in SetupUI must match the enum's numeric order; with no selection, -1 is
                // cast as is.
                generic.InjectorPort = (eInjectionPort)comboBoxInjectionPort.SelectedIndex;
                generic.ItexExtractionVolume = Double.Parse(comboBoxExtractionVolume.Text);
                generic.ItexExtractionAspirateFlow = Double.Parse(dblTextBoxExtAspirateFlow.Text);
                generic.ItexExtractionDispenseFlow = Double.Parse(dblTextBoxExtDispenseFlow.Text);
                generic.ItexExtractionNumberOfStrokes = Int32.Parse(intTextBoxNumberOfStrokes.Text);
                // The pull-up delay and prefill ratio come from integer boxes but are stored as
                // doubles, and SetData truncates them back with int casts.
                generic.ItexExtractionPullupDelay = Double.Parse(intTextboxPullupDelay.Text);
                generic.ItexPrefillRatio = Double.Parse(intTextBoxPrefillRatio.Text);
                // The same index cast applies here, and it relies on Init adding Standard before
                // Custom.
                generic.ItexSamplingDepthMode = (eSamplingDepthModeHS)cboSamplingDepthMode.SelectedIndex;
                // This is parsed even when the field is hidden in Standard mode, and Int32.Parse
                // throws on text such as "12.5", which skips nothing further because it is the
                // last step.
                generic.ItexSamplingDepth = Int32.Parse(cboSamplingDepth.Text);
            }
            catch (Exception ex)
            {
                LogUtility.LogError(ex);
            }
        }

        /// <summary>
        /// Set Data Info to this control
        /// </summary>
        /// <param name="dataInfo">TriPlusII Data Info to be set</param>
        public override void SetData(TriPlusIIMethodData dataInfo)
        {
            // Null data is ignored, and the controls keep whatever they showed.
            try
            {
                if (dataInfo != null)
                {
                    // m_Init stays true for the whole fill, and the finally block clears it even
                    // when a step throws.
                    m_Init = true;
                    // This must be stored before SetupUI, because SetupUIOnSyringVolume and
                    // SetupUIOnDataChanged read m_dataInfo, not the parameter.
                    m_dataInfo = dataInfo;
                    // SetupUI also selects the injection port and both volume combos, which is why
                    // they are not set again below.
                    SetupUI(dataInfo);

                    #region Fill data to the controls

                    TriPlusIIGenericData generic = dataInfo.FirstInjectorData;
                    SetSelectedIndex(ref cboAnalysisTime, dataInfo.ITEXAnalysisTimeString);
                    chkHeatAgitatorFlag.Checked = dataInfo.HeatAgitatorFlag;
                    // Whole-number values are looked up by their truncated text, so a temperature
                    // of 65.7 selects the "65" entry of the 30 to 200 list.
                    SetSelectedIndex(ref cboAgitatorTemperature, ((int)dataInfo.AgitatorTemperature).ToString());
                    SetSelectedIndex(ref cboIncubationTime, dataInfo.ITEXIncubationTimeString);
                    SetSelectedIndex(ref cboAgitatorOn, ((int)dataInfo.ITEXAgitatorOn).ToString());
                    SetSelectedIndex(ref cboAgitatorOff, ((int)dataInfo.ITEXAgitatorOff).ToString());
                    intTextBoxNumberOfStrokes.Value = generic.ItexExtractionNumberOfStrokes;
                    intTextboxPullupDelay.Value = (int)generic.ItexExtractionPullupDelay;
                    dblTextBoxExtAspirateFlow.Value = generic.ItexExtractionAspirateFlow;
                    dblTextBoxExtDispenseFlow.Value = generic.ItexExtractionDispenseFlow;
                    intTextBoxPrefillRatio.Value = (int)generic.ItexPrefillRatio;
                    // Setting SelectedIndex can raise SelectedIndexChanged and so call UpdateData
                    // while m_Init is still true.
                    cboSamplingDepthMode.SelectedIndex = (int)generic.ItexSamplingDepthMode;
                    SetSelectedIndex(ref cboSamplingDepth, ((int)generic.ItexSamplingDepth).ToString());

                    #endregion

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
        /// Check if Control value is modified
        /// </summary>
        /// <param name="dataInfo">TriPlusII Data Info to be compare</param>
        /// <returns>True:modified; False:unmodified</returns>
        public override bool IsModified(TriPlusIIMethodData dataInfo)
        {
            // Any exception, including a parse failure, is logged and the method reports
            // modified.
            try
            {
                // A null data object counts as unmodified.
                if (dataInfo == null)
                {
                    return false;
                }

                #region Compare controls value with the data

                TriPlusIIGenericData generic = dataInfo.FirstInjectorData;
                // Checks run in a fixed order and return on the first difference; text fields use
                // String.Compare, which is case-sensitive and culture-aware.
                if (String.Compare(comboBoxSampleVolume.Text, generic.ItexSampleVolumeString) != 0)
                {
                    return true;
                }
                if (String.Compare(comboBoxExtractionVolume.Text, generic.ItexExtractionVolumeString) != 0)
                {
                    return true;
                }
                if (Double.Parse(dblTextBoxExtAspirateFlow.Text) != generic.ItexExtractionAspirateFlow)
                {
                    return true;
                }
                if (Double.Parse(dblTextBoxExtDispenseFlow.Text) != generic.ItexExtractionDispenseFlow)
                {
                    return true;
                }
                // The integer box text is parsed as a double and compared with the int field
                // promoted to double.
                if (Double.Parse(intTextBoxNumberOfStrokes.Text) != generic.ItexExtractionNumberOfStrokes)
                {
                    return true;
                }
                if (Double.Parse(intTextBoxPrefillRatio.Text) != generic.ItexPrefillRatio)
                {
                    return true;
                }
                if (Double.Parse(intTextboxPullupDelay.Text) != generic.ItexExtractionPullupDelay)
                {
                    return true;
                }
                if (comboBoxInjectionPort.SelectedIndex != (int)generic.InjectorPort)
                {
                    return true;
                }
                // The depth text is compared even when the depth controls are hidden in Standard
                // mode.
                if (String.Compare(cboSamplingDepth.Text, generic.ItexSamplingDepth.ToString()) != 0)
                {
                    return true;
                }
                if (cboSamplingDepthMode.SelectedIndex != (int)generic.ItexSamplingDepthMode)
                {
                    return true;
                }
                if (String.Compare(cboAnalysisTime.Text, dataInfo.ITEXAnalysisTimeString) != 0)
                {
                    return true;
                }
                // The text is compared with the double's default ToString, so a stored 65.0
                // matches the entry "65".
                if (String.Compare(cboAgitatorTemperature.Text, dataInfo.AgitatorTemperature.ToString()) != 0)
                {
                    return true;
                }
                if (chkHeatAgitatorFlag.Checked != dataInfo.HeatAgitatorFlag)
                {
                    return true;
                }
                if (String.Compare(cboIncubationTime.Text, dataInfo.ITEXIncubationTimeString) != 0)
                {
                    return true;
                }
                if (String.Compare(cboAgitatorOn.Text, dataInfo.ITEXAgitatorOn.ToString()) != 0)
                {
                    return true;
                }
                if (String.Compare(cboAgitatorOff.Text, dataInfo.ITEXAgitatorOff.ToString()) != 0)
                {
                    return true;
                }
                #endregion
            }
            catch (Exception ex)
            {
                LogUtility.LogError(ex);
                return true;
            }

            // Reached only when every compared field matched.
            return false;
        }

        /// <summary>
        /// Set Up UI
        /// </summary>
        /// <param name="dataInfo">TriPlusII Data Info</param>
        public override void SetupUI(TriPlusIIMethodData dataInfo)
        {
            try
            {
                // Null data returns before any list is rebuilt.
                if (dataInfo == null)
                {
                    return;
                }

                #region Setup UI

                TriPlusIIGenericData generic = dataInfo.FirstInjectorData;

                //Update Injection Port 
                comboBoxInjectionPort.Items.Clear();
                // Each label combines the enum text with the module ID of that port in braces. The
                // list is rebuilt on every call, so it follows the current modules.
                comboBoxInjectionPort.Items.Add(EnumToStringUtility.EnumToString(eInjectionPort.Injector_A) + " {" + dataInfo.MethodObjects.InjectorPortA_Module.ModuleID() + "}");
                comboBoxInjectionPort.Items.Add(EnumToStringUtility.EnumToString(eInjectionPort.Injector_B) + " {" + dataInfo.MethodObjects.InjectorPortB_Module.ModuleID() + "}");
                comboBoxInjectionPort.Items.Add(EnumToStringUtility.EnumToString(eInjectionPort.Injector_C) + " {" + dataInfo.MethodObjects.InjectorPortC_Module.ModuleID() + "}");
                comboBoxInjectionPort.Items.Add(EnumToStringUtility.EnumToString(eInjectionPort.Injector_D) + " {" + dataInfo.MethodObjects.InjectorPortD_Module.ModuleID() + "}");
                // Clear drops the selection, so the stored port is selected again by index.
                comboBoxInjectionPort.SelectedIndex = (int)generic.InjectorPort;

                //Update the syringe volume
                SetupUIOnSyringVolume();

                // Visibility is refreshed last, from the stored data.
                SetupUIOnDataChanged();

                #endregion
            }
            catch (Exception ex)
            {
                LogUtility.LogError(ex);
            }
        }

        /// <summary>
        /// Validate Data
        /// </summary>
        /// <param name="isOverride">Run in override mode</param>
        /// <param name="errMsg">Error Message</param>
        /// <returns>True:Data is valid; False:Data is invalid</returns>
        public override bool ValidateData(bool isOverride, ref string errMsg)
        {
            // Validation always succeeds whatever isOverride is; errMsg is emptied only when the
            // caller passed a non-null string.
            if (errMsg != null)
            {
                errMsg = "";
            }

            return true;
        }

        /// <summary>
        /// Setup UI when Data is changed
        /// </summary>
        protected override void SetupUIOnDataChanged()
        {
            // Before the first SetData there is no data, and visibility keeps its designed state.
            if (m_dataInfo == null)
            {
                return;
            }

            #region Setup UI

            TriPlusIIGenericData generic = m_dataInfo.FirstInjectorData;

            // Only Standard hides the depth controls and any other mode shows them. The stored
            // mode is read, not the combo, so a new selection takes effect once the data has been
            // updated.
            if (generic.ItexSamplingDepthMode == eSamplingDepthModeHS.Standard)
            {
                lblSamplingDepth.Visible = false;
                cboSamplingDepth.Visible = false;
            }
            else
            {
                lblSamplingDepth.Visible = true;
                cboSamplingDepth.Visible = true;
            }

            #endregion
        }

        #region Private functions

        /// <summary>
        /// Init UI
        /// </summary>
        private void Init()
        {
            #region First Run - UI Selection

            #region Extraction Injection

            // These limits replace the zeros set in the designer; for each box the default lies
            // inside its range.
            dblTextBoxExtAspirateFlow.MinValue = 10.0;
            dblTextBoxExtAspirateFlow.MaxValue = 1000.0;
            dblTextBoxExtAspirateFlow.DefaultValue = 100.0;

            dblTextBoxExtDispenseFlow.MinValue = 10.0;
            dblTextBoxExtDispenseFlow.MaxValue = 1000.0;
            dblTextBoxExtDispenseFlow.DefaultValue = 100.0;

            intTextboxPullupDelay.MinValue = 0;
            intTextboxPullupDelay.MaxValue = 600;
            intTextboxPullupDelay.DefaultValue = 5;

            intTextBoxNumberOfStrokes.MinValue = 0;
            intTextBoxNumberOfStrokes.MaxValue = 1000;
            intTextBoxNumberOfStrokes.DefaultValue = 20;

            intTextBoxPrefillRatio.MinValue = 0;
            intTextBoxPrefillRatio.MaxValue = 100;
            intTextBoxPrefillRatio.DefaultValue = 50;

            // The resource items are replaced by the enum texts. Their order, Standard then
            // Custom, must follow the enum values because indices are cast both ways.
            cboSamplingDepthMode.Items.Clear();
            cboSamplingDepthMode.Items.Add(EnumToStringUtility.EnumToString(eSamplingDepthModeHS.Standard));
            cboSamplingDepthMode.Items.Add(EnumToStringUtility.EnumToString(eSamplingDepthModeHS.Custom));

            #endregion

            #region Analysis & Incubation
            // Analysis time offers 0.0 to 600.0 in 0.1 steps, using the utility's double format,
            // which SetSelectedIndex strings must match.
            List<string> numbers = NumberGeneratorUtility.DoubleNumbers(0.0, 600.0, 0.1, NumberGeneratorUtility.DoubleFormat);
            cboAnalysisTime.Items.Clear();
            AddItemsToComboBox(ref cboAnalysisTime, numbers);

            numbers = NumberGeneratorUtility.IntNumbers(30, 200, 1);
            cboAgitatorTemperature.Items.Clear();
            AddItemsToComboBox(ref cboAgitatorTemperature, numbers);

            // Unlike analysis time, incubation time starts at 0.1, not 0.
            numbers = NumberGeneratorUtility.DoubleNumbers(0.1, 600.0, 0.1, NumberGeneratorUtility.DoubleFormat);
            cboIncubationTime.Items.Clear();
            AddItemsToComboBox(ref cboIncubationTime, numbers);

            // Agitator on and off times each take whole values from 1 to 600, from separately
            // generated lists.
            numbers = NumberGeneratorUtility.IntNumbers(1, 600, 1);
            cboAgitatorOn.Items.Clear();
            AddItemsToComboBox(ref cboAgitatorOn, numbers);

            numbers = NumberGeneratorUtility.IntNumbers(1, 600, 1);
            cboAgitatorOff.Items.Clear();
            AddItemsToComboBox(ref cboAgitatorOff, numbers);

            #endregion

            #region Sampling Depth

            // Custom sampling depth is limited to whole values from 10 to 35.
            numbers = NumberGeneratorUtility.IntNumbers(10, 35, 1);
            cboSamplingDepth.Items.Clear();
            AddItemsToComboBox(ref cboSamplingDepth, numbers);

            #endregion

            #endregion
        }

        /// <summary>
        /// This reads m_dataInfo without a null check, so it needs SetData to have stored data
        /// first; otherwise the exception is logged by SetupUI's catch.
        /// </summary>
        private void SetupUIOnSyringVolume()
        {
            TriPlusIIGenericData generic = m_dataInfo.FirstInjectorData;

            // One list, derived from the syringe volume, feeds both the sample and extraction
            // volume combos.
            List<string> numbers = NumberGeneratorUtility.VolumeNumbers(generic.ItexSyringeVolume);
            comboBoxSampleVolume.Items.Clear();
            AddItemsToComboBox(ref comboBoxSampleVolume, numbers);
            // The stored volume is selected by its string form, which must match the generated
            // item text to be found.
            SetSelectedIndex(ref comboBoxSampleVolume, generic.ItexSampleVolumeString);

            comboBoxExtractionVolume.Items.Clear();
            AddItemsToComboBox(ref comboBoxExtractionVolume, numbers);
            SetSelectedIndex(ref comboBoxExtractionVolume, generic.ItexExtractionVolumeString);
        }

        #endregion

        /// <summary>
        /// Wired up in InitializeComponent, this runs on both user and programmatic selection
        /// changes.
        /// </summary>
        private void cboSamplingDepthMode_SelectedIndexChanged(object sender, EventArgs e)
        {
            // The base class's UpdateData is called on every change, including ones raised during
            // SetData.
            UpdateData();
        }
    }
}
