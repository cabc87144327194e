/*
 * Lists the policies on the left and shows the selected one's edit control on the right, writing
 * edits back into the context's current policies set. Setting the context rebuilds one
 * PolicyEditorItem per shown policy. Selecting an entry first stores the input of the policy being
 * left, then shows the new policy's control, which is created on first use and is read-only unless
 * the org unit edits that policy itself. The override check box stores the org unit override flag;
 * when a non-common org unit starts to override, the common values are copied in first. m_Updating
 * silences the list and check box handlers while this code changes those controls itself. Saving
 * stores the active input, lets each changed policy confirm, authorizes the distinct privileged
 * actions and then saves.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using Mivotor.AdminConsole.UserManager.Common;
using Mivotor.AdminConsole.UserManager.Properties;
using Mivotor.Chromeleon.Common.UserManagement.Data;
using Mivotor.Chromeleon.Help;
using Mivotor.Chromeleon.UserManager.UserInterface.PrivilegedAction;
using Mivotor.Common.Controls;

namespace Mivotor.AdminConsole.UserManager.Policies.Common
{
    /// <summary>
    /// One policy in the editor: its description, its entry in the list and (once it has been
    /// shown) its edit control.
    /// </summary>
    internal class PolicyEditorItem
    {
        public PolicyEditorItem(PolicyEditorInfo editorInfo, PolicyEditorRichListBoxItem listItem)
        {
            EditorInfo = editorInfo;
            ListItem = listItem;
        }

        public PolicyEditorInfo EditorInfo { get; private set; }

        public PolicyEditorRichListBoxItem ListItem { get; private set; }

        /// <summary>The edit control, created the first time the policy is shown.</summary>
        public SinglePolicyEditControl EditControl { get; set; }
    }

    /// <summary>
    /// Page that edits a set of policies of an org unit (the global policies, the user database
    /// policies): the policies listed on the left with their current values, the selected one's
    /// edit control on the right. In the common org unit a policy can be opened to the other org
    /// units; in another org unit it is edited once that org unit overrides the common setting.
    /// Saving asks the authorization of each changed policy's privileged action.
    /// </summary>
    internal class EditPoliciesControl : ViewObjectControl
    {
        private readonly ToolStrip m_ToolStrip;
        private readonly ToolStripButton m_ButtonSave;
        private readonly ToolStripButton m_ButtonReport;
        private readonly ToolStripButton m_ButtonAuditTrail;
        private readonly ToolStripButton m_ButtonHelp;
        private readonly SplitContainer m_SplitContainer;
        private readonly RichListBox m_PolicyList;
        private readonly CheckBox m_CheckBoxOverride;
        private readonly Panel m_EditControlPanel;

        /// <summary>
        /// Null until EditPoliciesContext is set; OrgUnitId, PoliciesSet, ShownPolicies,
        /// HasSomethingChanged and SaveDataOfActiveEditorItem handle the null case.
        /// </summary>
        private IEditPoliciesContext m_Context;
        /// <summary>
        /// Kept parallel to m_PolicyList.Items: entry i of both is the same policy, which is how a
        /// selected list index is mapped back to its item.
        /// </summary>
        private readonly List<PolicyEditorItem> m_Items = new List<PolicyEditorItem>();
        /// <summary>
        /// The item whose edit control is in m_EditControlPanel; null when none is shown.
        /// </summary>
        private PolicyEditorItem m_SelectedItem;
        /// <summary>
        /// True while this code fills the list or sets the check box, so the SelectedIndexChanged
        /// and CheckedChanged handlers ignore the events those changes raise.
        /// </summary>
        private bool m_Updating;

        public EditPoliciesControl()
        {
            m_ToolStrip = new ToolStrip { Name = "m_ToolStrip", GripStyle = ToolStripGripStyle.Hidden };
            // Starts disabled; UpdateSaveButtonState enables it once the page is modified.
            m_ButtonSave = new ToolStripButton(Resources.BUTTON_SAVE, Resources.Save_16x16, OnSaveClick) { Name = "m_ButtonSave", Enabled = false };
            m_ButtonReport = new ToolStripButton(Resources.BUTTON_REPORT, Resources.ReportDefinition_16x16, OnReportClick) { Name = "m_ButtonReport" };
            m_ButtonAuditTrail = new ToolStripButton(Resources.NODE_NAME_AUDIT_TRAIL, null, OnAuditTrailClick) { Name = "m_ButtonAuditTrail" };
            m_ButtonHelp = new ToolStripButton(null, Resources.Help_16x16, OnHelpClick)
                { Name = "m_ButtonHelp", Alignment = ToolStripItemAlignment.Right, DisplayStyle = ToolStripItemDisplayStyle.Image };
            m_ToolStrip.Items.AddRange(new ToolStripItem[] { m_ButtonSave, m_ButtonReport, m_ButtonAuditTrail, m_ButtonHelp });

            m_PolicyList = new RichListBox { Name = "m_PolicyList", Dock = DockStyle.Fill, IntegralHeight = false };
            m_PolicyList.SelectedIndexChanged += OnPolicyListSelectedIndexChanged;
            m_CheckBoxOverride = new CheckBox { Name = "m_CheckBoxOverride", Dock = DockStyle.Top, Height = 28, Padding = new Padding(6, 0, 0, 0) };
            m_CheckBoxOverride.CheckedChanged += OnOverrideCheckedChanged;
            m_EditControlPanel = new Panel { Name = "m_EditControlPanel", Dock = DockStyle.Fill, AutoScroll = true };

            // Sized before the splitter is placed (a splitter beyond the default size would be held back).
            m_SplitContainer = new SplitContainer { Name = "m_SplitContainer", Size = new Size(700, 435), SplitterDistance = 260, FixedPanel = FixedPanel.Panel1, Dock = DockStyle.Fill };
            // Panel2 gets the edit panel before the check box. Docking runs from the last-added
            // control, so the Top check box takes its strip first and the edit panel fills the
            // rest.
            m_SplitContainer.Panel1.Controls.Add(m_PolicyList);
            m_SplitContainer.Panel2.Controls.Add(m_EditControlPanel);
            m_SplitContainer.Panel2.Controls.Add(m_CheckBoxOverride);

            // The tool strip is added last so it docks first and the split container fills the
            // space below it.
            Controls.Add(m_SplitContainer);
            Controls.Add(m_ToolStrip);
            Name = "EditPoliciesControl";
            Size = new Size(700, 460);
        }

        #region Context

        /// <summary>The policies edited; setting it shows them anew (the selected policy stays selected).</summary>
        protected IEditPoliciesContext EditPoliciesContext
        {
            get { return m_Context; }
            set
            {
                // Read before CreateItems clears the list and with it the selection.
                int selectedIndex = m_PolicyList.SelectedIndex;
                m_Context = value;
                CreateItems();
                if (m_Items.Count > 0)
                    m_PolicyList.SelectedIndex = Math.Max(0, Math.Min(selectedIndex, m_Items.Count - 1));
                UpdateSaveButtonState();
            }
        }

        protected Guid OrgUnitId
        {
            // With no context the common org unit is assumed, so IsCommonOrgUnit is then true.
            get { return m_Context == null ? OrgUnit.CommonOrgUnit.Id : m_Context.OrgUnitId; }
        }

        protected string OrgUnitName
        {
            get { return Editor.GetOrgUnitName(OrgUnitId); }
        }

        private bool IsCommonOrgUnit
        {
            get { return OrgUnitId == OrgUnit.CommonOrgUnit.Id; }
        }

        /// <summary>The edited policies.</summary>
        protected PoliciesSet PoliciesSet
        {
            get { return m_Context == null ? null : m_Context.CurrentPoliciesSet; }
        }

        protected PolicyEditorItem SelectedEditorItem
        {
            get { return m_SelectedItem; }
        }

        /// <summary>
        /// The context an org unit that does not override a policy shows it in: the common org
        /// unit's values. The base shows the context itself.
        /// </summary>
        protected virtual IEditPoliciesContext CreateCommonOrgUnitOnlyContext(IEditPoliciesContext basicContext)
        {
            return basicContext;
        }

        /// <summary>The policies the org unit edits: in the common org unit those allowed there, elsewhere those org units may set.</summary>
        private IEnumerable<PolicyEditorInfo> ShownPolicies
        {
            get
            {
                if (m_Context == null)
                    return Enumerable.Empty<PolicyEditorInfo>();
                if (IsCommonOrgUnit)
                    return m_Context.AllPoliciesInfo.Where(info => info.AllowedForCommonOrgUnit);
                return m_Context.AllPoliciesInfo.Where(info => info.AllowedForNotCommonOrgUnits);
            }
        }

        private void CreateItems()
        {
            // Clearing the list can raise SelectedIndexChanged; the flag keeps the handler from
            // storing into or showing the items being replaced.
            m_Updating = true;
            try
            {
                // Takes the shown control out of the panel before the controls are disposed, and
                // clears m_SelectedItem so no stale item is stored later.
                ShowEditControl(null);
                foreach (PolicyEditorItem item in m_Items)
                {
                    // Only policies that have been shown have a control to dispose.
                    if (item.EditControl != null)
                        item.EditControl.Dispose();
                }
                m_Items.Clear();
                m_PolicyList.Items.Clear();
                foreach (PolicyEditorInfo info in ShownPolicies)
                {
                    // The item and its list entry are added in the same order, which keeps m_Items
                    // and the list parallel.
                    var item = new PolicyEditorItem(info, info.CreateListItem());
                    m_Items.Add(item);
                    UpdateListItem(item);
                    m_PolicyList.Items.Add(item.ListItem);
                }
            }
            finally
            {
                m_Updating = false;
            }
        }

        private void UpdateListItem(PolicyEditorItem item)
        {
            // The entry's text comes from the current set and its state from the context;
            // Invalidate repaints it with both.
            item.EditorInfo.UpdateInfoText(item.ListItem, m_Context.CurrentPoliciesSet);
            item.EditorInfo.UpdateListItemState(m_Context, item.ListItem);
            item.ListItem.Invalidate();
        }

        #endregion

        #region The selected policy

        private void OnPolicyListSelectedIndexChanged(object sender, EventArgs e)
        {
            if (m_Updating)
                return;
            int index = m_PolicyList.SelectedIndex;
            // An index outside m_Items, such as -1 when nothing is selected, gives null, which
            // hides the edit control.
            PolicyEditorItem item = index >= 0 && index < m_Items.Count ? m_Items[index] : null;
            // Reselecting the shown policy does nothing, so its control is neither stored nor
            // reloaded.
            if (item == m_SelectedItem)
                return;
            // The values of the policy left are kept in the edited set.
            SaveDataOfActiveEditorItem();
            // Marks only the new entry as selected, or none when item is null.
            foreach (PolicyEditorItem other in m_Items)
                other.ListItem.Selected = other == item;
            ShowEditControl(item);
        }

        /// <summary>True where the org unit edits the policy itself (the common org unit, or one overriding it).</summary>
        private bool IsEditable(PolicyEditorItem item)
        {
            // Without org units, or in the common org unit, every shown policy is editable.
            // Elsewhere both the common org unit's flag and this org unit's override flag must be
            // set; with the first set and the second clear the result is false and the control is
            // read-only.
            if (IsCommonOrgUnit || !m_Context.OrgUnitsEnabled)
                return true;
            return item.EditorInfo.CommonOrgUnitOverrideFlag(m_Context) && item.EditorInfo.OrgUnitOverrideFlag(m_Context);
        }

        private void ShowEditControl(PolicyEditorItem item)
        {
            m_SelectedItem = item;
            // Removes the previous control from the panel without disposing it; its item keeps it
            // for reuse until CreateItems disposes it.
            m_EditControlPanel.Controls.Clear();
            if (item == null)
            {
                m_CheckBoxOverride.Visible = false;
                return;
            }

            // Created and subscribed once per item, so showing the policy again reuses the control
            // and does not add a second handler.
            if (item.EditControl == null)
            {
                item.EditControl = item.EditorInfo.CreateEditControl();
                item.EditControl.PolicySettingsChanged += OnPolicySettingsChanged;
            }
            bool editable = IsEditable(item);
            // A policy the org unit does not edit is loaded from the context
            // CreateCommonOrgUnitOnlyContext returns, which a derived page can point at the common
            // org unit's values.
            IEditPoliciesContext shown = editable ? m_Context : CreateCommonOrgUnitOnlyContext(m_Context);
            // Shown first: the edit controls defer work to their window's messages while they load.
            item.EditControl.Location = new Point(0, 0);
            m_EditControlPanel.Controls.Add(item.EditControl);
            // ServerInfo always comes from the real context; ReadOnly is applied after loading.
            item.EditControl.InitializePolicyControl(m_Context.ServerInfo, shown);
            item.EditControl.ReadOnly = !editable;
            UpdateOverrideCheckBox(item);
        }

        private void UpdateOverrideCheckBox(PolicyEditorItem item)
        {
            // The caller's flag is restored rather than cleared, so a call made while already
            // updating keeps the outer guard; this is also why setting Checked below does not
            // re-enter OnOverrideCheckedChanged.
            bool previous = m_Updating;
            m_Updating = true;
            try
            {
                PolicyEditorInfo info = item.EditorInfo;
                // Hidden when org units are off, when the policy is not offered to org units, or
                // when it has no record name for the allow-for-org-units flag.
                if (!m_Context.OrgUnitsEnabled || !info.AllowedForNotCommonOrgUnits || string.IsNullOrEmpty(info.AllowForOrgUnitsPolicySetRecordName))
                {
                    m_CheckBoxOverride.Visible = false;
                    return;
                }
                m_CheckBoxOverride.Visible = true;
                if (IsCommonOrgUnit)
                {
                    m_CheckBoxOverride.Text = PoliciesResources.HTML_ALLOW_SEPARATE_POLICIES_FOR_ORGUNITS;
                    m_CheckBoxOverride.Checked = info.OrgUnitOverrideFlag(m_Context);
                    m_CheckBoxOverride.Enabled = info.CanChangeAllowOverrideState(m_Context);
                }
                else
                {
                    // Ticked while the org unit takes the common org unit's setting.
                    m_CheckBoxOverride.Text = PoliciesResources.HTML_USE_GLOBAL_SETTINGS;
                    m_CheckBoxOverride.Checked = !info.OrgUnitOverrideFlag(m_Context);
                    // In an org unit the box can change only while the common org unit's flag is
                    // set and the info allows changing the override.
                    m_CheckBoxOverride.Enabled = info.CommonOrgUnitOverrideFlag(m_Context) && info.CanChangeDoOverrideState(m_Context);
                }
            }
            finally
            {
                m_Updating = previous;
            }
        }

        private void OnOverrideCheckedChanged(object sender, EventArgs e)
        {
            if (m_Updating || m_SelectedItem == null)
                return;
            PolicyEditorInfo info = m_SelectedItem.EditorInfo;
            // The box means opposite things: in the common org unit ticked allows overriding,
            // elsewhere ticked means using the common setting. Unticking "use global settings" in
            // an org unit therefore gives overrides = true.
            bool overrides = IsCommonOrgUnit ? m_CheckBoxOverride.Checked : !m_CheckBoxOverride.Checked;
            if (overrides && !IsCommonOrgUnit && m_Context.CommonPoliciesSet != null)
            {
                // An org unit starting to override a policy starts from the common org unit's values.
                foreach (string record in info.PolicySetRecordNames.Where(name => name != info.AllowForOrgUnitsPolicySetRecordName))
                    m_Context.CurrentPoliciesSet.CopyPolicyIfExistsFrom(m_Context.CommonPoliciesSet, record);
            }
            info.StoreOrgUnitOverrideFlag(m_Context, overrides);
            // Shown again so the control reloads as editable or read-only to match the new flag
            // and the check box is refreshed.
            ShowEditControl(m_SelectedItem);
            UpdateListItem(m_SelectedItem);
            UpdateSaveButtonState();
        }

        private void OnPolicySettingsChanged(object sender, EventArgs e)
        {
            // Each change is stored at once, so the list entry text and the Save button follow the
            // input.
            SaveDataOfActiveEditorItem();
            UpdateSaveButtonState();
        }

        /// <summary>Writes the shown edit control's values into the edited policies and shows them in its list entry.</summary>
        protected void SaveDataOfActiveEditorItem()
        {
            PolicyEditorItem item = m_SelectedItem;
            // A read-only policy is never stored, so values shown from the common org unit are not
            // written into this org unit's set.
            if (item == null || item.EditControl == null || m_Context == null || !IsEditable(item))
                return;
            item.EditControl.StoreInputTo(m_Context);
            UpdateListItem(item);
        }

        #endregion

        #region Saving

        [System.ComponentModel.Browsable(false)]
        public virtual string SaveMessageText
        {
            // Default question; a derived page can supply its own.
            get { return Resources.ASK_SAVE_USERDB_POLICIES; }
        }

        public override HelpTopicId HelpTopic
        {
            get
            {
                if (m_SelectedItem != null && m_SelectedItem.EditorInfo.HelpTopic != HelpTopicId.None)
                    return m_SelectedItem.EditorInfo.HelpTopic;
                return base.HelpTopic;
            }
        }

        public override bool HasSomethingChanged()
        {
            if (m_Context == null)
                return false;
            // Every item is asked, including policies whose control was never created.
            return m_Items.Any(item => item.EditorInfo.HasSomethingChanged(m_Context));
        }

        public void UpdateSaveButtonState()
        {
            UpdateModifiedState();
            m_ButtonSave.Enabled = ModifiedState;
        }

        public override bool CheckForValidInputAndUpdateData()
        {
            // The shown control's input is stored first so the base check sees the current values.
            SaveDataOfActiveEditorItem();
            return base.CheckForValidInputAndUpdateData();
        }

        /// <summary>Lets each changed policy ask the user to confirm it; false when one is refused.</summary>
        protected virtual bool ConfirmChanges()
        {
            // Only changed policies are asked. A policy that was never shown has no control, so
            // only its info confirms it; corrections are applied before the control asks. The
            // first refusal stops the loop and leaves the remaining policies unasked.
            foreach (PolicyEditorItem item in m_Items.Where(i => i.EditorInfo.HasSomethingChanged(m_Context)))
            {
                if (item.EditControl != null)
                {
                    item.EditControl.MakeInputCorrections();
                    ConfirmChangesResult result = item.EditControl.ConfirmChangesBeforeSaving();
                    if (result == ConfirmChangesResult.Cancelled)
                        return false;
                }
                if (!item.EditorInfo.ConfirmChanges(m_Context))
                    return false;
            }
            return true;
        }

        /// <summary>
        /// Confirms the changes, asks the authorization of the changed policies' privileged
        /// actions (with the user's comment) and saves; false where the user refused.
        /// </summary>
        private bool AuthorizeAndSave()
        {
            // Stored first so a change still held only in the shown control counts.
            SaveDataOfActiveEditorItem();
            if (!HasSomethingChanged())
                return true;
            if (!ConfirmChanges())
                return false;
            // One entry per distinct privileged action: three changed policies sharing one id plus
            // one with no id give a single-entry list.
            List<string> actions = m_Items.Where(item => item.EditorInfo.HasSomethingChanged(m_Context))
                .Select(item => item.EditorInfo.PrivilegedActionId).Where(id => !string.IsNullOrEmpty(id)).Distinct().ToList();
            PrivilegedActionResult result = Helpers.AuthorizeAndComment(OrgUnitId, actions, ParentForm);
            // A refused authorization saves nothing and leaves the changes pending.
            if (!result.IsAuthorized)
                return false;
            DoSaveChanges(result.Comment);
            UpdateSaveButtonState();
            return true;
        }

        public override AskUserResult AskUserAndSaveChanges()
        {
            SaveDataOfActiveEditorItem();
            if (!HasSomethingChanged())
                return AskUserResult.NoChanges;
            // Yes saves, No discards, and Cancel or closing the box returns Canceled with the
            // changes kept.
            DialogResult answer = MessageBox.Show(SaveMessageText, Resources.NAME_APPLICATION, MessageBoxButtons.YesNoCancel, MessageBoxIcon.Question);
            if (answer == DialogResult.No)
            {
                DiscardChanges();
                return AskUserResult.ChangesDiscarded;
            }
            if (answer != DialogResult.Yes)
                return AskUserResult.Canceled;
            try
            {
                // A refused confirmation or authorization also counts as Canceled.
                return AuthorizeAndSave() ? AskUserResult.ChangesSaved : AskUserResult.Canceled;
            }
            catch (Exception exception)
            {
                // A failure while saving is reported in a message box and treated as Canceled, so
                // the caller does not go on as if saved.
                ChromeleonExceptionHandler.ReportError(exception, ParentForm, ErrorReportMode.MessageBox);
                return AskUserResult.Canceled;
            }
        }

        #endregion

        #region Tool bar

        /// <summary>Whether the tool bar offers the policies' audit trail.</summary>
        protected bool AuditTrailButtonVisible
        {
            get { return m_ButtonAuditTrail.Visible; }
            set { m_ButtonAuditTrail.Visible = value; }
        }

        /// <summary>
        /// Does nothing here; a derived page supplies the report.
        /// </summary>
        protected virtual void GenerateReport()
        {
        }

        protected virtual void ShowAuditTrail()
        {
        }

        private void OnSaveClick(object sender, EventArgs e)
        {
            try
            {
                // The result is not used: a refusal simply leaves the changes pending.
                AuthorizeAndSave();
            }
            catch (Exception exception)
            {
                ChromeleonExceptionHandler.ReportError(exception, ParentForm, ErrorReportMode.MessageBox);
            }
        }

        private void OnReportClick(object sender, EventArgs e)
        {
            try
            {
                GenerateReport();
            }
            catch (Exception exception)
            {
                ChromeleonExceptionHandler.ReportError(exception, ParentForm, ErrorReportMode.MessageBox);
            }
        }

        private void OnAuditTrailClick(object sender, EventArgs e)
        {
            try
            {
                ShowAuditTrail();
            }
            catch (Exception exception)
            {
                ChromeleonExceptionHandler.ReportError(exception, ParentForm, ErrorReportMode.MessageBox);
            }
        }

        private void OnHelpClick(object sender, EventArgs e)
        {
            ShowHelp();
        }

        #endregion
    }
}
