/*
 * Builds admin audit trail records for data vault and service configuration operations and hands
 * them to an IAdminAuditTrail. Each public writer starts from CreateRecord, which stamps the
 * client information captured once at construction plus the server host name. It then goes through
 * WriteRecord, which resolves an org unit name to an OrgUnit and to a cached slot keyed by that
 * unit's Id. Empty or unknown names fall back to the computer's default org unit. Configuration
 * changes also carry serialized before and after snapshots built by CreateDetailsPair.
 */
using System;
using System.Collections.Concurrent;
using System.Net;
using Mivotor.Chromeleon.Common.UserManagement.Data;
using Mivotor.Chromeleon.Common.UserManagement.Logon;
using Mivotor.Chromeleon.Data.Common.Properties;
using System.Runtime.InteropServices;
using log4net;
using Brimerel.Chromeleon;
using Mivotor.Chromeleon.Common;
using Mivotor.Chromeleon.Data.Interfaces.Configuration;
using Mivotor.Common.Serialization;
using Mivotor.Common.Serialization.Implementation;

namespace Mivotor.Chromeleon.Data.Configuration.AuditTrail
{
    public class DataVaultAdminAuditTrailWriter : IDataVaultAdminAuditTrailWriter
    {
        private static ILog s_Log = LogManager.GetLogger(typeof(DataVaultAdminAuditTrailWriter));

        private readonly IAdminAuditTrail m_AuditTrail;
        /// <summary>
        /// Holds one slot per org unit Id, created on first use and reused for every later record
        /// to that unit.
        /// </summary>
        private readonly ConcurrentDictionary<Guid, AdminAuditTrailSlot> m_AuditTrailSlots = new ConcurrentDictionary<Guid, AdminAuditTrailSlot>();
        private readonly IOrgUnitProvider m_OrgUnitProvider;
        private readonly AdminAuditTrailClientInformation m_ClientInformation;

        public DataVaultAdminAuditTrailWriter(IAdminAuditTrail adminAuditTrail, IOrgUnitProvider orgUnitProvider, IAdminAuditTrailClientInfoProvider clientInfoProvider)
        {
            if (adminAuditTrail == null)
            {
                throw new ArgumentNullException(nameof(adminAuditTrail));
            }
            if (orgUnitProvider == null)
            {
                throw new ArgumentNullException(nameof(orgUnitProvider));
            }
            if (clientInfoProvider == null)
            {
                throw new ArgumentNullException(nameof(clientInfoProvider));
            }
            m_AuditTrail = adminAuditTrail;
            m_OrgUnitProvider = orgUnitProvider;
            // Client info is fetched once. A null result is not rejected here, but every later
            // CreateRecord call will throw.
            m_ClientInformation = clientInfoProvider.GetClientInfo();
        }

        public void WriteCreateStandardDataVaultRecord(string userComment, string dataVaultName, Chromeleon7DataVaultConfigurationInfo info)
        {
            var record = CreateRecord("Data Vault", "Created", userComment);
            record.AffectedObject = dataVaultName;
            // The info is stored twice: once as formatted text and once as an attachment object
            // under the key DataVaultConnectionInfo.
            record.AdditionalInformation = info.Format(false);
            record.SetAttachmentObject("DataVaultConnectionInfo", info);
            // No org unit name is passed, so the record goes to the computer's default org unit
            // slot.
            WriteRecord(record);
        }

        public void WriteCreateMultiUserDataVaultRecord(string userComment, string dataVaultName, Chromeleon7DataVaultConfigurationInfo info, string orgUnitName)
        {
            var record = CreateRecord("Data Vault", "Created", userComment);
            record.AffectedObject = dataVaultName;
            record.AdditionalInformation = info.Format(false);
            record.SetAttachmentObject("DataVaultConnectionInfo", info);
            WriteRecord(record, orgUnitName);
        }

        public void WriteChromeleon7MountRecord(string userComment, string dataVaultName, Chromeleon7DataVaultConfigurationInfo info, string orgUnit = null)
        {
            var record = CreateRecord("Data Vault", "Mounted", userComment);
            record.AffectedObject = dataVaultName;
            record.AdditionalInformation = info.Format(false);
            record.SetAttachmentObject("DataVaultConnectionInfo", info);
            // orgUnit defaults to null, which WriteRecord treats like an empty name and routes to
            // the default org unit.
            WriteRecord(record, orgUnit);
        }

        public void WriteChromeleon6MountRecord(string userComment, string dataVaultName)
        {
            var record = CreateRecord("Data Vault", "Mounted", userComment);
            record.AffectedObject = dataVaultName;
            WriteRecord(record);
        }

        public void WriteDismountRecord(string userComment, string dataVaultName, string orgUnitName)
        {
            var record = CreateRecord("Data Vault", "Dismounted", userComment);
            record.AffectedObject = dataVaultName;
            WriteRecord(record, orgUnitName);
        }

        public void WriteRenameRecord(string userComment, string oldName, string newName, string orgUnitName)
        {
            var record = CreateRecord("Data Vault", "Renamed", userComment);
            // The affected object is the new name, so the old name appears only in OldValue.
            record.AffectedObject = newName;
            record.OldValue = oldName;
            record.NewValue = newName;
            WriteRecord(record, orgUnitName);
        }

        public void WriteUpdateSchemaRecord(string userComment, string dataVaultName, string oldVersion, string newVersion, string orgUnitName)
        {
            var record = CreateRecord("Data Vault", "Upgraded schema", userComment);
            record.AffectedObject = dataVaultName;
            record.OldValue = oldVersion;
            record.NewValue = newVersion;
            WriteRecord(record, orgUnitName);
        }

        public void WriteServiceConfigurationRecord(string userComment, DataVaultServerSettings oldSettings, DataVaultServerSettings newSettings)
        {
            // Both settings objects are serialized into the record's details as the original and
            // changed versions.
            var record = CreateRecordWithDetails("Data Vault Service Configuration", "Data Vault Service", "Changed", userComment, oldSettings, newSettings);
            WriteRecord(record);
        }

        public void WriteMultiUserDataVaultConfigurationRecord(string userComment, string dataVaultName, MultiUserDataVaultConfiguration oldConfiguration, MultiUserDataVaultConfiguration newConfiguration)
        {
            // Both units are resolved before the checks, so an empty or unknown name on either
            // side is recorded as the default org unit's name.
            var oldOrgUnit = OrgUnitFromName(oldConfiguration.OrgUnit);
            var newOrgUnit = OrgUnitFromName(newConfiguration.OrgUnit);

            if (oldConfiguration.HasOrgUnitChanged(newConfiguration))
            {
                var record = CreateRecord("Data Vault", "Changed organizational unit.", userComment);
                record.AffectedObject = dataVaultName;
                record.OldValue = oldOrgUnit.Name;
                record.NewValue = newOrgUnit.Name;
                // The same record is written twice, once to the old unit's slot and once to the
                // new unit's slot. WriteRecord resolves these names again.
                WriteRecord(record, record.OldValue);
                WriteRecord(record, record.NewValue);
            }

            if (oldConfiguration.HasLoadBalancerListChanged(newConfiguration))
            {
                var record = CreateRecordWithDetails("Multi-User Data Vault Configuration", dataVaultName, "Changed", userComment, oldConfiguration, newConfiguration);
                // A load balancer change is recorded only under the new org unit, even when the
                // unit changed in the same call.
                WriteRecord(record, newOrgUnit.Name);
            }
        }

        public void WriteLocalDataVaultSecurityUpdateRecord()
        {
            var record = CreateRecord("Data Vault Service Configuration", "Security Update", null);
            record.AffectedObject = "Data Vault Service";
            record.AdditionalInformation = "Added an SQL server login for administrative tasks.";
            WriteRecord(record);
        }

        /// <summary>
        /// Works like CreateRecord, but also sets AffectedObject to objectName and attaches a
        /// details pair built from the old and new objects.
        /// </summary>
        private AdminAuditTrailRecord CreateRecordWithDetails(string objectType, string objectName, string operation, string userComment, ICmFormattedSerializable oldObject, ICmFormattedSerializable newObject)
        {
            var record = CreateRecord(objectType, operation, userComment);
            record.AffectedObject = objectName;

            var details = CreateDetailsPair(objectType, objectName, oldObject, newObject);
            record.SetDetails(details);
            return record;
        }

        private static DetailsPair CreateDetailsPair(string objectType, string objectName, ICmFormattedSerializable oldObject, ICmFormattedSerializable newObject)
        {
            // Each side gets its own writer, so the two snapshots are separate root nodes. Both
            // are written with the same name and type arguments, and only the object differs.
            var oldWriter = new CmUnifiedDataWriter();
            oldWriter.Target.WriteObject(objectName, oldObject, objectType, objectName);

            var newWriter = new CmUnifiedDataWriter();
            newWriter.Target.WriteObject(objectName, newObject, objectType, objectName);

            return new DetailsPair { OriginalVersion = oldWriter.RootNode, ChangedVersion = newWriter.RootNode };
        }

        private AdminAuditTrailRecord CreateRecord(string objectType, string operation, string userComment)
        {
            if (m_ClientInformation == null)
            {
                throw new InvalidOperationException("Missing client information. Cannot create a record.");
            }

            // The server host name is read from Dns for each record. The user and application
            // fields come from the cached client information.
            var record = new AdminAuditTrailRecord(true)
            {
                ServerHostName = Dns.GetHostName(),
                ApplicationVersion = m_ClientInformation.ApplicationVersion,
                Application = m_ClientInformation.Application,
                ClientHostName = m_ClientInformation.ClientHostName,
                UserId = m_ClientInformation.UserId,
                UserName = m_ClientInformation.UserName,
                Operation = operation,
                UserComment = userComment,
            };
            // The object type is passed as the custom field ObjectType rather than as a property
            // set in the initializer.
            record.SetCustomFieldValue("ObjectType", objectType);
            return record;
        }

        private void WriteRecord(AdminAuditTrailRecord record, string orgUnitName = null)
        {
            var orgUnit = OrgUnitFromName(orgUnitName);
            // The key is the resolved unit's Id, so different names that resolve to the same unit
            // share one slot. For example, two unknown names both fall back to the default unit.
            // Under contention GetOrAdd may run the factory more than once, but it keeps only one
            // slot.
            var slot = m_AuditTrailSlots.GetOrAdd(orgUnit.Id, key => new AdminAuditTrailSlot("Data Vault Management", key));
            try
            {
                m_AuditTrail.AddRecord(slot, record);
            }
            catch (Exception e)
            {
                // A null Operation is formatted as empty. The failure is logged and rethrown as
                // AuditTrailException, with the original exception as the inner exception.
                var message = string.Format(Resources.WriteAuditTrailEntryFailed, record.Operation ?? string.Empty);
                s_Log.Error(message, e);
                throw new AuditTrailException(message, e);
            }
        }

        private OrgUnit OrgUnitFromName(string orgUnitName)
        {
            // A null or empty name means no specific unit, so the computer default is used without
            // logging.
            if (string.IsNullOrEmpty(orgUnitName))
            {
                return m_OrgUnitProvider.GetComputerDefaultOrgUnit();
            }

            var orgUnit = m_OrgUnitProvider.OrgUnitFromName(orgUnitName);
            // An unknown name is logged and replaced by the default unit instead of failing the
            // audit write.
            if (orgUnit == null)
            {
                s_Log.ErrorFormat("Couldn't find org unit with name '{0}'", orgUnitName);
                return m_OrgUnitProvider.GetComputerDefaultOrgUnit();
            }
            return orgUnit;
        }
    }
}
