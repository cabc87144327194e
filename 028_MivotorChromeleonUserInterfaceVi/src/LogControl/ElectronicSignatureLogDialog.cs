/*
 * Shows the entries of an ElectronicSignatureLog as a single-column list in a WinForms dialog. The
 * public constructor stores the log and calls FillListView, which resets the list and passes each
 * log item to AddToList. An entry tied to a data item goes into a group for that item's type,
 * which GetOrCreateAndAddListViewGroup finds by the group's Tag or creates. Every other entry goes
 * into an unnamed default group. GetImageKey chooses each row's icon from keys that the protected
 * constructor has loaded into the dialog's own image list.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using Mivotor.Chromeleon.Data;
using Mivotor.Chromeleon.Data.Common;
using Mivotor.Chromeleon.UserInterface.CommonControls.ContainedObjects;
using Mivotor.Chromeleon.UserInterface.VisualComponents.BatchReporting.ReportLog;

namespace Mivotor.Chromeleon.UserInterface.VisualComponents.ElectronicReportView.LogControl
{
    public class ElectronicSignatureLogDialog : Syncfusion.Windows.Forms.Office2007Form
    {
        #region Nested Types

        /// <summary>
        /// Holds a display name; ToString returns it, so a control that renders its items through
        /// ToString shows the name.
        /// </summary>
        public class GroupItem
        {
            #region Constructors

            public GroupItem(string name)
            {
                this.Name = name;
            }

            #endregion

            #region Properties

            public string Name { get; private set; }

            #endregion

            #region Methods

            public override string ToString()
            {
                return this.Name;
            }

            #endregion
        }

        #endregion

        #region Constants

        /// <summary>
        /// Keys into imageList; the warning and error keys are registered by the protected
        /// constructor and returned by GetImageKey.
        /// </summary>
        private const string ImageKey_InjectionBlank = "{Blank}";
        private const string ImageKey_InjectionMatrix = "{Matrix}";
        private const string ImageKey_InjectionSpiked = "{Spiked}";
        private const string ImageKey_InjectionStandard = "{Standard}";
        private const string ImageKey_InjectionUnknown = "{Unknown}";
        private const string ImageKey_InjectionUnspiked = "{Unspiked}";
        private const string ImageKey_InjectionValidation = "{Validation}";

        private const string ImageKey_Warning = "{Warning}";
        private const string ImageKey_Error = "{Error}";

        #endregion

        #region Fields

        private System.Windows.Forms.ImageList imageList;
        private System.ComponentModel.IContainer components;
        private ElectronicSignatureLog m_SignatureLog;
        private System.Windows.Forms.ListView listView;
        private System.Windows.Forms.ColumnHeader columnHeader1;
        private System.Windows.Forms.ListViewGroup m_DefaultListViewGroup;
        private System.Windows.Forms.Button buttonClose;
        private Mivotor.Common.Controls.SimpleBackgroundPanel simpleBackgroundPanel1;
        /// <summary>
        /// When false, OnSelectedIndexChanged returns without refilling the list.
        /// </summary>
        private bool m_HandleGroupByComboboxEvents = true;

        #endregion

        #region Constructors

        /// <summary>
        /// Copies every image from ContainedObjectType.ImageList under its own key, so keys from
        /// ContainedObjectType.GetDefaultImageKey resolve in this list too. It then adds the
        /// warning and error images and creates the empty-header default group.
        /// </summary>
        protected ElectronicSignatureLogDialog()
        {
            this.InitializeComponent();

            foreach (string key in ContainedObjectType.ImageList.Images.Keys)
            {
                this.imageList.Images.Add(key, ContainedObjectType.ImageList.Images[key]);
            }

            this.imageList.Images.Add(ImageKey_Warning, Properties.Resources.Warning_16x16);
            this.imageList.Images.Add(ImageKey_Error, Properties.Resources.Error_16x16);

            this.listView.SmallImageList = this.imageList;

            this.m_DefaultListViewGroup = new ListViewGroup(string.Empty);
        }

        /// <summary>
        /// Chains to the protected constructor so the image list is populated before FillListView
        /// adds rows that reference its keys.
        /// </summary>
        public ElectronicSignatureLogDialog(string title, ElectronicSignatureLog signatureLog) : this()
        {
            this.Text = title;
            this.m_SignatureLog = signatureLog;

            this.FillListView();
        }

        #endregion

        #region Properties

        private ListView ListView
        {
            get
            {
                return this.listView;
            }
        }

        private ListViewGroup DefaultListViewGroup
        {
            get
            {
                return this.m_DefaultListViewGroup;
            }
        }

        private ImageList ImageList
        {
            get
            {
                return this.imageList;
            }
        }

        #endregion

        #region Methods

        private void FillListView()
        {
            // Groups are cleared along with items and the default group re-added, so AddToList's
            // fallback group always belongs to the list being filled.
            this.ListView.Items.Clear();
            this.ListView.Groups.Clear();
            this.ListView.Groups.Add(this.m_DefaultListViewGroup);
            this.ListView.ShowGroups = true;

            foreach (LogItem logItem in this.m_SignatureLog.LogItems)
            {
                this.AddToList(logItem);
            }

            // Group headers are hidden when the default group is the only group, for example a log
            // of plain messages. A single data-item entry adds a second group and keeps the
            // headers visible.
            if (this.ListView.Groups.Contains(this.m_DefaultListViewGroup) && this.ListView.Groups.Count == 1)
            {
                this.ListView.ShowGroups = false;
            }
        }

        private void AddToList(LogItem logItem)
        {
            ListViewGroup group = null;

            // Only DataItemLogEntry carries a data item; other log items leave group null and fall
            // through to the default group.
            var dataItemLogEntry = logItem as DataItemLogEntry;

            if (dataItemLogEntry != null)
            {
                group = this.GetOrCreateAndAddListViewGroup(dataItemLogEntry.DataItem);
            }

            if (group == null)
            {
                group = this.DefaultListViewGroup;
            }

            var item = new ListViewItem(logItem.Message, GetImageKey(logItem), group);

            // Error rows get red text in addition to the error icon from GetImageKey.
            if (logItem.LogItemType == LogItemType.Error)
            {
                item.ForeColor = Color.Red;
            }

            this.ListView.Items.Add(item);
        }

        protected ListViewGroup GetOrCreateAndAddListViewGroup(IDataItem dataItem)
        {
            // The lookup uses the runtime type of the data item, so subclasses map to their own
            // registered entry.
            var itemType = ItemTypeCollection.KnownTypes[dataItem.GetType()];

            // Tag holds an object, so == compares references. Two entries whose data items map to
            // the same itemType instance therefore share one group, and the second entry creates
            // nothing.
            foreach (ListViewGroup group in this.ListView.Groups)
            {
                if (group.Tag == itemType)
                {
                    return group;
                }
            }

            // The group header is the type's plural name, and Tag stores the type so later lookups
            // can find this group.
            var wrappingMivotorGroup = new ListViewGroup(itemType.PluralName);

            wrappingMivotorGroup.Tag = itemType;
            this.ListView.Groups.Add(wrappingMivotorGroup);

            return wrappingMivotorGroup;
        }


        private static string GetImageKey(LogItem logItem)
        {
            // Error and warning take precedence over the data item's own icon. An error entry that
            // carries a data item still shows the error image.
            switch (logItem.LogItemType)
            {
                case LogItemType.Error:
                    return ImageKey_Error;
                case LogItemType.Warning:
                    return ImageKey_Warning;
                default:
                    var dataItemLogEntry = logItem as DataItemLogEntry;
                    if (dataItemLogEntry != null)
                    {
                        return ContainedObjectType.GetDefaultImageKey(dataItemLogEntry.DataItem);
                    }

                    return string.Empty;
            }
        }



        /// <summary>
        /// Rebuilds the whole list from m_SignatureLog rather than updating individual rows.
        /// </summary>
        private void OnSelectedIndexChanged(object sender, EventArgs e)
        {
            if (!this.m_HandleGroupByComboboxEvents)
                return;
            FillListView();
        }

        private void buttonClose_Click(object sender, EventArgs e)
        {
            this.Close();
        }

        private void OnResizeListView(object sender, EventArgs e)
        {
            // The single column fills the list minus a 30-pixel margin, e.g. a 400-pixel list
            // gives a 370-pixel column. A list narrower than 30 pixels leaves the width unchanged,
            // so it is never set negative.
            int width = this.listView.Width - 30;

            if (width >= 0)
            {
                this.columnHeader1.Width = width;
            }
        }

        #endregion

        #region Dispose

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            // The components container, which owns imageList, is disposed only on an explicit
            // Dispose call and not from a finalizer.
            if (disposing)
            {
                if (components != null)
                {
                    components.Dispose();
                }
            }
            base.Dispose(disposing);
        }

        #endregion

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ElectronicSignatureLogDialog));
            this.listView = new System.Windows.Forms.ListView();
            this.columnHeader1 = new System.Windows.Forms.ColumnHeader();
            this.buttonClose = new System.Windows.Forms.Button();
            this.simpleBackgroundPanel1 = new Mivotor.Common.Controls.SimpleBackgroundPanel();
            this.imageList = new System.Windows.Forms.ImageList(this.components);
            this.simpleBackgroundPanel1.SuspendLayout();
            this.SuspendLayout();
            // 
            // listView
            // 
            resources.ApplyResources(this.listView, "listView");
            this.listView.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.columnHeader1});
            this.listView.FullRowSelect = true;
            this.listView.HeaderStyle = System.Windows.Forms.ColumnHeaderStyle.None;
            this.listView.MultiSelect = false;
            this.listView.Name = "listView";
            this.listView.ShowItemToolTips = true;
            this.listView.UseCompatibleStateImageBehavior = false;
            this.listView.View = System.Windows.Forms.View.Details;
            this.listView.Resize += new System.EventHandler(this.OnResizeListView);
            // 
            // columnHeader1
            // 
            resources.ApplyResources(this.columnHeader1, "columnHeader1");
            // 
            // buttonClose
            // 
            resources.ApplyResources(this.buttonClose, "buttonClose");
            this.buttonClose.Name = "buttonClose";
            this.buttonClose.UseVisualStyleBackColor = true;
            this.buttonClose.Click += new System.EventHandler(this.buttonClose_Click);
            // 
            // simpleBackgroundPanel1
            // 
            this.simpleBackgroundPanel1.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(231)))), ((int)(((byte)(243)))), ((int)(((byte)(255)))));
            this.simpleBackgroundPanel1.Controls.Add(this.listView);
            this.simpleBackgroundPanel1.Controls.Add(this.buttonClose);
            resources.ApplyResources(this.simpleBackgroundPanel1, "simpleBackgroundPanel1");
            this.simpleBackgroundPanel1.Name = "simpleBackgroundPanel1";
            this.simpleBackgroundPanel1.Office2007ColorSchema = Syncfusion.Windows.Forms.Office2007Theme.Default;
            // 
            // imageList
            // 
            this.imageList.ColorDepth = System.Windows.Forms.ColorDepth.Depth32Bit;
            resources.ApplyResources(this.imageList, "imageList");
            this.imageList.TransparentColor = System.Drawing.Color.Transparent;
            // 
            // ElectronicSignatureLogDialog
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.simpleBackgroundPanel1);
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "ElectronicSignatureLogDialog";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.simpleBackgroundPanel1.ResumeLayout(false);
            this.ResumeLayout(false);

        }

        #endregion
    }
}
