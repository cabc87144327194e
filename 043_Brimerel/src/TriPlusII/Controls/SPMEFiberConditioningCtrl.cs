/*
 * Edits the internal-standard and fiber-conditioning settings of an SPME fiber method, which live
 * in the method's FirstInjectorData. The constructor fills the fixed numeric lists once through
 * Init. SetData keeps the method in m_dataInfo, rebuilds the lists that depend on it through
 * SetupUI and SetupUIOnDataChanged, then writes each stored value into its combo. GetData reads
 * the same combos back, casting selected indexes to enums and parsing text as doubles, and
 * IsModified compares the same pairs. m_Init is true while SetData runs, and the two
 * SelectedIndexChanged handlers call the base class's UpdateData.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using Brimerel.TriPlusII.DataObjects;
using Brimerel.TriPlusII.Utilities;

namespace Brimerel.TriPlusII.Controls
{
    /// <summary>
    /// The conditioning screen for the fiber spme method
    /// </summary>
    public partial class SPMEFiberConditioningCtrl : MethodBaseCtrl
    {
        #region Constructor
        /// <summary>
        /// Instantiate a control class.
        /// </summary>
        public SPMEFiberConditioningCtrl ()
        {
            // Any exception from building the controls or filling the lists is logged and
            // swallowed, so the control still constructs, possibly with empty combos.
            try
            {
                InitializeComponent ();

                // this is to prevent cutting off the controls when scaling the app
                this.tableLayoutPanel1.AutoScroll = true;
                // The size captured here is the designed size right after InitializeComponent, so
                // whenever the panel's client area becomes smaller than that, scroll bars appear
                // instead of the controls being clipped.
                this.tableLayoutPanel1.AutoScrollMinSize = this.tableLayoutPanel1.Size;

                // Must follow InitializeComponent because it fills combos that the designer code
                // creates.
                Init ();
            }
            catch (Exception exception)
            {
                LogUtility.LogError (exception);
            }
        }
        #endregion

        #region Overrides
        /// <summary>
        /// Generate TriPlusMethodData from the user interface controls
        /// </summary>
        /// <param name="dataInfo">The TriPlusMethodData to execute</param>
        public override void GetData (ref TriPlusIIMethodData dataInfo)
        {
            // The assignments run in order, so if one double.Parse throws, the fields before it
            // keep their new values and the rest keep their old ones; the exception is logged and
            // not rethrown.
            try
            {
                // Int standard
                dataInfo.FirstInjectorData.SMPEIntStandardStation = (eWashStationType)comboBoxIntStandardStation.SelectedIndex;
                // The cast relies on the vial list order None, A, B, C, D matching the enum's
                // values, as built by SetupInjectionSolvent; with no selection, SelectedIndex is
                // -1.
                dataInfo.FirstInjectorData.SMPEIntStandardVial = (eSolventSeqNumber)comboBoxIntStandardVial.SelectedIndex;
                // Parsed text rather than an index because these auto-complete combos accept typed
                // values that need not be in the list.
                dataInfo.FirstInjectorData.SMPEIntStandardAdjTime = double.Parse (comboBoxIntStandardAdjTime.Text);
                dataInfo.FirstInjectorData.SPMEIntStandardPenetrationDepth = double.Parse (comboBoxSamplingDepth.Text);

                // Conditioning
                dataInfo.FirstInjectorData.SPMEConditioningPort = (eSPMEConditioningPort)comboBoxConditioningPort.SelectedIndex;
                dataInfo.FirstInjectorData.SPMEConditioningDesorbTime = double.Parse (comboBoxConditioningDesorbTime.Text);
                dataInfo.FirstInjectorData.SPMEPreConditioningDesorbTime = double.Parse (comboBoxPreConditioningDesorbTime.Text);
                dataInfo.FirstInjectorData.SPMEConditioningTemperature = double.Parse (comboBoxConditioningTemperature.Text);
            }
            catch (Exception exception)
            {
                LogUtility.LogError (exception);
            }
        }

        /// <summary>
        /// Init the user interface controls from the TriPlusMethodData 
        /// </summary>
        /// <param name="dataInfo">The TriPlusMethodData to execute</param>
        public override void SetData (TriPlusIIMethodData dataInfo)
        {
            try
            {
                // A null method leaves every control unchanged; the finally block still clears
                // m_Init.
                if (dataInfo != null)
                {
                    // flag the data is initializing
                    m_Init = true;

                    // Stored before SetupUI because SetupUI calls SetupUIOnDataChanged, which
                    // reads m_dataInfo and returns early while it is null.
                    m_dataInfo = dataInfo;

                    SetupUI (dataInfo);

                    // Int standard
                    comboBoxIntStandardStation.SelectedIndex = (int)dataInfo.FirstInjectorData.SMPEIntStandardStation;
                    comboBoxIntStandardVial.SelectedIndex = (int)dataInfo.FirstInjectorData.SMPEIntStandardVial;
                    SetSelectedIndex (ref comboBoxIntStandardAdjTime, dataInfo.FirstInjectorData.SMPEIntStandardAdjTimeString);
                    SetSelectedIndex (ref comboBoxSamplingDepth, dataInfo.FirstInjectorData.SPMEIntStandardPenetrationDepthString);

                    // Conditioning
                    comboBoxConditioningPort.SelectedIndex = (int)dataInfo.FirstInjectorData.SPMEConditioningPort;
                    SetSelectedIndex (ref comboBoxConditioningDesorbTime, dataInfo.FirstInjectorData.SPMEConditioningDesorbTimeString);
                    SetSelectedIndex (ref comboBoxPreConditioningDesorbTime, dataInfo.FirstInjectorData.SPMEPreConditioningDesorbTimeString);
                    // The temperature goes through an int cast before matching the text, so a
                    // stored 250.7 is looked up as "250", the form used by the integer list that
                    // Init builds.
                    SetSelectedIndex (ref comboBoxConditioningTemperature, ((int)dataInfo.FirstInjectorData.SPMEConditioningTemperature).ToString ());
                }
            }
            catch (Exception exception)
            {
                // On failure the combos after the failing step keep their previous values.
                LogUtility.LogError (exception);
            }
            finally
            {
                // flag the data is done initializing
                m_Init = false;
            }
        }

        /// <summary>
        /// Is data modified from the user interface
        /// </summary>
        /// <param name="dataInfo"></param>
        /// <returns>true if some data are changed.false otherwise</returns>
        public override bool IsModified (TriPlusIIMethodData dataInfo)
        {
            // Each pair is checked in turn and the first mismatch returns true; an exception is
            // logged and reported as not modified.
            try
            {
                if (dataInfo == null)
                {
                    return false;
                }

                // Int standard
                if (comboBoxIntStandardStation.SelectedIndex != (int)dataInfo.FirstInjectorData.SMPEIntStandardStation)
                {
                    return true;
                }

                if (comboBoxIntStandardVial.SelectedIndex != (int)dataInfo.FirstInjectorData.SMPEIntStandardVial)
                {
                    return true;
                }

                // String.Compare here is culture-sensitive and case-sensitive, so "1.0" and "1.00"
                // count as different even though they parse to the same number.
                if (String.Compare (comboBoxIntStandardAdjTime.Text, dataInfo.FirstInjectorData.SMPEIntStandardAdjTimeString) != 0)
                {
                    return true;
                }

                if (String.Compare (comboBoxSamplingDepth.Text, dataInfo.FirstInjectorData.SPMEIntStandardPenetrationDepthString) != 0)
                {
                    return true;
                }

                // Conditioning
                if (comboBoxConditioningPort.SelectedIndex != (int)dataInfo.FirstInjectorData.SPMEConditioningPort)
                {
                    return true;
                }

                if (String.Compare (comboBoxConditioningDesorbTime.Text, dataInfo.FirstInjectorData.SPMEConditioningDesorbTimeString) != 0)
                {
                    return true;
                }

                if (String.Compare (comboBoxPreConditioningDesorbTime.Text, dataInfo.FirstInjectorData.SPMEPreConditioningDesorbTimeString) != 0)
                {
                    return true;
                }

                // Compared as numbers rather than text, so "250" and "250.0" both equal a stored
                // 250; text that does not parse throws and is handled as not modified.
                if (double.Parse (comboBoxConditioningTemperature.Text) != dataInfo.FirstInjectorData.SPMEConditioningTemperature)
                {
                    return true;
                }
            }
            catch (Exception exception)
            {
                LogUtility.LogError (exception);
            }
            return false;
        }

        /// <summary>
        /// Setup the user interface
        /// </summary>
        /// <param name="dataInfo">The TriPlusMethodData to execute</param>
        public override void SetupUI (TriPlusIIMethodData dataInfo)
        {
            try
            {
                if (dataInfo == null)
                {
                    return;
                }

                // Only the conditioning port selection below comes from the stored data; the item
                // labels come from MethodObjects.
                TriPlusIIGenericData data = dataInfo.FirstInjectorData;

                // Rebuilt on each call because the labels embed the IDs of whichever modules the
                // method currently assigns to each port.
                comboBoxConditioningPort.Items.Clear ();

                // Each label is the enum's display text followed by the module ID in braces, and
                // items are added in enum order so that index and enum value stay interchangeable.
                comboBoxConditioningPort.Items.Add (EnumToStringUtility.EnumToString (eSPMEConditioningPort.Injector_A) + 
                    " {" + dataInfo.MethodObjects.InjectorPortA_Module.ModuleID () + "}");

                comboBoxConditioningPort.Items.Add (EnumToStringUtility.EnumToString (eSPMEConditioningPort.Injector_B) + 
                    " {" + dataInfo.MethodObjects.InjectorPortB_Module.ModuleID () + "}");

                comboBoxConditioningPort.Items.Add (EnumToStringUtility.EnumToString (eSPMEConditioningPort.Injector_C) + 
                    " {" + dataInfo.MethodObjects.InjectorPortC_Module.ModuleID () + "}");

                comboBoxConditioningPort.Items.Add (EnumToStringUtility.EnumToString (eSPMEConditioningPort.Injector_D) + 
                    " {" + dataInfo.MethodObjects.InjectorPortD_Module.ModuleID () + "}");

                comboBoxConditioningPort.Items.Add (EnumToStringUtility.EnumToString (eSPMEConditioningPort.Fiber_Conditioning) +
                    " {" + dataInfo.MethodObjects.FiberConditioningPort_Module.ModuleID () + "}");

                // None (local desorb) has no module, so it gets no ID suffix.
                comboBoxConditioningPort.Items.Add (EnumToStringUtility.EnumToString (eSPMEConditioningPort.None));

                // Runs after the list is rebuilt, because Clear removes the previous selection.
                comboBoxConditioningPort.SelectedIndex = (int)data.SPMEConditioningPort;
                
                // Also rebuilds the vial list, which depends on the station held in m_dataInfo.
                SetupUIOnDataChanged ();
            }
            catch (Exception exception)
            {
                LogUtility.LogError (exception);
            }
        }
        #endregion

        #region Setup UI On Data Change
        /// <summary>
        /// Setup the user interface controls that are generated on the fly
        /// </summary>
        protected override void SetupUIOnDataChanged ()
        {
            // With no method stored yet, the vial list and the enabled state of its dependent
            // combos stay as they are.
            if (m_dataInfo == null)
            {
                return;
            }

            // Uses the stored station and vial, not the current combo selections, so the list
            // reflects whatever m_dataInfo holds when this runs.
            SetupInjectionSolvent (ref comboBoxIntStandardVial, m_dataInfo.FirstInjectorData.SMPEIntStandardStation,
                m_dataInfo.FirstInjectorData.SMPEIntStandardVial);

            // An adjustment time or sampling depth means nothing without a standard vial, so both
            // are disabled when the stored vial is None and enabled for any other vial.
            if (m_dataInfo.FirstInjectorData.SMPEIntStandardVial == eSolventSeqNumber.None)
            {
                comboBoxIntStandardAdjTime.Enabled = false;
                comboBoxSamplingDepth.Enabled = false;
            }
            else
            {
                comboBoxIntStandardAdjTime.Enabled = true;
                comboBoxSamplingDepth.Enabled = true;
            }
        }
        #endregion

        #region Private Methods
        /// <summary>
        /// Load data into UI objects
        /// </summary>
        private void Init ()
        {
            comboBoxIntStandardStation.Items.Clear ();
            // Standard comes first and Large_Volume second, so SelectedIndex 0 and 1 must match
            // those enum values for the casts in GetData, SetData and IsModified.
            comboBoxIntStandardStation.Items.Add (EnumToStringUtility.EnumToString (eWashStationType.Standard));
            comboBoxIntStandardStation.Items.Add (EnumToStringUtility.EnumToString (eWashStationType.Large_Volume));

            // One list of values from 0 to 600 in steps of 0.1, in the shared double format,
            // serves all three time combos.
            List<string> numbers = NumberGeneratorUtility.DoubleNumbers (
                0, 600, .1, NumberGeneratorUtility.DoubleFormat
                );

            comboBoxIntStandardAdjTime.Items.Clear ();
            AddItemsToComboBox (ref comboBoxIntStandardAdjTime, numbers);

            comboBoxConditioningDesorbTime.Items.Clear ();
            AddItemsToComboBox (ref comboBoxConditioningDesorbTime, numbers);

            comboBoxPreConditioningDesorbTime.Items.Clear ();
            AddItemsToComboBox (ref comboBoxPreConditioningDesorbTime, numbers);

            // The sampling depth uses its own narrower list, from 10 to 70 in steps of 0.1.
            numbers = NumberGeneratorUtility.DoubleNumbers (
                10, 70, .1, NumberGeneratorUtility.DoubleFormat
                );

            comboBoxSamplingDepth.Items.Clear ();
            AddItemsToComboBox (ref comboBoxSamplingDepth, numbers);

            // Temperatures are whole numbers from 40 to 350 in steps of 1, which is why SetData
            // looks the stored temperature up as an int string.
            numbers = NumberGeneratorUtility.IntNumbers (40, 350, 1);
            comboBoxConditioningTemperature.Items.Clear ();
            AddItemsToComboBox (ref comboBoxConditioningTemperature, numbers);
        }

        /// <summary>
        /// Init injection solvents
        /// </summary>
        /// <param name="comboBox">the combobox being filled</param>
        /// <param name="eWashStationType">variable holds information about whether it is primary or solvent</param>
        /// <param name="eSolventSeqNumber">variable holds number associated with the solvent vial</param>
        private void SetupInjectionSolvent
            (
            ref ComboBox comboBox,
            eWashStationType eWashStationType,
            eSolventSeqNumber eSolventSeqNumber
            )
        {
            // The Standard station offers None plus four solvents. Any other station offers None
            // plus two.
            if (eWashStationType == eWashStationType.Standard)
            {
                // Built in enum order so the position of each item equals its eSolventSeqNumber
                // value.
                comboBox.Items.Clear ();
                comboBox.Items.Add (EnumToStringUtility.EnumToString (eSolventSeqNumber.None));
                comboBox.Items.Add (EnumToStringUtility.EnumToString (eSolventSeqNumber.A));
                comboBox.Items.Add (EnumToStringUtility.EnumToString (eSolventSeqNumber.B));
                comboBox.Items.Add (EnumToStringUtility.EnumToString (eSolventSeqNumber.C));
                comboBox.Items.Add (EnumToStringUtility.EnumToString (eSolventSeqNumber.D));
            }
            else
            {
                // The other station offers only None, A and B.
                comboBox.Items.Clear ();
                comboBox.Items.Add (EnumToStringUtility.EnumToString (eSolventSeqNumber.None));
                comboBox.Items.Add (EnumToStringUtility.EnumToString (eSolventSeqNumber.A));
                comboBox.Items.Add (EnumToStringUtility.EnumToString (eSolventSeqNumber.B));
            }

            // The stored vial is selected by its display text, after the list is rebuilt.
            SetSelectedIndex (ref comboBox, EnumToStringUtility.EnumToString (eSolventSeqNumber));
        }
        #endregion

        #region Event Handlers
        /// <summary>
        /// Wired in InitializeComponent; it also fires when SetData or SetupUI assigns a different
        /// index, and not only on user changes.
        /// </summary>
        private void comboBoxIntStandardStation_SelectedIndexChanged (object sender, EventArgs e)
        {
            UpdateData ();
        }

        /// <summary>
        /// Wired in InitializeComponent, like the station handler, and also fires when
        /// SetupInjectionSolvent rebuilds the list and reselects the stored vial.
        /// </summary>
        private void comboBoxIntStandardVial_SelectedIndexChanged (object sender, EventArgs e)
        {
            UpdateData ();
        }
        #endregion
    }
}
