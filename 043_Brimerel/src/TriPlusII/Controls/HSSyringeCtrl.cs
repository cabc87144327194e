/*
 * Edits the headspace syringe settings held in a method's FirstInjectorData through a WinForms
 * panel of check boxes and combo boxes. The constructor builds the layout and fills most combo
 * lists once through Init. SetData stores the method in m_dataInfo, rebuilds the filling volume
 * list from the syringe volume, then copies each stored value into its control while m_Init is
 * true. GetData parses the controls back into the same object, and IsModified compares them with
 * it without writing anything. The temperature box's enabled state follows the stored temperature
 * flag through SetupUIOnDataChanged.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using Brimerel.TriPlusII.DataObjects;
using Brimerel.TriPlusII.Utilities;

namespace Brimerel.TriPlusII.Controls
{
	public class HSSyringeCtrl : MethodBaseCtrl
	{
		private IContainer components;
		private TableLayoutPanel tableLayoutPanel1;
		private TableLayoutPanel tableLayoutPanel2;
		internal GroupBox _FrameHS_6;
		internal AutoCompleteComboBox cboPostInjectionSyringeFlush;
		internal CheckBox chkPreInjectionSyringeFlush;
		internal CheckBox chkSyringeTemperatureON;
		internal CheckBox chkEnablePreFilling;
		internal AutoCompleteComboBox cboFillingVolume;
		internal AutoCompleteComboBox cboFillingCounts;
		internal AutoCompleteComboBox cboHSFillingDelay;
		internal AutoCompleteComboBox cboSyringeTemperature;
		internal Label _Label_13;
		internal Label _Label_12;
		internal Label _Label_11;
		internal Label _Label_10;
		internal GroupBox _FrameHS_7;
		internal AutoCompleteComboBox cboHSFillingSpeed;
		internal AutoCompleteComboBox cboHSInjectionSpeed;
		internal Label _Label_14;
		internal Label _Label_15;
		internal GroupBox _FrameHS_8;
		internal AutoCompleteComboBox cboHSInjectionDepth;
		internal AutoCompleteComboBox cboHSPreInjectionDelay;
		internal AutoCompleteComboBox cboHSPostInjectionDelay;
		internal Label _Label_16;
		internal Label _Label_18;
		internal Label _Label_17;
		private Label label1;
		internal AutoCompleteComboBox cboHSInjectorSpeed;
		internal Label label2;

		public HSSyringeCtrl()
		{
			try
			{
				this.InitializeComponent();
				// The scroll minimum is the panel's designer size, so a smaller host shows scroll
				// bars instead of squeezing the layout below that size.
				this.tableLayoutPanel1.AutoScroll = true;
				this.tableLayoutPanel1.AutoScrollMinSize = this.tableLayoutPanel1.Size;
				// Init must follow InitializeComponent because it fills combo boxes that only
				// exist after it. If either throws, the error is logged and the control is left
				// partly built.
				this.Init();
			}
			catch (Exception ex)
			{
				LogUtility.LogError(ex);
			}
		}


		/// <summary>
		/// All boxes are parsed before any field is written, so an unparsable box is logged and
		/// leaves every field with its old value. Parsing uses the current culture.
		/// </summary>
		public override void GetData(ref TriPlusIIMethodData dataInfo)
		{
			try
			{
				// Only fields of FirstInjectorData are written; the ref parameter itself is never
				// reassigned.
				TriPlusIIGenericData firstInjectorData = dataInfo.FirstInjectorData;

				double syringeTemperature = Double.Parse(this.cboSyringeTemperature.Text);
				double fillingVolume = Double.Parse(this.cboFillingVolume.Text);
				// The filling count is parsed as an integer, so text such as "2.5" throws here and
				// none of the fields below are written.
				int fillingCounts = Int32.Parse(this.cboFillingCounts.Text);
				double fillingDelay = Double.Parse((this.cboHSFillingDelay.Text));
				double postInjectionSyringeFlush = Double.Parse(this.cboPostInjectionSyringeFlush.Text);
				double fillingSpeed = Double.Parse(this.cboHSFillingSpeed.Text);
				double injectionSpeed = Double.Parse(this.cboHSInjectionSpeed.Text);
				double injectionDepth = Double.Parse(this.cboHSInjectionDepth.Text);
				double injectorSpeed = Double.Parse((this.cboHSInjectorSpeed.Text));
				double preInjectionDelay = Double.Parse(this.cboHSPreInjectionDelay.Text);
				double postInjectionDelay = Double.Parse(this.cboHSPostInjectionDelay.Text);

				firstInjectorData.HSSyringeTemperatureON = this.chkSyringeTemperatureON.Checked;
				firstInjectorData.HSSyringeTemperature = syringeTemperature;
				firstInjectorData.HSEnablePreFilling = this.chkEnablePreFilling.Checked;
				firstInjectorData.HSFillingVolume = fillingVolume;
				firstInjectorData.HSFillingCounts = fillingCounts;
				firstInjectorData.HSFillingDelay = fillingDelay;
				firstInjectorData.HSPreInjectionSyringeFlush = this.chkPreInjectionSyringeFlush.Checked;
				firstInjectorData.HSPostInjectionSyringeFlush = postInjectionSyringeFlush;

				firstInjectorData.HSFillingSpeed = fillingSpeed;
				firstInjectorData.HSInjectionSpeed = injectionSpeed;
				firstInjectorData.HSInjectionDepth = injectionDepth;
				firstInjectorData.HSInjectorSpeed = injectorSpeed;
				firstInjectorData.HSPreInjectionDelay = preInjectionDelay;
				firstInjectorData.HSPostInjectionDelay = postInjectionDelay;


			}
			catch (Exception ex)
			{
				LogUtility.LogError(ex);
			}
		}

		public override void SetData(TriPlusIIMethodData dataInfo)
		{
			try
			{
				if (dataInfo != null)
				{
					// m_Init stays true while the controls are written and is cleared in finally,
					// even when a step throws. Setting chkSyringeTemperatureON.Checked below can
					// raise CheckedChanged, which reaches UpdateData while the flag is still true.
					this.m_Init = true;
					this.m_dataInfo = dataInfo;

					// m_dataInfo must be assigned first, because SetupUI's helpers read m_dataInfo
					// rather than their argument.
					this.SetupUI(dataInfo);
					TriPlusIIGenericData firstInjectorData = dataInfo.FirstInjectorData;

					this.chkSyringeTemperatureON.Checked = firstInjectorData.HSSyringeTemperatureON;
					// The (int) cast truncates toward zero, so a stored 45.9 is looked up as "45"
					// among the integer entries Init put in the list.
					SetSelectedIndex(ref cboSyringeTemperature, ((int)firstInjectorData.HSSyringeTemperature).ToString());
					this.chkEnablePreFilling.Checked = firstInjectorData.HSEnablePreFilling;
					// Filling volume is matched by its preformatted string instead, since its list
					// holds decimal entries. This replaces the selection SetupUIOnSyringVolume
					// made from the sample volume.
					SetSelectedIndex(ref cboFillingVolume, firstInjectorData.HSFillingVolumeString);
					SetSelectedIndex(ref cboFillingCounts, firstInjectorData.HSFillingCounts.ToString());
					SetSelectedIndex(ref cboHSFillingDelay, ((int)firstInjectorData.HSFillingDelay).ToString());
					this.chkPreInjectionSyringeFlush.Checked = firstInjectorData.HSPreInjectionSyringeFlush;
					SetSelectedIndex(ref cboPostInjectionSyringeFlush, ((int)firstInjectorData.HSPostInjectionSyringeFlush).ToString());

					SetSelectedIndex(ref cboHSFillingSpeed, ((int)firstInjectorData.HSFillingSpeed).ToString());
					SetSelectedIndex(ref cboHSInjectionSpeed, ((int)firstInjectorData.HSInjectionSpeed).ToString());
					SetSelectedIndex(ref cboHSInjectorSpeed, ((int)firstInjectorData.HSInjectorSpeed).ToString());
					SetSelectedIndex(ref cboHSInjectionDepth, ((int)firstInjectorData.HSInjectionDepth).ToString());						
					SetSelectedIndex(ref cboHSPreInjectionDelay, ((int)firstInjectorData.HSPreInjectionDelay).ToString());
					SetSelectedIndex(ref cboHSPostInjectionDelay, ((int)firstInjectorData.HSPostInjectionDelay).ToString());

				}
			}
			catch (Exception ex)
			{
				LogUtility.LogError(ex);
			}
			finally
			{
				this.m_Init = false;
			}
		}

		/// <summary>
		/// Empty or non-numeric text throws, is logged and reports true, since it cannot match a stored value.
		/// Values are compared exactly, with no tolerance.
		/// </summary>
		public override bool IsModified(TriPlusIIMethodData dataInfo)
		{
			try
			{
				// With no method to compare against, the control reports no change.
				if (dataInfo == null)
				{
					return false;
				}

				TriPlusIIGenericData firstInjectorData = dataInfo.FirstInjectorData;

				// Checks run in order and the first difference returns true, so a later box with
				// unparsable text is never parsed once an earlier field differs. Text "45" against
				// a stored 45.0 counts as equal.
				if (this.chkSyringeTemperatureON.Checked != firstInjectorData.HSSyringeTemperatureON)
				{
					return true;
				}
				if (Double.Parse(this.cboSyringeTemperature.Text) != firstInjectorData.HSSyringeTemperature)
				{
					return true;
				}
				if (this.chkEnablePreFilling.Checked != firstInjectorData.HSEnablePreFilling)
				{
					return true;
				}
	
				if (Double.Parse(this.cboFillingVolume.Text) != firstInjectorData.HSFillingVolume)
				{
					return true;
				}
				if (Int32.Parse(this.cboFillingCounts.Text) != firstInjectorData.HSFillingCounts)
				{
					return true;
				}
				if (Double.Parse((this.cboHSFillingDelay.Text)) != firstInjectorData.HSFillingDelay)
				{
					return true;
				}
				if (this.chkPreInjectionSyringeFlush.Checked != firstInjectorData.HSPreInjectionSyringeFlush)
				{
					return true;
				}
				if (Double.Parse(this.cboPostInjectionSyringeFlush.Text) != firstInjectorData.HSPostInjectionSyringeFlush)
				{
					return true;
				}
				if (Double.Parse(this.cboHSFillingSpeed.Text) != firstInjectorData.HSFillingSpeed)
				{
					return true;
				}
				if (Double.Parse(this.cboHSInjectionSpeed.Text) != firstInjectorData.HSInjectionSpeed)
				{
					return true;
				}
				if (Double.Parse((this.cboHSInjectorSpeed.Text)) != firstInjectorData.HSInjectorSpeed)
				{
					return true;
				}
				if (Double.Parse(this.cboHSInjectionDepth.Text) != firstInjectorData.HSInjectionDepth)
				{
					return true;
				}
				if (Double.Parse(this.cboHSPreInjectionDelay.Text) != firstInjectorData.HSPreInjectionDelay)
				{
					return true;
				}
				if (Double.Parse(this.cboHSPostInjectionDelay.Text) != firstInjectorData.HSPostInjectionDelay)
				{
					return true;
				}

			}
			catch (Exception ex)
			{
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

				// firstInjectorData is not used below; both helpers read m_dataInfo.
				TriPlusIIGenericData firstInjectorData = dataInfo.FirstInjectorData;

				// The filling volume list is rebuilt before SetupUIOnDataChanged runs, because it
				// depends on the syringe volume of the loaded method.
				this.SetupUIOnSyringVolume();

				this.SetupUIOnDataChanged();
			}
			catch (Exception ex)
			{
				LogUtility.LogError(ex);
			}
		}

		protected override void SetupUIOnDataChanged()
		{
			if (this.m_dataInfo == null)
			{
				return;
			}

			TriPlusIIGenericData firstInjectorData = this.m_dataInfo.FirstInjectorData;

			// The enabled state comes from the stored flag, not from the check box itself. A
			// disabled temperature box is still parsed by GetData and IsModified.
			this.cboSyringeTemperature.Enabled = firstInjectorData.HSSyringeTemperatureON;

		}
		private void Init()
		{
			// Each list comes from IntNumbers with a start, an end and a step of 1; for the
			// temperature these are 40, 150 and 1. Items are cleared first so that a repeated call
			// does not duplicate entries.
			List<string> list = NumberGeneratorUtility.IntNumbers(40, 150, 1);
			this.cboSyringeTemperature.Items.Clear();
			this.AddItemsToComboBox(ref this.cboSyringeTemperature, list);

			
			list = NumberGeneratorUtility.IntNumbers(0, 15, 1);
			this.cboFillingCounts.Items.Clear();
			this.AddItemsToComboBox(ref this.cboFillingCounts, list);

			list = NumberGeneratorUtility.IntNumbers(0, 60, 1);
			this.cboHSFillingDelay.Items.Clear();
			this.AddItemsToComboBox(ref this.cboHSFillingDelay, list);

			list = NumberGeneratorUtility.IntNumbers(10, 600, 1);
			this.cboPostInjectionSyringeFlush.Items.Clear();
			this.AddItemsToComboBox(ref this.cboPostInjectionSyringeFlush, list);

			list = NumberGeneratorUtility.IntNumbers(1, 100, 1);
			this.cboHSFillingSpeed.Items.Clear();
			this.AddItemsToComboBox(ref this.cboHSFillingSpeed, list);

			list = NumberGeneratorUtility.IntNumbers(1, 100, 1);
			this.cboHSInjectionSpeed.Items.Clear();
			this.AddItemsToComboBox(ref this.cboHSInjectionSpeed, list);

			list = NumberGeneratorUtility.IntNumbers(15, 50, 1);
			this.cboHSInjectionDepth.Items.Clear();
			this.AddItemsToComboBox(ref this.cboHSInjectionDepth, list);
			
			list = NumberGeneratorUtility.IntNumbers(1, 50, 1);
			this.cboHSInjectorSpeed.Items.Clear();
			this.AddItemsToComboBox(ref this.cboHSInjectorSpeed, list);

			// The filling, pre-injection and post-injection delay boxes all receive IntNumbers(0,
			// 60, 1). The filling volume box is not filled here, since its list depends on the
			// syringe volume known only after SetData.
			list = NumberGeneratorUtility.IntNumbers(0, 60, 1);
			this.cboHSPreInjectionDelay.Items.Clear();
			this.AddItemsToComboBox(ref this.cboHSPreInjectionDelay, list);

			list = NumberGeneratorUtility.IntNumbers(0, 60, 1);
			this.cboHSPostInjectionDelay.Items.Clear();
			this.AddItemsToComboBox(ref this.cboHSPostInjectionDelay, list);


		}

		private void SetupUIOnSyringVolume()
		{
			// This throws a NullReferenceException if m_dataInfo is null; SetData sets m_dataInfo
			// before reaching this method.
			TriPlusIIGenericData firstInjectorData = this.m_dataInfo.FirstInjectorData;

			// DoubleNumbers receives 0, the syringe volume and a 0.1 step, so a larger syringe
			// gives a longer list.
			List<string> list = NumberGeneratorUtility.DoubleNumbers(0, firstInjectorData.HSSyringeVolume, 0.1, NumberGeneratorUtility.DoubleFormat);
			this.cboFillingVolume.Items.Clear();
			this.AddItemsToComboBox(ref this.cboFillingVolume, list);
			// The box is preselected from the sample volume string, but SetData later makes its
			// own SetSelectedIndex call on the same box with the filling volume string.
			this.SetSelectedIndex(ref this.cboFillingVolume, firstInjectorData.HSSampleVolumeString);
		}


		/// <summary>
		/// This is the only control event wired in InitializeComponent; it defers to UpdateData
		/// from the base class.
		/// </summary>
		private void chkSyringeTemperatureON_CheckedChanged(object sender, EventArgs e)
		{
			this.UpdateData();
		}

		protected override void Dispose(bool disposing)
		{
			// components is disposed only when disposing is true and it is non-null; the base
			// class then releases the rest.
			if (disposing && this.components != null)
			{
				this.components.Dispose();
			}
			base.Dispose(disposing);
		}

		/// <summary>
		/// tableLayoutPanel2 puts _FrameHS_6 in the left column spanning two rows, with _FrameHS_7
		/// and _FrameHS_8 stacked in the right column. Texts, sizes and positions come from the
		/// form's resources through ApplyResources. Layout is suspended before the controls are
		/// added and resumed at the end.
		/// </summary>
		private void InitializeComponent()
		{
			ComponentResourceManager resources = new ComponentResourceManager(typeof(HSSyringeCtrl));
			this.tableLayoutPanel1 = new TableLayoutPanel();
			this.tableLayoutPanel2 = new TableLayoutPanel();
			this._FrameHS_6 = new GroupBox();
			this.label1 = new Label();
			this.cboPostInjectionSyringeFlush = new AutoCompleteComboBox();
			this.chkPreInjectionSyringeFlush = new CheckBox();
			this.chkSyringeTemperatureON = new CheckBox();
			this.chkEnablePreFilling = new CheckBox();
			this.cboFillingVolume = new AutoCompleteComboBox();
			this.cboFillingCounts = new AutoCompleteComboBox();
			this.cboHSFillingDelay = new AutoCompleteComboBox();
			this.cboSyringeTemperature = new AutoCompleteComboBox();
			this._Label_13 = new Label();
			this._Label_12 = new Label();
			this._Label_11 = new Label();
			this._Label_10 = new Label();
			this._FrameHS_7 = new GroupBox();
			this.cboHSFillingSpeed = new AutoCompleteComboBox();
			this.cboHSInjectionSpeed = new AutoCompleteComboBox();
			this._Label_14 = new Label();
			this._Label_15 = new Label();
			this._FrameHS_8 = new GroupBox();
			this.cboHSInjectorSpeed = new AutoCompleteComboBox();
			this.label2 = new Label();
			this.cboHSInjectionDepth = new AutoCompleteComboBox();
			this.cboHSPreInjectionDelay = new AutoCompleteComboBox();
			this.cboHSPostInjectionDelay = new AutoCompleteComboBox();
			this._Label_16 = new Label();
			this._Label_18 = new Label();
			this._Label_17 = new Label();
			this.tableLayoutPanel1.SuspendLayout();
			this.tableLayoutPanel2.SuspendLayout();
			this._FrameHS_6.SuspendLayout();
			this._FrameHS_7.SuspendLayout();
			this._FrameHS_8.SuspendLayout();
			this.SuspendLayout();

			resources.ApplyResources(this.tableLayoutPanel1, "tableLayoutPanel1");
			this.tableLayoutPanel1.Controls.Add(this.tableLayoutPanel2, 0, 0);
			this.tableLayoutPanel1.Name = "tableLayoutPanel1";

			resources.ApplyResources(this.tableLayoutPanel2, "tableLayoutPanel2");
			this.tableLayoutPanel2.Controls.Add(this._FrameHS_6, 0, 0);
			this.tableLayoutPanel2.Controls.Add(this._FrameHS_7, 1, 0);
			this.tableLayoutPanel2.Controls.Add(this._FrameHS_8, 1, 1);
			this.tableLayoutPanel2.Name = "tableLayoutPanel2";

			this._FrameHS_6.BackColor = SystemColors.Control;
			this._FrameHS_6.Controls.Add(this.label1);
			this._FrameHS_6.Controls.Add(this.cboPostInjectionSyringeFlush);
			this._FrameHS_6.Controls.Add(this.chkPreInjectionSyringeFlush);
			this._FrameHS_6.Controls.Add(this.chkSyringeTemperatureON);
			this._FrameHS_6.Controls.Add(this.chkEnablePreFilling);
			this._FrameHS_6.Controls.Add(this.cboFillingVolume);
			this._FrameHS_6.Controls.Add(this.cboFillingCounts);
			this._FrameHS_6.Controls.Add(this.cboHSFillingDelay);
			this._FrameHS_6.Controls.Add(this.cboSyringeTemperature);
			this._FrameHS_6.Controls.Add(this._Label_13);
			this._FrameHS_6.Controls.Add(this._Label_12);
			this._FrameHS_6.Controls.Add(this._Label_11);
			this._FrameHS_6.Controls.Add(this._Label_10);
			resources.ApplyResources(this._FrameHS_6, "_FrameHS_6");
			this._FrameHS_6.ForeColor = SystemColors.ControlText;
			this._FrameHS_6.Name = "_FrameHS_6";
			this.tableLayoutPanel2.SetRowSpan(this._FrameHS_6, 2);
			this._FrameHS_6.TabStop = false;

			resources.ApplyResources(this.label1, "label1");
			this.label1.Name = "label1";

			resources.ApplyResources(this.cboPostInjectionSyringeFlush, "cboPostInjectionSyringeFlush");
			this.cboPostInjectionSyringeFlush.BackColor = SystemColors.Window;
			this.cboPostInjectionSyringeFlush.Cursor = Cursors.Default;
			this.cboPostInjectionSyringeFlush.ForeColor = SystemColors.WindowText;
			this.cboPostInjectionSyringeFlush.Name = "cboPostInjectionSyringeFlush";

			resources.ApplyResources(this.chkPreInjectionSyringeFlush, "chkPreInjectionSyringeFlush");
			this.chkPreInjectionSyringeFlush.BackColor = SystemColors.Control;
			this.chkPreInjectionSyringeFlush.Cursor = Cursors.Default;
			this.chkPreInjectionSyringeFlush.ForeColor = SystemColors.ControlText;
			this.chkPreInjectionSyringeFlush.Name = "chkPreInjectionSyringeFlush";
			this.chkPreInjectionSyringeFlush.UseVisualStyleBackColor = false;

			this.chkSyringeTemperatureON.BackColor = SystemColors.Control;
			resources.ApplyResources(this.chkSyringeTemperatureON, "chkSyringeTemperatureON");
			this.chkSyringeTemperatureON.Cursor = Cursors.Default;
			this.chkSyringeTemperatureON.ForeColor = SystemColors.ControlText;
			this.chkSyringeTemperatureON.Name = "chkSyringeTemperatureON";
			this.chkSyringeTemperatureON.UseVisualStyleBackColor = false;
			this.chkSyringeTemperatureON.CheckedChanged += new EventHandler(this.chkSyringeTemperatureON_CheckedChanged);

			this.chkEnablePreFilling.BackColor = SystemColors.Control;
			this.chkEnablePreFilling.Cursor = Cursors.Default;
			resources.ApplyResources(this.chkEnablePreFilling, "chkEnablePreFilling");
			this.chkEnablePreFilling.ForeColor = SystemColors.ControlText;
			this.chkEnablePreFilling.Name = "chkEnablePreFilling";
			this.chkEnablePreFilling.UseVisualStyleBackColor = false;

			resources.ApplyResources(this.cboFillingVolume, "cboFillingVolume");
			this.cboFillingVolume.BackColor = SystemColors.Window;
			this.cboFillingVolume.Cursor = Cursors.Default;
			this.cboFillingVolume.ForeColor = SystemColors.WindowText;
			this.cboFillingVolume.Name = "cboFillingVolume";

			resources.ApplyResources(this.cboFillingCounts, "cboFillingCounts");
			this.cboFillingCounts.BackColor = SystemColors.Window;
			this.cboFillingCounts.Cursor = Cursors.Default;
			this.cboFillingCounts.ForeColor = SystemColors.WindowText;
			this.cboFillingCounts.Name = "cboFillingCounts";

			resources.ApplyResources(this.cboHSFillingDelay, "cboHSFillingDelay");
			this.cboHSFillingDelay.BackColor = SystemColors.Window;
			this.cboHSFillingDelay.Cursor = Cursors.Default;
			this.cboHSFillingDelay.ForeColor = SystemColors.WindowText;
			this.cboHSFillingDelay.Name = "cboHSFillingDelay";

			resources.ApplyResources(this.cboSyringeTemperature, "cboSyringeTemperature");
			this.cboSyringeTemperature.BackColor = SystemColors.Window;
			this.cboSyringeTemperature.Cursor = Cursors.Default;
			this.cboSyringeTemperature.ForeColor = SystemColors.WindowText;
			this.cboSyringeTemperature.Name = "cboSyringeTemperature";

			this._Label_13.BackColor = SystemColors.Control;
			this._Label_13.Cursor = Cursors.Default;
			resources.ApplyResources(this._Label_13, "_Label_13");
			this._Label_13.ForeColor = SystemColors.ControlText;
			this._Label_13.Name = "_Label_13";

			this._Label_12.BackColor = SystemColors.Control;
			this._Label_12.Cursor = Cursors.Default;
			resources.ApplyResources(this._Label_12, "_Label_12");
			this._Label_12.ForeColor = SystemColors.ControlText;
			this._Label_12.Name = "_Label_12";

			this._Label_11.BackColor = SystemColors.Control;
			this._Label_11.Cursor = Cursors.Default;
			resources.ApplyResources(this._Label_11, "_Label_11");
			this._Label_11.ForeColor = SystemColors.ControlText;
			this._Label_11.Name = "_Label_11";

			this._Label_10.BackColor = SystemColors.Control;
			this._Label_10.Cursor = Cursors.Default;
			resources.ApplyResources(this._Label_10, "_Label_10");
			this._Label_10.ForeColor = SystemColors.ControlText;
			this._Label_10.Name = "_Label_10";

			this._FrameHS_7.BackColor = SystemColors.Control;
			this._FrameHS_7.Controls.Add(this.cboHSFillingSpeed);
			this._FrameHS_7.Controls.Add(this.cboHSInjectionSpeed);
			this._FrameHS_7.Controls.Add(this._Label_14);
			this._FrameHS_7.Controls.Add(this._Label_15);
			resources.ApplyResources(this._FrameHS_7, "_FrameHS_7");
			this._FrameHS_7.ForeColor = SystemColors.ControlText;
			this._FrameHS_7.Name = "_FrameHS_7";
			this._FrameHS_7.TabStop = false;

			resources.ApplyResources(this.cboHSFillingSpeed, "cboHSFillingSpeed");
			this.cboHSFillingSpeed.BackColor = SystemColors.Window;
			this.cboHSFillingSpeed.Cursor = Cursors.Default;
			this.cboHSFillingSpeed.ForeColor = SystemColors.WindowText;
			this.cboHSFillingSpeed.Name = "cboHSFillingSpeed";

			resources.ApplyResources(this.cboHSInjectionSpeed, "cboHSInjectionSpeed");
			this.cboHSInjectionSpeed.BackColor = SystemColors.Window;
			this.cboHSInjectionSpeed.Cursor = Cursors.Default;
			this.cboHSInjectionSpeed.ForeColor = SystemColors.WindowText;
			this.cboHSInjectionSpeed.Name = "cboHSInjectionSpeed";

			this._Label_14.BackColor = SystemColors.Control;
			this._Label_14.Cursor = Cursors.Default;
			resources.ApplyResources(this._Label_14, "_Label_14");
			this._Label_14.ForeColor = SystemColors.ControlText;
			this._Label_14.Name = "_Label_14";

			this._Label_15.BackColor = SystemColors.Control;
			this._Label_15.Cursor = Cursors.Default;
			resources.ApplyResources(this._Label_15, "_Label_15");
			this._Label_15.ForeColor = SystemColors.ControlText;
			this._Label_15.Name = "_Label_15";

			this._FrameHS_8.BackColor = SystemColors.Control;
			this._FrameHS_8.Controls.Add(this.cboHSInjectorSpeed);
			this._FrameHS_8.Controls.Add(this.label2);
			this._FrameHS_8.Controls.Add(this.cboHSInjectionDepth);
			this._FrameHS_8.Controls.Add(this.cboHSPreInjectionDelay);
			this._FrameHS_8.Controls.Add(this.cboHSPostInjectionDelay);
			this._FrameHS_8.Controls.Add(this._Label_16);
			this._FrameHS_8.Controls.Add(this._Label_18);
			this._FrameHS_8.Controls.Add(this._Label_17);
			resources.ApplyResources(this._FrameHS_8, "_FrameHS_8");
			this._FrameHS_8.ForeColor = SystemColors.ControlText;
			this._FrameHS_8.Name = "_FrameHS_8";
			this._FrameHS_8.TabStop = false;

			resources.ApplyResources(this.cboHSInjectorSpeed, "cboHSInjectorSpeed");
			this.cboHSInjectorSpeed.BackColor = SystemColors.Window;
			this.cboHSInjectorSpeed.Cursor = Cursors.Default;
			this.cboHSInjectorSpeed.ForeColor = SystemColors.WindowText;
			this.cboHSInjectorSpeed.Name = "cboHSInjectorSpeed";

			this.label2.BackColor = SystemColors.Control;
			this.label2.Cursor = Cursors.Default;
			resources.ApplyResources(this.label2, "label2");
			this.label2.ForeColor = Color.Black;
			this.label2.Name = "label2";

			resources.ApplyResources(this.cboHSInjectionDepth, "cboHSInjectionDepth");
			this.cboHSInjectionDepth.BackColor = SystemColors.Window;
			this.cboHSInjectionDepth.Cursor = Cursors.Default;
			this.cboHSInjectionDepth.ForeColor = SystemColors.WindowText;
			this.cboHSInjectionDepth.Name = "cboHSInjectionDepth";

			resources.ApplyResources(this.cboHSPreInjectionDelay, "cboHSPreInjectionDelay");
			this.cboHSPreInjectionDelay.BackColor = SystemColors.Window;
			this.cboHSPreInjectionDelay.Cursor = Cursors.Default;
			this.cboHSPreInjectionDelay.ForeColor = SystemColors.WindowText;
			this.cboHSPreInjectionDelay.Name = "cboHSPreInjectionDelay";

			resources.ApplyResources(this.cboHSPostInjectionDelay, "cboHSPostInjectionDelay");
			this.cboHSPostInjectionDelay.BackColor = SystemColors.Window;
			this.cboHSPostInjectionDelay.Cursor = Cursors.Default;
			this.cboHSPostInjectionDelay.ForeColor = SystemColors.WindowText;
			this.cboHSPostInjectionDelay.Name = "cboHSPostInjectionDelay";

			this._Label_16.BackColor = SystemColors.Control;
			this._Label_16.Cursor = Cursors.Default;
			resources.ApplyResources(this._Label_16, "_Label_16");
			this._Label_16.ForeColor = Color.Black;
			this._Label_16.Name = "_Label_16";

			this._Label_18.BackColor = SystemColors.Control;
			this._Label_18.Cursor = Cursors.Default;
			resources.ApplyResources(this._Label_18, "_Label_18");
			this._Label_18.ForeColor = SystemColors.ControlText;
			this._Label_18.Name = "_Label_18";

			this._Label_17.BackColor = SystemColors.Control;
			this._Label_17.Cursor = Cursors.Default;
			resources.ApplyResources(this._Label_17, "_Label_17");
			this._Label_17.ForeColor = SystemColors.ControlText;
			this._Label_17.Name = "_Label_17";

			resources.ApplyResources(this, "$this");
			this.AutoScaleMode = AutoScaleMode.Font;
			this.BackColor = SystemColors.Control;
			this.Controls.Add(this.tableLayoutPanel1);
			this.Name = "HSSyringeCtrl";
			this.tableLayoutPanel1.ResumeLayout(false);
			this.tableLayoutPanel2.ResumeLayout(false);
			this._FrameHS_6.ResumeLayout(false);
			this._FrameHS_6.PerformLayout();
			this._FrameHS_7.ResumeLayout(false);
			this._FrameHS_8.ResumeLayout(false);
			this.ResumeLayout(false);
		}
	}

}
