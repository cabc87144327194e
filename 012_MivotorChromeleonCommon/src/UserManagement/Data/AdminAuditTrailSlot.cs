/*
 * Identifies one audit trail slot as a pair of a category name and an organizational unit Guid,
 * and serializes it through protobuf fields 1 and 2 and through the CmDataContract attributes. The
 * category must pass IsValidCategoryName, and both the public constructor and the Category getter
 * enforce this through CheckValidCategoryName, which throws ArgumentException. The protobuf
 * contract skips constructors, so a deserialized slot is only checked when Category is read.
 * Equality compares category names case-insensitively with the invariant culture.
 */
using System;
using System.Collections.Generic;
using Mivotor.Chromeleon.Common.UserManagement.Data;
using ProtoBuf;
using Mivotor.Common.Serialization;


namespace Mivotor.Chromeleon.Common.UserManagement.Data
{

    [ProtoContract(UseProtoMembersOnly = true, SkipConstructor = true)]
    [CmDataContract]
    public class AdminAuditTrailSlot
    {

		/// <summary>
		/// Every constant here consists only of letters and spaces, so each passes
		/// IsValidCategoryName; a new category must keep to letters, digits, underscore and space
		/// or the constructor throws.
		/// </summary>
		public const string CATEGORY_ORG_UNIT              = @"Organizational Unit";
        public const string CATEGORY_USER_MANAGER          = @"User Manager";
        public const string CATEGORY_LOGON                 = @"Logon";
        public const string CATEGORY_GLOBAL_POLICIES       = @"Global Policies";
        public const string CATEGORY_EWORKFLOW_TAGS        = @"eWorkflow Tags";
        public const string CATEGORY_INSTRUMENT_CONFIGURATION = @"Instrument Configuration Manager";
        public const string CATEGORY_DISCOVERY_MANAGER     = @"Discovery Manager";
        public const string CATEGORY_DATAVAULT_MANAGEMENT  = @"Data Vault Management";
        public const string CATEGORY_STATION               = @"Station";


		#region construction

        /// <summary>
        /// Leaves m_Category null, so reading Category on such an instance throws ArgumentException
        /// unless the field is populated afterwards.
        /// </summary>
        private AdminAuditTrailSlot()
        {
            // nothing
        }

        /// <summary>
        /// Constructs an AdminAuditTrailSlot.
        /// </summary>
        /// <exception cref="ArgumentException">categoryName must be valid.</exception>
        public AdminAuditTrailSlot(string categoryName, Guid orgUnitId)
		{
			// Validation comes before assignment, so an invalid name is never stored; a null or
			// empty name throws as well.
			CheckValidCategoryName(categoryName);
			m_Category  = categoryName;
			m_OrgUnitId = orgUnitId;
		}
		#endregion construction

		#region public properties

		/// <summary>
		/// Never returns null.
		/// </summary>
		public string Category
		{
            get
            {
                // Checked again on every read because protobuf deserialization skips constructors
                // and may deliver any string, including null; this check is what backs the promise
                // that null is never returned.
                CheckValidCategoryName(m_Category);
                return m_Category;
            }
		}

		public Guid OrgUnitId
		{
            get { return m_OrgUnitId; }
		}
		#endregion public properties


        /// <summary>
        ///     Returns True if name contains only invariant letters and digits, 
        ///     as well as underscore and space.
        ///
        ///     Checking allowed characters is important for the structured file format.
        /// </summary>
		/// <remarks>
		/// Any name used for CategoryNames must pass this check.
		/// </remarks>
        public static bool IsValidCategoryName(String name)
        {
            // Null and empty names are both invalid.
            if (String.IsNullOrEmpty(name))
                return false;
            foreach (char c in name)
            {
                // Only the plain ASCII ranges are accepted: "Data Vault_2" passes, while
                // "Data-Vault" fails at the hyphen, and accented letters fail too because the
                // comparisons use raw char code units.
                if (
                    c >= 'A' && c <= 'Z'
                    || c >= 'a' && c <= 'z'
                    || c >= '0' && c <= '9'
                    || c == ' '
                    || c == '_'
                    )
                    continue;
                return false;
            }
            return true;
        }


        /// <summary>
        /// Checks whether the name is valid. Throws an exception if it doesn't.
        /// </summary>
		/// <exception cref="ArgumentException">name is s not a valid name</exception>
        static void CheckValidCategoryName(String categoryName)
        {
            if (IsValidCategoryName(categoryName))
            {
                return;
            }
            // The message shows null as (null) and other names in quotes, so an empty name appears
            // as "" and can be told apart from a missing one.
            if (categoryName == null)
                categoryName = "(null)";
            else
                categoryName = "\"" + categoryName + "\"";
            String msg =
                "Invalid audit trail category name " + categoryName + ": Allowed: Letter, digit, underscore, space.";
            throw new ArgumentException(msg);
        }


        /// <summary>
        /// Each call builds a new array, so a caller that casts and modifies the result affects
        /// only its own copy.
        /// </summary>
        public static IEnumerable<String> GetAllKnownCategories()
		{
            return new[]
            {
                AdminAuditTrailSlot.CATEGORY_ORG_UNIT,
                AdminAuditTrailSlot.CATEGORY_GLOBAL_POLICIES,
                AdminAuditTrailSlot.CATEGORY_USER_MANAGER,
                AdminAuditTrailSlot.CATEGORY_LOGON,
                AdminAuditTrailSlot.CATEGORY_EWORKFLOW_TAGS,
                AdminAuditTrailSlot.CATEGORY_INSTRUMENT_CONFIGURATION,
                AdminAuditTrailSlot.CATEGORY_DISCOVERY_MANAGER,
                AdminAuditTrailSlot.CATEGORY_DATAVAULT_MANAGEMENT,
                AdminAuditTrailSlot.CATEGORY_STATION,
            };
		}


        /// <summary>
        /// Categories that an organizational unit may provide.
        /// </summary>
        public static IEnumerable<String> GetAllKnownOrgUnitCategories()
        {
            // Same list as GetAllKnownCategories except for CATEGORY_DISCOVERY_MANAGER, which is
            // the one known category not offered per organizational unit.
            return new[]
            {
                AdminAuditTrailSlot.CATEGORY_ORG_UNIT,
                AdminAuditTrailSlot.CATEGORY_GLOBAL_POLICIES,
                AdminAuditTrailSlot.CATEGORY_USER_MANAGER,
                AdminAuditTrailSlot.CATEGORY_LOGON,
                AdminAuditTrailSlot.CATEGORY_EWORKFLOW_TAGS,
                AdminAuditTrailSlot.CATEGORY_INSTRUMENT_CONFIGURATION,
                AdminAuditTrailSlot.CATEGORY_DATAVAULT_MANAGEMENT,
                AdminAuditTrailSlot.CATEGORY_STATION,
            };
        }


      #region object methods

        public override string ToString()
        {
            // Produces category@guid, for example Logon@ followed by the Guid in its default
            // format; a null category prints as (null).
            return (m_Category ?? @"(null)") + @"@" + m_OrgUnitId.ToString();
        }


        public override int GetHashCode()
        {
            // A null category contributes 0 to the XOR.
            var hc1 = m_Category == null ? 0 : m_Category.GetHashCode();
            var hc2 = m_OrgUnitId.GetHashCode();
            return hc1 ^ hc2;
        }


        public override bool Equals(object obj)
        {
            var other = obj as AdminAuditTrailSlot;
            if (other == null)
                return false;
            // The Guid comparison runs first and rejects slots of different org units without
            // comparing strings.
            if (m_OrgUnitId != other.m_OrgUnitId)
                return false;
			// Case-insensitive with the invariant culture, so "logon" matches CATEGORY_LOGON; two
			// null categories compare as 0 and therefore count as equal.
			var cmp = String.Compare(m_Category, other.m_Category, ignoreCase: true, culture: System.Globalization.CultureInfo.InvariantCulture);
			return 0 == cmp;
        }

      #endregion object methods


        /// <summary>
        /// Protobuf field numbers 1 and 2 identify these members on the wire; renumbering them
        /// would stop already serialized slots from being read back.
        /// </summary>
        [ProtoMember(1)]
        [CmDataMember(MemberName = "Category")]
        private string m_Category;

        [ProtoMember(2)]
        [CmDataMember(MemberName = "OrgUnitId")]
        private Guid m_OrgUnitId;

    }
}//ns
