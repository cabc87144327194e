using System;
using System.Collections.Generic;
using ProtoBuf;

namespace Mivotor.Chromeleon.Common.UserManagement.Data
{
    /// <summary>
    /// This class represents a list of tags.
    /// </summary>
    [ProtoContract(UseProtoMembersOnly = true, SkipConstructor = true, IgnoreListHandling = true)]
    public class Tags
    {
        /// <summary>
        /// member containing tags.
        /// </summary>
        private Dictionary<string, Tag> m_Tags;

        /// <summary>
        /// Construct a new, empty tags list.
        /// </summary>
        public Tags()
        {
        }

        /// <summary>
        /// Construct a new tags list and add the given tags to it.
        /// </summary>
        /// <param name="tags">The tags to add. This parameter may be null.</param>
        public Tags(IEnumerable<Tag> tags)
        {
            if (tags != null)
            {
                Add(tags);
            }
        }

        /// <summary>
        /// Protobuf sees the dictionary as a flat list of its values. OverwriteList makes the
        /// setter get one complete list rather than items appended to an existing one.
        /// </summary>
        [ProtoMember(1, OverwriteList = true)]
        private List<Tag> ProtoBufSerializationProperty
        {
            get
            {
                if (m_Tags == null)
                {
                    return null;
                }
                // A fresh copy each time, so changes made to the returned list never reach the
                // dictionary.
                return new List<Tag>( m_Tags.Values );
            }

            set
            {
                if (value == null)
                {
                    m_Tags = null;
                    return;
                }
                m_Tags = new Dictionary<string, Tag>();
                foreach( Tag tag in value )
                {
                    // Keyed by name, so duplicate names in the incoming list collapse to the last
                    // one. A null item throws NullReferenceException.
                    m_Tags[tag.Name] = tag;
                }
            }
        }

        #region Public members

        /// <summary>
        /// Get the number of tags.
        /// </summary>
        public int Count
        {
            get
            {
                if (m_Tags == null)
                {
                    return 0;
                }

                return m_Tags.Count;
            }
        }

        /// <summary>
        /// Get all tags.
        /// </summary>
        public IEnumerable<Tag> AllTags
        {
            get
            {
                if (m_Tags == null)
                {
                    // Creates the dictionary on demand so callers get an empty sequence instead of
                    // null. The returned value collection is live and changes with later Add or
                    // Remove calls.
                    m_Tags = new Dictionary<string, Tag>();
                }

                return m_Tags.Values;
            }
        }

        /// <summary>
        /// Find a tag. If a tag with the given name exists, return it. Otherwise return null.
        /// </summary>
        /// <param name="name">The name of the tag to find.</param>
        /// <returns>The tag that was found, null if not.</returns>
        public Tag Find(string name)
        {
            if (m_Tags == null)
            {
                return null;
            }

            Tag tag;
            // TryGetValue leaves tag null when there is no match. A null name throws
            // ArgumentNullException once the dictionary exists.
            m_Tags.TryGetValue(name, out tag);

            return tag;
        }

        /// <summary>
        /// Add a new tag. If a tag with the same name already exists, the existing one is overwritten.
        /// </summary>
        /// <param name="tag">The tag to add. Must not be null.</param>
        public void Add(Tag tag)
        {
            if (tag == null)
            {
                throw new ArgumentNullException("tag");
            }

            if (m_Tags == null)
            {
                m_Tags = new Dictionary<string, Tag>();
            }

            // Assigning by key replaces any tag with the same name instead of throwing as
            // Dictionary.Add would.
            m_Tags[tag.Name] = tag;
        }

        /// <summary>
        /// Add new tags. If a tag is already exists, the existing one is overwritten.
        /// </summary>
        /// <param name="tags">The tags to add. May be null, this will do nothing in that case.</param>
        public void Add(IEnumerable<Tag> tags)
        {
            if (tags == null)
            {
                return;
            }

            if (m_Tags == null)
            {
                m_Tags = new Dictionary<string, Tag>();
            }

            foreach (Tag tag in tags)
            {
                // A null element throws NullReferenceException, and tags already added by this
                // loop stay in the list.
                m_Tags[tag.Name] = tag;
            }
        }

        /// <summary>
        /// Add the tags of the given tags object. If a tag is already exists, the existing one is overwritten.
        /// </summary>
        /// <param name="tags">The tags to add. They may be null, this will do nothing in that case.</param>
        public void Add(Tags tags)
        {
            if (tags == null)
            {
                return;
            }

            // Passing this same object enumerates its own live values while writing them back.
            // Assigning to an existing key may still invalidate the enumerator on .NET Framework.
            Add(tags.AllTags);
        }

        /// <summary>
        /// Remove a tag with the given name.
        /// </summary>
        /// <param name="name">The name of the tag to remove. May not exist.</param>
        /// <returns>True if the tag was removed. False if it didn't exist.</returns>
        public bool Remove(string name)
        {
            if (m_Tags == null)
            {
                return false;
            }

            // A null name throws ArgumentNullException from the dictionary.
            return m_Tags.Remove(name);
        }

        /// <summary>
        /// Remove all tags with the given names.
        /// </summary>
        /// <param name="names">The names of the tags to remove. The tags may not exist, can't be null.</param>
        public void Remove(IEnumerable<string> names)
        {
            if (m_Tags == null)
            {
                return;
            }

            // A null names argument is only reached once the dictionary exists; an empty list
            // never enumerates it.
            foreach (string name in names)
            {
                m_Tags.Remove(name);
            }
        }

        #endregion

        #region Override Object

        /// <summary>
        /// Returns the string representation of this object.
        /// </summary>
        /// <returns>The string representation.</returns>
        public override string ToString()
        {
            if (Count < 1)
            {
                return "No Tags";
            }

            // Lists up to maxCount names in dictionary order. With 6 tags this gives Tags(6)
            // followed by four quoted names and "...".
            string text = "Tags(" + Count.ToString() + ")";

            const int maxCount = 4;
            int i = 0;
            foreach (string key in m_Tags.Keys)
            {
                text += " \"" + key + "\"";

                i++;
                if (i >= maxCount)
                {
                    break;
                }
            }

            if (Count > maxCount)
            {
                text += "...";
            }

            return text;
        }

        #endregion
    }
}
