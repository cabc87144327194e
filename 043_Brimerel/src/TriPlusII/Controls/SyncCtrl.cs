/*
 * Lets the user edit the GC synchro start, solvent flush and internal standard settings of a
 * TriPlusIIMethodData through combo boxes and a check box. SetData stores the object in
 * m_dataInfo, calls SetupUI to fill the value lists and rebuild the layout for the injection mode,
 * then selects the stored values. GetData parses the control texts back into a data object, and
 * IsModified compares the texts with one. SetupUIOnDataChanged reads m_dataInfo, so it does
 * nothing until SetData has run. Changing the tray type, solvent station or bottom sense calls the
 * base UpdateData, and m_Init is set only while SetData is loading.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using Brimerel.TriPlusII.Utilities;
using Brimerel.TriPlusII.DataObjects;

namespace Brimerel.TriPlusII.Controls
{
    public partial class SyncCtrl : MethodBaseCtrl
    {
        #region public member functions
        public SyncCtrl()
        {
            // Any failure while the control is built is logged and swallowed, so the control can
            // come up partly initialised.
            try
            {
                InitializeComponent();

                // The tray position and wash position combos are placed on the same spot and size;
                // SetupUIOnDataChanged shows only one of them, chosen by tray type.
                comboBoxTrayPosition.Size = comboBoxWashPosition.Size;
                comboBoxTrayPosition.Location = comboBoxWashPosition.Location;
                tableLayoutPanel1.AutoScroll = true;
                // The designed size becomes the minimum scroll area, so scroll bars appear once
                // the control is shrunk below that size.
                tableLayoutPanel1.AutoScrollMinSize = tableLayoutPanel1.Size;
                // Init replaces the two resource items the designer put into the tray type and
                // solvent station combos with enum-derived strings.
                Init();

                VisibleChanged += new EventHandler(SyncCtrl_VisibleChanged);
            }
            catch (Exception e)
            {
                LogUtility.LogError(e);
            }
        }

        /// <summary>
        /// Each value is parsed from the visible text with the current culture. If a parse fails,
        /// the fields assigned before it keep their new values, the rest keep their old ones, and
        /// the error is only logged. An empty tray position or depth text therefore stops the copy
        /// at that field.
        /// </summary>
        public override void GetData(ref TriPlusIIMethodData dataInfo)
        {
            try
            {
                dataInfo.SynchroType = EnumToStringUtility.StringToEnum<eGCSyncMode>(comboBoxSynchroType.Text);
                dataInfo.SolventVolume = Double.Parse(comboBoxSolventVolume.Text);
                dataInfo.AirGapVolume = Double.Parse(comboBoxAirGapVolume.Text);
                dataInfo.SolventPosition = EnumToStringUtility.StringToEnum<eSolventSeqNumber>(comboBoxSolventPosition.Text);
                // The station is read by text here but written by index in SetData, so both depend
                // on the item order set in Init.
                dataInfo.SolventStation = EnumToStringUtility.StringToEnum<eWashStationType>(comboBoxSolventStation.Text);
                dataInfo.SolventFlushDepth = Double.Parse(comboBoxSolventFlushDepth.Text);
                dataInfo.InternalStandardVolume = Double.Parse(comboBoxInternalStandardVolume.Text);
                dataInfo.IntStdAirGapVolume = Double.Parse(comboBoxIntStdAirGapVolume.Text);
                // The index is cast straight to eTrayType here and back in SetData, so the item
                // order in Init (Tray, Standard, Large_Volume) must follow the enum values.
                dataInfo.TrayType = (eTrayType)comboBoxTrayType.SelectedIndex;
                dataInfo.IntStdSolventPosition = EnumToStringUtility.StringToEnum<eSolventSeqNumber>(comboBoxWashPosition.Text);
                dataInfo.TrayPosition = Int32.Parse(comboBoxTrayPosition.Text);
                dataInfo.IntStdBottomSense = checkBoxBottomSense.Checked;
                dataInfo.IntStdDepth = Double.Parse(comboBoxSamplingDepth.Text);
                dataInfo.IntStdHeightFromBottom = double.Parse(comboBoxHeightfromBottom.Text);
            }
            catch (Exception e)
            {
                LogUtility.LogError(e);
            }
        }

        /// <summary>
        /// A null argument leaves the control unchanged, and the finally block still resets m_Init.
        /// </summary>
        public override void SetData(TriPlusIIMethodData dataInfo)
        {
            try
            {
                if (dataInfo == null)
                {
                    return;
                }

                // m_Init stays true for the whole load, including the SelectedIndexChanged and
                // CheckedChanged events fired below, and is reset in the finally block even when
                // an exception cuts the load short.
                m_Init = true;
                // m_dataInfo must be set before SetupUI, because SetupUIOnDataChanged, which
                // SetupUI calls at its end, reads m_dataInfo and not the argument.
                m_dataInfo = dataInfo;
                SetupUI(dataInfo);

                // Setting SelectedIndex raises comboBoxTrayType_SelectedIndexChanged. An enum
                // value beyond the item count throws; the exception is logged and the remaining
                // selections are skipped.
                comboBoxTrayType.SelectedIndex = (int)dataInfo.TrayType;
                // The index matches the item order in Init: Standard, then Large_Volume.
                comboBoxSolventStation.SelectedIndex = (int)dataInfo.SolventStation;

                // The tray position is selected here because SetupUI only fills that list and does
                // not select an item in it.
                SetSelectedIndex(ref comboBoxTrayPosition, dataInfo.TrayPosition.ToString());
                
                checkBoxBottomSense.Checked = dataInfo.IntStdBottomSense;
                SetSelectedIndex(ref comboBoxSamplingDepth, dataInfo.IntStdDepthString);
                SetSelectedIndex(ref comboBoxHeightfromBottom, dataInfo.IntStdHeightfromBottomString);
            }
            catch (Exception e)
            {
                LogUtility.LogError(e);
            }
            finally
            {
                m_Init = false;
            }
        }

        /// <summary>
        /// Fields are checked in a fixed order and the first difference returns true. A null
        /// argument or any exception gives false. Number fields are compared as text against the
        /// data object's formatted strings, so "10" and "10.0" count as different values.
        /// </summary>
        public override bool IsModified(TriPlusIIMethodData dataInfo)
        {
            try
            {
                if (null == dataInfo)
                {
                    return false;
                }

                if (0 != String.Compare(comboBoxSynchroType.Text, EnumToStringUtility.EnumToString(dataInfo.SynchroType), StringComparison.CurrentCulture))
                {
                    return true;
                }

                if (0 != String.Compare(comboBoxSolventVolume.Text, dataInfo.SolventVolumeString))
                {
                    return true;
                }

                if (0 != String.Compare(comboBoxAirGapVolume.Text, dataInfo.AirGapVolumeString))
                {
                    return true;
                }

                if (0 != String.Compare(comboBoxInternalStandardVolume.Text, dataInfo.InternalStandardVolumeString))
                {
                    return true;
                }

                if (0 != String.Compare(comboBoxIntStdAirGapVolume.Text, dataInfo.IntStdAirGapVolumeString))
                {
                    return true;
                }

                // Tray type is compared by index, which relies on the same enum-to-index mapping
                // as GetData and SetData.
                if (comboBoxTrayType.SelectedIndex != (int)dataInfo.TrayType)
                {
                    return true;
                }
              
                if (0 != String.Compare(comboBoxWashPosition.Text, EnumToStringUtility.EnumToString(dataInfo.IntStdSolventPosition), StringComparison.CurrentCulture))
                {
                    return true;
                }

                if (0 != String.Compare(comboBoxTrayPosition.Text, dataInfo.TrayPosition.ToString(), StringComparison.CurrentCulture))
                {
                    return true;
                }

                if (0 != String.Compare(comboBoxSolventPosition.Text, EnumToStringUtility.EnumToString(dataInfo.SolventPosition), StringComparison.CurrentCulture))
                {
                    return true;
                }

                if (0 != String.Compare(comboBoxSolventFlushDepth.Text, dataInfo.SolventFlushDepthString))
                {
                    return true;
                }

                if (checkBoxBottomSense.Checked != dataInfo.IntStdBottomSense)
                {
                    return true;
                }

                if (0 != String.Compare(comboBoxSamplingDepth.Text, dataInfo.IntStdDepthString))
                {
                    return true;
                }

                if (0 != String.Compare(comboBoxHeightfromBottom.Text, dataInfo.IntStdHeightfromBottomString))
                {
                    return true;
                }
            }
            catch (Exception e)
            {
                LogUtility.LogError(e);
            }

            return false;
        }

        /// <summary>
        /// Fills the value lists from the data object and rebuilds tableLayoutPanel2 for its
        /// injection mode. The result depends on the argument's InjectionMode, rack count and
        /// maximum syringe volume.
        /// </summary>
        public override void SetupUI(TriPlusIIMethodData dataInfo)
        {
            try
            {
                if (null == dataInfo)
                {
                    return;
                }

                List<string> listContent;

                // Tray positions run from 1 up to the number of rack modules. With no modules the
                // count is 0, so the list likely comes out empty.
                listContent = NumberGeneratorUtility.IntNumbers(1, dataInfo.MethodObjects.Rack_Module.Count, 1);
                comboBoxTrayPosition.Items.Clear();
                AddItemsToComboBox(ref comboBoxTrayPosition, listContent);

                // One volume list, derived from the maximum syringe volume, feeds all four volume
                // combos, so each of them offers the same choices.
                listContent = NumberGeneratorUtility.VolumeNumbers(dataInfo.MaxSyringeVolume());
                comboBoxSolventVolume.Items.Clear();
                AddItemsToComboBox(ref comboBoxSolventVolume, listContent);
                SetSelectedIndex(ref comboBoxSolventVolume, dataInfo.SolventVolumeString);
                comboBoxAirGapVolume.Items.Clear();
                AddItemsToComboBox(ref comboBoxAirGapVolume, listContent);
                SetSelectedIndex(ref comboBoxAirGapVolume, dataInfo.AirGapVolumeString);
                comboBoxInternalStandardVolume.Items.Clear();
                AddItemsToComboBox(ref comboBoxInternalStandardVolume, listContent);
                SetSelectedIndex(ref comboBoxInternalStandardVolume, dataInfo.InternalStandardVolumeString);
                comboBoxIntStdAirGapVolume.Items.Clear();
                AddItemsToComboBox(ref comboBoxIntStdAirGapVolume, listContent);
                SetSelectedIndex(ref comboBoxIntStdAirGapVolume, dataInfo.IntStdAirGapVolumeString);

                // The flush depth list is built from the arguments 10, 73 and step 1 in the
                // big-number format; SolventFlushDepthString must use the same format to find and
                // select its item.
                listContent = NumberGeneratorUtility.DoubleNumbers(10, 73, 1, NumberGeneratorUtility.BigNumberFormat);
                comboBoxSolventFlushDepth.Items.Clear();
                AddItemsToComboBox(ref comboBoxSolventFlushDepth, listContent);
                SetSelectedIndex(ref comboBoxSolventFlushDepth, dataInfo.SolventFlushDepthString);

                // Re-arrange the UI
                if (tableLayoutPanel2.Controls.IndexOf(this.groupBoxSolventFlush) >= 0)
                {
                    tableLayoutPanel2.Controls.Remove(this.groupBoxSolventFlush);
                }

                if (tableLayoutPanel2.Controls.IndexOf(this.groupBoxInternalStandard) >= 0)
                {
                    tableLayoutPanel2.Controls.Remove(this.groupBoxInternalStandard);
                }

                if (tableLayoutPanel2.Controls.IndexOf(this.tableLayoutPanel3) >= 0)
                {
                    tableLayoutPanel2.Controls.Remove(this.tableLayoutPanel3);
                }

                // Row 0 keeps the GC synchro group at 56 pixels. At most one optional block is
                // then added at row 1, and a 100 percent row takes the remaining space.
                tableLayoutPanel2.RowStyles.Clear();
                tableLayoutPanel2.RowStyles.Add(new RowStyle(SizeType.Absolute, 56));

                this.groupBoxSolventFlush.Visible = false;
                // In these four modes the rows become 56, 184 and 100 percent, with the solvent
                // flush group in row 1.
                if (dataInfo.InjectionMode == "InjectionMode_Solvent_Flush_Double" ||
                    dataInfo.InjectionMode == "InjectionMode_Solvent_Flush_Post" ||
                    dataInfo.InjectionMode == "InjectionMode_Needle_Solvent_Wash" ||
                    dataInfo.InjectionMode == "InjectionMode_Enrichment_Needle_Solvent_Wash")
                {
                    this.groupBoxSolventFlush.Visible = true;
                    tableLayoutPanel2.Controls.Add(this.groupBoxSolventFlush, 0, 1);
                    tableLayoutPanel2.RowStyles.Add(new RowStyle(SizeType.Absolute, 184));
                }
            
                this.groupBoxInternalStandard.Visible = false;
                this.groupBoxInternalStandardDpethInVial.Visible = false;
                // In the two internal standard modes the rows become 56, 134 and 100 percent, with
                // tableLayoutPanel3, which holds both internal standard groups, in row 1. In any
                // other mode only the synchro row and the filler row remain.
                if (dataInfo.InjectionMode == "InjectionMode_Internal_Standard_Double" ||
                    dataInfo.InjectionMode == "InjectionMode_Internal_Standard_Post")
                {
                    this.groupBoxInternalStandard.Visible = true;
                    this.groupBoxInternalStandardDpethInVial.Visible = true;
                    tableLayoutPanel2.Controls.Add(this.tableLayoutPanel3, 0, 1);
                    tableLayoutPanel2.RowStyles.Add(new RowStyle(SizeType.Absolute, 134));
                }
                tableLayoutPanel2.RowStyles.Add(new RowStyle(SizeType.Percent, 100));
                // This must run last, because it rebuilds the lists that depend on the current
                // data and then selects the stored values in them.
                SetupUIOnDataChanged();
            }
            catch (Exception e)
            {
                LogUtility.LogError(e);
            }
        }
        #endregion

        #region private/protected member functions
        /// <summary>
        /// Rebuilds the lists that depend on the current values in m_dataInfo and toggles the
        /// controls that depend on them. Each list is cleared before it is refilled, and its stored
        /// value is selected again afterwards.
        /// </summary>
        protected override void SetupUIOnDataChanged()
        {
            if (null == m_dataInfo)
            {
                return;
            }

            this.comboBoxSynchroType.Items.Clear();
            // When the first injector, or the second on a double injection, has an injection speed of
            // -1, only the Standard and Delayed start modes are offered.
            if (m_dataInfo.FirstInjectorData.InjectionSpeed == -1 ||
                (m_dataInfo.InjectorType == eInjectionType.Double && m_dataInfo.SecondInjectorData.InjectionSpeed == -1))
            {
                // In this case Anticipated and None are not offered at all.
                this.comboBoxSynchroType.Items.Add(EnumToStringUtility.EnumToString(eGCSyncMode.Standard));
                this.comboBoxSynchroType.Items.Add(EnumToStringUtility.EnumToString(eGCSyncMode.Delayed));
            }
            else
            {
                this.comboBoxSynchroType.Items.Add(EnumToStringUtility.EnumToString(eGCSyncMode.Anticipated));
                this.comboBoxSynchroType.Items.Add(EnumToStringUtility.EnumToString(eGCSyncMode.Standard));
                this.comboBoxSynchroType.Items.Add(EnumToStringUtility.EnumToString(eGCSyncMode.None));
                this.comboBoxSynchroType.Items.Add(EnumToStringUtility.EnumToString(eGCSyncMode.Delayed));
            }

            this.SetSelectedIndex(ref this.comboBoxSynchroType, EnumToStringUtility.EnumToString(m_dataInfo.SynchroType));

            // Only the Tray type shows the numeric tray position; Standard and Large_Volume show
            // the lettered wash position in the same spot instead.
            if (m_dataInfo.TrayType == eTrayType.Tray)
            {
                this.comboBoxTrayPosition.Visible = true;
                this.comboBoxWashPosition.Visible = false;
            }
            else
            {
                this.comboBoxTrayPosition.Visible = false;
                this.comboBoxWashPosition.Visible = true;
            }

            // The large volume wash station offers positions A and B only; any other station offers
            // A to D.
            if (m_dataInfo.SolventStation == eWashStationType.Large_Volume)
            {
                this.comboBoxSolventPosition.Items.Clear();
                this.comboBoxSolventPosition.Items.Add(EnumToStringUtility.EnumToString(eSolventSeqNumber.A));
                this.comboBoxSolventPosition.Items.Add(EnumToStringUtility.EnumToString(eSolventSeqNumber.B));
            }
            else
            {
                this.comboBoxSolventPosition.Items.Clear();
                this.comboBoxSolventPosition.Items.Add(EnumToStringUtility.EnumToString(eSolventSeqNumber.A));
                this.comboBoxSolventPosition.Items.Add(EnumToStringUtility.EnumToString(eSolventSeqNumber.B));
                this.comboBoxSolventPosition.Items.Add(EnumToStringUtility.EnumToString(eSolventSeqNumber.C));
                this.comboBoxSolventPosition.Items.Add(EnumToStringUtility.EnumToString(eSolventSeqNumber.D));
            }

            this.SetSelectedIndex(ref this.comboBoxSolventPosition, EnumToStringUtility.EnumToString(m_dataInfo.SolventPosition));

            // A large volume tray offers positions A and B only; other tray types offer A to D.
            if (m_dataInfo.TrayType == eTrayType.Large_Volume)
            {
                this.comboBoxWashPosition.Items.Clear();
                this.comboBoxWashPosition.Items.Add(EnumToStringUtility.EnumToString(eSolventSeqNumber.A));
                this.comboBoxWashPosition.Items.Add(EnumToStringUtility.EnumToString(eSolventSeqNumber.B));
            }
            else
            {
                this.comboBoxWashPosition.Items.Clear();
                this.comboBoxWashPosition.Items.Add(EnumToStringUtility.EnumToString(eSolventSeqNumber.A));
                this.comboBoxWashPosition.Items.Add(EnumToStringUtility.EnumToString(eSolventSeqNumber.B));
                this.comboBoxWashPosition.Items.Add(EnumToStringUtility.EnumToString(eSolventSeqNumber.C));
                this.comboBoxWashPosition.Items.Add(EnumToStringUtility.EnumToString(eSolventSeqNumber.D));
            }

            this.SetSelectedIndex(ref this.comboBoxWashPosition, EnumToStringUtility.EnumToString(m_dataInfo.IntStdSolventPosition));

            // With TriPlusType 0, bottom sense picks one input: checked enables height from bottom
            // and disables sampling depth, unchecked does the reverse.
            checkBoxBottomSense.Enabled = true;
            if (0 == m_dataInfo.Configuration.TriPlusType)
            {
                if (m_dataInfo.IntStdBottomSense)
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
                // For any other TriPlusType the bottom sense option and the height input are
                // hidden, and the flag in m_dataInfo itself is forced to false.
                checkBoxBottomSense.Visible = false;
                this.comboBoxHeightfromBottom.Visible = false;
                this.labelHeightfromBottom.Visible = false;
                this.comboBoxSamplingDepth.Enabled = true;
                this.comboBoxSamplingDepth.Visible = true;
                m_dataInfo.IntStdBottomSense = false;
            }
        }

        /// <summary>
        /// Fills the lists that do not depend on method data; the constructor calls it once.
        /// </summary>
        private void Init()
        {
            // The item order Tray, Standard, Large_Volume must match the enum values, because the
            // tray type is moved to and from the data by index.
            this.comboBoxTrayType.Items.Clear();
            this.comboBoxTrayType.Items.Add(EnumToStringUtility.EnumToString(eTrayType.Tray));
            this.comboBoxTrayType.Items.Add(EnumToStringUtility.EnumToString(eTrayType.Standard));
            this.comboBoxTrayType.Items.Add(EnumToStringUtility.EnumToString(eTrayType.Large_Volume));

            this.comboBoxSolventStation.Items.Clear();
            this.comboBoxSolventStation.Items.Add(EnumToStringUtility.EnumToString(eWashStationType.Standard));
            this.comboBoxSolventStation.Items.Add(EnumToStringUtility.EnumToString(eWashStationType.Large_Volume));

            List<string> listContent;

            // The sampling depth list is built from the arguments 10, 32 and step 0.1; the height
            // list below differs only in starting at 0.
            listContent = NumberGeneratorUtility.DoubleNumbers(10, 32, 0.1, NumberGeneratorUtility.DoubleFormat);
            this.comboBoxSamplingDepth.Items.Clear();
            AddItemsToComboBox(ref this.comboBoxSamplingDepth, listContent);

            listContent = NumberGeneratorUtility.DoubleNumbers(0, 32, 0.1, NumberGeneratorUtility.DoubleFormat);
            this.comboBoxHeightfromBottom.Items.Clear();
            AddItemsToComboBox(ref this.comboBoxHeightfromBottom, listContent);
        }
        #endregion

        #region event handlers
        /// <summary>
        /// Changing the tray type decides which position combo is shown and which wash positions
        /// are offered.
        /// </summary>
        private void comboBoxTrayType_SelectedIndexChanged(object sender, EventArgs e)
        {
            UpdateData();
        }

        /// <summary>
        /// Changing the solvent station decides whether the solvent position list offers two or
        /// four positions.
        /// </summary>
        private void comboBoxSolventStation_SelectedIndexChanged(object sender, EventArgs e)
        {
            UpdateData();
        }
        #endregion

        /// <summary>
        /// Toggling bottom sense decides which of the depth and height inputs are enabled.
        /// </summary>
        private void checkBoxBottomSense_CheckedChanged(object sender, EventArgs e)
        {
            UpdateData();
        }

        /// <summary>
        /// Acts only when the control becomes visible, not when it is hidden, and passes its whole
        /// child control collection to UnselectText.
        /// </summary>
        void SyncCtrl_VisibleChanged(object sender, EventArgs e)
        {
            if (Visible)
            {
                UnselectText(Controls);
            }
        }
    }
}
