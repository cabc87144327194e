using System;
using System.Collections.Generic;
using Mivotor.Chromeleon.Common.UserManagement.Core;
using Mivotor.Common.Serialization;
using ProtoBuf;

namespace Mivotor.Chromeleon.Common.UserManagement.Data
{
    /// <summary>
    /// ProtoMember numbers here live in the subtype's own field space, so they do not clash with
    /// the base class fields 1 and 2.
    /// </summary>
    [CmDataContract()]
    [ProtoContract(SkipConstructor = true, UseProtoMembersOnly = true)]
    public class AccessGroup : Identity, ICmFormattedSerializable
    {
        public const int MAX_ACCESS_GROUP_NAME_LENGTH = 32;

        [ProtoMember(1)]
        [CmDataMember(MemberName = "Description")]
        private string m_Description;

        [ProtoMember(2)]
        [CmDataMember(MemberName = "OrgUnit")]
        private Guid m_OrgUnit = UserManagerConst.COMMON_ORG_UNIT_ID;

        public AccessGroup()
        {
        }

        /// <summary>
        /// Create an empty access group object with a new unique id.
        /// </summary>
        /// <param name="name">Access group name</param>
        public AccessGroup(string name)
            : this(name, System.Guid.NewGuid(), string.Empty)
        {
        }

        /// <summary>
        /// Create an empty access group object with a new unique id.
        /// </summary>
        /// <param name="name">Name of the group</param>
        /// <param name="description">Description of the group</param>
        public AccessGroup(string name, string description)
            : this(name, System.Guid.NewGuid(), description)
        {
        }

        /// <summary>
        /// Create an empty access group object with a new unique id.
        /// </summary>
        /// <param name="orgUnit">Organization unit</param>
        /// <param name="name">Name of the group</param>
        /// <param name="description">Description of the group</param>
        public AccessGroup(Guid orgUnit, string name, string description)
            : this(orgUnit, name, System.Guid.NewGuid(), description)
        {
        }

        /// <summary>
        /// Creates an empty user group.
        /// </summary>
        /// <param name="name">Name of the group</param>
        /// <param name="id">The identifier to uniquely identify this user group</param>
        public AccessGroup(string name, Guid id)
            : this(name, id, string.Empty)
        {
        }

        /// <summary>
        /// Creates an empty user group.
        /// </summary>
        /// <param name="name">Name of the group</param>
        /// <param name="id">The identifier to uniquely identify this user group</param>
        /// <param name="description">Description of the group</param>
        public AccessGroup(string name, Guid id, string description)
            : this(UserManagerConst.COMMON_ORG_UNIT_ID, name, id, description)
        {
        }

        /// <summary>
        /// Create a new AccessGroup object.
        /// </summary>
        /// <param name="orgUnit">Organization unit id</param>
        /// <param name="name">Access group name</param>
        /// <param name="id">Access group id</param>
        /// <param name="description">Access group description</param>
        public AccessGroup(Guid orgUnit, string name, Guid id, string description) 
            : base(name, id)
        {
            // The null check runs before IsNullOrEmpty so null gets ArgumentNullException and only
            // the empty string gets ArgumentException. Name length and quote rules are not checked
            // here, only in IsValidAccessGroupName.
            if (name == null)
            {
                throw new ArgumentNullException("name", UserManagementResources.ERR_EMPTY_ACCESS_GROUP_NAME);
            }
            if (string.IsNullOrEmpty(name))
            {
                throw new ArgumentException(UserManagementResources.ERR_EMPTY_ACCESS_GROUP_NAME, "name");
            }
            if (description == null)
            {
                throw new ArgumentNullException("description");
            }
            m_Description = description;
            m_OrgUnit = orgUnit;
        }

        /// <summary>
        /// Copy constructor.
        /// </summary>
        /// <param name="accessGroupToCopy">AccessGroup object to copy</param>
        public AccessGroup(AccessGroup accessGroupToCopy) : base(accessGroupToCopy)
        {
            if (accessGroupToCopy == null)
            {
                throw new ArgumentNullException("accessGroupToCopy");
            }
            // The copy reads Description through the getter, so a null source description becomes
            // an empty string in the copy.
            m_Description =  accessGroupToCopy.Description;
            m_OrgUnit = accessGroupToCopy.OrgUnit;
        }

        /// <summary>
        /// Description.
        /// </summary>
        public String Description
        {
            get
            {
                // Turns a null from deserialization or the setter into an empty string on first
                // read; this changes the field, which Equals compares.
                if (m_Description == null)
                {
                    m_Description = String.Empty;
                }
                return m_Description;
            }
            set
            {
                m_Description = value;
            }
        }

        /// <summary>
        /// Gets or sets the organization unit id.
        /// </summary>
        public Guid OrgUnit
        {
            get
            {
                return m_OrgUnit;
            }
            set
            {
                m_OrgUnit = value;
            }
        }

        /// <summary>
        /// Return a string representation of this object.
        /// </summary>
        public override String ToString()
        {
            return Name;
        }

        /// <summary>
        /// Check whether a name of an access group is a valid one.
        /// </summary>
        public static bool IsValidAccessGroupName(string name)
        {
            if (string.IsNullOrEmpty(name))
            {
                return false;
            }
            // Example: a 33-character name is rejected, and 32 is accepted.
            if (name.Length > AccessGroup.MAX_ACCESS_GROUP_NAME_LENGTH)
            {
                return false;
            }
            // Single and double quotes are not allowed in group names.
            if (name.IndexOfAny(new[] { '\'', '\"' }) >= 0)
            {
                return false;
            }
            return true;
        }
        
        /// <summary>
        /// Get the hash code of the access group, based on its id.
        /// </summary>
        /// <returns>Hash code of the access group id.</returns>
        public override Int32 GetHashCode()
        {
            // Hashes only the id while Equals also compares name, description and unit; equal
            // objects still hash alike because the id is part of both.
            return Id.GetHashCode();
        }

        /// <summary>
        /// Check equality of two access group objects
        /// </summary>
        /// <param name="obj">An object to compare with group object</param>
        /// <returns>true if the two objects are equal, false otherwise.</returns>
        public override bool Equals(Object obj)
        {
            AccessGroup group = obj as AccessGroup;
            if (group == null)
            {
                return false;
            }
            if (Id != group.Id)
            {
                return false;
            }
            // Name comparison here is ordinal and case-sensitive, unlike HasName and NameComparer.
            if (Name != group.Name)
            {
                return false;
            }
            // Compares raw fields, so a null description and an empty one count as different.
            if (m_Description != group.m_Description)
            {
                return false;
            }
            if (m_OrgUnit != group.m_OrgUnit)
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Write this object to a serialization target.
        /// </summary>
        /// <param name="target">Serialization target</param>
        /// <param name="userObjectNameResolver">Name resolver for user, group, role names</param>
        public virtual void WriteTo(ICmFormattedSerializationTarget target, IUserObjectNameResolver userObjectNameResolver)
        {
            if (userObjectNameResolver == null)
            {
                // Without a resolver the unit is written as its GUID, except for the common unit,
                // which keeps its name.
                userObjectNameResolver = new UserObjectNameResolver();
            }

            target.WriteProperty("OrgUnit", userObjectNameResolver.GetOrgUnitName(this.OrgUnit));
            target.WriteProperty("AccessGroupName", this.Name);
            target.WriteProperty("AccessGroupDescription", this.Description);
        }

        /// <inheritdoc cref="ICmFormattedSerializable"/>
        public virtual void WriteTo(ICmFormattedSerializationTarget target)
        {
            WriteTo(target, null);
        }

        /// <summary>
        /// AccessGroup comparer by name.
        /// Can be used to sort a list of access groups by name.
        /// </summary>
        public class NameComparer : IComparer<AccessGroup>
        {
            public NameComparer()
            {
            }

            /// <summary>
            /// Compare access group by name.
            /// </summary>
            /// <param name="x">First access group</param>
            /// <param name="y">Second access group</param>
            /// <returns>Standard IComparer return value</returns>
            int IComparer<AccessGroup>.Compare(AccessGroup x, AccessGroup y)
            {
                // Null groups sort before all others. Names are compared case-insensitively with
                // the invariant culture.
                if (x == null && y == null)
                {
                    return 0;
                }
                if (x == null)
                {
                    return -1;
                }
                if (y == null)
                {
                    return +1;
                }
                return string.Compare(x.Name, y.Name, true, System.Globalization.CultureInfo.InvariantCulture);
            }
        }
    }
}
