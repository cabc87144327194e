/*
 * Edits the three injection phases of a method's first injector and shows the derived phase 2
 * volume and total injection time. SetData stores the method data in m_dataInfo and calls SetupUI,
 * which fills the combo boxes from generated value lists, selects the stored values and runs
 * ComputeTotalTime. The volume and flowrate combo handlers rerun that calculation when the user
 * picks a value, and the shared m_Init flag makes them skip it while the UI is being filled.
 * GetData parses the combo text back into FirstInjectorData, ValidateData checks phase 1 plus
 * phase 3 volume against the total sample volume, and IsModified compares the screen with a data
 * object. Parse and other errors are logged, not rethrown.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Drawing;
using System.ComponentModel;

using Brimerel.TriPlusII.DataObjects;
using Brimerel.TriPlusII.Utilities;


namespace Brimerel.TriPlusII.Controls
{
	/// <summary>
	/// Overrides the MethodBaseCtrl data hooks; all reads and writes go through
	/// dataInfo.FirstInjectorData.
	/// </summary>
	public class LVInjectionSpeedCtrl : MethodBaseCtrl
	{

		public LVInjectionSpeedCtrl() : base()
		{

			//This call is required by the Windows Form Designer.
			InitializeComponent();
			
			// Initialize the scroll zone.
			tableLayoutPanel.AutoScroll = true;
			// The minimum scroll size is the panel's designed size, so scroll bars appear once the
			// control is made smaller than its layout.
			tableLayoutPanel.AutoScrollMinSize = tableLayoutPanel.Size;
	
			//Add any initialization after the InitializeComponent() call
			Init();
		}

		public void GetData()
		{
			// Writes into the object stored by the last SetData call, not a copy.
			GetData(ref m_dataInfo);
		}

	    /// <summary>
		/// Makes sure setup information is written to the sampler data information.
		/// </summary>
		public override void GetData(ref TriPlusIIMethodData dataInfo)
		{
			// Each field is assigned right after its own parse, so a bad entry leaves earlier
			// fields updated and later ones unchanged. Phase 2 volume is never written because it
			// is only derived for display.
			try
			{
				// Select the Reference to the first injector
                TriPlusIIGenericData injectorData = dataInfo.FirstInjectorData;

                // Inject Parameters values

                injectorData.Phase1InjectionDepth = Int32.Parse(comboBoxPhase1InjectionDepth.Text);

                // Double.Parse uses the current culture, matching the format used to fill the
                // combo lists.
                injectorData.Phase1Flowrate = Double.Parse(comboBoxPhase1Flowrate.Text);
                injectorData.Phase1Volume = Double.Parse(comboBoxPhase1Volume.Text);

                injectorData.Phase2Flowrate = Double.Parse(comboBoxPhase2Flowrate.Text);

                injectorData.Phase3Volume = Double.Parse(comboBoxPhase3Volume.Text);
                injectorData.Phase3Flowrate = Double.Parse(comboBoxPhase3Flowrate.Text);
			}
			catch (Exception err)
			{
				LogUtility.LogError(err);
			}
		}

		/// <summary>
		/// Set the user setup values from the sampler configuration.
		/// </summary>
       	public override void SetData(TriPlusIIMethodData dataInfo)
		{
			try
			{
                // A null argument returns early and keeps the previously stored data.
                if (dataInfo == null)
                    return;

                // While m_Init is true, the SelectedIndexChanged events raised by SetupUI's
                // clearing and selecting skip recalculation. The finally block clears the flag
                // even when setup fails.
                m_Init = true;
                m_dataInfo = dataInfo;

                SetupUI(dataInfo);
			}
			catch (Exception err)
			{
				LogUtility.LogError(err);
			}
			finally
			{
				m_Init = false;
			}

		}

		/// <summary>
		/// Checks that the phase volumes do not exceed the sample volume.
		/// </summary>
		public override bool ValidateData(bool isOverride, ref string errMsg)
		{
			// Only the volume check returns false; an exception is logged and validation still
			// passes.
			bool retVal = true;

			// A null errMsg means the caller wants a message box; a non-null one asks for the text
			// to be returned instead.
			if (errMsg != null)
			{
				errMsg = "";
			}

			try
			{
                // The volume rule is checked only when InjectionSpeed is 0.
                if (m_dataInfo.FirstInjectorData.InjectionSpeed == 0)
                {
                    // Example: phase 1 volume 2.0 and phase 3 volume 1.0 give 3.0, which fails
                    // against a total sample volume of 2.5.
                    double totalVolume
                        = m_dataInfo.FirstInjectorData.Phase1Volume + m_dataInfo.FirstInjectorData.Phase3Volume;

                    // Includes air volume and, in needle solvent wash mode, solvent and air gap
                    // volumes, as computed by GetSampleTotalVolume.
                    double sampleVolume = GetSampleTotalVolume(m_dataInfo);

                    if (totalVolume > sampleVolume)
                    {
                        if (errMsg == null)
						{
						    MessageBox.Show(this, ResourceUtility.GetString("LVInjectionSpeedCtrl_ErrorMessage_TotalVolume")
                                , GenericUtilities.GetDeviceName(m_dataInfo.Configuration.TriPlusType)
                                , MessageBoxButtons.OK
                                , MessageBoxIcon.Error);
						}
						else
						{
                            errMsg = ResourceUtility.GetString("LVInjectionSpeedCtrl_ErrorMessage_TotalVolume");
                        }
						return false;
					}
				}
			}
			catch (Exception err)
			{
				LogUtility.LogError(err);
			}

			return retVal;
		}

		/// <summary>
		/// Setup UI with dataInfo
		/// </summary>
		public override void SetupUI(TriPlusIIMethodData dataInfo)
		{
			try
			{
				if (dataInfo != null)
				{
                    // Depth entries run from MinInjectionDepth up to the syringe's needle length
                    // limit in steps of 1.
                    List<string> syringeDepthItems = NumberGeneratorUtility.DoubleNumbers(TriPlusIIMethodData.MinInjectionDepth
                        , dataInfo.FirstInjectorData.SyringeMaxNeedleLengthLimit(), 1, NumberGeneratorUtility.BigNumberFormat);

                    // combo box for injection depth for syringe
                    comboBoxPhase1InjectionDepth.Items.Clear();
					// Each list is cleared before filling so repeated SetupUI calls don't
					// duplicate entries.
					AddItemsToComboBox(ref comboBoxPhase1InjectionDepth, syringeDepthItems);
                    SetSelectedIndex(ref comboBoxPhase1InjectionDepth
                        , dataInfo.FirstInjectorData.Phase1InjectionDepthString);


					// combo box for injection speed for syringe
                    List<string> injectionSpeeds = NumberGeneratorUtility.DoubleNumbers(TriPlusIIMethodData.MinInjectionSpeedProgrammed
                        , TriPlusIIMethodData.MaxInjectionSpeedProgrammed
                        , 0.1
						, NumberGeneratorUtility.DoubleFormat);


                    // phase 1 speed
                    comboBoxPhase1Flowrate.Items.Clear();
                    // All three flowrate combos share one list, stepping by 0.1 between the
                    // programmed minimum and maximum injection speeds.
                    AddItemsToComboBox(ref comboBoxPhase1Flowrate, injectionSpeeds);
                    SetSelectedIndex(ref comboBoxPhase1Flowrate
                        , dataInfo.FirstInjectorData.Phase1FlowrateString);


                    // phase 2 speed
                    comboBoxPhase2Flowrate.Items.Clear();
					AddItemsToComboBox(ref comboBoxPhase2Flowrate, injectionSpeeds);
                    SetSelectedIndex(ref comboBoxPhase2Flowrate
                        , dataInfo.FirstInjectorData.Phase2FlowrateString);


                    // phase 3 speed
                    comboBoxPhase3Flowrate.Items.Clear();
					AddItemsToComboBox(ref comboBoxPhase3Flowrate, injectionSpeeds);
                    SetSelectedIndex(ref comboBoxPhase3Flowrate
                        , dataInfo.FirstInjectorData.Phase3FlowrateString);


					// combo box for injection volume for syringe
                    List<string> syringeVolume = NumberGeneratorUtility.VolumeNumbers(dataInfo.FirstInjectorData.MaxSyringeVolume());

					// Both phase volume combos are limited by the syringe's maximum volume.
					comboBoxPhase1Volume.Items.Clear();
					AddItemsToComboBox(ref comboBoxPhase1Volume, syringeVolume);
                    SetSelectedIndex(ref comboBoxPhase1Volume, dataInfo.FirstInjectorData.Phase1VolumeString);

					comboBoxPhase3Volume.Items.Clear();
					AddItemsToComboBox(ref comboBoxPhase3Volume, syringeVolume);
                    SetSelectedIndex(ref comboBoxPhase3Volume, dataInfo.FirstInjectorData.Phase3VolumeString);

                    // ComputeTotalTime overwrites this with the total that includes air and wash
                    // volumes.
                    textBoxSampleVolume.Text = dataInfo.FirstInjectorData.SampleVolumeString;
					textBoxMethodInjectionDepthValue.Text = dataInfo.FirstInjectorData.InjectionDepthString;

                    // Must run after the combos are filled and selected, because it parses their
                    // text.
                    ComputeTotalTime(dataInfo);
                }
			}
			catch (Exception err)
			{
				LogUtility.LogError(err);
			}
		}


		/// <summary>
		/// Phase 2 takes whatever volume phases 1 and 3 leave, and each phase's time is its volume
		/// divided by its flowrate. Parsing throws if a combo holds non-numeric text, and callers
		/// log that error.
		/// </summary>
		private void ComputeTotalTime(TriPlusIIMethodData dataInfo)
		{
            double sampleVolume = GetSampleTotalVolume(dataInfo);

            Int32.Parse(comboBoxPhase1InjectionDepth.Text);
			double phase1Flowrate = double.Parse(comboBoxPhase1Flowrate.Text);
			double phase1Volume = double.Parse(comboBoxPhase1Volume.Text);

			double phase2Flowrate = double.Parse(comboBoxPhase2Flowrate.Text);

			double phase3Volume = double.Parse(comboBoxPhase3Volume.Text);
			double phase3Flowrate = double.Parse(comboBoxPhase3Flowrate.Text);

			// Shows the total sample volume to one decimal, for example 2.7.
			textBoxSampleVolume.Text = String.Format("{0:##0.0}", sampleVolume);


			// Example: total 5.0, phase 1 volume 1.0 and phase 3 volume 0.5 leave 3.5 for phase 2.
			// With flowrates 2.0, 1.0 and 0.5 the text reads "0.500 + 3.500 + 1.000 = 5.000". A
			// zero flowrate gives an infinite double, not an exception.
			if (sampleVolume >= (phase1Volume + phase3Volume))
			{
				double phase2Volume = sampleVolume - phase1Volume - phase3Volume;

				textBoxPhase2Volume.Text = String.Format("{0:##0.0}", phase2Volume);

				double time = (phase1Volume / phase1Flowrate) + (phase2Volume / phase2Flowrate) + (phase3Volume / phase3Flowrate);

                textBoxInjectionTime.Text = String.Format("{0:##0.000}", phase1Volume / phase1Flowrate)
                    + String.Format(" + {0:##0.000}", phase2Volume / phase2Flowrate)
                    + String.Format(" + {0:##0.000}", phase3Volume / phase3Flowrate)
                    + String.Format(" = {0:##0.000}", time);
			}
			else
			{
				// When phases 1 and 3 exceed the total, phase 2 is cleared and a resource message
				// replaces the time.
				textBoxPhase2Volume.Text = "";
				textBoxInjectionTime.Text = ResourceUtility.GetString("LVInjectionSpeedCtrl_Text_InvalidData");
            }
        }


        /// <summary>
        /// Example: sample 1.0 and air 0.5 give 1.5. In the needle solvent wash mode, solvent 1.0
        /// and air gap 0.2 raise it to 2.7.
        /// </summary>
        private double GetSampleTotalVolume(TriPlusIIMethodData dataInfo)
        {
            double sampleVolume = dataInfo.FirstInjectorData.SampleVolume + dataInfo.FirstInjectorData.AirVolume;

            // Compares the mode against its resource key string exactly.
            if (dataInfo.InjectionMode == "InjectionMode_Needle_Solvent_Wash")
            {
                sampleVolume += dataInfo.SolventVolume + dataInfo.AirGapVolume;
            }

            return sampleVolume;
        }

		/// <summary>
		/// Checks whether the displayed values differ from the setup values
		/// </summary>
		public override bool IsModified(TriPlusIIMethodData dataInfo)
		{
			try
			{
				// The first differing field returns true. A parse exception is logged and reported
				// as modified.
				if (dataInfo == null)
					return false;

                TriPlusIIGenericData injectorData = dataInfo.FirstInjectorData;

                // Depth and volumes are compared as text, so "01" differs from "1"; flowrates are
                // parsed and compared as exact doubles.
                if (0 != String.Compare(comboBoxPhase1InjectionDepth.Text, injectorData.Phase1InjectionDepth.ToString()))
                    return true;

                if (Double.Parse(comboBoxPhase1Flowrate.Text) != injectorData.Phase1Flowrate)
                    return true;

				if (0 != String.Compare(comboBoxPhase1Volume.Text, injectorData.Phase1VolumeString))
                    return true;

                if (Double.Parse(comboBoxPhase2Flowrate.Text) != injectorData.Phase2Flowrate)
                    return true;

                if (0 != String.Compare(comboBoxPhase3Volume.Text, injectorData.Phase3VolumeString))
					return true;

                if (Double.Parse(comboBoxPhase3Flowrate.Text) != injectorData.Phase3Flowrate)
					return true;
			}
			catch (Exception err)
			{
				LogUtility.LogError(err);
				return true;
			}

			return false;
		}

		/// <summary>
		/// Empty hook called once by the constructor after InitializeComponent.
		/// </summary>
		void Init()
		{
			// Add any Init after the InitializeComponent() call
		}

		private void comboBoxPhase1Volume_SelectedIndexChanged(System.Object sender, System.EventArgs e)
		{
			// Skips recalculation while SetData fills the UI, and sets the flag during the
			// calculation to block nested events. The depth combo has no handler, so depth changes
			// don't trigger a recalculation.
			if (! m_Init)
			{
				try
				{
					m_Init = true;
					ComputeTotalTime(m_dataInfo);
				}
				catch (Exception err)
				{
					LogUtility.LogError(err);
				}
				finally
				{
					m_Init = false;
				}
			}
		}

		/// <summary>
		/// Same guarded recalculation as the phase 1 volume handler.
		/// </summary>
		private void comboBoxPhase1Flowrate_SelectedIndexChanged(System.Object sender, System.EventArgs e)
		{
			if (! m_Init)
			{
				try
				{
					m_Init = true;
					ComputeTotalTime(m_dataInfo);
				}
				catch (Exception err)
				{
					LogUtility.LogError(err);
				}
				finally
				{
					m_Init = false;
				}
			}
		}

		/// <summary>
		/// Same guarded recalculation for the phase 2 flowrate.
		/// </summary>
		private void comboBoxPhase2Flowrate_SelectedIndexChanged(System.Object sender, System.EventArgs e)
		{
			if (! m_Init)
			{
				try
				{
					m_Init = true;
					ComputeTotalTime(m_dataInfo);
				}
				catch (Exception err)
				{
					LogUtility.LogError(err);
				}
				finally
				{
					m_Init = false;
				}
			}
		}

		/// <summary>
		/// Same guarded recalculation for the phase 3 volume.
		/// </summary>
		private void comboBoxPhase3Volume_SelectedIndexChanged(System.Object sender, System.EventArgs e)
		{
			if (! m_Init)
			{
				try
				{
					m_Init = true;
					ComputeTotalTime(m_dataInfo);
				}
				catch (Exception err)
				{
					LogUtility.LogError(err);
				}
				finally
				{
					m_Init = false;
				}
			}
		}

		/// <summary>
		/// Same guarded recalculation for the phase 3 flowrate.
		/// </summary>
		private void comboBoxPhase3Flowrate_SelectedIndexChanged(object sender, EventArgs e)
		{
			if ((!m_Init))
			{
				try
				{
					m_Init = true;
					this.ComputeTotalTime(m_dataInfo);
				}
				catch (Exception exception)
				{
					LogUtility.LogError(exception);
				}
				finally
				{
					this.m_Init = false;
				}
			}
		}

        #region Windows Form Designer generated code

		//Form overrides dispose to clean up the component list.
		protected override void Dispose(bool disposing)
		{
			// Designer components are released only on an explicit Dispose, not from a finalizer.
			if (disposing)
			{
				if (!(components == null))
				{
					components.Dispose();
				}
			}
			base.Dispose(disposing);
		}

		//NOTE: The following procedure is required by the Windows Form Designer
		//It can be modified using the Windows Form Designer.  
		//Do not modify it using the code editor.
		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(LVInjectionSpeedCtrl));
			this.tableLayoutPanel = new System.Windows.Forms.TableLayoutPanel();
			this.frmLVParameters = new System.Windows.Forms.GroupBox();
			this.textBoxPhase2Volume = new System.Windows.Forms.TextBox();
			this.LabelPhase2Volume = new System.Windows.Forms.Label();
			this.comboBoxPhase3Flowrate = new AutoCompleteComboBox();
			this.LabelPhase3Flowrate = new System.Windows.Forms.Label();
			this.textBoxInjectionTime = new System.Windows.Forms.TextBox();
			this.textBoxSampleVolume = new System.Windows.Forms.TextBox();
			this.textBoxMethodInjectionDepthValue = new System.Windows.Forms.TextBox();
			this.drawLineCtrl8 = new DrawLineCtrl();
			this.drawLineCtrl7 = new DrawLineCtrl();
			this.drawLineCtrl4 = new DrawLineCtrl();
			this.comboBoxPhase2Flowrate = new AutoCompleteComboBox();
			this.drawLineCtrl6 = new DrawLineCtrl();
			this.drawLineCtrl3 = new DrawLineCtrl();
			this.drawLineCtrl5 = new DrawLineCtrl();
			this.drawLineCtrl2 = new DrawLineCtrl();
			this.drawLineCtrl1 = new DrawLineCtrl();
			this.drawLineCtrl = new DrawLineCtrl();
			this.comboBoxPhase1Flowrate = new AutoCompleteComboBox();
			this.comboBoxPhase3Volume = new AutoCompleteComboBox();
			this.comboBoxPhase1Volume = new AutoCompleteComboBox();
			this.comboBoxPhase1InjectionDepth = new AutoCompleteComboBox();
			this.lblInjectionLevel2 = new System.Windows.Forms.Label();
			this._Label_InjPhase_0 = new System.Windows.Forms.Label();
			this._Label_InjPhase_1 = new System.Windows.Forms.Label();
			this._Label_InjPhase_2 = new System.Windows.Forms.Label();
			this.LabelPhase3Volume = new System.Windows.Forms.Label();
			this.LabelPhase1Flowrate = new System.Windows.Forms.Label();
			this.LabelPhase1Volume = new System.Windows.Forms.Label();
			this.LabelPhase2Flowrate = new System.Windows.Forms.Label();
			this.LabelSampleVolume = new System.Windows.Forms.Label();
			this.Label7 = new System.Windows.Forms.Label();
			this.lblInjectionLevel = new System.Windows.Forms.Label();
			this.tableLayoutPanel.SuspendLayout();
			this.frmLVParameters.SuspendLayout();
			this.SuspendLayout();
			// 
			// tableLayoutPanel
			// 
			resources.ApplyResources(this.tableLayoutPanel, "tableLayoutPanel");
			this.tableLayoutPanel.Controls.Add(this.frmLVParameters, 0, 0);
			this.tableLayoutPanel.Name = "tableLayoutPanel";
			// 
			// frmLVParameters
			// 
			this.frmLVParameters.BackColor = System.Drawing.SystemColors.Control;
			this.frmLVParameters.Controls.Add(this.textBoxPhase2Volume);
			this.frmLVParameters.Controls.Add(this.LabelPhase2Volume);
			this.frmLVParameters.Controls.Add(this.comboBoxPhase3Flowrate);
			this.frmLVParameters.Controls.Add(this.LabelPhase3Flowrate);
			this.frmLVParameters.Controls.Add(this.textBoxInjectionTime);
			this.frmLVParameters.Controls.Add(this.textBoxSampleVolume);
			this.frmLVParameters.Controls.Add(this.textBoxMethodInjectionDepthValue);
			this.frmLVParameters.Controls.Add(this.drawLineCtrl8);
			this.frmLVParameters.Controls.Add(this.drawLineCtrl7);
			this.frmLVParameters.Controls.Add(this.drawLineCtrl4);
			this.frmLVParameters.Controls.Add(this.comboBoxPhase2Flowrate);
			this.frmLVParameters.Controls.Add(this.drawLineCtrl6);
			this.frmLVParameters.Controls.Add(this.drawLineCtrl3);
			this.frmLVParameters.Controls.Add(this.drawLineCtrl5);
			this.frmLVParameters.Controls.Add(this.drawLineCtrl2);
			this.frmLVParameters.Controls.Add(this.drawLineCtrl1);
			this.frmLVParameters.Controls.Add(this.drawLineCtrl);
			this.frmLVParameters.Controls.Add(this.comboBoxPhase1Flowrate);
			this.frmLVParameters.Controls.Add(this.comboBoxPhase3Volume);
			this.frmLVParameters.Controls.Add(this.comboBoxPhase1Volume);
			this.frmLVParameters.Controls.Add(this.comboBoxPhase1InjectionDepth);
			this.frmLVParameters.Controls.Add(this.lblInjectionLevel2);
			this.frmLVParameters.Controls.Add(this._Label_InjPhase_0);
			this.frmLVParameters.Controls.Add(this._Label_InjPhase_1);
			this.frmLVParameters.Controls.Add(this._Label_InjPhase_2);
			this.frmLVParameters.Controls.Add(this.LabelPhase3Volume);
			this.frmLVParameters.Controls.Add(this.LabelPhase1Flowrate);
			this.frmLVParameters.Controls.Add(this.LabelPhase1Volume);
			this.frmLVParameters.Controls.Add(this.LabelPhase2Flowrate);
			this.frmLVParameters.Controls.Add(this.LabelSampleVolume);
			this.frmLVParameters.Controls.Add(this.Label7);
			this.frmLVParameters.Controls.Add(this.lblInjectionLevel);
			resources.ApplyResources(this.frmLVParameters, "frmLVParameters");
			this.frmLVParameters.ForeColor = System.Drawing.SystemColors.ControlText;
			this.frmLVParameters.Name = "frmLVParameters";
			this.frmLVParameters.TabStop = false;
			// 
			// textBoxPhase2Volume
			// 
			resources.ApplyResources(this.textBoxPhase2Volume, "textBoxPhase2Volume");
			this.textBoxPhase2Volume.Name = "textBoxPhase2Volume";
			this.textBoxPhase2Volume.ReadOnly = true;
			this.textBoxPhase2Volume.TabStop = false;
			// 
			// LabelPhase2Volume
			// 
			this.LabelPhase2Volume.BackColor = System.Drawing.SystemColors.Control;
			this.LabelPhase2Volume.Cursor = System.Windows.Forms.Cursors.Default;
			resources.ApplyResources(this.LabelPhase2Volume, "LabelPhase2Volume");
			this.LabelPhase2Volume.ForeColor = System.Drawing.SystemColors.ControlText;
			this.LabelPhase2Volume.Name = "LabelPhase2Volume";
			// 
			// comboBoxPhase3Flowrate
			// 
			this.comboBoxPhase3Flowrate.BackColor = System.Drawing.SystemColors.Window;
			this.comboBoxPhase3Flowrate.Cursor = System.Windows.Forms.Cursors.Default;
			resources.ApplyResources(this.comboBoxPhase3Flowrate, "comboBoxPhase3Flowrate");
			this.comboBoxPhase3Flowrate.ForeColor = System.Drawing.SystemColors.WindowText;
			this.comboBoxPhase3Flowrate.Name = "comboBoxPhase3Flowrate";
			this.comboBoxPhase3Flowrate.SelectedIndexChanged += new System.EventHandler(this.comboBoxPhase3Flowrate_SelectedIndexChanged);
			// 
			// LabelPhase3Flowrate
			// 
			resources.ApplyResources(this.LabelPhase3Flowrate, "LabelPhase3Flowrate");
			this.LabelPhase3Flowrate.BackColor = System.Drawing.SystemColors.Control;
			this.LabelPhase3Flowrate.Cursor = System.Windows.Forms.Cursors.Default;
			this.LabelPhase3Flowrate.ForeColor = System.Drawing.SystemColors.ControlText;
			this.LabelPhase3Flowrate.Name = "LabelPhase3Flowrate";
			// 
			// textBoxInjectionTime
			// 
			resources.ApplyResources(this.textBoxInjectionTime, "textBoxInjectionTime");
			this.textBoxInjectionTime.Name = "textBoxInjectionTime";
			this.textBoxInjectionTime.ReadOnly = true;
			this.textBoxInjectionTime.TabStop = false;
			// 
			// textBoxSampleVolume
			// 
			resources.ApplyResources(this.textBoxSampleVolume, "textBoxSampleVolume");
			this.textBoxSampleVolume.Name = "textBoxSampleVolume";
			this.textBoxSampleVolume.ReadOnly = true;
			this.textBoxSampleVolume.TabStop = false;
			// 
			// textBoxMethodInjectionDepthValue
			// 
			resources.ApplyResources(this.textBoxMethodInjectionDepthValue, "textBoxMethodInjectionDepthValue");
			this.textBoxMethodInjectionDepthValue.Name = "textBoxMethodInjectionDepthValue";
			this.textBoxMethodInjectionDepthValue.ReadOnly = true;
			this.textBoxMethodInjectionDepthValue.TabStop = false;
			// 
			// drawLineCtrl8
			// 
			this.drawLineCtrl8.BackColor = System.Drawing.Color.Transparent;
			this.drawLineCtrl8.ForeColor = System.Drawing.Color.Cyan;
			this.drawLineCtrl8.IsStraightLine = true;
			this.drawLineCtrl8.LineType = DrawLineCtrl.eLineType.Straight_1;
			this.drawLineCtrl8.LineWidth = 5;
			resources.ApplyResources(this.drawLineCtrl8, "drawLineCtrl8");
			this.drawLineCtrl8.Name = "drawLineCtrl8";
			// 
			// drawLineCtrl7
			// 
			this.drawLineCtrl7.BackColor = System.Drawing.Color.Transparent;
			this.drawLineCtrl7.ForeColor = System.Drawing.Color.Cyan;
			this.drawLineCtrl7.IsStraightLine = true;
			this.drawLineCtrl7.LineType = DrawLineCtrl.eLineType.Straight_1;
			this.drawLineCtrl7.LineWidth = 5;
			resources.ApplyResources(this.drawLineCtrl7, "drawLineCtrl7");
			this.drawLineCtrl7.Name = "drawLineCtrl7";
			// 
			// drawLineCtrl4
			// 
			this.drawLineCtrl4.BackColor = System.Drawing.Color.Transparent;
			this.drawLineCtrl4.IsStraightLine = true;
			this.drawLineCtrl4.LineType = DrawLineCtrl.eLineType.Straight_2;
			this.drawLineCtrl4.LineWidth = 1;
			resources.ApplyResources(this.drawLineCtrl4, "drawLineCtrl4");
			this.drawLineCtrl4.Name = "drawLineCtrl4";
			this.drawLineCtrl4.Tag = "Straight_2";
			// 
			// comboBoxPhase2Flowrate
			// 
			this.comboBoxPhase2Flowrate.BackColor = System.Drawing.SystemColors.Window;
			this.comboBoxPhase2Flowrate.Cursor = System.Windows.Forms.Cursors.Default;
			resources.ApplyResources(this.comboBoxPhase2Flowrate, "comboBoxPhase2Flowrate");
			this.comboBoxPhase2Flowrate.ForeColor = System.Drawing.SystemColors.WindowText;
			this.comboBoxPhase2Flowrate.Name = "comboBoxPhase2Flowrate";
			this.comboBoxPhase2Flowrate.SelectedIndexChanged += new System.EventHandler(this.comboBoxPhase2Flowrate_SelectedIndexChanged);
			// 
			// drawLineCtrl6
			// 
			this.drawLineCtrl6.BackColor = System.Drawing.Color.Transparent;
			this.drawLineCtrl6.ForeColor = System.Drawing.Color.Cyan;
			this.drawLineCtrl6.IsStraightLine = true;
			this.drawLineCtrl6.LineType = DrawLineCtrl.eLineType.Straight_1;
			this.drawLineCtrl6.LineWidth = 5;
			resources.ApplyResources(this.drawLineCtrl6, "drawLineCtrl6");
			this.drawLineCtrl6.Name = "drawLineCtrl6";
			// 
			// drawLineCtrl3
			// 
			this.drawLineCtrl3.BackColor = System.Drawing.Color.Transparent;
			this.drawLineCtrl3.IsStraightLine = true;
			this.drawLineCtrl3.LineType = DrawLineCtrl.eLineType.Straight_2;
			this.drawLineCtrl3.LineWidth = 1;
			resources.ApplyResources(this.drawLineCtrl3, "drawLineCtrl3");
			this.drawLineCtrl3.Name = "drawLineCtrl3";
			this.drawLineCtrl3.Tag = "Straight_2";
			// 
			// drawLineCtrl5
			// 
			this.drawLineCtrl5.BackColor = System.Drawing.Color.Transparent;
			this.drawLineCtrl5.ForeColor = System.Drawing.Color.Cyan;
			this.drawLineCtrl5.IsStraightLine = true;
			this.drawLineCtrl5.LineType = DrawLineCtrl.eLineType.Diagonal_1;
			this.drawLineCtrl5.LineWidth = 3;
			resources.ApplyResources(this.drawLineCtrl5, "drawLineCtrl5");
			this.drawLineCtrl5.Name = "drawLineCtrl5";
			this.drawLineCtrl5.Tag = "";
			// 
			// drawLineCtrl2
			// 
			this.drawLineCtrl2.BackColor = System.Drawing.Color.Transparent;
			this.drawLineCtrl2.IsStraightLine = true;
			this.drawLineCtrl2.LineType = DrawLineCtrl.eLineType.Straight_1;
			this.drawLineCtrl2.LineWidth = 1;
			resources.ApplyResources(this.drawLineCtrl2, "drawLineCtrl2");
			this.drawLineCtrl2.Name = "drawLineCtrl2";
			// 
			// drawLineCtrl1
			// 
			this.drawLineCtrl1.BackColor = System.Drawing.Color.Transparent;
			this.drawLineCtrl1.IsStraightLine = true;
			this.drawLineCtrl1.LineType = DrawLineCtrl.eLineType.Straight_1;
			this.drawLineCtrl1.LineWidth = 1;
			resources.ApplyResources(this.drawLineCtrl1, "drawLineCtrl1");
			this.drawLineCtrl1.Name = "drawLineCtrl1";
			// 
			// drawLineCtrl
			// 
			this.drawLineCtrl.BackColor = System.Drawing.Color.Transparent;
			this.drawLineCtrl.ForeColor = System.Drawing.Color.Cyan;
			this.drawLineCtrl.IsStraightLine = true;
			this.drawLineCtrl.LineType = DrawLineCtrl.eLineType.Straight_1;
			this.drawLineCtrl.LineWidth = 5;
			resources.ApplyResources(this.drawLineCtrl, "drawLineCtrl");
			this.drawLineCtrl.Name = "drawLineCtrl";
			// 
			// comboBoxPhase1Flowrate
			// 
			this.comboBoxPhase1Flowrate.BackColor = System.Drawing.SystemColors.Window;
			this.comboBoxPhase1Flowrate.Cursor = System.Windows.Forms.Cursors.Default;
			resources.ApplyResources(this.comboBoxPhase1Flowrate, "comboBoxPhase1Flowrate");
			this.comboBoxPhase1Flowrate.ForeColor = System.Drawing.SystemColors.WindowText;
			this.comboBoxPhase1Flowrate.Name = "comboBoxPhase1Flowrate";
			this.comboBoxPhase1Flowrate.SelectedIndexChanged += new System.EventHandler(this.comboBoxPhase1Flowrate_SelectedIndexChanged);
			// 
			// comboBoxPhase3Volume
			// 
			this.comboBoxPhase3Volume.BackColor = System.Drawing.SystemColors.Window;
			this.comboBoxPhase3Volume.Cursor = System.Windows.Forms.Cursors.Default;
			resources.ApplyResources(this.comboBoxPhase3Volume, "comboBoxPhase3Volume");
			this.comboBoxPhase3Volume.ForeColor = System.Drawing.SystemColors.WindowText;
			this.comboBoxPhase3Volume.Name = "comboBoxPhase3Volume";
			this.comboBoxPhase3Volume.SelectedIndexChanged += new System.EventHandler(this.comboBoxPhase3Volume_SelectedIndexChanged);
			// 
			// comboBoxPhase1Volume
			// 
			this.comboBoxPhase1Volume.BackColor = System.Drawing.SystemColors.Window;
			this.comboBoxPhase1Volume.Cursor = System.Windows.Forms.Cursors.Default;
			resources.ApplyResources(this.comboBoxPhase1Volume, "comboBoxPhase1Volume");
			this.comboBoxPhase1Volume.ForeColor = System.Drawing.SystemColors.WindowText;
			this.comboBoxPhase1Volume.Name = "comboBoxPhase1Volume";
			this.comboBoxPhase1Volume.SelectedIndexChanged += new System.EventHandler(this.comboBoxPhase1Volume_SelectedIndexChanged);
			// 
			// comboBoxPhase1InjectionDepth
			// 
			this.comboBoxPhase1InjectionDepth.BackColor = System.Drawing.SystemColors.Window;
			this.comboBoxPhase1InjectionDepth.Cursor = System.Windows.Forms.Cursors.Default;
			resources.ApplyResources(this.comboBoxPhase1InjectionDepth, "comboBoxPhase1InjectionDepth");
			this.comboBoxPhase1InjectionDepth.ForeColor = System.Drawing.SystemColors.WindowText;
			this.comboBoxPhase1InjectionDepth.Name = "comboBoxPhase1InjectionDepth";
			// 
			// lblInjectionLevel2
			// 
			this.lblInjectionLevel2.BackColor = System.Drawing.SystemColors.Control;
			this.lblInjectionLevel2.Cursor = System.Windows.Forms.Cursors.Default;
			resources.ApplyResources(this.lblInjectionLevel2, "lblInjectionLevel2");
			this.lblInjectionLevel2.ForeColor = System.Drawing.SystemColors.ControlText;
			this.lblInjectionLevel2.Name = "lblInjectionLevel2";
			// 
			// _Label_InjPhase_0
			// 
			this._Label_InjPhase_0.BackColor = System.Drawing.SystemColors.Control;
			this._Label_InjPhase_0.Cursor = System.Windows.Forms.Cursors.Default;
			resources.ApplyResources(this._Label_InjPhase_0, "_Label_InjPhase_0");
			this._Label_InjPhase_0.ForeColor = System.Drawing.SystemColors.ControlText;
			this._Label_InjPhase_0.Name = "_Label_InjPhase_0";
			// 
			// _Label_InjPhase_1
			// 
			this._Label_InjPhase_1.BackColor = System.Drawing.SystemColors.Control;
			this._Label_InjPhase_1.Cursor = System.Windows.Forms.Cursors.Default;
			resources.ApplyResources(this._Label_InjPhase_1, "_Label_InjPhase_1");
			this._Label_InjPhase_1.ForeColor = System.Drawing.SystemColors.ControlText;
			this._Label_InjPhase_1.Name = "_Label_InjPhase_1";
			// 
			// _Label_InjPhase_2
			// 
			this._Label_InjPhase_2.BackColor = System.Drawing.SystemColors.Control;
			this._Label_InjPhase_2.Cursor = System.Windows.Forms.Cursors.Default;
			resources.ApplyResources(this._Label_InjPhase_2, "_Label_InjPhase_2");
			this._Label_InjPhase_2.ForeColor = System.Drawing.SystemColors.ControlText;
			this._Label_InjPhase_2.Name = "_Label_InjPhase_2";
			// 
			// LabelPhase3Volume
			// 
			this.LabelPhase3Volume.BackColor = System.Drawing.SystemColors.Control;
			this.LabelPhase3Volume.Cursor = System.Windows.Forms.Cursors.Default;
			resources.ApplyResources(this.LabelPhase3Volume, "LabelPhase3Volume");
			this.LabelPhase3Volume.ForeColor = System.Drawing.SystemColors.ControlText;
			this.LabelPhase3Volume.Name = "LabelPhase3Volume";
			// 
			// LabelPhase1Flowrate
			// 
			resources.ApplyResources(this.LabelPhase1Flowrate, "LabelPhase1Flowrate");
			this.LabelPhase1Flowrate.BackColor = System.Drawing.SystemColors.Control;
			this.LabelPhase1Flowrate.Cursor = System.Windows.Forms.Cursors.Default;
			this.LabelPhase1Flowrate.ForeColor = System.Drawing.SystemColors.ControlText;
			this.LabelPhase1Flowrate.Name = "LabelPhase1Flowrate";
			// 
			// LabelPhase1Volume
			// 
			this.LabelPhase1Volume.BackColor = System.Drawing.SystemColors.Control;
			this.LabelPhase1Volume.Cursor = System.Windows.Forms.Cursors.Default;
			resources.ApplyResources(this.LabelPhase1Volume, "LabelPhase1Volume");
			this.LabelPhase1Volume.ForeColor = System.Drawing.SystemColors.ControlText;
			this.LabelPhase1Volume.Name = "LabelPhase1Volume";
			// 
			// LabelPhase2Flowrate
			// 
			resources.ApplyResources(this.LabelPhase2Flowrate, "LabelPhase2Flowrate");
			this.LabelPhase2Flowrate.BackColor = System.Drawing.SystemColors.Control;
			this.LabelPhase2Flowrate.Cursor = System.Windows.Forms.Cursors.Default;
			this.LabelPhase2Flowrate.ForeColor = System.Drawing.SystemColors.ControlText;
			this.LabelPhase2Flowrate.Name = "LabelPhase2Flowrate";
			// 
			// LabelSampleVolume
			// 
			this.LabelSampleVolume.BackColor = System.Drawing.SystemColors.Control;
			this.LabelSampleVolume.Cursor = System.Windows.Forms.Cursors.Default;
			resources.ApplyResources(this.LabelSampleVolume, "LabelSampleVolume");
			this.LabelSampleVolume.ForeColor = System.Drawing.SystemColors.ControlText;
			this.LabelSampleVolume.Name = "LabelSampleVolume";
			// 
			// Label7
			// 
			resources.ApplyResources(this.Label7, "Label7");
			this.Label7.BackColor = System.Drawing.SystemColors.Control;
			this.Label7.Cursor = System.Windows.Forms.Cursors.Default;
			this.Label7.ForeColor = System.Drawing.SystemColors.ControlText;
			this.Label7.Name = "Label7";
			// 
			// lblInjectionLevel
			// 
			this.lblInjectionLevel.BackColor = System.Drawing.SystemColors.Control;
			this.lblInjectionLevel.Cursor = System.Windows.Forms.Cursors.Default;
			resources.ApplyResources(this.lblInjectionLevel, "lblInjectionLevel");
			this.lblInjectionLevel.ForeColor = System.Drawing.SystemColors.ControlText;
			this.lblInjectionLevel.Name = "lblInjectionLevel";
			// 
			// LVInjectionSpeedCtrl
			// 
			resources.ApplyResources(this, "$this");
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.BackColor = System.Drawing.SystemColors.Control;
			this.Controls.Add(this.tableLayoutPanel);
			this.Name = "LVInjectionSpeedCtrl";
			this.tableLayoutPanel.ResumeLayout(false);
			this.frmLVParameters.ResumeLayout(false);
			this.frmLVParameters.PerformLayout();
			this.ResumeLayout(false);
		}

		#endregion

		#region private variables

		private System.ComponentModel.IContainer components;
		private System.Windows.Forms.TableLayoutPanel tableLayoutPanel;
        /// <summary>
        /// Public so code outside this control can reach the group box, combos and labels.
        /// </summary>
        public System.Windows.Forms.GroupBox frmLVParameters;
		public AutoCompleteComboBox comboBoxPhase1Flowrate;
		public AutoCompleteComboBox comboBoxPhase3Volume;
		public AutoCompleteComboBox comboBoxPhase2Flowrate;
		public AutoCompleteComboBox comboBoxPhase1Volume;
        public AutoCompleteComboBox comboBoxPhase1InjectionDepth;
		public System.Windows.Forms.Label lblInjectionLevel2;
		public System.Windows.Forms.Label _Label_InjPhase_0;
		public System.Windows.Forms.Label _Label_InjPhase_1;
		public System.Windows.Forms.Label _Label_InjPhase_2;
		public System.Windows.Forms.Label LabelPhase3Volume;
		public System.Windows.Forms.Label LabelPhase1Flowrate;
		public System.Windows.Forms.Label LabelPhase1Volume;
		public System.Windows.Forms.Label LabelPhase2Flowrate;
		public System.Windows.Forms.Label LabelSampleVolume;
		public System.Windows.Forms.Label Label7;
		public System.Windows.Forms.Label lblInjectionLevel;

		private DrawLineCtrl drawLineCtrl;
		private DrawLineCtrl drawLineCtrl2;
		private DrawLineCtrl drawLineCtrl1;
		private DrawLineCtrl drawLineCtrl3;
		private DrawLineCtrl drawLineCtrl4;
		private DrawLineCtrl drawLineCtrl5;
		private DrawLineCtrl drawLineCtrl8;
		private DrawLineCtrl drawLineCtrl7;
		private DrawLineCtrl drawLineCtrl6;
		/// <summary>
		/// Read-only display of the method's own injection depth, next to the phase 1 depth combo.
		/// </summary>
		private System.Windows.Forms.TextBox textBoxMethodInjectionDepthValue;
		private System.Windows.Forms.TextBox textBoxSampleVolume;
		/// <summary>
		/// Read-only breakdown of the per-phase times and their sum, or the invalid data message.
		/// </summary>
		private System.Windows.Forms.TextBox textBoxInjectionTime;
		public AutoCompleteComboBox comboBoxPhase3Flowrate;
		public System.Windows.Forms.Label LabelPhase3Flowrate;
		/// <summary>
		/// Read-only, filled only by ComputeTotalTime and never written back to the data.
		/// </summary>
		private System.Windows.Forms.TextBox textBoxPhase2Volume;
		public System.Windows.Forms.Label LabelPhase2Volume;
		
		#endregion

	}

}
