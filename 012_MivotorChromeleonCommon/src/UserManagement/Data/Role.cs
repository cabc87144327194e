using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Text;
using Mivotor.Chromeleon.Common.LicenseManagement;
using Mivotor.Chromeleon.Common.UserManagement.Core;
using Mivotor.Common.Serialization;
using ProtoBuf;

namespace Mivotor.Chromeleon.Common.UserManagement.Data
{
    /// <summary>
    /// Implementation of a shared serializable Role Object
    /// </summary>
    /// <remarks>
    /// This isn't really a dumb data object. For example, it checks the validity
    /// of the name (but not up to uniqueness among the additional role collection).
    /// 
    /// Design-wise a small compromise.
    /// </remarks>
    [ProtoContract(UseProtoMembersOnly=true), CmDataContract]
    public class Role : IRole, ICmFormattedSerializable
    {
        /// <summary>Maximum length of a role name</summary>
        public const int MAX_ROLE_NAME_LENGTH = 32;

        #region Constructors

        /// <summary>
        /// Constructs a role with a new id
        /// </summary>
        public Role()
        {
            m_Id = Guid.NewGuid();
        }

        /// <summary>
        /// Copy constructor
        /// </summary>
        public Role(Role other)
        {
            m_Id   = other.Id;
            m_Name = other.Name;
            m_Description = other.Description;
            // Privileges go through Assign, which rebuilds the sorted set and leaves the caches
            // empty.
            Assign(other.Privileges);

            m_OrgUnit = other.OrgUnit;

            // The license request and the logon group list are deep-copied so that the copies do
            // not share mutable state. A null source stays null, so an unset license request is
            // still created lazily later.
            if (other.m_LicenseRequest == null) {
                m_LicenseRequest = null;
            } else {
                m_LicenseRequest = new LicenseFlagAssignments(other.m_LicenseRequest);
            }

            m_IsLogonRole = other.m_IsLogonRole;

            if (other.m_LogonAccessGroups == null) {
                m_LogonAccessGroups = null;
            } else {
                m_LogonAccessGroups = new List<Guid>(other.m_LogonAccessGroups);
            }
        }

        /// <summary>
        /// Constructs a role with privileges
        /// </summary>
        /// <param name="privilegeList">A string list of the privileges that determine the roles</param>
        public Role(IEnumerable<string> privilegeList)
        {
            m_Id = Guid.NewGuid();
            Assign(privilegeList);
        }

        /// <summary>
        /// Constructs a role with a name
        /// </summary>
        /// <param name="name">Name of the Role</param>
        public Role(string name)
        {
            m_Id = Guid.NewGuid();
            m_Name = name;
        }

        /// <summary>
        /// Constructs a role with a name in an org unit
        /// </summary>
        /// <param name="orgUnitId">Id of the org unit the role belongs to</param>
        /// <param name="name">Name of the Role</param>
        public Role(Guid orgUnitId, string name)
        {
            m_Id = Guid.NewGuid();
            m_Name = name;
            m_OrgUnit = orgUnitId;
        }

        /// <summary>
        /// Constructs a role with a name and privileges
        /// </summary>
        /// <param name="name">Name of the Role</param>
        /// <param name="commaSeparatedPrivilegeList">A string list of the privileges that determine the roles</param>
        public Role(string name, string commaSeparatedPrivilegeList)
        {
            m_Id = Guid.NewGuid();
            m_Name = name;
            // The setter splits on commas, and Assign trims and drops blanks, so "a, b,,c" gives
            // {a,b,c}.
            CommaSeparatedPrivilegeList = commaSeparatedPrivilegeList;
        }

        /// <summary>
        /// Constructs a role with a name and privileges in an org unit
        /// </summary>
        /// <param name="orgUnitId">Id of the org unit the role belongs to</param>
        /// <param name="name">Name of the Role</param>
        /// <param name="commaSeparatedPrivilegeList">A string list of the privileges that determine the roles</param>
        public Role(Guid orgUnitId, string name, string commaSeparatedPrivilegeList)
        {
            m_Id = Guid.NewGuid();
            m_Name = name;
            m_OrgUnit = orgUnitId;
            CommaSeparatedPrivilegeList = commaSeparatedPrivilegeList;
        }

        /// <summary>
        /// Constructs a role with a name and privileges
        /// </summary>
        /// <param name="name">Name of the Role</param>
        /// <param name="privilegeList">A string list of the privileges that determine the roles</param>
        public Role(string name, IEnumerable<string> privilegeList)
        {
            m_Id = Guid.NewGuid();
            m_Name = name;
            Assign(privilegeList);
        }

        /// <summary>
        /// Constructs a role with a name and privileges in an org unit
        /// </summary>
        /// <param name="orgUnitId">Id of the org unit the role belongs to</param>
        /// <param name="name">Name of the Role</param>
        /// <param name="privilegeList">A string list of the privileges that determine the roles</param>
        public Role(Guid orgUnitId, string name, IEnumerable<string> privilegeList)
        {
            m_Id = Guid.NewGuid();
            m_Name = name;
            m_OrgUnit = orgUnitId;
            Assign(privilegeList);
        }

        /// <summary>
        /// Constructs a role with the specified id
        /// </summary>
        public Role(Guid id)
        {
            m_Id = id;
        }

        /// <summary>
        /// Constructs a role with privileges and the specified id
        /// </summary>
        /// <param name="privilegeList">A string list of the privileges that determine the roles</param>
        public Role(IEnumerable<string> privilegeList, Guid id)
        {
            m_Id = id;
            Assign(privilegeList);
        }

        /// <summary>
        /// Constructs a role with a name and the specified id
        /// </summary>
        /// <param name="name">Name of the Role</param>
        public Role(string name, Guid id)
        {
            m_Id   = id;
            m_Name = name;
        }

        /// <summary>
        /// Constructs a role with a name, privileges and the specified id
        /// </summary>
        /// <param name="name">Name of the Role</param>
        /// <param name="commaSeparatedPrivilegeList">A string list of the privileges that determine the roles</param>
        public Role(string name, string commaSeparatedPrivilegeList, Guid id)
        {
            m_Id = id;
            m_Name = name;
            CommaSeparatedPrivilegeList = commaSeparatedPrivilegeList;
        }

        /// <summary>
        /// Constructs a role with a name, privileges and the specified id
        /// </summary>
        /// <param name="name">Name of the Role</param>
        /// <param name="privilegeList">A string list of the privileges that determine the roles</param>
        public Role(string name, IEnumerable<string> privilegeList, Guid id)
        {
            m_Id = id;
            m_Name = name;
            Assign(privilegeList);
        }

        /// <summary>
        /// Constructs a role with a name, privileges and the specified id in an org unit
        /// </summary>
        /// <param name="orgUnitId">Id of the org unit the role belongs to</param>
        /// <param name="name">Name of the Role</param>
        /// <param name="privilegeList">A string list of the privileges that determine the roles</param>
        public Role(Guid orgUnitId, string name, IEnumerable<string> privilegeList, Guid id)
        {
            m_Id = id;
            m_Name = name;
            m_OrgUnit = orgUnitId;
            Assign(privilegeList);
        }

        /// <summary>
        /// Assignment of privileges to user; resets all privileges and assigns
        /// new privilges according to the privilegeList
        /// </summary>
        /// <param name="privilegeList">Privileges to assign</param>
        private void Assign(IEnumerable<string> privilegeList)
        {
            // Every cached view is cleared before the privileges are rebuilt. Without this,
            // CommaSeparatedPrivilegeList and Privileges would keep returning the old set.
            m_CommaSeparatedList  = null;
            m_CommaSeparatedListForSerialization = null;
            m_PrivilegeList      = null;
            m_Privileges = null;

            if (privilegeList != null) {
                foreach (string privilege in privilegeList) {
                    // A null element throws at Trim. Blank entries and duplicates are skipped, so
                    // "a, ,a" yields just {a}.
                    string privilegeTrimmed = privilege.Trim();
                    if (!string.IsNullOrEmpty(privilegeTrimmed) &&
                        !HasPrivilege(privilegeTrimmed)) {
                        if (m_Privileges == null) {
                            m_Privileges = new SortedDictionary<string, short>();
                        }
                        // The value 1 is only a marker. The SortedDictionary serves as an ordered
                        // set, so every listing is sorted by ordinal name.
                        m_Privileges.Add(privilegeTrimmed, 1);
                    }
                }
            }
        }

        /// <summary>
        /// Assignment of privileges to user; resets all privileges and assigns
        /// new privilges according to the privilegeList
        /// 
        /// Takes into account default values of each privilege, i.e. the privileges
        /// not available in privilegeList but present in "default" are disabled in the role
        /// and vice versa
        /// </summary>
        /// <param name="privilegeList">Privileges to assign</param>
        private void AssignWithRespectToDefaultValues(IEnumerable<string> privilegeList){
            m_CommaSeparatedList = null;
            m_CommaSeparatedListForSerialization = null;
            m_PrivilegeList = null;
            m_Privileges = null;

            // The decoding here is the reverse of PrivilegeListForSerialization. A privilege ends
            // up enabled when its presence in the list differs from its default. Example: the
            // defaults are {A,B} and the list is "A,C", so the role gets {B,C}.
            Dictionary<string, short> privilegeSetDefaults = new Dictionary<string, short>();
            foreach (string privilege in Core.Privileges.AllPrivilegesEnabledByDefault) {
                privilegeSetDefaults[privilege] = 1;
            }
            
            Dictionary<string, short> privilegeSet = new Dictionary<string, short>();
            if (privilegeList != null) {
                foreach (string privilege in privilegeList) {
                    if (!string.IsNullOrEmpty(privilege)) {
                        privilegeSet[privilege.Trim()] = 1;
                    }
                }
            }

            // Names in the list that are not in AllPrivileges are ignored, so unknown privileges
            // do not survive a round trip.
            foreach (string privilege in Core.Privileges.AllPrivileges) {
                bool privilegeHasTo = privilegeSet.ContainsKey(privilege);
                bool privilegeHas = privilegeSetDefaults.ContainsKey(privilege);
                if (privilegeHasTo != privilegeHas) {
                    if (m_Privileges == null) {
                        m_Privileges = new SortedDictionary<string, short>();
                    }
                    m_Privileges[privilege] = 1;
                }
            }
        }

        #endregion

        #region ICmFormattedSerializable Memembers

        /// <summary>
        /// Serializes this instance to the specified target
        /// </summary>
        /// <param name="target">The serialization target</param>
        /// <param name="userObjectNameResolver">Used to translate GUIDs into user readable names</param>
        public virtual void WriteTo(ICmFormattedSerializationTarget target, IUserObjectNameResolver userObjectNameResolver)
        {
            // When no resolver is passed, a default one is used, so callers may pass null.
            if (userObjectNameResolver == null) {
                userObjectNameResolver = new UserObjectNameResolver();
            }

            target.WriteProperty("OrgUnit", userObjectNameResolver.GetOrgUnitName(OrgUnit));
            target.WriteProperty("RoleName", Name);
            target.WriteProperty("RoleDescription", Description);

            // write privilege group info
            string privilegeListObjectClass = typeof(IEnumerable<string>).Name;

            ICmFormattedSerializationTarget list = target.AddSubObject("Privileges", privilegeListObjectClass);
            // The report lists every known privilege, grouped by category, as yes or no, not just
            // the enabled ones. This keeps the output layout the same for every role.
            foreach (string category in Core.Privileges.AllCategories) {
                string categoryName = DefaultBaseNodeTextLocalizer.MakeLocalizableMarkupTextWithDefault(
                    "PRIVCAT_" + category, Core.Privileges.GetCategoryName(category));
                var categoryEntry = list.AddSubObject(categoryName, privilegeListObjectClass);

                foreach (string privilege in Core.Privileges.GetCategoryPrivileges(category)) {

                    string privilegeName = DefaultBaseNodeTextLocalizer.MakeLocalizableMarkupTextWithDefault(
                        "PRIV_" + privilege, Core.Privileges.GetPrivilegeName(privilege));
                    categoryEntry.WriteYesNo(privilegeName, HasPrivilege(privilege));
                }
            }

            target.WriteYesNo("IsLogonRole", IsLogonRole);

            // Access groups are only written for logon roles, because AssignAccessGroupsOnLogon is
            // always false when IsLogonRole is false.
            if(IsLogonRole){
                target.WriteYesNo("AssignLogonAccessGroups", AssignAccessGroupsOnLogon);
                if(AssignAccessGroupsOnLogon){
                    target.WriteProperty("LogonAccessGroups", userObjectNameResolver.GetAccessGroupNames(m_LogonAccessGroups));
                }
            }

            // write license flags
            {
                ICmFormattedSerializationTarget licenseFlagList = target.AddSubObject(
                    "LicenseRequest",
                    typeof(LicenseFlagAssignments).Name);

                // The property is read instead of the field, so a role with no license request
                // reports the lazily created default request. Note that this also stores that
                // default on the role.
                var licenseFlagsToBeWritten = LicenseRequest;
                foreach (var licenseFlag in licenseFlagsToBeWritten.Licenses) {
                    string licenseId = licenseFlag.LicenseId;
                    int count = licenseFlag.LicenseCount;
                    // Licenses with a count of zero or less are omitted from the report.
                    if (count < 1) {
                        continue;
                    }

                    var licenseType = LicenseFeatures.GetFeatureType(licenseId);
                    string licenseName = DefaultBaseNodeTextLocalizer.MakeLocalizableMarkupTextWithDefault(
                        "LIC_" + licenseId,
                        LicenseFeatures.GetDisplayName(licenseId));

                    // Boolean features appear as yes; counted features appear with their number.
                    if (licenseType == FeatureType.Flag) {
                        licenseFlagList.WriteYesNo(licenseName, true);
                    } else {
                        licenseFlagList.WriteProperty(licenseName, count.ToString());
                    }
                }
            }
        }

        /// <summary>
        /// Serializes this instance to the specified target
        /// </summary>
        /// <param name="target">The serialization target</param>
        public virtual void WriteTo(ICmFormattedSerializationTarget target)
        {
            WriteTo(target, null);
        }
        
        #endregion
        
        #region Properties and Pronerty like methods

        /// <summary>
        /// Determines if the proposed role name is valid
        /// </summary>
        /// <param name="name">Tbe proposed role name</param>
        /// <returns>True if the name is valid, false otherwise</returns>
        public static bool IsValidRoleName(string name){
            if (string.IsNullOrEmpty(name)) {
                return false;
            }

            if (name.Length > MAX_ROLE_NAME_LENGTH) {
                return false;
            }

            // Quote characters are rejected. Length is counted in UTF-16 chars, so 32 chars pass
            // and 33 fail. Uniqueness is not checked here.
            if (name.IndexOfAny(new[] { '\'', '"' }) >= 0) {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Gets role with the privilege list enabled that is empty
        /// </summary>
        public static Role Empty
        {
            get
            {
                // This lazy initialisation is not synchronised. Because the instance is shared and
                // mutable, changing it affects every caller.
                if (m_Empty == null) {
                    m_Empty = new Role();
                }
                return m_Empty;
            }
        }

        /// <summary>
        /// Gets role with all privileges enabled
        /// </summary>
        public static Role AllPrivileges
        {
            get
            {
                if (m_AllPrivileges == null) {
                    m_AllPrivileges = new Role();
                    // This stores every catalogued privilege with the value it has when first
                    // accessed.
                    m_AllPrivileges.Privileges = Core.Privileges.AllPrivileges;
                }
                return m_AllPrivileges;
            }
        }

        /// <summary>
        /// "Merges" privilege lists of two roles by AND operation, yielding role
        /// containing only privileges that are present in both source roles
        /// </summary>
        /// <param name="role1">First role</param>
        /// <param name="role2">Second role</param>
        /// <returns></returns>
        public static Role MergeRolePrivilegesAND(Role role1, Role role2) {
            if (role1 == null)
                throw new ArgumentNullException("role1");
            if (role2 == null)
                throw new ArgumentNullException("role2");

            List<string> list = new List<string>();
            // The result gets a new Id and keeps the default name, org unit and license request.
            // Only the privileges are carried over.
            foreach (string privilege in role1.Privileges) {
                if (role2.HasPrivilege(privilege)) {
                    list.Add(privilege);
                }
            }
            return new Role(list);
        }

        /// <summary>
        /// Adds all privileges of this object to the specified dictionary object.
        /// </summary>
        /// <param name="privilegeDictionary">The privilege dictionary.</param>
        private void AddAllPrivilegesToDictionary(Dictionary<string, short> privilegeDictionary)
        {
            foreach (string privilege in Privileges) {
                if (!privilegeDictionary.ContainsKey(privilege)) {
                    privilegeDictionary.Add(privilege, 1);
                }
            }
        }

        /// <summary>
        /// "Merges" privilege lists of two roles by OR operation, yielding role
        /// containing joined set of privileges present in both roles
        /// </summary>
        /// <param name="role1">First role</param>
        /// <param name="role2">Second role</param>
        /// <returns></returns>
        public static Role MergeRolePrivilegesOR(Role role1, Role role2) {
            if (role1 == null)
                throw new ArgumentNullException("role1");
            if (role2 == null)
                throw new ArgumentNullException("role2");

            // The dictionary removes duplicates across both roles. The order of the keys does not
            // matter, because Assign sorts them.
            Dictionary<string, short> dict = new Dictionary<string, short>();
            role1.AddAllPrivilegesToDictionary(dict);
            role2.AddAllPrivilegesToDictionary(dict);
            List<string> list = new List<string>(dict.Keys);

            return new Role(list);
        }

        /// <summary>
        /// Comaprses privilege sets
        /// </summary>
        /// <param name="set1">First privilege set to compare</param>
        /// <param name="set2">Second privilege set to compare</param>
        /// <param name="onlyInSet1">Output variable, contains strings that can 
        ///  be found only first privilege set</param>
        /// <param name="onlyInSet2">Output variable, contains strings that can 
        ///  be found only second privilege set</param>
        /// <param name="inBothSets">Output variable, contains strings that could 
        ///  be found in both sets</param>
        /// <returns>True if set1 equals set2, false otherwise</returns>
        public static bool ComparePrivilegeSets(IEnumerable<string> set1, IEnumerable<string> set2, 
            out IEnumerable<string> onlyInSet1, out IEnumerable<string> onlyInSet2,
            out IEnumerable<string> inBothSets)
        {
            if (set1 == null) {
                set1 = new List<string>();
            }

            if (set2 == null) {
                set2 = new List<string>();
            }

            // Bit 1 marks set1 and bit 2 marks set2, so 3 means the item is in both. OR-ing makes
            // duplicates within one set harmless. Example: set1={a,b} and set2={b,c} give a=1,
            // c=2, b=3.
            Dictionary<string, short> commodityStrings = new Dictionary<string, short>();
            foreach (string item in set1) {
                if (commodityStrings.ContainsKey(item)) {
                    commodityStrings[item] |= 1;
                } else {
                    commodityStrings.Add(item, 1);
                }
            }
            
            foreach (string item in set2) {
                if (commodityStrings.ContainsKey(item)) {
                    commodityStrings[item] |= 2;
                } else {
                    commodityStrings.Add(item, 2);
                }
            }

            List<string> onlyInSet10, onlyInSet20, inBothSets0;
            onlyInSet10 = new List<string>();
            onlyInSet20 = new List<string>();
            inBothSets0 = new List<string>();
            foreach (KeyValuePair<string, short> item in commodityStrings) {
                switch (item.Value) {
                    case 1:
                        onlyInSet10.Add(item.Key);
                        break;
                    case 2:
                        onlyInSet20.Add(item.Key);
                        break;
                    case 3:
                        inBothSets0.Add(item.Key);
                        break;
                }
            }
            onlyInSet1 = onlyInSet10;
            onlyInSet2 = onlyInSet20;
            inBothSets = inBothSets0;

            // Two sets are equal when neither has anything the other lacks. Two empty or null sets
            // compare as equal. The comparison is case sensitive.
            return (onlyInSet10.Count == 0 && onlyInSet20.Count == 0);
        }

        /// <summary>
        /// Comaprses privilege sets
        /// </summary>
        /// <param name="set1">First privilege set to compare</param>
        /// <param name="set2">Second privilege set to compare</param>
        /// <param name="onlyInSet1">Output variable, contains strings that can 
        ///  be found only first privilege set</param>
        /// <param name="onlyInSet2">Output variable, contains strings that can 
        ///  be found only second privilege set</param>
        /// <returns>True if set1 equals set2, false otherwise</returns>
        public static bool ComparePrivilegeSets(IEnumerable<string> set1, IEnumerable<string> set2, 
            out IEnumerable<string> onlyInSet1, out IEnumerable<string> onlyInSet2)
        {
            IEnumerable<string> inBothSets; // unused
            return ComparePrivilegeSets(set1, set2, out onlyInSet1, out onlyInSet2, out inBothSets);
        }

        /// <summary>
        /// Comaprses privilege sets
        /// </summary>
        /// <param name="set1">First privilege set to compare</param>
        /// <param name="set2">Second privilege set to compare</param>
        /// <returns>True if set1 equals set2, false otherwise</returns>
        public static bool ComparePrivilegeSets(IEnumerable<string> set1, IEnumerable<string> set2) {
            IEnumerable<string> removedStrings, addedStrings; // unused
            return ComparePrivilegeSets(set1, set2, out removedStrings, out addedStrings);
        }

        #endregion

        #region Serialization data

        /// <summary>
        /// The field Id
        /// </summary> 
        [CmDataMember(MemberName="Id")]
        [ProtoMember(1)]
        private Guid m_Id;

        /// <summary>
        /// The field PrivilegeList
        /// </summary>
        private SortedDictionary<string, short> m_Privileges;

        /// <summary>
        /// CachedPrivilege list, for easier access
        /// </summary>
        private List<string> m_PrivilegeList;

        /// <summary>
        /// The cached comma - separated list of privileges
        /// </summary>
        private string m_CommaSeparatedList;

        /// <summary>
        /// The cached comma - separated list of privileges that differ from the defaults
        /// </summary>
        private string m_CommaSeparatedListForSerialization;

        /// <summary>
        /// The field Name
        /// </summary> 
        [CmDataMember(MemberName = "Name")]
        [ProtoMember(2)]
        private string m_Name;

        /// <summary>
        /// The description field.
        /// </summary>
        [CmDataMember(MemberName = "Description")]
        [ProtoMember(4)]
        private string m_Description;

        /// <summary>
        /// What produces mandatory or optional licenses when this role is assigned to a user.
        /// </summary>
        [CmDataMember(MemberName = "LicenseRequest")]
        [ProtoMember(5)]
        private LicenseFlagAssignments m_LicenseRequest;

        /// <summary>
        /// The ids of the logon access groups.
        /// </summary>
        [CmDataMember(MemberName = "LogonAccessGroups")]
        [ProtoMember(8)]
        private List<Guid> m_LogonAccessGroups;

        /// <summary>
        /// These are shared lazy singletons, built on first access.
        /// </summary>
        private static Role m_Empty;

        private static Role m_AllPrivileges;

        [CmDataMember(MemberName = "OrgUnit")]
        [ProtoMember(6)]
        private Guid m_OrgUnit = UserManagerConst.COMMON_ORG_UNIT_ID;

        [CmDataMember(MemberName = "IsLogonRole")]
        [DefaultValue(true)]
        [ProtoMember(7)]
        private bool m_IsLogonRole = true;

        #endregion

        #region Properties and Pronerty like methods

        /// <summary>
        /// Serialization property, cannot be used outside
        /// </summary>
        [ProtoMember(3)]
        [CmDataMember(MemberName = "PrivilegeList")]
        private string PrivilegeListForSerialization
        {
            get {
                // A null value means the cache is stale. Every mutator resets this to null.
                if (m_CommaSeparatedListForSerialization == null) {
                    StringBuilder result = new StringBuilder();
                    bool addComma = false;

                    Dictionary<string, short> privilegeSetDefaults = new Dictionary<string, short>();
                    foreach (string privilege in Core.Privileges.AllPrivilegesEnabledByDefault) {
                        privilegeSetDefaults[privilege] = 1;
                    }

                    // Only names in AllPrivileges are considered here, so an enabled privilege
                    // that is not in that catalogue is dropped when the role is serialized.
                    foreach (string privilege in Core.Privileges.AllPrivileges) {
                        bool privilegeHas = HasPrivilege(privilege);
                        bool privilegeHasTo = privilegeSetDefaults.ContainsKey(privilege);
                        if (privilegeHas != privilegeHasTo) {
                            if (addComma) {
                                result.Append(',');
                            }
                            result.Append(privilege);
                            addComma = true;
                        }
                    }

                    // The empty string is cached as a valid result, so a role that matches the
                    // defaults exactly is computed once and then served from the cache.
                    m_CommaSeparatedListForSerialization = result.ToString();
                }
                return m_CommaSeparatedListForSerialization;
            }
            set { 
                if(string.IsNullOrEmpty(value)){
                    // An empty or null wire value means "no differences from the defaults", so the
                    // role gets exactly the default-enabled privileges, not an empty set.
                    AssignWithRespectToDefaultValues(null);
                } else {
                    AssignWithRespectToDefaultValues(value.Split(','));
                }
            }
        }

        /// <summary>
        /// Gets a comma separated list of privileges enabled in this role
        /// </summary>
        public string CommaSeparatedPrivilegeList
        {
            get {
                if (m_CommaSeparatedList == null) {
                    // A role with no privileges yields an empty string, not null.
                    if (m_Privileges == null) {
                        m_CommaSeparatedList = string.Empty;
                    } else {
                        StringBuilder result = new StringBuilder();
                        bool addComma = false;
                        foreach (KeyValuePair<string, short> privilege in m_Privileges) {
                            if (addComma) {
                                result.Append(',');
                            }
                            result.Append(privilege.Key);
                            addComma = true;
                        }
                        m_CommaSeparatedList = result.ToString();
                    }
                }
                return m_CommaSeparatedList;
            }
            private set { 
                // Assign is also used for null or empty input, so the role ends with no
                // privileges.
                if(string.IsNullOrEmpty(value)){
                    Assign(null);
                } else {
                    Assign(value.Split(','));
                }
            }
        }

        /// <summary>
        /// Gets or sets the Name
        /// </summary>
        public string Name
        {
            get { return m_Name; }
            set { m_Name = value; }
        }

        /// <summary>
        /// Lists privileges enabled in this role
        /// </summary>
        public IEnumerable<string> Privileges
        {
            get { 
                // The cached list is handed out directly, and the next mutation replaces it rather
                // than changing it.
                if(m_PrivilegeList == null){
                    List<string> privilegeList = new List<string>();
                    if (m_Privileges != null) {
                        foreach (KeyValuePair<string, short> keyValuePair in m_Privileges) {
                            privilegeList.Add(keyValuePair.Key);
                        }
                    }
                    m_PrivilegeList = privilegeList;
                }
                return m_PrivilegeList; 
            }
            set { 
                m_CommaSeparatedList = null;
                m_CommaSeparatedListForSerialization = null;
                m_Privileges = null;
                m_PrivilegeList = null;
                Assign(value); 
            }
        }

        /// <summary>
        /// The number of role privileges
        /// </summary>
        public int PrivilegeCount
        {
            get
            {
                if (m_Privileges == null)
                    return 0;
                else
                    return m_Privileges.Count;
            }
        }

        /// <summary>
        /// Gets or sets the Id
        /// </summary>
        public Guid Id
        {
            get { return m_Id; }
            set { m_Id = value; }
        }

        /// <summary>
        /// Accesses the description setting.
        /// </summary>
        public string Description
        {
            get
            {
                if (m_Description == null)
                {
                    m_Description = string.Empty;
                }
                return m_Description;
            }
            set
            {
                m_Description = value;
            }
        }

        /// <summary>
        /// What produces mandatory or optional licenses when this user becomes a member of this role.
        /// </summary>
        public LicenseFlagAssignments LicenseRequest
        {
            get
            {
                if (m_LicenseRequest == null) {
                    // A role with no stored request defaults to a request for one DataClient
                    // license. Reading this property also stores that default.
                    m_LicenseRequest = new LicenseFlagAssignments(new[] { "DataClient" });
                }
                return m_LicenseRequest;
            }
            set
            {
                m_LicenseRequest = value;
            }
        }

        /// <summary>
        /// Gets or sets the id of the organizational unit this role belongs to.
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
        /// Gets or sets the logon role setting.
        /// </summary>
        public bool IsLogonRole
        {
            get { return m_IsLogonRole; }
            set { m_IsLogonRole = value; }
        }
     
        /// <summary>
        /// Gets or sets the assign access groups at logon setting.
        /// </summary>
        [ProtoMember(9, IsRequired=true)]
        public bool AssignAccessGroupsOnLogon
        {
            get
            {
                // This is derived state: it is true only for a logon role with a non-null group
                // list, even an empty one. Its protobuf setter turns the flag back into a null or
                // empty list.
                return m_IsLogonRole && (m_LogonAccessGroups != null);
            }
            private set
            {
                // Setting the flag to true keeps any existing groups. Setting it to false discards
                // them.
                if(value){
                    if(m_LogonAccessGroups == null){
                        m_LogonAccessGroups = new List<Guid>();
                    }
                } else {
                    m_LogonAccessGroups = null;
                }
            }
        }

        /// <summary>
        /// Gets or sets the LogonAccessGroups
        /// </summary>
        public IEnumerable<Guid> LogonAccessGroups
        {
            get
            {
                return m_LogonAccessGroups;
            }
            set
            {
                if(value == null){
                    m_LogonAccessGroups = null;
                } else {
                    // The value is copied so that later changes to the caller's collection do not
                    // affect the role.
                    m_LogonAccessGroups = new List<Guid>(value);
                }
            }
        }

        /// <summary>
        /// Determines whether the role has the specified name, ignoring case.
        /// </summary>
        /// <param name="name">The name to compare with</param>
        /// <returns>true, if it is the same, false otherwise</returns>
        public bool HasName(string name)
        {
            return string.Equals(m_Name, name, StringComparison.InvariantCultureIgnoreCase);
        }
        
        /// <summary>
        /// Checks whether the role has the right with the specified ID.
        /// </summary>
        /// <param name="privilegeId"></param>
        /// <returns>true if the role has the right</returns>
        public bool HasPrivilege(string privilegeId)
        {
            if (m_Privileges == null)
                return false;
            else
                return m_Privileges.ContainsKey(privilegeId);
        }

        /// <inheritdoc/>
        public override string ToString()
        {
            return Name;
        }
        
        public void SetPrivilege(string privilegeId, bool set)
        {
            // If nothing would change, it returns early, so the caches stay valid and Add never
            // meets a duplicate key.
            if (HasPrivilege(privilegeId) == set)
            {
                return;
            }

            if (set)
            {
                if (m_Privileges == null)
                {
                    m_Privileges = new SortedDictionary<string, short>();
                }
                m_Privileges.Add(privilegeId, 1);
            } else
            {
                if (m_Privileges != null)
                {
                    m_Privileges.Remove(privilegeId);
                }
            }

            // All derived views are invalidated after a change, so the next read rebuilds them
            // from m_Privileges.
            m_PrivilegeList = null;
            m_CommaSeparatedList = null;
            m_CommaSeparatedListForSerialization = null;
        }
        
        /// <summary>
        /// Determines whether the specified access group is a logon access group.
        /// </summary>
        /// <param name="accessGroupId">The id of the access group.</param>
        /// <returns><c>true</c> if the specified access group is a logon access group; otherwise, <c>false</c>.</returns>
        public bool HasLogonAccessGroup(Guid accessGroupId)
        {
            if(m_LogonAccessGroups != null){
                foreach (Guid item in m_LogonAccessGroups) {
                    if(accessGroupId == item){
                        return true;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Removes a logon access group.
        /// </summary>
        /// <param name="accessGroupId">The id of the access group.</param>
        public bool RemoveLogonAccessGroup(Guid accessGroupId)
        {
            if(m_LogonAccessGroups != null){
                return m_LogonAccessGroups.Remove(accessGroupId);
            } else {
                return false;
            }
        }
        
        #endregion

        #region Object overrides

        /// <summary>
        /// To override object.GetHashCode
        /// </summary>
        /// <returns> 
        /// A hash code for the current Object.
        /// </returns>
        public override int GetHashCode() {
            // Just returns the hash code of the Guid
            return m_Id.GetHashCode();
        }

        /// <summary>
        /// A class which implements IComparer<Role>
        /// </summary>
        public class NameComparer : IComparer<Role>
        {
            #region IComparer<Role> Members

            /// <summary>
            /// Implementation for IComparer<Role>
            /// </summary>
            /// <param name="x">First Role to compare</param>
            /// <param name="y">Second Role to compare</param>
            /// <returns>Negative, if x is less than y</returns>
            int IComparer<Role>.Compare(Role x, Role y)
            {
                // Null values sort before any role. Names are compared without case, using the
                // invariant culture.
                if (x == null && y == null)
                    return 0;
                else if (x == null)
                    return -1;
                else if (y == null)
                    return 1;
                else
                    return String.Compare(x.Name, y.Name, true, System.Globalization.CultureInfo.InvariantCulture);
            }

            #endregion
        }

        /// <summary>
        /// Determines if there is any privulege different between this role and another
        /// </summary>
        /// <param name="other">The other role to compare with</param>
        public bool HasSamePrivileges(Role other) {
            if (other == null) {
                throw new ArgumentNullException("other");
            }

            // Comparing counts first lets the one-way subset check below prove that the two sets
            // are equal.
            if (PrivilegeCount != other.PrivilegeCount) {
                return false;
            }

            if (PrivilegeCount > 0) {
                foreach (string privilege in m_Privileges.Keys) {
                    if (!other.HasPrivilege(privilege)) {
                        return false;
                    }
                }
            }

            return true;
        }

        /// <summary>
        /// Determines if there is any difference in the logon role settings between this role and another
        /// </summary>
        /// <param name="other">The other role to compare with</param>
        public bool HasSameLogonAccessGroups(Role other) {
            // When other is null this throws NullReferenceException, not ArgumentNullException.
            if(AssignAccessGroupsOnLogon != other.AssignAccessGroupsOnLogon){
                return false;
            }

            // The lists are compared as sets: order and duplicates are ignored. The flag check
            // above guarantees that both lists are non-null here.
            if(AssignAccessGroupsOnLogon){
                Dictionary<Guid, short> logonAccessGroupsDictionary = new Dictionary<Guid,short>();
                foreach (Guid item in m_LogonAccessGroups) {
                    logonAccessGroupsDictionary[item] = 1;
                }

                Dictionary<Guid, short> otherLogonAccessGroupsDictionary = new Dictionary<Guid, short>();
                foreach (Guid item in other.m_LogonAccessGroups) {
                    if(!logonAccessGroupsDictionary.ContainsKey(item)){
                        return false;
                    }
                    otherLogonAccessGroupsDictionary[item] = 1;
                }

                if(logonAccessGroupsDictionary.Count != otherLogonAccessGroupsDictionary.Count){
                    return false;
                }
            }

            return true;
        }

        public override bool Equals(object obj)
        {
            // All persisted fields are compared, while GetHashCode uses only Id. Roles that are
            // equal always share an Id, so they hash alike.
            Role other = obj as Role;
            if (other == null) {
                return false;
            }

            if (m_Id != other.m_Id) {
                return false;
            }

            if (m_Name != other.m_Name) {
                return false;
            }

            // Null and empty descriptions count as different here, even though the Description
            // getter turns null into an empty string.
            if (m_Description != other.m_Description) {
                return false;
            }

            if (m_OrgUnit != other.m_OrgUnit) {
                return false;
            }

            if (m_IsLogonRole != other.m_IsLogonRole) {
                return false;
            }

            if (!HasSameLogonAccessGroups(other)) {
                return false;
            }

            if (!HasSamePrivileges(other)) {
                return false;
            }

            // Reading LicenseRequest on both sides puts the default DataClient request on a role
            // that had none, and changes it.
            if (!LicenseRequest.Equals(other.LicenseRequest)) {
                return false;
            }

            return true;
        }

        #endregion

    }
}
