/*
 * Moves the settings for fiber conditioning and internal standard loading between this control's
 * combo boxes and the first injector's part of a TriPlusIIMethodData. The constructor fills the
 * fixed value lists. SetData stores the method, rebuilds the data-dependent lists through SetupUI
 * and SetupUIOnDataChanged, and then selects the stored values. GetData writes the selections
 * back, and IsModified compares them with a method. Dropdown positions stand for enum values by
 * integer cast, while free-entry boxes are handled as text and parsed as doubles.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using Brimerel.TriPlusII.DataObjects;
using Brimerel.TriPlusII.Utilities;

namespace Brimerel.TriPlusII.Controls
{
    public partial class SPMEArrowFiberConditioningCtrl : MethodBaseCtrl
    {
        #region Overrides of MethodBaseCtrl

        /// <summary>
        /// Dropdowns are turned back into enums by casting SelectedIndex, so nothing selected
        /// yields -1. Text boxes go through double.Parse with the current culture.
        /// </summary>
        public override void GetData(ref TriPlusIIMethodData dataInfo)
        {
            try
            {
				dataInfo.FirstInjectorData.SMPEIntStandardStation       = (eWashStationType)comboBoxIntStandardStation.SelectedIndex;
				dataInfo.FirstInjectorData.SMPEIntStandardVial          = (eSolventSeqNumber)comboBoxIntStandardVial.SelectedIndex;
				dataInfo.FirstInjectorData.SMPEIntStandardAdjTime       = double.Parse(comboBoxIntStandardAdjTime.Text);
                dataInfo.FirstInjectorData.SPMEIntStandardPenetrationDepth = double.Parse(comboBoxSamplingDepth.Text);
                dataInfo.FirstInjectorData.SPMEConditioningPort         = (eSPMEConditioningPort)comboBoxConditioningPort.SelectedIndex;
                dataInfo.FirstInjectorData.SPMEConditioningDesorbTime   = double.Parse(this.comboBoxConditioningDesorbTime.Text);
                dataInfo.FirstInjectorData.SPMEPreConditioningDesorbTime = double.Parse(this.comboBoxPreConditioningDesorbTime.Text);
                dataInfo.FirstInjectorData.SPMEConditioningTemperature  = double.Parse(comboBoxConditioningTemperature.Text);
            }            
            catch (Exception ex)
            {
                // A parse failure stops the copy at that field: fields assigned before it keep
                // their new values and later ones keep their old ones, with no error reaching the
                // caller.
                LogUtility.LogError(ex);
            }
        }

        public override void SetData(TriPlusIIMethodData dataInfo)
        {
            try
            {
                if (dataInfo != null)
                {
                    // m_Init stays true while the selections below are made and is cleared in the
                    // finally block even if one of them throws.
                    m_Init          = true;
                    // This must be stored before SetupUI, because SetupUIOnDataChanged builds the
                    // vial list from m_dataInfo rather than from its argument.
                    m_dataInfo      = dataInfo;
                    
                    // This rebuilds the port and vial item lists, so it must run before their
                    // indexes are assigned below.
                    SetupUI(dataInfo);
                    
					// Assigning SelectedIndex here raises SelectedIndexChanged, so the station and
					// vial handlers run during loading.
					comboBoxIntStandardStation.SelectedIndex                    = (int)dataInfo.FirstInjectorData.SMPEIntStandardStation;
					comboBoxIntStandardVial.SelectedIndex                       = (int)dataInfo.FirstInjectorData.SMPEIntStandardVial;
					SetSelectedIndex(ref comboBoxIntStandardAdjTime, 			dataInfo.FirstInjectorData.SMPEIntStandardAdjTimeString);
                    SetSelectedIndex(ref comboBoxSamplingDepth,                 dataInfo.FirstInjectorData.SPMEIntStandardPenetrationDepthString);
                    comboBoxConditioningPort.SelectedIndex                      = (int)dataInfo.FirstInjectorData.SPMEConditioningPort;
                    SetSelectedIndex(ref comboBoxConditioningDesorbTime, 	    dataInfo.FirstInjectorData.SPMEConditioningDesorbTimeString);
                    SetSelectedIndex(ref comboBoxPreConditioningDesorbTime,     dataInfo.FirstInjectorData.SPMEPreConditioningDesorbTimeString);
                    // The temperature is truncated to an int before being matched, so 120.7 looks
                    // for the item "120" in the integer list that Init builds.
                    SetSelectedIndex(ref comboBoxConditioningTemperature, 	    ((int)dataInfo.FirstInjectorData.SPMEConditioningTemperature).ToString());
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
		/// Is the method modified.
		/// </summary>
		/// <param name="dataInfo"></param>
		/// <returns></returns>
		public override bool IsModified(TriPlusIIMethodData dataInfo)
		{
			try
			{
				if (dataInfo == null)
				{
					return false;
				}

				// Dropdowns are compared by index against the enum's integer value, and text boxes
				// by string against the stored string forms. The first difference found returns
				// true.
				if (comboBoxIntStandardStation.SelectedIndex != (int)dataInfo.FirstInjectorData.SMPEIntStandardStation)
				{
					return true;
				}

				if (comboBoxIntStandardVial.SelectedIndex != (int)dataInfo.FirstInjectorData.SMPEIntStandardVial)
				{
					return true;
				}
				if (string.Compare(comboBoxIntStandardAdjTime.Text, dataInfo.FirstInjectorData.SMPEIntStandardAdjTimeString) != 0)
				{
					return true;
				}
                if (string.Compare(comboBoxSamplingDepth.Text, dataInfo.FirstInjectorData.SPMEIntStandardPenetrationDepthString) != 0)
                {
                    return true;
				}
                if (comboBoxConditioningPort.SelectedIndex != (int)dataInfo.FirstInjectorData.SPMEConditioningPort)
                {
                    return true;
                }
                if (string.Compare(comboBoxConditioningDesorbTime.Text, dataInfo.FirstInjectorData.SPMEConditioningDesorbTimeString) != 0)
                {
                    return true;
                }
                if (string.Compare(comboBoxPreConditioningDesorbTime.Text, dataInfo.FirstInjectorData.SPMEPreConditioningDesorbTimeString) != 0)
                {
                    return true;
                }
				// Temperature is compared as a number, so text such as "120" equals a stored
				// 120.0. Text that is not a number throws and is reported as a change below.
				if (double.Parse(comboBoxConditioningTemperature.Text) !=dataInfo.FirstInjectorData.SPMEConditioningTemperature)
				{
					return true;
				}
			}
			catch (Exception ex)
			{
				// Any exception is logged and reported as a change.
				LogUtility.LogError(ex);
				return true;
			}

			return false;
		}

		public override void SetupUI(TriPlusIIMethodData dataInfo)
		{
            try
            {
                if (dataInfo == null)
                {
                    return;
                }
                
                TriPlusIIGenericData data = dataInfo.FirstInjectorData;

                // The list is rebuilt from the method each time, which replaces the four items the
                // designer loads from resources. Each injector entry shows its module ID in
                // braces, for example "name {id}".
                comboBoxConditioningPort.Items.Clear();
                comboBoxConditioningPort.Items.Add(EnumToStringUtility.EnumToString(eSPMEConditioningPort.Injector_A) + " {" + dataInfo.MethodObjects.InjectorPortA_Module.ModuleID() + "}");
                comboBoxConditioningPort.Items.Add(EnumToStringUtility.EnumToString(eSPMEConditioningPort.Injector_B) + " {" + dataInfo.MethodObjects.InjectorPortB_Module.ModuleID() + "}");
                comboBoxConditioningPort.Items.Add(EnumToStringUtility.EnumToString(eSPMEConditioningPort.Injector_C) + " {" + dataInfo.MethodObjects.InjectorPortC_Module.ModuleID() + "}");
                comboBoxConditioningPort.Items.Add(EnumToStringUtility.EnumToString(eSPMEConditioningPort.Injector_D) + " {" + dataInfo.MethodObjects.InjectorPortD_Module.ModuleID() + "}");
                comboBoxConditioningPort.Items.Add(EnumToStringUtility.EnumToString(eSPMEConditioningPort.Fiber_Conditioning) + " {" + dataInfo.MethodObjects.FiberConditioningPort_Module.ModuleID() + "}");
                comboBoxConditioningPort.Items.Add(EnumToStringUtility.EnumToString(eSPMEConditioningPort.None));

                // This relies on the six items above being in the enum's order. An enum value past
                // the last item makes the assignment throw, and the catch then skips
                // SetupUIOnDataChanged.
                comboBoxConditioningPort.SelectedIndex = (int)data.SPMEConditioningPort;

				SetupUIOnDataChanged();  
			}
			catch (Exception ex)
			{
				LogUtility.LogError(ex);
			}
		}

		protected override void SetupUIOnDataChanged()
		{
			if (m_dataInfo == null)
			{
				return;
			}

            SetupInjectionSolvent(
                ref comboBoxIntStandardVial,
                m_dataInfo.FirstInjectorData.SMPEIntStandardStation,
                m_dataInfo.FirstInjectorData.SMPEIntStandardVial);

            // When no internal standard vial is chosen, the adjustment time and sampling depth
            // boxes are disabled. Their text is still read by GetData and IsModified.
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

        public SPMEArrowFiberConditioningCtrl()
        {
            try
            {
                InitializeComponent();

                tableLayoutPanel1.AutoScroll = true;
                // Setting the minimum scroll size to the designed size makes scrollbars appear
                // when the control is shrunk below its layout size.
                tableLayoutPanel1.AutoScrollMinSize = tableLayoutPanel1.Size;
                
                Init();
            }
            catch (Exception ex)
            {
                LogUtility.LogError(ex);
            }
        }
        private void Init()
        {
            comboBoxIntStandardStation.Items.Clear();
            // These two items must stay in this order, because GetData and IsModified treat their
            // positions as eWashStationType values.
            comboBoxIntStandardStation.Items.Add(EnumToStringUtility.EnumToString(eWashStationType.Standard));
            comboBoxIntStandardStation.Items.Add(EnumToStringUtility.EnumToString(eWashStationType.Large_Volume));

            // This gives 0 to 600 in steps of 0.1, and the same list object feeds all three time
            // boxes.
            List<string> times = NumberGeneratorUtility.DoubleNumbers(0, 600, 0.1, NumberGeneratorUtility.DoubleFormat);
            comboBoxIntStandardAdjTime.Items.Clear();
            AddItemsToComboBox(ref comboBoxIntStandardAdjTime, times);

            comboBoxConditioningDesorbTime.Items.Clear();
            AddItemsToComboBox(ref comboBoxConditioningDesorbTime, times);

            comboBoxPreConditioningDesorbTime.Items.Clear();
            AddItemsToComboBox(ref comboBoxPreConditioningDesorbTime, times);

            // The sampling depth runs from 10 to 70 in steps of 0.1, and the conditioning
            // temperature below runs over the whole numbers 40 to 350.
            times = NumberGeneratorUtility.DoubleNumbers(10, 70, 0.1, NumberGeneratorUtility.DoubleFormat);
            comboBoxSamplingDepth.Items.Clear();
            AddItemsToComboBox(ref comboBoxSamplingDepth, times);

            times = NumberGeneratorUtility.IntNumbers(40, 350, 1);
            comboBoxConditioningTemperature.Items.Clear();
			AddItemsToComboBox(ref comboBoxConditioningTemperature, times);
        }

		private void SetupInjectionSolvent(ref ComboBox comboBox, eWashStationType eWashStationType, eSolventSeqNumber eSolventSeqNumber)
		{
			// A Standard station offers None and A to D, and every other station type offers only
			// None, A and B. GetData casts the vial index straight to eSolventSeqNumber, so both
			// lists must follow the enum's order.
			if (eWashStationType == eWashStationType.Standard)
			{
				comboBox.Items.Clear();
				comboBox.Items.Add(EnumToStringUtility.EnumToString(eSolventSeqNumber.None));
				comboBox.Items.Add(EnumToStringUtility.EnumToString(eSolventSeqNumber.A));
				comboBox.Items.Add(EnumToStringUtility.EnumToString(eSolventSeqNumber.B));
				comboBox.Items.Add(EnumToStringUtility.EnumToString(eSolventSeqNumber.C));
				comboBox.Items.Add(EnumToStringUtility.EnumToString(eSolventSeqNumber.D));
			}
			else
			{
				comboBox.Items.Clear();
				comboBox.Items.Add(EnumToStringUtility.EnumToString(eSolventSeqNumber.None));
				comboBox.Items.Add(EnumToStringUtility.EnumToString(eSolventSeqNumber.A));
				comboBox.Items.Add(EnumToStringUtility.EnumToString(eSolventSeqNumber.B));
			}

            // The stored vial is selected by its display text rather than its index, so the item
            // list must already be built when this runs.
            SetSelectedIndex(ref comboBox, EnumToStringUtility.EnumToString(eSolventSeqNumber));
		}

        #region Events
  
        private void comboBoxIntStandardStation_SelectedIndexChanged(object sender, EventArgs e)
        {
            // The station change is passed to the base class's UpdateData. This also happens when
            // SetData assigns the index.
            UpdateData();
        }
            
        private void comboBoxIntStandardVial_SelectedIndexChanged(object sender, EventArgs e)
        {
            // The vial change is passed on the same way as the station change.
            UpdateData();
        }

        #endregion
    }
}
