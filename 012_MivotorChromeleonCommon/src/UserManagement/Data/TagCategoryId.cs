using System;
using ProtoBuf;

namespace Mivotor.Chromeleon.Common.UserManagement.Data
{
    /// <summary>
    /// Object containing all information to identify a tag category. A tag category consist
    /// of a unique name and an organizational unit.
    /// </summary>
    [ProtoContract( SkipConstructor = true, UseProtoMembersOnly =  true)]
    public class TagCategoryId
    {
        /// <summary>
        /// Shared well-known category name; changing the text breaks matching of categories stored
        /// under the old name.
        /// </summary>
        public const string TAG_CATEGORY_EWORKFLOW = "eWorkflow";

        /// <summary>
        /// The organizational unit ID of the tag category.
        /// </summary>
        [ProtoMember(1)]
        private Guid m_OrgUnitId;

        /// <summary>
        /// The name of the tag category.
        /// </summary>
        [ProtoMember(2)]
        private string m_TagCategoryName;

        /// <summary>
        /// Constructor for the protobuf serialization.
        /// </summary>
        private TagCategoryId()
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="TagCategoryId"/> class.
        /// </summary>
        /// <param name="orgUnitId">The guid of the organizational unit.</param>
        /// <param name="tagCategoryName">The name of the tag category.</param>
        public TagCategoryId(Guid orgUnitId, string tagCategoryName)
        {
            // Neither argument is checked; an empty Guid or a null name is kept as given.
            m_OrgUnitId = orgUnitId;
            m_TagCategoryName = tagCategoryName;
        }

        /// <summary>
        /// Gets the guid of the organizational unit.
        /// </summary>
        public Guid OrgUnitId
        {
            get { return m_OrgUnitId; }
        }

        /// <summary>
        /// Gets the name of the tag category.
        /// </summary>
        public string TagCategoryName
        {
            get { return m_TagCategoryName; }
        }

        /// <summary>
        /// Returns the id of the tag as string.
        /// </summary>
        /// <returns>String containing the tag name and the organizational unit id.</returns>
        public override string ToString()
        {
            // A null category name prints as an empty string, so this never throws.
            return "TagID: " + (m_TagCategoryName ?? string.Empty) +
                   ", OrgUnit: " + m_OrgUnitId.ToString();
        }

        /// <summary>
        /// Returns the hash of the tag category name and the organizational unit id.
        /// </summary>
        /// <returns>Hash code of tag category name and organizational unit id.</returns>
        public override int GetHashCode()
        {
            // XOR of both parts; a null name adds 0, so the hash is then just the Guid hash.
            var idHash = m_OrgUnitId.GetHashCode();
            int nameHash = (m_TagCategoryName == null) ? 0 : m_TagCategoryName.GetHashCode();
            return (idHash ^ nameHash);
        }

        /// <summary>
        /// Checks whether the two tag category ids are the same.
        /// </summary>
        /// <param name="obj">Object to compare.</param>
        /// <returns>True if both are pointing to the same tag category.</returns>
        public override bool Equals(Object obj)
        {
            TagCategoryId otherTagId = obj as TagCategoryId;

            if (otherTagId == null)
            {
                return false;
            }

            // Both parts must match; the name comparison is ordinal and case-sensitive.
            return ((otherTagId.m_OrgUnitId == m_OrgUnitId) && (otherTagId.m_TagCategoryName == m_TagCategoryName));
        }
    }
}
