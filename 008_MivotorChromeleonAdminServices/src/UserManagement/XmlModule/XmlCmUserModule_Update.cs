/*
 * Migrates an org unit's privileged action settings in place. Execute first copies the lock and
 * unlock injection authentication policies from UserDatabasePolicies onto the Injection.Lock and
 * Injection.Unlock actions as AuthorizationRequired. It then sets CommentRequired on every action
 * whose id is in a fixed set, creating missing actions as it goes. Both steps work on the list
 * returned by XmlModuleOrgUnitData.PrivilegedActions, which is the org unit's stored list, so
 * added actions stay there. Running the migration again adds no entries and sets the same values.
 */
using System.Collections.Generic;
using System.Linq;
using Mivotor.Chromeleon.Common.UserManagement.Core;
using Mivotor.Chromeleon.Common.UserManagement.Data;

namespace Mivotor.Chromeleon.AdminServices.UserManagement.XmlModule
{
    internal static class XmlCmUserModule_Update
    {
        public static class MigrateSettingsToPrivilegedActions
        {
            /// <summary>
            /// Ids of the actions that must require a comment after migration. Because this is a
            /// HashSet, a duplicated id collapses to one entry and is visited once.
            /// </summary>
            static readonly HashSet<string> s_PrivilegedActionsCommentRequired = new HashSet<string>() {
                PrivilegedActions.InstrumentMethod.Create,
                PrivilegedActions.InstrumentMethod.Delete,
                PrivilegedActions.InstrumentMethod.Modify,
                PrivilegedActions.InstrumentMethod.Copy,
                PrivilegedActions.InstrumentMethod.Move,
                PrivilegedActions.InstrumentMethod.Rename,

                PrivilegedActions.InstrumentAuditTrail.Copy,
                PrivilegedActions.InstrumentAuditTrail.Move,
                PrivilegedActions.InstrumentAuditTrail.Delete,
                PrivilegedActions.InstrumentAuditTrail.Rename,
                
                PrivilegedActions.DataVault.ModifyVersioningMode,
                PrivilegedActions.DataVault.ModifySecuritySettings,

                PrivilegedActions.Folder.Delete,
                PrivilegedActions.Folder.Rename,
                PrivilegedActions.Folder.Copy,
                PrivilegedActions.Folder.Move,
                PrivilegedActions.Folder.ReadOnlyOn,
                PrivilegedActions.Folder.ReadOnlyOff,
                PrivilegedActions.Folder.ModifySecuritySettings,

                PrivilegedActions.Query.Create,
                PrivilegedActions.Query.Delete,
                PrivilegedActions.Query.Modify,
                PrivilegedActions.Query.Copy,
                PrivilegedActions.Query.Move,
                PrivilegedActions.Query.Rename,

                PrivilegedActions.Sequence.CreateViaSaveAs,
                PrivilegedActions.Sequence.CreateViaSaveAsWithRawData,
                PrivilegedActions.Sequence.Modify,
                PrivilegedActions.Sequence.Rename,
                PrivilegedActions.Sequence.RenameWithRawData,
                PrivilegedActions.Sequence.Copy,
                PrivilegedActions.Sequence.Move,
                PrivilegedActions.Sequence.Delete,
                PrivilegedActions.Sequence.DeleteReadOnly,
                PrivilegedActions.Sequence.ReadOnlyOn,
                PrivilegedActions.Sequence.ReadOnlyOff,
                PrivilegedActions.Sequence.ModifyUpdateVisibleViews,

                PrivilegedActions.Injection.Modify,
                PrivilegedActions.Injection.Delete,
                PrivilegedActions.Injection.Lock,
                PrivilegedActions.Injection.Unlock,

                PrivilegedActions.ManualDataProcessing.ModifyPeaks,
                PrivilegedActions.ManualDataProcessing.DeletePeakModifications,
                PrivilegedActions.ManualDataProcessing.EditInjectionSpecificXicDetectionSettings,

                PrivilegedActions.EWorkflow.Create,
                PrivilegedActions.EWorkflow.Modify,
                PrivilegedActions.EWorkflow.Rename,
                PrivilegedActions.EWorkflow.Delete,
                PrivilegedActions.EWorkflow.Backup,
                PrivilegedActions.EWorkflow.Restore,
                PrivilegedActions.EWorkflow.ModifyUpdateVisibleViews,
                
                PrivilegedActions.ProcessingMethod.Delete,
                PrivilegedActions.ProcessingMethod.Modify,
                PrivilegedActions.ProcessingMethod.Copy,
                PrivilegedActions.ProcessingMethod.Move,
                PrivilegedActions.ProcessingMethod.Rename,
                
                PrivilegedActions.SpectralLibrary.Delete,
                PrivilegedActions.SpectralLibrary.Modify,
                PrivilegedActions.SpectralLibrary.Copy,
                PrivilegedActions.SpectralLibrary.Move,
                PrivilegedActions.SpectralLibrary.Rename,

                PrivilegedActions.ReportTemplate.Delete,
                PrivilegedActions.ReportTemplate.Modify,
                PrivilegedActions.ReportTemplate.Rename,
                PrivilegedActions.ReportTemplate.Copy,
                PrivilegedActions.ReportTemplate.Move,

                PrivilegedActions.ElectronicReport.Create,
                PrivilegedActions.ElectronicReport.Delete,
                PrivilegedActions.ElectronicReport.Copy,
                PrivilegedActions.ElectronicReport.Move,
                    
                PrivilegedActions.ViewSettings.Delete,
                PrivilegedActions.ViewSettings.Modify,
                PrivilegedActions.ViewSettings.Rename,
                PrivilegedActions.ViewSettings.Copy,
                PrivilegedActions.ViewSettings.Move,
                    
                PrivilegedActions.Attachment.Add,
                PrivilegedActions.Attachment.Delete,
                PrivilegedActions.Attachment.Copy,
                PrivilegedActions.Attachment.Move,
                PrivilegedActions.Attachment.Rename,
            };


            /// <summary>
            /// orgUnitModuleData must not be null. Its PrivilegedActions and UserDatabasePolicies
            /// getters create empty objects when unset, so both locals are non-null. The two steps
            /// touch different flags, so running lock/unlock first does not affect the comment
            /// step.
            /// </summary>
            public static void Execute( XmlModuleOrgUnitData orgUnitModuleData)
            {
                var actions = orgUnitModuleData.PrivilegedActions;
                var userDbPolicies = orgUnitModuleData.UserDatabasePolicies;

                MigrateInjectionLockUnlockSettings(actions, userDbPolicies);
                MakePrivilegedActionsSettingsDataVaultCommentRequiredCompliant(actions);
            }

            static void MigrateInjectionLockUnlockSettings(
                IList<PrivilegedAction> actions,
                UserDatabasePolicies userDbPolicies)
            {
                // Never true when called from Execute, because the UserDatabasePolicies getter
                // replaces null with a new instance.
                if (userDbPolicies == null)
                    return;

                // Overwrites any existing AuthorizationRequired value on Lock and Unlock with the
                // two policy flags, whether they are true or false.
                var action = GetOrCreatePrivilegedAction(actions, PrivilegedActions.Injection.Lock);
                action.AuthorizationRequired = userDbPolicies.EnforceAuthenticationForLockInjections;

                action = GetOrCreatePrivilegedAction(actions, PrivilegedActions.Injection.Unlock);
                action.AuthorizationRequired = userDbPolicies.EnforceAuthenticationForUnlockInjections;
            }

            static void MakePrivilegedActionsSettingsDataVaultCommentRequiredCompliant(IList<PrivilegedAction> actions)
            {
                // Only sets CommentRequired to true. Actions outside the set keep their current
                // value, and no flag is ever cleared here.
                foreach (var actionId in s_PrivilegedActionsCommentRequired)
                {
                    var action = GetOrCreatePrivilegedAction(actions, actionId);
                    action.CommentRequired = true;
                }
            }

            /// <summary>
            /// Finds the first action whose Id is ordinal-equal to actionId. When none exists, it
            /// appends a new action built with both boolean arguments false and a null last
            /// argument, so the caller's flag assignment is the only setting it receives. For
            /// example, a list without Injection.Lock gains one entry here, and a later call with
            /// the same id returns that entry instead of adding another.
            /// </summary>
            static PrivilegedAction GetOrCreatePrivilegedAction(IList<PrivilegedAction> actions, string actionId)
            {
                var action = actions.FirstOrDefault(item => item.Id == actionId);
                if (action == null)
                {
                    action = new PrivilegedAction(actionId, false, false, null);
                    actions.Add(action);
                }
                return action;
            }
        }


    }// class

}// namespace
