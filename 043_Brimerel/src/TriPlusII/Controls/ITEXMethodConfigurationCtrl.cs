/*
 * Edits which instrument modules a method uses: the injector modules on ports A to D, the syringe,
 * the water removal station and the agitator. SetData or SetData2 stores the method data in
 * m_dataInfo and calls SetupUI, which fills each combo box from the instrument's module lists and
 * selects the module the method names. GetData copies each selected item's Tag module back into
 * the method objects, IsModified compares the selected texts with the stored module IDs, and
 * ValidateData checks the syringe and water removal choices. Exceptions are logged, not rethrown.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using System.Text;

using Brimerel.TriPlusII.DataObjects;
using Brimerel.TriPlusII.Controls;
using Brimerel.TriPlusII.Utilities;
using Brimerel.GCMS.Controls;

namespace Brimerel.TriPlusII.Controls
{
	public class ITEXMethodConfigurationCtrl : MethodBaseCtrl
    {
		/// <summary>
		/// Set by SetData (false) or SetData2 (true) before SetupUI runs; when true, port A, the
		/// syringe and the agitator are selected with SetSelectedIndex2 instead of
		/// SetSelectedIndex.
		/// </summary>
		private bool m_IsUIOverride = false;

		private System.ComponentModel.IContainer components = null;
		private System.Windows.Forms.TableLayoutPanel tableLayoutPanel;
		private System.Windows.Forms.TableLayoutPanel tableLayoutPanel1;
		private System.Windows.Forms.GroupBox groupBox4;
		private System.Windows.Forms.Label labelSyringID;
		private System.Windows.Forms.GroupBox groupBoxInjectors;
		private System.Windows.Forms.Label label6;
		private System.Windows.Forms.Label label5;
		private System.Windows.Forms.Label label4;
		private System.Windows.Forms.Label label3;
		private System.Windows.Forms.GroupBox groupBoxWaterRemovalPosition;
		private System.Windows.Forms.Label label7;
		private System.Windows.Forms.GroupBox groupBox1;
		private System.Windows.Forms.Label label9;
		private ColoredComboBox comboBoxSyringID;
		private ColoredComboBox comboBoxInjectionTypeB;
		private ColoredComboBox comboBoxInjectionTypeA;
		private ColoredComboBox comboBoxInjectionTypeD;
		private ColoredComboBox comboBoxInjectionTypeC;
		private ColoredComboBox comboBoxWaterRemovalPositionID;
		private ColoredComboBox comboBoxAgitatorID;
		private System.Windows.Forms.Label label10;
		private System.Windows.Forms.Label label8;
		private System.Windows.Forms.Label label2;
		private System.Windows.Forms.Label label1;

        public ITEXMethodConfigurationCtrl()
        {
            InitializeComponent();

			tableLayoutPanel.AutoScroll = true;
			// The outer panel takes its scroll extent from the inner layout's designed size, so
			// scroll bars appear once the control is smaller than that layout.
			tableLayoutPanel.AutoScrollMinSize = tableLayoutPanel1.Size;

            Init();
        }

		public void GetData()
		{
			// Writes the current selections back into the same object that was last passed to
			// SetData or SetData2.
			GetData(ref this.m_dataInfo);
		}

		public override void GetData(ref TriPlusIIMethodData dataInfo)
		{
			try
			{
					// Each assignment casts the selected item's Tag; if one throws, for example
					// with no selected item, the rest are skipped and the ports already written
					// keep their new values.
					dataInfo.MethodObjects.InjectorPortA_Module = (InjectorModule)comboBoxInjectionTypeA.SelectedItem.Tag;
					dataInfo.MethodObjects.InjectorPortB_Module = (InjectorModule)comboBoxInjectionTypeB.SelectedItem.Tag;
					dataInfo.MethodObjects.InjectorPortC_Module = (InjectorModule)comboBoxInjectionTypeC.SelectedItem.Tag;
					dataInfo.MethodObjects.InjectorPortD_Module = (InjectorModule)comboBoxInjectionTypeD.SelectedItem.Tag;
					dataInfo.MethodObjects.Syringe_Module = (SyringeModule)comboBoxSyringID.SelectedItem.Tag;
				    // Disabled water removal and agitator combos leave the existing module in
				    // dataInfo untouched.
				    if(comboBoxWaterRemovalPositionID.Enabled)
                    {
                        dataInfo.MethodObjects.WaterRemoval_Module = (WaterRemovalModule)comboBoxWaterRemovalPositionID.SelectedItem.Tag;
                    }
				    if(comboBoxAgitatorID.Enabled)
                    {
                        dataInfo.MethodObjects.Agitator_Module = (AgitatorModule)comboBoxAgitatorID.SelectedItem.Tag;
                    }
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
				if (dataInfo == null)
				{
					return;
				}
				// m_Init stays raised for the whole SetupUI call; the finally block lowers it
				// again even after an exception or the null return.
				m_Init = true;

				this.m_dataInfo = dataInfo;
				m_IsUIOverride = false;
				SetupUI(dataInfo);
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
		/// Same as SetData except that it turns on m_IsUIOverride, so SetupUI uses
		/// SetSelectedIndex2 for port A, the syringe and the agitator.
		/// </summary>
		public void SetData2(TriPlusIIMethodData dataInfo)
		{
			try
			{
				if (dataInfo == null)
				{
					return;
				}
				m_Init = true;

				this.m_dataInfo = dataInfo;
				m_IsUIOverride = true;
				SetupUI(dataInfo);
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

		public override bool ValidateData(bool isOverride, ref string errMsg)
        {
			bool bValid = true;

			// A null errMsg means problems are shown in a message box; a non-null one is cleared
			// here and receives the message instead.
			if (errMsg != null)
				errMsg = "";

			try
			{
                // A disabled control, which SetupUI produces for custom methods, always passes.
                if(!this.Enabled)
                    return true;
                // The syringe check always uses the syringe selected in the combo box, whatever
                // isOverride is.
                if (!MethodConfigurationUtility.ValidateSyringe(this.m_dataInfo, (SyringeModule)this.comboBoxSyringID.SelectedItem.Tag, ref errMsg))
                    return false;
			    SyringeModule syringeModule = isOverride ? ((SyringeModule)this.comboBoxSyringID.SelectedItem.Tag) : this.m_dataInfo.MethodObjects.Syringe_Module;
                // The water removal check runs only when the instrument is connected, isOverride
                // is false, the first injector has ITEX water removal enabled and the combo is
                // enabled; a selected station of type None fails.
                if (this.m_dataInfo.IsConnected && !isOverride && (this.m_dataInfo.FirstInjectorData.ItexEnableWaterRemoval && this.comboBoxWaterRemovalPositionID.Enabled))
                {
                        WaterRemovalModule tag = (WaterRemovalModule)this.comboBoxWaterRemovalPositionID.SelectedItem.Tag;
                        if (tag.Type == eModuleWaterRemovalStationType.None)
                        {
                            string str = ResourceUtility.GetString("ConfigurationCtrl_MissingModuleWaterRemovalStation");
                            if (errMsg == null)
                                MessageBox.Show(this, str, Brimerel.TriPlusII.Utilities.GenericUtilities.GetDeviceName(this.m_dataInfo.Configuration.TriPlusType), MessageBoxButtons.OK, MessageBoxIcon.Hand);
                            else
                                errMsg = str;
                            return false;
                        }
                }
			}
			catch (Exception ex)
			{
				// After a logged exception, bValid is still true, so the data counts as valid.
				LogUtility.LogError(ex);
			}

			return bValid;
		}

		public override void SetupUI(TriPlusIIMethodData dataInfo)
		{
			try
			{
				if (dataInfo == null)
				{
					return;
				}

                // Custom methods are shown read only by disabling the whole control.
                if(dataInfo.IsCustomMethod())
                    this.Enabled = false;
                else
                    this.Enabled = true;
				
				// Each combo is rebuilt from the instrument's modules and then selected by the
				// method module's ModuleID. Ports B to D always use SetSelectedIndex, even when
				// m_IsUIOverride is set.
				MethodConfigurationUtility.SetupCombobox(ref comboBoxInjectionTypeA, new InjectorModule(), dataInfo.MethodObjects.InjectorPortA_Module, dataInfo.InstrumentObjects.Injectors.ToArray());
				if (m_IsUIOverride)
					SetSelectedIndex2(ref comboBoxInjectionTypeA, dataInfo.MethodObjects.InjectorPortA_Module.ModuleID());
				else
					SetSelectedIndex(ref comboBoxInjectionTypeA, dataInfo.MethodObjects.InjectorPortA_Module.ModuleID());

				MethodConfigurationUtility.SetupCombobox(ref comboBoxInjectionTypeB, new InjectorModule(), dataInfo.MethodObjects.InjectorPortB_Module, dataInfo.InstrumentObjects.Injectors.ToArray());
				SetSelectedIndex(ref comboBoxInjectionTypeB, dataInfo.MethodObjects.InjectorPortB_Module.ModuleID());

				MethodConfigurationUtility.SetupCombobox(ref comboBoxInjectionTypeC, new InjectorModule(), dataInfo.MethodObjects.InjectorPortC_Module, dataInfo.InstrumentObjects.Injectors.ToArray());
				SetSelectedIndex(ref comboBoxInjectionTypeC, dataInfo.MethodObjects.InjectorPortC_Module.ModuleID()); 

				MethodConfigurationUtility.SetupCombobox(ref comboBoxInjectionTypeD, new InjectorModule(), dataInfo.MethodObjects.InjectorPortD_Module, dataInfo.InstrumentObjects.Injectors.ToArray());
				SetSelectedIndex(ref comboBoxInjectionTypeD, dataInfo.MethodObjects.InjectorPortD_Module.ModuleID());

				MethodConfigurationUtility.SetupComboboxSyringe(ref comboBoxSyringID, new SyringeModule(), dataInfo.MethodObjects.Syringe_Module, dataInfo);
				if (m_IsUIOverride)
					SetSelectedIndex2(ref comboBoxSyringID, dataInfo.MethodObjects.Syringe_Module.ModuleID());
				else
					SetSelectedIndex(ref comboBoxSyringID, dataInfo.MethodObjects.Syringe_Module.ModuleID());

				MethodConfigurationUtility.SetupCombobox(ref comboBoxWaterRemovalPositionID, new WaterRemovalModule(), dataInfo.MethodObjects.WaterRemoval_Module, dataInfo.InstrumentObjects.WaterRemovalStations.ToArray());
				// The Enabled state is read after SetupCombobox. An enabled water removal combo is
				// selected by the module's address; a disabled one shows the localized
				// "General_None" entry.
				if(comboBoxWaterRemovalPositionID.Enabled)
                    SetSelectedIndexByAddress(ref comboBoxWaterRemovalPositionID, dataInfo.MethodObjects.WaterRemoval_Module); 
                else
                    SetSelectedIndex(ref comboBoxWaterRemovalPositionID, ResourceUtility.GetString("General_None"));

 
				MethodConfigurationUtility.SetupCombobox(ref comboBoxAgitatorID, new AgitatorModule(), dataInfo.MethodObjects.Agitator_Module, dataInfo.InstrumentObjects.Agitators.ToArray());
				// The agitator follows the same pattern, but an enabled combo is selected by
				// ModuleID, and SetSelectedIndex2 is used in override mode.
				if(comboBoxAgitatorID.Enabled)
                {
				    if (m_IsUIOverride)
					    SetSelectedIndex2(ref comboBoxAgitatorID, dataInfo.MethodObjects.Agitator_Module.ModuleID());
				    else
					    SetSelectedIndex(ref comboBoxAgitatorID, dataInfo.MethodObjects.Agitator_Module.ModuleID());
                }
                else
                    SetSelectedIndex(ref comboBoxAgitatorID, ResourceUtility.GetString("General_None"));
            }
            catch (Exception ex)
			{
				LogUtility.LogError(ex);
			}
		}

		/// <summary>
		/// Returns true at the first combo whose displayed text differs from the stored module's
		/// ModuleID, using a culture-sensitive, case-sensitive String.Compare. Disabled water
		/// removal and agitator combos are not compared. A null dataInfo or a logged exception
		/// yields false.
		/// </summary>
		public override bool IsModified(TriPlusIIMethodData dataInfo)
		{
			if (dataInfo == null)
			{
				return false;
			}
		

			try
			{
				if (String.Compare(comboBoxInjectionTypeA.SelectedItem.Text, dataInfo.MethodObjects.InjectorPortA_Module.ModuleID()) != 0)
				{
					return true;
				}
				if (String.Compare(comboBoxInjectionTypeB.SelectedItem.Text, dataInfo.MethodObjects.InjectorPortB_Module.ModuleID()) != 0)
				{
					return true;
				}
				if (String.Compare(comboBoxInjectionTypeC.SelectedItem.Text, dataInfo.MethodObjects.InjectorPortC_Module.ModuleID()) != 0)
				{
					return true;
				}
				if (String.Compare(comboBoxInjectionTypeD.SelectedItem.Text, dataInfo.MethodObjects.InjectorPortD_Module.ModuleID()) != 0)
				{
					return true;
				}
				if (String.Compare(comboBoxSyringID.SelectedItem.Text, dataInfo.MethodObjects.Syringe_Module.ModuleID()) != 0)
				{
					return true;
				}
				
					 
				if(comboBoxWaterRemovalPositionID.Enabled && String.Compare(comboBoxWaterRemovalPositionID.SelectedItem.Text, dataInfo.MethodObjects.WaterRemoval_Module.ModuleID()) != 0)
				{
					return true;
				}
					
					
				if(comboBoxAgitatorID.Enabled && String.Compare(comboBoxAgitatorID.SelectedItem.Text, dataInfo.MethodObjects.Agitator_Module.ModuleID()) != 0)
				{
					return true;
				}
			}
			catch (Exception ex)
			{
				LogUtility.LogError(ex);
			}
			

			return false;
		}

		private void Init()
		{
		}

		/// <summary>
		/// Releases designer components only on an explicit dispose, then lets the base class
		/// dispose its controls.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (disposing && (components != null))
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		/// <summary>
		/// Builds the layout: tableLayoutPanel1 stacks the injector, syringe, water removal and
		/// agitator group boxes in rows 0 to 3. Sizes and texts come from the resource file, and
		/// every combo starts with SelectedIndex -1 until SetupUI fills it.
		/// </summary>
		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ITEXMethodConfigurationCtrl));
			this.tableLayoutPanel = new System.Windows.Forms.TableLayoutPanel();
			this.tableLayoutPanel1 = new System.Windows.Forms.TableLayoutPanel();
			this.groupBox1 = new System.Windows.Forms.GroupBox();
			this.label8 = new System.Windows.Forms.Label();
			this.label9 = new System.Windows.Forms.Label();
			this.groupBoxWaterRemovalPosition = new System.Windows.Forms.GroupBox();
			this.label10 = new System.Windows.Forms.Label();
			this.label7 = new System.Windows.Forms.Label();
			this.groupBox4 = new System.Windows.Forms.GroupBox();
			this.label2 = new System.Windows.Forms.Label();
			this.labelSyringID = new System.Windows.Forms.Label();
			this.groupBoxInjectors = new System.Windows.Forms.GroupBox();
			this.label1 = new System.Windows.Forms.Label();
			this.label6 = new System.Windows.Forms.Label();
			this.label5 = new System.Windows.Forms.Label();
			this.label4 = new System.Windows.Forms.Label();
			this.label3 = new System.Windows.Forms.Label();
			this.comboBoxAgitatorID = new ColoredComboBox();
			this.comboBoxWaterRemovalPositionID = new ColoredComboBox();
			this.comboBoxSyringID = new ColoredComboBox();
			this.comboBoxInjectionTypeD = new ColoredComboBox();
			this.comboBoxInjectionTypeC = new ColoredComboBox();
			this.comboBoxInjectionTypeB = new ColoredComboBox();
			this.comboBoxInjectionTypeA = new ColoredComboBox();
			this.tableLayoutPanel.SuspendLayout();
			this.tableLayoutPanel1.SuspendLayout();
			this.groupBox1.SuspendLayout();
			this.groupBoxWaterRemovalPosition.SuspendLayout();
			this.groupBox4.SuspendLayout();
			this.groupBoxInjectors.SuspendLayout();
			this.SuspendLayout();
			// 
			// tableLayoutPanel
			// 
			resources.ApplyResources(this.tableLayoutPanel, "tableLayoutPanel");
			this.tableLayoutPanel.Controls.Add(this.tableLayoutPanel1, 0, 0);
			this.tableLayoutPanel.Name = "tableLayoutPanel";
			// 
			// tableLayoutPanel1
			// 
			resources.ApplyResources(this.tableLayoutPanel1, "tableLayoutPanel1");
			this.tableLayoutPanel1.Controls.Add(this.groupBox1, 0, 3);
			this.tableLayoutPanel1.Controls.Add(this.groupBoxWaterRemovalPosition, 0, 2);
			this.tableLayoutPanel1.Controls.Add(this.groupBox4, 0, 1);
			this.tableLayoutPanel1.Controls.Add(this.groupBoxInjectors, 0, 0);
			this.tableLayoutPanel1.Name = "tableLayoutPanel1";
			// 
			// groupBox1
			// 
			this.groupBox1.Controls.Add(this.label8);
			this.groupBox1.Controls.Add(this.label9);
			this.groupBox1.Controls.Add(this.comboBoxAgitatorID);
			resources.ApplyResources(this.groupBox1, "groupBox1");
			this.groupBox1.Name = "groupBox1";
			this.groupBox1.TabStop = false;
			// 
			// label8
			// 
			resources.ApplyResources(this.label8, "label8");
			this.label8.Name = "label8";
			// 
			// label9
			// 
			resources.ApplyResources(this.label9, "label9");
			this.label9.Name = "label9";
			this.label9.UseMnemonic = false;
			// 
			// groupBoxWaterRemovalPosition
			// 
			this.groupBoxWaterRemovalPosition.Controls.Add(this.label10);
			this.groupBoxWaterRemovalPosition.Controls.Add(this.comboBoxWaterRemovalPositionID);
			this.groupBoxWaterRemovalPosition.Controls.Add(this.label7);
			resources.ApplyResources(this.groupBoxWaterRemovalPosition, "groupBoxWaterRemovalPosition");
			this.groupBoxWaterRemovalPosition.Name = "groupBoxWaterRemovalPosition";
			this.groupBoxWaterRemovalPosition.TabStop = false;
			// 
			// label10
			// 
			resources.ApplyResources(this.label10, "label10");
			this.label10.Name = "label10";
			this.label10.UseMnemonic = false;
			// 
			// label7
			// 
			resources.ApplyResources(this.label7, "label7");
			this.label7.Name = "label7";
			this.label7.UseMnemonic = false;
			// 
			// groupBox4
			// 
			this.groupBox4.Controls.Add(this.label2);
			this.groupBox4.Controls.Add(this.comboBoxSyringID);
			this.groupBox4.Controls.Add(this.labelSyringID);
			resources.ApplyResources(this.groupBox4, "groupBox4");
			this.groupBox4.Name = "groupBox4";
			this.groupBox4.TabStop = false;
			// 
			// label2
			// 
			resources.ApplyResources(this.label2, "label2");
			this.label2.Name = "label2";
			// 
			// labelSyringID
			// 
			resources.ApplyResources(this.labelSyringID, "labelSyringID");
			this.labelSyringID.Name = "labelSyringID";
			this.labelSyringID.UseMnemonic = false;
			// 
			// groupBoxInjectors
			// 
			this.groupBoxInjectors.Controls.Add(this.label1);
			this.groupBoxInjectors.Controls.Add(this.comboBoxInjectionTypeD);
			this.groupBoxInjectors.Controls.Add(this.comboBoxInjectionTypeC);
			this.groupBoxInjectors.Controls.Add(this.comboBoxInjectionTypeB);
			this.groupBoxInjectors.Controls.Add(this.comboBoxInjectionTypeA);
			this.groupBoxInjectors.Controls.Add(this.label6);
			this.groupBoxInjectors.Controls.Add(this.label5);
			this.groupBoxInjectors.Controls.Add(this.label4);
			this.groupBoxInjectors.Controls.Add(this.label3);
			resources.ApplyResources(this.groupBoxInjectors, "groupBoxInjectors");
			this.groupBoxInjectors.Name = "groupBoxInjectors";
			this.groupBoxInjectors.TabStop = false;
			// 
			// label1
			// 
			resources.ApplyResources(this.label1, "label1");
			this.label1.Name = "label1";
			// 
			// label6
			// 
			resources.ApplyResources(this.label6, "label6");
			this.label6.Name = "label6";
			// 
			// label5
			// 
			resources.ApplyResources(this.label5, "label5");
			this.label5.Name = "label5";
			// 
			// label4
			// 
			resources.ApplyResources(this.label4, "label4");
			this.label4.Name = "label4";
			// 
			// label3
			// 
			resources.ApplyResources(this.label3, "label3");
			this.label3.Name = "label3";
			// 
			// comboBoxAgitatorID
			// 
			this.comboBoxAgitatorID.HighLightColor = System.Drawing.Color.FromArgb(235, 237, 249);
			this.comboBoxAgitatorID.InActiveColor = System.Drawing.SystemColors.Control;
			resources.ApplyResources(this.comboBoxAgitatorID, "comboBoxAgitatorID");
			this.comboBoxAgitatorID.Name = "comboBoxAgitatorID";
			this.comboBoxAgitatorID.SelectedIndex = -1;
			// 
			// comboBoxWaterRemovalPositionID
			// 
			this.comboBoxWaterRemovalPositionID.HighLightColor = System.Drawing.Color.FromArgb(235, 237, 249);
			this.comboBoxWaterRemovalPositionID.InActiveColor = System.Drawing.SystemColors.Control;
			resources.ApplyResources(this.comboBoxWaterRemovalPositionID, "comboBoxWaterRemovalPositionID");
			this.comboBoxWaterRemovalPositionID.Name = "comboBoxWaterRemovalPositionID";
			this.comboBoxWaterRemovalPositionID.SelectedIndex = -1;
			// 
			// comboBoxSyringID
			// 
			this.comboBoxSyringID.HighLightColor = System.Drawing.Color.FromArgb(235, 237, 249);
			this.comboBoxSyringID.InActiveColor = System.Drawing.SystemColors.Control;
			resources.ApplyResources(this.comboBoxSyringID, "comboBoxSyringID");
			this.comboBoxSyringID.Name = "comboBoxSyringID";
			this.comboBoxSyringID.SelectedIndex = -1;
			// 
			// comboBoxInjectionTypeD
			// 
			this.comboBoxInjectionTypeD.HighLightColor = System.Drawing.Color.FromArgb(235, 237, 249);
			this.comboBoxInjectionTypeD.InActiveColor = System.Drawing.SystemColors.Control;
			resources.ApplyResources(this.comboBoxInjectionTypeD, "comboBoxInjectionTypeD");
			this.comboBoxInjectionTypeD.Name = "comboBoxInjectionTypeD";
			this.comboBoxInjectionTypeD.SelectedIndex = -1;
			// 
			// comboBoxInjectionTypeC
			// 
			this.comboBoxInjectionTypeC.HighLightColor = System.Drawing.Color.FromArgb(235, 237, 249);
			this.comboBoxInjectionTypeC.InActiveColor = System.Drawing.SystemColors.Control;
			resources.ApplyResources(this.comboBoxInjectionTypeC, "comboBoxInjectionTypeC");
			this.comboBoxInjectionTypeC.Name = "comboBoxInjectionTypeC";
			this.comboBoxInjectionTypeC.SelectedIndex = -1;
			// 
			// comboBoxInjectionTypeB
			// 
			this.comboBoxInjectionTypeB.HighLightColor = System.Drawing.Color.FromArgb(235, 237, 249);
			this.comboBoxInjectionTypeB.InActiveColor = System.Drawing.SystemColors.Control;
			resources.ApplyResources(this.comboBoxInjectionTypeB, "comboBoxInjectionTypeB");
			this.comboBoxInjectionTypeB.Name = "comboBoxInjectionTypeB";
			this.comboBoxInjectionTypeB.SelectedIndex = -1;
			// 
			// comboBoxInjectionTypeA
			// 
			this.comboBoxInjectionTypeA.HighLightColor = System.Drawing.Color.FromArgb(235, 237, 249);
			this.comboBoxInjectionTypeA.InActiveColor = System.Drawing.SystemColors.Control;
			resources.ApplyResources(this.comboBoxInjectionTypeA, "comboBoxInjectionTypeA");
			this.comboBoxInjectionTypeA.Name = "comboBoxInjectionTypeA";
			this.comboBoxInjectionTypeA.SelectedIndex = -1;
			// 
			// ITEXMethodConfigurationCtrl
			// 
			resources.ApplyResources(this, "$this");
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.BackColor = System.Drawing.SystemColors.Control;
			this.Controls.Add(this.tableLayoutPanel);
			this.Name = "ITEXMethodConfigurationCtrl";
			this.tableLayoutPanel.ResumeLayout(false);
			this.tableLayoutPanel1.ResumeLayout(false);
			this.groupBox1.ResumeLayout(false);
			this.groupBox1.PerformLayout();
			this.groupBoxWaterRemovalPosition.ResumeLayout(false);
			this.groupBoxWaterRemovalPosition.PerformLayout();
			this.groupBox4.ResumeLayout(false);
			this.groupBox4.PerformLayout();
			this.groupBoxInjectors.ResumeLayout(false);
			this.groupBoxInjectors.PerformLayout();
			this.ResumeLayout(false);
		}
    }
}
