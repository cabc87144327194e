/*
 * Defines the result the server sends back for an org-unit request. It holds the org-unit records,
 * a list of unmounted org units, and a single mount result. All three can be serialized through
 * protobuf and through the custom data contract attributes. The two list properties copy whatever
 * sequence is assigned, and keep null as null. Their getters hand back the stored list itself,
 * which may be null.
 */
namespace Mivotor.Chromeleon.Common.UserManagement.Commands
{
    using System.Collections.Generic;
    using Mivotor.Chromeleon.Common.UserManagement.Data;
    using Mivotor.Common.Serialization;
    using ProtoBuf;

    /// <summary>
    /// The client issues a read org-units request to the server:
    /// the server responds with a <see cref="ManageOrgUnitsResult"/> containing the Org Unit records
    /// retrieved from the DB
    /// </summary>
    [CmDataContract]
    [ProtoContract(UseProtoMembersOnly = true, SkipConstructor = true)]
    public class ManageOrgUnitsResult : CmUserResultBase
    {
        /// <summary>
        /// With OverwriteList = true, protobuf replaces any list already in the field during
        /// deserialization instead of appending to it.
        /// </summary>
        [ProtoMember(1, OverwriteList = true)]
        [CmDataMember(MemberName = "OrgUnits", KnownType = typeof(OrgUnit))]
        private List<OrgUnit> m_OrgUnit;

        [ProtoMember(2, OverwriteList = true)]
        [CmDataMember(MemberName = "UnmountedOrgUnits", KnownType = typeof(MountOrgUnitContext))]
        private List<MountOrgUnitContext> m_UnmountedOrgUnits;

        [CmDataMember(MemberName = "MountResult")]
        [ProtoMember(3)]
        private MountOrgUnitContext m_MountResult;

        #region ● constructor

        /// <summary>
        /// SkipConstructor = true means protobuf does not run this constructor, so a deserialized
        /// instance starts with its fields at their defaults.
        /// </summary>
        public ManageOrgUnitsResult()
        {
        }

        #endregion

        #region public

        public IEnumerable<OrgUnit> OrgUnits
        {
            get { return m_OrgUnit; }
            // Copying into a new list means later changes to the caller's sequence do not show up
            // in this result.
            set { m_OrgUnit = value == null ? null : new List<OrgUnit>(value); }
        }

        public IEnumerable<MountOrgUnitContext> UnmountedOrgUnits
        {
            get { return m_UnmountedOrgUnits; }
            set { m_UnmountedOrgUnits = value == null ? null : new List<MountOrgUnitContext>(value); }
        }

        public MountOrgUnitContext MountResult
        {
            get { return m_MountResult; }
            set { m_MountResult = value; }
        }
        #endregion
    }
}
