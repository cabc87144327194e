/*
 * Hosts a set of EditControlBase pages as tabs under a toolbar with Save, Report and Help buttons,
 * and acts as one editor for all of them. Assigning SubControls rebuilds the tabs and subscribes
 * to each page's ModifiedStateChanged, which recomputes the overall modified state and the Save
 * button. Switching tabs deactivates the old page first, snaps back if that page refuses, and then
 * activates the new one. AskUserAndSaveChanges validates the current tab and offers save, discard
 * or cancel, using the ConfirmChanges, DoSaveChanges and DiscardChanges hooks of derived classes.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using Mivotor.AdminConsole.UserManager.Properties;
using Mivotor.Chromeleon.Common.AdminConsole;
using Mivotor.Common.Controls;
using Mivotor.Chromeleon.Help;

namespace Mivotor.AdminConsole.UserManager.Common
{
    //------------------------------------------------------------------

    class MultiTabViewObjectControl : ViewObjectControl
    {
        //------------------------------------------------------------------

        private IContainer components;
        /// <summary>
        /// The two designer tab pages are cleared at run time by CreateTabPages and survive only in
        /// design mode.
        /// </summary>
        private TabControl tabControl1;
        private TabPage tabPage1;
        private TabPage tabPage2;
        /// <summary>
        /// Toolbar and buttons are protected so derived views can adjust them.
        /// </summary>
        protected ToolStrip toolStrip1;
        protected ToolStripButton toolStripButtonSave;
        protected ToolStripButton toolStripButtonReport;
        protected ToolStripButton toolStripButtonHelp;

        //------------------------------------------------------------------

        public MultiTabViewObjectControl()
        {
            InitializeComponent();
        }

        //------------------------------------------------------------------

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
                components.Dispose();
            base.Dispose(disposing);
        }

        //------------------------------------------------------------------

        List<EditControlBase> m_SubControls;

        //------------------------------------------------------------------

        /// <summary>
        /// Must not be set in design mode. Only used to get serialized or deserialized!
        /// </summary>
        [Browsable(false)]
        [System.ComponentModel.DesignerSerializationVisibility(
            System.ComponentModel.DesignerSerializationVisibility.Hidden)]
        public IEnumerable<EditControlBase> SubControls
        {
            get
            {
                // The internal list itself is returned, not a copy.
                return m_SubControls;
            }
            set
            {
                // A copy of the sequence is stored, so later changes to the caller's collection
                // don't alter the tabs; null means no pages.
                if (value == null)
                    m_SubControls = null;
                else
                    m_SubControls = new List<EditControlBase>(value);
                // Every assignment rebuilds all tabs.
                CreateTabPages();
            }
        }

        //------------------------------------------------------------------

        [Browsable(false)]
        [System.ComponentModel.DesignerSerializationVisibility(
            System.ComponentModel.DesignerSerializationVisibility.Hidden)]
        public EditControlBase ActiveEditControl
        {
            get 
            {
                // No page is active in the designer.
                if (DesignMode)
                    return null;

                // this can happen if the currently selected entry was deleted
                if (tabControl1.SelectedTab == null)
                    return null;

                // Tabs built by CreateTabPages each hold one EditControlBase; a tab without one
                // makes GetControlFromTabPage throw.
                return GetControlFromTabPage(tabControl1.SelectedTab);
            }
        }

        //------------------------------------------------------------------

        [Browsable(false)]
        [System.ComponentModel.DesignerSerializationVisibility(
            System.ComponentModel.DesignerSerializationVisibility.Hidden)]
        public virtual string SaveMessageText
        {
            get
            {
                // Text of the prompt shown by ShowSaveChangesMessageBox; derived views can
                // override it.
                if (DesignMode)
                    return null;
                else
                    return "Save Changes?";
            }
        }

        //------------------------------------------------------------------

        #region Overrides of EditControlBase

        //------------------------------------------------------------------

        /// <summary>
        /// The getter returns the help topic of the active page.
        /// </summary>
        public override HelpTopicId HelpTopic 
        {
            get 
            {
                EditControlBase page = ActiveEditControl;
                // The base topic is used when no tab is selected.
                return page != null ? page.HelpTopic : base.HelpTopic;
            }
        }

        //------------------------------------------------------------------

        #endregion

        //------------------------------------------------------------------

        protected bool SaveButtonVisble
        {
            // Shows or hides the Save button directly.
            get { return toolStripButtonSave.Visible; }
            set { toolStripButtonSave.Visible = value; }
        }

        //------------------------------------------------------------------

        /// <summary>
        /// Returns the text of the Save Button in the toolbar.
        /// </summary>
        [Browsable(true)]
        [System.ComponentModel.DesignerSerializationVisibility(
            System.ComponentModel.DesignerSerializationVisibility.Visible)]
        [Localizable(true)]
        public string SaveButtonText
        {
            get{ return toolStripButtonSave.Text; }
            set{ toolStripButtonSave.Text = value; }
        }

        //------------------------------------------------------------------

        protected bool ReportButtonVisble
        {
            get { return toolStripButtonReport.Visible; }
            set { toolStripButtonReport.Visible = value; }
        }

        //------------------------------------------------------------------

        private void DetachSubControls()
        {
            // Removes the handler that CreateTabPages attached to each page.
            if (m_SubControls == null)
                return;

            foreach (EditControlBase subcontrol in m_SubControls)
            {
                subcontrol.ModifiedStateChanged -= SubControl_ModifiedStateChanged;
            }
        }

        //------------------------------------------------------------------

        /// <summary>
        /// Removes all current tabpages and re-creates one for each control in SubControls property
        /// </summary>
        private void CreateTabPages()
        {
            // The designer keeps its placeholder tabs because the method returns before clearing.
            if (DesignMode)
                return;

            // Tabs are cleared before the null check, so null SubControls leaves an empty tab
            // control.
            tabControl1.TabPages.Clear();
            if (m_SubControls == null)
                return;

            foreach (EditControlBase subcontrol in m_SubControls)
            {
                subcontrol.Dock = DockStyle.Fill;
                // The tab caption is the page's PageName, which is the explicit page name or else
                // the control's Name.
                TabPage tabpage = new TabPage(subcontrol.PageName);
                tabpage.Controls.Add(subcontrol);
                tabControl1.TabPages.Add(tabpage);
                tabpage.PerformLayout(); // need to call this, otherwise the EditControl(Base) does not initially fill the complete tabpage (BUG?)
                // Each page's modified-state changes refresh the container's Save button.
                subcontrol.ModifiedStateChanged += SubControl_ModifiedStateChanged;
            }
        }

        //------------------------------------------------------------------

        public bool CheckAndUpdateInputOfCurrentTabPage()
        {
            // With no active page there is nothing to validate, so the input counts as valid.
            if (ActiveEditControl == null)
                return true;
            return ActiveEditControl.CheckForValidInputAndUpdateData();
        }

        //------------------------------------------------------------------

        public static EditControlBase GetControlFromTabPage(TabPage page)
        {
            // Returns the first EditControlBase among the page's direct children.
            foreach (Control control in page.Controls)
            {
                EditControlBase ctrlBase = control as EditControlBase;
                if (ctrlBase != null)
                    return ctrlBase;
            }
            // A tab with no edit page is not supported.
            throw new NotSupportedException();
        }

        //------------------------------------------------------------------

        public void UpdateSaveButtonState()
        {
            // HasSomethingChanged here ORs over all pages, so Save is enabled when any tab has
            // changes, not only the visible one.
            UpdateModifiedState();
            toolStripButtonSave.Enabled = ModifiedState;
        }

        //------------------------------------------------------------------

        public override bool HasSomethingChanged()
        {
            // Stops at the first page that reports a change.
            if (m_SubControls == null)
                return false;

            foreach (EditControlBase subcontrol in m_SubControls)
            {
                if (subcontrol.HasSomethingChanged())
                    return true;
            }
            return false;
        }

        //------------------------------------------------------------------

        public override AskUserResult AskUserAndSaveChanges()
        {
            // Only the current tab's input is validated; invalid input cancels and keeps the user
            // where they are.
            if (!CheckAndUpdateInputOfCurrentTabPage())
                return AskUserResult.Canceled;

            // Without changes, no prompt is shown.
            if (!HasSomethingChanged())
                return AskUserResult.NoChanges;

            // Yes saves, No discards, and Cancel (including closing the box) cancels.
            DialogResult ans = ShowSaveChangesMessageBox();
            if(ans == DialogResult.No)
            {
                DiscardChanges();
                return AskUserResult.ChangesDiscarded;
            }
            else if(ans == DialogResult.Yes)
            {
                // A refused confirmation cancels before anything is saved.
                if (!ConfirmChanges())
                    return AskUserResult.Canceled;

                // Saving from the prompt passes no user comment.
                DoSaveChanges(null);
                // A save that returned early (invalid input, refused authorization) leaves the
                // changes, and the user stays with them.
                if (HasSomethingChanged())
                    return AskUserResult.Canceled;
                return AskUserResult.ChangesSaved;
            }
            else
            {
                // Any answer other than Yes or No counts as cancel.
                return AskUserResult.Canceled;
            }
        }

        //------------------------------------------------------------------

        protected virtual bool ConfirmChanges()
        {
            // By default changes need no extra confirmation.
            return true;
        }

        //------------------------------------------------------------------

        public virtual DialogResult ShowSaveChangesMessageBox()
        {
            string messageText = SaveMessageText;
            // The application name resource serves as the box title.
            DialogResult ans = MessageBox.Show(messageText, Resources.NAME_APPLICATION, 
                                MessageBoxButtons.YesNoCancel, MessageBoxIcon.Question);
            return ans;
        }

        //------------------------------------------------------------------

        public override void OnActivate()
        {
            // The container's own one-time data initialization runs before the active page is
            // activated.
            base.OnActivate();

            EditControlBase editControl = ActiveEditControl;
            if (editControl != null)
                editControl.OnActivate();
        }

        //------------------------------------------------------------------

        public override bool OnDeactivate()
        {
            // The active page must agree first; if it refuses, the container's own deactivation,
            // which may prompt to save, is not reached.
            EditControlBase editControl = ActiveEditControl;
            if (editControl != null)
            {
                if (!editControl.OnDeactivate())
                    return false;
            }
            return base.OnDeactivate();
        }

        //------------------------------------------------------------------

        TabPage m_RecentlyActiveTabPage = null;

        private void tabControl1_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (DesignMode)
                return;

            // Reselecting the remembered tab does nothing. This also stops the snap-back below
            // from running the logic twice, because setting SelectedTab raises this handler again.
            if (ReferenceEquals(m_RecentlyActiveTabPage, tabControl1.SelectedTab))
                return;

            if (m_RecentlyActiveTabPage != null)
            {
                // The page being left validates its input; on failure the selection is restored
                // and the new page is never activated.
                EditControlBase oldControlBase = GetControlFromTabPage(m_RecentlyActiveTabPage);
                if (!oldControlBase.OnDeactivate())
                {
                    tabControl1.SelectedTab = m_RecentlyActiveTabPage;
                    return;
                }
            }

            // Becomes null when no tab remains selected, e.g. after the tabs are cleared.
            m_RecentlyActiveTabPage = tabControl1.SelectedTab;
            if (m_RecentlyActiveTabPage != null)
            {
                EditControlBase controlBase = GetControlFromTabPage(m_RecentlyActiveTabPage);
                // Activation initializes a page's data on its first visit.
                controlBase.OnActivate();
            }
        }

        //------------------------------------------------------------------

        private void SubControl_ModifiedStateChanged(object sender, EventArgs e)
        {
            // Any page flipping its modified flag recomputes the overall state and the Save
            // button.
            UpdateSaveButtonState();
        }

        //------------------------------------------------------------------

        /// <summary>
        /// Is called when save toolbar button was pressed.
        /// </summary>
        private void toolStripButtonSave_Click(object sender, EventArgs e)
        {
            try
            {
                // A refused confirmation returns without saving. Exceptions from confirming or
                // saving are reported instead of escaping the click handler.
                if (!ConfirmChanges())
                    return;
                DoSaveChanges(null);
            }
            catch (Exception exception)
            {
                ChromeleonExceptionHandler.ReportError(exception);
            }
        }

        //------------------------------------------------------------------

        private void toolStripButtonReport_Click(object sender, EventArgs e)
        {
            try
            {
                GenerateReport();
            }
            catch (Exception exception)
            {
                // Report errors are shown with the parent form as owner.
                ChromeleonExceptionHandler.ReportError(exception, ParentForm);
            }
        }

        //------------------------------------------------------------------

        protected virtual void GenerateReport()
        {
        }

        //------------------------------------------------------------------

        private void toolStripButtonHelp_Click(object sender, EventArgs e)
        {
            // The help topic comes from HelpTopic, which here is the active page's topic.
            ShowHelp();
        }

        //------------------------------------------------------------------

        #region Component Designer generated code

        private void InitializeComponent()
        {
            ComponentResourceManager resources = new ComponentResourceManager(typeof(MultiTabViewObjectControl));
            this.tabControl1 = new TabControl();
            this.tabPage1 = new TabPage();
            this.tabPage2 = new TabPage();
            this.toolStrip1 = new ToolStrip();
            this.toolStripButtonSave = new ToolStripButton();
            this.toolStripButtonReport = new ToolStripButton();
            this.toolStripButtonHelp = new ToolStripButton();
            this.tabControl1.SuspendLayout();
            this.toolStrip1.SuspendLayout();
            this.SuspendLayout();
            // 
            // tabControl1
            // 
            this.tabControl1.Controls.Add(this.tabPage1);
            this.tabControl1.Controls.Add(this.tabPage2);
            resources.ApplyResources(this.tabControl1, "tabControl1");
            this.tabControl1.Name = "tabControl1";
            this.tabControl1.SelectedIndex = 0;
            this.tabControl1.SelectedIndexChanged += new EventHandler(this.tabControl1_SelectedIndexChanged);
            // 
            // tabPage1
            // 
            resources.ApplyResources(this.tabPage1, "tabPage1");
            this.tabPage1.Name = "tabPage1";
            this.tabPage1.UseVisualStyleBackColor = true;
            // 
            // tabPage2
            // 
            resources.ApplyResources(this.tabPage2, "tabPage2");
            this.tabPage2.Name = "tabPage2";
            this.tabPage2.UseVisualStyleBackColor = true;
            // 
            // toolStrip1
            // 
            this.toolStrip1.Items.AddRange(new ToolStripItem[] {
                this.toolStripButtonSave,
                this.toolStripButtonReport,
                this.toolStripButtonHelp});
            resources.ApplyResources(this.toolStrip1, "toolStrip1");
            this.toolStrip1.Name = "toolStrip1";
            // 
            // toolStripButtonSave
            // 
            this.toolStripButtonSave.Image = Resources.Save_16x16;
            resources.ApplyResources(this.toolStripButtonSave, "toolStripButtonSave");
            this.toolStripButtonSave.Name = "toolStripButtonSave";
            this.toolStripButtonSave.Click += new EventHandler(this.toolStripButtonSave_Click);
            // 
            // toolStripButtonReport
            // 
            this.toolStripButtonReport.Image = Resources.ReportDefinition_16x16;
            resources.ApplyResources(this.toolStripButtonReport, "toolStripButtonReport");
            this.toolStripButtonReport.Name = "toolStripButtonReport";
            this.toolStripButtonReport.Click += new EventHandler(this.toolStripButtonReport_Click);
            // 
            // toolStripButtonHelp
            // 
            this.toolStripButtonHelp.Alignment = ToolStripItemAlignment.Right;
            this.toolStripButtonHelp.DisplayStyle = ToolStripItemDisplayStyle.Image;
            this.toolStripButtonHelp.Image = Resources.Help_16x16;
            resources.ApplyResources(this.toolStripButtonHelp, "toolStripButtonHelp");
            this.toolStripButtonHelp.Name = "toolStripButtonHelp";
            this.toolStripButtonHelp.Click += new EventHandler(this.toolStripButtonHelp_Click);
            // 
            // MultiTabViewObjectControl
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = AutoScaleMode.Font;
            this.Controls.Add(this.tabControl1);
            this.Controls.Add(this.toolStrip1);
            this.Name = "MultiTabViewObjectControl";
            this.tabControl1.ResumeLayout(false);
            this.toolStrip1.ResumeLayout(false);
            this.toolStrip1.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        #endregion
    }

    //------------------------------------------------------------------
}
