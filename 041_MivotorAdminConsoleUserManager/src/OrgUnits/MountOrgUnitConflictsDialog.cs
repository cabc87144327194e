/*
 * Shows the conflicts found while mounting an organizational unit and lets the user confirm or
 * cancel the mount. Assigning a MountOrgUnitContext to MountContext fills a read-only name box and
 * a details list view. Each MountConflict becomes one row with its object type, object name,
 * conflict kind and proposed solution, and the conflict itself is kept on the row. The Mount
 * button returns OK. The Cancel button returns Cancel through the DialogResult set in the
 * designer. The constructor needs InitializeComponent to run first, because the fill methods use
 * the controls it creates.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using Mivotor.Chromeleon.Common.UserManagement.Data;
using Mivotor.AdminConsole.UserManager.Properties;
using Mivotor.Chromeleon.UserManager.UserInterface;

namespace Mivotor.AdminConsole.UserManager.OrgUnits {
    /// <summary>
    /// Dialog for showing detected conflicts during mount of an organazation unit
    /// </summary>
    public class MountOrgUnitConflictsDialog : Form {
        #region Members
        /// <summary>
        /// Context whose org unit name and conflicts are displayed; null leaves both controls
        /// empty.
        /// </summary>
        private MountOrgUnitContext m_MountContext;
        private System.ComponentModel.IContainer components;
        private Label label1;
        private TextBox textBoxOrgUnitName;
        private Button buttonMount;
        private Button buttonCancel;
        private ListView listViewConflicts;
        private ColumnHeader columnHeaderObjectName;
        private ColumnHeader columnHeaderConflict;
        private ColumnHeader columnHeaderSolution;
        private ColumnHeader columnHeaderObjectType;
        private Label label2;
        #endregion

        #region Constructors

        /// <summary>
        /// Initializes a new instance of the MountOrgUnitConflictsDialog
        /// class.
        /// </summary>
        public MountOrgUnitConflictsDialog() {
            InitializeComponent();
            // Set once, before any rows are added, so the indices returned by GetImageIndex refer
            // to this image list.
            listViewConflicts.SmallImageList = UserManagementImages.ImageList;
            ClearControls();
        }

        #endregion

        #region Properties
        /// <summary>
        /// Mount Context
        /// </summary>
        public MountOrgUnitContext MountContext {
            get { return m_MountContext; }
            set {
                m_MountContext = value;
                // Every assignment rebuilds the display, and assigning null clears it.
                FillControls();
            }
        }
        #endregion

        #region Private methods
        /// <summary>
        /// Clear all contents within controls on the form
        /// </summary>
        private void ClearControls() {
            textBoxOrgUnitName.Text = String.Empty;
            listViewConflicts.Items.Clear();
        }

        /// <summary>
        /// Returns the image index value for a conflict
        /// </summary>
        private static Int32 GetImageIndex(MountConflict conflict) {
            switch (conflict.ObjectType) {
                case MountConflict.ConflictedObjectType.OrgUnit:
                    return UserManagementImages.ImageIndexOrgUnit;
                case MountConflict.ConflictedObjectType.User:
                    return UserManagementImages.ImageIndexUser;
                case MountConflict.ConflictedObjectType.AccessGroup:
                    return UserManagementImages.ImageIndexAccessGroup;
                case MountConflict.ConflictedObjectType.Role:
                    return UserManagementImages.ImageIndexRole;
                default:
                    // An object type without a known icon gets index -1, so its row is shown
                    // without an image.
                    return -1;
            }
        }


        /// <summary>
        /// Formats the object type of conflict
        /// </summary>
        private static String FormatObjectType(MountConflict conflict) {
            switch (conflict.ObjectType) {
                case MountConflict.ConflictedObjectType.OrgUnit:
                    return Resources.ORGUNIT_SHORT;
                case MountConflict.ConflictedObjectType.User:
                    return Resources.USER;
                case MountConflict.ConflictedObjectType.AccessGroup:
                    return Resources.ACCESS_GROUP;
                case MountConflict.ConflictedObjectType.Role:
                    return Resources.ROLE;
                default:
                    // An unmapped object type falls back to the enum member name instead of a
                    // localized resource string.
                    return conflict.ObjectType.ToString();
            }
        }

        /// <summary>
        /// Formats the object name of the conflict 
        /// </summary>
        private static String FormatObjectName(MountConflict conflict) {
            return conflict.ObjectName;
        }

        /// <summary>
        /// Formats the type of conflict
        /// </summary>
        private static String FormatConflictType(MountConflict conflict) {
            switch (conflict.TypoOfConflict) {
                case MountConflict.ConflictType.SameId:
                    return Resources.MOUNT_CONFLICT_TYPE_SAME_ID;
                case MountConflict.ConflictType.SameName:
                    return Resources.MOUNT_CONFLICT_TYPE_SAME_NAME;
                default:
                    return conflict.TypoOfConflict.ToString();
            }
        }

        /// <summary>
        /// Formats the solution for the given conflict
        /// </summary>
        private static String FormatSolution(MountConflict conflict) {
            // The proposed solution depends on both the conflict kind and the object type.
            // SameName gives rename. SameId on an OrgUnit gives a new id, while SameId on any
            // other type, such as a User, gives remove. Any other kind gives an empty cell.
            switch (conflict.TypoOfConflict) {
                case MountConflict.ConflictType.SameName:
                    return Resources.MOUNT_CONFLICT_SOLUTION_RENAME;
                case MountConflict.ConflictType.SameId:
                    if (conflict.ObjectType == MountConflict.ConflictedObjectType.OrgUnit) {
                        return Resources.MOUNT_CONFLICT_SOLUTION_NEW_ID;
                    }
                    return Resources.MOUNT_CONFLICT_SOLUTION_REMOVE;
                default:
                    return String.Empty;
            }
        }

        /// <summary>
        /// Fills the form controls
        /// </summary>
        private void FillControls() {
            // A null context empties the form instead of leaving the previous context's rows
            // visible.
            if (MountContext == null) {
                ClearControls();
                return;
            }

            textBoxOrgUnitName.Text = MountContext.OrgUnitName;

            // Cleared before refilling so that assigning the context more than once does not
            // duplicate rows.
            listViewConflicts.Items.Clear();
            foreach (MountConflict conflict in m_MountContext.MountConflicts) {
                // The item text fills the first column (object type). The sub-items are added in
                // the same order as the designer columns: name, conflict, solution.
                ListViewItem item = new ListViewItem(FormatObjectType(conflict));
                item.ImageIndex = GetImageIndex(conflict);
                item.SubItems.Add(new ListViewItem.ListViewSubItem(item, FormatObjectName(conflict)));
                item.SubItems.Add(new ListViewItem.ListViewSubItem(item, FormatConflictType(conflict)));
                item.SubItems.Add(new ListViewItem.ListViewSubItem(item, FormatSolution(conflict)));
                // The row keeps its MountConflict, so code reading a selected item can get back to
                // the conflict object.
                item.Tag = conflict;
                listViewConflicts.Items.Add(item);
            }
        }
        #endregion

        #region Event Handler's
        /// <summary>
        /// Occurs when the user clicks the mount button
        /// </summary>
        /// <param name="sender">Not used</param>
        /// <param name="e">Not used</param>
        private void buttonMount_Click(object sender, EventArgs e) {
            // Setting DialogResult closes a modally shown form and returns OK to the caller.
            DialogResult = DialogResult.OK;
        }
        #endregion

        #region Designer
        protected override void Dispose(bool disposing) {
            if (disposing && (components != null))
                components.Dispose();
            base.Dispose(disposing);
        }

        private void InitializeComponent() {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(MountOrgUnitConflictsDialog));
            this.label1 = new Label();
            this.textBoxOrgUnitName = new TextBox();
            this.buttonMount = new Button();
            this.buttonCancel = new Button();
            this.listViewConflicts = new ListView();
            this.columnHeaderObjectType = new ColumnHeader();
            this.columnHeaderObjectName = new ColumnHeader();
            this.columnHeaderConflict = new ColumnHeader();
            this.columnHeaderSolution = new ColumnHeader();
            this.label2 = new Label();
            this.SuspendLayout();
            // 
            // label1
            // 
            resources.ApplyResources(this.label1, "label1");
            this.label1.Name = "label1";
            // 
            // textBoxOrgUnitName
            // 
            resources.ApplyResources(this.textBoxOrgUnitName, "textBoxOrgUnitName");
            this.textBoxOrgUnitName.BorderStyle = BorderStyle.None;
            this.textBoxOrgUnitName.Name = "textBoxOrgUnitName";
            this.textBoxOrgUnitName.ReadOnly = true;
            // 
            // buttonMount
            // 
            resources.ApplyResources(this.buttonMount, "buttonMount");
            this.buttonMount.Name = "buttonMount";
            this.buttonMount.UseVisualStyleBackColor = true;
            this.buttonMount.Click += new EventHandler(this.buttonMount_Click);
            // 
            // buttonCancel
            // 
            resources.ApplyResources(this.buttonCancel, "buttonCancel");
            this.buttonCancel.DialogResult = DialogResult.Cancel;
            this.buttonCancel.Name = "buttonCancel";
            this.buttonCancel.UseVisualStyleBackColor = true;
            // 
            // listViewConflicts
            // 
            resources.ApplyResources(this.listViewConflicts, "listViewConflicts");
            this.listViewConflicts.Columns.AddRange(new ColumnHeader[] {
                this.columnHeaderObjectType,
                this.columnHeaderObjectName,
                this.columnHeaderConflict,
                this.columnHeaderSolution});
            this.listViewConflicts.FullRowSelect = true;
            this.listViewConflicts.GridLines = true;
            this.listViewConflicts.Name = "listViewConflicts";
            this.listViewConflicts.UseCompatibleStateImageBehavior = false;
            this.listViewConflicts.View = View.Details;
            // 
            // columnHeaders
            // 
            resources.ApplyResources(this.columnHeaderObjectType, "columnHeaderObjectType");
            resources.ApplyResources(this.columnHeaderObjectName, "columnHeaderObjectName");
            resources.ApplyResources(this.columnHeaderConflict, "columnHeaderConflict");
            resources.ApplyResources(this.columnHeaderSolution, "columnHeaderSolution");
            // 
            // label2
            // 
            resources.ApplyResources(this.label2, "label2");
            this.label2.BackColor = SystemColors.Info;
            this.label2.BorderStyle = BorderStyle.Fixed3D;
            this.label2.ForeColor = SystemColors.InfoText;
            this.label2.Name = "label2";
            // 
            // MountOrgUnitConflictsDialog
            // 
            this.AcceptButton = this.buttonMount;
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = AutoScaleMode.Font;
            this.CancelButton = this.buttonCancel;
            this.Controls.Add(this.label2);
            this.Controls.Add(this.listViewConflicts);
            this.Controls.Add(this.buttonCancel);
            this.Controls.Add(this.buttonMount);
            this.Controls.Add(this.textBoxOrgUnitName);
            this.Controls.Add(this.label1);
            this.MinimizeBox = false;
            this.Name = "MountOrgUnitConflictsDialog";
            this.ShowIcon = false;
            this.ResumeLayout(false);
            this.PerformLayout();
        }
        #endregion
    }
}
