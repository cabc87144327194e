/*
 * Base for data presentation objects that show a report view whose first table is a frame table.
 * The view is built lazily by OnGetWindow or LoadVisualizationData, and building it inserts a new
 * frame table at the top and removes tables of unknown type. Registering the frame table hooks its
 * frame selection and its query and sort property changes to the abstract members derived classes
 * implement. Loading stored data swaps the new frame table for one found among the loaded tables,
 * while printing and serialization are passed to the view's report object.
 */
namespace Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.ReportView.Tables.NonTargetedMS
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Linq;
    using System.Windows.Forms;
    using Mivotor.Chromeleon.CommonControls.Printing;
    using Mivotor.Chromeleon.Data;
    using Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.Frame;
    using Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.Frame.PropertyWindow;
    using Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.ReportView.Tables.Unknown;
    using Mivotor.Common.Controls;
    using Mivotor.Common.Serialization;
    using Mivotor.Common.Utilities;
    using Brimerel.Chromeleon.SieveData;

    public abstract class ReportTablePresentationObjectBase : DataPresentationObject, IPrintableDataPresentationObject
    {
        /// <summary>
        /// Identifies the pane used by this data presentation and may be used
        /// to match the headers, footers and info panes with the report view.
        /// </summary>
        public static readonly string PaneId = "nontargetedms_report";

        public static class Serialization
        {
            public static class FrameTable
            {
                public static readonly string PropertiesId = NonTargetedMS.FrameTable.SerializationId.Properties;

                public static readonly string PropertiesPath =
                    $"CmData/{PaneId}/Tables/Table/Data[@type=\"{typeof(NonTargetedMS.FrameTable).Name}\"]/{PropertiesId}";
            }
        }

        private ReportTableView m_View;
        private FrameTable m_FrameTable;

        /// <summary>
        /// Called whenever the registered frame table raises FrameSelected.
        /// </summary>
        protected abstract void OnFrameTableFrameSelected(object sender, DataEventArgs<Frame> e);
        /// <summary>
        /// Called with the frame table's properties when FrameQuery, UseDefaultSortOrder or
        /// SortFormula changes.
        /// </summary>
        protected abstract void HandleFrameTableSelectionChanged(FrameTableProperties properties);

        protected ReportTablePresentationObjectBase()
        {
        }

        protected override Control OnGetWindow()
        {
            if (m_View == null)
            {
                CreateView();
            }

            return m_View;
        }

        private void CreateView()
        {
            // Guards repeat calls, so the view and its frame table are created at most once per
            // object.
            if (m_View != null)
            {
                return;
            }
            m_View = new ReportTableView(Environment);
            CreateFrameTable();
        }

        protected override IPropertyWindowContent PropertyWindowContent => m_View?.ReportViewControl.PropertyWindowContent;

        private void CreateFrameTable()
        {
            if (m_FrameTable != null)
            {
                return;
            }
            var tables = m_View.ReportViewControl.ReportTables;
            // Assumes the view already holds at least one table; that table is made visible and
            // then moves to index 1 when the frame table is inserted in front of it.
            tables[0].Visible = true;
            // If the inserted table is not a FrameTable the as cast yields null and
            // RegisterFrameTable does nothing.
            m_FrameTable = tables.InsertReportTable(0, FrameTable.TableId, Guid.NewGuid()) as FrameTable;
            RegisterFrameTable();
            var i = 0;
            // Index i only advances when no table was removed, since a deletion shifts later
            // tables down. Example: Frame, Unknown, Unknown, X deletes at index 1 twice, then
            // checks X at 1 and stops at 2. A table whose deletion throws is kept and skipped.
            while (i < tables.NumberOfTables)
            {
                var reportTable = tables[i];
                if (reportTable is UnknownReportTable)
                {
                    try
                    {
                        tables.DeleteReportTable(i);
                        continue;
                    }
                    catch (Exception)
                    {
                        //ignore exception
                    }
                }
                ++i;
            }
        }

        private void RegisterFrameTable()
        {
            if (m_FrameTable != null)
            {
                m_FrameTable.HideTableInsertDeleteControls();
                // Each subscription made here is removed in UnregisterFrameTable, so the two calls
                // must stay paired for every table.
                m_View.Initialize(m_FrameTable);
                m_FrameTable.FrameSelected += OnFrameTableFrameSelected;
                m_FrameTable.Properties.PropertyChanged += OnFrameTablePropertyChanged;
            }
        }

        private void UnregisterFrameTable()
        {
            // The view is detached first; m_View is non-null here because a frame table is only
            // stored after the view was created.
            m_View.Initialize(null);
            if (m_FrameTable != null)
            {
                m_FrameTable.FrameSelected -= OnFrameTableFrameSelected;
                m_FrameTable.Properties.PropertyChanged -= OnFrameTablePropertyChanged;
            }
        }

        private void OnFrameTablePropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "FrameQuery" ||
                e.PropertyName == "UseDefaultSortOrder" ||
                e.PropertyName == "SortFormula")
            {
                HandleFrameTableSelectionChanged(m_FrameTable.Properties);
            }
        }

        protected void HandleSelectedFrameChanged(IInjection injection, Frame frame)
        {
            // These two forward to the frame table and so require it to exist, which holds once
            // the view has been created.
            m_FrameTable.HandleSelectedFrameChanged(injection, frame);
        }

        protected void HandleSieveResultsChanged()
        {
            m_FrameTable.HandleSieveResultsChanged();
        }

        public static IList<Frame> FilterAndSortFrames(IEnumerable<Frame> frames, IInjection injection,
            FrameTableProperties properties)
        {
            // Static, so callers can filter and sort frames the same way as the table without an
            // instance.
            var result = FrameTableContext.FilterAndSortFrames(frames, injection, properties);
            return result;
        }

        protected void DeactivateRibbon()
        {
            // Ribbon activation is skipped when the environment has no ribbon.
            if (Environment.FrameControls.HasRibbon)
            {
                m_View.ReportViewControl.Deactivate();
            }
        }

        protected void ActivateRibbon()
        {
            if (Environment.FrameControls.HasRibbon)
            {
                m_View.ReportViewControl.Activate();
            }
        }

        #region IPrintableDataPresentationObject Members

        public bool CanPrint()
        {
            // Returns false until the view exists; the other printing members read m_View without
            // a check and so require the view to exist.
            return m_View != null && ((IPrintableDataPresentationObject)m_View.ReportViewObject).CanPrint();
        }

        public bool Prepare(IPrintDocument printDocument)
        {
            return ((IPrintableDataPresentationObject)m_View.ReportViewObject).Prepare(printDocument);
        }

        public PrintMenuCommandInfo MenuCommandInfo => ((IPrintableDataPresentationObject)m_View.ReportViewObject).MenuCommandInfo;

        public string PrintJobName => ((IPrintableDataPresentationObject)m_View.ReportViewObject).PrintJobName;

        public PageOrientation PageOrientation => ((IPrintableDataPresentationObject)m_View.ReportViewObject).PageOrientation;

        public string LeftHeader => ((IPrintableDataPresentationObject)m_View.ReportViewObject).LeftHeader;

        public string RightHeader => ((IPrintableDataPresentationObject) m_View.ReportViewObject).RightHeader;

        #endregion

        protected override void LoadVisualizationData(ICmSerializationSource source)
        {
            base.LoadVisualizationData(source);

            // Creating the view first also inserts a fresh frame table; if the loaded tables
            // contain a FrameTable, the fresh one is unregistered and disposed and the loaded one
            // is registered in its place.
            CreateView();
            m_View.ReportViewObject.ReportView.LoadVisualizationData(source);
            var tables = m_View.ReportViewControl.ReportTables.Tables;
            var frame = tables.OfType<FrameTable>().FirstOrDefault();
            if (frame != null)
            {
                DisposeFrameTable();
                m_FrameTable = frame;
                RegisterFrameTable();
            }
        }

        protected override void StoreVisualizationData(ICmSerializationTarget target)
        {
            base.StoreVisualizationData(target);
            // Nothing of the view is stored if it was never created.
            if (m_View != null)
            {
                m_View.ReportViewObject.ReportView.StoreVisualizationData(target);
            }
        }

        public override void AddFormattedVisualizationTo(ICmFormattedSerializationTarget target)
        {
            base.AddFormattedVisualizationTo(target);
            if (m_View != null)
            {
                m_View.ReportViewObject.ReportView.AddFormattedVisualizationTo(target);
            }
        }

        private void DisposeFrameTable()
        {
            if (m_FrameTable != null)
            {
                UnregisterFrameTable();
                m_FrameTable.Dispose();
                // Clearing the field makes repeat calls do nothing.
                m_FrameTable = null;
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                DisposeFrameTable();
            }
            base.Dispose(disposing);
        }
    }
}
