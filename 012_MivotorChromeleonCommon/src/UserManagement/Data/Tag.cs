using System;
using ProtoBuf;
using Mivotor.Common.Serialization;
using Mivotor.Chromeleon.Common.UserManagement.Core;

namespace Mivotor.Chromeleon.Common.UserManagement.Data
{
    /// <summary>
    /// Represents a tag of a security identity. The tag can't be empty and has an optional comment.
    /// </summary>
    [ProtoContract(SkipConstructor = true, UseProtoMembersOnly = true)]
    [Mivotor.Common.Serialization.CmDataContractAttribute()]
    public class Tag : IComparable<Tag>, ICmFormattedSerializable
    {
        #region Serializable members

        /// <summary>
        /// Both the protobuf field number and the member name are part of the stored format, so
        /// renaming the field or renumbering it breaks reading existing data.
        /// </summary>
        [Mivotor.Common.Serialization.CmDataMemberAttribute(MemberName = "Name")]
        [ProtoBuf.ProtoMember(1)]
        private string m_Name;

        [ProtoMember(2)]
        [Mivotor.Common.Serialization.CmDataMemberAttribute(MemberName = "Comment")]
        private string m_Comment;

        #endregion

        #region Constructor

        /// <summary>
        /// Construct a tag from its name and and optional comment.
        /// </summary>
        /// <param name="name">A new tag for a security identity. The tag can't be empty.</param>
        /// <param name="comment">A comment that better explains the tag.</param>
        public Tag(string name, string comment)
        {
            // Validate before assigning so a rejected name leaves no partially built tag; null and
            // empty names both throw InvalidTagNameException.
            CheckValidTagName(name);

            m_Name = name;
            m_Comment = comment;
        }

        /// <summary>
        /// Constructor for a tag object which is a copy of another tag.
        /// </summary>
        /// <param name="tagToCopy">The object to copy. Must not be null.</param>
        public Tag(Tag tagToCopy)
        {
            if (tagToCopy == null)
            {
                throw new ArgumentNullException("tagToCopy");
            }

            // Goes through the Name setter, so the copied name is validated again; a tag built by
            // protobuf with SkipConstructor and an empty name makes this copy throw.
            Name = tagToCopy.Name;
            Comment = tagToCopy.Comment;
        }

        #endregion

        #region Public properties

        /// <summary>
        /// Gets or sets the tag name.
        /// </summary>
        public string Name
        {
            get { return m_Name; }

            set
            {
                CheckValidTagName(value);
                m_Name = value;
            }
        }

        /// <summary>
        /// Gets or sets the comments.
        /// </summary>
        public string Comment
        {
            get { return m_Comment; }
            set { m_Comment = value; }
        }

        #endregion

        #region Public static methods

        /// <summary>
        /// Only null and empty are rejected; a name of white space alone is accepted.
        /// </summary>
        public static bool IsValidTagName(string name)
        {
            return !string.IsNullOrEmpty(name);
        }

        public static void CheckValidTagName(string name)
        {
            if (!IsValidTagName(name))
            {
                throw new InvalidTagNameException(name);
            }
        }

        #endregion

        #region Override Object

        /// <summary>
        /// Shows only the name; two tags that differ only in their comment print the same.
        /// </summary>
        public override string ToString()
        {
            return m_Name;
        }

        /// <summary>
        /// Combines name and comment to match Equals; a null member counts as 0, so a tag with both
        /// null hashes to 0.
        /// </summary>
        public override int GetHashCode()
        {
            int nameHash = (m_Name == null) ? 0 : m_Name.GetHashCode();
            int commentHash = (m_Comment == null) ? 0 : m_Comment.GetHashCode();
            return (nameHash ^ commentHash);
        }

        #endregion

        #region IComparable<Tag> Members

        /// <summary>
        /// Compares the tag with another one. The comparision is based only on the tag name.
        /// </summary>
        /// <param name="tag">The object to compare with.</param>
        /// <returns>
        /// A signed number indicating the relative values of this instance and the value parameter.
        /// Less than zero if this instance is less than the object, zero if this instance is equal to the object,
        /// and greater than zero if this instance is greater than the object.
        /// </returns>
        public int CompareTo(Tag tag)
        {
            // Orders by name alone, ordinal and case-sensitive, while Equals also compares the
            // comment, so CompareTo can return 0 for tags that are not equal. A null argument
            // throws NullReferenceException.
            return String.Compare(m_Name, tag.Name, StringComparison.Ordinal);
        }

        #endregion

        #region Equality

        public override bool Equals(Object obj)
        {
            Tag otherTag = obj as Tag;

            if (otherTag == null)
            {
                return false;
            }

            // Both name and comment must match; the string operator treats a null comment and an
            // empty comment as different.
            return ((m_Name == otherTag.m_Name) && (m_Comment == otherTag.m_Comment));
        }

        #endregion

        #region ICmFormattedSerializable Members

        /// <summary>
        /// Writes the tag to the given serialization target.
        /// </summary>
        /// <param name="target">The serialization target.</param>
        public void WriteTo(ICmFormattedSerializationTarget target)
        {
            const string MemberName = "TagName";
            const string MemberNameComment = "TagComment";

            // Null members are written as empty strings, so after formatted serialization a null
            // comment and an empty comment look the same.
            target.WriteProperty(MemberName, m_Name ?? string.Empty);
            target.WriteProperty(MemberNameComment, m_Comment ?? string.Empty);
        }
        #endregion
    }
}
