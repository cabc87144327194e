/*
 * Builds a tag request for the module. The request names categories to read, tags to add or
 * change, and tag names to delete, each grouped by TagCategoryId, plus a string category to read
 * across all org units. Callers fill it step by step: AddWantTags and AddWantEWorkflowTags collect
 * wanted categories without duplicates, AddOrUpdateTag gathers Tag objects into one Tags per
 * category, and DeleteTag gathers names per category. Each helper creates its collection on first
 * use. ExecuteOnModule passes the finished command to the module's ManageTags.
 */
namespace Mivotor.Chromeleon.Common.UserManagement.Commands
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using Mivotor.Chromeleon.Common.UserManagement.Data;
    using Mivotor.Chromeleon.Common.UserManagement.Service;
    using Mivotor.Common.Serialization;
    using ProtoBuf;

    /// <summary>
    /// Only fields marked ProtoMember are serialized. Because the constructor is skipped on
    /// deserialization, any of the collections may arrive null.
    /// </summary>
    [ProtoContract(UseProtoMembersOnly = true, SkipConstructor = true)]
    public class ManageTagsCommand : CmUserCommandBase
    {
        #region ● attributes
        /// <summary>
        /// Tags that shall be part of the result
        /// </summary>
        [ProtoMember(1, OverwriteList = true)]
        private List<TagCategoryId> m_WantTags;

        /// <summary>
        /// Tags that shall be added or that shall be changed
        /// </summary>
        [ProtoMember(2, OverwriteList = true)]
        private Dictionary<TagCategoryId, Tags> m_AddTags;

        /// <summary>
        /// Tags that shall be removed
        /// </summary>
        [ProtoMember(3, OverwriteList = true)]
        private Dictionary<TagCategoryId, List<string>> m_DeleteTags;

        /// <summary>
        /// Serialized as protobuf field 4; only the property setter assigns it in this class, and
        /// ToString does not report it.
        /// </summary>
        [ProtoMember(4)]
        private string m_WantTagCategoryOfAllOrgUnits;
        #endregion

        #region ● constructor

        public ManageTagsCommand()
        {
        }
        #endregion

        #region ● public

        public IEnumerable<TagCategoryId> WantTags
        {
            get
            { 
                // Returns null until something has been requested, so callers must check for null
                // before enumerating.
                return m_WantTags; 
            }
            set
            { 
                // Copies the sequence so the caller's collection and this command do not share a
                // list.
                m_WantTags = value == null ? null: new List<TagCategoryId>(value);
            }
        }

        public string WantTagCategoryOfAllOrgUnits
        {
            get
            {
                return m_WantTagCategoryOfAllOrgUnits; 
            }
            set
            {
                m_WantTagCategoryOfAllOrgUnits = value;
            }
        }

        public IDictionary<TagCategoryId, Tags> AddTags
        {
            get { return m_AddTags; }
            // The copy is shallow: the Tags values stay the same objects as in the caller's
            // dictionary, so a later AddOrUpdateTag changes those shared objects.
            set { m_AddTags = value == null ? null : new Dictionary<TagCategoryId, Tags>(value); }
        }

        public IDictionary<TagCategoryId, List<string>> DeleteTags
        {
            get { return m_DeleteTags; }
            // Also a shallow copy; the name lists stay shared with the caller's dictionary.
            set { m_DeleteTags = value == null ? null : new Dictionary<TagCategoryId, List<string>>(value); }
        }

        public void AddWantTags(TagCategoryId id)
        {
            // The list is created on first use so a command that never asks for tags keeps a null
            // field.
            if (m_WantTags == null)
            {
                m_WantTags = new List<TagCategoryId>();
            }
            // List.Contains scans the list using TagCategoryId equality, so asking for the same
            // category twice adds it only once.
            if (!m_WantTags.Contains(id))
            {
                m_WantTags.Add(id);
            }
            
        }

        public void AddWantEWorkflowTags(Guid orgUnitId)
        {
            // Uses the org unit guid with the fixed category name "eWorkflow", the same name
            // ManageTagsResult uses for its cross-org-unit eWorkflow lookup.
            var id = new TagCategoryId(orgUnitId, "eWorkflow");

            AddWantTags(id);
        }

        public void AddOrUpdateTag(TagCategoryId category, Tag tag)
        {
            // Both arguments are checked before any state changes, so a rejected call leaves the
            // command untouched.
            if (category == null)
            {
                throw new ArgumentNullException("category");
            }

            if (tag == null)
            {
                throw new ArgumentNullException("tag");
            }

            if (m_AddTags == null)
            {
                m_AddTags = new Dictionary<TagCategoryId, Tags>();
            }

            Tags tags;

            // Looks up the category and creates its Tags on a miss, so each category maps to
            // exactly one Tags that collects every tag added for it.
            if (!m_AddTags.TryGetValue(category, out tags))
            {
                tags = new Tags();

                m_AddTags.Add(category, tags);
            }

            tags.Add(tag);
        }

        public void DeleteTag(TagCategoryId category, string name)
        {
            if (category == null)
            {
                throw new ArgumentNullException("category");
            }

            if (name == null)
            {
                throw new ArgumentNullException("name");
            }

            if (m_DeleteTags == null)
            {
                m_DeleteTags = new Dictionary<TagCategoryId, List<string>>();
            }

            List<string> tags;

            // Same per-category grouping as AddOrUpdateTag, here as a plain list of names.
            if (!m_DeleteTags.TryGetValue(category, out tags))
            {
                tags = new List<string>();

                m_DeleteTags.Add(category, tags);
            }

            // Names are not checked for duplicates, unlike AddWantTags.
            tags.Add(name);
        }

        public override string ToString()
        {
            string result = "Manage Tags:";

            // Counts entries for the summary. For example, 2 wanted categories and AddTags groups
            // of 3 and 1 tags with no deletes give "Manage Tags: Want(2) Add(4)". Sections with a
            // count of zero are left out.
            var amountOfWant = m_WantTags == null ? 0 : m_WantTags.Count;
            var amountOfAddTags = 0;
            if (m_AddTags != null)
            { 
                foreach (var tag in m_AddTags.Values)
                {
                    amountOfAddTags += tag.Count;
                }
            }
            var amountDeleteTags = 0;
            if (m_DeleteTags != null)
            {
                foreach (var tag in m_DeleteTags.Values)
                {
                    amountDeleteTags += tag.Count;
                }
            }
           
            if (amountOfWant > 0)
            {
                result += " Want("+ amountOfWant +")";
            }

            if (amountOfAddTags > 0)
            {
                result += " Add(" + amountOfAddTags + ")";
            }

            if (amountDeleteTags > 0)
            {
                result += " Delete(" + amountDeleteTags + ")";
            }

            return result;
        }
        #endregion

        /// <summary>
        /// A null module is rejected before dispatch rather than failing inside the call.
        /// </summary>
        public override CmUserResultBase ExecuteOnModule(ICmUserModule module)
        {
            if (module == null)
            {
                throw new ArgumentNullException("module");
            }

            return module.ManageTags(this);
        }
    }
}
