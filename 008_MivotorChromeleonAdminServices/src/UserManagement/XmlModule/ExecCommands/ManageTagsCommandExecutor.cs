namespace Mivotor.Chromeleon.AdminServices.UserManagement.XmlModule.ExecCommands
{
    using System;
    using System.Collections.Generic;
    using System.Linq;

    using Mivotor.Chromeleon.Common.UserManagement.Commands;
    using Mivotor.Chromeleon.Common.UserManagement.Data;
    using Mivotor.Common.Serialization;
    using Mivotor.Common.Serialization.Implementation;

    /// <summary>
    /// Implements the execution of the command <see cref="ManageTagsCommand"/>
    /// </summary>
    internal class ManageTagsCommandExecutor
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="ManageTagsCommandExecutor"/> class.
        /// </summary>
        /// <param name="module">The module.</param>
        /// <param name="command">The command to be executed.</param>
        public ManageTagsCommandExecutor(XmlCmUserModule module, ManageTagsCommand command)
        {
            // The module and command are required because every step of Execute dereferences them.
            if (module == null)
            {
                throw new ArgumentNullException(nameof(module));
            }

            if (command == null)
            {
                throw new ArgumentNullException(nameof(command));
            }

            m_Module = module;
            m_Command = command;
            // The result starts empty. Its Tags are filled only by the WantTags steps, which run
            // last.
            m_Result = new ManageTagsResult();
        }

        /// <summary>
        /// Gets the module.
        /// </summary>
        /// <value>The module.</value>
        public XmlCmUserModule Module => m_Module;

        /// <summary>
        /// Gets the command.
        /// </summary>
        /// <value>The command.</value>
        public ManageTagsCommand Command => m_Command;

        /// <summary>
        /// Gets the result.
        /// </summary>
        /// <value>The result.</value>
        public ManageTagsResult Result => m_Result;

        /// <summary>
        /// Adds the tag.
        /// </summary>
        /// <param name="dict">The dictionary with the tags.</param>
        /// <param name="category">The category for the tags.</param>
        /// <param name="tag">The tag.</param>
        private static void AddTagToDictionary(ref Dictionary<TagCategoryId, List<Tag>> dict, TagCategoryId category, Tag tag)
        {
            if (category == null || tag == null)
            {
                return;
            }

            // The dictionary is created lazily through ref. A null dictionary therefore means
            // nothing was registered, which CreateAuditTrail relies on.
            if (dict == null)
            {
                dict = new Dictionary<TagCategoryId, List<Tag>>();
            }

            List<Tag> tagList;
            dict.TryGetValue(category, out tagList);
            if (tagList == null)
            {
                tagList = new List<Tag>();
                dict[category] = tagList;
            }

            tagList.Add(tag);
        }

        /// <summary>
        /// Adds the tags in 'tags' to the list of tags fo 'category'.
        /// </summary>
        /// <param name="dict">The dictionary with the tags.</param>
        /// <param name="category">The category.</param>
        /// <param name="tags">The tags.</param>
        private static void AddTagsToDictionary(ref Dictionary<TagCategoryId, List<Tag>> dict, TagCategoryId category, IEnumerable<Tag> tags)
        {
            // An empty sequence returns early, so no category key is created without tags.
            if (category == null || tags == null || !tags.Any())
            {
                return;
            }

            if (dict == null)
            {
                dict = new Dictionary<TagCategoryId, List<Tag>>();
            }

            List<Tag> tagList;
            dict.TryGetValue(category, out tagList);
            if (tagList == null)
            {
                tagList = new List<Tag>();
                dict[category] = tagList;
            }

            tagList.AddRange(tags);
        }

        /// <summary>
        /// Gets the tags of the category.
        /// </summary>
        /// <param name="dict">The dictionary with the tags.</param>
        /// <param name="category">The category.</param>
        /// <returns>The tags. If there are no tags, null is returned.</returns>
        private static List<Tag> GetTagsOfDictionary(Dictionary<TagCategoryId, List<Tag>> dict, TagCategoryId category)
        {
            if (dict == null || category == null)
            {
                return null;
            }

            List<Tag> tags;
            dict.TryGetValue(category, out tags);
            // An empty list is normalised to null, so callers only need to check for null.
            if (tags != null && !tags.Any())
            {
                tags = null;
            }

            return tags;
        }

        /// <summary>
        /// Registers the 'tag' that was created in category 'category'.
        /// </summary>
        /// <param name="category">The category.</param>
        /// <param name="tag">The tag.</param>
        private void RegisterCreatedTag(TagCategoryId category, Tag tag)
        {
            AddTagToDictionary(ref m_CreatedTags, category, tag);
        }

        /// <summary>
        /// Gets the tags created in category 'category'.
        /// </summary>
        /// <param name="category">The category.</param>
        /// <returns>The tags. If there are no tags, null is returned.</returns>
        private List<Tag> GetCreatedTags(TagCategoryId category)
        {
            return GetTagsOfDictionary(m_CreatedTags, category);
        }

        /// <summary>
        /// Registers the 'tag' that was deleted in category 'category'.
        /// </summary>
        /// <param name="category">The category.</param>
        /// <param name="tag">The tag.</param>
        private void RegisterDeletedTag(TagCategoryId category, Tag tag)
        {
            AddTagToDictionary(ref m_DeletedTags, category, tag);
        }

        /// <summary>
        /// Registers the 'tags' that were deleted in category 'category'.
        /// </summary>
        /// <param name="category">The category.</param>
        /// <param name="tags">The tags.</param>
        private void RegisterDeletedTags(TagCategoryId category, IEnumerable<Tag> tags)
        {
            AddTagsToDictionary(ref m_DeletedTags, category, tags);
        }

        /// <summary>
        /// Gets the tags deleted in category 'category'.
        /// </summary>
        /// <param name="category">The category.</param>
        /// <returns>The tags. If there are no tags, null is returned.</returns>
        private List<Tag> GetDeletedTags(TagCategoryId category)
        {
            return GetTagsOfDictionary(m_DeletedTags, category);
        }

        /// <summary>
        /// Adds the tags of category <paramref name="category"/> to Result.Tags
        /// </summary>
        /// <param name="category">The category.</param>
        private void WantTags(TagCategoryId category)
        {
            var tags = Module.Tags.FindTagsOf(category);
            if (tags == null)
            {
                tags = new Tags();
            }

            // A missing category is returned as an empty Tags instead of null, so the caller can
            // tell a requested, empty category from one it did not request. A later write to the
            // same category replaces an earlier one.
            Result.Tags[category] = tags;
        }

        /// <summary>
        /// Creates a copy of the tags listed in <see cref="ManageTagsCommand.WantTags"/> and
        /// stores them in <see cref="ManageTagsResult.Tags"/>
        /// </summary>
        private void WantTags()
        {
            if (Command.WantTags == null)
            {
                return;
            }

            foreach (var category in Command.WantTags)
            {
                WantTags(category);
            }
        }

        /// <summary>
        /// Creates a copy of all tags of category <see cref="ManageTagsCommand.WantTagCategoryOfAllOrgUnits"/>
        /// and stores it in <see cref="ManageTagsResult.Tags"/>
        /// </summary>
        private void WantTagsAllOrgUnits()
        {
            var tagCategoryName = Command.WantTagCategoryOfAllOrgUnits;
            if (tagCategoryName == null)
            {
                return;
            }

            // Every category whose TagCategoryName matches is included, so a single name returns
            // its tags from each org unit that has it.
            foreach (var category in Module.Tags.TagCategories)
            {
                // The match is an ordinal, case-sensitive string comparison.
                if (category.TagCategoryName == tagCategoryName)
                {
                    var tags = Module.Tags.FindTagsOf(category);
                    if (tags == null)
                    {
                        tags = new Tags();
                    }

                    Result.Tags[category] = tags;
                }
            }
        }

        /// <summary>
        /// Adds the tags from <see cref="ManageTagsCommand.AddTags"/>
        /// </summary>
        private void Add()
        {
            if (Command.AddTags == null)
            {
                return;
            }

            foreach (var command in Command.AddTags)
            {
                var category = command.Key;
                var tags = command.Value;
                foreach (var tag in tags.AllTags)
                {
                    // This lookup must run before Module.Tags.AddTags below, because afterwards it
                    // would find the new tag instead of the one being overwritten.
                    var existingTag = Module.Tags.FindTag(category, tag.Name);
                    if (existingTag != null)
                    {
                        // An existing tag of the same name is recorded as deleted. Its pairing
                        // with the new tag below is what makes the audit trail report it as
                        // replaced.
                        RegisterDeletedTag(category, existingTag);
                    }

                    RegisterCreatedTag(category, tag);
                }

                Module.Tags.AddTags(category, tags);
                // Add passes the whole category here, but Delete passes only category.OrgUnitId.
                // The two calls use different overloads.
                Module.MarkTagsDataAsDirty(category);
            }
        }

        /// <summary>
        /// Deletes the tags from <see cref="ManageTagsCommand.DeleteTags"/>
        /// </summary>
        private void Delete()
        {
            if (Command.DeleteTags == null)
            {
                return;
            }

            foreach (var command in Command.DeleteTags)
            {
                var category = command.Key;
                var tagNames = command.Value;
                // The tags returned here become the "before" side of the audit trail. If nothing
                // matched, RegisterDeletedTags ignores an empty or null result.
                var deletedTags = Module.Tags.DeleteTags(category, tagNames);
                RegisterDeletedTags(category, deletedTags);
                Module.MarkTagsDataAsDirty(category.OrgUnitId);
            }
        }

        /// <summary>
        /// Creates the details for auditTrail
        /// </summary>
        private DetailsPair CreateAuditTrailDetails(List<Tag> deletedTags, List<Tag> createdTags)
        {
            var details = new DetailsPair();

            var originalModel = new CmUnifiedDataWriter();
            var tagsMemberType = typeof(Tags);
            var tagMemberType = typeof(Tag);
            var subNode = originalModel.Target.AddSubObject("EWorkflowTags", tagsMemberType.Name);
            if (deletedTags != null)
            {
                foreach (var tag in deletedTags)
                {
                    // Each tag becomes a child node named after the tag, so the before and after
                    // trees can be compared node by node by name.
                    var tagNode = subNode.AddSubObjectNotLocalizable(tag.Name, tagMemberType.Name, tag.Name);
                    tag.WriteTo(tagNode);
                }
            }

            // The original version always holds an "EWorkflowTags" node, even if it has no
            // children when nothing was deleted.
            details.OriginalVersion = originalModel.RootNode;

            {
                var changedModel = new CmUnifiedDataWriter();
                var subNode2 = changedModel.Target.AddSubObject("EWorkflowTags", tagsMemberType.Name);
                if (createdTags != null)
                {
                    foreach (var tag in createdTags)
                    {
                        var tagNode = subNode2.AddSubObjectNotLocalizable(tag.Name, tagMemberType.Name, tag.Name);
                        tag.WriteTo(tagNode);
                    }
                }

                details.ChangedVersion = changedModel.RootNode;

                return details;
            }
        }

        /// <summary>
        /// Updates <see cref="AdminAuditTrailRecord.Operation"/>,
        /// <see cref="AdminAuditTrailRecord.AffectedObject"/>
        /// and <see cref="AdminAuditTrailRecord.AdditionalInformation"/>
        /// </summary>
        private void UpdateAuditTrailRecord(AdminAuditTrailRecord record, List<Tag> deletedTags, List<Tag> createdTags)
        {
            if (record == null)
            {
                return;
            }

            var deletedTagCount = deletedTags == null ? 0 : deletedTags.Count;
            var createdTagCount = createdTags == null ? 0 : createdTags.Count;
            // Returns with the record unchanged when nothing was created or deleted, so the
            // caller's generic Operation stays as it is.
            if (deletedTagCount < 1 && createdTagCount < 1)
            {
                return;
            }

            if (deletedTags == null)
            {
                deletedTags = new List<Tag>();
            }

            if (createdTags == null)
            {
                createdTags = new List<Tag>();
            }

            // A created tag whose name also appears among the deleted tags counts as replaced.
            // Example: deleted {A, B}, created {A, C} gives replaced {A}, created {C}, deleted
            // {B}.
            var replacedTags = new List<Tag>(createdTags.Cast<Tag>().Where(tag => deletedTags.Exists(item => item.Name == tag.Name)));
            // Replaced names are removed from both lists, so each name is counted in only one of
            // the three groups.
            createdTags = new List<Tag>(createdTags.Cast<Tag>().Where(tag => !replacedTags.Exists(item => item.Name == tag.Name)));
            deletedTags = new List<Tag>(deletedTags.Cast<Tag>().Where(tag => !replacedTags.Exists(item => item.Name == tag.Name)));

            // Affected object
            string simpleTagName = null;
            // Operation gets a specific name only when exactly one group is non-empty. In a mixed
            // case it keeps the "ChangedEWorkflowTags" value set by CreateAuditTrail, and
            // simpleTagName stays null.
            if (createdTags.Count >= 1 && replacedTags.Count == 0 && deletedTags.Count == 0)
            {
                if (createdTags.Count == 1)
                {
                    simpleTagName = createdTags[0].Name;
                }

                record.Operation = "CreatedEWorkflowTag";
            }
            else if (createdTags.Count == 0 && replacedTags.Count >= 1 && deletedTags.Count == 0)
            {
                if (replacedTags.Count == 1)
                {
                    simpleTagName = replacedTags[0].Name;
                }

                record.Operation = "ChangedEWorkflowTag";
            }
            else if (createdTags.Count == 0 && replacedTags.Count == 0 && deletedTags.Count >= 1)
            {
                if (deletedTags.Count == 1)
                {
                    simpleTagName = deletedTags[0].Name;
                }

                record.Operation = "DeletedEWorkflowTag";
            }

            // Additional information
            var additionalInformation = new List<string>();

            if (replacedTags.Count == 1)
            {
                string msg = string.Format(System.Globalization.CultureInfo.CurrentCulture, UserManagementResources.AUDIT_TRAIL_REPLACED_EWORKFLOW_TAG_1, replacedTags[0].Name);
                additionalInformation.Add(msg);
            }
            else if (replacedTags.Count > 1)
            {
                string msg = string.Format(System.Globalization.CultureInfo.CurrentCulture, UserManagementResources.AUDIT_TRAIL_REPLACED_EWORKFLOW_TAGS_1, replacedTags.Count);
                additionalInformation.Add(msg);
            }

            if (createdTags.Count == 1)
            {
                string msg = string.Format(System.Globalization.CultureInfo.CurrentCulture, UserManagementResources.AUDIT_TRAIL_CREATED_EWORKFLOW_TAG_1, createdTags[0].Name);
                additionalInformation.Add(msg);
            }
            else if (createdTags.Count > 1)
            {
                string msg = string.Format(System.Globalization.CultureInfo.CurrentCulture, UserManagementResources.AUDIT_TRAIL_CREATED_EWORKFLOW_TAGS_1, createdTags.Count);
                additionalInformation.Add(msg);
            }

            if (deletedTags.Count == 1)
            {
                string msg = string.Format(System.Globalization.CultureInfo.CurrentCulture, UserManagementResources.AUDIT_TRAIL_DELETED_EWORKFLOW_TAG_1, deletedTags[0].Name);
                additionalInformation.Add(msg);
            }
            else if (deletedTags.Count > 1)
            {
                string msg = string.Format(System.Globalization.CultureInfo.CurrentCulture, UserManagementResources.AUDIT_TRAIL_DELETED_EWORKFLOW_TAGS_1, deletedTags.Count);
                additionalInformation.Add(msg);
            }

            if (additionalInformation.Count > 0)
            {
                record.AdditionalInformation = string.Join(", ", additionalInformation);
            }

            // Example: created {C}, deleted {B}, replaced {A} gives changedCount 3. It is used
            // only when no single tag name could be given.
            int changedCount = createdTags.Count + deletedTags.Count + replacedTags.Count;
            if (simpleTagName != null)
            {
                record.AffectedObject = simpleTagName;
            }
            else
            {
                record.AffectedObject = string.Format(System.Globalization.CultureInfo.CurrentCulture, UserManagementResources.AUDIT_TRAIL_EWORKFLOW_TAG_COUNT_1, changedCount);
            }
        }

        /// <summary>
        /// Creates an AuditTrailRecord.
        /// </summary>
        private void CreateAuditTrail(TagCategoryId category)
        {
            const string eWorkflow = "eWorkflow";
            // Only the "eWorkflow" category is audited. Changes to other categories are still
            // applied but leave no record.
            if (category.TagCategoryName == eWorkflow)
            {
                var deletedTags = GetDeletedTags(category);
                var createdTags = GetCreatedTags(category);

                // A category can be listed with no real changes, for example after a delete that
                // matched nothing. Such categories produce no record.
                if ((deletedTags == null || !deletedTags.Any())
                    && (createdTags == null || !createdTags.Any()))
                {
                    return;
                }

                var record = Module.CreateAuditTrailRecordFromCommand(Command, null);
                // This is the default Operation for mixed changes. UpdateAuditTrailRecord
                // overwrites it when every change is of one kind.
                record.Operation = "ChangedEWorkflowTags";

                var details = CreateAuditTrailDetails(deletedTags, createdTags);
                record.SetDetails(details);

                UpdateAuditTrailRecord(record, deletedTags, createdTags);

                Module.AddAuditTrail(category.OrgUnitId, "eWorkflow Tags", record);
            }
        }

        /// <summary>
        /// Creates an AuditTrailRecord for each category that was changed in <see cref="Add"/> or
        /// <see cref="Delete"/>.
        /// </summary>
        private void CreateAuditTrail()
        {
            // Both dictionaries stay null until the first tag is registered, so a command that
            // changed nothing exits here.
            if (m_CreatedTags == null && m_DeletedTags == null)
            {
                return;
            }

            // The dictionary is used as a set so that a category that was both added to and
            // deleted from gets a single audit record. The int value is not used.
            var categories = new Dictionary<TagCategoryId, int>();
            if (m_CreatedTags != null)
            {
                foreach (var category in m_CreatedTags.Keys)
                {
                    categories[category] = 1;
                }
            }

            if (m_DeletedTags != null)
            {
                foreach (var category in m_DeletedTags.Keys)
                {
                    categories[category] = 1;
                }
            }

            foreach (var category in categories.Keys)
            {
                CreateAuditTrail(category);
            }
        }

        /// <summary>
        /// Executes the command
        /// </summary>
        public void Execute()
        {
            // Delete runs before Add, so a tag named in both lists is first removed and then
            // re-added. Add also records any tag it overwrites as deleted, so a replace appears as
            // one deleted and one created tag of the same name, which UpdateAuditTrailRecord then
            // counts as replaced.
            Delete();
            Add();
            CreateAuditTrail();

            // WantTags must be at the end, so that the returned tags reflect the changes made by 'Delete' and 'Add'.
            WantTagsAllOrgUnits();
            WantTags();
        }

        /// <summary>
        /// Holds the module that executes the command.
        /// </summary>
        private XmlCmUserModule m_Module;

        /// <summary>
        /// Holds the command to be executed.
        /// </summary>
        private ManageTagsCommand m_Command;

        /// <summary>
        /// Holds the result.
        /// </summary>
        private ManageTagsResult m_Result;

        /// <summary>
        /// Holds the tags deleted in <see cref="Delete"/>
        /// </summary>
        private Dictionary<TagCategoryId, List<Tag>> m_DeletedTags;

        /// <summary>
        /// Holds the tags created in <see cref="Add"/>
        /// </summary>
        private Dictionary<TagCategoryId, List<Tag>> m_CreatedTags;
    }
}
