/*
 * Refreshes the proxy's cached user database from the central server: server info, org units,
 * policies, forbidden user names, org unit content and user admin rights. ExecuteTask runs only
 * outside NFP mode and after the pause in m_TaskSupendedUntil. That is one minute after
 * construction, then every 15 minutes, or after 30 seconds if loading the server info fails. Each
 * load step catches and logs its own errors, so one failure does not stop the others.
 * LoadAllOrgUnits runs before the steps that read the known org units from NfpModule.Data.
 * m_AllOrgUnitsCountdown makes some runs load the content of every known org unit, while the
 * others load only the computer's default unit and the common unit.
 */
using Mivotor.Chromeleon.AdminServices.UserManagement.BackgroundTasks;
using Mivotor.Chromeleon.Common.UserManagement.Commands;
using Mivotor.Chromeleon.Common.UserManagement.Data;
using Mivotor.Chromeleon.Common.UserManagement.Performance;
using System;
using System.Collections.Generic;
using System.Linq;
using FileAccess = Mivotor.Chromeleon.Common.UserManagement.FileAccess;
using EntityFilter = System.Action<Mivotor.Chromeleon.Common.UserManagement.Commands.GetCmUserDataCommand, System.Guid>;

namespace Mivotor.Chromeleon.AdminServices.UserManagement.Proxy {

    /// <summary>
    /// This background task updates the proxy cache.
    /// </summary>
    internal class SyncUserDataTask : IUserManagementBackgroundTask {
        /// <summary>
        /// How often the user/group/orgunit information is updated:
        /// </summary>
        const int DATA_UPDATE_INTERVAL = 15 * 60; // 15 minutes

        /// <summary>
        /// 60 seconds before the first cache update.
        /// </summary>
        const int STARTUP_MODE_DURATION = 1 * 60; // 1 minute

        /// <summary>
        /// Number of runs between two full org unit updates. At the 15-minute interval, 16 runs are
        /// about four hours.
        /// </summary>
        const int ALL_ORG_UNITS_UPDATE_COUNTER = 16;

        private ProxyModule m_ProxyModule;

        public SyncUserDataTask(ProxyModule proxyModule) {
            m_ProxyModule = proxyModule;
            // Be prepared and update the DB data 1 minute after startup:
            SuspendTask(STARTUP_MODE_DURATION);
            // Starting at 2 makes the first run partial and the second run full, because
            // LoadOrgUnitData decrements before it tests.
            m_AllOrgUnitsCountdown = 2;
        }

        private bool IsSuspended {
            get {
                // Check for unusual times...
                if (!m_TaskSupendedUntil.HasValue)
                    return false;
                // The longest pause set here is 15 minutes, so an end two hours or more ahead is
                // discarded and the task runs at once.
                if (m_TaskSupendedUntil >= (DateTime.Now + new TimeSpan(2, 0, 0))) {
                    // invalid time... remove it...
                    m_TaskSupendedUntil = null;
                    return false;
                }
                if (DateTime.Now < m_TaskSupendedUntil.Value)
                    return true;
                // The expired pause is cleared so the next check returns at the first test.
                m_TaskSupendedUntil = null;
                return false;
            }
        }

        Nullable<DateTime> m_TaskSupendedUntil;
        /// <summary>
        /// Decremented once per LoadOrgUnitData pass that reaches the org unit stage; a full update
        /// starts when it drops below 1.
        /// </summary>
        int m_AllOrgUnitsCountdown;

        private Mivotor.Chromeleon.Common.UserManagement.Service.ICmUserModule Connection {
            get {
                return m_ProxyModule.Connection;
            }
        }

        public bool ExecuteTask() {
            if (m_ProxyModule == null)
                return false;

            // In NFP mode nothing is fetched and the pause time is left as it is, because the &&
            // stops before IsSuspended is read.
            if (!m_ProxyModule.IsInNfpMode && !IsSuspended) {
                // Update cached NFP user data from connection (including policies)

                // Load server information, which includes the supported interface versions:
                if (!LoadServerInfo()) {
                    // Connection error. Try again in 30 seconds.
                    SuspendTask(30);
                } else {
                    // Org units load first, since the policy and org unit data steps read the list
                    // of known org units.
                    LoadAllOrgUnits();
                    LoadAllPolicies();
                    LoadForbiddenUserNames();

                    LoadOrgUnitData();
                    // Every step catches its own errors, so the 15-minute pause follows even when
                    // single steps failed.
                    SuspendTask(DATA_UPDATE_INTERVAL);
                }
            }

            return true; // Means: Continue scheduled execution
        }

        private bool LoadServerInfo() {
            try {
                var info = new GetCmUserDataCommand() {
                    WantServerInfo = true
                };

                // The result is not used here; only an exception marks the server as unreachable
                // and triggers the 30-second retry.
                m_ProxyModule.GetCmUserData(info);
                ProxyModule.Log.Info("Synchronized server info.");
                return true;
            }
            catch (Exception ex) {
                ProxyModule.Log.Error("Error synchronizing server info.", ex);
                return false;
            }
        }

        private void LoadAllPolicies_NoOrgUnitPoliciesSupported() {
            // Load the global policies (that are not related to the OrgUnit stuff):
            try {
                var info = new GetCmUserDataCommand() {
                    WantPolicies = true
                };

                m_ProxyModule.GetCmUserData(info);
                ProxyModule.Log.Info("Synchronized user database policies.");
            }
            catch (Exception ex) {
                ProxyModule.Log.Error("Error synchronizing user database policies.", ex);
            }

            try {
                var policyCmd = new GetGlobalPoliciesCommand();
                // SetWantAll asks for every global policy, since there is no org unit list to
                // filter by.
                policyCmd.SetWantAll();
                m_ProxyModule.GetGlobalPolicies(policyCmd);
                ProxyModule.Log.Info("Synchronized global policies.");
            }
            catch (Exception ex) {
                ProxyModule.Log.Error("Error synchronizing global policies.", ex);
            }
        }

        private void LoadAllPolicies_OrgUnitPoliciesSupported() {
            // Sync policies for all known orgunits...
            var knownOrgUnits = new List<Guid>(
                m_ProxyModule.NfpModule.Data.GetAllKnownOrgUnits().Cast<OrgUnit>().Select(unit => unit.Id));

            // Each of the three requests has its own try, so one failing does not stop the next.
            try {
                var policyCmd = new GetCmUserDataCommand() {
                    WantOrgUnitPolicies = knownOrgUnits
                };

                using (var pcs = new PerformanceCounterScope("UserManagement:Proxy:Download:UserDbPolicies")) {
                    m_ProxyModule.GetCmUserData(policyCmd);
                    pcs.Success();
                }
                ProxyModule.Log.Info("Synchronized user database policies of " + knownOrgUnits.Count.ToString()
                    + " organizational units.");
            }
            catch (Exception ex) {
                ProxyModule.Log.Error("Error synchronizing user database policies of "
                    + knownOrgUnits.Count.ToString() + " organizational units.", ex);
            }

            try {
                var policyCmd = new GetGlobalPoliciesCommand {
                    OrgUnitIds = knownOrgUnits
                };

                using (var pcs = new PerformanceCounterScope("UserManagement:Proxy:Download:GlobalPolicies")) {
                    m_ProxyModule.GetGlobalPolicies(policyCmd);
                    pcs.Success();
                }
                ProxyModule.Log.Info("Synchronized global policies of " + knownOrgUnits.Count.ToString()
                    + " organizational units.");
            }
            catch (Exception ex) {
                ProxyModule.Log.Error("Error synchronizing global policies of "
                    + knownOrgUnits.Count.ToString() + " organizational units.", ex);
            }

            try {
                // The same org unit list asks for both the privileged actions and their settings.
                var priviligedActionsCmd = new ManagePrivilegedActionsCommand {
                    WantPrivilegedActions = knownOrgUnits,
                    WantPrivilegedActionSettings = knownOrgUnits,
                };

                using (var pcs = new PerformanceCounterScope("UserManagement:Proxy:Download:PrivilegedActions")) {
                    m_ProxyModule.ManagePrivilegedActions(priviligedActionsCmd);
                    pcs.Success();
                }
                ProxyModule.Log.Info("Synchronized privileged actions of " + knownOrgUnits.Count.ToString()
                    + " organizational units.");
            }
            catch (Exception ex) {
                ProxyModule.Log.Error("Error synchronizing privileged actions of "
                    + knownOrgUnits.Count.ToString() + " organizational units.", ex);
            }
        }

        /// <summary>
        /// Synchronizes the CmUser policies.
        /// </summary>
        private void LoadAllPolicies() {
            try {
                // The server's capability decides which of the two policy paths runs.
                if (!m_ProxyModule.AreOrgUnitPoliciesSupportedByCentralServer)
                    LoadAllPolicies_NoOrgUnitPoliciesSupported();
                else
                    LoadAllPolicies_OrgUnitPoliciesSupported();
            }
            catch (Exception ex) {
                ProxyModule.Log.Error("Error synchronizing policies.", ex);
            }
        }
  
        private void LoadAllOrgUnits() {
            try {
                // Without org unit support nothing is requested or logged.
                if (!m_ProxyModule.AreOrgUnitsSupportedByCentralServer)
                    return;

                var info = new GetCmUserDataCommand() {
                    WantOrgUnits = true
                };

                using (var pcs = new PerformanceCounterScope("UserManagement:Proxy:Download:OrgUnitList")) {
                    m_ProxyModule.GetCmUserData(info);
                    pcs.Success();
                }
                ProxyModule.Log.Info("Synchronized organizational units.");
            }
            catch (Exception ex) {
                ProxyModule.Log.Error("Error synchronizing organizational units.", ex);
            }
        }

        /// <summary>
        /// Synchronizes the forbidden UserNames
        /// </summary>
        private void LoadForbiddenUserNames() {
            try {
                // Without support for forbidden user names the step is skipped without logging.
                if (!m_ProxyModule.AreForbiddenUserNamesSupportedByCentralServer)
                    return;

                var info = new GetForbiddenUserNamesCommand();

                m_ProxyModule.GetForbiddenUserNames(info);
                ProxyModule.Log.Info("Synchronized forbidden user names.");
            }
            catch (Exception ex) {
                ProxyModule.Log.Error("Error synchronizing forbidden user names.", ex);
            }
        }



        /// <summary>
        /// Synchronizes the user admin rights.
        /// </summary>
        private void LoadUserAdminRights(IEnumerable<Guid> userIds) {
            // A null or empty id list sends no request.
            if (userIds == null || !userIds.Any())
                return;
            if (!m_ProxyModule.AreUserAdminRightsSupportedByCentralServer)
                return;

            // All users go into a single request.
            var userRightsInfo = new GetCmUserDataCommand() {
                WantUserAdminRights = userIds,
            };
            m_ProxyModule.GetCmUserData(userRightsInfo);

        }

        private void LoadUserAdminRightsOfOrgUnit(Guid orgUnitId) {
            // In NFP mode no user rights are requested.
            if (m_ProxyModule.IsInNfpMode) {
                // Not in NPF mode...
                return;
            }
            // Get all users of organizational unit:
            var userIds = from UserData user in m_ProxyModule.NfpModule.Data.UserList
                          where user.OrgUnit == orgUnitId
                          select user.Id;

            try {
                ProxyModule.Log.Debug("Loading user admin rights of OrgUnit " + orgUnitId.ToString());
                LoadUserAdminRights(userIds);
            }
            catch (Exception ex) {
                ProxyModule.Log.Error("Error synchronizing org unit user rights data (" + orgUnitId.ToString() + ").", ex);
            }
        }

        private Guid FindComputerDefaultOrgUnit() {
            var discovery = Discovery.Client.DiscoveryAccess.Instance;
            // Each missing link falls back to the common org unit: no discovery instance, no
            // source, or no default org unit name.
            if (discovery == null)
                return OrgUnit.CommonOrgUnit.Id;
            Discovery.Client.DiscoveryLocation location = discovery.Source;
            if (location == null)
                return OrgUnit.CommonOrgUnit.Id;
            string computerDefaultOrgUnit = location.DefaultOrgUnit;

            if (String.IsNullOrEmpty(computerDefaultOrgUnit))
                return OrgUnit.CommonOrgUnit.Id;

            // Find name in known orgunits:
            foreach (OrgUnit unit in m_ProxyModule.NfpModule.Data.GetAllKnownOrgUnits()) {
                // The first known unit with that name wins; if none matches, the common unit is
                // used.
                if (unit.HasName(computerDefaultOrgUnit))
                    return unit.Id;
            }

            return OrgUnit.CommonOrgUnit.Id;
        }

        private void LoadOrgUnitData() {
            try {
                if (!m_ProxyModule.AreOrgUnitsSupportedByCentralServer) {
                    ProxyModule.Log.Info("UserDB cache update: OrgUnits are not supported by the user management.");
                    return;
                }

                ProxyModule.Log.Info("UserDB cache update started.");

                // Used as a set of org unit ids: if the computer's default unit is the common
                // unit, it is loaded only once.
                var orgUnitsForUpdate = new Dictionary<Guid, int>();
                // Currently this is only a boolean flag, but it will be
                // extended in the future (?)

                m_AllOrgUnitsCountdown--;
                // Example: the first run decrements 2 to 1 and stays partial; the second reaches
                // 0, loads all units and resets to 16. Runs 3 to 17 are partial, and run 18 is
                // full again.
                if (m_AllOrgUnitsCountdown < 1) {
                    ProxyModule.Log.Info("All OrgUnit update.");
                    m_AllOrgUnitsCountdown = ALL_ORG_UNITS_UPDATE_COUNTER;
                    // Update all known orgUnits:
                    foreach (OrgUnit unit in m_ProxyModule.NfpModule.Data.GetAllKnownOrgUnits()) {
                        orgUnitsForUpdate[unit.Id] = 1;
                    }
                }
                else {
                    // Get only the data for the computer org unit and the common:

                    orgUnitsForUpdate[FindComputerDefaultOrgUnit()] = 1;
                    // A partial run always includes the common org unit as well as the computer's
                    // default.
                    orgUnitsForUpdate[OrgUnit.CommonOrgUnit.Id] = 1;
                }

                foreach (Guid orgUnitId in orgUnitsForUpdate.Keys) {
                    // Both calls catch their own errors, so admin rights are still loaded when the
                    // content download fails, and the loop goes on to the next unit.
                    LoadOrgUnitData(orgUnitId);
                    LoadUserAdminRightsOfOrgUnit(orgUnitId);
                }
            }
            catch (Exception ex) {
                ProxyModule.Log.Error("Error synchronizing org unit data.", ex);
            }
        }

        /// <summary>
        /// Synchronizes the full data of an organizational unit.
        /// </summary>
        private void LoadOrgUnitData(Guid orgUnitId) {
            try {

                ProxyModule.Log.Info("OrgUnit cache update: " + orgUnitId.ToString());
                var info = new GetCmUserDataCommand();
                // The server's capability chooses whether the content is requested in protobuf
                // form or the other form.
                if (m_ProxyModule.IsProtobufInterfaceSupportedByCentralServer) {
                    info.WantFullOrgUnitContentProtoBuf = orgUnitId;
                }
                else {
                    info.WantFullOrgUnitContent = orgUnitId;
                }

                Chromeleon.Common.UserManagement.Commands.GetCmUserDataResult result;
                using (var pcs = new PerformanceCounterScope("UserManagement:Proxy:Download:FullOrgUnitData")) {
                    result = m_ProxyModule.GetCmUserData(info);
                    pcs.Success();
                }
                // The result is only checked here: a null FullOrgUnitData is logged as a warning,
                // and otherwise the received size is logged.
                FileAccess.CmUserOrgUnitData data = result.FullOrgUnitData;
                if (data == null) {
                    ProxyModule.Log.Warn("OrgUnit data not received: " + orgUnitId.ToString());
                    return;
                } else {
                    // The protobuf length is logged when protobuf data came back; otherwise the
                    // length of the Base64 data is logged.
                    if (result.FullOrgUnitDataProtoBuf != null) {
                        ProxyModule.Log.Debug("OrgUnit data received (protobuf): " + orgUnitId.ToString() +
                            " (" + result.FullOrgUnitDataProtoBuf.Length.ToString() + " bytes)");
                    } else
                        ProxyModule.Log.Debug("OrgUnit data received: " + orgUnitId.ToString() +
                            " (" + result.FullOrgUnitDataBase64.Length.ToString() + " bytes)");
                }
            }
            catch (Exception ex) {
                ProxyModule.Log.Error("Error synchronizing org unit data (" + orgUnitId.ToString() + ").", ex);
            }
        }

        private void SuspendTask(int seconds) {
            // Zero or a negative value clears the pause, so the next ExecuteTask runs the update.
            if (seconds <= 0) {
                m_TaskSupendedUntil = null;
                return;
            }
            ProxyModule.Log.Info("Next UserDB cache update in " + seconds.ToString() + "s.");
            // Example: SuspendTask(30) at 10:00:00 pauses until 10:00:30 local time; 900 seconds
            // pauses until 10:15:00.
            m_TaskSupendedUntil = DateTime.Now + new TimeSpan(0, 0, seconds);
        }
    }
}
