/*
 * Shows the lines of a report log in a one-column details list, with icons for errors and warnings
 * and optional grouping chosen from a combo box. The public constructor stores the log. A subclass
 * adds GroupItem choices with AddToGroupByComboBox and picks one with SelectGroup, and the
 * resulting selection change runs FillListView. FillListView rebuilds the list and calls the
 * virtual AddToList once per log item. Overrides can place items in per-injection groups from
 * GetOrCreateAndAddListViewGroup and choose icons with the GetImageKey overloads.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using System.Globalization;
using Mivotor.Chromeleon.UserInterface.VisualComponents.BatchReporting.ReportLog;
using Mivotor.Chromeleon.UserInterface.VisualComponents.PrinterLayout.Properties;
using Mivotor.Chromeleon.Data;

namespace Mivotor.Chromeleon.UserInterface.VisualComponents.PrinterLayout.Views
{
    /// <summary>
    /// Dialog to display batch report log information.
    /// </summary>
    public class ReportLogDialog : Syncfusion.Windows.Forms.Office2007Form
    {
        #region Data Types

        /// <summary>
        /// A group-by choice for the combo box. ToString returns Name so the combo displays it.
        /// </summary>
        public class GroupItem
        {
            public string Name { get; private set; }

            public GroupItem(string name)
            {
                Name = name;
            }

            public override string ToString()
            {
                return Name;
            }
        }

        #endregion

        #region Fields

        /// <summary>
        /// Keys under which the constructor registers the icons in imageList. The GetImageKey
        /// overloads return them as ListViewItem image keys.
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

        private ReportLog m_ReportLog;
        private ListViewGroup m_DefaultListViewGroup;

        private IContainer components;
        private ListView listView;
        private ColumnHeader columnHeader1;
        private Button buttonClose;
        private Label labelGroupBy;
        private Syncfusion.Windows.Forms.Tools.ComboBoxAdv comboBoxGroup;
        private Mivotor.Common.Controls.SimpleBackgroundPanel simpleBackgroundPanel1;
        private ImageList imageList;

        /// <summary>
        /// Cleared by AddToGroupByComboBox while an item is added, so a selection change the combo
        /// raises during the add does not rebuild the list.
        /// </summary>
        private bool m_HandleGroupByComboboxEvents = true;

        #endregion

        #region Constructors

        protected ReportLogDialog()
        {
            InitializeComponent();

            imageList.Images.Add(ImageKey_InjectionBlank, Resources.InjectionBlank_16x16);
            imageList.Images.Add(ImageKey_InjectionMatrix, Resources.InjectionMatrix_16x16);
            imageList.Images.Add(ImageKey_InjectionSpiked, Resources.InjectionSpiked_16x16);
            imageList.Images.Add(ImageKey_InjectionStandard, Resources.InjectionStandard_16x16);
            imageList.Images.Add(ImageKey_InjectionUnknown, Resources.InjectionUnknown_16x16);
            imageList.Images.Add(ImageKey_InjectionUnspiked, Resources.InjectionUnspiked_16x16);
            imageList.Images.Add(ImageKey_InjectionValidation, Resources.InjectionValidation_16x16);
            imageList.Images.Add(ImageKey_Warning, Resources.Warning_16x16);
            imageList.Images.Add(ImageKey_Error, Resources.Error_16x16);

            listView.SmallImageList = imageList;

            // Header-less group that receives every item the base AddToList adds. FillListView
            // re-adds it after each clear.
            m_DefaultListViewGroup = new ListViewGroup(string.Empty);

            // Wired here, through the ListView property, rather than in InitializeComponent.
            ListView.KeyDown += new KeyEventHandler(OnListView_KeyDown);
        }

        public ReportLogDialog(ReportLog reportLog) : this()
        {
            m_ReportLog = reportLog;
        }

        #endregion

        #region Properties

        /// <summary>
        /// Gets the <see cref="ListView"/> control.
        /// </summary>
        protected ListView ListView
        {
            get
            {
                return listView;
            }
        }

        protected ListViewGroup DefaultListViewGroup
        {
            get
            {
                return m_DefaultListViewGroup;
            }
        }

        protected ImageList ImageList
        {
            get
            {
                return imageList;
            }
        }

        #endregion

        #region Methods

        protected void AddToGroupByComboBox(GroupItem groupItem)
        {
            m_HandleGroupByComboboxEvents = false;
            comboBoxGroup.Items.Add(groupItem);
            m_HandleGroupByComboboxEvents = true;
        }

        protected void SelectGroup(GroupItem groupItem)
        {
            // Leaves event handling on, so a change of selection rebuilds the list through
            // OnSelectedIndexChanged.
            comboBoxGroup.SelectedItem = groupItem;
        }

        protected void FillListView(GroupItem groupBy)
        {
            // Groups are cleared together with items, so groups from a previous grouping do not
            // linger. The default group is then added first so AddToList can always use it.
            ListView.Items.Clear();
            ListView.Groups.Clear();

            ListView.Groups.Add(m_DefaultListViewGroup);
            ListView.ShowGroups = true;
            foreach (var logItem in m_ReportLog.LogItems)
                AddToList(logItem, groupBy);

            // Headers are hidden when the default group is the only one. Example: with the base
            // AddToList every item lands in the default group, Count is 1 and the list shows flat.
            // One extra injection group makes Count 2, and the headers stay visible.
            if (ListView.Groups.Contains(m_DefaultListViewGroup) && ListView.Groups.Count == 1)
                ListView.ShowGroups = false;
        }

        protected virtual void AddToList(LogItem logItem, GroupItem groupItem)
        {
            // Ignores groupItem and puts every item into the default group, with the icon for its
            // log type.
            ListView.Items.Add(new ListViewItem(logItem.ToString(), GetImageKey(logItem.LogItemType), DefaultListViewGroup));
        }

        protected ListViewGroup GetOrCreateAndAddListViewGroup(IInjection injection)
        {
            // Linear search matching Tag against the injection with ==. The default group's Tag is
            // not set in this class, so that group is not returned for a non-null injection.
            foreach (ListViewGroup group in ListView.Groups)
            {
                if (group.Tag == injection)
                    return group;
            }

            // The header is the resource format applied with the current culture to the injection
            // name. The tag lets later calls find this group.
            ListViewGroup newGroup = new ListViewGroup(
                string.Format(CultureInfo.CurrentCulture, Resources.BatchReportLog_InjectionGroup, injection.Name));
            newGroup.Tag = injection;

            ListView.Groups.Add(newGroup);

            return newGroup;
        }

        protected string GetImageKey(IInjection injection)
        {
            // The injection type value is unwrapped and cast through int to SampleType. A value
            // outside the listed cases falls to the default and yields an empty key instead of
            // throwing.
            switch ((SampleType)(int)injection.Type.Value.Value)
            {
                case SampleType.Blank: 
                    return ImageKey_InjectionBlank;

                case SampleType.Matrix: 
                    return ImageKey_InjectionMatrix;

                case SampleType.Spiked: 
                    return ImageKey_InjectionSpiked;

                case SampleType.Standard: 
                    return ImageKey_InjectionStandard;

                case SampleType.Unspiked: 
                    return ImageKey_InjectionUnspiked;

                case SampleType.Validation: 
                    return ImageKey_InjectionValidation;

                case SampleType.Unknown: 
                    return ImageKey_InjectionUnknown;

                default: 
                    return string.Empty;
            }
        }

        protected static string GetImageKey(LogItemType itemType)
        {
            switch (itemType)
            {
                // Info lines get an empty key, as do unlisted types. Only Error and Warning map to
                // registered icons.
                case LogItemType.Info: return string.Empty;
                case LogItemType.Error: return ImageKey_Error;
                case LogItemType.Warning: return ImageKey_Warning;
                default: return string.Empty;
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }
        #endregion

        #region Events

        private void OnSelectedIndexChanged(object sender, EventArgs e)
        {
            if (!m_HandleGroupByComboboxEvents)
                return;

            FillListView(comboBoxGroup.SelectedItem as GroupItem);
        }

        private void buttonClose_Click(object sender, EventArgs e)
        {
            Close();
        }

        private void OnResizeListView(object sender, EventArgs e)
        {
            // Keeps the single column 30 pixels narrower than the list, and skips a negative
            // result. Example: width 400 sets 370, while width 20 leaves the column unchanged.
            int colWidth = listView.Width - 30;
            if (colWidth >= 0)
                columnHeader1.Width = colWidth;
        }

        private void OnListView_KeyDown(object sender, KeyEventArgs e)
        {
            //check if both the Control and C keys were pressed at the same time?
            if (e.Control && e.KeyCode == Keys.C)
            {
                // Copies every item, not only the selected ones. The text is built by reading the
                // clipboard back and appending each time. Each item adds its group header line and
                // then one line per subitem, where the first subitem holds the item's own text. A
                // final empty line ends the block.
                Clipboard.Clear();
                //Add the text to the clipboard
                foreach (ListViewItem item in ListView.Items)
                {
                    Clipboard.SetText(Clipboard.GetText() + item.Group.Header + Environment.NewLine);
                    foreach (ListViewItem.ListViewSubItem subItem in item.SubItems)
                        Clipboard.SetText(Clipboard.GetText() + subItem.Text + Environment.NewLine);
                }

                Clipboard.SetText(Clipboard.GetText() + Environment.NewLine);
            }
        }
        #endregion

        #region Windows Form Designer generated code

        /// <summary>
        /// Designer-generated layout. It wires the combo's SelectedIndexChanged to
        /// OnSelectedIndexChanged, the list's Resize to OnResizeListView and the Close button's
        /// Click to buttonClose_Click.
        /// </summary>
        private void InitializeComponent()
        {
            components = new Container();
            ComponentResourceManager resources = new ComponentResourceManager(typeof(ReportLogDialog));
            listView = new ListView();
            columnHeader1 = new ColumnHeader();
            buttonClose = new Button();
            labelGroupBy = new Label();
            comboBoxGroup = new Syncfusion.Windows.Forms.Tools.ComboBoxAdv();
            simpleBackgroundPanel1 = new Mivotor.Common.Controls.SimpleBackgroundPanel();
            imageList = new ImageList(components);
            ((ISupportInitialize)comboBoxGroup).BeginInit();
            simpleBackgroundPanel1.SuspendLayout();
            SuspendLayout();
            // 
            // listView
            // 
            resources.ApplyResources(listView, "listView");
            listView.Columns.AddRange(new ColumnHeader[] { columnHeader1 });
            listView.FullRowSelect = true;
            listView.HeaderStyle = ColumnHeaderStyle.None;
            listView.MultiSelect = false;
            listView.Name = "listView";
            listView.ShowItemToolTips = true;
            listView.UseCompatibleStateImageBehavior = false;
            listView.View = View.Details;
            listView.Resize += new EventHandler(OnResizeListView);
            // 
            // columnHeader1
            // 
            resources.ApplyResources(columnHeader1, "columnHeader1");
            // 
            // buttonClose
            // 
            resources.ApplyResources(buttonClose, "buttonClose");
            buttonClose.Name = "buttonClose";
            buttonClose.UseVisualStyleBackColor = true;
            buttonClose.Click += new EventHandler(buttonClose_Click);
            // 
            // labelGroupBy
            // 
            resources.ApplyResources(labelGroupBy, "labelGroupBy");
            labelGroupBy.Name = "labelGroupBy";
            // 
            // comboBoxGroup
            // 
            resources.ApplyResources(comboBoxGroup, "comboBoxGroup");
            comboBoxGroup.BackColor = Color.FromArgb(234, 242, 251);
            comboBoxGroup.DropDownStyle = ComboBoxStyle.DropDownList;
            comboBoxGroup.Name = "comboBoxGroup";
            comboBoxGroup.Office2007ColorTheme = (Syncfusion.Windows.Forms.Office2007Theme)(-1);
            comboBoxGroup.Style = Syncfusion.Windows.Forms.VisualStyle.Office2007;
            comboBoxGroup.SelectedIndexChanged += new EventHandler(OnSelectedIndexChanged);
            // 
            // simpleBackgroundPanel1
            // 
            simpleBackgroundPanel1.BackColor = Color.FromArgb(231, 243, 255);
            simpleBackgroundPanel1.Controls.Add(listView);
            simpleBackgroundPanel1.Controls.Add(comboBoxGroup);
            simpleBackgroundPanel1.Controls.Add(buttonClose);
            simpleBackgroundPanel1.Controls.Add(labelGroupBy);
            resources.ApplyResources(simpleBackgroundPanel1, "simpleBackgroundPanel1");
            simpleBackgroundPanel1.Name = "simpleBackgroundPanel1";
            simpleBackgroundPanel1.Office2007ColorSchema = (Syncfusion.Windows.Forms.Office2007Theme)(-1);
            // 
            // imageList
            // 
            imageList.ColorDepth = ColorDepth.Depth32Bit;
            resources.ApplyResources(imageList, "imageList");
            imageList.TransparentColor = Color.Transparent;
            // 
            // ReportLogDialog
            // 
            resources.ApplyResources(this, "$this");
            AutoScaleMode = AutoScaleMode.Font;
            Controls.Add(simpleBackgroundPanel1);
            MaximizeBox = false;
            MinimizeBox = false;
            Name = "ReportLogDialog";
            ShowIcon = false;
            ShowInTaskbar = false;
            ((ISupportInitialize)comboBoxGroup).EndInit();
            simpleBackgroundPanel1.ResumeLayout(false);
            simpleBackgroundPanel1.PerformLayout();
            ResumeLayout(false);
        }

        #endregion
    }
}
