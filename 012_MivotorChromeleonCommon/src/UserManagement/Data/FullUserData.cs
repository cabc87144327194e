/*
 * Extends the user record with lists of access-group and role IDs, kept in private lists that
 * protobuf and the CmData contract serialize directly. Property getters create the lists on demand
 * and setters copy their input. The membership, add and remove methods read the fields directly,
 * so a null list counts as empty and no list is allocated. WriteTo appends the roles and access
 * groups, resolved to names, after the base user properties.
 */
using System;
using System.Collections.Generic;
using Mivotor.Common.Serialization;
using System.Diagnostics.CodeAnalysis;
using Mivotor.Chromeleon.Common.UserManagement.Core;
using ProtoBuf;

namespace Mivotor.Chromeleon.Common.UserManagement.Data
{
	/// <summary>
	/// SkipConstructor means protobuf-net builds instances without running a constructor, so both
	/// lists can be null after deserialization; every member below therefore checks for null.
	/// </summary>
	[SuppressMessage("Microsoft.Maintainability", "CA1506", Justification = "Required for data contracts in this way.")]
	[ProtoContract (UseProtoMembersOnly=true, SkipConstructor=true)]
	[CmDataContract]
	public class FullUserData : UserData
	{
		public FullUserData()
		{
		}

		/// <summary>
		/// Copy constructor that can also apply access groups and roles.
		/// </summary>
		public FullUserData(UserData userData, IEnumerable<Guid> accessGroups, IEnumerable<Guid> roles)
			: base(userData)
		{
			// The setters copy each sequence into a new list and turn null into an empty list, so
			// the new object never shares a list with the caller or with the copied user.
			AccessGroups = accessGroups;
			Roles = roles;
		}

		/// <summary>
		/// Copy constructor.
		/// </summary>
		public FullUserData(FullUserData fullUserData)
			: base(fullUserData)
		{
			AccessGroups = fullUserData.AccessGroups;
			Roles = fullUserData.Roles;
		}

		#region Fields

		[CmDataMember(MemberName = "AccessGroups")]
		[ProtoMember(1)]
		private List<Guid> m_AccessGroups;

		[CmDataMember(MemberName = "Roles")]
		[ProtoMember(2)]
		private List<Guid> m_Roles;

		#endregion Fields

		#region Properties

		/// <summary>
		/// The getter hands out the stored list itself, while the setter always replaces it with a
		/// fresh copy of the given sequence.
		/// </summary>
		public IEnumerable<Guid> AccessGroups
		{
			get
			{
				if (m_AccessGroups == null)
				{
					m_AccessGroups = new List<Guid>();
				}
				return m_AccessGroups;
			}
			set
			{
				if (value == null)
				{
					m_AccessGroups = new List<Guid>();
				}
				else
				{
					m_AccessGroups = new List<Guid>(value);
				}
			}
		}

		public IEnumerable<Guid> Roles
		{
			get
			{
				if (m_Roles == null)
				{
					m_Roles = new List<Guid>();
				}
				return m_Roles;
			}
			set
			{
				if (value == null)
				{
					m_Roles = new List<Guid>();
				}
				else
				{
					m_Roles = new List<Guid>(value);
				}
			}
		}

		#endregion Properties

		/// <summary>
		/// Reads the field rather than the property, so checking a never-filled list returns false
		/// without creating one; the check is a linear scan.
		/// </summary>
		public bool IsAccessGroupMember(Guid accessGroupId)
		{
			if (m_AccessGroups == null)
			{
				return false;
			}
			foreach (Guid ag in m_AccessGroups)
			{
				if (ag == accessGroupId)
				{
					return true;
				}
			}
			return false;
		}

		/// <summary>
		/// An empty sequence returns true, since no ID fails the check; the loop stops at the first
		/// ID the user lacks.
		/// </summary>
		public bool IsAccessGroupMemberOfAll(IEnumerable<Guid> accessGroupIds)
		{
			if (accessGroupIds == null)
			{
				throw new System.ArgumentNullException("accessGroupIds");
			}
			foreach (Guid id in accessGroupIds)
			{
				if (!IsAccessGroupMember(id))
				{
					return false;
				}
			}
			return true;
		}

		public bool IsRoleMember(Guid roleId)
		{
			if (m_Roles == null)
			{
				return false;
			}
			foreach (Guid ag in m_Roles)
			{
				if (ag == roleId)
				{
					return true;
				}
			}
			return false;
		}

		public bool IsRoleMemberOfAll(IEnumerable<Guid> roleIds)
		{
			if (roleIds == null)
			{
				throw new ArgumentNullException("roleIds");
			}
			foreach (Guid id in roleIds)
			{
				if (!IsRoleMember(id))
				{
					return false;
				}
			}
			return true;
		}

		/// <summary>
		/// List.Remove drops only the first matching entry and returns false when the ID is absent.
		/// </summary>
		public bool RemoveAccessGroup(Guid accessGroupId)
		{
			if (m_AccessGroups == null)
			{
				return false;
			}
			return m_AccessGroups.Remove(accessGroupId);
		}

		public bool RemoveRole(Guid roleId)
		{
			if (m_Roles == null)
			{
				return false;
			}
			return m_Roles.Remove(roleId);
		}

		/// <summary>
		/// Returns false for an ID already present, so adding twice leaves one entry; duplicates
		/// can only enter through the AccessGroups setter.
		/// </summary>
		public bool AddAccessGroup(Guid accessGroupId)
		{
			if (IsAccessGroupMember(accessGroupId))
			{
				return false;
			}
			if (m_AccessGroups == null)
			{
				m_AccessGroups = new List<Guid>();
			}
			m_AccessGroups.Add(accessGroupId);
			return true;
		}

		public bool AddRole(Guid roleId)
		{
			if (IsRoleMember(roleId))
			{
				return false;
			}
			if (m_Roles == null)
			{
				m_Roles = new List<Guid>();
			}
			m_Roles.Add(roleId);
			return true;
		}

		/// <summary>
		/// Base properties are written first, so roles and access groups follow them in the output.
		/// The base call defaults only its own parameter, so the null check is repeated here.
		/// </summary>
		public override void WriteTo(ICmFormattedSerializationTarget target, IUserObjectNameResolver userObjectNameResolver)
		{
			base.WriteTo(target, userObjectNameResolver);

			if (userObjectNameResolver == null)
			{
				userObjectNameResolver = new UserObjectNameResolver();
			}
			//Roles
			target.WriteProperty("UserRoles", userObjectNameResolver.GetRoleNames(Roles));
			//Access groups

			target.WriteProperty("UserAccessGroups", userObjectNameResolver.GetAccessGroupNames(AccessGroups));
		}
	}
}
