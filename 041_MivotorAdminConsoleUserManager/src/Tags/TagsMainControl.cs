#region Using directives

using System;
using System.Windows.Forms;

using System.Collections.Generic;
using System.Linq;

using Mivotor.AdminConsole.UserManager.Common;
using Mivotor.AdminConsole.UserManager.Properties;
using Mivotor.Chromeleon.Common.UserManagement.Data;
using Mivotor.Common.Controls;
using Mivotor.Chromeleon.Common.UserManagement;
using Mivotor.Chromeleon.UserManager.UserInterface;
using Mivotor.Chromeleon.UserManager.UserInterface.PrivilegedAction;
using Mivotor.Chromeleon.Common.UserManagement.Core;
using static Mivotor.Chromeleon.Common.UserManagement.Core.PrivilegedActions;
using Mivotor.Chromeleon.UserManager.UserInterface.AdminAuditTrailView;
using Mivotor.Chromeleon.Help;

#endregion

namespace Mivotor.AdminConsole.UserManager.Tags
{
  /// <summary>
  /// TagsMainControl is the user interface for managing tags.
  /// </summary>
  internal partial class TagsMainControl: ViewObjectControl
  {
    private bool m_OrgUnitSupportDisabled;
    private TagsMainNode m_Plugin;
    private OrgUnit m_OrgUnit;

    public TagsMainControl( OrgUnit orgUnit )
    {
      m_OrgUnit = orgUnit;

      InitializeComponent();

      toolStripButtonCreateTag.Image = UserManagementImages.EWorkflowTagsImage_16x16;
      toolStripButtonDeleteTag.Image = UserManagementImages.DeleteImage_16x16;
      toolStripButtonAuditTrail.Image = UserManagementImages.AuditTrailImage_16x16;
    }

    /// <summary>
    /// Gets the help topic ID for this view object control.
    /// </summary>
    public override HelpTopicId HelpTopic
    {
      get { return HelpTopicId.UserMgr_Tags; }
    }

    public OrgUnit CurrentOrgUnit
    {
      get
      {
        return m_OrgUnit;
      }

      set
      {
        m_OrgUnit = value;
      }
    }

    public string CurrentOrgUnitName
    {
      get
      {
        if( m_OrgUnit == null )
        {
          return OrgUnit.CommonOrgUnit.Name;
        }
        else
        {
          return m_OrgUnit.Name;
        }
      }
    }

    public Guid CurrentOrgUnitId
    {
      get
      {
        if( m_OrgUnit == null )
        {
          return OrgUnit.CommonOrgUnit.Id;
        }
        else
        {
          return m_OrgUnit.Id;
        }
      }
    }

    internal TagsMainNode Plugin
    {
      get { return m_Plugin; }
      set { m_Plugin = value; }
    }

    #region ViewObjectControl Overrides

    /// <summary>
    /// This is called once after the control is first activated for the user
    /// management change or addition to the user database.
    /// <seealso cref="Mivotor.AdminConsole.UserManager.Common.ViewObjectControl.OnActivate">ViewObjectControl.OnActivate</seealso>
    /// </summary>
    public override void OnInitializeData()
    {
      base.OnInitializeData();

      // this is called once after the control is first activated for the user management change or addition to the user database      
      FillTagList();
    }

    /// <summary>
    /// Rebuilds the whole list. Items are cleared first so repeated refreshes do not duplicate
    /// rows.
    /// </summary>
    private void FillTagList()
        {
      m_OrgUnitSupportDisabled = !Editor.AreOrgUnitsEnabled;

      // Fill in the tags for the current workspace
      IEnumerable<Tag> t = Editor.GetTagsOfOrgUnit( CurrentOrgUnitId ).OrderBy( tag => tag.Name );

      listViewTags.Items.Clear();

      // The current unit's own tags come first and are editable. They are sorted by name.
      AddTagsToListView( t, CurrentOrgUnitName, false );

      // Adjust the column width so that it uses up all the available width
      listViewTags.Columns[0].AutoResize( ColumnHeaderAutoResizeStyle.HeaderSize );

      // Add tags from other workspaces if the current workspace is Common;
      // or add the Common tags if the current workspace is not Common (tags from Common are read only).
      if( CurrentOrgUnitId == OrgUnit.CommonOrgUnit.Id )
      {
        // Common lists every other unit's tags, sorted by unit name, as read-only groups.
        foreach( OrgUnit o in Editor.OrgUnits.OrderBy( oU => oU.Name ) )
        {
          if( o.Id != OrgUnit.CommonOrgUnit.Id )
          {
            IEnumerable<Tag> tags = Editor.GetTagsOfOrgUnit( o.Id ).OrderBy( tag => tag.Name );

            AddTagsToListView( tags, o.Name, true );
          }
        }
      }
      else
      {
        // A non-Common unit also shows the Common tags, read-only.
        IEnumerable<Tag> tags = Editor.GetTagsOfOrgUnit( OrgUnit.CommonOrgUnit.Id ).OrderBy( tag => tag.Name );

        AddTagsToListView( tags, OrgUnit.CommonOrgUnit.Name, true );
      }
    }

    public void RefreshData()
    {
      FillTagList();
    }

    /// <summary>
    /// Reloads on every activation so changes made elsewhere appear.
    /// </summary>
    public override void OnActivate()
    {
      base.OnActivate();

      RefreshData();
    }

    #endregion

    #region User Defined Methods and Properties

    /// <summary>
    /// Errors are reported here instead of escaping the toolbar click handler. Cancelling the
    /// dialog changes nothing.
    /// </summary>
    private void CreateTag()
    {
      try
      {
        using( NewTagDialog newTagDialog = new NewTagDialog( CurrentOrgUnitId ) )
        {
          newTagDialog.Owner = this.ParentForm;

          // show the new tag dialog
          if( newTagDialog.ShowDialog() != DialogResult.OK )
          {
            return;
          }

          Tag newTag = new Tag( newTagDialog.TagName, newTagDialog.TagComment );

          UserManagementEditorContext context = new UserManagementEditorContext();
          context.UserComment = newTagDialog.UserComment;

          // The tag goes to the org unit returned by the dialog. The user comment from the dialog
          // is passed with it.
          Editor.CreateTag( newTagDialog.OrgUnitId, newTag, context );

          // Refresh tree nodes
          if( Plugin != null )
            Plugin.RefreshData();
        }
      }
      catch( Exception exc )
      {
        ChromeleonExceptionHandler.ReportError( exc );
      }
    }

    /// <summary>
    /// Order is collect selection, then confirm, then authorize, then remove. Stopping at any step
    /// leaves the data unchanged.
    /// </summary>
    private void DeleteTags()
    {
      try
      {
        // Get the selected tags
        List<Tuple<Guid, Tag>> tagsToDelete = new List<Tuple<Guid, Tag>>();

        Tag tag;

        foreach( ListViewItem item in listViewTags.SelectedItems )
        {
          // Rows whose Tag is not a Tag object are skipped.
          tag = item.Tag as Tag;

          if( tag != null && item.ForeColor != ListViewReadOnlyRows.ReadOnlyColor )
          {
            tagsToDelete.Add( new Tuple<Guid, Tag>( CurrentOrgUnitId, tag ) );
          }
        }

        // An empty selection shows an error and deletes nothing.
        if( tagsToDelete.Count < 1 )
        {
          MessageBox.Show( Resources.ERR_PLEASE_SELECT_TAG, string.Empty, MessageBoxButtons.OK, MessageBoxIcon.Hand );
          return;
        }

        // make sure the operator wants to do this
        string msg = string.Format( Resources.ASK_DELETE_TAG, tagsToDelete.Count);
        // The count of selected tags goes into the confirmation text.
        if( DialogResult.Yes != MessageBox.Show( msg, Resources.NAME_APPLICATION_TAGS, MessageBoxButtons.YesNo, MessageBoxIcon.Question ) )
        {
          return;
        }

        // authorize and add a comment
        PrivilegedActionResult actionResult = Helpers.AuthorizeAndComment( CurrentOrgUnitId, AdminEWorkflowTags.Delete, null );
        if( !actionResult.IsAuthorized )
        {
          return;
        }

        UserManagementEditorContext context = new UserManagementEditorContext();
        context.UserComment = actionResult.Comment;

        Editor.RemoveTags( tagsToDelete, context );

        // Refresh tree nodes
        if( Plugin != null )
          Plugin.RefreshData();
      }
      catch( Exception exc )
      {
        ChromeleonExceptionHandler.ReportError( exc );
      }
    }

    /// <summary>
    /// Fill the rows of the list with the given tags in a group of the given name.
    /// </summary>
    private void AddTagsToListView( IEnumerable<Tag> list, string name, bool isReadOnly)
    {
      ListViewGroup group = new ListViewGroup();

      group = new ListViewGroup( name );
      this.listViewTags.Groups.Add( group );

      ListViewItem li;
      ListViewItem.ListViewSubItem subItem;

      foreach( Tag tag in list )
      {
        li = new ListViewItem( tag.Name );

        // Add the comment
        subItem = new ListViewItem.ListViewSubItem();

        subItem.Text = tag.Comment;
        li.SubItems.Add( subItem );

        // Save a reference to the tag in the ListViewItem so that we can
        // retrieve it when the item is selected.
        li.Tag = tag;

        // Rows from other units get the read-only colour.
        if( isReadOnly )
        {
          li.ForeColor = ListViewReadOnlyRows.ReadOnlyColor;
        }

        li.Group = group;

        listViewTags.Items.Add( li );
      }
    }

    private void ShowAuditTrail()
    {
      Guid orgUnitId = ( CurrentOrgUnit == null ) ? OrgUnit.CommonOrgUnit.Id : CurrentOrgUnit.Id;

      // One audit trail window per org unit. The key ties an open window to its unit, so a second
      // request brings that window to the front.
      string formTag = "eWorkflow Tags " + orgUnitId.ToString();

      Form f = AuditTrailFormManager.FindAuditTrailForm( formTag );
      if( f != null )
      {
        // there is already a form for the given item, show it and exit
        f.BringToFront();
        return;
      }

      AuditTrailViewContext context = new AuditTrailViewContext( AuditTrailViewContext.ViewerContextType.EWorkflowTags );

      // The unit name is appended to the window name only when org units are enabled.
      if( Editor.AreOrgUnitsEnabled )
      {
        context.Name = ( context.Name ?? string.Empty ) + " - " + CurrentOrgUnitName;
      }

      context.Slots = new AdminAuditTrailSlot[] { new AdminAuditTrailSlot( "eWorkflow Tags", orgUnitId ) };

      AuditTrailFormManager.OpenAuditTrailForm( formTag, context, this.ParentForm );
    }

    #endregion

    #region ----- Event Handlers -----

    private void toolStripButtonHelp_Click( object sender, EventArgs e )
    {
      ShowHelp();
    }

    private void toolStripButtonCreateTag_Click( object sender, EventArgs e )
    {
      CreateTag();
    }

    private void toolStripButtonDeleteTag_Click( object sender, EventArgs e )
    {
      DeleteTags();
    }

    private void toolStripButtonAuditTrail_Click( object sender, EventArgs e )
    {
      try
      {
        ShowAuditTrail();
      }
      catch( Exception exc )
      {
        // Errors are reported with the parent form as owner.
        ChromeleonExceptionHandler.ReportError( exc, this.ParentForm );
      }
    }
    #endregion

  }
}
