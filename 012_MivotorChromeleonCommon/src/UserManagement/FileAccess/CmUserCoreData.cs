/*
 * Holds user-management core data: the mounted org unit list and a version number used to detect
 * unmigrated databases. Protobuf serializes both fields (members 1 and 2), while ReadFrom and
 * WriteTo handle only the version under the key "UserManagementVersion". Before protobuf
 * deserialization the version is reset to VERSION_INITIAL, so data without member 2 loads as
 * unmigrated.
 */
using System.Collections.Generic;
using System.IO;
using Mivotor.Chromeleon.Common.UserManagement.Data;
using Mivotor.Common.Serialization;

namespace Mivotor.Chromeleon.Common.UserManagement.FileAccess
{
    [CmDataContract]
    [ProtoBuf.ProtoContract(SkipConstructor = true, UseProtoMembersOnly = true)]
    public class CmUserCoreData : ICmSerializable
    {
        public const int VERSION_INITIAL = 0;
        public const int VERSION_AUTHENTICATION_COPIED_TO_PRIVILEGED_ACTIONS = 1;
        public const int VERSION_SEQUENCE_SAVE_AS_PRIVILEGES_UPDATED = 2;
        public const int VERSION_INJECTION_SPECIFIC_XIC_DETECTION_SETTINGS_UPDATED = 3;
        /// <summary>
        /// InitNewUserDb stamps new databases with this value, so it must point at the highest
        /// version constant.
        /// </summary>
        public const int VERSION_LATEST = VERSION_INJECTION_SPECIFIC_XIC_DETECTION_SETTINGS_UPDATED;

        [CmDataMember(MemberName = "MountedOrgUnits", KnownType = typeof(OrgUnitMountInfo))]
        [ProtoBuf.ProtoMember(1, OverwriteList = true)]
        private List<OrgUnitMountInfo> m_MountedOrgUnits;

        [ProtoBuf.ProtoMember(2)]
        private int m_UserManagementVersion;

        public CmUserCoreData()
        {
        }

        public IList<OrgUnitMountInfo> MountedOrgUnits
        {
            get
            {
                // Created lazily, since the protobuf contract skips the constructor and clears the
                // list in InitNewUserDb, so callers always get a usable list.
                if (m_MountedOrgUnits == null)
                    m_MountedOrgUnits = new List<OrgUnitMountInfo>();
                return m_MountedOrgUnits;
            }
        }

        /// <summary>
        /// Returns the currently used version. Is <see cref="VERSION_INITIAL"/> for unmigrated databases.
        /// </summary>
        public int UserManagementVersion
        {
            get { return m_UserManagementVersion; }
            set { m_UserManagementVersion = value; }
        }

        public void InitNewUserDb()
        {
            m_MountedOrgUnits = null;

            m_UserManagementVersion = VERSION_LATEST;
        }

        public void ReadFrom(ICmSerializationSource source)
        {
            // UserManagementVersion
            int version;
            // A missing key yields VERSION_INITIAL, so older data is treated as unmigrated.
            if (!source.ReadInteger("UserManagementVersion", out version, false))
            {
                version = VERSION_INITIAL;
            }
            m_UserManagementVersion = version;
        }

        public void WriteTo(ICmSerializationTarget target)
        {
            // UserManagementVersion
            target.WriteInteger("UserManagementVersion", m_UserManagementVersion);
        }

        /// <summary>
        /// Protobuf leaves fields absent from the stream unchanged, so this reset runs first.
        /// </summary>
        [ProtoBuf.ProtoBeforeDeserialization]
        private void BeforeProtoDeserialization()
        {
            m_UserManagementVersion = VERSION_INITIAL; // this takes care of versions prior to the variable being stored
        }
    }
}
