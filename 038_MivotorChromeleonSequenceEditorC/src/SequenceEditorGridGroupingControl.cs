/*
 * Edits sequence rows in a Syncfusion grouping grid whose engine makes every table ignore
 * item-changed notifications with a negative index. Cells start editing on the second left click
 * after activation, each record row is drawn as one covered cell past its group indent, and after
 * a record is added the next cell deactivation moves focus to the new row's first editable column
 * unless Up was the last key. ProcessCmdKey consumes some shortcuts and raises them through
 * CommandKeyDown instead of the grid. Expanded group ids are tracked on expand and collapse and
 * reapplied by a queued call after each source list change, and a static helper builds column tool
 * tips from type definitions.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows.Forms;
using Mivotor.Chromeleon.ConsoleFramework;
using Mivotor.Chromeleon.CustomVariableManager;
using Mivotor.Chromeleon.Help;
using Mivotor.Common.Controls;
using Mivotor.Common.LogicUtil.Commands;
using Mivotor.Common.Utilities;
using Syncfusion.Grouping;
using Syncfusion.Windows.Forms;
using Syncfusion.Windows.Forms.Grid;
using Syncfusion.Windows.Forms.Grid.Grouping;

namespace Mivotor.Chromeleon.SequenceEditorControl
{
   public class SequenceEditorGridGroupingControl : GridGroupingControl, IChromeleonHelpProvider
   {
      #region Fields

      /// <summary>
      /// Number of counted left clicks on an editable record cell that starts editing; the counter
      /// restarts whenever a cell activates.
      /// </summary>
      private static readonly int m_CommenceCellEditClickCount = 2;

      /// <summary>
      /// Set when the source list reports an added record and consumed by the next current-cell
      /// deactivation, which moves focus into that record.
      /// </summary>
      private bool m_RecordAppended;
      /// <summary>
      /// Display-element index of the added record, used as the row for that activation.
      /// </summary>
      private int m_AppendedRecordIndex;
      /// <summary>
      /// True only if the last key seen by ProcessCmdKey was Up, which clears it on every key;
      /// while true, the jump into an appended record is skipped.
      /// </summary>
      private bool m_UpKey;
      /// <summary>
      /// Backing delegate for CommandKeyDown, fired from ProcessCmdKey with the pressed key
      /// combination.
      /// </summary>
      private EventHandler< KeyEventArgs > m_CommandKeyDownHandler;
      /// <summary>
      /// Left clicks counted on editable record cells since the current cell last activated.
      /// </summary>
      private int m_NumberOfClicksOnCurrentCell;

      #endregion


      #region Properties

      internal IChangeCommandTarget ChangeCommandTarget { get; set; }

      #endregion


      #region Constructor

      /// <summary>
      /// The custom engine makes every table this grid creates a CustomGridTable, so its
      /// source-list filtering applies to all of them.
      /// </summary>
      public SequenceEditorGridGroupingControl() : base( new CustomEngineFactory().CreateEngine() )
      {
         TableControl.ActivateToolTip += OnTableControlActivateToolTip;
      }

      #endregion


      #region Events

      /// <summary>
      /// Subscribers receive only the shortcuts ProcessCmdKey accepts for the current state; the
      /// grid does not process those keys itself.
      /// </summary>
      public event EventHandler< KeyEventArgs > CommandKeyDown
      {
         add
         {
            m_CommandKeyDownHandler += value;
         }
         remove
         {
            m_CommandKeyDownHandler -= value;
         }
      }

      #endregion


      #region Event Handlers

      protected override void OnTableControlCurrentCellActivating( GridTableControlCurrentCellActivatingEventArgs e )
      {
         // Starting from zero for each newly activated cell keeps clicks on a previous cell from
         // counting toward edit mode.
         m_NumberOfClicksOnCurrentCell = 0;
         base.OnTableControlCurrentCellActivating( e );
      }

      protected override void OnTableControlCellClick( GridTableControlCellClickEventArgs e )
      {
         // Only left clicks on editable record field cells count; header, caption and read-only
         // cells leave the counter unchanged.
         if ( e.Inner.MouseEventArgs.Button == MouseButtons.Left )
         {
            var cell = e.TableControl.GetTableViewStyleInfo( e.Inner.RowIndex, e.Inner.ColIndex );
            if ( cell.TableCellIdentity.TableCellType == GridTableCellType.RecordFieldCell ||
                 cell.TableCellIdentity.TableCellType == GridTableCellType.AlternateRecordFieldCell )
            {
               if ( !cell.ReadOnly )
               {
                  ++m_NumberOfClicksOnCurrentCell;
                  // The counter keeps growing, so every click from the second one on calls
                  // BeginEdit.
                  if ( m_NumberOfClicksOnCurrentCell >= m_CommenceCellEditClickCount )
                  {
                     e.TableControl.CurrentCell.BeginEdit();
                  }
               }
            }
         }

         // Base handling runs after the counting, whether or not editing began.
         base.OnTableControlCellClick( e );
      }

      protected override void OnSourceListRecordChanged( RecordChangedEventArgs e )
      {
         base.OnSourceListRecordChanged( e );

         // The index is taken after base processing; OnTableControlCurrentCellDeactivated reads it
         // to focus the new record.
         if ( e.Action == RecordChangedType.Add )
         {
            m_RecordAppended = true;
            m_AppendedRecordIndex = Table.DisplayElements.IndexOf( e.Record );
         }
      }

      /// <summary>
      /// Covers each record row from the first column after its group indent to the last column.
      /// Example: a record at GroupLevel 1 with 5 visible and 1 grouped column is covered from
      /// column 2 to column 6, spanning info.Top to info.Bottom.
      /// </summary>
      protected override void OnQueryCoveredRange( GridTableQueryCoveredRangeEventArgs e )
      {
         if ( e.RowIndex < e.Table.DisplayElements.Count )
         {
            var element = e.Table.DisplayElements[ e.RowIndex ];
            if ( element != null && element.Kind == DisplayElementKind.Record && e.ColIndex >= element.GroupLevel + 1 )
            {
               // Only grid columns that map to an existing column descriptor produce a covered
               // range.
               int col = TableControl.TableDescriptor.ColIndexToField( e.ColIndex );
               if ( col < TableDescriptor.Columns.Count )
               {
                  GridRangeInfo info = Table.GetElementRangeInfo( element );

                  int visibleColCount = TableDescriptor.VisibleColumns.Count;
                  int groupedColCount = TableDescriptor.GroupedColumns.Count;
                  e.Range = GridRangeInfo.Cells( info.Top, element.GroupLevel + 1, info.Bottom, visibleColCount + groupedColCount );
                  e.Handled = true;
               }
            }
         }

         // Base runs in every case, including after the range was set here.
         base.OnQueryCoveredRange( e );
      }

      protected override void OnTableControlCurrentCellDeactivated( GridTableControlCurrentCellDeactivatedEventArgs e )
      {
         base.OnTableControlCurrentCellDeactivated( e );

         // If the row now holding the nested current cell is not a record, the pending append is
         // dropped and focus is left alone.
         var nestedCell = TableControl.GetNestedCurrentCell();
         var element = Table.NestedDisplayElements[ nestedCell.RowIndex ];
         if ( element == null || ( element != null && element.Kind != DisplayElementKind.Record ) )
         {
            m_RecordAppended = false;
         }

         // An appended record plus a last key other than Up moves focus into that record; either
         // way the pending flag is cleared.
         if ( m_RecordAppended && !m_UpKey )
         {
            m_RecordAppended = false;
            var visibleColumns = TableDescriptor.VisibleColumns.Cast< GridVisibleColumnDescriptor >();
            // The target is the first visible column whose descriptor is not read-only; with none,
            // nothing is activated.
            var firstColumn = visibleColumns.FirstOrDefault(x => !TableDescriptor.Columns[ x.Name ].ReadOnly);
            if ( firstColumn == null ) return;

            // Have to move to next cell after insert otherwise first column value is empty in SequenceEditorQueueRow.Row
            int firstEditableColumnIndex = TableDescriptor.VisibleColumns.IndexOf( firstColumn );
            // When the first visible column is already editable, no cell is activated; only the
            // nested cell's drop-down is closed with Done.
            if ( firstEditableColumnIndex == 0 )
            {
               firstEditableColumnIndex += TableDescriptor.GetColumnIndentCount();
               nestedCell.CloseDropDown( PopupCloseType.Done );
               return;
            }

            // Visible index plus indent columns gives the grid column. Example: editable column at
            // visible index 2 with 1 indent column activates column 3 of row
            // m_AppendedRecordIndex.
            firstEditableColumnIndex += TableDescriptor.GetColumnIndentCount();
            TableControl.CurrentCell.Activate( m_AppendedRecordIndex, firstEditableColumnIndex, GridSetCurrentCellOptions.SetFocus );
         }
      }

      protected override void OnTableControlCurrentCellAcceptedChanges( GridTableControlCancelEventArgs e )
      {
         base.OnTableControlCurrentCellAcceptedChanges( e );

         // Commits the pending edit on the current record and then on the table before focus
         // returns to the table control.
         if ( Table.CurrentRecord != null )
         {
            Table.CurrentRecord.EndEdit();
            Table.EndEdit();
         }

         TableControl.Select();
      }

      protected override bool ProcessCmdKey( ref Message msg, Keys keyData )
      {
         // Cleared first so m_UpKey describes only this key.
         m_UpKey = false;
         bool handled = false;
         switch ( keyData )
         {
            case Keys.Insert:
            case Keys.F9:
               // Insert and F9 become commands only on an editable model; otherwise the grid
               // handles them normally.
               if ( TableModel.ReadOnly ) break;
               handled = true;
               break;
            // On a read-only cell in column 1, Ctrl+V runs the grid's own paste and is consumed
            // without raising CommandKeyDown; elsewhere it is raised as a command.
            case Keys.V | Keys.Control:
               if ( TableModel.ReadOnly || TableControl.CurrentCell.IsEditing ) break;
               var nestedCell = TableControl.GetNestedCurrentCell();
               if ( nestedCell != null && nestedCell.ColIndex == 1 )
               {
                  var cell = TableModel[ nestedCell.RowIndex, nestedCell.ColIndex ];
                  if ( cell.ReadOnly )
                  {
                     TableControl.Model.CutPaste.Paste();
                     return true;
                  }
               }
               handled = true;
               break;
            // Shift+Space outside editing widens the selection to whole rows and is consumed
            // without raising CommandKeyDown.
            case Keys.Space | Keys.Shift:
               if ( TableControl.CurrentCell.IsEditing ) break;
               SelectRowsFromRange();
               return true;
            case Keys.S | Keys.Control:
               var environment = ConsoleHelper.GetConsoleEnvironment( this );
               // Ctrl+S is a command only if a console environment is found for this control and
               // the model is editable.
               if ( environment == null || TableModel.ReadOnly ) break;
               handled = true;
               break;
            case Keys.Back:
            case Keys.Delete:
            case Keys.Delete | Keys.Shift:
            case Keys.Delete | Keys.Control:
            case Keys.X | Keys.Control:
            case Keys.Y | Keys.Control:
            case Keys.Z | Keys.Control:
            case Keys.Delete | Keys.Alt:
               // These keys go to CommandKeyDown only when the model is editable and no cell is
               // being edited; while editing they reach the cell editor through base.
               if ( TableModel.ReadOnly || TableControl.CurrentCell.IsEditing ) break;
               handled = true;
               break;
            case Keys.P | Keys.Control:
            case Keys.Return:
               // Ctrl+P and Enter are commands only when no cell is editing and no drop-down is
               // open, so Enter can still finish an edit.
               if ( TableControl.CurrentCell.IsEditing || TableControl.CurrentCell.IsDroppedDown )break;

               handled = true;
               break;
            case Keys.Up:
               // Up is only flagged and still reaches base navigation.
               m_UpKey = true;
               break;
         }
         // Accepted shortcuts are raised to subscribers and consumed by returning true, so base
         // never sees them.
         if ( handled )
         {
            Mivotor.EventsHelper.EventsHelper.Fire( m_CommandKeyDownHandler, this, new KeyEventArgs( keyData ) );
            return true;
         }

         return base.ProcessCmdKey( ref msg, keyData );
      }
      protected override void OnGroupCollapsed(GroupEventArgs e)
      {
         base.OnGroupCollapsed(e);
         // The id string of the collapsed group is taken out of the tracked set, so restores leave
         // it closed.
         var expandedGroupId = e.Group.UniqueGroupIdsToString();
         if (m_ExpandedGroupIds.Contains(expandedGroupId))
         {
            m_ExpandedGroupIds.Remove(expandedGroupId);
         }
      }

      protected override void OnGroupExpanded(GroupEventArgs e)
      {
         base.OnGroupExpanded(e);
         var expandedGroupId = e.Group.UniqueGroupIdsToString();
         // Ids are added once, keeping the list free of duplicates.
         if (!m_ExpandedGroupIds.Contains(expandedGroupId))
         {
            m_ExpandedGroupIds.Add(expandedGroupId);
         }

      }

      protected override void OnSourceListListChangedCompleted(TableListChangedEventArgs e)
      {
         base.OnSourceListListChangedCompleted(e);

         // Reopens the groups recorded as expanded once the source list change has been fully
         // processed.
         RestoreGroupExpansions();
      }

      /// <summary>
      /// Group id strings from UniqueGroupIdsToString; entries leave only when their group
      /// collapses, so they persist across list changes.
      /// </summary>
      private List<string> m_ExpandedGroupIds=new List<string>();
      protected override void OnTableControlCurrentCellStartEditing( GridTableControlCancelEventArgs e )
      {
         // Removes a visible cell tool tip before the editor opens.
         if (TableControl.CellToolTip.Active)
         {
            TableControl.CellToolTip.RemoveAll();
         }
         base.OnTableControlCurrentCellStartEditing( e );

      }

      private void OnTableControlActivateToolTip( object sender, GridActivateToolTipEventArgs e )
      {
         // Have to be very careful when the InactiveToolTip feature is working.
         // It calls this method and in this method there are calls to various 
         // function that depend on the current cell and IsDroppedDown property
         // of the current cell is true. Hence calls to these methods result in 
         // this method getting called again and resulting in recursion leading
         // to stack-overflow error.
         int rowIndex, colIndex;
         // Uses the cell under the mouse, not the current cell, and does nothing during
         // IntelliMouse drag scrolling or when the pointer is not over a cell.
         if ( IntelliMouseDragScroll.ActiveIntelliMouseDragScroll == null &&
            TableControl.PointToRowCol( TableControl.PointToClient( Control.MousePosition ), out rowIndex, out colIndex ) )
         {
            // Moves a covered cell position to its covering range, so a record's covered row
            // yields the style of that range.
            TableControl.CurrentCell.AdjustRowColIfCoveredCell( ref rowIndex, ref colIndex );
            var style = TableControl.GetTableViewStyleInfo( rowIndex, colIndex );
            if ( style != null )
            {
               var toolTipText = style.CellTipText;

               // The tool tip is shown and default handling cancelled only for a non-empty
               // CellTipText; otherwise the event proceeds unchanged.
               if ( !string.IsNullOrEmpty( toolTipText ) )
               {
                  TableControl.CellToolTip.SetToolTip( TableControl, toolTipText );
                  TableControl.CellToolTip.Active = true;
                  e.Cancel = true;
               }
            }
         }
      }
      #endregion


      #region Helper functions

      /// <summary>
      /// Example: cells selected in rows 3 to 5 lead to full rows 3, 4 and 5 being selected, one
      /// SelectRange call per row.
      /// </summary>
      private void SelectRowsFromRange()
      {
         GridRangeInfoList rangeInfoList;
         TableControl.Selections.GetSelectedRanges( out rangeInfoList, true );

         foreach ( GridRangeInfo rangeInfo in rangeInfoList )
         {
            for ( int rowIndex = rangeInfo.Top; rowIndex <= rangeInfo.Bottom; ++rowIndex )
            {
               TableControl.Selections.SelectRange( GridRangeInfo.Row( rowIndex ), true );
            }
         }
      }

      public void RestoreGroupExpansions()
      {
         // Posted with BeginInvoke so it runs after the current message finishes; a control
         // disposed in the meantime is skipped.
         BeginInvoke( new Action( () =>
         {
            if (IsDisposed) return;
            try
            {
               // Updates are suspended while groups expand; the finally block resumes painting and
               // repaints even if a restore throws.
               BeginUpdate();
                  RestoreGroupExpansions(Table.TopLevelGroup.Groups);
            }
            finally
            {
               EndUpdate( false );
               Update();
            }
         } ) );
      }

      /// <summary>
      /// Walks the group tree depth first, expanding only collapsed groups whose id is tracked; it
      /// never collapses a group.
      /// </summary>
      private void RestoreGroupExpansions(GroupsInDetailsCollection groups)
      {
         foreach (Group group in groups)
         {
            var itemId = group.UniqueGroupIdsToString();
            if ( m_ExpandedGroupIds.Contains( itemId ) && !group.IsExpanded )
            {
               group.SetExpanded( true, true, true );
            }
            if (group.Groups.Count > 0)
            {
               RestoreGroupExpansions(group.Groups);
            }
         }
      }
      #endregion

      public void InvokeHelp( HelpTopic topic )
      {
         HelpTopicId helpTopicId;
         // Only Hardware and Processing map to topics; any other value opens HelpTopicId.None.
         switch ( topic )
         {
            case HelpTopic.Hardware:
               helpTopicId = HelpTopicId.SequenceEditorHelpHardware;
               break;
            case HelpTopic.Processing:
               helpTopicId = HelpTopicId.SequenceEditorHelpProcessing;
               break;
            default :
               helpTopicId = HelpTopicId.None;
               break;
         }

         var helpManager = new HelpManager();
         helpManager.DisplayTopicId( this, helpTopicId );
      }
   }

   /// <summary>
   /// Tool tip generation helper.
   /// </summary>
   static class TypeSystemToolTipHelper 
   {
      /// <summary>
      /// Looks up a localized description keyed by the column's mapping name in the current
      /// culture, falling back to the unmasked long name.
      /// </summary>
      static string GetDescription(string columnName, Chromeleon.Data.IField field)
      {
         string description = Properties.ColumnTipText.ResourceManager.GetString(columnName, System.Globalization.CultureInfo.CurrentCulture);
         if (string.IsNullOrEmpty(description))
         {
            description = CustomVariableManagerHelper.UnmaskDescription(field.LongName, field.MappingName);
         }

         return description;

      }

      /// <summary>
      /// The first and last discrete value names act as minimum and maximum. Result is null for a
      /// null or empty collection or an empty description; it is the description alone when either
      /// name is empty.
      /// </summary>
      static string FormatDiscrete<T>(Common.DataTypes.IDiscreteValueCollection<T> discreteValues, string description)
      {
         string result = null;

         if (discreteValues != null)
         {
            Common.DataTypes.IDiscreteValue<T>[] values = discreteValues.ToArray();
            if (values != null && values.Length > 0)
            {
               string minValue = (values[0] as Common.DataTypes.IDiscreteValue<T>).Name;
               string maxValue = values[values.GetUpperBound(0)].Name;

               string tip = Properties.ColumnTipText.DiscreetFormat;


               if (string.IsNullOrEmpty(description) == false)
               {
                  if (!string.IsNullOrEmpty(minValue) && !string.IsNullOrEmpty(maxValue))
                  {
                     result = string.Format(System.Globalization.CultureInfo.CurrentCulture, tip, description, minValue, maxValue);

                  }
                  else
                  {
                     result = description;
                  }
               }
            }
         }
         return result;
      }

      /// <summary>
      /// NumberFormat fills the placeholder with zeros to make the decimal pattern.
      /// </summary>
      private static readonly string m_NumericFormat = "0.{0}";
      private static readonly char m_PadZeros = '0';

      /// <summary>
      /// Generate a string that consists of percentage of number of total digits and
      /// a number of zeros.
      /// </summary>
      /// <param name="digits"> Number of digits.</param>
      /// <returns>eg for a number with 2 digits, string will be 0.00 </returns>
      static string NumberFormat(int digits)
      {
         // Negative digit counts act as zero. Example: 3 gives "0.000", and 0 gives "0." with no
         // zeros.
         if (digits < 0)
         {
            digits = 0;
         }

         string digit = new String(m_PadZeros, digits);

         return string.Format(System.Globalization.CultureInfo.CurrentCulture, m_NumericFormat, digit);
      }

      /// <summary>
      /// Generate a tooltip for numeric column based on Min and Max values.
      /// </summary>
      /// <param name="typeNumeric">Type of the column</param>
      /// <param name="description">Unmasked name.</param>
      /// <returns>System.String a tooltip string.</returns>
      static string FormatNumeric(Common.DataTypes.ITypeNumeric typeNumeric, string description)
      {
         string result = null;

         if (typeNumeric != null)
         {
            // The range is used only when there are no discrete values; a type with discrete
            // values goes to FormatDiscrete even if it has a range.
            if (typeNumeric.Range != null &&
                (typeNumeric.DiscreteValues == null || typeNumeric.DiscreteValues.Count == 0))
            {
               // Range of columns
               double maxValue = typeNumeric.Range.Maximum;
               double minValue = typeNumeric.Range.Minimum;
               string units = typeNumeric.DefaultUnit;
               int digits = typeNumeric.Digits;
               double? defaultValue = typeNumeric.Default;

               // The pattern built from Digits sets how many decimals the tip shows for default,
               // minimum and maximum.
               string format = NumberFormat(digits);
               if (string.IsNullOrEmpty(description) == false)
               {
                  // The resource formats contain a literal "0.000000" that is swapped for the
                  // column's pattern, so Digits 2 turns it into "0.00".
                  string tip = Properties.ColumnTipText.NumericFormat.Replace("0.000000",format);
                  string tipNoDefault = Properties.ColumnTipText.NumericFormatNoDefault.Replace("0.000000",format);

                  // With a default the arguments are description, default, minimum, maximum and
                  // units; without one the default is left out.
                  if (defaultValue.HasValue)
                  {
                     result = string.Format(System.Globalization.CultureInfo.CurrentCulture, tip, description, defaultValue, minValue, maxValue, units);
                  }
                  else
                  {
                     result = string.Format(System.Globalization.CultureInfo.CurrentCulture, tipNoDefault, description, minValue, maxValue, units);
                  }
               }
            }
            else if (typeNumeric.DiscreteValues != null)
            {
               // Discrete values
               result = FormatDiscrete(typeNumeric.DiscreteValues, description);
            }
         }
         return result;
      }

      /// <summary>
      /// Generate a descriptive string for given String column.
      /// </summary>
      /// <param name="typeString">Column Type</param>
      /// <param name="description">Unmasked long name from the column.</param>
      /// <returns>System.String a string</returns>
      static string FormatString(Common.DataTypes.ITypeString typeString, string description)
      {
         string result = null;

         // With no discrete values the tip gives description and MaxLength, or null for an empty
         // description; otherwise discrete value names are used.
         if (typeString.DiscreteValues == null ||
             typeString.DiscreteValues.Count == 0)
         {
            if (!string.IsNullOrEmpty(description))
            {
               string tip = Properties.ColumnTipText.StringFormat;
               result = string.Format(System.Globalization.CultureInfo.CurrentCulture, tip, description, typeString.MaxLength);
            }
         }
         else
         {
            // Discrete values
            result = FormatDiscrete(typeString.DiscreteValues, description);
         }
         return result;

      }

      [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods", MessageId = "0")]
      public static string GenerateTypeSystemToolTip(Chromeleon.Data.IField field)
      {
         string result = null;
         // Returns null when the type collection has no entry for the field's mapping name.
         if ( field.TypeDefinitionCollection.ContainsKey( field.MappingName ) )
         {
            Common.DataTypes.IType type = field.TypeDefinitionCollection[ field.MappingName ];

            result = GenerateTypeSystemToolTip( field, type );
         }

         return result;
      }

      [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods", MessageId = "0")]
      public static string GenerateTypeSystemToolTip(Chromeleon.Data.IField field, Common.DataTypes.IType type)
      {
         string result = null;
         string columnName = field.MappingName;
         string description = GetDescription(columnName, field);
         // A null type yields null even when a description exists; a type that is neither numeric
         // nor string yields the plain description.
         if (type != null)
         {
            Mivotor.Chromeleon.Common.DataTypes.ITypeNumeric typeNumeric = type as Mivotor.Chromeleon.Common.DataTypes.ITypeNumeric;
            if (typeNumeric != null)
            {
               // Numeric type generate tool tip based on the Range or if it contains discrete 
               // values generate a string based on that
               result = FormatNumeric(typeNumeric, description);
            }
            else
            {
               // String 
               Mivotor.Chromeleon.Common.DataTypes.ITypeString typeString = type as Mivotor.Chromeleon.Common.DataTypes.ITypeString;
               if (typeString != null)
               {
                  // Is it discrete or not , not use Max Length and description.
                  result = FormatString(typeString, description);

               }
               else
               {
                  // Do we have a tool tip and specified data type.
                  result = description;
               }
            }

         }
         return result;
      }

   }

   /// <summary>
   /// Supplies CustomEngine to the grid constructor, so grid tables are created through
   /// CustomEngine.CreateTable.
   /// </summary>
   public class CustomEngineFactory : GridEngineFactoryBase
   {
      public override GridEngine CreateEngine()
      {
         return new CustomEngine( );
      }
   }

   public class CustomEngine : GridEngine
   {
      public override Table CreateTable( TableDescriptor tableDescriptor, Table parentRelationTable )
      {
         // Every table, including relation child tables, is built as a CustomGridTable from
         // descriptors cast to their grid types.
         return new CustomGridTable( tableDescriptor as GridTableDescriptor, parentRelationTable as GridTable );
      }

      private class CustomGridTable : GridTable
      {
         public CustomGridTable( GridTableDescriptor tableDescriptor, GridTable relationParentTable ) : base( tableDescriptor, relationParentTable ) { }

         protected override void OnSourceListItemChanged( object sender, ListChangedEventArgs e, TableListChangedEventArgs te )
         {
            // Item-changed notifications with a negative NewIndex are dropped instead of being
            // passed to the base table.
            if ( e.NewIndex > -1 )
            {
               base.OnSourceListItemChanged( sender, e, te );
            }
         }
      }
   }
}
