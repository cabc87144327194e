/*
 * A WinForms control for editing the wash settings of a TriPlusIIMethodData after injection. The
 * constructor builds the designer layout, then Init fills the fixed lists. SetData keeps the data
 * object in m_dataInfo, rebuilds the lists that depend on it through SetupUI, then selects the
 * stored values. GetData parses the controls and writes them back. IsModified compares the
 * controls against a data object field by field. Changing the wash station or the number of
 * solvents calls the base UpdateData. SetupUIOnDataChanged rebuilds the solvent lists and enables
 * or disables them from m_dataInfo, not from the combo boxes.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Text;
using System.Windows.Forms;

using Brimerel.TriPlusII.DataObjects;
using Brimerel.TriPlusII.Utilities;

namespace Brimerel.TriPlusII.Controls
{
	public class HSWashesCtrl : Brimerel.TriPlusII.Controls.MethodBaseCtrl
	{
		#region Private Fields
		#endregion Private Fields

		#region Public Constructors
		public HSWashesCtrl()
			: base()
		{
			// Any exception during construction is logged and not rethrown, so the control is
			// still created even if a step fails.
			try
			{
				this.InitializeComponent();

				this.tableLayoutPanel1.AutoScroll = true;
				// The minimum scroll size is the panel's designed size, so scroll bars appear
				// whenever the control is shown smaller than that layout.
				this.tableLayoutPanel1.AutoScrollMinSize = this.tableLayoutPanel1.Size;

				// Init runs after InitializeComponent and replaces the item lists that the
				// designer loaded from resources.
				this.Init();
			}
			catch (Exception e)
			{
				LogUtility.LogError(e);
			}
		}
		#endregion Public Constructors

		#region Public Methods
		/// <summary>
		/// Fields are written in order. The numbers are parsed first, so if a parse throws, every
		/// field keeps its old value.
		/// </summary>
		public override void GetData(ref TriPlusIIMethodData dataInfo)
		{
			try
			{
				// Typed text must parse as an integer, or nothing is written.
				int numberOfCycles = Int32.Parse(this.comboBoxPostInjectionCycles.Text);
				double solventsWashVolume = Double.Parse(this.comboBoxHSPostInjectionSolventVolume.Text);
				double dryTime = Double.Parse(this.cboDryTime.Text);
				// SelectedIndex is cast straight to the enum, so the item order built in Init must
				// match the enum order. With no selection the index is -1, and that value is
				// stored.
				dataInfo.NumberOfSolvents = (eSolventNumber)this.comboBoxNumberOfSolvents.SelectedIndex;
				dataInfo.PostWashData.WashStation = (eWashStationType)this.comboBoxPostWashStation.SelectedIndex;
				dataInfo.PostWashData.NumberOfCycles = numberOfCycles;
				dataInfo.PostWashData.InjectionSolventA = (eSolventSeqNumber)this.comboBoxPostInjectionSolventA.SelectedIndex;
				dataInfo.PostWashData.InjectionSolventB = (eSolventSeqNumber)this.comboBoxPostInjectionSolventB.SelectedIndex;
				dataInfo.PostWashData.InjectionSolventC = (eSolventSeqNumber)this.comboBoxPostInjectionSolventC.SelectedIndex;
				dataInfo.PostWashData.InjectionSolventD = (eSolventSeqNumber)this.comboBoxPostInjectionSolventD.SelectedIndex;
				dataInfo.PostWashData.HSSolventsWashVolume = solventsWashVolume;
				dataInfo.PostWashData.HSDryTime = dryTime;
				dataInfo.PostWashData.HSWashFrequency = (eWashFrequency)this.cboWashFrequency.SelectedIndex;
			}
			catch (Exception e)
			{
				// Errors are only logged, so the caller cannot tell whether dataInfo was updated.
				LogUtility.LogError(e);
			}
		}

		public override void SetData(TriPlusIIMethodData dataInfo)
		{
			try
			{
				if (dataInfo != null)
				{
					// m_Init stays true for the whole load and is cleared in the finally block
					// even if a step throws.
					this.m_Init = true;
					// m_dataInfo must be assigned before SetupUI, because SetupUI's helpers read
					// m_dataInfo rather than their parameter.
					this.m_dataInfo = dataInfo;
					
					// SetupUI rebuilds the volume and solvent A to D lists and selects their
					// stored values, so those combo boxes are not set again below.
					this.SetupUI(dataInfo);
					
					// Setting these indexes can raise SelectedIndexChanged, which calls UpdateData
					// while m_Init is still true.
					this.comboBoxNumberOfSolvents.SelectedIndex = (int)dataInfo.NumberOfSolvents;
					this.comboBoxPostWashStation.SelectedIndex = (int)dataInfo.PostWashData.WashStation;
					
					this.SetSelectedIndex(ref this.comboBoxPostInjectionCycles, dataInfo.PostWashData.NumberOfCycles.ToString());
					this.SetSelectedIndex(ref this.cboDryTime, dataInfo.PostWashData.HSDryTime.ToString());
					this.SetSelectedIndex(ref this.cboWashFrequency, EnumToStringUtility.EnumToString(dataInfo.PostWashData.HSWashFrequency));
				}
			}
			catch (Exception e)
			{
				LogUtility.LogError(e);
			}
			finally
			{
				this.m_Init = false;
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
				
				// Checks run in order and return at the first difference. An exception is logged
				// and the method falls through to return false.
				if (this.comboBoxNumberOfSolvents.SelectedIndex != (int)dataInfo.NumberOfSolvents)
				{
					return true;
				}
				if (this.comboBoxPostWashStation.SelectedIndex != (int)dataInfo.PostWashData.WashStation)
				{
					return true;
				}
				if (this.comboBoxPostInjectionSolventA.SelectedIndex != (int)dataInfo.PostWashData.InjectionSolventA)
				{
					return true;
				}
				if (this.comboBoxPostInjectionSolventB.SelectedIndex != (int)dataInfo.PostWashData.InjectionSolventB)
				{
					return true;
				}
				if (this.comboBoxPostInjectionSolventC.SelectedIndex != (int)dataInfo.PostWashData.InjectionSolventC)
				{
					return true;
				}
				if (this.comboBoxPostInjectionSolventD.SelectedIndex != (int)dataInfo.PostWashData.InjectionSolventD)
				{
					return true;
				}
				// Volume is compared as text against the stored string form, so it must match
				// exactly as formatted.
				if (String.Compare(this.comboBoxHSPostInjectionSolventVolume.Text, dataInfo.HSPostSolventsWashVolumeString) != 0)
				{
					return true;
				}

				// Cycles are compared as text, so typed "05" against a stored 5 gives "05" versus
				// "5" and counts as changed.
				if (String.Compare(this.comboBoxPostInjectionCycles.Text, dataInfo.PostWashData.NumberOfCycles.ToString()) != 0)
				{
					return true;
				}
				// Dry time is compared as a number, so "5.0" and 5 count as equal. Text that does
				// not parse counts as changed.
				double dryTime;
				if (!Double.TryParse(this.cboDryTime.Text, out dryTime) || dryTime != dataInfo.PostWashData.HSDryTime)
				{
					return true;
				}
				if (this.cboWashFrequency.SelectedIndex != (int)dataInfo.PostWashData.HSWashFrequency)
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

		public override void SetupUI(TriPlusIIMethodData dataInfo)
		{
			try
			{
				if (dataInfo == null)
				{
					// Only the parameter is checked for null. The helpers below use m_dataInfo,
					// which SetData assigns first.
					return;
				}

				this.SetupUIOnSyringVolume();
				
				this.SetupUIOnDataChanged();
			}
			catch (Exception e)
			{
				LogUtility.LogError(e);
			}
		}

		protected override void SetupUIOnDataChanged()
		{
			// This also runs through the base class after the data changes, before any data may
			// have been loaded, hence the null check.
			if (this.m_dataInfo == null)
			{
				return;
			}
			
			this.SetupInjectionSolvent(ref this.comboBoxPostInjectionSolventA,
				this.m_dataInfo.PostWashData.WashStation,
				this.m_dataInfo.PostWashData.InjectionSolventA
				);
			this.SetupInjectionSolvent(ref this.comboBoxPostInjectionSolventB,
				this.m_dataInfo.PostWashData.WashStation,
				this.m_dataInfo.PostWashData.InjectionSolventB
				);
			this.SetupInjectionSolvent(ref this.comboBoxPostInjectionSolventC,
				this.m_dataInfo.PostWashData.WashStation,
				this.m_dataInfo.PostWashData.InjectionSolventC
				);
			this.SetupInjectionSolvent(ref this.comboBoxPostInjectionSolventD,
				this.m_dataInfo.PostWashData.WashStation,
				this.m_dataInfo.PostWashData.InjectionSolventD
				);

			// Only B, C and D depend on the solvent count. A stays enabled in both cases.
			if (this.m_dataInfo.NumberOfSolvents == eSolventNumber.Single)
			{
				this.comboBoxPostInjectionSolventB.Enabled = false;
				this.comboBoxPostInjectionSolventC.Enabled = false;
				this.comboBoxPostInjectionSolventD.Enabled = false;
			}
			else
			{
				this.comboBoxPostInjectionSolventB.Enabled = true;
				this.comboBoxPostInjectionSolventC.Enabled = true;
				this.comboBoxPostInjectionSolventD.Enabled = true;
			}
		}
		#endregion Public Methods

		#region Private Methods
		private void Init()
		{
			// Each list is cleared first, so calling Init again does not duplicate items.
			this.comboBoxNumberOfSolvents.Items.Clear();
			this.comboBoxNumberOfSolvents.Items.Add(EnumToStringUtility.EnumToString(eSolventNumber.Single));
			this.comboBoxNumberOfSolvents.Items.Add(EnumToStringUtility.EnumToString(eSolventNumber.Multiple));

			this.comboBoxPostWashStation.Items.Clear();
			this.comboBoxPostWashStation.Items.Add(EnumToStringUtility.EnumToString(eWashStationType.Standard));
			this.comboBoxPostWashStation.Items.Add(EnumToStringUtility.EnumToString(eWashStationType.Large_Volume));
			this.comboBoxPostWashStation.Items.Add(EnumToStringUtility.EnumToString(eWashStationType.Fast_Wash));

			this.cboWashFrequency.Items.Clear();
			this.cboWashFrequency.Items.Add(EnumToStringUtility.EnumToString(eWashFrequency.WF_Never));
			this.cboWashFrequency.Items.Add(EnumToStringUtility.EnumToString(eWashFrequency.WF_1));

			// Cycle choices are generated from 0 to 15 in steps of 1, and dry time choices from 1
			// to 60. The combo boxes that take typed text can still hold values outside these
			// lists.
			List<string> list = NumberGeneratorUtility.IntNumbers(0, 15, 1);
			
			this.comboBoxPostInjectionCycles.Items.Clear();
			this.AddItemsToComboBox(ref this.comboBoxPostInjectionCycles, list);

			list = NumberGeneratorUtility.IntNumbers(1, 60, 1);
			
			this.cboDryTime.Items.Clear();
			this.AddItemsToComboBox(ref this.cboDryTime, list);
		}

		/// <summary>
		/// With a Standard station, None and A to D are offered. With another station, only None, A and B are
		/// offered. The list is rebuilt before the stored value is selected.
		/// </summary>
		private void SetupInjectionSolvent(ref ComboBox comboBox, eWashStationType eWashStationType, eSolventSeqNumber eSolventSeqNumber)
		{
			// Each call clears the list, so the items always follow the current station. The
			// stored solvent is then selected by its display string.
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
			
			// If the station is not Standard and the stored solvent is C or D, that string is not
			// among the items.
			this.SetSelectedIndex(ref comboBox, EnumToStringUtility.EnumToString(eSolventSeqNumber));
		}

		private void SetupUIOnSyringVolume()
		{
			// Get data info
			TriPlusIIGenericData data = this.m_dataInfo.FirstInjectorData;

			// Values run from 0 up to the syringe volume in steps of 0.1, formatted with
			// DoubleFormat. For a syringe volume of 1.0, the list starts 0, 0.1, 0.2 and continues
			// in that pattern.
			List<string> list = NumberGeneratorUtility.DoubleNumbers(0d,
				data.HSSyringeVolume,
				0.1,
				NumberGeneratorUtility.DoubleFormat
				);

			this.comboBoxHSPostInjectionSolventVolume.Items.Clear();
			this.AddItemsToComboBox(ref this.comboBoxHSPostInjectionSolventVolume, list);
			
			// The stored volume string is selected after the list is rebuilt, because rebuilding
			// clears the selection.
			this.SetSelectedIndex(ref this.comboBoxHSPostInjectionSolventVolume, this.m_dataInfo.HSPostSolventsWashVolumeString);
		}
		#endregion Private Methods

		#region Event Methods
		private void comboBoxNumberOfSolvents_SelectedIndexChanged(object sender, EventArgs e)
		{
			// Both handlers delegate to the base class's UpdateData, and they also fire when
			// SetData or Init sets an index.
			this.UpdateData();
		}

		private void comboBoxPostWashStation_SelectedIndexChanged(object sender, EventArgs e)
		{
			this.UpdateData();
		}
		#endregion Event Methods

		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				// components is not assigned in InitializeComponent, so it can be null here.
				if (this.components != null)
				{
					this.components.Dispose();
				}
			}
			
			base.Dispose(disposing);
		}

		#region Component Designer generated code
		/// <summary>
		/// The items added here from resources are cleared and refilled by Init and
		/// SetupInjectionSolvent, so editing them in the designer has no lasting effect.
		/// </summary>
		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(HSWashesCtrl));
			this.tableLayoutPanel1 = new System.Windows.Forms.TableLayoutPanel();
			this.tableLayoutPanel2 = new System.Windows.Forms.TableLayoutPanel();
			this._FrameHS_9 = new System.Windows.Forms.GroupBox();
			this.label3 = new System.Windows.Forms.Label();
			this.comboBoxPostWashStation = new System.Windows.Forms.ComboBox();
			this.cboWashFrequency = new System.Windows.Forms.ComboBox();
			this.cboDryTime = new AutoCompleteComboBox();
			this.comboBoxPostInjectionCycles = new AutoCompleteComboBox();
			this.comboBoxPostInjectionSolventA = new System.Windows.Forms.ComboBox();
			this.comboBoxPostInjectionSolventB = new System.Windows.Forms.ComboBox();
			this.comboBoxPostInjectionSolventC = new System.Windows.Forms.ComboBox();
			this.comboBoxPostInjectionSolventD = new System.Windows.Forms.ComboBox();
			this.comboBoxHSPostInjectionSolventVolume = new AutoCompleteComboBox();
			this.comboBoxNumberOfSolvents = new System.Windows.Forms.ComboBox();
			this._Label_21 = new System.Windows.Forms.Label();
			this._Label_20 = new System.Windows.Forms.Label();
			this._Label_22 = new System.Windows.Forms.Label();
			this._Label_23 = new System.Windows.Forms.Label();
			this._Label_19 = new System.Windows.Forms.Label();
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
			this._FrameHS_9.Controls.Add(this.label3);
			this._FrameHS_9.Controls.Add(this.comboBoxPostWashStation);
			this._FrameHS_9.Controls.Add(this.cboWashFrequency);
			this._FrameHS_9.Controls.Add(this.cboDryTime);
			this._FrameHS_9.Controls.Add(this.comboBoxPostInjectionCycles);
			this._FrameHS_9.Controls.Add(this.comboBoxPostInjectionSolventA);
			this._FrameHS_9.Controls.Add(this.comboBoxPostInjectionSolventB);
			this._FrameHS_9.Controls.Add(this.comboBoxPostInjectionSolventC);
			this._FrameHS_9.Controls.Add(this.comboBoxPostInjectionSolventD);
			this._FrameHS_9.Controls.Add(this.comboBoxHSPostInjectionSolventVolume);
			this._FrameHS_9.Controls.Add(this.comboBoxNumberOfSolvents);
			this._FrameHS_9.Controls.Add(this._Label_21);
			this._FrameHS_9.Controls.Add(this._Label_20);
			this._FrameHS_9.Controls.Add(this._Label_22);
			this._FrameHS_9.Controls.Add(this._Label_23);
			this._FrameHS_9.Controls.Add(this._Label_19);
			this._FrameHS_9.Controls.Add(this._lbl_Title_39);
			resources.ApplyResources(this._FrameHS_9, "_FrameHS_9");
			this._FrameHS_9.ForeColor = System.Drawing.Color.Black;
			this._FrameHS_9.Name = "_FrameHS_9";
			this._FrameHS_9.TabStop = false;
			// 
			// label3
			// 
			resources.ApplyResources(this.label3, "label3");
			this.label3.Name = "label3";
			// 
			// comboBoxPostWashStation
			// 
			this.comboBoxPostWashStation.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.comboBoxPostWashStation.FormattingEnabled = true;
			resources.ApplyResources(this.comboBoxPostWashStation, "comboBoxPostWashStation");
			this.comboBoxPostWashStation.Name = "comboBoxPostWashStation";
			this.comboBoxPostWashStation.SelectedIndexChanged += new System.EventHandler(this.comboBoxPostWashStation_SelectedIndexChanged);
			// 
			// cboWashFrequency
			// 
			this.cboWashFrequency.BackColor = System.Drawing.SystemColors.Window;
			this.cboWashFrequency.Cursor = System.Windows.Forms.Cursors.Default;
			this.cboWashFrequency.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			resources.ApplyResources(this.cboWashFrequency, "cboWashFrequency");
			this.cboWashFrequency.ForeColor = System.Drawing.SystemColors.WindowText;
			this.cboWashFrequency.Name = "cboWashFrequency";
			// 
			// cboDryTime
			// 
			this.cboDryTime.BackColor = System.Drawing.SystemColors.Window;
			this.cboDryTime.Cursor = System.Windows.Forms.Cursors.Default;
			resources.ApplyResources(this.cboDryTime, "cboDryTime");
			this.cboDryTime.ForeColor = System.Drawing.SystemColors.WindowText;
			this.cboDryTime.Name = "cboDryTime";
			// 
			// comboBoxPostInjectionCycles
			// 
			this.comboBoxPostInjectionCycles.BackColor = System.Drawing.SystemColors.Window;
			this.comboBoxPostInjectionCycles.Cursor = System.Windows.Forms.Cursors.Default;
			resources.ApplyResources(this.comboBoxPostInjectionCycles, "comboBoxPostInjectionCycles");
			this.comboBoxPostInjectionCycles.ForeColor = System.Drawing.SystemColors.WindowText;
			this.comboBoxPostInjectionCycles.Items.AddRange(new object[] {
				resources.GetString("comboBoxPostInjectionCycles.Items"),
				resources.GetString("comboBoxPostInjectionCycles.Items1"),
				resources.GetString("comboBoxPostInjectionCycles.Items2"),
				resources.GetString("comboBoxPostInjectionCycles.Items3"),
				resources.GetString("comboBoxPostInjectionCycles.Items4"),
				resources.GetString("comboBoxPostInjectionCycles.Items5"),
				resources.GetString("comboBoxPostInjectionCycles.Items6"),
				resources.GetString("comboBoxPostInjectionCycles.Items7"),
				resources.GetString("comboBoxPostInjectionCycles.Items8"),
				resources.GetString("comboBoxPostInjectionCycles.Items9"),
				resources.GetString("comboBoxPostInjectionCycles.Items10"),
				resources.GetString("comboBoxPostInjectionCycles.Items11"),
				resources.GetString("comboBoxPostInjectionCycles.Items12"),
				resources.GetString("comboBoxPostInjectionCycles.Items13"),
				resources.GetString("comboBoxPostInjectionCycles.Items14"),
				resources.GetString("comboBoxPostInjectionCycles.Items15")});
			this.comboBoxPostInjectionCycles.Name = "comboBoxPostInjectionCycles";
			// 
			// comboBoxPostInjectionSolventA
			// 
			this.comboBoxPostInjectionSolventA.BackColor = System.Drawing.SystemColors.Window;
			this.comboBoxPostInjectionSolventA.Cursor = System.Windows.Forms.Cursors.Default;
			this.comboBoxPostInjectionSolventA.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			resources.ApplyResources(this.comboBoxPostInjectionSolventA, "comboBoxPostInjectionSolventA");
			this.comboBoxPostInjectionSolventA.ForeColor = System.Drawing.SystemColors.WindowText;
			this.comboBoxPostInjectionSolventA.Items.AddRange(new object[] {
				resources.GetString("comboBoxPostInjectionSolventA.Items"),
				resources.GetString("comboBoxPostInjectionSolventA.Items1"),
				resources.GetString("comboBoxPostInjectionSolventA.Items2"),
				resources.GetString("comboBoxPostInjectionSolventA.Items3"),
				resources.GetString("comboBoxPostInjectionSolventA.Items4")});
			this.comboBoxPostInjectionSolventA.Name = "comboBoxPostInjectionSolventA";
			// 
			// comboBoxPostInjectionSolventB
			// 
			this.comboBoxPostInjectionSolventB.BackColor = System.Drawing.SystemColors.Window;
			this.comboBoxPostInjectionSolventB.Cursor = System.Windows.Forms.Cursors.Default;
			this.comboBoxPostInjectionSolventB.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			resources.ApplyResources(this.comboBoxPostInjectionSolventB, "comboBoxPostInjectionSolventB");
			this.comboBoxPostInjectionSolventB.ForeColor = System.Drawing.SystemColors.WindowText;
			this.comboBoxPostInjectionSolventB.Items.AddRange(new object[] {
				resources.GetString("comboBoxPostInjectionSolventB.Items"),
				resources.GetString("comboBoxPostInjectionSolventB.Items1"),
				resources.GetString("comboBoxPostInjectionSolventB.Items2"),
				resources.GetString("comboBoxPostInjectionSolventB.Items3"),
				resources.GetString("comboBoxPostInjectionSolventB.Items4")});
			this.comboBoxPostInjectionSolventB.Name = "comboBoxPostInjectionSolventB";
			// 
			// comboBoxPostInjectionSolventC
			// 
			this.comboBoxPostInjectionSolventC.BackColor = System.Drawing.SystemColors.Window;
			this.comboBoxPostInjectionSolventC.Cursor = System.Windows.Forms.Cursors.Default;
			this.comboBoxPostInjectionSolventC.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			resources.ApplyResources(this.comboBoxPostInjectionSolventC, "comboBoxPostInjectionSolventC");
			this.comboBoxPostInjectionSolventC.ForeColor = System.Drawing.SystemColors.WindowText;
			this.comboBoxPostInjectionSolventC.Items.AddRange(new object[] {
				resources.GetString("comboBoxPostInjectionSolventC.Items"),
				resources.GetString("comboBoxPostInjectionSolventC.Items1"),
				resources.GetString("comboBoxPostInjectionSolventC.Items2"),
				resources.GetString("comboBoxPostInjectionSolventC.Items3"),
				resources.GetString("comboBoxPostInjectionSolventC.Items4")});
			this.comboBoxPostInjectionSolventC.Name = "comboBoxPostInjectionSolventC";
			// 
			// comboBoxPostInjectionSolventD
			// 
			this.comboBoxPostInjectionSolventD.BackColor = System.Drawing.SystemColors.Window;
			this.comboBoxPostInjectionSolventD.Cursor = System.Windows.Forms.Cursors.Default;
			this.comboBoxPostInjectionSolventD.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			resources.ApplyResources(this.comboBoxPostInjectionSolventD, "comboBoxPostInjectionSolventD");
			this.comboBoxPostInjectionSolventD.ForeColor = System.Drawing.SystemColors.WindowText;
			this.comboBoxPostInjectionSolventD.Items.AddRange(new object[] {
				resources.GetString("comboBoxPostInjectionSolventD.Items"),
				resources.GetString("comboBoxPostInjectionSolventD.Items1"),
				resources.GetString("comboBoxPostInjectionSolventD.Items2"),
				resources.GetString("comboBoxPostInjectionSolventD.Items3"),
				resources.GetString("comboBoxPostInjectionSolventD.Items4")});
			this.comboBoxPostInjectionSolventD.Name = "comboBoxPostInjectionSolventD";
			// 
			// comboBoxHSPostInjectionSolventVolume
			// 
			this.comboBoxHSPostInjectionSolventVolume.BackColor = System.Drawing.SystemColors.Window;
			this.comboBoxHSPostInjectionSolventVolume.Cursor = System.Windows.Forms.Cursors.Default;
			resources.ApplyResources(this.comboBoxHSPostInjectionSolventVolume, "comboBoxHSPostInjectionSolventVolume");
			this.comboBoxHSPostInjectionSolventVolume.ForeColor = System.Drawing.SystemColors.WindowText;
			this.comboBoxHSPostInjectionSolventVolume.Items.AddRange(new object[] {
				resources.GetString("comboBoxHSPostInjectionSolventVolume.Items"),
				resources.GetString("comboBoxHSPostInjectionSolventVolume.Items1"),
				resources.GetString("comboBoxHSPostInjectionSolventVolume.Items2"),
				resources.GetString("comboBoxHSPostInjectionSolventVolume.Items3"),
				resources.GetString("comboBoxHSPostInjectionSolventVolume.Items4"),
				resources.GetString("comboBoxHSPostInjectionSolventVolume.Items5"),
				resources.GetString("comboBoxHSPostInjectionSolventVolume.Items6"),
				resources.GetString("comboBoxHSPostInjectionSolventVolume.Items7"),
				resources.GetString("comboBoxHSPostInjectionSolventVolume.Items8"),
				resources.GetString("comboBoxHSPostInjectionSolventVolume.Items9"),
				resources.GetString("comboBoxHSPostInjectionSolventVolume.Items10"),
				resources.GetString("comboBoxHSPostInjectionSolventVolume.Items11"),
				resources.GetString("comboBoxHSPostInjectionSolventVolume.Items12"),
				resources.GetString("comboBoxHSPostInjectionSolventVolume.Items13"),
				resources.GetString("comboBoxHSPostInjectionSolventVolume.Items14"),
				resources.GetString("comboBoxHSPostInjectionSolventVolume.Items15")});
			this.comboBoxHSPostInjectionSolventVolume.Name = "comboBoxHSPostInjectionSolventVolume";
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
			// _Label_21
			// 
			resources.ApplyResources(this._Label_21, "_Label_21");
			this._Label_21.BackColor = System.Drawing.SystemColors.Control;
			this._Label_21.Cursor = System.Windows.Forms.Cursors.Default;
			this._Label_21.ForeColor = System.Drawing.SystemColors.ControlText;
			this._Label_21.Name = "_Label_21";
			// 
			// _Label_20
			// 
			resources.ApplyResources(this._Label_20, "_Label_20");
			this._Label_20.BackColor = System.Drawing.SystemColors.Control;
			this._Label_20.Cursor = System.Windows.Forms.Cursors.Default;
			this._Label_20.ForeColor = System.Drawing.SystemColors.ControlText;
			this._Label_20.Name = "_Label_20";
			// 
			// _Label_22
			// 
			resources.ApplyResources(this._Label_22, "_Label_22");
			this._Label_22.BackColor = System.Drawing.SystemColors.Control;
			this._Label_22.Cursor = System.Windows.Forms.Cursors.Default;
			this._Label_22.ForeColor = System.Drawing.Color.Black;
			this._Label_22.Name = "_Label_22";
			// 
			// _Label_23
			// 
			resources.ApplyResources(this._Label_23, "_Label_23");
			this._Label_23.BackColor = System.Drawing.SystemColors.Control;
			this._Label_23.Cursor = System.Windows.Forms.Cursors.Default;
			this._Label_23.ForeColor = System.Drawing.Color.Black;
			this._Label_23.Name = "_Label_23";
			// 
			// _Label_19
			// 
			resources.ApplyResources(this._Label_19, "_Label_19");
			this._Label_19.BackColor = System.Drawing.SystemColors.Control;
			this._Label_19.Cursor = System.Windows.Forms.Cursors.Default;
			this._Label_19.ForeColor = System.Drawing.Color.Black;
			this._Label_19.Name = "_Label_19";
			// 
			// _lbl_Title_39
			// 
			resources.ApplyResources(this._lbl_Title_39, "_lbl_Title_39");
			this._lbl_Title_39.BackColor = System.Drawing.SystemColors.Control;
			this._lbl_Title_39.Cursor = System.Windows.Forms.Cursors.Default;
			this._lbl_Title_39.ForeColor = System.Drawing.Color.Black;
			this._lbl_Title_39.Name = "_lbl_Title_39";
			// 
			// HSWashesCtrl
			// 
			resources.ApplyResources(this, "$this");
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.BackColor = System.Drawing.SystemColors.Control;
			this.Controls.Add(this.tableLayoutPanel1);
			this.Name = "HSWashesCtrl";
			this.tableLayoutPanel1.ResumeLayout(false);
			this.tableLayoutPanel2.ResumeLayout(false);
			this._FrameHS_9.ResumeLayout(false);
			this._FrameHS_9.PerformLayout();
			this.ResumeLayout(false);
		}
		#endregion Component Designer generated code
		
		#region Private Fields
        private System.ComponentModel.IContainer components;

        private System.Windows.Forms.TableLayoutPanel tableLayoutPanel1;
        
        private System.Windows.Forms.TableLayoutPanel tableLayoutPanel2;
        
		/// <summary>
		/// The internal fields can be reached from other code in the same assembly, which may also
		/// change the combo boxes.
		/// </summary>
		internal System.Windows.Forms.GroupBox _FrameHS_9;

        internal System.Windows.Forms.ComboBox cboWashFrequency;

		/// <summary>
		/// cboDryTime, comboBoxPostInjectionCycles and comboBoxHSPostInjectionSolventVolume accept
		/// typed text, which GetData parses and which can throw on invalid input.
		/// </summary>
		internal AutoCompleteComboBox cboDryTime;

		internal AutoCompleteComboBox comboBoxPostInjectionCycles;

		internal System.Windows.Forms.ComboBox comboBoxPostInjectionSolventA;

		internal System.Windows.Forms.ComboBox comboBoxPostInjectionSolventB;

		internal System.Windows.Forms.ComboBox comboBoxPostInjectionSolventC;

		internal System.Windows.Forms.ComboBox comboBoxPostInjectionSolventD;

		internal AutoCompleteComboBox comboBoxHSPostInjectionSolventVolume;

		internal System.Windows.Forms.ComboBox comboBoxNumberOfSolvents;
        
		internal System.Windows.Forms.Label _Label_21;
        
		internal System.Windows.Forms.Label _Label_20;
        
		internal System.Windows.Forms.Label _Label_22;
        
		internal System.Windows.Forms.Label _Label_23;
        
		internal System.Windows.Forms.Label _Label_19;
        
		internal System.Windows.Forms.Label _lbl_Title_39;
        
        private System.Windows.Forms.Label label3;
        /// <summary>
        /// comboBoxPostWashStation uses DropDownList, so its index always refers to one of the
        /// three station items that Init adds.
        /// </summary>
        private System.Windows.Forms.ComboBox comboBoxPostWashStation;
		#endregion Private Fields
	}
}
