/*
 * Defines the fixed catalogue of privileged action ids, grouped by resource kind, and links each
 * action to the privilege ids it covers. The ActionGroups tree is built by a field initializer,
 * and the static constructor then indexes it into two dictionaries, one keyed by action id and one
 * by privilege id. The TryGet lookups answer from those dictionaries, and GetGroupName scans the
 * tree. The GetById and GetByPrivilegeId overloads pass ids to LogonData and keep only actions
 * that need authorization or a comment. The nested org-unit types collect action ids per
 * organizational-unit Guid for the org-unit GetById overloads, and two DEBUG-only methods trace
 * the tree and the privileges that no action covers.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Text;
using Mivotor.Chromeleon.Common.UserManagement.Data;
using Mivotor.Chromeleon.Common.UserManagement.Logon;

namespace Mivotor.Chromeleon.Common.UserManagement.Core
{
  /// <summary>
  /// This class contains all privileged actions and has definitions for grouping them logically.
  /// This grouping information is useful while viewing privileged actions and associated privileges from client applications.
  /// </summary>
  public static class PrivilegedActions
  {
    #region Privileged Action Resource Keys

    #region Server Group

    // Note: Actions and their ids should not be changed once released since user database stores them and any changes would cause migration issues

    #region Instrument Configuration Group

    public static class InstrumentConfiguration
    {
      #region Action Ids

      /// <summary>
      /// The only action id in this group. In ActionGroups it covers three privileges, so a lookup
      /// by ModifyServerSecurity, ModifyInstrumentSecurity or ModifyInstrumentConfiguration returns
      /// this same ActionInfo.
      /// </summary>
      public static readonly string Modify = "InstrumentConfigurationModify";

      #endregion

      #region Group

      /// <summary>
      /// This value is passed as the Id of the matching Group in ActionGroups. The lookup methods
      /// in this class key on action ids and privilege ids, never on this group id.
      /// </summary>
      public static class Group
      {
        public static readonly string Id = "InstrumentConfiguration";
      }

      #endregion
    }

    #endregion

    #endregion

    #region Remote group

    #region Instrument Method Group

    /// <summary>
    /// Six action ids. In ActionGroups each one is mapped to at least one privilege, and Modify
    /// covers both ModifyInstrumentMethod and ModifyInstrumentMethodScript.
    /// </summary>
    public static class InstrumentMethod
    {
      #region Action Ids

      public static readonly string Create = "InstrumentMethodCreate";

      public static readonly string Delete = "InstrumentMethodDelete";

      public static readonly string Modify = "InstrumentMethodModify";

      public static readonly string Copy = "InstrumentMethodCopy";

      public static readonly string Move = "InstrumentMethodMove";

      public static readonly string Rename = "InstrumentMethodRename";

      #endregion

      #region Group

      public static class Group
      {
        public static readonly string Id = "InstrumentMethod";
      }

      #endregion
    }

    #endregion

    #region Instrument Audit Trail Group

    /// <summary>
    /// Four action ids. ActionGroups maps each of them to exactly one privilege.
    /// </summary>
    public static class InstrumentAuditTrail
    {
      #region Action Ids

      public static readonly string Copy = "InstrumentAuditTrailCopy";

      public static readonly string Move = "InstrumentAuditTrailMove";

      public static readonly string Delete = "InstrumentAuditTrailDelete";

      public static readonly string Rename = "InstrumentAuditTrailRename";

      #endregion

      #region Group

      public static class Group
      {
        public static readonly string Id = "InstrumentAuditTrail";
      }

      #endregion
    }

    #endregion

    #region Data Vault Group

    /// <summary>
    /// Fourteen action ids. In ActionGroups only Create, Rename, the four Modify ids have privilege
    /// ids. Mount, MountCM6, Dismount, DismountCM6, UpgradeSchema, Configure,
    /// ConfigureOrganizationalUnit and ServiceSettings get an empty privilege set, so
    /// TryGetActionByPrivilegeId never returns them and only TryGetActionById can find them.
    /// </summary>
    public static class DataVault
    {
      #region Action Ids

      public static readonly string Create = "DataVaultCreate";

      public static readonly string Mount = "DataVaultMount";

      public static readonly string MountCM6 = "DataVaultMountCM6";

      public static readonly string Dismount = "DataVaultDismount";

      public static readonly string DismountCM6 = "DataVaultDismountCM6";

      public static readonly string Rename = "DataVaultRename";

      public static readonly string ModifyVersioningMode = "DataVaultModifyVersioningMode";

      public static readonly string ModifySecuritySettings = "DataVaultModifySecuritySettings";

      public static readonly string ModifyCustomVariables = "DataVaultModifyCustomVariables";

      public static readonly string ModifyCustomFormulas = "DataVaultModifyCustomFormulas";

      public static readonly string UpgradeSchema = "DataVaultUpgradeSchema";

      public static readonly string Configure = "DataVaultConfigure";

      public static readonly string ConfigureOrganizationalUnit = "DataVaultConfigureOrganizationalUnit";

      public static readonly string ServiceSettings = "DataVaultServiceSettings";

      #endregion

      #region Group

      public static class Group
      {
        public static readonly string Id = "DataVault";
      }

      #endregion
    }

    #endregion

    #region Folder Group

    /// <summary>
    /// Eight action ids, each mapped to one privilege. The wording differs between the two kinds of
    /// id: ReadOnlyOn maps to LockFolder and ReadOnlyOff maps to UnlockFolder. A caller must
    /// therefore pass "FolderReadOnlyOn" to TryGetActionById and "LockFolder" to
    /// TryGetActionByPrivilegeId.
    /// </summary>
    public static class Folder
    {
      #region Action Ids

      public static readonly string Create = "FolderCreate";

      public static readonly string Delete = "FolderDelete";

      public static readonly string Rename = "FolderRename";

      public static readonly string Copy = "FolderCopy";

      public static readonly string Move = "FolderMove";

      public static readonly string ReadOnlyOn = "FolderReadOnlyOn";

      public static readonly string ReadOnlyOff = "FolderReadOnlyOff";

      public static readonly string ModifySecuritySettings = "FolderModifySecuritySettings";

      #endregion

      #region Group

      public static class Group
      {
        public static readonly string Id = "Folder";
      }

      #endregion
    }

    #endregion

    #region Query Group

    /// <summary>
    /// Six action ids, each paired with exactly one privilege whose name reverses the word order,
    /// for example QueryCreate and CreateQuery.
    /// </summary>
    public static class Query
    {
      #region Action Ids

      public static readonly string Create = "QueryCreate";

      public static readonly string Delete = "QueryDelete";

      public static readonly string Modify = "QueryModify";

      public static readonly string Copy = "QueryCopy";

      public static readonly string Move = "QueryMove";

      public static readonly string Rename = "QueryRename";

      #endregion

      #region Group

      public static class Group
      {
        public static readonly string Id = "Query";
      }

      #endregion
    }

    #endregion

    #region Sequence Group

    /// <summary>
    /// Eighteen action ids, all present in ActionGroups. Modify covers ModifySequence and
    /// ManageSequenceVariables. Passing both of those to TryGetActionsByPrivilegeIds therefore
    /// gives a list holding the same Modify ActionInfo twice.
    /// </summary>
    public static class Sequence
    {
      #region Action Ids

      public static readonly string Create = "SequenceCreate";

      public static readonly string CreateViaWizard = "SequenceCreateViaWizard";

      public static readonly string CreateViaEWorkflow = "SequenceCreateViaEWorkflow"; 

      public static readonly string CreateViaSaveAs = "SequenceCreateViaSaveAs";

      public static readonly string CreateViaSaveAsWithRawData = "SequenceCreateViaSaveAsWithRawData";

      public static readonly string CreateFromInjectionQueryResults = "SequenceCreateFromInjectionQueryResults";

      public static readonly string CreateFromWorklist = "SequenceCreateFromWorklist";

      public static readonly string Modify = "SequenceModify";

      public static readonly string Rename = "SequenceRename";

      public static readonly string RenameWithRawData = "SequenceRenameWithRawData";

      public static readonly string Copy = "SequenceCopy";

      public static readonly string Move = "SequenceMove";

      public static readonly string Delete = "SequenceDelete";

      public static readonly string DeleteReadOnly = "SequenceDeleteReadOnly";

      public static readonly string ReadOnlyOn = "SequenceReadOnlyOn";

      public static readonly string ReadOnlyOff = "SequenceReadOnlyOff";

      /// <summary>
      /// This value is the same string as the privilege id it is mapped to in ActionGroups. Action
      /// ids and privilege ids go into separate dictionaries, so the shared string causes no
      /// duplicate-key failure in the static constructor. The EWorkflow entry with a similar name
      /// uses a different value, so s_ActionsById has no clash either.
      /// </summary>
      public static readonly string ModifyUpdateVisibleViews = "ModifyUpdateVisibleViews";

      public static readonly string ManualUpload = "SequenceManualUpload";

      #endregion

      #region Group

      public static class Group
      {
        public static readonly string Id = "Sequence";
      }

      #endregion
    }

    #endregion

    #region Injection Group

    /// <summary>
    /// Five action ids. Create covers three privileges, including CopyInjection and
    /// InsertInjectionBetweenFinished. Modify also covers three, including
    /// DeleteIndividualChannelAuditTrail. Privilege ids must be unique across the whole tree, so
    /// none of these can be mapped to a second action.
    /// </summary>
    public static class Injection
    {
      #region Action Ids

      public static readonly string Create = "InjectionCreate";

      public static readonly string Modify = "InjectionModify";

      public static readonly string Delete = "InjectionDelete";

      public static readonly string Lock = "InjectionLock";

      public static readonly string Unlock = "InjectionUnlock";

      #endregion

      #region Group

      public static class Group
      {
        public static readonly string Id = "Injection";
      }

      #endregion
    }

    #endregion

    #region Manual Data Processing Group

    /// <summary>
    /// Three action ids, each mapped to one privilege. For
    /// EditInjectionSpecificXicDetectionSettings the action id carries the group prefix and the
    /// privilege id does not.
    /// </summary>
    public static class ManualDataProcessing
    {
      #region Action Ids

      public static readonly string ModifyPeaks = "ManualDataProcessingModifyPeaks";

      public static readonly string DeletePeakModifications = "ManualDataProcessingDeletePeakModifications";

      public static readonly string EditInjectionSpecificXicDetectionSettings = "ManualDataProcessingEditInjectionSpecificXicDetectionSettings";

      #endregion

      #region Group

      public static class Group
      {
        public static readonly string Id = "ManualDataProcessing";
      }

      #endregion
    }

    #endregion

    #region EWorkflow Group

    /// <summary>
    /// Seven action ids, each mapped to one privilege. Backup maps to SendEWorkflowToFile and
    /// Restore maps to ImportEWorkflowFromFile, so the privilege names do not mirror the action
    /// names.
    /// </summary>
    public static class EWorkflow
    {
      #region Action Ids

      public static readonly string Create = "EWorkflowCreate";

      public static readonly string Modify = "EWorkflowModify";

      public static readonly string Rename = "EWorkflowRename";

      public static readonly string Delete = "EWorkflowDelete";

      public static readonly string Backup = "EWorkflowBackup";

      public static readonly string Restore = "EWorkflowRestore";

      public static readonly string ModifyUpdateVisibleViews = "EWorkflowModifyUpdateVisibleViews";

      #endregion

      #region Group

      public static class Group
      {
        public static readonly string Id = "EWorkflow";
      }

      #endregion
    }

    #endregion

    #region Processing Group

    #region Processing Method Group

    /// <summary>
    /// Six action ids. Modify covers four privileges: ModifyProcessingMethod,
    /// ModifyProcessingMethodRestricted, ManageComponentVariables and
    /// UpdateDetectionAlgorithmVersion.
    /// </summary>
    public static class ProcessingMethod
    {
      #region Action Ids

      public static readonly string Create = "ProcessingMethodCreate";

      public static readonly string Delete = "ProcessingMethodDelete";

      public static readonly string Modify = "ProcessingMethodModify";

      public static readonly string Copy = "ProcessingMethodCopy";

      public static readonly string Move = "ProcessingMethodMove";

      public static readonly string Rename = "ProcessingMethodRename";

      #endregion

      #region Group

      public static class Group
      {
        public static readonly string Id = "ProcessingMethod";
      }

      #endregion
    }

    #endregion

    #region Spectral Library Group

    /// <summary>
    /// Six action ids. Modify also covers AddSpectrum and DeleteSpectrum, so adding or removing a
    /// spectrum resolves to the library Modify action.
    /// </summary>
    public static class SpectralLibrary
    {
      #region Action Ids

      public static readonly string Create = "SpectralLibraryCreate";

      public static readonly string Delete = "SpectralLibraryDelete";

      public static readonly string Modify = "SpectralLibraryModify";

      public static readonly string Copy = "SpectralLibraryCopy";

      public static readonly string Move = "SpectralLibraryMove";

      public static readonly string Rename = "SpectralLibraryRename";

      #endregion

      #region Group

      public static class Group
      {
        public static readonly string Id = "SpectralLibrary";
      }

      #endregion
    }

    #endregion

    #endregion

    #region Report Group

    #region Report Template Group

    /// <summary>
    /// Six action ids. Modify is the broadest mapping in the tree and covers seven privileges,
    /// including protect/unprotect and the default print and export settings.
    /// </summary>
    public static class ReportTemplate
    {
      #region Action Ids

      public static readonly string Create = "ReportTemplateCreate";

      public static readonly string Delete = "ReportTemplateDelete";

      public static readonly string Modify = "ReportTemplateModify";

      public static readonly string Rename = "ReportTemplateRename";

      public static readonly string Copy = "ReportTemplateCopy";

      public static readonly string Move = "ReportTemplateMove";

      #endregion

      #region Group

      public static class Group
      {
        public static readonly string Id = "ReportTemplate";
      }

      #endregion
    }

    #endregion

    #region Electronic Report Group

    /// <summary>
    /// Four action ids, each mapped to one privilege. This group has no Modify or Rename entry.
    /// </summary>
    public static class ElectronicReport
    {
      #region Action Ids

      public static readonly string Create = "ElectronicReportCreate";

      public static readonly string Delete = "ElectronicReportDelete";

      public static readonly string Copy = "ElectronicReportCopy";

      public static readonly string Move = "ElectronicReportMove";

      #endregion

      #region Group

      public static class Group
      {
        public static readonly string Id = "ElectronicReport";
      }

      #endregion
    }

    #endregion

    #endregion

    #region Miscellaneous Group

    #region View Settings Group

    /// <summary>
    /// Six action ids, each mapped to one privilege that follows the verb-then-noun pattern, for
    /// example CreateViewSettings.
    /// </summary>
    public static class ViewSettings
    {
      #region Action Ids

      public static readonly string Create = "ViewSettingsCreate";

      public static readonly string Delete = "ViewSettingsDelete";

      public static readonly string Modify = "ViewSettingsModify";

      public static readonly string Rename = "ViewSettingsRename";

      public static readonly string Copy = "ViewSettingsCopy";

      public static readonly string Move = "ViewSettingsMove";

      #endregion

      #region Group

      public static class Group
      {
        public static readonly string Id = "ViewSettings";
      }

      #endregion
    }

    #endregion

    #region Attachment Group

    /// <summary>
    /// Five action ids. None of them has a privilege id in ActionGroups. The tree also lists them
    /// in a different order (Add, Rename, Delete, Copy, Move), and that order is what ListByGroup
    /// and the client grouping see.
    /// </summary>
    public static class Attachment
    {
      #region Action Ids

      public static readonly string Add = "AttachmentAdd";

      public static readonly string Delete = "AttachmentDelete";

      public static readonly string Copy = "AttachmentCopy";

      public static readonly string Move = "AttachmentMove";

      public static readonly string Rename = "AttachmentRename";

      #endregion

      #region Group

      public static class Group
      {
        public static readonly string Id = "Attachment";
      }

      #endregion
    }

    #endregion

    #endregion

    #region Management Group

    #region Admin Global Policies Group

    /// <summary>
    /// Policy-setting action ids. Among the entries placed in ActionGroups, only PrivilegedActions
    /// carries a privilege id (ManagePrivilegedActions). The rest have empty privilege sets.
    /// </summary>
    public static class AdminGlobalPolicies
    {
      #region Action Ids

      public static readonly string UserMode = "AdminGlobalPoliciesUserMode";

      public static readonly string HostNameResolution = "AdminGlobalPoliciesHostNameResolution";

      public static readonly string MultiUserLogon = "AdminGlobalPoliciesMultiUserLogon";

      public static readonly string InjectionLocking = "AdminGlobalPoliciesInjectionLocking";

      public static readonly string RemoteDataVaults = "AdminGlobalPoliciesRemoteDataVaults";

      public static readonly string InstrumentAuditTrails = "AdminGlobalPoliciesInstrumentAuditTrails";

      public static readonly string DetectionAlgorithmVersion = "AdminGlobalPoliciesDetectionAlgorithmVersion";

      public static readonly string UserTemplatesLocation = "AdminGlobalPoliciesUserTemplatesLocation";

      public static readonly string Watermark = "AdminGlobalPoliciesWatermark";

      public static readonly string UICustomization = "AdminGlobalPoliciesUICustomization";

      /// <summary>
      /// Inside this nested class the simple name PrivilegedActions binds to this string field
      /// before the enclosing type. A qualified reference such as PrivilegedActions.Folder written
      /// here would not reach the outer class without a namespace or global:: qualifier.
      /// </summary>
      public static readonly string PrivilegedActions = "AdminGlobalPoliciesPrivilegedActions";

      public static readonly string EmailConfiguration = "AdminGlobalPoliciesEmailConfiguration";

      public static readonly string StationAudit = "AdminGlobalPoliciesStationAudit";

      public static readonly string License = "AdminGlobalPoliciesLicense";

      public static readonly string RawData = "AdminGlobalPoliciesRawData";

      public static readonly string Updater = "AdminGlobalPoliciesUpdater";

      #endregion

      #region Group

      public static class Group
      {
        public static readonly string Id = "AdminGlobalPolicies";
      }

      #endregion
    }

    #endregion

    #region Admin User Database Policies Group

    /// <summary>
    /// Eleven action ids. None of them has a privilege id in ActionGroups.
    /// </summary>
    public static class AdminUserDatabasePolicies
    {
      #region Action Ids

      /// <summary>
      /// s_ActionsById is keyed on the stored value, not the field name. Looking this action up by
      /// id therefore needs the string "AdminUserDatabasePoliciesClientLocking".
      /// </summary>
      public static readonly string ClientInactivity = "AdminUserDatabasePoliciesClientLocking";

      public static readonly string LogonUserName = "AdminUserDatabasePoliciesLogonUserName";

      public static readonly string LDAPLogon = "AdminUserDatabasePoliciesLDAPLogon";

      public static readonly string PasswordCharacterSets = "AdminUserDatabasePoliciesPasswordCharacterSets";

      public static readonly string MinimalPasswordLength = "AdminUserDatabasePoliciesMinimalPasswordLength";

      public static readonly string PasswordAttempts = "AdminUserDatabasePoliciesPasswordAttempts";

      public static readonly string PasswordHistory = "AdminUserDatabasePoliciesPasswordHistory";

      public static readonly string ElectronicSignature = "AdminUserDatabasePoliciesElectronicSignature";

      public static readonly string SignaturePrograms = "AdminUserDatabasePoliciesSignaturePrograms";

      public static readonly string PasswordRecovery = "AdminUserDatabasePoliciesPasswordRecovery";

      public static readonly string UserAccountRestrictions = "AdminUserDatabasePoliciesUserAccountRestrictions";

      #endregion

      #region Group

      public static class Group
      {
        public static readonly string Id = "AdminUserDatabasePolicies";
      }

      #endregion
    }

    #endregion

    #region Admin User Database Users Group

    /// <summary>
    /// Five user-account action ids. ActionGroups gives none of them a privilege id.
    /// </summary>
    public static class AdminUserDatabaseUsers
    {
      #region Action Ids

      public static readonly string Create = "AdminUserDatabaseUsersCreate";

      public static readonly string Delete = "AdminUserDatabaseUsersDelete";

      public static readonly string Retire = "AdminUserDatabaseUsersRetire";

      public static readonly string Reactivate = "AdminUserDatabaseUsersReactivate"; 

      public static readonly string Modify = "AdminUserDatabaseUsersModify";

      #endregion

      #region Group

      public static class Group
      {
        public static readonly string Id = "AdminUserDatabaseUsers";
      }

      #endregion
    }

    #endregion

    #region Admin User Database Access Groups Group

    /// <summary>
    /// Three access-group action ids, none with a privilege id in ActionGroups.
    /// </summary>
    public static class AdminUserDatabaseAccessGroups
    {
      #region Action Ids

      public static readonly string Create = "AdminUserDatabaseAccessGroupsCreate";

      public static readonly string Delete = "AdminUserDatabaseAccessGroupsDelete";

      public static readonly string Modify = "AdminUserDatabaseAccessGroupsModify";

      #endregion

      #region Group

      public static class Group
      {
        public static readonly string Id = "AdminUserDatabaseAccessGroups";
      }

      #endregion
    }

    #endregion

    #region Admin User Database Roles Group

    /// <summary>
    /// Three role action ids, none with a privilege id in ActionGroups.
    /// </summary>
    public static class AdminUserDatabaseRoles
    {
      #region Action Ids

      public static readonly string Create = "AdminUserDatabaseRolesCreate";

      public static readonly string Delete = "AdminUserDatabaseRolesDelete";

      public static readonly string Modify = "AdminUserDatabaseRolesModify";

      #endregion

      #region Group

      public static class Group
      {
        public static readonly string Id = "AdminUserDatabaseRoles";
      }

      #endregion
    }

    #endregion

    #region Admin EWorkflow Tags Group

    /// <summary>
    /// Two tag action ids, none with a privilege id in ActionGroups.
    /// </summary>
    public static class AdminEWorkflowTags
    {
      #region Action Ids

      public static readonly string Create = "AdminEWorkflowTagsCreate";

      public static readonly string Delete = "AdminEWorkflowTagsDelete";

      #endregion

      #region Group

      public static class Group
      {
        public static readonly string Id = "AdminEWorkflowTags";
      }

      #endregion
    }

    #endregion

    #region Admin Domain Resources Group

    /// <summary>
    /// Five removal action ids, none with a privilege id in ActionGroups.
    /// </summary>
    public static class AdminDomainResources
    {
      #region Action Ids

      public static readonly string DataVaultServiceRemove = "AdminDomainResourcesDataVaultServiceRemove";

      public static readonly string DataVaultRemove = "AdminDomainResourcesDataVaultRemove";

      public static readonly string InstrumentControllerRemove = "AdminDomainResourcesInstrumentControllerRemove";

      public static readonly string InstrumentRemove = "AdminDomainResourcesInstrumentRemove";

      public static readonly string ChromeleonConsoleRemove = "AdminDomainResourcesChromeleonConsoleRemove";

      #endregion

      #region Group

      public static class Group
      {
        public static readonly string Id = "AdminDomainResources";
      }

      #endregion
    }

    #endregion

    #endregion
    #endregion
    #endregion

    #region Comment Length

    /// <summary>
    /// Lower bound, 10, of the comment-length range that runs from this value to MaxCommentLength.
    /// </summary>
    public static readonly int MinCommentLength = 10;

    /// <summary>
    /// Upper bound, 255, of the comment-length range.
    /// </summary>
    public static readonly int MaxCommentLength = 255;

    #endregion

    #region Tree Definition

    /// <summary>
    /// Grouping of all privileged actions by resources/modules
    /// This is used by client application and is not exposed through the API
    /// </summary>
    public static readonly List<Group> ActionGroups = new List<Group>()
    {
      #region Instrument Configuration

      new Group(InstrumentConfiguration.Group.Id, PrivilegedActionsResources.InstrumentConfiguration, new List<ActionInfo>()
      {
        new ActionInfo(InstrumentConfiguration.Modify, PrivilegedActionsResources.InstrumentConfigurationModify, new HashSet<string>()
        {
          "ModifyServerSecurity",
          "ModifyInstrumentSecurity",
          "ModifyInstrumentConfiguration"
        })
      }),

      #endregion

      #region Instrument Method

      new Group(InstrumentMethod.Group.Id, PrivilegedActionsResources.InstrumentMethod, new List<ActionInfo>()
      {
        new ActionInfo(InstrumentMethod.Create, PrivilegedActionsResources.InstrumentMethodCreate, "CreateInstrumentMethod"),
        new ActionInfo(InstrumentMethod.Delete, PrivilegedActionsResources.InstrumentMethodDelete, "DeleteInstrumentMethod"),
        new ActionInfo(InstrumentMethod.Modify, PrivilegedActionsResources.InstrumentMethodModify, new HashSet<string>()
        {
          "ModifyInstrumentMethod",
          "ModifyInstrumentMethodScript"
        }),
        new ActionInfo(InstrumentMethod.Copy, PrivilegedActionsResources.InstrumentMethodCopy, "CopyInstrumentMethod"),
        new ActionInfo(InstrumentMethod.Move, PrivilegedActionsResources.InstrumentMethodMove, "MoveInstrumentMethod"),
        new ActionInfo(InstrumentMethod.Rename, PrivilegedActionsResources.InstrumentMethodRename, "RenameInstrumentMethod")
      }),

      #endregion

      #region Instrument Audit Trail

      new Group(InstrumentAuditTrail.Group.Id, PrivilegedActionsResources.InstrumentAuditTrail, new List<ActionInfo>()
      {
        new ActionInfo(InstrumentAuditTrail.Copy, PrivilegedActionsResources.InstrumentAuditTrailCopy, "CopyInstrumentAuditTrail"),
        new ActionInfo(InstrumentAuditTrail.Move, PrivilegedActionsResources.InstrumentAuditTrailMove, "MoveInstrumentAuditTrail"),
        new ActionInfo(InstrumentAuditTrail.Delete, PrivilegedActionsResources.InstrumentAuditTrailDelete, "DeleteInstrumentAuditTrail"),
        new ActionInfo(InstrumentAuditTrail.Rename, PrivilegedActionsResources.InstrumentAuditTrailRename, "RenameInstrumentAuditTrail")
      }),

      #endregion

      #region Dataa Vault

      new Group(DataVault.Group.Id, PrivilegedActionsResources.DataVault, new List<ActionInfo>()
      {
        new ActionInfo(DataVault.Create, PrivilegedActionsResources.DataVaultCreate, "CreateDataVault"),
        new ActionInfo(DataVault.Mount, PrivilegedActionsResources.DataVaultMount),
        new ActionInfo(DataVault.MountCM6, PrivilegedActionsResources.DataVaultMountCM6),
        new ActionInfo(DataVault.Dismount, PrivilegedActionsResources.DataVaultDismount),
        new ActionInfo(DataVault.DismountCM6, PrivilegedActionsResources.DataVaultDismountCM6),
        new ActionInfo(DataVault.Rename, PrivilegedActionsResources.DataVaultRename, "RenameDataVault"),
        new ActionInfo(DataVault.ModifyVersioningMode, PrivilegedActionsResources.DataVaultModifyVersioningMode, "ModifyHistoryAndVersioningMode"),
        new ActionInfo(DataVault.ModifySecuritySettings, PrivilegedActionsResources.DataVaultModifySecuritySettings, "ModifyDataVaultSecuritySettings"),
        new ActionInfo(DataVault.ModifyCustomVariables, PrivilegedActionsResources.DataVaultModifyCustomVariables, "ModifyDataVaultCustomVariables"),
        new ActionInfo(DataVault.ModifyCustomFormulas, PrivilegedActionsResources.DataVaultModifyCustomFormulas, "ModifyDataVaultCustomFormulas"),
        new ActionInfo(DataVault.UpgradeSchema, PrivilegedActionsResources.DataVaultUpgradeSchema),
        new ActionInfo(DataVault.Configure, PrivilegedActionsResources.DataVaultConfigure),
        new ActionInfo(DataVault.ConfigureOrganizationalUnit, PrivilegedActionsResources.DataVaultConfigureOrganizationalUnit),
        new ActionInfo(DataVault.ServiceSettings, PrivilegedActionsResources.DataVaultServiceSettings),
      }),

      #endregion

      #region Folder

      new Group(Folder.Group.Id, PrivilegedActionsResources.Folder, new List<ActionInfo>()
      {
        new ActionInfo(Folder.Create, PrivilegedActionsResources.FolderCreate, "CreateFolder"), 
        new ActionInfo(Folder.Delete, PrivilegedActionsResources.FolderDelete, "DeleteFolder"),
        new ActionInfo(Folder.Rename, PrivilegedActionsResources.FolderRename, "RenameFolder"),
        new ActionInfo(Folder.Copy, PrivilegedActionsResources.FolderCopy, "CopyFolder"),
        new ActionInfo(Folder.Move, PrivilegedActionsResources.FolderMove, "MoveFolder"),
        new ActionInfo(Folder.ReadOnlyOn, PrivilegedActionsResources.FolderReadOnlyOn, "LockFolder"),
        new ActionInfo(Folder.ReadOnlyOff, PrivilegedActionsResources.FolderReadOnlyOff, "UnlockFolder"),
        new ActionInfo(Folder.ModifySecuritySettings, PrivilegedActionsResources.FolderModifySecuritySettings, "ModifyFolderSecuritySettings")
      }),
      
      #endregion

      #region Query

      new Group(Query.Group.Id, PrivilegedActionsResources.Query, new List<ActionInfo>()
      {
        new ActionInfo(Query.Create, PrivilegedActionsResources.QueryCreate, "CreateQuery"),
        new ActionInfo(Query.Delete, PrivilegedActionsResources.QueryDelete, "DeleteQuery"),
        new ActionInfo(Query.Modify, PrivilegedActionsResources.QueryModify, "ModifyQuery"),
        new ActionInfo(Query.Copy, PrivilegedActionsResources.QueryCopy, "CopyQuery"),
        new ActionInfo(Query.Move, PrivilegedActionsResources.QueryMove, "MoveQuery"),
        new ActionInfo(Query.Rename, PrivilegedActionsResources.QueryRename, "RenameQuery")
      }),

      #endregion

      #region Sequence

      new Group(Sequence.Group.Id, PrivilegedActionsResources.Sequence, new List<ActionInfo>()
      {
        new ActionInfo(Sequence.Create, PrivilegedActionsResources.SequenceCreate, "CreateSequence"),
        new ActionInfo(Sequence.CreateViaWizard, PrivilegedActionsResources.SequenceCreateViaWizard, "CreateSequenceViaWizard"),
        new ActionInfo(Sequence.CreateViaEWorkflow, PrivilegedActionsResources.SequenceCreateViaEWorkflow, "CreateSequenceViaEWorkflow"),
        new ActionInfo(Sequence.CreateViaSaveAs, PrivilegedActionsResources.SequenceCreateViaSaveAs, "CreateSequenceViaSaveAs"),
        new ActionInfo(Sequence.CreateViaSaveAsWithRawData, PrivilegedActionsResources.SequenceCreateViaSaveAsWithRawData, "CreateSequenceViaSaveAsRawData"),
        new ActionInfo(Sequence.CreateFromInjectionQueryResults, PrivilegedActionsResources.SequenceCreateFromInjectionQueryResults, "CreateSequenceFromInjectionQueryResults"),
        new ActionInfo(Sequence.CreateFromWorklist, PrivilegedActionsResources.SequenceCreateFromWorklist, "CreateSequenceFromWorklist"),
        new ActionInfo(Sequence.Modify, PrivilegedActionsResources.SequenceModify, new HashSet<string>()
        {
          "ModifySequence",
          "ManageSequenceVariables"
        }),
        new ActionInfo(Sequence.Rename, PrivilegedActionsResources.SequenceRename, "RenameSequence"),
        new ActionInfo(Sequence.RenameWithRawData, PrivilegedActionsResources.SequenceRenameWithRawData, "RenameSequenceWithRawData"),
        new ActionInfo(Sequence.Copy, PrivilegedActionsResources.SequenceCopy, "CopySequence"),
        new ActionInfo(Sequence.Move, PrivilegedActionsResources.SequenceMove, "MoveSequence"),
        new ActionInfo(Sequence.Delete, PrivilegedActionsResources.SequenceDelete, "DeleteSequence"),
        new ActionInfo(Sequence.DeleteReadOnly, PrivilegedActionsResources.SequenceDeleteReadOnly, "DeleteLockedSequence"),
        new ActionInfo(Sequence.ReadOnlyOn, PrivilegedActionsResources.SequenceReadOnlyOn, "LockSequence"),
        new ActionInfo(Sequence.ReadOnlyOff, PrivilegedActionsResources.SequenceReadOnlyOff, "UnlockSequence"),
        new ActionInfo(Sequence.ModifyUpdateVisibleViews, PrivilegedActionsResources.SequenceModifyUpdateVisibleViews, "ModifyUpdateVisibleViews"),
        new ActionInfo(Sequence.ManualUpload, PrivilegedActionsResources.SequenceManualUpload, "ManualSequenceUpload")
      }),

      #endregion

      #region Injection

      new Group(Injection.Group.Id, PrivilegedActionsResources.Injection, new List<ActionInfo>()
      {
        new ActionInfo(Injection.Create, PrivilegedActionsResources.InjectionCreate, new HashSet<string>()
        {
          "AddNewInjection",
          "CopyInjection",
          "InsertInjectionBetweenFinished"
        }),
        new ActionInfo(Injection.Modify, PrivilegedActionsResources.InjectionModify, new HashSet<string>()
        {
          "ModifyFinishedInjection",
          "ModifyFinishedInjectionStatus",
          "DeleteIndividualChannelAuditTrail"
        }),
        new ActionInfo(Injection.Delete, PrivilegedActionsResources.InjectionDelete, "DeleteFinishedInjection"),
        new ActionInfo(Injection.Lock, PrivilegedActionsResources.InjectionLock, "LockInjections"),
        new ActionInfo(Injection.Unlock, PrivilegedActionsResources.InjectionUnlock, "UnlockInjections"),
      }),

      #endregion

      #region Manual Data Processing

      new Group(ManualDataProcessing.Group.Id, PrivilegedActionsResources.ManualDataProcessing, new List<ActionInfo>()
      {
        new ActionInfo(ManualDataProcessing.ModifyPeaks, PrivilegedActionsResources.ManualDataProcessingModifyPeaks, "ManipulatePeaks"),
        new ActionInfo(ManualDataProcessing.DeletePeakModifications, PrivilegedActionsResources.ManualDataProcessingDeletePeakModifications, "DeletePeakManipulations"),
        new ActionInfo(ManualDataProcessing.EditInjectionSpecificXicDetectionSettings, PrivilegedActionsResources.ManualDataProcessingEditInjectionSpecificXicDetectionSettings, "EditInjectionSpecificXicDetectionSettings"),
      }),

      #endregion

      #region EWorkflow

      new Group(EWorkflow.Group.Id, PrivilegedActionsResources.EWorkflow, new List<ActionInfo>()
      {
        new ActionInfo(EWorkflow.Create, PrivilegedActionsResources.EWorkflowCreate, "CreateEWorkflow"),
        new ActionInfo(EWorkflow.Modify, PrivilegedActionsResources.EWorkflowModify, "ModifyEWorkflow"),
        new ActionInfo(EWorkflow.Rename, PrivilegedActionsResources.EWorkflowRename, "RenameEWorkflow"),
        new ActionInfo(EWorkflow.Delete, PrivilegedActionsResources.EWorkflowDelete, "DeleteEWorkflow"),
        new ActionInfo(EWorkflow.Backup, PrivilegedActionsResources.EWorkflowBackup, "SendEWorkflowToFile"),
        new ActionInfo(EWorkflow.Restore, PrivilegedActionsResources.EWorkflowRestore, "ImportEWorkflowFromFile"),
        new ActionInfo(EWorkflow.ModifyUpdateVisibleViews, PrivilegedActionsResources.EWorkflowModifyUpdateVisibleViews, "ModifyEWorkflowUpdateVisibleViews")
      }),

      #endregion

      #region Processing Method

      new Group(ProcessingMethod.Group.Id, PrivilegedActionsResources.ProcessingMethod, new List<ActionInfo>()
      {
        new ActionInfo(ProcessingMethod.Create, PrivilegedActionsResources.ProcessingMethodCreate, "CreateProcessingMethod"),
        new ActionInfo(ProcessingMethod.Delete, PrivilegedActionsResources.ProcessingMethodDelete, "DeleteProcessingMethod"),
        new ActionInfo(ProcessingMethod.Modify, PrivilegedActionsResources.ProcessingMethodModify, new HashSet<string>()
        {
          "ModifyProcessingMethod",
          "ModifyProcessingMethodRestricted",
          "ManageComponentVariables",
          "UpdateDetectionAlgorithmVersion"
        }),
        new ActionInfo(ProcessingMethod.Copy, PrivilegedActionsResources.ProcessingMethodCopy, "CopyProcessingMethod"),
        new ActionInfo(ProcessingMethod.Move, PrivilegedActionsResources.ProcessingMethodMove, "MoveProcessingMethod"),
        new ActionInfo(ProcessingMethod.Rename, PrivilegedActionsResources.ProcessingMethodRename, "RenameProcessingMethod")
      }),

      #endregion

      #region Spectral Library

      new Group(SpectralLibrary.Group.Id, PrivilegedActionsResources.SpectralLibrary, new List<ActionInfo>()
      {
        new ActionInfo(SpectralLibrary.Create, PrivilegedActionsResources.SpectralLibraryCreate, "CreateSpectralLibrary"),
        new ActionInfo(SpectralLibrary.Delete, PrivilegedActionsResources.SpectralLibraryDelete, "DeleteSpectralLibrary"),
        new ActionInfo(SpectralLibrary.Modify, PrivilegedActionsResources.SpectralLibraryModify, new HashSet<string>()
        {
          "ModifySpectralLibrary",
          "AddSpectrum",
          "DeleteSpectrum"
        }),
        new ActionInfo(SpectralLibrary.Copy, PrivilegedActionsResources.SpectralLibraryCopy, "CopySpectralLibrary"),
        new ActionInfo(SpectralLibrary.Move, PrivilegedActionsResources.SpectralLibraryMove, "MoveSpectralLibrary"),
        new ActionInfo(SpectralLibrary.Rename, PrivilegedActionsResources.SpectralLibraryRename, "RenameSpectralLibrary")
      }),

      #endregion

      #region Report Template

      new Group(ReportTemplate.Group.Id, PrivilegedActionsResources.ReportTemplate, new List<ActionInfo>()
      {
        new ActionInfo(ReportTemplate.Create, PrivilegedActionsResources.ReportTemplateCreate, "CreateReportTemplate"),
        new ActionInfo(ReportTemplate.Delete, PrivilegedActionsResources.ReportTemplateDelete, "DeleteReportTemplate"),
        new ActionInfo(ReportTemplate.Modify, PrivilegedActionsResources.ReportTemplateModify, new HashSet<string>()
        {
          "ModifyReportTemplate",
          "ProtectReportTemplate",
          "UnprotectReportTemplate",
          "ModifyDefaultPrintSettings",
          "ModifyDefaultExportSettings",
          "AllowFormulaCustomization",
          "ModifyReportingCustomFormulas"
        }),
        new ActionInfo(ReportTemplate.Rename, PrivilegedActionsResources.ReportTemplateRename, "RenameReportTemplate"),
        new ActionInfo(ReportTemplate.Copy, PrivilegedActionsResources.ReportTemplateCopy, "CopyReportTemplate"),
        new ActionInfo(ReportTemplate.Move, PrivilegedActionsResources.ReportTemplateMove, "MoveReportTemplate"),
      }),


      #endregion

      #region Electronic Report

      new Group(ElectronicReport.Group.Id, PrivilegedActionsResources.ElectronicReport, new List<ActionInfo>()
      {
        new ActionInfo(ElectronicReport.Create, PrivilegedActionsResources.ElectronicReportCreate, "CreateElectronicReport"),
        new ActionInfo(ElectronicReport.Delete, PrivilegedActionsResources.ElectronicReportDelete, "DeleteElectronicReport"),
        new ActionInfo(ElectronicReport.Copy, PrivilegedActionsResources.ElectronicReportCopy, "CopyElectronicReport"),
        new ActionInfo(ElectronicReport.Move, PrivilegedActionsResources.ElectronicReportMove, "MoveElectronicReport")
      }),

      #endregion

      #region View Settings

      new Group(ViewSettings.Group.Id, PrivilegedActionsResources.ViewSettings, new List<ActionInfo>()
      {
        new ActionInfo(ViewSettings.Create, PrivilegedActionsResources.ViewSettingsCreate, "CreateViewSettings"),
        new ActionInfo(ViewSettings.Delete, PrivilegedActionsResources.ViewSettingsDelete, "DeleteViewSettings"),
        new ActionInfo(ViewSettings.Modify, PrivilegedActionsResources.ViewSettingsModify, "ModifyViewSettings"),
        new ActionInfo(ViewSettings.Rename, PrivilegedActionsResources.ViewSettingsRename, "RenameViewSettings"),
        new ActionInfo(ViewSettings.Copy, PrivilegedActionsResources.ViewSettingsCopy, "CopyViewSettings"),
        new ActionInfo(ViewSettings.Move, PrivilegedActionsResources.ViewSettingsMove, "MoveViewSettings"),        
      }),

      #endregion

      #region Attachment

      new Group(Attachment.Group.Id, PrivilegedActionsResources.Attachment, new List<ActionInfo>()
      {
        new ActionInfo(Attachment.Add, PrivilegedActionsResources.AttachmentAdd),
        new ActionInfo(Attachment.Rename, PrivilegedActionsResources.AttachmentRename),
        new ActionInfo(Attachment.Delete, PrivilegedActionsResources.AttachmentDelete),
        new ActionInfo(Attachment.Copy, PrivilegedActionsResources.AttachmentCopy),
        new ActionInfo(Attachment.Move, PrivilegedActionsResources.AttachmentMove),
      }),

      #endregion

      #region Admin Global Policies

      new Group(AdminGlobalPolicies.Group.Id, PrivilegedActionsResources.AdminGlobalPolicies, new List<ActionInfo>()
      {
        new ActionInfo(AdminGlobalPolicies.UserMode, PrivilegedActionsResources.AdminGlobalPoliciesUserMode),
        new ActionInfo(AdminGlobalPolicies.HostNameResolution, PrivilegedActionsResources.AdminGlobalPoliciesHostNameResolution),
        new ActionInfo(AdminGlobalPolicies.MultiUserLogon, PrivilegedActionsResources.AdminGlobalPoliciesMultiUserLogon),
        new ActionInfo(AdminGlobalPolicies.InjectionLocking, PrivilegedActionsResources.AdminGlobalPoliciesInjectionLocking),
        new ActionInfo(AdminGlobalPolicies.RemoteDataVaults, PrivilegedActionsResources.AdminGlobalPoliciesRemoteDataVaults),
        new ActionInfo(AdminGlobalPolicies.InstrumentAuditTrails, PrivilegedActionsResources.AdminGlobalPoliciesInstrumentAuditTrails),
        new ActionInfo(AdminGlobalPolicies.DetectionAlgorithmVersion, PrivilegedActionsResources.AdminGlobalPoliciesDetectionAlgorithmVersion),
        new ActionInfo(AdminGlobalPolicies.UserTemplatesLocation, PrivilegedActionsResources.AdminGlobalPoliciesUserTemplatesLocation),
        new ActionInfo(AdminGlobalPolicies.Watermark, PrivilegedActionsResources.AdminGlobalPoliciesWatermark),
        new ActionInfo(AdminGlobalPolicies.UICustomization, PrivilegedActionsResources.AdminGlobalPoliciesUICustomization),
        new ActionInfo(AdminGlobalPolicies.PrivilegedActions, PrivilegedActionsResources.AdminGlobalPoliciesPrivilegedActions, "ManagePrivilegedActions"),
        new ActionInfo(AdminGlobalPolicies.EmailConfiguration, PrivilegedActionsResources.AdminGlobalPoliciesEmailConfiguration),
        new ActionInfo(AdminGlobalPolicies.StationAudit, PrivilegedActionsResources.AdminGlobalPoliciesStationAudit),
        new ActionInfo(AdminGlobalPolicies.RawData, PrivilegedActionsResources.AdminGlobalPoliciesRawData), 
        new ActionInfo(AdminGlobalPolicies.Updater, PrivilegedActionsResources.AdminGlobalPoliciesUpdater), 
      }),

      #endregion

      #region Admin User Database Policies

      new Group(AdminUserDatabasePolicies.Group.Id, PrivilegedActionsResources.AdminUserDatabasePolicies, new List<ActionInfo>()
      {
        new ActionInfo(AdminUserDatabasePolicies.ClientInactivity, PrivilegedActionsResources.AdminUserDatabasePoliciesClientInactivity),
        new ActionInfo(AdminUserDatabasePolicies.LogonUserName, PrivilegedActionsResources.AdminUserDatabasePoliciesLogonUserName),
        new ActionInfo(AdminUserDatabasePolicies.LDAPLogon, PrivilegedActionsResources.AdminUserDatabasePoliciesLDAPLogon),
        new ActionInfo(AdminUserDatabasePolicies.PasswordCharacterSets, PrivilegedActionsResources.AdminUserDatabasePoliciesPasswordCharacterSets),
        new ActionInfo(AdminUserDatabasePolicies.MinimalPasswordLength, PrivilegedActionsResources.AdminUserDatabasePoliciesMinimumPasswordLength),
        new ActionInfo(AdminUserDatabasePolicies.PasswordAttempts, PrivilegedActionsResources.AdminUserDatabasePoliciesPasswordAttempts),
        new ActionInfo(AdminUserDatabasePolicies.PasswordHistory, PrivilegedActionsResources.AdminUserDatabasePoliciesPasswordHistory),
        new ActionInfo(AdminUserDatabasePolicies.ElectronicSignature, PrivilegedActionsResources.AdminUserDatabasePoliciesElectronicSignature),
        new ActionInfo(AdminUserDatabasePolicies.SignaturePrograms, PrivilegedActionsResources.AdminUserDatabasePoliciesSignaturePrograms),
        new ActionInfo(AdminUserDatabasePolicies.PasswordRecovery, PrivilegedActionsResources.AdminUserDatabasePoliciesPasswordRecovery),
        new ActionInfo(AdminUserDatabasePolicies.UserAccountRestrictions, PrivilegedActionsResources.AdminUserDatabasePoliciesUserAccountRestrictions),
      }),

      #endregion

      #region Admin User Database Users

      new Group(AdminUserDatabaseUsers.Group.Id, PrivilegedActionsResources.AdminUserDatabaseUsers, new List<ActionInfo>()
      {
        new ActionInfo(AdminUserDatabaseUsers.Create, PrivilegedActionsResources.AdminUserDatabaseUsersCreate),
        new ActionInfo(AdminUserDatabaseUsers.Delete, PrivilegedActionsResources.AdminUserDatabaseUsersDelete),
        new ActionInfo(AdminUserDatabaseUsers.Retire, PrivilegedActionsResources.AdminUserDatabaseUsersRetire),
        new ActionInfo(AdminUserDatabaseUsers.Reactivate, PrivilegedActionsResources.AdminUserDatabaseUsersReactivate),
        new ActionInfo(AdminUserDatabaseUsers.Modify, PrivilegedActionsResources.AdminUserDatabaseUsersModify),
      }),

      #endregion

      #region Admin User Database Access Groups

      new Group(AdminUserDatabaseAccessGroups.Group.Id, PrivilegedActionsResources.AdminUserDatabaseAccessGroups, new List<ActionInfo>()
      {
        new ActionInfo(AdminUserDatabaseAccessGroups.Create, PrivilegedActionsResources.AdminUserDatabaseAccessGroupsCreate),
        new ActionInfo(AdminUserDatabaseAccessGroups.Delete, PrivilegedActionsResources.AdminUserDatabaseAccessGroupsDelete),
        new ActionInfo(AdminUserDatabaseAccessGroups.Modify, PrivilegedActionsResources.AdminUserDatabaseAccessGroupsModify),
      }),

      #endregion

      #region Admin User Database Roles

      new Group(AdminUserDatabaseRoles.Group.Id, PrivilegedActionsResources.AdminUserDatabaseRoles, new List<ActionInfo>()
      {
        new ActionInfo(AdminUserDatabaseRoles.Create, PrivilegedActionsResources.AdminUserDatabaseRolesCreate),
        new ActionInfo(AdminUserDatabaseRoles.Delete, PrivilegedActionsResources.AdminUserDatabaseRolesDelete),
        new ActionInfo(AdminUserDatabaseRoles.Modify, PrivilegedActionsResources.AdminUserDatabaseRolesModify),
      }),

      #endregion

      #region Admin EWorkflow Tags

      new Group(AdminEWorkflowTags.Group.Id, PrivilegedActionsResources.AdminEWorkflowTags, new List<ActionInfo>()
      {
        new ActionInfo(AdminEWorkflowTags.Create, PrivilegedActionsResources.AdminEWorkflowTagsCreate),
        new ActionInfo(AdminEWorkflowTags.Delete, PrivilegedActionsResources.AdminEWorkflowTagsDelete),
      }),

      #endregion

      #region Admin Domain Resources

      new Group(AdminDomainResources.Group.Id, PrivilegedActionsResources.AdminDomainResources, new List<ActionInfo>()
      {
        new ActionInfo(AdminDomainResources.DataVaultServiceRemove, PrivilegedActionsResources.AdminDomainResourcesDataVaultServiceRemove),
        new ActionInfo(AdminDomainResources.DataVaultRemove, PrivilegedActionsResources.AdminDomainResourcesDataVaultRemove),
        new ActionInfo(AdminDomainResources.InstrumentControllerRemove, PrivilegedActionsResources.AdminDomainResourcesInstrumentControllerRemove),
        new ActionInfo(AdminDomainResources.InstrumentRemove, PrivilegedActionsResources.AdminDomainResourcesInstrumentRemove),
        new ActionInfo(AdminDomainResources.ChromeleonConsoleRemove, PrivilegedActionsResources.AdminDomainResourcesChromeleonConsoleRemove),
      })

      #endregion
    };

    #endregion

    #region Definition Data Structure

    /// <summary>
    /// Maps each action id in ActionGroups to its ActionInfo. It is filled once by the static
    /// constructor and backs TryGetActionById and TryGetActionsByIds.
    /// </summary>
    private static readonly Dictionary<string, ActionInfo> s_ActionsById;

    /// <summary>
    /// Maps each privilege id to the one ActionInfo that covers it. An action with several
    /// privileges appears here under each of them, and an action with none does not appear at all.
    /// </summary>
    private static readonly Dictionary<string, ActionInfo> s_ActionsByPrivilegeId;
    
    /// <summary>
    /// Static field initializers run in textual order before this body, so ActionGroups is complete
    /// by the time it is walked here. Any exception thrown while indexing surfaces as a
    /// TypeInitializationException on the first use of PrivilegedActions, and the type stays
    /// unusable afterwards.
    /// </summary>
    static PrivilegedActions()
    {
      // traverse through all the actions and create dict for easy lookup and also check for duplicates
      s_ActionsById = new Dictionary<string, ActionInfo>();
      s_ActionsByPrivilegeId = new Dictionary<string, ActionInfo>();

      foreach (Group group in ActionGroups)
      {
        foreach (ActionInfo action in group.Actions)
        {
          // Dictionary.Add throws ArgumentException on a repeated key. Giving two actions the same
          // id string therefore makes the type initializer fail, which keeps every action id
          // unique.
          s_ActionsById.Add(action.Id, action);

          foreach (string privilegeId in action.PrivilegeIds)
          {
            // The same rule applies to privilege ids across all groups. If, for example,
            // "CopyFolder" were also listed under another action, initialization would throw, so
            // one privilege never maps to two actions. Actions with an empty privilege set add
            // nothing here.
            s_ActionsByPrivilegeId.Add(privilegeId, action);
          }
        }
      }
    }

    #endregion 

    #region Action Lookup

    /// <summary>
    /// Resolves each id through TryGetActionById and collects the hits. The out list is always a
    /// new non-null list, even when the method returns false.
    /// </summary>
    public static bool TryGetActionsByIds(IEnumerable<string> actionIds, out IList<ActionInfo> actions)
    {
      actions = new List<ActionInfo>();

      // A null sequence gives false together with an empty list.
      if (actionIds == null)
      {
        return false;
      }

      foreach (string actionId in actionIds)
      {
        ActionInfo action = null;
        // Unknown, null or empty ids are skipped without error. Repeated ids are not collapsed, so
        // passing "FolderCreate" twice yields the same ActionInfo twice.
        if (TryGetActionById(actionId, out action))
        {
          actions.Add(action);
        }
      }

      // The result is true when at least one id resolved. For example, ["FolderCreate",
      // "NoSuchAction"] returns true with one entry, while ["NoSuchAction"] returns false with an
      // empty list.
      return actions.Count > 0;
    }

    /// <summary>
    /// Exact match against the action ids from ActionGroups using the dictionary's default ordinal
    /// string comparison. "foldercreate" does not find "FolderCreate". When nothing matches, action
    /// is set to null.
    /// </summary>
    public static bool TryGetActionById(string actionId, out ActionInfo action)
    {
      action = null;

      // The guard returns early because Dictionary.TryGetValue throws ArgumentNullException on a
      // null key. Empty strings are rejected here as well, since no action id is empty:
      // ActionGroupBase refuses empty ids.
      if (String.IsNullOrEmpty(actionId))
      {
        return false;
      }

      bool found = s_ActionsById.TryGetValue(actionId, out action);
      return found;
    }

    /// <summary>
    /// Same pattern as TryGetActionsByIds, but each id is resolved through the privilege index. The
    /// out list is non-null on every path.
    /// </summary>
    public static bool TryGetActionsByPrivilegeIds(IEnumerable<string> privilegeIds, out IList<ActionInfo> actions)
    {
      actions = new List<ActionInfo>();

      if (privilegeIds == null)
      {
        return false;
      }

      foreach (string privilegeId in privilegeIds)
      {
        ActionInfo action = null;
        // Several privileges can resolve to one action, and no de-duplication happens. For
        // example, ["AddSpectrum", "DeleteSpectrum"] yields the SpectralLibrary Modify action
        // twice.
        if (TryGetActionByPrivilegeId(privilegeId, out action))
        {
          actions.Add(action);
        }
      }

      // The result is true when at least one privilege id was covered by some action.
      return actions.Count > 0;
    }

    /// <summary>
    /// Finds the single action covering the privilege id. It returns false and sets action to null
    /// for privileges that no entry in ActionGroups lists.
    /// </summary>
    public static bool TryGetActionByPrivilegeId(string privilegeId, out ActionInfo action)
    {
      action = null;

      // Avoids the ArgumentNullException that TryGetValue throws for a null key, and treats an
      // empty id as not found.
      if (String.IsNullOrEmpty(privilegeId))
      {
        return false;
      }

      bool found = s_ActionsByPrivilegeId.TryGetValue(privilegeId, out action);
      return found;
    }

    /// <summary>
    /// Returns the group's display Name taken from PrivilegedActionsResources, not its Id. An empty
    /// string means either that actionId was null or empty, or that no group contains it.
    /// </summary>
    public static string GetGroupName(string actionId)
    {
      string groupName = string.Empty;

      if (String.IsNullOrEmpty(actionId))
      {
        return groupName;
      }

      foreach (Group group in ActionGroups)
      {
        // Scans groups in tree order with ordinal string equality. Action ids are unique (the
        // static constructor enforces this), so at most one group can match, and the loop stops at
        // the first hit.
        var action = group.Actions.FirstOrDefault(a => a.Id == actionId);
        if (action != null)
        {
          groupName = group.Name;
          break;
        }
      }

      return groupName;
    }

    #endregion

    #region Action Converter

    /// <summary>
    /// Wraps the id in a one-element array and uses the action-id path. SingleOrDefault returns
    /// null when LogonData returns nothing or the action needs neither authorization nor a comment,
    /// and it would throw if more than one action survived the filter.
    /// </summary>
    public static IPrivilegedAction GetById(string privilegedActionId)
    {
      IPrivilegedAction action = GetById(new string[] {privilegedActionId}, false).SingleOrDefault();
      return action;
    }

    /// <summary>
    /// The action-id path of the shared private overload. Like every GetById variant, it only
    /// returns actions that require authorization or a comment.
    /// </summary>
    public static IEnumerable<IPrivilegedAction> GetById(IEnumerable<string> privilegedActionIds)
    {
      return GetById(privilegedActionIds, false);
    }

    /// <summary>
    /// Goes through the public sequence overload, so the privilege-id flag is set there. It returns
    /// null under the same conditions as GetById(string).
    /// </summary>
    public static IPrivilegedAction GetByPrivilegeId(string privilegeId)
    {
      IPrivilegedAction action = GetByPrivilegeId(new string[] { privilegeId }).SingleOrDefault();
      return action;
    }

    /// <summary>
    /// Reuses the shared private method with getByPrivilegeId set to true, so the ids are passed to
    /// LogonData as privilege ids.
    /// </summary>
    public static IEnumerable<IPrivilegedAction> GetByPrivilegeId(IEnumerable<string> privilegeIds)
    {
      return GetById(privilegeIds, true);
    }

    /// <summary>
    /// Shared core of the string-id overloads. It chooses the LogonData call by the flag and then
    /// reduces the result to actions needing user input.
    /// </summary>
    private static IEnumerable<IPrivilegedAction> GetById(IEnumerable<string> ids, bool getByPrivilegeId)
    {
      // A null or empty id sequence returns an empty sequence without calling LogonData.
      if (ids == null || !ids.Any())
      {
        return Enumerable.Empty<IPrivilegedAction>();
      }

      // true selects LogonData.GetPrivilegedActionsByPrivilegeId and false selects
      // LogonData.GetPrivilegedActions, both with the same ids.
      IEnumerable<IPrivilegedAction> privilegedActions = (getByPrivilegeId)
                                                           ? LogonData.GetPrivilegedActionsByPrivilegeId(ids)
                                                           : LogonData.GetPrivilegedActions(ids);

      // The concrete list is returned through the IEnumerable return type. Callers get a list that
      // is already evaluated, not a deferred query.
      IList<IPrivilegedAction> actions = GetPrivilegedActionsRequiringUserInput(privilegedActions);
      return actions;
    }

    /// <summary>
    /// The collection initializer calls the list type's own Add(OrgUnitPrivilegedActionIds). That
    /// call throws ArgumentNullException for a null argument and copies the ids into a new entry
    /// for the same org unit.
    /// </summary>
    public static IEnumerable<IPrivilegedAction> GetById(PrivilegedActions.OrgUnitPrivilegedActionIds orgUnitActionIds)
    {
      return GetById(new PrivilegedActions.OrgUnitPrivilegedActionIdsList() { orgUnitActionIds });
    }

    /// <summary>
    /// Queries LogonData once per organizational unit with that unit's action ids, concatenates the
    /// results, and then filters them once.
    /// </summary>
    public static IEnumerable<IPrivilegedAction> GetById(
      PrivilegedActions.OrgUnitPrivilegedActionIdsList orgUnitActionIdsList)
    {
      // A null or empty list returns an empty sequence and makes no LogonData call.
      if (orgUnitActionIdsList == null || !orgUnitActionIdsList.Any())
      {
        return Enumerable.Empty<IPrivilegedAction>();
      }

      var privilegedActions = new List<IPrivilegedAction>();

      foreach (var orgUnitActionIds in orgUnitActionIdsList)
      {
        // Results are appended in list order. If the same action comes back for two org units, it
        // appears once per unit.
        IEnumerable<IPrivilegedAction> actions = LogonData.GetPrivilegedActions(orgUnitActionIds.OrgUnitId, orgUnitActionIds.PrivilegedActionIds);
        privilegedActions.AddRange(actions);
      }
      
      // Filtering runs after all units are collected, so the result keeps that per-unit order.
      IList<IPrivilegedAction> privilegedActionsRequireingUserInput = GetPrivilegedActionsRequiringUserInput(privilegedActions);
      return privilegedActionsRequireingUserInput;
    }

    /// <summary>
    /// Keeps only the actions that need something from the user before they proceed. A null input
    /// gives an empty list rather than null.
    /// </summary>
    private static IList<IPrivilegedAction> GetPrivilegedActionsRequiringUserInput(IEnumerable<IPrivilegedAction> privilegedActions)
    {
      var filteredActions = new List<IPrivilegedAction>();

      if (privilegedActions == null)
      {
        return filteredActions;
      }

      foreach (IPrivilegedAction action in privilegedActions)
      {
        // Null entries in the sequence are dropped without error.
        if (null == action)
        {
          continue;
        }

        // One flag is enough. An action with AuthorizationRequired true and CommentRequired false
        // is kept, and an action with both flags false is dropped.
        if (action.AuthorizationRequired || action.CommentRequired)
        {
          filteredActions.Add(action);
        }
      }

      return filteredActions;
    }

    #endregion

    #region Debug Listing

    /// <summary>
    /// Conditional("DEBUG") makes the compiler remove calls to this method from callers built
    /// without the DEBUG symbol, so it produces no output in release builds.
    /// </summary>
    [Conditional("DEBUG")]
    internal static void ListByGroup()
    {
      Trace.WriteLine("-------------------------------------------------------------------------");
      Trace.WriteLine("-- Privileged Actions");
      Trace.WriteLine("-------------------------------------------------------------------------");

      foreach (Group group in ActionGroups)
      {
        foreach (ActionInfo action in group.Actions)
        {
          var privilegeIds = new StringBuilder();
          var privilegeNames = new StringBuilder();

          // Enumeration order of the underlying HashSet is not defined, so the order of privileges
          // on a line can vary.
          foreach (string privilegeId in action.PrivilegeIds)
          {
            // A separator is added only when something is already in the builder. For {"A", "B"}
            // the result is "A, B", and an action with no privileges leaves both columns empty.
            privilegeIds.Append((privilegeIds.Length == 0 ? string.Empty : ", ") + privilegeId);
            string privilegeName = Privileges.GetPrivilegeName(privilegeId);
            privilegeNames.Append((privilegeNames.Length == 0 ? string.Empty : ", ") + privilegeName);
          }

          // Writes one tab-separated line per action: group name, action name, privilege ids,
          // privilege names.
          Trace.WriteLine(group.Name + "\t" + action.Name + "\t" + privilegeIds.ToString() + "\t" + privilegeNames.ToString());
        }
      }

      Trace.WriteLine("-------------------------------------------------------------------------");
    }

    /// <summary>
    /// Debug-only report of every privilege id in Privileges that ActionGroups does not map to any
    /// action. Release builds drop calls to it as well.
    /// </summary>
    [Conditional("DEBUG")]
    internal static void ListPrivilegesWithoutPrivilegedAction()
    {
      Trace.WriteLine("-------------------------------------------------------------------------");
      Trace.WriteLine("-- Privileges without Privileged Action");
      Trace.WriteLine("-------------------------------------------------------------------------");

      foreach (string category in Privileges.AllCategories)
      {
        // Category display names are looked up under the resource key "CAT_" plus the category.
        // ResourceManager.GetString returns null for a missing key, which turns into an empty
        // column when concatenated.
        string categoryName = PrivilegeResources.ResourceManager.GetString("CAT_" + category);

        foreach (string privilegeId in Privileges.GetCategoryPrivileges(category))
        {
          ActionInfo action;
          // A privilege counts as uncovered exactly when it is absent from s_ActionsByPrivilegeId.
          // Any privilege listed under any action in ActionGroups is therefore excluded from the
          // report.
          if (!TryGetActionByPrivilegeId(privilegeId, out action))
          {
            string privilegeName = Privileges.GetPrivilegeName(privilegeId);
            string privilegeDescription = Privileges.GetPrivilegeDescription(privilegeId);
            Trace.WriteLine(category + "\t" + categoryName + "\t" + privilegeId + "\t" + privilegeName + "\t" + privilegeDescription);
          }
        }
      }

      Trace.WriteLine("-------------------------------------------------------------------------");
    }

    #endregion

    #region Definition

    #region Action or Privilege Grouping Info

    /// <summary>
    /// Common id and display name for actions and groups. Both are validated once in the
    /// constructor and read-only to outside code after that.
    /// </summary>
    public abstract class ActionGroupBase
    {
      protected ActionGroupBase(string id, string name)
      {
        // An empty string is rejected the same way as null, and both throw ArgumentNullException.
        // This is why the lookup methods can treat an empty id as "not found".
        if (String.IsNullOrEmpty(id))
        {
          throw new ArgumentNullException("id");
        }

        if (String.IsNullOrEmpty(name))
        {
          throw new ArgumentNullException("name");
        }

        Id = id;
        Name = name;
      }

      public string Id { get; private set; }

      public string Name { get; private set; }
    }

    /// <summary>
    /// One privileged action: its stored id, its display name, and the set of privilege ids it
    /// covers. The constructors are internal, so outside code cannot create new actions.
    /// </summary>
    public class ActionInfo : ActionGroupBase
    {
      /// <summary>
      /// The chained constructor runs first and builds a one-element set, so this check only runs
      /// after that set exists. It still ensures no action is created with a null, empty or
      /// whitespace privilege id.
      /// </summary>
      internal ActionInfo(string id, string name, string privilegeId)
      : this(id, name, new HashSet<string>() { privilegeId })
      {
        if (String.IsNullOrWhiteSpace(privilegeId))
        {
          throw new ArgumentNullException("privilegeId");
        }
      }

      /// <summary>
      /// Used directly for multi-privilege actions and, with the parameter omitted, for actions
      /// that cover no privilege. A null set is replaced by an empty one, so PrivilegeIds is never
      /// null.
      /// </summary>
      internal ActionInfo(string id, string name, HashSet<string> privilegeIds = null)
      : base(id, name)
      {
        m_PrivilegeIds = (privilegeIds != null) ? privilegeIds : new HashSet<string>();
      }

      /// <summary>
      /// Exposes the set only as IEnumerable, so callers cannot add to it through this property.
      /// The set's enumeration order is not defined.
      /// </summary>
      public IEnumerable<string> PrivilegeIds
      {
        [DebuggerStepThrough]
        get { return m_PrivilegeIds; }
      }

      private readonly HashSet<string> m_PrivilegeIds;
    }

    /// <summary>
    /// A named bucket of actions shown together in client grouping. Its Id comes from the nested
    /// Group.Id constants and its Name from PrivilegedActionsResources.
    /// </summary>
    public class Group : ActionGroupBase
    {
      internal Group(string id, string name, IList<ActionInfo> actions)
      : base(id, name)
      {
        // A null list is refused, but an empty list is accepted.
        if (actions == null)
        {
          throw new ArgumentNullException("actions");
        }

        Actions = actions;
      }

      /// <summary>
      /// Holds the exact list passed to the constructor, with no copy made.
      /// </summary>
      public IList<ActionInfo> Actions { get; private set; }
    }

    #endregion

    #region Actions / Organizational Unit

    /// <summary>
    /// Collects action ids per organizational-unit Guid for the org-unit GetById overload. The Add
    /// overloads keep at most one entry per Guid by merging into an existing entry; merging happens
    /// only through these overloads.
    /// </summary>
    public class OrgUnitPrivilegedActionIdsList : List<OrgUnitPrivilegedActionIds>
    {
      public OrgUnitPrivilegedActionIdsList()
      {

      }

      /// <summary>
      /// Merges rather than appends. Adding (G, {A}) and then (G, {B, A}) leaves one entry for G
      /// holding {A, B}. The passed object itself is not stored; only its Guid and ids are.
      /// </summary>
      public void Add(OrgUnitPrivilegedActionIds orgUnitPrivilegedActionIds)
      {
        if (orgUnitPrivilegedActionIds == null)
        {
          throw new ArgumentNullException("orgUnitPrivilegedActionIds");
        }

        // Find-or-create returns the entry already in the list for this Guid, or a newly added
        // empty one.
        OrgUnitPrivilegedActionIds ouPrivilegedActionIds = Add(orgUnitPrivilegedActionIds.OrgUnitId);
        ouPrivilegedActionIds.Add(orgUnitPrivilegedActionIds.PrivilegedActionIds);
      }

      /// <summary>
      /// Returns the single entry for orgUnitId and creates it if missing. The search is linear,
      /// which is fine because there is one entry per org unit.
      /// </summary>
      public OrgUnitPrivilegedActionIds Add(Guid orgUnitId)
      {
        OrgUnitPrivilegedActionIds ouPrivilegedActionIds = this.FirstOrDefault(item => item.OrgUnitId == orgUnitId);
        if (ouPrivilegedActionIds == null)
        {
          ouPrivilegedActionIds = new OrgUnitPrivilegedActionIds(orgUnitId);
          // base.Add is required here. Calling Add with this argument would bind to the overload
          // above, which calls back into this method and recurses without end.
          base.Add(ouPrivilegedActionIds);
        }
        return ouPrivilegedActionIds;
      }

      public OrgUnitPrivilegedActionIds Add(Guid orgUnitId, string privilegedActionId)
      {
        // Wraps the single id in an array. A null or empty id still creates the org-unit entry but
        // adds no id to it.
        return Add(orgUnitId, new string[] { privilegedActionId });
      }

      /// <summary>
      /// Creates or reuses the entry for the Guid, then adds the ids. Null ids, empty ids and
      /// repeated ids are ignored by the entry's own Add.
      /// </summary>
      public OrgUnitPrivilegedActionIds Add(Guid orgUnitId, IEnumerable<string> privilegedActionIds)
      {
        OrgUnitPrivilegedActionIds ouPrivilegedActionIds = Add(orgUnitId);
        ouPrivilegedActionIds.Add(privilegedActionIds);
        return ouPrivilegedActionIds;
      }
    }

    /// <summary>
    /// The set of action ids for one organizational unit. Ids are kept unique, and null or empty
    /// ids are never stored.
    /// </summary>
    public class OrgUnitPrivilegedActionIds
    {
      /// <summary>
      /// The HashSet field initializer runs before this body, so the Add call here already has a
      /// set to fill. Passing null leaves the unit with no ids.
      /// </summary>
      public OrgUnitPrivilegedActionIds(Guid orgUnitId, IEnumerable<string> privilegedActionIds = null)
      {
        OrgUnitId = orgUnitId;
        // Goes through the same filtering Add as later calls, so ids given at construction follow
        // the same rules.
        Add(privilegedActionIds);
      }

      public Guid OrgUnitId { get; private set; }

      public IEnumerable<string> PrivilegedActionIds
      {
        [DebuggerStepThrough]
        get { return m_PrivilegedActionIds; }
      }

      /// <summary>
      /// Add a list of privileged action ids for this organizational.
      /// </summary>
      /// <param name="privilegedActionIds">List of privileged actions id to add</param>
      public void Add(IEnumerable<string> privilegedActionIds)
      {
        // A null sequence is a no-op, not an error.
        if (privilegedActionIds == null)
        {
          return;
        }

        foreach (string privilegedActionId in privilegedActionIds)
        {
          // Each id is handled by the single-id overload, which skips blanks and duplicates.
          Add(privilegedActionId);
        }
      }

      /// <summary>
      /// Add a privileged action id for this organizational.
      /// </summary>
      /// <param name="privilegedActionId">Privileged action id to add</param>
      public void Add(string privilegedActionId)
      {
        // Null and empty ids are silently ignored, so the set never holds a blank entry.
        if (String.IsNullOrEmpty(privilegedActionId))
        {
          return;
        }

        // HashSet.Add alone would already ignore a repeat. Either way, adding "FolderCreate" twice
        // leaves one copy.
        if (!m_PrivilegedActionIds.Contains(privilegedActionId))
        {
          m_PrivilegedActionIds.Add(privilegedActionId);
        }
      }

      /// <summary>
      /// Backs PrivilegedActionIds. It is never reassigned, and it changes only through the Add
      /// methods.
      /// </summary>
      private readonly HashSet<string> m_PrivilegedActionIds = new HashSet<string>();

    }

    #endregion

    #endregion
  }
}
