/*
 * A Windows Forms control where the user picks a sampler working mode with radio buttons. Each
 * mode maps to a resource string that is used as a template file name. The template is loaded into
 * a new data object that keeps the current environment, configuration, connection state and
 * instrument objects, and the editor then shows it. SetData shows or hides the mode buttons
 * depending on TriPlusType, then loads the template for whichever button is checked. GetData reads
 * the editor values into the internal data, updates its object data, and returns a clone marked
 * CustomMethod. The OK button warns when disconnected and then publishes a DataChanged event named
 * for this instrument and view.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using Brimerel.TriPlusII.Utilities;
using Brimerel.TriPlusII.Interfaces;
using Brimerel.TriPlusII.Controls;
using Brimerel.TriPlusII.DataObjects;

namespace Brimerel.TriPlusII.Controls
{
    #region Class : SelectModulesCtrl2

    /// <summary>
    /// User control to for selecting sampler modules.
    /// </summary>
    public class SelectModulesCtrl2 : MethodBaseCtrl
    {
        #region Constructor

        /// <summary>
        /// Constructor of SelectModulesCtrl2.
        /// </summary>
        public SelectModulesCtrl2()
            : base()
        {
            // Construction errors are logged and swallowed, as in the other method views.
            try
            {
                InitializeComponent();

                tableLayoutPanel1.AutoScroll = true;
                // The designer size becomes the minimum scroll area, so shrinking the control
                // brings up scroll bars instead of compressing the layout.
                tableLayoutPanel1.AutoScrollMinSize = tableLayoutPanel1.Size;

                Init();
            }
            catch (Exception excep)
            {
                LogUtility.LogError(excep);
            }
        }

        #endregion

        #region Override

        /// <summary>
        /// GetData function in IVPView interface.
        /// </summary>
        /// <param name="dataInfo">data object</param>
        public override void GetData(ref TriPlusIIMethodData dataInfo)
        {
            try
            {
                // The editor writes into m_dataInfo, not into the caller's object, and
                // UpdateObjectData is then given that object's own MethodObjects together with the
                // object itself.
                editSamplerModuleCtrl.GetData(ref m_dataInfo);
                TriPlusIIMethodData.UpdateObjectData(m_dataInfo.MethodObjects, ref m_dataInfo);

                // The caller gets the result of Clone, not m_dataInfo, and WorkingMode is set to
                // CustomMethod only on that returned object. If Clone yields something other than
                // TriPlusIIMethodData, the as-cast gives null, the next line throws, and the error
                // is logged.
                dataInfo = m_dataInfo.Clone() as TriPlusIIMethodData;
                dataInfo.WorkingMode = eWorkingMode.CustomMethod;
            }
            catch (Exception excep)
            {
                LogUtility.LogError(excep);
            }
        }

        /// <summary>
        /// SetData function in IVPView interface.
        /// </summary>
        /// <param name="dataInfo">data object</param>
        public override void SetData(TriPlusIIMethodData dataInfo)
        {
            try
            {
                if (null != dataInfo)
                {
                    m_Init = true;
                    m_dataInfo = dataInfo;

                    // Only TriPlusType.TriPlus shows all five mode buttons; any other type uses a
                    // different title key and hides them. Hiding a button does not clear its
                    // Checked state, so the chain below still picks the template of whichever
                    // button was last checked.
                    if (m_dataInfo.Configuration.TriPlusType == eTriPlusType.TriPlus)
                    {
                        this.groupBoxWorkingMode.Text = ResourceUtility.GetString("SelectModulesCtrl_Title");
                        this.radioButtonGCHeadspace.Visible = true;
                        this.radioButtonSPME.Visible = true;
                        this.radioButtonSPMEArrow.Visible = true;
                        this.radioButtonGCLiquids.Visible = true;
                        this.radioButtonITEX.Visible = true;
                    }
                    else
                    {
                        this.groupBoxWorkingMode.Text = ResourceUtility.GetString("SelectModulesCtrl_Title_LS");
                        //Hide Liquids, HS, SPME, Arrow and ITEX selection
                        this.radioButtonGCHeadspace.Visible = false;
                        this.radioButtonSPME.Visible = false;
                        this.radioButtonSPMEArrow.Visible = false;
                        this.radioButtonGCLiquids.Visible = false;
                        this.radioButtonITEX.Visible = false;
                    }

                    SetupUI(dataInfo);

                    // The first checked button in this order decides the template. If none is
                    // checked, fileName keeps its previous value, which is empty before any
                    // selection.
                    if (radioButtonGCLiquids.Checked)
                    {
                        fileName = ResourceUtility.GetString("General_Liquid");
                    }
                    else if (radioButtonGCHeadspace.Checked)
                    {
                        fileName = ResourceUtility.GetString("General_HS");
                    }
                    else if (radioButtonSPME.Checked)
                    {
                        fileName = ResourceUtility.GetString("General_SPME");
                    }
                    else if (radioButtonSPMEArrow.Checked)
                    {
                        fileName = ResourceUtility.GetString("General_SPMEArrow");
                    }
                    else if (radioButtonITEX.Checked)
                    {
                        fileName = ResourceUtility.GetString("General_ITEX");
                    }

                    // Unlike the radio handlers, this call sits inside SetData's try block, so a
                    // load failure here is logged rather than passed on.
                    LoadTemplate();//load the templates for single instrument category
                }
            }
            catch (Exception excep)
            {
                LogUtility.LogError(excep);
            }
            finally
            {
                m_Init = false;
            }
        }

        /// <summary>
        /// IsModified function in IVPView interface.
        /// </summary>
        /// <param name="dataInfo">data object</param>
        /// <returns>Is modified.</returns>
        public override bool IsModified(TriPlusIIMethodData dataInfo)
        {
            try
            {
                // Returns false for every input, null or not.
                if (null == dataInfo) return false;
            }
            catch (Exception excep)
            {
                LogUtility.LogError(excep);
            }

            return false;
        }

        /// <summary>
        /// Initialize UI setting function.
        /// </summary>
        /// <param name="dataInfo">data object</param>
        public override void SetupUI(TriPlusIIMethodData dataInfo)
        {
            try
            {
                if (null == dataInfo) return;
            }
            catch (Exception excep)
            {
                LogUtility.LogError(excep);
            }
        }

        #endregion Override

        /// <summary>
        /// Initialize variable.
        /// </summary>
        private void Init()
        {

        }

        /// <summary>
        /// CheckedChanged fires both for the button being checked and for the one being cleared.
        /// The Checked test lets only the newly chosen mode load, so each switch loads exactly one
        /// template.
        /// </summary>
        private void radioButtonGCLiquids_CheckedChanged(object sender, EventArgs e)
        {
            if (radioButtonGCLiquids.Checked)
            {
                fileName = ResourceUtility.GetString("General_Liquid");
                //Load templates when user check radio.
                LoadTemplate();
            }
        }

        private void radioButtonGCHeadspace_CheckedChanged(object sender, EventArgs e)
        {
            if (radioButtonGCHeadspace.Checked)
            {
                fileName = ResourceUtility.GetString("General_HS");
                LoadTemplate();
            }
        }

        private void radioButtonSPME_CheckedChanged(object sender, EventArgs e)
        {
            if (radioButtonSPME.Checked)
            {
                fileName = ResourceUtility.GetString("General_SPME");
                LoadTemplate();
            }
        }

        private void radioButtonSPMEArrow_CheckedChanged(object sender, EventArgs e)
        {
            if (radioButtonSPMEArrow.Checked)
            {
                fileName = ResourceUtility.GetString("General_SPMEArrow");
                LoadTemplate();
            }
        }

        private void radioButtonITEX_CheckedChanged(object sender, EventArgs e)
        {
            if (radioButtonITEX.Checked)
            {
                fileName = ResourceUtility.GetString("General_ITEX");
                LoadTemplate();
            }
        }

        /// <summary>
        /// Holds the template name for the current mode. LoadTemplate reads it, and SetData and the
        /// radio handlers set it just before calling LoadTemplate.
        /// </summary>
        private string fileName = "";
        /// <summary>
        /// Reads four members of m_dataInfo, so it relies on SetData having supplied data first. It
        /// has no try block, so an error raised when called from a radio handler goes back to the
        /// radio button's event call.
        /// </summary>
        private void LoadTemplate()
        {
            TriPlusIIMethodData cfgOld = null;
            TriPlusIIMethodData.LoadTemplate(fileName, null, ref cfgOld);
            // Environment, configuration, connection state and instrument objects survive a mode
            // switch; every other value comes from the template.
            cfgOld.AppEnvironment = m_dataInfo.AppEnvironment;
            cfgOld.Configuration = m_dataInfo.Configuration;
            cfgOld.IsConnected = m_dataInfo.IsConnected;
            cfgOld.InstrumentObjects = m_dataInfo.InstrumentObjects;
            m_dataInfo = cfgOld;
            // From here on m_dataInfo is the template object, and GetData later reads the editor's
            // values into it.
            editSamplerModuleCtrl.SetData2(m_dataInfo);
        }

        private void buttonOK_Click(object sender, EventArgs e)
        {
            // The warning is only informational: the event below is published whether or not the
            // instrument is connected.
            if (!m_dataInfo.IsConnected)
            {
                string message = ResourceUtility.GetString("TemplateCtrl_WarningMessage_Disconnected");
                MessageBox.Show(this, message, GenericUtilities.GetDeviceName(m_dataInfo.Configuration.TriPlusType), MessageBoxButtons.OK, MessageBoxIcon.Warning);
            }
            // Logging InstID and ViewID matches the identifiers used to build the event name
            // below.
            LogUtility.LogMessage("buttonOK_Click - InstID:" + m_dataInfo.AppEnvironment.InstID + " ViewID:" + m_dataInfo.AppEnvironment.ViewID);
            // The event name is the prefix followed directly by InstID and then ViewID. For
            // example, InstID 1 and ViewID 2 give "EVENT_METHOD_EDITOR_NewMethod12". The payload
            // is the WorkingMode of m_dataInfo, which is the loaded template's mode and not the
            // CustomMethod set in GetData.
            EventUtility.PublishEvent(this,
                                      eEventType.DataChanged,
                               "EVENT_METHOD_EDITOR_NewMethod" + m_dataInfo.AppEnvironment.InstID + m_dataInfo.AppEnvironment.ViewID,
                                      m_dataInfo.WorkingMode);
        }

        #region Component Designer generated code

        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        private System.Windows.Forms.TableLayoutPanel tableLayoutPanel1;
        private System.Windows.Forms.GroupBox groupBoxWorkingMode;
        private System.Windows.Forms.RadioButton radioButtonSPME;
        private System.Windows.Forms.RadioButton radioButtonGCHeadspace;
        /// <summary>
        /// It is checked at design time before its CheckedChanged handler is attached, so
        /// construction loads no template even though Liquids is the default mode.
        /// </summary>
        private System.Windows.Forms.RadioButton radioButtonGCLiquids;
        private System.Windows.Forms.Button buttonOK;
        private EditSamplerModuleCtrl editSamplerModuleCtrl;
        private System.Windows.Forms.RadioButton radioButtonITEX;
        private System.Windows.Forms.RadioButton radioButtonSPMEArrow;

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            // Owned components are disposed only on an explicit Dispose call, not during
            // finalization.
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Required method for Designer support.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(SelectModulesCtrl2));
            this.tableLayoutPanel1 = new System.Windows.Forms.TableLayoutPanel();
            this.editSamplerModuleCtrl = new EditSamplerModuleCtrl();
            this.groupBoxWorkingMode = new System.Windows.Forms.GroupBox();
            this.radioButtonSPMEArrow = new System.Windows.Forms.RadioButton();
            this.radioButtonITEX = new System.Windows.Forms.RadioButton();
            this.buttonOK = new System.Windows.Forms.Button();
            this.radioButtonSPME = new System.Windows.Forms.RadioButton();
            this.radioButtonGCHeadspace = new System.Windows.Forms.RadioButton();
            this.radioButtonGCLiquids = new System.Windows.Forms.RadioButton();
            this.tableLayoutPanel1.SuspendLayout();
            this.groupBoxWorkingMode.SuspendLayout();
            this.SuspendLayout();
            // 
            // tableLayoutPanel1
            // 
            resources.ApplyResources(this.tableLayoutPanel1, "tableLayoutPanel1");
            this.tableLayoutPanel1.Controls.Add(this.editSamplerModuleCtrl, 0, 1);
            this.tableLayoutPanel1.Controls.Add(this.groupBoxWorkingMode, 0, 0);
            this.tableLayoutPanel1.Name = "tableLayoutPanel1";
            // 
            // editSamplerModuleCtrl
            // 
            this.editSamplerModuleCtrl.BackColor = System.Drawing.SystemColors.Control;
            resources.ApplyResources(this.editSamplerModuleCtrl, "editSamplerModuleCtrl");
            this.editSamplerModuleCtrl.Name = "editSamplerModuleCtrl";
            // 
            // groupBoxWorkingMode
            // 
            this.groupBoxWorkingMode.Controls.Add(this.radioButtonSPMEArrow);
            this.groupBoxWorkingMode.Controls.Add(this.radioButtonITEX);
            this.groupBoxWorkingMode.Controls.Add(this.buttonOK);
            this.groupBoxWorkingMode.Controls.Add(this.radioButtonSPME);
            this.groupBoxWorkingMode.Controls.Add(this.radioButtonGCHeadspace);
            this.groupBoxWorkingMode.Controls.Add(this.radioButtonGCLiquids);
            resources.ApplyResources(this.groupBoxWorkingMode, "groupBoxWorkingMode");
            this.groupBoxWorkingMode.Name = "groupBoxWorkingMode";
            this.groupBoxWorkingMode.TabStop = false;
            // 
            // radioButtonSPMEArrow
            // 
            resources.ApplyResources(this.radioButtonSPMEArrow, "radioButtonSPMEArrow");
            this.radioButtonSPMEArrow.Name = "radioButtonSPMEArrow";
            this.radioButtonSPMEArrow.UseVisualStyleBackColor = true;
            this.radioButtonSPMEArrow.CheckedChanged += new System.EventHandler(this.radioButtonSPMEArrow_CheckedChanged);
            // 
            // radioButtonITEX
            // 
            resources.ApplyResources(this.radioButtonITEX, "radioButtonITEX");
            this.radioButtonITEX.Name = "radioButtonITEX";
            this.radioButtonITEX.UseVisualStyleBackColor = true;
            this.radioButtonITEX.CheckedChanged += new System.EventHandler(this.radioButtonITEX_CheckedChanged);
            // 
            // buttonOK
            // 
            resources.ApplyResources(this.buttonOK, "buttonOK");
            this.buttonOK.Name = "buttonOK";
            this.buttonOK.Click += new System.EventHandler(this.buttonOK_Click);
            // 
            // radioButtonSPME
            // 
            resources.ApplyResources(this.radioButtonSPME, "radioButtonSPME");
            this.radioButtonSPME.Name = "radioButtonSPME";
            this.radioButtonSPME.UseVisualStyleBackColor = true;
            this.radioButtonSPME.CheckedChanged += new System.EventHandler(this.radioButtonSPME_CheckedChanged);
            // 
            // radioButtonGCHeadspace
            // 
            resources.ApplyResources(this.radioButtonGCHeadspace, "radioButtonGCHeadspace");
            this.radioButtonGCHeadspace.Name = "radioButtonGCHeadspace";
            this.radioButtonGCHeadspace.UseVisualStyleBackColor = true;
            this.radioButtonGCHeadspace.CheckedChanged += new System.EventHandler(this.radioButtonGCHeadspace_CheckedChanged);
            // 
            // radioButtonGCLiquids
            // 
            resources.ApplyResources(this.radioButtonGCLiquids, "radioButtonGCLiquids");
            this.radioButtonGCLiquids.Checked = true;
            this.radioButtonGCLiquids.Name = "radioButtonGCLiquids";
            this.radioButtonGCLiquids.TabStop = true;
            this.radioButtonGCLiquids.UseVisualStyleBackColor = true;
            this.radioButtonGCLiquids.CheckedChanged += new System.EventHandler(this.radioButtonGCLiquids_CheckedChanged);
            // 
            // SelectModulesCtrl2
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.SystemColors.Control;
            this.Controls.Add(this.tableLayoutPanel1);
            this.Name = "SelectModulesCtrl2";
            this.tableLayoutPanel1.ResumeLayout(false);
            this.groupBoxWorkingMode.ResumeLayout(false);
            this.groupBoxWorkingMode.PerformLayout();
            this.ResumeLayout(false);
        }

        #endregion
    }


    #endregion
}
