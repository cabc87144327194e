/*
 * Shows a two-part picker for creating an item of a given type. One part holds XML templates read
 * from a folder beside the application. The other holds existing items of that type taken from a
 * parent item. InitializeTemplatePicker stores the type and parent, sets the header texts, scans
 * the template folder recursively into XmlTemplateItem objects, and turns each template and each
 * existing item into a button inside a box named after its category. Both button lists share one
 * selection, m_SelectedButton: the click handlers set it before raising the public events, and the
 * Selected properties read it back. The link in the existing-items box opens an object picker and
 * reports the chosen item through the double-click event.
 */
using Mivotor.Chromeleon.Data;
using Mivotor.Chromeleon.Data.Common;
using Mivotor.Chromeleon.UserInterface.CommonControls.ObjectPicker;
using Mivotor.Common.Controls;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using System.Xml;
using Mivotor.Chromeleon.CommonControls.Properties;
using Syncfusion.Drawing;
using Syncfusion.Windows.Forms;
using Syncfusion.Windows.Forms.Tools;

namespace Mivotor.Chromeleon.CommonControls.TemplatePicker
{
    public sealed class TemplatePickerControl : UserControl
    {
        public static readonly string ProcessingMethodLayoutTemplateCategoryId = "ProcessingMethodLayoutTemplateCategoryId";
        private const int ButtonHeight = 25;
        private const string IndexFileName = "index.xml";
        /// <summary>
        /// Copied from the designer panel's colour once InitializeComponent has run. It is then
        /// used for both task bars, for the control itself and for every category panel created
        /// later, so all backgrounds match.
        /// </summary>
        private readonly Color c_BackColor;
        private ItemTypeId m_ItemTypeId;
        private IParentItem m_ParentItem;
        /// <summary>
        /// The buttons currently shown for templates and for existing items. They are replaced on
        /// each InitializeTemplatePicker call and stay null until the first one, which SelectButton
        /// tolerates.
        /// </summary>
        private IList<ButtonAdv> m_XmlTemplateButtonList;
        private IList<ButtonAdv> m_ExistingDataButtonList;
        /// <summary>
        /// One link label shared by the existing-item boxes. A WinForms control has a single
        /// parent, so adding it to a newly created box's panel moves it there.
        /// </summary>
        private readonly LinkLabel m_OpenLinkLabel;
        private ToolTip m_ToolTip;
        /// <summary>
        /// The button highlighted as selected, shared across both lists. Its Tag decides which of
        /// the two Selected properties returns a value.
        /// </summary>
        private ButtonAdv m_SelectedButton;

        private IContainer components;
        private GradientLabel gradientLabelExistingDataItems;
        private GradientLabel gradientLabelXmlTemplateHeaderText;
        private XPTaskBar xpTaskBarXmlTemplates;
        private XPTaskBar xpTaskBarExistingDataItems;
        private SimpleBackgroundPanel panelExistingDataItems;

        /// <summary>
        /// This event is raised if a button for a xml template is selected
        /// </summary>
        public event EventHandler<XmlTemplateButtonClickedEventArgs> XmlTemplateButtonClicked;
        
        /// <summary>
        /// This event is raised if a button for a data item is selected
        /// </summary>
        public event EventHandler<DataItemSelectedEventArgs> DataItemButtonClicked;

        /// <summary>
        /// This event is raised if a button for a xml template is double-clicked
        /// </summary>
        public event EventHandler<XmlTemplateButtonClickedEventArgs> XmlTemplateButtonDoubleClicked;
        
        /// <summary>
        /// This event is raised if a button for a data item is double-clicked
        /// </summary>
        public event EventHandler<DataItemSelectedEventArgs> DataItemButtonDoubleClicked;

        /// <summary>
        /// Constructor of TemplatePickerControl
        /// </summary>
        public TemplatePickerControl()
        {
            InitializeComponent();
            m_OpenLinkLabel = new LinkLabel
                                  {
                                      Text = Resources.OpenObjectPicker,
                                      Image = Resources.Open_16x16,
                                      ImageAlign = System.Drawing.ContentAlignment.MiddleLeft
                                  };
            m_OpenLinkLabel.LinkClicked += OnOpenLinkLabel_LinkClicked;
            m_OpenLinkLabel.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            
            // InitializeComponent must run before this line, because panelExistingDataItems is
            // created there.
            c_BackColor = panelExistingDataItems.BackColor;
            xpTaskBarXmlTemplates.BackColor = c_BackColor;
            xpTaskBarExistingDataItems.BackColor = c_BackColor;
            BackColor = c_BackColor;
            m_ToolTip = new ToolTip();
        }

        /// <summary>
        /// Initializes the TemplatePicker 
        /// </summary>
        /// <param name="itemTypeId">item type to filter</param>
        public void InitializeTemplatePicker(ItemTypeId itemTypeId)
        {
            // Without a parent no existing items are listed; only the empty box with the open link
            // is shown.
            InitializeTemplatePicker(itemTypeId, null);
        }

        /// <summary>
        /// Initializes the TemplatePicker 
        /// </summary>
        /// <param name="itemTypeId">item type to filter</param>
        /// <param name="parent">parent item object</param>
        public void InitializeTemplatePicker(ItemTypeId itemTypeId, IParentItem parent)
        {
            // Both values are kept for the object picker, which filters by this type and starts at
            // the parent's URL.
            m_ItemTypeId = itemTypeId;
            m_ParentItem = parent;

            InitializeHeaderText(itemTypeId);
            // Only ProcessingMethod and ReportDefinition map to a folder. For any other type the
            // folder is null, the item list comes back null and no template buttons appear.
            InitializeXmlCategoryList(GetXmlTemplateFolder(itemTypeId));
            InitializeExistingDataItemList(itemTypeId, parent);
        }

        /// <summary>
        /// Shows a modal object picker filtered to the stored item type and returns the item at the
        /// first selected URL. It returns null when the dialog is cancelled, when nothing is
        /// selected, or when an exception occurs; in that last case the exception's message is
        /// shown in a message box.
        /// </summary>
        private IDataItem GetDataItemByObjectPicker()
        {
            IDataItem selectedDataItem = null;
            try
            {
                using (var objectPickerDlg = new ObjectPickerDialog())
                {
                    if(m_ParentItem != null)
                        objectPickerDlg.InitialUrl = m_ParentItem.Url;
                    objectPickerDlg.AddFilter(m_ItemTypeId);
                    objectPickerDlg.PickMode = PickMode.OpenItem;
                    objectPickerDlg.PickButtonText = Resources.ObjectPicker_OpenButton;
                    objectPickerDlg.Title = Resources.ObjectPicker_OpenButton;
                    if (objectPickerDlg.ShowDialog() == DialogResult.OK)
                    {
                        if (objectPickerDlg.SelectedUrls.Count > 0)
                        {
                            var url = objectPickerDlg.SelectedUrls[0];
                            // Only the first selected URL is used, and the item is looked up
                            // through ItemCache.
                            selectedDataItem = ItemCache.GetItem(url);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
            return selectedDataItem;
        }

        /// <summary>
        /// Selects a data item button
        /// </summary>
        /// <param name="dataItem">item to select</param>
        /// <returns>true if a button was selected</returns>
        public bool SelectDataItemButton(IDataItem dataItem)
        {
            // InitializeTemplatePicker must have run first, since it creates
            // m_ExistingDataButtonList. Matching is by instance, via ==, against the
            // ExistingDataCategoryItem in each button's Tag. SelectButton is skipped when the
            // match is already selected, but true is still returned. No events are raised.
            foreach (var button in m_ExistingDataButtonList)
            {
                var dataItemType = button.Tag as ExistingDataCategoryItem;
                if (dataItemType != null && dataItemType.DataItem == dataItem)
                {
                    if (m_SelectedButton != button)
                        SelectButton(button);
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Provides the information from the XML Template that were displayed on the selected button
        /// </summary>
        public XmlTemplateItem SelectedXmlTemplateItem
        {
            // Null when nothing is selected or when the selected button belongs to an existing
            // item.
            get { return m_SelectedButton != null ? m_SelectedButton.Tag as XmlTemplateItem : null; }
        }

        /// <summary>
        /// Provides the information from the data item that were displayed on the selected button
        /// </summary>
        public IDataItem SelectedDataItem
        {
            // Null when nothing is selected or when the selected button holds a template.
            get { var item = m_SelectedButton != null ? m_SelectedButton.Tag as ExistingDataCategoryItem : null; return item != null ? item.DataItem : null; }
        }

        private void OnXmlTemplateButtonClick(object sender, EventArgs e)
        {
            // Only buttons whose Tag is an XmlTemplateItem react. The button is selected before
            // the event fires, so handlers already see it through SelectedXmlTemplateItem.
            var item = (sender as Button).Tag as XmlTemplateItem;
            if (item != null)
            {
                SelectButton(sender as ButtonAdv);

                if (XmlTemplateButtonClicked != null)
                    XmlTemplateButtonClicked(this, new XmlTemplateButtonClickedEventArgs(item));
            }
        }

        private void OnXmlTemplateButtonDoubleClick(object sender, EventArgs e)
        {
            // Selects the button as a single click does, then raises the double-click event
            // instead of the click event.
            var item = (sender as Button).Tag as XmlTemplateItem;
            if (item != null)
            {
                SelectButton(sender as ButtonAdv);

                if (XmlTemplateButtonDoubleClicked != null)
                    XmlTemplateButtonDoubleClicked(this, new XmlTemplateButtonClickedEventArgs(item));
            }
        }

        private void OnExistingDataItemButtonClick(object sender, EventArgs e)
        {
            var button = sender as Button;
            // Selection is updated before DataItemButtonClicked fires, so SelectedDataItem already
            // returns this item inside the handler.
            var item = button.Tag as ExistingDataCategoryItem;
            if (item != null)
            {
                SelectButton(button as ButtonAdv);

                if (DataItemButtonClicked != null)
                    DataItemButtonClicked(this, new DataItemSelectedEventArgs(item.DataItem));
            }
        }

        private void OnExistingDataItemButtonDoubleClick(object sender, System.EventArgs e)
        {
            var button = sender as Button;
            var item = button.Tag as ExistingDataCategoryItem;
            if (item != null)
            {
                SelectButton(button as ButtonAdv);
                
                if (DataItemButtonDoubleClicked != null)
                    DataItemButtonDoubleClicked(this, new DataItemSelectedEventArgs(item.DataItem));
            }
        }

        private void OnOpenLinkLabel_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            // An item chosen in the object picker is reported through DataItemButtonDoubleClicked,
            // just like a double-clicked item button. The button selection does not change, and
            // nothing is raised when the dialog yields null.
            var selectedDataItem = GetDataItemByObjectPicker();
            if (selectedDataItem != null && DataItemButtonDoubleClicked != null)
                DataItemButtonDoubleClicked(this, new DataItemSelectedEventArgs(selectedDataItem));
        }

        private void OnButtonMouseLeave(object sender, EventArgs e)
        {
            var button = sender as ButtonAdv;
            if (button != null)
            {
                // Hides the tooltip and drops the hover highlight, except on the selected button,
                // which has to stay highlighted.
                m_ToolTip.Hide(button);
                
                if (m_SelectedButton == null || m_SelectedButton != button)
                    NormalizeButton(button);
            }
        }

        private void OnButtonMouseEnter(object sender, EventArgs e)
        {
            var button = sender as ButtonAdv;
            if (button != null)
            {
                var category = button.Tag as ICategoryItem;
                // The tooltip is reassigned only when its text differs from the item's
                // Description, so repeated hovers leave it as it is.
                if (category != null && !string.Equals(m_ToolTip.GetToolTip(button), category.Description))
                    m_ToolTip.SetToolTip(button, category.Description);

                HightlightButton(button);
            }
        }

        /// <summary>
        /// Sizes the template boxes from the task bar height, depending on how many boxes it holds.
        /// With one box, its child panel gets the height minus 70 and scrolling is off: a height of
        /// 500 gives 430. With two boxes, only the last one is resized, to the height minus 170
        /// minus half its Y position: 600 with Y 200 gives 330. With more boxes, each gets the
        /// height divided by the count, minus 70: 600 with 3 boxes gives 130.
        /// </summary>
        private void OnResize(object sender, EventArgs e)
        {
            if (xpTaskBarXmlTemplates == null)
                return;
            
            if (xpTaskBarXmlTemplates.Controls.Count == 1)
            {
                var group = xpTaskBarXmlTemplates.Controls[0] as XPTaskBarBox;
                group.PreferredChildPanelHeight = xpTaskBarXmlTemplates.Height - 70;
                xpTaskBarXmlTemplates.AutoScroll = false;
                return;
            }
            
            if (xpTaskBarXmlTemplates.Controls.Count == 2)
            {
                var group = xpTaskBarXmlTemplates.Controls[xpTaskBarXmlTemplates.Controls.Count - 1] as XPTaskBarBox;
                group.PreferredChildPanelHeight = xpTaskBarXmlTemplates.Height - 170 - group.Location.Y / 2;
                xpTaskBarXmlTemplates.AutoScroll = true;
                return;
            }

            if (xpTaskBarXmlTemplates.Controls.Count > 2)
            {
                int panelHeight = xpTaskBarXmlTemplates.Height / xpTaskBarXmlTemplates.Controls.Count - 70;

                foreach (Control control in xpTaskBarXmlTemplates.Controls)
                {
                    var group = control as XPTaskBarBox;
                    if (group != null)
                        group.PreferredChildPanelHeight = panelHeight;
                }

                xpTaskBarXmlTemplates.AutoScroll = true;
                return;
            }

            xpTaskBarXmlTemplates.AutoScroll = true;
        }

        /// <summary>
        /// Parses an index file into one Templates object per &lt;Templates&gt; element found
        /// anywhere in the document. An element needs a non-empty DisplayCategoryName attribute;
        /// CategoryId is optional. Each TemplateInfo child needs non-empty FileName, ImageName and
        /// DisplayName elements, while Description defaults to empty. Entries lacking any required
        /// element are dropped, but the category is kept even when none of its entries survive. Any
        /// exception, such as malformed XML, is swallowed, and the categories collected up to that
        /// point are returned.
        /// </summary>
        private static IEnumerable<Templates> GetTemplateInfos(FileInfo indexFile, string templateCategoryId = null)
        {
            var templateInfos = new List<Templates>();
            try
            {
                XmlDocument xmlDoc = new XmlDocument();
                xmlDoc.Load(indexFile.FullName);
                var templatesList = xmlDoc.SelectNodes("//Templates");
                if (templatesList == null)
                    return null;

                foreach (XmlNode el in templatesList)
                {
                    var itemtemplates = new List<TemplateInfo>();
                    if (el == null || el.Attributes == null)
                        continue;

                    var attribute = el.Attributes.GetNamedItem("DisplayCategoryName");
                    if (attribute == null)
                        continue;

                    var displayCategoryName = attribute.InnerText;
                    var attribute2 = el.Attributes.GetNamedItem("CategoryId");
                    var catId = attribute2 != null ? attribute2.InnerText : null;
                    if (string.IsNullOrEmpty(displayCategoryName))
                        continue;

                    // The filter ignores case and lets categories without a CategoryId through.
                    // With the filter "abc", a CategoryId of "ABC" or none at all is kept, while
                    // "xyz" is skipped. A null filter keeps every category.
                    if (templateCategoryId != null && catId != null && !string.Equals(templateCategoryId, catId, StringComparison.InvariantCultureIgnoreCase))
                        continue;

                    var nodeList = el.SelectNodes("TemplateInfo");
                    if (nodeList == null)
                        continue;

                    foreach (XmlNode node in nodeList)
                    {
                        string description = string.Empty;
                        var fileName = node.SelectSingleNode("FileName");
                        if (fileName == null)
                            continue;

                        var imageName = node.SelectSingleNode("ImageName");
                        if (imageName == null)
                            continue;

                        var dispName = node.SelectSingleNode("DisplayName");
                        if (dispName == null)
                            continue;

                        var descNode = node.SelectSingleNode("Description");
                        if (descNode != null)
                            description = descNode.InnerText;

                        if (string.IsNullOrEmpty(fileName.InnerText) || string.IsNullOrEmpty(imageName.InnerText) || string.IsNullOrEmpty(dispName.InnerText))
                            continue;

                        var templateInfo = new TemplateInfo(fileName.InnerText, dispName.InnerText, imageName.InnerText, description);
                        itemtemplates.Add(templateInfo);
                    }
                    var templates = new Templates(catId, displayCategoryName, itemtemplates);
                    templateInfos.Add(templates);
                }
            }
            catch (Exception)
            {
            }

            return templateInfos;
        }

        /// <summary>
        /// Read all XML Template information from the directory
        /// </summary>
        /// <param name="templateFolder">folder of the XML Templates</param>
        /// <param name="templateCategoryId">category id to filter</param>
        /// <returns>the list of all XML Template information.</returns>
        public static IEnumerable<XmlTemplateItem> GetXmlTemplateItemList(string templateFolder, string templateCategoryId = null)
        {
            // Returns null rather than an empty list when the folder is missing or the path is
            // null; InitializeXmlCategoryList checks for this.
            IList<XmlTemplateItem> itemList = null;
            if (Directory.Exists(templateFolder))
            {
                DirectoryInfo dir = new DirectoryInfo(templateFolder);
                itemList = new List<XmlTemplateItem>();
                GetXmlTemplateCategoryItemList(templateFolder, dir, itemList, templateCategoryId);
            }
            return itemList;
        }

        /// <summary>
        /// Read all data items from the project
        /// </summary>
        /// <param name="itemTypeId">item type to be loaded</param>
        /// <param name="parent">project, report, or instrument item object</param>
        /// <returns>the list of data items</returns>
        private static IEnumerable<ExistingDataCategoryItem> GetExistingDataItemList(ItemTypeId itemTypeId, IParentItem parent)
        {
            // Wraps each child of the matching kind together with its 16x16 icon. For any other
            // item type the list stays empty. parent must not be null; the only caller checks
            // this.
            var itemList = new List<ExistingDataCategoryItem>();
            switch (itemTypeId)
            {
                case ItemTypeId.ReportDefinition:
                    foreach (var reportDef in parent.Children.ReportDefinitions)
                    {
                        itemList.Add(new ExistingDataCategoryItem(reportDef, Resources.ReportDefinition_16x16));
                    }
                    break;
                case ItemTypeId.ProcessingMethod:
                    foreach (var procMeth in parent.Children.ProcessingMethods)
                    {
                        itemList.Add(new ExistingDataCategoryItem(procMeth, Resources.ProcessingMethod_16x16));
                    }
                    break;
                case ItemTypeId.SpectraLibrary:
                    foreach (var procMeth in parent.Children.SpectraLibraries)
                    {
                        itemList.Add(new ExistingDataCategoryItem(procMeth, Resources.SpectralLibrary_16x16));
                    }
                    break;
                case ItemTypeId.InstrumentMethod:
                    foreach (var instrMeth in parent.Children.InstrumentMethods)
                    {
                        itemList.Add(new ExistingDataCategoryItem(instrMeth, Resources.InstrumentMethod_16x16));
                    }
                    break;
                case ItemTypeId.ElectronicReport:
                    foreach (var eRep in parent.Children.ElectronicReports)
                    {
                        itemList.Add(new ExistingDataCategoryItem(eRep, Resources.ElectronicReport_16x16));
                    }
                    break;
            }
            return itemList;
        }

        /// <summary>
        /// Adds to itemList the templates of dir and, by recursion, those of every subfolder, so
        /// each folder's own index.xml describes the files in that folder. Entries listed in the
        /// index are added first, and their file names are remembered in loadedXmlFiles. Without a
        /// category filter, every other .xml file in the folder is then added too, and the set
        /// ensures an indexed file is not added twice. The set is rebuilt per folder, so a name
        /// only matches index entries of the same folder.
        /// </summary>
        private static void GetXmlTemplateCategoryItemList(string templateFolder, DirectoryInfo dir, IList<XmlTemplateItem> itemList, string templateCategoryId = null)
        {
            HashSet<string> loadedXmlFiles = new HashSet<string>();
            FileInfo indexFile = dir.GetFiles(IndexFileName).FirstOrDefault();
            if (indexFile != null)
            {
                var templates = GetTemplateInfos(indexFile, templateCategoryId);
                if (templates != null)
                {
                    foreach (var itemTemplate in templates)
                    {
                        var displayCategoryName = itemTemplate.DisplayCategoryName;
                        var catId = itemTemplate.CategoryId;
                        foreach (var item in itemTemplate.Items)
                        {
                            // Index entries whose XML file is absent are skipped. A missing image
                            // is replaced by a 1x1 placeholder bitmap, so every item has an image.
                            var xmlFileName = Path.Combine(dir.FullName, item.FileName);

                            if (File.Exists(xmlFileName))
                            {
                                StreamReader sr = new StreamReader(xmlFileName);
                                XmlDocument xmlDoc = new XmlDocument();
                                xmlDoc.Load(sr);
                                sr.Close();
                                Bitmap imageIndex = null;
                                string imagePath = Path.Combine(dir.FullName, item.ImageName);

                                if (File.Exists(imagePath))
                                {
                                    using (FileStream imgfs = new FileStream(imagePath, FileMode.Open, FileAccess.Read))
                                    {
                                        imageIndex = new Bitmap(imgfs);
                                    }
                                }
                                else
                                {
                                    imageIndex = new Bitmap(1, 1);
                                }

                                var dispalyName = item.DisplayName;
                                // The same bitmap is passed for both image arguments of the item.
                                var templateItem = new XmlTemplateItem(catId, displayCategoryName, dispalyName, xmlDoc, imageIndex, imageIndex, item.Description);
                                itemList.Add(templateItem);

                                loadedXmlFiles.Add(item.FileName);
                            }
                        }
                    }
                }
            }

            // for the time being, we will still read really old style xml templates
            if (templateCategoryId == null)
            {
                // Files directly in the template folder fall under the general category name;
                // files in a subfolder fall under that subfolder's name. With a root of
                // ...\ProcessingMethodTemplates, a file in ...\ProcessingMethodTemplates\Basic
                // goes to "Basic". Trailing separators are trimmed and case is ignored so that
                // both spellings of the root compare equal.
                var isRootFolder = string.Equals(dir.FullName.TrimEnd(Path.DirectorySeparatorChar), Path.GetFullPath(templateFolder).TrimEnd(Path.DirectorySeparatorChar), StringComparison.OrdinalIgnoreCase);
                foreach (var file in dir.GetFiles())
                {
                    // Only the exact extension ".xml" counts, and index.xml itself is excluded by
                    // an exact-case name comparison.
                    if (file.Extension != ".xml")
                        continue;
                    
                    if (string.Equals(file.Name, IndexFileName)) 
                        continue;
                    
                    if (loadedXmlFiles.Contains(file.Name))
                        continue;

                    var category = isRootFolder ? Resources.GeneralCategoryName : dir.Name;

                    StreamReader sr = new StreamReader(file.FullName);
                    XmlDocument xmlDoc = new XmlDocument();
                    xmlDoc.Load(sr);
                    sr.Close();
                    // The preview image is expected beside the file with the same base name: a.xml
                    // uses a.png. When that image is absent, a 1x1 bitmap is used.
                    var path = file.FullName.Replace(file.Extension, ".png");
                    Bitmap imageIndex = null;
                    if (File.Exists(path))
                    {
                        using (FileStream imgfs = new FileStream(path, FileMode.Open, FileAccess.Read))
                        {
                            imageIndex = new Bitmap(imgfs);
                        }
                    }
                    if (imageIndex == null)
                        imageIndex = new Bitmap(1, 1);
                    // The display name is the file name without its extension, so "Standard.xml"
                    // becomes "Standard". These items are created without a category id.
                    var itemName = file.Name.Replace(file.Extension, string.Empty);
                    var item = new XmlTemplateItem(null, category, itemName, xmlDoc, imageIndex, imageIndex);
                    itemList.Add(item);
                }
            }

            // Each subfolder gets the same treatment, including its own index.xml and its
            // remaining .xml files.
            foreach (var subDir in dir.GetDirectories())
            {
                GetXmlTemplateCategoryItemList(templateFolder, subDir, itemList, templateCategoryId);
            }
        }

        private void InitializeHeaderText(ItemTypeId itemTypeId)
        {
            // Only ProcessingMethod and ReportDefinition have header texts; any other type clears
            // both labels.
            switch (itemTypeId)
            {
                case ItemTypeId.ProcessingMethod:
                    gradientLabelXmlTemplateHeaderText.Text = Resources.TemplatePicker_XmlTemplateHeaderText_ProcessingMethod;
                    gradientLabelExistingDataItems.Text = Resources.TemplatePicker_ExistingTemplatesHeaderText_ProcessingMethod;
                    break;
                case ItemTypeId.ReportDefinition:
                    gradientLabelXmlTemplateHeaderText.Text = Resources.TemplatePicker_XmlTemplateHeaderText_ReportDefinition;
                    gradientLabelExistingDataItems.Text = Resources.TemplatePicker_ExistingTemplatesHeaderText_ReportDefinition;
                    break;
                default:
                    gradientLabelXmlTemplateHeaderText.Text = string.Empty;
                    gradientLabelExistingDataItems.Text = string.Empty;
                    break;
            }
        }

        private void InitializeXmlCategoryList(string xmlTemplateFolder)
        {
            // Rebuilds the template side. It removes the old boxes, detaches handlers from the old
            // buttons, then creates one button per item, grouped into category boxes in item
            // order.
            xpTaskBarXmlTemplates.Controls.Clear();
            if (m_XmlTemplateButtonList != null)
            {
                foreach (var btn in m_XmlTemplateButtonList)
                {
                    UnhookEvents(btn);
                }
            }
            m_XmlTemplateButtonList = new List<ButtonAdv>();

            var itemList = GetXmlTemplateItemList(xmlTemplateFolder);
            if (itemList != null)
            {
                foreach (var item in itemList)
                {
                    var xmlItem = item as XmlTemplateItem;
                    if (xmlItem != null)
                    {
                        var btn = AddCategoryItemButton(xmlItem, xpTaskBarXmlTemplates);
                        btn.Click += OnXmlTemplateButtonClick;
                        btn.DoubleClick += OnXmlTemplateButtonDoubleClick;
                        m_XmlTemplateButtonList.Add(btn);
                    }
                }
            }
        }

        private void InitializeExistingDataItemList(ItemTypeId itemTypeId, IParentItem parent)
        {
            // Rebuilds the existing-item side in the same way. When there is no parent or no
            // matching child, a single unnamed box is created instead of buttons.
            xpTaskBarExistingDataItems.Controls.Clear();
            if (m_ExistingDataButtonList != null)
            {
                foreach (var btn in m_ExistingDataButtonList)
                {
                    UnhookEvents(btn);
                }
            }
            m_ExistingDataButtonList = new List<ButtonAdv>();

            var itemList = new List<ExistingDataCategoryItem>();
            if (parent != null)
                itemList.AddRange(GetExistingDataItemList(itemTypeId, parent).ToList());

            if (itemList.Count == 0)
            {
                // create empty category so that the open link label is shown
                CreateExistingDataCategory(string.Empty, xpTaskBarExistingDataItems);
            }
            else
            {
                foreach (var item in itemList)
                {
                    var dataItem = item as ExistingDataCategoryItem;
                    if (dataItem != null)
                    {
                        var btn = AddCategoryItemButton(dataItem, xpTaskBarExistingDataItems);
                        btn.Click += OnExistingDataItemButtonClick;
                        btn.DoubleClick += OnExistingDataItemButtonDoubleClick;
                        m_ExistingDataButtonList.Add(btn);
                    }
                }
            }

            // set a fix height, because it is not anchored.
            var group = xpTaskBarExistingDataItems.Controls[0] as XPTaskBarBox;
            // The task bar holds at least one box at this point: either the unnamed box or the box
            // of the first button. Each item counts 30 pixels, plus the link's height, so 4 items
            // give 120 plus that height.
            group.PreferredChildPanelHeight = itemList.Count * 30 + m_OpenLinkLabel.Height;
        }

        /// <summary>
        /// Creates a box with a collapsible header titled with the category and an auto-scrolling
        /// panel of the same name; AddCategoryItemButton later finds that panel by this name. A
        /// FlowLayout arranges the buttons added to the panel from the near edge. The box is added
        /// to the given task bar.
        /// </summary>
        private XPTaskBarBox CreateXmlTemplateCategory(string name, XPTaskBar xpTaskBar)
        {
            var xpTaskBarItem = new XPTaskBarBox();
            var panel = new Panel();
            xpTaskBarItem.Name = name;
            xpTaskBarItem.AnimationDelay = 0;
            xpTaskBarItem.PreferredChildPanelHeight = 150;
            xpTaskBarItem.HitTaskBoxArea = false;
            xpTaskBarItem.Location = new System.Drawing.Point(0, 0);
            xpTaskBarItem.Text = name;
            xpTaskBarItem.ShowCollapseButton = true;
            xpTaskBarItem.DrawFocusRect = false;
            xpTaskBarItem.TabStop = false;
            xpTaskBarItem.ToggleByButton = false;
            xpTaskBarItem.HeaderDirection = XPTaskBarBox.HeaderDirectionFormat.Down;
            xpTaskBarItem.Controls.Add(panel);

            panel.AutoScroll = true;
            panel.Name = name;
            panel.BackColor = this.c_BackColor;
            var flowLayout = new FlowLayout();
            flowLayout.ContainerControl = panel;
            flowLayout.Alignment = FlowAlignment.Near;
            xpTaskBar.Controls.Add(xpTaskBarItem);

            return xpTaskBarItem;
        }

        /// <summary>
        /// Works like CreateXmlTemplateCategory, but the box has no header text or collapse button
        /// and starts as tall as the task bar. Its panel receives m_OpenLinkLabel, which moves the
        /// link out of any earlier box.
        /// </summary>
        private XPTaskBarBox CreateExistingDataCategory(string name, XPTaskBar xpTaskBar)
        {
            var xpTaskBarItem = new XPTaskBarBox();
            var panel = new Panel();
            xpTaskBarItem.Name = name;
            xpTaskBarItem.AnimationDelay = 0;
            xpTaskBarItem.PreferredChildPanelHeight = xpTaskBar.Height;
            xpTaskBarItem.HitTaskBoxArea = false;
            xpTaskBarItem.Location = new System.Drawing.Point(0, 0);
            xpTaskBarItem.Text = string.Empty;
            xpTaskBarItem.ShowCollapseButton = false;
            xpTaskBarItem.DrawFocusRect = false;
            xpTaskBarItem.TabStop = false;
            xpTaskBarItem.Controls.Add(panel);

            panel.AutoScroll = true;
            panel.Name = name;
            panel.BackColor = this.c_BackColor;
            panel.Controls.Add(m_OpenLinkLabel);
            var flowLayout = new FlowLayout();
            flowLayout.ContainerControl = panel;
            flowLayout.Alignment = FlowAlignment.Near;
            xpTaskBar.Controls.Add(xpTaskBarItem);

            return xpTaskBarItem;
        }

        private ButtonAdv AddCategoryItemButton(ICategoryItem item, XPTaskBar xpTaskBar)
        {
            // Finds the box whose Name equals the item's category and creates it on first use, so
            // items of one category share a box in order of arrival. Null is returned only for an
            // item that is neither a template nor an existing item.
            var group = xpTaskBar.Controls
                .Cast<Control>()
                .Where(control => control.Name == item.CategoryName)
                .Select(control => control as XPTaskBarBox)
                .FirstOrDefault();

            if (group == null)
            {
                if (item is XmlTemplateItem)
                {
                    group = CreateXmlTemplateCategory(item.CategoryName, xpTaskBar);
                }
                else if (item is ExistingDataCategoryItem)
                {
                    group = CreateExistingDataCategory(item.CategoryName, xpTaskBar);
                }
            }

            if (group == null)
                return null;

            ButtonAdv button = new TemplateButton();
            button.UseVisualStyle = true;
            button.Appearance = ButtonAppearance.Gray;
            button.BorderStyleAdv = ButtonAdvBorderStyle.None;
            button.MouseEnter += OnButtonMouseEnter;
            button.MouseLeave += OnButtonMouseLeave;
            button.Image = item.Image;

            if (item is XmlTemplateItem)
            {
                // Template buttons have a fixed 104x135 size with the text at the bottom. Images
                // taller than 72 pixels are aligned to the top: a 96-pixel image goes to the top,
                // while a 48-pixel one stays centred.
                button.ImageAlign = item.Image.Height > 72 ? System.Drawing.ContentAlignment.TopCenter : System.Drawing.ContentAlignment.MiddleCenter;
                button.Size = new System.Drawing.Size(104, 135);
                button.TextAlign = System.Drawing.ContentAlignment.BottomCenter;
            }
            else if (item is ExistingDataCategoryItem)
            {
                button.ImageAlign = System.Drawing.ContentAlignment.MiddleLeft;
                // Existing-item buttons are rows 25 pixels high, spanning the task bar width minus
                // 10 and anchored to both sides.
                button.Size = new System.Drawing.Size(xpTaskBar.Width - 10, ButtonHeight);
                button.Anchor = AnchorStyles.Left | AnchorStyles.Right;
                button.TextImageRelation = TextImageRelation.ImageBeforeText;
            }

            button.Name = item.Name;
            button.TabIndex = 8;
            button.AutoEllipsis = true;
            button.Text = item.Name;
            // Tag carries the item; the click, hover and selection code all read it back from
            // here.
            button.Tag = item;

            // Boxes made by the two Create methods contain a panel named after the category. A box
            // found by that name without such a panel raises this exception.
            if (!group.Controls.ContainsKey(item.CategoryName))
                throw new Exception("Panel of category box was not found");

            var panel = group.Controls[item.CategoryName] as Panel;
            panel.Controls.Add(button);

            return button;
        }

        private static string GetXmlTemplateFolder(ItemTypeId itemTypeId)
        {
            // Both folders lie under the application's startup path. Any other type gets null,
            // which leads to an empty template list.
            switch (itemTypeId)
            {
                case ItemTypeId.ProcessingMethod:
                    return Path.Combine(Application.StartupPath, "ProcessingMethodTemplates");
                case ItemTypeId.ReportDefinition:
                    return Path.Combine(Application.StartupPath, "ReportDefinitionTemplates");
                default:
                    return null;
            }
        }

        private void UnhookEvents(ButtonAdv button)
        {
            // Detaches every handler this control may attach. Removing a handler that was never
            // attached does nothing, so one call serves both kinds of button.
            button.Click -= OnXmlTemplateButtonClick;
            button.Click -= OnExistingDataItemButtonClick;
            button.MouseEnter -= OnButtonMouseEnter;
            button.MouseLeave -= OnButtonMouseLeave;
            button.DoubleClick -= OnXmlTemplateButtonDoubleClick;
            button.DoubleClick -= OnExistingDataItemButtonDoubleClick;
        }

        private void SelectButton(ButtonAdv button)
        {
            // Keeps a single selection across both lists: the given button is highlighted and
            // every other button is reset, which also clears hover highlights left on them.
            // Passing null resets every button.
            m_SelectedButton = button;

            if (m_XmlTemplateButtonList != null)
            {
                foreach (var b in m_XmlTemplateButtonList)
                {
                    if (b != button)
                        NormalizeButton(b);
                    else
                        HightlightButton(b);
                }
            }

            if (m_ExistingDataButtonList != null)
            {
                foreach (var b in m_ExistingDataButtonList)
                {
                    if (b != button)
                        NormalizeButton(b);
                    else
                        HightlightButton(b);
                }
            }
        }

        private static void HightlightButton(ButtonAdv button)
        {
            // The Office look marks hovered and selected buttons; NormalizeButton restores the
            // plain gray look.
            button.Appearance = ButtonAppearance.Office;
            button.BorderStyleAdv = ButtonAdvBorderStyle.Office;
        }

        private static void NormalizeButton(ButtonAdv button)
        {
            button.Appearance = ButtonAppearance.Gray;
            button.BorderStyleAdv = ButtonAdvBorderStyle.None;
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Builds the two header labels, the template task bar and the panel that holds the
        /// existing-item task bar, applying their sizes and positions from resources. It also hooks
        /// Resize to OnResize. Layout stays suspended, and the task bars stay in BeginInit, until
        /// everything has been added.
        /// </summary>
        private void InitializeComponent()
        {
            var resources = new ComponentResourceManager(typeof(TemplatePickerControl));
            gradientLabelExistingDataItems = new GradientLabel();
            gradientLabelXmlTemplateHeaderText = new GradientLabel();
            xpTaskBarXmlTemplates = new XPTaskBar();
            xpTaskBarExistingDataItems = new XPTaskBar();
            panelExistingDataItems = new SimpleBackgroundPanel();
            ((ISupportInitialize)xpTaskBarXmlTemplates).BeginInit();
            ((ISupportInitialize)xpTaskBarExistingDataItems).BeginInit();
            panelExistingDataItems.SuspendLayout();
            SuspendLayout();

            resources.ApplyResources(gradientLabelExistingDataItems, "gradientLabelExistingDataItems");
            gradientLabelExistingDataItems.BackgroundColor = new BrushInfo(GradientStyle.BackwardDiagonal, new[] { Color.White, Color.FromArgb(197, 200, 207), Color.White });
            gradientLabelExistingDataItems.BorderSides = Border3DSide.Left | Border3DSide.Top | Border3DSide.Right | Border3DSide.Bottom;
            gradientLabelExistingDataItems.BorderStyle = Border3DStyle.Bump;
            gradientLabelExistingDataItems.Name = "gradientLabelExistingDataItems";

            resources.ApplyResources(gradientLabelXmlTemplateHeaderText, "gradientLabelXmlTemplateHeaderText");
            gradientLabelXmlTemplateHeaderText.BackgroundColor = new BrushInfo(GradientStyle.BackwardDiagonal, new[] { Color.White, Color.FromArgb(197, 200, 207), Color.White });
            gradientLabelXmlTemplateHeaderText.BorderSides = Border3DSide.Left | Border3DSide.Top | Border3DSide.Right | Border3DSide.Bottom;
            gradientLabelXmlTemplateHeaderText.BorderStyle = Border3DStyle.Bump;
            gradientLabelXmlTemplateHeaderText.Name = "gradientLabelXmlTemplateHeaderText";

            resources.ApplyResources(xpTaskBarXmlTemplates, "xpTaskBarXmlTemplates");
            xpTaskBarXmlTemplates.AutoPersistStates = false;
            xpTaskBarXmlTemplates.BackColor = Color.WhiteSmoke;
            xpTaskBarXmlTemplates.MinimumSize = new Size(0, 0);
            xpTaskBarXmlTemplates.Name = "xpTaskBarXmlTemplates";
            xpTaskBarXmlTemplates.Office2007ColorScheme = Office2007Theme.Managed;
            xpTaskBarXmlTemplates.VerticalPadding = 22;

            xpTaskBarExistingDataItems.AutoPersistStates = false;
            resources.ApplyResources(xpTaskBarExistingDataItems, "xpTaskBarExistingDataItems");
            xpTaskBarExistingDataItems.BackColor = Color.WhiteSmoke;
            xpTaskBarExistingDataItems.MinimumSize = new Size(0, 0);
            xpTaskBarExistingDataItems.Name = "xpTaskBarExistingDataItems";
            xpTaskBarExistingDataItems.Office2007ColorScheme = Office2007Theme.Managed;
            xpTaskBarExistingDataItems.VerticalPadding = 20;

            resources.ApplyResources(panelExistingDataItems, "panelExistingDataItems");
            panelExistingDataItems.Controls.Add(xpTaskBarExistingDataItems);
            panelExistingDataItems.Name = "panelExistingDataItems";
            panelExistingDataItems.Office2007ColorSchema = Office2007Theme.Managed;

            resources.ApplyResources(this, "$this");
            AutoScaleMode = AutoScaleMode.Font;
            BackColor = Color.WhiteSmoke;
            Controls.Add(xpTaskBarXmlTemplates);
            Controls.Add(gradientLabelXmlTemplateHeaderText);
            Controls.Add(gradientLabelExistingDataItems);
            Controls.Add(panelExistingDataItems);
            Name = "TemplatePickerControl";
            Resize += OnResize;
            ((ISupportInitialize)xpTaskBarXmlTemplates).EndInit();
            ((ISupportInitialize)xpTaskBarExistingDataItems).EndInit();
            panelExistingDataItems.ResumeLayout(false);
            ResumeLayout(false);
        }

        /// <summary>
        /// One category read from an index file: an optional id, the display name, and a copy of
        /// its parsed entries.
        /// </summary>
        private class Templates
        {
            public Templates(string categoryId, string displayCategoryName, IEnumerable<TemplateInfo> items)
            {
                CategoryId = categoryId;
                DisplayCategoryName = displayCategoryName;
                m_Items = new List<TemplateInfo>(items);
            }

            public string CategoryId { get; private set; }

            public string DisplayCategoryName { get; set; }

            private List<TemplateInfo> m_Items;

            public IEnumerable<TemplateInfo> Items
            {
                get { return m_Items; }
            }
        }

        /// <summary>
        /// One entry of an index file. The file and image names are combined with the index's
        /// folder, and Description is empty when the index gives none.
        /// </summary>
        private class TemplateInfo
        {
            public TemplateInfo(string fileName, string displayName, string imageName, string description)
            {
                DisplayName = displayName;
                FileName = fileName;
                ImageName = imageName;
                Description = description;
            }

            public string DisplayName { get; set; }

            public string ImageName { get; set; }

            public string FileName { get; set; }

            public string Description { get; set; }
        }
    }
}
