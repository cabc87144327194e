/*
 * Edits and saves the global policies of one org unit in the admin console, on top of
 * EditPoliciesControl. A fresh EditGlobalPoliciesContext is built on activation, by
 * StartEditPolicies, after a successful save, on discard, and when the console notifier reports
 * "GlobalPoliciesChanged". DoSaveChanges flushes the active editor and diffs original against
 * current privileged actions. It then sends everything in one SetGlobalPolicies call and reloads.
 * The shared m_SaveOperationInProgress flag blocks reloads and hides pending changes while a save
 * runs, so the context being saved is not replaced midway.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using Mivotor.AdminConsole.UserManager.Common;
using Mivotor.AdminConsole.UserManager.Policies.Common;
using Mivotor.Chromeleon.Common.AdminConsole;
using Mivotor.Chromeleon.Common.UserManagement.Core;
using Mivotor.Chromeleon.Common.UserManagement.Data;
using Mivotor.Chromeleon.UserManager.UserInterface.AdminAuditTrailView;

namespace Mivotor.AdminConsole.UserManager.Policies.Global
{
    internal class EditGlobalPoliciesControl : EditPoliciesControl
    {
        /// <summary>
        /// A fault with this error code makes DoSaveChanges reload from the server and rethrow as a
        /// UserManagementException carrying the same code.
        /// </summary>
        private const int ConcurrentAccessErrorCode = 21;

        /// <summary>
        /// Set at the start of DoSaveChanges and cleared on success or on any exception, always
        /// before the reload that follows.
        /// </summary>
        private bool m_SaveOperationInProgress;

        private System.ComponentModel.IContainer components;

        public EditGlobalPoliciesControl()
        {
            InitializeComponent();

            AdminConsoleNotifier adminConsoleNotifier = AdminConsoleServices.GetService<AdminConsoleNotifier>();
            // Lets changes reported elsewhere in the console refresh this view through
            // ReloadGlobalPolicies.
            adminConsoleNotifier.Notify += AdminConsoleNotifier_Notify;
        }

        public override string SaveMessageText
        {
            get { return Properties.Resources.ASK_SAVE_GLOBAL_POLICIES; }
        }

        public override Chromeleon.Help.HelpTopicId HelpTopic
        {
            get
            {
                // Falls back to the global-privileges topic when no editor item is selected or the
                // item has no editor info.
                PolicyEditorItem editorItem = SelectedEditorItem;
                if ((editorItem == null) || (editorItem.EditorInfo == null))
                {
                    return Chromeleon.Help.HelpTopicId.AC_User_Management_policies_files_edit_global_privileges;
                }
                else
                {
                    return editorItem.EditorInfo.HelpTopic;
                }
            }
        }

        public override void OnActivate()
        {
            // The context is built before base.OnActivate runs, so the base activation already
            // works on the freshly loaded policies.
            EditPoliciesContext = new EditGlobalPoliciesContext(OrgUnitId);
            base.OnActivate();
        }

        /// <summary>
        /// Replaces the edit context with a fresh load for the given org unit, discarding unsaved
        /// edits, then refreshes the Save button state.
        /// </summary>
        public void StartEditPolicies(Guid orgUnitId)
        {
            // Stop interfering while a save operation is in progress
            if (m_SaveOperationInProgress)
            {
                return;
            }

            EditPoliciesContext = new EditGlobalPoliciesContext(orgUnitId);
            UpdateSaveButtonState();
        }

        private void ReloadGlobalPolicies()
        {
            StartEditPolicies(OrgUnitId);
        }

        public override bool HasSomethingChanged()
        {
            if (m_SaveOperationInProgress)
            {
                // Reporting no changes during a save keeps callers from prompting to save again
                // while the save itself is running.
                return false;
            }

            return base.HasSomethingChanged();
        }

        public override void DoSaveChanges(string userComment)
        {
            if (EditPoliciesContext == null)
            {
                return;
            }

            try
            {
                m_SaveOperationInProgress = true;
                // Moves the active editor's pending input into the context so the comparisons and
                // the saved set include it.
                SaveDataOfActiveEditorItem();

                bool mustFixPasswordRecoveryPolicy = false;
                // The check applies only to the common org unit. Original UserModeEnabled false
                // with edited true sets the flag; an original value of true never does.
                if (OrgUnitId == OrgUnit.CommonOrgUnit.Id)
                {
                    // If the following policy is modified, we must update the Password Recovery policy
                    GlobalPolicies originalGlobalPolicies = new GlobalPolicies(EditPoliciesContext.OriginalPoliciesSet);

                    if (!originalGlobalPolicies.UserModeEnabled)
                    {
                        GlobalPolicies editedGlobalPolicies = new GlobalPolicies(EditPoliciesContext.CurrentPoliciesSet);
                        mustFixPasswordRecoveryPolicy = editedGlobalPolicies.UserModeEnabled;
                    }
                }
                
                List<string> privilegedActionDeletions = null;
                List<PrivilegedAction> privilegedActionChanges = null;
                PoliciesSet privilegedActionChangesSettings = null;
                // All three outs stay null when the context is not a global one or privileged
                // actions are unsupported, and they are passed on as null.
                ComputePrivilegedActionChanges(out privilegedActionDeletions, out privilegedActionChanges, out privilegedActionChangesSettings);

                UserManagementEditorContext editorContext = new UserManagementEditorContext();
                editorContext.UserComment = userComment;

                // Policies, privileged-action changes, deletions and their settings go to the
                // service in a single call, together with the user comment.
                Editor.SetGlobalPolicies(OrgUnitId, new GlobalPolicies(PoliciesSet), privilegedActionChanges, 
                    privilegedActionDeletions, privilegedActionChangesSettings, editorContext);

                // Cleared before reloading; otherwise StartEditPolicies would return early and
                // leave the pre-save context in place.
                m_SaveOperationInProgress = false;
                ReloadGlobalPolicies();

                if (mustFixPasswordRecoveryPolicy)
                {
                    // Reached only when the save and reload both succeeded.
                    AskForPasswordRecoveryDialog.UpdatePolicyIfRequired();
                }
            }
            catch (System.ServiceModel.FaultException<CmUserServiceFault> fe)
            {
                m_SaveOperationInProgress = false;

                // Check if this is a concurrency error
                if (fe.Detail.ErrorCode == ConcurrentAccessErrorCode)
                {
                    // Both caches are invalidated first so the reload fetches current server data;
                    // the user's edits are dropped and the message tells them so.
                    Editor.InvalidateGlobalPolicies(OrgUnitId);
                    Editor.InvalidatePrivilegedActions(OrgUnitId);
                    ReloadGlobalPolicies();
                    string finalMessage = fe.Message + "\n" + Properties.Resources.MSG_CHANGES_POLICIES_HAVE_BEEN_LOADED;
                    throw new UserManagementException(finalMessage, ConcurrentAccessErrorCode);
                }

                // Otherwise, pass exception along
                throw;
            }
            catch (Exception)
            {
                // Any other failure only clears the flag and rethrows, keeping the context and the
                // user's edits.
                m_SaveOperationInProgress = false;
                throw;
            }
        }

        /// <summary>
        /// Diffs privileged actions by id. delete lists ids that exist only originally; change
        /// lists actions that are new or not Equals to their original. Example: original {A, B} and
        /// current {B', C} with B' differing give delete [A] and change [B', C].
        /// </summary>
        private void ComputePrivilegedActionChanges(out List<string> delete, out List<PrivilegedAction> change, out PoliciesSet settings)
        {
            EditGlobalPoliciesContext editContext = EditPoliciesContext as EditGlobalPoliciesContext;
            delete = null;
            change = null;
            settings = null;

            if (editContext == null)
            {
                return;
            }

            if (!editContext.ArePrivilegedActionsSupported)
            {
                return;
            }

            delete = new List<string>();
            change = new List<PrivilegedAction>();

            IDictionary<string, PrivilegedAction> originalPrivilegedActions = editContext.OriginalPrivilegedActions;
            IDictionary<string, PrivilegedAction> currentActions = editContext.CurrentEditorPrivilegedActions;

            // Detect deletions
            foreach (string actionId in originalPrivilegedActions.Keys)
            {
                if (!currentActions.ContainsKey(actionId))
                {
                    delete.Add(actionId);
                }
            }

            // Detect changes
            PrivilegedAction original = null;
            foreach (PrivilegedAction current in currentActions.Values)
            {
                if (!originalPrivilegedActions.TryGetValue(current.Id, out original))
                {
                    change.Add(current);
                }
                else if (!current.Equals(original))
                {
                    change.Add(current);
                }
            }
            // Settings are returned whenever privileged actions are supported, even when both
            // lists are empty.
            settings = editContext.CurrentEditorPrivilegedActionsSettings.PoliciesSet;
        }

        public override void DiscardChanges()
        {
            // Reverts by reloading from the server for the current org unit.
            ReloadGlobalPolicies();
        }

        protected override void GenerateReport()
        {
            if (EditPoliciesContext == null)
            {
                return;
            }

            // Create another context with the same parameters as the editors and
            // respective saved data. This context is not shared with the bindable
            // collections so that we cand load the saved data without creating
            // any interference in the editors. We can't use the original, because its
            // original data can be modified by the editors.

            EditGlobalPoliciesContext context = new EditGlobalPoliciesContext(EditPoliciesContext.OrgUnitId);
            // The report reads a separately loaded context, so the saved data it shows is
            // independent of the editors' bindings.
            Report.GlobalPoliciesReport report = new Report.GlobalPoliciesReport(context);
            report.GenerateReport();
        }

        /// <summary>
        /// Opens Audit Trail for policies.
        /// </summary>
        protected override void ShowAuditTrail()
        {
            const string GlobalPoliciesTopic = "Global Policies";
            // The key includes the org unit id, so each org unit gets its own audit trail window,
            // which is reused while it stays open.
            string finalTopic = GlobalPoliciesTopic + " " + OrgUnitId.ToString();

            // check if there is already an audit trail for this account
            Form form = AuditTrailFormManager.FindAuditTrailForm(finalTopic);
            if (form != null)
            {
                // Show the audit trail on top of any other windows
                form.BringToFront();
                return;
            }

            // Create a new context of the audit trail viewer
            AuditTrailViewContext viewContext = new AuditTrailViewContext(AuditTrailViewContext.ViewerContextType.GlobalPolicies);

            if (Editor.AreOrgUnitsEnabled)
            {
                // Appends the org unit name only when org units are enabled; a null viewer name is
                // treated as empty.
                viewContext.Name = (viewContext.Name ?? string.Empty) + " - " + OrgUnitName;
            }

            viewContext.Slots = new[] { new AdminAuditTrailSlot(GlobalPoliciesTopic, OrgUnitId) };

            AuditTrailFormManager.OpenAuditTrailForm(finalTopic, viewContext, ParentForm);
        }

        /// <summary>
        /// Null stays null; any context other than a global one is handled by the base
        /// implementation.
        /// </summary>
        protected override IEditPoliciesContext CreateCommonOrgUnitOnlyContext(IEditPoliciesContext basicContext)
        {
            if (basicContext == null)
            {
                return null;
            }
            EditGlobalPoliciesContext csContext = basicContext as EditGlobalPoliciesContext;
            if (csContext == null)
            {
                return base.CreateCommonOrgUnitOnlyContext(basicContext);
            }
            return csContext.ToCommonOrgUnitOnlyContext();
        }

        private void AdminConsoleNotifier_Notify(object sender, AdminConsoleNotifierEventArgs e)
        {
            // Only an exact match on this notification id triggers a reload; other notifications
            // are ignored.
            if (e.NotificationId == "GlobalPoliciesChanged")
            {
                ReloadGlobalPolicies();
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Designer-style setup that applies the control's resources and font scaling inside a
        /// suspended layout.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(EditGlobalPoliciesControl));
            this.SuspendLayout();
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Name = "EditGlobalPoliciesControl";
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
