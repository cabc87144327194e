namespace Mivotor.Chromeleon.Common.UserManagement.Commands
{
    using System;
    using System.Collections.Generic;
    using Mivotor.Chromeleon.Common.UserManagement.Data;
    using ProtoBuf;

    /// <summary>
    /// Serialized through protobuf only; the tag dictionary is the only member on the wire.
    /// </summary>
    [ProtoContract(UseProtoMembersOnly = true, SkipConstructor = true)]
    public class ManageTagsResult : CmUserResultBase
    {

        /// <summary>
        /// Tags
        /// </summary>
        [ProtoMember(1, OverwriteList = true)]
        private Dictionary<TagCategoryId, Tags> m_Tags;

        #region ● constructor
        public ManageTagsResult()
        { }

        #endregion

        #region ● public
        /// <summary>
        /// Get all tags
        /// </summary>
        public IDictionary<TagCategoryId, Tags> Tags
        {
            // Read-only property; the dictionary is created on first access and changed through
            // AddTags.
            get
            {
                if (m_Tags == null)
                {
                    m_Tags = new Dictionary<TagCategoryId, Tags>();
                }
                return m_Tags;
            }
        }

        /// <summary>
        /// Convenience method to quickly access all eWorkflow tags across all available org units.
        /// </summary>
        public IEnumerable<Tag> EWorkflowTagsAllOrgUnits
        {
            // Gathers the "eWorkflow" category of every org unit, matching the name used by
            // AddWantEWorkflowTags.
            get { return GetTagsAllOrgUnits("eWorkflow"); }
        }

        /// <summary>
        /// Gets a list of tags for a given category. The guid of the category refers to the org unit.
        /// </summary>
        /// <param name="category">The category of the tags.</param>
        /// <returns>List of existing tags.</returns>
        /// <exception cref="ArgumentNullException">Only a valid <see cref="TagCategoryId"/> is allowed.</exception>
        public IEnumerable<Tag> GetTagsOfCategory(TagCategoryId category)
        {
            if (category == null)
            {
                throw new ArgumentNullException("category");
            }

            // A missing category yields an empty sequence rather than null or an exception.
            Tags tags = null;
            if (m_Tags != null)
            {
                m_Tags.TryGetValue(category, out tags);
            }

            if (tags == null)
            {
                tags = new Tags();
            }

            return tags.AllTags;
        }
        #endregion

        #region ● public

        /// <summary>
        /// Gets all tags of a given category which have the same name across all org units.
        /// The guid of the category does not refer to an org unit like it does for <see cref="GetTagsOfCategory"/>
        /// </summary>
        public IEnumerable<Tag> GetTagsAllOrgUnits(string categoryName)
        {
            // Matches on the category name alone and ignores the org unit guid in the key.
            // Example: keys (A,"eWorkflow") and (B,"eWorkflow") with 2 and 3 tags return 5.
            var result = new List<Tag>();

            // A null name or an empty result returns an empty list and does not throw.
            if (categoryName == null || m_Tags == null)
            {
                return result;
            }

            foreach (var kvp in m_Tags)
            {
                var id = kvp.Key;
                if (id.TagCategoryName != categoryName)
                {
                    continue;
                }
                var tags = kvp.Value;
                result.AddRange(tags.AllTags);            
            }


            return result;
        }

        public void AddTags(TagCategoryId category, Tags tags)
        {
            if (category == null)
            {
                throw new ArgumentNullException("category");
            }

            // A null tag set is ignored, unlike a null category, which throws.
            if (tags == null)
            {
                return;
            }

            AddTags(category, tags.AllTags);
        }

        public void AddTags(TagCategoryId category, Tag tag)
        {
            if (category == null)
            {
                throw new ArgumentNullException("category");
            }

            // A null tag is ignored silently, unlike a null category.
            if (tag == null)
            {
                return;
            }

            if (m_Tags == null)
            {
                m_Tags = new Dictionary<TagCategoryId, Tags>();
            }


            Tags tags;
            // if the tag category already exists, then it is given back as out parameter.
            // Otherwise it will be created and added before populating it with the given tag.
            m_Tags.TryGetValue(category, out tags);

            if (tags == null)
            {
                tags = new Tags();
                // Assigning through the indexer puts the new container into the dictionary before
                // the tag is added.
                m_Tags[category] = tags;
            }

            tags.Add(tag);

        }

        /// <summary>
        /// Shared by the other overloads; appends to an existing category instead of replacing it.
        /// </summary>
        public void AddTags(TagCategoryId category, IEnumerable<Tag> tags)
        {
            if (category == null)
            {
                throw new ArgumentNullException("category");
            }

            if (tags == null)
            {
                return;
            }

            if (m_Tags == null)
            {
                m_Tags = new Dictionary<TagCategoryId, Tags>();
            }

            // if the tag category already exists, then it is given back as out parameter.
            // Otherwise it will be created and added before populating it with the given tags.
            Tags existingTags;
            m_Tags.TryGetValue(category, out existingTags);

            if (existingTags == null)
            {
                existingTags = new Tags();
                m_Tags[category] = existingTags;
            }

            existingTags.Add(tags);
        }

        #endregion
    }
}
