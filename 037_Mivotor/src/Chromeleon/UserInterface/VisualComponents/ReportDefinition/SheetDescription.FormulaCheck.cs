/*
 * Routes formula-check work for a report sheet between its spreadsheet cells and the sheet objects
 * it holds, and passes change and deletion notices up to the parent. Formulas that come from a
 * sheet object have their location wrapped in a SheetObjectFormulaLocationWrapper that carries the
 * object's id. Later SelectFormula and RepairFormula calls unwrap it, look the object up in
 * SheetObjectCollection and delegate to it, while cell locations go straight to the renderer.
 * Notices are sent only when m_Parent is set and asks for that kind of notice. The class also
 * prepares its sheet objects for serialization and clones the whole sheet through a serialization
 * round trip.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Mivotor.Chromeleon.CommonControls.FormulaManager;
using Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation;
using Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.Frame;
using Mivotor.Chromeleon.UserInterface.VisualComponents.ReportDefinition.Collections;
using Mivotor.Chromeleon.UserInterface.VisualComponents.ReportDefinition.ReportFormulaCheck;
using Mivotor.Chromeleon.UserInterface.VisualComponents.ReportDefinition.SheetObjects;

using Mivotor.Common.Controls;
using Mivotor.Common.Controls.SpreadsheetControl;
using Mivotor.Common.LogicUtil.Commands;
using Mivotor.Common.Serialization;
using Mivotor.Common.Serialization.Cm6Legacy;

using Mivotor.Chromeleon.Help;

namespace Mivotor.Chromeleon.UserInterface.VisualComponents.ReportDefinition
{
    internal partial class SheetDescription : ISheetDescription
                                            , IFormulaCheckObject
                                            , IRequiresSpreadsheetSerializationPreparation
    {
        internal enum InsertObjectOperationType
        {
            MakeCopyOperation,
            PasteOperation,
            PasteOperationBetweenInstances,
            RedoUndoOperation,
        }

        /// <summary>
        /// Does nothing without a renderer. Cell locations select their range, while wrapped
        /// locations are passed on only if an object with that id still exists and implements
        /// IFormulaCheckObject. Any other location type is ignored.
        /// </summary>
        public void SelectFormula( IFormulaLocation formulaLocation )
        {
            if ( Renderer == null )
            {
                return;
            }

            var spreadsheetFromulaLocation = formulaLocation as FormulaLocationReportCell;
            if ( spreadsheetFromulaLocation != null )
            {
                // The selection is set first so that ShowActiveCell acts on the newly selected
                // range.
                Renderer.CellRenderer.Selection = spreadsheetFromulaLocation.Range;
                Renderer.CellRenderer.ShowActiveCell();
                return;
            }

            var sheetObjectLocation = formulaLocation as SheetObjectFormulaLocationWrapper;
            if ( sheetObjectLocation != null && SheetObjectCollection.Contains( sheetObjectLocation.SheetObjectId ) )
            {
                var sheetObject = SheetObjectCollection[ sheetObjectLocation.SheetObjectId ] as IFormulaCheckObject;
                if ( sheetObject != null )
                {
                    sheetObject.SelectFormula( sheetObjectLocation.FormulaLocation );
                }
            }
        }

        /// <summary>
        /// Forwards the formulas unchanged; nothing is sent when there is no parent or the parent
        /// does not ask for change notices.
        /// </summary>
        internal void NotifyFormulasChanged( IEnumerable<IFormulaInfo> changedFormulas )
        {
            if ( m_Parent != null && m_Parent.RequiresFormulasChangedNotification )
            {
                m_Parent.NotifyFormulasChanged( changedFormulas );
            }
        }

        /// <summary>
        /// Handles formulas reported by a sheet object, whose locations must be made sheet-level
        /// before the parent sees them.
        /// </summary>
        internal void NotifyFormulasChanged( ISheetObject sheetObject, IEnumerable<IFormulaInfo> changedFormulas )
        {
            if ( m_Parent != null && m_Parent.RequiresFormulasChangedNotification )
            {
                // The sequence is turned into a list once, because it is enumerated by All and
                // then again by the parent or WrappLocation.
                var changedFormulasList = changedFormulas as IList<IFormulaInfo> ?? changedFormulas.ToList();
                // All returns true for an empty list, so an empty batch is forwarded as it is;
                // only batches containing non-spreadsheet infos are wrapped.
                if ( changedFormulasList.All( f => f is SpreadsheetFormulaInfo ) )
                {
                    m_Parent.NotifyFormulasChanged( changedFormulasList );
                    return;
                }

                // Wrapping changes the Location of the caller's own info objects in place, and
                // then the same list is passed on.
                m_Parent.NotifyFormulasChanged( WrappLocation( sheetObject.Id, changedFormulasList ) );
            }
        }

        /// <summary>
        /// The listener check comes before the renderer query, so no formulas are read when nobody
        /// is listening.
        /// </summary>
        internal void NotifySpreadsheetFormulasChanged( CellRange cellRange )
        {
            if ( m_Parent != null && m_Parent.RequiresFormulasChangedNotification )
            {
                NotifyFormulasChanged( Renderer.GetFormulas( cellRange ) );
            }
        }

        internal void NotifyFormulasDeleted(IEnumerable<IFormulaLocation> deletedFormulaLocations)
        {
            if ( m_Parent != null && m_Parent.RequiresFormulasDeletedNotification )
            {
                m_Parent.NotifyFormulasDeleted(deletedFormulaLocations);
            }
        }

        /// <summary>
        /// The wrapping runs lazily inside Select, so each location is wrapped only when the parent
        /// enumerates the sequence.
        /// </summary>
        internal void NotifyFormulasDeleted( ISheetObject sheetObject, IEnumerable<IFormulaLocation> deletedFormulaLocations )
        {
            if (m_Parent != null && m_Parent.RequiresFormulasDeletedNotification)
            {
                m_Parent.NotifyFormulasDeleted( deletedFormulaLocations.Select( s => (IFormulaLocation)new SheetObjectFormulaLocationWrapper( this, sheetObject.Id, s ) ) );
            }
        }

        /// <summary>
        /// Expands a possibly multi-part range into one formula location per cell, with inclusive
        /// bounds. For example, rows 2..3 and columns 1..2 give four locations, (2,1), (2,2), (3,1)
        /// and (3,2), in row order.
        /// </summary>
        private void NotifySpreadsheetFormulasDeleted( CellRange deletedRange )
        {
            if ( m_Parent != null && m_Parent.RequiresFormulasDeletedNotification )
            {
                List<IFormulaLocation> locations = new List<IFormulaLocation>();
                foreach ( CellRange range in deletedRange.ConvertToList() )
                {
                    for ( int row = range.Top; row <= range.Bottom; row++ )
                    {
                        for ( int column = range.Left; column <= range.Right; column++ )
                        {
                            locations.Add( Renderer.CreateFormulaLocation( row, column ) );
                        }
                    }
                }

                NotifyFormulasDeleted( locations );
            }
        }

        /// <summary>
        /// The input is turned into a list so that the objects returned are the very ones whose
        /// locations were wrapped. A lazy sequence enumerated again could produce fresh, unwrapped
        /// objects.
        /// </summary>
        private IEnumerable<IFormulaInfo> WrappLocation( string sheetObjectId, IEnumerable<IFormulaInfo> formulaInfos )
        {
            var formulaInfoList = formulaInfos as IList<IFormulaInfo> ?? formulaInfos.ToList();
            foreach ( var formulaInfo in formulaInfoList )
            {
                WrappLocation( sheetObjectId, formulaInfo );
            }
            return formulaInfoList;
        }

        /// <summary>
        /// The new wrapper keeps the previous location inside it, so calling this twice on the same
        /// info nests two wrappers.
        /// </summary>
        private void WrappLocation( string sheetObjectId, IFormulaInfo formulaInfo )
        {
            formulaInfo.Location = new SheetObjectFormulaLocationWrapper( this, sheetObjectId, formulaInfo.Location );
        }

        public IEnumerable<IFormulaInfo> GetIncorrectFormulas()
        {
            return GetFormulas( true );
        }

        /// <summary>
        /// Only locations wrapped for a sheet object can be repaired here; cell locations, missing
        /// objects and failed repairs give null.
        /// </summary>
        public IFormulaInfo RepairFormula( IFormulaLocation formulaLocation, string formula )
        {
            var sheetObjectLocation = formulaLocation as SheetObjectFormulaLocationWrapper;
            if ( sheetObjectLocation != null && SheetObjectCollection.Contains( sheetObjectLocation.SheetObjectId ) )
            {
                var sheetObject = SheetObjectCollection[ sheetObjectLocation.SheetObjectId ] as IFormulaCheckObject;
                if ( sheetObject != null )
                {
                    var repairedFormulaInfo = sheetObject.RepairFormula( sheetObjectLocation.FormulaLocation, formula );
                    if ( repairedFormulaInfo != null )
                    {
                        // The object returns its own local location, so it is wrapped again to
                        // match the sheet-level form that SelectFormula expects.
                        WrappLocation( sheetObjectLocation.SheetObjectId,  repairedFormulaInfo );
                        return repairedFormulaInfo;
                    }
                }
            }

            return null;
        }

        public bool IsFormulaCustomizationAllowed => m_Parent.IsFormulaCustomizationAllowed;

        /// <summary>
        /// Clears the chart range selection first, then lets each sheet object that needs it
        /// prepare itself.
        /// </summary>
        void IRequiresSpreadsheetSerializationPreparation.PrepareForSerialization()
        {
            RemoveChartRangeSelection();

            foreach ( var sheetObject in SheetObjectCollection )
            {
                var requiresPreparation = sheetObject as IRequiresSpreadsheetSerializationPreparation;
                if ( requiresPreparation != null )
                {
                    requiresPreparation.PrepareForSerialization();
                }
            }
        }

        /// <summary>
        /// Only the sheet objects are reverted here; the chart range selection removed during
        /// preparation is not restored by this method.
        /// </summary>
        void IRequiresSpreadsheetSerializationPreparation.UndoPrepareForSerialization()
        {
            foreach ( var sheetObject in SheetObjectCollection )
            {
                var requiresPreparation = sheetObject as IRequiresSpreadsheetSerializationPreparation;
                if ( requiresPreparation != null )
                {
                    requiresPreparation.UndoPrepareForSerialization();
                }
            }
        }

        /// <summary>
        /// Makes a deep copy by writing this sheet to an XML document and reading it back. The
        /// graphical renderer data condition is defined on both the writer and the reader so that
        /// this data travels both ways. Only the reader gets the condition for new sheet object
        /// ids.
        /// </summary>
        public object Clone()
        {
            var writer = new CmDataWriter();
            writer.Conditions.AddDefine( SerializationCondition_IncludeGraphicalRendererData, SerializationCondition_IncludeGraphicalRendererData );
            writer.Target.WriteObject( "SheetDescription", this );
            var reader = new CmDataReader( writer.XmlDocument );
            reader.Conditions.AddDefine( SerializationCondition_IncludeGraphicalRendererData, SerializationCondition_IncludeGraphicalRendererData );
            reader.Conditions.AddDefine( DeserializationCondition_GenerateNewSheetObjectIds, DeserializationCondition_GenerateNewSheetObjectIds );
            return reader.Source.ReadKnownObject<SheetDescription>( "SheetDescription", true );
        }
    }
}
