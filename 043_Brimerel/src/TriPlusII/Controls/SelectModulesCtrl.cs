/*
 * A Windows Forms control that puts a list of sampler module templates (templateCtrl) in the left
 * panel of a split container and a module editor (editSamplerModuleCtrl) in the right panel.
 * SetData stores the method data and passes it to both children. Clicking a template does three
 * things in order: it loads that template file into a new data object, copies the current
 * connection state and instrument objects onto it, and shows the result in the editor. Clicks and
 * double clicks on the list are raised again as this control's own ClickItem and DoubleClickItem
 * events. GetData reads values back from the editor only, and each public method logs exceptions
 * instead of passing them on.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using Brimerel.TriPlusII.Utilities;
using Brimerel.TriPlusII.Interfaces;
using Brimerel.TriPlusII.DataObjects;

namespace Brimerel.TriPlusII.Controls
{
    #region Class : SelectModulesCtrl

    /// <summary>
    /// User control to for selecting sampler modules.
    /// </summary>
    public class SelectModulesCtrl : MethodBaseCtrl
    {
        #region Events

        /// <summary>
        /// DoubleClickItem event occurs when user double click a sample module.
        /// </summary>
        public event EventHandler DoubleClickItem = null;

        /// <summary>
        /// ClickItem event occurs when user clicks a sample module.
        /// </summary>
        public event EventHandler ClickItem = null;

        #endregion

        #region Constructors

        /// <summary>
        /// Constructor of SelectModulesCtrl.
        /// </summary>
        public SelectModulesCtrl()
            : base()
        {
            // An exception during construction is logged and swallowed, so the caller can receive
            // a partly built control instead of an error.
            try
            {
                InitializeComponent();
                // These subscriptions must come after InitializeComponent, because templateCtrl is
                // created there and is null before it.
                templateCtrl.DoubleClickItem += new EventHandler(templateCtrl_DoubleClickItem);
                templateCtrl.ClickItem += new EventHandler(templateCtrl_ClickItem);

                tableLayoutPanel1.AutoScroll = true;
                // Using the designer size as the minimum scroll size makes the panel show scroll
                // bars when the control is made smaller than that size, instead of squeezing its
                // contents.
                tableLayoutPanel1.AutoScrollMinSize = tableLayoutPanel1.Size;

                Init();
            }
            catch (Exception excep)
            {
                LogUtility.LogError(excep);
            }
        }

        #endregion

        #region Public properties

        /// <summary>
        /// Gets main control of this user control.
        /// </summary>
        public TemplateCtrl MainControl
        {
            get { return this.templateCtrl; }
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
                // The editor writes straight into the caller's object through the ref. m_dataInfo
                // is not read here, so a template chosen by clicking reaches the caller only
                // through what the editor holds.
                editSamplerModuleCtrl.GetData(ref dataInfo);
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
                    // m_Init is true only while the data is pushed into the children, and the
                    // finally block clears it even if a child throws.
                    m_Init = true;
                    // The click handler later takes IsConnected and InstrumentObjects from this
                    // object.
                    m_dataInfo = dataInfo;

                    SetupUI(dataInfo);

                    templateCtrl.SetData(dataInfo);
                    editSamplerModuleCtrl.SetData2(dataInfo);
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
                // IsModified returns false for every input, whether null or not.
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

        #endregion

        #region Private functions

        /// <summary>
        /// Initialize variable.
        /// </summary>
        private void Init()
        {

        }
        #endregion


        #region Event functions
        /// <summary>
        /// Click sample module item event.
        /// </summary>
        private void templateCtrl_ClickItem(object sender, EventArgs e)
        {
            try
            {
                // A null or empty path skips loading, but ClickItem is still raised below.
                string filePath = templateCtrl.GetData();
                if (!string.IsNullOrEmpty(filePath))
                {
                    TriPlusIIMethodData cfgOld = null;
                    // If loading throws, or leaves cfgOld null, the next line throws. The catch
                    // then logs it, and ClickItem is not raised for that click.
                    TriPlusIIMethodData.LoadTemplate(filePath, null, ref cfgOld);
                    // Only connection state and instrument objects are carried over from the
                    // current data; every other value comes from the loaded template.
                    cfgOld.IsConnected = m_dataInfo.IsConnected;
                    cfgOld.InstrumentObjects = m_dataInfo.InstrumentObjects;
                    m_dataInfo = cfgOld;
                    editSamplerModuleCtrl.SetData2(m_dataInfo);
                }
                // Raised after the editor has been updated, with this control as sender and null
                // event arguments, so handlers see the new template already shown.
                if (ClickItem != null)
                    ClickItem(this, null);
            }
            catch (Exception excep)
            {
                LogUtility.LogError(excep);
            }
        }

        /// <summary>
        /// Double click sample module item event.
        /// </summary>
        private void templateCtrl_DoubleClickItem(object sender, EventArgs e)
        {
            try
            {
                // Re-raised with this control as sender, so subscribers never see templateCtrl as
                // the source.
                if (DoubleClickItem != null)
                    DoubleClickItem(this, null);
            }
            catch (Exception excep)
            {
                LogUtility.LogError(excep);
            }
        }
        #endregion

        #region Component Designer generated code

        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        private System.Windows.Forms.TableLayoutPanel tableLayoutPanel1;
        private System.Windows.Forms.SplitContainer splitContainer2;
        private TemplateCtrl templateCtrl;
        private EditSamplerModuleCtrl editSamplerModuleCtrl;

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            // Follows the usual designer pattern: owned components are disposed only on an
            // explicit Dispose, not during finalization.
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
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(SelectModulesCtrl));
            this.tableLayoutPanel1 = new System.Windows.Forms.TableLayoutPanel();
            this.splitContainer2 = new System.Windows.Forms.SplitContainer();
            this.templateCtrl = new TemplateCtrl();
            this.editSamplerModuleCtrl = new EditSamplerModuleCtrl();
            this.tableLayoutPanel1.SuspendLayout();
            this.splitContainer2.Panel1.SuspendLayout();
            this.splitContainer2.Panel2.SuspendLayout();
            this.splitContainer2.SuspendLayout();
            this.SuspendLayout();
            // 
            // tableLayoutPanel1
            // 
            resources.ApplyResources(this.tableLayoutPanel1, "tableLayoutPanel1");
            this.tableLayoutPanel1.Controls.Add(this.splitContainer2, 0, 0);
            this.tableLayoutPanel1.Name = "tableLayoutPanel1";
            // 
            // splitContainer2
            // 
            this.splitContainer2.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            resources.ApplyResources(this.splitContainer2, "splitContainer2");
            this.splitContainer2.Name = "splitContainer2";
            // 
            // splitContainer2.Panel1
            // 
            this.splitContainer2.Panel1.Controls.Add(this.templateCtrl);
            // 
            // splitContainer2.Panel2
            // 
            this.splitContainer2.Panel2.Controls.Add(this.editSamplerModuleCtrl);
            // 
            // templateCtrl
            // 
            this.templateCtrl.BackColor = System.Drawing.SystemColors.Control;
            resources.ApplyResources(this.templateCtrl, "templateCtrl");
            this.templateCtrl.Name = "templateCtrl";
            // 
            // editSamplerModuleCtrl
            // 
            this.editSamplerModuleCtrl.BackColor = System.Drawing.SystemColors.Control;
            resources.ApplyResources(this.editSamplerModuleCtrl, "editSamplerModuleCtrl");
            this.editSamplerModuleCtrl.Name = "editSamplerModuleCtrl";
            // 
            // SelectModulesCtrl
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.SystemColors.Control;
            this.Controls.Add(this.tableLayoutPanel1);
            this.Name = "SelectModulesCtrl";
            this.tableLayoutPanel1.ResumeLayout(false);
            this.splitContainer2.Panel1.ResumeLayout(false);
            this.splitContainer2.Panel2.ResumeLayout(false);
            this.splitContainer2.ResumeLayout(false);
            this.ResumeLayout(false);
        }

        #endregion

    }


    #endregion
}
