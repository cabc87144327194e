/*
 * Editor panel for a method's post-injection wash settings: syringe, wash station, solvent count,
 * solvent sequence A to D, cycles, solvent volume and dry time. SetData stores the method object
 * in m_dataInfo and calls SetupUI, which fills and selects the lists and then calls
 * SetupUIOnDataChanged to pick the liquid or headspace layout and rebuild the solvent lists for
 * the station type. GetData writes the current selections back into a caller's
 * TriPlusIIMethodData, and IsModified compares the controls against one field by field. Changing
 * the syringe, station or solvent count calls the base UpdateData. Exceptions in these paths are
 * logged and not rethrown.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;

using Brimerel.TriPlusII.DataObjects;
using Brimerel.TriPlusII.Utilities;

namespace Brimerel.TriPlusII.Controls
{
    public class WashesOfflineCtrl : MethodBaseCtrl
    {
        public WashesOfflineCtrl()
            : base()
        {
            try
            {
                InitializeComponent();

                // The liquid volume box is laid exactly over the HS volume box, so the two share
                // one spot and SetupUIOnDataChanged shows only one of them; this must run after
                // InitializeComponent has created both.
                this.comboBoxInjectionSolventVolume.Location = this.comboBoxHSInjectionSolventVolume.Location;
                this.comboBoxInjectionSolventVolume.Size = this.comboBoxHSInjectionSolventVolume.Size;

                // AutoScrollMinSize is fixed to the designed size, so a smaller host scrolls the
                // panel instead of squeezing the layout.
                this.tableLayoutPanel1.AutoScroll = true;
                this.tableLayoutPanel1.AutoScrollMinSize = this.tableLayoutPanel1.Size;

                // Init replaces the designer's resource item lists for solvent count, cycles and
                // dry time with generated ones.
                Init();
            }
            catch(Exception exception)
            {
                LogUtility.LogError(exception);
            }
        }

        #region Interface methods
        /// <summary>
        /// Assignments run in order, so a parse error in one field (for example free text typed
        /// into an auto-complete box) stops there; fields before it keep their new values, and the
        /// exception is only logged.
        /// </summary>
        public override void GetData(ref TriPlusIIMethodData dataInfo)
        {
            try
            {
                // The selected entry's Tag is cast to the module object itself, not to its ID.
                dataInfo.MethodObjects.Syringe_Module = (SyringeModule)comboBoxSyringID.SelectedItem.Tag;
                // The list index becomes the enum value directly, which relies on Init adding
                // Single then Multiple in the enum's numeric order.
                dataInfo.NumberOfSolvents = (eSolventNumber)comboBoxNumberOfSolvents.SelectedIndex;
                dataInfo.MethodObjects.PreWashStation_Module = (WashStationModule)comboBoxWashStationID.SelectedItem.Tag;

                dataInfo.PostWashData.NumberOfCycles = int.Parse(comboBoxInjectionCycles.Text);
                // Same index-to-enum mapping for each solvent box, relying on the None, A, B, C, D
                // order used by SetupInjectionSolvent.
                dataInfo.PostWashData.InjectionSolventA = (eSolventSeqNumber)comboBoxInjectionSolventA.SelectedIndex;
                dataInfo.PostWashData.InjectionSolventB = (eSolventSeqNumber)comboBoxInjectionSolventB.SelectedIndex;
                dataInfo.PostWashData.InjectionSolventC = (eSolventSeqNumber)comboBoxInjectionSolventC.SelectedIndex;
                dataInfo.PostWashData.InjectionSolventD = (eSolventSeqNumber)comboBoxInjectionSolventD.SelectedIndex;
                // Both volume boxes are parsed even though only one is visible, so the hidden
                // box's text must also be a valid number.
                dataInfo.PostWashData.HSSolventsWashVolume = Double.Parse(comboBoxHSInjectionSolventVolume.Text);
                dataInfo.PostWashData.HSDryTime = Double.Parse(cboDryTime.Text);
                dataInfo.PostWashData.SolventsWashVolume = Double.Parse(comboBoxInjectionSolventVolume.Text);
            }
            catch(Exception exception)
            {
                LogUtility.LogError(exception);
            }
        }

        /// <summary>
        /// m_Init stays true while SetupUI changes selections and is cleared in finally even if
        /// setup throws. A null dataInfo leaves m_dataInfo as it was.
        /// </summary>
        public override void SetData(TriPlusIIMethodData dataInfo)
        {
            try
            {
                if(null != dataInfo)
                {
                    m_Init = true;
                    m_dataInfo = dataInfo;

                    SetupUI(dataInfo);
                }
            }
            catch(Exception exception)
            {
                LogUtility.LogError(exception);
            }
            finally
            {
                m_Init = false;
            }
        }

        /// <summary>
        /// No checks are made here: the result is always true and errMsg is never changed.
        /// </summary>
        public override bool ValidateData(bool isOverride, ref string errMsg)
        {
            bool result = true;

            return result;
        }

        /// <summary>
        /// Returns true at the first control that differs from dataInfo. It returns false when
        /// dataInfo is null, when everything matches, or when any comparison throws, since the
        /// exception is logged and the method falls through.
        /// </summary>
        public override bool IsModified(TriPlusIIMethodData dataInfo)
        {
            try
            {
                if(null == dataInfo)
                {
                    return false;
                }

                // Modules are compared by the entry's display text against ModuleID(), not by
                // object identity.
                if(String.Compare(comboBoxSyringID.SelectedItem.Text, dataInfo.MethodObjects.Syringe_Module.ModuleID()) != 0)
                {
                    return true;
                }

                if(comboBoxNumberOfSolvents.SelectedIndex != (int)dataInfo.NumberOfSolvents)
                {
                    return true;
                }

                if(String.Compare(comboBoxWashStationID.SelectedItem.Text, dataInfo.MethodObjects.PreWashStation_Module.ModuleID()) != 0)
                {
                    return true;
                }

                if(comboBoxInjectionSolventA.SelectedIndex != (int)dataInfo.PostWashData.InjectionSolventA)
                {
                    return true;
                }

                if(comboBoxInjectionSolventB.SelectedIndex != (int)dataInfo.PostWashData.InjectionSolventB)
                {
                    return true;
                }

                if(comboBoxInjectionSolventC.SelectedIndex != (int)dataInfo.PostWashData.InjectionSolventC)
                {
                    return true;
                }

                if(comboBoxInjectionSolventD.SelectedIndex != (int)dataInfo.PostWashData.InjectionSolventD)
                {
                    return true;
                }

                // Volumes and cycles are compared as text, so a value with different formatting
                // counts as changed; for example, "05" against a stored 5 for cycles.
                if(String.Compare(comboBoxHSInjectionSolventVolume.Text, dataInfo.HSPostSolventsWashVolumeString) != 0)
                {
                    return true;
                }

                if(String.Compare(comboBoxInjectionCycles.Text, dataInfo.PostWashData.NumberOfCycles.ToString()) != 0)
                {
                    return true;
                }

                // Dry time alone is compared as a number: text "5.0" parses to 5, equals a stored
                // 5, and is not a change.
                if(Double.Parse(cboDryTime.Text) != dataInfo.PostWashData.HSDryTime)
                {
                    return true;
                }

                if(String.Compare(comboBoxInjectionSolventVolume.Text, dataInfo.PostSolventsWashVolumeString) != 0)
                {
                    return true;
                }
            }
            catch(Exception exception)
            {
                LogUtility.LogError(exception);
            }

            return false;
        }

        /// <summary>
        /// SetupUI fills the lists from the dataInfo parameter, but SetupUIOnSyringVolume and
        /// SetupUIOnDataChanged read m_dataInfo, so SetData must assign m_dataInfo before calling
        /// this.
        /// </summary>
        public override void SetupUI(TriPlusIIMethodData dataInfo)
        {
            try
            {
                if(null == dataInfo)
                {
                    return;
                }

                // The list is built from the method data, then the entry matching the method's
                // syringe module ID is selected.
                MethodConfigurationUtility.SetupComboboxSyringe(ref this.comboBoxSyringID, new SyringeModule(), dataInfo.MethodObjects.Syringe_Module, dataInfo);
                SetSelectedIndex2(ref this.comboBoxSyringID, dataInfo.MethodObjects.Syringe_Module.ModuleID());

                // The station list is taken from the instrument's wash stations, and the method's
                // pre-wash station is selected by its ID.
                MethodConfigurationUtility.SetupCombobox(ref this.comboBoxWashStationID, new WashStationModule(), dataInfo.MethodObjects.PreWashStation_Module, dataInfo.InstrumentObjects.WashStations.ToArray());
                SetSelectedIndex2(ref this.comboBoxWashStationID, dataInfo.MethodObjects.PreWashStation_Module.ModuleID());

                // Setting SelectedIndex raises SelectedIndexChanged when the index changes, so the
                // handlers below can run during setup.
                this.comboBoxNumberOfSolvents.SelectedIndex = (int)dataInfo.NumberOfSolvents;
                SetSelectedIndex(ref this.comboBoxInjectionCycles, dataInfo.PostWashData.NumberOfCycles.ToString());
                SetSelectedIndex(ref this.cboDryTime, dataInfo.PostWashData.HSDryTime.ToString());
                // The volume lists read FirstInjectorData volumes as they stand now;
                // SetupUIOnDataChanged, which runs next, is where those volumes are copied from
                // the syringe module.
                SetupUIOnSyringVolume();

                SetupUIOnDataChanged();
            }
            catch(Exception exception)
            {
                LogUtility.LogError(exception);
            }
        }

        /// <summary>
        /// The mode defaults to liquids, so a syringe type that is neither Liquid nor Gas gets the
        /// liquid layout and leaves both injector volumes unchanged.
        /// </summary>
        protected override void SetupUIOnDataChanged()
        {
            if(null == this.m_dataInfo)
            {
                return;
            }

            // syringe
            eWorkingMode eMode = eWorkingMode.GC_Liquids;
            if(this.m_dataInfo.MethodObjects.Syringe_Module.Type == eSyringeType.Liquid)
            {
                this.m_dataInfo.FirstInjectorData.SyringeVolume = this.m_dataInfo.MethodObjects.Syringe_Module.Volume;
                eMode = eWorkingMode.GC_Liquids;
            }
            else if(this.m_dataInfo.MethodObjects.Syringe_Module.Type == eSyringeType.Gas)
            {
                // The module volume is scaled by 1/1000 for the mL list; for example, 2500 becomes
                // 2.5, which is the top of the HS volume list built in SetupUIOnSyringVolume.
                this.m_dataInfo.FirstInjectorData.HSSyringeVolume = this.m_dataInfo.MethodObjects.Syringe_Module.Volume / 1000d;
                eMode = eWorkingMode.GC_HeadSpace;
            }
            // Headspace shows the HS volume box and the dry-time controls. Liquids shows the
            // liquid volume box and hides dry time. Because both volume boxes share a location,
            // exactly one must be visible.
            if(eMode == eWorkingMode.GC_HeadSpace)
            {
                this.lableSolventVolume.Text = ResourceUtility.GetString("Method_Parameter_SolventVolume") + " (mL):";
                this.comboBoxHSInjectionSolventVolume.Visible = true;
                this.comboBoxInjectionSolventVolume.Visible = false;
                cboDryTime.Visible = true;
                lableDryTime.Visible = true;
            }
            else if(eMode == eWorkingMode.GC_Liquids)
            {
                this.lableSolventVolume.Text = ResourceUtility.GetString("Method_Parameter_SolventVolume") + " (µL):";
                this.comboBoxHSInjectionSolventVolume.Visible = false;
                cboDryTime.Visible = false;
                lableDryTime.Visible = false;
                this.comboBoxInjectionSolventVolume.Visible = true;

            }

            // wash station
            eWashStationType eWashStationType = eWashStationType.Standard;
            // Any station type not listed is treated as Standard, the only type offered four
            // solvent positions.
            if(this.m_dataInfo.MethodObjects.PreWashStation_Module.Type == eModuleWashStationType.Large_Volume)
            {
                eWashStationType = eWashStationType.Large_Volume;
            }
            else if(this.m_dataInfo.MethodObjects.PreWashStation_Module.Type == eModuleWashStationType.None)
            {
                eWashStationType = eWashStationType.Fast_Wash;
            }
            // Each solvent box is rebuilt on every call, and its selection is reset from the
            // stored value in m_dataInfo rather than kept from the current UI choice.
            this.SetupInjectionSolvent(ref this.comboBoxInjectionSolventA, eWashStationType, this.m_dataInfo.PostWashData.InjectionSolventA);
            this.SetupInjectionSolvent(ref this.comboBoxInjectionSolventB, eWashStationType, this.m_dataInfo.PostWashData.InjectionSolventB);
            this.SetupInjectionSolvent(ref this.comboBoxInjectionSolventC, eWashStationType, this.m_dataInfo.PostWashData.InjectionSolventC);
            this.SetupInjectionSolvent(ref this.comboBoxInjectionSolventD, eWashStationType, this.m_dataInfo.PostWashData.InjectionSolventD);

            // number of solvents
            if(this.m_dataInfo.NumberOfSolvents == eSolventNumber.Single)
            {
                // With a single solvent, B to D are disabled but keep their selections, and
                // GetData still reads them.
                this.comboBoxInjectionSolventB.Enabled = false;
                this.comboBoxInjectionSolventC.Enabled = false;
                this.comboBoxInjectionSolventD.Enabled = false;
            }
            else
            {
                this.comboBoxInjectionSolventB.Enabled = true;
                this.comboBoxInjectionSolventC.Enabled = true;
                this.comboBoxInjectionSolventD.Enabled = true;
            }
        }
        #endregion

        /// <summary>
        /// Builds the fixed lists once. The range arguments are 0 to 15 in steps of 1 for cycles
        /// and 1 to 60 in steps of 1 for dry time.
        /// </summary>
        private void Init()
        {
            //number of solvents
            this.comboBoxNumberOfSolvents.Items.Clear();
            this.comboBoxNumberOfSolvents.Items.Add(EnumToStringUtility.EnumToString(eSolventNumber.Single));
            this.comboBoxNumberOfSolvents.Items.Add(EnumToStringUtility.EnumToString(eSolventNumber.Multiple));

            // injection cycles
            List<string> list = NumberGeneratorUtility.IntNumbers(0, 15, 1);
            this.comboBoxInjectionCycles.Items.Clear();
            AddItemsToComboBox(ref this.comboBoxInjectionCycles, list);
            list = NumberGeneratorUtility.IntNumbers(1, 60, 1);
            this.cboDryTime.Items.Clear();
            AddItemsToComboBox(ref this.cboDryTime, list);
        }

        /// <summary>
        /// Rebuilds the list for the station type, then reselects the stored value by its display
        /// text. Positions three and four exist only for a Standard station.
        /// </summary>
        private void SetupInjectionSolvent(ref ComboBox comboBox, eWashStationType eWashStationType, eSolventSeqNumber eSolventSeqNumber)
        {
            if(eWashStationType == eWashStationType.Standard)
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

            // The entry is found by display text. A stored C or D has no matching entry in the
            // three-item list used for non-Standard stations.
            SetSelectedIndex(ref comboBox, EnumToStringUtility.EnumToString(eSolventSeqNumber));
        }

        /// <summary>
        /// Both volume lists are rebuilt whatever the current mode, each from its own injector
        /// volume, and the stored value string is reselected in each.
        /// </summary>
        private void SetupUIOnSyringVolume()
        {
            TriPlusIIGenericData firstInjectorData = this.m_dataInfo.FirstInjectorData;

            // headspace
            List<string> list = NumberGeneratorUtility.DoubleNumbers(0, firstInjectorData.HSSyringeVolume, 0.1d, NumberGeneratorUtility.DoubleFormat);
            this.comboBoxHSInjectionSolventVolume.Items.Clear();
            AddItemsToComboBox(ref this.comboBoxHSInjectionSolventVolume, list);
            SetSelectedIndex(ref this.comboBoxHSInjectionSolventVolume, this.m_dataInfo.HSPostSolventsWashVolumeString);

            // liquid
            list = NumberGeneratorUtility.VolumeNumbers(firstInjectorData.MaxSyringeVolume());
            this.comboBoxInjectionSolventVolume.Items.Clear();
            AddItemsToComboBox(ref this.comboBoxInjectionSolventVolume, list);
            SetSelectedIndex(ref this.comboBoxInjectionSolventVolume, this.m_dataInfo.PostSolventsWashVolumeString);
        }

        #region UI Event Handler
        private void comboBoxNumberOfSolvents_SelectedIndexChanged(object sender, EventArgs e)
        {
            this.UpdateData();
        }
        /// <summary>
        /// Volume ranges depend on the syringe, so the lists are rebuilt after UpdateData runs.
        /// </summary>
        private void comboBoxSyringID_SelectedIndexChanged(object sender, EventArgs e)
        {
            this.UpdateData();
            this.SetupUIOnSyringVolume();
        }
        private void comboBoxWashStationID_SelectedIndexChanged(object sender, EventArgs e)
        {
            this.UpdateData();
        }
        #endregion

        #region Windows Form Designer generated code

        private System.ComponentModel.IContainer components;

        /// <summary>
        /// Disposes the designer component container, when there is one, before the base control.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if(disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// The designer loads initial item lists from resources. Init replaces the solvent-count,
        /// cycles and dry-time lists, and SetupUI and SetupUIOnDataChanged replace the volume and
        /// solvent lists.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(WashesOfflineCtrl));
            this.tableLayoutPanel1 = new System.Windows.Forms.TableLayoutPanel();
            this.tableLayoutPanel2 = new System.Windows.Forms.TableLayoutPanel();
            this._FrameHS_9 = new System.Windows.Forms.GroupBox();
            this.comboBoxInjectionSolventVolume = new Brimerel.TriPlusII.Controls.AutoCompleteComboBox();
            this.comboBoxSyringID = new Brimerel.GCMS.Controls.ColoredComboBox();
            this.label1 = new System.Windows.Forms.Label();
            this.comboBoxWashStationID = new Brimerel.GCMS.Controls.ColoredComboBox();
            this.label3 = new System.Windows.Forms.Label();
            this.cboDryTime = new Brimerel.TriPlusII.Controls.AutoCompleteComboBox();
            this.comboBoxInjectionCycles = new Brimerel.TriPlusII.Controls.AutoCompleteComboBox();
            this.comboBoxInjectionSolventA = new System.Windows.Forms.ComboBox();
            this.comboBoxInjectionSolventB = new System.Windows.Forms.ComboBox();
            this.comboBoxInjectionSolventC = new System.Windows.Forms.ComboBox();
            this.comboBoxInjectionSolventD = new System.Windows.Forms.ComboBox();
            this.comboBoxHSInjectionSolventVolume = new Brimerel.TriPlusII.Controls.AutoCompleteComboBox();
            this.comboBoxNumberOfSolvents = new System.Windows.Forms.ComboBox();
            this.lableDryTime = new System.Windows.Forms.Label();
            this._Label_22 = new System.Windows.Forms.Label();
            this._Label_23 = new System.Windows.Forms.Label();
            this.lableSolventVolume = new System.Windows.Forms.Label();
            this._lbl_Title_39 = new System.Windows.Forms.Label();
            this.tableLayoutPanel1.SuspendLayout();
            this.tableLayoutPanel2.SuspendLayout();
            this._FrameHS_9.SuspendLayout();
            this.SuspendLayout();
            // 
            // tableLayoutPanel1
            // 
            resources.ApplyResources(this.tableLayoutPanel1, "tableLayoutPanel1");
            this.tableLayoutPanel1.Controls.Add(this.tableLayoutPanel2, 0, 0);
            this.tableLayoutPanel1.Name = "tableLayoutPanel1";
            // 
            // tableLayoutPanel2
            // 
            resources.ApplyResources(this.tableLayoutPanel2, "tableLayoutPanel2");
            this.tableLayoutPanel2.Controls.Add(this._FrameHS_9, 0, 0);
            this.tableLayoutPanel2.Name = "tableLayoutPanel2";
            // 
            // _FrameHS_9
            // 
            this._FrameHS_9.BackColor = System.Drawing.SystemColors.Control;
            this._FrameHS_9.Controls.Add(this.comboBoxInjectionSolventVolume);
            this._FrameHS_9.Controls.Add(this.comboBoxSyringID);
            this._FrameHS_9.Controls.Add(this.label1);
            this._FrameHS_9.Controls.Add(this.comboBoxWashStationID);
            this._FrameHS_9.Controls.Add(this.label3);
            this._FrameHS_9.Controls.Add(this.cboDryTime);
            this._FrameHS_9.Controls.Add(this.comboBoxInjectionCycles);
            this._FrameHS_9.Controls.Add(this.comboBoxInjectionSolventA);
            this._FrameHS_9.Controls.Add(this.comboBoxInjectionSolventB);
            this._FrameHS_9.Controls.Add(this.comboBoxInjectionSolventC);
            this._FrameHS_9.Controls.Add(this.comboBoxInjectionSolventD);
            this._FrameHS_9.Controls.Add(this.comboBoxHSInjectionSolventVolume);
            this._FrameHS_9.Controls.Add(this.comboBoxNumberOfSolvents);
            this._FrameHS_9.Controls.Add(this.lableDryTime);
            this._FrameHS_9.Controls.Add(this._Label_22);
            this._FrameHS_9.Controls.Add(this._Label_23);
            this._FrameHS_9.Controls.Add(this.lableSolventVolume);
            this._FrameHS_9.Controls.Add(this._lbl_Title_39);
            resources.ApplyResources(this._FrameHS_9, "_FrameHS_9");
            this._FrameHS_9.ForeColor = System.Drawing.Color.Black;
            this._FrameHS_9.Name = "_FrameHS_9";
            this._FrameHS_9.TabStop = false;
            // 
            // comboBoxInjectionSolventVolume
            // 
            this.comboBoxInjectionSolventVolume.BackColor = System.Drawing.SystemColors.Window;
            this.comboBoxInjectionSolventVolume.Cursor = System.Windows.Forms.Cursors.Default;
            resources.ApplyResources(this.comboBoxInjectionSolventVolume, "comboBoxInjectionSolventVolume");
            this.comboBoxInjectionSolventVolume.ForeColor = System.Drawing.SystemColors.WindowText;
            this.comboBoxInjectionSolventVolume.Items.AddRange(new object[] {
            resources.GetString("comboBoxInjectionSolventVolume.Items"),
            resources.GetString("comboBoxInjectionSolventVolume.Items1"),
            resources.GetString("comboBoxInjectionSolventVolume.Items2"),
            resources.GetString("comboBoxInjectionSolventVolume.Items3"),
            resources.GetString("comboBoxInjectionSolventVolume.Items4"),
            resources.GetString("comboBoxInjectionSolventVolume.Items5"),
            resources.GetString("comboBoxInjectionSolventVolume.Items6"),
            resources.GetString("comboBoxInjectionSolventVolume.Items7"),
            resources.GetString("comboBoxInjectionSolventVolume.Items8"),
            resources.GetString("comboBoxInjectionSolventVolume.Items9"),
            resources.GetString("comboBoxInjectionSolventVolume.Items10"),
            resources.GetString("comboBoxInjectionSolventVolume.Items11"),
            resources.GetString("comboBoxInjectionSolventVolume.Items12"),
            resources.GetString("comboBoxInjectionSolventVolume.Items13"),
            resources.GetString("comboBoxInjectionSolventVolume.Items14"),
            resources.GetString("comboBoxInjectionSolventVolume.Items15")});
            this.comboBoxInjectionSolventVolume.Name = "comboBoxInjectionSolventVolume";
            // 
            // comboBoxSyringID
            // 
            this.comboBoxSyringID.HighLightColor = System.Drawing.Color.FromArgb(235, 237, 249);
            this.comboBoxSyringID.InActiveColor = System.Drawing.SystemColors.Control;
            resources.ApplyResources(this.comboBoxSyringID, "comboBoxSyringID");
            this.comboBoxSyringID.Name = "comboBoxSyringID";
            this.comboBoxSyringID.SelectedIndex = -1;
            this.comboBoxSyringID.SelectedIndexChanged += new System.EventHandler(this.comboBoxSyringID_SelectedIndexChanged);
            // 
            // label1
            // 
            resources.ApplyResources(this.label1, "label1");
            this.label1.Name = "label1";
            // 
            // comboBoxWashStationID
            // 
            this.comboBoxWashStationID.HighLightColor = System.Drawing.Color.FromArgb(235, 237, 249);
            this.comboBoxWashStationID.InActiveColor = System.Drawing.SystemColors.Control;
            resources.ApplyResources(this.comboBoxWashStationID, "comboBoxWashStationID");
            this.comboBoxWashStationID.Name = "comboBoxWashStationID";
            this.comboBoxWashStationID.SelectedIndex = -1;
            this.comboBoxWashStationID.SelectedIndexChanged += new System.EventHandler(this.comboBoxWashStationID_SelectedIndexChanged);
            // 
            // label3
            // 
            resources.ApplyResources(this.label3, "label3");
            this.label3.Name = "label3";
            // 
            // cboDryTime
            // 
            this.cboDryTime.BackColor = System.Drawing.SystemColors.Window;
            this.cboDryTime.Cursor = System.Windows.Forms.Cursors.Default;
            resources.ApplyResources(this.cboDryTime, "cboDryTime");
            this.cboDryTime.ForeColor = System.Drawing.SystemColors.WindowText;
            this.cboDryTime.Name = "cboDryTime";
            // 
            // comboBoxInjectionCycles
            // 
            this.comboBoxInjectionCycles.BackColor = System.Drawing.SystemColors.Window;
            this.comboBoxInjectionCycles.Cursor = System.Windows.Forms.Cursors.Default;
            resources.ApplyResources(this.comboBoxInjectionCycles, "comboBoxInjectionCycles");
            this.comboBoxInjectionCycles.ForeColor = System.Drawing.SystemColors.WindowText;
            this.comboBoxInjectionCycles.Items.AddRange(new object[] {
            resources.GetString("comboBoxInjectionCycles.Items"),
            resources.GetString("comboBoxInjectionCycles.Items1"),
            resources.GetString("comboBoxInjectionCycles.Items2"),
            resources.GetString("comboBoxInjectionCycles.Items3"),
            resources.GetString("comboBoxInjectionCycles.Items4"),
            resources.GetString("comboBoxInjectionCycles.Items5"),
            resources.GetString("comboBoxInjectionCycles.Items6"),
            resources.GetString("comboBoxInjectionCycles.Items7"),
            resources.GetString("comboBoxInjectionCycles.Items8"),
            resources.GetString("comboBoxInjectionCycles.Items9"),
            resources.GetString("comboBoxInjectionCycles.Items10"),
            resources.GetString("comboBoxInjectionCycles.Items11"),
            resources.GetString("comboBoxInjectionCycles.Items12"),
            resources.GetString("comboBoxInjectionCycles.Items13"),
            resources.GetString("comboBoxInjectionCycles.Items14"),
            resources.GetString("comboBoxInjectionCycles.Items15")});
            this.comboBoxInjectionCycles.Name = "comboBoxInjectionCycles";
            // 
            // comboBoxInjectionSolventA
            // 
            this.comboBoxInjectionSolventA.BackColor = System.Drawing.SystemColors.Window;
            this.comboBoxInjectionSolventA.Cursor = System.Windows.Forms.Cursors.Default;
            this.comboBoxInjectionSolventA.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            resources.ApplyResources(this.comboBoxInjectionSolventA, "comboBoxInjectionSolventA");
            this.comboBoxInjectionSolventA.ForeColor = System.Drawing.SystemColors.WindowText;
            this.comboBoxInjectionSolventA.Items.AddRange(new object[] {
            resources.GetString("comboBoxInjectionSolventA.Items"),
            resources.GetString("comboBoxInjectionSolventA.Items1"),
            resources.GetString("comboBoxInjectionSolventA.Items2"),
            resources.GetString("comboBoxInjectionSolventA.Items3"),
            resources.GetString("comboBoxInjectionSolventA.Items4")});
            this.comboBoxInjectionSolventA.Name = "comboBoxInjectionSolventA";
            // 
            // comboBoxInjectionSolventB
            // 
            this.comboBoxInjectionSolventB.BackColor = System.Drawing.SystemColors.Window;
            this.comboBoxInjectionSolventB.Cursor = System.Windows.Forms.Cursors.Default;
            this.comboBoxInjectionSolventB.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            resources.ApplyResources(this.comboBoxInjectionSolventB, "comboBoxInjectionSolventB");
            this.comboBoxInjectionSolventB.ForeColor = System.Drawing.SystemColors.WindowText;
            this.comboBoxInjectionSolventB.Items.AddRange(new object[] {
            resources.GetString("comboBoxInjectionSolventB.Items"),
            resources.GetString("comboBoxInjectionSolventB.Items1"),
            resources.GetString("comboBoxInjectionSolventB.Items2"),
            resources.GetString("comboBoxInjectionSolventB.Items3"),
            resources.GetString("comboBoxInjectionSolventB.Items4")});
            this.comboBoxInjectionSolventB.Name = "comboBoxInjectionSolventB";
            // 
            // comboBoxInjectionSolventC
            // 
            this.comboBoxInjectionSolventC.BackColor = System.Drawing.SystemColors.Window;
            this.comboBoxInjectionSolventC.Cursor = System.Windows.Forms.Cursors.Default;
            this.comboBoxInjectionSolventC.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            resources.ApplyResources(this.comboBoxInjectionSolventC, "comboBoxInjectionSolventC");
            this.comboBoxInjectionSolventC.ForeColor = System.Drawing.SystemColors.WindowText;
            this.comboBoxInjectionSolventC.Items.AddRange(new object[] {
            resources.GetString("comboBoxInjectionSolventC.Items"),
            resources.GetString("comboBoxInjectionSolventC.Items1"),
            resources.GetString("comboBoxInjectionSolventC.Items2"),
            resources.GetString("comboBoxInjectionSolventC.Items3"),
            resources.GetString("comboBoxInjectionSolventC.Items4")});
            this.comboBoxInjectionSolventC.Name = "comboBoxInjectionSolventC";
            // 
            // comboBoxInjectionSolventD
            // 
            this.comboBoxInjectionSolventD.BackColor = System.Drawing.SystemColors.Window;
            this.comboBoxInjectionSolventD.Cursor = System.Windows.Forms.Cursors.Default;
            this.comboBoxInjectionSolventD.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            resources.ApplyResources(this.comboBoxInjectionSolventD, "comboBoxInjectionSolventD");
            this.comboBoxInjectionSolventD.ForeColor = System.Drawing.SystemColors.WindowText;
            this.comboBoxInjectionSolventD.Items.AddRange(new object[] {
            resources.GetString("comboBoxInjectionSolventD.Items"),
            resources.GetString("comboBoxInjectionSolventD.Items1"),
            resources.GetString("comboBoxInjectionSolventD.Items2"),
            resources.GetString("comboBoxInjectionSolventD.Items3"),
            resources.GetString("comboBoxInjectionSolventD.Items4")});
            this.comboBoxInjectionSolventD.Name = "comboBoxInjectionSolventD";
            // 
            // comboBoxHSInjectionSolventVolume
            // 
            this.comboBoxHSInjectionSolventVolume.BackColor = System.Drawing.SystemColors.Window;
            this.comboBoxHSInjectionSolventVolume.Cursor = System.Windows.Forms.Cursors.Default;
            resources.ApplyResources(this.comboBoxHSInjectionSolventVolume, "comboBoxHSInjectionSolventVolume");
            this.comboBoxHSInjectionSolventVolume.ForeColor = System.Drawing.SystemColors.WindowText;
            this.comboBoxHSInjectionSolventVolume.Items.AddRange(new object[] {
            resources.GetString("comboBoxHSInjectionSolventVolume.Items"),
            resources.GetString("comboBoxHSInjectionSolventVolume.Items1"),
            resources.GetString("comboBoxHSInjectionSolventVolume.Items2"),
            resources.GetString("comboBoxHSInjectionSolventVolume.Items3"),
            resources.GetString("comboBoxHSInjectionSolventVolume.Items4"),
            resources.GetString("comboBoxHSInjectionSolventVolume.Items5"),
            resources.GetString("comboBoxHSInjectionSolventVolume.Items6"),
            resources.GetString("comboBoxHSInjectionSolventVolume.Items7"),
            resources.GetString("comboBoxHSInjectionSolventVolume.Items8"),
            resources.GetString("comboBoxHSInjectionSolventVolume.Items9"),
            resources.GetString("comboBoxHSInjectionSolventVolume.Items10"),
            resources.GetString("comboBoxHSInjectionSolventVolume.Items11"),
            resources.GetString("comboBoxHSInjectionSolventVolume.Items12"),
            resources.GetString("comboBoxHSInjectionSolventVolume.Items13"),
            resources.GetString("comboBoxHSInjectionSolventVolume.Items14"),
            resources.GetString("comboBoxHSInjectionSolventVolume.Items15")});
            this.comboBoxHSInjectionSolventVolume.Name = "comboBoxHSInjectionSolventVolume";
            // 
            // comboBoxNumberOfSolvents
            // 
            this.comboBoxNumberOfSolvents.BackColor = System.Drawing.SystemColors.Window;
            this.comboBoxNumberOfSolvents.Cursor = System.Windows.Forms.Cursors.Default;
            this.comboBoxNumberOfSolvents.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            resources.ApplyResources(this.comboBoxNumberOfSolvents, "comboBoxNumberOfSolvents");
            this.comboBoxNumberOfSolvents.ForeColor = System.Drawing.SystemColors.WindowText;
            this.comboBoxNumberOfSolvents.Items.AddRange(new object[] {
            resources.GetString("comboBoxNumberOfSolvents.Items"),
            resources.GetString("comboBoxNumberOfSolvents.Items1")});
            this.comboBoxNumberOfSolvents.Name = "comboBoxNumberOfSolvents";
            this.comboBoxNumberOfSolvents.SelectedIndexChanged += new System.EventHandler(this.comboBoxNumberOfSolvents_SelectedIndexChanged);
            // 
            // lableDryTime
            // 
            resources.ApplyResources(this.lableDryTime, "lableDryTime");
            this.lableDryTime.BackColor = System.Drawing.SystemColors.Control;
            this.lableDryTime.Cursor = System.Windows.Forms.Cursors.Default;
            this.lableDryTime.ForeColor = System.Drawing.SystemColors.ControlText;
            this.lableDryTime.Name = "lableDryTime";
            // 
            // _Label_22
            // 
            this._Label_22.BackColor = System.Drawing.SystemColors.Control;
            this._Label_22.Cursor = System.Windows.Forms.Cursors.Default;
            resources.ApplyResources(this._Label_22, "_Label_22");
            this._Label_22.ForeColor = System.Drawing.Color.Black;
            this._Label_22.Name = "_Label_22";
            // 
            // _Label_23
            // 
            this._Label_23.BackColor = System.Drawing.SystemColors.Control;
            this._Label_23.Cursor = System.Windows.Forms.Cursors.Default;
            resources.ApplyResources(this._Label_23, "_Label_23");
            this._Label_23.ForeColor = System.Drawing.Color.Black;
            this._Label_23.Name = "_Label_23";
            // 
            // lableSolventVolume
            // 
            resources.ApplyResources(this.lableSolventVolume, "lableSolventVolume");
            this.lableSolventVolume.BackColor = System.Drawing.SystemColors.Control;
            this.lableSolventVolume.Cursor = System.Windows.Forms.Cursors.Default;
            this.lableSolventVolume.ForeColor = System.Drawing.Color.Black;
            this.lableSolventVolume.Name = "lableSolventVolume";
            // 
            // _lbl_Title_39
            // 
            resources.ApplyResources(this._lbl_Title_39, "_lbl_Title_39");
            this._lbl_Title_39.BackColor = System.Drawing.SystemColors.Control;
            this._lbl_Title_39.Cursor = System.Windows.Forms.Cursors.Default;
            this._lbl_Title_39.ForeColor = System.Drawing.Color.Black;
            this._lbl_Title_39.Name = "_lbl_Title_39";
            // 
            // WashesOfflineCtrl
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.SystemColors.Control;
            this.Controls.Add(this.tableLayoutPanel1);
            this.Name = "WashesOfflineCtrl";
            this.tableLayoutPanel1.ResumeLayout(false);
            this.tableLayoutPanel2.ResumeLayout(false);
            this._FrameHS_9.ResumeLayout(false);
            this._FrameHS_9.PerformLayout();
            this.ResumeLayout(false);

        }
        private System.Windows.Forms.TableLayoutPanel tableLayoutPanel1;
        private System.Windows.Forms.TableLayoutPanel tableLayoutPanel2;
        internal System.Windows.Forms.GroupBox _FrameHS_9;
        internal Brimerel.TriPlusII.Controls.AutoCompleteComboBox cboDryTime;
        internal Brimerel.TriPlusII.Controls.AutoCompleteComboBox comboBoxInjectionCycles;
        internal System.Windows.Forms.ComboBox comboBoxInjectionSolventA;
        internal System.Windows.Forms.ComboBox comboBoxInjectionSolventB;
        internal System.Windows.Forms.ComboBox comboBoxInjectionSolventC;
        internal System.Windows.Forms.ComboBox comboBoxInjectionSolventD;
        internal Brimerel.TriPlusII.Controls.AutoCompleteComboBox comboBoxHSInjectionSolventVolume;
        internal System.Windows.Forms.ComboBox comboBoxNumberOfSolvents;
        internal System.Windows.Forms.Label lableDryTime;
        internal System.Windows.Forms.Label _Label_22;
        internal System.Windows.Forms.Label _Label_23;
        internal System.Windows.Forms.Label lableSolventVolume;
        internal System.Windows.Forms.Label _lbl_Title_39;
        private System.Windows.Forms.Label label3;
        private Brimerel.GCMS.Controls.ColoredComboBox comboBoxWashStationID;
        private Brimerel.GCMS.Controls.ColoredComboBox comboBoxSyringID;
        private System.Windows.Forms.Label label1;
        #endregion

        /// <summary>
        /// Created in InitializeComponent like the other controls; the constructor moves it onto
        /// the HS volume box's location and size.
        /// </summary>
        internal AutoCompleteComboBox comboBoxInjectionSolventVolume;
    }
}
