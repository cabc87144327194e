/*
 * Shows the locks held on one data item in a read-only grid and lets the user mark them all for
 * revocation. The control itself holds them until the host calls Save. Loading runs
 * asynchronously: the control shows a Loading card, then switches to the Locks card or the Error
 * card depending on which callback arrives. The returned lock tree is flattened into one row per
 * LockItemGroup, with each locked item filed under a chosen ancestor. The Revoke all button only
 * stages the groups in a pending list. Save then revokes their item ids and also saves the
 * embedded permanent-lock control.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using Mivotor.Chromeleon.Data;
using Mivotor.Chromeleon.Data.Common;
using Mivotor.Chromeleon.Data.Common.Commands;
using Mivotor.Chromeleon.Data.Locking;
using Mivotor.Chromeleon.UserInterface.CommonControls.ContainedObjects;
using Mivotor.Common.Controls;
using Mivotor.Common.GridExtensions.Syncfusion;
using Mivotor.Common.Utilities;
using Syncfusion.Collections;
using Syncfusion.Grouping;
using Syncfusion.Windows.Forms.Grid;
using Syncfusion.Windows.Forms.Grid.Grouping;

namespace Mivotor.Chromeleon.CommonControls.ObjectProperties
{
    /// <summary>
    /// Implements the save contract: hosts check NeedsSaving, query GetSaveInfo for required
    /// privileges, then call Save.
    /// </summary>
    public class LockingControl : UserControl, ISavableControl
    {
        const int WM_KEYDOWN = 0x100;
        /// <summary>
        /// Width a column is shrunk to instead of being hidden, so the user can drag it wide again.
        /// </summary>
        const int MinimumColWidth = 1;
        /// <summary>
        /// Pixels between the cell edge and the type icon drawn in the Name column.
        /// </summary>
        const int m_NameColumnLeftMargin = 4;
        /// <summary>
        /// Gap after the icon; the Name text margin adds this, the icon width and the left margin,
        /// e.g. 4 + 16 + 4 = 24 for a 16-pixel icon.
        /// </summary>
        const int m_NameColumnTextLeftMargin = 4;
        static readonly log4net.ILog s_Log = log4net.LogManager.GetLogger( typeof( LockingControl ) );
        /// <summary>
        /// Set only by the constructor that takes an item; it stays null when the parameterless
        /// constructor is used alone.
        /// </summary>
        readonly IDataItem m_DataItem;
        /// <summary>
        /// Groups removed from the grid by Revoke all and waiting for Save; null until the first
        /// such click.
        /// </summary>
        List<LockItemGroup> m_PendingChanges;
        /// <summary>
        /// Keeps the last column filling the grid, never narrower than the measured LockDate header
        /// width.
        /// </summary>
        GridLastColumnAutosizer gridLastColumnAutosizer;

        System.ComponentModel.IContainer components;
        Syncfusion.Windows.Forms.ButtonAdv buttonRevokeAll;
        Syncfusion.Windows.Forms.Grid.Grouping.GridGroupingControl gridGroupingControl1;
        Mivotor.Common.Controls.SeparatorLine separatorLineModifications;
        PermanentLockControl permanentLock1;
        System.Windows.Forms.TableLayoutPanel tableLayoutPanel1;
        System.Windows.Forms.Panel panelCardLayout;
        Syncfusion.Windows.Forms.Tools.CardLayout m_CardLayout;
        System.Windows.Forms.Panel m_PanelLocks;
        System.Windows.Forms.Panel m_PanelError;
        System.Windows.Forms.PictureBox pictureBox1;
        System.Windows.Forms.Label label1;
        System.Windows.Forms.Panel m_PanelLoading;
        System.Windows.Forms.PictureBox m_PictureBoxLoading;
        System.Windows.Forms.Label m_LabelLoading;

        /// <summary>
        /// Renames the three cards to the CardType names, replacing the resource names set in
        /// InitializeComponent, so later SelectedCard assignments from CardType.ToString() match.
        /// </summary>
        public LockingControl()
        {
            InitializeComponent();
            InitGrid();
            m_CardLayout.SetCardName( m_PanelError, CardType.Error.ToString() );
            m_CardLayout.SetCardName( m_PanelLoading, CardType.Loading.ToString() );
            m_CardLayout.SetCardName( m_PanelLocks, CardType.Locks.ToString() );
        }

        /// <summary>
        /// Starts the load before configuring the permanent-lock control; the permanent lock only
        /// applies to sequences and is hidden for any other item.
        /// </summary>
        public LockingControl( IDataItem dataItem )
            : this()
        {
            if( dataItem == null )
                throw new ArgumentNullException( "dataItem" );
            m_DataItem = dataItem;
            // Returns at once; the grid is filled later by OnGetInfoReturned or the error card by
            // OnErrorInGetInfo.
            ReloadLockingInformationAsync();
            if( m_DataItem is ISequence )
            {
                permanentLock1.Sequence = (ISequence)m_DataItem;
            }
            else
            {
                permanentLock1.Visible = false;
            }
        }

        /// <summary>
        /// Revokes staged locks in one call, then saves the permanent lock; that second save runs
        /// even when the revoke fails, because the failure is caught and reported here.
        /// </summary>
        public void Save()
        {
            try
            {
                if( m_PendingChanges != null && m_PendingChanges.Count > 0 )
                {
                    // Flattens every pending group into its locked items and sends only their ids.
                    LockingComponent.RevokeLocks( m_DataItem, m_PendingChanges.SelectMany( group => group.GetLockedItems() )
                                                                              .Select( item => item.Id )
                                                                              .ToList() );
                    // Cleared on success so a second Save does not revoke again; the grid is not
                    // reloaded afterwards.
                    m_PendingChanges.Clear();
                }
            }
            catch( Exception ex )
            {
                // Cleared on failure as well, so the failed revocation is dropped rather than
                // retried on the next Save.
                if( m_PendingChanges != null )
                {
                    m_PendingChanges.Clear();
                }
                ChromeleonExceptionHandler.ReportError( ex );
            }
            permanentLock1.Save();
        }

        [Browsable( false )]
        public bool NeedsSaving
        {
            // True when a revocation is staged or the permanent-lock control reports its own
            // unsaved change.
            get { return ( m_PendingChanges != null && m_PendingChanges.Count > 0 ) || permanentLock1.NeedsSaving; }
        }

        [Browsable( false )]
        public void GetSaveInfo( out IList<string> privilegeIds, out IList<string> privilegedActionIds )
        {
            privilegeIds = new List<string>();
            privilegedActionIds = new List<string>();

            if( NeedsSaving )
                privilegeIds.Add( "RevokeLock" );

        }

        /// <summary>
        /// A null root gives an empty list, so the grid is always bound to a BindingList that the
        /// reload, error and revoke paths can clear.
        /// </summary>
        void FillTableWith( GetInfoResultItem rootItem )
        {
            BindingList<LockItemGroup> source;
            if( rootItem != null )
            {
                IEnumerable<LockItemGroup> result = ConvertToGridObjects( rootItem );
                // Distinct drops repeated groups according to LockItemGroup's equality before
                // binding.
                source = new BindingList<LockItemGroup>( result.Distinct()
                                                               .ToList() );
            }
            else
                source = new BindingList<LockItemGroup>();
            gridGroupingControl1.DataSource = source;
            GridRangeInfo table = GridRangeInfo.Table();
            // Fits columns to the new content; the Name sort set in InitGrid orders the rows.
            gridGroupingControl1.TableModel.ColWidths.ResizeToFit( table );
        }

        /// <summary>
        /// A synchronous exception from starting the request goes to the same handler as an
        /// asynchronous failure, so the user always leaves the Loading card.
        /// </summary>
        void ReloadLockingInformationAsync()
        {
            if( IsDisposed )
                return;
            try
            {
                m_CardLayout.SelectedCard = CardType.Loading.ToString();
                // Old rows are cleared so stale locks are not shown under the Loading card.
                var grid = gridGroupingControl1.DataSource as BindingList<LockItemGroup>;
                if( grid != null )
                {
                    grid.Clear();
                }
                LockingComponent.GetInformationAsync( m_DataItem, OnGetInfoReturned, OnErrorInGetInfo );
            }
            catch( Exception ex )
            {
                OnErrorInGetInfo( ex );
            }
        }

        /// <summary>
        /// Logs before the disposal check, so the error is recorded even when the control has
        /// already closed.
        /// </summary>
        void OnErrorInGetInfo( Exception obj )
        {
            s_Log.Error( obj );
            if( IsDisposed )
                return;

            var grid = gridGroupingControl1.DataSource as BindingList<LockItemGroup>;
            if( grid != null )
            {
                grid.Clear();
            }

            // The exception message is shown as-is on the error card.
            label1.Text = obj.Message;
            m_CardLayout.SelectedCard = CardType.Error.ToString();
        }

        /// <summary>
        /// If filling fails, the error is reported and the card stays on Loading.
        /// </summary>
        void OnGetInfoReturned( GetInfoResultItem obj )
        {
            if( IsDisposed )
                return;
            try
            {
                FillTableWith( obj );
                UpdateRevokeButton();
                m_CardLayout.SelectedCard = CardType.Locks.ToString();
            }
            catch( Exception ex )
            {
                ChromeleonExceptionHandler.ReportError( ex );
            }
        }

        /// <summary>
        /// Builds a child-to-parent map first because ancestor lookups need to walk upward, then
        /// converts the tree. The result holds one group per main item.
        /// </summary>
        static IEnumerable<LockItemGroup> ConvertToGridObjects( GetInfoResultItem root )
        {
            var itemToParent = new Dictionary<GetInfoResultItem, GetInfoResultItem>();
            FillParentRelation( root, itemToParent );

            var mapping = new Dictionary<GetInfoResultItem, LockItemGroup>();
            ConvertRecursive( root, mapping, itemToParent );

            return mapping.Values;
        }

        /// <summary>
        /// Depth-first walk; the root gets no entry, which is what ends upward walks. A child
        /// reachable twice makes Add throw.
        /// </summary>
        static void FillParentRelation( GetInfoResultItem item, Dictionary<GetInfoResultItem, GetInfoResultItem> itemToParent )
        {
            foreach( var child in item.Children )
            {
                itemToParent.Add( child, item );
                FillParentRelation( child, itemToParent );
            }
        }

        static void ConvertRecursive( GetInfoResultItem resultItem, Dictionary<GetInfoResultItem, LockItemGroup> mapping, Dictionary<GetInfoResultItem, GetInfoResultItem> parents )
        {
            // Only locked nodes make rows; other nodes add nothing, but their children are still
            // visited below.
            switch( resultItem.LockType )
            {
                case GetInfoLockType.Locked:
                case GetInfoLockType.LockedRecursive:
                    ConvertItem( resultItem, mapping, parents );
                    break;

                // An item locked through an ancestor is shown as that ancestor, so several such
                // children convert the same ancestor repeatedly; AddOrCreateMapping reuses its
                // group each time.
                case GetInfoLockType.AncestorLockedRecursive:
                    ConvertItem( resultItem.LockedAncestor, mapping, parents );
                    break;
            }

            foreach( var child in resultItem.Children )
            {
                ConvertRecursive( child, mapping, parents );
            }
        }

        /// <summary>
        /// Chooses the row for a locked item; the first matching rule wins. For example, a
        /// chromatogram whose parent is an injection joins the injection's group and never reaches
        /// the chromatogram rule. A procedure under an instrument joins the instrument's group.
        /// </summary>
        static void ConvertItem( GetInfoResultItem item, Dictionary<GetInfoResultItem, LockItemGroup> mapping, Dictionary<GetInfoResultItem, GetInfoResultItem> parents )
        {
            GetInfoResultItem mainItem;
            // An instrument ancestor at any depth takes precedence over every other rule.
            if( GetAncestorOfType( item, parents, ItemTypeId.Instrument, out mainItem ) )
            {
                LockItemGroup group = AddOrCreateMapping( mainItem, mapping );
                group.AddSubItem( item );
            }
            else if( item.TypeId == ItemTypeId.Procedure )
            {
                AddOrCreateMapping( item, mapping );
            }
            else if( GetAncestorOfType( item, parents, ItemTypeId.Procedure, out mainItem ) )
            {
                LockItemGroup group = AddOrCreateMapping( mainItem, mapping );
                group.AddSubItem( item );
            }
            else if( item.TypeId == ItemTypeId.Sequence && parents.TryGetValue( item, out mainItem ) && mainItem.TypeId == ItemTypeId.DataSource )
            {
                LockItemGroup group = AddOrCreateMapping( mainItem, mapping );
                group.AddSubItem( item );
            }
            else if( parents.TryGetValue( item, out mainItem ) && mainItem.TypeId == ItemTypeId.Sequence )
            {
                LockItemGroup group = AddOrCreateMapping( mainItem, mapping );
                group.AddSubItem( item );
            }
            else if( parents.TryGetValue( item, out mainItem ) && mainItem.TypeId == ItemTypeId.Injection )
            {
                LockItemGroup group = AddOrCreateMapping( mainItem, mapping );
                group.AddSubItem( item );
            }
            else if( item.TypeId == ItemTypeId.Chromatogram )
            {
                LockItemGroup group = AddOrCreateMapping( item, mapping );
                GetInfoResultItem hostItem;
                // Both a parent and a grandparent are needed; otherwise the group keeps its own
                // name.
                if( parents.TryGetValue( item, out mainItem ) && parents.TryGetValue( mainItem, out hostItem ) )
                {
                    string hostName = hostItem.Name;
                    // Formats the row name from the chromatogram name and its grandparent's name.
                    group.OverwriteName( String.Format( Properties.Resources.LockingChromatogramNameFormat, item.Name, hostName ) );
                }
            }
            else AddOrCreateMapping( item, mapping );
        }

        /// <summary>
        /// Walks up from the item's parent, so the item itself never matches; it returns the
        /// nearest ancestor of the type.
        /// </summary>
        static bool GetAncestorOfType( GetInfoResultItem item, Dictionary<GetInfoResultItem,
                    GetInfoResultItem> parents, ItemTypeId type, out GetInfoResultItem ancestor )
        {
            ancestor = null;
            GetInfoResultItem currentParent = item;
            // The out argument overwrites currentParent each step; at the root TryGetValue fails
            // and the loop ends with false.
            while( parents.TryGetValue( currentParent, out currentParent ) )
            {
                if( currentParent.TypeId == type )
                {
                    ancestor = currentParent;
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// One group per main item; a group made here holds only the main item until callers add
        /// sub-items.
        /// </summary>
        static LockItemGroup AddOrCreateMapping( GetInfoResultItem mainItem, Dictionary<GetInfoResultItem, LockItemGroup> mapping )
        {
            if( !mapping.ContainsKey( mainItem ) )
                mapping.Add( mainItem, new LockItemGroup( mainItem ) );
            return mapping[ mainItem ];
        }

        /// <summary>
        /// Stages all rows and empties the grid; nothing is revoked until Save.
        /// </summary>
        void ButtonRevokeAllClick( object sender, EventArgs e )
        {
            try
            {
                var grid = gridGroupingControl1.DataSource as BindingList<LockItemGroup>;
                // A second click finds the grid empty and returns, so the list from the first
                // click is kept.
                if( grid == null || grid.Count == 0 )
                {
                    return;
                }

                // Copies the rows before Clear, since Clear empties the bound list itself.
                m_PendingChanges = new List<LockItemGroup>( grid );
                grid.Clear();
            }
            catch( Exception ex )
            {
                ChromeleonExceptionHandler.ReportError( ex );
            }
        }

        void UpdateRevokeButton()
        {
            var grid = gridGroupingControl1.DataSource as BindingList<LockItemGroup>;
            // The privilege is checked only when there are rows; an empty grid disables the button
            // without asking.
            bool enableButton = ( grid != null && grid.Count != 0 ) ? AccessCheck.HasPrivilege( m_DataItem, "RevokeLock" ) : false;
            buttonRevokeAll.Enabled = enableButton;
        }

        /// <summary>
        /// Configures the grid once, before any data is bound; the event handlers draw icons, add
        /// date tooltips, stop hiding and keep selection on right-click.
        /// </summary>
        void InitGrid()
        {
            gridGroupingControl1.BeginUpdate();

            gridGroupingControl1.TableDescriptor.Appearance.AnyRecordFieldCell.CellType = GridCellTypeName.Static;
            gridGroupingControl1.SelectedRecordsChanging += OnGridSelectedRecordsChanging;
            gridGroupingControl1.TableControlCellDrawn += OnTableControlCellDrawn;
            gridGroupingControl1.TableModel.ColsHiding += OnTableModelColsHiding;
            gridGroupingControl1.QueryCellStyleInfo += OnQueryCellStyleInfo;

            var nameColumn = new GridColumnDescriptor( "Name", "Name", Properties.Resources.LockingColumnNameDisplayName );
            // Leaves room for the icon that OnTableControlCellDrawn paints left of the text.
            nameColumn.Appearance.AnyRecordFieldCell.TextMargins.Left = m_NameColumnTextLeftMargin + ContainedObjectType.ImageList.ImageSize.Width + m_NameColumnLeftMargin;
            gridGroupingControl1.TableDescriptor.Columns.Add( nameColumn );

            var typeColumn = new GridColumnDescriptor( "ItemTypeName", "ItemTypeName", Properties.Resources.TypeDisplayName );
            gridGroupingControl1.TableDescriptor.Columns.Add( typeColumn );

            var ownerColumn = new GridColumnDescriptor( "Owner", "Owner", Properties.Resources.LockingColumnOwnerDisplayName );
            gridGroupingControl1.TableDescriptor.Columns.Add( ownerColumn );

            var hostNameColumn = new GridColumnDescriptor( "HostName", "HostName", Properties.Resources.LockingColumnStationDisplayName );
            gridGroupingControl1.TableDescriptor.Columns.Add( hostNameColumn );

            var createdColumn = new GridColumnDescriptor( "LockDate", "LockDate", Properties.Resources.LockingColumnCreatedDisplayName );
            gridGroupingControl1.TableDescriptor.Columns.Add( createdColumn );

            // Turned off after the five explicit columns are added; InitializeComponent set these
            // flags to true.
            gridGroupingControl1.TableDescriptor.ForceEmptyColumns = false;
            gridGroupingControl1.TableDescriptor.ForceEmptyRelations = false;
            gridGroupingControl1.TableDescriptor.ForceEmptyVisibleColumns = false;

            gridGroupingControl1.EndUpdate( true );

            gridGroupingControl1.TableModel.ColWidths.ResizeToFit( GridRangeInfo.Table() );
            // Measured while the grid is still empty, so this is the width that fits the LockDate
            // header.
            int column4W = gridGroupingControl1.TableModel.ColWidths[ gridGroupingControl1.TableDescriptor.NameToColIndex( "LockDate" ) ];
            gridLastColumnAutosizer = new GridLastColumnAutosizer( gridGroupingControl1 );
            gridLastColumnAutosizer.MinimumLastColumnWidth = column4W;

            // Registered before the initial sort is set, so that sort's Name descriptor also gets
            // the custom comparer.
            gridGroupingControl1.TableDescriptor.SortedColumns.Changing += SortedColumns_Changing;

            var sortDescr = new SortColumnDescriptor( "Name" );
            gridGroupingControl1.TableDescriptor.SortedColumns = gridGroupingControl1.TableDescriptor.CreateSortColumnDescriptorCollection( sortDescr );
        }

        /// <summary>
        /// Every Name sort that is added, whether the initial one or one chosen by the user, is
        /// given NameComparer.
        /// </summary>
        static void SortedColumns_Changing( object sender, ListPropertyChangedEventArgs e )
        {
            if( e.Action == ListPropertyChangedType.Add )
            {
                SortColumnDescriptor item = e.Item as SortColumnDescriptor;
                if( item != null && item.Name == "Name" )
                {
                    item.Comparer = new NameComparer();
                }
            }
        }

        /// <summary>
        /// When a drag would hide a column, the column is set to MinimumColWidth and the hide is
        /// cancelled, so it stays in the layout.
        /// </summary>
        void OnTableModelColsHiding( object sender, GridRowColHidingEventArgs e )
        {
            if( e.Values.Length > 0 && e.Values[0] )
            {
                // Converts the grid column index to a field index and range-checks it against the
                // visible columns before the lookup.
                int columnIndex = gridGroupingControl1.TableDescriptor.ColIndexToField( e.From );
                if( columnIndex >= 0 && columnIndex < gridGroupingControl1.TableDescriptor.VisibleColumns.Count )
                {
                    string name = gridGroupingControl1.TableDescriptor.VisibleColumns[ columnIndex ]
                                                      .Name;
                    GridColumnDescriptor columnDescriptor = gridGroupingControl1.TableDescriptor.GetColumnDescriptor( name );
                    if( columnDescriptor != null )
                    {
                        columnDescriptor.Width = MinimumColWidth;
                        e.Cancel = true;
                    }
                }
            }
        }

        /// <summary>
        /// Any record cell whose bound value is a DateTimeOffset, in practice LockDate, gets a
        /// local-time tooltip.
        /// </summary>
        void OnQueryCellStyleInfo( object sender, GridTableCellStyleInfoEventArgs e )
        {
            if( e.TableCellIdentity != null )
            {
                if( GridTableCellType.RecordFieldCell == e.TableCellIdentity.TableCellType || GridTableCellType.AlternateRecordFieldCell == e.TableCellIdentity.TableCellType )
                {
                    Record parentRecord = e.TableCellIdentity.DisplayElement.GetRecord();
                    if( parentRecord != null && ( parentRecord[ e.Style.TableCellIdentity.Column.MappingName ] is DateTimeOffset ) )
                    {
                        DateTimeOffset dto = (DateTimeOffset)parentRecord[ e.Style.TableCellIdentity.Column.MappingName ];
                        e.Style.CellTipText = dto.GetLocalTimeTooltip();
                    }
                }
            }
        }

        /// <summary>
        /// Runs after the cell text is drawn and paints the group's type icon in Name cells of data
        /// records only.
        /// </summary>
        void OnTableControlCellDrawn( object sender, GridTableControlDrawCellEventArgs e )
        {
            if( ( e.Inner.Style is GridTableCellStyleInfo ) && IsRecordCell( (GridTableCellStyleInfo)e.Inner.Style ) && ( ( (GridTableCellStyleInfo)e.Inner.Style ).TableCellIdentity.Column != null )
             && ( ( (GridTableCellStyleInfo)e.Inner.Style ).TableCellIdentity.Column.Name == "Name" )
             && ( ( (GridTableCellStyleInfo)e.Inner.Style ).TableCellIdentity.DisplayElement.ParentRecord != null ) )
            {
                LockItemGroup lockItemGroup = ( (GridTableCellStyleInfo)e.Inner.Style ).TableCellIdentity.DisplayElement.ParentRecord.GetData() as LockItemGroup;
                if( lockItemGroup != null )
                {
                    Point point = e.Inner.Bounds.Location;
                    // Insets the icon by the left margin that also feeds the text margin.
                    point.Offset( m_NameColumnLeftMargin, 0 );

                    var rect = new Rectangle( point, new Size( e.Inner.Bounds.Width - m_NameColumnLeftMargin, e.Inner.Bounds.Height ) );

                    int normalImageIndex = ContainedObjectType.GetNormalImageIndex( lockItemGroup.ItemType );
                    // An index of -1 means the type has no icon, so nothing is drawn.
                    if( normalImageIndex > -1 )
                    {
                        GridStaticCellRenderer.DrawImage( e.Inner.Graphics, ContainedObjectType.ImageList, normalImageIndex, rect, e.TableControl.IsRightToLeft() );
                    }
                }
            }
        }

        /// <summary>
        /// A right-click on a row that is already selected cancels the selection change, so the
        /// current multi-row selection survives.
        /// </summary>
        void OnGridSelectedRecordsChanging( object sender, SelectedRecordsChangedEventArgs e )
        {
            if( MouseButtons == MouseButtons.Right )
            {
                // Maps the current mouse position to a display-element index; out-of-range indexes
                // are ignored.
                int rangeIndex = gridGroupingControl1.TableControl.ViewLayout.PointToClientRow( gridGroupingControl1.TableControl.GridPointToClient( MousePosition ), GridCellSizeKind.VisibleCells );
                if( rangeIndex >= 0 && rangeIndex < gridGroupingControl1.Table.DisplayElements.Count )
                {
                    e.Cancel = gridGroupingControl1.Table.SelectedRecords.Contains( gridGroupingControl1.Table.DisplayElements[ rangeIndex ]
                                                                                                         .ParentRecord );
                }
            }
        }

        /// <summary>
        /// True for both normal and alternate-row data cells, excluding headers and captions.
        /// </summary>
        static bool IsRecordCell( GridTableCellStyleInfo style )
        {
            return style.TableCellIdentity.TableCellType == GridTableCellType.RecordFieldCell ||
                   style.TableCellIdentity.TableCellType == GridTableCellType.AlternateRecordFieldCell;
        }

        /// <summary>
        /// Disposes the designer container, which owns m_CardLayout; base.Dispose handles the child
        /// controls.
        /// </summary>
        protected override void Dispose( bool disposing )
        {
            if( disposing && components != null )
            {
                components.Dispose();
            }
            base.Dispose( disposing );
        }

        /// <summary>
        /// Designer layout: the separator, card panel and permanent lock stack in the table layout,
        /// and the grid plus button sit on the Locks card.
        /// </summary>
        void InitializeComponent()
        {
            components = new System.ComponentModel.Container();
            var resources = new System.ComponentModel.ComponentResourceManager( typeof( LockingControl ) );
            separatorLineModifications = new Mivotor.Common.Controls.SeparatorLine();
            buttonRevokeAll = new Syncfusion.Windows.Forms.ButtonAdv();
            gridGroupingControl1 = new Syncfusion.Windows.Forms.Grid.Grouping.GridGroupingControl();
            tableLayoutPanel1 = new System.Windows.Forms.TableLayoutPanel();
            permanentLock1 = new PermanentLockControl();
            panelCardLayout = new System.Windows.Forms.Panel();
            m_PanelError = new System.Windows.Forms.Panel();
            label1 = new System.Windows.Forms.Label();
            pictureBox1 = new System.Windows.Forms.PictureBox();
            m_PanelLocks = new System.Windows.Forms.Panel();
            m_PanelLoading = new System.Windows.Forms.Panel();
            m_LabelLoading = new System.Windows.Forms.Label();
            m_PictureBoxLoading = new System.Windows.Forms.PictureBox();
            m_CardLayout = new Syncfusion.Windows.Forms.Tools.CardLayout( components );
            ( (System.ComponentModel.ISupportInitialize)gridGroupingControl1 ).BeginInit();
            tableLayoutPanel1.SuspendLayout();
            panelCardLayout.SuspendLayout();
            m_PanelError.SuspendLayout();
            ( (System.ComponentModel.ISupportInitialize)pictureBox1 ).BeginInit();
            m_PanelLocks.SuspendLayout();
            m_PanelLoading.SuspendLayout();
            ( (System.ComponentModel.ISupportInitialize)m_PictureBoxLoading ).BeginInit();
            ( (System.ComponentModel.ISupportInitialize)m_CardLayout ).BeginInit();
            SuspendLayout();
            // 
            // separatorLineModifications
            // 
            resources.ApplyResources( separatorLineModifications, "separatorLineModifications" );
            separatorLineModifications.BackColor = System.Drawing.Color.Transparent;
            separatorLineModifications.Image = null;
            separatorLineModifications.LineColor = System.Drawing.Color.LightGray;
            separatorLineModifications.Name = "separatorLineModifications";
            separatorLineModifications.TabStop = false;
            // 
            // buttonRevokeAll
            // 
            resources.ApplyResources( buttonRevokeAll, "buttonRevokeAll" );
            buttonRevokeAll.Name = "buttonRevokeAll";
            buttonRevokeAll.Office2007ColorScheme = Syncfusion.Windows.Forms.Office2007Theme.Managed;
            buttonRevokeAll.Click += ButtonRevokeAllClick;
            // 
            // gridGroupingControl1
            // 
            gridGroupingControl1.AllowResetTableDescriptorWhenDataSourceSetNull = false;
            resources.ApplyResources( gridGroupingControl1, "gridGroupingControl1" );
            gridGroupingControl1.Appearance.AnyRecordFieldCell.Trimming = System.Drawing.StringTrimming.EllipsisCharacter;
            gridGroupingControl1.Appearance.AnyRecordFieldCell.WrapText = false;
            gridGroupingControl1.BackColor = System.Drawing.SystemColors.Window;
            gridGroupingControl1.GridVisualStyles = Syncfusion.Windows.Forms.GridVisualStyles.Office2007Blue;
            gridGroupingControl1.Name = "gridGroupingControl1";
            gridGroupingControl1.Office2007ScrollBars = true;
            gridGroupingControl1.Office2007ScrollBarsColorScheme = Syncfusion.Windows.Forms.Office2007ColorScheme.Managed;
            gridGroupingControl1.ShowNestedPropertiesFields = false;
            gridGroupingControl1.ShowRelationFields = Syncfusion.Grouping.ShowRelationFields.Hide;
            gridGroupingControl1.TableControl.CellToolTip.AutomaticDelay = 5000;
            gridGroupingControl1.TableDescriptor.AllowEdit = false;
            gridGroupingControl1.TableDescriptor.AllowNew = false;
            gridGroupingControl1.TableDescriptor.AllowRemove = false;
            gridGroupingControl1.TableDescriptor.ForceEmptyColumns = true;
            gridGroupingControl1.TableDescriptor.ForceEmptyRelations = true;
            gridGroupingControl1.TableDescriptor.ForceEmptyVisibleColumns = true;
            gridGroupingControl1.TableOptions.AllowDropDownCell = false;
            gridGroupingControl1.TableOptions.AllowSelection = Syncfusion.Windows.Forms.Grid.GridSelectionFlags.None;
            gridGroupingControl1.TableOptions.ListBoxSelectionColorOptions = Syncfusion.Windows.Forms.Grid.Grouping.GridListBoxSelectionColorOptions.ApplySelectionColor;
            gridGroupingControl1.TableOptions.ListBoxSelectionCurrentCellOptions = Syncfusion.Windows.Forms.Grid.Grouping.GridListBoxSelectionCurrentCellOptions.None;
            gridGroupingControl1.TableOptions.ListBoxSelectionMode = System.Windows.Forms.SelectionMode.MultiExtended;
            gridGroupingControl1.TableOptions.ShowRowHeader = false;
            gridGroupingControl1.TabStop = false;
            gridGroupingControl1.TopLevelGroupOptions.ShowAddNewRecordBeforeDetails = false;
            gridGroupingControl1.TopLevelGroupOptions.ShowCaption = false;
            gridGroupingControl1.VersionInfo = "7.403.0.20";
            gridGroupingControl1.WantTabKey = false;
            // 
            // tableLayoutPanel1
            // 
            resources.ApplyResources( tableLayoutPanel1, "tableLayoutPanel1" );
            tableLayoutPanel1.Controls.Add( separatorLineModifications, 0, 0 );
            tableLayoutPanel1.Controls.Add( permanentLock1, 0, 2 );
            tableLayoutPanel1.Controls.Add( panelCardLayout, 0, 1 );
            tableLayoutPanel1.Name = "tableLayoutPanel1";
            // 
            // permanentLock1
            // 
            resources.ApplyResources( permanentLock1, "permanentLock1" );
            permanentLock1.BackColor = System.Drawing.Color.Transparent;
            permanentLock1.Name = "permanentLock1";
            permanentLock1.Sequence = null;
            permanentLock1.TabStop = false;
            // 
            // panelCardLayout
            // 
            resources.ApplyResources( panelCardLayout, "panelCardLayout" );
            panelCardLayout.Controls.Add( m_PanelError );
            panelCardLayout.Controls.Add( m_PanelLocks );
            panelCardLayout.Controls.Add( m_PanelLoading );
            panelCardLayout.Name = "panelCardLayout";
            // 
            // m_PanelError
            // 
            m_CardLayout.SetCardName( m_PanelError, resources.GetString( "m_PanelError.CardName" ) );
            m_PanelError.Controls.Add( label1 );
            m_PanelError.Controls.Add( pictureBox1 );
            resources.ApplyResources( m_PanelError, "m_PanelError" );
            m_PanelError.MinimumSize = new System.Drawing.Size( 200, 100 );
            m_CardLayout.SetMinimumSize( m_PanelError, (System.Drawing.Size)resources.GetObject( "m_PanelError.MinimumSize" ) );
            m_PanelError.Name = "m_PanelError";
            m_CardLayout.SetPreferredSize( m_PanelError, (System.Drawing.Size)resources.GetObject( "m_PanelError.PreferredSize" ) );
            // 
            // label1
            // 
            resources.ApplyResources( label1, "label1" );
            label1.BackColor = System.Drawing.Color.Transparent;
            label1.Name = "label1";
            // 
            // pictureBox1
            // 
            resources.ApplyResources( pictureBox1, "pictureBox1" );
            pictureBox1.Image = Properties.Resources.Warning_32x32;
            pictureBox1.Name = "pictureBox1";
            pictureBox1.TabStop = false;
            // 
            // m_PanelLocks
            // 
            m_CardLayout.SetCardName( m_PanelLocks, resources.GetString( "m_PanelLocks.CardName" ) );
            m_PanelLocks.Controls.Add( buttonRevokeAll );
            m_PanelLocks.Controls.Add( gridGroupingControl1 );
            resources.ApplyResources( m_PanelLocks, "m_PanelLocks" );
            m_PanelLocks.MinimumSize = new System.Drawing.Size( 200, 100 );
            m_CardLayout.SetMinimumSize( m_PanelLocks, (System.Drawing.Size)resources.GetObject( "m_PanelLocks.MinimumSize" ) );
            m_PanelLocks.Name = "m_PanelLocks";
            m_CardLayout.SetPreferredSize( m_PanelLocks, (System.Drawing.Size)resources.GetObject( "m_PanelLocks.PreferredSize" ) );
            // 
            // m_PanelLoading
            // 
            m_CardLayout.SetCardName( m_PanelLoading, resources.GetString( "m_PanelLoading.CardName" ) );
            m_PanelLoading.Controls.Add( m_LabelLoading );
            m_PanelLoading.Controls.Add( m_PictureBoxLoading );
            resources.ApplyResources( m_PanelLoading, "m_PanelLoading" );
            m_PanelLoading.MinimumSize = new System.Drawing.Size( 200, 100 );
            m_CardLayout.SetMinimumSize( m_PanelLoading, (System.Drawing.Size)resources.GetObject( "m_PanelLoading.MinimumSize" ) );
            m_PanelLoading.Name = "m_PanelLoading";
            m_CardLayout.SetPreferredSize( m_PanelLoading, (System.Drawing.Size)resources.GetObject( "m_PanelLoading.PreferredSize" ) );
            // 
            // m_LabelLoading
            // 
            resources.ApplyResources( m_LabelLoading, "m_LabelLoading" );
            m_LabelLoading.Name = "m_LabelLoading";
            // 
            // m_PictureBoxLoading
            // 
            resources.ApplyResources( m_PictureBoxLoading, "m_PictureBoxLoading" );
            m_PictureBoxLoading.Image = Properties.Resources.Connecting;
            m_PictureBoxLoading.Name = "m_PictureBoxLoading";
            m_PictureBoxLoading.TabStop = false;
            // 
            // m_CardLayout
            // 
            m_CardLayout.ContainerControl = panelCardLayout;
            resources.ApplyResources( m_CardLayout, "m_CardLayout" );
            // 
            // LockingControl
            // 
            resources.ApplyResources( this, "$this" );
            AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            BackColor = System.Drawing.Color.Transparent;
            Controls.Add( tableLayoutPanel1 );
            Name = "LockingControl";
            ( (System.ComponentModel.ISupportInitialize)gridGroupingControl1 ).EndInit();
            tableLayoutPanel1.ResumeLayout( false );
            panelCardLayout.ResumeLayout( false );
            m_PanelError.ResumeLayout( false );
            m_PanelError.PerformLayout();
            ( (System.ComponentModel.ISupportInitialize)pictureBox1 ).EndInit();
            m_PanelLocks.ResumeLayout( false );
            m_PanelLoading.ResumeLayout( false );
            m_PanelLoading.PerformLayout();
            ( (System.ComponentModel.ISupportInitialize)m_PictureBoxLoading ).EndInit();
            ( (System.ComponentModel.ISupportInitialize)m_CardLayout ).EndInit();
            ResumeLayout( false );
        }

        /// <summary>
        /// Member names double as card names through ToString, both when registering cards and when
        /// selecting one.
        /// </summary>
        private enum CardType
        {
            Error,
            Locks,
            Loading
        }
    }
}
