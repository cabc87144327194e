/*
 * Keeps Tag objects grouped by TagCategoryId, one Tags collection per category. FindTagsOf and
 * FindTag never create groups and return null when something is absent. GetTagsOf and the Add
 * methods create an empty group on demand through the lazy Tags property. DeleteTags removes tags
 * by name and hands back the removed objects.
 */
namespace Mivotor.Chromeleon.AdminServices.UserManagement.Common
{
    using System.Collections.Generic;
    using Mivotor.Chromeleon.Common.UserManagement.Data;

    class TagContainer
    {
        Dictionary<TagCategoryId, Tags> m_Tags;
        /// <summary>
        /// Allocates the dictionary on first access, so derived classes and TagCategories never see
        /// null.
        /// </summary>
        protected Dictionary<TagCategoryId, Tags> Tags
        {
            get
            {
                if (m_Tags == null) m_Tags = new Dictionary<TagCategoryId, Tags>();
                return m_Tags;
            }
        }

        public IEnumerable<TagCategoryId> TagCategories => Tags.Keys;

        //--------------------------------------------------------------------
        //  Lookups
        //--------------------------------------------------------------------

        public Tags FindTagsOf(TagCategoryId category)
        {
            // Read-only lookups avoid allocating the dictionary.
            if (m_Tags == null) return null;

            Tags tags;
            m_Tags.TryGetValue(category, out tags);
            return tags;
        }

        /// <summary>
        /// Returns null when either the category or the name is missing.
        /// </summary>
        public Tag FindTag(TagCategoryId category, string tagName)
        {
            var tags = FindTagsOf(category);
            if (tags == null) return null;

            return tags.Find(tagName);
        }

        //--------------------------------------------------------------------
        //  Managing the collection
        //--------------------------------------------------------------------

        public Tags GetTagsOf(TagCategoryId category)
        {
            Tags tags;
            this.Tags.TryGetValue(category, out tags);

            if (tags == null)
            {
                tags = new Tags();
                this.Tags[category] = tags;
            }

            return tags;
        }

        public void Clear()
        {
            // Replaces the dictionary rather than emptying it. Tags objects handed out earlier
            // keep their contents but are no longer reachable from here.
            m_Tags = new Dictionary<TagCategoryId, Tags>();
        }

        public void AddTag(TagCategoryId category, Tag tag)
        {
            // A null tag is ignored, and no group is created for it.
            if (tag == null) return;

            var tags = GetTagsOf(category);
            tags.Add(tag);
        }

        public void AddTags(TagCategoryId category, IEnumerable<Tag> tags)
        {
            GetTagsOf(category).Add(tags);
        }

        public void AddTags(TagCategoryId category, Tags tags)
        {
            if (tags == null) return;

            GetTagsOf(category).Add(tags);
        }

        /// <summary>
        /// Names that are not found are ignored. A null category, null names, a missing group or no
        /// matches all return null, not an empty list. For example, names {"a","x"} where only "a"
        /// exists return a list with a's Tag. A group emptied this way stays as an empty entry.
        /// </summary>
        public IEnumerable<Tag> DeleteTags(TagCategoryId category, IEnumerable<string> tagNames)
        {
            if (category == null) return null;
            if (tagNames == null) return null;
            if (m_Tags == null) return null;

            var tags = FindTagsOf(category);
            if (tags == null)
            {
                // Tried to delete tags from empty collection
                return null;
            }

            List<Tag> deletedTags = null;
            foreach (string tagName in tagNames)
            {
                var tag = tags.Find(tagName);
                if (tag != null)
                {
                    if (deletedTags == null)
                        deletedTags = new List<Tag>();
                    deletedTags.Add(tag);
                    tags.Remove(tagName);
                }
            }

            return deletedTags;
        }
    }
}
