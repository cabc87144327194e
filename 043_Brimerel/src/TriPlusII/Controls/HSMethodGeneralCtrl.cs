/*
 * Edits the general headspace settings of a TriPlusII method: incubation mode, timings, agitator,
 * syringe, sampling depth and second-injection options. The constructor fills the value lists that
 * do not depend on method data, through Init. SetData stores the method object in m_Init-guarded
 * fashion: it keeps the object in m_dataInfo, rebuilds the data-dependent lists through SetupUI
 * and then selects the stored values. GetData parses the combo text back into a method object,
 * IsModified compares the controls with one, and ValidateData checks the stored data.
 * SetupUIOnDataChanged enables or hides controls from the mode in m_dataInfo, and the syringe
 * handlers write the new value into m_dataInfo, rebuild dependent lists and publish a change
 * event.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using Brimerel.TriPlusII.DataObjects;
using Brimerel.TriPlusII.Interfaces;
using Brimerel.TriPlusII.Utilities;

namespace Brimerel.TriPlusII.Controls
{
    public partial class HSMethodGeneralCtrl : MethodBaseCtrl
    {
        /// <summary>
        /// Any exception from layout setup or Init is logged rather than thrown, so construction
        /// still completes.
        /// </summary>
        public HSMethodGeneralCtrl()
        {
            try
            {
                //
                // Required for Windows Form Designer support
                //
                InitializeComponent();


                tableLayoutPanel1.AutoScroll = true;
                //In order for auto scroll behavior to work.  You must set the AutoScrollMinSize property to be
                //greater than its ClientSize. For the right and bottom scroll bars to appear.
                tableLayoutPanel1.AutoScrollMinSize = tableLayoutPanel1.Size;

                // Init fills only the lists that do not depend on method data; the port, syringe
                // and sample volume lists wait for SetupUI.
                Init();
            }
            catch (System.Exception exp)
            {
                LogUtility.LogError(exp);
            }
        }

        public override void GetData(ref TriPlusIIMethodData dataInfo)
        {
            // If a parse fails, for example on empty text, the exception is logged. All values are
            // parsed before any field is written, so every field keeps its earlier value.
            try
            {
                // double.Parse uses the current culture, so list text such as "1.5" reads as one
                // and a half only where the point is the decimal separator.
                double analysisTime = double.Parse(cboAnalysisTime.Text);
                // Count, needle length, depth, delta and time between injections go through
                // int.Parse, so text such as "2.0" in any of them makes the whole call fail.
                int enrichmentCounts = int.Parse(cboEnrichmentCounts.Text);
                double enrichmentDelay = double.Parse(cboEnrichmentDelay.Text);
                double agitatorTemperature = double.Parse(cboAgitatorTemperature.Text);
                double incubationTime = double.Parse(cboIncubationTime.Text);
                double progressiveIncubationTime = double.Parse(cboProgressiveIncubationTime.Text);
                double mheVentingTime = double.Parse(cboMHEVentingTime.Text);
                double agitatorOn = double.Parse(cboAgitatorOn.Text);
                double agitatorOff = double.Parse(cboAgitatorOff.Text);
                double syringeVolume = double.Parse(comboBoxSyringeVolume.Text);
                int syringeNeedleLength = int.Parse(comboBoxSyringeNeedleLength.Text);
                double sampleVolume = double.Parse(comboBoxSampleVolume.Text);
                int samplingDepth = int.Parse(cboSamplingDepth.Text);
                int sampleDelta = int.Parse(comboBoxSampleDelta.Text);
                int timeBetweenInjections = int.Parse(comboBoxTimeBetweenInjections.Text);

                // SelectedIndex is cast straight to the enum, so the combo must hold its items in
                // the same order as the enum's values, as Init adds them; with no selection the
                // cast yields -1.
                dataInfo.IncubationMode = (eIncubationMode)cboIncubationMode.SelectedIndex;
                dataInfo.AnalysisTime = analysisTime;
                dataInfo.EnrichmentCounts = enrichmentCounts;
                dataInfo.EnrichmentDelay = enrichmentDelay;

                dataInfo.AgitatorTemperature = agitatorTemperature;
                dataInfo.HeatAgitatorFlag = chkHeatAgitatorFlag.Checked;

                dataInfo.IncubationTime = incubationTime;
                dataInfo.ProgressiveIncubationTime = progressiveIncubationTime;
                dataInfo.MHEVentingTime = mheVentingTime;
                dataInfo.AgitatorOn = agitatorOn;
                dataInfo.AgitatorOff = agitatorOff;

                TriPlusIIGenericData firstInjectorData = dataInfo.FirstInjectorData;
                // The index maps to the port because SetupUI adds ports A to D in that order.
                firstInjectorData.InjectorPort = (eInjectionPort)comboBoxInjectionPort.SelectedIndex;
                firstInjectorData.HSSyringeVolume = syringeVolume;
                firstInjectorData.HSSyringeNeedleLength = syringeNeedleLength;
                firstInjectorData.HSSampleVolume = sampleVolume;
                firstInjectorData.HSSamplingDepthMode = (eSamplingDepthModeHS)cboSamplingDepthMode.SelectedIndex;
                firstInjectorData.HSSamplingDepth = samplingDepth;

                // The second injector takes only a port; sample delta and time between injections
                // are stored on the method itself.
                TriPlusIIGenericData secondInjectorData = dataInfo.SecondInjectorData;
                secondInjectorData.InjectorPort = (eInjectionPort)comboBoxInjectionPort2.SelectedIndex;
                dataInfo.SampleDelta = sampleDelta;
                dataInfo.TimeBetweenInjections = timeBetweenInjections;
            }
            catch (System.Exception exp)
            {
                LogUtility.LogError(exp);
            }

        }

        public override void SetData(TriPlusIIMethodData dataInfo)
        {
            try
            {

                if (dataInfo == null)
                    return;

                // While m_Init is true the syringe handlers return at once, so selecting stored
                // values here neither writes back to m_dataInfo nor publishes change events.
                m_Init = true;

                // m_dataInfo must be set before SetupUI, because SetupUIOnSyringVolume and
                // SetupUIOnDataChanged read m_dataInfo rather than the argument.
                m_dataInfo = dataInfo;

                // SetupUI rebuilds and selects the port, syringe and sample volume combos, so only
                // the remaining controls are set below.
                SetupUI(dataInfo);
                TriPlusIIGenericData firstInjectorData = dataInfo.FirstInjectorData;
                chkHeatAgitatorFlag.Checked = dataInfo.HeatAgitatorFlag;
                // The mode index is set from the enum value, which relies on Init adding Standard
                // before Custom.
                cboSamplingDepthMode.SelectedIndex = (int)firstInjectorData.HSSamplingDepthMode;
                SetSelectedIndex(ref cboSamplingDepth, ((int)firstInjectorData.HSSamplingDepth).ToString());

                cboIncubationMode.SelectedIndex = (int)dataInfo.IncubationMode;
                SetSelectedIndex(ref cboAnalysisTime, dataInfo.AnalysisTimeString);
                SetSelectedIndex(ref cboEnrichmentCounts, dataInfo.EnrichmentCounts.ToString());
                SetSelectedIndex(ref cboEnrichmentDelay, dataInfo.EnrichmentDelayString);

                // The cast truncates toward zero, so a stored temperature of 45.7 is looked up as
                // "45"; MHE venting, agitator on and agitator off below are handled the same way.
                SetSelectedIndex(ref cboAgitatorTemperature, ((int)dataInfo.AgitatorTemperature).ToString());

                SetSelectedIndex(ref cboIncubationTime, dataInfo.IncubationTimeString);
                SetSelectedIndex(ref cboProgressiveIncubationTime, dataInfo.ProgressiveIncubationTimeString);
                SetSelectedIndex(ref cboMHEVentingTime, ((int)dataInfo.MHEVentingTime).ToString());
                SetSelectedIndex(ref cboAgitatorOn, ((int)dataInfo.AgitatorOn).ToString());
                SetSelectedIndex(ref cboAgitatorOff, ((int)dataInfo.AgitatorOff).ToString());

                TriPlusIIGenericData secondInjectorData = dataInfo.SecondInjectorData;
                SetSelectedIndex(ref comboBoxSampleDelta, dataInfo.SampleDelta.ToString());
                SetSelectedIndex(ref comboBoxTimeBetweenInjections, dataInfo.TimeBetweenInjections.ToString());
            }
            catch (System.Exception exp)
            {
                LogUtility.LogError(exp);
            }
            finally
            {
                // Runs on every path, including the null return, so m_Init is cleared even when a
                // step throws.
                m_Init = false;
            }
        }

        /// <summary>
        /// Most fields are compared as text against the stored string forms, so the combo text must
        /// be formatted the same way as those strings. The syringe volume is the exception and is
        /// compared as a number. A null argument reports no change, a logged exception a change.
        /// </summary>
        public override bool IsModified(TriPlusIIMethodData dataInfo)
        {
            try
            {
                if (dataInfo == null)
                    return false;

                TriPlusIIGenericData firstInjectorData = dataInfo.FirstInjectorData;
                // Checks stop at the first difference, so later parses are skipped once a change
                // is found.
                if (comboBoxInjectionPort.SelectedIndex != (int)firstInjectorData.InjectorPort)
                    return true;

                // Empty or non-numeric volume text throws here, and the catch turns that into a
                // true result.
                if (double.Parse(comboBoxSyringeVolume.Text) != firstInjectorData.HSSyringeVolume)
                    return true;

                if (string.Compare(comboBoxSyringeNeedleLength.Text, firstInjectorData.HSSyringeNeedleLengthString) != 0)
                    return true;

                if (string.Compare(comboBoxSampleVolume.Text, firstInjectorData.HSSampleVolumeString) != 0)
                    return true;

                if (string.Compare(cboSamplingDepth.Text, firstInjectorData.HSSamplingDepth.ToString()) != 0)
                    return true;

                if (cboSamplingDepthMode.SelectedIndex != (int)firstInjectorData.HSSamplingDepthMode)
                    return true;

                if (cboIncubationMode.SelectedIndex != (int)dataInfo.IncubationMode)
                    return true;

                if (string.Compare(cboAnalysisTime.Text, dataInfo.AnalysisTimeString) != 0)
                    return true;

                if (string.Compare(cboEnrichmentCounts.Text, dataInfo.EnrichmentCounts.ToString()) != 0)
                    return true;

                if (string.Compare(cboEnrichmentDelay.Text, dataInfo.EnrichmentDelayString) != 0)
                    return true;

                // For a whole value such as 60, ToString gives "60", the same text SetData puts in
                // the combo.
                if (string.Compare(cboAgitatorTemperature.Text, dataInfo.AgitatorTemperature.ToString()) != 0)
                    return true;

                if (chkHeatAgitatorFlag.Checked != dataInfo.HeatAgitatorFlag)
                    return true;

                if (string.Compare(cboIncubationTime.Text, dataInfo.IncubationTimeString) != 0)
                    return true;

                if (string.Compare(cboProgressiveIncubationTime.Text, dataInfo.ProgressiveIncubationTimeString) != 0)
                    return true;

                if (string.Compare(cboMHEVentingTime.Text, dataInfo.MHEVentingTime.ToString()) != 0)
                    return true;

                if (string.Compare(cboAgitatorOn.Text, dataInfo.AgitatorOn.ToString()) != 0)
                    return true;

                if (string.Compare(cboAgitatorOff.Text, dataInfo.AgitatorOff.ToString()) != 0)
                    return true;

                TriPlusIIGenericData secondInjectorData = dataInfo.SecondInjectorData;
                // The second port is compared by index, like the first.
                if (comboBoxInjectionPort2.SelectedIndex != (int)secondInjectorData.InjectorPort)
                    return true;

                if (string.Compare(comboBoxSampleDelta.Text, dataInfo.SampleDelta.ToString()) != 0)
                    return true;

                if (string.Compare(comboBoxTimeBetweenInjections.Text, dataInfo.TimeBetweenInjections.ToString()) != 0)
                    return true;

                return false;
            }
            catch (System.Exception exp)
            {
                LogUtility.LogError(exp);
                return true;
            }
            return false;

        }

        public override void SetupUI(TriPlusIIMethodData dataInfo)
        {
            try
            {
                // A null argument leaves every list as it was.
                if (dataInfo == null)
                    return;

                TriPlusIIGenericData firstInjectorData = dataInfo.FirstInjectorData;

                //InjectorPort combo box
                comboBoxInjectionPort.Items.Clear();
                // Each label is the port's display text followed by its module ID in braces;
                // clearing first keeps repeated calls from stacking items and discards the items
                // the designer loaded from resources.
                comboBoxInjectionPort.Items.Add(EnumToStringUtility.EnumToString(eInjectionPort.Injector_A) + " {" + dataInfo.MethodObjects.InjectorPortA_Module.ModuleID() + "}");
                comboBoxInjectionPort.Items.Add(EnumToStringUtility.EnumToString(eInjectionPort.Injector_B) + " {" + dataInfo.MethodObjects.InjectorPortB_Module.ModuleID() + "}");
                comboBoxInjectionPort.Items.Add(EnumToStringUtility.EnumToString(eInjectionPort.Injector_C) + " {" + dataInfo.MethodObjects.InjectorPortC_Module.ModuleID() + "}");
                comboBoxInjectionPort.Items.Add(EnumToStringUtility.EnumToString(eInjectionPort.Injector_D) + " {" + dataInfo.MethodObjects.InjectorPortD_Module.ModuleID() + "}");
                // The index is the enum value, so the four Adds must stay in A to D order.
                comboBoxInjectionPort.SelectedIndex = (int)firstInjectorData.InjectorPort;

                //Syring Volume Combo Box
                comboBoxSyringeVolume.Items.Clear();
                var DataDefinitionItem = DataDefinitionUtility.GetMethodDataDefinitionItem("Headspace_Syringe_Volumes");                
                AddItemsToComboBox(ref comboBoxSyringeVolume, DataDefinitionItem);
                // If m_Init is false and this changes the selection,
                // comboBoxSyringeVolume_SelectedIndexChanged runs and writes the parsed volume
                // back to m_dataInfo.
                SetSelectedIndex(ref comboBoxSyringeVolume, firstInjectorData.HSSyringeVolumeString);

                //Needle combo box
                comboBoxSyringeNeedleLength.Items.Clear();
                DataDefinitionItem = DataDefinitionUtility.GetMethodDataDefinitionItem("Headspace_Syringe_NeedleLengths");
                AddItemsToComboBox(ref comboBoxSyringeNeedleLength, DataDefinitionItem);
                // Likewise, with m_Init false a changed selection runs the needle length handler
                // and publishes its event.
                SetSelectedIndex(ref comboBoxSyringeNeedleLength, firstInjectorData.HSSyringeNeedleLengthString);

                //InjectorPort2 combo box
                TriPlusIIGenericData secondInjectorData = dataInfo.SecondInjectorData;
                comboBoxInjectionPort2.Items.Clear();
                comboBoxInjectionPort2.Items.Add(EnumToStringUtility.EnumToString(eInjectionPort.Injector_A) + " {" + dataInfo.MethodObjects.InjectorPortA_Module.ModuleID() + "}");
                comboBoxInjectionPort2.Items.Add(EnumToStringUtility.EnumToString(eInjectionPort.Injector_B) + " {" + dataInfo.MethodObjects.InjectorPortB_Module.ModuleID() + "}");
                comboBoxInjectionPort2.Items.Add(EnumToStringUtility.EnumToString(eInjectionPort.Injector_C) + " {" + dataInfo.MethodObjects.InjectorPortC_Module.ModuleID() + "}");
                comboBoxInjectionPort2.Items.Add(EnumToStringUtility.EnumToString(eInjectionPort.Injector_D) + " {" + dataInfo.MethodObjects.InjectorPortD_Module.ModuleID() + "}");
                // Same ordering rule as the first port combo.
                comboBoxInjectionPort2.SelectedIndex = (int)secondInjectorData.InjectorPort;

                // Runs after the syringe volume is selected and reads HSSyringeVolume from
                // m_dataInfo, not from the argument, so the sample volume list follows the stored
                // volume.
                SetupUIOnSyringVolume();
                SetupUIOnSyringNeedleLength();

                // Called last so the enabled and visible states follow the mode in m_dataInfo once
                // all lists are filled.
                SetupUIOnDataChanged();
            }
            catch (System.Exception exp)
            {
                LogUtility.LogError(exp);
            }
        }


        public override bool ValidateData(bool isOverride, ref string errMsg)
        {
            // A null errMsg means the caller wants a message box; a non-null one is cleared here
            // and receives the message instead.
            if (errMsg != null)
                errMsg = "";
            try
            {
                //Validate List.
                //Double Injector
                if (m_dataInfo.IncubationMode == eIncubationMode.Double_Pro && m_dataInfo.TimeBetweenInjections > (m_dataInfo.IncubationTime * 60))
                {
                    // Reached only in Double_Pro mode when the time between injections exceeds
                    // sixty times the incubation time: with an incubation time of 5 the limit is
                    // 300, so 300 passes and 301 fails. Both values come from m_dataInfo, not from
                    // the controls.
                    string err = ResourceUtility.GetString("HSMethodGeneralCtrl_ErrorMessage_TimeBetweenInjections_IncubationTime");
                    if (errMsg == null)
                        MessageBox.Show(this, err, GenericUtilities.GetDeviceName(m_dataInfo.Configuration.TriPlusType), MessageBoxButtons.OK, MessageBoxIcon.Error);
                    else
                        errMsg = err;
                    return false;
                }
            }
            catch (System.Exception exp)
            {
                // Any exception, such as from a null m_dataInfo, is logged and the data is then
                // treated as valid.
                LogUtility.LogError(exp);
            }

            return true;
        }

        #region Setup UI
        /// <summary>
        /// Enables controls from the mode stored in m_dataInfo, not from the combo, so the mode
        /// must be written to the data before this runs. Only Double_Pro shows the second injection
        /// frame. Standard sampling depth hides the depth controls.
        /// </summary>
        protected override void SetupUIOnDataChanged()
        {
            if (m_dataInfo == null)
                return;

            TriPlusIIGenericData firstInjectorData = m_dataInfo.FirstInjectorData;
            // Each branch sets all five states so switching modes leaves none of them stale; a
            // mode outside these four changes none of them.
            if (m_dataInfo.IncubationMode == eIncubationMode.Constant)
            {
                cboEnrichmentCounts.Enabled = true;
                cboEnrichmentDelay.Enabled = true;
                cboProgressiveIncubationTime.Enabled = false;
                cboMHEVentingTime.Enabled = false;
                FrameDoublePro.Visible = false;
            }
            else if (m_dataInfo.IncubationMode == eIncubationMode.Progressive)
            {
                cboEnrichmentCounts.Enabled = true;
                cboEnrichmentDelay.Enabled = true;
                cboProgressiveIncubationTime.Enabled = true;
                cboMHEVentingTime.Enabled = false;
                FrameDoublePro.Visible = false;
            }
            else if (m_dataInfo.IncubationMode == eIncubationMode.Multiple_Extraction)
            {
                cboEnrichmentCounts.Enabled = false;
                cboEnrichmentDelay.Enabled = false;
                cboProgressiveIncubationTime.Enabled = false;
                cboMHEVentingTime.Enabled = true;
                FrameDoublePro.Visible = false;
            }
            else if (m_dataInfo.IncubationMode == eIncubationMode.Double_Pro)
            {
                cboEnrichmentCounts.Enabled = false;
                cboEnrichmentDelay.Enabled = false;
                cboProgressiveIncubationTime.Enabled = false;
                cboMHEVentingTime.Enabled = false;
                FrameDoublePro.Visible = true;
            }

            // Any mode other than Standard, such as Custom, shows the depth controls.
            if (firstInjectorData.HSSamplingDepthMode == eSamplingDepthModeHS.Standard)
            {
                lblSamplingDepth.Visible = false;
                cboSamplingDepth.Visible = false;
            }
            else
            {
                lblSamplingDepth.Visible = true;
                cboSamplingDepth.Visible = true;
            }
        }

        #endregion

        #region "Private"
        private void Init()
        {

            //Incubation Mode Combo Box
            cboIncubationMode.Items.Clear();
            // Items go in enum order because GetData, SetData and IsModified treat SelectedIndex
            // as the enum value.
            cboIncubationMode.Items.Add(EnumToStringUtility.EnumToString(eIncubationMode.Constant));// "Constant"
            cboIncubationMode.Items.Add(EnumToStringUtility.EnumToString(eIncubationMode.Progressive));// "Progressive"
            cboIncubationMode.Items.Add(EnumToStringUtility.EnumToString(eIncubationMode.Multiple_Extraction));// "Multiple Extraction"
            cboIncubationMode.Items.Add(EnumToStringUtility.EnumToString(eIncubationMode.Double_Pro));// "Double Pro"

            //Sampling Mode
            cboSamplingDepthMode.Items.Clear();
            // Standard must come first and Custom second for the same index-to-enum mapping.
            cboSamplingDepthMode.Items.Add(EnumToStringUtility.EnumToString(eSamplingDepthModeHS.Standard));//"Standard"
            cboSamplingDepthMode.Items.Add(EnumToStringUtility.EnumToString(eSamplingDepthModeHS.Custom));//"Custom"

            //Anaylsis Time
            List<string> itmVals = NumberGeneratorUtility.DoubleNumbers(0, 600, 0.1, NumberGeneratorUtility.DoubleFormat);
            // The double lists use NumberGeneratorUtility.DoubleFormat, and IsModified compares
            // text against the data's string forms, so that format and those strings must agree.
            cboAnalysisTime.Items.Clear();
            AddItemsToComboBox(ref cboAnalysisTime, itmVals);

            //Enrichment Counts
            itmVals = NumberGeneratorUtility.IntNumbers(0, 15, 1);
            cboEnrichmentCounts.Items.Clear();
            AddItemsToComboBox(ref cboEnrichmentCounts, itmVals);

            //Enrichment Delay
            itmVals = NumberGeneratorUtility.DoubleNumbers(0, 600, 0.1, NumberGeneratorUtility.DoubleFormat);
            cboEnrichmentDelay.Items.Clear();
            AddItemsToComboBox(ref cboEnrichmentDelay, itmVals);

            //Agitator Temperature
            itmVals = NumberGeneratorUtility.IntNumbers(30, 200, 1);
            cboAgitatorTemperature.Items.Clear();
            AddItemsToComboBox(ref cboAgitatorTemperature, itmVals);

            //Incubation Time
            itmVals = NumberGeneratorUtility.DoubleNumbers(0.1, 600, 0.1, NumberGeneratorUtility.DoubleFormat);
            // Incubation time starts at 0.1, unlike analysis time and enrichment delay, which
            // start at 0.
            cboIncubationTime.Items.Clear();
            AddItemsToComboBox(ref cboIncubationTime, itmVals);

            //Progressive Incubation Time
            itmVals = NumberGeneratorUtility.DoubleNumbers(0, 60, 0.1, NumberGeneratorUtility.DoubleFormat);
            cboProgressiveIncubationTime.Items.Clear();
            AddItemsToComboBox(ref cboProgressiveIncubationTime, itmVals);

            //MHE Venting time
            itmVals = NumberGeneratorUtility.IntNumbers(1, 60, 1);
            cboMHEVentingTime.Items.Clear();
            AddItemsToComboBox(ref cboMHEVentingTime, itmVals);

            //Agitator On
            itmVals = NumberGeneratorUtility.IntNumbers(1, 600, 1);
            cboAgitatorOn.Items.Clear();
            AddItemsToComboBox(ref cboAgitatorOn, itmVals);

            //Agitator Off
            itmVals = NumberGeneratorUtility.IntNumbers(1, 600, 1);
            cboAgitatorOff.Items.Clear();
            AddItemsToComboBox(ref cboAgitatorOff, itmVals);

            //Sampling Depth
            itmVals = NumberGeneratorUtility.IntNumbers(10, 50, 1);
            // Depth items are whole numbers, matching the int cast SetData uses when selecting the
            // stored depth.
            cboSamplingDepth.Items.Clear();
            AddItemsToComboBox(ref cboSamplingDepth, itmVals);

            //Sample Delta
            comboBoxSampleDelta.Items.Clear();
            itmVals = NumberGeneratorUtility.IntNumbers(1, 30, 1);
            AddItemsToComboBox(ref comboBoxSampleDelta, itmVals);

            //Time Between Sample
            comboBoxTimeBetweenInjections.Items.Clear();
            // ValidateData compares this value against sixty times the incubation time in
            // Double_Pro mode.
            itmVals = NumberGeneratorUtility.IntNumbers(0, 600, 1);
            AddItemsToComboBox(ref comboBoxTimeBetweenInjections, itmVals);
        }

        private void SetupUIOnSyringVolume()
        {
            // Reads m_dataInfo, so SetData must have stored the data first; a null m_dataInfo
            // throws into the caller's catch.
            TriPlusIIGenericData firstInjectorData = m_dataInfo.FirstInjectorData;

            // The syringe volume is the upper bound, so a volume of 2.5 bounds the sample volumes
            // at 2.5 in steps of 0.1.
            List<string> itmVals = NumberGeneratorUtility.DoubleNumbers(0.1, firstInjectorData.HSSyringeVolume, 0.1, NumberGeneratorUtility.DoubleFormat);
            comboBoxSampleVolume.Items.Clear();
            AddItemsToComboBox(ref comboBoxSampleVolume, itmVals);
            // The stored sample volume is reselected after the list is rebuilt, because clearing
            // the items drops the selection.
            SetSelectedIndex(ref comboBoxSampleVolume, firstInjectorData.HSSampleVolumeString);
        }

        private void SetupUIOnSyringNeedleLength()
        {        
        }

        private void OnInjectionSyringeVolumeChanged(double value)
        {
            // The event name is suffixed with InstID and ViewID, so each instrument and view gets
            // its own key; the new volume is the payload.
            EventUtility.PublishEvent(this, eEventType.DataChanged, "EVENT_METHOD_EDITOR_HSSyringeVolume" + m_dataInfo.AppEnvironment.InstID + m_dataInfo.AppEnvironment.ViewID, value);
        }

        private void OnInjectionSyringeNeedleLengthChanged(double value)
        {
            // Built the same way as the volume event, with the needle length as the payload.
            EventUtility.PublishEvent(this, eEventType.DataChanged, "EVENT_METHOD_EDITOR_HSSyringeNeedleLength" + m_dataInfo.AppEnvironment.InstID + m_dataInfo.AppEnvironment.ViewID, value);
        }
        #endregion

        #region "Event Handler"
        private void cboIncubationMode_SelectedIndexChanged(object sender, EventArgs e)
        {
            // Unlike the syringe handlers this has no m_Init check, so it also runs whenever
            // SetData changes the mode selection.
            UpdateData();
        }

        private void comboBoxSyringeVolume_SelectedIndexChanged(object sender, EventArgs e)
        {
            // Returns during SetData and during this handler's own work, so selections made while
            // m_Init is true are not written back.
            if (m_Init)
                return;
            try
            {
                // Set before any work so that selection changes caused by the steps below return
                // at the top.
                m_Init = true;
                // A parse failure is logged, leaves m_dataInfo unchanged and skips the event; the
                // finally block still clears m_Init.
                m_dataInfo.FirstInjectorData.HSSyringeVolume = double.Parse(comboBoxSyringeVolume.Text);
                // The sample volume list is rebuilt from the new volume before enabling is
                // refreshed and the event is published.
                SetupUIOnSyringVolume();                
                SetupUIOnDataChanged();
                OnInjectionSyringeVolumeChanged(m_dataInfo.FirstInjectorData.HSSyringeVolume);
            }
            catch (System.Exception exp)
            {
                LogUtility.LogError(exp);
            }
            finally
            {
                m_Init = false;
            }
        }

        private void comboBoxSyringeNeedleLength_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (m_Init)
                return;
            try
            {
                m_Init = true;
                // Same guard and order as the volume handler; a parse failure leaves the stored
                // length unchanged.
                m_dataInfo.FirstInjectorData.HSSyringeNeedleLength = double.Parse(comboBoxSyringeNeedleLength.Text);
                SetupUIOnSyringNeedleLength();
                SetupUIOnDataChanged();
                // The payload is read back from m_dataInfo after the write.
                OnInjectionSyringeNeedleLengthChanged(m_dataInfo.FirstInjectorData.HSSyringeNeedleLength);
            }
            catch (System.Exception exp)
            {
                LogUtility.LogError(exp);
            }
            finally
            {
                m_Init = false;
            }
        }

        private void cboSamplingDepthMode_SelectedIndexChanged(object sender, EventArgs e)
        {
            // Also has no m_Init check, so a depth mode selection made by SetData runs it too.
            UpdateData();
        }

        #endregion
    }
}
