/*
 * Shows a list of procedures in a Syncfusion grouping grid and starts a wizard for one of them
 * against the instrument given to the constructor. The constructor stores its arguments and sets
 * up cell models and columns, and OnLoad then binds the list, groups it by the Instrument column
 * and expands every group. Type, Instrument and State are unbound fields, so the grid asks
 * OnQueryValue for their text cell by cell. A double-click, the context menu item and the Launch
 * button each call eWorkflowHelper.StartWizard, and the button stays disabled until a cell click
 * finds a selected record.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using Mivotor.Chromeleon.Data;
using System.Collections;
using System.Drawing;
using Mivotor.Chromeleon.Instruments.Client;
using Mivotor.Common.GridExtensions.Syncfusion;
using Syncfusion.Grouping;
using Syncfusion.Windows.Forms.Grid;
using Syncfusion.Windows.Forms.Grid.Grouping;
using System.ComponentModel;
using Mivotor.Common.Utilities;

namespace Mivotor.Chromeleon.InstrumentViews
{
    /// <summary>
    /// A class to view the list of eWorkflows
    /// </summary>
    public partial class eWorkflowManagerForm : Form
    {
        #region Member Variables

        /// <summary>
        /// Field names shared by SetupGridColumns, the grouping and sorting in OnLoad and the
        /// comparisons in OnQueryValue, so they must stay in step; Name and Description are bound
        /// columns and are looked up on the procedure objects by these names.
        /// </summary>
        private static readonly String m_eWorkflowName = "Name";
        private static readonly String m_eWorkflowType = "Type";
        private static readonly String m_eWorkflowInstrument = "Instrument";
        private static readonly String m_eWorkflowState = "State";
        private static readonly String m_eWorkflowDescription = "Description";

        /// <summary>
        /// Kept as given and bound to the grid only in OnLoad.
        /// </summary>
        IEnumerable<IProcedure> m_ProcedureList;
        IInstrument m_Instrument;
        /// <summary>
        /// Backing field for the InstrumentAccess property, which creates it on first use.
        /// </summary>
        IInstrumentAccess m_InstrumentAccess;
        GridLastColumnAutosizer m_LastColumnAutosizer;
        string m_HostName;

        #endregion

        #region Constructors

        /// <summary>
        /// Initializes a new instance of the EWorkflowManagerForm class.
        /// </summary>
        /// <param name="list">A collection of procedures</param>
        /// <param name="Instrument">The instrument object.</param>
        /// <param name="hostName">host name</param>
        public eWorkflowManagerForm( IEnumerable< IProcedure> list, IInstrument Instrument, string hostName )
        {
            // Must run first, because it creates the grid and buttons used below.
            InitializeComponent();

            if( false == DesignMode )
            {
                m_ProcedureList = list;
                m_Instrument = Instrument;
                m_HostName = hostName;

                this.m_GridProcedureItems.TableDescriptor.Name = string.Empty;

                SetupGridCellTypes();
                SetupGridColumns();

                // set up autosize column
                m_LastColumnAutosizer = new GridLastColumnAutosizer( m_GridProcedureItems );

                // Instrument must not be null here, or reading its Name throws.
                this.Text += " ( " + Instrument.Name + " )";
                // Enabled later by OnTableControlCellClick once a record is selected.
                m_ButtonLaunch.Enabled = false;
            }
        }

        #endregion

        #region Properties

        private IInstrumentAccess InstrumentAccess
        {
            get
            {
                if( null == m_InstrumentAccess )
                {
                    m_InstrumentAccess = new InstrumentAccess();
                }
                return m_InstrumentAccess;
            }
        }

        /// <summary>
        /// Looks the server up again on every read and caches nothing; it gives null when the host
        /// name is null or empty or when TryFindServer finds no server.
        /// </summary>
        private IInstrumentServer InstrumentServer
        {
            get
            {
                IInstrumentServer instrumentServer = null;

                if( false == string.IsNullOrEmpty( m_HostName ) )
                {
                    InstrumentAccess.TryFindServer( m_HostName, out instrumentServer );
                }

                return instrumentServer;
            }
        }
        #endregion

        #region Event Handlers

        /// <summary>
        /// Handler for the OnLoad event
        /// </summary>
        /// <param name="sender">Object that is sending the event</param>
        /// <param name="e">Arguments associated with the event</param>
        private void OnLoad( object sender, EventArgs e )
        {
            if( false == DesignMode )
            {
                m_GridProcedureItems.TopLevelGroupOptions.ShowFilterBar = true;
                m_GridProcedureItems.ShowGroupDropArea = true;

                // Binding happens here, after the constructor has already added the column
                // descriptors the grid uses for this data.
                m_GridProcedureItems.DataSource = m_ProcedureList;

                // Any earlier grouping is cleared before grouping by Instrument. That column holds
                // only the Yes/No text from OnQueryValue, so the procedures fall into at most two
                // groups, which are then expanded so their rows show.
                this.m_GridProcedureItems.TableDescriptor.GroupedColumns.Clear();
                this.m_GridProcedureItems.TableDescriptor.GroupedColumns.Add( m_eWorkflowInstrument, ListSortDirection.Descending );

                this.m_GridProcedureItems.Table.ExpandAllGroups();

                // Widths are fitted again now that rows exist; the fit in SetupGridColumns ran
                // with no data.
                this.m_GridProcedureItems.TableModel.ColWidths.ResizeToFit( GridRangeInfo.Table() );
            }
        }

        private void OnTableControlCellClick( object sender, GridTableControlCellClickEventArgs e )
        {
            // Run on every cell click, so the button follows the current selection.
            m_ButtonLaunch.Enabled = ( ( m_GridProcedureItems.Table.SelectedRecords.Count >= 1 ) ? true : false );
        }

        /// <summary>
        /// Handler for the TableControlCellDoubleClick event.
        /// </summary>
        /// <param name="sender">Object that is sending the event</param>
        /// <param name="e">Arguments associated with the event</param>
        private void OnTableControlCellDoubleClick( object sender, GridTableControlCellClickEventArgs e )
        {
            int rowIndex = e.Inner.RowIndex;
            // Rows outside DisplayElements are ignored, and so is any element whose ParentRecord
            // is not a Record.
            if( rowIndex >= 0 && rowIndex < m_GridProcedureItems.Table.DisplayElements.Count )
            {
                Record record = this.m_GridProcedureItems.Table.DisplayElements[rowIndex].ParentRecord as Record;
                if( null != record )
                {
                    // launch wizard of the selected eWorkflow
                    IProcedure procedure = record.GetData() as IProcedure;
                    eWorkflowHelper.StartWizard( this, procedure, m_Instrument );
                }
            }
        }

        /// <summary>
        /// OnQueryValue is called when the grid needs to query the value from underline data
        /// </summary>
        /// <param name="sender">The object that is sending the event.</param>
        /// <param name="e">The argument associated with the event.</param>
        private void OnQueryValue( object sender, FieldValueEventArgs e)
        {
            // Name and Description are not set here; they come from the bound procedure
            // properties.
            IProcedure procedure = e.Record.GetData() as IProcedure;

            if( e.Field.Name == m_eWorkflowInstrument )
            {
                // Only whether the joined text is empty matters: a procedure with no associated
                // instruments gives an empty string and shows No, any other result shows Yes.
                String associatedInstruments = procedure.SequenceDefinition.AssociatedInstruments
                                                                                .Select( instrument => instrument.InstrumentName )
                                                                                .ToDelimitedString();
                
                e.Value = ( associatedInstruments == String.Empty ? Properties.Resources.No : Properties.Resources.Yes );
            }
            else if( e.Field.Name == m_eWorkflowState )
            {
                // Shows the State as its enum description, not its member name.
                e.Value = EnumHelper.GetEnumDescription( (Enum) procedure.State );
            }

            else if( e.Field.Name == m_eWorkflowType )
            {
                // Type is turned into text and passed through EnumHelper.GetEnumValue against
                // ProcedureType.
                e.Value = EnumHelper.GetEnumValue( procedure.Type.ToString(), typeof( ProcedureType ) ).ToString();
            }
            
        }

        /// <summary>
        /// Method that handles wizard context menu display
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnContextMenuOpening( object sender, System.ComponentModel.CancelEventArgs e )
        {
            // Suppressed by default, so the menu opens only when the checks below pass.
            e.Cancel = true;

            int rowIndex;
            int columnIndex;

            // MousePosition is in screen coordinates, so it is converted to grid client
            // coordinates first; PointToRowCol returns false when the point is over no cell.
            Point gridPoint = m_GridProcedureItems.TableControl.GridPointToClient( System.Windows.Forms.Control.MousePosition );
            if( m_GridProcedureItems.TableControl.PointToRowCol( gridPoint, out rowIndex, out columnIndex ) )
            {
                if( ( columnIndex == 0 )    // QM-4301 don't consider any column other than 'Name' as valid cell
                    && this.m_GridProcedureItems.Table.DisplayElements[rowIndex].ParentRecord != null )
                {
                    e.Cancel = false;
                }
            }
        }

        /// <summary>
        /// Method that handles launch wizard context menu event
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnLaunchWizardClick( object sender, EventArgs e )
        {
            // Handles both the context menu item and the Launch button and acts on the first
            // selected record. GetSourcePosition is an index in source order, which is why the
            // lookup uses UnsortedRecords and not the sorted or grouped display order.
            if( m_GridProcedureItems.Table.SelectedRecords.Count >= 1 )
            {
                IProcedure procedure = GetProcedureFromSourceIndex( m_GridProcedureItems.Table.SelectedRecords[0].GetSourcePosition() );

                if( procedure != null )
                {
                    eWorkflowHelper.StartWizard( this, procedure, m_Instrument );
                }
            }
        }
        #endregion

        #region Private Methods

        private void SetupGridColumns()
        {
            // Name is added first, so it is the first column that the check in
            // OnContextMenuOpening tests for.
            AddColumnHeader( m_eWorkflowName, Properties.Resources.eWorkflowName, 150 );
            AddColumnHeader( m_eWorkflowType, Properties.Resources.eWorkflowType, 60, true );
            AddColumnHeader( m_eWorkflowInstrument, Properties.Resources.eWorkflowAssociated, 70, true );
            AddColumnHeader( m_eWorkflowDescription, Properties.Resources.eWorkflowDescription, 280 );
            AddColumnHeader( m_eWorkflowState, Properties.Resources.eWorkflowState, 66, true );

            // Fits the widths to the headers only, because no data is bound yet.
            this.m_GridProcedureItems.TableModel.ColWidths.ResizeToFit( GridRangeInfo.Table() );

            // set up the defualt sort field
            SortColumnDescriptor defaultColumn = new SortColumnDescriptor( m_eWorkflowInstrument, ListSortDirection.Descending );
            // Makes the default sort match the Instrument grouping set up in OnLoad.
            this.m_GridProcedureItems.TableDescriptor.SortedColumns.Add( defaultColumn );
        }

        /// <summary>
        /// Overload for bound columns, used for Name and Description.
        /// </summary>
        void AddColumnHeader( String name, String displayName, int width )
        {
            AddColumnHeader( name, displayName, width, false );
        }

        private void SetupGridCellTypes()
        {
            // Cell models are registered by name in the table model, and an appearance then
            // selects one by setting its CellType to that name.
            m_GridProcedureItems.TableModel.CellModels.Add( "GridRowHeader", new GridRowHeaderCellModel( m_GridProcedureItems.TableModel ) );
            m_GridProcedureItems.TableDescriptor.Appearance.RowHeaderCell.HorizontalAlignment = Syncfusion.Windows.Forms.Grid.GridHorizontalAlignment.Center;
            m_GridProcedureItems.TableDescriptor.Appearance.RowHeaderCell.VerticalAlignment = Syncfusion.Windows.Forms.Grid.GridVerticalAlignment.Middle;
            m_GridProcedureItems.TableDescriptor.Appearance.RowHeaderCell.CellType = "GridRowHeader";


            m_GridProcedureItems.TableModel.CellModels.Add( "GridMultiSelectFilter",
                                                 new GridMultiSelectFilterCellModel( m_GridProcedureItems.TableModel ) );
            m_GridProcedureItems.TableDescriptor.Appearance.FilterBarCell.CellType = "GridMultiSelectFilter";


            m_GridProcedureItems.TableModel.CellModels.Add( "GridFlaggedEnum",
                                                            new GridFlaggedEnumCellModel( m_GridProcedureItems.TableModel ) );

            // Overrides the MultiExtended mode set in the designer, so at most one record is
            // selected and the launch handlers take the first selected record.
            this.m_GridProcedureItems.TableOptions.ListBoxSelectionMode = SelectionMode.One;
        }

        /// <summary>
        /// Sets up and adds the column headers for the grid
        /// </summary>
        void AddColumnHeader( String name, String displayName, int width, bool unbound )
        {
            // Name and mapping name are the same string. Every column is read-only and can be
            // filtered from the filter bar.
            Syncfusion.Windows.Forms.Grid.Grouping.GridColumnDescriptor protocolID = new Syncfusion.Windows.Forms.Grid.Grouping.GridColumnDescriptor( name, name );
            protocolID.HeaderText = displayName;
            protocolID.Width = width;
            protocolID.ReadOnly = true;
            protocolID.AllowFilter = true;

            // An unbound field gets no value from the data source and is filled in by
            // OnQueryValue.
            if( true == unbound )
            {
                ( this.m_GridProcedureItems.TableDescriptor.UnboundFields ).Add( name );
            }

            m_GridProcedureItems.TableDescriptor.Columns.Add( protocolID );
        }

        /// <summary>
        /// Returns Procedure, given a table row index
        /// </summary>
        private IProcedure GetProcedureFromSourceIndex( int sourceIndex )
        {
            // An index outside the record list gives null, and OnLaunchWizardClick then starts no
            // wizard.
            if( sourceIndex < 0 || sourceIndex >= this.m_GridProcedureItems.Table.UnsortedRecords.Count )
            {
                return null;
            }
            else
            {
                return ( this.m_GridProcedureItems.Table.UnsortedRecords[sourceIndex].GetData() as IProcedure );
            }
        }

        #endregion
    }
}
