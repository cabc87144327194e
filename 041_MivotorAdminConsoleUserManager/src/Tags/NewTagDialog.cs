using System;
using System.Linq;
using System.Windows.Forms;
using Mivotor.AdminConsole.UserManager.Common;
using Mivotor.AdminConsole.UserManager.Properties;
using Mivotor.Chromeleon.Common.AdminConsole;
using Mivotor.Chromeleon.Common.UserManagement.Core;
using Mivotor.Chromeleon.Common.UserManagement.Data;
using Mivotor.Chromeleon.UserManager.UserInterface.PrivilegedAction;

namespace Mivotor.AdminConsole.UserManager.Tags
{
    /// <summary>
    /// Asks for a new eWorkflow tag of an org unit (its name and comment) and the authorization
    /// to create it; the caller creates the tag from <see cref="TagName"/>,
    /// <see cref="TagComment"/> and <see cref="UserComment"/>.
    /// </summary>
    internal class NewTagDialog : NewObjectDialog
    {
        public NewTagDialog(Guid orgUnitId)
            : base(Resources.NODE_NAME_TAGS, Resources.AUDIT_TRAIL_COMMENT)
        {
            Name = "NewTagDialog";
            OrgUnitId = orgUnitId;
        }

        /// <summary>The org unit the tag is created in.</summary>
        public Guid OrgUnitId { get; private set; }

        public string TagName
        {
            get { return ObjectName; }
        }

        public string TagComment
        {
            get { return Description; }
        }

        /// <summary>The comment the user gave with the authorization.</summary>
        public string UserComment { get; private set; }

        private static UserManagementEditor Editor
        {
            get { return AdminConsoleServices.GetService<UserManagementEditor>(); }
        }

        protected override string Validate(string name)
        {
            if (string.IsNullOrEmpty(name) || !Chromeleon.Common.UserManagement.Data.Tag.IsValidTagName(name))
                return Resources.ERR_INVALID_TAG_NAME_EMPTY;
            return null;
        }

        protected override bool Create()
        {
            // A tag of that name is overwritten only where the user agrees.
            if (Editor.GetTagsOfOrgUnit(OrgUnitId).Any(tag => string.Equals(tag.Name, TagName, StringComparison.OrdinalIgnoreCase))
                && MessageBox.Show(this, Resources.ASK_OVERWRITE_TAG, Resources.NAME_APPLICATION_TAGS, MessageBoxButtons.YesNo, MessageBoxIcon.Question) != DialogResult.Yes)
                return false;
            PrivilegedActionResult result = Helpers.AuthorizeAndComment(OrgUnitId, PrivilegedActions.AdminEWorkflowTags.Create, this);
            if (!result.IsAuthorized)
                return false;
            UserComment = result.Comment;
            return true;
        }
    }
}
