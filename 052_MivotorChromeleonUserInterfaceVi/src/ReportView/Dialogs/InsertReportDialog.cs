/*
 * A modal dialog that lists the report table types from ReportTableFactory, grouped by category,
 * and returns the chosen type id. Each constructor fills the list at once through LoadTables.
 * LoadTables leaves out deactivated categories and their types, and, when a data item is given,
 * the "cm6history" type if that item has no history. SelectTableType shows the dialog and returns
 * the id stored in the chosen item's Tag, or null if the dialog is not confirmed. A choice is made
 * with the Insert button or by double-clicking an item.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using Mivotor.Chromeleon.Data;
using Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.ReportView.Properties;
using Mivotor.Common.Controls;


namespace Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.ReportView.Dialogs
{
    #region InsertReportDialog 

    /// <summary>
    /// Provides dialog to insert report.
    /// </summary>
    public class InsertReportDialog : Syncfusion.Windows.Forms.Office2007Form
    {
        #region Private Fields
        private string m_SelectedTableType;
        /// <summary>
        /// Set to true in both constructors and never changed here, so only the "disabled" category
        /// id deactivates a category.
        /// </summary>
        private bool m_IsMsAvailable;
        /// <summary>
        /// Null when the parameterless constructor is used; the history check in IsTableDeactivated
        /// is then skipped.
        /// </summary>
        private IDataItem m_DataItem;
        #endregion

        #region InsertReportDialog Constructor

        /// <summary>
        /// Initializes a new instance of the <see cref="InsertReportDialog"/> class.
        /// </summary>
        public InsertReportDialog()
        {
            InitializeComponent();
            m_IsMsAvailable = true;
            LoadTables();
        }

        public InsertReportDialog(IDataItem dataItem)
        {
            InitializeComponent();
            m_DataItem = dataItem;
            m_IsMsAvailable = true;
            LoadTables();
        }
        #endregion
        
        #region Public properties

        /// <summary>
        /// Returns selected report type.
        /// </summary>
        public string SelectedTableType
        {
            get { return m_SelectedTableType; }
            protected set { m_SelectedTableType = value; }
        }

        public IDataItem DataItem
        {
            get { return m_DataItem; }
        }
        #endregion
             
        private bool IsCategoryDeactivated(string categoryId)
        {
            // For example, "disabled" is always deactivated, while "mass_spectrometry_tables" is
            // deactivated only when m_IsMsAvailable is false.
            bool isDeactivated = (categoryId == "disabled") || (!m_IsMsAvailable && (categoryId == "mass_spectrometry_tables"));
            return isDeactivated;
        }

        private bool IsTableDeactivated(string tableId, string categoryId)
        {
            if (IsCategoryDeactivated(categoryId))
                return true;

            // With no data item, the history table is always offered.
            if (m_DataItem != null) 
            {
                if ((tableId == "cm6history") && !HasCm6History(m_DataItem))
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// True if the item itself has history entries or, for a sequence, any direct child has
        /// them; deeper descendants are not checked.
        /// </summary>
        private bool HasCm6History(IDataItem dataItem)
        {
            if(dataItem.Cm6History.Any()) return true;
            ISequence sequence = dataItem as ISequence;
            if (sequence != null)
            {
                foreach (IDataItem child in sequence.Children)
                {
                    if (child.Cm6History.Any())
                        return true;
                }
            }
            return false;
        }

        #region Private Methods
        /// <summary>
        /// Load tables from the report table factory. 
        /// </summary>
        private void LoadTables()
        {
            listViewReportTypes.Items.Clear();
            listViewReportTypes.Groups.Clear();
            const string DEFAULT_IMAGE_KEY = "DefaultImage";
            // The fallback image is used by types that have no image of their own.
            imageListReportTypes.Images.Add(DEFAULT_IMAGE_KEY, Resources.Table_32x32);

            // Groups are keyed by category id, so each table type can find its group in the second
            // loop.
            Dictionary<string, ListViewGroup> groups = new Dictionary<string, ListViewGroup>();
            foreach (string categoryId in ReportTableFactory.AllCategoryIds)
            {
                if (!IsCategoryDeactivated(categoryId))
                {
                    string groupName = ReportTableFactory.GetTableCategoryName(categoryId);
                    ListViewGroup group = new ListViewGroup(groupName);
                    groups.Add(categoryId, group);
                    listViewReportTypes.Groups.Add(@group);
                }
            }

            foreach (string tableTypeId in ReportTableFactory.AllTableTypeIds)
            {
                string categoryId = ReportTableFactory.GetTableTypeCatagory(tableTypeId);
                if (!IsTableDeactivated(tableTypeId, categoryId))
                {
                    ListViewItem item = new ListViewItem();
                    Image image = ReportTableFactory.GetTableImage(tableTypeId);
                    string imageKey;
                    // A type's own image is added under its type id; otherwise the item uses the
                    // default key.
                    if (image != null && !imageListReportTypes.Images.ContainsKey(tableTypeId))
                    {
                        imageListReportTypes.Images.Add(tableTypeId, image);
                        imageKey = tableTypeId;
                    }
                    else
                    {
                        imageKey = DEFAULT_IMAGE_KEY;
                    }

                    item.Text = ReportTableFactory.GetTableTypeName(tableTypeId);
                    // The Tag holds the type id, which CloseDialogWithSelectedTableType reads
                    // back.
                    item.Tag = tableTypeId;
                    item.ImageKey = imageKey;
                    // A type whose category has no group stays ungrouped instead of causing an
                    // error.
                    if (groups.ContainsKey(categoryId))
                    {
                        item.Group = groups[categoryId];
                    }
                    listViewReportTypes.Items.Add(item);
                }
            }
        }
        #endregion

        public static string SelectTableType(IDataItem dataItem)
        {
            using (InsertReportDialog dialog = new InsertReportDialog(dataItem))
            {
                // Any result other than OK, including closing the window, yields null.
                if (dialog.ShowDialog() != DialogResult.OK)
                {
                    return null;
                }
                return dialog.SelectedTableType;
            }
        }
        public static string SelectTableType()
        {
            return SelectTableType(null);
        }

        /// <summary>
        /// Does nothing unless exactly one item is selected; setting DialogResult ends the modal
        /// dialog.
        /// </summary>
        private void CloseDialogWithSelectedTableType()
        {
            if (listViewReportTypes.SelectedItems.Count != 1)
            {
                return;
            }
            SelectedTableType = listViewReportTypes.SelectedItems[0].Tag as string;
            DialogResult = DialogResult.OK;
        }

        #region UI Events

        /// <summary>
        /// Close the dialog with selected value.
        /// Called when user selects a report and clicks insert report.
        /// </summary>
        /// <param name="sender">
        /// The sender.
        /// </param>
        /// <param name="e">
        /// The e.
        /// </param>
        private void buttonInsertReport_Click(object sender, EventArgs e)
        {
            if (listViewReportTypes.SelectedItems.Count != 1)
            {
                return;
            }
            CloseDialogWithSelectedTableType();
        }

        /// <summary>
        /// Enables insert button if a report is selected.
        /// Called when user change selection.
        /// </summary>
        /// <param name="sender">
        /// The sender.
        /// </param>
        /// <param name="e">
        /// The e.
        /// </param>
        private void listViewReportTypes_SelectedIndexChanged(object sender, EventArgs e)
        {
            // The Insert button is enabled only while exactly one item is selected.
            buttonAdvInsertReport.Enabled = (listViewReportTypes.SelectedItems.Count == 1);
        }

        /// <summary>
        /// Called when user double clicks one list view item.
        /// </summary>
        /// <param name="sender">
        /// The sender.
        /// </param>
        /// <param name="e">
        /// The e.
        /// </param>
        private void listViewReportTypes_DoubleClick(object sender, EventArgs e)
        {
            CloseDialogWithSelectedTableType();
        }
        
        private void OnHelpClicked(object sender, CancelEventArgs e)
        {
            // Cancelling the event stops the default help mode of Windows Forms; the form's
            // associated help topic is shown instead.
            e.Cancel = true;
            simpleHelpManagerProvider.Manager.DisplayTopicId(this, simpleHelpManagerProvider.GetAssociatedHelpTopic(this));
        }
        #endregion

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            // Disposes the designer's component container, which owns the image list, the
            // background panel and the help provider.
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new Container();
            System.ComponentModel.ComponentResourceManager resources = new ComponentResourceManager(typeof (InsertReportDialog));
            this.listViewReportTypes = new ListView();
            this.columnHeaderReportName = new ColumnHeader();
            this.imageListReportTypes = new ImageList(this.components);
            this.formBackgroundPanel1 = new FormBackgroundPanel(this.components);
            this.buttonAdvCancel = new Syncfusion.Windows.Forms.ButtonAdv();
            this.buttonAdvInsertReport = new Syncfusion.Windows.Forms.ButtonAdv();
            this.simpleHelpManagerProvider = new Mivotor.Chromeleon.Help.SimpleHelpManagerProvider(this.components);
            ((System.ComponentModel.ISupportInitialize)(this.formBackgroundPanel1)).BeginInit();
            this.formBackgroundPanel1.SuspendLayout();
            this.SuspendLayout();
            // 
            // listViewReportTypes
            // 
            this.listViewReportTypes.Activation = ItemActivation.OneClick;
            resources.ApplyResources(this.listViewReportTypes, "listViewReportTypes");
            this.simpleHelpManagerProvider.SetAssociatedHelpTopic(this.listViewReportTypes, ((Mivotor.Chromeleon.Help.HelpTopicId)(0)));
            this.listViewReportTypes.Columns.AddRange(new ColumnHeader[] {
            this.columnHeaderReportName});
            this.listViewReportTypes.HideSelection = false;
            this.listViewReportTypes.LargeImageList = this.imageListReportTypes;
            this.listViewReportTypes.MultiSelect = false;
            this.listViewReportTypes.Name = "listViewReportTypes";
            this.listViewReportTypes.ShowItemToolTips = true;
            this.listViewReportTypes.TileSize = new Size(64, 64);
            this.listViewReportTypes.UseCompatibleStateImageBehavior = false;
            this.listViewReportTypes.SelectedIndexChanged += new EventHandler(this.listViewReportTypes_SelectedIndexChanged);
            this.listViewReportTypes.DoubleClick += new EventHandler(this.listViewReportTypes_DoubleClick);
            // 
            // columnHeaderReportName
            // 
            resources.ApplyResources(this.columnHeaderReportName, "columnHeaderReportName");
            // 
            // imageListReportTypes
            // 
            this.imageListReportTypes.ColorDepth = ColorDepth.Depth24Bit;
            resources.ApplyResources(this.imageListReportTypes, "imageListReportTypes");
            this.imageListReportTypes.TransparentColor = Color.Transparent;
            // 
            // formBackgroundPanel1
            // 
            this.simpleHelpManagerProvider.SetAssociatedHelpTopic(this.formBackgroundPanel1, ((Mivotor.Chromeleon.Help.HelpTopicId)(0)));
            this.formBackgroundPanel1.BackgroundColor = new Syncfusion.Drawing.BrushInfo(Syncfusion.Drawing.GradientStyle.Vertical, Color.WhiteSmoke, Color.FromArgb(((int)(((byte)(231)))), ((int)(((byte)(243)))), ((int)(((byte)(255))))));
            this.formBackgroundPanel1.Border3DStyle = Border3DStyle.Etched;
            this.formBackgroundPanel1.Controls.Add(this.buttonAdvCancel);
            this.formBackgroundPanel1.Controls.Add(this.buttonAdvInsertReport);
            this.formBackgroundPanel1.Controls.Add(this.listViewReportTypes);
            resources.ApplyResources(this.formBackgroundPanel1, "formBackgroundPanel1");
            this.formBackgroundPanel1.Name = "formBackgroundPanel1";
            this.formBackgroundPanel1.Office2007ColorSchema = Syncfusion.Windows.Forms.Office2007Theme.Default;
            // 
            // buttonAdvCancel
            // 
            resources.ApplyResources(this.buttonAdvCancel, "buttonAdvCancel");
            this.buttonAdvCancel.Appearance = Syncfusion.Windows.Forms.ButtonAppearance.Metro;
            this.simpleHelpManagerProvider.SetAssociatedHelpTopic(this.buttonAdvCancel, ((Mivotor.Chromeleon.Help.HelpTopicId)(0)));
            this.buttonAdvCancel.DialogResult = DialogResult.Cancel;
            this.buttonAdvCancel.Name = "buttonAdvCancel";
            // 
            // buttonAdvInsertReport
            // 
            resources.ApplyResources(this.buttonAdvInsertReport, "buttonAdvInsertReport");
            this.buttonAdvInsertReport.Appearance = Syncfusion.Windows.Forms.ButtonAppearance.Metro;
            this.simpleHelpManagerProvider.SetAssociatedHelpTopic(this.buttonAdvInsertReport, ((Mivotor.Chromeleon.Help.HelpTopicId)(0)));
            this.buttonAdvInsertReport.Name = "buttonAdvInsertReport";
            this.buttonAdvInsertReport.Click += new EventHandler(this.buttonInsertReport_Click);
            // 
            // simpleHelpManagerProvider
            // 
            this.simpleHelpManagerProvider.SetAssociatedHelpTopic(this, Mivotor.Chromeleon.Help.HelpTopicId.UserInterface_Core_InsertReportWizard);
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = AutoScaleMode.Font;
            this.CancelButton = this.buttonAdvCancel;
            this.Controls.Add(this.formBackgroundPanel1);
            this.HelpButton = true;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "InsertReportDialog";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.HelpButtonClicked += new CancelEventHandler(this.OnHelpClicked);
            ((System.ComponentModel.ISupportInitialize)(this.formBackgroundPanel1)).EndInit();
            this.formBackgroundPanel1.ResumeLayout(false);
            this.ResumeLayout(false);

        }
        #endregion

        #region Windows Form Designer Fields

        /// <summary>
        /// Required designer variable.
        /// </summary>
        private IContainer components;
        /// <summary>
        /// LoadTables fills this list with one item per offered table type and the matching
        /// category groups.
        /// </summary>
        private ListView listViewReportTypes;
        private ColumnHeader columnHeaderReportName;
        private ImageList imageListReportTypes;
        private FormBackgroundPanel formBackgroundPanel1;
        private Syncfusion.Windows.Forms.ButtonAdv buttonAdvInsertReport;
        private Syncfusion.Windows.Forms.ButtonAdv buttonAdvCancel;
        private Mivotor.Chromeleon.Help.SimpleHelpManagerProvider simpleHelpManagerProvider;

        #endregion

    }
    #endregion

}
