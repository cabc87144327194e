/*
 * Edits the second-injection settings of a TriPlusII method in a Windows Forms panel: the
 * injection port, the confirmation mode, the sample delta, the time between injections, and an
 * optional second set of sampling and injection values kept in SecondInjectorData. SetData stores
 * the method object in m_dataInfo, rebuilds the data-dependent lists through SetupUI and then
 * selects the stored values. GetData parses control text and indices back into the object,
 * IsModified compares them field by field, and ValidateData checks the syringe volume budget
 * against m_dataInfo. SetupUIOnDataChanged shows, hides, enables and locks controls, and it forces
 * some values in the data to match the selected modes. While m_Init is set, the syringe handlers
 * skip their work so that filling the controls from code does not start a second update.
 * Syringe-based ranges always come from FirstInjectorData, because both ports use the same
 * syringe.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using Brimerel.TriPlusII.DataObjects;
using Brimerel.TriPlusII.Utilities;

namespace Brimerel.TriPlusII.Controls
{
    /// <summary>
    /// User control for the second injector port parameters
    /// </summary>
    public class SecondInjectorPortCtrl : MethodBaseCtrl
    {
        /// <summary>
        /// Default constructor
        /// </summary>
        public SecondInjectorPortCtrl()
        {
            // InitializeComponent has to run before Init, because Init fills combo boxes that the
            // designer code creates. Any exception is logged and the control stays constructed but
            // may be only partly filled.
            try
            {
                InitializeComponent();
                Init();
                // This subscription is made here and not in the designer code. The handler only
                // clears text selection when the control becomes visible.
                VisibleChanged += new EventHandler(SecondInjectorPortCtrl_VisibleChanged);
            }
            catch (Exception ex)
            {
                LogUtility.LogError(ex);
            }
        }

        /// <summary>
        /// Get data from the UI to the method data
        /// </summary>
        /// <param name="dataInfo"></param>
        public override void GetData(ref TriPlusIIMethodData dataInfo)
        {
            try
            {
                // Second-injection values go to item. The delta, confirmation mode, time between
                // injections and same-parameters flag go to dataInfo itself.
                TriPlusIIGenericData item = dataInfo.SecondInjectorData;

                // Port, confirmation mode, sampling mode and sample type are cast straight from
                // SelectedIndex. The combo item order must therefore follow the enum values: the
                // port list is built A to D in SetupUI, and the others are built in Init. For
                // example, selecting the third port entry (index 2) stores the enum value 2.
                item.InjectorPort = (eInjectionPort)comboBoxInjectionPort.SelectedIndex;
                // int.Parse and double.Parse use the current culture and throw on text that is not
                // a number. The catch below then logs the error. Properties assigned before the
                // failing line keep their new values, and the later ones are left unchanged.
                dataInfo.SampleDelta = int.Parse(comboBoxSampleDelta.Text);
                dataInfo.ConfirmationMode = (eConfirmationMode)comboBoxConfirmationMode.SelectedIndex;
                dataInfo.TimeBetweenInjections = int.Parse(comboBoxTimeBetweenInjections.Text);
                dataInfo.UseSameParameters2ndInj = chk_SameParameters2ndInj.Checked;

                item.SampleVolume = double.Parse(comboBoxSampleVolume.Text);
                item.PlungerStrokes = int.Parse(comboBoxPlungerStrokes.Text);
                item.SamplingMode = (eSamplingMode)comboBoxSamplingMode.SelectedIndex;
                item.AirVolume = double.Parse(comboBoxAirVolume.Text);
                item.FillingVolume = double.Parse(comboBoxFillingVolume.Text);
                // Depth mode is mapped by display text, not by index, because the item list
                // changes with the port type. OC ports have no Minimum entry, so
                // positions do not line up with the enum.
                item.InjectionDepthMode = EnumToStringUtility.StringToEnum<eInjectionDepthMode>(comboBoxInjectionDepthMode.Text);
                item.PreInjectionDwellTime = double.Parse(comboBoxPreInjectionDwellTime.Text);
                item.PostInjectionDwellTime = double.Parse(comboBoxPostInjectionDwellTime.Text);
                item.InjectionDepth = int.Parse(comboBoxInjectionDepth.Text);
                item.InjectorSpeed = double.Parse(comboBoxInjectorSpeed.Text);
                item.InjectionSpeed = double.Parse(comboBoxInjectionSpeed.Text);

                // Check boxes are copied as they are, whether or not they are visible or enabled
                // at the moment.
                item.FastInjection = checkBoxFastInjection.Checked;
                item.BottomSense = checkBoxBottomSense.Checked;
                item.SamplingDepth = double.Parse(comboBoxSamplingDepth.Text);
                item.HeightFromBottom = double.Parse(comboBoxHeightfromBottom.Text);
                item.SampleType = (eSampleType)comboBoxSampleType.SelectedIndex;
                item.SamplePullupSpeed = double.Parse(comboBoxSamplePullupSpeed.Text);
                item.DelayAfterPlungerStrokes = double.Parse(comboBoxDelayAfterPlungerStrokes.Text);
                item.ViscosityDelay = double.Parse(comboBoxViscosityDelay.Text);
            }
            catch (Exception ex)
            {
                LogUtility.LogError(ex);
            }
        }

        /// <summary>
        /// Setup UI data
        /// </summary>
        /// <param name="dataInfo"></param>
        public override void SetData(TriPlusIIMethodData dataInfo)
        {
            try
            {
                // A null argument changes nothing, but the finally block still clears m_Init.
                if (dataInfo != null)
                {
                    // Setting m_Init first makes the syringe volume and needle length handlers
                    // return early while selections below are changed from code.
                    m_Init = true;
                    // m_dataInfo must be set before SetupUI, because SetupUIOnSyringVolume,
                    // SetupUIOnSyringNeedleLength and SetupUIOnDataChanged read m_dataInfo and not
                    // the argument.
                    m_dataInfo = dataInfo;
                    // SetupUI selects the port, sample, air and filling volumes, injection speed,
                    // pull-up speed, injection depth and depth mode. That is why those are not
                    // selected again below, and it must run first so the lists exist before the
                    // selections that follow.
                    SetupUI(dataInfo);
                    TriPlusIIGenericData item = dataInfo.SecondInjectorData;

                    // Numeric values are selected by their text in the lists Init built. For
                    // example, SampleDelta 5 picks the entry "5" from the 0 to 300 list.
                    SetSelectedIndex(ref comboBoxSampleDelta, dataInfo.SampleDelta.ToString());
                    SetSelectedIndex(ref comboBoxTimeBetweenInjections, dataInfo.TimeBetweenInjections.ToString());
                    comboBoxConfirmationMode.SelectedIndex = (int)dataInfo.ConfirmationMode;
                    chk_SameParameters2ndInj.Checked = dataInfo.UseSameParameters2ndInj;

                    SetSelectedIndex(ref comboBoxPlungerStrokes, item.PlungerStrokes.ToString());
                    comboBoxSamplingMode.SelectedIndex = (int)item.SamplingMode;

                    SetSelectedIndex(ref comboBoxPreInjectionDwellTime, item.PreInjectionDwellTimeString);
                    SetSelectedIndex(ref comboBoxPostInjectionDwellTime, item.PostInjectionDwellTimeString);
                    // The speed list holds whole numbers from 2 to 100, so the value is truncated
                    // to int before matching. For example, 37.9 selects "37".
                    SetSelectedIndex(ref comboBoxInjectorSpeed, ((int)item.InjectorSpeed).ToString());

                    checkBoxFastInjection.Checked = item.FastInjection;
                    checkBoxBottomSense.Checked = item.BottomSense;
                    SetSelectedIndex(ref comboBoxSamplingDepth, item.SamplingDepthString);
                    SetSelectedIndex(ref comboBoxHeightfromBottom, item.HeightfromBottomString);
                    comboBoxSampleType.SelectedIndex = (int)item.SampleType;
                    SetSelectedIndex(ref comboBoxDelayAfterPlungerStrokes, item.DelayAfterPlungerStrokesString);
                    SetSelectedIndex(ref comboBoxViscosityDelay, item.ViscosityDelayString);
                }
            }
            catch (Exception ex)
            {
                LogUtility.LogError(ex);
            }
            finally
            {
                // m_Init is cleared in finally, so a failure part way through does not leave the
                // syringe handlers switched off.
                m_Init = false;
            }
        }

        /// <summary>
        /// Is the data modified
        /// </summary>
        /// <param name="dataInfo"></param>
        /// <returns></returns>
        public override bool IsModified(TriPlusIIMethodData dataInfo)
        {
            try
            {
                // Without data there is nothing to compare against, so the panel reports no
                // change.
                if (dataInfo == null)
                {
                    return false;
                }

                // With a single injection (no second injector), the panel never reports changes.
                if (dataInfo.InjectorType == eInjectionType.Single)
                {
                    return false;
                }

                TriPlusIIGenericData item = dataInfo.SecondInjectorData;
                // Checks run in sequence and stop at the first difference. Their order affects
                // only how much work is done, not the result.
                if ((int)item.InjectorPort != comboBoxInjectionPort.SelectedIndex)
                {
                    return true;
                }

                // string.Compare without options is a case-sensitive, culture-aware text
                // comparison. A value typed in a different text form from the stored string
                // property counts as a change even when the number is the same.
                if (string.Compare(comboBoxSampleDelta.Text, dataInfo.SampleDelta.ToString()) != 0)
                {
                    return true;
                }

                if (string.Compare(comboBoxTimeBetweenInjections.Text, dataInfo.TimeBetweenInjections.ToString()) != 0)
                {
                    return true;
                }

                if (chk_SameParameters2ndInj.Checked != dataInfo.UseSameParameters2ndInj)
                {
                    return true;
                }

                if (comboBoxConfirmationMode.SelectedIndex != (int)dataInfo.ConfirmationMode)
                {
                    return true;
                }

                if (string.Compare(comboBoxSampleVolume.Text, item.SampleVolumeString) != 0)
                {
                    return true;
                }

                if (string.Compare(comboBoxPlungerStrokes.Text, item.PlungerStrokes.ToString()) != 0)
                {
                    return true;
                }

                if (comboBoxSamplingMode.SelectedIndex != (int)item.SamplingMode)
                {
                    return true;
                }

                if (string.Compare(comboBoxAirVolume.Text, item.AirVolumeString) != 0)
                {
                    return true;
                }

                if (string.Compare(comboBoxFillingVolume.Text, item.FillingVolumeString) != 0)
                {
                    return true;
                }

                // The depth mode is compared by display text, the same way GetData reads it,
                // because its item positions change with the port type.
                if (string.Compare(comboBoxInjectionDepthMode.Text, EnumToStringUtility.EnumToString(item.InjectionDepthMode), StringComparison.CurrentCulture) != 0)
                {
                    return true;
                }

                if (string.Compare(comboBoxPreInjectionDwellTime.Text, item.PreInjectionDwellTimeString) != 0)
                {
                    return true;
                }

                if (string.Compare(comboBoxPostInjectionDwellTime.Text, item.PostInjectionDwellTimeString) != 0)
                {
                    return true;
                }

                if (string.Compare(comboBoxInjectionDepth.Text, item.InjectionDepth.ToString()) != 0)
                {
                    return true;
                }

                // Both speeds are compared as numbers after parsing, so "37" in the box equals a
                // stored 37.0. Text that is not a number throws and ends in the catch below.
                if (double.Parse(comboBoxInjectorSpeed.Text) != item.InjectorSpeed)
                {
                    return true;
                }

                if (double.Parse(comboBoxInjectionSpeed.Text) != item.InjectionSpeed)
                {
                    return true;
                }

                if (checkBoxFastInjection.Checked != item.FastInjection)
                {
                    return true;
                }

                if (checkBoxBottomSense.Checked != item.BottomSense)
                {
                    return true;
                }

                if (string.Compare(comboBoxSamplingDepth.Text, item.SamplingDepthString) != 0)
                {
                    return true;
                }

                if (string.Compare(comboBoxHeightfromBottom.Text, item.HeightfromBottomString) != 0)
                {
                    return true;
                }

                if (comboBoxSampleType.SelectedIndex != (int)item.SampleType)
                {
                    return true;
                }

                if (string.Compare(comboBoxSamplePullupSpeed.Text, item.SamplePullupSpeedString) != 0)
                {
                    return true;
                }

                if (string.Compare(comboBoxDelayAfterPlungerStrokes.Text, item.DelayAfterPlungerStrokesString) != 0)
                {
                    return true;
                }

                if (string.Compare(comboBoxViscosityDelay.Text, item.ViscosityDelayString) != 0)
                {
                    return true;
                }
            }
            catch (Exception ex)
            {
                // Any exception, such as a parse failure, is logged and reported as a
                // modification.
                LogUtility.LogError(ex);
                return true;
            }

            // Reached only when every control matches the data.
            return false;
        }

        /// <summary>
        /// Setup the data for UI including combo boxes, checkboxes, and tests
        /// </summary>
        /// <param name="dataInfo"></param>
        public override void SetupUI(TriPlusIIMethodData dataInfo)
        {
            try
            {
                // With null data, every control keeps its current items and selection.
                if (dataInfo == null)
                {
                    return;
                }

                TriPlusIIGenericData item = dataInfo.SecondInjectorData;

                // The port list is rebuilt on each call because each entry is the port's display
                // string followed by that port's module ID in braces, taken from the current
                // method objects.
                comboBoxInjectionPort.Items.Clear();
                comboBoxInjectionPort.Items.Add(EnumToStringUtility.EnumToString(eInjectionPort.Injector_A) + " {" + dataInfo.MethodObjects.InjectorPortA_Module.ModuleID() + "}");
                comboBoxInjectionPort.Items.Add(EnumToStringUtility.EnumToString(eInjectionPort.Injector_B) + " {" + dataInfo.MethodObjects.InjectorPortB_Module.ModuleID() + "}");
                comboBoxInjectionPort.Items.Add(EnumToStringUtility.EnumToString(eInjectionPort.Injector_C) + " {" + dataInfo.MethodObjects.InjectorPortC_Module.ModuleID() + "}");
                comboBoxInjectionPort.Items.Add(EnumToStringUtility.EnumToString(eInjectionPort.Injector_D) + " {" + dataInfo.MethodObjects.InjectorPortD_Module.ModuleID() + "}");
                // The selected index is the enum value itself, which matches the A to D order of
                // the items added above.
                comboBoxInjectionPort.SelectedIndex = (int)item.InjectorPort;

                // Volume lists come first, then the depth list, then SetupUIOnDataChanged. Running
                // it last makes its visibility and locking rules, and any values it forces, the
                // final state.
                SetupUIOnSyringVolume();
                SetupUIOnSyringNeedleLength();
                SetupUIOnDataChanged();
            }
            catch (Exception ex)
            {
                LogUtility.LogError(ex);
            }
        }

        /// <summary>
        /// Returns true when the parameters values are valid else false, the error message is filled in errMsg variable
        /// </summary>
        /// <param name="isOverride"></param>
        /// <param name="errMsg"></param>
        /// <returns></returns>
        public override bool ValidateData(bool isOverride, ref string errMsg)
        {
            // A null errMsg means errors are shown in a message box. A non-null errMsg is cleared
            // here and receives the message text instead.
            if (errMsg != null)
            {
                errMsg = "";
            }

            try
            {
                // Only double injection is checked. A single injection passes.
                if (m_dataInfo.InjectorType == eInjectionType.Double)
                {
                    TriPlusIIGenericData item = m_dataInfo.SecondInjectorData;
                    // First check: sample plus air volume must fit the syringe limit. For example,
                    // with a limit of 10, sample 8 and air 3 give 11, so validation fails.
                    Double maxSyringeVolume = item.MaxSyringeVolumeLimit();
                    Double injectionVolume = (item.SampleVolume + item.AirVolume);
                    if (injectionVolume > maxSyringeVolume)
                    {
                        if (errMsg == null)
                        {
                            MessageBox.Show(this, ResourceUtility.GetString("MethodGeneralCtrl_ErrorMessage_VolumeMax_Injector2"), GenericUtilities.GetDeviceName(m_dataInfo.Configuration.TriPlusType), MessageBoxButtons.OK, MessageBoxIcon.Error);
                        }
                        else
                        {
                            errMsg = ResourceUtility.GetString("MethodGeneralCtrl_ErrorMessage_VolumeMax_Injector2");
                        }
                        return false;
                    }

                    // The two double modes add the internal standard volume and two air gaps. For
                    // example, 5 + 1 + 2 + 0.5 × 2 = 9.
                    if (m_dataInfo.InjectionMode == "InjectionMode_Internal_Standard_Double" || m_dataInfo.InjectionMode == "InjectionMode_Solvent_Flush_Double")
                    {
                        injectionVolume = injectionVolume + item.InternalStandardVolume + (m_dataInfo.AirGapVolume * 2);
                    }
                    else if (m_dataInfo.InjectionMode == "InjectionMode_Enrichment_Needle_Solvent_Wash" || m_dataInfo.InjectionMode == "InjectionMode_Internal_Standard_Post" ||
                        m_dataInfo.InjectionMode == "InjectionMode_Needle_Solvent_Wash" || m_dataInfo.InjectionMode == "InjectionMode_Solvent_Flush_Post")
                    {
                        // The post, wash and enrichment modes add the internal standard volume and
                        // a single air gap.
                        injectionVolume = injectionVolume + item.InternalStandardVolume + m_dataInfo.AirGapVolume;
                    }

                    // Internal-standard modes report their own message when the enlarged total
                    // exceeds the limit.
                    if (m_dataInfo.InjectionMode == "InjectionMode_Internal_Standard_Double" || m_dataInfo.InjectionMode == "InjectionMode_Internal_Standard_Post")
                    {
                        if (injectionVolume > maxSyringeVolume)
                        {
                            if (errMsg == null)
                            {
                                MessageBox.Show(this, ResourceUtility.GetString("MethodGeneralCtrl_ErrorMessage_VolumeMax_InternalStandard_Injector2"), GenericUtilities.GetDeviceName(m_dataInfo.Configuration.TriPlusType), MessageBoxButtons.OK, MessageBoxIcon.Error);
                            }
                            else
                            {
                                errMsg = ResourceUtility.GetString("MethodGeneralCtrl_ErrorMessage_VolumeMax_InternalStandard_Injector2");
                            }
                            return false;
                        }
                    }

                    // Solvent flush and wash modes use the solvent message for the same overflow.
                    // Any other mode was fully covered by the first check.
                    if (m_dataInfo.InjectionMode == "InjectionMode_Solvent_Flush_Double" || m_dataInfo.InjectionMode == "InjectionMode_Enrichment_Needle_Solvent_Wash" ||
                        m_dataInfo.InjectionMode == "InjectionMode_Needle_Solvent_Wash" || m_dataInfo.InjectionMode == "InjectionMode_Solvent_Flush_Post")
                    {
                        if (injectionVolume > maxSyringeVolume)
                        {
                            if (errMsg == null)
                            {
                                MessageBox.Show(this, ResourceUtility.GetString("MethodGeneralCtrl_ErrorMessage_VolumeMax_Solvent_Injector2"), GenericUtilities.GetDeviceName(m_dataInfo.Configuration.TriPlusType), MessageBoxButtons.OK, MessageBoxIcon.Error);
                            }
                            else
                            {
                                errMsg = ResourceUtility.GetString("MethodGeneralCtrl_ErrorMessage_VolumeMax_Solvent_Injector2");
                            }
                            return false;
                        }
                    }
                }

            }
            catch (Exception ex)
            {
                // Exceptions are logged, and the method still falls through to return true.
                LogUtility.LogError(ex);
            }

            return true;
        }

        #region Init UI
        /// <summary>
        /// Init UI 
        /// </summary>
        private void Init()
        {
            // Items are added in enum order because GetData, SetData and IsModified cast between
            // SelectedIndex and these enums. Index 1 of the sampling list is Custom, which
            // SetupUIOnDataChanged relies on.
            comboBoxSamplingMode.Items.Clear();
            comboBoxSamplingMode.Items.Add(EnumToStringUtility.EnumToString(eSamplingMode.Auto));
            comboBoxSamplingMode.Items.Add(EnumToStringUtility.EnumToString(eSamplingMode.Custom));

            comboBoxSampleType.Items.Clear();
            comboBoxSampleType.Items.Add(EnumToStringUtility.EnumToString(eSampleType.Non_Viscous));
            comboBoxSampleType.Items.Add(EnumToStringUtility.EnumToString(eSampleType.Viscous));
            comboBoxSampleType.Items.Add(EnumToStringUtility.EnumToString(eSampleType.Custom));

            comboBoxConfirmationMode.Items.Clear();
            comboBoxConfirmationMode.Items.Add(EnumToStringUtility.EnumToString(eConfirmationMode.Confirmation));
            comboBoxConfirmationMode.Items.Add(EnumToStringUtility.EnumToString(eConfirmationMode.Double_Pro));
   
            comboBoxSampleDelta.Items.Clear();
            // Integer strings from 0 in steps of 1 up to 300, generated by NumberGeneratorUtility.
            // SetData and SetSelectedIndex then match stored values against this text.
            List<string> numbers = NumberGeneratorUtility.IntNumbers(0, 300, 1);
            AddItemsToComboBox(ref comboBoxSampleDelta, numbers);

            comboBoxTimeBetweenInjections.Items.Clear();
            numbers = NumberGeneratorUtility.IntNumbers(0, 600, 1);
            AddItemsToComboBox(ref comboBoxTimeBetweenInjections, numbers);

            // Sample tab
            numbers = NumberGeneratorUtility.IntNumbers(0, 15, 1);
            comboBoxPlungerStrokes.Items.Clear();
            AddItemsToComboBox(ref comboBoxPlungerStrokes, numbers);

            // Injection tab
            numbers = NumberGeneratorUtility.DoubleNumbers(0.0, 15.0, 0.1, NumberGeneratorUtility.DoubleFormat);
            // The same generated list object fills both dwell time boxes, with entries from 0.0 in
            // steps of 0.1 up to 15.0.
            comboBoxPreInjectionDwellTime.Items.Clear();
            AddItemsToComboBox(ref comboBoxPreInjectionDwellTime, numbers);
            comboBoxPostInjectionDwellTime.Items.Clear();
            AddItemsToComboBox(ref comboBoxPostInjectionDwellTime, numbers);

            numbers = NumberGeneratorUtility.IntNumbers(2, 100, 1);
            comboBoxInjectorSpeed.Items.Clear();
            AddItemsToComboBox(ref comboBoxInjectorSpeed, numbers);

            // Sampling Tab
            numbers = NumberGeneratorUtility.DoubleNumbers(10.0, 32.0, 0.1, NumberGeneratorUtility.DoubleFormat);
            comboBoxSamplingDepth.Items.Clear();
            AddItemsToComboBox(ref comboBoxSamplingDepth, numbers);
            numbers = NumberGeneratorUtility.DoubleNumbers(0.0, 32.0, 0.1, NumberGeneratorUtility.DoubleFormat);
            comboBoxHeightfromBottom.Items.Clear();
            AddItemsToComboBox(ref comboBoxHeightfromBottom, numbers);
            numbers = NumberGeneratorUtility.DoubleNumbers(0.0, 10.0, 0.1, NumberGeneratorUtility.DoubleFormat);
            comboBoxDelayAfterPlungerStrokes.Items.Clear();
            AddItemsToComboBox(ref comboBoxDelayAfterPlungerStrokes, numbers);
            numbers = NumberGeneratorUtility.DoubleNumbers(0.0, 10.0, 0.1, NumberGeneratorUtility.DoubleFormat);
            comboBoxViscosityDelay.Items.Clear();
            AddItemsToComboBox(ref comboBoxViscosityDelay, numbers);
        }

        /// <summary>
        /// Setup the UI based on the data?
        /// </summary>
        protected override void SetupUIOnDataChanged()
        {
            // Without method data nothing is shown or hidden, because every rule below reads
            // m_dataInfo.
            if (m_dataInfo == null)
            {
                return;
            }

            TriPlusIIGenericData item = m_dataInfo.SecondInjectorData;

            // Confirmation mode forces the same parameters for both injections and a delta of 0,
            // both in the data and in the controls, and locks both controls. Double_Pro unlocks
            // them but keeps their current values.
            if (m_dataInfo.ConfirmationMode == eConfirmationMode.Confirmation)
            {
                chk_SameParameters2ndInj.Enabled = false;
                m_dataInfo.UseSameParameters2ndInj = true;
                comboBoxSampleDelta.Enabled = false;
                m_dataInfo.SampleDelta = 0;
                // "0" is always present, because Init fills the delta list starting at 0.
                comboBoxSampleDelta.SelectedItem = m_dataInfo.SampleDelta.ToString();
            }
            else
            {
                chk_SameParameters2ndInj.Enabled = true;
                comboBoxSampleDelta.Enabled = true;
            }

            // The three lower rows are removed from the root grid before it is rebuilt. The
            // syringe type group is removed and is not added back anywhere in this method.
            if (tableLayoutPanel1.Controls.IndexOf(tableLayoutPanel3) >= 0)
            {
                tableLayoutPanel1.Controls.Remove(tableLayoutPanel3);
            }

            if (tableLayoutPanel1.Controls.IndexOf(groupBoxSyringeType) >= 0)
            {
                tableLayoutPanel1.Controls.Remove(groupBoxSyringeType);
            }

            if (tableLayoutPanel1.Controls.IndexOf(tableLayoutPanel2) >= 0)
            {
                tableLayoutPanel1.Controls.Remove(tableLayoutPanel2);
            }

            // With separate parameters, rows 1 and 2 receive the sampling/injection panel and the
            // depth/viscosity panel, with row heights of 136 and 217 pixels and the rest going to
            // row 2. With the same parameters, only the 136-pixel port row remains.
            if (m_dataInfo.UseSameParameters2ndInj == false)
            {
                // Setting Checked raises CheckedChanged if the value differs, and that handler
                // calls UpdateData and clears text selection.
                chk_SameParameters2ndInj.Checked = false;


                tableLayoutPanel1.Controls.Add(tableLayoutPanel2, 0, 1);
                tableLayoutPanel1.Controls.Add(tableLayoutPanel3, 0, 2);

                tableLayoutPanel1.RowCount = 3;
                tableLayoutPanel1.RowStyles.Clear();
                tableLayoutPanel1.RowStyles.Add(new RowStyle(SizeType.Absolute, 136));
                tableLayoutPanel1.RowStyles.Add(new RowStyle(SizeType.Absolute, 217));
                tableLayoutPanel1.RowStyles.Add(new RowStyle(SizeType.Percent, 100));
            }
            else
            {
                chk_SameParameters2ndInj.Checked = true;

                tableLayoutPanel1.RowCount = 1;
                tableLayoutPanel1.RowStyles.Clear();
                tableLayoutPanel1.RowStyles.Add(new RowStyle(SizeType.Absolute, 136));
            }

            // OC ports get no Minimum entry. A stored Minimum is switched to Standard so
            // the selection below finds a matching item.
            eInjectorType portType = TriPlusIIMethodData.GetInjectorType(m_dataInfo, item.InjectorPort);
            if (portType == eInjectorType.OC)
            {
                comboBoxInjectionDepthMode.Items.Clear();
                comboBoxInjectionDepthMode.Items.Add(EnumToStringUtility.EnumToString(eInjectionDepthMode.Standard));
                comboBoxInjectionDepthMode.Items.Add(EnumToStringUtility.EnumToString(eInjectionDepthMode.Custom));

                if (item.InjectionDepthMode == eInjectionDepthMode.Minimum)
                {
                    item.InjectionDepthMode = eInjectionDepthMode.Standard;
                }
            }
            else
            {
                comboBoxInjectionDepthMode.Items.Clear();
                comboBoxInjectionDepthMode.Items.Add(EnumToStringUtility.EnumToString(eInjectionDepthMode.Standard));
                comboBoxInjectionDepthMode.Items.Add(EnumToStringUtility.EnumToString(eInjectionDepthMode.Minimum));
                comboBoxInjectionDepthMode.Items.Add(EnumToStringUtility.EnumToString(eInjectionDepthMode.Custom));
            }
            // The depth mode is selected by text, because the Minimum entry's presence shifts the
            // positions of the other items.
            SetSelectedIndex(ref comboBoxInjectionDepthMode, EnumToStringUtility.EnumToString(item.InjectionDepthMode));

            if (m_dataInfo.InjectionMode == "InjectionMode_Internal_Standard_Post" ||
                m_dataInfo.InjectionMode == "InjectionMode_Internal_Standard_Double" ||
                m_dataInfo.InjectionMode == "InjectionMode_Needle_Solvent_Wash" ||
                m_dataInfo.InjectionMode == "InjectionMode_Solvent_Flush_Post" ||
                m_dataInfo.InjectionMode == "InjectionMode_Solvent_Flush_Double" ||
                m_dataInfo.InjectionMode == "InjectionMode_Enrichment_Needle_Solvent_Wash")
            {
                // Index 1 is Custom, following the item order in Init. These injection modes force
                // liquid sampling in both the control and the data, and lock the choice.
                comboBoxSamplingMode.SelectedIndex = 1;//Custom sampling
                item.SamplingMode = eSamplingMode.Custom;
                comboBoxSamplingMode.Enabled = false;
            }
            else
            {
                comboBoxSamplingMode.Enabled = true;
            }


            // Custom depth shows the depth and speed controls. Fast injection is allowed only when
            // the port is not OC and the first injector's syringe is volume 10 with needle length
            // 57. Otherwise it is switched off in both the data and the check box, for example on
            // an OC port even with a 10/57 syringe.
            if (item.InjectionDepthMode == eInjectionDepthMode.Custom)
            {
                checkBoxFastInjection.Visible = true;

                // in case of OC injector or non 10 microlitre syringe
                if (portType == eInjectorType.OC || m_dataInfo.FirstInjectorData.SyringeVolume != 10 || m_dataInfo.FirstInjectorData.SyringeNeedleLength != 57)
                {
                    checkBoxFastInjection.Enabled = false;

                    item.FastInjection = false;
                    checkBoxFastInjection.Checked = false;
                }
                else
                {
                    checkBoxFastInjection.Enabled = true;
                }

                labelInjectionDepth.Visible = true;
                labelInjectorSpeed.Visible = true;
                labelInjectionSpeed.Visible = true;
                comboBoxInjectionDepth.Visible = true;
                comboBoxInjectorSpeed.Visible = true;
                comboBoxInjectionSpeed.Visible = true;

                // Without fast injection, the dwell times and both speeds are editable.
                if (item.FastInjection == false)
                {
                    labelPreInjectionDwellTime.Visible = true;
                    labelPostInjectionDwellTime.Visible = true;
                    comboBoxPreInjectionDwellTime.Visible = true;
                    comboBoxPostInjectionDwellTime.Visible = true;

                    comboBoxPreInjectionDwellTime.Enabled = true;
                    comboBoxPostInjectionDwellTime.Enabled = true;

                    comboBoxInjectorSpeed.Enabled = true;
                    comboBoxInjectionSpeed.Enabled = true;
                }
                else
                {
                    labelPreInjectionDwellTime.Visible = true;
                    labelPostInjectionDwellTime.Visible = true;
                    comboBoxPreInjectionDwellTime.Visible = true;
                    comboBoxPostInjectionDwellTime.Visible = true;

                    // Fast injection locks the dwell times at their first list entry, 0.0, and
                    // writes 0.0 into the data. It also locks both speeds.
                    comboBoxPreInjectionDwellTime.Enabled = false;
                    comboBoxPostInjectionDwellTime.Enabled = false;

                    comboBoxPreInjectionDwellTime.SelectedIndex = 0;
                    comboBoxPostInjectionDwellTime.SelectedIndex = 0;
                    item.PreInjectionDwellTime = 0.0;
                    item.PostInjectionDwellTime = 0.0;

                    comboBoxInjectorSpeed.Enabled = false;
                    comboBoxInjectionSpeed.Enabled = false;
                }
            }
            else if (item.InjectionDepthMode == eInjectionDepthMode.Minimum)
            {
                labelInjectionDepth.Visible = false;
                labelInjectorSpeed.Visible = false;
                labelInjectionSpeed.Visible = false;
                checkBoxFastInjection.Visible = false;
                comboBoxInjectionDepth.Visible = false;
                comboBoxInjectorSpeed.Visible = false;
                comboBoxInjectionSpeed.Visible = false;

                labelPreInjectionDwellTime.Visible = false;
                labelPostInjectionDwellTime.Visible = false;
                comboBoxPreInjectionDwellTime.Visible = false;
                comboBoxPostInjectionDwellTime.Visible = false;
            }
            else if (item.InjectionDepthMode == eInjectionDepthMode.Standard)
            {
                checkBoxFastInjection.Visible = false;
                labelInjectionDepth.Visible = false;
                labelInjectorSpeed.Visible = false;
                labelInjectionSpeed.Visible = false;
                comboBoxInjectionDepth.Visible = false;
                comboBoxInjectorSpeed.Visible = false;
                comboBoxInjectionSpeed.Visible = false;

                labelPreInjectionDwellTime.Visible = true;
                labelPostInjectionDwellTime.Visible = true;
                comboBoxPreInjectionDwellTime.Visible = true;
                comboBoxPostInjectionDwellTime.Visible = true;

                comboBoxPreInjectionDwellTime.Enabled = true;
                comboBoxPostInjectionDwellTime.Enabled = true;
            }

            // Air and filling volumes, including their marker line, are shown only for Custom
            // sampling.
            if (item.SamplingMode == eSamplingMode.Custom)
            {
                labelAirVolume.Visible = true;
                labelFillingVolume.Visible = true;
                comboBoxAirVolume.Visible = true;
                comboBoxFillingVolume.Visible = true;
                labelLineAirVolume.Visible = true;
            }
            else
            {
                labelAirVolume.Visible = false;
                labelFillingVolume.Visible = false;
                comboBoxAirVolume.Visible = false;
                comboBoxFillingVolume.Visible = false;
                labelLineAirVolume.Visible = false;
            }

            // Pull-up speed and the two delays are shown only for a Custom sample type.
            if (item.SampleType == eSampleType.Custom)
            {
                labelSamplePullupSpeed.Visible = true;
                comboBoxSamplePullupSpeed.Visible = true;
                labelDelayAfterPlungerStrokes.Visible = true;
                comboBoxDelayAfterPlungerStrokes.Visible = true;
                labelViscosityDelay.Visible = true;
                comboBoxViscosityDelay.Visible = true;
            }
            else
            {
                labelSamplePullupSpeed.Visible = false;
                comboBoxSamplePullupSpeed.Visible = false;
                labelDelayAfterPlungerStrokes.Visible = false;
                comboBoxDelayAfterPlungerStrokes.Visible = false;
                labelViscosityDelay.Visible = false;
                comboBoxViscosityDelay.Visible = false;
            }

            // On a TriPlusII, bottom sense decides which of height from bottom and sampling depth
            // can be edited. On other instrument types, bottom sense and height are hidden and
            // BottomSense is forced to false in the data.
            if (m_dataInfo.Configuration.TriPlusType == eTriPlusType.TriPlusII)
            {
                if (item.BottomSense)
                {
                    comboBoxHeightfromBottom.Enabled = true;
                    comboBoxSamplingDepth.Enabled = false;
                }
                else
                {
                    comboBoxHeightfromBottom.Enabled = false;
                    comboBoxSamplingDepth.Enabled = true;
                }
            }
            else
            {
                checkBoxBottomSense.Visible = false;
                comboBoxHeightfromBottom.Visible = false;
                labelHeightfromBottom.Visible = false;
                comboBoxSamplingDepth.Enabled = true;
                comboBoxSamplingDepth.Visible = true;
                m_dataInfo.SecondInjectorData.BottomSense = false;
            }

            // Filling volume is locked for the internal standard and solvent flush modes. The
            // needle wash modes leave it editable.
            if (m_dataInfo.InjectionMode == "InjectionMode_Internal_Standard_Post" ||
                m_dataInfo.InjectionMode == "InjectionMode_Internal_Standard_Double" ||
                m_dataInfo.InjectionMode == "InjectionMode_Solvent_Flush_Post" ||
                m_dataInfo.InjectionMode == "InjectionMode_Solvent_Flush_Double")
            {
                comboBoxFillingVolume.Enabled = false;
            }
            else
            {
                comboBoxFillingVolume.Enabled = true;
            }
        }

        /// <summary>
        /// Setup the UI on the syring's volume since it is used by 2 injector ports
        /// </summary>
        private void SetupUIOnSyringVolume()
        {
            // This method does no null check, so m_dataInfo must already be set. All ranges come
            // from FirstInjectorData, because both ports share one syringe.
            TriPlusIIGenericData item = m_dataInfo.SecondInjectorData;
            // Sample volume uses VolumeNumbers with false as its second argument. Air and filling
            // volume use the default form of the call, so the two lists can differ.
            List<string> numbers = NumberGeneratorUtility.VolumeNumbers(m_dataInfo.FirstInjectorData.MaxSyringeVolume(), false);
            comboBoxSampleVolume.Items.Clear();
            AddItemsToComboBox(ref comboBoxSampleVolume, numbers);
            SetSelectedIndex(ref comboBoxSampleVolume, item.SampleVolumeString);

            numbers = NumberGeneratorUtility.VolumeNumbers(m_dataInfo.FirstInjectorData.MaxSyringeVolume());
            comboBoxAirVolume.Items.Clear();
            AddItemsToComboBox(ref comboBoxAirVolume, numbers);
            SetSelectedIndex(ref comboBoxAirVolume, item.AirVolumeString);

            comboBoxFillingVolume.Items.Clear();
            AddItemsToComboBox(ref comboBoxFillingVolume, numbers);
            SetSelectedIndex(ref comboBoxFillingVolume, item.FillingVolumeString);

            numbers = NumberGeneratorUtility.DoubleNumbers(TriPlusIIMethodData.MinInjectionSpeedProgrammed, m_dataInfo.FirstInjectorData.MaxDispenseFlowRate(), 0.1, NumberGeneratorUtility.DoubleFormat);

            // The injection speed list is rebuilt only when the entry count differs from the
            // cached list. The cache starts empty, so the first call fills the box whenever the
            // generated list has entries.
            if (numberListForMaxDispenseFlowRate.Count != numbers.Count)
            {
                comboBoxInjectionSpeed.Items.Clear();
                AddItemsToComboBox(ref comboBoxInjectionSpeed, numbers);
                numberListForMaxDispenseFlowRate = numbers;
            }
            // The stored speed is reselected on every call, whether or not the list was rebuilt.
            SetSelectedIndex(ref comboBoxInjectionSpeed, item.InjectionSpeedString);

            // Pull-up speeds run from 0.1 to the syringe's maximum aspirate flow rate, using the
            // same count-based cache as the injection speed list.
            numbers = NumberGeneratorUtility.SamplePullupSpeedNumbers(0.1, m_dataInfo.FirstInjectorData.MaxAspirateFlowRate());
            if (numberListForMaxAspirateFlowRate.Count != numbers.Count)
            {
                comboBoxSamplePullupSpeed.Items.Clear();
                AddItemsToComboBox(ref comboBoxSamplePullupSpeed, numbers);
                numberListForMaxAspirateFlowRate = numbers;
            }
            SetSelectedIndex(ref comboBoxSamplePullupSpeed, item.SamplePullupSpeedString);
        }

        /// <summary>
        /// Setup the UI on the syring's needle length since it is used by 2 injector ports
        /// </summary>
        private void SetupUIOnSyringNeedleLength()
        {
            // Bottom sense is enabled here. SetupUIOnDataChanged, which runs after this in SetupUI
            // and in the needle length handler, may hide it again on instruments other than
            // TriPlusII.
            checkBoxBottomSense.Enabled = true;

            // Injection depths run from MinInjectionDepth to the needle length limit of the first
            // injector's syringe in steps of 1.0, formatted with BigNumberFormat. The stored depth
            // is then selected by its text.
            List<string> numbers = NumberGeneratorUtility.DoubleNumbers(TriPlusIIMethodData.MinInjectionDepth, m_dataInfo.FirstInjectorData.SyringeMaxNeedleLengthLimit(), 1.0f, NumberGeneratorUtility.BigNumberFormat);
            comboBoxInjectionDepth.Items.Clear();
            AddItemsToComboBox(ref comboBoxInjectionDepth, numbers);
            SetSelectedIndex(ref comboBoxInjectionDepth, m_dataInfo.SecondInjectorData.InjectionDepthString);
        }
        #endregion

        #region Event Handler
        /// <summary>
        /// Selection and check changes on these controls are passed to the base UpdateData.
        /// </summary>
        private void comboBoxSamplingMode_SelectedIndexChanged(object sender, EventArgs e)
        {
            UpdateData();
        }

        private void comboBoxInjectionDepthMode_SelectedIndexChanged(object sender, EventArgs e)
        {
            UpdateData();
        }

        private void comboBoxSampleType_SelectedIndexChanged(object sender, EventArgs e)
        {
            UpdateData();
        }

        private void comboBoxInjectionSpeed_SelectedIndexChanged(object sender, EventArgs e)
        {
            UpdateData();
        }

        /// <summary>
        /// While SetData or another syringe handler is filling the controls, this handler does
        /// nothing.
        /// </summary>
        private void comboBoxSyringeVolume_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (m_Init)
            {
                return;
            }

            try
            {
                // m_Init stays set while the lists are rebuilt, so selection changes made by the
                // rebuild do not call this handler again.
                m_Init = true;

                // Current control values are saved into m_dataInfo before the lists are
                // regenerated, so reselecting afterwards uses the latest entries.
                GetData(ref m_dataInfo);

                SetupUIOnSyringVolume();
                
                SetupUIOnDataChanged();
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

        private void checkBoxBottomSense_CheckedChanged(object sender, EventArgs e)
        {
            UpdateData();
        }

        private void comboBoxConfirmationMode_SelectedIndexChanged(object sender, EventArgs e)
        {
            UpdateData();
        }

        /// <summary>
        /// After the update, text selection is cleared in all child controls.
        /// </summary>
        private void chk_SameParameters2ndInj_CheckedChanged(object sender, EventArgs e)
        {
            UpdateData();
            UnselectText(this.Controls);
        }

        private void comboBoxInjectionPort_SelectedIndexChanged(object sender, EventArgs e)
        {
            UpdateData();
        }

        private void checkBoxFastInjection_CheckedChanged(object sender, EventArgs e)
        {
            UpdateData();
        }

        /// <summary>
        /// Needle length changes return early while m_Init is set, for the same reason as the
        /// volume handler.
        /// </summary>
        private void comboBoxSyringeNeedleLength_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (m_Init)
            {
                return;
            }

            try
            {
                m_Init = true;

                //// Update the m_dataInfo
                GetData(ref m_dataInfo);

                comboBoxSyringeVolume.Items.Clear();
                ItemValue itemValue = null;

                // On a TriPlusII, the syringe volume list depends on the first injector's needle
                // length: 57 uses one definition item and any other length uses the _85 item.
                // Other instrument types always use the _LS item.
                if (m_dataInfo.Configuration.TriPlusType == eTriPlusType.TriPlusII)
                {
                    if (m_dataInfo.FirstInjectorData.SyringeNeedleLength == 57)
                    {
                        itemValue = DataDefinitionUtility.GetMethodDataDefinitionItem("Liquids_Syringe_Volumes");
                    }
                    else
                    {
                        itemValue = DataDefinitionUtility.GetMethodDataDefinitionItem("Liquids_Syringe_Volumes_85");
                    }
                    AddItemsToComboBox(ref comboBoxSyringeVolume, itemValue);
                    SetSelectedIndex(ref comboBoxSyringeVolume, m_dataInfo.FirstInjectorData.SyringeVolumeString);
                }
                else
                {
                    itemValue = DataDefinitionUtility.GetMethodDataDefinitionItem("Liquids_Syringe_Volumes_LS");
                    AddItemsToComboBox(ref comboBoxSyringeVolume, itemValue);
                    SetSelectedIndex(ref comboBoxSyringeVolume, m_dataInfo.FirstInjectorData.SyringeVolumeString);
                }
                // The volume is taken back from the box's text. If that text is not a number,
                // parsing throws, the error is logged and the rebuilds below are skipped.
                m_dataInfo.FirstInjectorData.SyringeVolume = double.Parse(comboBoxSyringeVolume.Text);

                // Volume lists, then the depth list, then the visibility rules, in the same order
                // that SetupUI uses.
                SetupUIOnSyringVolume();
                
                SetupUIOnSyringNeedleLength();
                
                SetupUIOnDataChanged();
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
        /// Each time the control becomes visible, text selection is cleared from its child
        /// controls. Nothing happens when it is hidden.
        /// </summary>
        private void SecondInjectorPortCtrl_VisibleChanged(object sender, EventArgs e)
        {
            if (Visible)
            {
                UnselectText(this.Controls);
            }
        }

        
#endregion

        #region Designer
        /// <summary>
        /// The designer container is disposed only on an explicit dispose, not from a finalizer,
        /// and then the base class cleans up.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        // Required designer variable.
        private System.ComponentModel.IContainer components = null;

        // NOTE: The following procedure is required by the Windows Form Designer
        // It can be modified using the Windows Form Designer.  
        // Do not modify it using the code editor.

        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(SecondInjectorPortCtrl));
            this.tableLayoutPanel1 = new System.Windows.Forms.TableLayoutPanel();
            this.tableLayoutPanel5 = new System.Windows.Forms.TableLayoutPanel();
            this.groupBoxInjectionPort = new System.Windows.Forms.GroupBox();
            this.chk_SameParameters2ndInj = new System.Windows.Forms.CheckBox();
            this.comboBoxTimeBetweenInjections = new Brimerel.TriPlusII.Controls.AutoCompleteComboBox();
            this.label3 = new System.Windows.Forms.Label();
            this.comboBoxConfirmationMode = new System.Windows.Forms.ComboBox();
            this.label2 = new System.Windows.Forms.Label();
            this.comboBoxSampleDelta = new Brimerel.TriPlusII.Controls.AutoCompleteComboBox();
            this.label4 = new System.Windows.Forms.Label();
            this.label1 = new System.Windows.Forms.Label();
            this.comboBoxInjectionPort = new System.Windows.Forms.ComboBox();
            this.groupBoxSyringeType = new System.Windows.Forms.GroupBox();
            this.comboBoxSyringeNeedleLength = new System.Windows.Forms.ComboBox();
            this.labelNeedleLength = new System.Windows.Forms.Label();
            this.comboBoxSyringeVolume = new System.Windows.Forms.ComboBox();
            this.labelSyringVolume = new System.Windows.Forms.Label();
            this.tableLayoutPanel2 = new System.Windows.Forms.TableLayoutPanel();
            this.groupBoxSampling = new System.Windows.Forms.GroupBox();
            this.labelLineAirVolume = new System.Windows.Forms.Label();
            this.label7 = new System.Windows.Forms.Label();
            this.comboBoxFillingVolume = new Brimerel.TriPlusII.Controls.AutoCompleteComboBox();
            this.labelFillingVolume = new System.Windows.Forms.Label();
            this.comboBoxAirVolume = new Brimerel.TriPlusII.Controls.AutoCompleteComboBox();
            this.labelAirVolume = new System.Windows.Forms.Label();
            this.comboBoxSamplingMode = new System.Windows.Forms.ComboBox();
            this.label6 = new System.Windows.Forms.Label();
            this.comboBoxPlungerStrokes = new Brimerel.TriPlusII.Controls.AutoCompleteComboBox();
            this.label5 = new System.Windows.Forms.Label();
            this.comboBoxSampleVolume = new Brimerel.TriPlusII.Controls.AutoCompleteComboBox();
            this.labelSampleVolume = new System.Windows.Forms.Label();
            this.groupBox2 = new System.Windows.Forms.GroupBox();
            this.comboBoxInjectorSpeed = new Brimerel.TriPlusII.Controls.AutoCompleteComboBox();
            this.checkBoxFastInjection = new System.Windows.Forms.CheckBox();
            this.labelInjectorSpeed = new System.Windows.Forms.Label();
            this.comboBoxInjectionSpeed = new Brimerel.TriPlusII.Controls.AutoCompleteComboBox();
            this.labelInjectionSpeed = new System.Windows.Forms.Label();
            this.comboBoxInjectionDepth = new Brimerel.TriPlusII.Controls.AutoCompleteComboBox();
            this.labelInjectionDepth = new System.Windows.Forms.Label();
            this.comboBoxPostInjectionDwellTime = new Brimerel.TriPlusII.Controls.AutoCompleteComboBox();
            this.labelPostInjectionDwellTime = new System.Windows.Forms.Label();
            this.comboBoxPreInjectionDwellTime = new Brimerel.TriPlusII.Controls.AutoCompleteComboBox();
            this.labelPreInjectionDwellTime = new System.Windows.Forms.Label();
            this.comboBoxInjectionDepthMode = new System.Windows.Forms.ComboBox();
            this.label9 = new System.Windows.Forms.Label();
            this.tableLayoutPanel3 = new System.Windows.Forms.TableLayoutPanel();
            this.groupBox3 = new System.Windows.Forms.GroupBox();
            this.checkBoxBottomSense = new System.Windows.Forms.CheckBox();
            this.labelSamplingDepth = new System.Windows.Forms.Label();
            this.labelHeightfromBottom = new System.Windows.Forms.Label();
            this.comboBoxHeightfromBottom = new Brimerel.TriPlusII.Controls.AutoCompleteComboBox();
            this.comboBoxSamplingDepth = new Brimerel.TriPlusII.Controls.AutoCompleteComboBox();
            this.groupBox4 = new System.Windows.Forms.GroupBox();
            this.comboBoxViscosityDelay = new Brimerel.TriPlusII.Controls.AutoCompleteComboBox();
            this.labelViscosityDelay = new System.Windows.Forms.Label();
            this.comboBoxDelayAfterPlungerStrokes = new Brimerel.TriPlusII.Controls.AutoCompleteComboBox();
            this.labelDelayAfterPlungerStrokes = new System.Windows.Forms.Label();
            this.comboBoxSamplePullupSpeed = new Brimerel.TriPlusII.Controls.AutoCompleteComboBox();
            this.labelSamplePullupSpeed = new System.Windows.Forms.Label();
            this.comboBoxSampleType = new System.Windows.Forms.ComboBox();
            this.label13 = new System.Windows.Forms.Label();
            this.tableLayoutPanel1.SuspendLayout();
            this.tableLayoutPanel5.SuspendLayout();
            this.groupBoxInjectionPort.SuspendLayout();
            this.groupBoxSyringeType.SuspendLayout();
            this.tableLayoutPanel2.SuspendLayout();
            this.groupBoxSampling.SuspendLayout();
            this.groupBox2.SuspendLayout();
            this.tableLayoutPanel3.SuspendLayout();
            this.groupBox3.SuspendLayout();
            this.groupBox4.SuspendLayout();
            this.SuspendLayout();
            // 
            // tableLayoutPanel1
            // 
            resources.ApplyResources(this.tableLayoutPanel1, "tableLayoutPanel1");
            this.tableLayoutPanel1.Controls.Add(this.tableLayoutPanel5, 0, 0);
            this.tableLayoutPanel1.Controls.Add(this.groupBoxSyringeType, 0, 1);
            this.tableLayoutPanel1.Controls.Add(this.tableLayoutPanel2, 0, 2);
            this.tableLayoutPanel1.Controls.Add(this.tableLayoutPanel3, 0, 3);
            this.tableLayoutPanel1.Name = "tableLayoutPanel1";
            // 
            // tableLayoutPanel5
            // 
            resources.ApplyResources(this.tableLayoutPanel5, "tableLayoutPanel5");
            this.tableLayoutPanel5.Controls.Add(this.groupBoxInjectionPort, 0, 0);
            this.tableLayoutPanel5.Name = "tableLayoutPanel5";
            // 
            // groupBoxInjectionPort
            // 
            this.groupBoxInjectionPort.Controls.Add(this.chk_SameParameters2ndInj);
            this.groupBoxInjectionPort.Controls.Add(this.comboBoxTimeBetweenInjections);
            this.groupBoxInjectionPort.Controls.Add(this.label3);
            this.groupBoxInjectionPort.Controls.Add(this.comboBoxConfirmationMode);
            this.groupBoxInjectionPort.Controls.Add(this.label2);
            this.groupBoxInjectionPort.Controls.Add(this.comboBoxSampleDelta);
            this.groupBoxInjectionPort.Controls.Add(this.label4);
            this.groupBoxInjectionPort.Controls.Add(this.label1);
            this.groupBoxInjectionPort.Controls.Add(this.comboBoxInjectionPort);
            resources.ApplyResources(this.groupBoxInjectionPort, "groupBoxInjectionPort");
            this.groupBoxInjectionPort.Name = "groupBoxInjectionPort";
            this.groupBoxInjectionPort.TabStop = false;
            // 
            // chk_SameParameters2ndInj
            // 
            this.chk_SameParameters2ndInj.BackColor = System.Drawing.SystemColors.Control;
            this.chk_SameParameters2ndInj.Cursor = System.Windows.Forms.Cursors.Default;
            resources.ApplyResources(this.chk_SameParameters2ndInj, "chk_SameParameters2ndInj");
            this.chk_SameParameters2ndInj.ForeColor = System.Drawing.SystemColors.ControlText;
            this.chk_SameParameters2ndInj.Name = "chk_SameParameters2ndInj";
            this.chk_SameParameters2ndInj.UseVisualStyleBackColor = false;
            this.chk_SameParameters2ndInj.CheckedChanged += new System.EventHandler(this.chk_SameParameters2ndInj_CheckedChanged);
            // 
            // comboBoxTimeBetweenInjections
            // 
            this.comboBoxTimeBetweenInjections.FormattingEnabled = true;
            resources.ApplyResources(this.comboBoxTimeBetweenInjections, "comboBoxTimeBetweenInjections");
            this.comboBoxTimeBetweenInjections.Name = "comboBoxTimeBetweenInjections";
            // 
            // label3
            // 
            resources.ApplyResources(this.label3, "label3");
            this.label3.Name = "label3";
            // 
            // comboBoxConfirmationMode
            // 
            this.comboBoxConfirmationMode.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.comboBoxConfirmationMode.FormattingEnabled = true;
            resources.ApplyResources(this.comboBoxConfirmationMode, "comboBoxConfirmationMode");
            this.comboBoxConfirmationMode.Name = "comboBoxConfirmationMode";
            this.comboBoxConfirmationMode.SelectedIndexChanged += new System.EventHandler(this.comboBoxConfirmationMode_SelectedIndexChanged);
            // 
            // label2
            // 
            resources.ApplyResources(this.label2, "label2");
            this.label2.Name = "label2";
            // 
            // comboBoxSampleDelta
            // 
            this.comboBoxSampleDelta.FormattingEnabled = true;
            resources.ApplyResources(this.comboBoxSampleDelta, "comboBoxSampleDelta");
            this.comboBoxSampleDelta.Name = "comboBoxSampleDelta";
            // 
            // label4
            // 
            resources.ApplyResources(this.label4, "label4");
            this.label4.Name = "label4";
            // 
            // label1
            // 
            resources.ApplyResources(this.label1, "label1");
            this.label1.Name = "label1";
            // 
            // comboBoxInjectionPort
            // 
            this.comboBoxInjectionPort.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.comboBoxInjectionPort.FormattingEnabled = true;
            resources.ApplyResources(this.comboBoxInjectionPort, "comboBoxInjectionPort");
            this.comboBoxInjectionPort.Name = "comboBoxInjectionPort";
            this.comboBoxInjectionPort.SelectedIndexChanged += new System.EventHandler(this.comboBoxInjectionPort_SelectedIndexChanged);
            // 
            // groupBoxSyringeType
            // 
            this.groupBoxSyringeType.Controls.Add(this.comboBoxSyringeNeedleLength);
            this.groupBoxSyringeType.Controls.Add(this.labelNeedleLength);
            this.groupBoxSyringeType.Controls.Add(this.comboBoxSyringeVolume);
            this.groupBoxSyringeType.Controls.Add(this.labelSyringVolume);
            resources.ApplyResources(this.groupBoxSyringeType, "groupBoxSyringeType");
            this.groupBoxSyringeType.Name = "groupBoxSyringeType";
            this.groupBoxSyringeType.TabStop = false;
            // 
            // comboBoxSyringeNeedleLength
            // 
            this.comboBoxSyringeNeedleLength.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.comboBoxSyringeNeedleLength.FormattingEnabled = true;
            resources.ApplyResources(this.comboBoxSyringeNeedleLength, "comboBoxSyringeNeedleLength");
            this.comboBoxSyringeNeedleLength.Name = "comboBoxSyringeNeedleLength";
            this.comboBoxSyringeNeedleLength.SelectedIndexChanged += new System.EventHandler(this.comboBoxSyringeNeedleLength_SelectedIndexChanged);
            // 
            // labelNeedleLength
            // 
            resources.ApplyResources(this.labelNeedleLength, "labelNeedleLength");
            this.labelNeedleLength.Name = "labelNeedleLength";
            // 
            // comboBoxSyringeVolume
            // 
            this.comboBoxSyringeVolume.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.comboBoxSyringeVolume.FormattingEnabled = true;
            resources.ApplyResources(this.comboBoxSyringeVolume, "comboBoxSyringeVolume");
            this.comboBoxSyringeVolume.Name = "comboBoxSyringeVolume";
            this.comboBoxSyringeVolume.SelectedIndexChanged += new System.EventHandler(this.comboBoxSyringeVolume_SelectedIndexChanged);
            // 
            // labelSyringVolume
            // 
            resources.ApplyResources(this.labelSyringVolume, "labelSyringVolume");
            this.labelSyringVolume.Name = "labelSyringVolume";
            // 
            // tableLayoutPanel2
            // 
            resources.ApplyResources(this.tableLayoutPanel2, "tableLayoutPanel2");
            this.tableLayoutPanel2.Controls.Add(this.groupBoxSampling, 0, 0);
            this.tableLayoutPanel2.Controls.Add(this.groupBox2, 1, 0);
            this.tableLayoutPanel2.Name = "tableLayoutPanel2";
            // 
            // groupBoxSampling
            // 
            this.groupBoxSampling.Controls.Add(this.labelLineAirVolume);
            this.groupBoxSampling.Controls.Add(this.label7);
            this.groupBoxSampling.Controls.Add(this.comboBoxFillingVolume);
            this.groupBoxSampling.Controls.Add(this.labelFillingVolume);
            this.groupBoxSampling.Controls.Add(this.comboBoxAirVolume);
            this.groupBoxSampling.Controls.Add(this.labelAirVolume);
            this.groupBoxSampling.Controls.Add(this.comboBoxSamplingMode);
            this.groupBoxSampling.Controls.Add(this.label6);
            this.groupBoxSampling.Controls.Add(this.comboBoxPlungerStrokes);
            this.groupBoxSampling.Controls.Add(this.label5);
            this.groupBoxSampling.Controls.Add(this.comboBoxSampleVolume);
            this.groupBoxSampling.Controls.Add(this.labelSampleVolume);
            resources.ApplyResources(this.groupBoxSampling, "groupBoxSampling");
            this.groupBoxSampling.Name = "groupBoxSampling";
            this.groupBoxSampling.TabStop = false;
            // 
            // labelLineAirVolume
            // 
            this.labelLineAirVolume.BackColor = System.Drawing.Color.Red;
            resources.ApplyResources(this.labelLineAirVolume, "labelLineAirVolume");
            this.labelLineAirVolume.Name = "labelLineAirVolume";
            // 
            // label7
            // 
            this.label7.BackColor = System.Drawing.Color.Blue;
            resources.ApplyResources(this.label7, "label7");
            this.label7.Name = "label7";
            // 
            // comboBoxFillingVolume
            // 
            resources.ApplyResources(this.comboBoxFillingVolume, "comboBoxFillingVolume");
            this.comboBoxFillingVolume.FormattingEnabled = true;
            this.comboBoxFillingVolume.Name = "comboBoxFillingVolume";
            // 
            // labelFillingVolume
            // 
            resources.ApplyResources(this.labelFillingVolume, "labelFillingVolume");
            this.labelFillingVolume.Name = "labelFillingVolume";
            // 
            // comboBoxAirVolume
            // 
            resources.ApplyResources(this.comboBoxAirVolume, "comboBoxAirVolume");
            this.comboBoxAirVolume.FormattingEnabled = true;
            this.comboBoxAirVolume.Name = "comboBoxAirVolume";
            // 
            // labelAirVolume
            // 
            resources.ApplyResources(this.labelAirVolume, "labelAirVolume");
            this.labelAirVolume.Name = "labelAirVolume";
            // 
            // comboBoxSamplingMode
            // 
            resources.ApplyResources(this.comboBoxSamplingMode, "comboBoxSamplingMode");
            this.comboBoxSamplingMode.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.comboBoxSamplingMode.FormattingEnabled = true;
            this.comboBoxSamplingMode.Name = "comboBoxSamplingMode";
            this.comboBoxSamplingMode.SelectedIndexChanged += new System.EventHandler(this.comboBoxSamplingMode_SelectedIndexChanged);
            // 
            // label6
            // 
            resources.ApplyResources(this.label6, "label6");
            this.label6.Name = "label6";
            // 
            // comboBoxPlungerStrokes
            // 
            resources.ApplyResources(this.comboBoxPlungerStrokes, "comboBoxPlungerStrokes");
            this.comboBoxPlungerStrokes.FormattingEnabled = true;
            this.comboBoxPlungerStrokes.Name = "comboBoxPlungerStrokes";
            // 
            // label5
            // 
            resources.ApplyResources(this.label5, "label5");
            this.label5.Name = "label5";
            // 
            // comboBoxSampleVolume
            // 
            resources.ApplyResources(this.comboBoxSampleVolume, "comboBoxSampleVolume");
            this.comboBoxSampleVolume.FormattingEnabled = true;
            this.comboBoxSampleVolume.Name = "comboBoxSampleVolume";
            // 
            // labelSampleVolume
            // 
            resources.ApplyResources(this.labelSampleVolume, "labelSampleVolume");
            this.labelSampleVolume.Name = "labelSampleVolume";
            // 
            // groupBox2
            // 
            this.groupBox2.Controls.Add(this.comboBoxInjectorSpeed);
            this.groupBox2.Controls.Add(this.checkBoxFastInjection);
            this.groupBox2.Controls.Add(this.labelInjectorSpeed);
            this.groupBox2.Controls.Add(this.comboBoxInjectionSpeed);
            this.groupBox2.Controls.Add(this.labelInjectionSpeed);
            this.groupBox2.Controls.Add(this.comboBoxInjectionDepth);
            this.groupBox2.Controls.Add(this.labelInjectionDepth);
            this.groupBox2.Controls.Add(this.comboBoxPostInjectionDwellTime);
            this.groupBox2.Controls.Add(this.labelPostInjectionDwellTime);
            this.groupBox2.Controls.Add(this.comboBoxPreInjectionDwellTime);
            this.groupBox2.Controls.Add(this.labelPreInjectionDwellTime);
            this.groupBox2.Controls.Add(this.comboBoxInjectionDepthMode);
            this.groupBox2.Controls.Add(this.label9);
            resources.ApplyResources(this.groupBox2, "groupBox2");
            this.groupBox2.Name = "groupBox2";
            this.groupBox2.TabStop = false;
            // 
            // comboBoxInjectorSpeed
            // 
            resources.ApplyResources(this.comboBoxInjectorSpeed, "comboBoxInjectorSpeed");
            this.comboBoxInjectorSpeed.FormattingEnabled = true;
            this.comboBoxInjectorSpeed.Name = "comboBoxInjectorSpeed";
            // 
            // checkBoxFastInjection
            // 
            resources.ApplyResources(this.checkBoxFastInjection, "checkBoxFastInjection");
            this.checkBoxFastInjection.Name = "checkBoxFastInjection";
            this.checkBoxFastInjection.UseVisualStyleBackColor = true;
            this.checkBoxFastInjection.CheckedChanged += new System.EventHandler(this.checkBoxFastInjection_CheckedChanged);
            // 
            // labelInjectorSpeed
            // 
            resources.ApplyResources(this.labelInjectorSpeed, "labelInjectorSpeed");
            this.labelInjectorSpeed.BackColor = System.Drawing.SystemColors.Control;
            this.labelInjectorSpeed.Cursor = System.Windows.Forms.Cursors.Default;
            this.labelInjectorSpeed.ForeColor = System.Drawing.Color.Black;
            this.labelInjectorSpeed.Name = "labelInjectorSpeed";
            // 
            // comboBoxInjectionSpeed
            // 
            resources.ApplyResources(this.comboBoxInjectionSpeed, "comboBoxInjectionSpeed");
            this.comboBoxInjectionSpeed.FormattingEnabled = true;
            this.comboBoxInjectionSpeed.Name = "comboBoxInjectionSpeed";
            this.comboBoxInjectionSpeed.SelectedIndexChanged += new System.EventHandler(this.comboBoxInjectionSpeed_SelectedIndexChanged);
            // 
            // labelInjectionSpeed
            // 
            resources.ApplyResources(this.labelInjectionSpeed, "labelInjectionSpeed");
            this.labelInjectionSpeed.Name = "labelInjectionSpeed";
            // 
            // comboBoxInjectionDepth
            // 
            resources.ApplyResources(this.comboBoxInjectionDepth, "comboBoxInjectionDepth");
            this.comboBoxInjectionDepth.FormattingEnabled = true;
            this.comboBoxInjectionDepth.Name = "comboBoxInjectionDepth";
            // 
            // labelInjectionDepth
            // 
            resources.ApplyResources(this.labelInjectionDepth, "labelInjectionDepth");
            this.labelInjectionDepth.Name = "labelInjectionDepth";
            // 
            // comboBoxPostInjectionDwellTime
            // 
            resources.ApplyResources(this.comboBoxPostInjectionDwellTime, "comboBoxPostInjectionDwellTime");
            this.comboBoxPostInjectionDwellTime.FormattingEnabled = true;
            this.comboBoxPostInjectionDwellTime.Name = "comboBoxPostInjectionDwellTime";
            // 
            // labelPostInjectionDwellTime
            // 
            resources.ApplyResources(this.labelPostInjectionDwellTime, "labelPostInjectionDwellTime");
            this.labelPostInjectionDwellTime.Name = "labelPostInjectionDwellTime";
            // 
            // comboBoxPreInjectionDwellTime
            // 
            resources.ApplyResources(this.comboBoxPreInjectionDwellTime, "comboBoxPreInjectionDwellTime");
            this.comboBoxPreInjectionDwellTime.FormattingEnabled = true;
            this.comboBoxPreInjectionDwellTime.Name = "comboBoxPreInjectionDwellTime";
            // 
            // labelPreInjectionDwellTime
            // 
            resources.ApplyResources(this.labelPreInjectionDwellTime, "labelPreInjectionDwellTime");
            this.labelPreInjectionDwellTime.Name = "labelPreInjectionDwellTime";
            // 
            // comboBoxInjectionDepthMode
            // 
            resources.ApplyResources(this.comboBoxInjectionDepthMode, "comboBoxInjectionDepthMode");
            this.comboBoxInjectionDepthMode.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.comboBoxInjectionDepthMode.FormattingEnabled = true;
            this.comboBoxInjectionDepthMode.Name = "comboBoxInjectionDepthMode";
            this.comboBoxInjectionDepthMode.SelectedIndexChanged += new System.EventHandler(this.comboBoxInjectionDepthMode_SelectedIndexChanged);
            // 
            // label9
            // 
            resources.ApplyResources(this.label9, "label9");
            this.label9.Name = "label9";
            // 
            // tableLayoutPanel3
            // 
            resources.ApplyResources(this.tableLayoutPanel3, "tableLayoutPanel3");
            this.tableLayoutPanel3.Controls.Add(this.groupBox3, 0, 0);
            this.tableLayoutPanel3.Controls.Add(this.groupBox4, 1, 0);
            this.tableLayoutPanel3.Name = "tableLayoutPanel3";
            // 
            // groupBox3
            // 
            this.groupBox3.Controls.Add(this.checkBoxBottomSense);
            this.groupBox3.Controls.Add(this.labelSamplingDepth);
            this.groupBox3.Controls.Add(this.labelHeightfromBottom);
            this.groupBox3.Controls.Add(this.comboBoxHeightfromBottom);
            this.groupBox3.Controls.Add(this.comboBoxSamplingDepth);
            resources.ApplyResources(this.groupBox3, "groupBox3");
            this.groupBox3.Name = "groupBox3";
            this.groupBox3.TabStop = false;
            // 
            // checkBoxBottomSense
            // 
            resources.ApplyResources(this.checkBoxBottomSense, "checkBoxBottomSense");
            this.checkBoxBottomSense.Name = "checkBoxBottomSense";
            this.checkBoxBottomSense.UseVisualStyleBackColor = true;
            this.checkBoxBottomSense.CheckedChanged += new System.EventHandler(this.checkBoxBottomSense_CheckedChanged);
            // 
            // labelSamplingDepth
            // 
            resources.ApplyResources(this.labelSamplingDepth, "labelSamplingDepth");
            this.labelSamplingDepth.Name = "labelSamplingDepth";
            // 
            // labelHeightfromBottom
            // 
            resources.ApplyResources(this.labelHeightfromBottom, "labelHeightfromBottom");
            this.labelHeightfromBottom.Name = "labelHeightfromBottom";
            // 
            // comboBoxHeightfromBottom
            // 
            resources.ApplyResources(this.comboBoxHeightfromBottom, "comboBoxHeightfromBottom");
            this.comboBoxHeightfromBottom.FormattingEnabled = true;
            this.comboBoxHeightfromBottom.Name = "comboBoxHeightfromBottom";
            // 
            // comboBoxSamplingDepth
            // 
            resources.ApplyResources(this.comboBoxSamplingDepth, "comboBoxSamplingDepth");
            this.comboBoxSamplingDepth.FormattingEnabled = true;
            this.comboBoxSamplingDepth.Name = "comboBoxSamplingDepth";
            // 
            // groupBox4
            // 
            this.groupBox4.Controls.Add(this.comboBoxViscosityDelay);
            this.groupBox4.Controls.Add(this.labelViscosityDelay);
            this.groupBox4.Controls.Add(this.comboBoxDelayAfterPlungerStrokes);
            this.groupBox4.Controls.Add(this.labelDelayAfterPlungerStrokes);
            this.groupBox4.Controls.Add(this.comboBoxSamplePullupSpeed);
            this.groupBox4.Controls.Add(this.labelSamplePullupSpeed);
            this.groupBox4.Controls.Add(this.comboBoxSampleType);
            this.groupBox4.Controls.Add(this.label13);
            resources.ApplyResources(this.groupBox4, "groupBox4");
            this.groupBox4.Name = "groupBox4";
            this.groupBox4.TabStop = false;
            // 
            // comboBoxViscosityDelay
            // 
            resources.ApplyResources(this.comboBoxViscosityDelay, "comboBoxViscosityDelay");
            this.comboBoxViscosityDelay.FormattingEnabled = true;
            this.comboBoxViscosityDelay.Name = "comboBoxViscosityDelay";
            // 
            // labelViscosityDelay
            // 
            resources.ApplyResources(this.labelViscosityDelay, "labelViscosityDelay");
            this.labelViscosityDelay.Name = "labelViscosityDelay";
            // 
            // comboBoxDelayAfterPlungerStrokes
            // 
            resources.ApplyResources(this.comboBoxDelayAfterPlungerStrokes, "comboBoxDelayAfterPlungerStrokes");
            this.comboBoxDelayAfterPlungerStrokes.FormattingEnabled = true;
            this.comboBoxDelayAfterPlungerStrokes.Name = "comboBoxDelayAfterPlungerStrokes";
            // 
            // labelDelayAfterPlungerStrokes
            // 
            resources.ApplyResources(this.labelDelayAfterPlungerStrokes, "labelDelayAfterPlungerStrokes");
            this.labelDelayAfterPlungerStrokes.Name = "labelDelayAfterPlungerStrokes";
            // 
            // comboBoxSamplePullupSpeed
            // 
            resources.ApplyResources(this.comboBoxSamplePullupSpeed, "comboBoxSamplePullupSpeed");
            this.comboBoxSamplePullupSpeed.FormattingEnabled = true;
            this.comboBoxSamplePullupSpeed.Name = "comboBoxSamplePullupSpeed";
            // 
            // labelSamplePullupSpeed
            // 
            resources.ApplyResources(this.labelSamplePullupSpeed, "labelSamplePullupSpeed");
            this.labelSamplePullupSpeed.Name = "labelSamplePullupSpeed";
            // 
            // comboBoxSampleType
            // 
            resources.ApplyResources(this.comboBoxSampleType, "comboBoxSampleType");
            this.comboBoxSampleType.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.comboBoxSampleType.FormattingEnabled = true;
            this.comboBoxSampleType.Name = "comboBoxSampleType";
            this.comboBoxSampleType.SelectedIndexChanged += new System.EventHandler(this.comboBoxSampleType_SelectedIndexChanged);
            // 
            // label13
            // 
            resources.ApplyResources(this.label13, "label13");
            this.label13.Name = "label13";
            // 
            // SecondInjectorPortCtrl
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.SystemColors.Control;
            this.Controls.Add(this.tableLayoutPanel1);
            this.Name = "SecondInjectorPortCtrl";
            this.tableLayoutPanel1.ResumeLayout(false);
            this.tableLayoutPanel5.ResumeLayout(false);
            this.groupBoxInjectionPort.ResumeLayout(false);
            this.groupBoxInjectionPort.PerformLayout();
            this.groupBoxSyringeType.ResumeLayout(false);
            this.groupBoxSyringeType.PerformLayout();
            this.tableLayoutPanel2.ResumeLayout(false);
            this.groupBoxSampling.ResumeLayout(false);
            this.groupBoxSampling.PerformLayout();
            this.groupBox2.ResumeLayout(false);
            this.groupBox2.PerformLayout();
            this.tableLayoutPanel3.ResumeLayout(false);
            this.groupBox3.ResumeLayout(false);
            this.groupBox3.PerformLayout();
            this.groupBox4.ResumeLayout(false);
            this.groupBox4.PerformLayout();
            this.ResumeLayout(false);

        }

      #endregion

        #region Private Variables
        /// <summary>
        /// The root grid whose rows SetupUIOnDataChanged removes and re-adds depending on whether
        /// the second injection uses its own parameters.
        /// </summary>
        private TableLayoutPanel tableLayoutPanel1;
        private TableLayoutPanel tableLayoutPanel2;
        private GroupBox groupBoxSampling;
        private GroupBox groupBox2;
        private TableLayoutPanel tableLayoutPanel3;
        private GroupBox groupBox3;
        private GroupBox groupBox4;
        private AutoCompleteComboBox comboBoxPlungerStrokes;
        private Label label5;
        private AutoCompleteComboBox comboBoxSampleVolume;
        private Label labelSampleVolume;
        private ComboBox comboBoxSamplingMode;
        private Label label6;
        private AutoCompleteComboBox comboBoxPostInjectionDwellTime;
        private Label labelPostInjectionDwellTime;
        private AutoCompleteComboBox comboBoxPreInjectionDwellTime;
        private Label labelPreInjectionDwellTime;
        private ComboBox comboBoxInjectionDepthMode;
        private Label label9;
        private AutoCompleteComboBox comboBoxFillingVolume;
        private Label labelFillingVolume;
        private AutoCompleteComboBox comboBoxAirVolume;
        private Label labelAirVolume;
        private AutoCompleteComboBox comboBoxSamplingDepth;
        private AutoCompleteComboBox comboBoxSamplePullupSpeed;
        private Label labelSamplePullupSpeed;
        private ComboBox comboBoxSampleType;
        private Label label13;
        private AutoCompleteComboBox comboBoxViscosityDelay;
        private Label labelViscosityDelay;
        private AutoCompleteComboBox comboBoxDelayAfterPlungerStrokes;
        private Label labelDelayAfterPlungerStrokes;

        /// <summary>
        /// Last injection speed and pull-up speed lists. SetupUIOnSyringVolume compares only their
        /// counts to decide whether to refill the combo boxes.
        /// </summary>
        private List<string> numberListForMaxDispenseFlowRate = new List<string>();
        private List<string> numberListForMaxAspirateFlowRate = new List<string>();
        private TableLayoutPanel tableLayoutPanel5;
        private GroupBox groupBoxInjectionPort;
        private AutoCompleteComboBox comboBoxSampleDelta;
        private Label label4;
        private Label label1;
        private ComboBox comboBoxInjectionPort;
        private AutoCompleteComboBox comboBoxInjectionSpeed;
        private Label labelInjectionSpeed;
        private AutoCompleteComboBox comboBoxInjectionDepth;
        private Label labelInjectionDepth;
        private GroupBox groupBoxSyringeType;
        private ComboBox comboBoxSyringeVolume;
        private Label labelSyringVolume;
        private ComboBox comboBoxSyringeNeedleLength;
        private Label labelNeedleLength;
        private AutoCompleteComboBox comboBoxHeightfromBottom;
        private Label labelSamplingDepth;
        private Label labelHeightfromBottom;
        private CheckBox checkBoxBottomSense;
        /// <summary>
        /// Declared internal rather than private, so code elsewhere in the same assembly can reach
        /// this check box.
        /// </summary>
        internal CheckBox chk_SameParameters2ndInj;
        private AutoCompleteComboBox comboBoxTimeBetweenInjections;
        private Label label3;
        private ComboBox comboBoxConfirmationMode;
        private Label label2;
        private Label labelLineAirVolume;
        private Label label7;
        /// <summary>
        /// Declared internal, unlike most of the other designer fields, so other code in the
        /// assembly can reach this label.
        /// </summary>
        internal Label labelInjectorSpeed;
        private CheckBox checkBoxFastInjection;
        private AutoCompleteComboBox comboBoxInjectorSpeed;
        #endregion

    }
}
