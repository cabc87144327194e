/*
 * Shows the access groups of one org unit in a grid hosted inside a panel, with toolbar commands
 * to create, delete and report on groups and to open one in the editor by double-click. Each
 * activation reloads the rows from the editor into the grid's data table and into a map keyed by
 * group id, and that map is the lookup used when deleting. Editor notifications trigger the same
 * full reload. The column layout is restored from the user profile when data is initialized and
 * saved back under the same setting name on deactivation.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Linq;
using System.Windows.Forms;
using Mivotor.AdminConsole.UserManager.Common;
using Mivotor.Chromeleon.Common.UserManagement.Core;
using Mivotor.Chromeleon.Common.UserManagement.Data;
using Mivotor.Chromeleon.Help;
using Mivotor.Chromeleon.UserManager.UserInterface;
using Mivotor.DiffModule.UI.Report;
using Syncfusion.Grouping;
using Syncfusion.Windows.Forms.Grid.Grouping;
using Mivotor.AdminConsole.UserManager.Report;

namespace Mivotor.AdminConsole.UserManager.AccessGroups
{
    partial class AccessGroupListControl : ViewObjectControl
    {
        #region Private Member

        /// <summary>
        /// The key is shared by the save in OnDeactivate and the restore in OnInitializeData, so
        /// changing it abandons layouts already saved.
        /// </summary>
        private const string GRID_LAYOUT_SETTING_NAME = "UserManager/AccessGroupList/GridLayout";

        /// <summary>
        /// Column names used both to build the grid columns and to fill and read each data row, so
        /// they must match in all places.
        /// </summary>
        private const string COL_ID = "AGroup_Id";
        private const string COL_NAME = "AGroup_Name";
        private const string COL_DESCRIPTION = "AGroup_Description";
        private const string COL_MEMBER_COUNT = "AGroup_Member_Count";
        private const string COL_MEMBERS = "AGroup_Members";

        private UserObjectGridControl m_GridControl;

        // Org Unit
        private Guid                    m_OrgUnitId;

        // Access Groups
        private Dictionary<Guid, AccessGroup>       m_Groups;
        /// <summary>
        /// Filled on each load that finds groups, from the member lists keyed by their
        /// AccessGroupId.
        /// </summary>
        private Dictionary<Guid, AccessGroupMemberList>  m_Members;


        #endregion

        #region Constructor

        public AccessGroupListControl()
        {
            // The button images assigned below replace the ones InitializeComponent sets, so
            // changing them in the designer has no visible effect.
            InitializeComponent();

            toolStripButtonCreateAccessGroup.Image = UserManagementImages.AccessGroupImage_16x16;
            toolStripButtonDeleteAccessGroups.Image = UserManagementImages.DeleteImage_16x16;

            // Defaults to the common org unit until the owner sets OrgUnitId.
            m_OrgUnitId = OrgUnit.CommonOrgUnit.Id;

            // The grid must exist before the columns are added and before the event is hooked,
            // because Grid returns m_GridControl, which is null until CreateGridControl runs.
            this.CreateGridControl();
            this.InitGridColumns();

            this.Grid.Grid.TableControlCellDoubleClick += new GridTableControlCellClickEventHandler(Grid_TableControlCellDoubleClick);
        }


        #endregion

        #region Public Properties

        /// <summary>
        /// The value is only read when groups are loaded, deleted or reported, so a change takes
        /// effect on the next load.
        /// </summary>
        public Guid OrgUnitId
        {
            get 
            {
                return m_OrgUnitId;
            }
            set
            {
                m_OrgUnitId = value;
            }
        }

        #endregion

        #region Commands

        #endregion

        #region Private Properties

        private UserObjectGridControl Grid
        {
            get
            {
                return m_GridControl;
            }
        }

        #endregion

        #region Public Methods

        public override HelpTopicId HelpTopic
        {
            get
            {
                return HelpTopicId.UserMgr_GroupList;
            }
        }

        public override bool OnDeactivate()
        {
            this.Grid.SaveGridLayoutInUserProfile(GRID_LAYOUT_SETTING_NAME);

            return base.OnDeactivate();
        }

        public override void OnActivate()
        {
            base.OnActivate();

            // Reloads on every activation, so the list reflects editor changes made while the view
            // was hidden.
            this.LoadAccessGroups();
        }

        #endregion

        #region Grid Layout

        private void CreateGridControl()
        {
            m_GridControl = new UserObjectGridControl();
            m_GridControl.Dock = DockStyle.Fill;

            this.panelGridContainer.Controls.Add(m_GridControl);
        }

        private void InitGridColumns()
        {
            // The Id column is added so each row holds the group's Guid, then removed from the
            // table descriptor so it is not shown as a column; records still return it, and both
            // row opening and deletion read it.
            GridColumnDescriptor colId = this.Grid.AddGuidColumn(COL_ID, "Id", 200);
            this.Grid.Grid.TableDescriptor.Columns.Remove(colId);
            this.Grid.AddSimpleTextColumn(COL_NAME, Properties.Resources.COLUMN_HDR_NAME, 160);
            this.Grid.AddSimpleTextColumn(COL_DESCRIPTION, Properties.Resources.COLUMN_HDR_DESCRIPTION, 225);
            this.Grid.AddSimpleIntegerColumn(COL_MEMBER_COUNT, Properties.Resources.COLUMN_HDR_MEMBER_COUNT, 80);
            this.Grid.AddSimpleTextColumn(COL_MEMBERS, Properties.Resources.COLUMN_HDR_MEMBERS, 500);
        }

        public override void OnInitializeData()
        {
            base.OnInitializeData();

            this.Grid.RestoreGridLayoutFromUserProfile(GRID_LAYOUT_SETTING_NAME);

        }

        #endregion

        #region Access Group Display

        /// <summary>
        /// Rows and the group map are cleared before the null check, so a null result leaves an
        /// empty grid and an empty map.
        /// </summary>
        private void LoadAccessGroups()
        {
            IEnumerable<AccessGroup> groups = Editor.GetAccessGroupListOfOrgUnit(OrgUnitId);

            DataTable table = this.Grid.GridData;
            table.Rows.Clear();
            m_Groups = new Dictionary<Guid, AccessGroup>();
            if (groups == null) { return; }

            // When one AccessGroupId appears in several member lists, the later list overwrites
            // the earlier one in the map.
            m_Members = new Dictionary<Guid, AccessGroupMemberList>();
            IEnumerable<AccessGroupMemberList> memberLists = Editor.GetAccessGroupMembers(groups);
            foreach (AccessGroupMemberList memberList in memberLists)
            {
                m_Members[memberList.AccessGroupId] = memberList;
            }

            ObjectNameCache objectNameCache = new ObjectNameCache(m_OrgUnitId);
            foreach (AccessGroup group in groups)
            {
                this.m_Groups[group.Id] = group;
                string members = null;
                int memberCount = 0;
                AccessGroupMemberList memberList;
                // Groups without a member list keep a null members string and a count of 0; a
                // group whose list holds 3 user ids gets a count of 3 and the names that the cache
                // returns for those ids.
                this.m_Members.TryGetValue(group.Id, out memberList);
                if (memberList != null)
                {
                    members = objectNameCache.GetUserNames(memberList.UserIds);
                    memberCount = memberList.UserIds.Count();
                }

                DataRow row = table.NewRow();
                row[COL_ID] = group.Id;
                row[COL_NAME] = Grid.FixSyncfusionFilterBug(group.Name);
                row[COL_DESCRIPTION] = Grid.FixSyncfusionFilterBug(group.Description);
                row[COL_MEMBER_COUNT] = memberCount;
                row[COL_MEMBERS] = Grid.FixSyncfusionFilterBug(members);
                table.Rows.Add(row);
            }
        }

        /// <summary>
        /// Returns false when the row index maps to no record; otherwise the result of the editor's
        /// selection for the Guid read from the hidden Id column.
        /// </summary>
        private bool OpenAccessGroupInEditor(int rowIndex)
        {
            Syncfusion.Grouping.Record record = this.Grid.GetRecordFromRow(rowIndex);
            if (record == null)
            {
                return false;
            }
            Guid groupId = (Guid)record[COL_ID];

            return OpenAccessGroupInEditor(groupId);
        }

        private bool OpenAccessGroupInEditor(Guid groupId)
        {
            return this.Editor.UI.SelectAccessGroup(groupId);
        }

        internal void EditorNotify_AccessGroupListUpdated()
        {
            this.LoadAccessGroups();
        }

        /// <summary>
        /// The groupId is not used: any change reloads the whole list.
        /// </summary>
        internal void EditorNotify_AccessGroupChanged(Guid groupId)
        {
            this.LoadAccessGroups();
        }

        /// <summary>
        /// Returns null before the first load or when the id is not in the last loaded set.
        /// </summary>
        private AccessGroup FindAccessGroup(Guid groupId)
        {
            if (this.m_Groups == null) { return null; }

            AccessGroup group;
            this.m_Groups.TryGetValue(groupId, out group);
            return group;
        }

        #endregion

        #region Update Functions

        #endregion

        #region Event Handler

        private void toolStripButtonCreateAcessGroup_Click(object sender, EventArgs e)
        {
            // The dialog receives this control's org unit and is shown modally; the using block
            // disposes it once it closes, and the grid is not reloaded here.
            using (NewAccessGroupDialog dlg = new NewAccessGroupDialog())
            {
                dlg.OrgUnitId = OrgUnitId;
                dlg.ShowDialog();
            }
        }

        private void toolStripButtonDeleteAccessGroups_Click(object sender, EventArgs e)
        {
            // Only ids still in the group map are collected, so rows from an older load whose
            // group is no longer present are skipped.
            List<Syncfusion.Grouping.Record> records = this.Grid.GetSelectedOrCurrentCellRecords();
            List<Guid> groups = new List<Guid>();
            foreach (Syncfusion.Grouping.Record record in records)
            {
                Guid groupId = (Guid)record[COL_ID];
                AccessGroup group = this.FindAccessGroup(groupId);
                if (group != null)
                {
                    groups.Add(group.Id);
                }
            }
            if (groups.Count < 1)
            {
                MessageBox.Show(Properties.Resources.ERR_NO_ACCESS_GROUP_SELECTED, Properties.Resources.NAME_APPLICATION, MessageBoxButtons.OK, MessageBoxIcon.Error);
                return;
            }

            // The confirmation comes before authorization, so cancelling never prompts for
            // authorization; with 3 groups selected the count 3 is formatted into the question.
            string msg = string.Format(Properties.Resources.ASK_DELETE_ACCESS_GROUPS_1, groups.Count);
            if (DialogResult.Yes != MessageBox.Show(msg, Properties.Resources.NAME_APPLICATION, MessageBoxButtons.YesNo, MessageBoxIcon.Question))
            {
                return;
            }
            // An unauthorized result ends the command without a message; the comment from
            // authorization is passed on to the deletion through the context.
            var result = Helpers.AuthorizeAndComment(OrgUnitId, PrivilegedActions.AdminUserDatabaseAccessGroups.Delete, null);
            if (!result.IsAuthorized)
            {
                return;
            }

            var context = new UserManagementEditorContext();
            context.UserComment = result.Comment;
            this.Editor.DeleteAccessGroups(groups, context);
            this.Grid.UnselectAll();
        }

        private void toolStripButtonReport_Click(object sender, EventArgs e)
        {
            UserDatabaseGridReport report = new UserDatabaseGridReport();
            // The report is built from the grid itself, so it follows the rows and columns
            // currently shown.
            report.CreateReport(Grid.Grid, OrgUnitId, ReportType.AccessGroupList);
        }

        private void toolStripButtonHelp_Click(object sender, EventArgs e)
        {
            ShowHelp();
        }

        private void Grid_TableControlCellDoubleClick(object sender, GridTableControlCellClickEventArgs e)
        {
            // Only left-button double-clicks open a group; the open result is ignored.
            if (e.Inner.MouseEventArgs.Button == MouseButtons.Left)
            {
                int rowIndex = e.Inner.RowIndex;
                this.OpenAccessGroupInEditor(rowIndex);
	        }
        }
        #endregion
    }
}
