using System;
using Mivotor.Chromeleon.Common.UserManagement.Data;
using Mivotor.Common.Serialization;
using ProtoBuf;

namespace Mivotor.Chromeleon.Common.UserManagement.FileAccess
{
    /// <summary>
    /// Serialisable class containing information about an orgunit and its mount directory.
    /// </summary>
    /// <since>6.80 SR13</since>
    [CmDataContract]
    [ProtoContract(UseProtoMembersOnly = true, SkipConstructor = true)]
    public class OrgUnitMountInfo
    {
        /// <summary>
        /// The orgunit.
        /// </summary>
        [CmDataMember(MemberName = "OrgUnit")]
        [ProtoMember(1)]
        private OrgUnit m_OrgUnit;

        /// <summary>
        /// The directory name.
        /// </summary>
        [CmDataMember(MemberName = "DirectoryName")]
        [ProtoMember(2)]
        private string m_DirectoryName;

        /// <summary>
        /// Initializes a new instance of the <see cref="OrgUnitMountInfo"/> class.
        /// </summary>
        /// <since>6.80 SR13</since>
        public OrgUnitMountInfo()
        {
            // The parameterless constructor falls back to the common org unit with no directory.
            // Deserialisation skips constructors, so it does not apply there.
            m_OrgUnit = OrgUnit.CommonOrgUnit;
            m_DirectoryName = null;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="OrgUnitMountInfo"/> class.
        /// </summary>
        /// <param name="unit">The OrgUnit.</param>
        /// <param name="directoryName">Path name of the directory.</param>
        /// <since>6.80 SR13</since>
        public OrgUnitMountInfo(OrgUnit unit, string directoryName)
        {
            // Only the org unit is required. A null directory name is accepted and kept as given.
            if (unit == null)
            {
                throw new ArgumentNullException(nameof(unit));
            }
            m_OrgUnit = unit;
            m_DirectoryName = directoryName;
        }

        /// <summary>
        /// Gets the <see cref="OrgUnit"/>.
        /// </summary>
        /// <value>
        /// The <see cref="OrgUnit"/>.
        /// </value>
        /// <since>6.80 SR13</since>
        public OrgUnit OrgUnit
        {
            get
            {
                return m_OrgUnit;
            }
        }

        /// <summary>
        /// Gets the name of the directory.
        /// </summary>
        /// <value>
        /// Path name of directory.
        /// </value>
        /// <since>6.80 SR13</since>
        public string DirectoryName
        {
            get
            {
                return m_DirectoryName;
            }
        }
    }
}
