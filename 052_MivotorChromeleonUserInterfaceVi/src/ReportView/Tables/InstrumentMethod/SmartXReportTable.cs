/*
 * Fills a report table with the SmartX start-up, shutdown and standby settings of the instrument
 * method in the table's context, read through a SmartXDDKHost. DoRender picks one of two layouts.
 * The normal five-column layout lists all three sections, each under a section-name row. The
 * four-column print layout, switched on by PrepareForPrinting, lists only the SmartX type of the
 * print option's sub-object. Each section's settings are serialized into a tree of print targets,
 * and the tree is walked twice with a RenderBodyContext: first only counting rows so the body can
 * be sized, then writing cells, with each node's kind deciding which cells get text.
 */
using System;
using System.Linq;
using Mivotor.Chromeleon.Data;
using Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.Frame;
using Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.Frame.ContextData;
using Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.ReportView.Properties;
using Mivotor.Chromeleon.InstrumentMethod.Implementation.SmartX;
using Mivotor.Chromeleon.InstrumentMethod.Interfaces.SmartX;
using Mivotor.Common.ReportFormula;
using Mivotor.Common.Serialization;
using Mivotor.Common.Serialization.Implementation;

namespace Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.ReportView.Tables.InstrumentMethod
{
    internal class SmartXReportTable : ReportTableBase, IPreparePrinting
	{
        public const string TableId = "instrument_method_smart_x";
        /// <summary>
        /// Column positions in the print layout are device, selected, setting and value. The normal
        /// header puts each one column further right, after the section-name column.
        /// </summary>
        private const int DeviceColumnIndex = 0;
        private const int SelectedColumnIndex = 1;
        private const int SettingColumnIndex = 2;
        private const int ValueColumnIndex = 3;

        /// <summary>
        /// Property names looked up on print targets. A Value property marks a value node, and a
        /// Selected property marks a selectable node.
        /// </summary>
        private const string PropertyNameValue = "Value";
        private const string PropertyNameSelected = "Selected";

        /// <summary>
        /// Stays false until PrepareForPrinting runs. It decides the column count, the header,
        /// which sections are rendered, whether section rows appear and whether print widths are
        /// applied.
        /// </summary>
        private bool m_PrintMode;
        private PrintOption m_PrintOption;

        protected override string TableType
        {
            get { return TableId; }
        }

        protected override int NumberOfColumns
        {
            // Print mode drops the leading section-name column, because it shows one section and
            // writes no section rows.
            get { return m_PrintMode ? 4 : 5; }
        }

        protected override int NumberOfHeaderRows
        {
            get { return 1; }
        }

        protected override int NumberOfFooterRows
        {
            get { return 0; }
        }

        protected override IReportObject CreateReportContext()
        {
            return null;
        }

        protected override void DoRender()
        {
            // With no instrument method in the context, or with a method whose host lacks SmartX
            // support, the method returns before base.DoRender and the table is not filled.
            var item = DataPresentationHelpers.TryGetInstrumentMethod( ContextHelper );
            if( item == null )
            {
                return;
            }

            // The host is disposed at the end of this block, after every section has been read
            // from it.
            using( var host = new SmartXDDKHost() )
            {
                host.Method = item.Method;
                if( !host.SupportsSmartX )
                {
                    return;
                }

                if( m_PrintMode )
                {
                    RenderHeaderPrintMode();

                    // If the print option's sub-object is not an ISmartX, only the header row is
                    // written and the body is left unsized.
                    var subobject = m_PrintOption.SubObject as ISmartX;
                    if( subobject != null )
                    {
                        RenderBodyPrintMode( host, subobject.SmartXType );
                    }
                }
                else
                {
                    RenderHeader();
                    RenderBody( host );
                }
            }

            // Base rendering runs after all cells are set, and the print column widths are applied
            // only after it.
            base.DoRender();

            if( m_PrintMode )
            {
                ApplyPrintLayout();
            }
        }

        /// <summary>
        /// Section name goes at 0, then device at 1, selected at 2, parameter at 3 and value at 4.
        /// This matches the ColumnOffset of 1 that RenderBody puts on its contexts.
        /// </summary>
        private void RenderHeader()
        {
            SetHeaderCellValue( 0, DeviceColumnIndex, Resources.SmartXSectionHeader );
            SetHeaderCellValue( 0, 1, Resources.SmartXDeviceColumnHeader );
            SetHeaderCellValue( 0, 3, Resources.SmartXParameterColumnHeader );
            SetHeaderCellValue( 0, 4, Resources.SmartXValueColumnHeader );
            SetHeaderCellValue( 0, 2, Resources.SmartXSelectedColumnHeader );
        }

        private void RenderHeaderPrintMode()
        {
            SetHeaderCellValue( 0, DeviceColumnIndex, Resources.SmartXDeviceColumnHeader );
            SetHeaderCellValue( 0, SettingColumnIndex, Resources.SmartXParameterColumnHeader );
            SetHeaderCellValue( 0, ValueColumnIndex, Resources.SmartXValueColumnHeader );
            SetHeaderCellValue( 0, SelectedColumnIndex, Resources.SmartXSelectedColumnHeader );
        }

        /// <summary>
        /// Maps a type to its localized section name, and any other enum value throws.
        /// SmartXTypeFromHeaderName is the reverse mapping, comparing names with the current
        /// culture.
        /// </summary>
        internal static string SectionNameFromSmartXType( SmartXType type )
        {
            switch( type )
            {
                case SmartXType.StartUp: return Resources.SmartStartUpSectionName;
                case SmartXType.Shutdown: return Resources.SmartShutdownSectionName;
                case SmartXType.Standby: return Resources.SmartStandbySectionName;
                default:
                    throw new InvalidOperationException( "Unknown SmartX type" );
            }
        }

        private static SmartXType SmartXTypeFromHeaderName( string headerName )
        {
            if( headerName.Equals( Resources.SmartStartUpSectionName, StringComparison.CurrentCulture ) )
            {
                return SmartXType.StartUp;
            }

            if( headerName.Equals( Resources.SmartShutdownSectionName, StringComparison.CurrentCulture ) )
            {
                return SmartXType.Shutdown;
            }

            if( headerName.Equals( Resources.SmartStandbySectionName, StringComparison.CurrentCulture ) )
            {
                return SmartXType.Standby;
            }

            throw new InvalidOperationException( "Unknown SmartX header name" );
        }

        /// <summary>
        /// The first pass over the settings, with queryRowCountOnly, only advances CurrentRowIndex,
        /// and that count sizes the body. The second pass writes the cells into those rows, so both
        /// passes must walk the tree in the same way.
        /// </summary>
        private void RenderBodyPrintMode( SmartXDDKHost host, SmartXType type )
        {
            var smartX = host.GetSmartX( type );

            var context = new RenderBodyContext( this, queryRowCountOnly: true );
            RenderSmartXBody( smartX, context );

            ChangeNumberOfBodyRows( context.CurrentRowIndex );

            context = new RenderBodyContext( this, queryRowCountOnly: false );
            RenderSmartXBody( smartX, context );
        }

        private void RenderBody( SmartXDDKHost host )
        {
            var context = new RenderBodyContext( this, queryRowCountOnly: true );
            // With an offset of 1, the context's device, selected, setting and value indices 0 to
            // 3 line up with header columns 1 to 4.
            context.ColumnOffset = 1;
            RenderBody( host, context );

            ChangeNumberOfBodyRows( context.CurrentRowIndex );

            context = new RenderBodyContext( this, queryRowCountOnly: false );
            context.ColumnOffset = 1;
            RenderBody( host, context );
        }

        /// <summary>
        /// Sections follow in the order start-up, shutdown, standby. All three advance one shared
        /// context, so their rows follow one another.
        /// </summary>
        private void RenderBody( SmartXDDKHost host, RenderBodyContext context )
        {
            RenderSmartXBody( host.GetSmartX( SmartXType.StartUp ), context );
            RenderSmartXBody( host.GetSmartX( SmartXType.Shutdown ), context );
            RenderSmartXBody( host.GetSmartX( SmartXType.Standby ), context );
        }

        private void RenderSmartXBody( ISmartX smartX, RenderBodyContext context )
        {
            // Only the normal layout gets a section-name row per section. For example, three nodes
            // under a parentless root take four rows there but three in print mode.
            if( !m_PrintMode )
            {
                RenderSectionHeader( smartX, context );
                context.NextRow();
            }

            // The settings are serialized into a print target named after the SmartX type, and its
            // children form the tree that RenderObject walks.
            var target = new CmFormattedSerializationPrintTarget( smartX.SmartXType.ToString() );
            smartX.Settings.WriteTo( target );

            RenderObject( target, 0, context );
        }

        private void RenderSectionHeader( ISmartX smartX, RenderBodyContext context )
        {
            // The counting pass writes nothing, but the caller's NextRow still reserves the row.
            if( !context.QueryRowCountOnly )
            {
                SetBodyCellValue( context.CurrentRowIndex, 0, SectionNameFromSmartXType( smartX.SmartXType ) );
                // Fills the rest of the row with empty text, up to the current NumberOfColumns.
                for( var i = 1; i < NumberOfColumns; i++ )
                {
                    SetBodyCellValue( context.CurrentRowIndex, i, String.Empty );
                }
            }
        }

        /// <summary>
        /// Walks the tree depth-first: each target with a Parent emits one row, then its children
        /// follow in order. Only category nodes raise the nesting level, and only for their own
        /// descendants, because the level is passed by value.
        /// </summary>
        private void RenderObject( CmFormattedSerializationPrintTarget target, int categoryNestingLevel, RenderBodyContext context )
        {
            if( target.Parent != null )
            {
                // In the normal layout, column 0 is the section-name column. It is blanked through
                // SetBodyCellValue directly rather than through the context.
                if( !m_PrintMode && !context.QueryRowCountOnly )
                {
                    SetBodyCellValue( context.CurrentRowIndex, DeviceColumnIndex, string.Empty );
                }

                // A Value property makes a node a value node even if its ObjectType is
                // SmartXDeviceNode, because this check comes first.
                if( IsValueNode( target ) )
                {
                    RenderValueNode( target, categoryNestingLevel, context );
                }
                else if( IsDeviceNode( target ) )
                {
                    RenderDeviceNode( target, categoryNestingLevel, context );
                }
                else
                {
                    RenderCategoryNode( target, categoryNestingLevel, context );
                    categoryNestingLevel++;
                }

                context.NextRow();
            }

            foreach( CmFormattedSerializationPrintTarget childTarget in target.Children )
            {
                RenderObject( childTarget, categoryNestingLevel, context );
            }
        }

        /// <summary>
        /// The device name goes in the device column, and the setting and value cells stay empty.
        /// </summary>
        private void RenderDeviceNode( CmFormattedSerializationPrintTarget target, int nestingLevel, RenderBodyContext context )
        {
            context.SetCellValue( DeviceColumnIndex, target.DisplayName );
            RenderSelectedProperty( target, context );
            context.ClearCell( SettingColumnIndex );
            context.ClearCell( ValueColumnIndex );
        }

        private void RenderCategoryNode( CmFormattedSerializationPrintTarget target, int nestingLevel, RenderBodyContext context )
        {
            context.ClearCell( DeviceColumnIndex );
            RenderSelectedProperty( target, context );
            RenderSettingBodyCell( target, target.DisplayName, nestingLevel, context );
            context.ClearCell( ValueColumnIndex );
        }

        private void RenderValueNode( CmFormattedSerializationPrintTarget target, int nestingLevel, RenderBodyContext context )
        {
            // The row shows the indented setting name plus the Value property's value in the value
            // column.
            var valueProperty = GetValueProperty( target );
            if( valueProperty == null )
            {
                throw new InvalidOperationException( "object has no Value property" );
            }

            context.ClearCell( DeviceColumnIndex );
            RenderSelectedProperty( target, context );
            RenderSettingBodyCell( target, target.DisplayName, nestingLevel, context );
            context.SetCellValue( ValueColumnIndex, valueProperty.Value );
        }

        private void RenderSettingBodyCell( CmFormattedSerializationPrintTarget target, string settingName, int nestingLevel, RenderBodyContext context )
        {
            // Indents four spaces per category level. At level 2, for example, the name is
            // preceded by 8 spaces.
            var cellText = new string( ' ', nestingLevel * 4 );
            cellText += settingName;
            context.SetCellValue( SettingColumnIndex, cellText );
        }

        private void RenderSelectedProperty( CmFormattedSerializationPrintTarget target, RenderBodyContext context )
        {
            // Nodes with a Selected property show its value in the selected column, and other
            // nodes get an empty cell there.
            if( IsSelectableNode( target ) )
            {
                var selectedProperty = GetSelectedProperty( target );
                if( selectedProperty == null )
                {
                    throw new InvalidOperationException( "object has no Selected property" );
                }

                context.SetCellValue( SelectedColumnIndex, selectedProperty.Value );
            }
            else
            {
                context.ClearCell( SelectedColumnIndex );
            }
        }

        protected override void OnSampleListChanged(object sender, SampleListContextData.EventArgs e)
        {
            // Flags the dependencies as changed and re-renders at once, and the sample-change
            // handler below does the same.
            ItemDependencies.HasSomethingChanged = true;
            Render();
        }

        protected override void OnSampleChanged(object sender, SampleContextData.EventArgs e)
        {
            ItemDependencies.HasSomethingChanged = true;
            Render();
        }

        private static bool IsDeviceNode( CmFormattedSerializationPrintTarget target )
        {
            return target.ObjectType == "SmartXDeviceNode";
        }

        private static bool IsValueNode( CmFormattedSerializationPrintTarget target )
        {
            return target.Properties.Any( ( property ) => property.Name == PropertyNameValue );
        }

        private static bool IsSelectableNode( CmFormattedSerializationPrintTarget target )
        {
            return target.Properties.Any( ( property ) => property.Name == PropertyNameSelected );
        }

        private static IObjectProperty GetSelectedProperty( CmFormattedSerializationPrintTarget target )
        {
            return target.Properties.FirstOrDefault( ( property ) => property.Name == PropertyNameSelected );
        }

        private static IObjectProperty GetValueProperty( CmFormattedSerializationPrintTarget target )
        {
            return target.Properties.FirstOrDefault( ( property ) => property.Name == PropertyNameValue );
        }

        private void ApplyPrintLayout()
        {
            // Widths are set per print-layout column index, and the default print layout is
            // applied last.
            this.SetColumnWidth( DeviceColumnIndex, 100 );
            this.SetColumnWidth( SettingColumnIndex, 300 );
            this.SetColumnWidth( ValueColumnIndex, 100 );
            this.SetColumnWidth( SelectedColumnIndex, 100 );
            this.ApplyDefaultPrintLayout();
        }

        /// <summary>
        /// Switches the table into print mode for later renders. Options that are not a PrintOption
        /// throw InvalidOperationException.
        /// </summary>
        public void PrepareForPrinting( object options )
        {
            m_PrintMode = true;
            m_PrintOption = options as PrintOption;
            if( m_PrintOption == null )
            {
                throw new InvalidOperationException( "Invalid print options" );
            }
        }
    }
}
