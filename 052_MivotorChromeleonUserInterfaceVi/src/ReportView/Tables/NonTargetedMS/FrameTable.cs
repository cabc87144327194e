/*
 * Shows a report table of non-targeted MS frames for the current injection, with one body row per
 * frame and one column per formula column description. DoRender creates a cached report context
 * and asks it for the frames, filtered and sorted by the table's properties. It raises a
 * frames-count event, then evaluates every column formula against every frame. Column edits,
 * inserts and deletes, and frame query and sort changes, arrive as change commands through
 * MayExecute and Execute, and each executed command is registered with undo/redo. Double-clicking
 * a body row raises FrameSelected, and callers push the selected frame and injection back through
 * HandleSelectedFrameChanged.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using Mivotor.Chromeleon.Common.InjectionQuery.Sieve;
using Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.Frame;
using Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.Frame.ContextData;
using Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.Frame.PropertyWindow;
using Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.ReportView.Commands;
using Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.ReportView.PropertyPages;
using Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.ReportView.RibbonControls;
using Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.ReportView.Tables.SharedClasses;
using Mivotor.Common.Controls;
using Mivotor.Common.LogicUtil.Commands;
using Mivotor.Common.ReportFormula;
using Mivotor.Common.Serialization;
using Mivotor.Common.Utilities;
using Mivotor.Chromeleon.Data;
using Brimerel.Chromeleon.SieveData;
using Mivotor.Chromeleon.Help;

namespace Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.ReportView.Tables.NonTargetedMS
{
	using Frame = Brimerel.Chromeleon.SieveData.Frame;

	/// <summary>
	/// Represents the non-targeted frames report table. Contains various information about frames.
	/// </summary>
	[CmDataContract(KnownTypes = "GetKnownTypes")]
	internal class FrameTable : EditableColumnsReportTable,
		IColumnInitializable, IReportViewCommandsDisplayOptions
	{
		#region Construction
		/// <summary>
		/// Initializes a new FrameTable instance.
		/// </summary>
		public FrameTable( IDataPresentationEnvironment environment, Guid guid )
			: this( )
		{
			// These are set after the parameterless constructor has already built the commands,
			// the properties and the default columns.
			Environment = environment;
			TableGuid = guid;
		}

		/// <summary>
		/// Initializes a new FrameTable instance.
		/// </summary>
		public FrameTable( )
		{
			m_FrameSelected = new DataEventManager<Frame>( );
			m_FramesCountUpdated = new DataEventManager<FramesCountUpdatedData>( );

			// Column edit, insert and delete requests go through this command object, which has
			// this table as its target.
			m_Commands = new FrameTableCommand( this );
			m_Properties = new FrameTableProperties( );
			// Any change on the properties object re-renders the whole table through
			// OnPropertyChanged.
			m_Properties.PropertyChanged += OnPropertyChanged;

			// Starts empty; this table is passed as the IColumnInitializable target, and its
			// AppendColumn adds to this list.
			m_ColumnDescriptions = new ColumnDescriptionList<FrameTableColumn>(
				new List<FrameTableColumn>( ) );
			var initalizationData = new FrameTableContext( this );
			ReportTableInitializationData.SetColumnsFromInitializationData(
				this, "NonTargetedMSFrameTable/DefaultTableColumns",
				initalizationData, null );

			// One layout instance per description; DoRender compares this layout with a freshly
			// built one to update the column formats.
			m_ColumnLayoutInfo = ColumnInstanceLayoutInfo.CreateSingleInstancePerDescriptionLayoutInfo<FrameTableColumn>(
				m_ColumnDescriptions );
		}
		#endregion Construction

		#region ReportTable methods
		/// <summary>
		/// Builds three pages: frame filter, sort options and report columns. The column page gets
		/// its own FrameTableCommand bound to the given command target rather than to this table.
		/// </summary>
		protected override IPropertyWindowContent CreateTableProperties( IChangeCommandTarget commandTarget )
		{
			var propertyWindowContent = new PropertyWindowContent
			{
				ChangeCommandTarget = commandTarget,
				SourceName = FrameTableResource.TableTitle
			};

			propertyWindowContent.Add(
				FrameTableResource.FrameFilterTitle,
				typeof( FrameTableFilterPropertiesView ),
				FrameTableFilterView.HelpTopicId );

			propertyWindowContent.Add(
				FrameTableResource.SortOptions,
				typeof( FrameTableSortOptionsView ),
				HelpTopicId.Table_NonTargetedMS_FrameTable_Properties_Filter );

			var commands = new FrameTableCommand( commandTarget );
			propertyWindowContent.Add(
				FrameTableResource.ReportColumn,
				( ) => new ColumnPropertiesPropertyPage
				{
					ViewModel = commands
				},
				HelpTopicId.Table_NonTargetedMS_FrameTable_Properties_Filter );

			return propertyWindowContent;
		}

		protected override IReportTableRibbon CreateReportTableRibbon( )
		{
			var commands = new FrameTableCommand( this );
			var reportTableRibbon = new GenericReportTableRibbon( commands ) {
				InteractiveAccelerator = "TS",
				PrinterLayoutAccelerator = "TT",
				Title = FrameTableResource.TableTitle };

			reportTableRibbon.Add( new SortAndGroupRibbonToolStrip( ) );
			reportTableRibbon.Add( new ColumnsRibbonToolStrip( ) );
			reportTableRibbon.Add( new ColumnPropertiesRibbonToolStrip( ) );

			return reportTableRibbon;
		}

		/// <summary>
		/// Builds one column from initialization data; the header and unit formulas are what
		/// RenderTable writes into header rows 0 and 1, and the format becomes the body number
		/// format.
		/// </summary>
		void IColumnInitializable.AppendColumn( string formula, string header, string unit, string format,
			string injectionHeader, string channelHeader, string componentHeader )
		{
			var customFormulaSource = GetCustomFormulaSource( );
			var column = new FrameTableColumn( customFormulaSource );
			column.SetFormula( formula );
			column.SetHeaderFormula( header );
			column.SetUnitFormula( unit );
			column.SetInjectionFormula( injectionHeader );
			column.SetChannelFormula( channelHeader );
			column.SetComponentFormula( componentHeader );

			column.CachedColumnInformation.BodyNumberFormat = format;

			m_ColumnDescriptions.Add( column );
		}

		int IColumnInitializable.NumberOfColumns
		{
			get { return NumberOfColumns; }
		}

		/// <summary>
		/// Gets the table identifier.
		/// </summary>
		protected override string TableType
		{ get { return TableId; } }

		protected override string ShortTableName
		{ get { return FrameTableResource.TableShortName; } }

		/// <summary>
		/// Each description occupies exactly one spreadsheet column, so the description count is
		/// the column count.
		/// </summary>
		protected override int NumberOfColumns
		{ get { return m_ColumnDescriptions.InnerList.Count; } }

		/// <summary>
		/// Row 0 holds the header formula and row 1 the unit formula, so body rows start at sheet
		/// row 2.
		/// </summary>
		protected override int NumberOfHeaderRows
		{ [DebuggerStepThrough] get { return 2; } }

		protected override int NumberOfFooterRows
		{ [DebuggerStepThrough] get { return 0; } }

		public override bool HasEditableProperties
		{ [DebuggerStepThrough] get { return true; } }
		#endregion ReportTable methods

		#region Properties
		public ColumnInstanceLayoutInfo ColumnLayoutInfo
		{ [DebuggerStepThrough] get { return m_ColumnLayoutInfo; } }

		public FrameTableProperties Properties
		{ [DebuggerStepThrough] get { return m_Properties; } }

		public int UnfilteredFramesCount
		{ [DebuggerStepThrough] get { return m_UnfilteredFramesCount; } }

		/// <summary>
		/// Zero until the first render has produced a frame list.
		/// </summary>
		public int FramesCount
		{ [DebuggerStepThrough] get { return ( m_Frames == null ) ? 0 : m_Frames.Count; } }
		#endregion Properties

		#region Events
		/// <summary>
		/// Occurs to notify receiver to show a frame.
		/// </summary>
		public event EventHandler<DataEventArgs<Frame>> FrameSelected
		{
			add { m_FrameSelected.Add( value ); }
			remove { m_FrameSelected.Remove( value ); }
		}

		/// <summary>
		/// Occurs when the number of frames has changed.
		/// </summary>
		public event EventHandler<DataEventArgs<FramesCountUpdatedData>> FramesCountUpdated
		{
			add { m_FramesCountUpdated.Add( value ); }
			remove { m_FramesCountUpdated.Remove( value ); }
		}
		#endregion Events

		#region Creators
		/// <summary>
		/// Creates a FrameTable report context instance.
		/// </summary>
		/// <returns>The FrameTable report context instance.</returns>
		protected override IReportObject CreateReportContext( )
		{
			// Created once and reused on every render; DoRender relies on m_ReportContext being
			// non-null after this call.
			if( m_ReportContext == null )
				m_ReportContext = new FrameTableContext( this );

			return m_ReportContext;
		}

		/// <summary>
		/// Creates a FrameTable report context instance.
		/// </summary>
		/// <param name="inj"> The sample for which you want to create the context instance. </param>
		/// <param name="chm"> The chromatogram for which you want to create the context instance. </param>
		/// <param name="peak"> The peak for which you want to create the context instance. </param>
		/// <param name="peakIdentification"> The peak identification for which you want to create the context instance.</param>
		/// <returns> The FrameTable report context instance. </returns>
		protected override IReportObject CreateReportContext( IInjection inj, IChromatogram chm,
			IPeak peak, IPeakIdentification peakIdentification )
		{
			// Unlike the parameterless overload, this builds a fresh context from the given
			// objects and does not cache it.
			var context = new FrameTableContext( this ) {
				Injection = inj,
				Chromatogram = chm,
				Peak = peak,
				Component = peakIdentification
			};
			return context;
		}
        #endregion Creators

        /// <summary>
        /// Insert and delete share one flag, so HideTableInsertDeleteControls disables both.
        /// </summary>
        bool IReportViewCommandsDisplayOptions.EnableDeleteTable
        {
            get { return m_EnableTableInsertDeleteCommands; }
        }
        bool IReportViewCommandsDisplayOptions.EnableInsertTable
        {
            get { return m_EnableTableInsertDeleteCommands; }
        }

        /// <summary>
        /// If a frames report is used to show details for non-targeted MS data import,
        /// then the Insert and Delete table commands should not be available.
        /// </summary>
        public void HideTableInsertDeleteControls()
        {
            // Nothing in this class sets the flag back to true.
            m_EnableTableInsertDeleteCommands = false;
        }

		#region Overrides
		internal override ReportTableColumnHeader GetColumnHeader( ColumnIndex columnIndex )
		{
			// With one layout instance per description, a column index is used directly as the
			// list index.
			var customColumn = m_ColumnDescriptions.InnerList[ (int)columnIndex ];
			return customColumn;
		}

		internal override AdditionalHeaderRows GetAvailableAdditionalHeaderRows( )
		{
			return AdditionalHeaderRows.None;
		}

		internal override AdditionalHeaderRows GetVisibleAdditionalHeaderRows( )
		{
			return AdditionalHeaderRows.None;
		}

		/// <summary>
		/// Empty because this table reports no additional header rows to show or hide.
		/// </summary>
		internal override void SetVisibleAdditionalHeaderRows( AdditionalHeaderRows rows )
		{
		}

		/// <summary>
		/// Converts each stored formula into the spreadsheet form for the row it occupies and
		/// writes it back into the column. The body formula is anchored at row NumberOfHeaderRows
		/// (2), the first body row.
		/// </summary>
		protected override void UpdateExcelFormulaCache( ReportTableColumnHeader column,
			ColumnIndex columnIndex )
		{
			var headerFormula = GetExcelFormula( column.HeaderFormula,
				HeaderRow, (int)columnIndex );
			var unitFormula = GetExcelFormula( column.UnitFormula,
				UnitRow, (int)columnIndex );
			var componentFormula = GetExcelFormula( column.ComponentFormula,
				ComponentRow, (int)columnIndex );
			var channelFormula = GetExcelFormula( column.ChannelFormula,
				ChannelRow, (int)columnIndex );
			var formula = GetExcelFormula( column.Formula,
				NumberOfHeaderRows, (int)columnIndex );

			column.SetHeaderFormula( headerFormula );
			column.SetUnitFormula( unitFormula );
			column.SetComponentFormula( componentFormula );
			column.SetChannelFormula( channelFormula );
			column.SetFormula( formula );
		}

		/// <summary>
		/// Updates the body rows of the report table.
		/// </summary>
		protected override void DoRender( )
		{
			// The context must exist before Initialize is called below, and every column needs its
			// formula source before any formula is evaluated.
			CreateReportContext( );
			SetColumnsCustomFormulaSource( );

			CurrentSelection.Restore( );

			// A new layout is built from the current descriptions; if an old layout exists, the
			// updater carries cell formats from the old layout to the new one before the new one
			// replaces it.
			var columnLayout = ColumnInstanceLayoutInfo.CreateSingleInstancePerDescriptionLayoutInfo<FrameTableColumn>(
				m_ColumnDescriptions );
			if( m_ColumnLayoutInfo != null )
			{
				int additionalFooterRows = DetectAdditionalFooterRows( m_ColumnLayoutInfo.Count );

				var heightRange = IndexRange.CreateHeightRanges(
					NumberOfHeaderRows,
					NumberOfBodyRows,
					additionalFooterRows );

				var updater = new ColumnFormatUpdater( Renderer, heightRange,
					additionalFooterRows );

				updater.Update( m_ColumnLayoutInfo, columnLayout );
			}
			m_ColumnLayoutInfo = columnLayout;

			m_ReportContext.Initialize( ContextHelper );
			// Besides the filtered and sorted frames, this also yields the unfiltered count and an
			// error text, which RenderTable uses to pick its message when there are no rows.
			m_Frames = m_ReportContext.GetFilteredAndSortedFrames(
				Properties, out m_UnfilteredFramesCount, out m_ResultError );

			var queryText = m_Properties.FrameQueryText;
			// Raised before any cell is drawn; for example, a query that keeps 3 of 10 frames
			// reports 3, 10 and the query text.
			var arguments = new FramesCountUpdatedData(
				FramesCount, m_UnfilteredFramesCount, queryText );
			m_FramesCountUpdated.RaiseEvent( arguments, this );

			// The flag stops OnSelectionChanged from reacting to cell writes, and the finally
			// block clears it even if rendering throws.
			m_IsRendering = true;
			try
			{
				RenderTable( );
			}
			finally
			{
				m_IsRendering = false;
			}

			HighlightCurrentSelection( );
		}

		private void HighlightCurrentSelection( )
		{
			// Stays -1 when there are no frames, no selected frame, or the selected frame has been
			// filtered out; otherwise frame index 0 selects sheet row 2.
			int frameIndex = -1;
			if( ( m_Frames != null ) && ( m_SelectedFrame != null ) )
				frameIndex = m_Frames.IndexOf( m_SelectedFrame );

			if( frameIndex < 0 )
			{
				CurrentSelection.Restore( );
				return;
			}

			CurrentSelection.SelectRow( frameIndex + NumberOfHeaderRows );
		}

		private void SetColumnsCustomFormulaSource( )
		{
			// Only columns without a formula source get one, and existing sources are kept; a null
			// source from the environment leaves every column unchanged.
			var customFormulaSource = GetCustomFormulaSource(
				Environment, InteractiveMode );
			if( customFormulaSource == null )
				return;

			foreach( var column in m_ColumnDescriptions )
				if( column.GetCustomFormulaSource( ) == null )
					column.SetCustomFormulaSource( customFormulaSource );
		}

		private void RenderTable( )
		{
			var columns = m_ColumnDescriptions.InnerList;
			for( int i = 0; i < columns.Count; ++i )
			{
				var column = columns[ i ];

				// Only the header and unit formulas are rendered; the channel and component
				// formulas are not written to the sheet here.
				SetHeaderCellValue( 0, i, column.HeaderFormula,
					m_ReportContext );
				SetHeaderCellValue( 1, i, column.UnitFormula,
					m_ReportContext );
			}

			int numberOfBodyRows = FramesCount;

			// The message cell is cleared while NumberOfBodyRows still has its old value, because
			// ShowText places the text in the row just below the body.
			ShowText( string.Empty );
			ChangeNumberOfBodyRows( numberOfBodyRows );

			if( numberOfBodyRows > 0 )
			{
				int row = -1;
				// The context's Frame is switched per row so that each formula is evaluated
				// against that row's frame; after the loop it remains on the last frame.
				foreach( var frame in m_Frames )
				{
					++row;
					m_ReportContext.Frame = frame;

					for( int column = 0; column < columns.Count; ++column )
					{
						var customColumn = columns[ column ];
						try
						{
							// A failing formula does not stop the table: the exception object is
							// written into that one cell and the loop carries on.
							var reportValue = ComputeResult(
								customColumn.Formula, m_ReportContext );
							SetBodyCellValue( row, column, reportValue );
						}
						catch( Exception e )
						{
							SetBodyCellValue( row, column, e );
						}
					}
				}
			}
			else
			{
				// An error from frame retrieval takes precedence; otherwise the message tells "all
				// filtered" (unfiltered count above 0) apart from "no frames at all".
				if( !string.IsNullOrEmpty( m_ResultError ) )
				{
					ShowText( m_ResultError );
				}
				else
				{
					var text = ( m_UnfilteredFramesCount > 0 )
						? FrameTableResource.AllFramesAreFiltered
						: FrameTableResource.ThereAreNoFrames;

					ShowText( text );
				}
			}

			// Column widths are auto-fitted only for a new table; later renders leave them
			// unchanged.
			if( IsNewTable )
				for( int i = 0; i < columns.Count; ++i )
					Renderer.Sheet.AutoFitColumnWidth( new CellRange( i, 0 ) );

		}

		/// <summary>
		/// The message goes in the first column of the row right after the body; with no body rows,
		/// that is sheet row 2.
		/// </summary>
		private void ShowText( string text )
		{
			int row = NumberOfHeaderRows + NumberOfBodyRows;
			SetCellValue( row, 0, text );
		}

		public override bool CanEditColumn( int columnIndex )
		{
			return IsValidColumnIndex( (ColumnIndex)columnIndex );
		}

		public override void EditColumn( int columnIndex )
		{
			// Goes through m_Commands so that the edit comes back as a change command and can be
			// undone.
			if( CanEditColumn( columnIndex ) )
				m_Commands.EditColumn( (ColumnIndex)columnIndex );
		}

		private void EditColumn( ChangeCommand<ColumnData[]> command )
		{
			// Replaces the description at the mapped index with the edited header; an index that
			// does not map to a valid description is skipped.
			EditColumns( command, ( columnIndex, columnHeader ) =>
				{
					DescriptionIndex descriptionIndex = GetDescriptionIndex( columnIndex );
					if( IsValidDescriptionIndex( descriptionIndex ) )
						m_ColumnDescriptions[ descriptionIndex ] = (FrameTableColumn)columnHeader;
				} );
		}

		public override bool CanInsertColumn( int columnIndex )
		{
			return IsValidInsertOrAppendPosition( (ColumnIndex)columnIndex ) &&
				IsFreeSpreadsheetColumnAvailable;
		}

		/// <summary>
		/// Inserts an empty column straight into the list without a change command, so no undo
		/// entry is recorded.
		/// </summary>
		public override void InsertColumn( int columnIndex )
		{
			var column = new FrameTableColumn( GetCustomFormulaSource( ) );
			m_ColumnDescriptions.InnerList.Insert( columnIndex, column );
		}

		public override void InsertAndEditColumn( int columnIndex )
		{
			m_Commands.InsertColumn( (ColumnIndex)columnIndex );
		}

		private void InsertColumns( ChangeCommand<ExpandedColumnsChangeData> command )
		{
			// Each description is inserted at its stored index; if formats were stored, the layout
			// and those formats are restored before Render. Body number formats are applied after
			// Render has rebuilt the rows.
			var groupedColumnsData = command.Value;
			CurrentSelection.Restore( );

			var bodyFormatMap = new List<Tuple<int, string>>( );

			foreach( var descEntryPair in groupedColumnsData.Descriptions )
			{
				var descIndex = descEntryPair.First;

				var headerColumnColumn = (FrameTableColumn)descEntryPair.Second;
				// The body format is recorded before insertion so that it can be reapplied to that
				// column index after rendering.
				bodyFormatMap.Add( new Tuple<int, string>( descIndex.Value,
					headerColumnColumn.CachedColumnInformation.BodyNumberFormat ) );
				m_ColumnDescriptions.Insert( descIndex, headerColumnColumn );

				NotifyFormulasChanged( headerColumnColumn );
			}

			if( groupedColumnsData.StoredFormats.Any( ) )
			{
				int additionalFooterRows = DetectAdditionalFooterRows( );

				var heightRange = IndexRange.CreateHeightRanges(
					NumberOfHeaderRows,
					NumberOfBodyRows,
					additionalFooterRows );

				var updater = new ColumnFormatUpdater( Renderer, heightRange,
					additionalFooterRows );

				updater.Update( m_ColumnLayoutInfo, groupedColumnsData.LayoutInfo );
				m_ColumnLayoutInfo = groupedColumnsData.LayoutInfo;

				foreach( var storedFormat in groupedColumnsData.StoredFormats )
					RestoreFormat( storedFormat.Second, storedFormat.First );
			}

			Render( );

			foreach( var bodyFormat in bodyFormatMap )
				SetBodyCellFormat( bodyFormat.Item1, bodyFormat.Item2 );

			var insertedColumns = AsColumnSelection(
				groupedColumnsData.Descriptions.Select( item => item.First ) );
			// The inserted columns become the selection, and listeners are told that the selected
			// column index changed.
			SelectColumns( DetectAdditionalFooterRows( ), insertedColumns );
			NotifyFormulaSelectionChanged( );

			var eArgs = new StatusChangedEventArgs( "SelectedColumnIndexChanged" );
			OnStatusChanged( eArgs );
		}

		private bool CanDeleteColumn( ExpandedColumnsChangeData columnsData )
		{
			// At least one column must remain, and at least one selected index must be valid; for
			// example, with 3 descriptions, deleting 2 is allowed but deleting 3 is not.
			return columnsData.Descriptions.Count( ) <= ( NumberOfDescriptions - 1 )
				&& columnsData.Descriptions.Any( item => IsValidDescriptionIndex(
					new DescriptionIndex( item.First.Value ) ) );
		}

		public override void DeleteColumn( ColumnSelection selection )
		{
			m_Commands.DeleteColumn( selection );
		}

		private void DeleteColumns( ChangeCommand<ExpandedColumnsChangeData> command )
		{
			var deletedColumnIdsData = command.Value;
			CurrentSelection.Restore( );

			// Columns are found by id rather than by index, so earlier removals do not shift later
			// lookups.
			foreach( var id in deletedColumnIdsData.ColumnIds )
			{
				var deletedColumn = m_ColumnDescriptions.FirstOrDefault( item =>
					item.ColumnId == id );
				m_ColumnDescriptions.Remove( deletedColumn );
				NotifyFormulasDeleted( deletedColumn );
			}

			Render( );
			NotifyFormulaSelectionChanged( );

			var eArgs = new StatusChangedEventArgs( "SelectedColumnIndexChanged" );
			OnStatusChanged( eArgs );
		}

		/// <summary>
		/// Frame query, default sort and sort formula commands are always allowed. Column commands
		/// are disabled when the selection is invalid, when no free spreadsheet column exists, or
		/// when the deletion would leave no column. Everything else is decided by the base class.
		/// </summary>
		public override MayExecuteResult MayExecute( IChangeCommand command )
		{
			if( command == null )
				throw new ArgumentNullException( "command" );

			switch( command.CommandId )
			{
				case "FrameQueryDataModel":
				case "UseDefaultSortOrder":
				case "SortFormula":
					return MayExecuteResult.OK;
				case "EditColumn":
					if( !ColumnSelection.IsValidFor( this ) )
						return MayExecuteResult.ShowDisabled;
					break;
				case "InsertColumn":
					if( !IsFreeSpreadsheetColumnAvailable )
						return MayExecuteResult.ShowDisabled;
					break;
				case "DeleteColumn":
					if( !CanDeleteColumn(
						( (ChangeCommand<ExpandedColumnsChangeData>)command ).Value ) )
						return MayExecuteResult.ShowDisabled;
					break;
				default:
					return base.MayExecute( command );
			}
			return MayExecuteResult.OK;
		}

		public override void Execute( IChangeCommand command )
		{
			if( command == null )
				throw new ArgumentNullException( "command" );

			PrepareCommandExecution( );

			switch( command.CommandId )
			{
				case "FrameQueryDataModel":
					{
						var changeCommand = (ChangeCommand<FrameQueryDataModel>)command;
						Properties.FrameQuery = changeCommand.Value;
					}
					break;
				case "UseDefaultSortOrder":
					{
						var changeCommand = (ChangeCommand<bool>)command;
						Properties.UseDefaultSortOrder = changeCommand.Value;
					}
					break;
				case "SortFormula":
					{
						var changeCommand = (ChangeCommand<string>)command;
						Properties.SortFormula = changeCommand.Value;
					}
					break;
				// Column commands change the table layout, so each is followed by
				// OnReportTablePropertiesChanged.
				case "EditColumn":
					EditColumn( (ChangeCommand<ColumnData[]>)command );
					OnReportTablePropertiesChanged( );
					break;
				case "InsertColumn":
					InsertColumns( (ChangeCommand<ExpandedColumnsChangeData>)command );
					OnReportTablePropertiesChanged( );
					break;
				case "DeleteColumn":
					DeleteColumns( (ChangeCommand<ExpandedColumnsChangeData>)command );
					OnReportTablePropertiesChanged( );
					break;
				default:
					base.Execute( command );
					break;
			}

			// Every command that completes, including those handled by the base class, is recorded
			// for undo/redo after it has been executed.
			Environment.UndoRedo.AddCommand( command, this );
		}

		public override object QueryStatus( string statusId, object parameter )
		{
			switch( statusId )
			{
				case "LinkSettings":
					return null;

				case "TableProperties":
					return Properties;

				case "ReportContext":
					return m_ReportContext;

				// The parameter must be a ColumnIndex; an invalid index returns null, and a valid
				// one has its spreadsheet formulas refreshed before it is returned.
				case "TableColumn":
					{
						var columnIndex = (ColumnIndex)parameter;

						FrameTableColumn column = null;
						if( IsValidColumnIndex( columnIndex ) )
						{
							column = m_ColumnDescriptions.InnerList[ (int)columnIndex ];
							UpdateExcelFormulaCache( column, columnIndex );
						}

						return column;
					}

				default:
					return base.QueryStatus( statusId, parameter );
			}
		}

		/// <summary>
		/// Acts only in interactive mode on a valid column. A header double-click opens the column
		/// properties, and a body double-click raises FrameSelected for frame row minus 2 (sheet
		/// row 5 gives frame 3); the message row is ignored.
		/// </summary>
		protected override void OnDoubleClick( int row, int column )
		{
			base.OnDoubleClick( row, column );
			if( !InteractiveMode || !IsValidColumnIndex( (ColumnIndex)column ) )
				return;

			if( row < NumberOfHeaderRows )
			{
				m_Commands.ShowColumnProperties( );
			}
			else
			if( row < NumberOfHeaderRows + NumberOfBodyRows )
			{
				int framesCount = FramesCount;
				int frameRow = row - NumberOfHeaderRows;
				if( ( frameRow >= 0 ) && ( frameRow < framesCount ) )
				{
					var frame = m_Frames[ frameRow ];
					m_FrameSelected.RaiseEvent( frame, this );
				}
			}
		}

		protected override void OnSelectionChanged( )
		{
			// Ignored while hidden or while rendering, so cell writes during DoRender do not
			// change ColumnSelection.
			if( Visible && !m_IsRendering )
			{
				ColumnSelection = GetSelectedColumnsIfOnCurrentSheet( );
				var eArgs = new StatusChangedEventArgs( "SelectionChanged" );
				OnStatusChanged( eArgs );
			}
		}

		protected override void OnSampleChanged( object sender, SampleContextData.EventArgs e )
		{
			base.OnSampleChanged( sender, e );

			// A sample change keeps the currently selected frame and passes the new injection on,
			// which re-renders if the injection differs.
			var injection = e.SampleContextData.Sample;
			HandleSelectedFrameChanged( injection, m_SelectedFrame );
		}

		public void HandleSelectedFrameChanged( IInjection injection, Frame frame )
		{
			// The injection counts as changed if it differs from the stored one or from the
			// context's. A full Render happens only once a context exists; otherwise only the
			// highlight is updated.
			bool injectionsChanged = m_Injection != injection;
			if( !injectionsChanged && ( m_ReportContext != null ) )
				injectionsChanged = m_ReportContext.Injection != injection;

			m_Injection = injection;
			m_SelectedFrame = frame;

			if( injectionsChanged && ( m_ReportContext != null ) )
			{
				Render( );
				return;
			}

			HighlightCurrentSelection( );
		}

		public void HandleSieveResultsChanged( )
		{
			Render( );
		}

		private void OnPropertyChanged( object sender, System.ComponentModel.PropertyChangedEventArgs e )
		{
			var eArgs = new StatusChangedEventArgs( "TableProperties" );
			OnStatusChanged( eArgs );

			Render( );
		}
		#endregion Overrides

		#region Save / Load
		/// <summary>
		/// Returned as TableType to identify this table kind.
		/// </summary>
		public static readonly string TableId = "nontargetedms_frames_table";

		[SuppressMessage( "Microsoft.Design", "CA1034:NestedTypesShouldNotBeVisible" )]
		public static class SerializationId
		{
			public static readonly string Properties = "Properties";
			public static readonly string TableSelection = "TableSelection";
			public static readonly string TableColumns = "TableColumns";
		}

		/// <summary>
		/// Named by the CmDataContract attribute; the list is built lazily on first call and lists
		/// the types the serializer must know.
		/// </summary>
		static private IEnumerable<Type> GetKnownTypes( )
		{
			if( m_KnownTypes == null )
			{
				m_KnownTypes = new List<Type>( );
				m_KnownTypes.Add( typeof( FrameQueryDataModel ) );
				m_KnownTypes.Add( typeof( FrameTableProperties ) );
				m_KnownTypes.Add( typeof( FrameTableColumn ) );
			}
			return m_KnownTypes;
		}

		/// <summary>
		/// Reads the properties, the selection and then the columns, and replaces the column list
		/// and its layout. If a frame query was loaded, FrameQueryChanged is raised on the
		/// properties so that listeners see it.
		/// </summary>
		public override void ReadFrom( ICmSerializationSource source )
		{
			base.ReadFrom( source );

			source.ReadObject( SerializationId.Properties, Properties, false );
			source.ReadObject( SerializationId.TableSelection, CurrentSelection, false );
			var columns = new List<FrameTableColumn>( );
			source.ReadObject( SerializationId.TableColumns, columns, false );
			m_ColumnDescriptions =
				new ColumnDescriptionList<FrameTableColumn>( columns );
			m_ColumnLayoutInfo =  ColumnInstanceLayoutInfo.CreateSingleInstancePerDescriptionLayoutInfo<FrameTableColumn>(
				m_ColumnDescriptions );

			if( Properties.FrameQuery != null )
				Properties.RaiseEventFrameQueryChanged( );
		}

		public override void WriteTo( ICmSerializationTarget target )
		{
			base.WriteTo( target );
			target.WriteObject( SerializationId.Properties, Properties );
			target.WriteObject( SerializationId.TableSelection, CurrentSelection );
			var columnDescription = m_ColumnDescriptions.InnerList;
			// The column list is written only when it exists; the formatted overload below writes
			// the properties and columns without selection.
			if( columnDescription != null )
				target.WriteObject( SerializationId.TableColumns, columnDescription );
		}

		public override void WriteTo( ICmFormattedSerializationTarget target )
		{
			base.WriteTo( target );

			Properties.WriteTo( target );
			WriteColumnsWithoutSelectionTo( target, m_ColumnDescriptions );
		}
		#endregion Save / Load

		#region Fields
		/// <summary>
		/// Cached by CreateReportContext and shared by rendering, QueryStatus and
		/// HandleSelectedFrameChanged.
		/// </summary>
		private FrameTableContext m_ReportContext;

		private readonly FrameTableCommand m_Commands;
		private readonly FrameTableProperties m_Properties;
		private ColumnDescriptionList<FrameTableColumn> m_ColumnDescriptions;
		private ColumnInstanceLayoutInfo m_ColumnLayoutInfo;
		/// <summary>
		/// True only while RenderTable runs inside DoRender.
		/// </summary>
		private bool m_IsRendering;
	    private bool m_EnableTableInsertDeleteCommands = true;

		/// <summary>
		/// Last injection passed to HandleSelectedFrameChanged, compared on the next call to decide
		/// whether to re-render.
		/// </summary>
		private IInjection m_Injection;
		private Frame m_SelectedFrame;
		/// <summary>
		/// Filtered and sorted frames from the last render; body row r shows m_Frames[r].
		/// </summary>
		private IList<Frame> m_Frames;
		private int m_UnfilteredFramesCount;
		/// <summary>
		/// Error text from the last frame retrieval; RenderTable shows it when the table has no
		/// rows.
		/// </summary>
		private string m_ResultError;

		/// <summary>
		/// These back the public events; DoRender raises frames-count updates and double-clicks
		/// raise frame selection.
		/// </summary>
		private readonly DataEventManager<Frame> m_FrameSelected;
		private readonly DataEventManager<FramesCountUpdatedData> m_FramesCountUpdated;
		#endregion Fields

		private static List<Type> m_KnownTypes;
	}
}
