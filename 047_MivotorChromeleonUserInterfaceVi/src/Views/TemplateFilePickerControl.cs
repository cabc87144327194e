/*
 * Shows the report templates of a folder tree as large thumbnail icons in a list view, with one
 * group per folder. The tree comes either from a v1 CMBX backup file restored into memory or from
 * a folder the caller passes in. LoadTemplates and Clear reset the selection and rebuild the view
 * through ListItems, which walks the tree with AddItemsToList. Thumbnails come from image files
 * attached to each folder. Clicking or double-clicking a template stores it in
 * m_SelectedReportTemplate and raises ReportTemplatePicked or ReportTemplateDoublePicked. A "(n)"
 * prefix on a group or item name sets its order and is removed from the displayed text.
 */
#region Using Directives

using System.Runtime.InteropServices;
using System.Windows.Forms;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Linq;
using Mivotor.BackupRestore.Engine;
using Mivotor.Chromeleon.Data;
using Mivotor.Chromeleon.Data.Common;
using Mivotor.Chromeleon.UserInterface.VisualComponents.PrinterLayout.Properties;
using View = System.Windows.Forms.View;

#endregion

namespace Mivotor.Chromeleon.UserInterface.VisualComponents.PrinterLayout.Views
{
	public partial class TemplateFilePickerControl : UserControl
	{
        /// <summary>
        /// Win32 SendMessage, used here only by SetItemSpace to send a list-view message to the
        /// native control.
        /// </summary>
        [DllImport( "user32.dll" )]
        private static extern int SendMessage( IntPtr hWnd, int wMsg, IntPtr wParam, IntPtr lParam );
        /// <summary>
        /// Image key of the generic report icon; ListItems adds it first on every rebuild, so the
        /// final fallback key in AddItemsToList always exists.
        /// </summary>
        private const string ImageKeyReportTemplate = @"{ReportTemplate}";
        private const int LVM_FIRST = 0x1000;
        /// <summary>
        /// Resolves to 0x1035, the list-view message that sets icon spacing in large-icon view.
        /// </summary>
        private const int LVM_SETICONSPACING = LVM_FIRST + 53;
        
        /// <summary>
        /// When false, OnSelectedIndexChanged ignores selection changes; only
        /// SelectFirstAvailableReportTemplate clears it, and only for the span of its own work.
        /// </summary>
        private bool m_HandleSelectedIndexChangedEvent = true;
		/// <summary>
		/// Root of the tree currently shown; AddItemsToList compares each folder against it to
		/// decide which group gets the general name.
		/// </summary>
		private IFolder m_Root;
        /// <summary>
        /// Last template picked by the user or by code; every load and Clear resets it to null.
        /// </summary>
        private IReportDefinition m_SelectedReportTemplate;

        public TemplateFilePickerControl()
		{
			InitializeComponent();
			// The designer sets Details view; it is switched to LargeIcon here and again at the
			// end of every ListItems call.
			listView.View = View.LargeIcon;
		}

        /// <summary>
        /// Runtime-only state, so it is hidden from the property grid and from designer
        /// serialization.
        /// </summary>
        [Browsable( false )]
		[DesignerSerializationVisibility( DesignerSerializationVisibility.Hidden )]
		public IReportDefinition SelectedReportTemplateData
		{
		    get { return m_SelectedReportTemplate; }
		}

        public Size ThumbnailSize
        {
            set { largeImageList.ImageSize = value; }
            get { return largeImageList.ImageSize; }
        }

        /// <summary>
        /// Read only while ListItems and AddItemsToList build the thumbnails, so a change takes
        /// effect on the next load.
        /// </summary>
        public bool DrawThumbnailBorder { get; set; }

        public void SetItemSpace( int space )
        {
            // The low word of lParam is the horizontal spacing and the high word is zero; for
            // example, an image width of 92 and space 20 give 112 pixels. Reading Handle creates
            // the native control if it does not exist yet.
            SendMessage( listView.Handle, LVM_SETICONSPACING, new IntPtr( 0 ), new IntPtr( largeImageList.ImageSize.Width + space ) );
		}

		public void LoadTemplates( string cmbxFilePath )
        {
            // If LoadItems throws, m_Root, the selection and the list are left as they were.
            m_Root = LoadItems( cmbxFilePath );

            m_SelectedReportTemplate = null;
			ListItems( m_Root );
		}

        /// <summary>
        /// Opens the restore engine for the file, restores its content into a new in-memory folder
        /// named "root" and returns that folder; the engine is disposed on every path.
        /// </summary>
        public static IFolder LoadItems( string cmbxFilePath )
        {
            using ( var restore = Restore.GetRestoreEngine( cmbxFilePath, false, null ) )
            {
                IFolder folder;
                if( restore is RestoreV1 )
                {
                    // Need a folder for loading:
                    folder = new SubFolder( "root" );
                    // Restore does not need explict accept:
                    ( restore as RestoreV1 ).RestoreToFolder( folder );
                }
                else
                {
                    // Any engine type other than RestoreV1 is rejected; the using block still
                    // disposes the engine.
                    throw new InvalidOperationException( "The templates must be stored in v1 CMBX format." );
                }

                return folder;
            }
        }

        /// <summary>
        /// Returns the first data source on the local host that is flagged as the controller vault,
        /// or null if there is none.
        /// </summary>
        public static IDataSource ControllerVault
        {
            get
            {
                var host = ItemCache.GetHost("localhost");
                var dataSources = host.DataSources;
                foreach( var ds in dataSources )
                {
                    if( ds.IsControllerVault )
                    {
                        return ds;
                    }
                }

                return null;
            }
        }

		public void LoadTemplates( IFolder folder )
		{
			m_Root = folder;

            m_SelectedReportTemplate = null;
			ListItems( folder );
		}

		/// <summary>
		/// ListItems(null) still rebuilds the image list with the generic icon and leaves the list
		/// empty.
		/// </summary>
		public void Clear()
		{
            m_Root = null;
            m_SelectedReportTemplate = null;
			ListItems( null );
		}

		private void ListItems( IFolder folder )
		{
            // The image list is cleared together with the items, so thumbnail keys from an earlier
            // load cannot match new items.
            largeImageList.Images.Clear();
            Image img = Resources.ReportDefinition_92x120;

            if( DrawThumbnailBorder )
            {
                img = AddBorder( img, Color.Black, 1 );
            }
                
            largeImageList.Images.Add( ImageKeyReportTemplate, img );

			listView.Items.Clear();
			listView.Groups.Clear();
			listView.ShowGroups = true;

            if( folder != null )
            {
                // Groups are collected first so they can be sorted by their numeric prefixes
                // before being added to the view.
                var groups = new List<ListViewGroup>();

                AddItemsToList( folder, groups );

                foreach( var group in groups.OrderBy( g => g.Header, new FilePickerItemComparer() ) )
                {
                    // In this case we need to insert the Default/General Group at idx = 0
                    // so that the image highlighting works as expected.
                    bool isDefaultGroup = group.Header.Equals( Resources.GeneralGroupName );
                    if( isDefaultGroup )
                    {
                        // The general group keeps its resource name unchanged and always ends up
                        // first.
                        listView.Groups.Insert( 0, group );
                    }
                    else
                    {
                        // The prefix is removed only after sorting, because the comparer needs it.
                        group.Header = RemoveSortNumber( group.Header );
			listView.Groups.Add( group );
		}
	}
            }

            // If only one group exists, for example a root with no subfolders, headers are hidden.
            listView.ShowGroups = ( listView.Groups.Count > 1 );

            listView.View = View.LargeIcon;
        }

        /// <summary>
        /// Removes the sort number, if any, from the group name.
        /// </summary>
        /// <remarks>
        /// Groups can be prefixed by a sort number in parentheses, e.g. (1) My Group.
        /// The group's sort order must be specified as a number, not a string; otherwise, "(10)" would sort before "(2)".
        /// This way, the groups will sort according to their numeric prefixes, while their names won't include the prefixes.
        /// </remarks>
        static string RemoveSortNumber( string name )
        {
            int firstCharIdx;
            // Example: "(3) Reports" returns 3 with index 2, so Substring(3) gives " Reports",
            // trimmed to "Reports". Names with "(0)" or a negative number are kept as they are.
            int sort = GetSortNumber( name, out firstCharIdx );
            return sort > 0 ? name.Substring( firstCharIdx + 1 ).Trim() : name;
        }

        /// <summary>
        /// Returns the number inside a leading "(...)" and the index of the first ")"; otherwise
        /// both are -1. For "()" the empty text fails to parse and the result is -1.
        /// </summary>
        static int GetSortNumber( string name, out int indexOfNumberEnding )
        {
            if( name.StartsWith( "(" ) )
            {
                indexOfNumberEnding = name.IndexOf( ")", 0, StringComparison.Ordinal );
                if( indexOfNumberEnding > 0 )
                {
                    string startsWithNumber = name.Substring( 1, indexOfNumberEnding - 1 );
                    int sort;
                    if( int.TryParse(startsWithNumber, out sort) )
                    {
                        return sort;
                    }
                }
            }

            indexOfNumberEnding = -1;
            return -1;
        }

        /// <summary>
        /// Depth-first walk: this folder's thumbnails, then its group and report items, then its
        /// subfolders. Every visited folder adds a group, even when it contains no reports.
        /// </summary>
        private void AddItemsToList( IFolder folder, IList<ListViewGroup> groups )
        {
            try
            {
                foreach( var file in folder.AssociatedFiles )
                {
                    if( file.Type == ShortcutType.File )
                    {
                        var associatedData = file.GetData();
                        using ( var stream = new MemoryStream( associatedData ) )
                        {
                            try
                            {
                                // With image validation on, data that is not an image throws
                                // ArgumentException; the catch below skips that file.
                                var image = Image.FromStream( stream, false, true );
                                var fileName = Path.GetFileNameWithoutExtension( file.Name );
                                // Example: "Sample.png" in a folder with CopiedId 7 gives the key
                                // "Sample7".
                                fileName += folder.CopiedId.ToString(); //Add in CopyID incase the file has highlighted settings different from the parent folder it was copied from.
                                // When two files share a key, the first one read is kept.
                                if( !largeImageList.Images.ContainsKey( fileName ) )
                                {
                        	        if( DrawThumbnailBorder )
                        	        {
                            	        image = AddBorder( image, Color.Black, 1 );
                        	        }
                                    else
                                    {
                                        // The image is copied into a new Bitmap because an image
                                        // read from a stream depends on that stream, and the
                                        // MemoryStream is disposed when the using block ends.
                                        var source = image;
                                        image = new Bitmap( source );
                                        source.Dispose();
                                    }

                                    largeImageList.Images.Add( fileName, image );
                                }
                            }
                            catch( ArgumentException )
                            {
                            }
                        }
                    }
                }

                // Only the root is named as the general group; other folders use their own name,
                // which may still carry a sort prefix.
                var group = new ListViewGroup( folder == m_Root ? Resources.GeneralGroupName : folder.Name );

                groups.Add( group );

                // list the children of this group:
                foreach( var item in folder.Children.OrderBy( i => i.Name, new FilePickerItemComparer() ) )
                {
                    // Only concrete ReportDefinition children become list items; other child kinds
                    // are skipped in this loop.
                    var reportDefinition = item as Mivotor.Chromeleon.Data.ReportDefinition;

                    if( reportDefinition != null )
                    {
                        var listItem = new ListViewItem();
                        // Name keeps the full prefixed name; only the displayed Text has the
                        // prefix removed.
                        listItem.Name = reportDefinition.Name;
                        listItem.Text = RemoveSortNumber( reportDefinition.Name );
                        listItem.Tag = reportDefinition;
                        listItem.Group = group;

                        // Thumbnail lookup order: an image named after the report, then an image
                        // named after the folder, then the generic icon, each with the folder's
                        // CopiedId appended.
                        var imageKey = reportDefinition.Name + folder.CopiedId;
                        if( largeImageList.Images.ContainsKey( imageKey ) )
                        {
                            listItem.ImageKey = imageKey;
                        }
                        else if( largeImageList.Images.ContainsKey( folder.Name + folder.CopiedId ) ) //try the highlited image for the name of the folder
                        {
                            listItem.ImageKey = folder.Name + folder.CopiedId;
                        }
                        else //use the report definition icon
                        {
                            listItem.ImageKey = ImageKeyReportTemplate;
                        }

                        // The item type's display name fills the second column (Type).
                        var itemType = ItemTypeCollection.KnownTypes[reportDefinition.GetType()];

                        listItem.SubItems.Add( itemType.Name );

                        listView.Items.Add( listItem );
                    }
                }
                
                // Now deal with subfolders:
                foreach( ISubFolder child in from c in folder.Children where c is ISubFolder select c )
                {
                    if( !RecycleBin.IsRecycleBin( child ) )
                    {
                        AddItemsToList( child, groups );
                    }
                }
            }
            catch ( Mivotor.Chromeleon.Common.UserManagement.Core.NotInAnyAccessGroupException )
            {
                // If the user is not in any group:
                return;
            }
        }


        /// <summary>
        /// Orders names by their "(n)" prefix: numbered names ascending, numbered before
        /// unnumbered, and unnumbered names equal to each other. Example: "(10) A" versus "(2) B"
        /// compares 10 with 2, so "(2) B" comes first; "Z" versus "(1) A" returns 1, so "Z" comes
        /// after.
        /// </summary>
        class FilePickerItemComparer : IComparer<string>
        {
            public int Compare( string itemA, string itemB )
            {
                int indexA;
                int compareItemA = GetSortNumber( itemA, out indexA );
                int compareItemB = GetSortNumber( itemB, out indexA );
                if( compareItemA == -1 && compareItemB > 0 )
                    return 1;
                if( compareItemB == -1 && compareItemA > 0 )
                    return -1;
                if( compareItemA == -1 && compareItemB == -1 )
                    return 0;
                return compareItemA.CompareTo( compareItemB );
            }
        }

		public void SelectFirstAvailableReportTemplate()
		{
            try
            {
                // Selecting items in code raises SelectedIndexChanged; turning handling off makes
                // this method raise at most one event itself.
                m_HandleSelectedIndexChangedEvent = false;
                IReportDefinition newReport = null;

                foreach( ListViewItem item in listView.Items )
                {
                    if( newReport == null )
                    {
                        if( item.Tag is IReportDefinition )
                        {
                            item.Selected = true;
                            newReport = item.Tag as IReportDefinition;
                        }
                        else
                        {
                            item.Selected = false;
                        }
                    }
                    else
                    {
                        item.Selected = false;
                    }
                }

                // The event also fires when the result is still null, so an empty list raises
                // ReportTemplatePicked with a null selection on every call.
                if( m_SelectedReportTemplate != newReport
                    || m_SelectedReportTemplate == null )
                {
                    m_SelectedReportTemplate = newReport;
                    FireReportTemplatePickedEvent();
                }
            }
            finally
            {
                // Handling is turned back on even if a subscriber throws.
                m_HandleSelectedIndexChangedEvent = true;
            }
        }

        public event EventHandler ReportTemplatePicked;
        public event EventHandler ReportTemplateDoublePicked;

        /// <summary>
        /// Subscribers get empty EventArgs and read SelectedReportTemplateData to find the pick.
        /// </summary>
        private void FireReportTemplatePickedEvent()
        {
            if( ReportTemplatePicked != null )
                ReportTemplatePicked( this, new EventArgs() );
        }

        private void FireReportTemplateDoublePickedEvent()
        {
            if( ReportTemplateDoublePicked != null )
                ReportTemplateDoublePicked( this, new EventArgs() );
        }

        /// <summary>
        /// Returns a clone of the image with a rectangle drawn just inside its edges; the source
        /// image is not disposed. For 92x120 the rectangle spans pixels 0 to 91 and 0 to 119.
        /// </summary>
        private static Image AddBorder( Image sourceImage, Color color, int width )
        {
            // Make a deep copy:
            var bmp = sourceImage.Clone() as Image;
            var gr = Graphics.FromImage( bmp );

            var border = new Pen( color, width );
            border.Alignment = System.Drawing.Drawing2D.PenAlignment.Center;
            gr.DrawRectangle( border, 0, 0, bmp.Width - 1, bmp.Height - 1 );
            border.Dispose();
            
            gr.Save();
            gr.Dispose();

            return bmp;
        }

        private void OnMouseDoubleClick( object sender, MouseEventArgs e )
        {
            // GetItemAt finds the item under the cursor position.
            var itm = listView.GetItemAt( e.X, e.Y );

            var report = itm.Tag as IReportDefinition;
            if( report != null )
            {
                // A double-click stores the report and raises only the double-picked event.
                m_SelectedReportTemplate = report;
                FireReportTemplateDoublePickedEvent();
            }
        }

		private void OnSelectedIndexChanged( object sender, EventArgs e )
		{
            if( !m_HandleSelectedIndexChangedEvent )
                return;

            // When the selection is cleared, the last pick stays stored and no event fires.
            if( listView.SelectedItems.Count == 0 )
                return;

			var report = listView.SelectedItems[0].Tag as IReportDefinition;
			// Selecting the report that is already stored raises no event.
			if( report != null && m_SelectedReportTemplate != report )
			{
                m_SelectedReportTemplate = report;
                FireReportTemplatePickedEvent();
            }
        }
	}
}
