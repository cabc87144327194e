/*
 * Lets the user regroup files into named sequences before import. The left tree shows each group's
 * files under their folder, and the right tree shows a sequence node per group holding injection
 * nodes that wrap those files. The buttons and menus add, remove, reorder, rename and sort these
 * nodes. After every selection change, UpdateControls recomputes which actions are enabled. When
 * the plugin supports grouping, consecutive injections are given alternating group indices that
 * the sequence tree paints as stripes; any manual edit clears IsGrouped. The caller reads Result,
 * which walks the sequence tree as it stands when enumerated.
 */
#region using directives

using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Forms;

using Mivotor.Chromeleon.Data.Common;
using Mivotor.Chromeleon.Help;
using Mivotor.Common.Controls;

using Syncfusion.Windows.Forms;
using Syncfusion.Windows.Forms.Tools;

using Brimerel.DataImport.Utilities;
using Brimerel.DataImporter.Properties;

#endregion

namespace Brimerel.DataImporter.ImportUI
{
  /// <summary>
  /// Modal dialog; a close not started by OK or Cancel is turned into a cancel, so DialogResult is
  /// OK only after ButtonOkClick.
  /// </summary>
  internal class SequenceArrangementDialog : Office2007Form
  {

    /// <summary>
    /// Image keys registered in LoadImagesFromResources; they are internal, so other classes in the
    /// assembly can refer to the same entries of imageList.
    /// </summary>
    internal const string FileInfoKey = "FileInfo";
    internal const string SequenceKey = "Sequence";
    internal const string InjectionKey = "Injection";
    internal const string FolderKey = "Folder";
    private readonly ICollection m_DefaultNodes;
    private readonly IImportPluginInfo m_Plugin;

    /// <summary>
    /// m_CloseForm is set only by the OK and Cancel handlers and decides whether FormClosing lets
    /// the form close; m_CancelHandled stops the closing handler from running the cancel path a
    /// second time.
    /// </summary>
    private bool m_CancelHandled;
    private bool m_CloseForm;
    
    /// <summary>
    /// Builds the controls and images only; the public constructor chains here so imageList holds
    /// its keyed images before any node is created with it.
    /// </summary>
    private SequenceArrangementDialog()
    {
      InitializeComponent();
      Icon = Resources.data_importer;
      LoadImagesFromResources();
      ChromeleonColors.Apply(this);
      UpdateControls();
    }

    /// <summary>
    /// Each group becomes one folder node on the left and one sequence node on the right, with one
    /// injection node per file. Groups with no files are skipped.
    /// </summary>
    public SequenceArrangementDialog(
      IEnumerable<KeyValuePair<String, IEnumerable<FileInfo>>> groups,
      IImportPluginInfo plugin)
      : this()
    {
      m_Plugin = plugin;
      var i = 0;
      foreach (var group in groups)
      {
        // Numbered default names count only groups with a null key. The text set here is replaced
        // further down by the sanitised folder name.
        var sequenceName = group.Key ?? string.Format(Resources.NumberedSequenceFormat, i++);
        var sequenceNode = new SequenceTreeNodeAdv(sequenceName, imageList);
        // The group is copied to a list so the empty case can be detected and its first file read.
        var fileInfos = new List<FileInfo>(group.Value);
        if (fileInfos.Count < 1)
          continue;
        var firstFileInfo = fileInfos[0];
        // The folder node uses the first file's directory for the whole group, so files from other
        // folders still appear under it.
        var directoryInfo = firstFileInfo.Directory;
        var directoryInfoNode = new DirectoryInfoTreeNodeAdv(directoryInfo, imageList);
        directoryInfoNode.HelpText = directoryInfo.FullName;
        foreach (var fileInfo in group.Value)
        {
          var fileInfoNode = new FileInfoTreeNodeAdv(fileInfo, imageList);
          directoryInfoNode.Nodes.Add(fileInfoNode);
          var injectionNode = new InjectionTreeNodeAdv(fileInfoNode, imageList);
          sequenceNode.Nodes.Add(injectionNode);
          sequenceNode.Expand();
        }

        if (m_Plugin.Instance.SupportsGrouping)
        {
          sequenceNode.IsGrouped = true;
          ApplyGroupingByDateAndSampleInfo(sequenceNode);
        }

        directoryInfoNode.Nodes.Sort(SortOrder.Ascending);
        treeViewFiles.Nodes.Add(directoryInfoNode);
        // The sequence is named after the sanitised folder name, so two groups from one folder get
        // equal names until GetUniqueSequenceNames runs.
        sequenceName = DataItemArgumentTester.SanitiseItemName(
          directoryInfo.Name, ItemTypeId.Sequence, string.Empty);
        sequenceNode.Text = sequenceName;
        treeViewSequences.Nodes.Add(sequenceNode);
      }

      GetUniqueSequenceNames();

      m_DefaultNodes = treeViewSequences.Nodes.Clone() as ICollection;
    }

    /// <summary>
    /// Compares each sequence name with every later one and renames the later duplicates. For
    /// example, with three sequences named "Data", the second gets SequenceNameFormat applied to
    /// "Data" and 1, and the third, whose first candidate clashes with the second, gets suffix 2.
    /// </summary>
    private void GetUniqueSequenceNames()
    {
      for (var i = 0; i < treeViewSequences.Nodes.Count; i++)
      {
        var currentNode = treeViewSequences.Nodes[i] as SequenceTreeNodeAdv;
        var origname = currentNode.Text;
        for (var j = i + 1; j < treeViewSequences.Nodes.Count; j++)
        {
          var otherNode = treeViewSequences.Nodes[j] as SequenceTreeNodeAdv;
          if (String.CompareOrdinal(otherNode.Text, origname) == 0)
          {
            var newname = origname;
            GetUniqueSequenceName(origname, ref newname, 1);
            otherNode.Text = newname;
          }
        }
      }
    }

    /// <summary>
    /// Recursive: whenever a node already carries newName, a new candidate is built from origName
    /// with the next suffix and checked again from the start. The loop ends when no node matches.
    /// </summary>
    private void GetUniqueSequenceName(string origName, ref string newName, int suffix)
    {
      foreach (var node in (ArrayList) treeViewSequences.Nodes)
      {
        var seqNode = node as SequenceTreeNodeAdv;
        var str = seqNode.Text;
        if (String.CompareOrdinal(str, newName) != 0)
          continue;
        newName = string.Format(Resources.SequenceNameFormat, origName, suffix++);
        GetUniqueSequenceName(origName, ref newName, suffix);
      }
    }

    public IEnumerable<KeyValuePair<String, IEnumerable<FileInfo>>> Result
    {
      get
      {
        return GetResult();
      }
    }

    /// <summary>
    /// Iterator: the tree is read lazily, each time Result is enumerated, and yields one pair per
    /// sequence node (name, files in displayed order).
    /// </summary>
    private IEnumerable<KeyValuePair<string, IEnumerable<FileInfo>>> GetResult()
    {
      foreach (SequenceTreeNodeAdv sequenceNode in treeViewSequences.Nodes)
      {
        var injectionFileInfos = new List<FileInfo>();
        TreeNodeAdvCollection fileInfoNodes = sequenceNode.Nodes;
        foreach (InjectionTreeNodeAdv node in fileInfoNodes)
          injectionFileInfos.Add(node.FileInfo);
        yield return new KeyValuePair<string, IEnumerable<FileInfo>>(sequenceNode.Text, injectionFileInfos);
      }
    }
    
    private void LoadImagesFromResources()
    {
      imageList.Images.Add(FileInfoKey, Resources.File16);
      imageList.Images.Add(SequenceKey, Resources.Sequence16);
      imageList.Images.Add(InjectionKey, Resources.Injection16);
      imageList.Images.Add(FolderKey, Resources.Directory16);
    }

    /// <summary>
    /// Also reached from FormClosing for closes started elsewhere; m_CloseForm makes the nested
    /// closing pass allow the close.
    /// </summary>
    private void ButtonCancelClick(object sender, EventArgs e)
    {
      DialogResult = DialogResult.Cancel;
      m_CloseForm = true;
      m_CancelHandled = true;
      Close();
    }

    private void ButtonOkClick(object sender, EventArgs e)
    {
      m_CloseForm = true;
      DialogResult = DialogResult.OK;
      Close();
    }
    
    /// <summary>
    /// The two drop-down buttons are enabled only while at least one of their items is enabled, so
    /// they must be refreshed after their items.
    /// </summary>
    private void UpdateControls()
    {
      UpdateButtonAdd();
      UpdateButtonRemove();
      UpdateMoveUpDown();
      UpdateSequenceRemoveRenameSort();
      toolStripDropDownSequence.Enabled = addToolStripMenuItem.Enabled ||
        removeToolStripMenuItem.Enabled || renameToolStripMenuItem.Enabled || sortByInjectionTimeToolStripMenuItem.Enabled;
      toolStripDropDownInjection.Enabled = moveUpToolStripMenuItem.Enabled ||
        moveDownToolStripMenuItem.Enabled;
    }

    /// <summary>
    /// Rename, remove and sort act on exactly one selected sequence node; any other selection
    /// disables all three.
    /// </summary>
    private void UpdateSequenceRemoveRenameSort()
    {
      var selectedNodes = treeViewSequences.SelectedNodes;
      var enabled = false;
      if (selectedNodes.Count == 1)
      {
        if (selectedNodes[0] is SequenceTreeNodeAdv)
          enabled = true;
      }
      renameToolStripMenuItem.Enabled = enabled;
      removeToolStripMenuItem.Enabled = enabled;
      sortByInjectionTimeToolStripMenuItem.Enabled = enabled;
    }
    
    /// <summary>
    /// Moving is allowed only when every selected node is an injection. Because the tree uses
    /// same-level selection, they share one parent. For example, selected indices 0 and 2 in a
    /// sequence of four give up disabled (min 0) and down enabled (max 2 &lt; 3).
    /// </summary>
    private void UpdateMoveUpDown()
    {
      var selectedTreeNodes = treeViewSequences.SelectedNodes;
      var enableMoveUp = false;
      var enableMoveDown = false;
      if (selectedTreeNodes.Count > 0)
        {
          var allInjections = true;
          var minIndex = Int32.MaxValue;
          var maxIndex = Int32.MinValue;
          foreach (TreeNodeAdv node in selectedTreeNodes)
          {
            var currentIndex = node.Index;
            if (!(node is InjectionTreeNodeAdv))
            {
              allInjections = false;
              break;
            }
            if (currentIndex < minIndex)
              minIndex = currentIndex;
            if (currentIndex > maxIndex)
              maxIndex = currentIndex;
          }
          if (allInjections)
          {
            var childNodesCount = selectedTreeNodes[0].Parent.Nodes.Count;
            enableMoveUp = minIndex > 0;
            enableMoveDown = maxIndex < childNodesCount - 1;
          }
        }
      moveUpToolStripMenuItem.Enabled = enableMoveUp;
      moveDownToolStripMenuItem.Enabled = enableMoveDown;
    }

    private void UpdateButtonRemove()
    {
      var selectedTreeNodes = treeViewSequences.SelectedNodes;
      var enable = false;
      if (selectedTreeNodes.Count > 0)
        {
          var result = true;
          foreach (var node in selectedTreeNodes)
          {
            if (!(node is InjectionTreeNodeAdv))
            {
              result = false;
              break;
            }
          }
          enable = result;
        }
      buttonRemoveFile.Enabled = enable;
    }

    /// <summary>
    /// Adding needs at least one file node selected on the left and, on the right, either exactly
    /// one node of any kind or several nodes that are all injections.
    /// </summary>
    private void UpdateButtonAdd()
    {
      var fileInfoTreeNodes = treeViewFiles.SelectedNodes;
      var sequenceTreeNodes = treeViewSequences.SelectedNodes;

      bool buttonAddEnabled = false;
      
      if (fileInfoTreeNodes.Count > 0)
      {
        if (fileInfoTreeNodes[0] is FileInfoTreeNodeAdv)
        {
          if (sequenceTreeNodes.Count == 1)
            buttonAddEnabled = true;
          if (sequenceTreeNodes.Count > 1)
          {
            var result = true;
            foreach (var node in sequenceTreeNodes)
            {
              if (!(node is InjectionTreeNodeAdv))
              {
                result = false;
                break;
              }
            }
            buttonAddEnabled = result;
          }
        }
      }
      buttonAddFile.Enabled = buttonAddEnabled;
    }

    /// <summary>
    /// One selected sequence node receives the files appended at its end. Otherwise the selected
    /// injections decide the place, and the new injections go after the highest selected index:
    /// indices 1 and 3 give insertion at 4.
    /// </summary>
    private void ButtonAddFileClick(object sender, EventArgs e)
    {
      var fileInfoTreeNodes = treeViewFiles.SelectedNodes;
      var sequenceTreeNodes = treeViewSequences.SelectedNodes;
      
      if (sequenceTreeNodes.Count == 1 && sequenceTreeNodes[0] is SequenceTreeNodeAdv)
      {
        var seqNode = sequenceTreeNodes[0] as SequenceTreeNodeAdv;
        foreach (FileInfoTreeNodeAdv node in fileInfoTreeNodes)
        {
          var fileInfoNode = new InjectionTreeNodeAdv(node, imageList);
          seqNode.Nodes.Add(fileInfoNode);
        }
        seqNode.IsGrouped = false;
      }
      else if (sequenceTreeNodes.Count > 0)
      {
        // The parent is read from the first selected node only; same-level selection keeps all
        // selected injections under the same sequence.
        var max = 1 + sequenceTreeNodes.Cast<TreeNodeAdv>().Select(node => node.Index).Max();
        var seqNode = sequenceTreeNodes[0].Parent as SequenceTreeNodeAdv;
        
        var injectionNodes = new List<InjectionTreeNodeAdv>();
        foreach (FileInfoTreeNodeAdv node in fileInfoTreeNodes)
        {
          var injectionNode = new InjectionTreeNodeAdv(node, imageList);
          injectionNodes.Add(injectionNode);
        }
        seqNode.Nodes.InsertRange(max, injectionNodes);
        seqNode.IsGrouped = false;
      }
    }

    /// <summary>
    /// A name is rejected if any top-level node already has that exact text (ordinal ==), or if the
    /// shared item-name validator fails; message carries the reason.
    /// </summary>
    private bool CheckName(String sequenceName, out String message)
    {
      foreach (TreeNodeAdv node in treeViewSequences.Nodes)
      {
        var name = node.Text;
        if (name == sequenceName)
        {
          message = Resources.EnterUniqueName;
          return false;
        }
      }
      var validity = DataItemArgumentTester.ValidateItemName(sequenceName, ItemTypeId.Sequence);
      if (!validity.Successful)
      {
        message = validity.Message;
        return false;
      }
      message = null;
      return true;
    }
    
    private void ButtonRemoveFileClick(object sender, EventArgs e)
    {
      var selectedTreeNodes = treeViewSequences.SelectedNodes;
      var cloned = selectedTreeNodes.Clone() as SelectedNodesCollection;
      // It's not safe to remove nodes inside a "foreach" loop over a collection that's going to change.
      // Instead, iterate a cloned collection
      foreach (TreeNodeAdv node in cloned)
      {
        node.Remove();
        if (node.Parent is SequenceTreeNodeAdv)
        {
          (node.Parent as SequenceTreeNodeAdv).IsGrouped = false;
        }
      }
    }

    private void TreeViewSequencesAfterSelect(object sender, EventArgs e)
    {
      UpdateControls();
    }

    private void TreeViewFilesAfterSelect(object sender, EventArgs e)
    {
      UpdateControls();
    }

    private void AddToolStripMenuItemClick(object sender, EventArgs e)
    {
      String newName;
      if (GetName(Resources.EnterAName, Resources.AddSequence, string.Empty, out newName))
      {
        var newNode = new SequenceTreeNodeAdv(newName, imageList);
        treeViewSequences.Nodes.Add(newNode);
        treeViewSequences.SelectedNode = newNode;
      }
    }

    /// <summary>
    /// Keeps prompting until the entered name passes CheckName or the input dialog is not
    /// confirmed. After an error, the box is prefilled with the sanitised form of the rejected
    /// text.
    /// </summary>
    private bool GetName(string text, string caption, string oldName, out String newName)
    {
      var oldText = oldName;
      while (true)
      {
        var result = BasicInputDialog.Show(this, text, caption, oldText, out oldText);
        if (result != DialogResult.OK)
          break;
        string message;
        if (CheckName(oldText, out message))
        {
          newName = oldText;
          return true;
        }
        MessageBox.Show(this, message, Resources.ErrorCaption, MessageBoxButtons.OK, MessageBoxIcon.Error);
        oldText = DataItemArgumentTester.SanitiseItemName(oldText, ItemTypeId.Sequence, string.Empty);
      }
      newName = null;
      return false;
    }

    private void RemoveToolStripMenuItemClick(object sender, EventArgs e)
    {
      var selectedTreeNode = treeViewSequences.SelectedNode;
      if (selectedTreeNode is SequenceTreeNodeAdv)
      {
        // Ask confirmation: Do you want to delete the sequence from the list?
        var result = MessageBox.Show(this, Resources.ConfirmDeleteMessage,
          Resources.ConfirmDeleteCaption, MessageBoxButtons.YesNo, MessageBoxIcon.Question);
        if (result == DialogResult.Yes)
        {
          selectedTreeNode.Remove();
        }
      }
    }

    private void RenameToolStripMenuItemClick(object sender, EventArgs e)
    {
      var selectedTreeNode = treeViewSequences.SelectedNode;
      if (selectedTreeNode is SequenceTreeNodeAdv)
      {
        String originalName = selectedTreeNode.Text;
        String newName;
        if (GetName(Resources.EnterNewName, Resources.RenameSequence, originalName, out newName))
        {
          selectedTreeNode.Text = newName;
        }
      }
    }

    /// <summary>
    /// MoveDown is an extension on the array of selected nodes. Controls are refreshed afterwards
    /// because indices changed, and the parents lose their grouping stripes.
    /// </summary>
    private void MoveDownToolStripMenuItemClick(object sender, EventArgs e)
    {
      var selectedNodes = from selectedNode in treeViewSequences.SelectedNodes.Cast<TreeNodeAdv>()
                          select selectedNode;
      var processedSelectedNodes = selectedNodes as TreeNodeAdv[] ?? selectedNodes.ToArray();
      processedSelectedNodes.MoveDown(1);
      UpdateControls();
      foreach (var sequenceTreeNodeAdv in 
        from node in processedSelectedNodes where node.Parent is SequenceTreeNodeAdv select (node.Parent as SequenceTreeNodeAdv))
      {
        if (sequenceTreeNodeAdv != null)
          sequenceTreeNodeAdv.IsGrouped = false;
      }
    }

    /// <summary>
    /// Mirror of the move-down handler, shifting the selection one place up.
    /// </summary>
    private void MoveUpToolStripMenuItemClick(object sender, EventArgs e)
    {
      var selectedNodes = from selectedNode in treeViewSequences.SelectedNodes.Cast<TreeNodeAdv>()
                          select selectedNode;
      var processedSelectedNodes = selectedNodes as TreeNodeAdv[] ?? selectedNodes.ToArray();
      processedSelectedNodes.MoveUp(1);
      UpdateControls();
      foreach (var sequenceTreeNodeAdv in 
        from node in processedSelectedNodes where node.Parent is SequenceTreeNodeAdv select (node.Parent as SequenceTreeNodeAdv))
      {
        if (sequenceTreeNodeAdv != null)
          sequenceTreeNodeAdv.IsGrouped = false;
      }
    }

    /// <summary>
    /// Limits the description label to the info panel's width so its text wraps. It is reapplied on
    /// Shown and Resize because the panel width is final only then.
    /// </summary>
    private void SetLabelMaxSize()
    {
      labelDescription.MaximumSize = new Size(panelInfo.Width, Height);
    }

    private void SequenceArrangementDialogResize(object sender, EventArgs e)
    {
      SetLabelMaxSize();
    }

    private void SequenceArrangementDialogShown(object sender, EventArgs e)
    {
      SetLabelMaxSize();
    }

    private void ShowHelp()
    {
      var helpManager = new HelpManager();
      helpManager.DisplayTopicId(this, HelpTopicId.Import_SequenceOrganizer);
    }

    /// <summary>
    /// Cancelling the event keeps the form from entering its question-mark cursor mode; the help
    /// topic is shown directly.
    /// </summary>
    private void SequenceArrangementDialogHelpButtonClicked(object sender, CancelEventArgs e)
    {
      ShowHelp();
      e.Cancel = true;
    }

    /// <summary>
    /// Marking the event handled stops F1 help from also reaching parent controls.
    /// </summary>
    private void SequenceArrangementDialogHelpRequested(object sender, HelpEventArgs hlpevent)
    {
      ShowHelp();
      hlpevent.Handled = true;
    }

    /// <summary>
    /// For an unhandled close, the cancel path runs first and sets m_CloseForm, so the close goes
    /// ahead with DialogResult Cancel. m_CancelHandled is reset for the next close.
    /// </summary>
    private void SequenceArrangementDialogFormClosing(object sender, FormClosingEventArgs e)
    {
      if (!m_CloseForm && !m_CancelHandled)
      {
        ButtonCancelClick(sender, e);
      }
      m_CancelHandled = false;
      e.Cancel = !m_CloseForm;
    }

    /// <summary>
    /// Rebuilds the selected sequence's injection nodes from their files, ordered by the plugin's
    /// GetDateTime, then reapplies grouping or clears it depending on plugin support.
    /// </summary>
    private void SortByInjectionTimeToolStripMenuItemClick(object sender, EventArgs e)
    {
      var selectedTreeNodes = treeViewSequences.SelectedNodes;
      if (selectedTreeNodes.Count == 1)
      {
        var selectedNode = selectedTreeNodes[0];
        if (selectedNode is SequenceTreeNodeAdv)
        {
          var sequenceNode = selectedNode as SequenceTreeNodeAdv;
          var nodes = sequenceNode.Nodes;
          // Only the FileInfo of each injection is kept; the intermediate pair is not used
          // further.
          var fileInfoNodes = from injectionNode in nodes.Cast<InjectionTreeNodeAdv>()
                              select new
                                       {
                                         injectionNode = injectionNode,
                                         file = injectionNode.FileInfo
                                       } into item
                              select item.file;
          var sortedfileInfoNodes = fileInfoNodes.SortByDate(m_Plugin.Instance.GetDateTime);
          sequenceNode.Nodes.Clear();
          foreach (var fileInfo in sortedfileInfoNodes)
          {
            var fileInfoNode = new InjectionTreeNodeAdv(fileInfo, imageList);
            sequenceNode.Nodes.Add(fileInfoNode);
          }
          if (m_Plugin.Instance.SupportsGrouping)
          {
            sequenceNode.IsGrouped = true;
            ApplyGroupingByDateAndSampleInfo(sequenceNode);
          }
          else
          {
            sequenceNode.IsGrouped = false;
          }
        }
      }
    }

    /// <summary>
    /// If supported, separates injections of each sequence into groups, 
    /// based on their date, type, sample name and sample code.
    /// </summary>
    /// <param name="sequenceNode">TreeNode of sequence.</param>
    private void ApplyGroupingByDateAndSampleInfo(SequenceTreeNodeAdv sequenceNode)
    {
      var lastDate = DateTime.MaxValue;
      var lastType = string.Empty;
      var lastName = string.Empty;
      var lastCode = string.Empty;
      var indexOfGroup = 0;

      // Walks the injections in order and keeps the previous one's date and sample data. The first
      // gets group 0. A later one joins the previous group only if the date matches, the date is
      // not DateTime.MaxValue, and type, name and code match ordinally. For example, dates A, A, B
      // with identical info give 0, 0, 1.
      for (var i = 0; i < sequenceNode.Nodes.Count; i++)
      {
        var injectionNode = sequenceNode.Nodes[i] as InjectionTreeNodeAdv;

        // Non-injection children are skipped and leave the previous values unchanged.
        if (injectionNode == null) 
          continue;

        var injectionDate = m_Plugin.Instance.GetDateTime((sequenceNode.Nodes[i] as InjectionTreeNodeAdv).FileInfo);
        string injectionType, sampleName, sampleCode;
        m_Plugin.Instance.GetAdditionalInfo((sequenceNode.Nodes[i] as InjectionTreeNodeAdv).FileInfo,
        out injectionType, out sampleName, out sampleCode);
        if (i == 0)
          injectionNode.GroupingIndex = indexOfGroup;
        else
        {
          if (!injectionDate.Equals(lastDate) || injectionDate.Equals(DateTime.MaxValue)) 
            injectionNode.GroupingIndex = ++indexOfGroup;
          else if (String.CompareOrdinal(injectionType, lastType) == 0 && String.CompareOrdinal(sampleName, lastName) == 0 && String.CompareOrdinal(sampleCode, lastCode) == 0)
            injectionNode.GroupingIndex = indexOfGroup;
          else
            injectionNode.GroupingIndex = ++indexOfGroup;
        }
        lastDate = injectionDate;
        lastType = injectionType;
        lastName = sampleName;
        lastCode = sampleCode;
      }
    }

    /// <summary>
    /// Runs because the sequence tree has OwnerDrawNodes. Inside a grouped sequence, even group
    /// indices get a darker fill behind the text and odd ones a transparent fill, giving
    /// alternating stripes.
    /// </summary>
    private void TreeViewSequencesBeforeNodePaint(object sender, TreeNodeAdvPaintEventArgs e)
    {
// ReSharper disable once UseNullPropagation
      if (e.Node.Parent is SequenceTreeNodeAdv && (e.Node.Parent as SequenceTreeNodeAdv).IsGrouped && e.Node is InjectionTreeNodeAdv)
      {
        var injectionNode = e.Node as InjectionTreeNodeAdv;
        SolidBrush sb;
        if (injectionNode.GroupingIndex % 2 == 0)
          sb = new SolidBrush(ColorTable.MenuItemDarkColor);
        else
          sb = new SolidBrush(Color.Transparent);
        var textRect = e.Node.TextBounds;
        var drawRect = new Rectangle(textRect.X, e.Node.TextBounds.Y, e.Node.TextBounds.Width, e.Node.TextBounds.Height);
        e.Graphics.FillRectangle(sb, drawRect);
      }
    }

    /// <summary>
    /// components owns imageList, so disposing it here also releases the node images.
    /// </summary>
    protected override void Dispose(bool disposing)
    {
      if (disposing && components != null)
      {
        components.Dispose();
      }
      base.Dispose(disposing);
    }

    #region Designer generated code

    /// <summary>
    /// Layout and property values come mostly from the form's resources. Both trees use same-level
    /// multi-select, which the enable rules rely on. CancelButton is buttonCancel, so Escape goes
    /// through ButtonCancelClick.
    /// </summary>
    private void InitializeComponent()
    {
      components = new System.ComponentModel.Container();
      var resources = new System.ComponentModel.ComponentResourceManager(typeof(SequenceArrangementDialog));
      this.splitContainer = new System.Windows.Forms.SplitContainer();
      this.labelAvailableFiles = new System.Windows.Forms.Label();
      this.panelTreeViewFiles = new System.Windows.Forms.Panel();
      this.treeViewFiles = new Syncfusion.Windows.Forms.Tools.TreeViewAdv();
      this.imageList = new System.Windows.Forms.ImageList(this.components);
      this.panelLabelAvailableFIles = new System.Windows.Forms.Panel();
      this.panelSequencesAndToolStrip = new System.Windows.Forms.Panel();
      this.treeViewSequences = new Syncfusion.Windows.Forms.Tools.TreeViewAdv();
      this.panelToolStrip = new System.Windows.Forms.Panel();
      this.toolStrip1 = new System.Windows.Forms.ToolStrip();
      this.toolStripDropDownSequence = new System.Windows.Forms.ToolStripDropDownButton();
      this.removeToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
      this.toolStripMenuItem1 = new System.Windows.Forms.ToolStripSeparator();
      this.sortByInjectionTimeToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
      this.toolStripMenuItem2 = new System.Windows.Forms.ToolStripSeparator();
      this.renameToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
      this.addToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
      this.toolStripDropDownInjection = new System.Windows.Forms.ToolStripDropDownButton();
      this.moveUpToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
      this.moveDownToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
      this.panelTreeViewSequences = new System.Windows.Forms.Panel();
      this.panelLabelSequences = new System.Windows.Forms.Panel();
      this.labelSequences = new System.Windows.Forms.Label();
      this.panelDirection = new System.Windows.Forms.Panel();
      this.buttonRemoveFile = new Syncfusion.Windows.Forms.ButtonAdv();
      this.buttonAddFile = new Syncfusion.Windows.Forms.ButtonAdv();
      this.buttonCancel = new Syncfusion.Windows.Forms.ButtonAdv();
      this.buttonOK = new Syncfusion.Windows.Forms.ButtonAdv();
      this.panelButtons = new System.Windows.Forms.Panel();
      this.panelInfo = new System.Windows.Forms.Panel();
      this.panelConfiguration = new System.Windows.Forms.Panel();
      this.labelDescription = new System.Windows.Forms.Label();
      this.miniToolStrip = new System.Windows.Forms.ToolStrip();
      ((System.ComponentModel.ISupportInitialize)(this.splitContainer)).BeginInit();
      this.splitContainer.Panel1.SuspendLayout();
      this.splitContainer.Panel2.SuspendLayout();
      this.splitContainer.SuspendLayout();
      this.panelTreeViewFiles.SuspendLayout();
      ((System.ComponentModel.ISupportInitialize)(this.treeViewFiles)).BeginInit();
      this.panelSequencesAndToolStrip.SuspendLayout();
      ((System.ComponentModel.ISupportInitialize)(this.treeViewSequences)).BeginInit();
      this.panelToolStrip.SuspendLayout();
      this.toolStrip1.SuspendLayout();
      this.panelLabelSequences.SuspendLayout();
      this.panelDirection.SuspendLayout();
      this.panelButtons.SuspendLayout();
      this.panelInfo.SuspendLayout();
      this.panelConfiguration.SuspendLayout();
      this.SuspendLayout();
      // 
      // splitContainer
      // 
      this.splitContainer.BackColor = System.Drawing.SystemColors.Control;
      resources.ApplyResources(this.splitContainer, "splitContainer");
      this.splitContainer.Name = "splitContainer";
      // 
      // splitContainer.Panel1
      // 
      this.splitContainer.Panel1.Controls.Add(this.labelAvailableFiles);
      this.splitContainer.Panel1.Controls.Add(this.panelTreeViewFiles);
      this.splitContainer.Panel1.Controls.Add(this.panelLabelAvailableFIles);
      resources.ApplyResources(this.splitContainer.Panel1, "splitContainer.Panel1");
      // 
      // splitContainer.Panel2
      // 
      this.splitContainer.Panel2.Controls.Add(this.panelSequencesAndToolStrip);
      this.splitContainer.Panel2.Controls.Add(this.panelLabelSequences);
      this.splitContainer.Panel2.Controls.Add(this.panelDirection);
      resources.ApplyResources(this.splitContainer.Panel2, "splitContainer.Panel2");
      // 
      // labelAvailableFiles
      // 
      resources.ApplyResources(this.labelAvailableFiles, "labelAvailableFiles");
      this.labelAvailableFiles.Name = "labelAvailableFiles";
      // 
      // panelTreeViewFiles
      // 
      resources.ApplyResources(this.panelTreeViewFiles, "panelTreeViewFiles");
      this.panelTreeViewFiles.Controls.Add(this.treeViewFiles);
      this.panelTreeViewFiles.Name = "panelTreeViewFiles";
      // 
      // treeViewFiles
      // 
      this.treeViewFiles.CanSelectDisabledNode = false;
      resources.ApplyResources(this.treeViewFiles, "treeViewFiles");
      this.treeViewFiles.FullRowSelect = true;
      this.treeViewFiles.GridOfficeScrollBars = Syncfusion.Windows.Forms.OfficeScrollBars.Office2007;
      this.treeViewFiles.HelpTextControl.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
      this.treeViewFiles.HelpTextControl.Location = ((System.Drawing.Point)(resources.GetObject("treeViewFiles.HelpTextControl.Location")));
      this.treeViewFiles.HelpTextControl.Name = "helpText";
      this.treeViewFiles.HelpTextControl.Size = ((System.Drawing.Size)(resources.GetObject("treeViewFiles.HelpTextControl.Size")));
      this.treeViewFiles.HelpTextControl.TabIndex = ((int)(resources.GetObject("treeViewFiles.HelpTextControl.TabIndex")));
      this.treeViewFiles.HelpTextControl.Text = resources.GetString("treeViewFiles.HelpTextControl.Text");
      this.treeViewFiles.HideSelection = false;
      this.treeViewFiles.MetroColor = System.Drawing.Color.FromArgb(((int)(((byte)(17)))), ((int)(((byte)(158)))), ((int)(((byte)(218)))));
      this.treeViewFiles.Name = "treeViewFiles";
      this.treeViewFiles.Office2007ScrollBars = true;
      this.treeViewFiles.Office2007ScrollBarsColorScheme = Syncfusion.Windows.Forms.Office2007ColorScheme.Default;
      this.treeViewFiles.Office2010ScrollBarsColorScheme = Syncfusion.Windows.Forms.Office2010ColorScheme.Default;
      this.treeViewFiles.SelectionMode = Syncfusion.Windows.Forms.Tools.TreeSelectionMode.MultiSelectSameLevel;
      this.treeViewFiles.ShowFocusRect = true;
      this.treeViewFiles.StateImageList = this.imageList;
      this.treeViewFiles.Style = Syncfusion.Windows.Forms.Tools.TreeStyle.Office2007;
      this.treeViewFiles.ThemesEnabled = true;
      this.treeViewFiles.ToolTipControl.BackColor = System.Drawing.SystemColors.Info;
      this.treeViewFiles.ToolTipControl.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
      this.treeViewFiles.ToolTipControl.Location = ((System.Drawing.Point)(resources.GetObject("treeViewFiles.ToolTipControl.Location")));
      this.treeViewFiles.ToolTipControl.Name = "toolTip";
      this.treeViewFiles.ToolTipControl.Size = ((System.Drawing.Size)(resources.GetObject("treeViewFiles.ToolTipControl.Size")));
      this.treeViewFiles.ToolTipControl.TabIndex = ((int)(resources.GetObject("treeViewFiles.ToolTipControl.TabIndex")));
      this.treeViewFiles.ToolTipControl.Text = resources.GetString("treeViewFiles.ToolTipControl.Text");
      this.treeViewFiles.AfterSelect += new System.EventHandler(this.TreeViewFilesAfterSelect);
      // 
      // imageList
      // 
      this.imageList.ColorDepth = System.Windows.Forms.ColorDepth.Depth32Bit;
      resources.ApplyResources(this.imageList, "imageList");
      this.imageList.TransparentColor = System.Drawing.Color.Transparent;
      // 
      // panelLabelAvailableFIles
      // 
      resources.ApplyResources(this.panelLabelAvailableFIles, "panelLabelAvailableFIles");
      this.panelLabelAvailableFIles.Name = "panelLabelAvailableFIles";
      // 
      // panelSequencesAndToolStrip
      // 
      this.panelSequencesAndToolStrip.Controls.Add(this.treeViewSequences);
      this.panelSequencesAndToolStrip.Controls.Add(this.panelToolStrip);
      this.panelSequencesAndToolStrip.Controls.Add(this.panelTreeViewSequences);
      resources.ApplyResources(this.panelSequencesAndToolStrip, "panelSequencesAndToolStrip");
      this.panelSequencesAndToolStrip.Name = "panelSequencesAndToolStrip";
      // 
      // treeViewSequences
      // 
      this.treeViewSequences.CanSelectDisabledNode = false;
      resources.ApplyResources(this.treeViewSequences, "treeViewSequences");
      this.treeViewSequences.GridOfficeScrollBars = Syncfusion.Windows.Forms.OfficeScrollBars.Office2007;
      this.treeViewSequences.HelpTextControl.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
      this.treeViewSequences.HelpTextControl.Location = ((System.Drawing.Point)(resources.GetObject("treeViewSequences.HelpTextControl.Location")));
      this.treeViewSequences.HelpTextControl.Name = "helpText";
      this.treeViewSequences.HelpTextControl.Size = ((System.Drawing.Size)(resources.GetObject("treeViewSequences.HelpTextControl.Size")));
      this.treeViewSequences.HelpTextControl.TabIndex = ((int)(resources.GetObject("treeViewSequences.HelpTextControl.TabIndex")));
      this.treeViewSequences.HelpTextControl.Text = resources.GetString("treeViewSequences.HelpTextControl.Text");
      this.treeViewSequences.HideSelection = false;
      this.treeViewSequences.MetroColor = System.Drawing.Color.FromArgb(((int)(((byte)(17)))), ((int)(((byte)(158)))), ((int)(((byte)(218)))));
      this.treeViewSequences.Name = "treeViewSequences";
      this.treeViewSequences.Office2007ScrollBars = true;
      this.treeViewSequences.Office2007ScrollBarsColorScheme = Syncfusion.Windows.Forms.Office2007ColorScheme.Default;
      this.treeViewSequences.Office2010ScrollBarsColorScheme = Syncfusion.Windows.Forms.Office2010ColorScheme.Default;
      this.treeViewSequences.OwnerDrawNodes = true;
      this.treeViewSequences.SelectionMode = Syncfusion.Windows.Forms.Tools.TreeSelectionMode.MultiSelectSameLevel;
      this.treeViewSequences.ShowFocusRect = true;
      this.treeViewSequences.StateImageList = this.imageList;
      this.treeViewSequences.Style = Syncfusion.Windows.Forms.Tools.TreeStyle.Office2007;
      this.treeViewSequences.ThemesEnabled = true;
      this.treeViewSequences.ToolTipControl.BackColor = System.Drawing.SystemColors.Info;
      this.treeViewSequences.ToolTipControl.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
      this.treeViewSequences.ToolTipControl.Location = ((System.Drawing.Point)(resources.GetObject("treeViewSequences.ToolTipControl.Location")));
      this.treeViewSequences.ToolTipControl.Name = "toolTip";
      this.treeViewSequences.ToolTipControl.Size = ((System.Drawing.Size)(resources.GetObject("treeViewSequences.ToolTipControl.Size")));
      this.treeViewSequences.ToolTipControl.TabIndex = ((int)(resources.GetObject("treeViewSequences.ToolTipControl.TabIndex")));
      this.treeViewSequences.ToolTipControl.Text = resources.GetString("treeViewSequences.ToolTipControl.Text");
      this.treeViewSequences.BeforeNodePaint += new Syncfusion.Windows.Forms.Tools.TreeNodeAdvPaintEventHandler(this.TreeViewSequencesBeforeNodePaint);
      this.treeViewSequences.AfterSelect += new System.EventHandler(this.TreeViewSequencesAfterSelect);
      // 
      // panelToolStrip
      // 
      this.panelToolStrip.Controls.Add(this.toolStrip1);
      resources.ApplyResources(this.panelToolStrip, "panelToolStrip");
      this.panelToolStrip.Name = "panelToolStrip";
      // 
      // toolStrip1
      // 
      this.toolStrip1.BackColor = System.Drawing.Color.Transparent;
      resources.ApplyResources(this.toolStrip1, "toolStrip1");
      this.toolStrip1.GripMargin = new System.Windows.Forms.Padding(0);
      this.toolStrip1.GripStyle = System.Windows.Forms.ToolStripGripStyle.Hidden;
      this.toolStrip1.ImageScalingSize = new System.Drawing.Size(20, 20);
      this.toolStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.toolStripDropDownSequence,
            this.toolStripDropDownInjection});
      this.toolStrip1.Name = "toolStrip1";
      // 
      // toolStripDropDownSequence
      // 
      this.toolStripDropDownSequence.BackColor = System.Drawing.Color.Transparent;
      this.toolStripDropDownSequence.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.removeToolStripMenuItem,
            this.toolStripMenuItem1,
            this.sortByInjectionTimeToolStripMenuItem,
            this.toolStripMenuItem2,
            this.renameToolStripMenuItem,
            this.addToolStripMenuItem});
      this.toolStripDropDownSequence.Image = global::Brimerel.DataImporter.Properties.Resources.Sequence16;
      resources.ApplyResources(this.toolStripDropDownSequence, "toolStripDropDownSequence");
      this.toolStripDropDownSequence.Margin = new System.Windows.Forms.Padding(3);
      this.toolStripDropDownSequence.Name = "toolStripDropDownSequence";
      // 
      // removeToolStripMenuItem
      // 
      resources.ApplyResources(this.removeToolStripMenuItem, "removeToolStripMenuItem");
      this.removeToolStripMenuItem.Image = global::Brimerel.DataImporter.Properties.Resources.Minus16;
      this.removeToolStripMenuItem.Name = "removeToolStripMenuItem";
      this.removeToolStripMenuItem.Click += new System.EventHandler(this.RemoveToolStripMenuItemClick);
      // 
      // toolStripMenuItem1
      // 
      this.toolStripMenuItem1.Name = "toolStripMenuItem1";
      resources.ApplyResources(this.toolStripMenuItem1, "toolStripMenuItem1");
      // 
      // sortByInjectionTimeToolStripMenuItem
      // 
      resources.ApplyResources(this.sortByInjectionTimeToolStripMenuItem, "sortByInjectionTimeToolStripMenuItem");
      this.sortByInjectionTimeToolStripMenuItem.Image = global::Brimerel.DataImporter.Properties.Resources.Sort16;
      this.sortByInjectionTimeToolStripMenuItem.Name = "sortByInjectionTimeToolStripMenuItem";
      this.sortByInjectionTimeToolStripMenuItem.Click += new System.EventHandler(this.SortByInjectionTimeToolStripMenuItemClick);
      // 
      // toolStripMenuItem2
      // 
      this.toolStripMenuItem2.Name = "toolStripMenuItem2";
      resources.ApplyResources(this.toolStripMenuItem2, "toolStripMenuItem2");
      // 
      // renameToolStripMenuItem
      // 
      resources.ApplyResources(this.renameToolStripMenuItem, "renameToolStripMenuItem");
      this.renameToolStripMenuItem.Name = "renameToolStripMenuItem";
      this.renameToolStripMenuItem.Click += new System.EventHandler(this.RenameToolStripMenuItemClick);
      // 
      // addToolStripMenuItem
      // 
      this.addToolStripMenuItem.Image = global::Brimerel.DataImporter.Properties.Resources.Add16;
      this.addToolStripMenuItem.Name = "addToolStripMenuItem";
      resources.ApplyResources(this.addToolStripMenuItem, "addToolStripMenuItem");
      this.addToolStripMenuItem.Click += new System.EventHandler(this.AddToolStripMenuItemClick);
      // 
      // toolStripDropDownInjection
      // 
      this.toolStripDropDownInjection.BackColor = System.Drawing.Color.Transparent;
      this.toolStripDropDownInjection.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.moveUpToolStripMenuItem,
            this.moveDownToolStripMenuItem});
      resources.ApplyResources(this.toolStripDropDownInjection, "toolStripDropDownInjection");
      this.toolStripDropDownInjection.Image = global::Brimerel.DataImporter.Properties.Resources.Injection16;
      this.toolStripDropDownInjection.Margin = new System.Windows.Forms.Padding(3);
      this.toolStripDropDownInjection.Name = "toolStripDropDownInjection";
      // 
      // moveUpToolStripMenuItem
      // 
      resources.ApplyResources(this.moveUpToolStripMenuItem, "moveUpToolStripMenuItem");
      this.moveUpToolStripMenuItem.Image = global::Brimerel.DataImporter.Properties.Resources.Up16;
      this.moveUpToolStripMenuItem.Name = "moveUpToolStripMenuItem";
      this.moveUpToolStripMenuItem.Click += new System.EventHandler(this.MoveUpToolStripMenuItemClick);
      // 
      // moveDownToolStripMenuItem
      // 
      resources.ApplyResources(this.moveDownToolStripMenuItem, "moveDownToolStripMenuItem");
      this.moveDownToolStripMenuItem.Image = global::Brimerel.DataImporter.Properties.Resources.Down16;
      this.moveDownToolStripMenuItem.Name = "moveDownToolStripMenuItem";
      this.moveDownToolStripMenuItem.Click += new System.EventHandler(this.MoveDownToolStripMenuItemClick);
      // 
      // panelTreeViewSequences
      // 
      resources.ApplyResources(this.panelTreeViewSequences, "panelTreeViewSequences");
      this.panelTreeViewSequences.Name = "panelTreeViewSequences";
      // 
      // panelLabelSequences
      // 
      this.panelLabelSequences.Controls.Add(this.labelSequences);
      resources.ApplyResources(this.panelLabelSequences, "panelLabelSequences");
      this.panelLabelSequences.Name = "panelLabelSequences";
      // 
      // labelSequences
      // 
      resources.ApplyResources(this.labelSequences, "labelSequences");
      this.labelSequences.Name = "labelSequences";
      // 
      // panelDirection
      // 
      this.panelDirection.BackColor = System.Drawing.SystemColors.Control;
      this.panelDirection.Controls.Add(this.buttonRemoveFile);
      this.panelDirection.Controls.Add(this.buttonAddFile);
      resources.ApplyResources(this.panelDirection, "panelDirection");
      this.panelDirection.Name = "panelDirection";
      // 
      // buttonRemoveFile
      // 
      resources.ApplyResources(this.buttonRemoveFile, "buttonRemoveFile");
      this.buttonRemoveFile.Appearance = Syncfusion.Windows.Forms.ButtonAppearance.Metro;
      this.buttonRemoveFile.BackColor = System.Drawing.Color.Transparent;
      this.buttonRemoveFile.Image = global::Brimerel.DataImporter.Properties.Resources.Left16;
      this.buttonRemoveFile.Name = "buttonRemoveFile";
      this.buttonRemoveFile.Office2007ColorScheme = Syncfusion.Windows.Forms.Office2007Theme.Default;
      this.buttonRemoveFile.UseVisualStyle = false;
      this.buttonRemoveFile.Click += new System.EventHandler(this.ButtonRemoveFileClick);
      // 
      // buttonAddFile
      // 
      resources.ApplyResources(this.buttonAddFile, "buttonAddFile");
      this.buttonAddFile.Appearance = Syncfusion.Windows.Forms.ButtonAppearance.Metro;
      this.buttonAddFile.BackColor = System.Drawing.Color.Transparent;
      this.buttonAddFile.Image = global::Brimerel.DataImporter.Properties.Resources.Right16;
      this.buttonAddFile.Name = "buttonAddFile";
      this.buttonAddFile.Office2007ColorScheme = Syncfusion.Windows.Forms.Office2007Theme.Default;
      this.buttonAddFile.UseVisualStyle = false;
      this.buttonAddFile.Click += new System.EventHandler(this.ButtonAddFileClick);
      // 
      // buttonCancel
      // 
      resources.ApplyResources(this.buttonCancel, "buttonCancel");
      this.buttonCancel.Appearance = Syncfusion.Windows.Forms.ButtonAppearance.Metro;
      this.buttonCancel.BackColor = System.Drawing.Color.Transparent;
      this.buttonCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
      this.buttonCancel.ForeColor = System.Drawing.SystemColors.ControlText;
      this.buttonCancel.Name = "buttonCancel";
      this.buttonCancel.Office2007ColorScheme = Syncfusion.Windows.Forms.Office2007Theme.Default;
      this.buttonCancel.UseVisualStyle = false;
      this.buttonCancel.Click += new System.EventHandler(this.ButtonCancelClick);
      // 
      // buttonOK
      // 
      resources.ApplyResources(this.buttonOK, "buttonOK");
      this.buttonOK.Appearance = Syncfusion.Windows.Forms.ButtonAppearance.Metro;
      this.buttonOK.BackColor = System.Drawing.Color.Transparent;
      this.buttonOK.Name = "buttonOK";
      this.buttonOK.Office2007ColorScheme = Syncfusion.Windows.Forms.Office2007Theme.Default;
      this.buttonOK.UseVisualStyle = false;
      this.buttonOK.Click += new System.EventHandler(this.ButtonOkClick);
      // 
      // panelButtons
      // 
      resources.ApplyResources(this.panelButtons, "panelButtons");
      this.panelButtons.BackColor = System.Drawing.SystemColors.Control;
      this.panelButtons.Controls.Add(this.buttonCancel);
      this.panelButtons.Controls.Add(this.buttonOK);
      this.panelButtons.Name = "panelButtons";
      // 
      // panelInfo
      // 
      resources.ApplyResources(this.panelInfo, "panelInfo");
      this.panelInfo.BackColor = System.Drawing.SystemColors.Control;
      this.panelInfo.Controls.Add(this.panelConfiguration);
      this.panelInfo.Controls.Add(this.labelDescription);
      this.panelInfo.Name = "panelInfo";
      // 
      // panelConfiguration
      // 
      resources.ApplyResources(this.panelConfiguration, "panelConfiguration");
      this.panelConfiguration.Controls.Add(this.splitContainer);
      this.panelConfiguration.Name = "panelConfiguration";
      // 
      // labelDescription
      // 
      resources.ApplyResources(this.labelDescription, "labelDescription");
      this.labelDescription.Name = "labelDescription";
      // 
      // miniToolStrip
      // 
      this.miniToolStrip.CanOverflow = false;
      this.miniToolStrip.GripStyle = System.Windows.Forms.ToolStripGripStyle.Hidden;
      this.miniToolStrip.ImageScalingSize = new System.Drawing.Size(20, 20);
      resources.ApplyResources(this.miniToolStrip, "miniToolStrip");
      this.miniToolStrip.Name = "miniToolStrip";
      // 
      // SequenceArrangementDialog
      // 
      resources.ApplyResources(this, "$this");
      this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
      this.CancelButton = this.buttonCancel;
      this.Controls.Add(this.panelButtons);
      this.Controls.Add(this.panelInfo);
      this.HelpButton = true;
      this.MaximizeBox = false;
      this.MinimizeBox = false;
      this.Name = "SequenceArrangementDialog";
      this.UseOffice2007SchemeBackColor = true;
      this.HelpButtonClicked += new System.ComponentModel.CancelEventHandler(this.SequenceArrangementDialogHelpButtonClicked);
      this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.SequenceArrangementDialogFormClosing);
      this.Shown += new System.EventHandler(this.SequenceArrangementDialogShown);
      this.HelpRequested += new System.Windows.Forms.HelpEventHandler(this.SequenceArrangementDialogHelpRequested);
      this.Resize += new System.EventHandler(this.SequenceArrangementDialogResize);
      this.splitContainer.Panel1.ResumeLayout(false);
      this.splitContainer.Panel1.PerformLayout();
      this.splitContainer.Panel2.ResumeLayout(false);
      ((System.ComponentModel.ISupportInitialize)(this.splitContainer)).EndInit();
      this.splitContainer.ResumeLayout(false);
      this.panelTreeViewFiles.ResumeLayout(false);
      ((System.ComponentModel.ISupportInitialize)(this.treeViewFiles)).EndInit();
      this.panelSequencesAndToolStrip.ResumeLayout(false);
      ((System.ComponentModel.ISupportInitialize)(this.treeViewSequences)).EndInit();
      this.panelToolStrip.ResumeLayout(false);
      this.panelToolStrip.PerformLayout();
      this.toolStrip1.ResumeLayout(false);
      this.toolStrip1.PerformLayout();
      this.panelLabelSequences.ResumeLayout(false);
      this.panelLabelSequences.PerformLayout();
      this.panelDirection.ResumeLayout(false);
      this.panelDirection.PerformLayout();
      this.panelButtons.ResumeLayout(false);
      this.panelInfo.ResumeLayout(false);
      this.panelInfo.PerformLayout();
      this.panelConfiguration.ResumeLayout(false);
      this.ResumeLayout(false);
      this.PerformLayout();

    }
    #endregion

    private IContainer components;
    private ButtonAdv buttonCancel;
    private ButtonAdv buttonOK;
    private Panel panelButtons;
    private ImageList imageList;
    private ButtonAdv buttonAddFile;
    private ButtonAdv buttonRemoveFile;
    private SplitContainer splitContainer;
    private Panel panelDirection;
    private Panel panelInfo;
    private Label labelDescription;
    private Panel panelConfiguration;
    private Label labelAvailableFiles;
    private ToolStrip miniToolStrip;
    private Panel panelTreeViewFiles;
    private TreeViewAdv treeViewFiles;
    private Panel panelLabelAvailableFIles;
    private Panel panelLabelSequences;
    private Label labelSequences;
    private Panel panelSequencesAndToolStrip;
    private TreeViewAdv treeViewSequences;
    private ToolStrip toolStrip1;
    private ToolStripDropDownButton toolStripDropDownSequence;
    private ToolStripMenuItem removeToolStripMenuItem;
    private ToolStripSeparator toolStripMenuItem1;
    private ToolStripMenuItem sortByInjectionTimeToolStripMenuItem;
    private ToolStripSeparator toolStripMenuItem2;
    private ToolStripMenuItem renameToolStripMenuItem;
    private ToolStripMenuItem addToolStripMenuItem;
    private ToolStripDropDownButton toolStripDropDownInjection;
    private ToolStripMenuItem moveUpToolStripMenuItem;
    private ToolStripMenuItem moveDownToolStripMenuItem;
    private Panel panelToolStrip;
    private Panel panelTreeViewSequences;
  }
}
