/*
 * Shows a modal dialog that lists processing methods and the spectral library URIs each one
 * references. The list is a two-level tree with a Name and a Location column. The public
 * constructor applies the icon and buttons, sets the caption and message, and copies the
 * references into a list. Initialize then builds the tree, sizes the columns to their text and
 * starts an availability check. That check runs on a BackgroundWorker and returns the URIs it
 * could not resolve, and the completion handler puts a warning icon on the matching nodes.
 * m_PendingRequest links CheckAvailability and the completion handler, so a request made while the
 * worker is busy runs after it finishes.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Globalization;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using Mivotor.Chromeleon.Common;
using Mivotor.Chromeleon.Data;
using Mivotor.Chromeleon.Data.Common;
using Mivotor.Chromeleon.UserInterface.DataTypeControls.ObjectAudittrail;
using Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.Frame.Properties;
using Mivotor.Common.Controls;
using Mivotor.Common.Utilities;
using LidorSystems.IntegralUI;
using LidorSystems.IntegralUI.Lists;
using LidorSystems.IntegralUI.Lists.Collections;
using LidorSystems.IntegralUI.Style;
using log4net;
using Syncfusion.Windows.Forms;

namespace Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.Frame.Utilities
{
  /// <summary>
  /// Base dialog for showing a list of spectral libraries that are referenced from 
  /// a processing method.
  /// </summary>
  public class LibraryReferenceDlg : Office2007Form
  {
    #region Constants

    /// <summary>
    /// Keys for the four images in TreeImageList; node icons are found with IndexOfKey on these
    /// keys, so each one must match an image added there.
    /// </summary>
    private const string ProcessingMethodId = "ProcessingMethod";
    private const string SpectralLibraryId = "SpectralLibrary";
    private const string WarningId = "Warning";
    private const string ErrorId = "Error";
    /// <summary>
    /// Written between the caption, the message and the reference list in the text that Ctrl+C
    /// copies.
    /// </summary>
    private const string SeparatorLine = @"---------------------------";

    #endregion

    #region Static section

    // Get a logger
    private static readonly ILog s_Logger = LogManager.GetLogger(typeof(LibraryReferenceDlg));

    #endregion

    #region Non-public section

    /// <summary>
    /// Only one run at a time is possible, so CheckAvailability tests IsBusy before starting it.
    /// </summary>
    private readonly BackgroundWorker m_AvailabilityWorker = new BackgroundWorker();
    private ImageList m_TreeImageList;
    /// <summary>
    /// Set when a check is requested while the worker is busy; the completion handler clears it and
    /// starts one more check, so several requests made during a run lead to a single rerun.
    /// </summary>
    private bool m_PendingRequest;

    #endregion

    #region Overrides of Form

    /// <summary>
    /// Dialog constructor.
    /// </summary>
    protected LibraryReferenceDlg()
    {
      // Must come first, because the handler below attaches to a control created there.
      InitializeComponent();

      m_AffectedItems.MouseDoubleClick += OnAffectedItemsMouseDoubleClick;

      m_AvailabilityWorker.WorkerSupportsCancellation = true;
      m_AvailabilityWorker.DoWork += OnAvailabilityWorkerDoWork;
      m_AvailabilityWorker.RunWorkerCompleted += OnAvailabilityWorkerRunWorkerCompleted;
    }

    /// <summary>
    /// Dialog constructor with an OK button and an information icon.
    /// </summary>
    public LibraryReferenceDlg(string caption, string message, IEnumerable<LibraryReferenceInfo> referenceInfos)
      : this(caption, message, referenceInfos, LibraryReferenceDlgButtons.Ok, LibraryReferenceDlgIcon.Information)
    {
    }

    /// <summary>
    /// Dialog constructor.
    /// </summary>
    public LibraryReferenceDlg(string caption, string message, IEnumerable<LibraryReferenceInfo> referenceInfos,
      LibraryReferenceDlgButtons buttons, LibraryReferenceDlgIcon icon)
      : this()
    {
      // HandleIcon and HandleButtons throw ArgumentOutOfRangeException for an unknown enum value,
      // so a bad argument fails before any content is set.
      HandleIcon(icon);
      HandleButtons(buttons);
      Caption = caption;
      Message = message;
      // Copied to a list so the input is enumerated only once; Initialize, CheckAvailability and
      // the clipboard copy all walk it again later.
      ReferenceInfos = referenceInfos.ToList();
      // Runs last because it needs ReferenceInfos and the tree images.
      Initialize();
    }

    private void OnAvailabilityWorkerRunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
    {
      // The worker can finish after the dialog has closed; in that case no control is touched.
      if (!IsDisposed)
      {
        m_CheckingPanel.Visible = false;

        if (!e.Cancelled)
        {
          // On an error the icons stay as they are, but a pending request still runs, because that
          // check sits outside this branch.
          if (e.Error == null)
          {
            // Update item icons in tree
            IList<Uri> missing = e.Result as IList<Uri>;

            // An empty result means every library resolved, so no node changes.
            if (missing != null && missing.Count > 0)
            {
              UpdateIcons(missing, m_AffectedItems.Nodes);
            }
          }

          if (m_PendingRequest)
          {
            m_PendingRequest = false;
            CheckAvailability();
          }
        }
      }
    }

    /// <summary>
    /// Runs on the worker thread and reads only its argument, the set of URIs, so it touches no
    /// form state; the result is the list of URIs that did not resolve to a spectral library.
    /// </summary>
    private static void OnAvailabilityWorkerDoWork(object sender, DoWorkEventArgs e)
    {
      List<Uri> missing = new List<Uri>();
      HashSet<Uri> libUris = e.Argument as HashSet<Uri>;

      if (libUris != null)
      {
        // Each run uses its own ItemCache, which is set as Current for this thread and disposed
        // when the loop ends.
        using (ItemCache itemCache = new ItemCache()) // Let ItemCache know, we're in Visual Component thread here!
        {
          // Guarantee thread ownership of the ItemCache.
          ItemCache.Current = itemCache;

          foreach (Uri uri in libUris)
          {
            // Relative URIs are skipped, so they are never reported as missing.
            if (uri.IsAbsoluteUri)
            {
              try
              {
                IDataItem item;

                // A URI counts as missing when no item is found, when the item is not an
                // ISpectraLibrary, or when a DataException is thrown; any other exception ends the
                // run and arrives as e.Error.
                if (ItemCache.TryGetItem(uri, out item))
                {
                  ISpectraLibrary library = item as ISpectraLibrary;

                  if (library == null)
                  {
                    missing.Add(uri);
                  }
                }
                else
                {
                  missing.Add(uri);
                }
              }
              catch (Mivotor.Chromeleon.Data.Exceptions.DataException dataEx)
              {
                s_Logger.Error(dataEx);

                missing.Add(uri);
              }              
            }
          }
        }
      }      

      // Always a list, empty if nothing is missing or the argument was not a HashSet<Uri>.
      e.Result = missing;
    }

    /// <summary>
    /// Opened from the context menu, which Initialize attaches only to library nodes; it works on
    /// the selected node, whose Tag holds the library URI.
    /// </summary>
    private void OnShowDataAuditTrailClick(object sender, EventArgs e)
    {
      TreeListViewNode node = m_AffectedItems.SelectedNode;
      if (node != null)
      {
        Uri uri = node.Tag as Uri;
        if (uri != null)
        {
          ObjectAudittrail.Instance.OpenObjectAudittrail(uri);
        }
      }
    }

    private void OnAffectedItemsMouseDoubleClick(object sender, MouseEventArgs e)
    {
      if (e.Button == MouseButtons.Left)
      {
        // The node under the pointer, not the selected node, is used.
        TreeListViewNode node = m_AffectedItems.GetNodeAt(e.Location);

        if (node != null)
        {
          Uri uri = node.Tag as Uri;

          if (uri != null)
          {
            Cursor currentCursor = Cursor;

            try
            {
              Cursor = Cursors.WaitCursor;

              // The item's existence is checked first; if it exists, the registered IUriHandler
              // opens it, otherwise an error box is shown.
              if (ItemCache.TryExists(uri))
              {
                // Open the DataType
                IUriHandler uriHandler = ServiceLocator.GetService<IUriHandler>();
                uriHandler.ProcessUri(uri);
              }
              else
              {
                MessageBox.Show(Resources.LibraryReferenceOpenItemFailedText, 
                  Resources.LibraryReferenceOpenItemFailedCaption, 
                  MessageBoxButtons.OK, 
                  MessageBoxIcon.Error);
              }
            }
            catch { }
            finally
            {
              // The previous cursor comes back whether the open succeeds, fails or throws.
              Cursor = currentCursor;
            }
          }
        }
      }
    }

    ///<summary>
    ///Processes a command key.
    ///</summary>
    ///<returns>
    ///true if the character was processed by the control; otherwise, false.
    ///</returns>
    ///<param name="msg">A <see cref="T:System.Windows.Forms.Message"></see>, passed by reference, that represents the window message to process.</param>
    ///<param name="keyData">One of the <see cref="T:System.Windows.Forms.Keys"></see> values that represents the key to process.</param>
    protected override bool ProcessCmdKey(ref Message msg, Keys keyData)
    {
      // Ctrl+C is taken at form level, so it copies the whole dialog whichever control has focus;
      // returning true stops further handling of the key.
      if (keyData == (Keys.Control | Keys.C))
      {
        CopyDialogContentToClipboard();
        return true;
      }
      return base.ProcessCmdKey(ref msg, keyData);
    }

    #endregion

    #region Public section

    /// <summary>
    /// The caption of the dialog.
    /// </summary>
    public string Caption
    {
      get
      {
        return Text;
      }
      set
      {
        Text = value;
      }
    }

    /// <summary>
    /// The message Shown above the list.
    /// </summary>
    public string Message
    {
      get
      {
        return m_Info.Text;
      }
      set
      {
        m_Info.Text = value;
      }
    }

    public IEnumerable<LibraryReferenceInfo> ReferenceInfos { get; private set; }

    public ImageList TreeImageList
    {
      get
      {
        // Built on first use and reused; Initialize assigns this same instance to the tree as both
        // ImageList and StateImageList.
        if (m_TreeImageList == null)
        {
          m_TreeImageList = new ImageList();
          m_TreeImageList.Images.Add(ProcessingMethodId, Resources.ProcessingMethod_16x16);
          m_TreeImageList.Images.Add(SpectralLibraryId, Resources.SpectralLibrary_16x16);
          m_TreeImageList.Images.Add(WarningId, Resources.Warning_16x16);
          m_TreeImageList.Images.Add(ErrorId, Resources.Error_16x16);
        }

        return m_TreeImageList;
      }
    }

    #region Implementation

    private void CheckAvailability()
    {
      // With no references there is nothing to check, so the checking panel never appears.
      if (ReferenceInfos == null || !ReferenceInfos.Any())
      {
        return;
      }

      if (!m_AvailabilityWorker.IsBusy)
      {
        // A set, so a library referenced by several methods is checked once: two methods that both
        // use library A give one entry for A.
        HashSet<Uri> libUris = new HashSet<Uri>();

        foreach (LibraryReferenceInfo referenceInfo in ReferenceInfos)
        {
          foreach (Uri library in referenceInfo.AffectedLibraries)
          {
            libUris.Add(library);
          }
        }

        // Show check panel
        m_CheckingPanel.Visible = true;

        m_AvailabilityWorker.RunWorkerAsync(libUris);
      }
      else
      {
        m_PendingRequest = true;
      }
    }

    /// <summary>
    /// Walks every level recursively. A node whose Tag matches a missing URI by
    /// UriHelper.IsUriMatch, not plain equality, gets the warning icon and a tooltip. Other nodes
    /// keep their current icon, so a warning is never removed here.
    /// </summary>
    private void UpdateIcons(IEnumerable<Uri> missing, TreeListViewNodeCollection nodes)
    {
      foreach (TreeListViewNode node in nodes)
      {
        Uri nodeUri = node.Tag as Uri;

        if (nodeUri != null)
        {
          if (missing.Any(item => UriHelper.IsUriMatch(nodeUri, item)))
          {
            node.ImageIndex = TreeImageList.Images.IndexOfKey(WarningId);
            node.SelectedImageIndex = TreeImageList.Images.IndexOfKey(WarningId);
            node.ToolTip = Resources.LibraryNotAvailable;
          }
        }

        UpdateIcons(missing, node.Nodes);
      }
    }

    private void HandleButtons(LibraryReferenceDlgButtons buttons)
    {
      switch (buttons)
      {
        case LibraryReferenceDlgButtons.Ok:
          // Collapses column 2 to zero width, leaving only the designer's OK button, which sits in
          // column 3 of row 3.
          customTableLayoutPanel1.ColumnStyles[2].SizeType = SizeType.Absolute;
          customTableLayoutPanel1.ColumnStyles[2].Width = 0;
          break;
        case LibraryReferenceDlgButtons.YesNo:
          // OK is replaced by Yes in column 2 and No in column 3 of row 3; each button's
          // DialogResult closes the dialog with that result.
          customTableLayoutPanel1.Controls.Remove(m_OkButton);
          Button yesButton = new Button { Size = m_OkButton.Size, Text = Resources.DialogYes, AutoSize = true, AutoSizeMode = AutoSizeMode.GrowOnly, DialogResult = DialogResult.Yes };
          customTableLayoutPanel1.Controls.Add(yesButton);
          customTableLayoutPanel1.SetCellPosition(yesButton, new TableLayoutPanelCellPosition(2, 3));

          Button noButton = new Button { Size = m_OkButton.Size, Text = Resources.DialogNo, AutoSize = true, AutoSizeMode = AutoSizeMode.GrowOnly, DialogResult = DialogResult.No };
          customTableLayoutPanel1.Controls.Add(noButton);
          customTableLayoutPanel1.SetCellPosition(noButton, new TableLayoutPanelCellPosition(3, 3));

          // Enter then means Yes, replacing the OK button set by the designer.
          AcceptButton = yesButton;
          break;
        default:
          throw new ArgumentOutOfRangeException("buttons");
      }
    }

    private void HandleIcon(LibraryReferenceDlgIcon libraryReferenceDlgIcon)
    {
      switch (libraryReferenceDlgIcon)
      {
        case LibraryReferenceDlgIcon.Information:
          pictureBox1.Image = SystemIcons.Information.ToBitmap();
          break;
        case LibraryReferenceDlgIcon.Warning:
          pictureBox1.Image = SystemIcons.Warning.ToBitmap();
          break;
        case LibraryReferenceDlgIcon.Error:
          pictureBox1.Image = SystemIcons.Error.ToBitmap();
          break;
        case LibraryReferenceDlgIcon.Question:
          pictureBox1.Image = SystemIcons.Question.ToBitmap();
          break;
        case LibraryReferenceDlgIcon.None:
          // With no icon the picture box is hidden instead of left empty.
          pictureBox1.Visible = false;
          break;
        default:
          throw new ArgumentOutOfRangeException("libraryReferenceDlgIcon");
      }
    }

    /// <summary>
    /// Produces separator, caption, separator, message, separator, then each method name followed
    /// by its libraries, tab-indented and unescaped (a "%20" shows as a space), and a closing
    /// separator. If building or copying throws, the clipboard gets an error text with the
    /// exception message and stack trace instead.
    /// </summary>
    private void CopyDialogContentToClipboard()
    {
      try
      {
        StringBuilder sb = new StringBuilder();
        sb.AppendLine(SeparatorLine);
        sb.AppendLine(Caption ?? string.Empty);
        sb.AppendLine(SeparatorLine);
        sb.AppendLine((Message ?? string.Empty));
        sb.AppendLine(SeparatorLine);
        if (ReferenceInfos != null)
        {
          foreach (LibraryReferenceInfo referenceInfo in ReferenceInfos)
          {
            sb.AppendLine(referenceInfo.AffectedProcessingMethod.ItemNameWithExtension());
            foreach (Uri library in referenceInfo.AffectedLibraries)
            {
              sb.AppendLine(string.Format(CultureInfo.InvariantCulture, "\t{0}", Uri.UnescapeDataString(library.ToString())));
            }
          }
          sb.AppendLine(SeparatorLine);
        }
        string textToClipboard = sb.ToString();
        if (!string.IsNullOrEmpty(textToClipboard))
        {
          Clipboard.SetText(textToClipboard);
        }
      }
      catch (Exception ex)
      {
        StringBuilder sb = new StringBuilder();
        sb.AppendLine(Resources.ReferenceDialogClipboardError);
        sb.AppendLine(ex.Message);
        sb.AppendLine(ex.StackTrace);
        string textToClipboard = sb.ToString();
        if (!string.IsNullOrEmpty(textToClipboard))
        {
          Clipboard.SetText(textToClipboard);
        }
      }
    }

    private void AutoSizeTree()
    {
      foreach (TreeListViewColumn column in m_AffectedItems.Columns)
      {
        AutoSizeColumn(column);
      }
    }

    /// <summary>
    /// A column is resized only when some visible node gives a positive width, so with no nodes it
    /// keeps its designer width.
    /// </summary>
    private static void AutoSizeColumn(TreeListViewColumn column)
    {
      // Get the maximum (width + padding) of all items belonging to this column.
      if (column != null)
      {
        int maxColWidth = GetMaxColWidth(column);
        if (maxColWidth > 0)
        {
          column.Width = maxColWidth;
        }
      }
    }

    /// <summary>
    /// For each visible node, the width runs from the node's left edge to the end of its text, plus
    /// the style's left and right padding. Example: Bounds.X 10, TextRect.X 40, TextSize.Width 100
    /// and padding 2 on each side give 40 + 100 - 10 + 4 = 134. The largest such width is returned,
    /// or 0 if no node counts.
    /// </summary>
    private static int GetMaxColWidth(TreeListViewColumn column)
    {
      int maxColWidth = 0;
      if (column != null)
      {
        // Get Column index.        
        TreeListView lv = column.TreeListView;
        int colIndex = lv.Columns.IndexOf(column);

        int itemWidth = 0;
        foreach (TreeListViewNode item in lv.FlatNodes)
        {
          // Reset for each node so that a hidden node adds nothing.
          itemWidth = 0;

          if (item.Visible && colIndex >= 0)
          {
            if (colIndex < item.SubItems.Count)
            {
              itemWidth = (int)(item.SubItems[colIndex].TextRect.X + item.SubItems[colIndex].TextSize.Width - item.SubItems[colIndex].Bounds.X);
            }
            else
            {
              itemWidth = (int)(item.TextRect.X + item.TextSize.Width - item.Bounds.X);
            }
            itemWidth += lv.NodeFormatStyle.Padding.Left + lv.NodeFormatStyle.Padding.Right;

            if (maxColWidth < itemWidth)
            {
              maxColWidth = itemWidth;
            }
          }
        }
      }
      return maxColWidth;
    }

    /// <summary>
    /// Each method becomes a root node tagged with its AffectedProcessingMethod, with one child per
    /// library tagged with the library URI. Each child gets two subitems, the item name and its
    /// unescaped parent location. The tree is then expanded and sized, and the availability check
    /// starts last so that UpdateIcons has nodes to mark.
    /// </summary>
    private void Initialize()
    {
      m_AffectedItems.StateImageList = TreeImageList;
      m_AffectedItems.ImageList = TreeImageList;

      // Cleared so that calling this again does not duplicate nodes.
      m_AffectedItems.Nodes.Clear();

      foreach (LibraryReferenceInfo info in ReferenceInfos)
      {
        TreeListViewNode methodNode = new TreeListViewNode(info.AffectedProcessingMethod.ItemName());
        methodNode.Tag = info.AffectedProcessingMethod;
        methodNode.ImageIndex = TreeImageList.Images.IndexOfKey(ProcessingMethodId);
        methodNode.SelectedImageIndex = TreeImageList.Images.IndexOfKey(ProcessingMethodId);

        TreeListViewNode parentNode = methodNode;

        foreach (Uri library in info.AffectedLibraries)
        {
          TreeListViewNode node = new TreeListViewNode();

          // Only library nodes get the context menu, so the audit trail command applies to
          // libraries only.
          node.ContextMenu = m_ItemContextMenu;

          node.Tag = library;
          node.SelectedImageIndex = TreeImageList.Images.IndexOfKey(SpectralLibraryId);
          node.ImageIndex = TreeImageList.Images.IndexOfKey(SpectralLibraryId);

          node.SubItems.Add(new TreeListViewSubItem(library.ItemName()));
          node.SubItems.Add(new TreeListViewSubItem(Uri.UnescapeDataString(library.ParentUri().ToString())));

          parentNode.Nodes.Add(node);
        }
        m_AffectedItems.Nodes.Add(parentNode);
      }

      m_AffectedItems.ExpandAll();
      AutoSizeTree();

      CheckAvailability();
    }

    #endregion

    #region Framework generated code

    /// <summary> 
    /// Clean up any resources being used.
    /// </summary>
    protected override void Dispose(bool disposing)
    {
      // Only the components container is disposed here.
      if (disposing && (components != null))
      {
        components.Dispose();
      }
      base.Dispose(disposing);
    }

    private System.ComponentModel.IContainer components;
    private TreeListView m_AffectedItems;
    private Mivotor.Common.Controls.CustomTableLayoutPanel customTableLayoutPanel1;
    private System.Windows.Forms.PictureBox pictureBox1;
    private System.Windows.Forms.Label m_Info;
    private System.Windows.Forms.Button m_OkButton;
    private System.Windows.Forms.Label label1;
    private System.Windows.Forms.ContextMenuStrip m_ItemContextMenu;
    private System.Windows.Forms.ToolStripMenuItem showDataAuditTrailToolStripMenuItem;
    /// <summary>
    /// Shown while the availability worker runs and hidden by its completion handler.
    /// </summary>
    private CustomTableLayoutPanel m_CheckingPanel;
    private PictureBox pictureBox2;
    private Label label2;

    /// <summary>
    /// Initialize all controls contained within this form.
    /// </summary>
    private void InitializeComponent()
    {
      this.components = new System.ComponentModel.Container();
      LidorSystems.IntegralUI.Lists.TreeListViewColumn treeListViewColumn1 = new LidorSystems.IntegralUI.Lists.TreeListViewColumn();
      System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(LibraryReferenceDlg));
      LidorSystems.IntegralUI.Lists.TreeListViewColumn treeListViewColumn2 = new LidorSystems.IntegralUI.Lists.TreeListViewColumn();
      LidorSystems.IntegralUI.Style.WatermarkImage watermarkImage1 = new LidorSystems.IntegralUI.Style.WatermarkImage();
      this.m_AffectedItems = new LidorSystems.IntegralUI.Lists.TreeListView();
      this.customTableLayoutPanel1 = new Mivotor.Common.Controls.CustomTableLayoutPanel();
      this.m_CheckingPanel = new Mivotor.Common.Controls.CustomTableLayoutPanel();
      this.label2 = new System.Windows.Forms.Label();
      this.pictureBox2 = new System.Windows.Forms.PictureBox();
      this.pictureBox1 = new System.Windows.Forms.PictureBox();
      this.m_Info = new System.Windows.Forms.Label();
      this.m_OkButton = new System.Windows.Forms.Button();
      this.label1 = new System.Windows.Forms.Label();
      this.m_ItemContextMenu = new System.Windows.Forms.ContextMenuStrip(this.components);
      this.showDataAuditTrailToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
      ((System.ComponentModel.ISupportInitialize)(this.m_AffectedItems)).BeginInit();
      this.customTableLayoutPanel1.SuspendLayout();
      this.m_CheckingPanel.SuspendLayout();
      ((System.ComponentModel.ISupportInitialize)(this.pictureBox2)).BeginInit();
      ((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).BeginInit();
      this.m_ItemContextMenu.SuspendLayout();
      this.SuspendLayout();
      // 
      // treeListViewColumn1
      // 
      treeListViewColumn1.FooterRect = ((System.Drawing.RectangleF)(resources.GetObject("treeListViewColumn1.FooterRect")));
      treeListViewColumn1.FooterText = "Footer 1";
      treeListViewColumn1.HeaderRect = ((System.Drawing.RectangleF)(resources.GetObject("treeListViewColumn1.HeaderRect")));
      treeListViewColumn1.HeaderText = "Name";
      // 
      // treeListViewColumn2
      // 
      treeListViewColumn2.FooterRect = ((System.Drawing.RectangleF)(resources.GetObject("treeListViewColumn2.FooterRect")));
      treeListViewColumn2.FooterText = "Footer 2";
      treeListViewColumn2.HeaderRect = ((System.Drawing.RectangleF)(resources.GetObject("treeListViewColumn2.HeaderRect")));
      treeListViewColumn2.HeaderText = "Location";
      // 
      // m_AffectedItems
      // 
      this.m_AffectedItems.Columns.AddRange(new object[] {
            treeListViewColumn1,
            treeListViewColumn2});
      this.customTableLayoutPanel1.SetColumnSpan(this.m_AffectedItems, 4);
      this.m_AffectedItems.ContentPanel.BackColor = System.Drawing.Color.Transparent;
      this.m_AffectedItems.ContentPanel.Location = ((System.Drawing.Point)(resources.GetObject("m_AffectedItems.ContentPanel.Location")));
      this.m_AffectedItems.ContentPanel.Name = global::Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.Frame.Properties.Resources.String1;
      this.m_AffectedItems.ContentPanel.Size = ((System.Drawing.Size)(resources.GetObject("m_AffectedItems.ContentPanel.Size")));
      this.m_AffectedItems.ContentPanel.TabIndex = ((int)(resources.GetObject("m_AffectedItems.ContentPanel.TabIndex")));
      this.m_AffectedItems.ContentPanel.TabStop = false;
      this.m_AffectedItems.Cursor = System.Windows.Forms.Cursors.Default;
      resources.ApplyResources(this.m_AffectedItems, "m_AffectedItems");
      this.m_AffectedItems.Footer = false;
      this.m_AffectedItems.MinimumSize = new System.Drawing.Size(255, 50);
      this.m_AffectedItems.Name = "m_AffectedItems";
      this.m_AffectedItems.ShowToolTips = true;
      this.m_AffectedItems.WatermarkImage = watermarkImage1;
      // 
      // customTableLayoutPanel1
      // 
      resources.ApplyResources(this.customTableLayoutPanel1, "customTableLayoutPanel1");
      this.customTableLayoutPanel1.Controls.Add(this.m_AffectedItems, 0, 2);
      this.customTableLayoutPanel1.Controls.Add(this.m_CheckingPanel, 0, 3);
      this.customTableLayoutPanel1.Controls.Add(this.pictureBox1, 0, 0);
      this.customTableLayoutPanel1.Controls.Add(this.m_Info, 1, 0);
      this.customTableLayoutPanel1.Controls.Add(this.m_OkButton, 3, 3);
      this.customTableLayoutPanel1.Controls.Add(this.label1, 0, 1);
      this.customTableLayoutPanel1.Name = "customTableLayoutPanel1";
      // 
      // m_CheckingPanel
      // 
      resources.ApplyResources(this.m_CheckingPanel, "m_CheckingPanel");
      this.m_CheckingPanel.BackColor = System.Drawing.SystemColors.Control;
      this.customTableLayoutPanel1.SetColumnSpan(this.m_CheckingPanel, 2);
      this.m_CheckingPanel.Controls.Add(this.label2, 1, 0);
      this.m_CheckingPanel.Controls.Add(this.pictureBox2, 0, 0);
      this.m_CheckingPanel.Name = "m_CheckingPanel";
      // 
      // label2
      // 
      this.label2.AutoEllipsis = true;
      resources.ApplyResources(this.label2, "label2");
      this.label2.Name = "label2";
      this.label2.UseCompatibleTextRendering = true;
      // 
      // pictureBox2
      // 
      resources.ApplyResources(this.pictureBox2, "pictureBox2");
      this.pictureBox2.Image = global::Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.Frame.Properties.Resources.Loading_16x16;
      this.pictureBox2.Name = "pictureBox2";
      this.pictureBox2.TabStop = false;
      // 
      // pictureBox1
      // 
      resources.ApplyResources(this.pictureBox1, "pictureBox1");
      this.pictureBox1.Name = "pictureBox1";
      this.pictureBox1.TabStop = false;
      // 
      // m_Info
      // 
      resources.ApplyResources(this.m_Info, "m_Info");
      this.customTableLayoutPanel1.SetColumnSpan(this.m_Info, 3);
      this.m_Info.Name = "m_Info";
      // 
      // m_OkButton
      // 
      resources.ApplyResources(this.m_OkButton, "m_OkButton");
      this.m_OkButton.DialogResult = System.Windows.Forms.DialogResult.OK;
      this.m_OkButton.Name = "m_OkButton";
      this.m_OkButton.UseVisualStyleBackColor = true;
      // 
      // label1
      // 
      resources.ApplyResources(this.label1, "label1");
      this.customTableLayoutPanel1.SetColumnSpan(this.label1, 4);
      this.label1.Name = "label1";
      // 
      // m_ItemContextMenu
      // 
      this.m_ItemContextMenu.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.showDataAuditTrailToolStripMenuItem});
      this.m_ItemContextMenu.Name = "m_ItemContextMenu";
      resources.ApplyResources(this.m_ItemContextMenu, "m_ItemContextMenu");
      // 
      // showDataAuditTrailToolStripMenuItem
      // 
      this.showDataAuditTrailToolStripMenuItem.Name = "showDataAuditTrailToolStripMenuItem";
      resources.ApplyResources(this.showDataAuditTrailToolStripMenuItem, "showDataAuditTrailToolStripMenuItem");
      this.showDataAuditTrailToolStripMenuItem.Click += new System.EventHandler(this.OnShowDataAuditTrailClick);
      // 
      // LibraryReferenceDlg
      // 
      this.AcceptButton = this.m_OkButton;
      resources.ApplyResources(this, "$this");
      this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
      this.Controls.Add(this.customTableLayoutPanel1);
      this.DoubleBuffered = true;
      this.MaximizeBox = false;
      this.MinimizeBox = false;
      this.Name = "LibraryReferenceDlg";
      this.ShowIcon = false;
      this.ShowInTaskbar = false;
      ((System.ComponentModel.ISupportInitialize)(this.m_AffectedItems)).EndInit();
      this.customTableLayoutPanel1.ResumeLayout(false);
      this.customTableLayoutPanel1.PerformLayout();
      this.m_CheckingPanel.ResumeLayout(false);
      this.m_CheckingPanel.PerformLayout();
      ((System.ComponentModel.ISupportInitialize)(this.pictureBox2)).EndInit();
      ((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).EndInit();
      this.m_ItemContextMenu.ResumeLayout(false);
      this.ResumeLayout(false);

    }

    #endregion

    #endregion
  }
}
