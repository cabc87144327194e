/*
 * Holds the state of one global-policies editing session for an org unit. That state is the stored
 * (original) policies, a copy the editor changes, the common org unit's policies, and the server
 * info. When the server supports privileged actions, the constructor also loads the common and own
 * privileged actions and settings. It copies each own action and the own settings' policy set, so
 * edits go to separate objects. One static list of policy descriptors is built once and shared by
 * all contexts. ToCommonOrgUnitOnlyContext builds a separate context in which original, current
 * and common refer to the same copy of the common data.
 */
using System;
using System.Collections.Generic;

using Mivotor.AdminConsole.UserManager.Common;
using Mivotor.AdminConsole.UserManager.Policies.Common;
using Mivotor.AdminConsole.UserManager.Policies.Global.Data;
using Mivotor.AdminConsole.UserManager.Policies.Global.Instruments;
using Mivotor.AdminConsole.UserManager.Policies.Global.License;
using Mivotor.AdminConsole.UserManager.Policies.Global.Network;
using Mivotor.AdminConsole.UserManager.Policies.Global.PrivilegedActions;
using Mivotor.AdminConsole.UserManager.Policies.Global.EmailConfiguration;
using Mivotor.AdminConsole.UserManager.Policies.Global.Processing;
using Mivotor.AdminConsole.UserManager.Policies.Global.RawData;
using Mivotor.AdminConsole.UserManager.Policies.Global.Reporting;
using Mivotor.AdminConsole.UserManager.Policies.Global.Security;
using Mivotor.AdminConsole.UserManager.Policies.Global.StationAudit;
using Mivotor.AdminConsole.UserManager.Policies.Global.UICustomizations;

using Mivotor.Chromeleon.Common.AdminConsole;
using Mivotor.Chromeleon.Common.UserManagement.Core;
using Mivotor.Chromeleon.Common.UserManagement.Data;

namespace Mivotor.AdminConsole.UserManager.Policies.Global
{
  internal class EditGlobalPoliciesContext : IEditPoliciesContext
  {

    /// <summary>
    /// Used only by ToCommonOrgUnitOnlyContext, which fills the fields directly instead of loading
    /// them from the editor service.
    /// </summary>
    private EditGlobalPoliciesContext() { }


    public EditGlobalPoliciesContext(Guid orgUnitId)
    {
      m_OrgUnitId = orgUnitId;

      UserManagementEditor userManagementEditor = AdminConsoleServices.GetService<UserManagementEditor>();

      // - original policies 
      m_OriginalPolicies = userManagementEditor.GetGlobalPolicies(orgUnitId);
      // A null result becomes an empty GlobalPolicies. OriginalPoliciesSet and the copy made next
      // both dereference this field, so it must not be null.
      if (m_OriginalPolicies == null) {
        m_OriginalPolicies = new GlobalPolicies();
      }

      // - current editor policies
      m_CurrentEditorPolicies = new GlobalPolicies(m_OriginalPolicies);

      // - common org unit policies
      m_CommonOrgUnitPolicies = userManagementEditor.GlobalPoliciesOfCommonOrgUnit;

      // - server info
      m_ServerInfo = userManagementEditor.ServerInfo;

      // ArePrivilegedActionsSupported reads m_ServerInfo, so the server info must be assigned
      // before this check. When the feature is unsupported, all privileged-action fields stay
      // null, and their getters later create empty objects.
      if (ArePrivilegedActionsSupported) {
        // - privileged actions is common org unit
        m_CommonPrivilegedActions = new Dictionary<string, PrivilegedAction>();
        foreach (PrivilegedAction privilegedAction in userManagementEditor.GetPrivilegedActions(OrgUnit.CommonOrgUnit.Id)) {
          // Indexer assignment rather than Add, so a repeated Id overwrites the earlier entry
          // instead of throwing.
          m_CommonPrivilegedActions[privilegedAction.Id] = privilegedAction;
        }


        // - privileged actions regarding the owner of the policies 
        m_OriginalPrivilegedActions = new Dictionary<string, PrivilegedAction>();
        m_CurrentEditorPrivilegedActions = new Dictionary<string, PrivilegedAction>();

        foreach (PrivilegedAction privilegedAction in userManagementEditor.GetPrivilegedActions(orgUnitId)) {
          m_OriginalPrivilegedActions[privilegedAction.Id] = privilegedAction;
          // Originals are stored as fetched. The editor side gets a new PrivilegedAction built
          // from each one, so current and original entries are distinct objects under the same
          // keys.
          m_CurrentEditorPrivilegedActions[privilegedAction.Id] = new PrivilegedAction(privilegedAction);
        }


        // - common privileged action settings
        m_CommonPrivilegedActionsSettings = userManagementEditor.GetPrivilegedActionSettings(OrgUnit.CommonOrgUnit.Id);


        // - privileged actions settings regarding the owner of the policies ):
        m_OriginalPrivilegedActionsSettings = userManagementEditor.GetPrivilegedActionSettings(orgUnitId);
        // The editable settings wrap a new PoliciesSet built from the original settings' set, so
        // changes to the current settings go to a separate set object.
        m_CurrentEditorPrivilegedActionsSettings = new PrivilegedActionsSettings(new PoliciesSet(m_OriginalPrivilegedActionsSettings.PoliciesSet));
      }
    }

    public Guid OrgUnitId
    {
      get { return m_OrgUnitId; }
    }

    public GlobalPolicies OriginalPolicies
    {
      get { return m_OriginalPolicies; }
    }


    public GlobalPolicies CurrentEditorPolicies
    {
      get { return m_CurrentEditorPolicies; }
    }

    public IEnumerable<PolicyEditorInfo> AllPoliciesInfo
    {
      get { return AllGlobalPoliciesInfo; }
    }
    
    #region IEditPolicyContext Members
    /// <summary>
    /// These three sets are what policy descriptors compare and report on: current against original
    /// for change detection, and common for reports.
    /// </summary>
    public PoliciesSet CurrentPoliciesSet
    {
      get
      {
        return CurrentEditorPolicies.PoliciesSet;
      }
    }

    public PoliciesSet OriginalPoliciesSet
    {
      get
      {
        return OriginalPolicies.PoliciesSet;
      }
    }

    public PoliciesSet CommonPoliciesSet
    {
      get
      {
        return m_CommonOrgUnitPolicies.PoliciesSet;
      }
    }
    #endregion IEditPolicyContext Members

    /// <summary>
    /// Gets a list of all possible policies.
    /// </summary>
    public static IEnumerable<PolicyEditorInfo> AllGlobalPoliciesInfo
    {
      get
      {
        // Built on first access only. Every context returns this same list, holding fifteen
        // descriptors in this order.
        if (s_AllGlobalPoliciesInfo == null) {
          s_AllGlobalPoliciesInfo = new List<PolicyEditorInfo>() {
            new UserModePolicyInfo(),
            new HostNameResolutionPolicyInfo(),
            new MultiUserLogonPolicyInfo(),
            new InjectionLockingPolicyInfo(),
            new RemoteDataVaultsPolicyInfo(),            
            new ArchiveAuditTrailPolicyInfo(),
            new DetectionAlgorithmVersionPolicyInfo(),
            new UserTemplatesLocationPolicyInfo(),
            new WaterMarkPolicyInfo(),
            new UICustomizationsPolicyInfo(),
            new PrivilegedActionsPolicyInfo(),
            new EmailConfigurationPolicyInfo(),
            new StationAuditPolicyInfo(),
            new LicensePolicyInfo(),
            new RawDataPolicyInfo()
          };
        }
        return s_AllGlobalPoliciesInfo;
      }
    }

    private static List<PolicyEditorInfo> s_AllGlobalPoliciesInfo;

    public UserServerInfo ServerInfo
    {
      get
      {
        return m_ServerInfo;
      }
    }

    public Boolean OrgUnitsEnabled
    {
      get
      {
        // Without the "OrgUnit Policies" server feature, the answer is false whatever the policies
        // say.
        if (!m_ServerInfo.IsFeatureSupported("OrgUnit Policies"))
          return false;

        // For the common org unit the flag comes from the edited policies, so an unsaved toggle is
        // already reflected. For any other unit it comes from the common org unit's stored set, so
        // edits in this context do not change it.
        if (m_OrgUnitId == OrgUnit.CommonOrgUnit.Id)
          return CurrentEditorPolicies.OrgUnitsEnabled;

        GlobalPolicies commonOnlyPolicies = new GlobalPolicies(CommonPoliciesSet);
        return commonOnlyPolicies.OrgUnitsEnabled;
      }
    }


    #region Privileged actions

    public Boolean ArePrivilegedActionsSupported
    {
      get
      {
        // Feature support comes from the server info captured at construction.
        return m_ServerInfo.IsFeatureSupported("Privileged Actions");
      }
    }

    /// <summary>
    /// Privileged actions of the common group (read-only)
    /// </summary>
    public IDictionary<String, PrivilegedAction> CommonPrivilegedActions
    {
      // The getter creates an empty dictionary when the field is null. The setter stores null as
      // given, so the next get yields a fresh empty dictionary. A non-null value is copied into a
      // new Dictionary, so later changes to the caller's dictionary are not seen, though the
      // PrivilegedAction objects are the same references.
      get { if (null == m_CommonPrivilegedActions) m_CommonPrivilegedActions = new Dictionary<string, PrivilegedAction>(); return m_CommonPrivilegedActions; }
      set
      {
        if (null == value)
          m_CommonPrivilegedActions = null;
        else
          m_CommonPrivilegedActions = new Dictionary<string, PrivilegedAction>(value);
      }
    }

    /// <summary>
    /// Privileged action of the global policies owner org unit (including common org unit).
    /// </summary>
    public IDictionary<String, PrivilegedAction> OriginalPrivilegedActions
    {
      // Same null and copy handling as CommonPrivilegedActions.
      get { if (null == m_OriginalPrivilegedActions) m_OriginalPrivilegedActions = new Dictionary<string, PrivilegedAction>(); return m_OriginalPrivilegedActions; }
      set
      {
        if (null == value)
          m_OriginalPrivilegedActions = null;
        else
          m_OriginalPrivilegedActions = new Dictionary<string, PrivilegedAction>(value);
      }
    }

    /// <summary>
    /// Privileged action of the global policies owner org unit (including common org unit), as modified in the editing session.
    /// </summary>
    public IDictionary<String, PrivilegedAction> CurrentEditorPrivilegedActions
    {
      // Same null and copy handling as CommonPrivilegedActions. This is the dictionary an editing
      // session changes.
      get { if (null == m_CurrentEditorPrivilegedActions) m_CurrentEditorPrivilegedActions = new Dictionary<string, PrivilegedAction>(); return m_CurrentEditorPrivilegedActions; }
      set
      {
        if (null == value)
          m_CurrentEditorPrivilegedActions = null;
        else
          m_CurrentEditorPrivilegedActions = new Dictionary<string, PrivilegedAction>(value);
      }
    }


    public PrivilegedActionsSettings CommonPrivilegedActionsSettings
    {
      get { if (null == m_CommonPrivilegedActionsSettings) m_CommonPrivilegedActionsSettings = new PrivilegedActionsSettings(); return m_CommonPrivilegedActionsSettings; }
      // Unlike the dictionary setters, the value is stored without copying. Null makes the getter
      // create a new empty settings object on the next read.
      set { m_CommonPrivilegedActionsSettings = value; }
    }

    public PrivilegedActionsSettings OriginalPrivilegedActionsSettings
    {
      get { if (null == m_OriginalPrivilegedActionsSettings) m_OriginalPrivilegedActionsSettings = new PrivilegedActionsSettings(); return m_OriginalPrivilegedActionsSettings; }
      set { m_OriginalPrivilegedActionsSettings = value; }
    }

    public PrivilegedActionsSettings CurrentEditorPrivilegedActionsSettings
    {
      get { if (null == m_CurrentEditorPrivilegedActionsSettings) m_CurrentEditorPrivilegedActionsSettings = new PrivilegedActionsSettings(); return m_CurrentEditorPrivilegedActionsSettings; }
      set { m_CurrentEditorPrivilegedActionsSettings = value; }
    }

    #endregion Privileged actions


    /// <summary>
    /// The result keeps this context's org unit id and server info, but its policies and
    /// privileged-action data come only from the common org unit.
    /// </summary>
    public EditGlobalPoliciesContext ToCommonOrgUnitOnlyContext()
    {
      EditGlobalPoliciesContext commonEditContext = new EditGlobalPoliciesContext();

      // - server info
      commonEditContext.m_ServerInfo = m_ServerInfo;

      // - org unit
      commonEditContext.m_OrgUnitId = m_OrgUnitId;

      // - policies

      commonEditContext.m_CommonOrgUnitPolicies = new GlobalPolicies(m_CommonOrgUnitPolicies);
      // Current and original are the same object, so comparisons such as
      // UserModePolicyInfo.HasSomethingChanged always see no change. Any edit through
      // CurrentEditorPolicies also shows in OriginalPolicies.
      commonEditContext.m_CurrentEditorPolicies = commonEditContext.m_CommonOrgUnitPolicies;
      commonEditContext.m_OriginalPolicies = commonEditContext.m_CommonOrgUnitPolicies;

      // When the source dictionary is null, all three fields below are set to null. Each getter
      // then creates its own empty dictionary, so they stop being shared.
      if (null != m_CommonPrivilegedActions) {
        commonEditContext.m_CommonPrivilegedActions = new Dictionary<string, PrivilegedAction>();
        foreach (PrivilegedAction privilegedAction in m_CommonPrivilegedActions.Values) {
          // The dictionary is new, but its values are the same PrivilegedAction objects as in this
          // context, re-keyed by their Id.
          commonEditContext.m_CommonPrivilegedActions[privilegedAction.Id] = privilegedAction;
        }
      }

      // Common, current and original share one dictionary, so a change through any of them is
      // visible through the others.
      commonEditContext.m_CurrentEditorPrivilegedActions = commonEditContext.m_CommonPrivilegedActions;
      commonEditContext.m_OriginalPrivilegedActions = commonEditContext.m_CommonPrivilegedActions;


      if (null != m_CommonPrivilegedActionsSettings) {
        // The settings are copied once, and that copy is shared by the three fields below. If the
        // source is null, all three stay null and each getter creates a separate empty object.
        commonEditContext.m_CommonPrivilegedActionsSettings = new PrivilegedActionsSettings(m_CommonPrivilegedActionsSettings);
      }

      commonEditContext.m_CurrentEditorPrivilegedActionsSettings = commonEditContext.m_CommonPrivilegedActionsSettings;
      commonEditContext.m_OriginalPrivilegedActionsSettings = commonEditContext.m_CommonPrivilegedActionsSettings;

      return commonEditContext;
    }

    private Guid m_OrgUnitId;
    /// <summary>
    /// Policies of the common org unit, loaded from the editor service and not edited in this
    /// context.
    /// </summary>
    private GlobalPolicies m_CommonOrgUnitPolicies;
    private GlobalPolicies m_OriginalPolicies;
    private GlobalPolicies m_CurrentEditorPolicies;

    private UserServerInfo m_ServerInfo;

    /// <summary>
    /// Each triple holds the common org unit's data, this org unit's data as loaded, and the same
    /// data as edited. All stay null when privileged actions are unsupported.
    /// </summary>
    private IDictionary<String, PrivilegedAction> m_CommonPrivilegedActions;
    private IDictionary<String, PrivilegedAction> m_OriginalPrivilegedActions;
    private IDictionary<String, PrivilegedAction> m_CurrentEditorPrivilegedActions;

    private PrivilegedActionsSettings m_CommonPrivilegedActionsSettings;
    private PrivilegedActionsSettings m_OriginalPrivilegedActionsSettings;
    private PrivilegedActionsSettings m_CurrentEditorPrivilegedActionsSettings;
  }
}
