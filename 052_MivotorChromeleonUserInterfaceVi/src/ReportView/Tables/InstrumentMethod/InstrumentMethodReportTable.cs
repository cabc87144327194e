/*
 * Fills a report table with the instrument method of the current sample, choosing one of two
 * layouts by IsCm6Method. For a Cm6 method, the legacy script text is cut into tab-separated
 * tokens, aligned with spaces and written one line per row in a single column. For any other
 * method, the syntax tree is walked recursively, with each node type writing one or more
 * five-column rows through a RenderBodyContext. When the method is missing or cannot be read, the
 * body is replaced by a single error row. Two fields shape the output: m_PrintMode, once set by
 * PrepareForPrinting, adds fixed column widths on every later render, and m_TimeColumnDepth
 * carries the nesting level used to indent the time column.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using System.Xml;

using Mivotor.Chromeleon.Common.DataTypes;
using Mivotor.Chromeleon.Data;
using Mivotor.Chromeleon.InstrumentMethod.Interfaces;
using Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.Frame;
using Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.Frame.ContextData;
using Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.ReportView.Properties;
using Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.ReportView.Tables.SharedClasses;
using Mivotor.Common.Controls;
using Mivotor.Common.ReportFormula;
using Mivotor.Common.Serialization;
using Mivotor.Common.Serialization.Cm6Legacy;

namespace Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.ReportView.Tables.InstrumentMethod {
    class InstrumentMethodReportTable : ReportTableBase, ICmSerializable, IPreparePrinting {
        public const string TableId = "instrument_method";
        public const string RibbonId = "ribbon:instrument_method";

        protected override string TableType { get { return TableId; } }
        /// <summary>
        /// The two header rows are used differently by the layouts: for Cm6 they hold the formatted
        /// name and title lines, and for Cm7 row 0 holds the captions and row 1 holds the unit
        /// under the time column.
        /// </summary>
        protected override int NumberOfHeaderRows { get { return 2; } }
        protected override int NumberOfFooterRows { get { return 0; } }
        protected override int NumberOfColumns { get { return m_NumberOfColumns; } }
        protected override string ShortTableName { get { return Resources.SHORT_TABLE_NAME_INSTRUMENT_METHOD; } }

        /// <summary>
        /// ChangeNumberOfColumns uses this stored count as the current width to decide how many
        /// renderer columns to insert or delete, so it has to match the columns the renderer
        /// actually holds.
        /// </summary>
        private int m_NumberOfColumns = 5;

        /// <summary>
        /// Nesting level for indentation, raised by time steps and if-blocks while their children
        /// render and lowered afterwards; IndentDescription turns it into leading spaces.
        /// </summary>
        private int m_TimeColumnDepth;
        /// <summary>
        /// Set by PrepareForPrinting and not cleared anywhere in this class, so once set, every
        /// later render applies the print column widths.
        /// </summary>
        private bool m_PrintMode;

        public InstrumentMethodReportTable() {}

        protected override IReportObject CreateReportContext() {
            return null;
        }

        /// <summary>
        /// Takes the body row count from the RowCount value of the node and assigns the column
        /// count directly, without inserting or deleting renderer columns.
        /// </summary>
        protected override void DeserializeCM6Data(XmlNode node) {
            base.DeserializeCM6Data(node);
            var rowCount = ReadXmlUtilities.GetInt( node, "RowCount");
            NumberOfBodyRows = rowCount;
            m_NumberOfColumns = 1;
        }

        /// <summary>
        /// With no current sample, nothing is rendered and the table keeps whatever it already
        /// shows.
        /// </summary>
        protected override void DoRender() {
            var injection = ContextHelper.CurrentSample;
            if ( null == injection ) {
                return;
            }
            // Any exception thrown while reading or walking the method, including the
            // NotImplementedException for an unknown node type, ends up as a single error row that
            // combines the method name and the exception message.
            try {
                CurrentSelection.Restore();
                var instrumentMethod = DataPresentationHelpers.TryGetInstrumentMethod( ContextHelper );
                if ( null != instrumentMethod ) {
                    RenderInstrumentMethod( instrumentMethod);
                }
                else {
                    RenderMissingInstrumentMethodError( injection);
                }
            }
            catch ( Exception ex ) {
                var errorMessage = string.Format( CultureInfo.CurrentCulture, Resources.ERROR_INSTRUMENT_METHOD_READING,
                                                  injection.InstrumentMethodName, ex.Message);
                RenderErrorMessage( errorMessage);
            }
        }

        private void RenderInstrumentMethod( IInstrumentMethod instrumentMethod) {
            if ( instrumentMethod.IsCm6Method) {
                RenderCm6InstrumentMethod( instrumentMethod);
                return;
            }
            RenderCm7InstrumentMethod( instrumentMethod);
        }

        /// <summary>
        /// The table is narrowed to one column first, because the padded script lines are written
        /// into column 0 only.
        /// </summary>
        private void RenderCm6InstrumentMethod( IInstrumentMethod instrumentMethod) {
            ChangeNumberOfColumns( 1);
            var method = instrumentMethod.Method.LegacyMethod;
            SetHeaderCellValue( 0, 0, string.Format( Resources.CM6_INSTRUMENT_METHOD_HEADER_ROW_1,  instrumentMethod.Name));
            SetHeaderCellValue( 1, 0, string.Format( Resources.CM6_INSTRUMENT_METHOD_HEADER_ROW_2,  instrumentMethod.Title));
            // The script is first split into tokens; the widths are then computed over all lines
            // so that each column starts at the same character offset on every line.
            var linesOfColumns = GetLinesOfColumns( method.Script);
            var columnWidths = GetColumnWidths( linesOfColumns);
            RenderLinesFormattedWithSpaces( linesOfColumns, columnWidths);
            if ( m_PrintMode) {
                ApplyCM6PrintLayout();
            }
        }

        /// <summary>
        /// The body is sized to the line count before writing; an empty script still gives one row,
        /// because Split always returns at least one element.
        /// </summary>
        private void RenderLinesFormattedWithSpaces( List<List<string>> lines, int[] columnWidths) {
            ChangeNumberOfBodyRows( lines.Count);
            for ( int row = 0; row < lines.Count; row++) {
                var spacedLine = JoinByAddingSpaces( lines[row], columnWidths);
                SetBodyCellValue( row , 0, spacedLine);
            }
        }

        /// <summary>
        /// Each column starts at the previous start plus that column's width plus one space, and
        /// spaces are appended until the text reaches that start. Example: with widths [3,2,0], the
        /// tokens [A,BB,C] become "A   BB C" and [CCC,D] becomes "CCC D", so BB and D both start at
        /// offset 4.
        /// </summary>
        private string JoinByAddingSpaces( List<string> line, int[] columnWidths) {
            var result = new StringBuilder();
            var column = 0;
            var columnStart = 0;
            while ( column < line.Count) {
                while ( result.Length < columnStart) {
                    result.Append( " ");
                }
                result.Append( line[column]);
                columnStart += columnWidths[column] + 1;
                column++;
            }
            return result.ToString();
        }

        /// <summary>
        /// The array is as long as the longest line, but the last token of each line is skipped
        /// because nothing is placed after it. Example: [A,BB,C] and [CCC,D] give [3,2,0]. An empty
        /// input gives an empty array.
        /// </summary>
        private int[] GetColumnWidths( List<List<string>> lines) {
            var depth = lines.Count > 0 ? lines.Max(l => l.Count) : 0;
            var result = new int[depth];
            foreach ( var tokens in lines) {
                for ( int column = 0; column < tokens.Count - 1; column++) {
                    result[column] = Math.Max( tokens[column].Length, result[column]);
                }
            }
            return result;
        }

        /// <summary>
        /// The text is split on '\n', and '\r' is then stripped from every token so that CRLF text
        /// gives the same tokens as LF text. A blank line yields a single empty token.
        /// </summary>
        private List<List<string>> GetLinesOfColumns( string text) {
            var lines = new List<List<string>>();
            var textLines = text.Split('\n');
            foreach ( var textLine in textLines) {
                List<string> parts = new List<string>();
                var textParts = textLine.Split( '\t');
                foreach ( var textPart in textParts) {
                    parts.Add( textPart.Replace("\r", ""));
                }
                lines.Add( parts);
            }
            return lines;
        }

        /// <summary>
        /// The table is widened to five columns before the headers are set, because the header loop
        /// and the body rows address columns 0 to 4.
        /// </summary>
        private void RenderCm7InstrumentMethod( IInstrumentMethod instrumentMethod) {
            ChangeNumberOfColumns( 5);
            SetHeaderCellValue( 0, 0, Resources.INSTRUMENT_METHOD_REPORT_HEADER_STAGE);
            SetHeaderCellValue( 0, 1, Resources.INSTRUMENT_METHOD_REPORT_HEADER_TIME);
            SetHeaderCellValue( 0, 2, Resources.INSTRUMENT_METHOD_REPORT_HEADER_COMMAND);
            SetHeaderCellValue( 0, 3, Resources.INSTRUMENT_METHOD_REPORT_HEADER_VALUE);
            SetHeaderCellValue( 0, 4, Resources.INSTRUMENT_METHOD_REPORT_HEADER_COMMENT);
            // Row 1 is cleared first so that text left over from a Cm6 render does not remain next
            // to the unit.
            for ( int column = 0; column < NumberOfColumns; column++) {
                SetHeaderCellValue( 1, column, string.Empty);
            }
            SetHeaderCellValue( 1, 1, Resources.UNIT_MIN);
            var method = instrumentMethod.Method;
            // Two passes: the first only counts rows, then the body is sized to that count; the
            // second pass writes the cells.
            var context = new RenderBodyContext( this, true);
            RenderCm7ScriptBody( method, context);
            // The row count from the first pass is only valid if the second pass walks the same
            // tree and calls NextRow exactly as many times.
            ChangeNumberOfBodyRows( context.CurrentRowIndex);
            context = new RenderBodyContext( this, false);
            RenderCm7ScriptBody( method, context);
            if ( m_PrintMode) {
                ApplyCM7PrintLayout();
            }
        }

        /// <summary>
        /// A null or empty method name gives the "not specified" message; otherwise the name is
        /// inserted into the "not available" message.
        /// </summary>
        private void RenderMissingInstrumentMethodError( IInjection injection) {
            if ( string.IsNullOrEmpty( injection.InstrumentMethodName)) {
                RenderErrorMessage( Resources.ERROR_INSTRUMENT_METHOD_NOT_SPECIFIED);
                return;
            }
            var errorMessage = string.Format( CultureInfo.CurrentCulture, Resources.ERROR_INSTRUMENT_METHOD_NOT_AVAILABLE, injection.InstrumentMethodName);
            RenderErrorMessage( errorMessage);
        }

        private void RenderCm7ScriptBody( IMethod method, RenderBodyContext context) {
            ReportChildNodes( method, context);

            // Add explicit END row:
            RenderEndRow( context);
        }

        /// <summary>
        /// The type checks run in order and the first match wins, so a node that implements several
        /// of these interfaces is rendered by the earliest one. IIfBlockNode is tested before
        /// IIfNode, and a node of any type not listed throws.
        /// </summary>
        private void ReportChildNodes( ISyntaxNode parent, RenderBodyContext context) {
            foreach ( var node in parent.Children) {
                var commandNode = node as ICommandStepNode;
                if ( commandNode != null) {
                    ReportCommand( commandNode, context);
                    continue;
                }

                var commentNode = node as ICommentNode;
                if ( commentNode != null) {
                    ReportComment( commentNode, context);
                    continue;
                }

                var stageNode = node as IStageNode;
                if ( stageNode != null) {
                    ReportStage( stageNode, context);
                    continue;
                }

                var propertyNode = node as IPropertyStepNode;
                if ( propertyNode != null) {
                    ReportProperty( propertyNode, context);
                    continue;
                }

                var timeNode = node as ITimeStepNode;
                if ( timeNode != null) {
                    ReportTimeMark( timeNode, context);
                    continue;
                }
                
                var unresolvedStepNode = node as IUnresolvedStepNode;
                if ( unresolvedStepNode != null) {
                    // Unresolved steps are rendered by ReportSymbolStep, using the node cast to
                    // ISymbolStepNode.
                    ReportSymbolStep( node as ISymbolStepNode, context);
                    continue;
                }

                var whileNode = node as IWhileNode;
                if ( whileNode != null) {
                    ReportCondition( whileNode, context);
                    continue;
                }

                var ifBlockNode = node as IIfBlockNode;
                if ( ifBlockNode != null) {
                    ReportIfBlock( ifBlockNode, context);
                    continue;
                }

                var ifNode = node as IIfNode;
                if ( ifNode != null) {
                    ReportCondition( ifNode, context);
                    continue;
                }
            
                var elseIfNode = node as IElseIfNode;
                if ( elseIfNode != null) {
                    ReportCondition( elseIfNode, context);
                    continue;
                }
                
                var elseNode = node as IElseNode;
                if ( elseNode != null) {
                    ReportElseCondition( elseNode, context);
                    continue;
                }
                
                var triggerNode = node as ITriggerNode;
                if ( triggerNode != null) {
                    ReportTrigger( triggerNode, context);
                    continue;
                }
                
                var message = string.Format( CultureInfo.CurrentCulture, "Internal Error: Unimplemented node type: {0}", node.GetType());
                throw new NotImplementedException( message);
            }
        }

        private void ReportCommand( ICommandStepNode commandStepNode, RenderBodyContext context) {
            context.SetCellValue( 0, string.Empty);
            context.SetCellValue( 1, string.Empty);
            context.SetCellValue( 2, commandStepNode.SymbolPath);
            // The parameter list goes into the value column formatted with Format(true), while the
            // symbol path goes into the command column.
            context.SetCellValue( 3, commandStepNode.ParameterListExpression.Format( true));
            context.SetCellValue( 4, commandStepNode.Comment);
            context.NextRow();
        }

        private void ReportComment( ICommentNode commentNode, RenderBodyContext context) {
            context.SetCellValue( 0, string.Empty);
            context.SetCellValue( 1, string.Empty);
            context.SetCellValue( 2, commentNode.Comment);
            context.SetCellValue( 3, string.Empty);
            context.SetCellValue( 4, string.Empty);
            context.NextRow();
        }

        /// <summary>
        /// Writes one stage row and then renders the stage's children below it, so nested steps
        /// follow their stage in document order.
        /// </summary>
        private void ReportStage( IStageNode stageNode, RenderBodyContext context) {
            context.SetCellValue( 0, stageNode.Definition.DisplayName);
            context.SetCellValue( 1, string.Empty);
            context.SetCellValue( 2, string.Empty);
			
            var duration = string.Empty;
			var durationValue = stageNode.Duration;
			// A duration is shown only when it is positive, with three decimals in the current
			// culture. For example, 2.5 minutes becomes "2.500", which is then combined with the
			// minute unit by the duration formatter; zero or negative durations leave the cell
			// empty.
			if ( 0.0 < durationValue.Minutes) {
			    var durationValueString = stageNode.Duration.Minutes.ToString( "F3", CultureInfo.CurrentCulture);
			    duration = string.Format( Resources.INSTRUMENT_METHOD_DURATION_FORMATTER, durationValueString, Resources.UNIT_MIN);
			}

			context.SetCellValue( 3, duration);
            context.SetCellValue( 4, stageNode.Comment);
            context.NextRow();
            ReportChildNodes( stageNode, context);
        }

        private void ReportProperty( IPropertyStepNode propertyStepNode, RenderBodyContext context) {
            context.SetCellValue( 0, string.Empty);
            context.SetCellValue( 1, string.Empty);
            context.SetCellValue( 2, propertyStepNode.SymbolPath);
            context.SetCellValue( 3, propertyStepNode.ValueExpression.Format());
            context.SetCellValue( 4, propertyStepNode.Comment);
            context.NextRow();
        }

        /// <summary>
        /// The depth is raised before the label is indented, so a top-level time step sits at depth
        /// 1 and is not indented, while a time step nested inside another one is indented by two
        /// spaces.
        /// </summary>
        private void ReportTimeMark( ITimeStepNode timeStepNode, RenderBodyContext context) {
            m_TimeColumnDepth++;
            var time = timeStepNode.Time;
            // The initial time shows a resource text instead of minutes; any other time is
            // formatted with three decimals, so 1.25 becomes "1.250".
            var timeString = time.IsInitial 
                               ? Resources.INSTRUMENT_METHOD_INITIAL_TIME 
                               : time.Minutes.ToString( "F3", CultureInfo.CurrentCulture);

            context.SetCellValue( 0, string.Empty);
            context.SetCellValue( 1, IndentDescription( timeString));
            context.SetCellValue( 2, string.Empty);
            context.SetCellValue( 3, string.Empty);
            context.SetCellValue( 4, timeStepNode.Comment);
            context.NextRow();
            ReportChildNodes( timeStepNode, context);
            m_TimeColumnDepth--;
        }

        /// <summary>
        /// Adds two spaces for every level above the first. For example, depth 3 gives four leading
        /// spaces, and depth 0 or 1 returns the text unchanged.
        /// </summary>
        private string IndentDescription( string description) {
            if ( m_TimeColumnDepth > 1) {
                var indentedDescription = string.Empty;
                for ( int depth = 1; depth < m_TimeColumnDepth; depth++) {
                    indentedDescription += "  ";
                }
                indentedDescription += description;
                return indentedDescription;
            }
            return description;
        }

        /// <summary>
        /// The block raises the depth, so its if, else-if and else rows and its END IF row are
        /// indented one level deeper than the enclosing step. ReportEndIf only fills the cells, and
        /// the NextRow here completes that row.
        /// </summary>
        private void ReportIfBlock( IIfBlockNode ifBlockNode, RenderBodyContext context) {
            m_TimeColumnDepth++;
            ReportChildNodes( ifBlockNode, context);
            ReportEndIf( ifBlockNode, context);
            context.NextRow();
            m_TimeColumnDepth--;
        }

        private void ReportSymbolStep( ISymbolStepNode symbolStepNode, RenderBodyContext context) {
            context.SetCellValue( 0, string.Empty);
            context.SetCellValue( 1, string.Empty);
            context.SetCellValue( 2, symbolStepNode.SymbolPath);
            context.SetCellValue( 3, symbolStepNode.BindingValue);
            context.SetCellValue( 4, symbolStepNode.Comment);
            context.NextRow();
        }

        /// <summary>
        /// Shared by while, if and else-if nodes: the indented display name goes into the time
        /// column and the formatted condition into the value column, followed by the node's
        /// children.
        /// </summary>
        private void ReportCondition( IConditionNode conditionNode, RenderBodyContext context) {
            context.SetCellValue( 0, string.Empty);
            context.SetCellValue( 1, IndentDescription( conditionNode.DisplayName));
            context.SetCellValue( 2, string.Empty);
            context.SetCellValue( 3, conditionNode.ConditionExpression.Format());
            context.SetCellValue( 4, conditionNode.Comment);
            context.NextRow();
            ReportChildNodes( conditionNode, context);
        }

        /// <summary>
        /// Same layout as a condition, but the value column stays empty because an else branch has
        /// no expression.
        /// </summary>
        private void ReportElseCondition( IElseNode elseNode, RenderBodyContext context) {
            context.SetCellValue( 0, string.Empty);
            context.SetCellValue( 1, IndentDescription( elseNode.DisplayName));
            context.SetCellValue( 2, string.Empty);
            context.SetCellValue( 3, string.Empty);
            context.SetCellValue( 4, elseNode.Comment);
            context.NextRow();
            ReportChildNodes( elseNode, context);
        }

        private void ReportEndIf( IIfBlockNode ifBlockNode, RenderBodyContext context) {
            context.SetCellValue( 0, string.Empty);
            context.SetCellValue( 1, IndentDescription( Resources.INSTRUMENT_METHOD_END_IF));
            context.SetCellValue( 2, string.Empty);
            context.SetCellValue( 3, string.Empty);
            context.SetCellValue( 4, string.Empty);
        }


        /// <summary>
        /// Writes an opening row, then the trigger's children, then a closing END TRIGGER row. The
        /// trigger does not change the depth, so both rows and its direct children are indented at
        /// the trigger's own level.
        /// </summary>
        private void ReportTrigger( ITriggerNode triggerNode, RenderBodyContext context) {
            context.SetCellValue( 0, string.Empty);
            context.SetCellValue( 1, IndentDescription( triggerNode.DisplayName));
            context.SetCellValue( 2, string.Empty);
            context.SetCellValue( 3, triggerNode.StepParameters.Expression.Format( true));
            context.SetCellValue( 4, triggerNode.Comment);

            context.NextRow();
            ReportChildNodes( triggerNode, context);

            context.SetCellValue( 0, string.Empty);
            context.SetCellValue( 1, IndentDescription( Resources.INSTRUMENT_METHOD_END_TRIGGER));
            context.SetCellValue( 2, string.Empty);
            context.SetCellValue( 3, string.Empty);
            context.SetCellValue( 4, string.Empty);
            context.NextRow();
        }

        /// <summary>
        /// The END label goes into the stage column, the leftmost one, so it marks the end of the
        /// whole method.
        /// </summary>
        private void RenderEndRow( RenderBodyContext context) {
            context.SetCellValue( 0, Resources.INSTRUMENT_METHOD_END);
            context.SetCellValue( 1, string.Empty);
            context.SetCellValue( 2, string.Empty);
            context.SetCellValue( 3, string.Empty);
            context.SetCellValue( 4, string.Empty);
            context.NextRow();
        }

        /// <summary>
        /// The body shrinks to one row holding the message in its first cell, with cells 1 to 4
        /// emptied so that no older content is left in that row.
        /// </summary>
        private void RenderErrorMessage( string errorMessage) {
            ChangeNumberOfBodyRows( 1);
            SetBodyCellValue( 0, 0, errorMessage);
            SetBodyCellValue( 0, 1, string.Empty);
            SetBodyCellValue( 0, 2, string.Empty);
            SetBodyCellValue( 0, 3, string.Empty);
            SetBodyCellValue( 0, 4, string.Empty);
        }

        /// <summary>
        /// Any change to the sample list or the current sample marks the dependencies as changed
        /// and rebuilds the whole table.
        /// </summary>
        protected override void OnSampleListChanged( object sender, SampleListContextData.EventArgs e) {
            ItemDependencies.HasSomethingChanged = true;
            Render();
        }

        protected override void OnSampleChanged( object sender, SampleContextData.EventArgs e) {
            ItemDependencies.HasSomethingChanged = true;
            Render();
        }

        public override void ReadFrom( ICmSerializationSource source) {
            base.ReadFrom(source);
        }

        public override void WriteTo( ICmSerializationTarget target) {
            base.WriteTo( target);
        }

        /// <summary>
        /// For formatted targets, the base data is written first and the table itself is then
        /// written through WriteReportTable.
        /// </summary>
        public override void WriteTo( ICmFormattedSerializationTarget target) {
            base.WriteTo( target);
            target.WriteReportTable( this, null);
        }

        #region IPreparePrinting Members

        /// <summary>
        /// Only sets the flag and ignores the options; the fixed widths are applied on the next
        /// render, by the layout that render selects.
        /// </summary>
        public void PrepareForPrinting( object options) {
            m_PrintMode = true;
        }

        /// <summary>
        /// The single script column gets width 620 before the default print layout is applied.
        /// </summary>
        private void ApplyCM6PrintLayout() {
            if ( m_PrintMode) {
                this.SetColumnWidth(0, 620);
                this.ApplyDefaultPrintLayout();
            }
        }

        /// <summary>
        /// The five widths add up to 600, and the command column gets half of that.
        /// </summary>
        private void ApplyCM7PrintLayout() {
            if ( m_PrintMode) {
                this.SetColumnWidth(0,  75);
                this.SetColumnWidth(1,  50);
                this.SetColumnWidth(2, 300);
                this.SetColumnWidth(3, 100);
                this.SetColumnWidth(4,  75);
                this.ApplyDefaultPrintLayout();
            }
        }

        /// <summary>
        /// Compares the requested count with the stored one. Growing from 1 to 5 inserts columns 1
        /// to 4; shrinking from 5 to 1 deletes columns 0 to 3, the leading ones. Both ranges span
        /// rows 0 to NumberOfRows plus the extra footer rows. The stored count is updated last, so
        /// the range arithmetic uses the old width, and equal counts leave the renderer untouched.
        /// </summary>
        private void ChangeNumberOfColumns( int newNumberOfColumns) {
            int change = newNumberOfColumns - NumberOfColumns;
            if ( change > 0) {
                //The range to be inserted:
                var range = new CellRange( NumberOfColumns, 0, NumberOfColumns + change - 1, NumberOfRows + DetectAdditionalFooterRows());
                Renderer.InsertRange( ShiftType.Column, range, FixupType.FixApplyMax);
                
            }
            else if ( change < 0) {
                //The range to be deleted:
                var range = new CellRange( 0, 0, -change - 1, NumberOfRows + DetectAdditionalFooterRows());
                Renderer.DeleteRange( ShiftType.Column, range);
            }
            m_NumberOfColumns = newNumberOfColumns;
        }

        #endregion
    }
}
