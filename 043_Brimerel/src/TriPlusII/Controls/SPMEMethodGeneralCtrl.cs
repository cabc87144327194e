/*
 * Lets the user edit the general SPME parameters of a TriPlusIIMethodData through combo boxes and
 * check boxes. The constructor fills the fixed value lists. SetData stores the method in
 * m_dataInfo, rebuilds the injection-port list through SetupUI and selects each control's value.
 * GetData parses the controls and writes them back, while IsModified compares them against a
 * method without changing it. SetupUIOnDataChanged enables or hides dependent fields from the
 * stored method, so it does nothing until m_dataInfo is set. Enum-backed lists use the item index
 * as the enum value, so Init's item order and the casts in SetData, GetData and IsModified must
 * stay in step.
 */
namespace Brimerel.TriPlusII.Controls
{
    using System;
    using System.Collections.Generic;
    using System.Windows.Forms;
    using Brimerel.TriPlusII.DataObjects;
    using Brimerel.TriPlusII.Utilities;

    /// <summary>
    /// SPME Method General Parameters UI.
    /// </summary>
    public partial class SPMEMethodGeneralCtrl : MethodBaseCtrl
    {
        #region CTor

        /// <summary>
        /// Initializes a new instance of the <see cref="SPMEMethodGeneralCtrl" /> class.
        /// </summary>
        public SPMEMethodGeneralCtrl()
        {
            // Exceptions are logged rather than thrown, so a failure leaves the control partly
            // built instead of breaking the form that creates it.
            try
            {
                this.InitializeComponent();
                this.tableLayoutPanel1.AutoScroll = true;
                // Using the designed size as the scroll minimum makes the panel show scroll bars
                // instead of squeezing its group boxes when the control is made smaller.
                this.tableLayoutPanel1.AutoScrollMinSize = this.tableLayoutPanel1.Size;
                // Init must follow InitializeComponent because it clears and refills combo boxes
                // that the designer creates, replacing any items loaded from resources.
                this.Init();
            }
            catch (Exception ex)
            {
                LogUtility.LogError(ex);
            }
        }        
        #endregion
        
        #region Override

        /// <summary>
        /// Set data.
        /// </summary>
        /// <param name="dataInfo">Method Information.</param>
        public override void SetData(DataObjects.TriPlusIIMethodData dataInfo)
        {
            try
            {
                // A null method leaves every control as it was, and the finally block still resets
                // m_Init.
                if (dataInfo != null)
                {
                    // disable UpdateData
                    this.m_Init = true;

                    // Stored before SetupUI because SetupUI ends in SetupUIOnDataChanged, which
                    // reads m_dataInfo rather than the parameter and returns early while it is
                    // null.
                    this.m_dataInfo = dataInfo;

                    this.SetupUI(dataInfo);
                    TriPlusIIGenericData firstData = dataInfo.FirstInjectorData;
                    // Enum values are used directly as list indexes. A value with no matching item
                    // throws, the exception is logged, and every field below keeps its previous
                    // selection.
                    this.cboSamplingDepthMode.SelectedIndex = (int)firstData.SPMESamplingDepthMode;

                    // Numeric values are cast to int before formatting, which drops any fraction:
                    // a stored 45.7 is looked up as "45". Time fields use the method's own *String
                    // properties instead and keep their decimals.
                    this.SetSelectedIndex(ref this.cboSamplingDepth, ((int)firstData.SPMESamplingDepth).ToString());
                    this.SetSelectedIndex(ref this.comboBoxSPMEExtractTime, dataInfo.SPMEExtractTimeString);
                    this.cboIncubationMode.SelectedIndex = (int)dataInfo.SPMEIncubationMode;
                    this.SetSelectedIndex(ref this.cboAnalysisTime, dataInfo.AnalysisTimeString);
                    this.SetSelectedIndex(ref this.comboBoxNeedleSpeedInVial, ((int)dataInfo.NeedleSpeedInVial).ToString());

                    this.chkAgitatorWaitForReadinessFlag.Checked = dataInfo.AgitatorWaitForReadinessFlag;
                    this.chkHeatAgitatorFlag.Checked = dataInfo.HeatAgitatorFlag;
                    this.chkAgitatorStandbyTempFlag.Checked = dataInfo.AgitatorStandbyTempFlag;
                    this.SetSelectedIndex(ref this.cboAgitatorStandbyTemp, ((int)dataInfo.AgitatorStandbyTemp).ToString());


                    this.comboBoxSPMESynchroMode.SelectedIndex = (int)dataInfo.SPMESynchroMode;

                    this.SetSelectedIndex(ref this.cboAgitatorTemperature, ((int)dataInfo.AgitatorTemperature).ToString());
                    this.SetSelectedIndex(ref this.cboIncubationTime, dataInfo.IncubationTimeString);
                    this.SetSelectedIndex(ref this.cboProgressiveIncubationTime, dataInfo.ProgressiveIncubationTimeString);
                    this.SetSelectedIndex(ref this.cboAgitatorOn, ((int)dataInfo.AgitatorOn).ToString());
                    this.SetSelectedIndex(ref this.cboAgitatorOff, ((int)dataInfo.AgitatorOff).ToString());

                    this.SetSelectedIndex(ref this.comboBoxSPMEInjectorDepth, ((int)firstData.SPMEInjectorDepth).ToString());
                    this.SetSelectedIndex(ref this.comboBoxSPMEInjectorSpeed, ((int)firstData.SPMEInjectorSpeed).ToString());
                    this.SetSelectedIndex(ref this.comboBoxSPMEDesorbTime, firstData.SPMEDesorbTimeString);
                }
            }
            catch (Exception ex)
            {
                LogUtility.LogError(ex);
            }
            finally
            {
                // Reset here so that neither a thrown exception nor a null method leaves m_Init
                // set.
                this.m_Init = false;
            }
        }

        /// <summary>
        /// Copies the controls into dataInfo in a fixed order. Double.Parse uses the current
        /// culture. Every box is parsed before any field is written, so a failed parse is only
        /// logged and leaves every field with its old value.
        /// </summary>
        public override void GetData(ref DataObjects.TriPlusIIMethodData dataInfo)
        {
            try
            {
                // Values are read from Text, so whatever the box shows is parsed, whether or not
                // it is one of the listed items.
                double needleSpeedInVial = Double.Parse(this.comboBoxNeedleSpeedInVial.Text);
                double spmeExtractTime = Double.Parse(this.comboBoxSPMEExtractTime.Text);
                double analysisTime = Double.Parse(this.cboAnalysisTime.Text);
                double agitatorTemperature = Double.Parse(this.cboAgitatorTemperature.Text);
                double agitatorStandbyTemp = Double.Parse(this.cboAgitatorStandbyTemp.Text);
                double incubationTime = Double.Parse(this.cboIncubationTime.Text);
                double progressiveIncubationTime = Double.Parse(this.cboProgressiveIncubationTime.Text);
                double agitatorOn = Double.Parse(this.cboAgitatorOn.Text);
                double agitatorOff = Double.Parse(this.cboAgitatorOff.Text);
                double spmeSamplingDepth = Double.Parse(this.cboSamplingDepth.Text);
                double spmeInjectorDepth = Double.Parse(this.comboBoxSPMEInjectorDepth.Text);
                double spmeInjectorSpeed = Double.Parse(this.comboBoxSPMEInjectorSpeed.Text);
                double spmeDesorbTime = Double.Parse(this.comboBoxSPMEDesorbTime.Text);

                // Indexes are cast back to the enums, relying on Init having added the items in
                // enum order.
                dataInfo.SPMEIncubationMode = (eSPMEIncubationMode)this.cboIncubationMode.SelectedIndex;

                dataInfo.NeedleSpeedInVial = needleSpeedInVial;
                dataInfo.SPMEExtractTime = spmeExtractTime;
                dataInfo.AnalysisTime = analysisTime;
                dataInfo.AgitatorTemperature = agitatorTemperature;

                dataInfo.AgitatorWaitForReadinessFlag = this.chkAgitatorWaitForReadinessFlag.Checked;
                dataInfo.HeatAgitatorFlag = this.chkHeatAgitatorFlag.Checked;

                dataInfo.AgitatorStandbyTemp = agitatorStandbyTemp;
                dataInfo.AgitatorStandbyTempFlag = this.chkAgitatorStandbyTempFlag.Checked;

                dataInfo.IncubationTime = incubationTime;
                dataInfo.ProgressiveIncubationTime = progressiveIncubationTime;
                dataInfo.AgitatorOn = agitatorOn;
                dataInfo.AgitatorOff = agitatorOff;
                dataInfo.SPMESynchroMode = (eSPMEGCSyncMode)this.comboBoxSPMESynchroMode.SelectedIndex;
                // Port, depth mode, sampling depth and the injector values are written to the
                // first injector's data, not to the method itself, which is where SetData and
                // SetupUI read them from.
                TriPlusIIGenericData firstData = dataInfo.FirstInjectorData;
                firstData.InjectorPort = (eInjectionPort)this.comboBoxInjectionPort.SelectedIndex;
                firstData.SPMESamplingDepthMode = (eSamplingDepthModeHS)this.cboSamplingDepthMode.SelectedIndex;
                firstData.SPMESamplingDepth = spmeSamplingDepth;
                firstData.SPMEInjectorDepth = spmeInjectorDepth;
                firstData.SPMEInjectorSpeed = spmeInjectorSpeed;
                firstData.SPMEDesorbTime = spmeDesorbTime;
            }
            catch (Exception ex)
            {
                LogUtility.LogError(ex);
            }
        }

        /// <summary>
        /// Setup UI.
        /// </summary>
        /// <param name="dataInfo">Data Info.</param>
        public override void SetupUI(TriPlusIIMethodData dataInfo)
        {
            try
            {
                // Called with null, it changes nothing, including the dependent field states.
                if (dataInfo == null)
                {
                    return;
                }
                TriPlusIIGenericData firstData = dataInfo.FirstInjectorData;
                // The list is rebuilt on every call so that each label carries the module ID of
                // the method being shown, in braces after the port name. Clearing drops the
                // selection, which the lines below restore.
                this.comboBoxInjectionPort.Items.Clear();
                this.comboBoxInjectionPort.Items.Add(EnumToStringUtility.EnumToString(eInjectionPort.Injector_A) + " {" + dataInfo.MethodObjects.InjectorPortA_Module.ModuleID() + "}");
                this.comboBoxInjectionPort.Items.Add(EnumToStringUtility.EnumToString(eInjectionPort.Injector_B) + " {" + dataInfo.MethodObjects.InjectorPortB_Module.ModuleID() + "}");
                this.comboBoxInjectionPort.Items.Add(EnumToStringUtility.EnumToString(eInjectionPort.Injector_C) + " {" + dataInfo.MethodObjects.InjectorPortC_Module.ModuleID() + "}");
                this.comboBoxInjectionPort.Items.Add(EnumToStringUtility.EnumToString(eInjectionPort.Injector_D) + " {" + dataInfo.MethodObjects.InjectorPortD_Module.ModuleID() + "}");
                // Adding the items in the order A, B, C, D is what lets the port's enum value
                // serve as the index here and in GetData and IsModified.
                this.comboBoxInjectionPort.SelectedIndex = (int)firstData.InjectorPort;
               
                // Runs after the port list is rebuilt, applying the incubation-mode and depth-mode
                // rules to the stored method.
                this.SetupUIOnDataChanged();
            }
            catch (Exception ex)
            {
                LogUtility.LogError(ex);
            }
        }

        /// <summary>
        /// Whether the values are modified.
        /// </summary>
        /// <param name="dataInfo">Method Information.</param>
        /// <returns>True indicated modified else False.</returns>
        public override bool IsModified(TriPlusIIMethodData dataInfo)
        {
            try
            {
                // With no method there is nothing to compare, so it reports unchanged.
                if (dataInfo == null)
                {
                    return false;
                }
                // The checks stop at the first difference. They mix three kinds of comparison:
                // index against enum value, parsed double against field, and exact
                // culture-sensitive text against the field's ToString or *String form.
                TriPlusIIGenericData firstData = dataInfo.FirstInjectorData;
                if (this.comboBoxInjectionPort.SelectedIndex != (int)firstData.InjectorPort)
                {
                    return true;
                }
                // The text must match ToString exactly. "45" equals 45.0, which formats as "45",
                // but "45.0" would not.
                if (String.Compare(this.cboSamplingDepth.Text, firstData.SPMESamplingDepth.ToString()) != 0)
                {
                    return true;
                }
                if (this.cboSamplingDepthMode.SelectedIndex != (int)firstData.SPMESamplingDepthMode)
                {
                    return true;
                }
                // Parsing makes formatting irrelevant here: "12.0" and "12" both equal a stored
                // 12.
                if (Double.Parse(this.comboBoxSPMEExtractTime.Text) != dataInfo.SPMEExtractTime)
                {
                    return true;
                }
                if (Double.Parse(this.comboBoxNeedleSpeedInVial.Text) != dataInfo.NeedleSpeedInVial)
                {
                    return true;
                }
                if (this.chkAgitatorWaitForReadinessFlag.Checked != dataInfo.AgitatorWaitForReadinessFlag)
                {
                    return true;
                }
                if (this.chkHeatAgitatorFlag.Checked != dataInfo.HeatAgitatorFlag)
                {
                    return true;
                }
                if (String.Compare(this.cboAgitatorStandbyTemp.Text, dataInfo.AgitatorStandbyTemp.ToString()) != 0)
                {
                    return true;
                }
                if (this.chkAgitatorStandbyTempFlag.Checked != dataInfo.AgitatorStandbyTempFlag)
                {
                    return true;
                }

                if (this.comboBoxSPMESynchroMode.SelectedIndex != (int)dataInfo.SPMESynchroMode)
                {
                    return true;
                }
                if (Double.Parse(this.comboBoxSPMEInjectorDepth.Text) != firstData.SPMEInjectorDepth)
                {
                    return true;
                }
                if (Double.Parse(this.comboBoxSPMEInjectorSpeed.Text) != firstData.SPMEInjectorSpeed)
                {
                    return true;
                }
                if (Double.Parse(this.comboBoxSPMEDesorbTime.Text) != firstData.SPMEDesorbTime)
                {
                    return true;
                }
                if (this.cboIncubationMode.SelectedIndex != (int)dataInfo.SPMEIncubationMode)
                {
                    return true;
                }
                // Compared with the method's formatted string, so the box text must be in the same
                // format that SetData put into it.
                if (String.Compare(this.cboAnalysisTime.Text, dataInfo.AnalysisTimeString) != 0)
                {
                    return true;
                }
               
                if (String.Compare(this.cboAgitatorTemperature.Text, dataInfo.AgitatorTemperature.ToString()) != 0)
                {
                    return true;
                }
                if (String.Compare(this.cboIncubationTime.Text, dataInfo.IncubationTimeString) != 0)
                {
                    return true;
                }
                if (String.Compare(this.cboProgressiveIncubationTime.Text, dataInfo.ProgressiveIncubationTimeString) != 0)
                {
                    return true;
                }
                if (String.Compare(this.cboAgitatorOn.Text, dataInfo.AgitatorOn.ToString()) != 0)
                {
                    return true;
                }
                if (String.Compare(this.cboAgitatorOff.Text, dataInfo.AgitatorOff.ToString()) != 0)
                {
                    return true;
                }

                return false;
            }
            catch (Exception ex)
            {
                // A parse failure is logged and reported as modified.
                LogUtility.LogError(ex);
            }

            // Reached only through the catch above.
            return true;
        }

        #endregion
        
        #region Private Methods

        /// <summary>
        /// Initialise.
        /// </summary>
        private void Init()
        {
            // The designer-provided items are discarded. Entries are added in the order of the
            // enum values that SetData and GetData use as indexes.
            this.cboIncubationMode.Items.Clear();
            this.cboIncubationMode.Items.Add(EnumToStringUtility.EnumToString(eSPMEIncubationMode.Constant));
            this.cboIncubationMode.Items.Add(EnumToStringUtility.EnumToString(eSPMEIncubationMode.Progressive));

            this.comboBoxSPMESynchroMode.Items.Clear();
            this.comboBoxSPMESynchroMode.Items.Add(EnumToStringUtility.EnumToString(eSPMEGCSyncMode.WhenNeedleEnterInj));
            this.comboBoxSPMESynchroMode.Items.Add(EnumToStringUtility.EnumToString(eSPMEGCSyncMode.Delayed));


            this.cboSamplingDepthMode.Items.Clear();
            this.cboSamplingDepthMode.Items.Add(EnumToStringUtility.EnumToString(eSamplingDepthModeHS.Standard));
            this.cboSamplingDepthMode.Items.Add(EnumToStringUtility.EnumToString(eSamplingDepthModeHS.Custom));

            // The analysis and incubation time lists run from 0 to 600 in steps of 0.1, formatted
            // with NumberGeneratorUtility.DoubleFormat.
            List<String> timeNumbers = NumberGeneratorUtility.DoubleNumbers(0,
                600,
                0.1,
                NumberGeneratorUtility.DoubleFormat);
            this.cboAnalysisTime.Items.Clear();
            this.AddItemsToComboBox(ref this.cboAnalysisTime, timeNumbers);

            // Needle speed in vial offers integers from 2 to 75.
            List<String> SampleSpeedNumbers = NumberGeneratorUtility.IntNumbers(2,
                75,
                1);
            this.comboBoxNeedleSpeedInVial.Items.Clear();
            this.AddItemsToComboBox(ref this.comboBoxNeedleSpeedInVial, SampleSpeedNumbers);

            // The standby and agitator temperatures each get their own list over the same range of
            // 30 to 200.
            List<String> agiStandbyTempNumbers = NumberGeneratorUtility.IntNumbers(30,
                200,
                1);
            this.cboAgitatorStandbyTemp.Items.Clear();
            this.AddItemsToComboBox(ref this.cboAgitatorStandbyTemp, agiStandbyTempNumbers);
            List<String> agiTempNumbers = NumberGeneratorUtility.IntNumbers(30,
                200,
                1);
            this.cboAgitatorTemperature.Items.Clear();
            this.AddItemsToComboBox(ref this.cboAgitatorTemperature, agiTempNumbers);

            timeNumbers = NumberGeneratorUtility.DoubleNumbers(0,
                600,
                0.1,
                NumberGeneratorUtility.DoubleFormat);
            this.cboIncubationTime.Items.Clear();
            this.AddItemsToComboBox(ref this.cboIncubationTime, timeNumbers);
            // Progressive incubation time uses a shorter range, 0 to 60 in steps of 0.1.
            timeNumbers = NumberGeneratorUtility.DoubleNumbers(0,
                60,
                0.1,
                NumberGeneratorUtility.DoubleFormat);
            this.cboProgressiveIncubationTime.Items.Clear();
            this.AddItemsToComboBox(ref this.cboProgressiveIncubationTime, timeNumbers);
            // Agitator on and off times are whole numbers from 1 to 600, each with a separate
            // list.
            List<String> agiOn = NumberGeneratorUtility.IntNumbers(1,
                600,
                1);
            this.cboAgitatorOn.Items.Clear();
            this.AddItemsToComboBox(ref this.cboAgitatorOn, agiOn);

            List<String> agiOff = NumberGeneratorUtility.IntNumbers(1,
                600,
                1);
            this.cboAgitatorOff.Items.Clear();
            this.AddItemsToComboBox(ref this.cboAgitatorOff, agiOff);

            // Sampling depth offers 20 to 70, while the injector depth list below starts lower, at
            // 18.
            List<String> samplingNumbers = NumberGeneratorUtility.IntNumbers(20,
                70,
                1);
            this.cboSamplingDepth.Items.Clear();
            this.AddItemsToComboBox(ref this.cboSamplingDepth, samplingNumbers);

            // Extract and desorb times start at 0.1 instead of 0, so zero is not among their
            // listed values.
            timeNumbers = NumberGeneratorUtility.DoubleNumbers(0.1,
                600,
                0.1,
                NumberGeneratorUtility.DoubleFormat);
            this.comboBoxSPMEExtractTime.Items.Clear();
            this.AddItemsToComboBox(ref this.comboBoxSPMEExtractTime, timeNumbers);
            timeNumbers = NumberGeneratorUtility.DoubleNumbers(0.1,
               600,
                0.1,
                NumberGeneratorUtility.DoubleFormat);
            this.comboBoxSPMEDesorbTime.Items.Clear();
            this.AddItemsToComboBox(ref this.comboBoxSPMEDesorbTime, timeNumbers);
            List<String> SPMEInjectorDepthNumbers = NumberGeneratorUtility.IntNumbers(18,
                70,
                1);
            this.comboBoxSPMEInjectorDepth.Items.Clear();
            this.AddItemsToComboBox(ref this.comboBoxSPMEInjectorDepth, SPMEInjectorDepthNumbers);


            // Injector speed allows 2 to 100, a wider range than needle speed in vial.
            List<String> SPMEInjectorSpeedNumbers = NumberGeneratorUtility.IntNumbers(2,
                100,
                1);
            this.comboBoxSPMEInjectorSpeed.Items.Clear();
            this.AddItemsToComboBox(ref this.comboBoxSPMEInjectorSpeed, SPMEInjectorSpeedNumbers);

        }

        #endregion
        #region Event Handlers

        /// <summary>
        /// On Sampling Depth Mode Selected Index Changed event.
        /// </summary>
        /// <param name="sender">Sender.</param>
        /// <param name="e">e</param>
        private void cboSamplingDepthMode_SelectedIndexChanged(object sender, EventArgs e)
        {
            // Fires whenever SelectedIndex changes, including when SetData assigns it, not only on
            // user changes.
            this.UpdateData();
        }
        /// <summary>
        /// On Incubation Mode Selected Index Changed event.
        /// </summary>
        /// <param name="sender">Sender.</param>
        /// <param name="e">e</param>
        private void cboIncubationMode_SelectedIndexChanged(object sender, EventArgs e)
        {
            // As above, for the incubation mode list: every index change calls UpdateData.
            this.UpdateData();
        }
        #endregion

        #region Protected Methods
        /// <summary>
        /// Derives the enabled and visible states from m_dataInfo, not from the controls, so a new
        /// selection only shows its effect once the stored method holds it.
        /// </summary>
        protected override void SetupUIOnDataChanged()
        {
            if (m_dataInfo == null)
            {
                return;

            }
            TriPlusIIGenericData firstData = m_dataInfo.FirstInjectorData;
            // The progressive time box is enabled only in Progressive mode. A mode other than
            // Constant or Progressive leaves its state as it was.
            if (m_dataInfo.SPMEIncubationMode == eSPMEIncubationMode.Constant)
            {
                cboProgressiveIncubationTime.Enabled = false;
            }
            else if (m_dataInfo.SPMEIncubationMode == eSPMEIncubationMode.Progressive)
            {
                cboProgressiveIncubationTime.Enabled = true;
            }

            // The depth field is hidden only in Standard. Any other mode shows it. Hidden values are
            // still read and saved by GetData.
            if (firstData.SPMESamplingDepthMode == eSamplingDepthModeHS.Standard)
            {
                this.lblSamplingDepth.Visible = false;
                this.cboSamplingDepth.Visible = false;
            }
            else
            {
                this.lblSamplingDepth.Visible = true;
                this.cboSamplingDepth.Visible = true;
            }

    
        }
        #endregion

    }
}
